/*
 * Typed advance for the portal load: a decimal MONTO, text codes, series and correlative, and an
 * integer NUM_CPE that links it to its header.
 */
namespace GARTALIO_BE
{
    public class WS_FAC_ANTICIPO_INTER_BE
    {
        public string COD_AFECTAC_IGV { get; set; }
        public string COD_REL_ATRI { get; set; }
        public decimal MONTO { get; set; }
        public int NUM_CPE { get; set; }
        public string TXT_CORRELATIVO { get; set; }
        public string TXT_SERIE { get; set; }
    }
}
