/*
 * Checks a user and password against tbl_usuario and reads the client tied to the user. Three
 * checks reuse one COUNT query, which always returns a single row named contar, so callers read
 * Rows[0] and compare it with 1.
 */
using GARTALIO_UTIL;
using MySqlConnector;
using System;
using System.Data;

namespace GARTALIO_DA
{
    public class ClsUsuario_DA
    {
        private const string ContarUsuario = "SELECT COUNT(*) AS contar FROM tbl_usuario WHERE COD_USUARIO = @usuario AND TXT_PASSWORD = @password";

        public bool Consulta_Usuario_ClienteDA(ref DataTable oData, string pusuario, string ppassword)
        {
            // The inner join drops a user whose COD_CLIENTE has no client row, so valid
            // credentials can still give zero rows.
            return new ClsConexionMysql().EjecutarConsulta(ref oData,
                "SELECT u.COD_USUARIO, u.COD_CLIENTE, c.NUM_RUC_EMIS, c.NOM_RZN_SOC_EMIS FROM tbl_usuario u INNER JOIN tbl_cliente c ON c.COD_CLIENTE = u.COD_CLIENTE " +
                "WHERE u.COD_USUARIO = @usuario AND u.TXT_PASSWORD = @password",
                new MySqlParameter("@usuario", pusuario), new MySqlParameter("@password", ppassword));
        }

        /// <summary>Una fila con contar = 1 cuando usuario y clave son validos.</summary>
        public bool ObtenerUsuarioDA(ref DataTable dt, string pusuario, string ppassword)
        {
            try
            {
                return new ClsConexionMysql().EjecutarConsulta(ref dt, ContarUsuario,
                    new MySqlParameter("@usuario", pusuario), new MySqlParameter("@password", ppassword));
            }
            catch (Exception ex)
            {
                ClsLog.Debug("Fallo al validar el usuario: " + ex.Message);
                return false;
            }
        }

        /// <summary>True solo cuando usuario y clave son validos.</summary>
        public bool ValidarUsuario_ActualizarResp_DA(ref DataTable dt, string pusuario, string ppassword)
        {
            new ClsConexionMysql().EjecutarConsulta(ref dt, ContarUsuario,
                new MySqlParameter("@usuario", pusuario), new MySqlParameter("@password", ppassword));
            // A count of 0 gives false and a count of 1 gives true. Any other count, such as 2,
            // also gives false.
            return Convert.ToInt32(dt.Rows[0]["contar"]) == 1;
        }

        public bool ValidarUsuario_EnvioCpes_DA(ref DataTable dt, int pcodcliente, string pusuario, string ppassword)
        {
            // The extra condition ties the login to the client sending documents. For example,
            // correct credentials for client 5 give contar 0 when pcodcliente is 7.
            return new ClsConexionMysql().EjecutarConsulta(ref dt, ContarUsuario + " AND COD_CLIENTE = @codCli",
                new MySqlParameter("@usuario", pusuario), new MySqlParameter("@password", ppassword), new MySqlParameter("@codCli", pcodcliente));
        }
    }
}
