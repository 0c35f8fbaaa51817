/*
 * Runs per-client batch jobs that push pending electronic documents to SUNAT and poll SUNAT
 * tickets. Each job asks Cls_Servicio_Envio_DA for the client's pending rows, then passes them one
 * by one or in groups to ClsCall_Generacion_XML_BL or ClsUtil_Class. Jobs that need client
 * parameters read them once from ClsParametros_BL before their loop and share them across every
 * item. Most jobs return only the last item's result, and exceptions caught in their main work are
 * logged and become false. The constructor builds three helpers used by some jobs; the other jobs
 * create their own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARTALIO_DA;
using System.Data;
using GARTALIO_UTIL;
using GARTALIO_BE;
using System.Diagnostics;

namespace TALLETIA
{
    public class Cls_Servicio_Envio_BL
    {
        /// <summary>
        /// Only EnvioMasivo writes to this logger; the other jobs log through ClsLog.
        /// </summary>
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(Cls_Servicio_Envio_BL));

        /// <summary>
        /// Used by EnvioMasivo; the other jobs build their own ClsCall_Generacion_XML_BL.
        /// </summary>
        private ClsCall_Generacion_XML_BL _servicioGeneracion;

        /// <summary>
        /// Used by EnvioMasivo and by the boleta branch of the baja job; other methods create a
        /// Cls_Servicio_Envio_DA per call, and static ones cannot reach this field.
        /// </summary>
        private Cls_Servicio_Envio_DA _servicioData;

        private ClsParametros_BL _servicioParametros;

        public Cls_Servicio_Envio_BL()
        {
            this._servicioGeneracion = new ClsCall_Generacion_XML_BL();

            this._servicioData = new Cls_Servicio_Envio_DA();

            this._servicioParametros = new ClsParametros_BL();
        }

        /// <summary>
        /// Sends each pending CPE of the client to the generator. The returned flag is the last
        /// row's generation result, or the pending query's result when there are no rows. A false
        /// from one document does not stop the loop.
        /// </summary>
        public Boolean EnvioMasivo(string cliente)
        {
            var stopWatch = new Stopwatch();
            Boolean flat = false;
            try
            {
                DataTable dtPendientesEnvio = new DataTable();
                //Consultar los CPEs pendientes de envio
                flat = this._servicioData.ObtenerReintentosEnvioDA(ref dtPendientesEnvio, cliente);

                FAC_PARAMETROS parametros = new FAC_PARAMETROS();
                // A failed parameter lookup sends nothing.
                if (!this._servicioParametros.ObtenerParametros_BL(ref parametros, cliente))
                    throw new InvalidOperationException("Fallo al obtener Parametros");

                foreach (DataRow item in dtPendientesEnvio.AsEnumerable())
                {
                    string codcpe = item["COD_TIP_CPE"].ToString();
                    string numcpe = item["NUM_CPE"].ToString();
                    _log.Debug("********************** Inicio **********************");
                    _log.InfoFormat("Cliente ID: {0}", cliente);
                    _log.InfoFormat("Numero de CPE: {0}", numcpe);
                    _log.InfoFormat("Tipo de CPE: {0}", codcpe);
                    // Start, Stop and Reset around each row make the logged elapsed time cover one
                    // document only, not a running total.
                    stopWatch.Start();
                    flat = this._servicioGeneracion.Call_Generacion_Xml(parametros, codcpe, numcpe);
                    stopWatch.Stop();
                    _log.DebugFormat("**** Fin, tiempo transcurrido: {0} ****", stopWatch.Elapsed);
                    stopWatch.Reset();
                    _log.Debug(Environment.NewLine);
                }
            }
            catch (Exception ex)
            {
                if (stopWatch.IsRunning)
                {
                    stopWatch.Reset();
                }
                _log.Error(ex);
                flat = false;
            }

            return flat;
        }

        /// <summary>
        /// Sends pending guías de remisión one by one by NUM_CPE. It returns the last row's result,
        /// or the query's result when there are none. It reads no client parameters.
        /// </summary>
        public Boolean EnvioMasivoGuiaRemision_Sunat_BL(string cliente)
        {
            Boolean flat = false;
            ClsCall_Generacion_XML_BL oBE = new ClsCall_Generacion_XML_BL();
            try
            {
                // Recorrer los CPE segun cliente e ir enviando uno a uno
                DataTable dtPendientesEnvio = new DataTable();

                //Consultar los CPEs pendientes de envio
                flat = new Cls_Servicio_Envio_DA().ObtenerReintentosEnvioGuiaRemisionDA(ref dtPendientesEnvio, cliente);

                if (dtPendientesEnvio.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtPendientesEnvio.AsEnumerable())
                    {
                        flat = oBE.Call_Generacion_Xml_GuiaRemision(cliente, dr["NUM_CPE"].ToString());

                        ClsLog.Debug(String.Format("Cliente : {0}-{1}-{2}", dr["COD_TIP_CPE"], cliente, dr["NUM_CPE"]));
                    }
                }
            }
            catch (Exception ex)
            {
                ClsLog.Debug("Error en fase 2: " + ex.ToString());
                ClsLog.Debug("Error en fase 2: " + ex.Message);
                flat = false;
            }

            return flat;
        }

        /// <summary>
        /// Groups pending bajas and starts one generation per F-series group; for B-series groups
        /// it only changes the state of related summaries.
        /// </summary>
        public Boolean EnvioMasivo_Comunicacion_Baja_Sunat_BL(string cliente)
        {
            var stopWatch = new Stopwatch();
            Boolean flat = false;
            try
            {
                Cls_Servicio_Envio_DA oBE = new Cls_Servicio_Envio_DA();
                DataTable dtPendientesEnvio = new DataTable();

                //Consultar los CPEs pendientes de envio
                flat = oBE.ObtenerPedientesaEnvio_ComunicacionBaja_DA(ref dtPendientesEnvio, cliente);
                ClsLog.Debug("Obtener pendientes de envio C.B, resultado: " + flat.ToString() + " cantidad de registros: " + dtPendientesEnvio.Rows.Count);
                
                if (dtPendientesEnvio.Rows.Count > 0)
                {
                    // Rows collapse into one group per CPE type, series, emission day and
                    // baja-generation day. Parsing and reformatting drops the time, so three F001
                    // rows emitted on one day with bajas generated on one day yield one group and
                    // one call. The query is deferred, so a date the current culture cannot parse
                    // throws in the foreach below, inside the try.
                    var CPE_AgrupadosPorFecha =
                    from item in dtPendientesEnvio.AsEnumerable()
                    group item by
                    new
                    {
                        codCpe = item["COD_TIP_CPE"].ToString(),
                        txt_serie = item["TXT_SERIE"].ToString(),
                        fecha_emis = DateTime.Parse(item["FEC_EMIS"].ToString()).ToString("yyyy-MM-dd"),
                        fecha_gen_baja = DateTime.Parse(item["FEC_GENER_BAJA"].ToString()).ToString("yyyy-MM-dd")
                    } into g
                    select new FAC_FILTRO_BAJA
                    {
                        COD_TIP_CPE = g.Key.codCpe,
                        TXT_SERIE = g.Key.txt_serie,
                        FEC_EMIS = g.Key.fecha_emis,
                        FEC_GENER_BAJA = g.Key.fecha_gen_baja
                    };

                    ClsCall_Generacion_XML_BL oBL = new ClsCall_Generacion_XML_BL();

                    foreach (FAC_FILTRO_BAJA item in CPE_AgrupadosPorFecha)
                    {
                        //Boletas pendientes de C.B
                        if (item.TXT_SERIE.Substring(0, 1) == "B")
                        {
                            DataTable pCursorResumenes = new DataTable();
                            //Verificar si existen resumenes de boletas asociados
                            _servicioData.ObtenerCbResumenes(ref pCursorResumenes, cliente);

                            if (pCursorResumenes.Rows.Count > 0)
                            {
                                // NUM_CPE values are joined with commas, so rows 10 and 11 become
                                // "10,11", and the data layer changes their state in one call.
                                string cadena = string.Join(",", pCursorResumenes.AsEnumerable().Select(c => c["NUM_CPE"].ToString()));
                                _servicioData.CambioEstadoCbResumenes(cliente, cadena);
                            }
                        }

                        if (item.TXT_SERIE.Substring(0, 1) == "F")
                        {
                            // Only F groups change flat, so the job returns the last F group's
                            // result, or the pending query's result if there was no F group.
                            flat = oBL.Call_Generacion_Xml_Comunicacionbaja(item.COD_TIP_CPE,
                                                                            item.FEC_EMIS,
                                                                            item.FEC_GENER_BAJA,cliente);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ClsLog.Debug("1. C.B error en primera fase: " + ex.ToString());
                ClsLog.Debug("2. C.B error en primera fase: " + ex.Message);
                flat = false;
            }

            return flat;
        }

        /// <summary>
        /// Builds a resumen de boletas for each pending emission date once its computed generation
        /// date passes the day check.
        /// </summary>
        public Boolean EnvioMasivo_Resumen_Sunat_BL(string cliente)
        {
            Boolean flat = false;
            string valueFechaEmisionResume = null;
            ClsParametros_BL oParam = new ClsParametros_BL();
            FAC_PARAMETROS oParametros = new FAC_PARAMETROS();
            // This parameter read is outside the try, so an exception from it leaves the method.
            // Its result is overwritten by the pending query below.
            flat = oParam.ObtenerParametros_BL(ref oParametros,cliente);
            DateTime FechaGeneracion = new DateTime();
            try
            {
                DataTable pCursor = new DataTable();
                flat = new Cls_Servicio_Envio_DA().ConsultaPendienteResumen_DA(ref pCursor, cliente);
                ClsLog.Debug("Consulta pendientes de resumente, registros: " + pCursor.Rows.Count);

                foreach (DataRow item in pCursor.AsEnumerable())
                {
                    // FEC_EMIS must hold a DateTime; anything else, including DBNull, throws and
                    // is caught as false. Only the day part is kept.
                    valueFechaEmisionResume = ((DateTime)item["FEC_EMIS"]).ToString("yyyy-MM-dd");
                    //Fecha de generacion sera la fecha de emisión mas los dias configurados
                    flat = ObtenerFechadeGeneracionBoletas(Int32.Parse(oParametros.VFlagDiasEmisionResumen), Convert.ToDateTime(valueFechaEmisionResume),ref FechaGeneracion);
                    ClsLog.Debug("- Metodo validacion 2, resultado: " + flat.ToString());

                    Cls_Validacion_Dias_Emision oTest = new Cls_Validacion_Dias_Emision();
                    // Generation runs only when ValidaDiasEmisionResumen accepts the computed
                    // date, so flat ends as the last row's outcome.
                    flat = oTest.ValidaDiasEmisionResumen(FechaGeneracion);
                    ClsLog.Debug("- Metodo validacion 3, resultado: " + flat.ToString());

                    if (flat)
                    {
                        ClsLog.Debug("Inicia metodo generacion XML y RC");
                        ClsCall_Generacion_XML_BL CpeResumenBoletaIdc = new ClsCall_Generacion_XML_BL();
                        flat = CpeResumenBoletaIdc.Call_Generacion_Xml_ResumenBol(oParametros, cliente, valueFechaEmisionResume, FechaGeneracion.ToString("yyyy-MM-dd"));
                        ClsLog.Debug("Resultado del metodo: " + flat.ToString());
                    }

                }
                // Reached only when the loop completes; an exception skips it.
                pCursor.Dispose();
            }
            catch (Exception ex)
            {
                ClsLog.Debug("1 - Error en primera fase: " + ex.ToString());
                ClsLog.Debug("2 - Error en primera fase: " + ex.Message);
                flat = false;
            }

            return flat;
        }

        /// <summary>
        /// Checks summary tickets for the client. Each stage that returns false throws, so one
        /// catch logs it and returns false; if both stages succeed, the result is true.
        /// </summary>
        public static Boolean ConsultarTicket_Servicio_BL(string cliente)
        {
            Boolean flat = false;
            ClsUtil_Class util = new ClsUtil_Class();
            ClsParametros_BL oParam = new ClsParametros_BL();
            FAC_PARAMETROS oParametros = new FAC_PARAMETROS();

            try
            {
                flat = oParam.ObtenerParametros_BL(ref oParametros,cliente);

                if (!flat)
                {
                    throw new InvalidOperationException("Fallo al obtener Parametros");
                }
                flat = util.CosultarTicket_Resum_Util(oParametros, cliente);

                if (!flat)
                {
                    throw new InvalidOperationException("Fallo a Consultar Ticket");
                }
            }
            catch (Exception ex)
            {
                ClsLog.Debug(String.Format("1 - Error en primera fase: {0}", ex.ToString()));
                ClsLog.Debug(String.Format("2 - Error en primera fase: {0}", ex.Message));
                flat = false;
            }

            return flat;
        }

        /// <summary>
        /// Checks each pending baja ticket, passing the document range, the ticket, and the header
        /// and lines of the range's first document to CosultarTicket_Baja_Util.
        /// </summary>
        public static Boolean ConsultarTicket_Servicio_Baja_BL(string cliente)
        {
            Boolean flat = false;
            ClsUtil_Class util = new ClsUtil_Class();
            ClsParametros_BL oParam = new ClsParametros_BL();
            FAC_PARAMETROS oParametros = new FAC_PARAMETROS();
            DataTable dtData = new DataTable();
            // One FAC_CDR instance is created once and passed to every ticket check in the loop.
            FAC_CDR dataCdr = new FAC_CDR();
            try
            {
                flat = oParam.ObtenerParametros_BL(ref oParametros,cliente);
                if (!flat)
                {
                    throw new InvalidOperationException("Fallo al obtener Parametros");
                }

                // A failed lookup ends the check with false; otherwise the row count decides
                // whether tickets are checked.
                if (!ConsultaTicket_Comunicacion_Baja_BL(ref dtData,cliente))
                    throw new InvalidOperationException("Fallo al consultar tickets de baja");
                if (dtData.Rows.Count > 0)
                {
                    foreach (DataRow item in dtData.AsEnumerable())
                    {
                        string NUM_CPE_MIN = item["NUM_CPE_MIN"].ToString();
                        string NUM_CPE_MAX = item["NUM_CPE_MAX"].ToString();
                        string TXT_CORRE_INI = item["TXT_CORRE_INI"].ToString();
                        string cod_tipo_cpe = item["COD_TIP_CPE"].ToString();
                        string txt_serie = item["TXT_SERIE"].ToString();
                        string ticket = item["TICKET_ID_RECEP_SUNAT"].ToString();

                        // The header lookup uses TXT_CORRE_INI, the range's first correlative. A
                        // failed lookup yields null, which is passed on unchanged.
                        var tuple = ObtenerDatosCpe(cod_tipo_cpe, txt_serie, TXT_CORRE_INI,cliente);

                        // flat holds the last ticket's result; with no rows it stays true from the
                        // lookup above.
                        flat = util.CosultarTicket_Baja_Util(tuple, oParametros, dataCdr, cliente, NUM_CPE_MIN, NUM_CPE_MAX, ticket);
                    }
                }
            }
            catch (Exception ex)
            {
                ClsLog.Debug("Error al consultar tickets de baja: " + ex.ToString());
                flat = false;
            }

            return flat;
        }


        /// <summary>
        /// Loads the header and detail lines of one CPE given its type, series and correlative.
        /// NUM_CPE comes from the first matching row. If no row matches, Rows[0] throws, and that
        /// or any other exception returns null instead of a tuple. The load methods' own results
        /// are not checked.
        /// </summary>
        public static Tuple<FAC_CABECERA, ICollection<FAC_DET_CABECERA>> ObtenerDatosCpe(string tipCpe, string serie, string correlativo, string cliente)
        {
            try
            {
                ClsCpe_Cabecera_BL oCpe_Cabecera = new ClsCpe_Cabecera_BL();
                ClsCpe_Cabecera_DA oCpeCab_data = new ClsCpe_Cabecera_DA();

                DataTable dtNumCpe = new DataTable();
                ICollection<FAC_DET_CABECERA> oDetCab = new List<FAC_DET_CABECERA>();
                FAC_CABECERA oCabecera = new FAC_CABECERA();

                oCpeCab_data.ObtenerIdCabecera(ref dtNumCpe, tipCpe, serie, correlativo,cliente);
                string numCPE = dtNumCpe.Rows[0]["NUM_CPE"].ToString();
                oCpe_Cabecera.ObtenerCpe_CabeceraBL(ref oCabecera, tipCpe, numCPE);
                oCpe_Cabecera.ObtenerCpe_DetCabeceraBL(ref oDetCab, numCPE);

                return Tuple.Create(oCabecera, oDetCab);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Fills oData with the client's baja tickets and turns any exception into a logged false.
        /// </summary>
        public static Boolean ConsultaTicket_Comunicacion_Baja_BL(ref DataTable oData, string cliente)
        {
            Boolean flat = false;
            Cls_Servicio_Envio_DA oBE = new Cls_Servicio_Envio_DA();

            try
            {
                flat = oBE.ConsultaTicket_Comunicacion_Baja_DA(ref oData, cliente);
            }
            catch (Exception ex)
            {
                ClsLog.Debug("Error al consultar tickets de baja: " + ex.ToString());
                flat = false;
            }

            return flat;
        }

        /// <summary>
        /// Adds the configured days to the emission date and keeps only the day. Formatting as
        /// yyyy-MM-dd and parsing back with the invariant culture gives midnight, so 15:30 plus 3
        /// days becomes 00:00 three days later. Negative days move the date backwards. A result
        /// outside DateTime's range throws, returns false and leaves Fechageneracion untouched.
        /// </summary>
        public Boolean ObtenerFechadeGeneracionBoletas(int diasEmisionResumen, DateTime FechaEmisionResumen, ref DateTime Fechageneracion)
        {
            Boolean flat = false;
            try
            {
                var culture = System.Globalization.CultureInfo.InvariantCulture;
                Fechageneracion = DateTime.ParseExact(FechaEmisionResumen.AddDays(diasEmisionResumen).ToString("yyyy-MM-dd"), "yyyy-MM-dd", culture);
                flat = true;
            }
            catch (Exception ex)
            {
                flat = false;
            }
            return flat;
        }

        /// <summary>
        /// Sends pending retention CPEs one by one through Call_Generacion_Ret_Xml, passing each
        /// row's type and number together with the client.
        /// </summary>
        public Boolean EnvioMasivo_Ret_Sunat_BL(string cliente)
        {
            Boolean flat = false;
            ClsCall_Generacion_XML_BL oBE = new ClsCall_Generacion_XML_BL();
            try
            {
                // Recorrer los CPE segun cliente e ir enviando uno a uno
                 DataTable dtPendientesEnvio = new DataTable();

                //Consultar los CPEs pendientes de envio
                flat = new Cls_Servicio_Envio_DA().ObtenerReintentosEnvioRETDA(ref dtPendientesEnvio, cliente);

                // Returns the last document's result. An exception on one document skips the rest
                // and is logged.
                if (dtPendientesEnvio.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtPendientesEnvio.Rows)
                    {
                        ClsLog.Debug("Con Reintentos");
                        flat = oBE.Call_Generacion_Ret_Xml(dr["COD_TIP_CPE"].ToString(), cliente, dr["NUM_CPE"].ToString());

                        ClsLog.Debug("Cliente : " + dr["COD_TIP_CPE"].ToString() + "- " + cliente + "-" + dr["NUM_CPE"].ToString());
                    }
                }

            }
            catch (Exception ex)
            {
                ClsLog.Debug("Error en fase 2: " + ex.ToString());
                flat = false;
            }

            return flat;
        }
    }
}
