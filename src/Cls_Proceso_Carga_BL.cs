/*
 * Loads electronic-document headers and their child rows through data-access queries, copies each
 * DataRow column into entity objects, and returns the filled lists through ref parameters. The
 * main invoice loads share one shape: string-typed FAC_ entities from the intermediate store,
 * string-typed entities from the facturador query, and WS_ entities that unbox typed columns. Each
 * maps every header row first, then queries details, credit instalments and advances by that
 * header's number; on two paths it also reads retention data for each header. Delivery guides
 * instead load their details inside the header loop, into a collection attached to each guide.
 * Separate methods flag loaded headers by the same key, copy intermediate rows into MySQL, insert
 * documents into the intermediate store, and post a document as JSON to a configured web service.
 * The FAC_ and facturador paths mostly catch exceptions and return false, while the WS_ path and
 * two of the insert wrappers rethrow.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using GARTALIO_DA;
using GARTALIO_BE;
using GARTALIO_UTIL;
using log4net;
using Newtonsoft.Json;
 

namespace TALLETIA
{
    /// <summary>
    /// Holds no per-instance state beyond the static logger; every method creates its own
    /// Cls_Proceso_Carga_DA and DataTable, so calls never share query results through fields. Lists
    /// and collections passed by ref are appended to rather than replaced, so a caller that wants
    /// only fresh rows must pass empty ones, and a null list makes the first Add throw inside the
    /// method's catch.
    /// </summary>
    public class Cls_Proceso_Carga_BL
    {
        /// <summary>
        /// log4net logger used by the delivery-guide load, its detail load and its flag update; the
        /// other methods write through ClsLog.Debug or do not log at all.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(typeof(Cls_Proceso_Carga_BL));

        /// <summary>
        /// Entry point for the intermediate-store load with string-typed entities. It forwards to
        /// the FAC_ overload of ObjClsConsulta_BD_Intermedia_BL and returns its result, turning any
        /// exception that escapes into false. The four lists keep whatever was appended before a
        /// failure, so a false result can still come with partial data.
        /// </summary>
        public bool InicioCargadeCpesBL(ref List<FAC_CABECERA_INTER> lCabecera, ref List<FAC_DET_CABECERA_INTER> lDetalles, ref List<FAC_CREDITO_CUOTA> lCreditoCuota,
                                            ref List<FAC_ANTICIPO_INTER> lAnticipo, string pcliente)
        {
            bool resultado = false;
            DataTable Otbl = new DataTable();
          
           
            try
            {             
                // The FAC_CREDITO_CUOTA and FAC_ANTICIPO_INTER list types select the string-typed
                // overload; the WS_ overload with the same name takes its advance and instalment
                // lists in the opposite order.
                resultado = ObjClsConsulta_BD_Intermedia_BL(pcliente, ref lCabecera, ref lDetalles,
                                                            ref lCreditoCuota, ref lAnticipo);
            }
            catch (Exception Exe)
            {
                resultado = false;
                Exe.ToString();                
            }
            return resultado;
        }

        /// <summary>
        /// Reads the intermediate headers for one client code and maps each row into a
        /// FAC_CABECERA_INTER whose fields are all strings. Values are copied with ToString, so a
        /// DBNull column becomes an empty string rather than null. The result starts as the header
        /// query's return value and is then combined with each detail load. An exception while
        /// mapping, such as an absent column name or a failed conversion in the debug lines, ends
        /// the method with false and keeps the headers already added.
        /// </summary>
        public bool ObjClsConsulta_BD_Intermedia_BL(string codCli, ref List<FAC_CABECERA_INTER> lcabecera, ref List<FAC_DET_CABECERA_INTER> ldetalles,
                                                    ref List<FAC_CREDITO_CUOTA> lcreditocuota, ref List<FAC_ANTICIPO_INTER> lanticipo)
        {
            bool resultado = false;
            DataTable Otbl = new DataTable();
            Cls_Proceso_Carga_DA objProcesoDA = new Cls_Proceso_Carga_DA();
            FAC_CABECERA_INTER fcabe;
            string fecha = "";
            try
            {
                // The rows are mapped even when the query returns false, so a false result can
                // still leave headers in lcabecera.
                resultado = objProcesoDA.ObjClsConsulta_BD_Intermedia_DA(ref Otbl, codCli);

                // Headers are added in the order the query returns them, and the child lists are
                // later filled in that same header order.
                foreach (DataRow Orow in Otbl.Rows)
                {
                    fcabe = new FAC_CABECERA_INTER();

                    // NUM_CPE carries the intermediate key NUM_CPE_INTERMEDIA; the child loads
                    // below and ActualizarFlagCarga_BL, which parses it with int.Parse, both rely
                    // on it holding this value.
                    fcabe.NUM_CPE = Orow["NUM_CPE_INTERMEDIA"].ToString();
                    ClsLog.Debug(Orow["NUM_CPE_INTERMEDIA"].ToString());
                    fcabe.COD_TIP_CPE = Orow["COD_TIP_CPE"].ToString();
                    fcabe.COD_MND = Orow["COD_MND"].ToString();
                    fcabe.COD_ESTADO_DOC = Orow["COD_ESTADO_DOC"].ToString();
                    fcabe.COD_ESTD_SUNAT = Orow["COD_ESTADO_SUNAT"].ToString();
                    fcabe.COD_CLIENTE_EMIS = Orow["COD_CLIENTE_EMIS"].ToString();
                    fcabe.NUM_RUC_EMIS = Orow["NUM_RUC_EMIS"].ToString();
                    fcabe.NOM_RZN_SOC_EMIS = Orow["NOM_RZN_SOC_EMIS"].ToString();
                    fcabe.COD_TIP_NIF_EMIS = Orow["COD_TIP_NIF_EMIS"].ToString();
                    fcabe.COD_UBI_EMIS = Orow["COD_UBI_EMIS"].ToString();
                    fcabe.TXT_DMCL_FISC_EMIS = Orow["TXT_DMCL_FISC_EMIS"].ToString();
                    fcabe.TXT_URB_EMIS = Orow["TXT_URB_EMIS"].ToString();
                    fcabe.TXT_PROV_EMIS = Orow["TXT_PROV_EMIS"].ToString();
                    fcabe.TXT_DPTO_EMIS = Orow["TXT_DPTO_EMIS"].ToString();
                    fcabe.TXT_DISTR_EMIS = Orow["TXT_DISTR_EMIS"].ToString();
                    fcabe.TXT_SERIE = Orow["TXT_SERIE"].ToString();
                    fcabe.TXT_CORRELATIVO = Orow["TXT_CORRELATIVO"].ToString();
                    fcabe.COD_TIP_ESCENARIO = Orow["COD_TIP_ESCENARIO"].ToString();
                    fcabe.TXT_PLACA = Orow["TXT_PLACA"].ToString();
                    fcabe.NUM_IDEN_RECP = Orow["NUM_IDEN_RECP"].ToString();
                    fcabe.COD_TIP_NIF_RECP = Orow["COD_TIP_NIF_RECP"].ToString();
                    fcabe.NOM_RZN_SOC_RECP = Orow["NOM_RZN_SOC_RECP"].ToString();
                    fcabe.TXT_DMCL_FISC_RECEP = Orow["TXT_DMCL_FISC_RECEP"].ToString();
                    fcabe.PORCENTAJE_DSCTO = Orow["PORCENTAJE_DSCTO"].ToString();
                    fcabe.MNT_ANTICIPO = Orow["MNT_ANTICIPO"].ToString();
                    fcabe.MNT_TOT_GRAVADAS = Orow["MNT_TOT_GRAVADAS"].ToString();
                    // Converted only for the debug text. A DBNull here makes Convert.ToDecimal
                    // throw InvalidCastException and sends control to the catch; a value of 1234.5
                    // is logged as 1234.50, because the invariant F format uses two decimals.
                    ClsLog.Debug(Convert.ToDecimal(Orow["MNT_TOT_GRAVADAS"]).ToString("F", CultureInfo.InvariantCulture));
                    fcabe.MNT_TOT_INAFECTAS = Orow["MNT_TOT_INAFECTAS"].ToString();
                    ClsLog.Debug(Orow["MNT_TOT_INAFECTAS"].ToString());
                    fcabe.MNT_TOT_EXONERADAS = Orow["MNT_TOT_EXONERADAS"].ToString();
                    ClsLog.Debug(Orow["MNT_TOT_EXONERADAS"].ToString());
                    fcabe.MNT_TOT_GRATUITAS = Orow["MNT_TOT_GRATUITAS"].ToString();
                    ClsLog.Debug(Orow["MNT_TOT_GRATUITAS"].ToString());
                    fcabe.MNT_OTROS_CARGOS = Orow["MNT_OTROS_CARGOS"].ToString();
                    ClsLog.Debug(Orow["MNT_OTROS_CARGOS"].ToString());
                    fcabe.MNT_TOT_DESC_GLOBAL = Orow["MNT_TOT_DESC_GLOBAL"].ToString();
                    ClsLog.Debug(Orow["MNT_TOT_DESC_GLOBAL"].ToString());
                    fcabe.MNT_TOT_IGV = Orow["MNT_TOT_IGV"].ToString();
                    ClsLog.Debug(Orow["MNT_TOT_IGV"].ToString());
                    fcabe.MNT_TOT_IGV_ISC = Orow["MNT_TOT_IGV_ISC"].ToString();
                    ClsLog.Debug(Orow["MNT_TOT_IGV_ISC"].ToString());
                    fcabe.TIPO_PERCEPCION = Orow["TIPO_PERCEPCION"].ToString();
                    fcabe.MNT_TOT_BASE_IMPONIBLE = Orow["MNT_TOT_BASE_IMPONIBLE"].ToString();
                    fcabe.PORCENTAJE_PERCEPCION = Orow["PORCENTAJE_PERCEPCION"].ToString();
                    fcabe.MNT_TOT_PERCEPCION = Orow["MNT_TOT_PERCEPCION"].ToString();
                    fcabe.MNT_TOT_A_PERCIBIR = Orow["MNT_TOT_A_PERCIBIR"].ToString();
                    fcabe.MNT_TOT = Orow["MNT_TOT"].ToString();
                    ClsLog.Debug(Orow["MNT_TOT"].ToString());
                    fcabe.TXT_DESCR_MOTIVO_BAJA = Orow["TXT_DESCR_MOTIVO_BAJA"].ToString();
                    fcabe.COD_TIP_NC_ND_REF = Orow["COD_TIP_NC_ND_REF"].ToString();
                    fcabe.TXT_CORRELATIVO_CPE_REF = Orow["TXT_CORRELATIVO_CPE_REF"].ToString();
                    fcabe.TXT_SERIE_REF = Orow["TXT_SERIE_REF"].ToString();
                    fcabe.COD_CPE_REF = Orow["COD_CPE_REF"].ToString();
                    fcabe.TXT_SUSTENTO = Orow["TXT_SUSTENTO"].ToString();
                    // Emission and reception dates are stored as the row value's ToString, so if
                    // the columns are DateTime their text follows the current culture, unlike
                    // FEC_GENER_BAJA below.
                    fcabe.FEC_EMIS = Orow["FEC_EMIS"].ToString();
                    fcabe.FEC_RECP_DOC1 = Orow["FEC_RECP_DOC1"].ToString();
                    fcabe.FLAG_NUM_INT = Orow["FLAG_NUM_INT"].ToString();
                    fcabe.FLAG_ENVIO_BOLETAS = Orow["FLAG_ENVIO_BOLETAS"].ToString();
                    fcabe.COD_IDEN_CB = Orow["COD_IDEN_CB"].ToString();
                    fcabe.COD_IDEN_RD = Orow["COD_IDEN_RD"].ToString();
                    fcabe.COD_IDEN_COM_BAJA = Orow["COD_IDEN_COM_BAJA"].ToString();
                    // DBNull turns into an empty string here, which takes the null branch. Any
                    // other text is parsed by Convert.ToDateTime under the current culture and
                    // rewritten in the yyyy-MM-dd HH:mm:ss form, with a four-digit year and a
                    // 24-hour clock. Text that cannot be parsed throws FormatException and ends
                    // the whole load in the catch.
                    fecha = Orow["FEC_GENER_BAJA"].ToString();
                    if (fecha == null || fecha == "")
                    {
                        fcabe.FEC_GENER_BAJA = null;
                    }
                    else
                    {
                        fcabe.FEC_GENER_BAJA = Convert.ToDateTime(fecha).ToString("yyyy-MM-dd HH:mm:ss");
                    }
                    fcabe.TXT_CORREO_ADQUIRIENTE = Orow["TXT_CORREO_ADQUIRIENTE"].ToString();
                    fcabe.FLAG_CORREO = Orow["FLAG_CORREO"].ToString();
                    fcabe.TXT_RESP = Orow["TXT_RESP"].ToString();
                    fcabe.TIPO_CAMBIO = Orow["TIPO_CAMBIO"].ToString();                   
                    fcabe.TXT_CONDICION_PAGO = Orow["TXT_CONDICION_PAGO"].ToString();
                    fcabe.FLAG_PAGADO = Orow["FLAG_PAGADO"].ToString();
                    fcabe.COD_OPERACION = Orow["COD_OPERACION"].ToString();
                    fcabe.OBSERVACIONES = Orow["OBSERVACIONES"].ToString();
                    fcabe.FLAG_ENVIO_AUTOMATICO = Orow["FLAG_ENVIO_AUTOMATICO"].ToString();
                    fcabe.GUIA_TXT_COD_UBIG = Orow["GUIA_TXT_COD_UBIG"].ToString();
                    fcabe.GUIA_TXT_DMCL_FISC = Orow["GUIA_TXT_DMCL_FISC"].ToString();
                    fcabe.GUIA_TXT_URB = Orow["GUIA_TXT_URB"].ToString();
                    fcabe.GUIA_TXT_PROV = Orow["GUIA_TXT_PROV"].ToString();
                    fcabe.GUIA_TXT_DPTO = Orow["GUIA_TXT_DPTO"].ToString();
                    fcabe.GUIA_TXT_DISTR = Orow["GUIA_TXT_DISTR"].ToString();
                    fcabe.GUIA_TXT_PAIS = Orow["GUIA_TXT_PAIS"].ToString();
                    fcabe.GUIA_COD_UBIG_LLEGDA = Orow["GUIA_COD_UBIG_LLEGDA"].ToString();
                    fcabe.GUIA_TXT_DMCL_FISC_LLEGDA = Orow["GUIA_TXT_DMCL_FISC_LLEGDA"].ToString();
                    fcabe.GUIA_TXT_URB_LLEGDA = Orow["GUIA_TXT_URB_LLEGDA"].ToString();
                    fcabe.GUIA_TXT_PROV_LLEGDA = Orow["GUIA_TXT_PROV_LLEGDA"].ToString();
                    fcabe.GUIA_TXT_DPTO_LLEGDA = Orow["GUIA_TXT_DPTO_LLEGDA"].ToString();
                    fcabe.GUIA_TXT_DISTR_LLEGDA = Orow["GUIA_TXT_DISTR_LLEGDA"].ToString();
                    fcabe.GUIA_TXT_PAIS_LLEGDA = Orow["GUIA_TXT_PAIS_LLEGDA"].ToString();
                    fcabe.GUIA_TXT_PLACA_AUTO_TRNSP = Orow["GUIA_TXT_PLACA_AUTO_TRNSP"].ToString();
                    fcabe.GUIA_TXT_CERT_AUTO_TRNSP = Orow["GUIA_TXT_CERT_AUTO_TRNSP"].ToString();
                    fcabe.GUIA_TXT_MARCA_AUTO_TRNSP = Orow["GUIA_TXT_MARCA_AUTO_TRNSP"].ToString();
                    fcabe.GUIA_TXT_LIC_COND_TRNSP = Orow["GUIA_TXT_LIC_COND_TRNSP"].ToString();
                    fcabe.GUIA_TXT_RUC_TRNSP = Orow["GUIA_TXT_RUC_TRNSP"].ToString();
                    fcabe.GUIA_TXT_COD_OTR_TRNSP = Orow["GUIA_TXT_COD_OTR_TRNSP"].ToString();
                    fcabe.GUIA_TXT_RZN_SCL_TRNSP = Orow["GUIA_TXT_RZN_SCL_TRNSP"].ToString();
                    fcabe.GUIA_TXT_COD_MOD_TRNSP = Orow["GUIA_TXT_COD_MOD_TRNSP"].ToString();
                    fcabe.GUIA_MNT_TOTAL_BRUTO = Orow["GUIA_MNT_TOTAL_BRUTO"].ToString();
                    fcabe.GUIA_COD_UNID_MED = Orow["GUIA_COD_UNID_MED"].ToString();
                    fcabe.ORDEN_COMPRA = Orow["ORDEN_COMPRA"].ToString();
                    fcabe.GUIA_REMISION = Orow["GUIA_REMISION"].ToString();
                    fcabe.DATO_EXTRA_1 = Orow["DATO_EXTRA_1"].ToString();
                    fcabe.DATO_EXTRA_2 = Orow["DATO_EXTRA_2"].ToString();
                    fcabe.DATO_EXTRA_3 = Orow["DATO_EXTRA_3"].ToString();
                    fcabe.DATO_EXTRA_4 = Orow["DATO_EXTRA_4"].ToString();
                    fcabe.DATO_EXTRA_4 = Orow["DATO_EXTRA_4"].ToString();                    
                    fcabe.ESTAD_ITEM = Orow["ESTAD_ITEM"].ToString();

                    // The header is listed before any child rows are read, so the loop below can
                    // walk lcabecera by index.
                    lcabecera.Add(fcabe);
                }

                // Child rows are loaded only after every header is read. Details, instalments and
                // advances are appended to shared lists; details and instalments carry their
                // parent's CPE number so callers can regroup them. A failed detail load makes the
                // result false.
                for (int i = 0; i < lcabecera.Count; i++)
                {
                    //Consumimos Procedimiento para Consultar(Insertar) los detalles de los Cpes                   
                    resultado &= ObjClsConsulta_Det_BD_Intermedia_BL(ref ldetalles, lcabecera[i].NUM_CPE, lcabecera[i].COD_CLIENTE_EMIS);
                    //Consumimos Procedimiento para Consultar(Insertar) Credito Cuotas de los Cpe
                    ObjConsulta_Cargar_Credito_cuota_BL(ref lcreditocuota, lcabecera[i].NUM_CPE);
                    // The return values of the instalment and advance loads are discarded, so only
                    // the detail loads can change resultado; those two loaders also catch and log
                    // their own exceptions.
                    ObjConsulta_Cargar_Anticipo_BL(ref lanticipo, lcabecera[i].NUM_CPE);
                }
            }
            catch (Exception error)
            {
                // Any exception, including one raised in the per-header loop, yields false, and
                // the entries already appended to the four lists stay there.
                resultado = false;
                error.ToString();
            }
            return resultado;
        }



        /// <summary>
        /// Queries the detail lines for one document number and client code and appends them to the
        /// caller's list as string-typed FAC_DET_CABECERA_INTER items. The return value is the
        /// query's own result. An exception is logged in full and turns the result into false,
        /// leaving this document's lines that were appended before the failure.
        /// </summary>
        public bool ObjClsConsulta_Det_BD_Intermedia_BL(ref List<FAC_DET_CABECERA_INTER> oListadet, string pnumcpe, string codCli)
        {
            bool resultado = false;
            Cls_Proceso_Carga_DA objProcesoDA = new Cls_Proceso_Carga_DA();
            DataTable Otbl = new DataTable();
            FAC_DET_CABECERA_INTER fcabe;
            try
            {
                resultado = objProcesoDA.ObjClsConsultaDet_BD_Intermedia_DA(ref Otbl, pnumcpe, codCli);
          

                foreach (DataRow Orow in Otbl.Rows)
                {
                    fcabe = new FAC_DET_CABECERA_INTER();
                    fcabe.NUM_LIN_ITEM = Orow["NUM_LIN_ITEM"].ToString();
                    fcabe.COD_UNID_ITEM = Orow["COD_UNID_ITEM"].ToString();
                    fcabe.CANT_UNID_ITEM = Orow["CANT_UNID_ITEM"].ToString();
                    fcabe.VAL_VTA_ITEM = Orow["VAL_VTA_ITEM"].ToString();
                    fcabe.COD_TIP_AFECT_IGV_ITEM = Orow["COD_TIP_AFECT_IGV_ITEM"].ToString();
                    fcabe.PRC_VTA_UNIT_ITEM = Orow["PRC_VTA_UNIT_ITEM"].ToString();
                    fcabe.MNT_DSCTO_ITEM = Orow["MNT_DSCTO_ITEM"].ToString();
                    fcabe.MNT_IGV_ITEM = Orow["MNT_IGV_ITEM"].ToString();
                    fcabe.TXT_DESCR_ITEM = Orow["TXT_DESCR_ITEM"].ToString();
                    fcabe.COD_ITEM = Orow["COD_ITEM"].ToString();
                    fcabe.VAL_UNIT_ITEM = Orow["VAL_UNIT_ITEM"].ToString();
                    fcabe.COD_TIP_SIST_ISC = Orow["COD_TIP_SIST_ISC"].ToString();
                    fcabe.PORCENTAJE_ISC = Orow["PORCENTAJE_ISC"].ToString();
                    fcabe.MNT_ISC_ITEM = Orow["MNT_ISC_ITEM"].ToString();
                    // FKINTERMEDIA holds the parent's NUM_CPE_INTERMEDIA, the same value the
                    // header keeps in NUM_CPE, and callers use it to regroup lines from the shared
                    // list.
                    fcabe.FKINTERMEDIA = Orow["NUM_CPE_INTERMEDIA"].ToString();
                    fcabe.COD_CLIENTE_EMIS = Orow["COD_CLIENTE_EMIS"].ToString();
                    fcabe.DATO_EXTRA_1 = Orow["DATO_EXTRA_1"].ToString();
                    fcabe.DATO_EXTRA_2 = Orow["DATO_EXTRA_2"].ToString();
                    fcabe.IMPORTE_TOTAL_ITEM = Orow["IMPORTE_TOTAL_ITEM"].ToString();

                    oListadet.Add(fcabe);
                }
            }
            catch (Exception error)
            {
                resultado = false;
                // The full exception text is logged here; the calling header method does not log
                // its own exceptions.
                ClsLog.Debug(error.ToString());
            }
            return resultado;
        }

        /// <summary>
        /// Copies each intermediate header and its detail lines into the MySQL billing tables, one
        /// header at a time. There is no try/catch, so any failure surfaces to the caller after the
        /// earlier rows are already written. The return value is true only when every insert made
        /// succeeded, and false for an empty table.
        /// </summary>
        public bool ObjInsertarTblCabeceraMysql_BL(DataTable Otbl, ref string numCpe_portal)
        {
            // Starting from the row count means the &= steps can only lower the result: with three
            // headers, one failed insert anywhere keeps it false from then on.
            bool resultado = Otbl.Rows.Count > 0;
            // Dtbl and Dtbldetalle are created once and passed by ref to the queries for every
            // header row, so each header's insert and detail query reuse the same table objects.
            DataTable Dtbl = new DataTable();
            DataTable Dtbldetalle = new DataTable();
            ClsConsultaMysql_BL objConsultaMysql = new ClsConsultaMysql_BL();//Aun no se usa los BL
            // Detail rows for each header come from this object's DataTable overload of
            // ObjClsConsulta_Det_BD_Intermedia_BL, not from the list-based overloads in this
            // class.
            Cls_Consulta_BD_Intermedia_BL objConsulta_Intermedia = new Cls_Consulta_BD_Intermedia_BL();
            foreach (DataRow Orow in Otbl.Rows)//El Otbl contiene la consulta dentro de la bd intermedia
            {
                //Recorremos la tabla para sacar la cabecera y el detalle
                string num_cpe = Orow["NUM_CPE_INTERMEDIA"].ToString();
                string cod_tip_cpe = Orow["COD_TIP_CPE"].ToString();
                string cod_mnd = Orow["COD_MND"].ToString();
                string cod_estado_doc = Orow["COD_ESTADO_DOC"].ToString();
                string cod_estado_sunat = Orow["COD_ESTADO_SUNAT"].ToString();
                string cod_error_sunat = Orow["COD_ERROR_SUNAT"].ToString();
                string cod_cliente_emis = Orow["COD_CLIENTE_EMIS"].ToString();
                string txt_serie = Orow["TXT_SERIE"].ToString();
                string txt_correlativo = Orow["TXT_CORRELATIVO"].ToString();
                string cod_tip_escenario = Orow["COD_TIP_ESCENARIO"].ToString();
                string txt_placa = Orow["TXT_PLACA"].ToString();
                string num_iden_recp = Orow["NUM_IDEN_RECP"].ToString();
                string cod_tip_nif_recp = Orow["COD_TIP_NIF_RECP"].ToString();
                string nom_rzn_soc_recp = Orow["NOM_RZN_SOC_RECP"].ToString();
                string txt_dmcl_fisc_receptor = Orow["TXT_DMCL_FISC_RECEP"].ToString();
                // Amounts are converted from their text with the current culture: under a culture
                // that uses a dot, 12.50 becomes 12.50m. An empty string, which is what a DBNull
                // yields, throws FormatException, and nothing in this method catches it, so it
                // reaches the caller.
                decimal mnt_gravadas = Convert.ToDecimal(Orow["MNT_TOT_GRAVADAS"].ToString());
                decimal mnt_inafectas = Convert.ToDecimal(Orow["MNT_TOT_INAFECTAS"].ToString());
                decimal mnt_exoneradas = Convert.ToDecimal(Orow["MNT_TOT_EXONERADAS"].ToString());
                decimal mnt_gratuitas = Convert.ToDecimal(Orow["MNT_TOT_GRATUITAS"].ToString());
                decimal mnt_tot_desc_gol = Convert.ToDecimal(Orow["MNT_TOT_DESC_GLOBAL"].ToString());
                decimal mnt_tot_igv = Convert.ToDecimal(Orow["MNT_TOT_IGV"].ToString());
                decimal mnt_tot_igv_isc = Convert.ToDecimal(Orow["MNT_TOT_IGV_ISC"].ToString());
                decimal mnt_tot_base_imponible = Convert.ToDecimal(Orow["MNT_TOT_BASE_IMPONIBLE"].ToString());
                decimal mnt_tot_percepcion = Convert.ToDecimal(Orow["MNT_TOT_PERCEPCION"].ToString());
                decimal mnt_tot_a_percibir = Convert.ToDecimal(Orow["MNT_TOT_A_PERCIBIR"].ToString());
                decimal mnt_tot = Convert.ToDecimal(Orow["MNT_TOT"].ToString());
                string txt_descr_motivo_baja = Orow["TXT_DESCR_MOTIVO_BAJA"].ToString();
                string cod_tip_nc_nd_ref = Orow["COD_TIP_NC_ND_REF"].ToString();
                string txt_correlativo_cpe_ref = Orow["TXT_CORRELATIVO_CPE_REF"].ToString();
                string txt_serie_ref = Orow["TXT_SERIE_REF"].ToString();
                string cod_cpe_ref = Orow["COD_CPE_REF"].ToString();
                string txt_sustento = Orow["TXT_SUSTENTO"].ToString();

                // Both dates are required: a DBNull makes Convert.ToDateTime throw
                // InvalidCastException, and a present value is rewritten in the yyyy-MM-dd
                // HH:mm:ss text form the insert receives.
                string fec_emis_form = Convert.ToDateTime(Orow["FEC_EMIS"]).ToString("yyyy-MM-dd HH:mm:ss");
                string fec_recep_form = Convert.ToDateTime(Orow["FEC_RECP_DOC1"]).ToString("yyyy-MM-dd HH:mm:ss");
                string flag_num_int = Orow["FLAG_NUM_INT"].ToString();
                string flag_env_boletas = Orow["FLAG_ENVIO_BOLETAS"].ToString();
                string cod_iden_cb = Orow["COD_IDEN_CB"].ToString();
                string cod_iden_rd = Orow["COD_IDEN_RD"].ToString();
                string cod_iden_com_baja = Orow["COD_IDEN_COM_BAJA"].ToString();
                string fec_generar_baja_f;
                // A drop-generation date that is DBNull or empty text is sent as the zero date
                // literal instead of null; any other value is reformatted like the dates above.
                if (Orow["FEC_GENER_BAJA"] is DBNull)
                {
                    fec_generar_baja_f = "0000-00-00 00:00:00";
                }
                else if (Orow["FEC_GENER_BAJA"].ToString() == "")
                {
                    fec_generar_baja_f = "0000-00-00 00:00:00";
                }
                else
                {
                    fec_generar_baja_f = Convert.ToDateTime(Orow["FEC_GENER_BAJA"]).ToString("yyyy-MM-dd HH:mm:ss");
                }
                string txt_correo_adq = Orow["TXT_CORREO_ADQUIRIENTE"].ToString();
                string flag_correo = Orow["FLAG_CORREO"].ToString();
                string txt_resp = Orow["TXT_RESP"].ToString();
                // A new MySQL data-access object is created for each header row and also serves
                // that row's detail inserts.
                ClsConsultasMysql_DA objMysqlConsulta = new ClsConsultasMysql_DA();


                // The insert is expected to leave in Dtbl a row with the generated key, which the
                // next line reads; its boolean result is folded into resultado.
                resultado &= objMysqlConsulta.ObjInsertarCabeceraMysql_DA(ref Dtbl, num_cpe, cod_tip_cpe, cod_mnd, cod_estado_doc, cod_estado_sunat, cod_error_sunat,
                                                                    cod_cliente_emis, txt_serie, txt_correlativo, cod_tip_escenario, txt_placa, num_iden_recp,
                                                                    cod_tip_nif_recp, nom_rzn_soc_recp, txt_dmcl_fisc_receptor, mnt_gravadas, mnt_inafectas,
                                                                    mnt_exoneradas, mnt_gratuitas, mnt_tot_desc_gol, mnt_tot_igv, mnt_tot_igv_isc, mnt_tot_base_imponible,
                                                                    mnt_tot_percepcion, mnt_tot_a_percibir, mnt_tot, txt_descr_motivo_baja, cod_tip_nc_nd_ref, txt_correlativo_cpe_ref,
                                                                    txt_serie_ref, cod_cpe_ref, txt_sustento, fec_emis_form, fec_recep_form, flag_num_int, flag_env_boletas,
                                                                    cod_iden_cb, cod_iden_rd, cod_iden_com_baja, fec_generar_baja_f, txt_correo_adq, flag_correo, txt_resp);
                // Reads the LAST_INSERT_ID() column of the first row, the MySQL key of the header
                // just inserted; an empty Dtbl makes Rows[0] throw IndexOutOfRangeException.
                // numCpe_portal is overwritten for each header, so with three headers the caller
                // receives the third header's key.
                numCpe_portal = Dtbl.Rows[0]["LAST_INSERT_ID()"].ToString();

                // Loads the detail rows for the same intermediate number and client into
                // Dtbldetalle; the details inserted below are linked to the new MySQL header
                // through numCpe_portal.
                objConsulta_Intermedia.ObjClsConsulta_Det_BD_Intermedia_BL(ref Dtbldetalle, Orow["NUM_CPE_INTERMEDIA"].ToString(), Orow["COD_CLIENTE_EMIS"].ToString());

                if (Dtbldetalle.Rows.Count > 0)
                {
                    foreach (DataRow row in Dtbldetalle.Rows)
                    {
                        // Convert.ToInt16 accepts only -32768 to 32767, so a line number above
                        // 32767 throws OverflowException; the short is then widened to int.
                        int num_lin_item = Convert.ToInt16(row["NUM_LIN_ITEM"].ToString());
                        string cod_unid_item = row["COD_UNID_ITEM"].ToString();
                        decimal cant_unid_item = Convert.ToDecimal(row["CANT_UNID_ITEM"].ToString());
                        decimal val_vta_item = Convert.ToDecimal(row["VAL_VTA_ITEM"].ToString());
                        string cod_tip_afect_igv_item = row["COD_TIP_AFECT_IGV_ITEM"].ToString();
                        decimal prc_vta_unit_item = Convert.ToDecimal(row["PRC_VTA_UNIT_ITEM"].ToString());
                        // The discount stays as text while the other amounts are parsed to
                        // decimal, so an empty discount does not throw here.
                        string mnt_dscto_item = row["MNT_DSCTO_ITEM"].ToString();
                        decimal mnt_igv_item = Convert.ToDecimal(row["MNT_IGV_ITEM"].ToString());
                        string txt_descr_item = row["TXT_DESCR_ITEM"].ToString();
                        string cod_item = row["COD_ITEM"].ToString();
                        decimal val_unit_item = Convert.ToDecimal(row["VAL_UNIT_ITEM"].ToString());
                        string cod_tip_sist_isc = row["COD_TIP_SIST_ISC"].ToString();
                        decimal mnt_isc_item = Convert.ToDecimal(row["MNT_ISC_ITEM"].ToString());
                        // The intermediate document number is converted with Convert.ToInt32, so
                        // it must be integer text, and an empty value throws FormatException.
                        int NumCpe = Convert.ToInt32(row["NUM_CPE_INTERMEDIA"].ToString());
                        string codcliente = row["COD_CLIENTE_EMIS"].ToString();
                        // Each detail insert is folded in with &=, which evaluates both sides, so
                        // later lines are still inserted after one fails.
                        resultado &= objMysqlConsulta.InsertDetalleCabecera_MYSQL_DA(num_lin_item, cod_unid_item, cant_unid_item,
                                                                                    val_vta_item, cod_tip_afect_igv_item, prc_vta_unit_item, mnt_dscto_item, mnt_igv_item,
                                                                                    txt_descr_item, cod_item, val_unit_item, cod_tip_sist_isc, mnt_isc_item, NumCpe, codcliente, numCpe_portal);
                    }
                }



            }
            return resultado;
        }

        /// <summary>
        /// Fills the caller's DataTable with the portal client list from the data-access layer; an
        /// exception gives false and leaves the table as the failed call left it.
        /// </summary>
        public bool ConsultaClientesPortal_BL(ref DataTable oData)
        {
            bool resultado = false;
            Cls_Proceso_Carga_DA objProcesoDA = new Cls_Proceso_Carga_DA();
            try
            {
                resultado = objProcesoDA.ConsultaClientesPortal_DA(ref oData);
            }
            catch (Exception error)
            {
                resultado = false;
                error.ToString();
            }
            return resultado;
        }


        /// <summary>
        /// Marks each loaded intermediate document as loaded and returns true when every update
        /// succeeded. NUM_CPE must be an integer string, and a parse failure stops the loop with the
        /// earlier rows already flagged and returns false.
        /// </summary>
        public bool ActualizarFlagCarga_BL(List<FAC_CABECERA_INTER> lCabecera)
        {
            bool resultado = false;
            DataTable oTable = new DataTable();

            Cls_Proceso_Carga_DA OPdp = new Cls_Proceso_Carga_DA();

            try
            {
                // An empty list gives false, because the result starts from the count.
                resultado = lCabecera.Count > 0;
                for (int i = 0; i < lCabecera.Count; i++)
                {
                    // &= evaluates its right-hand side even when resultado is already false, so
                    // every header still gets its update call after an earlier one fails, up to
                    // the first NUM_CPE that does not parse.
                    resultado &= OPdp.ActualizarFlagCarga_DA(int.Parse(lCabecera[i].NUM_CPE));
                }
            }
            catch (Exception ex)
            {
                resultado = false;
                ex.ToString();
            }

            return resultado;
        }

        /// <summary>
        /// Fills the caller's DataTable through ConsultaClientesFacturador_DA, the issuer list for
        /// the facturador path; an exception gives false.
        /// </summary>
        public bool ConsultaEmisor_BL(ref DataTable oData)
        {
            bool resultado = false;
            Cls_Proceso_Carga_DA objProcesoDA = new Cls_Proceso_Carga_DA();
           
            try
            {
                resultado = objProcesoDA.ConsultaClientesFacturador_DA(ref oData);
            }
            catch (Exception error)
            {
                resultado = false;
                error.ToString();
            }
            return resultado;
        }


        /// <summary>
        /// Entry point for the facturador load. It forwards to ObjConsulta_Cargar_cabecera_BL with
        /// FAC_ANTICIPO advances, which, unlike the FAC_ANTICIPO_INTER items of the intermediate
        /// path, carry their parent's NUM_CPE. Exceptions that escape turn into false.
        /// </summary>
        public bool InicioCarga_Cpes_Facturador_BL(ref List<FAC_CABECERA_INTER> lCabecera, ref List<FAC_DET_CABECERA_INTER> lDetalles, ref List<FAC_CREDITO_CUOTA> lCreditoCuota,
                                              ref List<FAC_ANTICIPO> lAnticipo, string pcliente)
        {
            bool resultado = false;
            DataTable Otbl = new DataTable();
           
            try
            {
              
                resultado = ObjConsulta_Cargar_cabecera_BL(pcliente, ref lCabecera, ref lDetalles,
                                                            ref lCreditoCuota, ref lAnticipo);
            }
            catch (Exception Exe)
            {
                resultado = false;
                Exe.ToString();
            }
            return resultado;
        }

        /// <summary>
        /// Delivery-guide entry point without its own try/catch;
        /// ObjConsulta_Cargar_cabecera_GuiaRemision_BL catches and logs its own exceptions, and
        /// each guide comes back with its details attached rather than in a separate list.
        /// </summary>
        public bool InicioCarga_Cpes_Facturador_GuiaRemision_BL(ref ICollection<FAC_CABECERA_GUIA_REMISION> lCabecera, string pcliente)
        {
            return ObjConsulta_Cargar_cabecera_GuiaRemision_BL(pcliente, ref lCabecera);
        }


        /// <summary>
        /// Reads the facturador headers for one client code into FAC_CABECERA_INTER, storing the
        /// row's NUM_CPE in FK_NUM_CPE_INTERMEDIA instead of NUM_CPE. Compared with the
        /// intermediate path it maps more columns (due date, export, detraction, order delivery,
        /// payment form) and maps a few nullable columns to null or 0.00 instead of empty text. The
        /// retention lookup runs for each header before it is added. Details, instalments and
        /// advances run after all headers, and none of their results reach the return value, which
        /// is the header query's.
        /// </summary>
        public bool ObjConsulta_Cargar_cabecera_BL(string codCli, 
            ref List<FAC_CABECERA_INTER> lcabecera, 
            ref List<FAC_DET_CABECERA_INTER> ldetalles,
            ref List<FAC_CREDITO_CUOTA> lcreditocuota, 
            ref List<FAC_ANTICIPO> lanticipo)
        {
            bool resultado = false;            
            DataTable Otbl = new DataTable();
            Cls_Proceso_Carga_DA objProcesoDA = new Cls_Proceso_Carga_DA();            
            string fecha = "";
            try
            {
                resultado = objProcesoDA.ObjConsulta_Cargar_cabecera_DA(ref Otbl, codCli);

                foreach (DataRow Orow in Otbl.Rows)
                {
                    var fcabe = new FAC_CABECERA_INTER();
                    // This key drives the retention lookup, every child query below and
                    // objActualizar_Flag_Carga_Facturador_BL, which parses it as an int.
                    fcabe.FK_NUM_CPE_INTERMEDIA = Orow["NUM_CPE"].ToString();
                    fcabe.COD_TIP_CPE = Orow["COD_TIP_CPE"].ToString();
                    // Currency, exchange rate, operation code and the automatic-send flag map
                    // DBNull to null, while the other columns map it to an empty string through
                    // ToString.
                    fcabe.COD_MND =  Orow["COD_MND"] is DBNull ? null : Orow["COD_MND"].ToString();
                    fcabe.COD_ESTADO_DOC = Orow["COD_ESTADO_DOC"].ToString();
                    fcabe.COD_ESTD_SUNAT = Orow["COD_ESTADO_SUNAT"].ToString();
                    fcabe.COD_CLIENTE_EMIS = Orow["COD_CLIENTE_EMIS"].ToString();
                    fcabe.NUM_RUC_EMIS = Orow["NUM_RUC_EMIS"].ToString();
                    fcabe.NOM_RZN_SOC_EMIS = Orow["NOM_RZN_SOC_EMIS"].ToString();
                    fcabe.COD_TIP_NIF_EMIS = Orow["COD_TIP_NIF_EMIS"].ToString();
                    fcabe.COD_UBI_EMIS = Orow["COD_UBI_EMIS"].ToString();
                    fcabe.TXT_DMCL_FISC_EMIS = Orow["TXT_DMCL_FISC_EMIS"].ToString();
                    fcabe.TXT_URB_EMIS = Orow["TXT_URB_EMIS"].ToString();
                    fcabe.TXT_PROV_EMIS = Orow["TXT_PROV_EMIS"].ToString();
                    fcabe.TXT_DPTO_EMIS = Orow["TXT_DPTO_EMIS"].ToString();
                    fcabe.TXT_DISTR_EMIS = Orow["TXT_DISTR_EMIS"].ToString();
                    fcabe.TXT_SERIE = Orow["TXT_SERIE"].ToString();
                    fcabe.TXT_CORRELATIVO = Orow["TXT_CORRELATIVO"].ToString();
                    fcabe.COD_TIP_ESCENARIO = Orow["COD_TIP_ESCENARIO"].ToString();
                    fcabe.TXT_PLACA = Orow["TXT_PLACA"].ToString();
                    fcabe.NUM_IDEN_RECP = Orow["NUM_IDEN_RECP"].ToString();
                    fcabe.COD_TIP_NIF_RECP = Orow["COD_TIP_NIF_RECP"].ToString();
                    fcabe.NOM_RZN_SOC_RECP = Orow["NOM_RZN_SOC_RECP"].ToString();
                    fcabe.TXT_DMCL_FISC_RECEP = Orow["TXT_DMCL_FISC_RECEP"].ToString();
                    fcabe.PORCENTAJE_DSCTO = Orow["PORCENTAJE_DSCTO"].ToString();
                    fcabe.MNT_ANTICIPO = Orow["MNT_ANTICIPO"].ToString();
                    fcabe.MNT_TOT_GRAVADAS = Orow["MNT_TOT_GRAVADAS"].ToString();
                    ClsLog.Debug(Convert.ToDecimal(Orow["MNT_TOT_GRAVADAS"]).ToString("F", CultureInfo.InvariantCulture));
                    fcabe.MNT_TOT_INAFECTAS = Orow["MNT_TOT_INAFECTAS"].ToString();
                    ClsLog.Debug(Orow["MNT_TOT_INAFECTAS"].ToString());
                    fcabe.MNT_TOT_EXONERADAS = Orow["MNT_TOT_EXONERADAS"].ToString();
                    ClsLog.Debug(Orow["MNT_TOT_EXONERADAS"].ToString());
                    fcabe.MNT_TOT_GRATUITAS = Orow["MNT_TOT_GRATUITAS"].ToString();
                    ClsLog.Debug(Orow["MNT_TOT_GRATUITAS"].ToString());
                    fcabe.MNT_OTROS_CARGOS = Orow["MNT_OTROS_CARGOS"].ToString();
                    ClsLog.Debug(Orow["MNT_OTROS_CARGOS"].ToString());
                    fcabe.MNT_TOT_DESC_GLOBAL = Orow["MNT_TOT_DESC_GLOBAL"].ToString();
                    ClsLog.Debug(Orow["MNT_TOT_DESC_GLOBAL"].ToString());
                    fcabe.MNT_TOT_IGV = Orow["MNT_TOT_IGV"].ToString();
                    ClsLog.Debug(Orow["MNT_TOT_IGV"].ToString());
                    fcabe.MNT_TOT_IGV_ISC = Orow["MNT_TOT_IGV_ISC"].ToString();
                    ClsLog.Debug(Orow["MNT_TOT_IGV_ISC"].ToString());
                    // A DBNull ICBPER total is replaced with the text 0.00 rather than left empty.
                    fcabe.MNT_TOT_ICBPER = Orow["MNT_TOT_ICBPER"] is DBNull ? "0.00" : Orow["MNT_TOT_ICBPER"].ToString();
                    fcabe.TIPO_PERCEPCION = Orow["TIPO_PERCEPCION"].ToString();
                    fcabe.MNT_TOT_BASE_IMPONIBLE = Orow["MNT_TOT_BASE_IMPONIBLE"].ToString();
                    fcabe.PORCENTAJE_PERCEPCION = Orow["PORCENTAJE_PERCEPCION"].ToString();
                    fcabe.MNT_TOT_PERCEPCION = Orow["MNT_TOT_PERCEPCION"].ToString();
                    fcabe.MNT_TOT_A_PERCIBIR = Orow["MNT_TOT_A_PERCIBIR"].ToString();
                    fcabe.MNT_TOT = Orow["MNT_TOT"].ToString();
                    ClsLog.Debug(Orow["MNT_TOT"].ToString());
                    fcabe.TXT_DESCR_MOTIVO_BAJA = Orow["TXT_DESCR_MOTIVO_BAJA"].ToString();
                    fcabe.COD_TIP_NC_ND_REF = Orow["COD_TIP_NC_ND_REF"].ToString();
                    fcabe.TXT_CORRELATIVO_CPE_REF = Orow["TXT_CORRELATIVO_CPE_REF"].ToString();
                    fcabe.TXT_SERIE_REF = Orow["TXT_SERIE_REF"].ToString();
                    fcabe.COD_CPE_REF = Orow["COD_CPE_REF"].ToString();
                    fcabe.TXT_SUSTENTO = Orow["TXT_SUSTENTO"].ToString();
                    fcabe.FEC_EMIS = Orow["FEC_EMIS"].ToString();
                    // FEC_VENCI, like the emission and reception dates, is copied as ToString text
                    // without reformatting.
                    fcabe.FEC_VENCI = Orow["FEC_VENCI"].ToString();
                    fcabe.FEC_RECP_DOC1 = Orow["FEC_RECP_DOC1"].ToString();
                    fcabe.FLAG_NUM_INT = Orow["FLAG_NUM_INT"].ToString();
                    fcabe.FLAG_ENVIO_BOLETAS = Orow["FLAG_ENVIO_BOLETAS"].ToString();
                    fcabe.COD_IDEN_CB = Orow["COD_IDEN_CB"].ToString();
                    fcabe.COD_IDEN_RD = Orow["COD_IDEN_RD"].ToString();
                    fcabe.COD_IDEN_COM_BAJA = Orow["COD_IDEN_COM_BAJA"].ToString();
                    // Same rule as the intermediate path: empty or DBNull gives null, any other
                    // value is reformatted to yyyy-MM-dd HH:mm:ss, and text that does not parse
                    // throws.
                    fecha = Orow["FEC_GENER_BAJA"].ToString();
                    if (fecha == null || fecha == "")
                    {
                        fcabe.FEC_GENER_BAJA = null;
                    }
                    else
                    {
                        fcabe.FEC_GENER_BAJA = Convert.ToDateTime(fecha).ToString("yyyy-MM-dd HH:mm:ss");
                    }
                    fcabe.TXT_CORREO_ADQUIRIENTE = Orow["TXT_CORREO_ADQUIRIENTE"].ToString();
                    fcabe.FLAG_CORREO = Orow["FLAG_CORREO"].ToString();
                    fcabe.TXT_RESP = Orow["TXT_RESP"].ToString();
                    fcabe.TIPO_CAMBIO = Orow["TIPO_CAMBIO"] is DBNull ? null : Orow["TIPO_CAMBIO"].ToString();
                    fcabe.TXT_CONDICION_PAGO = Orow["TXT_CONDICION_PAGO"].ToString();
                    fcabe.FLAG_PAGADO = Orow["FLAG_PAGADO"].ToString();
                    fcabe.COD_OPERACION = Orow["COD_OPERACION"] is DBNull ? null : Orow["COD_OPERACION"].ToString();
                    fcabe.OBSERVACIONES = Orow["OBSERVACIONES"].ToString();              
                    fcabe.FLAG_ENVIO_AUTOMATICO = Orow["FLAG_ENVIO_AUTOMATICO"] is DBNull ? null : Orow["FLAG_ENVIO_AUTOMATICO"].ToString();
                    fcabe.GUIA_TXT_COD_UBIG = Orow["GUIA_TXT_COD_UBIG"].ToString();
                    fcabe.GUIA_TXT_DMCL_FISC = Orow["GUIA_TXT_DMCL_FISC"].ToString();
                    fcabe.GUIA_TXT_URB = Orow["GUIA_TXT_URB"].ToString();
                    fcabe.GUIA_TXT_PROV = Orow["GUIA_TXT_PROV"].ToString();
                    fcabe.GUIA_TXT_DPTO = Orow["GUIA_TXT_DPTO"].ToString();
                    fcabe.GUIA_TXT_DISTR = Orow["GUIA_TXT_DISTR"].ToString();
                    fcabe.GUIA_TXT_PAIS = Orow["GUIA_TXT_PAIS"].ToString();
                    fcabe.GUIA_COD_UBIG_LLEGDA = Orow["GUIA_COD_UBIG_LLEGDA"].ToString();
                    fcabe.GUIA_TXT_DMCL_FISC_LLEGDA = Orow["GUIA_TXT_DMCL_FISC_LLEGDA"].ToString();
                    fcabe.GUIA_TXT_URB_LLEGDA = Orow["GUIA_TXT_URB_LLEGDA"].ToString();
                    fcabe.GUIA_TXT_PROV_LLEGDA = Orow["GUIA_TXT_PROV_LLEGDA"].ToString();
                    fcabe.GUIA_TXT_DPTO_LLEGDA = Orow["GUIA_TXT_DPTO_LLEGDA"].ToString();
                    fcabe.GUIA_TXT_DISTR_LLEGDA = Orow["GUIA_TXT_DISTR_LLEGDA"].ToString();
                    fcabe.GUIA_TXT_PAIS_LLEGDA = Orow["GUIA_TXT_PAIS_LLEGDA"].ToString();
                    fcabe.GUIA_TXT_PLACA_AUTO_TRNSP = Orow["GUIA_TXT_PLACA_AUTO_TRNSP"].ToString();
                    fcabe.GUIA_TXT_CERT_AUTO_TRNSP = Orow["GUIA_TXT_CERT_AUTO_TRNSP"].ToString();
                    fcabe.GUIA_TXT_MARCA_AUTO_TRNSP = Orow["GUIA_TXT_MARCA_AUTO_TRNSP"].ToString();
                    fcabe.GUIA_TXT_LIC_COND_TRNSP = Orow["GUIA_TXT_LIC_COND_TRNSP"].ToString();
                    fcabe.GUIA_TXT_RUC_TRNSP = Orow["GUIA_TXT_RUC_TRNSP"].ToString();
                    fcabe.GUIA_TXT_COD_OTR_TRNSP = Orow["GUIA_TXT_COD_OTR_TRNSP"].ToString();
                    fcabe.GUIA_TXT_RZN_SCL_TRNSP = Orow["GUIA_TXT_RZN_SCL_TRNSP"].ToString();
                    fcabe.GUIA_TXT_COD_MOD_TRNSP = Orow["GUIA_TXT_COD_MOD_TRNSP"].ToString();
                    fcabe.GUIA_MNT_TOTAL_BRUTO = Orow["GUIA_MNT_TOTAL_BRUTO"].ToString();
                    fcabe.GUIA_COD_UNID_MED = Orow["GUIA_COD_UNID_MED"].ToString();
                    fcabe.ORDEN_COMPRA = Orow["ORDEN_COMPRA"].ToString();
                    fcabe.GUIA_REMISION = Orow["GUIA_REMISION"].ToString();
                    fcabe.MARCA_EXPOR = Orow["MARCA_EXPOR"].ToString();
                    fcabe.ORIGEN_EXPOR = Orow["ORIGEN_EXPOR"].ToString();
                    fcabe.DESPACHO_EXPOR = Orow["DESPACHO_EXPOR"].ToString();
                    fcabe.SOLDTO_EXPOR = Orow["SOLDTO_EXPOR"].ToString();
                    fcabe.SHIITO_EXPOR = Orow["SHIITO_EXPOR"].ToString();                    
                    fcabe.NUMEROCAJAS_EXPOR = Orow["NUMEROCAJAS_EXPOR"].ToString();
                    fcabe.PESOBRUTO_EXPOR = Orow["PESOBRUTO_EXPOR"].ToString();
                    fcabe.PESONETO_EXPOR = Orow["PESONETO_EXPOR"].ToString();
                    fcabe.VOLUMEN_EXPOR = Orow["VOLUMEN_EXPOR"].ToString();
                    fcabe.ESTAD_ITEM = Orow["ESTAD_ITEM"].ToString();


                    fcabe.MNT_TOT_DETRAC = Orow["MNT_TOT_DETRAC"].ToString();
                    fcabe.PERCENT_DETRAC = Orow["PERCENT_DETRAC"].ToString();
                    fcabe.DESCRIP_DETRAC = Orow["DESCRIP_DETRAC"].ToString();
                    fcabe.NUM_CTA_BN = Orow["NUM_CTA_BN"].ToString();
                    fcabe.TIP_DETRAC = Orow["TIP_DETRAC"].ToString();
                    fcabe.INFOS_DETRAC = Orow["INFOS_DETRAC"].ToString();

                    fcabe.ESTADO_ENTREGA_PEDIDO = Orow["ESTADO_ENTREGA_PEDIDO"].ToString();
                    fcabe.FECHA_ENTREGA_PEDIDO = Orow["FECHA_ENTREGA_PEDIDO"].ToString();
                    fcabe.NUMERO_PEDIDO = Orow["NUMERO_PEDIDO"].ToString();
                    fcabe.TRANSPORTISTA_PEDIDO = Orow["TRANSPORTISTA_PEDIDO"].ToString();

                    fcabe.DATO_EXTRA_1 = Orow["DATO_EXTRA_1"].ToString();
                    fcabe.DATO_EXTRA_2 = Orow["DATO_EXTRA_2"].ToString();
                    fcabe.DATO_EXTRA_3 = Orow["DATO_EXTRA_3"].ToString();
                    fcabe.DATO_EXTRA_4 = Orow["DATO_EXTRA_4"].ToString();

                    fcabe.COD_TIP_FRMPGO = Orow["COD_TIP_FRMPGO"].ToString();
                    fcabe.MNTO_CRDT_TTAL = Orow["MNTO_CRDT_TTAL"].ToString();

                    // Fills the four RETENCION_ fields of this header from its first retention
                    // row; with no retention row the fields keep their defaults. A data-access
                    // exception is rethrown from there and ends this load in the catch below.
                    ObjClsConsulta_Retenciones_BL(fcabe, fcabe.FK_NUM_CPE_INTERMEDIA);

                    lcabecera.Add(fcabe);
                }

                // Child rows are appended to the shared lists under each header's
                // FK_NUM_CPE_INTERMEDIA; their loaders catch and log their own errors, so a failed
                // child load leaves resultado unchanged.
                for (int i = 0; i < lcabecera.Count; i++)
                {                   
                    ObjConsulta_Cargar_Det_cabecera_BL(ref ldetalles, lcabecera[i].FK_NUM_CPE_INTERMEDIA, lcabecera[i].COD_CLIENTE_EMIS);                    
                    ObjConsulta_Cargar_Credito_cuota_BL(ref lcreditocuota, lcabecera[i].FK_NUM_CPE_INTERMEDIA);
                    ObjConsulta_Cargar_Anticipos_BL(ref lanticipo, lcabecera[i].FK_NUM_CPE_INTERMEDIA);
                }
            }
            catch (Exception error)
            {
                // Logs the message and then the full exception text; headers already added remain
                // in lcabecera.
                resultado = false;
                ClsLog.Debug(error.Message);
                ClsLog.Debug(error.ToString());
            }
            return resultado;
        }



          /// <summary>
          /// Loads facturador detail lines for one document and client and appends them to the
          /// shared list, with FKINTERMEDIA taken from the row's NUM_CPE column. The ICBPER unit
          /// value, quantity and amount become the text 0.00 when DBNull. Errors are logged through
          /// ClsLog and give false.
          /// </summary>
          public bool ObjConsulta_Cargar_Det_cabecera_BL(ref List<FAC_DET_CABECERA_INTER> oListadet, string pnumcpe, string codCli)
        {
            bool resultado = false;
           Cls_Proceso_Carga_DA objProcesoDA = new Cls_Proceso_Carga_DA();
            DataTable Otbl = new DataTable();            
            try
            {
                resultado = objProcesoDA.ObjConsulta_Cargar_Detalle_cabecera_DA(ref Otbl, pnumcpe, codCli);

                foreach (DataRow Orow in Otbl.Rows)
                {
                    var fcabe = new FAC_DET_CABECERA_INTER();
                    fcabe.NUM_LIN_ITEM = Orow["NUM_LIN_ITEM"].ToString();
                    fcabe.COD_UNID_ITEM = Orow["COD_UNID_ITEM"].ToString();
                    fcabe.CANT_UNID_ITEM = Orow["CANT_UNID_ITEM"].ToString();
                    fcabe.VAL_VTA_ITEM = Orow["VAL_VTA_ITEM"].ToString();
                    fcabe.COD_TIP_AFECT_IGV_ITEM = Orow["COD_TIP_AFECT_IGV_ITEM"].ToString();
                    fcabe.PRC_VTA_UNIT_ITEM = Orow["PRC_VTA_UNIT_ITEM"].ToString();
                    fcabe.MNT_DSCTO_ITEM = Orow["MNT_DSCTO_ITEM"].ToString();
                    fcabe.MNT_IGV_ITEM = Orow["MNT_IGV_ITEM"].ToString();
                    fcabe.TXT_DESCR_ITEM = Orow["TXT_DESCR_ITEM"].ToString();
                    fcabe.COD_ITEM = Orow["COD_ITEM"].ToString();
                    fcabe.VAL_UNIT_ITEM = Orow["VAL_UNIT_ITEM"].ToString();
                    fcabe.COD_TIP_SIST_ISC = Orow["COD_TIP_SIST_ISC"].ToString();
                    fcabe.PORCENTAJE_ISC = Orow["PORCENTAJE_ISC"].ToString();
                    fcabe.MNT_ISC_ITEM = Orow["MNT_ISC_ITEM"].ToString();
                    fcabe.FKINTERMEDIA = Orow["NUM_CPE"].ToString();
                    fcabe.COD_CLIENTE_EMIS = Orow["COD_CLIENTE_EMIS"].ToString();
                    fcabe.VAL_UNIT_ICBPER = Orow["VAL_UNIT_ICBPER"] is DBNull ? "0.00" : Orow["VAL_UNIT_ICBPER"].ToString();
                    fcabe.CANT_ICBPER_ITEM = Orow["CANT_ICBPER_ITEM"] is DBNull ? "0.00" : Orow["CANT_ICBPER_ITEM"].ToString();
                    fcabe.MNT_ICBPER_ITEM = Orow["MNT_ICBPER_ITEM"] is DBNull ? "0.00" : Orow["MNT_ICBPER_ITEM"].ToString();

                    fcabe.DATO_EXTRA_1 = Orow["DATO_EXTRA_1"].ToString();
                    fcabe.DATO_EXTRA_2 = Orow["DATO_EXTRA_2"].ToString();
                    fcabe.IMPORTE_TOTAL_ITEM = Orow["IMPORTE_TOTAL_ITEM"].ToString();

                    oListadet.Add(fcabe);
                }
            }
            catch (Exception error)
            {
                resultado = false;
                ClsLog.Debug(error.Message);
                ClsLog.Debug(error.ToString());
            }
            return resultado;
        }


        /// <summary>
        /// Appends one FAC_CREDITO_CUOTA per instalment row of the given document, keeping the
        /// row's NUM_CPE so that instalments in the shared list can be matched to headers. Both the
        /// intermediate and the facturador loads call it, each passing its own header key. A DBNull
        /// amount becomes the text 0.00 and the due date is copied as ToString text. Errors are
        /// logged and give false, keeping the items already added.
        /// </summary>
        public bool ObjConsulta_Cargar_Credito_cuota_BL(ref List<FAC_CREDITO_CUOTA> oListCreditoCuota, string pnumcpe)
        {
            bool resultado = false;
            DataTable Otbl = new DataTable();
            Cls_Proceso_Carga_DA objProcesoDA = new Cls_Proceso_Carga_DA();
            FAC_CREDITO_CUOTA fcredito;
            try
            {
                resultado = objProcesoDA.ObjConsulta_Cargar_Credito_cuotas_DA(ref Otbl, pnumcpe);


                foreach (DataRow Orow in Otbl.Rows)
                {
                    fcredito = new FAC_CREDITO_CUOTA();
                    fcredito.NUM_CPE = Orow["NUM_CPE"].ToString();
                    fcredito.NUM_CUOTA = Orow["NUM_CUOTA"].ToString();                  
                    fcredito.MONTO_CUOTA = Orow["MNT_CRDT_CTA"] is DBNull ? "0.00" : Orow["MNT_CRDT_CTA"].ToString();
                    fcredito.FECHA_CUOTA = Orow["FCHA_CTA"].ToString();

                    oListCreditoCuota.Add(fcredito);
                }
            }
            catch (Exception error)
            {
                resultado = false;
                ClsLog.Debug(error.Message);
                ClsLog.Debug(error.ToString());
            }
            return resultado;
        }

        /// <summary>
        /// Appends FAC_ANTICIPO_INTER advances for one document to the shared list. COD_REL_ATRI is
        /// stored in Txt_cod_cpe_anticipo and COD_AFECTAC_IGV in Cod_afectacion_igv; none of the
        /// five fields set here holds the parent document number. Errors are logged and give false.
        /// </summary>
        public bool ObjConsulta_Cargar_Anticipo_BL(ref List<FAC_ANTICIPO_INTER> oListFacAnticipo, string pnumcpe)
        {
            bool resultado = false;
            DataTable Otbl = new DataTable();
            Cls_Proceso_Carga_DA objProcesoDA = new Cls_Proceso_Carga_DA();
            FAC_ANTICIPO_INTER facanticipo;
            try
            {
                resultado = objProcesoDA.ObjConsulta_Cargar_Anticipo_DA(ref Otbl, pnumcpe);


                foreach (DataRow Orow in Otbl.Rows)
                {
                    facanticipo = new FAC_ANTICIPO_INTER();
                    facanticipo.Txt_serie_anticipo = Orow["TXT_SERIE"].ToString();
                    facanticipo.Txt_correlativo_anticipo = Orow["TXT_CORRELATIVO"].ToString();
                    facanticipo.Mnt_anticipo = Orow["MONTO"].ToString();
                    facanticipo.Cod_afectacion_igv = Orow["COD_AFECTAC_IGV"].ToString();
                    facanticipo.Txt_cod_cpe_anticipo = Orow["COD_REL_ATRI"].ToString();
                    oListFacAnticipo.Add(facanticipo);
                }
            }
            catch (Exception error)
            {
                resultado = false;
                ClsLog.Debug(error.Message);
                ClsLog.Debug(error.ToString());
            }
            return resultado;
        }   



        /// <summary>
        /// Appends FAC_ANTICIPO advances for one facturador document, keeping NUM_CPE for
        /// regrouping. Its mapping differs from ObjConsulta_Cargar_Anticipo_BL: here
        /// COD_AFECTAC_IGV is stored in TXT_COD_CPE_ANTICIPO and COD_REL_ATRI in
        /// CODIGO_REL_A_TRIBUTO. Errors are logged and give false.
        /// </summary>
        public bool ObjConsulta_Cargar_Anticipos_BL(ref List<FAC_ANTICIPO> oListAnticipo, string pnumcpe)
        {
            bool resultado = false;
            DataTable Otbl = new DataTable();
            Cls_Proceso_Carga_DA objProcesoDA = new Cls_Proceso_Carga_DA();
            FAC_ANTICIPO facAnticipo;
            try
            {
                resultado = objProcesoDA.ObjConsulta_Cargar_Anticipos_DA(ref Otbl, pnumcpe);                

                foreach (DataRow Orow in Otbl.Rows)
                {
                    facAnticipo = new FAC_ANTICIPO();
                    facAnticipo.TXT_SERIE_ANTICIPO = Orow["TXT_SERIE"].ToString();
                    facAnticipo.TXT_CORRELATIVO_ANTICIPO = Orow["TXT_CORRELATIVO"].ToString();
                    facAnticipo.TXT_COD_CPE_ANTICIPO = Orow["COD_AFECTAC_IGV"].ToString();
                    facAnticipo.MONTO_ANTICIPO = Orow["MONTO"].ToString();
                    facAnticipo.CODIGO_REL_A_TRIBUTO = Orow["COD_REL_ATRI"].ToString();
                    facAnticipo.NUM_CPE = Orow["NUM_CPE"].ToString();
                    oListAnticipo.Add(facAnticipo);
                }
            }
            catch (Exception error)
            {
                resultado = false;
                ClsLog.Debug(error.Message);
                ClsLog.Debug(error.ToString());
            }
            return resultado;
        }

        

        /// <summary>
        /// Reads the retention rows for one document and copies only the first row into the header.
        /// The inner catch swallows every error from the field copy, so an empty result, where
        /// Rows[0] throws IndexOutOfRangeException, leaves the RETENCION_ fields as they were.
        /// Errors from the query itself reach the outer catch and are rethrown to the caller.
        /// </summary>
        public void ObjClsConsulta_Retenciones_BL(FAC_CABECERA_INTER oCabecera, string pnumcpe)
        {            
            Cls_Proceso_Carga_DA objProcesoDA = new Cls_Proceso_Carga_DA();
            DataTable Otbl = new DataTable();
            try
            {
                objProcesoDA.ObjConsulta_Cargar_Retenciones_DA(ref Otbl, pnumcpe);
                try
                {
                    // Any further retention rows are ignored.
                    oCabecera.RETENCION_CODIGO = Otbl.Rows[0]["RETENCION_CODIGO"].ToString();
                    oCabecera.RETENCION_FACTOR = Otbl.Rows[0]["RETENCION_FACTOR"].ToString();
                    oCabecera.RETENCION_BASE = Otbl.Rows[0]["RETENCION_BASE"].ToString();
                    oCabecera.RETENCION_MONTO = Otbl.Rows[0]["RETENCION_MONTO"].ToString();
                }
                catch (Exception)
                {
                }
            }
            catch (Exception error)
            {
                throw error;
            }            
        }






        /// <summary>
        /// Reads delivery-guide headers for one client code, mapping ID_GUIA to
        /// FK_NUM_CPE_INTERMEDIA and ID_EMISOR to COD_CLIENTE_EMIS. Unlike the invoice paths, each
        /// guide's details are loaded inside the loop into their own collection and attached to
        /// DETALLES before the guide is added. The return value is the header query's result; an
        /// exception is logged through _log and gives false, keeping the guides added so far.
        /// </summary>
        public bool ObjConsulta_Cargar_cabecera_GuiaRemision_BL(string codCli, ref ICollection<FAC_CABECERA_GUIA_REMISION> lcabecera)
        {
            bool resultado = false;
            DataTable Otbl = new DataTable();
            Cls_Proceso_Carga_DA objProcesoDA = new Cls_Proceso_Carga_DA();
            try
            {
                resultado = objProcesoDA.ObjConsulta_Cargar_cabecera_GuiaRemision_DA(ref Otbl, codCli);

                foreach (DataRow Orow in Otbl.Rows)
                {
                    FAC_CABECERA_GUIA_REMISION fcabe = new FAC_CABECERA_GUIA_REMISION();
                    fcabe.FK_NUM_CPE_INTERMEDIA = Orow["ID_GUIA"].ToString();
                    fcabe.COD_TIP_CPE = Orow["COD_TIP_CPE"].ToString();
                    fcabe.COD_CLIENTE_EMIS = Orow["ID_EMISOR"].ToString();
                    fcabe.TXT_SERIE = Orow["TXT_SERIE"].ToString();
                    fcabe.TXT_CORRELATIVO = Orow["TXT_CORRELATIVO"].ToString();
                    fcabe.NUM_RUC_REM = Orow["NUM_RUC_REM"].ToString();
                    fcabe.NOM_RZN_SOC_REM = Orow["NOM_RZN_SOC_REM"].ToString();
                    fcabe.COD_TIP_NIF_REM = Orow["COD_TIP_NIF_REM"].ToString();
                    fcabe.NUM_RUC_DEST = Orow["NUM_RUC_DEST"].ToString();
                    fcabe.NOM_RZN_SOC_DEST = Orow["NOM_RZN_SOC_DEST"].ToString();
                    fcabe.COD_TIP_NIF_DEST = Orow["COD_TIP_NIF_DEST"].ToString();
                    fcabe.NUM_RUC_PROV = Orow["NUM_RUC_PROV"].ToString();
                    fcabe.NOM_RZN_SOC_PROV = Orow["NOM_RZN_SOC_PROV"].ToString();
                    fcabe.COD_TIP_NIF_PROV = Orow["COD_TIP_NIF_PROV"].ToString();
                    fcabe.FEC_EMIS = Orow["FEC_EMISION"].ToString();
                    fcabe.HORA_EMIS = Orow["HORA_EMIS"].ToString();
                    fcabe.COD_UBI_PARTIDA = Orow["COD_UBI_PARTIDA"].ToString();
                    fcabe.TXT_DOMICILIO_PARTIDA = Orow["TXT_DOMICILIO_PARTIDA"].ToString();
                    fcabe.TXT_DOMICILIO_LLEGADA = Orow["TXT_DOMICILIO_LLEGADA"].ToString();
                    fcabe.COD_UBI_LLEGADA = Orow["COD_UBI_LLEGADA"].ToString();
                    // The container number and the DATO_EXTRA fields map DBNull to null; the other
                    // text columns map it to an empty string.
                    fcabe.TRANS_NUM_CONTENEDOR = Orow["TRANS_NUM_CONTENEDOR"] is DBNull ? null : Orow["TRANS_NUM_CONTENEDOR"].ToString();
                    fcabe.TRANS_CONDUCT_COD_TIP_NIF = Orow["TRANS_CONDUCT_COD_TIP_NIF"].ToString();
                    fcabe.TRANS_CONDUCT_NUM_IDEN = Orow["TRANS_CONDUCT_NUM_IDEN"].ToString();
                    fcabe.TRANS_TXT_PLACA = Orow["TXT_PLACA"].ToString();
                    fcabe.TRANS_TXT_NOMBRE = Orow["TRANS_TXT_NOMBRE"].ToString();
                    fcabe.TRANS_TXT_RUC = Orow["TRANS_TXT_RUC"].ToString();
                    fcabe.TRANS_COD_TIP_NIF = Orow["TRANS_COD_TIP_NIF"].ToString();
                    fcabe.TRANS_FEC_INI = Orow["FEC_TRASLADO"].ToString();
                    fcabe.TRANS_COD_TIP_MODALIDAD = Orow["TRANS_COD_TIP_MODALIDAD"].ToString();
                    fcabe.CANT_BULTOS_EXPOR = Orow["CANT_BULTOS_EXPOR"].ToString();
                    fcabe.COD_UNID_PESO_BRUTO = Orow["COD_UNID_PESO_BRUTO"].ToString();
                    // decimal.Parse uses the current culture; a DBNull weight gives an empty
                    // string and throws FormatException, which stops the loop with the earlier
                    // guides already added.
                    fcabe.MNT_TOT_PESO_BRUTO = decimal.Parse(Orow["MNT_TOT_PESO_BRUTO"].ToString());
                    fcabe.OBSERVACIONES = Orow["TXT_OBSERVACION"].ToString();
                    fcabe.TXT_DESC_MOTIV_TRAS = Orow["TXT_DESC_MOTIV_TRAS"].ToString();
                    fcabe.COD_MOT_TRASALADO = Orow["ID_MOTIVO"].ToString();
                    fcabe.DATO_EXTRA_1 = Orow["DATO_EXTRA_1"] is DBNull ? null : Orow["DATO_EXTRA_1"].ToString();
                    fcabe.DATO_EXTRA_2 = Orow["DATO_EXTRA_2"] is DBNull ? null : Orow["DATO_EXTRA_2"].ToString();
                    fcabe.DATO_EXTRA_3 = Orow["DATO_EXTRA_3"] is DBNull ? null : Orow["DATO_EXTRA_3"].ToString();
                    fcabe.DATO_EXTRA_4 = Orow["DATO_EXTRA_4"] is DBNull ? null : Orow["DATO_EXTRA_4"].ToString();

                    // A fresh collection for each guide keeps lines from different guides apart,
                    // unlike the shared detail lists of the invoice paths.
                    ICollection<FAC_DET_CABECERA_GUIA_REMISION> ldetalles = new Collection<FAC_DET_CABECERA_GUIA_REMISION>();
                    // The detail loader's result is discarded; if it fails it logs on its own, and
                    // the guide is still added with whatever lines were read.
                    ObjConsulta_Cargar_Det_cabecera_GuiaRemision_BL(ref ldetalles, fcabe.FK_NUM_CPE_INTERMEDIA);
                    fcabe.DETALLES = ldetalles;
                    lcabecera.Add(fcabe);
                }
            }
            catch (Exception error)
            {
                resultado = false;
                _log.Debug(error);
            }
            return resultado;
        }

        /// <summary>
        /// Appends delivery-guide lines for one guide key. Quantity is parsed from text with the
        /// current culture, so an empty DEC_CANTIDAD throws FormatException, which is logged and
        /// gives false. The DATO_EXTRA fields map DBNull to null.
        /// </summary>
        public bool ObjConsulta_Cargar_Det_cabecera_GuiaRemision_BL(ref ICollection<FAC_DET_CABECERA_GUIA_REMISION> oListadet, string pnumcpe)
        {
            bool resultado = false;
            Cls_Proceso_Carga_DA objProcesoDA = new Cls_Proceso_Carga_DA();
            DataTable Otbl = new DataTable();
            try
            {
                resultado = objProcesoDA.ObjConsulta_Cargar_Detalle_cabecera_GuiaRemision_DA(ref Otbl, pnumcpe);
                foreach (DataRow Orow in Otbl.Rows)
                {
                    FAC_DET_CABECERA_GUIA_REMISION fcabe = new FAC_DET_CABECERA_GUIA_REMISION();
                    fcabe.NUM_LIN_ITEM = Orow["INT_LINEA"].ToString();
                    fcabe.COD_ITEM = Orow["TXT_CODIGO_PROD"].ToString();
                    fcabe.TXT_DESCR_ITEM = Orow["TXT_NOMBRE_PROD"].ToString();
                    fcabe.COD_PROD_SUNAT = Orow["COD_PROD_SUNAT"].ToString();
                    fcabe.CANT_UNID_ITEM = decimal.Parse(Orow["DEC_CANTIDAD"].ToString());
                    fcabe.COD_UNID_ITEM = Orow["COD_UNID_ITEM"].ToString();
                    fcabe.DATO_EXTRA_1 = Orow["DATO_EXTRA_1"] is DBNull ? null : Orow["DATO_EXTRA_1"].ToString();
                    fcabe.DATO_EXTRA_2 = Orow["DATO_EXTRA_2"] is DBNull ? null : Orow["DATO_EXTRA_2"].ToString();
                    fcabe.DATO_EXTRA_3 = Orow["DATO_EXTRA_3"] is DBNull ? null : Orow["DATO_EXTRA_3"].ToString();
                    fcabe.DATO_EXTRA_4 = Orow["DATO_EXTRA_4"] is DBNull ? null : Orow["DATO_EXTRA_4"].ToString();
                    oListadet.Add(fcabe);
                }
            }
            catch (Exception error)
            {
                resultado = false;
                _log.Debug(error);
            }
            return resultado;
        }

        /// <summary>
        /// Marks facturador headers as loaded by parsing each FK_NUM_CPE_INTERMEDIA as an int.
        /// resultado is reassigned on every pass, so it reports the last update's outcome. An empty
        /// list returns false, and a key that does not parse stops the loop with the earlier
        /// headers already flagged.
        /// </summary>
        public bool objActualizar_Flag_Carga_Facturador_BL(List<FAC_CABECERA_INTER> lCabecera)
        {
            bool resultado = false;
            Cls_Proceso_Carga_DA OPdp = new Cls_Proceso_Carga_DA();

            try
            {
                for (int i = 0; i < lCabecera.Count; i++)
                {
                    resultado = OPdp.objActualizar_Flag_Carga_Facturador_DA(int.Parse(lCabecera[i].FK_NUM_CPE_INTERMEDIA));
                }
            }
            catch (Exception ex)
            {
                resultado = false;
                ex.ToString();
            }

            return resultado;
        }

        /// <summary>
        /// Flags one delivery guide by its key as text, with no int parsing; an exception is logged
        /// at Error level and gives false.
        /// </summary>
        public bool objActualizar_Flag_Carga_Facturador_GuiaRemision_BL(string pNumCpe)
        {
            bool resultado = false;
            Cls_Proceso_Carga_DA OPdp = new Cls_Proceso_Carga_DA();
            try
            {
                resultado = OPdp.objActualizar_Flag_Carga_Facturador_GuiaRemision_DA(pNumCpe);
            }
            catch (Exception ex)
            {
                resultado = false;
                _log.Error(ex);
            }
            return resultado;
        }







        /// <summary>
        /// Entry point for the WS_ typed load. It forwards to the WS_ overload and rethrows any
        /// exception instead of returning false, so callers must handle failures. In this signature
        /// the advance list comes before the instalment list.
        /// </summary>
        public bool InicioCargadeCpes_Intermedia_BL(ref List<WS_FAC_CABECERA_INTER_BE> lCabecera, ref List<WS_FAC_DET_CABECERA_INTER_BE> lDetalles,
                                            ref List<WS_FAC_ANTICIPO_INTER_BE> lAnticipo, ref List<WS_FAC_CREDITO_CUOTA_INTER_BE> lCreditoCuota, string pcliente)
        {
            bool resultado = false;
            try
            {
                // The WS_ list types select the typed overload of ObjClsConsulta_BD_Intermedia_BL.
                resultado = ObjClsConsulta_BD_Intermedia_BL(pcliente, ref lCabecera, ref lDetalles,
                                                            ref lAnticipo, ref lCreditoCuota);
            }
            catch (Exception Exe)
            {
                resultado = false;
                throw Exe;
            }
            return resultado;
        }

        /// <summary>
        /// Maps intermediate header rows into WS_FAC_CABECERA_INTER_BE with typed fields. Numeric
        /// columns are unboxed with direct casts, so each must hold exactly an int or a decimal: a
        /// DBNull or another numeric type throws InvalidCastException. Retention is loaded for each
        /// header; details, instalments and advances follow for all headers. Any exception from
        /// mapping or from those loaders is rethrown after resultado is set, and the normal return
        /// value is the header query's result.
        /// </summary>
        public bool ObjClsConsulta_BD_Intermedia_BL(string codCli, ref List<WS_FAC_CABECERA_INTER_BE> lcabecera, ref List<WS_FAC_DET_CABECERA_INTER_BE> ldetalles,
                                                    ref List<WS_FAC_ANTICIPO_INTER_BE> lAnticipos, ref List<WS_FAC_CREDITO_CUOTA_INTER_BE> lcreditocuota)
        {
            bool resultado = false;
            DataTable Otbl = new DataTable();
            Cls_Proceso_Carga_DA objProcesoDA = new Cls_Proceso_Carga_DA();
            string fecha = "";
            try
            {
                resultado = objProcesoDA.ObjClsConsulta_BD_Intermedia_DA(ref Otbl, codCli);

                foreach (DataRow Orow in Otbl.Rows)
                {
                    WS_FAC_CABECERA_INTER_BE fcabe = new WS_FAC_CABECERA_INTER_BE();
                    // This is an unboxing cast, so it succeeds only when the column value is a
                    // boxed Int32; a key held as a long of 15 still throws.
                    fcabe.FK_NUM_CPE = (int)Orow["NUM_CPE_INTERMEDIA"];
                    fcabe.COD_TIP_CPE = Orow["COD_TIP_CPE"].ToString();
                    fcabe.COD_MND = Orow["COD_MND"].ToString();
                    fcabe.EST_PROCESO = Orow["COD_ESTADO_DOC"].ToString();
                    fcabe.COD_ESTD_SUNAT = Orow["COD_ESTADO_SUNAT"].ToString();
                    fcabe.COD_CLIENTE_EMIS = Orow["COD_CLIENTE_EMIS"].ToString();
                    fcabe.NUM_RUC_EMIS = Orow["NUM_RUC_EMIS"].ToString();
                    fcabe.NOM_RZN_SOC_EMIS = Orow["NOM_RZN_SOC_EMIS"].ToString();
                    fcabe.COD_TIP_NIF_EMIS = Orow["COD_TIP_NIF_EMIS"].ToString();
                    fcabe.COD_LOC_EMIS = Orow["COD_LOC_EMIS"].ToString();
                    fcabe.COD_UBI_EMIS = Orow["COD_UBI_EMIS"].ToString();
                    fcabe.TXT_DMCL_FISC_EMIS = Orow["TXT_DMCL_FISC_EMIS"].ToString();
                    fcabe.TXT_URB_EMIS = Orow["TXT_URB_EMIS"].ToString();
                    fcabe.TXT_PROV_EMIS = Orow["TXT_PROV_EMIS"].ToString();
                    fcabe.TXT_DPTO_EMIS = Orow["TXT_DPTO_EMIS"].ToString();
                    fcabe.TXT_DISTR_EMIS = Orow["TXT_DISTR_EMIS"].ToString();
                    fcabe.TXT_SERIE = Orow["TXT_SERIE"].ToString();
                    fcabe.TXT_CORRELATIVO = Orow["TXT_CORRELATIVO"].ToString();
                    fcabe.COD_TIP_ESCENARIO = Orow["COD_TIP_ESCENARIO"].ToString();
                    fcabe.TXT_PLACA = Orow["TXT_PLACA"].ToString();
                    fcabe.NUM_IDEN_RECP = Orow["NUM_IDEN_RECP"].ToString();
                    fcabe.COD_TIP_NIF_RECP = Orow["COD_TIP_NIF_RECP"].ToString();
                    fcabe.NOM_RZN_SOC_RECP = Orow["NOM_RZN_SOC_RECP"].ToString();
                    fcabe.TXT_DMCL_FISC_RECEP = Orow["TXT_DMCL_FISC_RECEP"].ToString();
                    fcabe.PORCENTAJE_DSCTO = Orow["PORCENTAJE_DSCTO"].ToString();
                    // A DBNull advance amount throws here; unlike the string paths, this one has
                    // no empty-string fallback.
                    fcabe.MNT_ANTICIPO = (decimal)Orow["MNT_ANTICIPO"];
                    fcabe.TXT_SERIE_ANTICIPO = Orow["TXT_SERIE_ANTICIPO"].ToString();
                    fcabe.TXT_CORRELATIVO_ANTICIPO = Orow["TXT_CORRELATIVO_ANTICIPO"].ToString();
                    fcabe.TXT_COD_CPE_ANTICIPO = Orow["TXT_COD_CPE_ANTICIPO"].ToString();

                    fcabe.MNT_TOT_GRAVADAS = (decimal)Orow["MNT_TOT_GRAVADAS"];
                    fcabe.MNT_TOT_INAFECTAS = (decimal)Orow["MNT_TOT_INAFECTAS"];
                    fcabe.MNT_TOT_EXONERADAS = (decimal)Orow["MNT_TOT_EXONERADAS"];
                    fcabe.MNT_TOT_GRATUITAS = (decimal)Orow["MNT_TOT_GRATUITAS"];
                    fcabe.MNT_OTROS_CARGOS = (decimal)Orow["MNT_OTROS_CARGOS"];
                    fcabe.MNT_TOT_DESC_GLOBAL = (decimal)Orow["MNT_TOT_DESC_GLOBAL"];
                    // From here on, column and field names differ: MNT_TOT_IGV goes to
                    // MNT_TOT_TRIB_IGV and MNT_TOT_IGV_ISC to MNT_TOT_TRIB_ISC.
                    fcabe.MNT_TOT_TRIB_IGV = (decimal)Orow["MNT_TOT_IGV"];
                    fcabe.MNT_TOT_TRIB_ISC = (decimal)Orow["MNT_TOT_IGV_ISC"];

                    // ICBPER is the one header amount with a DBNull fallback, 0.00m.
                    fcabe.MNT_TOT_ICBPER = Orow["MNT_TOT_ICBPER"] is DBNull ? 0.00m : (decimal)Orow["MNT_TOT_ICBPER"];

                    fcabe.TIPO_PERCEPCION = Orow["TIPO_PERCEPCION"].ToString();
                    // MNT_TOT_BASE_IMPONIBLE is stored as MNT_TOT_IMP_PERCEPCION, and
                    // MNT_TOT_A_PERCIBIR as MNT_TOT_MAS_PERCEPCION.
                    fcabe.MNT_TOT_IMP_PERCEPCION = (decimal)Orow["MNT_TOT_BASE_IMPONIBLE"];
                    fcabe.PORCENTAJE_PERCEPCION = Orow["PORCENTAJE_PERCEPCION"].ToString();
                    fcabe.MNT_TOT_PERCEPCION = (decimal)Orow["MNT_TOT_PERCEPCION"];
                    fcabe.MNT_TOT_MAS_PERCEPCION = (decimal)Orow["MNT_TOT_A_PERCIBIR"];
                    fcabe.MNT_TOT = (decimal)Orow["MNT_TOT"];

                    fcabe.MNT_TOT_DETRAC = (decimal)Orow["MNT_TOT_DETRAC"];
                    fcabe.PERCENT_DETRAC = Orow["PERCENT_DETRAC"].ToString();
                    fcabe.DESCRIP_DETRAC = Orow["DESCRIP_DETRAC"].ToString();
                    fcabe.NUM_CTA_BN = Orow["NUM_CTA_BN"].ToString();
                    fcabe.TIP_DETRAC = Orow["TIP_DETRAC"].ToString();
                    fcabe.INFOS_DETRAC = Orow["INFOS_DETRAC"].ToString();

                    fcabe.TXT_DESCR_MOTIVO_BAJA = Orow["TXT_DESCR_MOTIVO_BAJA"].ToString();
                    fcabe.COD_TIP_NC_ND_REF = Orow["COD_TIP_NC_ND_REF"].ToString();
                    fcabe.TXT_CORRELATIVO_CPE_REF = Orow["TXT_CORRELATIVO_CPE_REF"].ToString();
                    fcabe.TXT_SERIE_REF = Orow["TXT_SERIE_REF"].ToString();
                    fcabe.COD_CPE_REF = Orow["COD_CPE_REF"].ToString();
                    // Only DBNull counts as absent here. Other values are parsed with the current
                    // culture and rewritten as yyyy-MM-dd HH:mm:ss, so an empty string throws
                    // FormatException, which is rethrown.
                    if (Orow["FEC_EMIS_REF"] is DBNull)
                    {
                        fcabe.FEC_EMIS_REF = null;
                    }
                    else
                    {
                        string date = Orow["FEC_EMIS_REF"].ToString();
                        fcabe.FEC_EMIS_REF = Convert.ToDateTime(date).ToString("yyyy-MM-dd HH:mm:ss");
                    }
                    fcabe.TXT_SUSTENTO = Orow["TXT_SUSTENTO"].ToString();
                    // FEC_EMIS and HORA_EMIS are copied as ToString text without reformatting.
                    fcabe.FEC_EMIS = Orow["FEC_EMIS"].ToString();
                    fcabe.HORA_EMIS = Orow["HORA_EMIS"].ToString();

                    if (Orow["FEC_VENCI"] is DBNull)
                    {
                        fcabe.FEC_VENCI = null;
                    }
                    else
                    {
                        string date = Orow["FEC_VENCI"].ToString();
                        fcabe.FEC_VENCI = Convert.ToDateTime(date).ToString("yyyy-MM-dd HH:mm:ss");
                    }
                    fcabe.FEC_RECP_DOC1 = Orow["FEC_RECP_DOC1"].ToString();
                    fcabe.FLAG_NUM_INT = Orow["FLAG_NUM_INT"].ToString();
                    fcabe.FLAG_ENVIO_BOLETAS = Orow["FLAG_ENVIO_BOLETAS"].ToString();
                    fcabe.COD_IDEN_CB = Orow["COD_IDEN_CB"].ToString();
                    fcabe.COD_IDEN_RD = Orow["COD_IDEN_RD"].ToString();
                    fcabe.COD_IDEN_COM_BAJA = Orow["COD_IDEN_COM_BAJA"].ToString();
                    fecha = Orow["FEC_GENER_BAJA"].ToString();
                    if (fecha == null || fecha == "")
                    {
                        fcabe.FEC_GENER_BAJA = null;
                    }
                    else
                    {
                        fcabe.FEC_GENER_BAJA = Convert.ToDateTime(fecha).ToString("yyyy-MM-dd HH:mm:ss");
                    }
                    fcabe.TXT_CORREO_ADQUIRIENTE = Orow["TXT_CORREO_ADQUIRIENTE"].ToString();
                    fcabe.FLAG_CORREO = Orow["FLAG_CORREO"].ToString();
                    fcabe.TXT_RESP = Orow["TXT_RESP"].ToString();
                    // TIPO_CAMBIO must be a non-null decimal here, whereas the facturador path
                    // maps a DBNull exchange rate to null.
                    fcabe.TIPO_CAMBIO = (decimal)Orow["TIPO_CAMBIO"];
                    fcabe.TXT_CONDICION_PAGO = Orow["TXT_CONDICION_PAGO"].ToString();
                    fcabe.COD_MODO_PAGO = Orow["COD_MODO_PAGO"].ToString();
                    fcabe.FLAG_PAGADO = Orow["FLAG_PAGADO"].ToString();
                    fcabe.COD_OPERACION = Orow["COD_OPERACION"].ToString();
                    fcabe.OBSERVACIONES = Orow["OBSERVACIONES"].ToString();
                    // The automatic-send flag column is stored in TXT_ENVIO_SUNAT.
                    fcabe.TXT_ENVIO_SUNAT = Orow["FLAG_ENVIO_AUTOMATICO"].ToString();
                    fcabe.GUIA_TXT_COD_UBIG = Orow["GUIA_TXT_COD_UBIG"].ToString();
                    fcabe.GUIA_TXT_DMCL_FISC = Orow["GUIA_TXT_DMCL_FISC"].ToString();
                    fcabe.GUIA_TXT_URB = Orow["GUIA_TXT_URB"].ToString();
                    fcabe.GUIA_TXT_PROV = Orow["GUIA_TXT_PROV"].ToString();
                    fcabe.GUIA_TXT_DPTO = Orow["GUIA_TXT_DPTO"].ToString();
                    fcabe.GUIA_TXT_DISTR = Orow["GUIA_TXT_DISTR"].ToString();
                    fcabe.GUIA_TXT_PAIS = Orow["GUIA_TXT_PAIS"].ToString();
                    fcabe.GUIA_COD_UBIG_LLEGDA = Orow["GUIA_COD_UBIG_LLEGDA"].ToString();
                    fcabe.GUIA_TXT_DMCL_FISC_LLEGDA = Orow["GUIA_TXT_DMCL_FISC_LLEGDA"].ToString();
                    fcabe.GUIA_TXT_URB_LLEGDA = Orow["GUIA_TXT_URB_LLEGDA"].ToString();
                    fcabe.GUIA_TXT_PROV_LLEGDA = Orow["GUIA_TXT_PROV_LLEGDA"].ToString();
                    fcabe.GUIA_TXT_DPTO_LLEGDA = Orow["GUIA_TXT_DPTO_LLEGDA"].ToString();
                    fcabe.GUIA_TXT_DISTR_LLEGDA = Orow["GUIA_TXT_DISTR_LLEGDA"].ToString();
                    fcabe.GUIA_TXT_PAIS_LLEGDA = Orow["GUIA_TXT_PAIS_LLEGDA"].ToString();
                    fcabe.GUIA_TXT_PLACA_AUTO_TRNSP = Orow["GUIA_TXT_PLACA_AUTO_TRNSP"].ToString();
                    fcabe.GUIA_TXT_CERT_AUTO_TRNSP = Orow["GUIA_TXT_CERT_AUTO_TRNSP"].ToString();
                    fcabe.GUIA_TXT_MARCA_AUTO_TRNSP = Orow["GUIA_TXT_MARCA_AUTO_TRNSP"].ToString();
                    fcabe.GUIA_TXT_LIC_COND_TRNSP = Orow["GUIA_TXT_LIC_COND_TRNSP"].ToString();
                    fcabe.GUIA_TXT_RUC_TRNSP = Orow["GUIA_TXT_RUC_TRNSP"].ToString();
                    fcabe.GUIA_TXT_COD_OTR_TRNSP = Orow["GUIA_TXT_COD_OTR_TRNSP"].ToString();
                    fcabe.GUIA_TXT_RZN_SCL_TRNSP = Orow["GUIA_TXT_RZN_SCL_TRNSP"].ToString();
                    fcabe.GUIA_TXT_COD_MOD_TRNSP = Orow["GUIA_TXT_COD_MOD_TRNSP"].ToString();
                    fcabe.GUIA_MNT_TOTAL_BRUTO = (decimal)Orow["GUIA_MNT_TOTAL_BRUTO"];
                    fcabe.GUIA_COD_UNID_MED = Orow["GUIA_COD_UNID_MED"].ToString();
                    fcabe.ORDEN_COMPRA = Orow["ORDEN_COMPRA"].ToString();
                    fcabe.GUIA_REMISION = Orow["GUIA_REMISION"].ToString();
                    fcabe.DATO_EXTRA_1 = Orow["DATO_EXTRA_1"].ToString();
                    fcabe.DATO_EXTRA_2 = Orow["DATO_EXTRA_2"].ToString();
                    fcabe.DATO_EXTRA_3 = Orow["DATO_EXTRA_3"].ToString();
                    fcabe.DATO_EXTRA_4 = Orow["DATO_EXTRA_4"].ToString();
                    fcabe.MARCA_EXPOR = Orow["MARCA_EXPOR"].ToString();
                    fcabe.ORIGEN_EXPOR = Orow["ORIGEN_EXPOR"].ToString();                    
                    fcabe.DESPACHO_EXPOR = Orow["DESPACHO_EXPOR"].ToString();
                    fcabe.SOLDTO_EXPOR = Orow["SOLDTO_EXPOR"].ToString();
                    // This path reads the column SHIPTO_EXPOR, while the facturador path reads
                    // SHIITO_EXPOR; both store the value in SHIITO_EXPOR.
                    fcabe.SHIITO_EXPOR = Orow["SHIPTO_EXPOR"].ToString();                    
                    fcabe.NUMEROCAJAS_EXPOR = Orow["NUMEROCAJAS_EXPOR"].ToString();
                    fcabe.PESOBRUTO_EXPOR = (decimal)Orow["PESOBRUTO_EXPOR"];
                    fcabe.PESONETO_EXPOR = (decimal)Orow["PESONETO_EXPOR"];
                    fcabe.VOLUMEN_EXPOR = (decimal)Orow["VOLUMEN_EXPOR"];


                    // The payment form and total credit are set only when COD_TIP_FRMPGO is
                    // present. Convert.ToInt16 accepts a number or numeric text, so 2 and "2" both
                    // give 2. When the column is present, MNTO_CRDT_TTAL must be a non-null
                    // decimal or the cast throws.
                    if (!(Orow["COD_TIP_FRMPGO"] is DBNull))
                    {
                        fcabe.TIP_PAGO = Convert.ToInt16(Orow["COD_TIP_FRMPGO"]);
                        fcabe.MONTO_CRDT_TTAL = (decimal)Orow["MNTO_CRDT_TTAL"];
                    }

                    // Fills the RETENCION_ fields, with base and amount as decimals; the key is
                    // passed as text.
                    ObjClsConsulta_Retenciones_BD_Intermedia_BL(fcabe, fcabe.FK_NUM_CPE.ToString());

                    fcabe.ESTAD_ITEM = Orow["ESTAD_ITEM"].ToString();



                    lcabecera.Add(fcabe);
                }

                // The child loaders are called for each header with FK_NUM_CPE as text. Their
                // boolean results are discarded, but their exceptions are rethrown and end this
                // method in the catch below.
                for (int i = 0; i < lcabecera.Count; i++)
                {
                    //Consumimos Procedimiento para Consultar(Insertar) los detalles de los Cpes                   
                    ObjClsConsulta_Det_BD_Intermedia_BL(ref ldetalles, lcabecera[i].FK_NUM_CPE.ToString(), lcabecera[i].COD_CLIENTE_EMIS.ToString());
                    //Consumimos Procedimiento para Consultar(Insertar) Credito Cuotas de los Cpe
                    ObjClsConsulta_CredCuota_BD_Intermedia_BL(ref lcreditocuota, lcabecera[i].FK_NUM_CPE.ToString());

                    //Consumimos Procedimiento para consultar(Insertar) Anticipos
                    ObjClsConsulta_Anticipo_BD_Intermedia_BL(ref lAnticipos, lcabecera[i].FK_NUM_CPE.ToString());
                }
            }
            catch (Exception error)
            {
                resultado = false;
                // The exception is rethrown after resultado is set, and
                // InicioCargadeCpes_Intermedia_BL rethrows it again, so it reaches that method's
                // caller.
                throw error;
            }
            return resultado;
        }

        /// <summary>
        /// Maps detail rows into WS_FAC_DET_CABECERA_INTER_BE with unboxing casts, so the line
        /// number and key must be Int32 and the amounts non-null decimals; only the three ICBPER
        /// values fall back to 0.00m. MNT_ISC_ITEM is stored in MNT_IGV_ISC and IMPORTE_TOTAL_ITEM
        /// in SUBTOTAL. Exceptions are rethrown, leaving the lines already appended.
        /// </summary>
        public bool ObjClsConsulta_Det_BD_Intermedia_BL(ref List<WS_FAC_DET_CABECERA_INTER_BE> oListadet, string pnumcpe, string codCli)
        {
            bool resultado = false;
            Cls_Proceso_Carga_DA objProcesoDA = new Cls_Proceso_Carga_DA();
            DataTable Otbl = new DataTable();
            try
            {
                resultado = objProcesoDA.ObjClsConsultaDet_BD_Intermedia_DA(ref Otbl, pnumcpe, codCli);

                foreach (DataRow Orow in Otbl.Rows)
                {
                    WS_FAC_DET_CABECERA_INTER_BE fcabe = new WS_FAC_DET_CABECERA_INTER_BE();
                    fcabe.NUM_LIN_ITEM = (int)Orow["NUM_LIN_ITEM"];
                    fcabe.COD_UNID_ITEM = Orow["COD_UNID_ITEM"].ToString();
                    fcabe.CANT_UNID_ITEM = (decimal)Orow["CANT_UNID_ITEM"];
                    fcabe.VAL_VTA_ITEM = (decimal)Orow["VAL_VTA_ITEM"];
                    fcabe.COD_TIP_AFECT_IGV_ITEM = Orow["COD_TIP_AFECT_IGV_ITEM"].ToString();
                    fcabe.PRC_VTA_UNIT_ITEM = (decimal)Orow["PRC_VTA_UNIT_ITEM"];
                    fcabe.MNT_DSCTO_ITEM = (decimal)Orow["MNT_DSCTO_ITEM"];
                    fcabe.MNT_IGV_ITEM = (decimal)Orow["MNT_IGV_ITEM"];
                    fcabe.TXT_DESC_ITEM = Orow["TXT_DESCR_ITEM"].ToString();
                    fcabe.COD_ITEM = Orow["COD_ITEM"].ToString();
                    fcabe.COD_PROD_SUNAT = Orow["COD_PROD_SUNAT"].ToString();
                    fcabe.VAL_UNIT_ITEM = (decimal)Orow["VAL_UNIT_ITEM"];
                    fcabe.COD_TIP_SIST_ISC = Orow["COD_TIP_SIST_ISC"].ToString();
                    fcabe.PORCENTAJE_ISC = Orow["PORCENTAJE_ISC"].ToString();
                    fcabe.MNT_IGV_ISC = (decimal)Orow["MNT_ISC_ITEM"];
                    fcabe.FKNUM_CPE = (int)Orow["NUM_CPE_INTERMEDIA"];
                    fcabe.COD_CLIENTE_EMIS = Orow["COD_CLIENTE_EMIS"].ToString();
                    fcabe.VAL_UNIT_ICBPER = Orow["VAL_UNIT_ICBPER"] is DBNull ? 0.00m : (decimal)Orow["VAL_UNIT_ICBPER"];
                    fcabe.CANT_ICBPER_ITEM = Orow["CANT_ICBPER_ITEM"] is DBNull ? 0.00m : (decimal)Orow["CANT_ICBPER_ITEM"];
                    fcabe.MNT_ICBPER_ITEM = Orow["MNT_ICBPER_ITEM"] is DBNull ? 0.00m : (decimal)Orow["MNT_ICBPER_ITEM"];

                    fcabe.DATO_EXTRA_1 = Orow["DATO_EXTRA_1"].ToString();
                    fcabe.DATO_EXTRA_2 = Orow["DATO_EXTRA_2"].ToString();
                    fcabe.SUBTOTAL = (decimal)Orow["IMPORTE_TOTAL_ITEM"];
                    oListadet.Add(fcabe);
                }
            }
            catch (Exception error)
            {
                resultado = false;
                throw error;
            }
            return resultado;
        }

        /// <summary>
        /// Appends typed instalments for one document. NUM_CUOTA and NUM_CPE_INTERMEDIA must be
        /// Int32 and MNT_CRDT_CTA a non-null decimal, unlike the string path, which turns a DBNull
        /// amount into 0.00. The due date stays as ToString text, and exceptions are rethrown.
        /// </summary>
        public bool ObjClsConsulta_CredCuota_BD_Intermedia_BL(ref List<WS_FAC_CREDITO_CUOTA_INTER_BE> oListCredCuota, string pnumcpe)
        {
            bool resultado = false;
            Cls_Proceso_Carga_DA objProcesoDA = new Cls_Proceso_Carga_DA();
            DataTable Otbl = new DataTable();
            try
            {
                resultado = objProcesoDA.ObjClsConsultaCred_Cuota_Intermedia_DA(ref Otbl, pnumcpe);

                foreach (DataRow Orow in Otbl.Rows)
                {
                    WS_FAC_CREDITO_CUOTA_INTER_BE fcabe = new WS_FAC_CREDITO_CUOTA_INTER_BE();
                    fcabe.FECHA_CUOTA = Orow["FCHA_CTA"].ToString();
                    fcabe.NUM_CUOTA = (int)Orow["NUM_CUOTA"];
                    // NUM_CPE links each instalment back to the FK_NUM_CPE of its header in the
                    // shared list.
                    fcabe.NUM_CPE = (int)Orow["NUM_CPE_INTERMEDIA"];
                    fcabe.MONTO_CUOTA = (decimal)Orow["MNT_CRDT_CTA"];
                    oListCredCuota.Add(fcabe);
                }
            }
            catch (Exception error)
            {
                resultado = false;
                throw error;
            }
            return resultado;
        }

        /// <summary>
        /// Appends typed advances for one document. MONTO goes through Convert.ToDecimal, which
        /// also accepts a double, an int or numeric text, while NUM_CPE_INTERMEDIA must be a boxed
        /// Int32. A DBNull amount throws InvalidCastException, and exceptions are rethrown.
        /// </summary>
        public bool ObjClsConsulta_Anticipo_BD_Intermedia_BL(ref List<WS_FAC_ANTICIPO_INTER_BE> oListAnticipo, string pnumcpe)
        {
            bool resultado = false;
            Cls_Proceso_Carga_DA objProcesoDA = new Cls_Proceso_Carga_DA();
            DataTable Otbl = new DataTable();
            try
            {
                resultado = objProcesoDA.ObjClsConsultaAnticipo_Intermedia_DA(ref Otbl, pnumcpe);

                foreach (DataRow Orow in Otbl.Rows)
                {
                    WS_FAC_ANTICIPO_INTER_BE fcabe = new WS_FAC_ANTICIPO_INTER_BE();
                    fcabe.TXT_SERIE = Orow["TXT_SERIE"].ToString();
                    fcabe.TXT_CORRELATIVO = Orow["TXT_CORRELATIVO"].ToString();
                    fcabe.COD_AFECTAC_IGV = Orow["COD_AFECTAC_IGV"].ToString();
                    fcabe.MONTO = Convert.ToDecimal(Orow["MONTO"]);
                    fcabe.COD_REL_ATRI = Orow["COD_REL_ATRI"].ToString();
                    fcabe.NUM_CPE = (int)Orow["NUM_CPE_INTERMEDIA"];
                    oListAnticipo.Add(fcabe);
                }
            }
            catch (Exception error)
            {
                resultado = false;
                throw error;
            }
            return resultado;
        }

        /// <summary>
        /// Copies the first retention row into the typed header. The assignments run in order
        /// inside the inner try, so if RETENCION_BASE is DBNull, the code and factor are already
        /// set while base and amount keep their previous values; an empty result leaves all four
        /// untouched. Query errors are rethrown from the outer catch.
        /// </summary>
        public void ObjClsConsulta_Retenciones_BD_Intermedia_BL(WS_FAC_CABECERA_INTER_BE oCabecera, string pnumcpe)
        {
            Cls_Proceso_Carga_DA objProcesoDA = new Cls_Proceso_Carga_DA();
            DataTable Otbl = new DataTable();
            try
            {
                objProcesoDA.ObjClsConsultaRetenciones_Intermedia_DA(ref Otbl, pnumcpe);
                try
                {
                    oCabecera.RETENCION_CODIGO = Otbl.Rows[0]["RETENCION_CODIGO"].ToString();
                    oCabecera.RETENCION_FACTOR = Otbl.Rows[0]["RETENCION_FACTOR"].ToString();
                    oCabecera.RETENCION_BASE = (decimal)Otbl.Rows[0]["RETENCION_BASE"];
                    oCabecera.RETENCION_MONTO = (decimal)Otbl.Rows[0]["RETENCION_MONTO"];
                }
                catch (Exception)
                {
                }
            }
            catch (Exception error)
            {
                throw error;
            }
        }

        /// <summary>
        /// Flags intermediate documents by their integer key. True means every update succeeded,
        /// and an empty list returns false.
        /// </summary>
        public bool ActualizarFlagCarga_Intermedia_BL(List<WS_FAC_CABECERA_INTER_BE> lCabecera)
        {
            bool resultado = false;
            DataTable oTable = new DataTable();
            Cls_Proceso_Carga_DA OPdp = new Cls_Proceso_Carga_DA();
            try
            {
                resultado = lCabecera.Count > 0;
                for (int i = 0; i < lCabecera.Count; i++)
                {
                    // FK_NUM_CPE is already an int, so unlike ActualizarFlagCarga_BL no parse step
                    // can stop the loop, and &= still calls the update for every header.
                    resultado &= OPdp.ActualizarFlagCarga_DA(lCabecera[i].FK_NUM_CPE);
                }
            }
            catch (Exception)
            {
                // Exceptions are swallowed without logging and reported only as false.
                resultado = false;
            }
            return resultado;
        }

       /// <summary>
       /// Inserts one document with its details, credit instalments and advances into the
       /// intermediate store in a single data-access call, passing mensaje through by ref. An
       /// exception gives false without being rethrown, unlike the note and CB insert wrappers
       /// below.
       /// </summary>
       public bool Obj_Insertar_Cpes_Intermedia_BL(FAC_CABECERA_INTER oCabecera, ICollection<FAC_DET_CABECERA_INTER> ldetalles, ICollection<FAC_CREDITO_CUOTA_INTER> lcreditoCuota, ICollection<FAC_ANTICIPO_INTER> lanticipos, ref string mensaje)
        {
            bool resultado = false;
            Cls_Proceso_Carga_DA OPdp = new Cls_Proceso_Carga_DA();
            try
            {
                resultado = OPdp.ObjInsertar_Cpes_Intermedia_DA(oCabecera, ldetalles, lcreditoCuota, lanticipos, ref mensaje);
            }
            catch (Exception)
            {
                resultado = false;
            }

            return resultado;
        }

        /// <summary>
        /// Inserts a note document with details and instalments but no advances. Exceptions are
        /// rethrown with throw;, which keeps the original stack trace, so the caller sees the
        /// data-access failure instead of a false result.
        /// </summary>
        public bool Obj_Insertar_Cpes_Notas_Intermedia_BL(FAC_CABECERA_INTER oCabecera, ICollection<FAC_DET_CABECERA_INTER> ldetalles, ICollection<FAC_CREDITO_CUOTA_INTER> listaCreditoCuota, ref string mensaje)
        {
            bool resultado = false;
            Cls_Proceso_Carga_DA opdp = new Cls_Proceso_Carga_DA();
            try
            {
                resultado = opdp.ObjInsertar_Cpes_Notas_Intermedia_DA(oCabecera, ldetalles, listaCreditoCuota, ref mensaje);
            }
            catch (Exception)
            {
                resultado = false;
                throw;
            }
            return resultado;
        }

        /// <summary>
        /// Inserts a header-only document through ObjInsertar_Cpes_CB_Intermedia_DA, passing
        /// mensaje through; exceptions are rethrown with their original stack trace.
        /// </summary>
        public bool Obj_Insertar_Cpes_CB_Intermedia_BL(FAC_CABECERA_INTER oCabecera, ref string mensaje)
        {
            bool resultado = false;
            Cls_Proceso_Carga_DA OPdp = new Cls_Proceso_Carga_DA();

            try
            {
                resultado = OPdp.ObjInsertar_Cpes_CB_Intermedia_DA(oCabecera, ref mensaje);
            }
            catch (Exception)
            {
                resultado = false;
                throw;
            }

            return resultado;
        }

        /// <summary>
        /// Single-header overload: it parses NUM_CPE with int.Parse and calls
        /// ActualizarFlagCarga_Intermedia_DA, a different update from the list overload's
        /// ActualizarFlagCarga_DA. A number that does not parse, or a data-access exception, gives
        /// false.
        /// </summary>
        public bool ActualizarFlagCarga_Intermedia_BL(FAC_CABECERA_INTER oCabecera)
        {
            bool resultado = false;
            DataTable oTable = new DataTable();
            Cls_Proceso_Carga_DA OPdp = new Cls_Proceso_Carga_DA();
            try
            {
                resultado = OPdp.ActualizarFlagCarga_Intermedia_DA(int.Parse(oCabecera.NUM_CPE));
            }
            catch (Exception)
            {
                resultado = false;
            }
            return resultado;

        }
        /// <summary>
        /// Posts one document as JSON to the URL held in the appSettings key retencion_ws and reads
        /// a JSON reply with a boolean Resultado and a text Mensaje. It returns true only when
        /// Resultado is true; a false Resultado becomes an InvalidOperationException carrying
        /// Mensaje. Every exception, including network and HTTP status errors, leaves through the
        /// catch, so the method never returns false.
        /// </summary>
        public bool Obj_Insertar_Cpes_WS(FAC_COMPROBANTE_INTER documento, string tokenWs)
        {
            try
            {
                // If the retencion_ws setting is absent, AppSettings returns null and
                // WebRequest.Create throws ArgumentNullException.
                var request = (HttpWebRequest)WebRequest.Create(ConfigurationManager.AppSettings["retencion_ws"]);
                request.Method = "POST";
                request.MediaType = "text/json";
                request.ContentType = "application/json; charset=utf-8";
                // The token is sent as the whole Authorization header value, so any scheme prefix
                // must already be part of tokenWs.
                request.Headers[HttpRequestHeader.Authorization] = tokenWs;
                // The body must be written and the stream closed before GetResponse is called, and
                // the using block ensures both.
                using (var streamWriter = request.GetRequestStream())
                {
                    var json2 = JsonConvert.SerializeObject(documento);
                    // The bytes are UTF-8, matching the charset declared in ContentType.
                    var bytes2 = Encoding.UTF8.GetBytes(json2);
                    streamWriter.Write(bytes2, 0, bytes2.Length);
                }

                // GetResponse throws WebException for HTTP error statuses, so a 4xx or 5xx reply
                // never reaches the JSON parsing.
                using (var streamReader = new StreamReader(request.GetResponse().GetResponseStream()))
                {
                    // The reply is parsed into a dynamic JSON object, whose Resultado must convert
                    // to bool.
                    dynamic ResponsewebService = JsonConvert.DeserializeObject(streamReader.ReadToEnd());
                    if ((bool)ResponsewebService["Resultado"])
                        return true;
                    // The service's Mensaje becomes the exception message, which the catch below
                    // passes on unchanged.
                    throw new InvalidOperationException((string)ResponsewebService["Mensaje"]);
                }
            }
            catch (Exception ex)
            {
                var exception = new Exception($"- Error en el proceso de consumir API: {ex.Message}");
                // The caught exception is rethrown as it is, so callers see its original type and
                // message.
                throw ex;
            }
        }
    }
}
