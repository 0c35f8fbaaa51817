/*
 * Checks ClsUsuario_BL login and client lookups against the 'admin' user that the reset database
 * provides.
 */
using System.Data;
using Xunit;

namespace TALLETIA.Tests
{
    public class ClsUsuario_BLTests
    {
        public ClsUsuario_BLTests()
        {
            BaseDatos.Reiniciar();
        }

        [Fact]
        public void ObtenerUsuarioBL_ClaveCorrectaEIncorrecta()
        {
            ClsUsuario_BL usuario = new ClsUsuario_BL();

            // Comparison is exact: a different case, a trailing space or an unknown user all fail.
            Assert.True(usuario.ObtenerUsuarioBL("admin", "admin"));
            Assert.False(usuario.ObtenerUsuarioBL("admin", "otra"));
            Assert.False(usuario.ObtenerUsuarioBL("admin", "ADMIN"));
            Assert.False(usuario.ObtenerUsuarioBL("admin", "admin "));
            Assert.False(usuario.ObtenerUsuarioBL("nadie", "admin"));
        }

        [Fact]
        public void ValidarUsuario_EnvioCpes_BL_SoloConElCodigoDeSuCliente()
        {
            ClsUsuario_BL usuario = new ClsUsuario_BL();

            Assert.True(usuario.ValidarUsuario_EnvioCpes_BL(1, "admin", "admin"));
            // The same valid credentials fail for client 2, so the check also ties the user to its
            // client code.
            Assert.False(usuario.ValidarUsuario_EnvioCpes_BL(2, "admin", "admin"));
        }

        [Fact]
        public void ValidarUsuario_ActualizarResp_BL_TrueSoloConCredencialesValidas()
        {
            ClsUsuario_BL usuario = new ClsUsuario_BL();

            Assert.True(usuario.ValidarUsuario_ActualizarResp_BL("admin", "admin"));
            Assert.False(usuario.ValidarUsuario_ActualizarResp_BL("admin", "otra"));
        }

        [Fact]
        public void Consulta_Usuario_ClienteBL_DevuelveElClienteDelUsuario()
        {
            DataTable datos = new DataTable();

            // The lookup returns exactly one row, holding the issuer RUC of client 1.
            Assert.True(new ClsUsuario_BL().Consulta_Usuario_ClienteBL(ref datos, "admin", "admin"));

            Assert.Equal(1, datos.Rows.Count);
            Assert.Equal("20100000001", datos.Rows[0]["NUM_RUC_EMIS"].ToString());
        }
    }
}
