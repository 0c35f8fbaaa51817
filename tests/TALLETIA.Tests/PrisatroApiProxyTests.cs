using GARTALIO.BL;
using System.Collections.Generic;
using Xunit;

namespace TALLETIA.Tests
{
    /// <summary>
    /// sendBillService contra el stand-in de /billservice (puerto de prisatro_api en App.config).
    /// </summary>
    public class PrisatroApiProxyTests
    {
        [Fact]
        public void SendBillService_Aceptado_DevuelveTrueConLaRespuesta_Rechazado_False()
        {
            var solicitud = new Dictionary<string, object> { { "fileName", "20100000001-01-F001-00000001" } };

            Assert.True(PrisatroApiProxy.sendBillService("MODDATOS:moddatos", solicitud, out IDictionary<string, object> respuesta));
            Assert.Equal(true, respuesta["Resultado"]);
            Assert.Equal("Recibido: fileName=20100000001-01-F001-00000001", respuesta["Mensaje"]);

            Assert.False(PrisatroApiProxy.sendBillService("MODDATOS:otra", solicitud, out respuesta));
            Assert.Null(respuesta);
        }
    }
}
