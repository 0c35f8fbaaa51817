/*
 * Tests how SUNAT responses flow from tbl_cpe_cabecera back to the web invoicing tables, and the
 * pending-work counters. The first test seeds an invoice and a retention in the source and target
 * tables, copies each response, flags it, and checks that a second query finds nothing. The
 * counters test adds one pending record per step. After each step, exactly the counters whose
 * record types were added must report rows. The last test checks which invoices each status query
 * returns.
 */
using GARTALIO_BE;
using GARTALIO_DA;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Xunit;

namespace TALLETIA.Tests
{
    public class Cls_EnvioCpesAlPortal_BLTests
    {
        /// <summary>
        /// Matches the ClsConsultaMysql_BL counter signature, so the counters can be held in one
        /// array and called in a loop.
        /// </summary>
        private delegate bool Contador(ref DataTable oData);

        /// <summary>
        /// Response values inserted into the source rows, in Columnas order; Leer must later read
        /// them unchanged from the target tables.
        /// </summary>
        private const string Respuesta = "'02', '101', 1, 'T-1', '0', '2026-03-05 10:00:00', '2026-03-05 10:00:05', '2026-03-05 10:00:04', '2026-03-05 10:00:06', 'Aceptado'";
        private const string Columnas = "COD_ESTADO_DOC, COD_ESTADO_SUNAT, FLAG_NUM_INT, TICKET_ID_RECEP_SUNAT, COD_RPTA_ENVIO_SUNAT, FECHA_ENVIO_SUNAT, FECHA_RECP_SUNAT, FEC_GENE_DOC_SUNAT, FEC_RECP_DOC2, TXT_RESP";

        public Cls_EnvioCpesAlPortal_BLTests()
        {
            BaseDatos.Reiniciar();
        }

        private static string Leer(string tabla)
        {
            // Only the row with the smallest NUM_CPE is read, its Columnas joined by '|' into the
            // esperado format.
            return new ClsConexionMysql().EjecutarConsulta("SELECT CONCAT_WS('|', " + Columnas + ") FROM " + tabla + " ORDER BY NUM_CPE LIMIT 1").Rows[0][0].ToString();
        }

        [Fact]
        public void RespuestasAlFacturadorWeb_LlegaUnaVezYQuedaMarcada()
        {
            // Only the cpe row with FK 501 has a tbl_fact_cabecera counterpart; the one with FK
            // 999 must stay out of the list.
            BaseDatos.Ejecutar("INSERT INTO tbl_fact_cabecera (NUM_CPE, COD_TIP_CPE, COD_CLIENTE_EMIS, TXT_SERIE, TXT_CORRELATIVO, FEC_EMIS) VALUES (501, '01', '1', 'F910', '1', '2026-03-05');" +
                "INSERT INTO tbl_cpe_cabecera (FK_NUM_CPE_INTERMEDIA, COD_TIP_CPE, COD_CLIENTE_EMIS, TXT_SERIE, TXT_CORRELATIVO, FEC_EMIS, COD_TIP_ESCENARIO, FLAG_CORREO, " + Columnas +
                ") VALUES (501, '01', '1', 'F910', '1', '2026-03-05', '01', '1', " + Respuesta + "), (999, '01', '1', 'F910', '2', '2026-03-05', '01', '1', " + Respuesta + ");" +
                "INSERT INTO tbl_fact_cabecera_ret (NUM_CPE, COD_CLIENTE_EMIS, TXT_SERIE, TXT_CORRELATIVO) VALUES (601, '1', 'R910', '1');" +
                "INSERT INTO tbl_cpe_cabecera_ret (FK_NUM_CPE_INTERMEDIA, COD_CLIENTE_EMIS, TXT_SERIE, TXT_CORRELATIVO, FEC_EMIS, " + Columnas + ") VALUES (601, '1', 'R910', '1', '2026-03-05', " + Respuesta + ");");
            Cls_EnvioCpesAlPortal_BL portal = new Cls_EnvioCpesAlPortal_BL();
            DataTable emisores = new DataTable();
            Assert.True(Cls_Resp_Sunat_FacturadorWeb_BL.ConsultaEmisor_BL(ref emisores));
            Assert.Equal("1", emisores.Rows[0]["COD_CLIENTE"].ToString());

            List<FAC_CABECERA> lista = new List<FAC_CABECERA>();
            Assert.True(portal.ConsultaResp_EnvioSunat_BL(ref lista, "1", "01"));
            // Exactly one response is listed, the one linked to fact row 501.
            Assert.Equal("501", Assert.Single(lista).FK_NUM_CPE_INTERMEDIA);
            Assert.True(Cls_Resp_Sunat_FacturadorWeb_BL.ObjUpdateEstado_SUNAT_FACTURADOR_WEB_BL(lista));
            // Flagging marks the listed rows, so later queries skip them.
            Assert.True(portal.ActualizarFlag_RespBL(lista, "1"));
            List<FAC_CABECERA_RET_BE> retenciones = new List<FAC_CABECERA_RET_BE>();
            Assert.True(portal.ConsultaResp_EnvioSunat_Retencion_BL(ref retenciones, "1"));
            Assert.True(new Cls_Resp_Sunat_FacturadorWeb_BL().ObjUpdateEstadoRetencion_SUNAT_FACTURADOR_WEB_BL(retenciones));
            Assert.True(portal.ActualizarFlag_RespRetencionBL(retenciones, "1"));

            string esperado = "02|101|1|T-1|0|2026-03-05 10:00:00|2026-03-05 10:00:05|2026-03-05 10:00:04|2026-03-05 10:00:06|Aceptado";
            Assert.Equal(esperado, Leer("tbl_fact_cabecera"));
            // The target ends with the same FLAG_CORREO as the source row, '1'.
            Assert.Equal("1", new ClsConexionMysql().EjecutarConsulta("SELECT FLAG_CORREO FROM tbl_fact_cabecera").Rows[0][0].ToString());
            Assert.Equal(esperado, Leer("tbl_fact_cabecera_ret"));
            lista.Clear();
            retenciones.Clear();
            // After flagging, both queries still return true but with empty lists, so true does
            // not mean rows were found.
            Assert.True(portal.ConsultaResp_EnvioSunat_BL(ref lista, "1", "01"));
            Assert.True(portal.ConsultaResp_EnvioSunat_Retencion_BL(ref retenciones, "1"));
            Assert.Empty(lista);
            Assert.Empty(retenciones);
        }

        [Fact]
        public void Contadores_TienenFilasSoloConPendientesDeSuClase()
        {
            // Array order matters, because counter j must correspond to pendientes[j].
            Contador[] contadores = { ClsConsultaMysql_BL.ConsultaCantidadCpesPorDeclarar_BL, ClsConsultaMysql_BL.ConsultaCantidadCpesPorGenerarResumen_BL,
                ClsConsultaMysql_BL.ConsultaCantidadTicketsResumPendientes_BL, ClsConsultaMysql_BL.ConsultaCantidadComunicacionesBaja_BL,
                ClsConsultaMysql_BL.ConsultaCantidadTicketsBaja_BL, ClsConsultaMysql_BL.ConsultaCantidadCpesGuiaRemisionPorDeclarar_BL,
                ClsConsultaMysql_BL.ConsultaCantidadCpesGuiaRemisionPorCargar_BL };
            const string cpe = "INSERT INTO tbl_cpe_cabecera (COD_CLIENTE_EMIS, FEC_EMIS, COD_TIP_CPE, TXT_SERIE, TXT_CORRELATIVO, COD_ESTADO_DOC, COD_ESTADO_SUNAT, TICKET_ID_RECEP_SUNAT, FEC_GENER_BAJA) VALUES ('1', '2026-03-05', ";
            // One insert per counter, in the same order; the last two go to the guide tables
            // instead of tbl_cpe_cabecera.
            string[] pendientes = { cpe + "'01', 'F001', '1', '01', '', NULL, NULL);", cpe + "'03', 'B001', '1', '01', '', NULL, NULL);",
                cpe + "'03', 'B001', '2', '01', '', 'T-1', NULL);", cpe + "'01', 'F001', '2', '02', '101', NULL, '2026-03-06');",
                cpe + "'01', 'F001', '3', '02', '101', 'T-2', '2026-03-06');",
                "INSERT INTO tbl_cpe_cabecera_guia_remision (COD_TIP_CPE, COD_CLIENTE_EMIS, TXT_SERIE, TXT_CORRELATIVO, FEC_EMIS, TRANS_FEC_INI) VALUES ('09', '1', 'T001', '1', '2026-03-05', '2026-03-05');",
                "INSERT INTO tbl_fact_guia_remision (ID_EMISOR, TXT_SERIE, TXT_CORRELATIVO, FEC_EMISION, FEC_TRASLADO) VALUES ('1', 'T001', '2', '2026-03-05', '2026-03-05');" };

            // i runs to pendientes.Length inclusive, so the counters are checked again after the
            // last insert. Counter j must be true exactly when j < i. At i = 3, counters 0–2
            // report rows and 3–6 none, so no insert may affect a later counter.
            for (int i = 0; i <= pendientes.Length; i++)
            {
                for (int j = 0; j < contadores.Length; j++)
                {
                    DataTable dt = new DataTable();
                    Assert.True(contadores[j](ref dt) == j < i, "contador " + j + " tras " + i + " pendientes");
                }
                // No insert after the final check.
                if (i < pendientes.Length)
                    BaseDatos.Ejecutar(pendientes[i]);
            }
        }

        [Fact]
        public void ConsultaEstado_Cpes_ListaLosQueEsperanRespuesta()
        {
            // Invoice 11 has no send date, 12 has scenario '02' with a send date, and 13 is in
            // state '02' accepted as '101'.
            BaseDatos.Ejecutar("INSERT INTO tbl_cpe_cabecera (FK_NUM_CPE_INTERMEDIA, COD_CLIENTE_EMIS, FEC_EMIS, COD_TIP_CPE, TXT_SERIE, TXT_CORRELATIVO, COD_TIP_ESCENARIO, " +
                "COD_ESTADO_DOC, COD_ESTADO_SUNAT, FECHA_ENVIO_SUNAT) VALUES (11, '1', '2026-03-05', '01', 'F001', '1', '01', '01', '', NULL), " +
                "(12, '1', '2026-03-05', '01', 'F001', '2', '02', '01', '', NOW()), (13, '1', '2026-03-05', '01', 'F001', '3', '01', '02', '101', NOW());");

            List<FAC_CABECERA_WCF> lista = new ClsConsultaMysql_BL().ConsultaEstado_Cpes("1");
            // Only rows in state '01' are listed, whatever their scenario, each with EST_PROCESO
            // 01 and an empty SUNAT code.
            Assert.Equal("11:01:|12:01:", string.Join("|", lista.Select(c => c.FK_NUM_CPE_INTERMEDIA + ":" + c.EST_PROCESO + ":" + c.COD_ESTD_SUNAT)));

            DataTable enviados = new DataTable();
            // Only F001-2 qualifies, being in state '01' with a send date.
            Assert.True(new ClsConsultaMysql_BL().ObjConsultaEstado_SUNAT_BL(ref enviados, "1"));
            Assert.Equal("F001-2", string.Join("|", enviados.Rows.Cast<DataRow>().Select(r => r["TXT_SERIE"] + "-" + r["TXT_CORRELATIVO"])));
            List<FAC_CABECERA> escenario = new List<FAC_CABECERA>();
            // The scenario '01' query returns 11 and 13 regardless of state and leaves out 12.
            Assert.True(new Cls_EnvioCpesAlPortal_BL().ConsultaEstado_EnvioCpesAlPortal_BL(ref escenario, "1", "01"));
            Assert.Equal("11|13", string.Join("|", escenario.Select(c => c.FK_NUM_CPE_INTERMEDIA)));
        }
    }
}
