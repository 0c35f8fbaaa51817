using GARTALIO_BE;
using System;
using System.Collections.Generic;
using System.Data;

namespace TALLETIA
{
    public class Cls_Consulta_BD_Intermedia_BL
    {
        public bool ObjClsConsulta_Det_BD_Intermedia_BL(ref DataTable Dtbldetalle, string p1, string p2) { throw new NotImplementedException(); }
        public bool ObtenerExtension_Archivo_BL(ref DataTable dt, ref List<DATOS> Extenssiones) { throw new NotImplementedException(); }
        public bool ObtenerParametrosRutasFiles_BL(ref FAC_PARAMETROS Be_Parametros, string p1) { throw new NotImplementedException(); }
    }
}
