using GARTALIO_BE;
using System;
using System.Collections.Generic;
using System.Data;

namespace GARTALIO_UTIL
{
    public class ClsUtil_Class
    {
        public bool ActualizarEstadoDocSunatRsptSunat_BL(string cCadenaCpe, string p1, string p2, string p3, string p4) { throw new NotImplementedException(); }
        public bool CosultarTicket_Baja_Util(Tuple<FAC_CABECERA, ICollection<FAC_DET_CABECERA>> tuple, FAC_PARAMETROS oParametros, FAC_CDR dataCdr, string cliente, string NUM_CPE_MIN, string NUM_CPE_MAX, string ticket) { throw new NotImplementedException(); }
        public bool CosultarTicket_Resum_Util(FAC_PARAMETROS oParametros, string cliente) { throw new NotImplementedException(); }
        public string TotalNumCpesResumen(ICollection<FAC_DET_RESUMEN> obj_listadet) { throw new NotImplementedException(); }
    }
}
