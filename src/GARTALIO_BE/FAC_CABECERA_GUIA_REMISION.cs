/*
 * Holds one guía de remisión header as read from the facturador web, with the parties REM, DEST
 * and PROV, the TRANS_ data, start and end points, gross weight and its lines. Every value is text
 * except MNT_TOT_PESO_BRUTO, which is decimal. CargarAlPortal marks each guide loaded by
 * FK_NUM_CPE_INTERMEDIA and, when that fails, names it by TXT_SERIE and TXT_CORRELATIVO.
 */
using System.Collections.Generic;

namespace GARTALIO_BE
{
    public class FAC_CABECERA_GUIA_REMISION
    {
        /// <summary>
        /// CANT_BULTOS_EXPOR is kept as text, unlike the decimal weight.
        /// </summary>
        public string CANT_BULTOS_EXPOR { get; set; }
        public string COD_CLIENTE_EMIS { get; set; }
        public string COD_MOT_TRASALADO { get; set; }
        public string COD_TIP_CPE { get; set; }
        public string COD_TIP_NIF_DEST { get; set; }
        public string COD_TIP_NIF_PROV { get; set; }
        public string COD_TIP_NIF_REM { get; set; }
        public string COD_UBI_LLEGADA { get; set; }
        public string COD_UBI_PARTIDA { get; set; }
        public string COD_UNID_PESO_BRUTO { get; set; }
        public string DATO_EXTRA_1 { get; set; }
        public string DATO_EXTRA_2 { get; set; }
        public string DATO_EXTRA_3 { get; set; }
        public string DATO_EXTRA_4 { get; set; }
        /// <summary>
        /// The guide's lines are FAC_DET_CABECERA_GUIA_REMISION objects; each line also carries
        /// FK_CPE_INTERMEDIA and NUM_CPE of its own.
        /// </summary>
        public ICollection<FAC_DET_CABECERA_GUIA_REMISION> DETALLES { get; set; }
        public string FEC_EMIS { get; set; }
        public string FK_NUM_CPE_INTERMEDIA { get; set; }
        public string FLAG_NUM_INT { get; set; }
        public string HORA_EMIS { get; set; }
        public decimal MNT_TOT_PESO_BRUTO { get; set; }
        /// <summary>
        /// Each of REM, DEST and PROV is described by a NIF type code, a RUC and a name, all text.
        /// </summary>
        public string NOM_RZN_SOC_DEST { get; set; }
        public string NOM_RZN_SOC_PROV { get; set; }
        public string NOM_RZN_SOC_REM { get; set; }
        public string NUM_CPE { get; set; }
        public string NUM_RUC_DEST { get; set; }
        public string NUM_RUC_PROV { get; set; }
        public string NUM_RUC_REM { get; set; }
        public string OBSERVACIONES { get; set; }
        /// <summary>
        /// The TRANS_ fields keep their modality code, identifiers, plate, container number and
        /// start date as text; dates are not parsed here.
        /// </summary>
        public string TRANS_COD_TIP_MODALIDAD { get; set; }
        public string TRANS_COD_TIP_NIF { get; set; }
        public string TRANS_CONDUCT_COD_TIP_NIF { get; set; }
        public string TRANS_CONDUCT_NUM_IDEN { get; set; }
        public string TRANS_FEC_INI { get; set; }
        public string TRANS_NUM_CONTENEDOR { get; set; }
        public string TRANS_TXT_NOMBRE { get; set; }
        public string TRANS_TXT_PLACA { get; set; }
        public string TRANS_TXT_RUC { get; set; }
        public string TXT_CORRELATIVO { get; set; }
        /// <summary>
        /// TXT_SERIE_BAJA and TXT_CORRELATIVO_BAJA are a second series and correlative, separate
        /// from TXT_SERIE and TXT_CORRELATIVO.
        /// </summary>
        public string TXT_CORRELATIVO_BAJA { get; set; }
        public string TXT_DESC_MOTIV_TRAS { get; set; }
        public string TXT_DMCL_FISC_REM { get; set; }
        public string TXT_DOMICILIO_LLEGADA { get; set; }
        public string TXT_DOMICILIO_PARTIDA { get; set; }
        public string TXT_RESP { get; set; }
        public string TXT_SERIE { get; set; }
        public string TXT_SERIE_BAJA { get; set; }
    }
}
