using GARTALIO_BE;
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Data;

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
        public bool InsertDetalleCabecera_MYSQL_DA(int num_lin_item, string cod_unid_item, decimal cant_unid_item, decimal val_vta_item, string cod_tip_afect_igv_item, decimal prc_vta_unit_item, string mnt_dscto_item, decimal mnt_igv_item, string txt_descr_item, string cod_item, decimal val_unit_item, string cod_tip_sist_isc, decimal mnt_isc_item, int NumCpe, string codcliente, string numCpe_portal) { throw new NotImplementedException(); }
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
        public bool ObjInsertarCabeceraMysql_DA(ref DataTable Dtbl, string num_cpe, string cod_tip_cpe, string cod_mnd, string cod_estado_doc, string cod_estado_sunat, string cod_error_sunat, string cod_cliente_emis, string txt_serie, string txt_correlativo, string cod_tip_escenario, string txt_placa, string num_iden_recp, string cod_tip_nif_recp, string nom_rzn_soc_recp, string txt_dmcl_fisc_receptor, decimal mnt_gravadas, decimal mnt_inafectas, decimal mnt_exoneradas, decimal mnt_gratuitas, decimal mnt_tot_desc_gol, decimal mnt_tot_igv, decimal mnt_tot_igv_isc, decimal mnt_tot_base_imponible, decimal mnt_tot_percepcion, decimal mnt_tot_a_percibir, decimal mnt_tot, string txt_descr_motivo_baja, string cod_tip_nc_nd_ref, string txt_correlativo_cpe_ref, string txt_serie_ref, string cod_cpe_ref, string txt_sustento, string fec_emis_form, string fec_recep_form, string flag_num_int, string flag_env_boletas, string cod_iden_cb, string cod_iden_rd, string cod_iden_com_baja, string fec_generar_baja_f, string txt_correo_adq, string flag_correo, string txt_resp) { throw new NotImplementedException(); }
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
        public bool objConsultaUltimoRegistroMYsql_DA(ref DataTable Otbl, string codCli) { throw new NotImplementedException(); }
        public bool objConsultarUltimoDetalleMYsql_DA(ref DataTable otbl) { throw new NotImplementedException(); }
    }
}
