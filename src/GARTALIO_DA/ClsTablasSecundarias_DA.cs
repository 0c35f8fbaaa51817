using GARTALIO_BE;
using System;
using System.Collections.Generic;
using System.Data;

namespace GARTALIO_DA
{
    public class ClsTablasSecundarias_DA
    {
        public bool ObTipoDocumentoDA(ref DataTable oData) { throw new NotImplementedException(); }
        public bool ObetenerUltimoCorrelativoDA(ref DataTable dt, string ptipocpe, string pserie, string codEmis) { throw new NotImplementedException(); }
        public bool ObjCorrelativoDA(ref DataTable oData) { throw new NotImplementedException(); }
        public bool ObjEstadoDocDA(ref DataTable oData) { throw new NotImplementedException(); }
        public bool ObjEstadoSunatDA(ref DataTable oData) { throw new NotImplementedException(); }
        public bool ObjMonedaDA(ref DataTable oData) { throw new NotImplementedException(); }
        public bool ObtenerRuta(ref DataTable Rutas, ref string Template, string p2) { throw new NotImplementedException(); }
        public bool ObtenerRutaJson_DA(ref DataTable dt, string cod_parametro) { throw new NotImplementedException(); }
        /// <summary>Carpeta de la ruta cod_ruta en RutaDocumento; false si no existe.</summary>
        public bool ObtenerRutaXML_PDF_DA(ref DataTable Rutas, ref string RutaDocumento, string cod_ruta)
        {
            new ClsConexionMysql().EjecutarConsulta(ref Rutas, "SELECT TXT_VALOR_PARAMETRO FROM tbl_rutas WHERE COD_PARAMETRO = @cod", new MySqlConnector.MySqlParameter("@cod", cod_ruta));
            if (Rutas.Rows.Count == 0)
                return false;
            RutaDocumento = Rutas.Rows[0]["TXT_VALOR_PARAMETRO"].ToString();
            return true;
        }
    }
}
