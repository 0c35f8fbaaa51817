/*
 * Holds one retention header: the emitter (_EMIS) and PROV parties with their address parts, the
 * paid and retained totals, rate, currency, UBL version and the fields of the SUNAT send and
 * response. Every property is text, including amounts, rates and dates, so any arithmetic or date
 * comparison needs parsing first. Main passes lists of these to the facturador web update and then
 * to ActualizarFlag_RespRetencionBL.
 */
namespace GARTALIO_BE
{
    public class FAC_CABECERA_RET_BE
    {
        public string COD_CLIENTE_EMIS { get; set; }
        public string COD_ESTADO_DOC { get; set; }
        public string COD_ESTD_SUNAT { get; set; }
        public string COD_MND { get; set; }
        public string COD_RPTA_ENV_SUNAT { get; set; }
        public string COD_TIP_CPE { get; set; }
        public string COD_TIP_ESCENARIO { get; set; }
        public string COD_TIP_NIF_EMIS { get; set; }
        public string COD_TIP_NIF_PROV { get; set; }
        public string COD_UBIGEO_EMIS { get; set; }
        public string COD_UBI_PROV { get; set; }
        public string EST_PROCESO { get; set; }
        public string FECHA_ENVIO_SUNAT { get; set; }
        public string FEC_EMIS { get; set; }
        public string FEC_GENE_DOC_SUNAT { get; set; }
        public string FEC_RECEP_DOC_SUNAT { get; set; }
        public string FEC_RECP_DOC2 { get; set; }
        /// <summary>
        /// FK_NUM_CPE_INTERMEDIA, COD_TIP_CPE and COD_CLIENTE_EMIS are the three values
        /// ActualizarFlag_RespRetencionDA matches when it marks a retention's response as returned.
        /// </summary>
        public string FK_NUM_CPE_INTERMEDIA { get; set; }
        public string FLAG_ENVIO_AUTOMATICO { get; set; }
        public string FLAG_NUM_INT { get; set; }
        /// <summary>
        /// MNT_TOT_PAGADO and MNT_TOT_RETENIDO are strings, like TXT_TASA and TXT_PERCENT_TASA.
        /// </summary>
        public string MNT_TOT_PAGADO { get; set; }
        public string MNT_TOT_RETENIDO { get; set; }
        public string NOM_COMER_EMIS { get; set; }
        public string NOM_RZN_SOC_EMIS { get; set; }
        public string NOM_RZN_SOC_PROV { get; set; }
        public string NUM_CPE { get; set; }
        public string NUM_IDEN_PROV { get; set; }
        public string NUM_RUC_EMIS { get; set; }
        public string OBSERVACIONES { get; set; }
        /// <summary>
        /// The retention response query reads TICKET_ID_RECEP_SUNAT together with the send date and
        /// response date columns.
        /// </summary>
        public string TICKET_ID_RECEP_SUNAT { get; set; }
        public string TXT_COD_PAIS_EMIS { get; set; }
        public string TXT_COD_PAIS_PROV { get; set; }
        public string TXT_CORRELATIVO { get; set; }
        public string TXT_DISTR_EMIS { get; set; }
        public string TXT_DISTR_PROV { get; set; }
        public string TXT_DMCL_FISC_EMIS { get; set; }
        public string TXT_DMCL_FISC_PROV { get; set; }
        public string TXT_DPTO_EMIS { get; set; }
        public string TXT_DPTO_PROV { get; set; }
        public string TXT_PERCENT_TASA { get; set; }
        public string TXT_PROV_EMIS { get; set; }
        public string TXT_PROV_PROV { get; set; }
        public string TXT_RESP { get; set; }
        public string TXT_SERIE { get; set; }
        public string TXT_TASA { get; set; }
        public string TXT_TOTAL_EN_LETRAS { get; set; }
        public string TXT_URB_EMIS { get; set; }
        public string TXT_URB_PROV { get; set; }
        public string TXT_VERS_ESTRUCT_UBL { get; set; }
        public string TXT_VERS_UBL { get; set; }
    }
}
