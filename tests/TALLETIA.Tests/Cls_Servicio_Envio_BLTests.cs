/*
 * Drives Cls_Servicio_Envio_BL end to end against the MySQL test database and the endpoint set in
 * parameter 001. Portal rows are seeded with SQL and one send method is called. The test then
 * reads state columns back and opens the XML and response files written to the storage folder of
 * the issue day. The flows covered are invoices and notes, daily summaries and cancellation
 * communications whose ticket is later queried through static methods, retentions and despatch
 * guides. Several tests change tbl_parametros values (001, 015, 035) or an appSettings key to
 * drive the sender into failure, retry and waiting paths.
 */
using GARTALIO_DA;
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace TALLETIA.Tests
{
    /// <summary>
    /// Envio de facturas y notas de serie F a SUNAT (stand-in en 5080) y registro de su respuesta.
    /// </summary>
    public class Cls_Servicio_Envio_BLTests
    {
        /// <summary>
        /// Issue date written into every seeded document, in the MySQL date format.
        /// </summary>
        private static readonly string Hoy = DateTime.Today.ToString("yyyy-MM-dd");
        /// <summary>
        /// Storage folder for today's files. Year, month and day are written without zero padding,
        /// the same layout as the yyyy/M/d format used by Retencion.
        /// </summary>
        private static readonly string Almacen = Path.Combine("/var/tmp/talletia/documentos/20100000001", DateTime.Today.Year.ToString(),
            DateTime.Today.Month.ToString(), DateTime.Today.Day.ToString());

        /// <summary>
        /// Compact date used inside summary and cancellation names such as RC-{Dia}-1.
        /// </summary>
        private static readonly string Dia = DateTime.Today.ToString("yyyyMMdd");

        public Cls_Servicio_Envio_BLTests()
        {
            // Runs before each test, since xUnit creates one instance per test.
            BaseDatos.Reiniciar();
            Certificado.Asegurar();
            Directory.CreateDirectory(Almacen);
            // Deletes today's summary and cancellation files (R followed by one character, then
            // the date), so checks on RC and RA files see only what the current test writes.
            foreach (string archivo in Directory.GetFiles(Almacen, $"20100000001-R?-{Dia}-*"))
                File.Delete(archivo);
        }

        /// <summary>Cabecera del portal pendiente (con dos lineas) del cliente local.</summary>
        internal static void Documento(int numCpe, string tipo, string serie, string tipoNifRecp = "6", string referencia = "NULL, NULL, NULL, NULL")
        {
            // Header amounts follow the lines: 2 × 30 = 60 and 1 × 40 = 40 give 100 taxable, 10.8
            // + 7.2 = 18 tax and 118 total, with one credit cuota of 118 due 30 days after today.
            // The four referencia values fill reference series, correlative, document type and
            // note type; they stay NULL unless a note passes them quoted.
            BaseDatos.Ejecutar($@"INSERT INTO tbl_cpe_cabecera (NUM_CPE, COD_TIP_CPE, COD_MND, COD_CLIENTE_EMIS, NUM_RUC_EMIS, NOM_RZN_SOC_EMIS, COD_TIP_NIF_EMIS,
  COD_LOC_EMIS, COD_UBI_EMIS, TXT_DMCL_FISC_EMIS, TXT_SERIE, TXT_CORRELATIVO, NUM_IDEN_RECP, COD_TIP_NIF_RECP, NOM_RZN_SOC_RECP,
  MNT_TOT_GRAVADAS, MNT_TOT_IGV, MNT_TOT, FEC_EMIS, HORA_EMIS, COD_OPERACION, FLAG_ENVIO_AUTOMATICO, COD_TIP_FRMPGO, MNTO_CRDT_TTAL,
  TXT_SERIE_REF, TXT_CORRELATIVO_CPE_REF, COD_CPE_REF, COD_TIP_NC_ND_REF, TXT_SUSTENTO)
VALUES ({numCpe}, '{tipo}', 'PEN', '1', '20100000001', 'EMPRESA LOCAL S.A.C.', '6', '0000', '150101', 'AV. PRINCIPAL 123', '{serie}', '00000001',
  '20600000002', '{tipoNifRecp}', 'CLIENTE S.A.', 100, 18, 118, '{Hoy}', '10:00:00', '0101', '1', '2', 118, {referencia}, 'Descuento');
INSERT INTO tbl_cpe_det_cabecera (NUM_CPE, NUM_LIN_ITEM, COD_UNID_ITEM, CANT_UNID_ITEM, VAL_VTA_ITEM, COD_TIP_AFECT_IGV_ITEM, PRC_VTA_UNIT_ITEM,
  MNT_IGV_ITEM, TXT_DESCR_ITEM, COD_ITEM, VAL_UNIT_ITEM, IMPORTE_TOTAL_ITEM) VALUES
({numCpe}, 1, 'NIU', 2, 60, '10', 35.4, 10.8, 'Producto A', 'A1', 30, 70.8),
({numCpe}, 2, 'NIU', 1, 40, '10', 47.2, 7.2, 'Producto B', 'B1', 40, 47.2);
INSERT INTO tbl_cpe_credito_cuota (NUM_CPE, NUM_CUOTA, MNT_CRDT_CTA, FCHA_CTA) VALUES ({numCpe}, 1, 118, DATE_ADD(CURDATE(), INTERVAL 30 DAY));");
            Directory.CreateDirectory(Almacen);
            // Removes any XML and response file left under this document's name, so existence
            // checks reflect the current run.
            foreach (string sufijo in new[] { ".XML", "-R.XML" })
                File.Delete(Path.Combine(Almacen, $"20100000001-{tipo}-{serie}-00000001{sufijo}"));
        }

        internal static DataRow Estado(int numCpe)
        {
            // Reads the status and attempt columns that the send flow updates; Rows[0] throws if
            // the document is missing.
            return new ClsConexionMysql().EjecutarConsulta($"SELECT COD_ESTADO_DOC, COD_ESTADO_SUNAT, COD_RPTA_ENVIO_SUNAT, TXT_RESP, FLAG_NUM_INT, FECHA_RECP_SUNAT FROM tbl_cpe_cabecera WHERE NUM_CPE = {numCpe}").Rows[0];
        }

        [Fact]
        public void EnvioMasivo_FacturaYNotaDeCredito_QuedanAceptadasConXmlYCdr()
        {
            Documento(601, "01", "F006");
            // A credit note that references the invoice just seeded; both use correlative
            // 00000001.
            Documento(602, "07", "FN06", referencia: "'F006', '00000001', '01', '01'");

            // One call must handle both the invoice and the note and return true.
            Assert.True(new Cls_Servicio_Envio_BL().EnvioMasivo("1"));

            foreach (var (numCpe, nombre) in new[] { (601, "20100000001-01-F006-00000001"), (602, "20100000001-07-FN06-00000001") })
            {
                DataRow fila = Estado(numCpe);
                Assert.Equal("02", fila["COD_ESTADO_DOC"]);
                Assert.Equal("101", fila["COD_ESTADO_SUNAT"]);
                Assert.Equal("0", fila["COD_RPTA_ENVIO_SUNAT"]);
                Assert.Equal(1, fila["FLAG_NUM_INT"]);
                Assert.False(fila["FECHA_RECP_SUNAT"] is DBNull);
                XDocument cdr = XDocument.Load(Path.Combine(Almacen, nombre + "-R.XML"));
                // The response file must point back to the document, so its ReferenceID is the
                // series-correlative tail of the file name.
                Assert.Contains(cdr.Descendants(), e => e.Name.LocalName == "ReferenceID" && nombre.EndsWith(e.Value));
            }
            XDocument factura = XDocument.Load(Path.Combine(Almacen, "20100000001-01-F006-00000001.XML"));
            Assert.Equal(2, factura.Root.Elements().Count(e => e.Name.LocalName == "InvoiceLine"));
            // The invoice Note carries the total of 118 written out in words.
            Assert.Contains(factura.Root.Elements(), e => e.Name.LocalName == "Note" && e.Value == "CIENTO DIECIOCHO CON 00/100 SOLES");
            Assert.Equal("CreditNote", XDocument.Load(Path.Combine(Almacen, "20100000001-07-FN06-00000001.XML")).Root.Name.LocalName);
            // A signed copy is also kept in a separate folder.
            Assert.True(File.Exists("/var/tmp/talletia/firmado/20100000001-01-F006-00000001.XML"));
        }

        [Fact]
        public void EnvioMasivo_DocumentoRechazado_QuedaEn104ConSuMotivo()
        {
            // Receiver id type '1' on a type 01 invoice is expected to come back with response
            // code 2800; the call still returns true and the response file is written.
            Documento(603, "01", "F906", tipoNifRecp: "1");

            Assert.True(new Cls_Servicio_Envio_BL().EnvioMasivo("1"));

            DataRow fila = Estado(603);
            Assert.Equal("02", fila["COD_ESTADO_DOC"]);
            Assert.Equal("104", fila["COD_ESTADO_SUNAT"]);
            Assert.Equal("2800", fila["COD_RPTA_ENVIO_SUNAT"]);
            Assert.Contains("tipo de documento de identidad del receptor", fila["TXT_RESP"].ToString());
            Assert.True(File.Exists(Path.Combine(Almacen, "20100000001-01-F906-00000001-R.XML")));
        }

        [Fact]
        public void EnvioMasivo_SinServicio_ReintentaHastaElLimiteYLuegoLoDeja()
        {
            Documento(604, "01", "F806");
            // Parameter 001 holds the send endpoint; pointing it where no service answers makes
            // every send fail.
            BaseDatos.Ejecutar("UPDATE tbl_parametros SET TXT_VALOR_PARAMETRO = 'http://127.0.0.1:9/sunat/billService' WHERE COD_PARAMETRO = '001'");

            // Each failed run returns false, raises FLAG_NUM_INT by one and leaves COD_ESTADO_DOC
            // at 01; after the third run COD_ESTADO_SUNAT becomes 104.
            for (int intento = 1; intento <= 3; intento++)
            {
                Assert.False(new Cls_Servicio_Envio_BL().EnvioMasivo("1"));
                Assert.Equal(intento, Estado(604)["FLAG_NUM_INT"]);
                Assert.Equal("01", Estado(604)["COD_ESTADO_DOC"]);
            }
            Assert.Equal("104", Estado(604)["COD_ESTADO_SUNAT"]);

            // With the endpoint restored, a document already at 3 attempts is not sent again: the
            // count stays 3 and no response file appears.
            BaseDatos.Ejecutar("UPDATE tbl_parametros SET TXT_VALOR_PARAMETRO = 'http://127.0.0.1:5080/sunat/billService' WHERE COD_PARAMETRO = '001'");
            new Cls_Servicio_Envio_BL().EnvioMasivo("1");
            Assert.Equal(3, Estado(604)["FLAG_NUM_INT"]);
            Assert.False(File.Exists(Path.Combine(Almacen, "20100000001-01-F806-00000001-R.XML")));
        }

        [Fact]
        public void EnvioMasivo_ConElMismoXml_ReenviaElXmlGuardado()
        {
            Documento(605, "01", "F706");
            BaseDatos.Ejecutar("UPDATE tbl_parametros SET TXT_VALOR_PARAMETRO = 'http://127.0.0.1:9/sunat/billService' WHERE COD_PARAMETRO = '001'");
            // A first failing run still leaves the generated XML on disk, and its bytes are kept
            // for comparison.
            new Cls_Servicio_Envio_BL().EnvioMasivo("1");
            string xml = Path.Combine(Almacen, "20100000001-01-F706-00000001.XML");
            byte[] guardado = File.ReadAllBytes(xml);

            // The setting is written to the test config file, so the finally block must restore
            // it, or later tests would also reuse stored XML.
            string anterior = CambiarAjuste("usar_el_mismo_xml_envio", "si");
            try
            {
                Assert.False(new Cls_Servicio_Envio_BL().EnvioMasivo("1"));
                // Changing the receiver name after the XML exists would show up in a regenerated
                // file as different bytes.
                BaseDatos.Ejecutar("UPDATE tbl_parametros SET TXT_VALOR_PARAMETRO = 'http://127.0.0.1:5080/sunat/billService' WHERE COD_PARAMETRO = '001';"
                    + "UPDATE tbl_cpe_cabecera SET NOM_RZN_SOC_RECP = 'OTRO NOMBRE' WHERE NUM_CPE = 605");
                // The third attempt succeeds, so a send is still made while the count before the
                // attempt is below 3.
                Assert.True(new Cls_Servicio_Envio_BL().EnvioMasivo("1"));
            }
            finally
            {
                CambiarAjuste("usar_el_mismo_xml_envio", anterior);
            }

            Assert.Equal("101", Estado(605)["COD_ESTADO_SUNAT"]);
            Assert.Equal(3, Estado(605)["FLAG_NUM_INT"]);
            // Identical bytes show that the stored XML was sent, not one rebuilt from the updated
            // row.
            Assert.Equal(guardado, File.ReadAllBytes(xml));
            Assert.True(File.Exists(Path.Combine(Almacen, "20100000001-01-F706-00000001-R.XML")));
        }

        private static DataRow Envio(int numCpe)
        {
            // IFNULL turns a missing ticket into an empty string, which the tests compare against.
            return new ClsConexionMysql().EjecutarConsulta($"SELECT COD_ESTADO_DOC, COD_ESTADO_SUNAT, COD_RPTA_ENVIO_SUNAT, TXT_RESP, FLAG_NUM_INT, FLAG_CORREO, IFNULL(TICKET_ID_RECEP_SUNAT, '') AS TICKET, "
                + $"TXT_CORRELATIVO_RESUMEN, TXT_CORRELATIVO_BAJA FROM tbl_cpe_cabecera WHERE NUM_CPE = {numCpe}").Rows[0];
        }

        /// <summary>Factura de serie F aceptada con la baja pedida hoy, tras intentos envios.</summary>
        private static void FacturaConBaja(int numCpe, string serie, int intentos)
        {
            Documento(numCpe, "01", serie);
            // Marks the row with 02 and 101, the given attempt count, mail flag 1 and baja data
            // dated now; the cancellation flow picks up rows in this state.
            BaseDatos.Ejecutar($"UPDATE tbl_cpe_cabecera SET COD_ESTADO_DOC = '02', COD_ESTADO_SUNAT = '101', FLAG_NUM_INT = {intentos}, FLAG_CORREO = '1', "
                + $"COD_IDEN_CB = 'CB', FEC_GENER_BAJA = NOW(), TXT_DESCR_MOTIVO_BAJA = 'Error en el receptor' WHERE NUM_CPE = {numCpe}");
        }

        private static XDocument Guardado(string nombre)
        {
            // Loads a stored file by the part of its name that follows the issuer number.
            return XDocument.Load(Path.Combine(Almacen, $"20100000001-{nombre}.XML"));
        }

        [Fact]
        public void EnvioMasivo_Resumen_BoletaYNotaDelDia_UnResumenConTicketQueLuegoLasAcepta()
        {
            // A boleta and a note with receiver id type '1', both issued today, which end up in
            // one daily summary.
            Documento(701, "03", "B007", tipoNifRecp: "1");
            Documento(702, "07", "BN07", tipoNifRecp: "1", referencia: "'B007', '00000001', '03', '01'");

            // The summary call sends both documents together and records one shared ticket.
            Assert.True(new Cls_Servicio_Envio_BL().EnvioMasivo_Resumen_Sunat_BL("1"));

            string ticket = Envio(701)["TICKET"].ToString();
            Assert.NotEqual("", ticket);
            foreach (int numCpe in new[] { 701, 702 })
            {
                Assert.Equal(ticket, Envio(numCpe)["TICKET"]);
                // Both rows get the same summary correlative, numbered 1 for today, and stay at
                // COD_ESTADO_DOC 01 until the ticket is queried.
                Assert.Equal($"RC-{Dia}-1", Envio(numCpe)["TXT_CORRELATIVO_RESUMEN"]);
                Assert.Equal("01", Envio(numCpe)["COD_ESTADO_DOC"]);
                Assert.Equal(1, Envio(numCpe)["FLAG_NUM_INT"]);
            }
            XDocument resumen = Guardado($"RC-{Dia}-1");
            // The summary has one line per document, in this order, each identified by
            // series-correlative.
            Assert.Equal(new[] { "B007-00000001", "BN07-00000001" }, resumen.Root.Elements().Where(e => e.Name.LocalName == "SummaryDocumentsLine")
                .Select(e => e.Elements().First(h => h.Name.LocalName == "ID").Value));

            // The ticket query is static and needs only the client code; it moves both rows to 02,
            // 101 and code 0 and stores the summary response file.
            Assert.True(Cls_Servicio_Envio_BL.ConsultarTicket_Servicio_BL("1"));

            foreach (int numCpe in new[] { 701, 702 })
            {
                Assert.Equal("02", Envio(numCpe)["COD_ESTADO_DOC"]);
                Assert.Equal("101", Envio(numCpe)["COD_ESTADO_SUNAT"]);
                Assert.Equal("0", Envio(numCpe)["COD_RPTA_ENVIO_SUNAT"]);
            }
            Assert.True(File.Exists(Path.Combine(Almacen, $"20100000001-RC-{Dia}-1-R.XML")));
        }

        [Fact]
        public void EnvioMasivo_Resumen_PrimerDocumentoEnElLimite_QuedaEn104SinEnviarse()
        {
            Documento(703, "03", "B907", tipoNifRecp: "1");
            // The attempt count is already at the limit of 3 before any send.
            BaseDatos.Ejecutar("UPDATE tbl_cpe_cabecera SET FLAG_NUM_INT = 3 WHERE NUM_CPE = 703");

            // With its only document at the limit, the summary call returns false, marks the
            // document 104, records no ticket, keeps the count at 3 and writes no summary file.
            Assert.False(new Cls_Servicio_Envio_BL().EnvioMasivo_Resumen_Sunat_BL("1"));

            Assert.Equal("01", Envio(703)["COD_ESTADO_DOC"]);
            Assert.Equal("104", Envio(703)["COD_ESTADO_SUNAT"]);
            Assert.Equal("", Envio(703)["TICKET"]);
            Assert.Equal(3, Envio(703)["FLAG_NUM_INT"]);
            // This check relies on the constructor having deleted today's RC files.
            Assert.Empty(Directory.GetFiles(Almacen, $"20100000001-RC-{Dia}-*"));
        }

        [Fact]
        public void EnvioMasivo_Comunicacion_Baja_FacturaAnulada_ComunicacionConTicketQueLuegoLaDaDeBaja()
        {
            FacturaConBaja(711, "F017", 1);

            // Sending the communication records a ticket and a correlative but leaves
            // COD_ESTADO_SUNAT at 101 until the ticket is queried.
            Assert.True(new Cls_Servicio_Envio_BL().EnvioMasivo_Comunicacion_Baja_Sunat_BL("1"));

            Assert.NotEqual("", Envio(711)["TICKET"]);
            Assert.Equal($"RA-{Dia}-1", Envio(711)["TXT_CORRELATIVO_BAJA"]);
            Assert.Equal("101", Envio(711)["COD_ESTADO_SUNAT"]);
            // The void reason in the XML is taken from TXT_DESCR_MOTIVO_BAJA.
            Assert.Contains(Guardado($"RA-{Dia}-1").Descendants(), e => e.Name.LocalName == "VoidReasonDescription" && e.Value == "Error en el receptor");

            // Querying the ticket moves the row to 105 with code 0, resets FLAG_CORREO from 1 to 0
            // and stores the response file.
            Assert.True(Cls_Servicio_Envio_BL.ConsultarTicket_Servicio_Baja_BL("1"));

            DataRow fila = Envio(711);
            Assert.Equal("02", fila["COD_ESTADO_DOC"]);
            Assert.Equal("105", fila["COD_ESTADO_SUNAT"]);
            Assert.Equal("0", fila["COD_RPTA_ENVIO_SUNAT"]);
            Assert.Equal("0", fila["FLAG_CORREO"]);
            Assert.True(File.Exists(Path.Combine(Almacen, $"20100000001-RA-{Dia}-1-R.XML")));
        }

        [Fact]
        public void EnvioMasivo_Comunicacion_Baja_DocumentoEnElLimite_RechazadoYFueraDeLaComunicacion()
        {
            // Document 721 is already at 3 attempts and document 722 at 1.
            FacturaConBaja(721, "F027", 3);
            FacturaConBaja(722, "F028", 1);

            // The call still returns true when one document is turned away at the limit.
            Assert.True(new Cls_Servicio_Envio_BL().EnvioMasivo_Comunicacion_Baja_Sunat_BL("1"));

            DataRow rechazada = Envio(721);
            Assert.Equal("104", rechazada["COD_ESTADO_SUNAT"]);
            Assert.Contains("limite de intentos", rechazada["TXT_RESP"].ToString());
            Assert.Equal("", rechazada["TICKET"]);
            Assert.NotEqual("", Envio(722)["TICKET"]);
            // Only F028 appears in the communication, so the refused document is left out of the
            // XML as well as getting no ticket.
            Assert.Equal(new[] { "F028" }, Guardado($"RA-{Dia}-1").Descendants().Where(e => e.Name.LocalName == "DocumentSerialID").Select(e => e.Value));
        }

        [Fact]
        public void EnvioMasivo_ResumenYBaja_SinCertificado_DevuelvenFalse()
        {
            Documento(704, "03", "B917", tipoNifRecp: "1");
            FacturaConBaja(723, "F037", 1);
            // Parameter 015 names the certificate file; pointing it at a missing file makes both
            // summary and cancellation sends return false.
            BaseDatos.Ejecutar("UPDATE tbl_parametros SET TXT_VALOR_PARAMETRO = 'no-existe.pfx' WHERE COD_PARAMETRO = '015'");

            Assert.False(new Cls_Servicio_Envio_BL().EnvioMasivo_Resumen_Sunat_BL("1"));
            Assert.False(new Cls_Servicio_Envio_BL().EnvioMasivo_Comunicacion_Baja_Sunat_BL("1"));
        }

        /// <summary>Comprobante de retencion emitido hace dias, con dos facturas relacionadas; sin sus archivos.</summary>
        private static string Retencion(int numCpe, string automatico, int dias)
        {
            // Issue date moved back by dias, used for the header and for every related-document
            // date.
            string fecha = DateTime.Today.AddDays(-dias).ToString("yyyy-MM-dd");
            // Totals follow the two lines: 3 + 6 = 9 retained and 97 + 194 = 291 paid, where 3 and
            // 6 are 3 percent of 100 and 200.
            BaseDatos.Ejecutar($@"INSERT INTO tbl_cpe_cabecera_ret (NUM_CPE, COD_MND, COD_CLIENTE_EMIS, TXT_SERIE, TXT_CORRELATIVO, NUM_IDEN_PROV, COD_TIP_NIF_PROV,
  NOM_RZN_SOC_PROV, COD_UBI_PROV, TXT_DMCL_FISC_PROV, TXT_COD_PAIS_PROV, TXT_TASA, TXT_PERCENT_TASA, FLAG_ENVIO_AUTOMATICO, MNT_TOT_RETENIDO, MNT_TOT_PAGADO, FEC_EMIS)
VALUES ({numCpe}, 'PEN', '1', 'R008', '00000001', '20600000002', '6', 'PROVEEDOR S.A.', '150101', 'AV. LIMA 1', 'PE', '01', '3.00', '{automatico}', 9, 291, '{fecha}');
INSERT INTO tbl_cpe_det_ret (NUM_CPE, NUM_LIN_ITEM, COD_CLIENTE_EMIS, COD_TIP_CPE, TXT_SERIE_REL, TXT_CORRELATIVO_REL, FEC_EMIS_REL, COD_MND, MNT_TOTAL_REL,
  TIPO_CAMBIO, FEC_TIPO_CAMBIO, MNT_SIN_RETENCION, NUM_PAGO, FECHA_PAGO, MNT_RETENIDO, MNT_TOT_NETO_PAGADO, FEC_RETENCION) VALUES
({numCpe}, 1, '1', '01', 'F108', '00000010', '{fecha}', 'PEN', 100, 1, '{fecha}', 100, '1', '{fecha}', 3, 97, '{fecha}'),
({numCpe}, 2, '1', '01', 'F108', '00000011', '{fecha}', 'PEN', 200, 1, '{fecha}', 200, '1', '{fecha}', 6, 194, '{fecha}');");
            // Files go in the folder of the issue day, not today's, so the path is built from the
            // shifted date.
            string carpeta = Path.Combine("/var/tmp/talletia/documentos/20100000001", DateTime.Today.AddDays(-dias).ToString("yyyy/M/d"));
            Directory.CreateDirectory(carpeta);
            foreach (string sufijo in new[] { ".XML", "-R.XML" })
                File.Delete(Path.Combine(carpeta, "20100000001-20-R008-00000001" + sufijo));
            // Returned without an extension so that callers can add .XML or -R.XML.
            return Path.Combine(carpeta, "20100000001-20-R008-00000001");
        }

        private static DataRow EstadoEn(string tabla, int numCpe)
        {
            // The table name is a parameter so that the same query serves retention and guide
            // headers.
            return new ClsConexionMysql().EjecutarConsulta($"SELECT COD_ESTADO_DOC, COD_ESTADO_SUNAT, COD_RPTA_ENVIO_SUNAT, FLAG_NUM_INT, FECHA_ENVIO_SUNAT FROM {tabla} WHERE NUM_CPE = {numCpe}").Rows[0];
        }

        [Fact]
        public void EnvioMasivo_Ret_RetencionConDosDocumentos_AceptadaConXmlYCdr()
        {
            // Automatic-send flag '1' and issued today, so the retention is sent at once.
            string archivo = Retencion(801, "1", 0);

            Assert.True(new Cls_Servicio_Envio_BL().EnvioMasivo_Ret_Sunat_BL("1"));

            DataRow fila = EstadoEn("tbl_cpe_cabecera_ret", 801);
            Assert.Equal("02", fila["COD_ESTADO_DOC"]);
            Assert.Equal("101", fila["COD_ESTADO_SUNAT"]);
            Assert.Equal("0", fila["COD_RPTA_ENVIO_SUNAT"]);
            Assert.Equal(1, fila["FLAG_NUM_INT"]);
            XDocument retencion = XDocument.Load(archivo + ".XML");
            // The first child of each reference element holds series-correlative, in line order.
            Assert.Equal(new[] { "F108-00000010", "F108-00000011" }, retencion.Root.Elements().Where(e => e.Name.LocalName == "SUNATRetentionDocumentReference")
                .Select(e => e.Elements().First().Value));
            Assert.Contains(XDocument.Load(archivo + "-R.XML").Descendants(), e => e.Name.LocalName == "ReferenceID" && e.Value == "R008-00000001");
        }

        [Fact]
        public void EnvioMasivo_Ret_SinEnvioAutomatico_EsperaLosDiasDe035()
        {
            // Parameter 035 sets how many days a retention without automatic send waits; here it
            // is 2.
            BaseDatos.Ejecutar("UPDATE tbl_parametros SET TXT_VALOR_PARAMETRO = '2' WHERE COD_PARAMETRO = '035'");
            // One day old with automatic send '0': the call returns true but leaves the status
            // empty and the count at 0.
            Retencion(802, "0", 1);

            Assert.True(new Cls_Servicio_Envio_BL().EnvioMasivo_Ret_Sunat_BL("1"));
            Assert.Equal("", EstadoEn("tbl_cpe_cabecera_ret", 802)["COD_ESTADO_SUNAT"]);
            Assert.Equal(0, EstadoEn("tbl_cpe_cabecera_ret", 802)["FLAG_NUM_INT"]);

            // Clears both tables so the same key can be seeded again with an older date.
            BaseDatos.Ejecutar("DELETE FROM tbl_cpe_cabecera_ret; DELETE FROM tbl_cpe_det_ret;");
            // At two days old the wait of 2 is met, so the retention is sent, ends at 101 and gets
            // a response file.
            string archivo = Retencion(802, "0", 2);
            Assert.True(new Cls_Servicio_Envio_BL().EnvioMasivo_Ret_Sunat_BL("1"));
            Assert.Equal("101", EstadoEn("tbl_cpe_cabecera_ret", 802)["COD_ESTADO_SUNAT"]);
            Assert.True(File.Exists(archivo + "-R.XML"));
        }

        [Fact]
        public void EnvioMasivoGuiaRemision_GuiaConDosLineas_AceptadaConXmlYCdr()
        {
            // Guide of type 09 with two lines, a weight of 25.5 and transfer starting today; it is
            // seeded directly because Documento writes only invoice tables.
            BaseDatos.Ejecutar($@"INSERT INTO tbl_cpe_cabecera_guia_remision (NUM_CPE, COD_TIP_CPE, COD_CLIENTE_EMIS, TXT_SERIE, TXT_CORRELATIVO, NUM_RUC_REM, NOM_RZN_SOC_REM,
  COD_TIP_NIF_REM, NUM_RUC_DEST, NOM_RZN_SOC_DEST, COD_TIP_NIF_DEST, FEC_EMIS, HORA_EMIS, COD_UBI_PARTIDA, TXT_DOMICILIO_PARTIDA, COD_UBI_LLEGADA, TXT_DOMICILIO_LLEGADA,
  TRANS_FEC_INI, TRANS_COD_TIP_MODALIDAD, COD_UNID_PESO_BRUTO, MNT_TOT_PESO_BRUTO, COD_MOT_TRASALADO, TXT_DESC_MOTIV_TRAS, TRANS_TXT_PLACA)
VALUES (811, '09', '1', 'T008', '00000001', '20100000001', 'EMPRESA LOCAL S.A.C.', '6', '20600000002', 'CLIENTE S.A.', '6', '{Hoy}', '10:00:00', '150101',
  'AV. PRINCIPAL 123', '150102', 'AV. DESTINO 9', '{Hoy}', '02', 'KGM', 25.5, '01', 'Venta', 'ABC123');
INSERT INTO tbl_cpe_det_guia_remision (NUM_CPE, COD_CLIENTE_EMIS, NUM_LIN_ITEM, COD_ITEM, COD_UNID_ITEM, TXT_DESCR_ITEM, CANT_UNID_ITEM) VALUES
(811, '1', 1, 'A1', 'NIU', 'Producto A', 2), (811, '1', 2, 'B1', 'NIU', 'Producto B', 1);");
            string archivo = Path.Combine(Almacen, "20100000001-09-T008-00000001");
            // Removes an old response file so that the existence check below reflects this send.
            File.Delete(archivo + "-R.XML");

            Assert.True(new Cls_Servicio_Envio_BL().EnvioMasivoGuiaRemision_Sunat_BL("1"));

            DataRow fila = EstadoEn("tbl_cpe_cabecera_guia_remision", 811);
            Assert.Equal("02", fila["COD_ESTADO_DOC"]);
            Assert.Equal("101", fila["COD_ESTADO_SUNAT"]);
            Assert.False(fila["FECHA_ENVIO_SUNAT"] is DBNull);
            // One DespatchLine per detail row.
            Assert.Equal(2, XDocument.Load(archivo + ".XML").Root.Elements().Count(e => e.Name.LocalName == "DespatchLine"));
            Assert.True(File.Exists(archivo + "-R.XML"));
        }

        /// <summary>Cambia un ajuste en la configuracion de la prueba y devuelve el valor anterior.</summary>
        private static string CambiarAjuste(string clave, string valor)
        {
            // Opens the config file of the running test host, the same file that
            // ConfigurationManager.AppSettings reads.
            Configuration configuracion = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            // The key must already exist; its old value is returned so that callers can restore
            // it.
            string anterior = configuracion.AppSettings.Settings[clave].Value;
            configuracion.AppSettings.Settings[clave].Value = valor;
            configuracion.Save();
            // Save alone does not update the cached appSettings section; RefreshSection makes the
            // next read see the new value.
            ConfigurationManager.RefreshSection("appSettings");
            return anterior;
        }
    }
}
