using GARTALIO_BE;
using System;
using System.Collections.Generic;
using System.Data;

namespace GARTALIO_DA
{
    public class ClsMenu_DA
    {
        public bool ObtenerSubmenuPrincipal_DA(ref DataTable oData, string pCodusuario, int orden) { throw new NotImplementedException(); }
        public bool ObtenermenuPrincipal_DA(ref DataTable oData, string pCodusuario) { throw new NotImplementedException(); }
    }
}
