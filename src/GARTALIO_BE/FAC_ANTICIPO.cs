/*
 * Holds one advance linked to its document by NUM_CPE, with the advance document's type, series
 * and correlative; every value, the amount included, is text.
 */
namespace GARTALIO_BE
{
    public class FAC_ANTICIPO
    {
        public int ALEATORIO { get; set; }
        public string CODIGO_REL_A_TRIBUTO { get; set; }
        public string MONTO_ANTICIPO { get; set; }
        public string NUM_CPE { get; set; }
        public string TXT_COD_CPE_ANTICIPO { get; set; }
        public string TXT_CORRELATIVO_ANTICIPO { get; set; }
        public string TXT_SERIE_ANTICIPO { get; set; }
    }
}
