/*
 * Gathers a stored electronic document's data through ClsCpe_Cabecera_BL and hands it to
 * ClsGeneracionXML to build its XML. There is one entry point per document kind: regular
 * documents, remission guides, boleta summaries, retentions and voiding communications. Each
 * method loads the header first, then the details and extra data, and stops at the first failed
 * load by throwing an exception that its own catch logs and turns into false. Regular documents
 * and retentions are built at once when the header's FLAG_ENVIO_AUTOMATICO is "1"; otherwise an
 * issue-date day-window check decides whether to build. The three fields created in the
 * constructor are used only by Call_Generacion_Xml, while the other methods create their own
 * helpers.
 */
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;

namespace TALLETIA
{
    /// <summary>
    /// Protocolo de emision de documentos electronicos
    /// </summary>
    public class ClsCall_Generacion_XML_BL
    {
        /// <summary>
        /// Day-window check that, when automatic sending is off, decides from the issue date and a
        /// day count whether the document is built now.
        /// </summary>
        private GARTALIO_UTIL.Cls_Validacion_Dias_Emision _servicioValidacionEmision;
        private ClsCpe_Cabecera_BL _servicioRegistro;
        private GARTALIO_UTIL.ClsGeneracionXML _preparacionEnvio;

        /// <summary>
        /// Used only by Call_Generacion_Xml; the other methods log through GARTALIO_UTIL.ClsLog
        /// instead.
        /// </summary>
        static readonly ILog _log = LogManager.GetLogger(typeof(ClsCall_Generacion_XML_BL));

        public ClsCall_Generacion_XML_BL()
        {
            _servicioValidacionEmision = new GARTALIO_UTIL.Cls_Validacion_Dias_Emision();
            _servicioRegistro = new ClsCpe_Cabecera_BL();
            _preparacionEnvio = new GARTALIO_UTIL.ClsGeneracionXML();
        }

        /// <summary>
        /// ACTION
        /// Call_Generacion_Xml
        /// Preparando el envio del documento formato XML (CODIGO DE BARRAS PDF417 adjunto)
        /// </summary>
        /// <param name="clienteParametros"></param>
        /// <param name="codigoTipoCpe"></param>
        /// <param name="numeroCpe"></param>
        /// <returns></returns>
        public bool Call_Generacion_Xml(GARTALIO_BE.FAC_PARAMETROS clienteParametros, string codigoTipoCpe, string numeroCpe)
        {
            bool blnResultado = false;

            string valor = string.Empty;
            string pathXmlOrigen = string.Empty;

            System.Diagnostics.Stopwatch swGeneracion = new System.Diagnostics.Stopwatch();
            try
            {
                // The send-date update runs before the header is read and its result is not
                // checked, so it happens even when every later step fails.
                _servicioRegistro.Actualizar_FechaEnvio_Sunat_BL(numeroCpe);

                GARTALIO_BE.FAC_CABECERA cabecera = new GARTALIO_BE.FAC_CABECERA();

                _log.Debug($"Inicio, obtencion de cabecera");
                // The stopwatch is started, stopped and reset around each load, so each log line
                // reports only that call's time.
                swGeneracion.Start();
                blnResultado = _servicioRegistro.ObtenerCpe_CabeceraBL(ref cabecera, codigoTipoCpe, numeroCpe);
                swGeneracion.Stop();
                _log.DebugFormat("Fin, obtencion de cabecera, tiempo transcurrido: {0}, resultado: {1}", swGeneracion.Elapsed, blnResultado);
                swGeneracion.Reset();

                if (!blnResultado)
                    throw new InvalidOperationException("Fallo al cargar cabecera");

                // A client flag of "0" means no waiting days, so a header issue date later than
                // now is rejected. Example: FEC_EMIS tomorrow with flag "0" throws and the method
                // returns false; with flag "2" this check is skipped and the day-window validation
                // below applies.
                if (clienteParametros.VFlagDiasFacturaBoleta == "0" && Convert.ToDateTime(cabecera.FEC_EMIS) > DateTime.Now)
                    throw new InvalidOperationException("La fecha de emision para el cliente sin dias de espera para declarar excede a la fecha actual.");

                // Generacion de XML oficial
                try
                {
                    // If the key is missing, ToString on null throws and the empty catch swallows
                    // it. That leaves valor and pathXmlOrigen empty, so the reuse branch below is
                    // not taken.
                    valor = ConfigurationManager.AppSettings["usar_el_mismo_xml_envio"].ToString();

                    GARTALIO_UTIL.Cls_GuardarXML_PDF comun = new GARTALIO_UTIL.Cls_GuardarXML_PDF();
                    string FilePath1 = string.Empty;
                    // Fills pathXmlOrigen by ref with the location of an XML saved beside the PDF;
                    // the second output is not read afterwards.
                    comun.GenerarRutaXMLEnvio_PDF(cabecera, cabecera.NOMBRE_ARCHIVO, ref pathXmlOrigen, ref FilePath1);
                }
                catch
                {
                    // Controlar exception en caso se envie datos erroneos

                }

                // A saved XML is reused only when it exists and the setting is exactly "si"
                // (case-sensitive); otherwise the XML is rebuilt from database data.
                if (File.Exists(pathXmlOrigen) && valor == "si")
                {
                    string pathXmlOficial = Path.Combine(clienteParametros.VRutaTemplateFirmado, cabecera.NOMBRE_ARCHIVO + ".XML");
                    if (File.Exists(pathXmlOficial))
                    {
                        // File.Copy without overwrite throws when the target exists, so any
                        // earlier copy is removed first.
                        File.Delete(pathXmlOficial);
                    }
                    File.Copy(pathXmlOrigen, pathXmlOficial);
                    // With automatic sending on, the copied XML is passed on without the
                    // day-window check.
                    if (cabecera.FLAG_ENVIO_AUTOMATICO.Equals("1"))
                    {
                        if (!_preparacionEnvio.Envio_Actualizacion_GeneracionXML(cabecera, clienteParametros))
                            throw new InvalidOperationException("Fallo Envio XMl");
                    }
                    else
                    {
                        // Int32.Parse throws on a non-numeric client flag, and the outer catch
                        // turns that into false. When the window check fails nothing is sent, yet
                        // the method still reaches the final assignment and returns true.
                        blnResultado = _servicioValidacionEmision.ValidaDiasEmisionCPES(Convert.ToDateTime(cabecera.FEC_EMIS), Int32.Parse(clienteParametros.VFlagDiasFacturaBoleta));
                        if (blnResultado)
                        {
                            if (!_preparacionEnvio.Envio_Actualizacion_GeneracionXML(cabecera, clienteParametros))
                                throw new InvalidOperationException("Fallo Envio XMl");
                        }
                    }
                }
                else
                {
                    // Borra archivo .xml del PDF
                    if (File.Exists(pathXmlOrigen))
                    {
                        // This branch also runs when the saved file exists but the setting is not
                        // "si"; in that case the file is deleted before the rebuild.
                        File.Delete(pathXmlOrigen);
                    }

                    // Detalles
                    ICollection<GARTALIO_BE.FAC_DET_CABECERA> detalles = new List<GARTALIO_BE.FAC_DET_CABECERA>();

                    _log.Debug($"Inicio, obtencion de detalles");
                    swGeneracion.Start();
                    // Each of the next four loads must return true; the first false throws and
                    // skips XML generation entirely.
                    blnResultado = _servicioRegistro.ObtenerCpe_DetCabeceraBL(ref detalles, numeroCpe);
                    swGeneracion.Stop();
                    _log.DebugFormat("Fin, obtencion de detalles, tiempo transcurrido: {0}, resultado: {1}", swGeneracion.Elapsed, blnResultado);
                    swGeneracion.Reset();

                    if (!blnResultado)
                        throw new InvalidOperationException("Fallo al Cargar detalle de cabecera");

                    // Credito Cuota
                    ICollection<GARTALIO_BE.FAC_CREDITO_CUOTA> creditoCuotas = new List<GARTALIO_BE.FAC_CREDITO_CUOTA>();
                    _log.Debug($"Inicio, obtencion de credito cuotas");
                    swGeneracion.Start();
                    blnResultado = _servicioRegistro.ObtenerCpe_Credito_CuotaBL(ref creditoCuotas, numeroCpe);
                    swGeneracion.Stop();
                    _log.DebugFormat("Fin, obtencion de credito , tiempo transcurrido: {0}, resultado: {1}", swGeneracion.Elapsed, blnResultado);
                    swGeneracion.Reset();

                    if (!blnResultado)
                        throw new InvalidOperationException("Fallo al Cargar Credito cuota");


                    // Cabecera Retencion
                    _log.Debug($"Inicio, obtencion de retencion");
                    swGeneracion.Start();
                    // Retention data is loaded into the same header object by ref, before the
                    // anticipo load and generation receive that header.
                    blnResultado = _servicioRegistro.ObtenerCpe_RetencionesBL(ref cabecera, numeroCpe);
                    swGeneracion.Stop();
                    _log.DebugFormat("Fin, obtencion de retencion, tiempo transcurrido: {0}, resultado: {1}", swGeneracion.Elapsed, blnResultado);
                    swGeneracion.Reset();

                    if (!blnResultado)
                        throw new InvalidOperationException("Fallo al Cargar retencion ");

                    // Anticipo
                    ICollection<GARTALIO_BE.FAC_ANTICIPO> anticipos = new List<GARTALIO_BE.FAC_ANTICIPO>();
                    _log.Debug($"Inicio, obtencion de credito cuotas");
                    swGeneracion.Start();
                    // The anticipo load also receives the header, so it runs after the retention
                    // data has been added to it.
                    blnResultado = _servicioRegistro.ObtenerCpe_AnticiposBL(ref anticipos, cabecera, numeroCpe);
                    swGeneracion.Stop();
                    _log.DebugFormat("Fin, obtencion de Anticipo, tiempo transcurrido: {0}, resultado: {1}", swGeneracion.Elapsed, blnResultado);
                    swGeneracion.Reset();

                    if (!blnResultado)
                        throw new InvalidOperationException("Fallo al Cargar Anticipos");


                    // Generacion del XML
                    if (cabecera.FLAG_ENVIO_AUTOMATICO.Equals("1"))
                    {
                        // Header, details, credit installments and anticipos all go into one
                        // GeneracionXml call, and a false result throws.
                        blnResultado = _preparacionEnvio.GeneracionXml(cabecera, detalles, creditoCuotas, anticipos, clienteParametros);
                        if (!blnResultado)
                            throw new InvalidOperationException("Fallo Generar XMl");
                    }
                    else
                    {
                        // Same window check as in the reuse branch; when it fails no XML is built,
                        // but the method still returns true.
                        blnResultado = _servicioValidacionEmision.ValidaDiasEmisionCPES(Convert.ToDateTime(cabecera.FEC_EMIS), Int32.Parse(clienteParametros.VFlagDiasFacturaBoleta));
                        if (blnResultado)
                        {
                            blnResultado = _preparacionEnvio.GeneracionXml(cabecera, detalles, creditoCuotas, anticipos, clienteParametros);
                            if (!blnResultado)
                                throw new InvalidOperationException("Fallo Generar XMl");
                        }
                    }
                }

                // Reached on every path that throws nothing, including the one where the
                // day-window check declined.
                blnResultado = true;
            }
            catch (Exception ex)
            {
                // An exception thrown inside a timed call leaves the stopwatch running, so it is
                // cleared here before logging.
                if (swGeneracion.IsRunning) swGeneracion.Reset();
                _log.Error(ex);
                blnResultado = false;
            }
            return blnResultado;
        }

        /// <summary>
        /// ACTION
        /// Call_Generacion_Xml_GuiaRemision
        /// Preparando el envio del documento formato XML (CODIGO DE BARRAS PDF417 adjunto)
        /// </summary>
        /// <param name="cli"></param>
        /// <param name="pnumcpe"></param>
        /// <returns></returns>
        public bool Call_Generacion_Xml_GuiaRemision(string cli, string pnumcpe)
        {
            bool val_result = false;
            ClsCpe_Cabecera_BL obj_cpecabbl = new ClsCpe_Cabecera_BL();
            GARTALIO_BE.FAC_CABECERA_GUIA_REMISION obj_cab = new GARTALIO_BE.FAC_CABECERA_GUIA_REMISION();
            List<GARTALIO_BE.FAC_DET_CABECERA_GUIA_REMISION> obj_lista = new List<GARTALIO_BE.FAC_DET_CABECERA_GUIA_REMISION>();

            ClsParametros_BL ObjParametrosBL = new ClsParametros_BL();
            GARTALIO_BE.FAC_PARAMETROS obj_param = new GARTALIO_BE.FAC_PARAMETROS();

            try
            {
                // The update result is overwritten by the next call, so a failed date update does
                // not stop generation.
                val_result = obj_cpecabbl.Actualizar_FechaEnvio_Sunat_GuiaRemision_BL(pnumcpe);

                // Parameters are looked up by client code here, unlike Call_Generacion_Xml, which
                // receives them from its caller.
                val_result = ObjParametrosBL.ObtenerParametros_BL(ref obj_param, cli);

                if (val_result == false)
                    throw new InvalidOperationException("Fallo al obtener Parametros");

                val_result = obj_cpecabbl.ObtenerCpe_Cabecera_GuiaRemision_BL(ref obj_cab, pnumcpe);

                if (val_result == false)
                    throw new InvalidOperationException("Fallo al cargar cabecera");

                val_result = obj_cpecabbl.ObtenerCpe_DetCabecera_GuiaRemision_BL(ref obj_lista, pnumcpe);

                if (val_result == false)
                    throw new InvalidOperationException("Fallo al Cargar detalle de cabecera");

                // Uses a new generator instance rather than the shared field; the generator also
                // receives the document number.
                val_result = new GARTALIO_UTIL.ClsGeneracionXML().GeneracionXmlGuiaRemision(obj_cab, obj_lista, obj_param, pnumcpe);

                if (val_result == false)
                    throw new InvalidOperationException("Fallo Generar XMl");

                val_result = true;
            }
            catch (Exception ex)
            {
                // Auditar Error
                GARTALIO_UTIL.ClsLog.Debug("Error en fase 3: " + ex.ToString());
                // The full exception text is logged first and then its message alone, both at
                // debug level.
                GARTALIO_UTIL.ClsLog.Debug("Error en fase 3: " + ex.Message);
                val_result = false;
            }

            return val_result;
        }

        /// <summary>
        /// ACTION
        /// Call_Generacion_Xml_ResumenBol
        /// Preparando el envio del documento formato XML (CODIGO DE BARRAS PDF417 adjunto)
        /// </summary>
        /// <param name="parametros"></param>
        /// <param name="cliente"></param>
        /// <param name="fechaEmisionBolAfectadas"></param>
        /// <param name="pFechaGeneracion"></param>
        /// <returns></returns>
        public bool Call_Generacion_Xml_ResumenBol(GARTALIO_BE.FAC_PARAMETROS parametros, string cliente, string fechaEmisionBolAfectadas, string pFechaGeneracion)
        {
            bool val_result = false;
            ClsCpe_Cabecera_BL obj_cpecabbl = new ClsCpe_Cabecera_BL();

            GARTALIO_BE.FAC_CABECERA obj_cab = new GARTALIO_BE.FAC_CABECERA();
            ICollection<GARTALIO_BE.FAC_DET_RESUMEN> obj_listadet = new List<GARTALIO_BE.FAC_DET_RESUMEN>();

            System.Diagnostics.Stopwatch swGeneracion = new System.Diagnostics.Stopwatch();
            try
            {
                swGeneracion.Start();
                GARTALIO_UTIL.ClsLog.Debug("- 1) Inicio de ob. de cabeceras y detalles del resumen");
                // One call fills the summary header, the detail list and parametros, all by ref.
                // Parametros then feeds both the retry limit below and XML generation.
                val_result = obj_cpecabbl.ObtenerCpe_Cabecera_ResumenBol_BL(ref obj_cab, ref obj_listadet, ref parametros, fechaEmisionBolAfectadas, pFechaGeneracion, cliente);
                swGeneracion.Stop();
                GARTALIO_UTIL.ClsLog.Debug(string.Format("- 1) Finaliza ob. de cabeceras y detalles del resumen, tiempo transcurrido: {0} resultado: {1}, cantidad detalle: {2}", swGeneracion.Elapsed.ToString(), val_result, obj_listadet.Count));

                if (val_result == false)
                {
                    throw new InvalidOperationException("Fallo al cargar cabecera");
                }

                // Only the first detail is ever inspected, because both branches leave the loop on
                // the first pass. Example: with Vflagnumintentos "3", a first item with
                // FLAG_NUM_INT_int 2 breaks at once and generation proceeds; with 3 or more, the
                // summary's documents are marked and the method returns false. An empty list skips
                // the loop and still reaches generation.
                foreach (GARTALIO_BE.FAC_DET_RESUMEN item in obj_listadet)
                {
                    // Convert.ToInt32 throws on a non-numeric value, which ends in the catch and a
                    // false result.
                    int intNumeroIntentos = Convert.ToInt32(parametros.Vflagnumintentos);
                    GARTALIO_UTIL.ClsLog.Debug(string.Format("numero de intentos {0}", intNumeroIntentos));
                    if (item.FLAG_NUM_INT_int < intNumeroIntentos)
                        break;

                    GARTALIO_UTIL.ClsUtil_Class obj_util_envios = new GARTALIO_UTIL.ClsUtil_Class();
                    // The string passed to the status update is built from the whole list, not
                    // just this item.
                    string cCadenaCpe = obj_util_envios.TotalNumCpesResumen(obj_listadet);
                    //Actualiza l resumen con su mensaje a de excepcion a R
                    obj_util_envios.ActualizarEstadoDocSunatRsptSunat_BL(cCadenaCpe, "01", "104", "", "1");
                    val_result = false;
                    GARTALIO_UTIL.ClsLog.Debug("El numero de intentos del documento es mayor a el numero de intentos de la tabla parametros..");
                    break;
                }

                // False here comes only from the retry-limit branch, which returns false without
                // throwing.
                if (val_result == true)
                {
                    // A false result throws; the message covers both a failed build and a reached
                    // correlative limit.
                    val_result = new GARTALIO_UTIL.ClsGeneracionXML().GeneracionXmlResumenBoletas(obj_cab, obj_listadet, parametros, pFechaGeneracion, cliente, obj_cab.FEC_EMIS);

                    if (val_result == false)
                        throw new InvalidOperationException("Fallo Generar XMl o llego al limite de correlativo");
                }


            }
            catch (Exception ex)
            {
                // Clears the stopwatch only when the exception interrupted the timed header load.
                if ((true == swGeneracion.IsRunning)) swGeneracion.Reset();
                // Auditar Error
                GARTALIO_UTIL.ClsLog.Debug("1 - Error en segunda fase: " + ex.ToString());
                GARTALIO_UTIL.ClsLog.Debug("2 - Error en segunda fase: " + ex.Message);
                val_result = false;
            }

            return val_result;
        }

        /// <summary>
        /// ACTION
        /// Call_Generacion_Xml_Ret
        /// Preparando el envio del documento formato XML (CODIGO DE BARRAS PDF417 adjunto)
        /// </summary>
        /// <param name="hdntipoCpe"></param>
        /// <param name="cli"></param>
        /// <param name="pnumcpe"></param>
        /// <returns></returns>
        public bool Call_Generacion_Ret_Xml(string hdntipoCpe, string cli, string pnumcpe)
        {
            bool val_result = false;
            string xmluniquecod = "";
            string pathrd = "";
            ClsCpe_Cabecera_BL obj_cpecabbl = new ClsCpe_Cabecera_BL();
            GARTALIO_BE.FAC_CABECERA_RET_BE obj_cab = new GARTALIO_BE.FAC_CABECERA_RET_BE();
            List<GARTALIO_BE.FAC_DET_CABECERA_RET_BE> obj_detalle = new List<GARTALIO_BE.FAC_DET_CABECERA_RET_BE>();

            ClsParametros_BL ObjParametrosBL = new ClsParametros_BL();
            GARTALIO_BE.FAC_PARAMETROS obj_param = new GARTALIO_BE.FAC_PARAMETROS();
            GARTALIO_UTIL.Cls_Validacion_Dias_Emision validarNroDias = new GARTALIO_UTIL.Cls_Validacion_Dias_Emision();
            try
            {
                // As in the remission-guide path, this update's result is overwritten at once and
                // never checked; this update also takes the client code.
                val_result = obj_cpecabbl.Actualizar_FechaEnvio_SunatRetencion_BL(pnumcpe, cli);

                val_result = ObjParametrosBL.ObtenerParametros_BL(ref obj_param, cli);

                if (val_result == false)
                    throw new InvalidOperationException("Fallo al obtener Parametros");

                // Header and details are both selected by document type, number and client.
                val_result = obj_cpecabbl.ObtenerCpe_Cabecera_RET_BL(ref obj_cab, hdntipoCpe, pnumcpe, cli);

                if (val_result == false)
                    throw new InvalidOperationException("Fallo al cargar cabecera");

                val_result = obj_cpecabbl.ObtenerCpe_DetCabecera_RETBL(ref obj_detalle, hdntipoCpe, pnumcpe, cli);

                if (val_result == false)
                    throw new InvalidOperationException("Fallo al Cargar detalle de cabecera");

                GARTALIO_UTIL.ClsGeneracionXML obj_generar_xml = new GARTALIO_UTIL.ClsGeneracionXML();


                // With automatic sending on, the XML is built without any issue-date check.
                if (obj_cab.FLAG_ENVIO_AUTOMATICO.Equals("1"))
                {
                    GARTALIO_UTIL.ClsLog.Debug("Fin Validacion Comprobante :" + obj_cab.TXT_SERIE + "-" + obj_cab.TXT_CORRELATIVO + "-" + obj_cab.COD_CLIENTE_EMIS + "- " + obj_cab.NOM_RZN_SOC_EMIS);
                    val_result = obj_generar_xml.GeneracionXmlRET(obj_cab, obj_detalle, ref obj_param, ref pathrd, ref xmluniquecod, hdntipoCpe, pnumcpe);
                    
                    if (val_result == false)
                        throw new InvalidOperationException("Fallo Generar XMl");
                }
                else
                {
                    // Only type "20" is checked against FlagDiasReten1; any other type keeps the
                    // true left by the detail load and is built directly. Example: a type "20"
                    // document dated outside the window gets false, skips generation and still
                    // returns true.
                    if (obj_cab.COD_TIP_CPE == "20")
                    {
                        val_result = validarNroDias.ValidaDiasEmisionCPES(Convert.ToDateTime(obj_cab.FEC_EMIS), Int32.Parse(obj_param.FlagDiasReten1));
                        GARTALIO_UTIL.ClsLog.Debug("Inicio Validacion Comprobante :" + obj_cab.TXT_SERIE + "-" + obj_cab.TXT_CORRELATIVO + "-" + obj_cab.COD_CLIENTE_EMIS + "- " + obj_cab.NOM_RZN_SOC_EMIS);
                    }
                    if (val_result == true)
                    {
                        GARTALIO_UTIL.ClsLog.Debug("Fin Validacion Comprobante :" + obj_cab.TXT_SERIE + "-" + obj_cab.TXT_CORRELATIVO + "-" + obj_cab.COD_CLIENTE_EMIS + "- " + obj_cab.NOM_RZN_SOC_EMIS);
                        val_result = obj_generar_xml.GeneracionXmlRET(obj_cab, obj_detalle, ref obj_param, ref pathrd, ref xmluniquecod, hdntipoCpe, pnumcpe);
                        
                        if (val_result == false)
                            throw new InvalidOperationException("Fallo Generar XMl");
                    }

                }
                // Every path that throws nothing returns true, including one where the window
                // check declined.
                val_result = true;
            }
            catch (Exception ex)
            {
                GARTALIO_UTIL.ClsLog.Debug("Error en fase 3: " + ex.ToString());
                val_result = false;
            }

            return val_result;
        }

        /// <summary>
        /// ACTION
        /// Call_Generacion_Xml_Comunicacion_Baja
        /// Preparando el envio del documento formato XML (CODIGO DE BARRAS PDF417 adjunto)
        /// </summary>
        /// <param name="hdntipoCpe"></param>
        /// <param name="fechaemis_min"></param>
        /// <param name="fechagen_baja"></param>
        /// <param name="cod_cli"></param>
        /// <returns></returns>
        public bool Call_Generacion_Xml_Comunicacionbaja(string hdntipoCpe, string fechaemis_min, string fechagen_baja, string cod_cli)
        {
            bool val_result = false;
            ClsCpe_Cabecera_BL obj_cpecabbl = new ClsCpe_Cabecera_BL();
            GARTALIO_BE.FAC_CABECERA obj_cab = new GARTALIO_BE.FAC_CABECERA();
            ClsParametros_BL ObjParametrosBL = new ClsParametros_BL();
            GARTALIO_BE.FAC_PARAMETROS obj_param = new GARTALIO_BE.FAC_PARAMETROS();
            List<GARTALIO_BE.FAC_DET_BAJA> obj_detalle = new List<GARTALIO_BE.FAC_DET_BAJA>();
            List<GARTALIO_BE.FAC_CABECERA> list_num = new List<GARTALIO_BE.FAC_CABECERA>();

            try
            {
                // Parameters are loaded first here, and this document kind gets no send-date
                // update.
                val_result = ObjParametrosBL.ObtenerParametros_BL(ref obj_param, cod_cli);

                if (val_result == false)
                    throw new InvalidOperationException("Fallo al obtener Parametros");

                // Fills the voiding header and list_num, the documents to include, by ref from the
                // type, minimum issue date, generation date and client.
                val_result = obj_cpecabbl.ObtenerCpe_Cabecera_ComunicacionBajaBL(ref obj_cab, ref list_num, hdntipoCpe, fechaemis_min, fechagen_baja, cod_cli);

                if (val_result == false)
                    throw new InvalidOperationException("Fallo al cargar cabecera");

                // An empty or null reason is replaced with a fixed text before the XML is built.
                if (obj_cab.TXT_DESCR_MOTIVO_BAJA == "" || obj_cab.TXT_DESCR_MOTIVO_BAJA == null)
                {
                    obj_cab.TXT_DESCR_MOTIVO_BAJA = "Error interno del sistema x666";
                }

                // Details are loaded for the whole of list_num before the rejected entries are
                // removed below.
                val_result = obj_cpecabbl.ObtenerCpe_Detalle_ComunicacionBajaBL(list_num, ref obj_detalle, cod_cli);
                GARTALIO_UTIL.ClsGeneracionXML obj_generar_xml = new GARTALIO_UTIL.ClsGeneracionXML();
                if (val_result == true)
                {
                    try
                    {
                        for (int i = 0; i < list_num.Count; i++)
                        {
                            // Each entry flagged "104" is marked rejected, and all such entries
                            // are then dropped from the list so the XML covers only the rest. Each
                            // mark's result is overwritten by the generation result, and if every
                            // entry is flagged, generation still runs with an empty list.
                            if (list_num[i].VALID_RECH == "104")
                            {
                                val_result = obj_cpecabbl.ActualizarARechazadoNumCpe(list_num[i].NUM_CPE);
                            }
                        }
                        //Elimina los docmentos que sean mayor al numero de int x cpe de la tabla parametros


                        list_num.RemoveAll(x => x.VALID_RECH == "104");

                        // Errors inside this try, including a failed build, are logged and the
                        // method returns false.
                        val_result = obj_generar_xml.GeneracionXmlbaja(obj_cab, obj_detalle, list_num, obj_param, hdntipoCpe, fechagen_baja, cod_cli);

                        if (val_result == false)
                            throw new InvalidOperationException("Fallo Generar XMl");

                    }
                    catch (Exception ex)
                    {
                        GARTALIO_UTIL.ClsLog.Debug("C.B error al generar el XML: " + ex.ToString());
                        val_result = false;
                    }
                }
                // When detail loading returned false no XML is built and the result stays false.
            }
            catch (Exception fail)
            {
                // Failures from the parameter and header loads end up here; generation errors are
                // caught by the inner handler.
                GARTALIO_UTIL.ClsLog.Debug("1. C.B error en segunda fase: " + fail.ToString());
                GARTALIO_UTIL.ClsLog.Debug("2. C.B error en segunda fase: " + fail.Message);
                val_result = false;
            }

            return val_result;
        }
    }
}
