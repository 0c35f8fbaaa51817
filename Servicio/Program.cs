/*
 * Runs one pass of the document pipeline for the client named by the cliente setting. It first
 * loads that client's parameters, then runs five stages in order: it reads client files, loads
 * pending documents into the portal, sends documents, summaries and bajas to SUNAT and queries
 * their tickets, mails buyers and raises the in-process alert, and finally returns SUNAT responses
 * to the facturador web. Stage 1, the intermediate load and the alert catch and log their own
 * exceptions. An exception anywhere else propagates out of Main. The exit code is 1 only when the
 * parameters cannot be loaded.
 */
using GARTALIO_BE;
using log4net;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;
using TALLETIA;

namespace Servicio
{
    /// <summary>
    /// Arranque del servicio: una ejecucion es un ciclo para el cliente configurado.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Shared by Main and CargarAlPortal; its output follows the configuration only after Main
        /// has configured log4net.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(typeof(Program));

        public static int Main(string[] args)
        {
            // Has to run before any logging, so that every message goes to the appenders
            // configured for the entry assembly's repository.
            log4net.Config.XmlConfigurator.Configure(LogManager.GetRepository(Assembly.GetEntryAssembly()));
            // The same client code is passed to every stage below; an absent setting gives null,
            // which is passed on unchanged.
            string cliente = ConfigurationManager.AppSettings["cliente"];

            FAC_PARAMETROS parametros = new FAC_PARAMETROS();
            // The BL fills parametros through ref and reports success; on false no stage runs and
            // the process exits with 1.
            if (!new ClsParametros_BL().ObtenerParametros_BL(ref parametros, cliente))
            {
                _log.Error("No se pudieron cargar los parametros del cliente " + cliente);
                return 1;
            }
            _log.Info("Parametros del cliente " + cliente + ":");
            // Logs every public property by reflection, so a property added to FAC_PARAMETROS
            // shows up here with no change; a null value prints as nothing after the equals sign.
            foreach (PropertyInfo propiedad in typeof(FAC_PARAMETROS).GetProperties())
                _log.Info("  " + propiedad.Name + " = " + propiedad.GetValue(parametros));

            string tipoLectura = ConfigurationManager.AppSettings["tipo_lectura"];
            _log.Info("Etapa 1: lectura de archivos de los clientes (" + tipoLectura + ")");
            // A reading error is caught and logged so that the later stages still run.
            try
            {
                ClsIntegracionLectura.VerificarYLeer(tipoLectura);
                _log.Info("Etapa 1 terminada");
            }
            catch (Exception ex)
            {
                _log.Error("Etapa 1: fallo la lectura de archivos", ex);
            }

            // The portal load runs before the SUNAT sends of stage 3.
            CargarAlPortal(cliente);

            _log.Info("Etapa 3: envio a SUNAT");
            Cls_Servicio_Envio_BL envio = new Cls_Servicio_Envio_BL();
            // Each send returns a result that is only logged, so a failed send does not stop the
            // next one; the two ticket queries come after the summary and baja sends.
            _log.Info("Envio de facturas y notas, resultado: " + envio.EnvioMasivo(cliente));
            _log.Info("Envio de guias de remision, resultado: " + envio.EnvioMasivoGuiaRemision_Sunat_BL(cliente));
            _log.Info("Envio de retenciones, resultado: " + envio.EnvioMasivo_Ret_Sunat_BL(cliente));
            _log.Info("Resumen diario, resultado: " + envio.EnvioMasivo_Resumen_Sunat_BL(cliente));
            _log.Info("Comunicacion de baja, resultado: " + envio.EnvioMasivo_Comunicacion_Baja_Sunat_BL(cliente));
            _log.Info("Tickets de resumen diario, resultado: " + Cls_Servicio_Envio_BL.ConsultarTicket_Servicio_BL(cliente));
            _log.Info("Tickets de comunicacion de baja, resultado: " + Cls_Servicio_Envio_BL.ConsultarTicket_Servicio_Baja_BL(cliente));

            // The mail result is only logged, as with the sends.
            _log.Info("Etapa 4: correo a los adquirientes, resultado: " + ClsEnvio_Correo_BL.EnvioCorreo(cliente));
            // Defaults to 24 hours when horas_en_proceso is absent; the next line falls back to
            // the contributor email loaded into parametros when correos_notificacion is absent.
            string horas = ConfigurationManager.AppSettings["horas_en_proceso"] ?? "24";
            string correos = ConfigurationManager.AppSettings["correos_notificacion"] ?? parametros.VEmail_Contribuyente;
            try
            {
                // Only this call is guarded in stage 4, so its failure is logged and stage 5 still
                // runs.
                Cls_Consulta_BD_Notificaciones_BL.ObtenerCantidadDeDocumentosEnProceso(horas, correos, horas);
                _log.Info("Etapa 4: alerta de documentos en proceso mas de " + horas + " horas revisada, correos: " + correos);
            }
            catch (Exception ex)
            {
                _log.Error("Etapa 4: fallo la alerta de documentos en proceso", ex);
            }

            Cls_EnvioCpesAlPortal_BL portal = new Cls_EnvioCpesAlPortal_BL();
            // The two scenario codes are queried one at a time, each into a fresh list.
            foreach (string escenario in new[] { "01", "02" })
            {
                List<FAC_CABECERA> respuestas = new List<FAC_CABECERA>();
                // A failed query or an empty list skips the scenario without calling the
                // facturador web.
                if (portal.ConsultaResp_EnvioSunat_BL(ref respuestas, cliente, escenario) && respuestas.Count > 0)
                {
                    bool devueltas = Cls_Resp_Sunat_FacturadorWeb_BL.ObjUpdateEstado_SUNAT_FACTURADOR_WEB_BL(respuestas);
                    // Because && short-circuits, ActualizarFlag_RespBL runs only when the
                    // facturador web update returned true; otherwise the responses stay unmarked
                    // and the log shows "marcadas: False".
                    _log.Info("Etapa 5: escenario " + escenario + ", " + respuestas.Count + " respuestas al facturador web: " + devueltas
                        + ", marcadas: " + (devueltas && portal.ActualizarFlag_RespBL(respuestas, cliente)));
                }
            }
            List<FAC_CABECERA_RET_BE> retenciones = new List<FAC_CABECERA_RET_BE>();
            // Retentions follow the same query, return and mark sequence once, with no scenario
            // code.
            if (portal.ConsultaResp_EnvioSunat_Retencion_BL(ref retenciones, cliente) && retenciones.Count > 0)
            {
                bool devueltas = new Cls_Resp_Sunat_FacturadorWeb_BL().ObjUpdateEstadoRetencion_SUNAT_FACTURADOR_WEB_BL(retenciones);
                _log.Info("Etapa 5: " + retenciones.Count + " respuestas de retenciones al facturador web: " + devueltas
                    + ", marcadas: " + (devueltas && portal.ActualizarFlag_RespRetencionBL(retenciones, cliente)));
            }

            // Reached even when stages have logged failures; only the parameter load returns 1.
            return 0;
        }

        /// <summary>
        /// Etapa 2: carga al portal lo pendiente de la BD intermedia (UBL 2.1) y del facturador web, con
        /// sus guias de remision, y lo marca cargado.
        /// </summary>
        private static void CargarAlPortal(string cliente)
        {
            // The intermediate part is inside a try, so its failure is only logged; the facturador
            // web part and the guides are not guarded, and their exceptions reach Main and stop
            // every stage after this one.
            Cls_Proceso_Carga_BL carga = new Cls_Proceso_Carga_BL();
            cls_Proceso_CargaWS_BL portal = new cls_Proceso_CargaWS_BL();
            List<WS_FAC_CABECERA_INTER_BE> cabeceras = new List<WS_FAC_CABECERA_INTER_BE>();
            List<WS_FAC_DET_CABECERA_INTER_BE> detalles = new List<WS_FAC_DET_CABECERA_INTER_BE>();
            List<WS_FAC_ANTICIPO_INTER_BE> anticipos = new List<WS_FAC_ANTICIPO_INTER_BE>();
            List<WS_FAC_CREDITO_CUOTA_INTER_BE> cuotas = new List<WS_FAC_CREDITO_CUOTA_INTER_BE>();
            try
            {
                // Fills the four lists through ref for this client; lines, advances and
                // installments are kept in lists beside the headers.
                carga.InicioCargadeCpes_Intermedia_BL(ref cabeceras, ref detalles, ref anticipos, ref cuotas, cliente);
                // With no headers the insert is skipped and counts as success, e.g. 0 headers give
                // insertado = true and the log line has no error suffix.
                bool insertado = cabeceras.Count == 0 || portal.Obj_Insertar_Cabecera_Intermedia_Portal_UBL_2_1_BL(cabeceras, detalles, cuotas, anticipos);
                // Marking runs only when at least one header was read.
                if (cabeceras.Count > 0)
                    carga.ActualizarFlagCarga_Intermedia_BL(cabeceras);
                _log.Info("BD intermedia: " + cabeceras.Count + " comprobantes cargados al portal" + (insertado ? "" : " (alguno con error)"));
            }
            catch (Exception ex)
            {
                _log.Error("Fallo la carga de la BD intermedia al portal", ex);
            }

            List<FAC_CABECERA_INTER> fCabeceras = new List<FAC_CABECERA_INTER>();
            List<FAC_DET_CABECERA_INTER> fDetalles = new List<FAC_DET_CABECERA_INTER>();
            List<FAC_CREDITO_CUOTA> fCuotas = new List<FAC_CREDITO_CUOTA>();
            List<FAC_ANTICIPO> fAnticipos = new List<FAC_ANTICIPO>();
            // Facturador web documents go through the same read, insert and mark sequence, with
            // their own list types.
            carga.InicioCarga_Cpes_Facturador_BL(ref fCabeceras, ref fDetalles, ref fCuotas, ref fAnticipos, cliente);
            bool cargado = fCabeceras.Count == 0 || portal.Obj_InsertarCabecera_Facturador_PortalBL(fCabeceras, fDetalles, null, null);
            if (fCabeceras.Count > 0)
                carga.objActualizar_Flag_Carga_Facturador_BL(fCabeceras);
            _log.Info("Facturador web: " + fCabeceras.Count + " comprobantes cargados al portal" + (cargado ? "" : " (alguno con error)"));

            ICollection<FAC_CABECERA_GUIA_REMISION> guias = new List<FAC_CABECERA_GUIA_REMISION>();
            // Guides are read through ref and then marked one by one by FK_NUM_CPE_INTERMEDIA; a
            // failed mark is logged with series and correlative, and the loop goes on.
            carga.InicioCarga_Cpes_Facturador_GuiaRemision_BL(ref guias, cliente);
            foreach (FAC_CABECERA_GUIA_REMISION guia in guias)
                if (!carga.objActualizar_Flag_Carga_Facturador_GuiaRemision_BL(guia.FK_NUM_CPE_INTERMEDIA))
                    _log.Error("No se cargo al portal la guia " + guia.TXT_SERIE + "-" + guia.TXT_CORRELATIVO);
            // Counts the guides that were read, including any whose mark failed.
            _log.Info("Facturador web: " + guias.Count + " guias de remision cargadas al portal");
        }
    }
}
