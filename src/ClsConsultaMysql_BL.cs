/*
 * Business-layer wrappers that sit between callers and the data-access classes, creating a fresh
 * data-access object on every call and keeping no state between calls. The insert path reads
 * header rows from a DataTable and converts their columns to strings, decimals and formatted date
 * text. It inserts each header into the portal and reads the new id from a LAST_INSERT_ID()
 * column. It then uses that id to insert the header's lines, which are fetched from the
 * intermediate database. Most other methods forward their arguments and ref DataTables to one
 * data-access call and turn exceptions into false, while ConsultaEstado_Cpes throws instead. The
 * ConsultaCantidad methods judge success only by whether the filled table has rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GARTALIO_BE;
using GARTALIO_DA;

namespace TALLETIA
{
    /// <summary>
    /// Has no fields, and every method builds its own data-access objects, so a new instance
    /// behaves the same as any other; ConsultaEstado_Cpes relies on this by creating one.
    /// </summary>
    public class ClsConsultaMysql_BL
    {
        /// <summary>
        /// Copies every header row of Otbl into the portal and then copies that header's lines from
        /// the intermediate database. The return value is true only when every insert performed
        /// succeeded. numCpe_portal ends holding the portal id of the last header inserted.
        /// </summary>
        public bool ObjInsertarTblCabeceraMysql_BL(DataTable Otbl,ref string numCpe_portal)
        {
            // Starts false for an empty table, so the method reports failure when there is nothing
            // to copy and leaves numCpe_portal untouched. Otherwise it starts true and is ANDed
            // with each insert result.
            bool InsertCabecera = Otbl.Rows.Count > 0;
            // Both tables are created once and passed by ref for every header:
            // dtUltimoCpe_cabecera receives the row holding the new portal id, and
            // dtUltimoCpe_detalle the lines fetched from the intermediate database.
            DataTable dtUltimoCpe_cabecera = new DataTable();
            DataTable dtUltimoCpe_detalle = new DataTable();
            Cls_Consulta_BD_Intermedia_BL oConsultaBD_Intermedia = new Cls_Consulta_BD_Intermedia_BL();

            foreach (DataRow Row in Otbl.Rows)
            {
   
                // Text columns go through ToString, so a DBNull value becomes an empty string
                // instead of failing.
                string num_cpe_intermedia= Row["NUM_CPE_INTERMEDIA"].ToString();
                string cod_tip_cpe= Row["COD_TIP_CPE"].ToString();   
                string cod_mnd= Row["COD_MND"].ToString();      
                string cod_estado_doc= Row["COD_ESTADO_DOC"].ToString();      
                string cod_estado_sunat= Row["COD_ESTADO_SUNAT"].ToString();         
                string cod_error_sunat= Row["COD_ERROR_SUNAT"].ToString();     
                string cod_cliente_emis= Row["COD_CLIENTE_EMIS"].ToString(); 
                string txt_serie= Row["TXT_SERIE"].ToString();          
                string txt_correlativo= Row["TXT_CORRELATIVO"].ToString();    
                string cod_tip_escenario= Row["COD_TIP_ESCENARIO"].ToString();  
                string txt_placa= Row["TXT_PLACA"].ToString();       
                string num_iden_recp= Row["NUM_IDEN_RECP"].ToString();    
                string cod_tip_nif_recp= Row["COD_TIP_NIF_RECP"].ToString(); 
                string nom_rzn_soc_recp= Row["NOM_RZN_SOC_RECP"].ToString();   
                string txt_dmcl_fisc_receptor= Row["TXT_DMCL_FISC_RECEP"].ToString();   

                // Amounts are parsed from their string form with the current culture. An empty or
                // DBNull amount makes Convert.ToDecimal throw FormatException, and with no try
                // block in this method the exception reaches the caller.
                decimal mnt_tot_gravadas= Convert.ToDecimal(Row["MNT_TOT_GRAVADAS"].ToString());    
                decimal mnt_tot_inafectas= Convert.ToDecimal(Row["MNT_TOT_INAFECTAS"].ToString());   
                decimal mnt_tot_exoneradas= Convert.ToDecimal(Row["MNT_TOT_EXONERADAS"].ToString());   
                decimal mnt_tot_gratuitas= Convert.ToDecimal(Row["MNT_TOT_GRATUITAS"].ToString());   
                decimal mnt_tot_des_global= Convert.ToDecimal(Row["MNT_TOT_DESC_GLOBAL"].ToString());  
                decimal mnt_tot_igv= Convert.ToDecimal(Row["MNT_TOT_IGV"].ToString());        
                decimal mnt_tot_igv_isc= Convert.ToDecimal(Row["MNT_TOT_IGV_ISC"].ToString());       
                decimal mnt_tot_base_imp= Convert.ToDecimal(Row["MNT_TOT_BASE_IMPONIBLE"].ToString()); 
                decimal mnt_tot_percepcion= Convert.ToDecimal(Row["MNT_TOT_PERCEPCION"].ToString()); 
                decimal mnt_tot_percibir= Convert.ToDecimal(Row["MNT_TOT_A_PERCIBIR"].ToString());  
                decimal mntTotal= Convert.ToDecimal(Row["MNT_TOT"].ToString()); 
                string txt_motivo_baja= Row["TXT_DESCR_MOTIVO_BAJA"].ToString(); 
                string cod_tip_nc_nc_ref= Row["COD_TIP_NC_ND_REF"].ToString();
                string txt_correlativo_ref= Row["TXT_CORRELATIVO_CPE_REF"].ToString();

                string txt_serie_ref= Row["TXT_SERIE_REF"].ToString();
                string cod_cpe_ref= Row["COD_CPE_REF"].ToString();
                string txt_sustento= Row["TXT_SUSTENTO"].ToString();


                // Dates are sent as text in 24-hour yyyy-MM-dd HH:mm:ss form with seconds. A
                // DBNull in FEC_EMIS or FEC_RECP_DOC1 makes Convert.ToDateTime throw
                // InvalidCastException.
                string fec_emis = Convert.ToDateTime(Row["FEC_EMIS"]).ToString("yyyy-MM-dd HH:mm:ss");
                string fec_recep = Convert.ToDateTime(Row["FEC_RECP_DOC1"]).ToString("yyyy-MM-dd HH:mm:ss");;
                string flag_num_int = Row["FLAG_NUM_INT"].ToString();
                string flag_env_boletas = Row["FLAG_ENVIO_BOLETAS"].ToString();
                string cod_iden_cb = Row["COD_IDEN_CB"].ToString();               //Para Comunicacion de Baja
                string cod_iden_rd = Row["COD_IDEN_RD"].ToString();               //Para Resumen de documentos
                string cod_iden_com_baja = Row["COD_IDEN_COM_BAJA"].ToString();

                // Unlike the other dates, FEC_GENER_BAJA may be absent. DBNull or an empty string
                // yields the literal text 0000-00-00 00:00:00, and only a present value is
                // converted and formatted like fec_emis.
                string fecGenBaja;
                if (Row["FEC_GENER_BAJA"] is DBNull) { fecGenBaja = "0000-00-00 00:00:00"; }
                else if(Row["FEC_GENER_BAJA"].ToString()=="") { fecGenBaja = "0000-00-00 00:00:00"; }
                else { fecGenBaja= Convert.ToDateTime(Row["FEC_GENER_BAJA"]).ToString("yyyy-MM-dd HH:mm:ss"); }

                string txt_correo_adq = Row["TXT_CORREO_ADQUIRIENTE"].ToString();//correo
                string flag_correo = Row["FLAG_CORREO"].ToString();
                string txt_resp = Row["TXT_RESP"].ToString();

                // A new data-access object is made for each header, and it also performs that
                // header's line inserts below.
                ClsConsultasMysql_DA otblConsultasMySQL= new ClsConsultasMysql_DA();
                // &= evaluates the insert every time, so after a failure later headers are still
                // inserted but the result stays false. For example, results true, false, true give
                // false.
                InsertCabecera &= otblConsultasMySQL.ObjInsertarCabeceraMysql_DA(ref dtUltimoCpe_cabecera, num_cpe_intermedia, cod_tip_cpe
                    , cod_mnd, cod_estado_doc, cod_estado_sunat, cod_error_sunat, cod_cliente_emis, txt_serie, txt_correlativo
                    , cod_tip_escenario, txt_placa, num_iden_recp, cod_tip_nif_recp, nom_rzn_soc_recp, txt_dmcl_fisc_receptor
                    , mnt_tot_gravadas, mnt_tot_inafectas, mnt_tot_exoneradas, mnt_tot_gratuitas, mnt_tot_des_global
                    , mnt_tot_igv, mnt_tot_igv_isc, mnt_tot_base_imp, mnt_tot_percepcion, mnt_tot_percibir, mntTotal
                    , txt_motivo_baja,cod_tip_nc_nc_ref,txt_correlativo_ref, txt_serie_ref,cod_cpe_ref,txt_sustento
                    , fec_emis, fec_recep
                    , flag_num_int, flag_env_boletas, cod_iden_cb, cod_iden_rd
                    , cod_iden_com_baja, fecGenBaja, txt_correo_adq, flag_correo, txt_resp);

                // Reads the id the data layer returned in a column literally named
                // LAST_INSERT_ID(). If that table comes back with no rows, Rows[0] throws.
                numCpe_portal= dtUltimoCpe_cabecera.Rows[0]["LAST_INSERT_ID()"].ToString();

                // Lines are looked up by the header's intermediate number and emitting client
                // code, not by the portal id just obtained.
                oConsultaBD_Intermedia.ObjClsConsulta_Det_BD_Intermedia_BL(ref dtUltimoCpe_detalle, Row["NUM_CPE_INTERMEDIA"].ToString(), Row["COD_CLIENTE_EMIS"].ToString());
                // A header with no lines is still counted as inserted, and InsertCabecera keeps
                // the results so far.
                if (dtUltimoCpe_detalle.Rows.Count > 0)
                {
                    foreach (DataRow detalle in dtUltimoCpe_detalle.Rows)
                    {
                        // Convert.ToInt16 limits line numbers to -32768..32767 even though the
                        // variable is int, so 40000 throws OverflowException. NUM_CPE_INTERMEDIA
                        // below is parsed as Int32.
                        int num_lin_item= Convert.ToInt16(detalle["NUM_LIN_ITEM"].ToString());
                        string cod_unid_item= detalle["COD_UNID_ITEM"].ToString();
                        decimal cant_unid_item= Convert.ToDecimal(detalle["CANT_UNID_ITEM"].ToString());
                        decimal val_vta_item= Convert.ToDecimal(detalle["VAL_VTA_ITEM"].ToString());
                        string cod_tip_afect_igv= detalle["COD_TIP_AFECT_IGV_ITEM"].ToString();
                        decimal prc_vta_unit= Convert.ToDecimal(detalle["PRC_VTA_UNIT_ITEM"].ToString());
                        // The discount stays text while the other amounts are decimals, so an
                        // empty discount does not throw here.
                        string mnt_descto= detalle["MNT_DSCTO_ITEM"].ToString();
                        decimal mnt_igv= Convert.ToDecimal(detalle["MNT_IGV_ITEM"].ToString());
                        string txt_descr= detalle["TXT_DESCR_ITEM"].ToString();
                        string cod_item= detalle["COD_ITEM"].ToString();
                        decimal val_unit_item= Convert.ToDecimal(detalle["VAL_UNIT_ITEM"].ToString());
                        string cod_tip_sist_isc= detalle["COD_TIP_SIST_ISC"].ToString();
                        decimal mnt_isc_item= Convert.ToDecimal(detalle["MNT_ISC_ITEM"].ToString());
                        int fk_num_cpe_int= Convert.ToInt32(detalle["NUM_CPE_INTERMEDIA"].ToString());
                        string fk_cod_cli_emis= detalle["COD_CLIENTE_EMIS"].ToString();


                        // Links each line to the portal header through numCpe_portal. A failed line
                        // makes the method's return value false.
                        InsertCabecera &= otblConsultasMySQL.InsertDetalleCabecera_MYSQL_DA(num_lin_item, cod_unid_item, cant_unid_item, val_vta_item
                            , cod_tip_afect_igv, prc_vta_unit, mnt_descto, mnt_igv, txt_descr, cod_item, val_unit_item, cod_tip_sist_isc, mnt_isc_item
                            , fk_num_cpe_int, fk_cod_cli_emis, numCpe_portal);

                    }
                }
            }
            
            return InsertCabecera;
        }
        /// <summary>
        /// Inserts each row of Otbl as a line of portal header numCpe. It returns false for an
        /// empty table, and otherwise true only when every row was inserted.
        /// </summary>
        public bool ObjInsertarTblDetalleMysql_BL(DataTable Otbl,string numCpe)
        {
            bool InsertarDetalle = Otbl.Rows.Count > 0;

            foreach (DataRow detalle in Otbl.Rows)
            {
                // Same column conversions as the line loop in ObjInsertarTblCabeceraMysql_BL,
                // including the Int16 range for NUM_LIN_ITEM and no try block around them.
                int num_lin_item = Convert.ToInt16(detalle["NUM_LIN_ITEM"].ToString());
                string cod_unid_item = detalle["COD_UNID_ITEM"].ToString();
                decimal cant_unid_item = Convert.ToDecimal(detalle["CANT_UNID_ITEM"].ToString());
                decimal val_vta_item = Convert.ToDecimal(detalle["VAL_VTA_ITEM"].ToString());
                string cod_tip_afect_igv = detalle["COD_TIP_AFECT_IGV_ITEM"].ToString();
                decimal prc_vta_unit = Convert.ToDecimal(detalle["PRC_VTA_UNIT_ITEM"].ToString());
                string mnt_descto = detalle["MNT_DSCTO_ITEM"].ToString();
                decimal mnt_igv = Convert.ToDecimal(detalle["MNT_IGV_ITEM"].ToString());
                string txt_descr = detalle["TXT_DESCR_ITEM"].ToString();
                string cod_item = detalle["COD_ITEM"].ToString();
                decimal val_unit_item = Convert.ToDecimal(detalle["VAL_UNIT_ITEM"].ToString());
                string cod_tip_sist_isc = detalle["COD_TIP_SIST_ISC"].ToString();
                decimal mnt_isc_item = Convert.ToDecimal(detalle["MNT_ISC_ITEM"].ToString());
                int fk_num_cpe_int = Convert.ToInt32(detalle["NUM_CPE_INTERMEDIA"].ToString());
                string fk_cod_cli_emis = detalle["COD_CLIENTE_EMIS"].ToString();

                // A fresh data-access object is created for each row.
                ClsConsultasMysql_DA otblConsultasMySQL = new ClsConsultasMysql_DA();
                // &= still attempts every remaining row after a failed insert, but the result
                // stays false; numCpe ties every row to the same portal header.
                InsertarDetalle &= otblConsultasMySQL.InsertDetalleCabecera_MYSQL_DA(num_lin_item, cod_unid_item, cant_unid_item, val_vta_item
                    , cod_tip_afect_igv, prc_vta_unit, mnt_descto, mnt_igv, txt_descr, cod_item, val_unit_item, cod_tip_sist_isc, mnt_isc_item
                    , fk_num_cpe_int, fk_cod_cli_emis, numCpe);
             
            }

            return InsertarDetalle;
        }

        /// <summary>
        /// Wraps the data-layer lookup of the latest header for a client. It returns what the data
        /// layer reported, and false on an exception.
        /// </summary>
        public bool objUltimoRegistroMYsqlCabecera_BL(ref DataTable Otbl, string codCli)
        {
            bool respuesta = false;
            ClsConsultasMysql_DA OdtConsultaMysql = new ClsConsultasMysql_DA();

            try
            {
                // Any value the data layer placed in Otbl before throwing stays there for the
                // caller.
                respuesta = OdtConsultaMysql.objConsultaUltimoRegistroMYsql_DA(ref Otbl, codCli);
            }
            catch (Exception ex)
            {
                respuesta = false;
                ex.ToString();
            }
                                        
            return respuesta;
        }

        /// <summary>
        /// Fills otbl with the latest line record and returns the data-layer result.
        /// </summary>
        public bool objUltimoRegistroDetalle_BL(ref DataTable otbl)
        {
            bool respuesta = false;
            ClsConsultasMysql_DA OdtConsultaMysql = new ClsConsultasMysql_DA();
            // There is no try block, so an exception from the data layer reaches the caller,
            // unlike the neighbouring wrappers.
            respuesta = OdtConsultaMysql.objConsultarUltimoDetalleMYsql_DA(ref otbl);
            return respuesta;
        }

        /// <summary>
        /// Returns the data-layer result, and false on an exception.
        /// </summary>
        public bool ObjQueryInsertarCliente_BL(string numruc, string nom_rzn_social, string txt_dom_fis_emis,
                                        string txt_urb_emis, string txt_dpto_emis, string txt_prov_emis,
                                        string txt_distr_emis, string cod_ubi_emis)
        {
            bool respuesta;
            ClsConsultasMysql_DA OdtConsultaMysql = new ClsConsultasMysql_DA();

            try
            {
                // Arguments are forwarded unchanged; the data layer decides what counts as a
                // successful insert.
                respuesta = OdtConsultaMysql.ObjQueryInsertarCliente_DA(numruc, nom_rzn_social, txt_dom_fis_emis,
                                txt_urb_emis, txt_dpto_emis,
                                txt_prov_emis, txt_distr_emis, cod_ubi_emis);
            }
            catch (Exception ex)
            {
                ex.ToString();
                respuesta = false;
            }  
            
            return respuesta;
        }

        /// <summary>
        /// Returns the data-layer result, and false when the update throws.
        /// </summary>
        public bool ObjActualizarCliente_Portal_BL(string numruc, string nom_rzn_social, string txt_dom_fis_emis,
                                                    string txt_urb_emis, string txt_dpto_emis, string txt_prov_emis,
                                                    string txt_distr_emis, string cod_ubi_emis, string resolucion)
        {
            bool resultado = false;
            ClsConsultasMysql_DA OdtConsultaMysql = new ClsConsultasMysql_DA();

            try
            {
                // resolucion is the only argument this update has beyond those of the insert
                // wrapper above.
                resultado = OdtConsultaMysql.ObjActualizarCliente_Portal_DA(numruc, nom_rzn_social, txt_dom_fis_emis,
                                txt_urb_emis, txt_dpto_emis,
                                txt_prov_emis, txt_distr_emis, cod_ubi_emis, resolucion);
            }
            catch (Exception ex)
            {
                ex.ToString();
                resultado = false;
            }

            return resultado;
        }

        /// <summary>
        /// Passes the data-layer result through on success, and an exception yields false.
        /// </summary>
        public bool ObjActualizar_Sunat_BL(string wsUser, string wsPass,
                                string vCorreo, string vContra, string vSMTP, string vPuerto, string vSSL,
                                string vCorreo_Contribuyente, string cod_cli)
        {
            bool resultado = false;
            ClsConsultasMysql_DA OdtConsultaMysql = new ClsConsultasMysql_DA();

            try
            {
                resultado = OdtConsultaMysql.ObjActualizar_SunatDA(wsUser, wsPass,
                                    vCorreo, vContra, vSMTP, vPuerto, vSSL, vCorreo_Contribuyente, cod_cli);
            }
            catch (Exception ex)
            {
                ex.ToString();
                resultado = false;
            }

            return resultado;
        }

        /// <summary>
        /// As in the other updates, the exception path returns false. Success returns the
        /// data-layer result.
        /// </summary>
        public bool ObjActualizarParam_Logo_DiasEnvio_SunatBL(string wsNomService, string vRutaPlantilla,
                                            string vPassCertificado, string vNomCertificado, string vRutaTemporal,
                                            string vTemplateFirmado, string vFlagdiasResumen, string vFlagdiasBaja,
                                            string vFlagdiasFact_Boleta, string vRutaPDF, string vLogo,
                                            string vnumintentos, string vflagmanual, string vflagHomologacion, string cod_cli)
        {
            bool resultado = true;
            ClsConsultasMysql_DA OdtConsultaMysql = new ClsConsultasMysql_DA();

            try
            {
                resultado = OdtConsultaMysql.ObjActualizarParam_Logo_DiasEnvio_SunatDA(wsNomService, vRutaPlantilla,
                                                    vPassCertificado, vNomCertificado, vRutaTemporal,
                                                    vTemplateFirmado, vFlagdiasResumen, vFlagdiasBaja,
                                                    vFlagdiasFact_Boleta, vRutaPDF, vLogo,
                                                    vnumintentos, vflagmanual, vflagHomologacion, cod_cli);
            }
            catch (Exception ex)
            {
                ex.ToString();
                resultado = false;
            }

            return resultado;
        }

        /// <summary>
        /// Lets the data layer fill a new otbl with the client's parameter rows, then copies
        /// TXT_VALOR_PARAMETRO into one FAC_PARAMETROS keyed by COD_PARAMETRO. Each of the codes
        /// 001 through 010 sets one property, other codes are ignored, and a repeated code keeps
        /// the last row's value. lista must be non-null. With no rows nothing is added. The return
        /// value is the data-layer result, or false on an exception, in which case lista may
        /// already hold the object.
        /// </summary>
        public bool ObjObtenerClienteParametro_Sunat_BL(ref DataTable otbl, string pcodcliente, ref List<FAC_PARAMETROS> lista)
        {
            bool respuesta = false;
            ClsConsultasMysql_DA OdtConsultaMysql = new ClsConsultasMysql_DA();
            FAC_PARAMETROS oParametros = new FAC_PARAMETROS();
            // Any table the caller passed in is discarded before the query.
            otbl = new DataTable();

            try
            {
                respuesta = OdtConsultaMysql.ObtenerClienteParametro_Sunat_DA(ref otbl, pcodcliente);

                foreach (DataRow dr in otbl.Rows)
                {
                    // Matching is on exact text, so a value such as 1 or 001 with a trailing space
                    // sets nothing.
                    if (dr["COD_PARAMETRO"].ToString() == "001")
                    {
                        oParametros.VServiceWS = dr["TXT_VALOR_PARAMETRO"].ToString();
                    }
                    else if (dr["COD_PARAMETRO"].ToString() == "002")
                    {
                        oParametros.VServiceMe = dr["TXT_VALOR_PARAMETRO"].ToString();
                    }
                    else if (dr["COD_PARAMETRO"].ToString() == "003")
                    {
                        oParametros.VServiceMethodSummary = dr["TXT_VALOR_PARAMETRO"].ToString();
                    }
                    else if (dr["COD_PARAMETRO"].ToString() == "004")
                    {
                        oParametros.VUsernameWS = dr["TXT_VALOR_PARAMETRO"].ToString();
                    }
                    else if (dr["COD_PARAMETRO"].ToString() == "005")
                    {
                        oParametros.VPasswordWS = dr["TXT_VALOR_PARAMETRO"].ToString();
                    }
                    else if (dr["COD_PARAMETRO"].ToString() == "006")
                    {
                        oParametros.VFlagDiasEmisionResumen = dr["TXT_VALOR_PARAMETRO"].ToString();
                    }
                    else if (dr["COD_PARAMETRO"].ToString() == "007")
                    {
                        oParametros.VCorreo = dr["TXT_VALOR_PARAMETRO"].ToString();
                    }
                    else if (dr["COD_PARAMETRO"].ToString() == "008")
                    {
                        oParametros.VContrasena = dr["TXT_VALOR_PARAMETRO"].ToString();
                    }
                    else if (dr["COD_PARAMETRO"].ToString() == "009")
                    {
                        oParametros.VServerSMTP = dr["TXT_VALOR_PARAMETRO"].ToString();
                    }
                    else if (dr["COD_PARAMETRO"].ToString() == "010")
                    {
                        oParametros.VPuerto = dr["TXT_VALOR_PARAMETRO"].ToString();
                    }

                    // The one oParametros instance, carrying the values of all rows, is added once.
                    if (!lista.Contains(oParametros))
                        lista.Add(oParametros);
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                respuesta = false;
            }

            return respuesta;
        }

        public bool ObjConsulta_SUNAT_BL(ref DataTable oData, string numruc)
        {
            bool respuesta = false;
            ClsConsultasMysql_DA OdtConsultaMysql = new ClsConsultasMysql_DA();

            try
            {
                // oData is whatever the data layer filled for numruc; an exception yields false.
                respuesta = OdtConsultaMysql.ObjConsultar_SUNAT_DA(ref oData, numruc);
            }
            catch (Exception ex)
            {
                ex.ToString();
                respuesta = false;
            }

            return respuesta;
        }

        public bool ObjConsulta_Cliente_BL(ref DataTable oData, string numruc)
        {
            bool respuesta = false;
            ClsConsultasMysql_DA OdtConsultaMysql = new ClsConsultasMysql_DA();

            try
            {
                // Same shape as ObjConsulta_SUNAT_BL, but it calls the client query for numruc.
                respuesta = OdtConsultaMysql.ObjConsultar_Cliente_DA(ref oData, numruc);
            }
            catch (Exception ex)
            {
                ex.ToString();
                respuesta = false;
            }

            return respuesta;
        }

       /// <summary>
       /// Builds one FAC_CABECERA per pending row for cod_cli_emis and appends them to ocabecer,
       /// which must be non-null. A data-layer false is thrown and then caught, so it returns
       /// false. With zero rows the data-layer true is returned and nothing is added. Any
       /// exception, including a bad FEC_EMIS, returns false, but rows added before it stay in the
       /// list.
       /// </summary>
       public static bool ObjObtenerPendienteEnvioCorreo(string cod_cli_emis, ref List<FAC_CABECERA> ocabecer)
        {
            bool ObtenerPendienteEnvioCorreo = false;
            Cls_EnvioCorreo_DA OdtConsultaMysql = new Cls_EnvioCorreo_DA();
            DataTable OdtConsultaMysql2 = new DataTable();


            try
            {
                ObtenerPendienteEnvioCorreo = OdtConsultaMysql.ObtenerPendienteEnvioCorreo_DA(ref OdtConsultaMysql2, cod_cli_emis);

                if (!ObtenerPendienteEnvioCorreo)
                {
                    // The catch below turns this into a false return.
                    throw new InvalidOperationException("Fallo al obtener Cabecera");
                }

                if (OdtConsultaMysql2.Rows.Count > 0)
                {
                    foreach (DataRow dr in OdtConsultaMysql2.AsEnumerable())
                    {
                        FAC_CABECERA oFACCabecera = new FAC_CABECERA();
                        oFACCabecera.COD_ESTD_SUNAT = dr["COD_ESTADO_SUNAT"].ToString();
                        oFACCabecera.COD_CLIENTE_EMIS = dr["COD_CLIENTE_EMIS"].ToString();
                        oFACCabecera.NUM_CPE = dr["NUM_CPE"].ToString();
                        // Only the recipient id is trimmed; the other fields keep their spacing.
                        oFACCabecera.NUM_IDEN_RECP = dr["NUM_IDEN_RECP"].ToString().Trim();
                        oFACCabecera.NOM_RZN_SOC_EMIS = dr["NOM_RZN_SOC_EMIS"].ToString();
                        oFACCabecera.NOM_RZN_SOC_RECP = dr["NOM_RZN_SOC_RECP"].ToString();//descripcion cliente
                        oFACCabecera.NUM_RUC_EMIS = dr["NUM_RUC_EMIS"].ToString();//ruc
                        oFACCabecera.COD_TIP_CPE = dr["COD_TIP_CPE"].ToString();
                        oFACCabecera.TXT_DESCR_CPE = dr["TXT_DESCR_CPE"].ToString();
                        oFACCabecera.TXT_SERIE = dr["TXT_SERIE"].ToString();
                        oFACCabecera.TXT_CORRELATIVO = dr["TXT_CORRELATIVO"].ToString();
                        oFACCabecera.MNT_TOT = dr["MNT_TOT"].ToString();
                        oFACCabecera.COD_MND = dr["COD_MND"].ToString();
                        // FEC_EMIS gets two text forms without the time: dd/MM/yyyy in FEC_EMIS
                        // and yyyy-MM-dd in FEC_EMIS2. The second converts from the string form,
                        // which is parsed with the current culture.
                        oFACCabecera.FEC_EMIS = Convert.ToDateTime(dr["FEC_EMIS"]).ToString("dd/MM/yyyy");
                        oFACCabecera.FEC_EMIS2 = Convert.ToDateTime(dr["FEC_EMIS"].ToString()).ToString("yyyy-MM-dd");
                        oFACCabecera.TXT_CORREO_ADQ = dr["TXT_CORREO_ADQUIRIENTE"].ToString();
                        oFACCabecera.COD_IDEN_CB = dr["COD_IDEN_CB"].ToString();


                        ocabecer.Add(oFACCabecera);
                    }
                    // Assigning true here changes nothing, since reaching this point requires the
                    // data layer to have returned true.
                    ObtenerPendienteEnvioCorreo = true;

                }
            }
            catch (Exception)
            {
                ObtenerPendienteEnvioCorreo = false;

            }
          


            return ObtenerPendienteEnvioCorreo;

        }

        public bool ObtieneCorreoCliente_BL(ref DataTable oData, string num_iden_recp)
        {
           
            bool respuesta = false;
            Cls_EnvioCorreo_DA OdtConsultaMysql = new Cls_EnvioCorreo_DA();
            FAC_CABECERA oCabecera = new FAC_CABECERA();


            try
            {
                // oData is filled by the data layer for recipient num_iden_recp and is what the
                // caller receives; the result is the data-layer flag, or false on an exception.
                respuesta = OdtConsultaMysql.ObtieneCorreoCliente(ref oData, num_iden_recp);

                foreach (DataRow dr in oData.Rows)
                    {
                        oCabecera.NUM_IDEN_RECP = dr["NUM_IDEN_RECP"].ToString();
                        oCabecera.TXT_CORREO_ADQ = dr["TXT_CORREO_ADQUIRIENTE"].ToString();
                    }
             
            }
            catch (Exception ex)
            {
                ex.ToString();
                respuesta = false;
            }

            return respuesta;
        }

        /// <summary>
        /// Static wrapper: numCpe, codCpe and codCli are forwarded unchanged, and an exception
        /// yields false.
        /// </summary>
        public static bool ActualizarEstadoCorreo_BL(string numCpe, string codCpe, string codCli)
        {

            bool respuesta = true;
            Cls_EnvioCorreo_DA OdtConsultaMysql = new Cls_EnvioCorreo_DA();

            try
            {
                respuesta = OdtConsultaMysql.ActualizarEstadoCorreo_DA(numCpe, codCpe, codCli);
            }
            catch (Exception ex)
            {
                ex.ToString();
                respuesta = false;
            }

            return respuesta;
        }


        #region Obtener Plist Consulta Estado Cpe SUNAT

        /// <summary>
        /// Obtener la lista de Cpes a consultar en SUNAT por su estado.
        /// </summary>
        /// <param name="oData">DataTable del resultado de la consulta.</param>
        /// <param name="codCli">Codigo del cliente disponible para llevar a cabo la consulta.</param>
        public bool ObjConsultaEstado_SUNAT_BL(ref DataTable oData, string codCli)
        {
            bool respuesta = false;
            ClsConsultasMysql_DA OdtConsultaMysql = new ClsConsultasMysql_DA();

            try
            {
                // An exception yields false, leaving oData as the data layer left it.
                respuesta = OdtConsultaMysql.ObjConsultaEstado_SUNAT_DA(ref oData, codCli);
            }
            catch (Exception ex)
            {
                ex.ToString();
                respuesta = false;
            }

            return respuesta;
        }


        #endregion

        #region Obtener Plist Consulta Estado Cpe ENVIO SUNAT

        /// <summary>
        /// Obtener la lista de Cpes a consultar estado envio a SUNAT.
        /// </summary>
        /// <param name="oData">DataTable del resultado de la consulta.</param>
        /// <param name="codCli">Codigo del cliente disponible para llevar a cabo la consulta.</param>
        public bool ObjConsultaEstado_CpesEnvioSunat_BL(ref DataTable oData, string codCli)
        {
            bool respuesta = false;
            ClsConsultasMysql_DA OdtConsultaMysql = new ClsConsultasMysql_DA();

            try
            {
                // Same pattern as ObjConsultaEstado_SUNAT_BL against the send-state query;
                // ConsultaEstado_Cpes depends on this method's result.
                respuesta = OdtConsultaMysql.ObjConsultaEstado_CpesEnvioSunat_DA(ref oData, codCli);
            }
            catch (Exception ex)
            {
                ex.ToString();
                respuesta = false;
            }

            return respuesta;
        }

        #endregion

        #region ConsultaClientesPortal_UBL_2_0_

        /// <summary>
        /// Forwards oData to the data layer for the UBL 2.0 client list; an exception yields false.
        /// </summary>
        public bool ConsultaClientesPortal_BL(ref DataTable oData)
        {
            bool respuesta = false;
            ClsConsultasMysql_DA OdtConsultaMysql = new ClsConsultasMysql_DA();

            try
            {
                respuesta = OdtConsultaMysql.ConsultaClientesPortal_DA(ref oData);
            }
            catch (Exception ex)
            {
                respuesta = false;
                ex.ToString();
            }

            return respuesta;
        }

        #endregion

        #region Consulta Cab Detalles WCF

        /// <summary>
        /// Unlike the bool wrappers, failures reach the caller. A false from
        /// ObjConsultaEstado_CpesEnvioSunat_BL becomes InvalidOperationException, and the catch
        /// rethrows it with throw, keeping the stack trace. On success each row becomes one
        /// FAC_CABECERA_WCF, and with no rows an empty list is returned.
        /// </summary>
        public List<FAC_CABECERA_WCF> ConsultaEstado_Cpes(string codCli)
        {
            FAC_CABECERA_WCF cabecera = new FAC_CABECERA_WCF();
            DataTable OtblConsulta = new DataTable();
            List<FAC_CABECERA_WCF> lista = new List<FAC_CABECERA_WCF>();
            ClsConsultaMysql_BL oConsultaBD_Mysql = new ClsConsultaMysql_BL();

            try
            {
                if (!oConsultaBD_Mysql.ObjConsultaEstado_CpesEnvioSunat_BL(ref OtblConsulta, codCli))
                {
                    throw new InvalidOperationException("Fallo al consultar estados Cpe en el Portal");
                }
                
                if (OtblConsulta.Rows.Count > 0)
                { 
                    foreach (DataRow dr in OtblConsulta.Rows)
                    {
                        // A new object per row keeps the list entries from sharing one instance;
                        // the object created at the start is never added.
                        cabecera = new FAC_CABECERA_WCF();

                        cabecera.FK_NUM_CPE_INTERMEDIA = dr["FK_NUM_CPE_INTERMEDIA"].ToString();
                        cabecera.COD_ESTD_SUNAT = dr["COD_ESTADO_SUNAT"].ToString();
                        // COD_ESTADO_DOC is exposed to callers under the name EST_PROCESO.
                        cabecera.EST_PROCESO = dr["COD_ESTADO_DOC"].ToString();
                        cabecera.COD_CLIENTE_EMIS = dr["COD_CLIENTE_EMIS"].ToString();

                        lista.Add(cabecera);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

            return lista;
        }

        #endregion

        #region Consulta cliente UBL 2.1
        /// <summary>
        /// Same shape as ConsultaClientesPortal_BL, but it calls the UBL 2.1 client query.
        /// </summary>
        public bool ConsultaClientesPortal_UBL_2_1_BL(ref DataTable oData)
        {
            bool respuesta = false;
            ClsConsultasMysql_DA OdtConsultaMysql = new ClsConsultasMysql_DA();

            try
            {
                respuesta = OdtConsultaMysql.ConsultaClientesPortal_UBL_2_1_DA(ref oData);
            }
            catch (Exception ex)
            {
                respuesta = false;
                ex.ToString();
            }

            return respuesta;
        }

        #endregion

        #region Metodos Sincronizacion

        /// <summary>
        /// Obtener la Cantidad de Tickets Resumen Pendientes de Verificar
        /// </summary>
        /// <param name="oData">DataTable almacenar el Resultado de la consulta</param>
        /// <returns>True si encuentra pendientes en el Portal</returns>
        public static bool ConsultaCantidadTicketsResumPendientes_BL(ref DataTable oData)
        {
            bool respuesta = false;

            ClsConsultasMysql_DA OdtConsultaMysql = new ClsConsultasMysql_DA();
            try
            {
                // The data layer's return value is ignored, and success means only that oData came
                // back with at least one row. If oData is null afterwards, the
                // NullReferenceException is caught and false is returned.
                OdtConsultaMysql.ConsultaCantidadTicketsResumPendientes_DA(ref oData);

                if (oData.Rows.Count > 0) 
                { 
                    respuesta = true; 
                }
            }
            catch (Exception)
            {
                respuesta = false;
            }
            return respuesta;
        }

        /// <summary>
        /// Obtener la Cantidad de Tickets de Bajas Pendientes de Verificar
        /// </summary>
        /// <param name="oData">DataTable almacenar el Resultado de la consulta</param>
        /// <returns>True si encuentra pendientes en el Portal</returns>
        public static bool ConsultaCantidadTicketsBaja_BL(ref DataTable oData)
        {
            bool respuesta = false;

            ClsConsultasMysql_DA OdtConsultaMysql = new ClsConsultasMysql_DA();
            try
            {
                // As in ConsultaCantidadTicketsResumPendientes_BL, the data-layer flag is ignored
                // and only the row count decides the result.
                OdtConsultaMysql.ConsultaCantidadTicketsBaja_DA(ref oData);

                if (oData.Rows.Count > 0)
                {
                    respuesta = true;
                }
            }
            catch (Exception)
            {
                respuesta = false;
            }
            return respuesta;
        }

        /// <summary>
        /// Obtener la Cantidad de Comunicaciones de Baja Pendientes Enviar a la SUNAT
        /// </summary>
        /// <param name="oData">DataTable almacenar el Resultado de la consulta</param>
        /// <returns>True si encuentra pendientes en el Portal</returns>
        public static bool ConsultaCantidadComunicacionesBaja_BL(ref DataTable oData)
        {
            bool respuesta = false;

            ClsConsultasMysql_DA OdtConsultaMysql = new ClsConsultasMysql_DA();
            try
            {
                // The result again depends only on oData having rows after the query.
                OdtConsultaMysql.ConsultaCantidadComunicacionesBaja_DA(ref oData);

                if (oData.Rows.Count > 0)
                {
                    respuesta = true;
                }
            }
            catch (Exception)
            {
                respuesta = false;
            }
            return respuesta;
        }

        /// <summary>
        /// Obtener la cantidad de cpes pendientes por declarar
        /// </summary>
        public static bool ConsultaCantidadCpesPorDeclarar_BL(ref DataTable oData)
        {
            bool respuesta = false;

            ClsConsultasMysql_DA OdtConsultaMysql = new ClsConsultasMysql_DA();
            try
            {
                // The data-layer flag is ignored here too: an empty table gives false, and one or
                // more rows give true.
                OdtConsultaMysql.ConsultaCantidadCpesPorDeclarar_DA(ref oData);

                if (oData.Rows.Count > 0)
                {
                    respuesta = true;
                }
            }
            catch (Exception)
            {
                respuesta = false;
            }
            return respuesta;
        }

        /// <summary>
        /// Obtener la cantidad de cpes guia de remisión pendientes por declarar
        /// </summary>
        public static bool ConsultaCantidadCpesGuiaRemisionPorDeclarar_BL(ref DataTable oData)
        {
            bool respuesta = false;

            ClsConsultasMysql_DA OdtConsultaMysql = new ClsConsultasMysql_DA();
            try
            {
                // The row count alone decides the result, as in the other ConsultaCantidad
                // methods.
                OdtConsultaMysql.ConsultaCantidadCpesGuiaRemisionPorDeclarar_DA(ref oData);

                if (oData.Rows.Count > 0)
                {
                    respuesta = true;
                }
            }
            catch
            {
                respuesta = false;
            }
            return respuesta;
        }

        /// <summary>
        /// Obtener la cantidad de cpes guia de remisión pendientes por cargar
        /// </summary>
        public static bool ConsultaCantidadCpesGuiaRemisionPorCargar_BL(ref DataTable oData)
        {
            bool respuesta = false;

            ClsConsultasMysql_DA OdtConsultaMysql = new ClsConsultasMysql_DA();
            try
            {
                // The same row-count test applies, now to the query for remission guides pending
                // upload.
                OdtConsultaMysql.ConsultaCantidadCpesGuiaRemisionPorCargar_DA(ref oData);

                if (oData.Rows.Count > 0)
                {
                    respuesta = true;
                }
            }
            catch
            {
                respuesta = false;
            }
            return respuesta;
        }

        /// <summary>
        /// Obtener la cantidad de cpes pendientes de genera Resumen Diario
        /// </summary>
        public static bool ConsultaCantidadCpesPorGenerarResumen_BL(ref DataTable oData)
        {
            bool respuesta = false;

            ClsConsultasMysql_DA OdtConsultaMysql = new ClsConsultasMysql_DA();
            try
            {
                // An empty oData gives false even when the data-layer query itself succeeded.
                OdtConsultaMysql.ConsultaCantidadCpesPorGenerarResumen_DA(ref oData);

                if (oData.Rows.Count > 0)
                {
                    respuesta = true;
                }
            }
            catch (Exception)
            {
                respuesta = false;
            }
            return respuesta;
        }
        #endregion


    }
}
