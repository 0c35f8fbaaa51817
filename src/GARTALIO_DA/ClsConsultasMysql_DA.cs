using GARTALIO_BE;
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Data;
using GARTALIO_UTIL;

namespace GARTALIO_DA
{
    public class ClsConsultasMysql_DA
    {
        public bool ActualizarFlag_RespDA(string p0, string p1, string p2, string p3, string codCli) { throw new NotImplementedException(); }
        public bool ActualizarFlag_RespRetencionDA(string cod_tip_cpe, string est_proceso, string fk_num_cpe_intermedia, string codCli) { throw new NotImplementedException(); }
        public bool ConsultaCantidadComunicacionesBaja_DA(ref DataTable oData) { throw new NotImplementedException(); }
        public bool ConsultaCantidadCorreosPendientes_DA(ref DataTable oData) { throw new NotImplementedException(); }
        public bool ConsultaCantidadCpesGuiaRemisionPorCargar_DA(ref DataTable oData) { throw new NotImplementedException(); }
        public bool ConsultaCantidadCpesGuiaRemisionPorDeclarar_DA(ref DataTable oData) { throw new NotImplementedException(); }
        public bool ConsultaCantidadCpesPorDeclarar_DA(ref DataTable oData) { throw new NotImplementedException(); }
        public bool ConsultaCantidadCpesPorGenerarResumen_DA(ref DataTable oData) { throw new NotImplementedException(); }
        public bool ConsultaCantidadTicketsBaja_DA(ref DataTable oData) { throw new NotImplementedException(); }
        public bool ConsultaCantidadTicketsResumPendientes_DA(ref DataTable oData) { throw new NotImplementedException(); }
        public bool ConsultaClientesInter_DA(ref DataTable oData)
        {
            return new ClsConexionMysql().EjecutarConsulta(ref oData, "SELECT * FROM tbl_cliente ORDER BY COD_CLIENTE");
        }
        public bool ConsultaClientesPortal_DA(ref DataTable oData)
        {
            return new ClsConexionMysql().EjecutarConsulta(ref oData, "SELECT * FROM tbl_cliente WHERE TXT_VERS_UBL = '2.0' ORDER BY COD_CLIENTE");
        }
        public bool ConsultaClientesPortal_UBL_2_1_DA(ref DataTable oData)
        {
            return new ClsConexionMysql().EjecutarConsulta(ref oData, "SELECT * FROM tbl_cliente WHERE TXT_VERS_UBL = '2.1' ORDER BY COD_CLIENTE");
        }
        /// <summary>Inserta una linea del comprobante del portal numCpe_portal.</summary>
        public bool InsertDetalleCabecera_MYSQL_DA(int num_lin_item, string cod_unid_item, decimal cant_unid_item, decimal val_vta_item, string cod_tip_afect_igv_item, decimal prc_vta_unit_item, string mnt_dscto_item, decimal mnt_igv_item, string txt_descr_item, string cod_item, decimal val_unit_item, string cod_tip_sist_isc, decimal mnt_isc_item, int NumCpe, string codcliente, string numCpe_portal)
        {
            DataTable dt = new DataTable();
            List<MySqlParameter> pars = new List<MySqlParameter>();
            string sql = cls_Proceso_CargaWS_DA.Insert("tbl_cpe_det_cabecera", CAMPOS_DET, pars, num_lin_item, cod_unid_item, cant_unid_item, val_vta_item, cod_tip_afect_igv_item, prc_vta_unit_item, mnt_dscto_item, mnt_igv_item, txt_descr_item, cod_item, val_unit_item, cod_tip_sist_isc, mnt_isc_item, NumCpe, codcliente, numCpe_portal);
            return Ejecutar(ref dt, sql, pars);
        }
        public bool ObjActualizarCliente_Portal_DA(string numruc, string nom_rzn_social, string txt_dom_fis_emis, string txt_urb_emis, string txt_dpto_emis, string txt_prov_emis, string txt_distr_emis, string cod_ubi_emis, string resolucion)
        {
            DataTable dt = new DataTable();
            return new ClsConexionMysql().EjecutarConsulta(ref dt, "UPDATE tbl_cliente SET NOM_RZN_SOC_EMIS = @rzn, TXT_DMCL_FISC_EMIS = @dmcl, TXT_URB_EMIS = @urb, TXT_DPTO_EMIS = @dpto, " +
                "TXT_PROV_EMIS = @prov, TXT_DISTR_EMIS = @distr, COD_UBI_EMIS = @ubi, TXT_RESOLUCION_SUNAT = @resol WHERE NUM_RUC_EMIS = @ruc",
                new MySqlParameter("@ruc", numruc), new MySqlParameter("@rzn", nom_rzn_social), new MySqlParameter("@dmcl", txt_dom_fis_emis), new MySqlParameter("@urb", txt_urb_emis),
                new MySqlParameter("@dpto", txt_dpto_emis), new MySqlParameter("@prov", txt_prov_emis), new MySqlParameter("@distr", txt_distr_emis), new MySqlParameter("@ubi", cod_ubi_emis), new MySqlParameter("@resol", resolucion));
        }
        public bool ObjActualizarParam_Logo_DiasEnvio_SunatDA(string wsNomService, string vRutaPlantilla, string vPassCertificado, string vNomCertificado, string vRutaTemporal, string vTemplateFirmado, string vFlagdiasResumen, string vFlagdiasBaja, string vFlagdiasFact_Boleta, string vRutaPDF, string vLogo, string vnumintentos, string vflagmanual, string vflagHomologacion, string cod_cli)
        {
            return GuardarParametros(cod_cli, "001", wsNomService, "006", vFlagdiasResumen, "011", vRutaTemporal, "012", vRutaPlantilla, "013", vTemplateFirmado,
                "014", vPassCertificado, "015", vNomCertificado, "016", vFlagdiasBaja, "017", vFlagdiasFact_Boleta, "018", vRutaPDF, "020", vnumintentos,
                "021", vflagmanual, "022", vflagHomologacion, "023", vLogo);
        }
        public bool ObjActualizar_SunatDA(string wsUser, string wsPass, string vCorreo, string vContra, string vSMTP, string vPuerto, string vSSL, string vCorreo_Contribuyente, string cod_cli)
        {
            return GuardarParametros(cod_cli, "004", wsUser, "005", wsPass, "007", vCorreo, "008", vContra, "009", vSMTP, "010", vPuerto, "024", vSSL, "025", vCorreo_Contribuyente);
        }

        /// <summary>Escribe los pares codigo, valor en los parametros del cliente (crea los que falten).</summary>
        private static bool GuardarParametros(string cod_cli, params string[] codigoValor)
        {
            DataTable dt = new DataTable();
            List<MySqlParameter> parametros = new List<MySqlParameter> { new MySqlParameter("@cli", cod_cli) };
            List<string> filas = new List<string>();
            for (int i = 0; i < codigoValor.Length; i += 2)
            {
                filas.Add("(@cli, @c" + i + ", @v" + i + ")");
                parametros.Add(new MySqlParameter("@c" + i, codigoValor[i]));
                parametros.Add(new MySqlParameter("@v" + i, codigoValor[i + 1]));
            }
            return new ClsConexionMysql().EjecutarConsulta(ref dt, "INSERT INTO tbl_parametros (COD_CLIENTE, COD_PARAMETRO, TXT_VALOR_PARAMETRO) VALUES " +
                string.Join(", ", filas) + " ON DUPLICATE KEY UPDATE TXT_VALOR_PARAMETRO = VALUES(TXT_VALOR_PARAMETRO)", parametros.ToArray());
        }
        public bool ObjConsultaEstado_CpesEnvioSunat_DA(ref DataTable oData, string codCli) { throw new NotImplementedException(); }
        public bool ObjConsultaEstado_EnvioPortalCpes_DA(ref DataTable listaMysql, string codCli, string cod_escenario) { throw new NotImplementedException(); }
        public bool ObjConsultaEstado_SUNAT_DA(ref DataTable oData, string codCli) { throw new NotImplementedException(); }
        public bool ObjConsultaResp_CpesEnvioSunat_DA(ref DataTable listaMysql, string codCli, string cod_escenario) { throw new NotImplementedException(); }
        public bool ObjConsultaResp_CpesEnvioSunat_Retencion_DA(ref DataTable listaMysql, string codCli) { throw new NotImplementedException(); }
        public bool ObjConsultar_Cliente_DA(ref DataTable oData, string numruc)
        {
            return new ClsConexionMysql().EjecutarConsulta(ref oData, "SELECT * FROM tbl_cliente WHERE NUM_RUC_EMIS = @ruc", new MySqlParameter("@ruc", numruc));
        }
        public bool ObjConsultar_SUNAT_DA(ref DataTable oData, string numruc)
        {
            return new ClsConexionMysql().EjecutarConsulta(ref oData, "SELECT p.COD_PARAMETRO, p.TXT_VALOR_PARAMETRO FROM tbl_parametros p INNER JOIN tbl_cliente c ON c.COD_CLIENTE = p.COD_CLIENTE " +
                "WHERE c.NUM_RUC_EMIS = @ruc AND p.COD_PARAMETRO IN ('004', '005', '007', '008', '009', '010', '024', '025') ORDER BY p.COD_PARAMETRO",
                new MySqlParameter("@ruc", numruc));
        }
        /// <summary>
        /// Copia al portal una cabecera de la BD intermedia (clave de origen num_cpe), la marca cargada
        /// en la BD intermedia y deja la nueva clave en Dtbl, columna "LAST_INSERT_ID()".
        /// </summary>
        public bool ObjInsertarCabeceraMysql_DA(ref DataTable Dtbl, string num_cpe, string cod_tip_cpe, string cod_mnd, string cod_estado_doc, string cod_estado_sunat, string cod_error_sunat, string cod_cliente_emis, string txt_serie, string txt_correlativo, string cod_tip_escenario, string txt_placa, string num_iden_recp, string cod_tip_nif_recp, string nom_rzn_soc_recp, string txt_dmcl_fisc_receptor, decimal mnt_gravadas, decimal mnt_inafectas, decimal mnt_exoneradas, decimal mnt_gratuitas, decimal mnt_tot_desc_gol, decimal mnt_tot_igv, decimal mnt_tot_igv_isc, decimal mnt_tot_base_imponible, decimal mnt_tot_percepcion, decimal mnt_tot_a_percibir, decimal mnt_tot, string txt_descr_motivo_baja, string cod_tip_nc_nd_ref, string txt_correlativo_cpe_ref, string txt_serie_ref, string cod_cpe_ref, string txt_sustento, string fec_emis_form, string fec_recep_form, string flag_num_int, string flag_env_boletas, string cod_iden_cb, string cod_iden_rd, string cod_iden_com_baja, string fec_generar_baja_f, string txt_correo_adq, string flag_correo, string txt_resp)
        {
            List<MySqlParameter> pars = new List<MySqlParameter> { new MySqlParameter("@fk", num_cpe) };
            string sql = cls_Proceso_CargaWS_DA.Insert("tbl_cpe_cabecera", CAMPOS_CAB, pars, num_cpe, cod_tip_cpe, cod_mnd, cod_estado_doc, cod_estado_sunat, cod_error_sunat, cod_cliente_emis, txt_serie, txt_correlativo, cod_tip_escenario, txt_placa, num_iden_recp, cod_tip_nif_recp, nom_rzn_soc_recp, txt_dmcl_fisc_receptor,
                mnt_gravadas, mnt_inafectas, mnt_exoneradas, mnt_gratuitas, mnt_tot_desc_gol, mnt_tot_igv, mnt_tot_igv_isc, mnt_tot_base_imponible, mnt_tot_percepcion, mnt_tot_a_percibir, mnt_tot,
                txt_descr_motivo_baja, cod_tip_nc_nd_ref, txt_correlativo_cpe_ref, txt_serie_ref, cod_cpe_ref, txt_sustento, fec_emis_form, fec_recep_form, flag_num_int, flag_env_boletas, cod_iden_cb, cod_iden_rd, cod_iden_com_baja, fec_generar_baja_f, txt_correo_adq, flag_correo, txt_resp);
            return Ejecutar(ref Dtbl, "START TRANSACTION; " + sql + "UPDATE tbl_inter_cabecera SET FLAG_CARGA = 3 WHERE NUM_CPE_INTERMEDIA = @fk; COMMIT; SELECT LAST_INSERT_ID();", pars);
        }
        public bool ObjQueryInsertarCliente_DA(string numruc, string nom_rzn_social, string txt_dom_fis_emis, string txt_urb_emis, string txt_dpto_emis, string txt_prov_emis, string txt_distr_emis, string cod_ubi_emis)
        {
            DataTable dt = new DataTable();
            return new ClsConexionMysql().EjecutarConsulta(ref dt, "INSERT INTO tbl_cliente (NUM_RUC_EMIS, NOM_RZN_SOC_EMIS, TXT_DMCL_FISC_EMIS, TXT_URB_EMIS, TXT_DPTO_EMIS, TXT_PROV_EMIS, TXT_DISTR_EMIS, COD_UBI_EMIS) " +
                "VALUES (@ruc, @rzn, @dmcl, @urb, @dpto, @prov, @distr, @ubi)",
                new MySqlParameter("@ruc", numruc), new MySqlParameter("@rzn", nom_rzn_social), new MySqlParameter("@dmcl", txt_dom_fis_emis), new MySqlParameter("@urb", txt_urb_emis),
                new MySqlParameter("@dpto", txt_dpto_emis), new MySqlParameter("@prov", txt_prov_emis), new MySqlParameter("@distr", txt_distr_emis), new MySqlParameter("@ubi", cod_ubi_emis));
        }
        public bool ObtenerClienteParametro_Sunat_DA(ref DataTable otbl, string pcodcliente)
        {
            return new Cls_Parametros_DA().ObtenerParametrosDA(ref otbl, pcodcliente);
        }
        /// <summary>
        /// Ultimo voucher (clave intermedia, NUM_VOUCHER) de las cabeceras del cliente que llegaron al
        /// portal desde la BD intermedia; sin fila si no hay ninguna.
        /// </summary>
        public bool objConsultaUltimoRegistroMYsql_DA(ref DataTable Otbl, string codCli)
        {
            return Ejecutar(ref Otbl, "SELECT p.FK_NUM_CPE_INTERMEDIA AS NUM_VOUCHER FROM tbl_cpe_cabecera p " + DESDE_INTERMEDIA
                + "WHERE p.COD_CLIENTE_EMIS = @cli ORDER BY p.FK_NUM_CPE_INTERMEDIA DESC LIMIT 1", new List<MySqlParameter> { new MySqlParameter("@cli", codCli) });
        }
        /// <summary>Ultimo voucher (clave intermedia) de las lineas que llegaron al portal desde la BD intermedia.</summary>
        public bool objConsultarUltimoDetalleMYsql_DA(ref DataTable otbl)
        {
            return Ejecutar(ref otbl, "SELECT d.FK_NUM_CPE_INTERMEDIA AS NUM_VOUCHER FROM tbl_cpe_det_cabecera d JOIN tbl_cpe_cabecera p ON p.NUM_CPE = d.NUM_CPE " + DESDE_INTERMEDIA
                + "ORDER BY d.FK_NUM_CPE_INTERMEDIA DESC LIMIT 1", new List<MySqlParameter>());
        }

        private const string CAMPOS_CAB = "FK_NUM_CPE_INTERMEDIA COD_TIP_CPE COD_MND COD_ESTADO_DOC COD_ESTADO_SUNAT COD_ERROR_SUNAT COD_CLIENTE_EMIS TXT_SERIE TXT_CORRELATIVO COD_TIP_ESCENARIO TXT_PLACA NUM_IDEN_RECP COD_TIP_NIF_RECP NOM_RZN_SOC_RECP TXT_DMCL_FISC_RECEP"
            + " MNT_TOT_GRAVADAS MNT_TOT_INAFECTAS MNT_TOT_EXONERADAS MNT_TOT_GRATUITAS MNT_TOT_DESC_GLOBAL MNT_TOT_IGV MNT_TOT_IGV_ISC MNT_TOT_BASE_IMPONIBLE MNT_TOT_PERCEPCION MNT_TOT_A_PERCIBIR MNT_TOT"
            + " TXT_DESCR_MOTIVO_BAJA COD_TIP_NC_ND_REF TXT_CORRELATIVO_CPE_REF TXT_SERIE_REF COD_CPE_REF TXT_SUSTENTO FEC_EMIS FEC_RECP_DOC1 FLAG_NUM_INT FLAG_ENVIO_BOLETAS COD_IDEN_CB COD_IDEN_RD COD_IDEN_COM_BAJA FEC_GENER_BAJA TXT_CORREO_ADQUIRIENTE FLAG_CORREO TXT_RESP";
        private const string CAMPOS_DET = "NUM_LIN_ITEM COD_UNID_ITEM CANT_UNID_ITEM VAL_VTA_ITEM COD_TIP_AFECT_IGV_ITEM PRC_VTA_UNIT_ITEM MNT_DSCTO_ITEM MNT_IGV_ITEM TXT_DESCR_ITEM COD_ITEM VAL_UNIT_ITEM COD_TIP_SIST_ISC MNT_ISC_ITEM FK_NUM_CPE_INTERMEDIA COD_CLIENTE_EMIS NUM_CPE";
        /// <summary>Une la cabecera del portal p con la cabecera intermedia de la que salio.</summary>
        private const string DESDE_INTERMEDIA = "JOIN tbl_inter_cabecera i ON i.NUM_CPE_INTERMEDIA = p.FK_NUM_CPE_INTERMEDIA AND i.COD_CLIENTE_EMIS = p.COD_CLIENTE_EMIS "
            + "AND i.COD_TIP_CPE = p.COD_TIP_CPE AND i.TXT_SERIE = p.TXT_SERIE AND i.TXT_CORRELATIVO = p.TXT_CORRELATIVO ";

        /// <summary>Los llamadores de la carga no capturan errores: se registran y se devuelve false.</summary>
        private static bool Ejecutar(ref DataTable dt, string sql, List<MySqlParameter> pars)
        {
            try
            {
                return new ClsConexionMysql().EjecutarConsulta(ref dt, sql, pars.ToArray());
            }
            catch (Exception ex)
            {
                dt = new DataTable();
                ClsLog.Debug("Error en la carga al portal: " + ex.Message);
                return false;
            }
        }
    }
}
