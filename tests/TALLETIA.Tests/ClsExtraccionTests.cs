/*
 * Checks the migration of daily summary ('RC') rows by ClsExtraccion. The seed has one RC header,
 * NUM_CPE 50, carrying ticket T-500, plus boletas 51–53, and detail rows link only 51 and 52 to
 * the summary. Each summary returned by ObtenerResumenesBL is copied with InsertarNuevoResumenBL.
 * Its linked boletas are then pointed at the new id and the original is marked migrated, so a
 * second ObtenerResumenesBL returns nothing.
 */
using System.Data;
using System.Linq;
using Xunit;
using static TALLETIA.Tests.Cls_Proceso_Carga_BLTests;

namespace TALLETIA.Tests
{
    public class ClsExtraccionTests
    {
        public ClsExtraccionTests()
        {
            BaseDatos.Reiniciar();
        }

        [Fact]
        public void MigracionDeResumen_MueveLaFilaRCYEnlazaSusBoletas()
        {
            BaseDatos.Ejecutar("INSERT INTO tbl_cpe_cabecera (NUM_CPE, COD_TIP_CPE, COD_CLIENTE_EMIS, TXT_SERIE, TXT_CORRELATIVO, COD_IDEN_RD, COD_ESTADO_DOC, COD_ESTADO_SUNAT, TICKET_ID_RECEP_SUNAT, FECHA_ENVIO_SUNAT, FEC_EMIS, TXT_CORRELATIVO_RESUMEN, FEC_BOL_RESUM_AFEC) "
                + "VALUES (50, 'RC', '1', 'R501', '00000001', 'RC', '02', '101', 'T-500', '2026-12-11 08:00:00', '2026-12-11', 'RC-20261211-1', '2026-12-10');"
                + "INSERT INTO tbl_cpe_cabecera (NUM_CPE, COD_TIP_CPE, COD_CLIENTE_EMIS, TXT_SERIE, TXT_CORRELATIVO, FEC_EMIS) VALUES "
                + "(51, '03', '1', 'B501', '00000001', '2026-12-10'), (52, '03', '1', 'B501', '00000002', '2026-12-10'), (53, '03', '1', 'B501', '00000003', '2026-12-10');"
                + "INSERT INTO tbl_det_resumen_boletas VALUES ('50', '1', '03', 'B501', '00000001', '00000001'), ('50', '1', '03', 'B501', '00000002', '00000002');");
            ClsExtraccion extraccion = new ClsExtraccion();

            foreach (DataRow resumen in extraccion.ObtenerResumenesBL().Rows)
            {
                // The returned int is the new summary's id, which is passed as text to relink the
                // boletas.
                int nuevo = extraccion.InsertarNuevoResumenBL(resumen);
                DataTable boletas = extraccion.ObtenerDetallesResumenBL(resumen["COD_CLIENTE_EMIS"].ToString(), resumen["NUM_CPE"].ToString());
                // NUM_CPE values are joined as "51,52", and the call must report 2 updated rows.
                Assert.Equal(2, extraccion.ActualizarDetallesConNuevoResumenBL(nuevo.ToString(), string.Join(",", boletas.Rows.Cast<DataRow>().Select(b => b["NUM_CPE"]))));
                // Exactly one row, the original RC header, is marked.
                Assert.Equal(1, extraccion.ActualizarResumenMigrado(resumen["NUM_CPE"].ToString()));
            }

            DataRow migrado = Filas("SELECT * FROM tbl_cpe_cabecera_resumen_diario").Rows[0];
            // The ticket and summary correlativo carry over to the new table.
            Assert.Equal(("T-500", "RC-20261211-1"), (migrado["TICKET_ID_RECEP_SUNAT"].ToString(), migrado["TXT_CORRELATIVO_RESUMEN"].ToString()));
            // Boleta 53 had no detail row, so its NUM_CPE_RESUMEN stays NULL, which IFNULL shows
            // as empty.
            Assert.Equal(new[] { "51:" + migrado["NUM_CPE_RESUMEN"], "52:" + migrado["NUM_CPE_RESUMEN"], "53:" },
                Filas("SELECT CONCAT(NUM_CPE, ':', IFNULL(NUM_CPE_RESUMEN, '')) FROM tbl_cpe_cabecera WHERE COD_TIP_CPE = '03' ORDER BY NUM_CPE").Rows.Cast<DataRow>().Select(f => f[0].ToString()));
            // Marked rows no longer qualify, so a rerun migrates nothing.
            Assert.Empty(extraccion.ObtenerResumenesBL().Rows);
        }
    }
}
