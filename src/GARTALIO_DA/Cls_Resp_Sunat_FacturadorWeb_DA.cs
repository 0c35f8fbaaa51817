/*
 * Reads the emitters that own web-invoicer comprobantes, and writes SUNAT's answer onto a
 * web-invoicer comprobante or retention header. Both writers pass their arguments, in the same
 * order, to one private builder. That builder appends the shared SET columns to a table-specific
 * prefix and targets the row by NUM_CPE, emitter client and document type.
 */
using GARTALIO_BE;
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Data;

namespace GARTALIO_DA
{
    public class Cls_Resp_Sunat_FacturadorWeb_DA
    {
        /// <summary>Emisores que tienen comprobantes en el facturador web.</summary>
        public bool ConsultaEmisor_DA(ref DataTable oData)
        {
            // EXISTS lists each client once, however many headers it has in tbl_fact_cabecera;
            // clients with no header are left out.
            return new ClsConexionMysql().EjecutarConsulta(ref oData, "SELECT e.COD_CLIENTE, e.NUM_RUC_EMIS, e.NOM_RZN_SOC_EMIS FROM tbl_cliente e " +
                "WHERE EXISTS (SELECT 1 FROM tbl_fact_cabecera f WHERE f.COD_CLIENTE_EMIS = e.COD_CLIENTE) ORDER BY e.COD_CLIENTE");
        }

        /// <summary>Escribe la respuesta de SUNAT en la retencion del facturador web.</summary>
        public bool ObjActualizarEstado_RespSunatFacturadorWebRetencion_DA(string cod_tipo_cpe, string sFechaEnvioSUNAT, string sTicketID, string sFecRecepSUNAT, string sFecGeneDOCSUNAT, string sCodRptaEnvSUNAT, string sCodEstdSUNAT, string sEstProceso, string sFlagCorreo, string sFlagNumInt, string sFecRecepDOC2, string sCodCliente, string sTxt_Resp, string num_cpe_intermedia)
        {
            // The retention prefix adds no columns of its own, so sFlagCorreo has no effect on
            // tbl_fact_cabecera_ret and only the shared columns change.
            return Actualizar("tbl_fact_cabecera_ret SET ", cod_tipo_cpe, sFechaEnvioSUNAT, sTicketID, sFecRecepSUNAT, sFecGeneDOCSUNAT, sCodRptaEnvSUNAT, sCodEstdSUNAT, sEstProceso, sFlagCorreo, sFlagNumInt, sFecRecepDOC2, sCodCliente, sTxt_Resp, num_cpe_intermedia);
        }

        /// <summary>Escribe la respuesta de SUNAT en el comprobante del facturador web.</summary>
        public bool ObjActualizarEstado_RespSunatFacturadorWeb_DA(string cod_tipo_cpe, string sFechaEnvioSUNAT, string sTicketID, string sFecRecepSUNAT, string sFecGeneDOCSUNAT, string sCodRptaEnvSUNAT, string sCodEstdSUNAT, string sEstProceso, string sFlagCorreo, string sFlagNumInt, string sFecRecepDOC2, string sCodCliente, string sTxt_Resp, string num_cpe_intermedia)
        {
            // Arguments map by position: sEstProceso sets COD_ESTADO_DOC, sCodEstdSUNAT sets
            // COD_ESTADO_SUNAT, sFlagNumInt sets FLAG_NUM_INT, and num_cpe_intermedia is matched
            // against NUM_CPE.
            return Actualizar("tbl_fact_cabecera SET FLAG_CORREO = @correo, ", cod_tipo_cpe, sFechaEnvioSUNAT, sTicketID, sFecRecepSUNAT, sFecGeneDOCSUNAT, sCodRptaEnvSUNAT, sCodEstdSUNAT, sEstProceso, sFlagCorreo, sFlagNumInt, sFecRecepDOC2, sCodCliente, sTxt_Resp, num_cpe_intermedia);
        }

        /// <summary>UPDATE comun: "tabla SET [columnas propias, ]" seguido de la respuesta de SUNAT.</summary>
        private static bool Actualizar(string tabla, string tipo, string envio, string ticket, string recepcion, string generacion, string rpta, string estadoSunat, string estado, string correo, string intentos, string recepcion2, string cliente, string resp, string num)
        {
            // Only a sink for the call, since an UPDATE returns no rows.
            DataTable dt = new DataTable();
            // tabla is joined with no separator, so it must end in "SET " or ", "; for example
            // "tbl_fact_cabecera SET FLAG_CORREO = @correo, " is followed directly by
            // "FECHA_ENVIO_SUNAT = @env, ...". Every value is bound as a string parameter, and a
            // row changes only when it matches all three keys.
            return new ClsConexionMysql().EjecutarConsulta(ref dt, "UPDATE " + tabla + "FECHA_ENVIO_SUNAT = @env, TICKET_ID_RECEP_SUNAT = @tick, FECHA_RECP_SUNAT = @rec, " +
                "FEC_GENE_DOC_SUNAT = @gen, COD_RPTA_ENVIO_SUNAT = @rpta, COD_ESTADO_SUNAT = @sunat, COD_ESTADO_DOC = @est, FLAG_NUM_INT = @int, FEC_RECP_DOC2 = @rec2, " +
                "TXT_RESP = @resp WHERE NUM_CPE = @num AND COD_CLIENTE_EMIS = @cli AND COD_TIP_CPE = @tip",
                new MySqlParameter("@env", envio), new MySqlParameter("@tick", ticket), new MySqlParameter("@rec", recepcion), new MySqlParameter("@gen", generacion),
                new MySqlParameter("@rpta", rpta), new MySqlParameter("@sunat", estadoSunat), new MySqlParameter("@est", estado), new MySqlParameter("@correo", correo),
                new MySqlParameter("@int", intentos), new MySqlParameter("@rec2", recepcion2), new MySqlParameter("@resp", resp), new MySqlParameter("@num", num),
                new MySqlParameter("@cli", cliente), new MySqlParameter("@tip", tipo));
        }
    }
}
