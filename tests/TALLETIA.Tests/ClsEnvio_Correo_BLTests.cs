/*
 * Exercises the mail-sending business layer against a reset database and a mailbox that is read as
 * plain files. The constructor copies the template files into the fixed template folder and
 * resolves the document store for code "001". It then creates the issuer/year/month/day folder and
 * deletes earlier messages that mention "@nueve.test". Documento inserts an F909 header and writes
 * its three attachment files into that folder. Correos finds delivered messages by substring, Leer
 * appends their decoded base64 parts, and Flag reads FLAG_CORREO back after EnvioCorreo or the
 * alert call has run.
 */
using GARTALIO_DA;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace TALLETIA.Tests
{
    public class ClsEnvio_Correo_BLTests
    {
        /// <summary>
        /// Delivered messages are read straight from this folder's files, and Correos scans every
        /// file in it.
        /// </summary>
        private const string Buzon = "/var/tmp/talletia/buzon/new";
        /// <summary>
        /// Attachment folder: the path returned for code "001", plus the issuer RUC and 2026, 3, 5
        /// (no leading zeros), which match FEC_EMIS '2026-03-05' of the rows Documento inserts.
        /// </summary>
        private readonly string _almacen;

        public ClsEnvio_Correo_BLTests()
        {
            BaseDatos.Reiniciar();
            Directory.CreateDirectory("/var/tmp/talletia/plantillas");
            // Copies with overwrite, so reruns refresh the templates; the path test for code "003"
            // expects this same folder.
            foreach (string archivo in Directory.GetFiles(Path.Combine(BaseDatos.Raiz, "plantillas")))
                File.Copy(archivo, Path.Combine("/var/tmp/talletia/plantillas", Path.GetFileName(archivo)), true);
            DataTable dt = new DataTable();
            string ruta = string.Empty;
            // ObtenerRutaXML_PDF_DA fills ruta by reference; the path test expects
            // "/var/tmp/talletia/documentos/" for this code.
            new ClsTablasSecundarias_DA().ObtenerRutaXML_PDF_DA(ref dt, ref ruta, "001");
            _almacen = Path.Combine(ruta, "20100000001", "2026", "3", "5");
            Directory.CreateDirectory(_almacen);
            // Only messages mentioning "@nueve.test" are removed, so each test starts with none of
            // its own messages while other mailbox files stay.
            foreach (string correo in Correos("@nueve.test"))
                File.Delete(correo);
        }

        private static string[] Correos(string marca)
        {
            return Directory.GetFiles(Buzon).Where(f => File.ReadAllText(f).Contains(marca)).ToArray();
        }

        /// <summary>El mensaje con sus partes base64 decodificadas.</summary>
        private static string Leer(string archivo)
        {
            // Each run of base64-only lines after a blank line is joined without newlines and
            // decoded as UTF-8, then appended to the raw text so assertions can match either form;
            // a matched run that is not valid base64 makes FromBase64String throw FormatException.
            string correo = File.ReadAllText(archivo);
            return correo + string.Concat(Regex.Matches(correo, "\n\n((?:[A-Za-z0-9+/=]+\n)+)")
                .Select(m => Encoding.UTF8.GetString(Convert.FromBase64String(m.Groups[1].Value.Replace("\n", "")))));
        }

        private static string Flag(string correlativo)
        {
            // Rows[0] throws when no F909 row has that correlativo; the tests read '1' after a
            // send and '2' after a rejected address, starting from the '0' Documento writes.
            return new ClsConexionMysql().EjecutarConsulta("SELECT FLAG_CORREO FROM tbl_cpe_cabecera WHERE TXT_SERIE = 'F909' AND TXT_CORRELATIVO = '" + correlativo + "'").Rows[0][0].ToString();
        }

        private void Documento(string correlativo, string estado, string correo)
        {
            // An empty estado stores COD_ESTADO_DOC '01' with an empty COD_ESTADO_SUNAT; any other
            // estado stores '02' and that value. correo may hold several addresses separated by
            // ';'.
            BaseDatos.Ejecutar("INSERT INTO tbl_cpe_cabecera (COD_CLIENTE_EMIS, COD_TIP_CPE, TXT_SERIE, TXT_CORRELATIVO, NUM_IDEN_RECP, NOM_RZN_SOC_RECP, " +
                "MNT_TOT, COD_MND, FEC_EMIS, FEC_RECP_DOC1, TXT_CORREO_ADQUIRIENTE, COD_ESTADO_DOC, COD_ESTADO_SUNAT, FLAG_CORREO) VALUES (1, '01', 'F909', '" + correlativo +
                "', '20600000009', 'COMPRADOR S.A.', 118.00, 'USD', '2026-03-05', NOW(), '" + correo + "', '" + (estado == "" ? "01" : "02") + "', '" + estado + "', '0');");
            // Placeholder files named issuer-type-series-correlativo, e.g.
            // 20100000001-01-F909-1.PDF, which the send test expects as attachment names.
            foreach (string extension in new[] { ".XML", "-R.XML", ".PDF" })
                File.WriteAllText(Path.Combine(_almacen, "20100000001-01-F909-" + correlativo + extension), "<x/>");
        }

        [Fact]
        public void EnvioCorreo_EnviaLosAceptadosConSusAdjuntosYLosMarcaEnviados()
        {
            Documento("1", "101", "uno@nueve.test");
            Documento("2", "101", "dos@nueve.test;copia@nueve.test");
            DataTable pendientes = new DataTable();
            // Both accepted rows count as pending, and the address lookup by receiver RUC returns
            // one row per inserted document.
            Assert.True(ClsConsultas_BL.ConsultaCantidadCorreosPendientes_BL(ref pendientes));
            DataTable direcciones = new DataTable();
            Assert.True(new ClsConsultaMysql_BL().ObtieneCorreoCliente_BL(ref direcciones, "20600000009"));
            Assert.Equal(2, direcciones.Rows.Count);

            // One call with "1" must send both pending documents.
            Assert.True(ClsEnvio_Correo_BL.EnvioCorreo("1"));

            foreach (string correlativo in new[] { "1", "2" })
            {
                string correo = Leer(Assert.Single(Correos(correlativo == "1" ? "uno@nueve.test" : "dos@nueve.test")));
                foreach (string extension in new[] { ".XML", "-R.XML", ".PDF" })
                    Assert.Contains("name=20100000001-01-F909-" + correlativo + extension, correo);
                Assert.Contains("FACTURA ELECTRONICA</p>", correo);
                Assert.Contains(">F909-" + correlativo + "<", correo);
                // The USD total appears as '$' followed by 118.00 in the span with id monto.
                Assert.Contains(">$</span> <span id=\"monto\">118.00<", correo);
                Assert.Contains("Content-ID: <img>", correo);
                Assert.Equal("1", Flag(correlativo));
            }
            // With both flags at '1' nothing is pending, and the count call then returns false.
            Assert.False(ClsConsultas_BL.ConsultaCantidadCorreosPendientes_BL(ref pendientes));
        }
    
        [Fact]
        public void EnvioCorreo_DireccionMala_MarcaFallidoYSigueConElSiguiente()
        {
            // An address that is not valid must not stop the run: document 3 ends flagged '2', and
            // document 4 with estado '105' is still sent.
            Documento("3", "101", "no es un correo");
            Documento("4", "105", "cuatro@nueve.test");

            Assert.True(ClsEnvio_Correo_BL.EnvioCorreo("1"));

            Assert.Equal("2", Flag("3"));
            Assert.Equal("1", Flag("4"));
            Assert.Contains("dado de baja", Leer(Assert.Single(Correos("cuatro@nueve.test"))));
        }

        [Fact]
        public void ObtenerCantidadDeDocumentosEnProceso_AvisaSoloPasadasLasHoras()
        {
            Documento("5", "", "cinco@nueve.test");
            // The UPDATE has no WHERE clause, so it moves FEC_RECP_DOC1 back on every row.
            BaseDatos.Ejecutar("UPDATE tbl_cpe_cabecera SET FEC_RECP_DOC1 = NOW() - INTERVAL 1 HOUR;");

            Assert.True(Cls_Consulta_BD_Notificaciones_BL.ObtenerCantidadDeDocumentosEnProceso("2", "alerta@nueve.test", "2"));
            // With the same arguments, one hour of waiting sends no alert, while three hours sends
            // one message counting the single document.
            Assert.Empty(Correos("alerta@nueve.test"));

            BaseDatos.Ejecutar("UPDATE tbl_cpe_cabecera SET FEC_RECP_DOC1 = NOW() - INTERVAL 3 HOUR;");
            Assert.True(Cls_Consulta_BD_Notificaciones_BL.ObtenerCantidadDeDocumentosEnProceso("2", "alerta@nueve.test", "2"));
            Assert.Contains("total de 1 registros", File.ReadAllText(Assert.Single(Correos("alerta@nueve.test"))));
        }
    }
}
