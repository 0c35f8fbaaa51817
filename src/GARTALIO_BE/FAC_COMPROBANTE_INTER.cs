using System.Collections.Generic;

namespace GARTALIO_BE
{
    /// <summary>
    /// Extends FAC_CABECERA_INTER with its lines, credit installments and advances as collections,
    /// plus a text Identificador.
    /// </summary>
    public class FAC_COMPROBANTE_INTER : FAC_CABECERA_INTER
    {
        public ICollection<FAC_ANTICIPO_INTER> Anticipos { get; set; }
        public ICollection<FAC_CREDITO_CUOTA_INTER> CuotasCredito { get; set; }
        public ICollection<FAC_DET_CABECERA_INTER> Detalles { get; set; }
        public string Identificador { get; set; }
    }
}
