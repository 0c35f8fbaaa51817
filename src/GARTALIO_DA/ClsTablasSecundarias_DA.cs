/*
 * Reads small lookup tables (document types, states, currencies, correlatives) and folder paths
 * stored by parameter code. Catalogue reads go through one helper that logs and returns false on
 * an exception. The path lookups call the connection directly.
 */
using GARTALIO_UTIL;
using MySqlConnector;
using System;
using System.Data;

namespace GARTALIO_DA
{
    public class ClsTablasSecundarias_DA
    {
        /// <summary>
        /// Shared by both path lookups. A code may match several rows, and the XML/PDF lookup uses
        /// only the first.
        /// </summary>
        private const string ConsultaRuta = "SELECT TXT_VALOR_PARAMETRO FROM tbl_rutas WHERE COD_PARAMETRO = @cod";

        public bool ObTipoDocumentoDA(ref DataTable oData)
        {
            return Catalogo(ref oData, "SELECT COD_TIP_CPE, TXT_DESCR_CPE FROM tbl_cpe ORDER BY COD_TIP_CPE");
        }

        /// <summary>Cero filas cuando no hay correlativo guardado para el tipo, serie y cliente.</summary>
        public bool ObetenerUltimoCorrelativoDA(ref DataTable dt, string ptipocpe, string pserie, string codEmis)
        {
            // The correlative comes back as text in TXT_CORRELATIVO. All three keys must match, so
            // the same series under another client or another type gives zero rows.
            return Catalogo(ref dt, "SELECT TXT_CORRELATIVO FROM tbl_correlativo WHERE COD_TIP_CPE = @tipo AND TXT_SERIE = @serie AND COD_CLIENTE_EMIS = @cli",
                new MySqlParameter("@tipo", ptipocpe), new MySqlParameter("@serie", pserie), new MySqlParameter("@cli", codEmis));
        }

        public bool ObjCorrelativoDA(ref DataTable oData)
        {
            return Catalogo(ref oData, "SELECT COD_CLIENTE_EMIS, COD_TIP_CPE, TXT_SERIE, TXT_CORRELATIVO FROM tbl_correlativo ORDER BY COD_CLIENTE_EMIS, COD_TIP_CPE, TXT_SERIE");
        }

        public bool ObjEstadoDocDA(ref DataTable oData)
        {
            return Catalogo(ref oData, "SELECT COD_ESTADO_DOC, TXT_DESCR_ESTADO FROM tbl_estado_doc ORDER BY COD_ESTADO_DOC");
        }

        public bool ObjEstadoSunatDA(ref DataTable oData)
        {
            return Catalogo(ref oData, "SELECT COD_ESTADO_SUNAT, TXT_DESCR_ESTADO FROM tbl_estado_sunat ORDER BY COD_ESTADO_SUNAT");
        }

        public bool ObjMonedaDA(ref DataTable oData)
        {
            return Catalogo(ref oData, "SELECT COD_MND, TXT_DESCR_MND FROM tbl_moneda ORDER BY COD_MND");
        }

        /// <summary>Carpeta de la ruta cod_ruta en Template; false si no existe.</summary>
        public bool ObtenerRuta(ref DataTable Rutas, ref string Template, string cod_ruta)
        {
            return ObtenerRutaXML_PDF_DA(ref Rutas, ref Template, cod_ruta);
        }

        /// <summary>
        /// Leaves the value in the table, and the caller reads it from TXT_VALOR_PARAMETRO.
        /// </summary>
        public bool ObtenerRutaJson_DA(ref DataTable dt, string cod_parametro)
        {
            return new ClsConexionMysql().EjecutarConsulta(ref dt, ConsultaRuta, new MySqlParameter("@cod", cod_parametro));
        }

        /// <summary>Carpeta de la ruta cod_ruta en RutaDocumento; false si no existe.</summary>
        public bool ObtenerRutaXML_PDF_DA(ref DataTable Rutas, ref string RutaDocumento, string cod_ruta)
        {
            // The query's own result is ignored; success is decided only by whether a row came
            // back.
            new ClsConexionMysql().EjecutarConsulta(ref Rutas, ConsultaRuta, new MySqlParameter("@cod", cod_ruta));
            if (Rutas.Rows.Count == 0)
                return false;
            // When several rows match, the first one wins. A null value becomes an empty string
            // through ToString.
            RutaDocumento = Rutas.Rows[0]["TXT_VALOR_PARAMETRO"].ToString();
            return true;
        }

        /// <summary>
        /// params lets catalogues without a filter pass no parameters at all.
        /// </summary>
        private static bool Catalogo(ref DataTable oData, string consulta, params MySqlParameter[] parametros)
        {
            try
            {
                return new ClsConexionMysql().EjecutarConsulta(ref oData, consulta, parametros);
            }
            catch (Exception ex)
            {
                ClsLog.Debug("Fallo al consultar la tabla secundaria: " + ex.Message);
                return false;
            }
        }
    }
}
