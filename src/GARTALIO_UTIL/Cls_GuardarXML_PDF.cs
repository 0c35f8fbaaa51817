using GARTALIO_BE;
using GARTALIO_DA;
using System;
using System.Data;
using System.IO;

namespace GARTALIO_UTIL
{
    /// <summary>
    /// Rutas del almacen de documentos: ruta general 001 / RUC / aaaa / M / d (mes y dia sin ceros),
    /// donde quedan NOMBRE.XML, NOMBRE-R.XML y NOMBRE.PDF.
    /// </summary>
    public class Cls_GuardarXML_PDF
    {
        /// <summary>pathXmlOrigen: el XML de envio guardado; FilePath1: su carpeta.</summary>
        public bool GenerarRutaXMLEnvio_PDF(FAC_CABECERA cabecera, string NOMBRE_ARCHIVO, ref string pathXmlOrigen, ref string FilePath1)
        {
            FilePath1 = CarpetaDocumentos(cabecera.NUM_RUC_EMIS, Convert.ToDateTime(cabecera.FEC_EMIS));
            pathXmlOrigen = Path.Combine(FilePath1, NOMBRE_ARCHIVO + ".XML");
            return true;
        }

        internal static string CarpetaDocumentos(string ruc, DateTime fecha)
        {
            DataTable rutas = new DataTable();
            string ruta = string.Empty;
            if (!new ClsTablasSecundarias_DA().ObtenerRutaXML_PDF_DA(ref rutas, ref ruta, "001"))
                throw new InvalidOperationException("Sin ruta 001 del almacen de documentos");
            return Path.Combine(ruta, ruc, fecha.Year.ToString(), fecha.Month.ToString(), fecha.Day.ToString());
        }
    }
}
