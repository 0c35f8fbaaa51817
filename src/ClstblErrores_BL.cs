using GARTALIO_BE;
using GARTALIO_DA;
using System;
using System.Data;

namespace TALLETIA
{
    /// <summary>
    /// Clase Errores para obtener las descripciondes de los error
    /// </summary>
    public class ClstblErrores_BL
    {
        /// <summary>
        /// Obtienes las descripciones de los errores o alertar
        /// </summary>
        /// <param name="pCabecera">Comprovante Cabecera dato de entrada</param>
        /// <returns> resultado de la funcion</returns>
        public bool ObtenerErrores(ref FAC_CABECERA pCabecera)
        {
            bool bResultado = false;

            ClstblErrores_DA cErrores_DA = new ClstblErrores_DA();
            DataTable dtDatos = new DataTable();
            try
            {
                // A failed query is turned into an exception so that the method reports false.
                bResultado = cErrores_DA.ErroresDA(ref dtDatos);

                if (bResultado == false)
                {
                    throw new InvalidOperationException("Fallo al lista de Errores");
                }

                // Every row is checked, so if an error code is listed more than once the last
                // description wins. If nothing matches, DOC_TRIB_XML_RPTA keeps its value.
                foreach (DataRow dtrow in dtDatos.Rows)
                {
                    if (pCabecera.COD_RPTA_ENV_SUNAT.ToString() == dtrow["TXT_COD_ERROR"].ToString())
                    {
                        pCabecera.DOC_TRIB_XML_RPTA = dtrow["TXT_DESCRIPCION"].ToString();
                    }
                }
                bResultado = true;

            }
            catch (Exception)
            {

                bResultado = false;
            }

            return bResultado;
        }
    }
}
