/*
 * Reads and updates electronic receipts (CPE) stored in MySQL for the sending service. It covers
 * headers, lines, instalments, advances, retentions, shipping guides and documents waiting for a
 * daily summary or a cancellation notice. Each method builds one parameterised SQL statement, runs
 * it through a new ClsConexionMysql, and returns EjecutarConsulta's bool. Read methods fill the
 * caller's DataTable through ref. Updates pass a local table that is thrown away. No state is kept
 * between calls, so methods can be called in any order.
 */
using GARTALIO_BE;
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Data;

namespace GARTALIO_DA
{
    /// <summary>
    /// Nothing here wraps EjecutarConsulta in try/catch, so any exception it throws reaches the
    /// caller, unlike the logging wrapper used by ClsConsultas_DA.
    /// </summary>
    public class ClsCpe_Cabecera_DA
    {
        /// <summary>
        /// Respuesta de SUNAT de un documento de tbl_cpe_cabecera: estados, codigo y texto, fecha de
        /// recepcion (solo con respuesta) y un intento mas.
        /// </summary>
        public bool ActualizarRespuestaSunat_DA(string numCpe, string estadoDoc, string estadoSunat, string codigo, string mensaje, string tabla = "tbl_cpe_cabecera")
        {
            DataTable dt = new DataTable();
            // FECHA_RECP_SUNAT is set to NOW() only when estadoDoc is '02'; any other state writes
            // the column back unchanged. FLAG_NUM_INT counts calls, with NULL treated as 0, so
            // NULL becomes 1 and 2 becomes 3. The table name is spliced into the text rather than
            // bound as a parameter, so it must name a table that has these columns.
            return new ClsConexionMysql().EjecutarConsulta(ref dt, "UPDATE " + tabla + " SET COD_ESTADO_DOC = @doc, COD_ESTADO_SUNAT = @sunat, "
                + "COD_RPTA_ENVIO_SUNAT = @cod, TXT_RESP = @msg, FECHA_RECP_SUNAT = IF(@doc = '02', NOW(), FECHA_RECP_SUNAT), "
                + "FLAG_NUM_INT = IFNULL(FLAG_NUM_INT, 0) + 1 WHERE NUM_CPE = @num",
                new MySqlParameter("@doc", estadoDoc), new MySqlParameter("@sunat", estadoSunat), new MySqlParameter("@cod", codigo),
                new MySqlParameter("@msg", mensaje), new MySqlParameter("@num", numCpe));
        }

        public bool Actualizar_FechaEnvio_SunatRetencion_DA(string numCpe, string codCli)
        {
            DataTable dt = new DataTable();
            // The retention table is matched on both NUM_CPE and the issuing client, so the same
            // number under another client is left untouched.
            return new ClsConexionMysql().EjecutarConsulta(ref dt, "UPDATE tbl_cpe_cabecera_ret SET FECHA_ENVIO_SUNAT = NOW() WHERE NUM_CPE = @num AND COD_CLIENTE_EMIS = @cli",
                new MySqlParameter("@num", numCpe), new MySqlParameter("@cli", codCli));
        }
        public bool Actualizar_FechaEnvio_Sunat_DA(string numCpe)
        {
            DataTable dt = new DataTable();
            // Only the timestamp changes; states and the attempt counter are left as they are.
            return new ClsConexionMysql().EjecutarConsulta(ref dt, "UPDATE tbl_cpe_cabecera SET FECHA_ENVIO_SUNAT = NOW() WHERE NUM_CPE = @num", new MySqlParameter("@num", numCpe));
        }
        public bool Actualizar_FechaEnvio_Sunat_GuiaRemision_DA(string numCpe)
        {
            DataTable dt = new DataTable();
            return new ClsConexionMysql().EjecutarConsulta(ref dt, "UPDATE tbl_cpe_cabecera_guia_remision SET FECHA_ENVIO_SUNAT = NOW() WHERE NUM_CPE = @num", new MySqlParameter("@num", numCpe));
        }
        public bool ObtenerAnticiposDA(ref DataTable dt, string pnumcpe)
        {
            // No ORDER BY, so advances come back in whatever order the server returns them.
            return new ClsConexionMysql().EjecutarConsulta(ref dt, "SELECT TXT_SERIE, TXT_CORRELATIVO, COD_AFECTAC_IGV, COD_REL_ATRI, MONTO FROM tbl_cpe_anticipo WHERE NUM_CPE = @num",
                new MySqlParameter("@num", pnumcpe));
        }
        /// <summary>
        /// Cabecera del portal con los datos UBL del emisor, la suma de los valores de venta de sus
        /// lineas (SUMATORIA_VAL_VENTA) y MNT_TOT_A_PERCIBIR como MNT_TOT_MAS_PERCEPCION.
        /// </summary>
        public bool ObtenerCabeceraDA(ref DataTable dt, string TipoCpe, string pnumcpe)
        {
            // SUMATORIA_VAL_VENTA comes from a correlated subquery over the lines; IFNULL turns a
            // header with no lines into 0. The inner JOIN on tbl_cliente means a header whose
            // issuer has no client row gives an empty table.
            return new ClsConexionMysql().EjecutarConsulta(ref dt, "SELECT c.*, cl.TXT_RESOLUCION_SUNAT, cl.TXT_VERS_UBL, cl.TXT_VERS_ESTRUCT_UBL, c.MNT_TOT_A_PERCIBIR AS MNT_TOT_MAS_PERCEPCION, "
                + "(SELECT IFNULL(SUM(d.VAL_VTA_ITEM), 0) FROM tbl_cpe_det_cabecera d WHERE d.NUM_CPE = c.NUM_CPE) AS SUMATORIA_VAL_VENTA "
                + "FROM tbl_cpe_cabecera c JOIN tbl_cliente cl ON cl.COD_CLIENTE = c.COD_CLIENTE_EMIS WHERE c.NUM_CPE = @num AND c.COD_TIP_CPE = @tipo",
                new MySqlParameter("@num", pnumcpe), new MySqlParameter("@tipo", TipoCpe));
        }
        /// <summary>Cabecera del documento en la BD intermedia, para su PDF.</summary>
        public bool ObtenerCabeceraPDF_DA(ref DataTable dt, string pRuc, string pTipodoc, string pSerie, string pCorrelativo, string pCliente)
        {
            // Uses the same aliases as ObtenerCabeceraDA, so PDF code reads the same column names,
            // but there is no SUMATORIA_VAL_VENTA here. Rows with COD_IDEN_CB NULL do not match
            // the '' comparison.
            return new ClsConexionMysql().EjecutarConsulta(ref dt, "SELECT c.*, cl.TXT_RESOLUCION_SUNAT, cl.TXT_VERS_UBL, cl.TXT_VERS_ESTRUCT_UBL, c.MNT_TOT_A_PERCIBIR AS MNT_TOT_MAS_PERCEPCION "
                + "FROM tbl_inter_cabecera c JOIN tbl_cliente cl ON cl.COD_CLIENTE = c.COD_CLIENTE_EMIS WHERE c.NUM_RUC_EMIS = @ruc AND c.COD_TIP_CPE = @tipo "
                + "AND c.TXT_SERIE = @serie AND c.TXT_CORRELATIVO = @corr AND c.COD_CLIENTE_EMIS = @cli AND c.COD_IDEN_CB = ''",
                new MySqlParameter("@ruc", pRuc), new MySqlParameter("@tipo", pTipodoc), new MySqlParameter("@serie", pSerie),
                new MySqlParameter("@corr", pCorrelativo), new MySqlParameter("@cli", pCliente));
        }
        /// <summary>Comprobante de retencion del cliente con los datos de su emisor (agente de retencion).</summary>
        public bool ObtenerCabeceraRETDA(ref DataTable dt, string TipoCpe, string pnumcpe, string codCli)
        {
            // The issuer's address and identity columns come from tbl_cliente. The country code is
            // the fixed literal 'PE', not a stored value.
            return new ClsConexionMysql().EjecutarConsulta(ref dt, "SELECT r.*, cl.NUM_RUC_EMIS, cl.NOM_RZN_SOC_EMIS, cl.COD_TIP_NIF_EMIS, cl.COD_UBI_EMIS, cl.TXT_DMCL_FISC_EMIS, cl.TXT_PROV_EMIS, "
                + "cl.TXT_DPTO_EMIS, cl.TXT_DISTR_EMIS, cl.TXT_URB_EMIS, 'PE' AS TXT_COD_PAIS_EMIS, cl.TXT_VERS_UBL, cl.TXT_VERS_ESTRUCT_UBL FROM tbl_cpe_cabecera_ret r "
                + "JOIN tbl_cliente cl ON cl.COD_CLIENTE = r.COD_CLIENTE_EMIS WHERE r.NUM_CPE = @num AND r.COD_TIP_CPE = @tipo AND r.COD_CLIENTE_EMIS = @cli",
                new MySqlParameter("@num", pnumcpe), new MySqlParameter("@tipo", TipoCpe), new MySqlParameter("@cli", codCli));
        }
        /// <summary>
        /// Boletas y notas de serie B del cliente emitidas el dia pfechaemision ("yyyy-MM-dd") que esperan
        /// el resumen diario; en dtParametroNumCpeIntermedia, el emisor y sus versiones UBL.
        /// </summary>
        public bool ObtenerCabeceraResumenBolDA(ref DataTable dt, ref DataTable dtParametroNumCpeIntermedia, string pfechaemision, string codCli)
        {
            // The issuer query's result is not checked; the method's return value comes from the
            // document query alone.
            new ClsConexionMysql().EjecutarConsulta(ref dtParametroNumCpeIntermedia, "SELECT NUM_RUC_EMIS, NOM_RZN_SOC_EMIS, COD_TIP_NIF_EMIS, TXT_RESOLUCION_SUNAT, TXT_VERS_UBL, TXT_VERS_ESTRUCT_UBL "
                + "FROM tbl_cliente WHERE COD_CLIENTE = @cli", new MySqlParameter("@cli", codCli));
            // Computed columns: serie B001 and correlativo 123 give TXT_SERIECORRELATIVO
            // "B001-123". Missing reference parts become empty, so TXT_SERIECORRELATIVOREF can be
            // just "-". Mensaje reads 'CPE por declarar' when ESTAD_ITEM is NULL or empty. The
            // three COD_TIP_* columns are constants on every row. The Resumen condition text is
            // inserted before the fixed filters, and @fec is compared with DATE(FEC_EMIS).
            return new ClsConexionMysql().EjecutarConsulta(ref dt, "SELECT *, '' AS NUMCPE_REGISTROBAJA, CONCAT(TXT_SERIE, '-', TXT_CORRELATIVO) AS TXT_SERIECORRELATIVO, "
                + "CONCAT(IFNULL(TXT_SERIE_REF, ''), '-', IFNULL(TXT_CORRELATIVO_CPE_REF, '')) AS TXT_SERIECORRELATIVOREF, IF(IFNULL(ESTAD_ITEM, '') = '', 'CPE por declarar', '') AS Mensaje, "
                + "'03' AS COD_TIP_INAFECTO, '02' AS COD_TIP_EXONERADO, '05' AS COD_TIP_GRATUITAS FROM tbl_cpe_cabecera WHERE COD_CLIENTE_EMIS = @cli AND " + Cls_Servicio_Envio_DA.Resumen
                + "AND COD_ESTADO_DOC = '01' AND COD_ESTADO_SUNAT <> '104' AND IFNULL(TICKET_ID_RECEP_SUNAT, '') = '' AND DATE(FEC_EMIS) = @fec ORDER BY NUM_CPE",
                new MySqlParameter("@cli", codCli), new MySqlParameter("@fec", pfechaemision));
        }
        /// <summary>
        /// Documentos de serie F del cliente, del tipo y de las fechas de emision y de baja dadas, que
        /// esperan su comunicacion de baja; VALID "104" cuando ya llegaron al limite de intentos (020).
        /// </summary>
        public bool ObtenerCabecera_ComunicacionBajaDA(ref DataTable dt, string TipoCpe, string fechaemis_min, string fechagen_baja, string pcodcli)
        {
            // VALID compares the attempt counter with the largest numeric value of parameter '020'
            // for the client. With a limit of 3, FLAG_NUM_INT 3 gives '104' and 2 gives ''. With
            // no '020' row the limit is 0, so any non-NULL counter gives '104'. A NULL counter
            // makes the comparison NULL, which gives ''.
            return new ClsConexionMysql().EjecutarConsulta(ref dt, "SELECT c.*, cl.TXT_VERS_UBL, cl.TXT_VERS_ESTRUCT_UBL, IF(c.FLAG_NUM_INT >= (SELECT IFNULL(MAX(CAST(TXT_VALOR_PARAMETRO AS SIGNED)), 0) "
                + "FROM tbl_parametros WHERE COD_CLIENTE = @cli AND COD_PARAMETRO = '020'), '104', '') AS VALID FROM tbl_cpe_cabecera c JOIN tbl_cliente cl ON cl.COD_CLIENTE = c.COD_CLIENTE_EMIS "
                + "WHERE c.COD_CLIENTE_EMIS = @cli AND c.COD_TIP_CPE = @tipo AND c.TXT_SERIE LIKE 'F%' AND " + Cls_Servicio_Envio_DA.BajaPedida
                + "AND c.COD_ESTADO_SUNAT = '101' AND IFNULL(c.TICKET_ID_RECEP_SUNAT, '') = '' AND DATE(c.FEC_EMIS) = @emis AND DATE(c.FEC_GENER_BAJA) = @baja ORDER BY c.NUM_CPE",
                new MySqlParameter("@cli", pcodcli), new MySqlParameter("@tipo", TipoCpe), new MySqlParameter("@emis", fechaemis_min), new MySqlParameter("@baja", fechagen_baja));
        }
        public bool ObtenerCabecera_GUIAREMISION_DA(ref DataTable dt, string pnumcpe)
        {
            // Returns the whole guide header; an unknown number gives an empty table.
            return new ClsConexionMysql().EjecutarConsulta(ref dt, "SELECT * FROM tbl_cpe_cabecera_guia_remision WHERE NUM_CPE = @num", new MySqlParameter("@num", pnumcpe));
        }
        /// <summary>
        /// Cuenta (inProc) los documentos aun sin respuesta de SUNAT recibidos antes de fechaCorte; sin fila cuando no hay.
        /// </summary>
        public bool ObtenerConteoRegistrosProcesoDA(string fechaCorte, ref DataTable dtLotes)
        {
            // HAVING COUNT(*) > 0 removes the single aggregate row when the count is zero. Callers
            // therefore see no rows instead of a row holding 0. FEC_RECP_DOC1 is compared with
            // fechaCorte as the server converts it.
            return new ClsConexionMysql().EjecutarConsulta(ref dtLotes, "SELECT COUNT(*) AS inProc FROM tbl_cpe_cabecera " +
                "WHERE COD_ESTADO_DOC = '01' AND FEC_RECP_DOC1 < @corte HAVING COUNT(*) > 0", new MySqlParameter("@corte", fechaCorte));
        }
        public bool ObtenerCreditoCuotaDA(ref DataTable dt, string pnumcpe)
        {
            // Sorted by NUM_CUOTA so instalments come back in payment order, 1, 2, 3.
            return new ClsConexionMysql().EjecutarConsulta(ref dt, "SELECT NUM_CPE, NUM_CUOTA, MNT_CRDT_CTA, FCHA_CTA FROM tbl_cpe_credito_cuota WHERE NUM_CPE = @num ORDER BY NUM_CUOTA",
                new MySqlParameter("@num", pnumcpe));
        }
        public bool ObtenerDetCabeceraDA(ref DataTable dt, string pnumcpe)
        {
            // SUBTOTAL repeats IMPORTE_TOTAL_ITEM under the alias that
            // ObtenerDetCabecera_INTERMEDIA_DA also produces. Both line sources can then be read
            // with the same column name.
            return new ClsConexionMysql().EjecutarConsulta(ref dt, "SELECT *, IMPORTE_TOTAL_ITEM AS SUBTOTAL FROM tbl_cpe_det_cabecera WHERE NUM_CPE = @num ORDER BY NUM_LIN_ITEM",
                new MySqlParameter("@num", pnumcpe));
        }
        public bool ObtenerDetCabecera_GUIAREMISION_DA(ref DataTable dt, string pnumcpe)
        {
            // Sorted by NUM_LIN_ITEM so guide lines keep their item order.
            return new ClsConexionMysql().EjecutarConsulta(ref dt, "SELECT * FROM tbl_cpe_det_guia_remision WHERE NUM_CPE = @num ORDER BY NUM_LIN_ITEM", new MySqlParameter("@num", pnumcpe));
        }
        /// <summary>Lineas del documento pnumcpe (clave de la BD intermedia) del cliente.</summary>
        public bool ObtenerDetCabecera_INTERMEDIA_DA(ref DataTable dt, string TipoCpe, string pnumcpe, string codCli)
        {
            // Lines are selected by the intermediate key NUM_CPE_INTERMEDIA and the issuing client
            // only.
            return new ClsConexionMysql().EjecutarConsulta(ref dt, "SELECT *, IMPORTE_TOTAL_ITEM AS SUBTOTAL FROM tbl_inter_detalle WHERE NUM_CPE_INTERMEDIA = @num AND COD_CLIENTE_EMIS = @cli ORDER BY NUM_LIN_ITEM",
                new MySqlParameter("@num", pnumcpe), new MySqlParameter("@cli", codCli));
        }
        /// <summary>Documentos relacionados y pagos del comprobante de retencion.</summary>
        public bool ObtenerDetCabecera_RETDA(ref DataTable dt, string TipoCpe, string pnumcpe, string codCli)
        {
            // Also filtered by the issuing client, matching the header lookup in
            // ObtenerCabeceraRETDA.
            return new ClsConexionMysql().EjecutarConsulta(ref dt, "SELECT * FROM tbl_cpe_det_ret WHERE NUM_CPE = @num AND COD_CLIENTE_EMIS = @cli ORDER BY NUM_LIN_ITEM",
                new MySqlParameter("@num", pnumcpe), new MySqlParameter("@cli", codCli));
        }
        public bool ObtenerIdCabecera(ref DataTable dtNumCpe, string tipCpe, string serie, string correlativo, string cliente)
        {
            // Finds the portal key from type, series, number and client. No match gives an empty
            // table. Several matching headers would all be returned, one NUM_CPE per row.
            return new ClsConexionMysql().EjecutarConsulta(ref dtNumCpe, "SELECT NUM_CPE FROM tbl_cpe_cabecera WHERE COD_TIP_CPE = @tipo AND TXT_SERIE = @serie AND TXT_CORRELATIVO = @corr AND COD_CLIENTE_EMIS = @cli",
                new MySqlParameter("@tipo", tipCpe), new MySqlParameter("@serie", serie), new MySqlParameter("@corr", correlativo), new MySqlParameter("@cli", cliente));
        }
        public bool ObtenerRetencionDA(ref DataTable dt, string pnumcpe)
        {
            // Only the four retention columns are read, with no ordering, for the given NUM_CPE.
            return new ClsConexionMysql().EjecutarConsulta(ref dt, "SELECT RETENCION_CODIGO, RETENCION_FACTOR, RETENCION_MONTO, RETENCION_BASE FROM tbl_cpe_retencion WHERE NUM_CPE = @num",
                new MySqlParameter("@num", pnumcpe));
        }
    }
}
