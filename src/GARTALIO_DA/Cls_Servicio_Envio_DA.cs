using GARTALIO_BE;
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Data;

namespace GARTALIO_DA
{
    public class Cls_Servicio_Envio_DA
    {
        /// <summary>Boletas (03) y sus notas de serie B: van en el resumen diario.</summary>
        internal const string Resumen = "(COD_TIP_CPE = '03' OR (COD_TIP_CPE IN ('07', '08') AND TXT_SERIE LIKE 'B%')) ";
        internal const string BajaPedida = "IFNULL(COD_IDEN_CB, '') <> '' AND FEC_GENER_BAJA IS NOT NULL ";

        /// <summary>Boletas y notas de serie B con baja pedida vuelven al resumen diario como baja (estado 3).</summary>
        public bool CambioEstadoCbResumenes(string cliente, string cadena)
        {
            DataTable dt = new DataTable();
            return new ClsConexionMysql().EjecutarConsulta(ref dt, "UPDATE tbl_cpe_cabecera SET ESTAD_ITEM = '3', COD_ESTADO_DOC = '01', COD_ESTADO_SUNAT = '', TICKET_ID_RECEP_SUNAT = NULL "
                + "WHERE COD_CLIENTE_EMIS = @cli AND FIND_IN_SET(NUM_CPE, @lista)", new MySqlParameter("@cli", cliente), new MySqlParameter("@lista", cadena));
        }
        /// <summary>
        /// Fechas de emision (DATE) con boletas o notas de serie B del cliente aun sin resumen diario
        /// (sin respuesta, sin ticket y no rechazadas).
        /// </summary>
        public bool ConsultaPendienteResumen_DA(ref DataTable pCursor, string cliente)
        {
            return new ClsConexionMysql().EjecutarConsulta(ref pCursor, "SELECT DATE(FEC_EMIS) AS FEC_EMIS FROM tbl_cpe_cabecera WHERE COD_CLIENTE_EMIS = @cli AND " + Resumen
                + "AND COD_ESTADO_DOC = '01' AND COD_ESTADO_SUNAT <> '104' AND IFNULL(TICKET_ID_RECEP_SUNAT, '') = '' GROUP BY DATE(FEC_EMIS) ORDER BY 1", new MySqlParameter("@cli", cliente));
        }
        /// <summary>Un renglon por ticket de comunicacion de baja sin respuesta: rango de claves y primer correlativo.</summary>
        public bool ConsultaTicket_Comunicacion_Baja_DA(ref DataTable oData, string cliente)
        {
            return new ClsConexionMysql().EjecutarConsulta(ref oData, "SELECT MIN(NUM_CPE) AS NUM_CPE_MIN, MAX(NUM_CPE) AS NUM_CPE_MAX, MIN(TXT_CORRELATIVO) AS TXT_CORRE_INI, "
                + "COD_TIP_CPE, TXT_SERIE, TICKET_ID_RECEP_SUNAT FROM tbl_cpe_cabecera WHERE COD_CLIENTE_EMIS = @cli AND IFNULL(TXT_CORRELATIVO_BAJA, '') <> '' "
                + "AND IFNULL(TICKET_ID_RECEP_SUNAT, '') <> '' AND COD_ESTADO_SUNAT = '101' GROUP BY TICKET_ID_RECEP_SUNAT, COD_TIP_CPE, TXT_SERIE", new MySqlParameter("@cli", cliente));
        }
        /// <summary>Un renglon por ticket de resumen diario sin respuesta, con su rango de claves.</summary>
        public bool ConsultaTicket_Resumen_DA(ref DataTable oData, string cliente)
        {
            return new ClsConexionMysql().EjecutarConsulta(ref oData, "SELECT TICKET_ID_RECEP_SUNAT, MIN(NUM_CPE) AS NUM_CPE_MIN, MAX(NUM_CPE) AS NUM_CPE_MAX FROM tbl_cpe_cabecera "
                + "WHERE COD_CLIENTE_EMIS = @cli AND COD_ESTADO_DOC = '01' AND IFNULL(TXT_CORRELATIVO_RESUMEN, '') <> '' AND IFNULL(TICKET_ID_RECEP_SUNAT, '') <> '' "
                + "GROUP BY TICKET_ID_RECEP_SUNAT", new MySqlParameter("@cli", cliente));
        }
        /// <summary>Boletas y notas de serie B del cliente con baja pedida que aun no van como baja en un resumen.</summary>
        public bool ObtenerCbResumenes(ref DataTable pCursorResumenes, string cliente)
        {
            return new ClsConexionMysql().EjecutarConsulta(ref pCursorResumenes, "SELECT NUM_CPE FROM tbl_cpe_cabecera WHERE COD_CLIENTE_EMIS = @cli AND " + Resumen
                + "AND " + BajaPedida + "AND IFNULL(ESTAD_ITEM, '') <> '3'", new MySqlParameter("@cli", cliente));
        }
        /// <summary>
        /// Bajas pedidas y aun no comunicadas: de serie F aceptadas sin ticket de baja, y de serie B que
        /// aun no van como baja en un resumen.
        /// </summary>
        public bool ObtenerPedientesaEnvio_ComunicacionBaja_DA(ref DataTable dtPendientesEnvio, string cliente)
        {
            return new ClsConexionMysql().EjecutarConsulta(ref dtPendientesEnvio, "SELECT COD_TIP_CPE, TXT_SERIE, FEC_EMIS, FEC_GENER_BAJA FROM tbl_cpe_cabecera WHERE COD_CLIENTE_EMIS = @cli AND " + BajaPedida
                + "AND ((TXT_SERIE LIKE 'F%' AND COD_ESTADO_SUNAT = '101' AND IFNULL(TICKET_ID_RECEP_SUNAT, '') = '') OR (TXT_SERIE LIKE 'B%' AND IFNULL(ESTAD_ITEM, '') <> '3'))",
                new MySqlParameter("@cli", cliente));
        }
        /// <summary>
        /// Resumen o baja enviado: un intento mas en los documentos de la lista (claves separadas por
        /// comas) y, con ticket, el ticket y el identificador (RC-... o RA-...) en su columna.
        /// </summary>
        public bool ActualizarEnvioResumen_DA(string numCpes, string ticket, string identificador)
        {
            DataTable dt = new DataTable();
            return new ClsConexionMysql().EjecutarConsulta(ref dt, "UPDATE tbl_cpe_cabecera SET FLAG_NUM_INT = FLAG_NUM_INT + 1, FECHA_ENVIO_SUNAT = NOW(), TICKET_ID_RECEP_SUNAT = @ticket, "
                + "TXT_CORRELATIVO_RESUMEN = IF(@id LIKE 'RC%', @id, TXT_CORRELATIVO_RESUMEN), TXT_CORRELATIVO_BAJA = IF(@id LIKE 'RA%', @id, TXT_CORRELATIVO_BAJA) "
                + "WHERE FIND_IN_SET(NUM_CPE, @lista)", new MySqlParameter("@ticket", ticket), new MySqlParameter("@id", identificador), new MySqlParameter("@lista", numCpes));
        }
        /// <summary>
        /// Respuesta de SUNAT en los documentos de la lista o en los de un ticket (claves numMin a numMax).
        /// Una linea de baja (ESTAD_ITEM 3) aceptada queda en 105; un 105 deja el correo pendiente.
        /// </summary>
        public bool ActualizarRespuestaLista_DA(string numCpes, string ticket, string numMin, string numMax, string estadoDoc, string estadoSunat, string codigo, string mensaje)
        {
            DataTable dt = new DataTable();
            return new ClsConexionMysql().EjecutarConsulta(ref dt, "UPDATE tbl_cpe_cabecera SET COD_ESTADO_DOC = @doc, COD_ESTADO_SUNAT = IF(@sunat = '101' AND ESTAD_ITEM = '3', '105', @sunat), "
                + "COD_RPTA_ENVIO_SUNAT = @cod, TXT_RESP = @msg, FECHA_RECP_SUNAT = IF(@doc = '02', NOW(), FECHA_RECP_SUNAT), FLAG_CORREO = IF(COD_ESTADO_SUNAT = '105', '0', FLAG_CORREO) "
                + "WHERE FIND_IN_SET(NUM_CPE, @lista) OR (TICKET_ID_RECEP_SUNAT = @ticket AND NUM_CPE BETWEEN @min AND @max)",
                new MySqlParameter("@doc", estadoDoc), new MySqlParameter("@sunat", estadoSunat), new MySqlParameter("@cod", codigo), new MySqlParameter("@msg", mensaje),
                new MySqlParameter("@lista", numCpes), new MySqlParameter("@ticket", ticket), new MySqlParameter("@min", numMin), new MySqlParameter("@max", numMax));
        }
        /// <summary>Siguiente numero del dia para un resumen (prefijo "RC-aaaammdd-") o una baja ("RA-aaaammdd-") del cliente.</summary>
        public bool SiguienteNumeroResumen_DA(ref DataTable dt, string cliente, string prefijo)
        {
            return new ClsConexionMysql().EjecutarConsulta(ref dt, "SELECT IFNULL(MAX(CAST(SUBSTRING_INDEX(ID, '-', -1) AS SIGNED)), 0) + 1 AS NUMERO FROM "
                + "(SELECT TXT_CORRELATIVO_RESUMEN AS ID FROM tbl_cpe_cabecera WHERE COD_CLIENTE_EMIS = @cli AND TXT_CORRELATIVO_RESUMEN LIKE @pref "
                + "UNION SELECT TXT_CORRELATIVO_BAJA FROM tbl_cpe_cabecera WHERE COD_CLIENTE_EMIS = @cli AND TXT_CORRELATIVO_BAJA LIKE @pref) t",
                new MySqlParameter("@cli", cliente), new MySqlParameter("@pref", prefijo + "%"));
        }
        /// <summary>
        /// Facturas y notas de serie F del cliente aun sin respuesta de SUNAT, por debajo del limite
        /// de intentos (parametro 020).
        /// </summary>
        public bool ObtenerReintentosEnvioDA(ref DataTable dtPendientesEnvio, string cliente)
        {
            return Pendientes(ref dtPendientesEnvio, "tbl_cpe_cabecera", cliente, "AND (COD_TIP_CPE = '01' OR (COD_TIP_CPE IN ('07', '08') AND TXT_SERIE LIKE 'F%')) ");
        }
        /// <summary>Guias de remision del cliente aun sin respuesta de SUNAT, por debajo del limite de intentos (020).</summary>
        public bool ObtenerReintentosEnvioGuiaRemisionDA(ref DataTable dtPendientesEnvio, string cliente)
        {
            return Pendientes(ref dtPendientesEnvio, "tbl_cpe_cabecera_guia_remision", cliente);
        }
        /// <summary>Comprobantes de retencion del cliente aun sin respuesta de SUNAT, por debajo del limite de intentos (020).</summary>
        public bool ObtenerReintentosEnvioRETDA(ref DataTable dtPendientesEnvio, string cliente)
        {
            return Pendientes(ref dtPendientesEnvio, "tbl_cpe_cabecera_ret", cliente);
        }

        private static bool Pendientes(ref DataTable dt, string tabla, string cliente, string filtro = "")
        {
            return new ClsConexionMysql().EjecutarConsulta(ref dt, "SELECT COD_TIP_CPE, NUM_CPE FROM " + tabla + " WHERE COD_CLIENTE_EMIS = @cli AND COD_ESTADO_DOC = '01' AND COD_ESTADO_SUNAT <> '104' " + filtro
                + "AND FLAG_NUM_INT < (SELECT IFNULL(MAX(CAST(TXT_VALOR_PARAMETRO AS SIGNED)), 0) FROM tbl_parametros WHERE COD_CLIENTE = @cli AND COD_PARAMETRO = '020') ORDER BY NUM_CPE",
                new MySqlParameter("@cli", cliente));
        }
    }
}
