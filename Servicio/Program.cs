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
        private static readonly ILog _log = LogManager.GetLogger(typeof(Program));

        public static int Main(string[] args)
        {
            log4net.Config.XmlConfigurator.Configure(LogManager.GetRepository(Assembly.GetEntryAssembly()));
            string cliente = ConfigurationManager.AppSettings["cliente"];

            FAC_PARAMETROS parametros = new FAC_PARAMETROS();
            if (!new ClsParametros_BL().ObtenerParametros_BL(ref parametros, cliente))
            {
                _log.Error("No se pudieron cargar los parametros del cliente " + cliente);
                return 1;
            }
            _log.Info("Parametros del cliente " + cliente + ":");
            foreach (PropertyInfo propiedad in typeof(FAC_PARAMETROS).GetProperties())
                _log.Info("  " + propiedad.Name + " = " + propiedad.GetValue(parametros));

            _log.Info("Etapa 4: correo a los adquirientes, resultado: " + ClsEnvio_Correo_BL.EnvioCorreo(cliente));
            string horas = ConfigurationManager.AppSettings["horas_en_proceso"] ?? "24";
            string correos = ConfigurationManager.AppSettings["correos_notificacion"] ?? parametros.VEmail_Contribuyente;
            try
            {
                Cls_Consulta_BD_Notificaciones_BL.ObtenerCantidadDeDocumentosEnProceso(horas, correos, horas);
                _log.Info("Etapa 4: alerta de documentos en proceso mas de " + horas + " horas revisada, correos: " + correos);
            }
            catch (Exception ex)
            {
                _log.Error("Etapa 4: fallo la alerta de documentos en proceso", ex);
            }

            Cls_EnvioCpesAlPortal_BL portal = new Cls_EnvioCpesAlPortal_BL();
            foreach (string escenario in new[] { "01", "02" })
            {
                List<FAC_CABECERA> respuestas = new List<FAC_CABECERA>();
                if (portal.ConsultaResp_EnvioSunat_BL(ref respuestas, cliente, escenario) && respuestas.Count > 0)
                {
                    bool devueltas = Cls_Resp_Sunat_FacturadorWeb_BL.ObjUpdateEstado_SUNAT_FACTURADOR_WEB_BL(respuestas);
                    _log.Info("Etapa 5: escenario " + escenario + ", " + respuestas.Count + " respuestas al facturador web: " + devueltas
                        + ", marcadas: " + (devueltas && portal.ActualizarFlag_RespBL(respuestas, cliente)));
                }
            }
            List<FAC_CABECERA_RET_BE> retenciones = new List<FAC_CABECERA_RET_BE>();
            if (portal.ConsultaResp_EnvioSunat_Retencion_BL(ref retenciones, cliente) && retenciones.Count > 0)
            {
                bool devueltas = new Cls_Resp_Sunat_FacturadorWeb_BL().ObjUpdateEstadoRetencion_SUNAT_FACTURADOR_WEB_BL(retenciones);
                _log.Info("Etapa 5: " + retenciones.Count + " respuestas de retenciones al facturador web: " + devueltas
                    + ", marcadas: " + (devueltas && portal.ActualizarFlag_RespRetencionBL(retenciones, cliente)));
            }

            return 0;
        }
    }
}
