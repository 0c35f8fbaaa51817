/*
 * Holds one document line as text: quantity, unit, item and product codes, unit value and price,
 * discount, IGV and ISC data, the ICBPER quantity, unit value and amount, the description and two
 * extra data fields. Because every amount is a string, any sum or comparison has to parse it
 * first.
 */
namespace GARTALIO_BE
{
    public class FAC_DET_CABECERA
    {
        public string CANT_ICBPER_ITEM { get; set; }
        public string CANT_UNID_ITEM { get; set; }
        /// <summary>
        /// CANT_UNID_ITEM, PRC_VTA_UNIT_ITEM, SUBTOTAL, VAL_UNIT_ITEM and VAL_VTA_ITEM each have a
        /// second "2" field kept beside them; the two can hold different texts.
        /// </summary>
        public string CANT_UNID_ITEM2 { get; set; }
        public string COD_ITEM { get; set; }
        public string COD_PROD_SUNAT { get; set; }
        public string COD_TIP_AFECT_IGV_ITEM { get; set; }
        public string COD_TIP_SIST_ISC { get; set; }
        public string COD_UNID_ITEM { get; set; }
        public string DATO_EXTRA_1 { get; set; }
        public string DATO_EXTRA_2 { get; set; }
        public string MNT_DSCTO_ITEM { get; set; }
        public string MNT_ICBPER_ITEM { get; set; }
        public string MNT_IGV_ISC { get; set; }
        public string MNT_IGV_ITEM { get; set; }
        public string NUM_LIN_ITEM { get; set; }
        public string PORCENTAJE_ISC { get; set; }
        public string PRC_VTA_UNIT_ITEM { get; set; }
        public string PRC_VTA_UNIT_ITEM2 { get; set; }
        public string SUBTOTAL { get; set; }
        public string SUBTOTAL2 { get; set; }
        public string TXT_DESC_ITEM { get; set; }
        public string VAL_UNIT_ICBPER { get; set; }
        public string VAL_UNIT_ITEM { get; set; }
        public string VAL_UNIT_ITEM2 { get; set; }
        public string VAL_VTA_ITEM { get; set; }
        public string VAL_VTA_ITEM2 { get; set; }
    }
}
