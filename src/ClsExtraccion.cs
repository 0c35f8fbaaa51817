/*
 * Runs the extraction and builds the MySQL statements that copy daily-summary rows out of
 * tbl_cpe_cabecera. ObtenerResumenesBL reads header rows whose COD_IDEN_RD is 'RC'.
 * InsertarNuevoResumenBL copies thirteen columns of such a row into
 * tbl_cpe_cabecera_resumen_diario and returns the new id. ActualizarDetallesConNuevoResumenBL sets
 * a summary number on the listed headers. ActualizarResumenMigrado sets COD_IDEN_RD to 'M', which
 * removes the row from ObtenerResumenesBL's results. String values reach the SQL text through
 * EscaparValor, and dates through fixed formatting.
 */
using System;
using System.Data;
using System.Linq;
using GARTALIO_DA;

namespace TALLETIA
{


    public class ClsExtraccion
    {
        /// <summary>
        /// Runs the extraction through ClsProcesoExtrac_BL and returns true whenever that call
        /// returns. Any exception propagates to the caller.
        /// </summary>
        public bool ObjProceso_Extraccion()
        {
            ClsProcesoExtrac_BL objProceso = new ClsProcesoExtrac_BL();
            objProceso.ObjProcesoExtraccion();
            return true;
        }

        public DataTable ObtenerResumenesBL()
        {
            ClsConexionMysql mysql = new ClsConexionMysql();
            // The selected columns are the thirteen that InsertarNuevoResumenBL reads, plus
            // NUM_CPE and NUM_CPE_RESUMEN, so a row of this table can be passed to it directly.
            string query = "select NUM_CPE, NUM_CPE_RESUMEN, COD_ESTADO_DOC, COD_ESTADO_SUNAT, COD_ERROR_SUNAT, COD_CLIENTE_EMIS, TICKET_ID_RECEP_SUNAT, COD_RPTA_ENVIO_SUNAT, FECHA_ENVIO_SUNAT, FECHA_RECP_SUNAT, FEC_GENE_DOC_SUNAT, FEC_EMIS, FEC_RECP_DOC2, TXT_CORRELATIVO_RESUMEN, FEC_BOL_RESUM_AFEC from tbl_cpe_cabecera where COD_IDEN_RD = 'RC';";
            return mysql.EjecutarConsulta(query);
        }

        public DataTable ObtenerDetallesResumenBL(string codCliente, string numCpe)
        {
            try
            {
                ClsConexionMysql mysql = new ClsConexionMysql();
                // Matches headers to the detail rows of summary numCpe by type, series and the
                // detail's TXT_CORRELATIVO_INICIAL. The join with tbl_cpe keeps only types present
                // there. The client filter applies to both the details and the headers.
                string queryConsulta = "SELECT cab.NUM_CPE FROM tbl_cpe_cabecera cab "
                    + "INNER JOIN (SELECT detbol.COD_TIP_CPE AS COD_TIP_CPE, detbol.TXT_SERIE AS TXT_SERIE, detbol.TXT_CORRELATIVO_INICIAL AS TXT_CORRELATIVO, detbol.TXT_CORRELATIVO_FINAL AS CORRELETIVO_FINAL FROM tbl_det_resumen_boletas AS detbol INNER JOIN tbl_cpe AS cpe ON detbol.COD_TIP_CPE = cpe.COD_TIP_CPE "
                    + $"WHERE detbol.NUM_CPE = '{EscaparValor(numCpe)}' "
                    + $"AND detbol.COD_CLIENTE = '{EscaparValor(codCliente)}') ccb "
                    + "ON cab.TXT_CORRELATIVO = ccb.TXT_CORRELATIVO AND cab.COD_TIP_CPE = ccb.COD_TIP_CPE AND cab.TXT_SERIE = ccb.TXT_SERIE "
                    + $"AND cab.COD_CLIENTE_EMIS = '{EscaparValor(codCliente)}';";

                return mysql.EjecutarConsulta(queryConsulta);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public int InsertarNuevoResumenBL(DataRow datos)
        {
            try
            {
                ClsConexionMysql mysql = new ClsConexionMysql();
                // An empty date column is written as DateTime.MinValue in the same yyyy-MM-dd
                // HH:mm:ss format, because DBNull prints as an empty string. FEC_EMIS and
                // FEC_BOL_RESUM_AFEC are cast directly, so they must hold DateTime values or the
                // cast throws.
                string query = "INSERT INTO tbl_cpe_cabecera_resumen_diario (COD_ESTADO_DOC,COD_ESTADO_SUNAT,COD_ERROR_SUNAT,COD_CLIENTE_EMIS,TICKET_ID_RECEP_SUNAT,COD_RPTA_ENVIO_SUNAT,FECHA_ENVIO_SUNAT,FECHA_RECP_SUNAT,FEC_GENE_DOC_SUNAT,FEC_EMIS,FEC_RECP_DOC2,TXT_CORRELATIVO_RESUMEN,FEC_BOL_RESUM_AFEC) "
                    + $"VALUES ('{EscaparValor(datos["COD_ESTADO_DOC"].ToString())}', '{EscaparValor(datos["COD_ESTADO_SUNAT"].ToString())}', '{EscaparValor(datos["COD_ERROR_SUNAT"].ToString())}', '{EscaparValor(datos["COD_CLIENTE_EMIS"].ToString())}', '{EscaparValor(datos["TICKET_ID_RECEP_SUNAT"].ToString())}', '{EscaparValor(datos["COD_RPTA_ENVIO_SUNAT"].ToString())}', '{(datos["FECHA_ENVIO_SUNAT"].ToString() == string.Empty ? DateTime.MinValue : (DateTime)datos["FECHA_ENVIO_SUNAT"]).ToString("yyyy-MM-dd HH:mm:ss")}', '{(datos["FECHA_RECP_SUNAT"].ToString() == string.Empty ? DateTime.MinValue : (DateTime)datos["FECHA_RECP_SUNAT"]).ToString("yyyy-MM-dd HH:mm:ss")}', '{(datos["FEC_GENE_DOC_SUNAT"].ToString() == string.Empty ? DateTime.MinValue : (DateTime)datos["FEC_GENE_DOC_SUNAT"]).ToString("yyyy-MM-dd HH:mm:ss")}', '{((DateTime)datos["FEC_EMIS"]).ToString("yyyy-MM-dd HH:mm:ss")}', '{(datos["FEC_RECP_DOC2"].ToString() == string.Empty ? DateTime.MinValue : (DateTime)datos["FEC_RECP_DOC2"]).ToString("yyyy-MM-dd HH:mm:ss")}', '{EscaparValor(datos["TXT_CORRELATIVO_RESUMEN"].ToString())}', '{((DateTime)datos["FEC_BOL_RESUM_AFEC"]).ToString("yyyy-MM-dd HH:mm:ss")}'); "
                    + $"select last_insert_id() as nuevoIdResumen;";
                // The insert and last_insert_id() run as one command text. The new id is parsed
                // from the nuevoIdResumen column of the first row returned.
                return int.Parse(mysql.EjecutarConsulta(query).Rows[0]["nuevoIdResumen"].ToString());
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public int ActualizarDetallesConNuevoResumenBL(string numResumen, string detallesAnidados)
        {
            try
            {
                ClsConexionMysql mysql = new ClsConexionMysql();
                // A comma list becomes a quoted IN list, so "A1, B2" gives 'A1','B2'. Null or
                // empty input yields a single '' entry.
                string listaDetalles = string.Join(",", (detallesAnidados ?? string.Empty).Split(',').Select(d => "'" + EscaparValor(d.Trim()) + "'"));
                string query = $"update tbl_cpe_cabecera set NUM_CPE_RESUMEN = '{EscaparValor(numResumen)}' where NUM_CPE in ({listaDetalles});";
                return mysql.EjecutaComando(query);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public int ActualizarResumenMigrado(string numRes)
        {
            try
            {
                ClsConexionMysql mysql = new ClsConexionMysql();
                string query = $"update tbl_cpe_cabecera set COD_IDEN_RD = 'M' where NUM_CPE = '{EscaparValor(numRes)}';";
                return mysql.EjecutaComando(query);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Backslashes are doubled first, then single quotes, so a\b becomes a\\b and a'b becomes
        /// a''b. Null becomes an empty string, which appears as '' in the SQL.
        /// </summary>
        private static string EscaparValor(string valor)
        {
            return valor == null ? string.Empty : valor.Replace("\\", "\\\\").Replace("'", "''");
        }
    }
}
