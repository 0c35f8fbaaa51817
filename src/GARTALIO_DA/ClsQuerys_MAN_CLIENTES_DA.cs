using GARTALIO_BE;
using System;
using System.Collections.Generic;
using System.Data;

namespace GARTALIO_DA
{
    public class ClsQuerys_MAN_CLIENTES_DA
    {
        public DataTable CONSULTA_MAN_CLIENTES(string numruc) { throw new NotImplementedException(); }
        public bool INSERT_MAN_CLIENTE(FAC_CABECERA oCabecera) { throw new NotImplementedException(); }
        public bool UPDATE_MAN_CLIENTE(FAC_CABECERA oCabecera) { throw new NotImplementedException(); }
    }
}
