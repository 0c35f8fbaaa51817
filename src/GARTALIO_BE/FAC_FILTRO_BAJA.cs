/*
 * Filter values for bajas: document type, series, issue date and baja generation date, all as
 * text.
 */
namespace GARTALIO_BE
{
    public class FAC_FILTRO_BAJA
    {
        public string COD_TIP_CPE { get; set; }
        public string FEC_EMIS { get; set; }
        public string FEC_GENER_BAJA { get; set; }
        public string TXT_SERIE { get; set; }
    }
}
