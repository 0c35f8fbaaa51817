/*
 * Converts a decimal amount into uppercase Spanish words, with the cents written as a two-digit
 * fraction of 100. enletras parses text, ConvertAmount rounds and splits the amount, and Letras
 * builds the words recursively through millions, thousands and hundreds.
 */
using System;
using System.Globalization;

namespace GARTALIO_UTIL
{
    /// <summary>
    /// Importe en letras al estilo SUNAT: "CIENTO DIECIOCHO CON 00/100". La moneda la agrega el
    /// documento que lo usa.
    /// </summary>
    public class ConveterNumberText
    {
        /// <summary>
        /// Indexed directly for 0 to 29, since each of these is a single word; Decenas starts at
        /// TREINTA for the same reason.
        /// </summary>
        private static readonly string[] Unidades = { "", "UNO", "DOS", "TRES", "CUATRO", "CINCO", "SEIS", "SIETE", "OCHO", "NUEVE", "DIEZ",
            "ONCE", "DOCE", "TRECE", "CATORCE", "QUINCE", "DIECISEIS", "DIECISIETE", "DIECIOCHO", "DIECINUEVE", "VEINTE",
            "VEINTIUNO", "VEINTIDOS", "VEINTITRES", "VEINTICUATRO", "VEINTICINCO", "VEINTISEIS", "VEINTISIETE", "VEINTIOCHO", "VEINTINUEVE" };
        private static readonly string[] Decenas = { "", "", "", "TREINTA", "CUARENTA", "CINCUENTA", "SESENTA", "SETENTA", "OCHENTA", "NOVENTA" };
        private static readonly string[] Centenas = { "", "CIENTO", "DOSCIENTOS", "TRESCIENTOS", "CUATROCIENTOS", "QUINIENTOS", "SEISCIENTOS", "SETECIENTOS", "OCHOCIENTOS", "NOVECIENTOS" };

        public static string ConvertAmount(decimal Result_TXT_TOTAL_EN_LETRAS)
        {
            // The sign is dropped and the cents are rounded to two places: -1250.50 gives entero
            // 1250, centimos 50 and "MIL DOSCIENTOS CINCUENTA CON 50/100".
            decimal monto = Math.Round(Math.Abs(Result_TXT_TOTAL_EN_LETRAS), 2);
            long entero = (long)Math.Truncate(monto);
            int centimos = (int)((monto - entero) * 100);
            return (entero == 0 ? "CERO" : Letras(entero)) + " CON " + centimos.ToString("00") + "/100";
        }

        /// <summary>Importe como texto de la base (cultura actual); "" si no es un numero.</summary>
        public static string enletras(string MNT_TOT_PAGADO)
        {
            decimal monto;
            // Falls back to the invariant culture when the current one rejects the text; null or
            // non-numeric text returns "".
            if (!decimal.TryParse(MNT_TOT_PAGADO, NumberStyles.Number, CultureInfo.CurrentCulture, out monto)
                && !decimal.TryParse(MNT_TOT_PAGADO, NumberStyles.Number, CultureInfo.InvariantCulture, out monto))
                return "";
            return ConvertAmount(monto);
        }

        private static string Letras(long n)
        {
            if (n >= 1000000)
            {
                long millones = n / 1000000;
                // Counts above one pass through Apocope: 21000000 gives "VEINTIUN MILLONES".
                string texto = millones == 1 ? "UN MILLON" : Apocope(Letras(millones)) + " MILLONES";
                return n % 1000000 == 0 ? texto : texto + " " + Letras(n % 1000000);
            }
            if (n >= 1000)
            {
                long miles = n / 1000;
                string texto = miles == 1 ? "MIL" : Apocope(Letras(miles)) + " MIL";
                return n % 1000 == 0 ? texto : texto + " " + Letras(n % 1000);
            }
            // Exactly 100 is "CIEN", while 101 to 199 use "CIENTO" plus the rest, as in "CIENTO
            // UNO".
            if (n == 100) return "CIEN";
            if (n > 100) return n % 100 == 0 ? Centenas[n / 100] : Centenas[n / 100] + " " + Letras(n % 100);
            if (n < 30) return Unidades[n];
            // From 30 to 99, tens and units are joined with "Y": 31 gives "TREINTA Y UNO".
            return n % 10 == 0 ? Decenas[n / 10] : Decenas[n / 10] + " Y " + Unidades[n % 10];
        }

        /// <summary>"VEINTIUNO MIL" se dice "VEINTIUN MIL".</summary>
        private static string Apocope(string texto)
        {
            return texto.EndsWith("UNO") ? texto.Substring(0, texto.Length - 1) : texto;
        }
    }
}
