/*
 * Checks that ClsMenu_BL.MenuBL builds the HTML menu of user 'consulta' from tbl_usuario_opcion.
 * Options 1 and 2 become nav-header items, and only the granted children 11, 12 and 21 appear
 * under them, in that order. The expected string is compared exactly, including spacing such as
 * '</a >' and '<li >', so any markup change breaks it.
 */
using Xunit;

namespace TALLETIA.Tests
{
    public class ClsMenu_BLTests
    {
        public ClsMenu_BLTests()
        {
            BaseDatos.Reiniciar();
        }

        [Fact]
        public void MenuBL_DosOpcionesConSoloLasSubopcionesDelUsuario()
        {
            BaseDatos.Ejecutar("INSERT INTO tbl_usuario VALUES ('consulta', 'c1', 1);" +
                "INSERT INTO tbl_usuario_opcion VALUES ('consulta', 1), ('consulta', 11), ('consulta', 12), ('consulta', 2), ('consulta', 21);");

            string menu = new ClsMenu_BL().MenuBL("consulta");

            Assert.Equal(
                "<li class='nav-header'> <div class='link'><i class='fa fa-lg fa-globe'></i>Consultas<i class='fa fa-chevron-down'></i></div> <ul class='submenu'>" +
                "<li ><a href = 'ConsultaComprobantes.aspx' > Comprobantes</a ></li ><li ><a href = 'ConsultaResumenes.aspx' > Resumenes y bajas</a ></li ></ul></li>" +
                "<li class='nav-header'> <div class='link'><i class='fa fa-lg fa-globe'></i>Mantenimiento<i class='fa fa-chevron-down'></i></div> <ul class='submenu'>" +
                "<li ><a href = 'MantenimientoClientes.aspx' > Clientes</a ></li ></ul></li>", menu);
        }
    }
}
