// STAND-IN (ver Program.cs): servicio web SOAP de SUNAT. sendBill recibe el zip de un documento,
// comprueba su ID, tipo y emisor contra el nombre del archivo y su firma, y responde con un CDR
// (ApplicationResponse) armado desde ese documento: aceptado (0) o rechazado con su motivo.
using System.IO.Compression;
using System.Security.Cryptography.Xml;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;

public static class Sunat
{
    static readonly XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
    static readonly XNamespace ser = "http://service.sunat.gob.pe";
    static readonly XNamespace wsse = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
    static readonly XNamespace cac = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2";
    static readonly XNamespace cbc = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2";
    static readonly XNamespace ext = "urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2";
    static readonly XNamespace ar = "urn:oasis:names:specification:ubl:schema:xsd:ApplicationResponse-2";

    /// <summary>Nombre SUNAT de cada tipo de documento, para la descripcion del CDR.</summary>
    static readonly Dictionary<string, string> Tipos = new() { ["01"] = "Factura", ["03"] = "Boleta", ["07"] = "Nota de Credito", ["08"] = "Nota de Debito" };

    public static void Mapear(WebApplication app)
    {
        // billService, retentionService, despatchService... comparten las operaciones.
        app.MapPost("/sunat/{servicio}", async (HttpRequest pedido) =>
        {
            XElement operacion;
            string usuario;
            try
            {
                XDocument sobre = await XDocument.LoadAsync(pedido.Body, LoadOptions.None, default);
                usuario = (string)sobre.Descendants(wsse + "Username").FirstOrDefault() ?? "";
                operacion = sobre.Root.Element(soap + "Body").Elements().First();
            }
            catch (Exception)
            {
                return Falla("0306", "No se puede leer (parsear) el mensaje SOAP");
            }
            switch (operacion.Name.LocalName)
            {
                case "sendBill": return SendBill(operacion, usuario);
                // sendSummary (ticket) y getStatus (CDR del ticket) vienen con el resumen diario y la baja.
                default: return Falla("0111", "No tiene el perfil para la operacion " + operacion.Name.LocalName);
            }
        });
    }

    static IResult SendBill(XElement operacion, string usuario)
    {
        string archivo = (string)operacion.Element("fileName") ?? "";
        Match nombre = Regex.Match(archivo, @"^(\d{11})-(\d{2})-([A-Z0-9]{4})-(\d{1,8})\.zip$");
        if (!nombre.Success)
            return Falla("0151", "El nombre del archivo ZIP es incorrecto: " + archivo);
        string ruc = nombre.Groups[1].Value, tipo = nombre.Groups[2].Value, id = nombre.Groups[3].Value + "-" + nombre.Groups[4].Value;
        if (!usuario.StartsWith(ruc))
            return Falla("0102", "Usuario o contraseña incorrectos");
        XmlDocument xml = LeerZip((string)operacion.Element("contentFile"), Path.GetFileNameWithoutExtension(archivo) + ".xml");
        if (xml == null)
            return Falla("0155", "El archivo ZIP esta vacio o no contiene " + Path.GetFileNameWithoutExtension(archivo) + ".xml");
        XElement documento = XElement.Parse(xml.OuterXml);

        if (Emisor(documento) != ruc)
            return Falla("1034", "Numero de RUC del nombre del archivo no coincide con el consignado en el contenido del archivo XML");
        if (TipoDocumento(documento) != tipo)
            return Falla("1003", "El valor del tipo de documento es invalido o no coincide con el nombre del archivo");
        if ((string)documento.Element(cbc + "ID") != id)
            return Falla("1049", "ID - Serie y numero del archivo no coincide con el consignado en el contenido del XML");

        string codigo = "0", descripcion = $"La {Tipos.GetValueOrDefault(tipo, "Comprobante")} numero {id}, ha sido aceptada";
        if (!FirmaValida(xml))
            (codigo, descripcion) = ("2335", "El documento electronico ingresado ha sido alterado");
        else if (tipo == "01" && (string)documento.Element(cac + "AccountingCustomerParty")?.Descendants(cbc + "ID").First().Attribute("schemeID") != "6")
            (codigo, descripcion) = ("2800", "El dato ingresado en el tipo de documento de identidad del receptor no esta permitido");

        return Respuesta(new XElement(ser + "sendBillResponse", new XAttribute(XNamespace.Xmlns + "br", ser),
            new XElement("applicationResponse", Cdr(documento, Path.GetFileNameWithoutExtension(archivo), ruc, codigo, descripcion))));
    }

    static string Emisor(XElement documento)
    {
        XElement parte = documento.Elements().FirstOrDefault(e => e.Name.LocalName is "AccountingSupplierParty" or "DespatchSupplierParty" or "AgentParty");
        return (string)parte?.Descendants(cac + "PartyIdentification").Elements(cbc + "ID").FirstOrDefault();
    }

    static string TipoDocumento(XElement documento)
    {
        switch (documento.Name.LocalName)
        {
            case "Invoice": return (string)documento.Element(cbc + "InvoiceTypeCode");
            case "CreditNote": return "07";
            case "DebitNote": return "08";
            default: return null;
        }
    }

    static XmlDocument LeerZip(string contenido, string entrada)
    {
        try
        {
            using ZipArchive zip = new ZipArchive(new MemoryStream(Convert.FromBase64String(contenido ?? "")));
            ZipArchiveEntry archivo = zip.GetEntry(entrada);
            if (archivo == null)
                return null;
            XmlDocument xml = new XmlDocument { PreserveWhitespace = true };
            using Stream flujo = archivo.Open();
            xml.Load(flujo);
            return xml;
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>Firma envuelta verificada con el certificado que trae en KeyInfo.</summary>
    static bool FirmaValida(XmlDocument xml)
    {
        XmlElement firma = (XmlElement)xml.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0];
        if (firma == null)
            return false;
        SignedXml verificador = new SignedXml(xml);
        verificador.LoadXml(firma);
        return verificador.CheckSignature();
    }

    /// <summary>CDR: R-NOMBRE.xml con la respuesta sobre el documento, comprimido y en base64.</summary>
    static string Cdr(XElement documento, string nombre, string ruc, string codigo, string descripcion)
    {
        string id = (string)documento.Element(cbc + "ID");
        XElement receptor = documento.Elements().FirstOrDefault(e => e.Name.LocalName is "AccountingCustomerParty" or "DeliveryCustomerParty" or "ReceiverParty")?
            .Descendants(cac + "PartyIdentification").Elements(cbc + "ID").FirstOrDefault();
        DateTime ahora = DateTime.Now;
        XElement cdr = new XElement(ar + "ApplicationResponse",
            new XAttribute(XNamespace.Xmlns + "cac", cac), new XAttribute(XNamespace.Xmlns + "cbc", cbc), new XAttribute(XNamespace.Xmlns + "ext", ext),
            new XElement(ext + "UBLExtensions", new XElement(ext + "UBLExtension", new XElement(ext + "ExtensionContent"))),
            new XElement(cbc + "UBLVersionID", "2.0"), new XElement(cbc + "CustomizationID", "1.0"),
            new XElement(cbc + "ID", ahora.Ticks), new XElement(cbc + "IssueDate", ahora.ToString("yyyy-MM-dd")), new XElement(cbc + "IssueTime", ahora.ToString("HH:mm:ss")),
            new XElement(cbc + "ResponseDate", ahora.ToString("yyyy-MM-dd")), new XElement(cbc + "ResponseTime", ahora.ToString("HH:mm:ss")),
            new XElement(cac + "SenderParty", new XElement(cac + "PartyIdentification", new XElement(cbc + "ID", "SUNAT"))),
            new XElement(cac + "ReceiverParty", new XElement(cac + "PartyIdentification", new XElement(cbc + "ID", "6-" + ruc))),
            new XElement(cac + "DocumentResponse",
                new XElement(cac + "Response", new XElement(cbc + "ReferenceID", id), new XElement(cbc + "ResponseCode", codigo), new XElement(cbc + "Description", descripcion)),
                new XElement(cac + "DocumentReference", new XElement(cbc + "ID", id)),
                receptor == null ? null : new XElement(cac + "RecipientParty", new XElement(cac + "PartyIdentification",
                    new XElement(cbc + "ID", (string)receptor.Attribute("schemeID") + "-" + receptor.Value)))));
        MemoryStream zip = new MemoryStream();
        using (ZipArchive archivo = new ZipArchive(zip, ZipArchiveMode.Create, true))
        using (Stream entrada = archivo.CreateEntry("R-" + nombre + ".xml").Open())
            new XDocument(new XDeclaration("1.0", "UTF-8", null), cdr).Save(entrada);
        return Convert.ToBase64String(zip.ToArray());
    }

    static IResult Respuesta(XElement cuerpo, int estado = 200)
    {
        XElement sobre = new XElement(soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap-env", soap), new XElement(soap + "Body", cuerpo));
        return Results.Content(sobre.ToString(SaveOptions.DisableFormatting), "text/xml; charset=utf-8", null, estado);
    }

    static IResult Falla(string codigo, string mensaje)
    {
        return Respuesta(new XElement(soap + "Fault", new XElement("faultcode", "soap-env:Client." + codigo), new XElement("faultstring", mensaje)), 500);
    }
}
