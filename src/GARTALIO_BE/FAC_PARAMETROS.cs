/*
 * Holds one client's loaded configuration: web-service users and URLs, certificate name and
 * password, mail server settings, folders, template and file names, and day and attempt flags.
 * Every value is a string, including the port, flags and counts. Main logs each property by
 * reflection right after loading, so every new property also shows up in that log.
 */
namespace GARTALIO_BE
{
    public class FAC_PARAMETROS
    {
        public string FlagDiasReten1 { get; set; }
        public string VContrasena { get; set; }
        public string VCorreo { get; set; }
        /// <summary>
        /// Main uses this as the recipient list of the in-process alert when correos_notificacion
        /// is not configured.
        /// </summary>
        public string VEmail_Contribuyente { get; set; }
        public string VFlagDiasBaja { get; set; }
        public string VFlagDiasEmisionResumen { get; set; }
        public string VFlagDiasFacturaBoleta { get; set; }
        public string VFlagHomologacion { get; set; }
        public string VLogPath { get; set; }
        public string VNombreCertficado { get; set; }
        public string VNombreRetencion { get; set; }
        public string VNombreTemplatePdfRet { get; set; }
        public string VNombre_Boleta { get; set; }
        public string VNombre_ComunicacionBaja { get; set; }
        public string VNombre_Factura { get; set; }
        public string VNombre_NotasCredito { get; set; }
        public string VNombre_NotasDebito { get; set; }
        public string VNombre_ResumendeBoletas { get; set; }
        public string VNombre_TempltePdf { get; set; }
        public string VPasswordCertificado { get; set; }
        public string VPasswordWS { get; set; }
        /// <summary>
        /// VPuerto, VSSL, Vflagnumintentos and the VFlagDias values are text and must be parsed by
        /// whatever uses them as numbers or flags.
        /// </summary>
        public string VPuerto { get; set; }
        public string VRutaAplicacionPdf { get; set; }
        /// <summary>
        /// VRutaFiles and the three VRutaFiles folders beside it are filled by
        /// ObtenerParametrosRutasFiles_BL from the intermediate parameters.
        /// </summary>
        public string VRutaFiles { get; set; }
        public string VRutaFilesError { get; set; }
        public string VRutaFilesObserv { get; set; }
        public string VRutaFilesSuccess { get; set; }
        public string VRutaTemplateFirmado { get; set; }
        public string VRutaTemplatePlantillas { get; set; }
        public string VRutaTemporal { get; set; }
        public string VSSL { get; set; }
        public string VServerSMTP { get; set; }
        public string VServiceCDR { get; set; }
        public string VServiceMe { get; set; }
        public string VServiceMethodSummary { get; set; }
        public string VServiceWS { get; set; }
        public string VUsernameWS { get; set; }
        public string Vemisionmanual { get; set; }
        public string Vflagnumintentos { get; set; }
        public string WsUrlServiceBillGR { get; set; }
        public string WsUrlServiceBillRet1 { get; set; }
        public string vNombreGuiaRemision { get; set; }
        public string vNombreTemplatePdfGR { get; set; }
    }
}
