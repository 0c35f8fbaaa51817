/*
 * Carries only a document's intermediate key, client code, process state and SUNAT state code, all
 * as text.
 */
namespace GARTALIO_BE
{
    public class FAC_CABECERA_WCF
    {
        public string COD_CLIENTE_EMIS { get; set; }
        public string COD_ESTD_SUNAT { get; set; }
        public string EST_PROCESO { get; set; }
        public string FK_NUM_CPE_INTERMEDIA { get; set; }
    }
}
