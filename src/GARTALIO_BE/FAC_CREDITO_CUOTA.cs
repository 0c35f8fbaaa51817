/*
 * One credit installment of document NUM_CPE: number, date, amount and MONTO_CUOTA2, all as text.
 */
namespace GARTALIO_BE
{
    public class FAC_CREDITO_CUOTA
    {
        public string FECHA_CUOTA { get; set; }
        public string MONTO_CUOTA { get; set; }
        public string MONTO_CUOTA2 { get; set; }
        public string NUM_CPE { get; set; }
        public string NUM_CUOTA { get; set; }
    }
}
