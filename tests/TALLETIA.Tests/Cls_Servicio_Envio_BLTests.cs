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
        private static readonly string Hoy = DateTime.Today.ToString("yyyy-MM-dd");
        private static readonly string Almacen = Path.Combine("/var/tmp/talletia/documentos/20100000001", DateTime.Today.Year.ToString(),
            DateTime.Today.Month.ToString(), DateTime.Today.Day.ToString());

        public Cls_Servicio_Envio_BLTests()
        {
            BaseDatos.Reiniciar();
            Certificado.Asegurar();
        }

        /// <summary>Cabecera del portal pendiente (con dos lineas) del cliente local.</summary>
        internal static void Documento(int numCpe, string tipo, string serie, string tipoNifRecp = "6", string referencia = "NULL, NULL, NULL, NULL")
        {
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
            foreach (string sufijo in new[] { ".XML", "-R.XML" })
                File.Delete(Path.Combine(Almacen, $"20100000001-{tipo}-{serie}-00000001{sufijo}"));
        }

        internal static DataRow Estado(int numCpe)
        {
            return new ClsConexionMysql().EjecutarConsulta($"SELECT COD_ESTADO_DOC, COD_ESTADO_SUNAT, COD_RPTA_ENVIO_SUNAT, TXT_RESP, FLAG_NUM_INT, FECHA_RECP_SUNAT FROM tbl_cpe_cabecera WHERE NUM_CPE = {numCpe}").Rows[0];
        }

        [Fact]
        public void EnvioMasivo_FacturaYNotaDeCredito_QuedanAceptadasConXmlYCdr()
        {
            Documento(601, "01", "F006");
            Documento(602, "07", "FN06", referencia: "'F006', '00000001', '01', '01'");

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
                Assert.Contains(cdr.Descendants(), e => e.Name.LocalName == "ReferenceID" && nombre.EndsWith(e.Value));
            }
            XDocument factura = XDocument.Load(Path.Combine(Almacen, "20100000001-01-F006-00000001.XML"));
            Assert.Equal(2, factura.Root.Elements().Count(e => e.Name.LocalName == "InvoiceLine"));
            Assert.Contains(factura.Root.Elements(), e => e.Name.LocalName == "Note" && e.Value == "CIENTO DIECIOCHO CON 00/100 SOLES");
            Assert.Equal("CreditNote", XDocument.Load(Path.Combine(Almacen, "20100000001-07-FN06-00000001.XML")).Root.Name.LocalName);
            Assert.True(File.Exists("/var/tmp/talletia/firmado/20100000001-01-F006-00000001.XML"));
        }

        [Fact]
        public void EnvioMasivo_DocumentoRechazado_QuedaEn104ConSuMotivo()
        {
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
            BaseDatos.Ejecutar("UPDATE tbl_parametros SET TXT_VALOR_PARAMETRO = 'http://127.0.0.1:9/sunat/billService' WHERE COD_PARAMETRO = '001'");

            for (int intento = 1; intento <= 3; intento++)
            {
                Assert.False(new Cls_Servicio_Envio_BL().EnvioMasivo("1"));
                Assert.Equal(intento, Estado(604)["FLAG_NUM_INT"]);
                Assert.Equal("01", Estado(604)["COD_ESTADO_DOC"]);
            }
            Assert.Equal("104", Estado(604)["COD_ESTADO_SUNAT"]);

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
            new Cls_Servicio_Envio_BL().EnvioMasivo("1");
            string xml = Path.Combine(Almacen, "20100000001-01-F706-00000001.XML");
            byte[] guardado = File.ReadAllBytes(xml);
            BaseDatos.Ejecutar("UPDATE tbl_parametros SET TXT_VALOR_PARAMETRO = 'http://127.0.0.1:5080/sunat/billService' WHERE COD_PARAMETRO = '001';"
                + "UPDATE tbl_cpe_cabecera SET NOM_RZN_SOC_RECP = 'OTRO NOMBRE' WHERE NUM_CPE = 605");

            string anterior = CambiarAjuste("usar_el_mismo_xml_envio", "si");
            try
            {
                Assert.True(new Cls_Servicio_Envio_BL().EnvioMasivo("1"));
            }
            finally
            {
                CambiarAjuste("usar_el_mismo_xml_envio", anterior);
            }

            Assert.Equal("101", Estado(605)["COD_ESTADO_SUNAT"]);
            Assert.Equal(2, Estado(605)["FLAG_NUM_INT"]);
            Assert.Equal(guardado, File.ReadAllBytes(xml));
            Assert.True(File.Exists(Path.Combine(Almacen, "20100000001-01-F706-00000001-R.XML")));
        }

        /// <summary>Cambia un ajuste en la configuracion de la prueba y devuelve el valor anterior.</summary>
        private static string CambiarAjuste(string clave, string valor)
        {
            Configuration configuracion = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            string anterior = configuracion.AppSettings.Settings[clave].Value;
            configuracion.AppSettings.Settings[clave].Value = valor;
            configuracion.Save();
            ConfigurationManager.RefreshSection("appSettings");
            return anterior;
        }
    }
}
