/*
 * Loads a client's configuration into a FAC_PARAMETROS object from code/value rows returned by the
 * parameters data-access class. Each method runs one query into a local DataTable, then walks
 * every row and copies TXT_VALOR_PARAMETRO into the property selected by the row's COD_PARAMETRO.
 * ObtenerParametros_BL maps 39 codes (001–022 and 024–040). ObtenerParametros_INTERMEDIA_BL uses
 * its own query and maps 35 (001–022 and 024–036). Both fill an object the caller has already
 * created.
 */
using GARTALIO_BE;
using GARTALIO_DA;
using System;
using System.Data;

namespace TALLETIA
{
    /// <summary>
    /// Clase Parametros obtiene los valores de los parametros
    /// </summary>
    public class ClsParametros_BL
    {
        /// <summary>
        /// One logger shared by all instances and named after this class; the two catch blocks are
        /// the only places that write to it, at error level.
        /// </summary>
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(ClsParametros_BL));
        /// <summary>
        /// Obtiene los valores de los parametros
        /// </summary>
        /// <param name="oParametros_BE"> Parametros, dato de salida</param>
        /// <param name="pcodcliente"> Codigo del cliente</param>
        /// <returns>Obtiene el resultado de la funcion</returns>
        public bool ObtenerParametros_BL(ref FAC_PARAMETROS oParametros_BE, string pcodcliente)
        {
            // Returns false when the query fails or an exception is raised; the exception is logged
            // and fields already copied stay set on the object.
            bool bResultado = false;

            // A new data-access object and a new table are created on every call, so nothing is
            // cached and each call repeats the query.
            Cls_Parametros_DA cPArametros_DA = new Cls_Parametros_DA();
            System.Data.DataTable dtDatos = new System.Data.DataTable();

            try
            {
                // A failed query leaves the table empty, the object unchanged and the result false.
                bResultado = cPArametros_DA.ObtenerParametrosDA(ref dtDatos, pcodcliente);

                // Rows are applied in the order the query returns them. The checks below are
                // independent ifs, not an else-if chain, so each row is compared against all 39
                // codes even after it matches. Because the codes are distinct literals, at most
                // one property changes per row.
                foreach (DataRow dtrow in dtDatos.Rows)
                {

                    // Codes are compared as exact strings after ToString(), so they must be three
                    // digits with leading zeros. A row with code "1" or "001 " matches nothing and
                    // is skipped. A database null becomes an empty string and also matches
                    // nothing.
                    if (dtrow["COD_PARAMETRO"].ToString() == "001")
                        oParametros_BE.VServiceWS = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    // When one code appears in several rows, each assignment overwrites the one
                    // before, so the last row wins. For example, rows 002="A" then 002="B" leave
                    // VServiceMe as "B".
                    if (dtrow["COD_PARAMETRO"].ToString() == "002")
                        oParametros_BE.VServiceMe = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "003")
                        oParametros_BE.VServiceMethodSummary = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "004")
                        oParametros_BE.VUsernameWS = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "005")
                        oParametros_BE.VPasswordWS = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "006")
                        oParametros_BE.VFlagDiasEmisionResumen = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "007")
                        oParametros_BE.VCorreo = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "008")
                        oParametros_BE.VContrasena = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "009")
                        oParametros_BE.VServerSMTP = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    // Values are copied as raw text with no trimming, parsing or validation. A
                    // value of "25" is stored as the string "25", and surrounding spaces in the
                    // table reach the object unchanged.
                    if (dtrow["COD_PARAMETRO"].ToString() == "010")
                        oParametros_BE.VPuerto = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "011")
                        oParametros_BE.VRutaTemporal = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "012")
                        oParametros_BE.VRutaTemplatePlantillas = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "013")
                        oParametros_BE.VRutaTemplateFirmado = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "014")
                        oParametros_BE.VPasswordCertificado = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "015")
                        oParametros_BE.VNombreCertficado = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "016")
                        oParametros_BE.VFlagDiasBaja = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "017")
                        oParametros_BE.VFlagDiasFacturaBoleta = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "018")
                        oParametros_BE.VRutaAplicacionPdf = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "019")
                        oParametros_BE.VLogPath = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "020")
                        oParametros_BE.Vflagnumintentos = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "021")
                        oParametros_BE.Vemisionmanual = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "022")
                        oParametros_BE.VFlagHomologacion = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    // Code 023 has no branch, so a row carrying it passes every comparison without
                    // effect. The same holds for any code above 040.
                    if (dtrow["COD_PARAMETRO"].ToString() == "024")
                        oParametros_BE.VSSL = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "025")
                        oParametros_BE.VEmail_Contribuyente = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "026")
                        oParametros_BE.VNombre_Factura = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "027")
                        oParametros_BE.VNombre_Boleta = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "028")
                        oParametros_BE.VNombre_NotasDebito = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "029")
                        oParametros_BE.VNombre_NotasCredito = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "030")
                        oParametros_BE.VNombre_ComunicacionBaja = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "031")
                        oParametros_BE.VNombre_ResumendeBoletas = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "032")
                        oParametros_BE.VNombre_TempltePdf = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "033")
                        oParametros_BE.VNombreTemplatePdfRet = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "034")
                        oParametros_BE.WsUrlServiceBillRet1 = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "035")
                        oParametros_BE.FlagDiasReten1 = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "036")
                        oParametros_BE.VNombreRetencion = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "037")
                        oParametros_BE.WsUrlServiceBillGR = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "038")
                        oParametros_BE.vNombreGuiaRemision = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "039")
                        oParametros_BE.vNombreTemplatePdfGR = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    // A property whose code has no row keeps the value the caller's object already
                    // had. Reusing one FAC_PARAMETROS for several clients can therefore mix values
                    // from an earlier load with those from this one.
                    if (dtrow["COD_PARAMETRO"].ToString() == "040")
                        oParametros_BE.VServiceCDR = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                }

                // With zero rows the query result stays true: true means the query ran, not
                // "parameters found".


            }
            catch (Exception ex)
            {
                // Typical causes are a missing COD_PARAMETRO or TXT_VALOR_PARAMETRO column, which
                // DataRow's indexer reports as ArgumentException on the first row, and a null
                // oParametros_BE, which fails on the first matching assignment. With zero rows a
                // null object raises nothing and stays null.
                _log.Error(ex);
                bResultado = false;
            }

            return bResultado;
        }

        /// <summary>
        /// Same row-to-property copy as ObtenerParametros_BL, fed by the INTERMEDIA query and
        /// stopping at code 036. Rows 037–040 are ignored, so WsUrlServiceBillGR,
        /// vNombreGuiaRemision, vNombreTemplatePdfGR and VServiceCDR keep their prior values.
        /// Running both methods on one object lets the later call overwrite the 35 shared
        /// properties.
        /// </summary>
        public bool ObtenerParametros_INTERMEDIA_BL(ref FAC_PARAMETROS oParametros_BE, string pcodcliente)
        {
            bool bResultado = false;

            Cls_Parametros_DA cPArametros_DA = new Cls_Parametros_DA();
            System.Data.DataTable dtDatos = new System.Data.DataTable();



            try
            {

                // As in ObtenerParametros_BL, this result is what the method returns when no
                // exception occurs.
                bResultado = cPArametros_DA.ObtenerParametrosINTERMEDIA_DA(ref dtDatos, pcodcliente);

                // The same rules as the first method apply: exact three-digit string codes, the
                // last duplicate wins, and code 023 or any unmatched code is ignored.
                foreach (DataRow dtrow in dtDatos.Rows)
                {

                    if (dtrow["COD_PARAMETRO"].ToString() == "001")
                        oParametros_BE.VServiceWS = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "002")
                        oParametros_BE.VServiceMe = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "003")
                        oParametros_BE.VServiceMethodSummary = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "004")
                        oParametros_BE.VUsernameWS = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "005")
                        oParametros_BE.VPasswordWS = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "006")
                        oParametros_BE.VFlagDiasEmisionResumen = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "007")
                        oParametros_BE.VCorreo = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "008")
                        oParametros_BE.VContrasena = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "009")
                        oParametros_BE.VServerSMTP = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "010")
                        oParametros_BE.VPuerto = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "011")
                        oParametros_BE.VRutaTemporal = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "012")
                        oParametros_BE.VRutaTemplatePlantillas = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "013")
                        oParametros_BE.VRutaTemplateFirmado = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "014")
                        oParametros_BE.VPasswordCertificado = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "015")
                        oParametros_BE.VNombreCertficado = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "016")
                        oParametros_BE.VFlagDiasBaja = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "017")
                        oParametros_BE.VFlagDiasFacturaBoleta = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "018")
                        oParametros_BE.VRutaAplicacionPdf = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "019")
                        oParametros_BE.VLogPath = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "020")
                        oParametros_BE.Vflagnumintentos = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "021")
                        oParametros_BE.Vemisionmanual = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "022")
                        oParametros_BE.VFlagHomologacion = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "024")
                        oParametros_BE.VSSL = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "025")
                        oParametros_BE.VEmail_Contribuyente = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "026")
                        oParametros_BE.VNombre_Factura = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "027")
                        oParametros_BE.VNombre_Boleta = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "028")
                        oParametros_BE.VNombre_NotasDebito = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "029")
                        oParametros_BE.VNombre_NotasCredito = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "030")
                        oParametros_BE.VNombre_ComunicacionBaja = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "031")
                        oParametros_BE.VNombre_ResumendeBoletas = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "032")
                        oParametros_BE.VNombre_TempltePdf = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "033")
                        oParametros_BE.VNombreTemplatePdfRet = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "034")
                        oParametros_BE.WsUrlServiceBillRet1 = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    if (dtrow["COD_PARAMETRO"].ToString() == "035")
                        oParametros_BE.FlagDiasReten1 = dtrow["TXT_VALOR_PARAMETRO"].ToString();

                    // Code 036 is the last one mapped here; a row with a higher code falls through
                    // every check.
                    if (dtrow["COD_PARAMETRO"].ToString() == "036")
                        oParametros_BE.VNombreRetencion = dtrow["TXT_VALOR_PARAMETRO"].ToString();
                }



            }
            catch (Exception ex)
            {
                // Logged through the same class-level logger as the first method, so failures from
                // either method look alike in the log. The ref object keeps every assignment made
                // before the failing row.
                _log.Error(ex);
                bResultado = false;
            }

            return bResultado;
        }
    }

}
