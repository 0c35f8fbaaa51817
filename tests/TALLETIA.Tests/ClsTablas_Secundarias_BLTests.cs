/*
 * Checks correlativo numbering and the path lookups by code in the secondary tables of the reset
 * database.
 */
using GARTALIO_DA;
using System.Data;
using Xunit;

namespace TALLETIA.Tests
{
    public class ClsTablas_Secundarias_BLTests
    {
        public ClsTablas_Secundarias_BLTests()
        {
            BaseDatos.Reiniciar();
        }

        [Fact]
        public void ObtenerUltimoCorrelativoBL_SiguienteOPrimero()
        {
            BaseDatos.Ejecutar("INSERT INTO tbl_correlativo VALUES (1, '01', 'F301', '00000041');");

            // The next number keeps eight digits with leading zeros, so 00000041 becomes 00000042.
            // A series or client with no row starts at 00000001.
            Assert.Equal("00000042", ClsTablas_Secundarias_BL.ObtenerUltimoCorrelativoBL("01", "F301", "1"));
            Assert.Equal("00000001", ClsTablas_Secundarias_BL.ObtenerUltimoCorrelativoBL("01", "F302", "1"));
            Assert.Equal("00000001", ClsTablas_Secundarias_BL.ObtenerUltimoCorrelativoBL("01", "F301", "2"));
        }

        [Fact]
        public void Rutas_DocumentosPlantillasYJson()
        {
            ClsTablasSecundarias_DA rutas = new ClsTablasSecundarias_DA();
            DataTable dt = new DataTable();
            string documentos = "", plantillas = "", ninguna = "";

            Assert.True(rutas.ObtenerRutaXML_PDF_DA(ref dt, ref documentos, "001"));
            Assert.True(rutas.ObtenerRuta(ref dt, ref plantillas, "003"));
            // ObtenerRuta returns false for an unknown code, while ObtenerRutaJson_BL returns an
            // empty string instead.
            Assert.False(rutas.ObtenerRuta(ref dt, ref ninguna, "999"));

            // Both paths end with '/', so callers can append file names directly.
            Assert.Equal("/var/tmp/talletia/documentos/ /var/tmp/talletia/plantillas/", documentos + " " + plantillas);
            Assert.Equal("/var/tmp/talletia/json/", ClsTablas_Secundarias_BL.ObtenerRutaJson_BL("002"));
            Assert.Equal("", ClsTablas_Secundarias_BL.ObtenerRutaJson_BL("999"));
        }
    }
}
