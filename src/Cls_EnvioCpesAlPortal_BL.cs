/*
 * Reads electronic-document state and SUNAT response rows through ClsConsultasMysql_DA and writes
 * per-row flags back. Each query method fills a DataTable through a ref argument, then appends one
 * new header object per row to the caller's list, turning empty date columns into null and other
 * dates into "yyyy-MM-dd HH:mm:ss" text. The update methods read the fields that the matching
 * query fills and AND together the result for each row, so one failed row makes the whole call
 * false. ConsultaEstado_EnvioCpesAlPortal_BL rethrows errors, while the other methods log them
 * through ClsLog.Debug and return false. Debug appends to a log file only when the "log" app
 * setting is true.
 */
using GARTALIO_BE;
using GARTALIO_DA;
using GARTALIO_UTIL;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.IO;

namespace TALLETIA
{
    /// <summary>
    /// Holds no per-instance state, and every method creates its own ClsConsultasMysql_DA, so one
    /// instance can be reused for any number of calls.
    /// </summary>
    public class Cls_EnvioCpesAlPortal_BL
    {
        /// <summary>
        /// Static, so it is shared by all instances; Debug overwrites it with the same fixed path
        /// on every call.
        /// </summary>
        public static string filename { get; set; }

        /// <summary>
        /// Convert.ToBoolean returns false for a missing "log" key but throws FormatException for
        /// text other than true or false. That exception reaches the caller, and inside
        /// ActualizarFlag_RespBL it turns the whole result into false.
        /// </summary>
        public static void Debug(string text)
        {


            // File.AppendText creates the file if it is missing, but not the folder; a missing
            // folder raises DirectoryNotFoundException.
            filename = Path.Combine("C:\\Servicios_PRISATRO\\Log\\", "WebService_Filas.log");

            if (Convert.ToBoolean(ConfigurationManager.AppSettings["log"]))
            {
                // Date and time come from one read of DateTime.Now, in the form
                // yyyyMMdd-HH:mm:ss.fff.
                String time = DateTime.Now.ToString("yyyyMMdd-HH:mm:ss.fff");
                // The file is opened and closed for each line, and the using block flushes the
                // writer before the next call.
                using (StreamWriter w = File.AppendText(filename))
                {
                    // Each record is the timestamp, a pipe, then the text, with no escaping of
                    // pipes or line breaks in the text.
                    w.WriteLine(time + "|" + text);
                }
            }

        }

        /// <summary>
        /// Returns true whenever it returns, because a false result from the query is raised as
        /// InvalidOperationException and every exception propagates. Rows are appended without
        /// clearing listacab, so it must be non-null and may already hold entries.
        /// </summary>
        public bool ConsultaEstado_EnvioCpesAlPortal_BL(ref List<FAC_CABECERA> listacab, string codCli, string cod_escenario)
        {
            bool procesoOK = false;
            FAC_CABECERA oCab = new FAC_CABECERA();
            DataTable listaMysql = new DataTable();
            ClsConsultasMysql_DA oClsConsultasMysql_DA = new ClsConsultasMysql_DA();
            try
            {
                // The data-access call fills listaMysql in place and reports success as its
                // result.
                procesoOK = oClsConsultasMysql_DA.ObjConsultaEstado_EnvioPortalCpes_DA(ref listaMysql, codCli, cod_escenario);

                if (!procesoOK)
                    throw new InvalidOperationException("Fallo al consultar estados Cpe en el Portal");

                // With zero rows the list is left unchanged and the method still returns true.
                if (listaMysql.Rows.Count > 0)
                {
                    foreach (DataRow fila in listaMysql.Rows)
                    {
                        // Each row needs its own object; reusing one would add the same reference
                        // repeatedly, and every entry would show the last row's values.
                        oCab = new FAC_CABECERA();
                        // ToString on a DBNull value gives an empty string, so null columns arrive
                        // as "" rather than null.
                        oCab.FK_NUM_CPE_INTERMEDIA = fila["FK_NUM_CPE_INTERMEDIA"].ToString();
                        oCab.COD_ESTD_SUNAT = fila["COD_ESTADO_SUNAT"].ToString();
                        oCab.EST_PROCESO = fila["COD_ESTADO_DOC"].ToString();
                        oCab.COD_CLIENTE_EMIS = fila["COD_CLIENTE_EMIS"].ToString();

                        listacab.Add(oCab);
                    }

                }

            }
            catch (Exception)
            {
                // Rethrowing with a bare throw keeps the original stack trace, so this catch
                // behaves as if there were no try block.
                throw;
            }
            return procesoOK;
        }


        /// <summary>
        /// Any exception here, including a failed query or an unparseable date, is logged and
        /// turns into false. Rows added to listacab before the failure stay in it, so callers may
        /// get a partial list with a false result.
        /// </summary>
        public bool ConsultaResp_EnvioSunat_BL(ref List<FAC_CABECERA> listacab, string codCli, string cod_escenario)
        {
            bool procesoOK = false;
            FAC_CABECERA oCab = new FAC_CABECERA();
            DataTable listaMysql = new DataTable();
            ClsConsultasMysql_DA oClsConsultasMysql_DA = new ClsConsultasMysql_DA();
            try
            {
                // Same pattern as the state query, but the failure is caught below instead of
                // reaching the caller.
                procesoOK = oClsConsultasMysql_DA.ObjConsultaResp_CpesEnvioSunat_DA(ref listaMysql, codCli, cod_escenario);

                if (!procesoOK)
                    throw new InvalidOperationException("Fallo al consultar estados Cpe en el Portal");

                if (listaMysql.Rows.Count > 0)
                {
                    // AsEnumerable yields the same rows as Rows, in the same order.
                    foreach (DataRow fila in listaMysql.AsEnumerable())
                    {

                        oCab = new FAC_CABECERA();

                        oCab.NUM_CPE = fila["NUM_CPE"].ToString();
                        oCab.FK_NUM_CPE_INTERMEDIA = fila["FK_NUM_CPE_INTERMEDIA"].ToString();
                        oCab.COD_TIP_CPE = fila["COD_TIP_CPE"].ToString();
                        oCab.TXT_SERIE = fila["TXT_SERIE"].ToString();
                        oCab.TXT_CORRELATIVO = fila["TXT_CORRELATIVO"].ToString();
                        oCab.COD_TIP_ESCENARIO = fila["COD_TIP_ESCENARIO"].ToString();


                        // A DBNull date becomes "" here, and the check below turns it into null
                        // rather than a formatted string.
                        string FEC_ENV_SUNAT = fila["FECHA_ENVIO_SUNAT"].ToString();
                        if (FEC_ENV_SUNAT == null || FEC_ENV_SUNAT == "")
                        {
                            oCab.FEC_ENV_SUNAT = null;
                        }
                        else
                        {
                            // The column text comes from the current culture, and
                            // Convert.ToDateTime parses with that same culture, so the round trip
                            // holds. HH gives a 24-hour clock, so a time of 2 PM is written as
                            // 14:00:00. Text that does not parse throws FormatException, which
                            // stops the loop at this row.
                            oCab.FEC_ENV_SUNAT = Convert.ToDateTime(FEC_ENV_SUNAT).ToString("yyyy-MM-dd HH:mm:ss");
                        }
                        oCab.TICKET_ID_RECEP_SUNAT = fila["TICKET_ID_RECEP_SUNAT"].ToString();


                        string FECHA_RECP_SUNAT = fila["FECHA_RECP_SUNAT"].ToString();
                        if (FECHA_RECP_SUNAT == null || FECHA_RECP_SUNAT == "")
                        {
                            oCab.FEC_RECEP_DOC_SUNAT = null;
                        }
                        else
                        {
                            oCab.FEC_RECEP_DOC_SUNAT = Convert.ToDateTime(FECHA_RECP_SUNAT).ToString("yyyy-MM-dd HH:mm:ss");
                        }


                        string FEC_GENE_DOC_SUNAT = fila["FEC_GENE_DOC_SUNAT"].ToString();
                        if (FEC_GENE_DOC_SUNAT == null || FEC_GENE_DOC_SUNAT == "")
                        {
                            oCab.FEC_GENE_DOC_SUNAT = null;
                        }
                        else
                        {
                            oCab.FEC_GENE_DOC_SUNAT = Convert.ToDateTime(FEC_GENE_DOC_SUNAT).ToString("yyyy-MM-dd HH:mm:ss");
                        }

                        // Note the rename: the column COD_RPTA_ENVIO_SUNAT feeds
                        // COD_RPTA_ENV_SUNAT, and COD_ESTADO_DOC feeds EST_PROCESO, which the
                        // update methods send back.
                        oCab.COD_RPTA_ENV_SUNAT = fila["COD_RPTA_ENVIO_SUNAT"].ToString();
                        oCab.COD_ESTD_SUNAT = fila["COD_ESTADO_SUNAT"].ToString();
                        oCab.EST_PROCESO = fila["COD_ESTADO_DOC"].ToString();
                        oCab.FLAG_NUM_INT = fila["FLAG_NUM_INT"].ToString();
                        oCab.FLAG_CORREO = fila["FLAG_CORREO"].ToString();
                        oCab.COD_IDEN_CB = fila["COD_IDEN_CB"].ToString();
                        
                        string FEC_RECEP_2 = fila["FEC_RECP_DOC2"].ToString();
                        if (FEC_RECEP_2 == null || FEC_RECEP_2 == "")
                        {
                            oCab.FEC_RECP_DOC2 = null;
                        }
                        else
                        {
                            oCab.FEC_RECP_DOC2 = Convert.ToDateTime(FEC_RECEP_2).ToString("yyyy-MM-dd HH:mm:ss");
                        }

                        oCab.COD_CLIENTE_EMIS = fila["COD_CLIENTE_EMIS"].ToString();

                        oCab.TXT_RESP = fila["TXT_RESP"].ToString();

                        listacab.Add(oCab);

                    }
                }

            }
            catch (Exception ex)
            {
                // The exception text goes to ClsLog.Debug, not to this class's Debug, so it is
                // logged whatever the "log" setting is here.
                ClsLog.Debug(ex.ToString());
                procesoOK = false;
            }
            return procesoOK;
        }


        /// <summary>
        /// Returns true only when every row's update succeeded. An empty list returns false.
        /// </summary>
        public bool ActualizarFlag_RespBL(List<FAC_CABECERA> listacab, string codCli)
        {

            bool procesoOK = false;
            ClsConsultasMysql_DA oClsConsultasMysql_DA = new ClsConsultasMysql_DA();

            try
            {
                // Seeding with Count > 0 makes an empty list return false; after that, each row
                // can only keep or clear the flag.
                procesoOK = listacab.Count > 0;
                for (int row = 0; row < listacab.Count; row++)
                {

                    // These trace lines go through this class's Debug, so they only appear when
                    // the "log" setting is true.
                    Debug("Cliente: " + listacab[row].COD_CLIENTE_EMIS);

                    Debug("NUM_CPE: " + listacab[row].NUM_CPE);
                    Debug("ESCENARIO: " + listacab[row].COD_TIP_ESCENARIO);
                    Debug("FK_NUM_CPE: " + listacab[row].FK_NUM_CPE_INTERMEDIA);

                    // &= does not short-circuit, so later rows are still updated after one fails.
                    // For example, with three rows where the second returns false, the flag goes
                    // true, true, false, false, and the third update still runs. A null property
                    // makes ToString throw, which skips the remaining rows while keeping earlier
                    // updates.
                    procesoOK &= oClsConsultasMysql_DA.ActualizarFlag_RespDA(listacab[row].COD_TIP_CPE.ToString(), listacab[row].EST_PROCESO.ToString(), listacab[row].NUM_CPE.ToString(), listacab[row].FK_NUM_CPE_INTERMEDIA.ToString(), codCli);
                    // This is written even when the update returned false.
                    Debug("Se actualizo NUM_CPE: " + listacab[row].NUM_CPE);
                }

            }
            catch (Exception ex)
            {
                ClsLog.Debug(ex.ToString());
                procesoOK = false;
            }
            return procesoOK;
        }


        /// <summary>
        /// Withholding receipts are read here. The scenario filter is not passed, and failures are
        /// logged and turned into false in the same way as ConsultaResp_EnvioSunat_BL.
        /// </summary>
        public bool ConsultaResp_EnvioSunat_Retencion_BL(ref List<FAC_CABECERA_RET_BE> listacab, string codCli)
        {
            bool procesoOK = false;
            FAC_CABECERA_RET_BE oCab = new FAC_CABECERA_RET_BE();
            DataTable listaMysql = new DataTable();
            ClsConsultasMysql_DA oClsConsultasMysql_DA = new ClsConsultasMysql_DA();
            try
            {
                // Only codCli narrows this query.
                procesoOK = oClsConsultasMysql_DA.ObjConsultaResp_CpesEnvioSunat_Retencion_DA(ref listaMysql, codCli);

                if (!procesoOK)
                    throw new InvalidOperationException("Fallo al consultar estados Cpe en el Portal");

                if (listaMysql.Rows.Count > 0)
                {
                    // Fewer fields are mapped than in the non-withholding query; NUM_CPE, series,
                    // correlative, scenario, mail flag and COD_IDEN_CB are not set.
                    foreach (DataRow fila in listaMysql.Rows)
                    {

                        oCab = new FAC_CABECERA_RET_BE();


                        oCab.FK_NUM_CPE_INTERMEDIA = fila["FK_NUM_CPE_INTERMEDIA"].ToString();
                        oCab.COD_TIP_CPE = fila["COD_TIP_CPE"].ToString();


                        string FEC_ENV_SUNAT = fila["FECHA_ENVIO_SUNAT"].ToString();
                        if (FEC_ENV_SUNAT == null || FEC_ENV_SUNAT == "")
                        {
                            oCab.FECHA_ENVIO_SUNAT = null;
                        }
                        else
                        {
                            // Same DBNull-to-null and culture round-trip rules as the
                            // non-withholding dates, but stored in FECHA_ENVIO_SUNAT.
                            oCab.FECHA_ENVIO_SUNAT = Convert.ToDateTime(FEC_ENV_SUNAT).ToString("yyyy-MM-dd HH:mm:ss");
                        }
                        oCab.TICKET_ID_RECEP_SUNAT = fila["TICKET_ID_RECEP_SUNAT"].ToString();




                        string FECHA_RECP_SUNAT = fila["FECHA_RECP_SUNAT"].ToString();
                        if (FECHA_RECP_SUNAT == null || FECHA_RECP_SUNAT == "")
                        {
                            oCab.FEC_RECEP_DOC_SUNAT = null;
                        }
                        else
                        {
                            oCab.FEC_RECEP_DOC_SUNAT = Convert.ToDateTime(FECHA_RECP_SUNAT).ToString("yyyy-MM-dd HH:mm:ss");
                        }


                        string FEC_GENE_DOC_SUNAT = fila["FEC_GENE_DOC_SUNAT"].ToString();
                        if (FEC_GENE_DOC_SUNAT == null || FEC_GENE_DOC_SUNAT == "")
                        {
                            oCab.FEC_GENE_DOC_SUNAT = null;
                        }
                        else
                        {
                            oCab.FEC_GENE_DOC_SUNAT = Convert.ToDateTime(FEC_GENE_DOC_SUNAT).ToString("yyyy-MM-dd HH:mm:ss");
                        }


                        oCab.COD_RPTA_ENV_SUNAT = fila["COD_RPTA_ENVIO_SUNAT"].ToString();
                        oCab.COD_ESTD_SUNAT = fila["COD_ESTADO_SUNAT"].ToString();
                        oCab.EST_PROCESO = fila["COD_ESTADO_DOC"].ToString();
                        oCab.FLAG_NUM_INT = fila["FLAG_NUM_INT"].ToString();

                        string FEC_RECEP_2 = fila["FEC_RECP_DOC2"].ToString();
                        if (FEC_RECEP_2 == null || FEC_RECEP_2 == "")
                        {
                            oCab.FEC_RECP_DOC2 = null;
                        }
                        else
                        {
                            oCab.FEC_RECP_DOC2 = Convert.ToDateTime(FEC_RECEP_2).ToString("yyyy-MM-dd HH:mm:ss");
                        }
                        oCab.COD_CLIENTE_EMIS = fila["COD_CLIENTE_EMIS"].ToString();

                        oCab.TXT_RESP = fila["TXT_RESP"].ToString();

                        // When a date fails to parse, the rows added before it stay in listacab
                        // even though the result is false.
                        listacab.Add(oCab);

                    }
                }

            }
            catch (Exception ex)
            {
                ClsLog.Debug(ex.ToString());
                procesoOK = false;
            }
            return procesoOK;
        }


        /// <summary>
        /// As with ActualizarFlag_RespBL, true means every row was updated, and an empty list
        /// returns false. The update is keyed by the intermediate number and does not use NUM_CPE.
        /// </summary>
        public bool ActualizarFlag_RespRetencionBL(List<FAC_CABECERA_RET_BE> listacab, string codCli)
        {

            bool procesoOK = false;
            FAC_CABECERA_RET_BE oCab = new FAC_CABECERA_RET_BE();
            DataTable listaMysql = new DataTable();
            ClsConsultasMysql_DA oClsConsultasMysql_DA = new ClsConsultasMysql_DA();

            try
            {
                procesoOK = listacab.Count > 0;
                for (int row = 0; row < listacab.Count; row++)
                {
                    // ToString on these string properties throws if one is null, which the catch
                    // turns into false, with the remaining rows left unprocessed.
                    string cod_tip_cpe = listacab[row].COD_TIP_CPE.ToString();
                    string est_proceso = listacab[row].EST_PROCESO.ToString();
                    string fk_num_cpe_intermedia = listacab[row].FK_NUM_CPE_INTERMEDIA.ToString();
                    // As in ActualizarFlag_RespBL, every row is attempted even after one update
                    // returns false.
                    procesoOK &= oClsConsultasMysql_DA.ActualizarFlag_RespRetencionDA(cod_tip_cpe, est_proceso, fk_num_cpe_intermedia, codCli);
                }

            }
            catch (Exception ex1)
            {
                // Earlier successful updates are not undone when an exception ends the loop.
                ClsLog.Debug(ex1.ToString());
                procesoOK = false;
            }
            return procesoOK;
        }

    }
}
