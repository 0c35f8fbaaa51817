/*
 * One credit installment from the intermediate source: number, date and amount, all as text.
 */
namespace GARTALIO_BE
{
    public class FAC_CREDITO_CUOTA_INTER
    {
        public string FCH_CTA { get; set; }
        public string MNTO_CRDT_CTA { get; set; }
        public string NUM_CUOTA { get; set; }
    }
}
