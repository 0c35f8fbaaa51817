using GARTALIO_BE;
using log4net;
using System;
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

            _log.Info("Etapa 3: envio de facturas y notas a SUNAT");
            _log.Info("Envio de facturas y notas, resultado: " + new Cls_Servicio_Envio_BL().EnvioMasivo(cliente));

            return 0;
        }
    }
}
