/*
 * Tests the load stage against a real MySQL database. Rows staged with FLAG_CARGA 2 in the
 * intermediate tables, or rows in the web invoicer tables, are read by Cls_Proceso_Carga_BL into
 * entity lists. cls_Proceso_CargaWS_BL then writes them to the portal tables, and the source rows
 * are flagged as loaded. Each test seeds SQL through BaseDatos and calls read, portal insert and
 * flag in that order. It checks portal rows through LineasEnPortal, which also asserts that one
 * header exists per origin key. Several tests read again at the end to show that flagged documents
 * are not returned a second time.
 */
using GARTALIO_BE;
using GARTALIO_DA;
using System.Collections.Generic;
using System.Data;
using Xunit;

namespace TALLETIA.Tests
{
    /// <summary>
    /// Etapa 2: lo pendiente de la BD intermedia y del facturador web llega una sola vez al portal.
    /// </summary>
    public class Cls_Proceso_Carga_BLTests
    {
        /// <summary>Factura lista (FLAG_CARGA 2) en la BD intermedia, con dos lineas.</summary>
        internal static string DocIntermedio(int clave, string correlativo, int flag = 2) =>
            "INSERT INTO tbl_inter_cabecera (NUM_CPE_INTERMEDIA, COD_CLIENTE_EMIS, COD_TIP_CPE, TXT_SERIE, TXT_CORRELATIVO, FLAG_CARGA, COD_MND, NUM_RUC_EMIS, NUM_IDEN_RECP, COD_TIP_NIF_RECP, NOM_RZN_SOC_RECP, "
            + "MNT_TOT_GRAVADAS, MNT_TOT_IGV, MNT_TOT, FEC_EMIS, HORA_EMIS, COD_TIP_FRMPGO, MNTO_CRDT_TTAL) "
            + $"VALUES ({clave}, '1', '01', 'F501', '{correlativo}', {flag}, 'PEN', '20100000001', '20600000002', '6', 'CLIENTE S.A.C.', 100, 18, 118, '2026-12-10', '10:15:00', '2', 118);"
            + "INSERT INTO tbl_inter_detalle (NUM_CPE_INTERMEDIA, COD_CLIENTE_EMIS, NUM_LIN_ITEM, COD_UNID_ITEM, CANT_UNID_ITEM, VAL_VTA_ITEM, COD_TIP_AFECT_IGV_ITEM, PRC_VTA_UNIT_ITEM, MNT_IGV_ITEM, TXT_DESCR_ITEM, VAL_UNIT_ITEM, IMPORTE_TOTAL_ITEM) "
            + $"VALUES ({clave}, '1', 1, 'NIU', 1, 60, '10', 70.8, 10.8, 'ITEM A', 60, 70.8), ({clave}, '1', 2, 'NIU', 2, 40, '10', 23.6, 7.2, 'ITEM B', 20, 47.2);";

        /// <summary>
        /// Opens a new ClsConexionMysql for every query and returns the whole result table.
        /// </summary>
        internal static DataTable Filas(string sql) => new ClsConexionMysql().EjecutarConsulta(sql);

        /// <summary>Lineas en el portal de la unica cabecera cargada con esa clave de origen.</summary>
        internal static DataTable LineasEnPortal(int claveOrigen, string tabla = "tbl_cpe_cabecera", string detalle = "tbl_cpe_det_cabecera")
        {
            // Table names are interpolated, so the same helper serves invoice and despatch-guide
            // tables. The origin key is matched on FK_NUM_CPE_INTERMEDIA, which is where both
            // intermediate and invoicer keys end up.
            DataTable cabeceras = Filas($"SELECT NUM_CPE FROM {tabla} WHERE FK_NUM_CPE_INTERMEDIA = {claveOrigen}");
            // Fails the test when the document is missing or was inserted more than once, so every
            // call doubles as the arrives-once check.
            Assert.Single(cabeceras.Rows);
            // Lines are ordered by NUM_LIN_ITEM, so callers can index Rows[0] and Rows[1] as items
            // 1 and 2.
            return Filas($"SELECT * FROM {detalle} WHERE NUM_CPE = {cabeceras.Rows[0]["NUM_CPE"]} ORDER BY NUM_LIN_ITEM");
        }

        /// <summary>
        /// xUnit builds a new instance of the class for each test, so these objects and the reset
        /// in the constructor are fresh per test.
        /// </summary>
        private readonly Cls_Proceso_Carga_BL carga = new Cls_Proceso_Carga_BL();
        private readonly cls_Proceso_CargaWS_BL portal = new cls_Proceso_CargaWS_BL();

        public Cls_Proceso_Carga_BLTests()
        {
            // Empties the tables before each test, so keys, counts and Assert.Single checks see
            // only the rows that test inserts.
            BaseDatos.Reiniciar();
        }

        [Fact]
        public void CargaIntermediaConTexto_LlegaUnaVezYQuedaCargada()
        {
            // Key 8 is seeded with flag 1 instead of 2, so it must not be read; the single
            // anticipo belongs to key 7.
            BaseDatos.Ejecutar(DocIntermedio(7, "00000001") + DocIntermedio(8, "00000002", 1)
                + "INSERT INTO tbl_inter_anticipo VALUES (7, 'F501', '00000099', '10', 20, '02');");
            List<FAC_CABECERA_INTER> cabeceras = new List<FAC_CABECERA_INTER>();
            List<FAC_DET_CABECERA_INTER> detalles = new List<FAC_DET_CABECERA_INTER>();
            List<FAC_CREDITO_CUOTA> cuotas = new List<FAC_CREDITO_CUOTA>();
            List<FAC_ANTICIPO_INTER> anticipos = new List<FAC_ANTICIPO_INTER>();

            // The lists are filled through ref for client code '1'; here the anticipo list uses
            // the intermediate entity type, unlike the invoicer tests.
            Assert.True(carga.InicioCargadeCpesBL(ref cabeceras, ref detalles, ref cuotas, ref anticipos, "1"));
            // Only document 7 carries an anticipo, so exactly one is loaded, with the correlative
            // of the seeded row.
            Assert.Equal("00000099", Assert.Single(anticipos).Txt_correlativo_anticipo);
            // Only headers and details go to the portal in this overload; the cuota and anticipo
            // lists read above are not passed.
            Assert.True(portal.Obj_Insertar_Cabecera_PortalBL(cabeceras, detalles));
            // Flagging runs after the portal insert, and it is what stops the re-read at the end
            // from returning document 7 again.
            Assert.True(carga.ActualizarFlagCarga_BL(cabeceras));

            DataTable lineas = LineasEnPortal(7);
            Assert.Equal(new object[] { "ITEM A", "ITEM B" }, new object[] { lineas.Rows[0]["TXT_DESCR_ITEM"], lineas.Rows[1]["TXT_DESCR_ITEM"] });
            Assert.Equal(47.20m, lineas.Rows[1]["IMPORTE_TOTAL_ITEM"]);
            // One portal header in total confirms that document 8, still at flag 1, was skipped.
            DataTable cabecera = Filas("SELECT * FROM tbl_cpe_cabecera");
            Assert.Single(cabecera.Rows);
            Assert.Equal(118m, cabecera.Rows[0]["MNT_TOT"]);
            // The flag moves from 2 to 3 once the document is marked as loaded.
            Assert.Equal("3", Filas("SELECT FLAG_CARGA FROM tbl_inter_cabecera WHERE NUM_CPE_INTERMEDIA = 7").Rows[0][0].ToString());

            // Only the header list is cleared before reading again; an empty result shows that
            // rows at flag 3 are no longer picked up.
            cabeceras.Clear();
            carga.InicioCargadeCpesBL(ref cabeceras, ref detalles, ref cuotas, ref anticipos, "1");
            Assert.Empty(cabeceras);
        }

        [Fact]
        public void CargaIntermediaConTexto_PrimeraCabeceraYaEnElPortal_DevuelveFalse()
        {
            // The portal already holds a header with the same type, client, series and correlative
            // as document 7, but with no origin key.
            BaseDatos.Ejecutar(DocIntermedio(7, "00000001") + DocIntermedio(9, "00000003")
                + "INSERT INTO tbl_cpe_cabecera (COD_TIP_CPE, COD_CLIENTE_EMIS, TXT_SERIE, TXT_CORRELATIVO, FEC_EMIS) VALUES ('01', '1', 'F501', '00000001', '2026-12-10');");
            List<FAC_CABECERA_INTER> cabeceras = new List<FAC_CABECERA_INTER>();
            List<FAC_DET_CABECERA_INTER> detalles = new List<FAC_DET_CABECERA_INTER>();
            List<FAC_CREDITO_CUOTA> cuotas = new List<FAC_CREDITO_CUOTA>();
            List<FAC_ANTICIPO_INTER> anticipos = new List<FAC_ANTICIPO_INTER>();
            carga.InicioCargadeCpesBL(ref cabeceras, ref detalles, ref cuotas, ref anticipos, "1");

            // The insert reports false because of the duplicate, yet document 9 is still written
            // with both lines, so one clash does not stop the rest of the batch.
            Assert.False(portal.Obj_Insertar_Cabecera_PortalBL(cabeceras, detalles));

            Assert.Equal(2, LineasEnPortal(9).Rows.Count);
        }

        [Fact]
        public void CargaIntermediaUbl21_LlevaCuotasAnticiposYRetencion_UnaVez()
        {
            // Two cuotas of 59 add up to the header's credit total of 118, and the retention is 3
            // percent of 118, which gives 3.54.
            BaseDatos.Ejecutar(DocIntermedio(7, "00000001")
                + "INSERT INTO tbl_inter_cuota VALUES (7, 1, 59, '2027-01-10'), (7, 2, 59, '2027-02-10');"
                + "INSERT INTO tbl_inter_anticipo VALUES (7, 'F501', '00000099', '10', 20, '02');"
                + "INSERT INTO tbl_inter_retencion VALUES (7, '62', '0.03', 118, 3.54);");
            List<WS_FAC_CABECERA_INTER_BE> cabeceras = new List<WS_FAC_CABECERA_INTER_BE>();
            List<WS_FAC_DET_CABECERA_INTER_BE> detalles = new List<WS_FAC_DET_CABECERA_INTER_BE>();
            List<WS_FAC_ANTICIPO_INTER_BE> anticipos = new List<WS_FAC_ANTICIPO_INTER_BE>();
            List<WS_FAC_CREDITO_CUOTA_INTER_BE> cuotas = new List<WS_FAC_CREDITO_CUOTA_INTER_BE>();

            // This read call takes anticipos before cuotas, while the portal insert below takes
            // cuotas before anticipos.
            Assert.True(carga.InicioCargadeCpes_Intermedia_BL(ref cabeceras, ref detalles, ref anticipos, ref cuotas, "1"));
            Assert.True(portal.Obj_Insertar_Cabecera_Intermedia_Portal_UBL_2_1_BL(cabeceras, detalles, cuotas, anticipos));
            // Marks the intermediate rows as loaded, which is why the read at the end comes back
            // empty.
            Assert.True(carga.ActualizarFlagCarga_Intermedia_BL(cabeceras));

            Assert.Equal(2, LineasEnPortal(7).Rows.Count);
            DataRow cabecera = Filas("SELECT * FROM tbl_cpe_cabecera").Rows[0];
            // Payment form, credit total and issue time are carried over from the intermediate
            // header; HORA_EMIS is compared as text.
            Assert.Equal(("2", 118m, "10:15:00"), (cabecera["COD_TIP_FRMPGO"].ToString(), (decimal)cabecera["MNTO_CRDT_TTAL"], cabecera["HORA_EMIS"].ToString()));
            string clave = cabecera["NUM_CPE"].ToString();
            // Cuota, anticipo and retention rows are found by the portal NUM_CPE, not by the
            // intermediate key.
            DataTable cuotasPortal = Filas("SELECT * FROM tbl_cpe_credito_cuota WHERE NUM_CPE = " + clave + " ORDER BY NUM_CUOTA");
            Assert.Equal(2, cuotasPortal.Rows.Count);
            // Rows[1] is cuota 2 because of ORDER BY NUM_CUOTA, and its due date must come back as
            // a DateTime.
            Assert.Equal(new System.DateTime(2027, 2, 10), cuotasPortal.Rows[1]["FCHA_CTA"]);
            Assert.Equal(20m, Filas("SELECT MONTO FROM tbl_cpe_anticipo WHERE NUM_CPE = " + clave).Rows[0][0]);
            Assert.Equal(3.54m, Filas("SELECT RETENCION_MONTO FROM tbl_cpe_retencion WHERE NUM_CPE = " + clave).Rows[0][0]);

            cabeceras.Clear();
            carga.InicioCargadeCpes_Intermedia_BL(ref cabeceras, ref detalles, ref anticipos, ref cuotas, "1");
            Assert.Empty(cabeceras);
        }

        [Fact]
        public void CargaIntermediaUbl21_ComunicacionDeBaja_MarcaElComprobanteAunqueLlegueAntes()
        {
            // Key 6 carries baja data (COD_IDEN_CB, FEC_GENER_BAJA and a motive) for the same
            // series and correlative as document 7, and it has the lower key.
            BaseDatos.Ejecutar(DocIntermedio(7, "00000001")
                + "INSERT INTO tbl_inter_cabecera (NUM_CPE_INTERMEDIA, COD_CLIENTE_EMIS, COD_TIP_CPE, TXT_SERIE, TXT_CORRELATIVO, COD_IDEN_CB, FLAG_CARGA, FEC_EMIS, FEC_GENER_BAJA, TXT_DESCR_MOTIVO_BAJA) "
                + "VALUES (6, '1', '01', 'F501', '00000001', 'RA', 2, '2026-12-10', '2026-12-12', 'ERROR EN RUC');");
            List<WS_FAC_CABECERA_INTER_BE> cabeceras = new List<WS_FAC_CABECERA_INTER_BE>();
            List<WS_FAC_DET_CABECERA_INTER_BE> detalles = new List<WS_FAC_DET_CABECERA_INTER_BE>();
            List<WS_FAC_ANTICIPO_INTER_BE> anticipos = new List<WS_FAC_ANTICIPO_INTER_BE>();
            List<WS_FAC_CREDITO_CUOTA_INTER_BE> cuotas = new List<WS_FAC_CREDITO_CUOTA_INTER_BE>();

            carga.InicioCargadeCpes_Intermedia_BL(ref cabeceras, ref detalles, ref anticipos, ref cuotas, "1");
            Assert.True(portal.Obj_Insertar_Cabecera_Intermedia_Portal_UBL_2_1_BL(cabeceras, detalles, cuotas, anticipos));

            // Only one portal header may exist afterwards, and it must carry the baja fields, so
            // the baja row updates the comprobante instead of adding a second header.
            DataTable portalCpe = Filas("SELECT COD_IDEN_CB, FEC_GENER_BAJA, TXT_DESCR_MOTIVO_BAJA FROM tbl_cpe_cabecera");
            Assert.Single(portalCpe.Rows);
            Assert.Equal(("RA", new System.DateTime(2026, 12, 12), "ERROR EN RUC"), (portalCpe.Rows[0][0].ToString(), (System.DateTime)portalCpe.Rows[0][1], portalCpe.Rows[0][2].ToString()));
        }

        [Fact]
        public void CargaIntermediaTipada_UnComprobanteRepetidoNoImpideLosDemas()
        {
            // The portal row already linked to origin key 1 matches document 7 by type, client,
            // series and correlative.
            BaseDatos.Ejecutar(DocIntermedio(7, "00000001") + DocIntermedio(8, "00000002")
                + "INSERT INTO tbl_cpe_cabecera (FK_NUM_CPE_INTERMEDIA, COD_TIP_CPE, COD_CLIENTE_EMIS, TXT_SERIE, TXT_CORRELATIVO, FEC_EMIS) VALUES (1, '01', '1', 'F501', '00000001', '2026-12-10');");
            List<WS_FAC_CABECERA_INTER_BE> cabeceras = new List<WS_FAC_CABECERA_INTER_BE>();
            List<WS_FAC_DET_CABECERA_INTER_BE> detalles = new List<WS_FAC_DET_CABECERA_INTER_BE>();
            List<WS_FAC_CREDITO_CUOTA_INTER_BE> cuotas = new List<WS_FAC_CREDITO_CUOTA_INTER_BE>();
            List<WS_FAC_ANTICIPO_INTER_BE> anticipos = new List<WS_FAC_ANTICIPO_INTER_BE>();
            carga.InicioCargadeCpes_Intermedia_BL(ref cabeceras, ref detalles, ref anticipos, ref cuotas, "1");

            // This overload takes cuotas but no anticipos; it returns false for the duplicate
            // while document 8 still goes in.
            Assert.False(portal.Obj_Insertar_Cabecera_Intermedia_PortalBL(cabeceras, detalles, cuotas));

            // Neither a header nor detail rows may exist for key 7, so the refused document leaves
            // no lines behind.
            Assert.Empty(Filas("SELECT * FROM tbl_cpe_cabecera WHERE FK_NUM_CPE_INTERMEDIA = 7").Rows);
            Assert.Equal(2, LineasEnPortal(8).Rows.Count);
            Assert.Empty(Filas("SELECT * FROM tbl_cpe_det_cabecera WHERE FK_NUM_CPE_INTERMEDIA = 7").Rows);
        }

        /// <summary>
        /// Invoicer header with key 3 and two lines whose amounts match DocIntermedio. No load flag
        /// is written, and the tests still expect the document to be read.
        /// </summary>
        private const string DocFacturador =
            "INSERT INTO tbl_fact_cabecera (NUM_CPE, COD_CLIENTE_EMIS, COD_TIP_CPE, TXT_SERIE, TXT_CORRELATIVO, COD_MND, NUM_IDEN_RECP, COD_TIP_NIF_RECP, NOM_RZN_SOC_RECP, MNT_TOT_GRAVADAS, MNT_TOT_IGV, MNT_TOT, FEC_EMIS, COD_TIP_FRMPGO) "
            + "VALUES (3, '1', '01', 'F502', '00000010', 'PEN', '20600000002', '6', 'CLIENTE S.A.C.', 100, 18, 118, '2026-12-11', '1');"
            + "INSERT INTO tbl_fact_det_cabecera (NUM_CPE, COD_CLIENTE_EMIS, NUM_LIN_ITEM, COD_UNID_ITEM, CANT_UNID_ITEM, VAL_VTA_ITEM, COD_TIP_AFECT_IGV_ITEM, PRC_VTA_UNIT_ITEM, MNT_IGV_ITEM, TXT_DESCR_ITEM, VAL_UNIT_ITEM, IMPORTE_TOTAL_ITEM) "
            + "VALUES (3, '1', 1, 'NIU', 1, 60, '10', 70.8, 10.8, 'SERVICIO A', 60, 70.8), (3, '1', 2, 'NIU', 2, 40, '10', 23.6, 7.2, 'SERVICIO B', 20, 47.2);";

        [Fact]
        public void CargaFacturador_LlegaConSusLineasUnaVezYQuedaCargada()
        {
            BaseDatos.Ejecutar(DocFacturador);
            DataTable emisores = new DataTable();
            // The emitter lookup fills the table through ref and must return client code '1', the
            // code that the later reads use.
            Assert.True(carga.ConsultaEmisor_BL(ref emisores));
            Assert.Equal("1", emisores.Rows[0]["COD_CLIENTE"].ToString());
            List<FAC_CABECERA_INTER> cabeceras = new List<FAC_CABECERA_INTER>();
            List<FAC_DET_CABECERA_INTER> detalles = new List<FAC_DET_CABECERA_INTER>();
            List<FAC_CREDITO_CUOTA> cuotas = new List<FAC_CREDITO_CUOTA>();
            List<FAC_ANTICIPO> anticipos = new List<FAC_ANTICIPO>();

            // Invoicer reads use FAC_ANTICIPO rather than the intermediate anticipo type.
            Assert.True(carga.InicioCarga_Cpes_Facturador_BL(ref cabeceras, ref detalles, ref cuotas, ref anticipos, "1"));
            Assert.True(portal.Obj_Insertar_Cabecera_Facturador_PortalBL(cabeceras, detalles));
            Assert.True(carga.objActualizar_Flag_Carga_Facturador_BL(cabeceras));

            // The invoicer NUM_CPE 3 ends up in the portal column FK_NUM_CPE_INTERMEDIA, which is
            // what LineasEnPortal searches.
            DataTable lineas = LineasEnPortal(3);
            Assert.Equal(2, lineas.Rows.Count);
            Assert.Equal("SERVICIO B", lineas.Rows[1]["TXT_DESCR_ITEM"]);
            cabeceras.Clear();
            carga.InicioCarga_Cpes_Facturador_BL(ref cabeceras, ref detalles, ref cuotas, ref anticipos, "1");
            Assert.Empty(cabeceras);
        }

        [Fact]
        public void CargaFacturadorEnUnaLlamada_LlevaLineasCuotasYAnticipos()
        {
            BaseDatos.Ejecutar(DocFacturador);
            List<FAC_CABECERA_INTER> cabeceras = new List<FAC_CABECERA_INTER>();
            List<FAC_DET_CABECERA_INTER> detalles = new List<FAC_DET_CABECERA_INTER>();
            List<FAC_CREDITO_CUOTA> cuotasFacturador = new List<FAC_CREDITO_CUOTA>();
            List<FAC_ANTICIPO> anticiposFacturador = new List<FAC_ANTICIPO>();
            carga.InicioCarga_Cpes_Facturador_BL(ref cabeceras, ref detalles, ref cuotasFacturador, ref anticiposFacturador, "1");
            // Cuotas and anticipos are built by hand with string fields; the portal must store
            // MNTO_CRDT_CTA '118.00' as the decimal 118 and keep the anticipo series as given.
            List<FAC_CREDITO_CUOTA_INTER> cuotas = new List<FAC_CREDITO_CUOTA_INTER> { new FAC_CREDITO_CUOTA_INTER { NUM_CUOTA = "1", MNTO_CRDT_CTA = "118.00", FCH_CTA = "2027-01-15" } };
            List<FAC_ANTICIPO_INTER> anticipos = new List<FAC_ANTICIPO_INTER> { new FAC_ANTICIPO_INTER { Txt_serie_anticipo = "F502", Txt_correlativo_anticipo = "00000001", Mnt_anticipo = "10.00", Cod_afectacion_igv = "10", Txt_cod_cpe_anticipo = "02" } };

            // A single call that writes header, lines, cuotas and anticipos together, unlike
            // Obj_Insertar_Cabecera_Facturador_PortalBL.
            Assert.True(portal.Obj_InsertarCabecera_Facturador_PortalBL(cabeceras, detalles, cuotas, anticipos));

            Assert.Equal(2, LineasEnPortal(3).Rows.Count);
            Assert.Equal(118m, Filas("SELECT MNT_CRDT_CTA FROM tbl_cpe_credito_cuota").Rows[0][0]);
            Assert.Equal("F502", Filas("SELECT TXT_SERIE FROM tbl_cpe_anticipo").Rows[0][0]);
        }

        [Fact]
        public void CargaGuiasFacturador_LlegaConSusLineasUnaVezYQuedaCargada()
        {
            // Source columns differ from the portal's: ID_MOTIVO goes to COD_MOT_TRASALADO,
            // TXT_NOMBRE_PROD to TXT_DESCR_ITEM and DEC_CANTIDAD to CANT_UNID_ITEM, as the asserts
            // below check.
            BaseDatos.Ejecutar("INSERT INTO tbl_fact_guia_remision (ID_GUIA, ID_EMISOR, TXT_SERIE, TXT_CORRELATIVO, NUM_RUC_REM, NUM_RUC_DEST, NOM_RZN_SOC_DEST, FEC_EMISION, FEC_TRASLADO, MNT_TOT_PESO_BRUTO, ID_MOTIVO) "
                + "VALUES (4, '1', 'T501', '00000001', '20100000001', '20600000002', 'CLIENTE S.A.C.', '2026-12-11', '2026-12-12', 25.5, '01');"
                + "INSERT INTO tbl_fact_det_guia_remision (ID_GUIA, INT_LINEA, TXT_CODIGO_PROD, TXT_NOMBRE_PROD, DEC_CANTIDAD, COD_UNID_ITEM) VALUES (4, 1, 'P1', 'CAJAS', 10, 'NIU'), (4, 2, 'P2', 'BOLSAS', 5, 'NIU');");
            ICollection<FAC_CABECERA_GUIA_REMISION> guias = new List<FAC_CABECERA_GUIA_REMISION>();

            // No portal insert call is made in this test, yet the portal guide tables hold the
            // guide afterwards.
            Assert.True(carga.InicioCarga_Cpes_Facturador_GuiaRemision_BL(ref guias, "1"));
            Assert.Single(guias);
            foreach (FAC_CABECERA_GUIA_REMISION guia in guias)
                Assert.True(carga.objActualizar_Flag_Carga_Facturador_GuiaRemision_BL(guia.FK_NUM_CPE_INTERMEDIA));
            // Flagging by the literal key '4' must also return true, even after the loop above.
            Assert.True(carga.objActualizar_Flag_Carga_Facturador_GuiaRemision_BL("4"));

            // Despatch-guide tables are passed in place of the invoice defaults.
            DataTable lineas = LineasEnPortal(4, "tbl_cpe_cabecera_guia_remision", "tbl_cpe_det_guia_remision");
            Assert.Equal(new object[] { "CAJAS", 5m }, new[] { lineas.Rows[0]["TXT_DESCR_ITEM"], lineas.Rows[1]["CANT_UNID_ITEM"] });
            Assert.Equal(("01", 25.5m), ((string)Filas("SELECT COD_MOT_TRASALADO FROM tbl_cpe_cabecera_guia_remision").Rows[0][0], (decimal)Filas("SELECT MNT_TOT_PESO_BRUTO FROM tbl_cpe_cabecera_guia_remision").Rows[0][0]));
            // Reading again after the flag update must return no guides.
            guias.Clear();
            carga.InicioCarga_Cpes_Facturador_GuiaRemision_BL(ref guias, "1");
            Assert.Empty(guias);
        }
    }
}
