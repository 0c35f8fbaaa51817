using GARTALIO_BE;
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
        public bool ConsultaClientesInter_DA(ref DataTable oData) { throw new NotImplementedException(); }
        public bool ConsultaClientesPortal_DA(ref DataTable oData) { throw new NotImplementedException(); }
        public bool ConsultaClientesPortal_UBL_2_1_DA(ref DataTable oData) { throw new NotImplementedException(); }
        public bool InsertDetalleCabecera_MYSQL_DA(int num_lin_item, string cod_unid_item, decimal cant_unid_item, decimal val_vta_item, string cod_tip_afect_igv_item, decimal prc_vta_unit_item, string mnt_dscto_item, decimal mnt_igv_item, string txt_descr_item, string cod_item, decimal val_unit_item, string cod_tip_sist_isc, decimal mnt_isc_item, int NumCpe, string codcliente, string numCpe_portal) { throw new NotImplementedException(); }
        public bool ObjActualizarCliente_Portal_DA(string numruc, string nom_rzn_social, string txt_dom_fis_emis, string txt_urb_emis, string txt_dpto_emis, string txt_prov_emis, string txt_distr_emis, string cod_ubi_emis, string resolucion) { throw new NotImplementedException(); }
        public bool ObjActualizarParam_Logo_DiasEnvio_SunatDA(string wsNomService, string vRutaPlantilla, string vPassCertificado, string vNomCertificado, string vRutaTemporal, string vTemplateFirmado, string vFlagdiasResumen, string vFlagdiasBaja, string vFlagdiasFact_Boleta, string vRutaPDF, string vLogo, string vnumintentos, string vflagmanual, string vflagHomologacion, string cod_cli) { throw new NotImplementedException(); }
        public bool ObjActualizar_SunatDA(string wsUser, string wsPass, string vCorreo, string vContra, string vSMTP, string vPuerto, string vSSL, string vCorreo_Contribuyente, string cod_cli) { throw new NotImplementedException(); }
        public bool ObjConsultaEstado_CpesEnvioSunat_DA(ref DataTable oData, string codCli) { throw new NotImplementedException(); }
        public bool ObjConsultaEstado_EnvioPortalCpes_DA(ref DataTable listaMysql, string codCli, string cod_escenario) { throw new NotImplementedException(); }
        public bool ObjConsultaEstado_SUNAT_DA(ref DataTable oData, string codCli) { throw new NotImplementedException(); }
        public bool ObjConsultaResp_CpesEnvioSunat_DA(ref DataTable listaMysql, string codCli, string cod_escenario) { throw new NotImplementedException(); }
        public bool ObjConsultaResp_CpesEnvioSunat_Retencion_DA(ref DataTable listaMysql, string codCli) { throw new NotImplementedException(); }
        public bool ObjConsultar_Cliente_DA(ref DataTable oData, string numruc) { throw new NotImplementedException(); }
        public bool ObjConsultar_SUNAT_DA(ref DataTable oData, string numruc) { throw new NotImplementedException(); }
        public bool ObjInsertarCabeceraMysql_DA(ref DataTable Dtbl, string num_cpe, string cod_tip_cpe, string cod_mnd, string cod_estado_doc, string cod_estado_sunat, string cod_error_sunat, string cod_cliente_emis, string txt_serie, string txt_correlativo, string cod_tip_escenario, string txt_placa, string num_iden_recp, string cod_tip_nif_recp, string nom_rzn_soc_recp, string txt_dmcl_fisc_receptor, decimal mnt_gravadas, decimal mnt_inafectas, decimal mnt_exoneradas, decimal mnt_gratuitas, decimal mnt_tot_desc_gol, decimal mnt_tot_igv, decimal mnt_tot_igv_isc, decimal mnt_tot_base_imponible, decimal mnt_tot_percepcion, decimal mnt_tot_a_percibir, decimal mnt_tot, string txt_descr_motivo_baja, string cod_tip_nc_nd_ref, string txt_correlativo_cpe_ref, string txt_serie_ref, string cod_cpe_ref, string txt_sustento, string fec_emis_form, string fec_recep_form, string flag_num_int, string flag_env_boletas, string cod_iden_cb, string cod_iden_rd, string cod_iden_com_baja, string fec_generar_baja_f, string txt_correo_adq, string flag_correo, string txt_resp) { throw new NotImplementedException(); }
        public bool ObjQueryInsertarCliente_DA(string numruc, string nom_rzn_social, string txt_dom_fis_emis, string txt_urb_emis, string txt_dpto_emis, string txt_prov_emis, string txt_distr_emis, string cod_ubi_emis) { throw new NotImplementedException(); }
        public bool ObtenerClienteParametro_Sunat_DA(ref DataTable otbl, string pcodcliente) { throw new NotImplementedException(); }
        public bool objConsultaUltimoRegistroMYsql_DA(ref DataTable Otbl, string codCli) { throw new NotImplementedException(); }
        public bool objConsultarUltimoDetalleMYsql_DA(ref DataTable otbl) { throw new NotImplementedException(); }
    }
}
