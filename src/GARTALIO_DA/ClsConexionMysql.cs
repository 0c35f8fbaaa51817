using MySqlConnector;
using System.Configuration;
using System.Data;

namespace GARTALIO_DA
{
    /// <summary>
    /// Ejecuta las consultas sobre MariaDB; abre una conexion por llamada con la cadena
    /// "mysql" de la configuracion. Los errores se propagan al llamador.
    /// </summary>
    public class ClsConexionMysql
    {
        private static MySqlConnection NuevaConexion()
        {
            MySqlConnection conexion = new MySqlConnection(ConfigurationManager.ConnectionStrings["mysql"].ConnectionString);
            conexion.Open();
            return conexion;
        }

        /// <summary>
        /// Ejecuta el texto (puede tener varias sentencias) y devuelve el primer resultado con columnas.
        /// </summary>
        public DataTable EjecutarConsulta(string query)
        {
            DataTable dt = new DataTable();
            EjecutarConsulta(ref dt, query);
            return dt;
        }

        /// <summary>
        /// Ejecuta el texto con parametros con nombre (@nombre) y carga en dt el primer resultado
        /// con columnas; dt queda vacia cuando no hay ninguno.
        /// </summary>
        public bool EjecutarConsulta(ref DataTable dt, string query, params MySqlParameter[] parametros)
        {
            dt = new DataTable();
            using (MySqlConnection conexion = NuevaConexion())
            using (MySqlCommand comando = new MySqlCommand(query, conexion))
            {
                comando.Parameters.AddRange(parametros);
                using (MySqlDataReader reader = comando.ExecuteReader())
                {
                    do
                    {
                        if (reader.FieldCount > 0)
                        {
                            dt.Load(reader);
                            break;
                        }
                    } while (reader.NextResult());
                }
            }
            return true;
        }

        public int EjecutaComando(string query)
        {
            using (MySqlConnection conexion = NuevaConexion())
            using (MySqlCommand comando = new MySqlCommand(query, conexion))
            {
                return comando.ExecuteNonQuery();
            }
        }

        public bool EjecutarSpConParametros(string nombre_Sp, string[] NOMBRES_PARAMETROS, string[] valores, DataTable dt)
        {
            using (MySqlConnection conexion = NuevaConexion())
            using (MySqlCommand comando = new MySqlCommand(nombre_Sp, conexion))
            {
                comando.CommandType = CommandType.StoredProcedure;
                for (int i = 0; i < NOMBRES_PARAMETROS.Length; i++)
                    comando.Parameters.AddWithValue(NOMBRES_PARAMETROS[i], valores[i]);
                using (MySqlDataReader reader = comando.ExecuteReader())
                {
                    if (reader.FieldCount > 0)
                        dt.Load(reader);
                }
            }
            return true;
        }
    }
}
