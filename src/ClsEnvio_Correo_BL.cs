/*
 * Sends the email for each pending electronic document of one client, and also sends a separate
 * plain notice. EnvioCorreo loads the client's SMTP parameters, the document folder, the template
 * folder and the pending FAC_CABECERA rows, then passes them to ProcesoEnvio. Any lookup that
 * fails stops the run and returns false. ProcesoEnvio loads both HTML templates once through
 * ObtenerTemplateCorreo. For each header it attaches the .XML, -R.XML and .PDF files it finds on
 * disk, fills the template, sends the message and records success or failure for that document, so
 * one bad document does not stop the rest. EnvioNotificacion sends a short notice using the
 * parameters stored under client code "1".
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Text;
using HtmlAgilityPack;
using GARTALIO_BE;
using GARTALIO_DA;
using GARTALIO_UTIL;

namespace TALLETIA
{
    public class ClsEnvio_Correo_BL
    {

        /// <summary>
        /// Metodo para generacion de correo
        /// </summary>
        /// <param name="codCli"> codcli </param>
        /// <returns> cierto falso </returns>
        public static Boolean EnvioCorreo(string codCli)
        {
            // The result stays true only when all four lookups succeed and ProcesoEnvio returns
            // without throwing. Send failures for single documents are handled inside ProcesoEnvio
            // and do not make it false.
            Boolean resultado = false;
            try
            {
                ClsLog.Debug("Inicia proceso de envio de correos, cliente: " + codCli);
                // Ncorreo is the display name of the From address. If the key is missing, ToString
                // is called on null and throws, and the catch below turns that into a false
                // result.
                string Ncorreo = ConfigurationManager.AppSettings["Ncorreo"].ToString();
                string Template = string.Empty;
                string RutaDocumento = string.Empty;
                FAC_PARAMETROS oParametro = new FAC_PARAMETROS();
                List<FAC_CABECERA> lcabecera = new List<FAC_CABECERA>();
                ClsParametros_BL oParaBL = new ClsParametros_BL();
                ClsTablasSecundarias_DA oUtil_DA = new ClsTablasSecundarias_DA();
                DataTable Rutas = new DataTable();
                // Each lookup reports success through its bool return and fills its ref argument.
                // A false becomes an exception, so every failure takes the same catch path and is
                // logged the same way.
                resultado = oParaBL.ObtenerParametros_BL(ref oParametro, codCli);  //parametros de correo

                ClsLog.Debug("Obtencion de parametros, resultado: " + resultado);
                if (!resultado)
                {
                    throw new InvalidOperationException("Fallo en la obtencion de parametros del cliente.");
                }

                // Both path lookups share the Rutas table by reference. Code "001" gives the base
                // folder that ProcesoEnvio searches for the document files. Code "003" gives the
                // folder that holds the HTML templates and the logo image.
                resultado = oUtil_DA.ObtenerRutaXML_PDF_DA(ref Rutas, ref RutaDocumento, "001");  //ruta documento xml, pdf
                ClsLog.Debug("Obtencion de ruta xml / pdf: " + RutaDocumento + " resultado: " + resultado);

                if (!resultado)
                {
                    throw new InvalidOperationException("Fallo en la obtencion de la rutas xml / pdf");
                }

                resultado = oUtil_DA.ObtenerRuta(ref Rutas, ref Template, "003");  //ruta template correo
                ClsLog.Debug("Obtencion de ruta Email Template: " + Template + " resultado: " + resultado);

                if (!resultado)
                {
                    throw new InvalidOperationException("Fallo en la obtencion de la ruta Email Template.");
                }

                // ProcesoEnvio iterates over these pending headers. An empty list is not an error;
                // nothing is sent.
                resultado = ClsConsultaMysql_BL.ObjObtenerPendienteEnvioCorreo(codCli, ref lcabecera);

                ClsLog.Debug("Pendientes de envio normal: " + lcabecera.Count);

                if (!resultado)
                {
                    throw new InvalidOperationException("Fallo en la obtencion de pendientes de envio.");
                }

                // Exceptions that escape ProcesoEnvio's per-document handling reach the catch
                // below. A missing template file is one example, because both templates are read
                // before the loop starts.
                ProcesoEnvio(lcabecera, oParametro, Template, RutaDocumento, Ncorreo, codCli);
                resultado = true;
            }
            catch (Exception error)
            {
                // Both the full exception text and its message are logged. The method never
                // rethrows, so callers see only the false return.
                ClsLog.Debug("1. Se ha producido un error en la obtencion de datos: " + error.ToString());
                ClsLog.Debug("2. Se ha producido un error en la obtencion de datos: " + error.Message);
                resultado = false;
            }
            return resultado;
        }

        /// <summary>
        /// Proceso de envio multiempresa
        /// </summary>
        /// <param name="lcabecera"> tabla de cabeceras </param>
        /// <param name="oParametro"> configuracion smtp </param>
        /// <param name="RutaEmailTemplate"> ruta del template correo </param>
        /// <param name="RutaDocumento"> ruta de documento electronico </param>
        /// <param name="Ncorreo"> nombre del correo </param>
        /// <param name="codCli"> codigo del cliente </param>
        public static void ProcesoEnvio(IList<FAC_CABECERA> lcabecera, FAC_PARAMETROS oParametro,
            string RutaEmailTemplate, string RutaDocumento, string Ncorreo, string codCli)
        {
            // Both templates are read once per run, and the same HtmlDocument objects are reused
            // for every header. This works across iterations because each pass whose status is not
            // "105" overwrites all six placeholder nodes before serializing.
            HtmlDocument oHTMLpdf = ObtenerTemplateCorreo(RutaEmailTemplate, false);
            HtmlDocument oHTMLComBaja = ObtenerTemplateCorreo(RutaEmailTemplate, true);
            string bodyHtml = string.Empty,
                fechaEmision;
            // oCorreo is used only in the catch, to mark a document as failed.
            Cls_EnvioCorreo_DA oCorreo = new Cls_EnvioCorreo_DA();

            for (int i = 0; i < lcabecera.Count; i++)
            {
                FAC_CABECERA Cabecera = lcabecera[i];
                // Each header has its own try. A failure such as a bad date, an invalid address, a
                // missing logo or an SMTP error is logged and recorded for that document, and the
                // loop moves on.
                try
                {
                    using MailMessage mail = new MailMessage();
                    string xml = string.Empty,
                        cdr = string.Empty,
                        pdf = string.Empty,
                        simbolo = string.Empty;

                    // An FEC_EMIS2 value that cannot be converted throws and sends this document
                    // to the catch. fechaEmision is used only for logging.
                    DateTime fecEmision = Convert.ToDateTime(Cabecera.FEC_EMIS2);
                    fechaEmision = fecEmision.ToString("yyyy-MM-dd");
                    ClsLog.Debug("- Fecha de emision: " + fechaEmision);
                    ClsLog.Debug("- Serie - Correlativo: " + Cabecera.TXT_SERIE + "-" + Cabecera.TXT_CORRELATIVO);
                    // Example: NUM_RUC_EMIS 111, COD_TIP_CPE 01, TXT_SERIE F001 and
                    // TXT_CORRELATIVO 123 give the base name 111-01-F001-123. The three paths
                    // below add .XML, -R.XML and .PDF to it.
                    string file = Cabecera.NUM_RUC_EMIS + "-" + Cabecera.COD_TIP_CPE + "-" + Cabecera.TXT_SERIE + "-" + Cabecera.TXT_CORRELATIVO;
                    DateTime dtFechaEmison = Convert.ToDateTime(Cabecera.FEC_EMIS2);

                    // Files are looked up under RutaDocumento/NUM_RUC_EMIS/year/month/day. Month
                    // and day come from int.ToString and are not zero-padded, so month 3 and day 5
                    // give folders 3 and 5, not 03 and 05.
                    string[] pathXML = new string[6] { RutaDocumento, Cabecera.NUM_RUC_EMIS, dtFechaEmison.Year.ToString(),
                        dtFechaEmison.Month.ToString(), dtFechaEmison.Day.ToString(), file + ".XML" };
                    string[] pathCDR = new string[6] { RutaDocumento, Cabecera.NUM_RUC_EMIS, dtFechaEmison.Year.ToString(),
                        dtFechaEmison.Month.ToString(), dtFechaEmison.Day.ToString(), file + "-R.XML" };
                    string[] pathPDF = new string[6] { RutaDocumento, Cabecera.NUM_RUC_EMIS, dtFechaEmison.Year.ToString(),
                        dtFechaEmison.Month.ToString(), dtFechaEmison.Day.ToString(), file + ".PDF" };
                    xml = Path.Combine(pathXML);
                    cdr = Path.Combine(pathCDR);
                    pdf = Path.Combine(pathPDF);
                    ClsLog.Debug("- XML Envio ruta: " + xml);
                    ClsLog.Debug("- PDF ruta: " + pdf);
                    ClsLog.Debug("- CDR Envio ruta: " + cdr);

                    // The sender is the same account that authenticates to SMTP below, with
                    // surrounding spaces trimmed.
                    mail.From = new MailAddress(oParametro.VCorreo.Trim(), Ncorreo, Encoding.UTF8);

                    ClsLog.Debug("- Obteniendo cuentas de correo destinatarios");
                    // Recipients are separated by semicolons, and each piece must be a valid
                    // address. An empty or malformed entry, for example after a trailing ';',
                    // makes MailAddress throw, and the document goes to the failure path.
                    if (Cabecera.TXT_CORREO_ADQ != null && Cabecera.TXT_CORREO_ADQ != "")
                    {
                        foreach (string correo in Cabecera.TXT_CORREO_ADQ.Split(';'))
                            mail.To.Add(new MailAddress(correo));
                        ClsLog.Debug("- Fin obtencion de cuentas de correo destinatarios");
                    }
                    else
                        ClsLog.Debug("- No se encontraron correos destinatarios");

                    ClsLog.Debug("- No se encontraron correos para enviar copias");

                    // VEmail_Contribuyente is also split on semicolons, and its entries are added
                    // as blind copies hidden from the To recipients. If there are neither To nor
                    // Bcc addresses, SmtpClient.Send throws and the document is marked as failed.
                    if (oParametro.VEmail_Contribuyente != null && oParametro.VEmail_Contribuyente != string.Empty)
                    {
                        foreach (var correoInterno in oParametro.VEmail_Contribuyente.Split(';'))
                            mail.Bcc.Add(correoInterno);
                    }
                    else
                        ClsLog.Debug("- No se encontraron correos para enviar ocultas");


                    // Attachments are added only for files that exist. A missing file is skipped
                    // without error, so an email may go out with fewer than three attachments or
                    // none at all.
                    if (System.IO.File.Exists(xml))
                        mail.Attachments.Add(new Attachment(xml));
                    if (System.IO.File.Exists(cdr))
                        mail.Attachments.Add(new Attachment(cdr));
                    if (System.IO.File.Exists(pdf))
                        mail.Attachments.Add(new Attachment(pdf));
                    // Any COD_ESTD_SUNAT other than "105" uses the filled Email.html template.
                    // "105" uses the Email-CB.html template as it is, with no document data
                    // inserted.
                    if (Cabecera.COD_ESTD_SUNAT != "105")
                    {
                        // Only PEN, USD and EUR map to symbols. Any other code, for example GBP,
                        // is shown as the literal currency text.
                        switch (Cabecera.COD_MND)
                        {
                            case "PEN":
                                simbolo = "S/.";
                                break;
                            case "USD":
                                simbolo = "$";
                                break;
                            case "EUR":
                                simbolo = "€";
                                break;
                            default:
                                simbolo = Cabecera.COD_MND;
                                break;
                        }

                        // Each XPath must match an element in Email.html. SelectSingleNode returns
                        // null when nothing matches, and setting InnerHtml on null throws. A
                        // template edit that moves or renames these ids therefore makes every
                        // document whose status is not "105" fail.
                        oHTMLpdf.DocumentNode.SelectSingleNode("//div/p/b/span[@id='emisor']").InnerHtml = Cabecera.NOM_RZN_SOC_EMIS;
                        oHTMLpdf.DocumentNode.SelectSingleNode("//div/b/p[@id='tipocpe']").InnerHtml = Cabecera.TXT_DESCR_CPE;
                        oHTMLpdf.DocumentNode.SelectSingleNode("//div/p[@id='serie_correlativo']").InnerHtml = Cabecera.NOMBRE_ARCHIVO_CORREO;
                        oHTMLpdf.DocumentNode.SelectSingleNode("//div/p[@id='fecha_emision']").InnerHtml = Cabecera.FEC_EMIS;
                        oHTMLpdf.DocumentNode.SelectSingleNode("//div/p/span[@id='moneda']").InnerHtml = simbolo;
                        oHTMLpdf.DocumentNode.SelectSingleNode("//div/p/span[@id='monto']").InnerHtml = Cabecera.MNT_TOT;
                        // WriteTo serializes the whole document, so bodyHtml keeps this header's
                        // values before the next iteration overwrites the nodes.
                        bodyHtml = oHTMLpdf.DocumentNode.WriteTo();
                    }
                    else
                        bodyHtml = oHTMLComBaja.DocumentNode.WriteTo();


                    // The HTML view carries the logo as a linked resource. With ContentId "img",
                    // the template can show it inline through a cid:img source.
                    AlternateView htmlView = AlternateView.CreateAlternateViewFromString(bodyHtml, Encoding.UTF8, "text/html");
                    // The logo file is read from the template folder. If it is absent, the
                    // LinkedResource constructor throws and this document is recorded as failed.
                    LinkedResource logo = new LinkedResource(Path.Combine(RutaEmailTemplate, "albelor.png"), "image/png");
                    logo.ContentId = "img";
                    htmlView.LinkedResources.Add(logo);
                    mail.AlternateViews.Add(htmlView);

                    // Example: issuer X, file name F001-123 and receiver Y give the subject "X ha
                    // emitido un nuevo documento electrónico F001-123 a Y".
                    mail.Subject = string.Format("{0} ha emitido un nuevo documento electrónico {1} a {2}",
                     Cabecera.NOM_RZN_SOC_EMIS, Cabecera.NOMBRE_ARCHIVO_CORREO, Cabecera.NOM_RZN_SOC_RECP);
                    mail.SubjectEncoding = Encoding.UTF8;
                    mail.Body = bodyHtml;
                    mail.BodyEncoding = Encoding.UTF8;
                    mail.IsBodyHtml = true;
                    mail.Priority = MailPriority.Normal;
                    using (System.Net.Mail.SmtpClient smtp = new SmtpClient())
                    {
                        smtp.Host = oParametro.VServerSMTP;
                        // VPuerto must be numeric text. VSSL is read as an integer: 0 disables SSL
                        // and any other number enables it, so "1" gives true. Text that is not
                        // numeric throws and marks the document as failed.
                        smtp.Port = Convert.ToInt32(oParametro.VPuerto);
                        smtp.DeliveryMethod = SmtpDeliveryMethod.Network;
                        smtp.Credentials = new NetworkCredential(oParametro.VCorreo, oParametro.VContrasena);
                        smtp.EnableSsl = Convert.ToBoolean(Convert.ToInt32(oParametro.VSSL));

                        ClsLog.Debug("- Enviando Correo a " + Cabecera.TXT_CORREO_ADQ);
                        // The success update below runs only when Send completes without an
                        // exception.
                        smtp.Send(mail);

                        bool estado = ClsConsultaMysql_BL.ActualizarEstadoCorreo_BL(Cabecera.NUM_CPE, Cabecera.COD_TIP_CPE, codCli);
                        ClsLog.Debug("Actualizacion flag_correo a '1' porque si se logro enviar, resultado: " + estado);
                        // On an exception the using declaration disposes the message and its
                        // file handles when this document's try block is left.
                        mail.Attachments.Dispose();
                        // Disposing here releases the attachment file handles right after a
                        // successful send. The using declaration then calls Dispose on the same
                        // message again when the block ends.
                        mail.Dispose();
                    }
                }
                catch (Exception ErrorEnvio)
                {
                    // The failure mark passes only NUM_CPE. The success update passes the document
                    // type and the client code as well.
                    bool estado = oCorreo.ActualizarEstadoCorreoErroneo_DA(Cabecera.NUM_CPE);
                    ClsLog.Debug("Actualizacion flag_correo a '2' porque no se logro enviar, resultado: " + estado);
                    ClsLog.Debug("- Se ha producido un error en el envio: " + ErrorEnvio.ToString());
                    ClsLog.Debug("- Se ha producido un error en el envio: " + ErrorEnvio.Message);
                }
            }
        }

        /// <summary>
        /// Obtiene las template HTML para correos
        /// </summary>
        /// <param name="rutaEmailTemplate">ruta donde estan las template HTML</param>
        /// <param name="comunicacionBaja">indicador de comunicacion de baja </param>
        /// <returns>documento HTML deseado</returns>
        private static HtmlDocument ObtenerTemplateCorreo(string rutaEmailTemplate, bool comunicacionBaja)
        {
            string bodyHtml = string.Empty;
            // comunicacionBaja chooses Email-CB.html instead of Email.html in the given folder.
            // Either file is read as UTF-8, and a missing file throws FileNotFoundException to the
            // caller.
            using (StreamReader oreader = new StreamReader(Path.Combine(rutaEmailTemplate, comunicacionBaja ? "Email-CB.html" : "Email.html"), Encoding.UTF8))
            {
                bodyHtml = oreader.ReadToEnd();
            }

            HtmlDocument oHTMLPara = new HtmlDocument();
            // LoadHtml parses the text into a DOM that ProcesoEnvio edits by XPath. The returned
            // document is mutable and is shared by every email of that run.
            oHTMLPara.LoadHtml(bodyHtml);
            return oHTMLPara;
        }

        /// <summary>
        /// envio de notificacion de datos de cliente
        /// </summary>
        /// <param name="txtcorreos"></param>
        /// <param name="cantidad"></param>
        /// <param name="tiempo"></param>
        public static void EnvioNotificacion(string txtcorreos, int cantidad, string tiempo)
        {
            ClsLog.Debug("Inicia proceso de envio de correos, cliente: " + 1);

            bool resultado = false;
            // Parameters always come from client code "1", whoever the notice goes to. txtcorreos
            // supplies the recipients.
            ClsParametros_BL Para = new ClsParametros_BL();
            FAC_PARAMETROS oParametro = new FAC_PARAMETROS();
            // Unlike in EnvioCorreo, this read sits outside the try, so a missing Ncorreo key
            // throws to the caller instead of being logged.
            string Ncorreo = ConfigurationManager.AppSettings["Ncorreo"].ToString();

            try
            {
                resultado = Para.ObtenerParametros_BL(ref oParametro, "1");
                ClsLog.Debug("Obtencion de parametros, resultado: " + resultado);

                if (!resultado)
                {
                    throw new InvalidOperationException("Fallo en la obtencion de parametros del cliente.");
                }

                MailMessage mail = new MailMessage();
                mail.From = new MailAddress(oParametro.VCorreo.Trim(), Ncorreo, Encoding.UTF8);

                ClsLog.Debug("- Obteniendo cuentas de correo destinatarios");
                // Recipients are split on semicolons as in ProcesoEnvio. A null or empty list
                // leaves no recipients, Send then throws, and the catch logs it.
                if (txtcorreos != null && txtcorreos != "")
                {
                    foreach (string correo in txtcorreos.Split(';'))
                        mail.To.Add(new MailAddress(correo));
                    ClsLog.Debug("- Fin obtencion de cuentas de correo destinatarios");
                }
                else
                    ClsLog.Debug("- No se encontraron correos destinatarios");

                // Example: tiempo "4" and cantidad 12 give "Notificacion registros en proceso mas
                // de 4 horas - total de 12 registros".
                mail.Subject = "Notificacion registros en proceso mas de " + tiempo + " horas - total de " + cantidad + " registros";
                mail.Body = "Se tiene un total de " + cantidad + " registros";
                mail.IsBodyHtml = true;
                mail.Priority = MailPriority.High;

                using (System.Net.Mail.SmtpClient smtp = new SmtpClient())
                {
                    smtp.Host = oParametro.VServerSMTP;
                    smtp.Port = Convert.ToInt32(oParametro.VPuerto);
                    smtp.DeliveryMethod = SmtpDeliveryMethod.Network;
                    smtp.Credentials = new NetworkCredential(oParametro.VCorreo, oParametro.VContrasena);
                    // The SMTP setup mirrors ProcesoEnvio, including the conversion of the SSL
                    // flag from integer to bool.
                    smtp.EnableSsl = Convert.ToBoolean(Convert.ToInt32(oParametro.VSSL));

                    ClsLog.Debug("- Enviando Correo a " + txtcorreos);
                    smtp.Send(mail);

                    mail.Attachments.Dispose();
                    mail.Dispose();
                }
            }
            catch (Exception ErrorEnvio)
            {
                // Errors are only logged. The method returns nothing, so callers cannot tell
                // whether the notice was sent.
                ClsLog.Debug("- Se ha producido un error en el envio: " + ErrorEnvio.ToString());
                ClsLog.Debug("- Se ha producido un error en el envio: " + ErrorEnvio.Message);
            }
        }
    }
}
