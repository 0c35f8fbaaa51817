using GARTALIO_BE;
using System;
using System.Collections.Generic;
using System.Data;

namespace GARTALIO_UTIL
{
    public class ConveterNumberText
    {
        public static string ConvertAmount(decimal Result_TXT_TOTAL_EN_LETRAS) { throw new NotImplementedException(); }
        public static string enletras(string MNT_TOT_PAGADO) { throw new NotImplementedException(); }
    }
}
