using System;

namespace GARTALIO_UTIL
{
    /// <summary>
    /// Bitacora de depuracion comun; escribe a traves de log4net y nunca lanza excepciones.
    /// </summary>
    public static class ClsLog
    {
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(ClsLog));

        public static void Debug(string Message)
        {
            try
            {
                _log.Debug(Message);
            }
            catch (Exception)
            {
            }
        }
    }
}
