/*
 * Builds Peruvian electronic tax documents as UBL XML trees, signs them, writes them to disk and
 * posts them to SUNAT's SOAP services, then records the outcome through the data-access classes.
 * Most entry points run the same steps in order: build an XElement, turn it into a signed
 * XmlDocument with Firmar, write it with Guardar, then send it. EnviarArchivo or EnviarResumen
 * zips the file, LlamarSunat wraps it in a WS-Security envelope, and the Fault or CDR is mapped to
 * status codes. Summary and voided documents get back a ticket, which ConsultarTicket later polls
 * with getStatus. One static HttpClient is shared by every call.
 */
using GARTALIO_BE;
using GARTALIO_DA;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace GARTALIO_UTIL
{
    /// <summary>
    /// Cadena de envio a SUNAT: arma el documento UBL 2.1, lo firma con el certificado del cliente,
    /// lo guarda (carpeta de firmados y almacen de documentos), lo comprime, lo envia al servicio web
    /// y guarda la respuesta (CDR) actualizando el documento.
    /// </summary>
    public class ClsGeneracionXML
    {
        /// <summary>
        /// UBL namespaces used by the Cbc and Cac helpers. Raiz and ArmarDocumento declare them as
        /// prefixes on the root, so the output uses cac:, cbc:, ext: and sac: instead of repeated
        /// xmlns attributes.
        /// </summary>
        private static readonly XNamespace cac = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2";
        private static readonly XNamespace cbc = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2";
        private static readonly XNamespace ext = "urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2";
        private static readonly XNamespace sac = "urn:sunat:names:specification:ubl:peru:schema:xsd:SunatAggregateComponents-1";
        /// <summary>
        /// Envelope, service and WS-Security namespaces, used only when building requests in
        /// LlamarSunat and in the getStatus call.
        /// </summary>
        private static readonly XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace ser = "http://service.sunat.gob.pe";
        private static readonly XNamespace wsse = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
        /// <summary>
        /// Every amount is formatted with the invariant culture, so 12.5 is written as "12.50" and
        /// never as "12,50", whatever the server culture is.
        /// </summary>
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        /// <summary>
        /// Shared by all requests. A call that takes longer than 60 seconds throws, and callers
        /// catch that as "no response", which leaves the document pending instead of rejected.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        /// <summary>
        /// Envia el XML ya firmado que esta en la carpeta de firmados y registra la respuesta.
        /// </summary>
        public bool Envio_Actualizacion_GeneracionXML(FAC_CABECERA cabecera, FAC_PARAMETROS clienteParametros)
        {
            // The file must already exist in the signed folder under NOMBRE_ARCHIVO.XML, as
            // written earlier by Guardar. Nothing here catches a missing file, so that error
            // reaches the caller.
            byte[] xml = File.ReadAllBytes(Path.Combine(clienteParametros.VRutaTemplateFirmado, cabecera.NOMBRE_ARCHIVO + ".XML"));
            // This is the folder where the CDR is written. FEC_EMIS is parsed with
            // Convert.ToDateTime, which uses the current culture.
            string carpeta = Cls_GuardarXML_PDF.CarpetaDocumentos(cabecera.NUM_RUC_EMIS, Convert.ToDateTime(cabecera.FEC_EMIS));
            // The result of the send goes straight into Registrar. The method returns true only
            // when SUNAT answered, whether it accepted or rejected the document.
            return Registrar(cabecera.NUM_CPE, cabecera.FLAG_NUM_INT, cabecera.NOMBRE_ARCHIVO, clienteParametros, EnviarArchivo(clienteParametros.VServiceWS, clienteParametros.VServiceMe, xml, cabecera.NOMBRE_ARCHIVO, carpeta, clienteParametros));
        }

        /// <summary>
        /// Factura, boleta, nota de credito o de debito: arma, firma, guarda, envia y registra la
        /// respuesta. False cuando SUNAT no respondio (el documento queda para otro intento).
        /// </summary>
        public bool GeneracionXml(FAC_CABECERA cabecera, ICollection<FAC_DET_CABECERA> detalles, ICollection<FAC_CREDITO_CUOTA> creditoCuotas, ICollection<FAC_ANTICIPO> anticipos, FAC_PARAMETROS clienteParametros)
        {
            // The root element is chosen from COD_TIP_CPE. The credit instalments are used only
            // for invoices paid on credit, and each prepayment adds a reference and a
            // PrepaidPayment.
            XElement documento = ArmarDocumento(cabecera, detalles, creditoCuotas, anticipos);
            // The certificate is loaded again from disk on every call.
            XmlDocument xml = Firmar(documento, clienteParametros);
            // Guardar returns the document-store folder, which EnviarArchivo later uses for the
            // CDR file.
            string carpeta = Guardar(xml, cabecera.NOMBRE_ARCHIVO, cabecera.NUM_RUC_EMIS, Convert.ToDateTime(cabecera.FEC_EMIS), clienteParametros);
            // The bytes sent come from the same OuterXml serialization that Guardar wrote, so the
            // stored copy and the sent copy match.
            return Registrar(cabecera.NUM_CPE, cabecera.FLAG_NUM_INT, cabecera.NOMBRE_ARCHIVO, clienteParametros, EnviarArchivo(clienteParametros.VServiceWS, clienteParametros.VServiceMe, Encoding.UTF8.GetBytes(xml.OuterXml), cabecera.NOMBRE_ARCHIVO, carpeta, clienteParametros));
        }

        /// <summary>
        /// Guia de remision (DespatchAdvice) del remitente: arma, firma, guarda, envia con sendBill al
        /// servicio de guias (037) y registra la respuesta en su tabla.
        /// </summary>
        public bool GeneracionXmlGuiaRemision(FAC_CABECERA_GUIA_REMISION obj_cab, List<FAC_DET_CABECERA_GUIA_REMISION> obj_lista, FAC_PARAMETROS obj_param, string pnumcpe)
        {
            // The DespatchAdvice namespace becomes the default namespace of the root built by
            // Raiz.
            XNamespace ns = "urn:oasis:names:specification:ubl:schema:xsd:DespatchAdvice-2";
            // The file and zip name follow the pattern RUC-type-series-number, for example
            // RUC-09-T001-15. The same value is used for the saved XML, the zip entry and the CDR
            // name.
            string nombre = obj_cab.NUM_RUC_REM + "-" + obj_cab.COD_TIP_CPE + "-" + obj_cab.TXT_SERIE + "-" + obj_cab.TXT_CORRELATIVO;
            // Local helper that builds an address with only a ubigeo ID and one address line. It
            // is used for both the arrival and departure points.
            XElement Direccion(string elemento, string ubigeo, string linea) => Cac(elemento, Cbc("ID", ubigeo), Cac("AddressLine", Cbc("Line", linea)));
            // Optional parts such as Note and CommodityClassification are given as null when
            // empty, and XElement skips null content, so those elements are left out. Weight uses
            // two decimals. Quantity uses "0.##########", which drops trailing zeros, so 2.5000
            // becomes "2.5". The order of the children follows the schema sequence, so moving a
            // block would change the document's validity.
            XElement documento = Raiz(ns.NamespaceName, "DespatchAdvice", Cbc("UBLVersionID", "2.1"), Cbc("CustomizationID", "1.0"),
                Cbc("ID", obj_cab.TXT_SERIE + "-" + obj_cab.TXT_CORRELATIVO), Cbc("IssueDate", obj_cab.FEC_EMIS), Cbc("IssueTime", obj_cab.HORA_EMIS),
                Cbc("DespatchAdviceTypeCode", obj_cab.COD_TIP_CPE), string.IsNullOrEmpty(obj_cab.OBSERVACIONES) ? null : Cbc("Note", obj_cab.OBSERVACIONES),
                Firma(obj_cab.NUM_RUC_REM, obj_cab.NOM_RZN_SOC_REM),
                Parte("DespatchSupplierParty", obj_cab.COD_TIP_NIF_REM, obj_cab.NUM_RUC_REM, obj_cab.NOM_RZN_SOC_REM),
                Parte("DeliveryCustomerParty", obj_cab.COD_TIP_NIF_DEST, obj_cab.NUM_RUC_DEST, obj_cab.NOM_RZN_SOC_DEST),
                Cac("Shipment", Cbc("ID", "1"), Cbc("HandlingCode", obj_cab.COD_MOT_TRASALADO), Cbc("HandlingInstructions", obj_cab.TXT_DESC_MOTIV_TRAS),
                    new XElement(cbc + "GrossWeightMeasure", new XAttribute("unitCode", obj_cab.COD_UNID_PESO_BRUTO ?? ""), obj_cab.MNT_TOT_PESO_BRUTO.ToString("0.00", Inv)),
                    Cac("ShipmentStage", Cbc("TransportModeCode", obj_cab.TRANS_COD_TIP_MODALIDAD), Cac("TransitPeriod", Cbc("StartDate", obj_cab.TRANS_FEC_INI)),
                        Cac("CarrierParty", Cac("PartyIdentification", new XElement(cbc + "ID", new XAttribute("schemeID", obj_cab.TRANS_COD_TIP_NIF ?? ""), obj_cab.TRANS_TXT_RUC)),
                            Cac("PartyLegalEntity", Cbc("RegistrationName", obj_cab.TRANS_TXT_NOMBRE))),
                        Cac("DriverPerson", new XElement(cbc + "ID", new XAttribute("schemeID", obj_cab.TRANS_CONDUCT_COD_TIP_NIF ?? ""), obj_cab.TRANS_CONDUCT_NUM_IDEN))),
                    Cac("Delivery", Direccion("DeliveryAddress", obj_cab.COD_UBI_LLEGADA, obj_cab.TXT_DOMICILIO_LLEGADA),
                        Cac("Despatch", Direccion("DespatchAddress", obj_cab.COD_UBI_PARTIDA, obj_cab.TXT_DOMICILIO_PARTIDA))),
                    Cac("TransportHandlingUnit", Cac("TransportEquipment", Cbc("ID", obj_cab.TRANS_TXT_PLACA)))),
                obj_lista.Select(d => Cac("DespatchLine", Cbc("ID", d.NUM_LIN_ITEM),
                    new XElement(cbc + "DeliveredQuantity", new XAttribute("unitCode", d.COD_UNID_ITEM ?? ""), d.CANT_UNID_ITEM.ToString("0.##########", Inv)),
                    Cac("OrderLineReference", Cbc("LineID", d.NUM_LIN_ITEM)),
                    Cac("Item", Cbc("Description", d.TXT_DESCR_ITEM), Cac("SellersItemIdentification", Cbc("ID", d.COD_ITEM)),
                        string.IsNullOrEmpty(d.COD_PROD_SUNAT) ? null : Cac("CommodityClassification", Cbc("ItemClassificationCode", d.COD_PROD_SUNAT))))));
            // Signs the finished tree. Any change to the document after this point would
            // invalidate the digest.
            XmlDocument xml = Firmar(documento, obj_param);
            string carpeta = Guardar(xml, nombre, obj_cab.NUM_RUC_REM, Convert.ToDateTime(obj_cab.FEC_EMIS), obj_param);
            // The guide is sent to its own URL, WsUrlServiceBillGR, but with the general method
            // name VServiceMe. The answer is stored in the guide table under the row given by
            // pnumcpe.
            return Registrar(pnumcpe, obj_cab.FLAG_NUM_INT, nombre, obj_param, EnviarArchivo(obj_param.WsUrlServiceBillGR, obj_param.VServiceMe, Encoding.UTF8.GetBytes(xml.OuterXml), nombre, carpeta, obj_param),
                "tbl_cpe_cabecera_guia_remision");
        }

        /// <summary>
        /// Comprobante de retencion (Retention) del agente: arma, firma, guarda, envia con sendBill al
        /// servicio de retenciones (034) y registra la respuesta en su tabla. pathrd queda con la ruta de la
        /// respuesta y xmluniquecod con el resumen (DigestValue) de la firma.
        /// </summary>
        public bool GeneracionXmlRET(FAC_CABECERA_RET_BE obj_cab, List<FAC_DET_CABECERA_RET_BE> obj_detalle, ref FAC_PARAMETROS obj_param, ref string pathrd, ref string xmluniquecod, string hdntipoCpe, string pnumcpe)
        {
            // The document type in the name comes from hdntipoCpe, not from a field of the header.
            string nombre = obj_cab.NUM_RUC_EMIS + "-" + hdntipoCpe + "-" + obj_cab.TXT_SERIE + "-" + obj_cab.TXT_CORRELATIVO;
            // Amounts arrive as text and go through Num, so an empty value is written as "0.00". A
            // null currency is written as "PEN". The espacio argument lets the same helper build
            // sac: elements such as SUNATTotalPaid.
            XElement M(string elemento, string moneda, string valor, XNamespace espacio = null) =>
                new XElement((espacio ?? cbc) + elemento, new XAttribute("currencyID", moneda ?? "PEN"), Num(valor).ToString("0.00", Inv));
            // PostalAddress in the layout the retention schema uses. It is built for both the
            // agent and the receiver.
            XElement Direccion(string ubigeo, string direccion, string urbanizacion, string provincia, string departamento, string distrito, string pais) =>
                Cac("PostalAddress", Cbc("ID", ubigeo), Cbc("StreetName", direccion), Cbc("CitySubdivisionName", urbanizacion), Cbc("CityName", provincia),
                    Cbc("CountrySubentity", departamento), Cbc("District", distrito), Cac("Country", Cbc("IdentificationCode", pais)));
            // Uses UBL 2.0, with Signature placed before ID, unlike the invoice layout. Note falls
            // back to the amount in words when OBSERVACIONES is empty. For each related document,
            // its total and paid amounts use its own currency, while the retained and net amounts
            // use the header currency. ExchangeRate records the conversion from the document's
            // currency to the header's currency.
            XElement documento = Raiz("urn:sunat:names:specification:ubl:peru:schema:xsd:Retention-1", "Retention", Cbc("UBLVersionID", "2.0"), Cbc("CustomizationID", "1.0"),
                Firma(obj_cab.NUM_RUC_EMIS, obj_cab.NOM_RZN_SOC_EMIS), Cbc("ID", obj_cab.TXT_SERIE + "-" + obj_cab.TXT_CORRELATIVO), Cbc("IssueDate", obj_cab.FEC_EMIS),
                Parte("AgentParty", obj_cab.COD_TIP_NIF_EMIS, obj_cab.NUM_RUC_EMIS, obj_cab.NOM_RZN_SOC_EMIS, Cac("PartyName", Cbc("Name", obj_cab.NOM_COMER_EMIS)),
                    Direccion(obj_cab.COD_UBIGEO_EMIS, obj_cab.TXT_DMCL_FISC_EMIS, obj_cab.TXT_URB_EMIS, obj_cab.TXT_PROV_EMIS, obj_cab.TXT_DPTO_EMIS, obj_cab.TXT_DISTR_EMIS, obj_cab.TXT_COD_PAIS_EMIS)),
                Parte("ReceiverParty", obj_cab.COD_TIP_NIF_PROV, obj_cab.NUM_IDEN_PROV, obj_cab.NOM_RZN_SOC_PROV,
                    Direccion(obj_cab.COD_UBI_PROV, obj_cab.TXT_DMCL_FISC_PROV, obj_cab.TXT_URB_PROV, obj_cab.TXT_PROV_PROV, obj_cab.TXT_DPTO_PROV, obj_cab.TXT_DISTR_PROV, obj_cab.TXT_COD_PAIS_PROV)),
                new XElement(sac + "SUNATRetentionSystemCode", obj_cab.TXT_TASA), new XElement(sac + "SUNATRetentionPercent", obj_cab.TXT_PERCENT_TASA),
                Cbc("Note", string.IsNullOrEmpty(obj_cab.OBSERVACIONES) ? obj_cab.TXT_TOTAL_EN_LETRAS : obj_cab.OBSERVACIONES),
                M("TotalInvoiceAmount", obj_cab.COD_MND, obj_cab.MNT_TOT_RETENIDO), M("SUNATTotalPaid", obj_cab.COD_MND, obj_cab.MNT_TOT_PAGADO, sac),
                obj_detalle.Select(d => new XElement(sac + "SUNATRetentionDocumentReference",
                    new XElement(cbc + "ID", new XAttribute("schemeID", d.COD_TIP_CPE), d.TXT_SERIE_REL + "-" + d.TXT_CORRELATIVO_REL), Cbc("IssueDate", d.FEC_EMIS_RELAC),
                    M("TotalInvoiceAmount", d.COD_MND_RELAC, d.MNT_TOTAL_RELAC),
                    Cac("Payment", Cbc("ID", d.TXT_NUMERO_PAGO_RELAC), M("PaidAmount", d.COD_MND_RELAC, d.MNT_TOT_SIN_RETENCION), Cbc("PaidDate", d.FEC_PAGO_RELAC)),
                    new XElement(sac + "SUNATRetentionInformation", M("SUNATRetentionAmount", obj_cab.COD_MND, d.MNT_TOT_RETENIDO, sac), new XElement(sac + "SUNATRetentionDate", d.FEC_RETENCION),
                        M("SUNATNetTotalPaid", obj_cab.COD_MND, d.MNT_TOT_NETO_PAGADO, sac),
                        Cac("ExchangeRate", Cbc("SourceCurrencyCode", d.COD_MND_RELAC), Cbc("TargetCurrencyCode", obj_cab.COD_MND), Cbc("CalculationRate", d.TIPO_CAMBIO), Cbc("Date", d.FEC_TIPO_CAMBIO))))));
            XmlDocument xml = Firmar(documento, obj_param);
            string carpeta = Guardar(xml, nombre, obj_cab.NUM_RUC_EMIS, Convert.ToDateTime(obj_cab.FEC_EMIS), obj_param);
            // pathrd is set before sending, so the caller gets the expected CDR path even when
            // SUNAT does not answer and no file is written there.
            pathrd = Path.Combine(carpeta, nombre + "-R.XML");
            // The signature holds a single Reference, so the first DigestValue in the document is
            // the digest of the whole signed content.
            xmluniquecod = xml.GetElementsByTagName("DigestValue")[0].InnerText;
            // Retentions go to WsUrlServiceBillRet1 and are recorded in the retention table.
            return Registrar(pnumcpe, obj_cab.FLAG_NUM_INT, nombre, obj_param, EnviarArchivo(obj_param.WsUrlServiceBillRet1, obj_param.VServiceMe, Encoding.UTF8.GetBytes(xml.OuterXml), nombre, carpeta, obj_param),
                "tbl_cpe_cabecera_ret");
        }

        /// <summary>
        /// Resumen diario (SummaryDocuments RC-fecha de generacion-numero) de las boletas y notas de serie
        /// B emitidas el dia FEC_EMIS: arma, firma, guarda, envia con sendSummary y deja el ticket en sus
        /// filas. False cuando no hubo ticket. Sin lineas no hace nada.
        /// </summary>
        public bool GeneracionXmlResumenBoletas(FAC_CABECERA obj_cab, ICollection<FAC_DET_RESUMEN> obj_listadet, FAC_PARAMETROS parametros, string pFechaGeneracion, string cliente, string FEC_EMIS)
        {
            // An empty list counts as success, so the caller does not retry it and no summary
            // number is used up.
            if (obj_listadet.Count == 0)
                return true;
            // In this helper every amount is in PEN. Only sac:TotalAmount uses the line's own
            // currency, d.COD_MND.
            XElement M(string nombre, decimal valor) => new XElement(cbc + nombre, new XAttribute("currencyID", "PEN"), valor.ToString("0.00", Inv));
            // An amount of zero or less produces null, so that BillingPayment is left out.
            XElement Pago(decimal monto, string codigo) => monto > 0 ? new XElement(sac + "BillingPayment", M("PaidAmount", monto), Cbc("InstructionID", codigo)) : null;
            // Writes the same amount as both the total and the single subtotal for the given tax
            // scheme.
            XElement Impuesto(decimal monto, string id, string nombre, string tipo) =>
                Cac("TaxTotal", M("TaxAmount", monto), Cac("TaxSubtotal", M("TaxAmount", monto), Cac("TaxCategory", Cac("TaxScheme", Cbc("ID", id), Cbc("Name", nombre), Cbc("TaxTypeCode", tipo)))));
            // Reserves the next RC number for this client and generation date.
            string id = Identificador("RC", pFechaGeneracion, cliente);
            // ReferenceDate is the day the documents were issued, and IssueDate is the day the
            // summary is generated. Receipts (03) get no BillingReference, while notes reference
            // their original document. The IGV TaxTotal is written on every line even when it is
            // zero, but ISC and ICBPER appear only when they are positive.
            XElement documento = Raiz("urn:sunat:names:specification:ubl:peru:schema:xsd:SummaryDocuments-1", "SummaryDocuments",
                Cbc("UBLVersionID", "2.0"), Cbc("CustomizationID", "1.1"), Cbc("ID", id), Cbc("ReferenceDate", FEC_EMIS), Cbc("IssueDate", pFechaGeneracion),
                Firma(obj_cab.NUM_RUC_EMIS, obj_cab.NOM_RZN_SOC_EMIS), Parte("AccountingSupplierParty", obj_cab.COD_TIP_NIF_EMIS, obj_cab.NUM_RUC_EMIS, obj_cab.NOM_RZN_SOC_EMIS),
                obj_listadet.Select(d => new XElement(sac + "SummaryDocumentsLine", Cbc("LineID", d.NUM_LINEA), Cbc("DocumentTypeCode", d.COD_TIP_CPE), Cbc("ID", d.TXT_SERIE_CORRELATIVO_BOL),
                    Cac("AccountingCustomerParty", Cbc("CustomerAssignedAccountID", d.NUM_IDEN_RECP), Cbc("AdditionalAccountID", d.COD_TIP_NIF_RECP)),
                    d.COD_TIP_CPE == "03" ? null : Cac("BillingReference", Cac("InvoiceDocumentReference", Cbc("ID", d.TXT_SERIECORRELATIVOREF), Cbc("DocumentTypeCode", d.COD_CPE_REF))),
                    Cac("Status", Cbc("ConditionCode", d.ESTAD_ITEM)), new XElement(sac + "TotalAmount", new XAttribute("currencyID", d.COD_MND), d.MNT_TOT_RESUM_BOL.ToString("0.00", Inv)),
                    Pago(d.MNT_TOT_GRAVADAS_RESUM_BOL, "01"), Pago(d.MNT_TOT_EXONERADO_RESUM_BOL, d.COD_TIP_EXONERADO), Pago(d.MNT_TOT_INAFECTO_RESUM_BOL, d.COD_TIP_INAFECTO),
                    Pago(d.MNT_TOT_GRATUITAS_RESUM_BOL, d.COD_TIP_GRATUITAS),
                    d.MNT_TOT_DESCUENTO_RESUM_BOL > 0 ? Cac("AllowanceCharge", Cbc("ChargeIndicator", "false"), M("Amount", d.MNT_TOT_DESCUENTO_RESUM_BOL)) : null,
                    Impuesto(d.MNT_TOT_TRIB_IGV_RESUM_BOL, "1000", "IGV", "VAT"), d.MNT_TOT_TRIB_ISC_RESUM_BOL > 0 ? Impuesto(d.MNT_TOT_TRIB_ISC_RESUM_BOL, "2000", "ISC", "EXC") : null,
                    d.MNT_TOT_ICBPER_RESUM_BOL > 0 ? Impuesto(d.MNT_TOT_ICBPER_RESUM_BOL, "7152", "ICBPER", "OTH") : null)));
            // The comma-joined NUM_CPE list tells the data layer which rows receive the ticket and
            // the attempt count.
            return EnviarResumen(documento, obj_cab.NUM_RUC_EMIS, id, pFechaGeneracion, parametros, string.Join(",", obj_listadet.Select(d => d.NUM_CPE)));
        }

        /// <summary>
        /// Comunicacion de baja (VoidedDocuments RA-fecha de baja-numero) de los documentos de list_num
        /// (los que quedaron tras quitar los rechazados): arma, firma, guarda, envia con sendSummary y deja
        /// el ticket en sus filas. False cuando no hubo ticket. Sin documentos no hace nada.
        /// </summary>
        public bool GeneracionXmlbaja(FAC_CABECERA obj_cab, List<FAC_DET_BAJA> obj_detalle, List<FAC_CABECERA> list_num, FAC_PARAMETROS obj_param, string hdntipoCpe, string fechagen_baja, string cod_cli)
        {
            // An empty list counts as success, and no RA number is reserved.
            if (list_num.Count == 0)
                return true;
            string id = Identificador("RA", fechagen_baja, cod_cli);
            // Only the first document's FEC_EMIS is written as ReferenceDate. LineID numbers the
            // documents from 1 in list order. When a document has no reason of its own, the reason
            // from obj_cab is used.
            XElement documento = Raiz("urn:sunat:names:specification:ubl:peru:schema:xsd:VoidedDocuments-1", "VoidedDocuments",
                Cbc("UBLVersionID", "2.0"), Cbc("CustomizationID", "1.0"), Cbc("ID", id), Cbc("ReferenceDate", list_num[0].FEC_EMIS), Cbc("IssueDate", fechagen_baja),
                Firma(obj_cab.NUM_RUC_EMIS, obj_cab.NOM_RZN_SOC_EMIS), Parte("AccountingSupplierParty", obj_cab.COD_TIP_NIF_EMIS, obj_cab.NUM_RUC_EMIS, obj_cab.NOM_RZN_SOC_EMIS),
                list_num.Select((c, i) => new XElement(sac + "VoidedDocumentsLine", Cbc("LineID", i + 1), Cbc("DocumentTypeCode", c.COD_TIP_CPE),
                    new XElement(sac + "DocumentSerialID", c.TXT_SERIE), new XElement(sac + "DocumentNumberID", c.TXT_CORRELATIVO),
                    new XElement(sac + "VoidReasonDescription", string.IsNullOrEmpty(c.TXT_DESCR_MOTIVO_BAJA) ? obj_cab.TXT_DESCR_MOTIVO_BAJA : c.TXT_DESCR_MOTIVO_BAJA))));
            // The rows to update are the NUM_CPE values of list_num.
            return EnviarResumen(documento, obj_cab.NUM_RUC_EMIS, id, fechagen_baja, obj_param, string.Join(",", list_num.Select(c => c.NUM_CPE)));
        }

        /// <summary>
        /// getStatus de un ticket de resumen o de baja: guarda el R-NOMBRE.xml del CDR como NOMBRE-R.XML
        /// junto al documento enviado (NOMBRE = RUC-RC|RA-aaaammdd-n, tomado del CDR) y da su estado; null
        /// mientras SUNAT no tenga la respuesta.
        /// </summary>
        internal static (string Estado, string Codigo, string Mensaje) ConsultarTicket(FAC_PARAMETROS parametros, string ticket)
        {
            XElement respuesta;
            try
            {
                // getStatus goes to VServiceWS, the same URL that summaries are sent to.
                respuesta = LlamarSunat(parametros.VServiceWS, parametros, new XElement(ser + "getStatus", new XElement("ticket", ticket)));
            }
            catch (Exception ex)
            {
                // A transport or parsing failure gives a null status with the exception text. The
                // caller can then poll again.
                return (null, "", ex.Message);
            }
            if (respuesta.Name.LocalName == "Fault")
                return LeerFalla(respuesta);
            string contenido = (string)respuesta.Descendants("content").FirstOrDefault();
            // When there is no content yet, the ticket is still being processed. The statusCode is
            // returned as the code.
            if (string.IsNullOrEmpty(contenido))
                return (null, (string)respuesta.Descendants("statusCode").FirstOrDefault(), "Ticket en proceso");
            string nombre;
            using (ZipArchive zip = new ZipArchive(new MemoryStream(Convert.FromBase64String(contenido))))
                nombre = Path.GetFileNameWithoutExtension(zip.Entries.First().Name).Substring(2);
            string[] partes = nombre.Split('-');
            // The first part is the RUC and the third is the generation date without dashes.
            // Together they lead to the same folder where EnviarResumen saved the document, so the
            // CDR ends up beside it.
            return LeerCdr(contenido, nombre, Cls_GuardarXML_PDF.CarpetaDocumentos(partes[0], DateTime.ParseExact(partes[2], "yyyyMMdd", Inv)));
        }

        /// <summary>RC-aaaammdd-n o RA-aaaammdd-n: n sigue al ultimo del cliente en ese dia.</summary>
        private static string Identificador(string tipo, string fecha, string cliente)
        {
            // The dashes are removed from the date, so RC with aaaa-mm-dd gives the prefix
            // "RC-aaaammdd-".
            string prefijo = tipo + "-" + fecha.Replace("-", "") + "-";
            DataTable dt = new DataTable();
            // The data layer fills the table with a NUMERO column for this client and prefix. The
            // code reads row 0, so the query has to return at least one row.
            new Cls_Servicio_Envio_DA().SiguienteNumeroResumen_DA(ref dt, cliente, prefijo);
            // If NUMERO is 3, the identifier is "RC-aaaammdd-3".
            return prefijo + Convert.ToInt32(dt.Rows[0]["NUMERO"]);
        }

        /// <summary>
        /// Firma, guarda y envia con sendSummary un resumen o una baja. Con ticket, lo deja en las filas de
        /// la lista; rechazado (Fault 1000 o mas), las deja en "104"; en todo caso suma un intento.
        /// </summary>
        private static bool EnviarResumen(XElement documento, string ruc, string id, string fecha, FAC_PARAMETROS parametros, string lista)
        {
            // RUC-RC-aaaammdd-n is the same name that ConsultarTicket later rebuilds from the CDR
            // entry.
            string nombre = ruc + "-" + id;
            XmlDocument xml = Firmar(documento, parametros);
            // The date must be exactly yyyy-MM-dd. Any other format throws before anything is
            // sent, and the signed file is not written either.
            Guardar(xml, nombre, ruc, DateTime.ParseExact(fecha, "yyyy-MM-dd", Inv), parametros);
            XElement respuesta = null;
            try
            {
                // Summaries use the general URL with the summary method, for example sendSummary,
                // instead of sendBill.
                respuesta = LlamarSunat(parametros.VServiceWS, parametros, OperacionArchivo(parametros.VServiceMethodSummary, nombre, Encoding.UTF8.GetBytes(xml.OuterXml)));
            }
            catch (Exception ex)
            {
                // A failure is only logged. The response stays null, so no ticket is stored and
                // the method returns false.
                ClsLog.Debug("Sin respuesta de SUNAT para " + nombre + ": " + ex.Message);
            }
            bool falla = respuesta?.Name.LocalName == "Fault";
            // The ticket is the child "ticket", which has no namespace, of the operation's
            // response.
            string ticket = respuesta == null || falla ? null : (string)respuesta.Element("ticket");
            Cls_Servicio_Envio_DA datos = new Cls_Servicio_Envio_DA();
            // This runs on every outcome. Without a ticket, both the ticket and the id are saved
            // as null.
            datos.ActualizarEnvioResumen_DA(lista, ticket, ticket == null ? null : id);
            if (falla)
            {
                (string Estado, string Codigo, string Mensaje) rechazo = LeerFalla(respuesta);
                // Only a rejection (status "104") marks the rows as answered. A Fault with a lower
                // code leaves them as they were, apart from the attempt already counted.
                if (rechazo.Estado != null)
                    datos.ActualizarRespuestaLista_DA(lista, null, null, null, "02", rechazo.Estado, rechazo.Codigo, rechazo.Mensaje);
                ClsLog.Debug(string.Format("Respuesta SUNAT {0}: {1} {2}", nombre, rechazo.Codigo, rechazo.Mensaje));
            }
            return ticket != null;
        }

        /// <summary>
        /// The empty UBLExtensions/ExtensionContent is the slot where Firmar later adds the
        /// signature. Firmar looks up the first ExtensionContent, so that element has to exist.
        /// Nested sequences and nulls in contenido are flattened or skipped by XElement.
        /// </summary>
        private static XElement Raiz(string espacio, string raiz, params object[] contenido)
        {
            XNamespace ns = espacio;
            return new XElement(ns + raiz, new XAttribute(XNamespace.Xmlns + "cac", cac), new XAttribute(XNamespace.Xmlns + "cbc", cbc), new XAttribute(XNamespace.Xmlns + "ext", ext),
                new XAttribute(XNamespace.Xmlns + "sac", sac), new XElement(ext + "UBLExtensions", new XElement(ext + "UBLExtension", new XElement(ext + "ExtensionContent"))), contenido);
        }

        /// <summary>
        /// The URI "#SignatureSP" points to the Id that Firmar gives the ds:Signature.
        /// </summary>
        private static XElement Firma(string ruc, string razonSocial)
        {
            return Cac("Signature", Cbc("ID", "SignatureSP"), Cac("SignatoryParty", Cac("PartyIdentification", Cbc("ID", ruc)), Cac("PartyName", Cbc("Name", razonSocial))),
                Cac("DigitalSignatureAttachment", Cac("ExternalReference", Cbc("URI", "#SignatureSP"))));
        }

        /// <summary>
        /// The extra content goes between PartyIdentification and PartyLegalEntity, for example a
        /// name or an address. A null document type is written as an empty schemeID.
        /// </summary>
        private static XElement Parte(string elemento, string tipoNif, string numero, string razonSocial, params object[] contenido)
        {
            return Cac(elemento, Cac("Party", Cac("PartyIdentification", new XElement(cbc + "ID", new XAttribute("schemeID", tipoNif ?? ""), numero)), contenido,
                Cac("PartyLegalEntity", Cbc("RegistrationName", razonSocial))));
        }

        /// <summary>
        /// Guarda la respuesta en la tabla del documento (tbl_cpe_cabecera si no se da otra) y suma el
        /// intento. Sin respuesta, el documento sigue pendiente ("01") hasta llegar al limite de intentos
        /// (020), y entonces queda en "104".
        /// </summary>
        private static bool Registrar(string numCpe, string intentos, string nombre, FAC_PARAMETROS parametros, (string Estado, string Codigo, string Mensaje) respuesta, string tabla = "tbl_cpe_cabecera")
        {
            // A non-null status means SUNAT decided: "101" accepted or "104" rejected.
            string estadoSunat = respuesta.Estado;
            if (estadoSunat == null)
                estadoSunat = Entero(intentos) + 1 >= Entero(parametros.Vflagnumintentos) ? "104" : "";
            // "01" marks the row as still pending and "02" marks it as answered. The status, code
            // and message are written to the given table.
            new ClsCpe_Cabecera_DA().ActualizarRespuestaSunat_DA(numCpe, respuesta.Estado == null ? "01" : "02", estadoSunat, respuesta.Codigo, respuesta.Mensaje, tabla);
            ClsLog.Debug(string.Format("Respuesta SUNAT {0}: {1} {2} {3}", nombre, estadoSunat, respuesta.Codigo, respuesta.Mensaje));
            return respuesta.Estado != null;
        }

        private static int Entero(string valor)
        {
            int numero;
            // Null, empty or non-numeric text gives 0. The attempt limit, fault codes and CDR
            // codes all rely on this.
            return int.TryParse(valor, out numero) ? numero : 0;
        }

        /// <summary>Texto de la base (cultura actual o invariante) como decimal; 0 si esta vacio.</summary>
        private static decimal Num(string valor)
        {
            decimal numero;
            // The current culture is tried first and the invariant culture second. Null or
            // unparseable text falls through to 0.
            if (decimal.TryParse(valor, NumberStyles.Number, CultureInfo.CurrentCulture, out numero) || decimal.TryParse(valor, NumberStyles.Number, Inv, out numero))
                return numero;
            return 0;
        }

        /// <summary>
        /// A null value gives an empty element, not a missing one.
        /// </summary>
        private static XElement Cbc(string nombre, object valor) { return new XElement(cbc + nombre, valor); }
        /// <summary>
        /// Null entries in contenido are skipped, which is how optional blocks are left out.
        /// </summary>
        private static XElement Cac(string nombre, params object[] contenido) { return new XElement(cac + nombre, contenido); }

        private static string Moneda(string codigo)
        {
            // Any other code, including null or "PEN", is written as "SOLES". The words are added
            // after the amount in words in the Note.
            return codigo == "USD" ? "DOLARES AMERICANOS" : codigo == "EUR" ? "EUROS" : "SOLES";
        }

        /// <summary>Esquema de tributo (categoria, codigo, nombre, tipo) segun la afectacion del IGV.</summary>
        private static string[] Tributo(string afectacion)
        {
            switch (afectacion)
            {
                case "10": return new[] { "S", "1000", "IGV", "VAT" };
                case "20": return new[] { "E", "9997", "EXO", "VAT" };
                case "30": return new[] { "O", "9998", "INA", "FRE" };
                case "40": return new[] { "G", "9995", "EXP", "FRE" };
                // The default also covers "11", which ArmarDocumento uses for free items, and any
                // code not listed above, such as null. All of these map to GRA.
                default: return new[] { "Z", "9996", "GRA", "FRE" };
            }
        }

        /// <summary>Invoice (01, 03), CreditNote (07) o DebitNote (08) con los datos de las entidades.</summary>
        private static XElement ArmarDocumento(FAC_CABECERA cab, ICollection<FAC_DET_CABECERA> detalles, ICollection<FAC_CREDITO_CUOTA> cuotas, ICollection<FAC_ANTICIPO> anticipos)
        {
            // Any type other than 07 or 08, such as 01 or 03, becomes an Invoice.
            string raiz = cab.COD_TIP_CPE == "07" ? "CreditNote" : cab.COD_TIP_CPE == "08" ? "DebitNote" : "Invoice";
            bool factura = raiz == "Invoice";
            // The quantity element is named to match the root, for example CreditedQuantity inside
            // CreditNoteLine.
            string cantidad = raiz == "CreditNote" ? "CreditedQuantity" : raiz == "DebitNote" ? "DebitedQuantity" : "InvoicedQuantity";
            string mnd = cab.COD_MND;
            // Every amount in this document uses the header currency and two decimals.
            XElement M(string nombre, decimal valor) => new XElement(cbc + nombre, new XAttribute("currencyID", mnd), valor.ToString("0.00", Inv));
            // The extra content goes inside TaxCategory, before TaxScheme. Lines use it for
            // Percent and TaxExemptionReasonCode.
            XElement Subtotal(decimal baseImponible, decimal monto, string[] tributo, params object[] extra) =>
                Cac("TaxSubtotal", M("TaxableAmount", baseImponible), M("TaxAmount", monto),
                    Cac("TaxCategory", Cbc("ID", tributo[0]), extra, Cac("TaxScheme", Cbc("ID", tributo[1]), Cbc("Name", tributo[2]), Cbc("TaxTypeCode", tributo[3]))));
            // Used only for notes, in both DiscrepancyResponse and BillingReference.
            string referencia = cab.TXT_SERIE_REF + "-" + cab.TXT_CORRELATIVO_CPE_REF;
            // Header tax totals. Their sum gives the document TaxAmount and also the tax part of
            // TaxInclusiveAmount.
            decimal igv = Num(cab.MNT_TOT_TRIB_IGV), isc = Num(cab.MNT_TOT_TRIB_ISC), icbper = Num(cab.MNT_TOT_ICBPER);
            // LineExtensionAmount is the sum of the lines, not a header field. For example, lines
            // of 100.00 and 50.50 give 150.50, and with an IGV of 27.09 TaxInclusiveAmount is
            // 177.59.
            decimal lineas = detalles.Sum(d => Num(d.VAL_VTA_ITEM));
            // For example, "...:xsd:Invoice-2" or "...:xsd:CreditNote-2".
            XNamespace ns = "urn:oasis:names:specification:ubl:schema:xsd:" + raiz + "-2";

            // The root is built here instead of through Raiz, so it has no sac prefix. For
            // invoices, TIP_PAGO "2" writes a "Credito" term with the credit total first, followed
            // by one term per instalment; NUM_CUOTA "1" becomes "Cuota001". Any other TIP_PAGO
            // writes "Contado". The IGV subtotal is always written, and the ISC subtotal uses the
            // taxable base. On each line, Percent is "18" only for affectation "10", and
            // PriceTypeCode is "02" when the affectation maps to GRA. The line TaxAmount adds IGV,
            // ISC and ICBPER, but its subtotal carries only IGV.
            return new XElement(ns + raiz,
                new XAttribute(XNamespace.Xmlns + "cac", cac), new XAttribute(XNamespace.Xmlns + "cbc", cbc), new XAttribute(XNamespace.Xmlns + "ext", ext),
                new XElement(ext + "UBLExtensions", new XElement(ext + "UBLExtension", new XElement(ext + "ExtensionContent"))),
                Cbc("UBLVersionID", cab.TXT_VERS_UBL), Cbc("CustomizationID", cab.TXT_VERS_ESTRUCT_UBL),
                Cbc("ID", cab.TXT_SERIE + "-" + cab.TXT_CORRELATIVO), Cbc("IssueDate", cab.FEC_EMIS), Cbc("IssueTime", cab.HORA_EMIS),
                factura && !string.IsNullOrEmpty(cab.FEC_VENCI) ? Cbc("DueDate", cab.FEC_VENCI) : null,
                factura ? new XElement(cbc + "InvoiceTypeCode", new XAttribute("listID", cab.COD_OPERACION ?? ""), cab.COD_TIP_CPE) : null,
                new XElement(cbc + "Note", new XAttribute("languageLocaleID", "1000"), cab.TXT_TOTAL_EN_LETRAS + " " + Moneda(mnd)),
                Cbc("DocumentCurrencyCode", mnd),
                factura ? null : Cac("DiscrepancyResponse", Cbc("ReferenceID", referencia), Cbc("ResponseCode", cab.COD_TIP_NC_ND_REF), Cbc("Description", cab.TXT_SUSTENTO)),
                factura ? null : Cac("BillingReference", Cac("InvoiceDocumentReference", Cbc("ID", referencia), Cbc("DocumentTypeCode", cab.COD_CPE_REF))),
                anticipos.Select(a => Cac("AdditionalDocumentReference", Cbc("ID", a.TXT_SERIE_ANTICIPO + "-" + a.TXT_CORRELATIVO_ANTICIPO),
                    Cbc("DocumentTypeCode", a.TXT_COD_CPE_ANTICIPO), Cbc("DocumentStatusCode", a.ALEATORIO))),
                Cac("Signature", Cbc("ID", "SignatureSP"),
                    Cac("SignatoryParty", Cac("PartyIdentification", Cbc("ID", cab.NUM_RUC_EMIS)), Cac("PartyName", Cbc("Name", cab.NOM_RZN_SOC_EMIS))),
                    Cac("DigitalSignatureAttachment", Cac("ExternalReference", Cbc("URI", "#SignatureSP")))),
                Cac("AccountingSupplierParty", Cac("Party",
                    Cac("PartyIdentification", new XElement(cbc + "ID", new XAttribute("schemeID", cab.COD_TIP_NIF_EMIS), cab.NUM_RUC_EMIS)),
                    Cac("PartyName", Cbc("Name", cab.NOM_COMER_EMIS)),
                    Cac("PartyLegalEntity", Cbc("RegistrationName", cab.NOM_RZN_SOC_EMIS),
                        Cac("RegistrationAddress", Cbc("ID", cab.COD_UBI_EMIS), Cbc("AddressTypeCode", cab.COD_LOC_EMIS), Cbc("CitySubdivisionName", cab.TXT_URB_EMIS),
                            Cbc("CityName", cab.TXT_PROV_EMIS), Cbc("CountrySubentity", cab.TXT_DPTO_EMIS), Cbc("District", cab.TXT_DISTR_EMIS),
                            Cac("AddressLine", Cbc("Line", cab.TXT_DMCL_FISC_EMIS)), Cac("Country", Cbc("IdentificationCode", "PE")))))),
                Cac("AccountingCustomerParty", Cac("Party",
                    Cac("PartyIdentification", new XElement(cbc + "ID", new XAttribute("schemeID", cab.COD_TIP_NIF_RECP), cab.NUM_IDEN_RECP)),
                    Cac("PartyLegalEntity", Cbc("RegistrationName", cab.NOM_RZN_SOC_RECP), Cac("RegistrationAddress", Cac("AddressLine", Cbc("Line", cab.TXT_DMCL_FISC_RECEP)))))),
                !factura ? null : cab.TIP_PAGO == "2"
                    ? cuotas.Select(c => Cac("PaymentTerms", Cbc("ID", "FormaPago"), Cbc("PaymentMeansID", "Cuota" + c.NUM_CUOTA.PadLeft(3, '0')), M("Amount", Num(c.MONTO_CUOTA)), Cbc("PaymentDueDate", c.FECHA_CUOTA)))
                        .Prepend(Cac("PaymentTerms", Cbc("ID", "FormaPago"), Cbc("PaymentMeansID", "Credito"), M("Amount", Num(cab.MONTO_CRDT_TTAL))))
                    : new[] { Cac("PaymentTerms", Cbc("ID", "FormaPago"), Cbc("PaymentMeansID", "Contado")) },
                anticipos.Select(a => Cac("PrepaidPayment", Cbc("ID", a.ALEATORIO), M("PaidAmount", Num(a.MONTO_ANTICIPO)))),
                cab.tieneRetencion ? Cac("AllowanceCharge", Cbc("ChargeIndicator", "false"), Cbc("AllowanceChargeReasonCode", cab.RETENCION_CODIGO),
                    Cbc("MultiplierFactorNumeric", cab.RETENCION_FACTOR), M("Amount", Num(cab.RETENCION_MONTO)), M("BaseAmount", Num(cab.RETENCION_BASE))) : null,
                Num(cab.MNT_TOT_DESC_GLOBAL) > 0 ? Cac("AllowanceCharge", Cbc("ChargeIndicator", "false"), Cbc("AllowanceChargeReasonCode", "02"), M("Amount", Num(cab.MNT_TOT_DESC_GLOBAL))) : null,
                Cac("TaxTotal", M("TaxAmount", igv + isc + icbper),
                    Subtotal(Num(cab.MNT_TOT_GRAVADAS), igv, Tributo("10")),
                    Num(cab.MNT_TOT_EXONERADAS) > 0 ? Subtotal(Num(cab.MNT_TOT_EXONERADAS), 0, Tributo("20")) : null,
                    Num(cab.MNT_TOT_INAFECTAS) > 0 ? Subtotal(Num(cab.MNT_TOT_INAFECTAS), 0, Tributo("30")) : null,
                    Num(cab.MNT_TOT_GRATUITAS) > 0 ? Subtotal(Num(cab.MNT_TOT_GRATUITAS), 0, Tributo("11")) : null,
                    isc > 0 ? Subtotal(Num(cab.MNT_TOT_GRAVADAS), isc, new[] { "S", "2000", "ISC", "EXC" }) : null,
                    icbper > 0 ? Subtotal(0, icbper, new[] { "S", "7152", "ICBPER", "OTH" }) : null),
                Cac(raiz == "DebitNote" ? "RequestedMonetaryTotal" : "LegalMonetaryTotal", M("LineExtensionAmount", lineas),
                    M("TaxInclusiveAmount", lineas + igv + isc + icbper), M("AllowanceTotalAmount", Num(cab.MNT_TOT_DESC_GLOBAL)),
                    M("ChargeTotalAmount", Num(cab.MNT_OTROS_CARGOS)), M("PrepaidAmount", Num(cab.MNT_ANTICIPO)), M("PayableAmount", Num(cab.MNT_TOT))),
                detalles.Select(d => Cac(factura ? "InvoiceLine" : raiz + "Line", Cbc("ID", d.NUM_LIN_ITEM),
                    new XElement(cbc + cantidad, new XAttribute("unitCode", d.COD_UNID_ITEM), Num(d.CANT_UNID_ITEM).ToString("0.##########", Inv)),
                    M("LineExtensionAmount", Num(d.VAL_VTA_ITEM)),
                    Cac("PricingReference", Cac("AlternativeConditionPrice", M("PriceAmount", Num(d.PRC_VTA_UNIT_ITEM)), Cbc("PriceTypeCode", Tributo(d.COD_TIP_AFECT_IGV_ITEM)[2] == "GRA" ? "02" : "01"))),
                    Cac("TaxTotal", M("TaxAmount", Num(d.MNT_IGV_ITEM) + Num(d.MNT_IGV_ISC) + Num(d.MNT_ICBPER_ITEM)),
                        Subtotal(Num(d.VAL_VTA_ITEM), Num(d.MNT_IGV_ITEM), Tributo(d.COD_TIP_AFECT_IGV_ITEM),
                            Cbc("Percent", d.COD_TIP_AFECT_IGV_ITEM == "10" ? "18" : "0"), Cbc("TaxExemptionReasonCode", d.COD_TIP_AFECT_IGV_ITEM))),
                    Cac("Item", Cbc("Description", d.TXT_DESC_ITEM), Cac("SellersItemIdentification", Cbc("ID", d.COD_ITEM)),
                        string.IsNullOrEmpty(d.COD_PROD_SUNAT) ? null : Cac("CommodityClassification", Cbc("ItemClassificationCode", d.COD_PROD_SUNAT))),
                    Cac("Price", M("PriceAmount", Num(d.VAL_UNIT_ITEM))))));
        }

        /// <summary>
        /// Firma (XML Signature envuelta, Id "SignatureSP") dentro de ext:ExtensionContent con el
        /// certificado del cliente (carpeta 012, archivo 015, clave 014).
        /// </summary>
        private static XmlDocument Firmar(XElement documento, FAC_PARAMETROS parametros)
        {
            // Whitespace is preserved, so the signed text and the serialized text are the same.
            XmlDocument xml = new XmlDocument { PreserveWhitespace = true };
            // DisableFormatting avoids adding indentation text nodes, which would otherwise become
            // part of the digested content.
            xml.LoadXml(documento.ToString(SaveOptions.DisableFormatting));
            // The UTF-8 declaration goes before the root element and is written out with OuterXml.
            xml.InsertBefore(xml.CreateXmlDeclaration("1.0", "UTF-8", null), xml.DocumentElement);
            // The PKCS#12 file is read from the template folder with the client's password and
            // released once signing is done.
            using (X509Certificate2 certificado = X509CertificateLoader.LoadPkcs12FromFile(
                Path.Combine(parametros.VRutaTemplatePlantillas, parametros.VNombreCertficado), parametros.VPasswordCertificado))
            {
                SignedXml firma = new SignedXml(xml) { SigningKey = certificado.GetRSAPrivateKey() };
                firma.Signature.Id = "SignatureSP";
                // An empty URI references the whole document.
                Reference referencia = new Reference("");
                // The enveloped transform leaves the ds:Signature element out of the digest. This
                // is needed because the signature is added inside the document it signs.
                referencia.AddTransform(new XmlDsigEnvelopedSignatureTransform());
                firma.AddReference(referencia);
                firma.KeyInfo = new KeyInfo();
                // Embeds the client certificate so the receiver can verify the signature without
                // another lookup.
                firma.KeyInfo.AddClause(new KeyInfoX509Data(certificado));
                // The digest covers the document as it is now, with ExtensionContent still empty.
                firma.ComputeSignature();
                // The signature goes into the first ExtensionContent, the one Raiz or
                // ArmarDocumento created. Nothing may change the document after this line.
                xml.GetElementsByTagName("ExtensionContent", ext.NamespaceName)[0].AppendChild(xml.ImportNode(firma.GetXml(), true));
            }
            return xml;
        }

        /// <summary>
        /// Guarda el XML como NOMBRE.XML en la carpeta de firmados (013) y en el almacen de
        /// documentos; devuelve la carpeta del almacen.
        /// </summary>
        private static string Guardar(XmlDocument xml, string nombre, string ruc, DateTime fecha, FAC_PARAMETROS parametros)
        {
            // Both copies get the same bytes, which are also what the send paths use.
            byte[] contenido = Encoding.UTF8.GetBytes(xml.OuterXml);
            // CreateDirectory does nothing when the folder already exists, so saving again works.
            Directory.CreateDirectory(parametros.VRutaTemplateFirmado);
            // WriteAllBytes overwrites any previous file with the same name, so a retry replaces
            // the earlier signed copy.
            File.WriteAllBytes(Path.Combine(parametros.VRutaTemplateFirmado, nombre + ".XML"), contenido);
            // The store folder depends on the RUC and the date. The CDR lookups in ConsultarTicket
            // and EnviarArchivo rebuild the same folder.
            string carpeta = Cls_GuardarXML_PDF.CarpetaDocumentos(ruc, fecha);
            Directory.CreateDirectory(carpeta);
            File.WriteAllBytes(Path.Combine(carpeta, nombre + ".XML"), contenido);
            return carpeta;
        }

        /// <summary>
        /// Comprime el XML (NOMBRE.zip con NOMBRE.xml), lo envia con el metodo dado (sendBill) y lee
        /// el CDR. Estado: "101" aceptado, "104" rechazado, null sin respuesta de SUNAT.
        /// </summary>
        private static (string Estado, string Codigo, string Mensaje) EnviarArchivo(string url, string metodo, byte[] xml, string nombre, string carpeta, FAC_PARAMETROS parametros)
        {
            XElement respuesta;
            try
            {
                // Any exception, whether a timeout, a network error or a response that is not XML,
                // becomes a null status, and Registrar treats that as pending.
                respuesta = LlamarSunat(url, parametros, OperacionArchivo(metodo, nombre, xml));
            }
            catch (Exception ex)
            {
                return (null, "", ex.Message);
            }
            if (respuesta.Name.LocalName == "Fault")
                return LeerFalla(respuesta);
            // applicationResponse holds the CDR as a base64 zip. It is saved and read in the same
            // folder as the sent document.
            return LeerCdr((string)respuesta.Element("applicationResponse"), nombre, carpeta);
        }

        private static XElement OperacionArchivo(string metodo, string nombre, byte[] xml)
        {
            // leaveOpen keeps the MemoryStream usable after the archive is disposed.
            MemoryStream zip = new MemoryStream();
            using (ZipArchive archivo = new ZipArchive(zip, ZipArchiveMode.Create, true))
            using (Stream entrada = archivo.CreateEntry(nombre + ".xml").Open())
                entrada.Write(xml, 0, xml.Length);
            // The service receives NOMBRE.zip, and the single entry inside it is NOMBRE.xml.
            return new XElement(ser + metodo, new XElement("fileName", nombre + ".zip"), new XElement("contentFile", Convert.ToBase64String(zip.ToArray())));
        }

        /// <summary>
        /// Llama al servicio SOAP con el usuario y la clave del cliente (004, 005) en WS-Security y
        /// devuelve el primer elemento del Body (la respuesta o el Fault).
        /// </summary>
        private static XElement LlamarSunat(string url, FAC_PARAMETROS parametros, XElement operacion)
        {
            // The client's username and password go as plain UsernameToken elements in the header.
            XElement sobre = new XElement(soap + "Envelope",
                new XAttribute(XNamespace.Xmlns + "soapenv", soap), new XAttribute(XNamespace.Xmlns + "ser", ser), new XAttribute(XNamespace.Xmlns + "wsse", wsse),
                new XElement(soap + "Header", new XElement(wsse + "Security", new XElement(wsse + "UsernameToken",
                    new XElement(wsse + "Username", parametros.VUsernameWS), new XElement(wsse + "Password", parametros.VPasswordWS)))),
                new XElement(soap + "Body", operacion));
            HttpRequestMessage pedido = new HttpRequestMessage(HttpMethod.Post, url)
            {
                Content = new StringContent(sobre.ToString(SaveOptions.DisableFormatting), Encoding.UTF8, "text/xml")
            };
            // SOAPAction is "urn:" followed by the operation name, for example "urn:sendBill" or
            // "urn:getStatus".
            pedido.Headers.Add("SOAPAction", "urn:" + operacion.Name.LocalName);
            // The call is synchronous. An HTTP error status does not throw here, so a Fault sent
            // back with status 500 is still parsed and returned. A response that is not XML
            // throws, and callers catch it.
            using (HttpResponseMessage respuesta = Http.Send(pedido))
            using (StreamReader lector = new StreamReader(respuesta.Content.ReadAsStream()))
                return XDocument.Parse(lector.ReadToEnd()).Root.Element(soap + "Body").Elements().First();
        }

        /// <summary>
        /// Un Fault con codigo 1000 o mayor rechaza el documento ("104"); uno menor es un error del
        /// servicio y el documento se reintenta.
        /// </summary>
        private static (string Estado, string Codigo, string Mensaje) LeerFalla(XElement falla)
        {
            // Only the digits of faultcode are kept. "Client.0111" gives 111, so it is retried;
            // "Client.1033" gives 1033, so it is rejected. A missing faultcode gives 0.
            string codigo = new string(((string)falla.Element("faultcode") ?? "").Where(char.IsDigit).ToArray());
            return (Entero(codigo) >= 1000 ? "104" : null, codigo, (string)falla.Element("faultstring"));
        }

        /// <summary>
        /// Guarda el R-NOMBRE.xml del CDR (zip en base64) como NOMBRE-R.XML en la carpeta y lee su
        /// codigo: 2000 a 3999 rechazado ("104"), cualquier otro aceptado ("101").
        /// </summary>
        private static (string Estado, string Codigo, string Mensaje) LeerCdr(string contenido, string nombre, string carpeta)
        {
            using (ZipArchive zip = new ZipArchive(new MemoryStream(Convert.FromBase64String(contenido))))
            {
                // An existing CDR file with the same name is overwritten.
                string ruta = Path.Combine(carpeta, nombre + "-R.XML");
                // The first entry ending in .xml is used. Any other entries are ignored.
                zip.Entries.First(e => e.Name.EndsWith(".xml", StringComparison.OrdinalIgnoreCase)).ExtractToFile(ruta, true);
                // The code and description come from the first cac:Response in the CDR.
                XElement respuesta = XDocument.Load(ruta).Descendants(cac + "Response").First();
                string codigo = (string)respuesta.Element(cbc + "ResponseCode");
                // "0" or "4001" gives "101", "2800" gives "104", and an empty code counts as 0, so
                // it gives "101".
                return (Entero(codigo) >= 2000 && Entero(codigo) < 4000 ? "104" : "101", codigo, (string)respuesta.Element(cbc + "Description"));
            }
        }
    }
}
