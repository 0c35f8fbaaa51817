using GARTALIO_BE;
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Data;

namespace GARTALIO_DA
{
    public class Cls_Servicio_Envio_DA
    {
        public bool CambioEstadoCbResumenes(string cliente, string cadena) { throw new NotImplementedException(); }
        public bool ConsultaPendienteResumen_DA(ref DataTable pCursor, string cliente) { throw new NotImplementedException(); }
        public bool ConsultaTicket_Comunicacion_Baja_DA(ref DataTable oData, string cliente) { throw new NotImplementedException(); }
        public bool ObtenerCbResumenes(ref DataTable pCursorResumenes, string cliente) { throw new NotImplementedException(); }
        public bool ObtenerPedientesaEnvio_ComunicacionBaja_DA(ref DataTable dtPendientesEnvio, string cliente) { throw new NotImplementedException(); }
        /// <summary>
        /// Facturas y notas de serie F del cliente aun sin respuesta de SUNAT, por debajo del limite
        /// de intentos (parametro 020).
        /// </summary>
        public bool ObtenerReintentosEnvioDA(ref DataTable dtPendientesEnvio, string cliente)
        {
            return new ClsConexionMysql().EjecutarConsulta(ref dtPendientesEnvio, "SELECT COD_TIP_CPE, NUM_CPE FROM tbl_cpe_cabecera WHERE COD_CLIENTE_EMIS = @cli "
                + "AND COD_ESTADO_DOC = '01' AND COD_ESTADO_SUNAT <> '104' AND (COD_TIP_CPE = '01' OR (COD_TIP_CPE IN ('07', '08') AND TXT_SERIE LIKE 'F%')) "
                + "AND FLAG_NUM_INT < (SELECT IFNULL(MAX(CAST(TXT_VALOR_PARAMETRO AS SIGNED)), 0) FROM tbl_parametros WHERE COD_CLIENTE = @cli AND COD_PARAMETRO = '020') ORDER BY NUM_CPE",
                new MySqlParameter("@cli", cliente));
        }
        public bool ObtenerReintentosEnvioGuiaRemisionDA(ref DataTable dtPendientesEnvio, string cliente) { throw new NotImplementedException(); }
        public bool ObtenerReintentosEnvioRETDA(ref DataTable dtPendientesEnvio, string cliente) { throw new NotImplementedException(); }
    }
}
