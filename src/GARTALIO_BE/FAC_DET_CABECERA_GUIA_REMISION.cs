/*
 * One guide line: the item's decimal quantity, unit, codes, description and four extra data
 * fields. FK_CPE_INTERMEDIA and NUM_CPE tie it to its header, and
 * FAC_CABECERA_GUIA_REMISION.DETALLES holds these lines.
 */
namespace GARTALIO_BE
{
    public class FAC_DET_CABECERA_GUIA_REMISION
    {
        public decimal CANT_UNID_ITEM { get; set; }
        public string COD_CLIENTE_EMIS { get; set; }
        public string COD_ITEM { get; set; }
        public string COD_PROD_SUNAT { get; set; }
        public string COD_UNID_ITEM { get; set; }
        public string DATO_EXTRA_1 { get; set; }
        public string DATO_EXTRA_2 { get; set; }
        public string DATO_EXTRA_3 { get; set; }
        public string DATO_EXTRA_4 { get; set; }
        public string FK_CPE_INTERMEDIA { get; set; }
        public string NUM_CPE { get; set; }
        public string NUM_DET_GUIA_REMISION { get; set; }
        public string NUM_LIN_ITEM { get; set; }
        public string TXT_DESCR_ITEM { get; set; }
    }
}
