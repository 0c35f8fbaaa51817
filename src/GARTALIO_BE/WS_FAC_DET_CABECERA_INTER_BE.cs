/*
 * Typed document line for the portal load. Amounts and quantities are decimal, NUM_LIN_ITEM and
 * FKNUM_CPE are integers, and codes, descriptions and PORCENTAJE_ISC stay text. CargarAlPortal
 * fills these through InicioCargadeCpes_Intermedia_BL and hands them to the portal insert beside
 * their headers.
 */
namespace GARTALIO_BE
{
    public class WS_FAC_DET_CABECERA_INTER_BE
    {
        public decimal CANT_ICBPER_ITEM { get; set; }
        public decimal CANT_UNID_ITEM { get; set; }
        public string COD_CLIENTE_EMIS { get; set; }
        public string COD_ITEM { get; set; }
        public string COD_PROD_SUNAT { get; set; }
        public string COD_TIP_AFECT_IGV_ITEM { get; set; }
        public string COD_TIP_SIST_ISC { get; set; }
        public string COD_UNID_ITEM { get; set; }
        public string DATO_EXTRA_1 { get; set; }
        public string DATO_EXTRA_2 { get; set; }
        /// <summary>
        /// FKNUM_CPE is the integer key of the line's header; the text-based FAC_DET_CABECERA_INTER
        /// uses FKINTERMEDIA instead.
        /// </summary>
        public int FKNUM_CPE { get; set; }
        public decimal MNT_DSCTO_ITEM { get; set; }
        public decimal MNT_ICBPER_ITEM { get; set; }
        public decimal MNT_IGV_ISC { get; set; }
        public decimal MNT_IGV_ITEM { get; set; }
        public int NUM_LIN_ITEM { get; set; }
        public string PORCENTAJE_ISC { get; set; }
        public decimal PRC_VTA_UNIT_ITEM { get; set; }
        public decimal SUBTOTAL { get; set; }
        public string TXT_DESC_ITEM { get; set; }
        public decimal VAL_UNIT_ICBPER { get; set; }
        public decimal VAL_UNIT_ITEM { get; set; }
        public decimal VAL_VTA_ITEM { get; set; }
    }
}
