/*
 * Typed credit installment for the portal load: integer document key and number, decimal amount,
 * text date.
 */
namespace GARTALIO_BE
{
    public class WS_FAC_CREDITO_CUOTA_INTER_BE
    {
        public string FECHA_CUOTA { get; set; }
        public decimal MONTO_CUOTA { get; set; }
        public int NUM_CPE { get; set; }
        public int NUM_CUOTA { get; set; }
    }
}
