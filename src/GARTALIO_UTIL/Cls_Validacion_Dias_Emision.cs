using System;

namespace GARTALIO_UTIL
{
    /// <summary>
    /// Dias de espera antes de declarar a SUNAT.
    /// </summary>
    public class Cls_Validacion_Dias_Emision
    {
        /// <summary>True cuando ya pasaron <paramref name="dias"/> dias desde la emision.</summary>
        public bool ValidaDiasEmisionCPES(DateTime fechaEmision, int dias)
        {
            return DateTime.Today >= fechaEmision.Date.AddDays(dias);
        }

        /// <summary>True cuando ya llego la fecha de generacion del resumen.</summary>
        public bool ValidaDiasEmisionResumen(DateTime FechaGeneracion)
        {
            return FechaGeneracion.Date <= DateTime.Today;
        }
    }
}
