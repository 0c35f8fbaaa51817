/*
 * One baja line: the document's type, series and correlative, a reason text and an integer line
 * number.
 */
namespace GARTALIO_BE
{
    public class FAC_DET_BAJA
    {
        public string COD_TIP_CPE { get; set; }
        public int NUM_LIN_ITEM { get; set; }
        public string TXT_CORRELATIVO { get; set; }
        public string TXT_DESCR_MOTIVO_BAJA { get; set; }
        public string TXT_SERIE { get; set; }
    }
}
