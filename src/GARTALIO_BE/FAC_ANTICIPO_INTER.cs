/*
 * Holds one advance from the intermediate source: the referenced document's type, series and
 * correlative, its amount and IGV code, all as text.
 */
namespace GARTALIO_BE
{
    public class FAC_ANTICIPO_INTER
    {
        public string Cod_afectacion_igv { get; set; }
        public string Mnt_anticipo { get; set; }
        public string Txt_cod_cpe_anticipo { get; set; }
        public string Txt_correlativo_anticipo { get; set; }
        public string Txt_serie_anticipo { get; set; }
    }
}
