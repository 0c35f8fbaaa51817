/*
 * Reads the menu options a user may see by joining tbl_opcion with the user's rows in
 * tbl_usuario_opcion, ordered by option id. The top level and a submenu share one query that
 * differs only in its parent filter. An exception is logged and reported as false.
 */
using GARTALIO_UTIL;
using MySqlConnector;
using System;
using System.Data;

namespace GARTALIO_DA
{
    public class ClsMenu_DA
    {
        /// <summary>Sub-opciones de la opcion orden que el usuario puede ver.</summary>
        public bool ObtenerSubmenuPrincipal_DA(ref DataTable oData, string pCodusuario, int orden)
        {
            return ObtenerOpciones(ref oData, pCodusuario, "o.ID_OPCION_PADRE = @padre", orden);
        }

        /// <summary>Opciones principales que el usuario puede ver.</summary>
        public bool ObtenermenuPrincipal_DA(ref DataTable oData, string pCodusuario)
        {
            return ObtenerOpciones(ref oData, pCodusuario, "o.ID_OPCION_PADRE IS NULL", null);
        }

        private static bool ObtenerOpciones(ref DataTable oData, string pCodusuario, string filtro, object padre)
        {
            try
            {
                return new ClsConexionMysql().EjecutarConsulta(ref oData,
                    "SELECT o.ID_OPCION, o.DESCR__OPCION, o.URL_PAGINA FROM tbl_opcion o INNER JOIN tbl_usuario_opcion u ON u.ID_OPCION = o.ID_OPCION " +
                    "WHERE u.COD_USUARIO = @usuario AND " + filtro + " ORDER BY o.ID_OPCION",
                    new MySqlParameter("@usuario", pCodusuario), new MySqlParameter("@padre", padre));
            }
            catch (Exception ex)
            {
                ClsLog.Debug("Fallo al obtener el menu: " + ex.Message);
                return false;
            }
        }
    }
}
