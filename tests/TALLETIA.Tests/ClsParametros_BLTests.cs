/*
 * Checks how ClsParametros_BL fills a FAC_PARAMETROS by reference from a client's parameter rows
 * in the reset database, and which properties each method leaves alone.
 */
using GARTALIO_BE;
using Xunit;

namespace TALLETIA.Tests
{
    public class ClsParametros_BLTests
    {
        public ClsParametros_BLTests()
        {
            BaseDatos.Reiniciar();
        }

        [Fact]
        public void ObtenerParametros_BL_CopiaLasFilasDelCliente()
        {
            FAC_PARAMETROS parametros = new FAC_PARAMETROS();

            Assert.True(new ClsParametros_BL().ObtenerParametros_BL(ref parametros, "1"));

            // Service URLs, port and retry count all come from client 1's rows.
            Assert.Equal("http://127.0.0.1:5080/sunat/billService", parametros.VServiceWS);
            Assert.Equal("2525", parametros.VPuerto);
            Assert.Equal("3", parametros.Vflagnumintentos);
            Assert.Equal("http://127.0.0.1:5080/sunat/despatchService", parametros.WsUrlServiceBillGR);
            Assert.Equal("http://127.0.0.1:5080/sunat/billConsultService", parametros.VServiceCDR);
        }

        [Fact]
        public void ObtenerParametros_INTERMEDIA_BL_DejaLosCodigos037a040()
        {
            // WsUrlServiceBillGR is preset to show that this method leaves it untouched, while it
            // does set VNombreRetencion and leaves VServiceCDR null.
            FAC_PARAMETROS parametros = new FAC_PARAMETROS { WsUrlServiceBillGR = "sin cambio" };

            Assert.True(new ClsParametros_BL().ObtenerParametros_INTERMEDIA_BL(ref parametros, "1"));

            Assert.Equal("Retencion", parametros.VNombreRetencion);
            Assert.Equal("sin cambio", parametros.WsUrlServiceBillGR);
            Assert.Null(parametros.VServiceCDR);
        }

        [Fact]
        public void ObtenerParametros_BL_ClienteDesconocido_DevuelveVacioYTrue()
        {
            FAC_PARAMETROS parametros = new FAC_PARAMETROS();

            // An unknown client still returns true with nothing filled, so a true result alone
            // does not mean parameters were found.
            Assert.True(new ClsParametros_BL().ObtenerParametros_BL(ref parametros, "999"));

            Assert.Null(parametros.VServiceWS);
        }
    }
}
