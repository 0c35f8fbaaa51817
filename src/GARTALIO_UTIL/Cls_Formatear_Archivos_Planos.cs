using System.Linq;

namespace GARTALIO_UTIL
{
    public static class Cls_Formatear_Archivos_Planos
    {
        /// <summary>
        /// Deja solo digitos, el punto decimal y el signo menos: "S/ 1,500.00" da "1500.00"; null da "".
        /// </summary>
        public static string RemoveSpecialCharactersForDecimal(string valor)
        {
            return new string((valor ?? "").Where(c => char.IsDigit(c) || c == '.' || c == '-').ToArray());
        }
    }
}
