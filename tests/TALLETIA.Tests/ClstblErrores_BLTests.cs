/*
 * Checks that ObtenerErrores, given a header by ref, writes the description for its
 * COD_RPTA_ENV_SUNAT code into DOC_TRIB_XML_RPTA, and returns true but leaves that field as it was
 * when the code has no match.
 */
using GARTALIO_BE;
using Xunit;

namespace TALLETIA.Tests
{
    public class ClstblErrores_BLTests
    {
        public ClstblErrores_BLTests()
        {
            // Resets the database before each test, since xUnit builds a new instance per test.
            BaseDatos.Reiniciar();
        }

        [Fact]
        public void ObtenerErrores_CopiaLaDescripcionDelCodigo()
        {
            FAC_CABECERA conocido = new FAC_CABECERA { COD_RPTA_ENV_SUNAT = "2335" };
            FAC_CABECERA desconocido = new FAC_CABECERA { COD_RPTA_ENV_SUNAT = "7777", DOC_TRIB_XML_RPTA = "sin cambio" };
            ClstblErrores_BL errores = new ClstblErrores_BL();

            Assert.True(errores.ObtenerErrores(ref conocido));
            Assert.True(errores.ObtenerErrores(ref desconocido));

            Assert.Equal("El documento electronico ingresado ha sido alterado", conocido.DOC_TRIB_XML_RPTA);
            Assert.Equal("sin cambio", desconocido.DOC_TRIB_XML_RPTA);
        }
    }
}
