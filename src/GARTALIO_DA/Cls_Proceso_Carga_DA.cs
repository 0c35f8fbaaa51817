using GARTALIO_BE;
using System;
using System.Collections.Generic;
using System.Data;
using GARTALIO_UTIL;
using MySqlConnector;

namespace GARTALIO_DA
{
    public class Cls_Proceso_Carga_DA
    {
        /// <summary>
        /// Ejecuta la consulta; un error se registra y devuelve false (varios llamadores no lo capturan).
        /// </summary>
        private static bool Consultar(ref DataTable dt, string sql, params MySqlParameter[] parametros)
        {
            try
            {
                return new ClsConexionMysql().EjecutarConsulta(ref dt, sql, parametros);
            }
            catch (Exception ex)
            {
                ClsLog.Debug("Error en la carga al portal: " + ex.Message);
                return false;
            }
        }

        public bool ActualizarFlagCarga_DA(int FK_NUM_CPE)
        {
            DataTable dt = new DataTable();
            return Consultar(ref dt, "UPDATE tbl_inter_cabecera SET FLAG_CARGA = 3 WHERE NUM_CPE_INTERMEDIA = @num", new MySqlParameter("@num", FK_NUM_CPE));
        }

        public bool ActualizarFlagCarga_Intermedia_DA(int p0) { throw new NotImplementedException(); }
        public bool ConsultaClientesFacturador_DA(ref DataTable oData)
        {
            return Consultar(ref oData, "SELECT COD_CLIENTE, NUM_RUC_EMIS, NOM_RZN_SOC_EMIS FROM tbl_cliente ORDER BY COD_CLIENTE");
        }

        public bool ConsultaClientesPortal_DA(ref DataTable oData) { throw new NotImplementedException(); }
        public bool ObjClsConsultaAnticipo_Intermedia_DA(ref DataTable Otbl, string pnumcpe)
        {
            return Consultar(ref Otbl, "SELECT * FROM tbl_inter_anticipo WHERE NUM_CPE_INTERMEDIA = @num", new MySqlParameter("@num", pnumcpe));
        }

        public bool ObjClsConsultaCred_Cuota_Intermedia_DA(ref DataTable Otbl, string pnumcpe)
        {
            return Consultar(ref Otbl, "SELECT * FROM tbl_inter_cuota WHERE NUM_CPE_INTERMEDIA = @num ORDER BY NUM_CUOTA", new MySqlParameter("@num", pnumcpe));
        }

        public bool ObjClsConsultaDet_BD_Intermedia_DA(ref DataTable Otbl, string pnumcpe, string codCli)
        {
            return Consultar(ref Otbl, "SELECT * FROM tbl_inter_detalle WHERE NUM_CPE_INTERMEDIA = @num AND COD_CLIENTE_EMIS = @cli ORDER BY NUM_LIN_ITEM", new MySqlParameter("@num", pnumcpe), new MySqlParameter("@cli", codCli));
        }

        public bool ObjClsConsultaRetenciones_Intermedia_DA(ref DataTable Otbl, string pnumcpe)
        {
            return Consultar(ref Otbl, "SELECT * FROM tbl_inter_retencion WHERE NUM_CPE_INTERMEDIA = @num", new MySqlParameter("@num", pnumcpe));
        }

        public bool ObjClsConsulta_BD_Intermedia_DA(ref DataTable Otbl, string codCli)
        {
            return Consultar(ref Otbl, "SELECT *, '' AS COD_ERROR_SUNAT FROM tbl_inter_cabecera WHERE COD_CLIENTE_EMIS = @cli AND FLAG_CARGA = 2 ORDER BY NUM_CPE_INTERMEDIA", new MySqlParameter("@cli", codCli));
        }

        public bool ObjConsulta_Cargar_Anticipo_DA(ref DataTable Otbl, string pnumcpe)
        {
            return Consultar(ref Otbl, "SELECT * FROM tbl_inter_anticipo WHERE NUM_CPE_INTERMEDIA = @num", new MySqlParameter("@num", pnumcpe));
        }

        public bool ObjConsulta_Cargar_Anticipos_DA(ref DataTable Otbl, string pnumcpe)
        {
            return Consultar(ref Otbl, "SELECT * FROM tbl_fact_anticipo WHERE NUM_CPE = @num", new MySqlParameter("@num", pnumcpe));
        }

        public bool ObjConsulta_Cargar_Credito_cuotas_DA(ref DataTable Otbl, string pnumcpe)
        {
            return Consultar(ref Otbl, "SELECT * FROM tbl_fact_credito_cuota WHERE NUM_CPE = @num ORDER BY NUM_CUOTA", new MySqlParameter("@num", pnumcpe));
        }

        public bool ObjConsulta_Cargar_Detalle_cabecera_DA(ref DataTable Otbl, string pnumcpe, string codCli)
        {
            return Consultar(ref Otbl, "SELECT * FROM tbl_fact_det_cabecera WHERE NUM_CPE = @num AND COD_CLIENTE_EMIS = @cli ORDER BY NUM_LIN_ITEM", new MySqlParameter("@num", pnumcpe), new MySqlParameter("@cli", codCli));
        }

        public bool ObjConsulta_Cargar_Detalle_cabecera_GuiaRemision_DA(ref DataTable Otbl, string pnumcpe)
        {
            return Consultar(ref Otbl, "SELECT * FROM tbl_fact_det_guia_remision WHERE ID_GUIA = @num ORDER BY INT_LINEA", new MySqlParameter("@num", pnumcpe));
        }

        public bool ObjConsulta_Cargar_Retenciones_DA(ref DataTable Otbl, string pnumcpe)
        {
            return Consultar(ref Otbl, "SELECT * FROM tbl_fact_retencion WHERE NUM_CPE = @num", new MySqlParameter("@num", pnumcpe));
        }

        public bool ObjConsulta_Cargar_cabecera_DA(ref DataTable Otbl, string codCli)
        {
            return Consultar(ref Otbl, "SELECT * FROM tbl_fact_cabecera WHERE COD_CLIENTE_EMIS = @cli AND FLAG_CARGA = '0' ORDER BY NUM_CPE", new MySqlParameter("@cli", codCli));
        }

        public bool ObjConsulta_Cargar_cabecera_GuiaRemision_DA(ref DataTable Otbl, string codCli)
        {
            return Consultar(ref Otbl, "SELECT * FROM tbl_fact_guia_remision WHERE ID_EMISOR = @cli AND FLAG_CARGA = '0' ORDER BY ID_GUIA", new MySqlParameter("@cli", codCli));
        }

        public bool ObjInsertar_Cpes_CB_Intermedia_DA(FAC_CABECERA_INTER oCabecera, ref string mensaje) { throw new NotImplementedException(); }
        public bool ObjInsertar_Cpes_Intermedia_DA(FAC_CABECERA_INTER oCabecera, ICollection<FAC_DET_CABECERA_INTER> ldetalles, ICollection<FAC_CREDITO_CUOTA_INTER> lcreditoCuota, ICollection<FAC_ANTICIPO_INTER> lanticipos, ref string mensaje) { throw new NotImplementedException(); }
        public bool ObjInsertar_Cpes_Notas_Intermedia_DA(FAC_CABECERA_INTER oCabecera, ICollection<FAC_DET_CABECERA_INTER> ldetalles, ICollection<FAC_CREDITO_CUOTA_INTER> listaCreditoCuota, ref string mensaje) { throw new NotImplementedException(); }
        public bool objActualizar_Flag_Carga_Facturador_DA(int p0)
        {
            DataTable dt = new DataTable();
            return Consultar(ref dt, "UPDATE tbl_fact_cabecera SET FLAG_CARGA = '1' WHERE NUM_CPE = @num", new MySqlParameter("@num", p0));
        }

        public bool objActualizar_Flag_Carga_Facturador_GuiaRemision_DA(string pNumCpe)
        {
            DataTable dt = new DataTable();
            return Consultar(ref dt, "START TRANSACTION; "
                + "INSERT INTO tbl_cpe_cabecera_guia_remision (FK_NUM_CPE_INTERMEDIA, COD_TIP_CPE, COD_CLIENTE_EMIS, TXT_SERIE, TXT_CORRELATIVO, NUM_RUC_REM, NOM_RZN_SOC_REM, COD_TIP_NIF_REM, NUM_RUC_DEST, NOM_RZN_SOC_DEST, COD_TIP_NIF_DEST, NUM_RUC_PROV, NOM_RZN_SOC_PROV, COD_TIP_NIF_PROV, FEC_EMIS, HORA_EMIS, COD_UBI_PARTIDA, TXT_DOMICILIO_PARTIDA, TXT_DOMICILIO_LLEGADA, COD_UBI_LLEGADA, "
                + "TRANS_NUM_CONTENEDOR, TRANS_CONDUCT_COD_TIP_NIF, TRANS_CONDUCT_NUM_IDEN, TRANS_TXT_PLACA, TRANS_TXT_NOMBRE, TRANS_TXT_RUC, TRANS_COD_TIP_NIF, TRANS_FEC_INI, TRANS_COD_TIP_MODALIDAD, CANT_BULTOS_EXPOR, COD_UNID_PESO_BRUTO, MNT_TOT_PESO_BRUTO, OBSERVACIONES, TXT_DESC_MOTIV_TRAS, COD_MOT_TRASALADO, DATO_EXTRA_1, DATO_EXTRA_2, DATO_EXTRA_3, DATO_EXTRA_4) "
                + "SELECT ID_GUIA, COD_TIP_CPE, ID_EMISOR, TXT_SERIE, TXT_CORRELATIVO, NUM_RUC_REM, NOM_RZN_SOC_REM, COD_TIP_NIF_REM, NUM_RUC_DEST, NOM_RZN_SOC_DEST, COD_TIP_NIF_DEST, NUM_RUC_PROV, NOM_RZN_SOC_PROV, COD_TIP_NIF_PROV, FEC_EMISION, HORA_EMIS, COD_UBI_PARTIDA, TXT_DOMICILIO_PARTIDA, TXT_DOMICILIO_LLEGADA, COD_UBI_LLEGADA, "
                + "TRANS_NUM_CONTENEDOR, TRANS_CONDUCT_COD_TIP_NIF, TRANS_CONDUCT_NUM_IDEN, TXT_PLACA, TRANS_TXT_NOMBRE, TRANS_TXT_RUC, TRANS_COD_TIP_NIF, FEC_TRASLADO, TRANS_COD_TIP_MODALIDAD, CANT_BULTOS_EXPOR, COD_UNID_PESO_BRUTO, MNT_TOT_PESO_BRUTO, TXT_OBSERVACION, TXT_DESC_MOTIV_TRAS, ID_MOTIVO, DATO_EXTRA_1, DATO_EXTRA_2, DATO_EXTRA_3, DATO_EXTRA_4 "
                + "FROM tbl_fact_guia_remision WHERE ID_GUIA = @id AND FLAG_CARGA = '0'; "
                + "INSERT INTO tbl_cpe_det_guia_remision (NUM_CPE, FK_CPE_INTERMEDIA, COD_CLIENTE_EMIS, NUM_LIN_ITEM, COD_ITEM, TXT_DESCR_ITEM, COD_PROD_SUNAT, CANT_UNID_ITEM, COD_UNID_ITEM, DATO_EXTRA_1, DATO_EXTRA_2, DATO_EXTRA_3, DATO_EXTRA_4) "
                + "SELECT p.NUM_CPE, d.ID_GUIA, f.ID_EMISOR, d.INT_LINEA, d.TXT_CODIGO_PROD, d.TXT_NOMBRE_PROD, d.COD_PROD_SUNAT, d.DEC_CANTIDAD, d.COD_UNID_ITEM, d.DATO_EXTRA_1, d.DATO_EXTRA_2, d.DATO_EXTRA_3, d.DATO_EXTRA_4 "
                + "FROM tbl_fact_det_guia_remision d JOIN tbl_fact_guia_remision f ON f.ID_GUIA = d.ID_GUIA AND f.FLAG_CARGA = '0' "
                + "JOIN tbl_cpe_cabecera_guia_remision p ON p.FK_NUM_CPE_INTERMEDIA = f.ID_GUIA AND p.COD_CLIENTE_EMIS = f.ID_EMISOR WHERE d.ID_GUIA = @id; "
                + "UPDATE tbl_fact_guia_remision SET FLAG_CARGA = '1' WHERE ID_GUIA = @id; COMMIT;", new MySqlParameter("@id", pNumCpe));
        }

    }
}
