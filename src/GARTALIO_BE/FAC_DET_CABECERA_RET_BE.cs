/*
 * One retention line: the related document's series, correlative, type and currency, its issue and
 * payment dates, payment number, totals before and after retention, exchange rate with its date,
 * and the retention date. All values are text, and NUM_CPE ties the line to its header.
 */
namespace GARTALIO_BE
{
    public class FAC_DET_CABECERA_RET_BE
    {
        public string COD_CLIENTE_EMIS { get; set; }
        public string COD_MND_RELAC { get; set; }
        public string COD_TIP_CPE { get; set; }
        public string FEC_EMIS_RELAC { get; set; }
        public string FEC_PAGO_RELAC { get; set; }
        public string FEC_RETENCION { get; set; }
        public string FEC_TIPO_CAMBIO { get; set; }
        public string MNT_TOTAL_RELAC { get; set; }
        public string MNT_TOT_NETO_PAGADO { get; set; }
        public string MNT_TOT_RETENIDO { get; set; }
        public string MNT_TOT_SIN_RETENCION { get; set; }
        public string NUM_CPE { get; set; }
        public string NUM_LIN_ITEM { get; set; }
        public string TIPO_CAMBIO { get; set; }
        public string TXT_CORRELATIVO_REL { get; set; }
        public string TXT_NUMERO_PAGO_RELAC { get; set; }
        public string TXT_SERIE_REL { get; set; }
    }
}
