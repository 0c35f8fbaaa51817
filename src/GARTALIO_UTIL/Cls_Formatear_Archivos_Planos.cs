using GARTALIO_BE;
using System;
using System.Collections.Generic;
using System.Data;

namespace GARTALIO_UTIL
{
    public static class Cls_Formatear_Archivos_Planos
    {
        public static string RemoveSpecialCharactersForDecimal(string p0) { throw new NotImplementedException(); }
    }
}
