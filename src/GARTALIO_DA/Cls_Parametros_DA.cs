/*
 * Reads a client's configuration parameters as code and value pairs, ordered by code; a client
 * with no parameters matches no rows.
 */
using MySqlConnector;
using System.Data;

namespace GARTALIO_DA
{
    public class Cls_Parametros_DA
    {
        private const string ConsultaParametros = "SELECT COD_PARAMETRO, TXT_VALOR_PARAMETRO FROM tbl_parametros WHERE COD_CLIENTE = @codCli ORDER BY COD_PARAMETRO";

        public bool ObtenerParametrosDA(ref DataTable dtDatos, string pcodcliente)
        {
            return new ClsConexionMysql().EjecutarConsulta(ref dtDatos, ConsultaParametros, new MySqlParameter("@codCli", pcodcliente));
        }

        /// <summary>
        /// Runs the same query as ObtenerParametrosDA, so both return every parameter of the
        /// client.
        /// </summary>
        public bool ObtenerParametrosINTERMEDIA_DA(ref DataTable dtDatos, string pcodcliente)
        {
            return new ClsConexionMysql().EjecutarConsulta(ref dtDatos, ConsultaParametros, new MySqlParameter("@codCli", pcodcliente));
        }
    }
}
