using GARTALIO_BE;
using System;
using System.Collections.Generic;
using System.Data;

namespace GARTALIO_DA
{
    public class Cls_Resp_Sunat_FacturadorWeb_DA
    {
        public bool ConsultaEmisor_DA(ref DataTable oData) { throw new NotImplementedException(); }
        public bool ObjActualizarEstado_RespSunatFacturadorWebRetencion_DA(string cod_tipo_cpe, string sFechaEnvioSUNAT, string sTicketID, string sFecRecepSUNAT, string sFecGeneDOCSUNAT, string sCodRptaEnvSUNAT, string sCodEstdSUNAT, string sEstProceso, string sFlagCorreo, string sFlagNumInt, string sFecRecepDOC2, string sCodCliente, string sTxt_Resp, string num_cpe_intermedia) { throw new NotImplementedException(); }
        public bool ObjActualizarEstado_RespSunatFacturadorWeb_DA(string cod_tipo_cpe, string sFechaEnvioSUNAT, string sTicketID, string sFecRecepSUNAT, string sFecGeneDOCSUNAT, string sCodRptaEnvSUNAT, string sCodEstdSUNAT, string sEstProceso, string sFlagCorreo, string sFlagNumInt, string sFecRecepDOC2, string sCodCliente, string sTxt_Resp, string num_cpe_intermedia) { throw new NotImplementedException(); }
    }
}
