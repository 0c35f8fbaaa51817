/*
 * Loads every error code and its description from tbl_errores into the caller's table.
 */
using System.Data;

namespace GARTALIO_DA
{
    public class ClstblErrores_DA
    {
        public bool ErroresDA(ref DataTable dtDatos)
        {
            return new ClsConexionMysql().EjecutarConsulta(ref dtDatos, "SELECT TXT_COD_ERROR, TXT_DESCRIPCION FROM tbl_errores");
        }
    }
}
