/*
 * Business-layer wrappers that run queries and client updates through the data-access and MySQL
 * classes, reporting each outcome as a boolean. The two query methods share a two-step pattern:
 * look up the last voucher number, then pass it to a data-access query that fills the caller's
 * DataTable by reference. The insert and update methods forward their arguments unchanged and turn
 * any exception into false. The client code each instance uses is read from app settings when the
 * instance is created.
 */
using System;
using System.Data;
using GARTALIO_DA;

namespace TALLETIA
{
    public class ClsConsultas_BL
    {
        /// <summary>
        /// Read from the "cliente" appSettings key at construction and passed as-is to the header
        /// last-voucher lookup; it is null if the key is absent.
        /// </summary>
        string scliente = System.Configuration.ConfigurationManager.AppSettings["cliente"];
        /// <summary>
        /// The NUM_VOUCHER of the lookup's first row becomes the argument of the data-access query,
        /// and an empty string is sent when the lookup returns no rows. Exceptions from either step
        /// are not caught here. The result is the data-access query's flag.
        /// </summary>
        public bool ClsConsulta_BL(ref DataTable Otbl)
        {

            
            ClsConsultas_DA objDa = new ClsConsultas_DA();
            // Obtiene el ultimo voucher en la tabla mysql //
            string ultimoVch;                      
            ClsConsultaMysql_BL obulitmomysql = new ClsConsultaMysql_BL();
            DataTable dt_tbl_UltVoucher = new DataTable();

            obulitmomysql.objUltimoRegistroMYsqlCabecera_BL(ref dt_tbl_UltVoucher, scliente);
            // Only row 0 is read; any further rows from the lookup are ignored.
            if(dt_tbl_UltVoucher.Rows.Count >0)
            {
                ultimoVch = dt_tbl_UltVoucher.Rows[0]["NUM_VOUCHER"].ToString();
            }
            else
            {
               ultimoVch = "";      
            }

            //Ejecutamos la consulta
            bool flag = objDa.ObjConsultas_DA(ref Otbl, ultimoVch);

            int cont = Otbl.Rows.Count;

            return flag;
        }

        /// <summary>
        /// Same pattern as ClsConsulta_BL, but the last-voucher lookup takes no client code and
        /// reads the detail records. voucherDetaCab starts empty, so a lookup with zero rows sends
        /// "" to the detail-header query.
        /// </summary>
        public bool ClsConsultaDetalleCabecera_BL(ref DataTable Otbl)
        {
            string voucherDetaCab = "";       
            ClsConsultas_DA objDa = new ClsConsultas_DA();
            ClsConsultaMysql_BL obulitmomysqlVCH = new ClsConsultaMysql_BL();
            DataTable dt_tbl_UltVoucher = new DataTable();

            obulitmomysqlVCH.objUltimoRegistroDetalle_BL(ref dt_tbl_UltVoucher);
            if(dt_tbl_UltVoucher.Rows.Count > 0 )
            {
                voucherDetaCab = dt_tbl_UltVoucher.Rows[0]["NUM_VOUCHER"].ToString();         
            }
          
            int cont;
            //Ejecutamos la consulta
            bool flag = objDa.ObjConsultasDetalle_Cab_DA(ref Otbl, voucherDetaCab);

            cont = Otbl.Rows.Count;
            return flag;
        }

        /// <summary>
        /// Returns the insert result; failures are caught and reported as false.
        /// </summary>
        public bool InsertaNuevoCliente_Man(string numruc, string nom_rzn_social, string txt_dom_fis_emis,string txt_urb_emis, string txt_dpto_emis, string txt_prov_emis, string txt_distr_emis, string cod_ubi_emis)
        {
            bool flag = false;
            ClsConsultaMysql_BL obj = new ClsConsultaMysql_BL();
            
            try
            {
                flag = obj.ObjQueryInsertarCliente_BL(numruc, nom_rzn_social, txt_dom_fis_emis, txt_urb_emis, txt_dpto_emis, txt_prov_emis, txt_distr_emis, cod_ubi_emis);
            }
            catch(Exception ex)
            {
                string error = ex.ToString();
                flag = false;
            }

            return flag;
        }

        /// <summary>
        /// The result is whatever the MySQL business class returns; an exception it raises is
        /// caught, its text is discarded, and false is returned.
        /// </summary>
        public bool Actualizar_Cliente_Man_Portal(ref DataTable oData, string numruc, string nom_rzn_social, string txt_dom_fis_emis, string txt_urb_emis, string txt_dpto_emis, string txt_prov_emis, string txt_distr_emis, string cod_ubi_emis, string resolucion)
        {
            bool flag = false;
            ClsConsultaMysql_BL obj = new ClsConsultaMysql_BL();

            try
            {
                
                flag = obj.ObjActualizarCliente_Portal_BL(numruc, nom_rzn_social, txt_dom_fis_emis, txt_urb_emis, txt_dpto_emis, txt_prov_emis, txt_distr_emis, cod_ubi_emis, resolucion);
            }
            catch (Exception ex)
            {
                string error = ex.ToString();
                flag = false;
            }

            return flag;
        }

        /// <summary>
        /// As in the other update methods, the result comes from the data layer.
        /// </summary>
        public bool Actualizar_Sunat_Man(ref DataTable oData, string wsUser, string wsPass, string vCorreo, string vContra, string vSMTP, string vPuerto, string vSSL, string vCorreo_Contribuyente, string cod_cli)
        {
            bool flag = false;
            ClsConsultaMysql_BL obj = new ClsConsultaMysql_BL();

            try{

                flag = obj.ObjActualizar_Sunat_BL(wsUser, wsPass, vCorreo, vContra, vSMTP, vPuerto, vSSL, vCorreo_Contribuyente, cod_cli);
            }
            catch (Exception ex)
            {
                string error = ex.ToString();
                flag = false;
            }

            return flag;
        }

        /// <summary>
        /// The flag does not come from the called method: true here means only that the call
        /// finished without an exception.
        /// </summary>
        public bool ObjActualizarParam_Logo_DiasEnvio_SunatPortal(string wsNomService, string vRutaPlantilla, string vPassCertificado, string vNomCertificado, string vRutaTemporal, string vTemplateFirmado, string vFlagdiasResumen, string vFlagdiasBaja, string vFlagdiasFact_Boleta, string vRutaPDF, string vLogo, string vnumintentos, string vflagmanual, string vflagHomologacion, string cod_cli)
        {

            bool flag = false;
            ClsConsultaMysql_BL obj = new ClsConsultaMysql_BL();

            try
            {
                obj.ObjActualizarParam_Logo_DiasEnvio_SunatBL(wsNomService, vRutaPlantilla, vPassCertificado, vNomCertificado, vRutaTemporal, vTemplateFirmado, vFlagdiasResumen, vFlagdiasBaja, vFlagdiasFact_Boleta, vRutaPDF, vLogo, vnumintentos, vflagmanual, vflagHomologacion, cod_cli);
                flag = true;
            }
            catch (Exception ex)
            {
                string error = ex.ToString();
                flag = false;
            }

            return flag;
            
        }

        /// <summary>
        /// Calls the MySQL data-access class directly, not the business class; any exception
        /// becomes false.
        /// </summary>
        public bool ConsultaClientesInter_BL(ref DataTable oData)
        {
            bool flag = false;
            ClsConsultasMysql_DA cDA = new ClsConsultasMysql_DA();

            try
            {

                flag = cDA.ConsultaClientesInter_DA(ref oData);
            }
            catch (Exception)
            {
                flag = false;
            }

            return flag;
        }

        /// <summary>
        /// The result reflects the row count, not the data-access return value. One or more rows
        /// give true (three rows, for example). Zero rows or an exception give false.
        /// </summary>
        public static bool ConsultaCantidadCorreosPendientes_BL(ref DataTable oData)
        {
            bool flag = false;
            ClsConsultasMysql_DA cDA = new ClsConsultasMysql_DA();

            try
            {

                cDA.ConsultaCantidadCorreosPendientes_DA(ref oData);

                if(oData.Rows.Count>0)
                {
                    flag = true;
                }
                else
                {
                    flag = false;
                }
            }
            catch (Exception)
            {
                flag = false;
            }

            return flag;
        }
    }
}
