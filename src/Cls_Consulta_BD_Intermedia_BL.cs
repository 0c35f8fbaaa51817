using GARTALIO_BE;
using GARTALIO_DA;
using System.Collections.Generic;
using System.Data;

namespace TALLETIA
{
    /// <summary>
    /// Consultas de la BD intermedia para los lectores de archivos y la carga al portal.
    /// </summary>
    public class Cls_Consulta_BD_Intermedia_BL
    {
        /// <summary>
        /// Lineas del documento intermedio pnumcpe del cliente codCli; la tabla se reemplaza en cada llamada.
        /// </summary>
        public bool ObjClsConsulta_Det_BD_Intermedia_BL(ref DataTable Dtbldetalle, string pnumcpe, string codCli)
        {
            return new Cls_Proceso_Carga_DA().ObjClsConsultaDet_BD_Intermedia_DA(ref Dtbldetalle, pnumcpe, codCli);
        }

        /// <summary>
        /// Agrega a Extenssiones un DATOS(codigo, extension con su punto) por cada extension configurada.
        /// </summary>
        public bool ObtenerExtension_Archivo_BL(ref DataTable dt, ref List<DATOS> Extenssiones)
        {
            bool resultado = new Cls_Proceso_Carga_DA().ObtenerExtension_Archivo_DA(ref dt);
            foreach (DataRow fila in dt.Rows)
                Extenssiones.Add(new DATOS((int)fila["COD_EXTENSION"], fila["TXT_EXTENSION"].ToString()));
            return resultado;
        }

        /// <summary>
        /// Carpetas de lectura del cliente: 041 entrada, 042 procesados, 043 observados, 044 errores.
        /// </summary>
        public bool ObtenerParametrosRutasFiles_BL(ref FAC_PARAMETROS Be_Parametros, string codCliente)
        {
            DataTable dt = new DataTable();
            bool resultado = new Cls_Parametros_DA().ObtenerParametrosINTERMEDIA_DA(ref dt, codCliente);
            foreach (DataRow fila in dt.Rows)
            {
                string valor = fila["TXT_VALOR_PARAMETRO"].ToString();
                switch (fila["COD_PARAMETRO"].ToString())
                {
                    case "041": Be_Parametros.VRutaFiles = valor; break;
                    case "042": Be_Parametros.VRutaFilesSuccess = valor; break;
                    case "043": Be_Parametros.VRutaFilesObserv = valor; break;
                    case "044": Be_Parametros.VRutaFilesError = valor; break;
                }
            }
            return resultado;
        }
    }
}
