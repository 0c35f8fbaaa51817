using GARTALIO_BE;
using System;
using System.Collections.Generic;
using System.Data;

namespace GARTALIO_UTIL
{
    public class Cls_GuardarXML_PDF
    {
        public bool GenerarRutaXMLEnvio_PDF(FAC_CABECERA cabecera, string NOMBRE_ARCHIVO, ref string pathXmlOrigen, ref string FilePath1) { throw new NotImplementedException(); }
    }
}
