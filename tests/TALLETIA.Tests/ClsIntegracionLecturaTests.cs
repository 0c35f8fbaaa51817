/*
 * Drives ClsIntegracionLectura.VerificarYLeer for the "txt", "antiguotxt", "json" and "siigo"
 * formats. Input files are written into Raiz/entrada, and each test checks which of procesados,
 * observados, errores or entrada they end in, and what reaches tbl_inter_cabecera. The constructor
 * resets the database, recreates the four folders empty and adds client -1 with a '041' parameter
 * pointing at a missing folder. Helpers build delimited lines (Campos), fixed-width lines (Fijo)
 * and JSON or XML text. Cabeceras reduces each header to one string with its detail count. Most
 * tests read twice, so that a repeated document reaches observados.
 */
using GARTALIO_DA;
using System;
using System.Data;
using System.IO;
using System.Linq;
using Xunit;

namespace TALLETIA.Tests
{
    /// <summary>
    /// Etapa 1: los cuatro lectores llevan los archivos del cliente local a la BD intermedia y a
    /// las carpetas procesados / observados / errores.
    /// </summary>
    public class ClsIntegracionLecturaTests
    {
        /// <summary>
        /// Paths are built by concatenation, so this value must keep its trailing slash.
        /// </summary>
        private const string Raiz = "/var/tmp/talletia/";
        private const string Ruc = "20100000001";

        public ClsIntegracionLecturaTests()
        {
            BaseDatos.Reiniciar();
            foreach (string carpeta in new[] { "entrada", "procesados", "observados", "errores" })
            {
                // Recursive delete and recreate keep leftovers from earlier runs out of En
                // listings.
                if (Directory.Exists(Raiz + carpeta))
                    Directory.Delete(Raiz + carpeta, true);
                Directory.CreateDirectory(Raiz + carpeta);
            }
            // Un cliente anterior al local cuya carpeta de entrada no existe: no detiene la lectura de los demas.
            BaseDatos.Ejecutar("INSERT INTO tbl_cliente (COD_CLIENTE, NUM_RUC_EMIS) VALUES (-1, '20999999990'); " +
                "INSERT INTO tbl_parametros VALUES (-1, '041', '/var/tmp/talletia/no-existe/');");
        }

        /// <summary>
        /// WriteAllLines puts each argument on its own line, so an empty first argument, as in
        /// F002-2, makes the file start with a blank line.
        /// </summary>
        private static void Archivo(string nombre, params string[] lineas) => File.WriteAllLines(Raiz + "entrada/" + nombre, lineas);

        /// <summary>
        /// Ordinal order puts upper case before lower case, so "-R001-2.json" precedes
        /// "-ajeno.json" and "-F001" precedes "-FC01" in the expected arrays.
        /// </summary>
        private static string[] En(string carpeta) => Directory.GetFiles(Raiz + carpeta).Select(Path.GetFileName).OrderBy(n => n, System.StringComparer.Ordinal).ToArray();

        /// <summary>Campos separados por '|', vacios salvo los dados (indice, valor).</summary>
        private static string Campos(int total, params (int i, string v)[] valores)
        {
            // Unset indices stay null and become empty strings, so Campos(3, (1, "x")) gives
            // "|x|"; an index at or past total throws IndexOutOfRangeException.
            string[] campos = new string[total];
            foreach (var (i, v) in valores) campos[i] = v;
            return string.Join("|", campos.Select(c => c ?? ""));
        }

        /// <summary>Linea de ancho fijo, con espacios salvo los valores dados (posicion, valor).</summary>
        private static string Fijo(int largo, params (int p, string v)[] valores)
        {
            // Each value overwrites spaces starting at its position, so Fijo(6, (2, "ab")) gives "
            // ab  "; a value running past largo makes CopyTo throw ArgumentOutOfRangeException.
            char[] linea = new string(' ', largo).ToCharArray();
            foreach (var (p, v) in valores) v.CopyTo(0, linea, p, v.Length);
            return new string(linea);
        }

        /// <summary>
        /// CONCAT_WS skips NULLs but keeps empty strings, so an empty COD_IDEN_CB shows as the
        /// double space in "01 F001 00000101  2 1180.00 1". Each line holds type, series,
        /// correlativo, COD_IDEN_CB, FLAG_CARGA, total and the number of tbl_inter_detalle rows
        /// sharing NUM_CPE_INTERMEDIA.
        /// </summary>
        private static string[] Cabeceras() => new ClsConexionMysql().EjecutarConsulta(
            "SELECT CONCAT_WS(' ', COD_TIP_CPE, TXT_SERIE, TXT_CORRELATIVO, COD_IDEN_CB, FLAG_CARGA, MNT_TOT, " +
            "(SELECT COUNT(*) FROM tbl_inter_detalle d WHERE d.NUM_CPE_INTERMEDIA = c.NUM_CPE_INTERMEDIA)) AS R " +
            "FROM tbl_inter_cabecera c ORDER BY COD_TIP_CPE, TXT_SERIE, COD_IDEN_CB").Rows.Cast<DataRow>().Select(r => r["R"].ToString()).ToArray();

        /// <summary>
        /// Throws when the query yields no rows.
        /// </summary>
        private static string Valor(string sql) => new ClsConexionMysql().EjecutarConsulta(sql).Rows[0][0].ToString();

        /// <summary>
        /// A 99-field 'FC' line for F001-00000101 totalling 1180.00. The errores test changes field
        /// 9 by replacing "|PEN|||1|", which only matches while fields 7 and 8 stay empty.
        /// </summary>
        private static readonly string FacturaTxt = Campos(99, (0, "FC"), (1, "2026-12-01"), (2, "10:00:00"), (3, "F001"), (4, "00000101"), (5, "01"),
            (6, "PEN"), (9, "1"), (10, Ruc), (20, "20555555551"), (21, "6"), (22, "CLIENTE SAC"), (25, "S/ 1,000.00"), (30, "180.00"), (35, "1180.00"),
            (38, "100.00"), (42, "3.752"), (97, "2"), (98, "1180.00"));

        /// <summary>
        /// Its single detail line gives the trailing 1 in the expected Cabeceras strings.
        /// </summary>
        private static readonly string DetalleTxt = "FD|1|NIU|2|1000.00|10|590.00|0|180.00|PRODUCTO|10000000|P001|500.00||0||||1180.00";

        [Fact]
        public void Txt_FacturaConHijosNotaYBaja_QuedanListasParaCargar()
        {
            // After the header, the AN, FFD and FRD lines feed tbl_inter_anticipo, tbl_inter_cuota
            // and tbl_inter_retencion, which are checked at the end.
            Archivo(Ruc + "-F001-101.txt", FacturaTxt, "AN|F001|00000050|100.00|10|02", "FFD|1|1180.00|2026-12-31", "FRD|62|0.03|1180.00|35.40", DetalleTxt);
            // Credit note FC01 ('07') referencing F001-00000101 of 2026-12-01; its FEC_EMIS_REF is
            // read back below.
            Archivo(Ruc + "-FC01-1.txt", Campos(55, (0, "CC"), (1, "2026-12-02"), (3, "FC01"), (4, "00000001"), (5, "07"), (7, "01"), (9, "1"), (10, Ruc), (35, "118.00"),
                (36, "01"), (37, "F001"), (38, "00000101"), (39, "2026-12-01"), (40, "01"), (41, "ANULACION")), "CD|1|NIU|1|100.00|10|118.00|0|18.00|ITEM||P1|100.00||0||||118.00");
            // A single 'CB' line yields a second F001-00000101 header with COD_IDEN_CB 'CB', total
            // 0.00 and no details.
            Archivo(Ruc + "-RA-1.txt", "CB|2026-12-01|2026-12-02|01|F001|CB|1|00000101|01|ERROR EN RUC");

            ClsIntegracionLectura.VerificarYLeer("txt");

            Assert.Equal(new[] { Ruc + "-F001-101.txt", Ruc + "-FC01-1.txt", Ruc + "-RA-1.txt" }, En("procesados"));
            // Sorting by COD_IDEN_CB puts the plain invoice ('') before its CB row.
            Assert.Equal(new[] { "01 F001 00000101  2 1180.00 1", "01 F001 00000101 CB 2 0.00 0", "07 FC01 00000001  2 118.00 1" }, Cabeceras());
            // The exchange rate 3.752 comes back with four decimals as 3.7520.
            Assert.Equal("1000.00 3.7520 2 2026-12-01", Valor("SELECT CONCAT_WS(' ', MNT_TOT_GRAVADAS, TIPO_CAMBIO, COD_TIP_FRMPGO, " +
                "(SELECT FEC_EMIS_REF FROM tbl_inter_cabecera WHERE COD_TIP_CPE = '07')) FROM tbl_inter_cabecera WHERE TXT_SERIE = 'F001' AND COD_IDEN_CB = ''"));
            // Each subquery must return a single row, so exactly one cuota, one anticipo and one
            // retencion row exist.
            Assert.Equal("1 1180.00 2026-12-31|F001 00000050 100.00|62 35.40", Valor(
                "SELECT CONCAT((SELECT CONCAT_WS(' ', NUM_CUOTA, MNT_CRDT_CTA, FCHA_CTA) FROM tbl_inter_cuota), '|', (SELECT CONCAT_WS(' ', TXT_SERIE, TXT_CORRELATIVO, MONTO) FROM tbl_inter_anticipo), " +
                "'|', (SELECT CONCAT_WS(' ', RETENCION_CODIGO, RETENCION_MONTO) FROM tbl_inter_retencion))"));
        }

        [Fact]
        public void Txt_DocumentoYaRegistradoVaAObservados_ClienteAjenoAErrores()
        {
            // The first read registers F001-00000101, so the identical -bis file in the second
            // read finds it already present.
            Archivo(Ruc + "-F001-101.txt", FacturaTxt, DetalleTxt);
            ClsIntegracionLectura.VerificarYLeer("txt");
            Archivo(Ruc + "-F001-101-bis.txt", FacturaTxt, DetalleTxt);
            // Correlativo 102 with field 9 set to "2" goes to errores instead of being registered.
            Archivo(Ruc + "-ajeno.txt", FacturaTxt.Replace("|PEN|||1|", "|PEN|||2|").Replace("00000101", "00000102"), DetalleTxt);

            ClsIntegracionLectura.VerificarYLeer("txt");

            Assert.Equal(new[] { Ruc + "-F001-101-bis.txt" }, En("observados"));
            // The reason ends up in the moved file's text.
            Assert.Contains("ya esta registrado", File.ReadAllText(Raiz + "observados/" + Ruc + "-F001-101-bis.txt"));
            Assert.Equal(new[] { Ruc + "-ajeno.txt" }, En("errores"));
            Assert.Equal(new[] { "01 F001 00000101  2 1180.00 1" }, Cabeceras());
            // A null format throws NullReferenceException.
            Assert.Throws<NullReferenceException>(() => ClsIntegracionLectura.VerificarYLeer(null));
        }

        [Fact]
        public void Txt_FallaEnUnaLinea_NoDejaLaCabecera()
        {
            // Replacing the unit with 'UNIDAD_LARGA' makes the detail line fail; the file goes to
            // observados and its header is not kept either.
            Archivo(Ruc + "-F001-101.txt", FacturaTxt, DetalleTxt.Replace("|NIU|", "|UNIDAD_LARGA|"));

            ClsIntegracionLectura.VerificarYLeer("txt");

            Assert.Equal(new[] { Ruc + "-F001-101.txt" }, En("observados"));
            Assert.Empty(Cabeceras());
        }

        [Fact]
        public void TxtAntiguo_FacturaNotaYBaja_QuedanListas_YLaRepetidaVaAObservados()
        {
            // Fijo places each value at its column in lines padded to the record length.
            string detalle = Fijo(533, (0, "FD"), (2, "1"), (5, "NIU"), (8, "1"), (31, "100.00"), (46, "10"), (48, "118.00"), (86, "18.00"), (101, "ITEM"), (381, "100.00"), (518, "118.00"));
            string factura = Fijo(2568, (0, "FC"), (2, "2026-12-01"), (12, "F002"), (16, "00000001"), (24, "01"), (26, "PEN"), (29, "01"), (41, "1"), (45, Ruc),
                (713, "100.00"), (788, "18.00"), (863, "118.00"));
            Archivo(Ruc + "-F002-1.txt", factura, detalle);
            // The credit-note detail reuses the invoice detail, with its first two characters 'FD'
            // replaced by 'CD'.
            Archivo(Ruc + "-FC02-1.txt", Fijo(1364, (0, "CC"), (2, "2026-12-02"), (12, "FC02"), (16, "00000001"), (24, "07"), (41, "1"), (863, "118.00"),
                (878, "01"), (880, "F002"), (884, "00000001"), (892, "2026-12-01"), (902, "01")), "CD" + detalle.Substring(2));
            Archivo(Ruc + "-RA-2.txt", Fijo(144, (0, "CB"), (2, "2026-12-01"), (12, "2026-12-02"), (22, "01"), (24, "F002"), (28, "CB"), (30, "1"), (34, "00000001"), (42, "01"), (44, "ERROR")));
            ClsIntegracionLectura.VerificarYLeer("antiguotxt");
            Archivo(Ruc + "-F002-1-bis.txt", factura, detalle);
            // Second pass: the exact copy goes to observados, and the file starting with a blank
            // line goes to errores.
            Archivo(Ruc + "-F002-2.txt", "", factura, detalle);

            ClsIntegracionLectura.VerificarYLeer("antiguotxt");

            Assert.Equal(new[] { Ruc + "-F002-1.txt", Ruc + "-FC02-1.txt", Ruc + "-RA-2.txt" }, En("procesados"));
            Assert.Equal(new[] { Ruc + "-F002-1-bis.txt" }, En("observados"));
            Assert.Equal(new[] { Ruc + "-F002-2.txt" }, En("errores"));
            Assert.Equal(new[] { "01 F002 00000001  2 118.00 1", "01 F002 00000001 CB 2 0.00 0", "07 FC02 00000001  2 118.00 1" }, Cabeceras());
        }

        /// <summary>
        /// Raw string literal with one detail, one cuota and one anticipo; the other JSON files are
        /// derived from it by text replacement.
        /// </summary>
        private const string FacturaJson = """
            {"Identificador":"FC","COD_CLIENTE_EMIS":"1","NUM_RUC_EMIS":"20100000001","FEC_EMIS":"2026-12-01","FEC_VENCI":"","TXT_SERIE":"F003","TXT_CORRELATIVO":"00000001",
             "COD_TIP_CPE":"01","MNT_TOT":"118.00","COD_TIP_FRMPGO":"2","MNTO_CRDT_TTAL":"118.00",
             "Detalles":[{"NUM_LIN_ITEM":"1","CANT_UNID_ITEM":"1","VAL_VTA_ITEM":"100.00","IMPORTE_TOTAL_ITEM":"118.00"}],
             "CuotasCredito":[{"NUM_CUOTA":"1","MNTO_CRDT_CTA":"118.00","FCH_CTA":"2026-12-31"}],
             "Anticipos":[{"Txt_serie_anticipo":"F003","Txt_correlativo_anticipo":"00000009","Mnt_anticipo":"10.00"}]}
            """;

        [Fact]
        public void Json_FacturaNotaBajaYRetencion_SeRegistranOSeEnvian()
        {
            Archivo(Ruc + "-F003-1.json", FacturaJson);
            // Replacing "\"01\"" changes only COD_TIP_CPE, since no other value is exactly "01".
            // Only the series followed by TXT_CORRELATIVO becomes FC03, so the anticipo series
            // stays F003.
            Archivo(Ruc + "-FC03-1.json", FacturaJson.Replace("\"FC\"", "\"CC\"").Replace("\"01\"", "\"07\"").Replace("\"F003\",\"TXT_CORRELATIVO", "\"FC03\",\"TXT_CORRELATIVO"));
            Archivo(Ruc + "-RA-3.json", """{"Identificador":"CB","COD_CLIENTE_EMIS":"1","FEC_EMIS":"2026-12-01","FEC_GENER_BAJA":"2026-12-02","TXT_SERIE":"F003","TXT_CORRELATIVO":"00000001","COD_TIP_CPE":"01","COD_IDEN_CB":"CB"}""");
            // R001-2 keeps the RT identifier but swaps the issuer RUC, and it is rejected with 'El
            // RUC del emisor no corresponde'.
            Archivo(Ruc + "-R001-1.json", FacturaJson.Replace("\"FC\"", "\"RT\"").Replace("\"01\"", "\"20\""));
            Archivo(Ruc + "-R001-2.json", FacturaJson.Replace("\"FC\"", "\"RT\"").Replace(Ruc, "20999999999"));
            Archivo(Ruc + "-ajeno.json", FacturaJson.Replace("\"COD_CLIENTE_EMIS\":\"1\"", "\"COD_CLIENTE_EMIS\":\"2\""));
            ClsIntegracionLectura.VerificarYLeer("json");
            Archivo(Ruc + "-F003-1-bis.json", FacturaJson);

            ClsIntegracionLectura.VerificarYLeer("json");

            // R001-1 is processed but adds no header, since Cabeceras lists only F003, its CB row
            // and FC03.
            Assert.Equal(new[] { Ruc + "-F003-1.json", Ruc + "-FC03-1.json", Ruc + "-R001-1.json", Ruc + "-RA-3.json" }, En("procesados"));
            Assert.Equal(new[] { Ruc + "-F003-1-bis.json" }, En("observados"));
            Assert.Equal(new[] { Ruc + "-R001-2.json", Ruc + "-ajeno.json" }, En("errores"));
            Assert.Contains("El RUC del emisor no corresponde", File.ReadAllText(Raiz + "errores/" + Ruc + "-R001-2.json"));
            Assert.Equal(new[] { "01 F003 00000001  2 118.00 1", "01 F003 00000001 CB 2 0.00 0", "07 FC03 00000001  2 118.00 1" }, Cabeceras());
            // Only 2 cuota rows and 1 anticipo row result, although F003-1, FC03-1 and R001-1 all
            // carry both arrays copied from FacturaJson.
            Assert.Equal("2 1", Valor("SELECT CONCAT((SELECT COUNT(*) FROM tbl_inter_cuota), ' ', (SELECT COUNT(*) FROM tbl_inter_anticipo))"));
        }

        /// <summary>
        /// Interpolated raw XML keyed by K codes, where only type, series and issuer RUC vary. The
        /// final R block is what the credit-note check reads back as reference F004 00000001, and
        /// 20261201 returns as 2026-12-01.
        /// </summary>
        private static string Siigo(string tipo, string serie, string ruc) => $"""
            <Documento><Global><D K="0010">{tipo}</D><D K="0022">20261201</D><D K="1125">{serie}</D><D K="0008">1</D><D K="1131">PEN</D><D K="0003">{ruc}</D>
            <D K="0018">20555555551</D><D K="1126">6</D><D K="0017">CLIENTE SAC</D><D K="1137">0101</D><D K="1135">01</D><D K="0602">100.00</D><D K="0060">18.00</D><D K="0067">118.00</D></Global>
            <Detail><R><D K="0490">1</D><D K="1150">NIU</D><D K="0038">1</D><D K="0510">100.00</D><D K="1133">10</D><D K="0527">18.00</D><D K="0530">118.00</D></R></Detail>
            <R><D K="1136">F004</D><D K="1132">01</D><D K="0480">1</D></R></Documento>
            """;

        [Fact]
        public void Siigo_FacturaYNota_QuedanListas_RepetidaAObservados_RucAjenoSeQueda()
        {
            Archivo("f004-1.xml", Siigo("01", "F004", Ruc));
            Archivo("fc04-1.xml", Siigo("07", "FC04", Ruc));
            ClsIntegracionLectura.VerificarYLeer("siigo");
            Archivo("f004-1-bis.xml", Siigo("01", "F004", Ruc));
            // A file with a different issuer RUC stays in entrada instead of moving to errores,
            // unlike in txt and json.
            Archivo("ajeno.xml", Siigo("01", "F005", "20999999999"));

            ClsIntegracionLectura.VerificarYLeer("siigo");

            Assert.Equal(new[] { "f004-1.xml", "fc04-1.xml" }, En("procesados"));
            Assert.Equal(new[] { "f004-1-bis.xml" }, En("observados"));
            // The unmoved file shows that entrada is left holding it after the read.
            Assert.Equal(new[] { "ajeno.xml" }, En("entrada"));
            Assert.Equal(new[] { "01 F004 00000001  2 118.00 1", "07 FC04 00000001  2 118.00 1" }, Cabeceras());
            Assert.Equal("F004 00000001 2026-12-01", Valor("SELECT CONCAT_WS(' ', TXT_SERIE_REF, TXT_CORRELATIVO_CPE_REF, FEC_EMIS) FROM tbl_inter_cabecera WHERE COD_TIP_CPE = '07'"));
        }
    }
}
