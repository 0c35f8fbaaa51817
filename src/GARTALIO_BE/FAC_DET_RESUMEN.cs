/*
 * Holds one line of a boletas summary: the document's type, series and correlative, the receiver's
 * identity, any referenced document, the item state, and the summary totals as decimals with the
 * _RESUM_BOL suffix. NUM_LINEA is an integer, while FLAG_NUM_INT arrives as text and is also
 * exposed as an integer by a computed property.
 */
namespace GARTALIO_BE
{
    public class FAC_DET_RESUMEN
    {
        public string COD_CPE_REF { get; set; }
        public string COD_MND { get; set; }
        public string COD_TIP_CPE { get; set; }
        public string COD_TIP_EXONERADO { get; set; }
        public string COD_TIP_GRATUITAS { get; set; }
        public string COD_TIP_INAFECTO { get; set; }
        public string COD_TIP_NC_ND_REF { get; set; }
        public string COD_TIP_NIF_RECP { get; set; }
        public string ESTAD_ITEM { get; set; }
        public string FLAG_NUM_INT { get; set; }
        /// <summary>
        /// Parsed again on every read and has no setter, e.g. "3" gives 3, while null, "" or "x"
        /// give 0, so a missing flag and a zero flag look the same.
        /// </summary>
        public int FLAG_NUM_INT_int { get { int valor; return int.TryParse(FLAG_NUM_INT, out valor) ? valor : 0; } }
        public decimal MNT_TOT_DESCUENTO_RESUM_BOL { get; set; }
        public decimal MNT_TOT_EXONERADO_RESUM_BOL { get; set; }
        public decimal MNT_TOT_GRATUITAS_RESUM_BOL { get; set; }
        public decimal MNT_TOT_GRAVADAS_RESUM_BOL { get; set; }
        public decimal MNT_TOT_ICBPER_RESUM_BOL { get; set; }
        public decimal MNT_TOT_INAFECTO_RESUM_BOL { get; set; }
        public decimal MNT_TOT_OTROS_CARGOS_RESUM_BOL { get; set; }
        public decimal MNT_TOT_RESUM_BOL { get; set; }
        public decimal MNT_TOT_TRIB_IGV_RESUM_BOL { get; set; }
        public decimal MNT_TOT_TRIB_ISC_RESUM_BOL { get; set; }
        /// <summary>
        /// NUMCPE_REGISTROBAJA, TXT_SERIECORRELATIVOREF and TXT_SERIE_CORRELATIVO_BOL are separate
        /// text fields beside the split series and correlative fields.
        /// </summary>
        public string NUMCPE_REGISTROBAJA { get; set; }
        public string NUM_CPE { get; set; }
        public string NUM_IDEN_RECP { get; set; }
        public int NUM_LINEA { get; set; }
        public string TXT_CORRELATIVO { get; set; }
        public string TXT_CORRELATIVO_CPE_REF { get; set; }
        public string TXT_SERIE { get; set; }
        public string TXT_SERIECORRELATIVOREF { get; set; }
        public string TXT_SERIE_CORRELATIVO_BOL { get; set; }
        public string TXT_SERIE_REF { get; set; }
    }
}
