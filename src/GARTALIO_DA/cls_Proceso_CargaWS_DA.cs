using GARTALIO_BE;
using GARTALIO_UTIL;
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace GARTALIO_DA
{
    /// <summary>
    /// Inserta en el portal (tbl_cpe_cabecera y sus hijos) los comprobantes cargados de la BD intermedia
    /// o del facturador; FK_NUM_CPE_INTERMEDIA guarda la clave del origen.
    /// </summary>
    public class cls_Proceso_CargaWS_DA
    {
        /// <summary>Marca que en un INSERT toma la clave de la ultima cabecera insertada.</summary>
        internal static readonly object ULTIMO_ID = new object();
        private static readonly string[] NoTexto = { "FEC", "FCHA", "MNT", "MONTO", "FLAG_NUM", "FK_", "NUM_LIN", "NUM_CUOTA", "CANT", "VAL_", "PRC", "IMPORTE", "TIPO_CAMBIO", "PESO", "VOLUMEN", "GUIA_MNT", "RETENCION_BASE", "RETENCION_MONTO" };

        internal const string CAMPOS_CAB = "FK_NUM_CPE_INTERMEDIA COD_TIP_CPE COD_MND COD_ESTADO_DOC COD_ESTADO_SUNAT COD_CLIENTE_EMIS NUM_RUC_EMIS NOM_RZN_SOC_EMIS COD_TIP_NIF_EMIS COD_UBI_EMIS TXT_DMCL_FISC_EMIS TXT_URB_EMIS TXT_PROV_EMIS TXT_DPTO_EMIS TXT_DISTR_EMIS TXT_SERIE TXT_CORRELATIVO COD_TIP_ESCENARIO TXT_PLACA NUM_IDEN_RECP COD_TIP_NIF_RECP NOM_RZN_SOC_RECP TXT_DMCL_FISC_RECEP"
            + " MNT_TOT_GRAVADAS MNT_TOT_INAFECTAS MNT_TOT_EXONERADAS MNT_TOT_GRATUITAS MNT_TOT_DESC_GLOBAL MNT_TOT_IGV MNT_TOT_IGV_ISC MNT_TOT_BASE_IMPONIBLE MNT_TOT_PERCEPCION MNT_TOT_A_PERCIBIR MNT_TOT"
            + " TXT_DESCR_MOTIVO_BAJA COD_TIP_NC_ND_REF TXT_CORRELATIVO_CPE_REF TXT_SERIE_REF COD_CPE_REF TXT_SUSTENTO FEC_EMIS FEC_RECP_DOC1 FLAG_NUM_INT FLAG_ENVIO_BOLETAS COD_IDEN_CB COD_IDEN_RD COD_IDEN_COM_BAJA FEC_GENER_BAJA TXT_CORREO_ADQUIRIENTE FLAG_CORREO TXT_RESP COD_OPERACION PORCENTAJE_DSCTO"
            + " MNT_ANTICIPO MNT_OTROS_CARGOS TIPO_PERCEPCION PORCENTAJE_PERCEPCION TIPO_CAMBIO TXT_CONDICION_PAGO FLAG_PAGADO OBSERVACIONES FLAG_ENVIO_AUTOMATICO"
            + " GUIA_TXT_COD_UBIG GUIA_TXT_DMCL_FISC GUIA_TXT_URB GUIA_TXT_PROV GUIA_TXT_DPTO GUIA_TXT_DISTR GUIA_TXT_PAIS GUIA_COD_UBIG_LLEGDA GUIA_TXT_DMCL_FISC_LLEGDA GUIA_TXT_URB_LLEGDA GUIA_TXT_PROV_LLEGDA GUIA_TXT_DPTO_LLEGDA GUIA_TXT_DISTR_LLEGDA GUIA_TXT_PAIS_LLEGDA"
            + " GUIA_TXT_PLACA_AUTO_TRNSP GUIA_TXT_CERT_AUTO_TRNSP GUIA_TXT_MARCA_AUTO_TRNSP GUIA_TXT_LIC_COND_TRNSP GUIA_TXT_RUC_TRNSP GUIA_TXT_COD_OTR_TRNSP GUIA_TXT_RZN_SCL_TRNSP GUIA_TXT_COD_MOD_TRNSP GUIA_MNT_TOTAL_BRUTO GUIA_COD_UNID_MED ORDEN_COMPRA GUIA_REMISION";
        private const string CAMPOS_EXPOR = " MARCA_EXPOR ORIGEN_EXPOR DESPACHO_EXPOR SOLDTO_EXPOR SHIITO_EXPOR NUMEROCAJAS_EXPOR PESOBRUTO_EXPOR PESONETO_EXPOR VOLUMEN_EXPOR ESTAD_ITEM FLAG_DETRACCION";
        private const string CAMPOS_DET = "NUM_LIN_ITEM COD_UNID_ITEM CANT_UNID_ITEM VAL_VTA_ITEM COD_TIP_AFECT_IGV_ITEM PRC_VTA_UNIT_ITEM MNT_DSCTO_ITEM MNT_IGV_ITEM TXT_DESCR_ITEM COD_ITEM VAL_UNIT_ITEM COD_TIP_SIST_ISC MNT_ISC_ITEM NUM_CPE FK_NUM_CPE_INTERMEDIA COD_CLIENTE_EMIS PORCENTAJE_ISC DATO_EXTRA_1 DATO_EXTRA_2 IMPORTE_TOTAL_ITEM";
        private const string CAMPOS_WS = "FK_NUM_CPE_INTERMEDIA COD_TIP_CPE COD_MND COD_ESTADO_DOC COD_ESTADO_SUNAT COD_CLIENTE_EMIS NUM_RUC_EMIS NOM_RZN_SOC_EMIS COD_TIP_NIF_EMIS COD_LOC_EMIS COD_UBI_EMIS TXT_DMCL_FISC_EMIS TXT_URB_EMIS TXT_PROV_EMIS TXT_DPTO_EMIS TXT_DISTR_EMIS TXT_SERIE TXT_CORRELATIVO COD_TIP_ESCENARIO TXT_PLACA NUM_IDEN_RECP COD_TIP_NIF_RECP NOM_RZN_SOC_RECP TXT_DMCL_FISC_RECEP"
            + " PORCENTAJE_DSCTO MNT_ANTICIPO TXT_SERIE_ANTICIPO TXT_CORRELATIVO_ANTICIPO TXT_COD_CPE_ANTICIPO MNT_TOT_GRAVADAS MNT_TOT_INAFECTAS MNT_TOT_EXONERADAS MNT_TOT_GRATUITAS MNT_OTROS_CARGOS MNT_TOT_DESC_GLOBAL MNT_TOT_IGV MNT_TOT_IGV_ISC MNT_TOT_ICBPER TIPO_PERCEPCION MNT_TOT_BASE_IMPONIBLE PORCENTAJE_PERCEPCION MNT_TOT_PERCEPCION MNT_TOT_A_PERCIBIR MNT_TOT"
            + " MNT_TOT_DETRAC PERCENT_DETRAC DESCRIP_DETRAC NUM_CTA_BN TIP_DETRAC INFOS_DETRAC TXT_DESCR_MOTIVO_BAJA COD_TIP_NC_ND_REF TXT_CORRELATIVO_CPE_REF TXT_SERIE_REF COD_CPE_REF FEC_EMIS_REF TXT_SUSTENTO FEC_EMIS HORA_EMIS FEC_VENCI FEC_RECP_DOC1 FLAG_NUM_INT FLAG_ENVIO_BOLETAS COD_IDEN_CB COD_IDEN_RD COD_IDEN_COM_BAJA FEC_GENER_BAJA"
            + " TXT_CORREO_ADQUIRIENTE FLAG_CORREO TXT_RESP TIPO_CAMBIO TXT_CONDICION_PAGO COD_MODO_PAGO FLAG_PAGADO COD_OPERACION OBSERVACIONES FLAG_ENVIO_AUTOMATICO"
            + " GUIA_TXT_COD_UBIG GUIA_TXT_DMCL_FISC GUIA_TXT_URB GUIA_TXT_PROV GUIA_TXT_DPTO GUIA_TXT_DISTR GUIA_TXT_PAIS GUIA_COD_UBIG_LLEGDA GUIA_TXT_DMCL_FISC_LLEGDA GUIA_TXT_URB_LLEGDA GUIA_TXT_PROV_LLEGDA GUIA_TXT_DPTO_LLEGDA GUIA_TXT_DISTR_LLEGDA GUIA_TXT_PAIS_LLEGDA"
            + " GUIA_TXT_PLACA_AUTO_TRNSP GUIA_TXT_CERT_AUTO_TRNSP GUIA_TXT_MARCA_AUTO_TRNSP GUIA_TXT_LIC_COND_TRNSP GUIA_TXT_RUC_TRNSP GUIA_TXT_COD_OTR_TRNSP GUIA_TXT_RZN_SCL_TRNSP GUIA_TXT_COD_MOD_TRNSP GUIA_MNT_TOTAL_BRUTO GUIA_COD_UNID_MED ORDEN_COMPRA GUIA_REMISION DATO_EXTRA_1 DATO_EXTRA_2 DATO_EXTRA_3 DATO_EXTRA_4"
            + " MARCA_EXPOR ORIGEN_EXPOR DESPACHO_EXPOR SOLDTO_EXPOR SHIITO_EXPOR NUMEROCAJAS_EXPOR PESOBRUTO_EXPOR PESONETO_EXPOR VOLUMEN_EXPOR COD_TIP_FRMPGO MNTO_CRDT_TTAL ESTAD_ITEM";
        private const string CAMPOS_DET_WS = "NUM_CPE FK_NUM_CPE_INTERMEDIA COD_CLIENTE_EMIS NUM_LIN_ITEM COD_UNID_ITEM CANT_UNID_ITEM VAL_VTA_ITEM COD_TIP_AFECT_IGV_ITEM PRC_VTA_UNIT_ITEM MNT_DSCTO_ITEM MNT_IGV_ITEM TXT_DESCR_ITEM COD_ITEM COD_PROD_SUNAT VAL_UNIT_ITEM COD_TIP_SIST_ISC PORCENTAJE_ISC MNT_ISC_ITEM VAL_UNIT_ICBPER CANT_ICBPER_ITEM MNT_ICBPER_ITEM DATO_EXTRA_1 DATO_EXTRA_2 IMPORTE_TOTAL_ITEM";
        private const string CAMPOS_CUOTA = "NUM_CPE NUM_CUOTA MNT_CRDT_CTA FCHA_CTA";
        private const string CAMPOS_ANTICIPO = "NUM_CPE TXT_SERIE TXT_CORRELATIVO COD_AFECTAC_IGV COD_REL_ATRI MONTO";
        private const string CAMPOS_RETENCION = "NUM_CPE RETENCION_CODIGO RETENCION_FACTOR RETENCION_BASE RETENCION_MONTO";

        /// <summary>
        /// Arma "INSERT INTO tabla (campos) VALUES (...)" con los valores en el orden de los campos y
        /// agrega sus parametros a pars. Un valor nulo, o vacio en una columna de fecha o numerica, se
        /// omite y la columna toma su valor por defecto; las fechas en texto (incluida la fecha cero)
        /// se leen con la cultura actual, la misma con que el llamador las escribio.
        /// </summary>
        internal static string Insert(string tabla, string campos, List<MySqlParameter> pars, params object[] valores)
        {
            List<string> columnas = new List<string>(), marcas = new List<string>();
            string[] nombres = campos.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < nombres.Length; i++)
            {
                object valor = valores[i];
                string texto = valor as string;
                bool noTexto = NoTexto.Any(p => nombres[i].StartsWith(p));
                if (valor == null || (noTexto && texto != null && (texto.Trim() == "" || texto.StartsWith("0000-00-00"))))
                    continue;
                columnas.Add(nombres[i]);
                if (valor == ULTIMO_ID) { marcas.Add("LAST_INSERT_ID()"); continue; }
                if (texto != null && (nombres[i].StartsWith("FEC") || nombres[i] == "FCHA_CTA"))
                    valor = Convert.ToDateTime(texto);
                marcas.Add("@p" + pars.Count);
                pars.Add(new MySqlParameter("@p" + pars.Count, valor));
            }
            return "INSERT INTO " + tabla + " (" + string.Join(",", columnas) + ") VALUES (" + string.Join(",", marcas) + "); ";
        }

        /// <summary>
        /// Ejecuta las sentencias en una transaccion y devuelve LAST_INSERT_ID(), la clave de la
        /// cabecera (las tablas hijas no tienen autoincremento).
        /// </summary>
        private static int EjecutarTransaccion(string sentencias, List<MySqlParameter> pars)
        {
            DataTable dt = new DataTable();
            new ClsConexionMysql().EjecutarConsulta(ref dt, "START TRANSACTION; " + sentencias + "COMMIT; SELECT LAST_INSERT_ID() AS ID;", pars.ToArray());
            return Convert.ToInt32(dt.Rows[0]["ID"]);
        }

        private static bool InsertarCabecera(string campos, ref int flag_retorno_cab, params object[] valores)
        {
            try
            {
                List<MySqlParameter> pars = new List<MySqlParameter>();
                flag_retorno_cab = EjecutarTransaccion(Insert("tbl_cpe_cabecera", campos, pars, valores), pars);
                return true;
            }
            catch (Exception ex)
            {
                flag_retorno_cab = 0;
                ClsLog.Debug("Error al insertar la cabecera en el portal: " + ex.Message);
                return false;
            }
        }

        private static bool InsertarDetalle(params object[] valores)
        {
            try
            {
                List<MySqlParameter> pars = new List<MySqlParameter>();
                EjecutarTransaccion(Insert("tbl_cpe_det_cabecera", CAMPOS_DET, pars, valores), pars);
                return true;
            }
            catch (Exception ex)
            {
                ClsLog.Debug("Error al insertar el detalle en el portal: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Inserta una cabecera (clave de origen en NUM_CPE) y deja en flag_retorno_cab su clave en el
        /// portal, o 0 si fallo.
        /// </summary>
        public bool ObjInsertarCabeceraMysql_DA(string NUM_CPE, string COD_TIP_CPE, string COD_MND, string COD_ESTADO_DOC, string COD_ESTD_SUNAT, string COD_CLIENTE_EMIS, string NUM_RUC_EMIS, string NOM_RZN_SOC_EMIS, string COD_TIP_NIF_EMIS, string COD_UBI_EMIS, string TXT_DMCL_FISC_EMIS, string TXT_URB_EMIS, string TXT_PROV_EMIS, string TXT_DPTO_EMIS, string TXT_DISTR_EMIS, string TXT_SERIE, string TXT_CORRELATIVO, string COD_TIP_ESCENARIO, string TXT_PLACA, string NUM_IDEN_RECP, string COD_TIP_NIF_RECP, string NOM_RZN_SOC_RECP, string TXT_DMCL_FISC_RECEP, decimal MNT_TOT_GRAVADAS, decimal MNT_TOT_INAFECTAS, decimal MNT_TOT_EXONERADAS, decimal MNT_TOT_GRATUITAS, decimal MNT_TOT_DESC_GLOBAL, decimal MNT_TOT_IGV, decimal MNT_TOT_IGV_ISC, decimal MNT_TOT_BASE_IMPONIBLE, decimal MNT_TOT_PERCEPCION, decimal MNT_TOT_A_PERCIBIR, decimal MNT_TOT, string TXT_DESCR_MOTIVO_BAJA, string COD_TIP_NC_ND_REF, string TXT_CORRELATIVO_CPE_REF, string TXT_SERIE_REF, string COD_CPE_REF, string TXT_SUSTENTO, string FEC_EMIS, string FEC_RECP_DOC1, string FLAG_NUM_INT, string FLAG_ENVIO_BOLETAS, string COD_IDEN_CB, string COD_IDEN_RD, string COD_IDEN_COM_BAJA, string FEC_GENER_BAJA, string TXT_CORREO_ADQUIRIENTE, string FLAG_CORREO, string TXT_RESP, string COD_OPERACION, string PORCENTAJE_DSCTO, decimal MNT_ANTICIPO, decimal MNT_OTROS_CARGOS, string TIPO_PERCEPCION, string PORCENTAJE_PERCEPCION, decimal TIPO_CAMBIO, string TXT_CONDICION_PAGO, string FLAG_PAGADO, string OBSERVACIONES, string FLAG_ENVIO_AUTOMATICO, string GUIA_TXT_COD_UBIG, string GUIA_TXT_DMCL_FISC, string GUIA_TXT_URB, string GUIA_TXT_PROV, string GUIA_TXT_DPTO, string GUIA_TXT_DISTR, string GUIA_TXT_PAIS, string GUIA_COD_UBIG_LLEGDA, string GUIA_TXT_DMCL_FISC_LLEGDA, string GUIA_TXT_URB_LLEGDA, string GUIA_TXT_PROV_LLEGDA, string GUIA_TXT_DPTO_LLEGDA, string GUIA_TXT_DISTR_LLEGDA, string GUIA_TXT_PAIS_LLEGDA, string GUIA_TXT_PLACA_AUTO_TRNSP, string GUIA_TXT_CERT_AUTO_TRNSP, string GUIA_TXT_MARCA_AUTO_TRNSP, string GUIA_TXT_LIC_COND_TRNSP, string GUIA_TXT_RUC_TRNSP, string GUIA_TXT_COD_OTR_TRNSP, string GUIA_TXT_RZN_SCL_TRNSP, string GUIA_TXT_COD_MOD_TRNSP, decimal GUIA_MNT_TOTAL_BRUTO, string GUIA_COD_UNID_MED, string ORDEN_COMPRA, string GUIA_REMISION, string DATO_EXTRA_1, string DATO_EXTRA_2, string DATO_EXTRA_3, string DATO_EXTRA_4, string ESTAD_ITEM, ref int flag_retorno_cab)
        {
            return InsertarCabecera(CAMPOS_CAB + " DATO_EXTRA_1 DATO_EXTRA_2 DATO_EXTRA_3 DATO_EXTRA_4 ESTAD_ITEM", ref flag_retorno_cab,
                NUM_CPE, COD_TIP_CPE, COD_MND, COD_ESTADO_DOC, COD_ESTD_SUNAT, COD_CLIENTE_EMIS, NUM_RUC_EMIS, NOM_RZN_SOC_EMIS, COD_TIP_NIF_EMIS, COD_UBI_EMIS, TXT_DMCL_FISC_EMIS, TXT_URB_EMIS, TXT_PROV_EMIS, TXT_DPTO_EMIS, TXT_DISTR_EMIS, TXT_SERIE, TXT_CORRELATIVO, COD_TIP_ESCENARIO, TXT_PLACA, NUM_IDEN_RECP, COD_TIP_NIF_RECP, NOM_RZN_SOC_RECP, TXT_DMCL_FISC_RECEP,
                MNT_TOT_GRAVADAS, MNT_TOT_INAFECTAS, MNT_TOT_EXONERADAS, MNT_TOT_GRATUITAS, MNT_TOT_DESC_GLOBAL, MNT_TOT_IGV, MNT_TOT_IGV_ISC, MNT_TOT_BASE_IMPONIBLE, MNT_TOT_PERCEPCION, MNT_TOT_A_PERCIBIR, MNT_TOT,
                TXT_DESCR_MOTIVO_BAJA, COD_TIP_NC_ND_REF, TXT_CORRELATIVO_CPE_REF, TXT_SERIE_REF, COD_CPE_REF, TXT_SUSTENTO, FEC_EMIS, FEC_RECP_DOC1, FLAG_NUM_INT, FLAG_ENVIO_BOLETAS, COD_IDEN_CB, COD_IDEN_RD, COD_IDEN_COM_BAJA, FEC_GENER_BAJA, TXT_CORREO_ADQUIRIENTE, FLAG_CORREO, TXT_RESP, COD_OPERACION, PORCENTAJE_DSCTO,
                MNT_ANTICIPO, MNT_OTROS_CARGOS, TIPO_PERCEPCION, PORCENTAJE_PERCEPCION, TIPO_CAMBIO, TXT_CONDICION_PAGO, FLAG_PAGADO, OBSERVACIONES, FLAG_ENVIO_AUTOMATICO,
                GUIA_TXT_COD_UBIG, GUIA_TXT_DMCL_FISC, GUIA_TXT_URB, GUIA_TXT_PROV, GUIA_TXT_DPTO, GUIA_TXT_DISTR, GUIA_TXT_PAIS, GUIA_COD_UBIG_LLEGDA, GUIA_TXT_DMCL_FISC_LLEGDA, GUIA_TXT_URB_LLEGDA, GUIA_TXT_PROV_LLEGDA, GUIA_TXT_DPTO_LLEGDA, GUIA_TXT_DISTR_LLEGDA, GUIA_TXT_PAIS_LLEGDA,
                GUIA_TXT_PLACA_AUTO_TRNSP, GUIA_TXT_CERT_AUTO_TRNSP, GUIA_TXT_MARCA_AUTO_TRNSP, GUIA_TXT_LIC_COND_TRNSP, GUIA_TXT_RUC_TRNSP, GUIA_TXT_COD_OTR_TRNSP, GUIA_TXT_RZN_SCL_TRNSP, GUIA_TXT_COD_MOD_TRNSP, GUIA_MNT_TOTAL_BRUTO, GUIA_COD_UNID_MED, ORDEN_COMPRA, GUIA_REMISION,
                DATO_EXTRA_1, DATO_EXTRA_2, DATO_EXTRA_3, DATO_EXTRA_4, ESTAD_ITEM);
        }

        /// <summary>Inserta una linea del comprobante del portal flag_retorno_cab.</summary>
        public bool ObjInsertarDetCabeceraMysql_DA(int NUM_LIN_ITEM, string COD_UNID_ITEM, decimal CANT_UNID_ITEM, decimal VAL_VTA_ITEM, string COD_TIP_AFECT_IGV_ITEM, decimal PRC_VTA_UNIT_ITEM, decimal MNT_DSCTO_ITEM, decimal MNT_IGV_ITEM, string TXT_DESCR_ITEM, string COD_ITEM, decimal VAL_UNIT_ITEM, string COD_TIP_SIST_ISC, decimal MNT_ISC_ITEM, int flag_retorno_cab, int numCpeOrigen, string COD_CLIENTE_EMIS, string PORCENTAJE_ISC, string DATO_EXTRA_1, string DATO_EXTRA_2, decimal IMPORTE_TOTAL_ITEM)
        {
            return InsertarDetalle(NUM_LIN_ITEM, COD_UNID_ITEM, CANT_UNID_ITEM, VAL_VTA_ITEM, COD_TIP_AFECT_IGV_ITEM, PRC_VTA_UNIT_ITEM, MNT_DSCTO_ITEM, MNT_IGV_ITEM, TXT_DESCR_ITEM, COD_ITEM, VAL_UNIT_ITEM, COD_TIP_SIST_ISC, MNT_ISC_ITEM, flag_retorno_cab, numCpeOrigen, COD_CLIENTE_EMIS, PORCENTAJE_ISC, DATO_EXTRA_1, DATO_EXTRA_2, IMPORTE_TOTAL_ITEM);
        }

        /// <summary>
        /// Inserta una cabecera del facturador (clave del facturador en NUM_CPE) con los datos de
        /// exportacion, y deja en flag_retorno_cab su clave en el portal, o 0 si fallo.
        /// </summary>
        public bool ObjInsertar_Cabecera_Facturador_Portal_DA(string NUM_CPE, string COD_TIP_CPE, string COD_MND, string COD_ESTADO_DOC, string COD_ESTD_SUNAT, string COD_CLIENTE_EMIS, string NUM_RUC_EMIS, string NOM_RZN_SOC_EMIS, string COD_TIP_NIF_EMIS, string COD_UBI_EMIS, string TXT_DMCL_FISC_EMIS, string TXT_URB_EMIS, string TXT_PROV_EMIS, string TXT_DPTO_EMIS, string TXT_DISTR_EMIS, string TXT_SERIE, string TXT_CORRELATIVO, string COD_TIP_ESCENARIO, string TXT_PLACA, string NUM_IDEN_RECP, string COD_TIP_NIF_RECP, string NOM_RZN_SOC_RECP, string TXT_DMCL_FISC_RECEP, decimal MNT_TOT_GRAVADAS, decimal MNT_TOT_INAFECTAS, decimal MNT_TOT_EXONERADAS, decimal MNT_TOT_GRATUITAS, decimal MNT_TOT_DESC_GLOBAL, decimal MNT_TOT_IGV, decimal MNT_TOT_IGV_ISC, decimal MNT_TOT_BASE_IMPONIBLE, decimal MNT_TOT_PERCEPCION, decimal MNT_TOT_A_PERCIBIR, decimal MNT_TOT, string TXT_DESCR_MOTIVO_BAJA, string COD_TIP_NC_ND_REF, string TXT_CORRELATIVO_CPE_REF, string TXT_SERIE_REF, string COD_CPE_REF, string TXT_SUSTENTO, string FEC_EMIS, string FEC_RECP_DOC1, string FLAG_NUM_INT, string FLAG_ENVIO_BOLETAS, string COD_IDEN_CB, string COD_IDEN_RD, string COD_IDEN_COM_BAJA, string FEC_GENER_BAJA, string TXT_CORREO_ADQUIRIENTE, string FLAG_CORREO, string TXT_RESP, string COD_OPERACION, string PORCENTAJE_DSCTO, decimal MNT_ANTICIPO, decimal MNT_OTROS_CARGOS, string TIPO_PERCEPCION, string PORCENTAJE_PERCEPCION, decimal TIPO_CAMBIO, string TXT_CONDICION_PAGO, string FLAG_PAGADO, string OBSERVACIONES, string FLAG_ENVIO_AUTOMATICO, string GUIA_TXT_COD_UBIG, string GUIA_TXT_DMCL_FISC, string GUIA_TXT_URB, string GUIA_TXT_PROV, string GUIA_TXT_DPTO, string GUIA_TXT_DISTR, string GUIA_TXT_PAIS, string GUIA_COD_UBIG_LLEGDA, string GUIA_TXT_DMCL_FISC_LLEGDA, string GUIA_TXT_URB_LLEGDA, string GUIA_TXT_PROV_LLEGDA, string GUIA_TXT_DPTO_LLEGDA, string GUIA_TXT_DISTR_LLEGDA, string GUIA_TXT_PAIS_LLEGDA, string GUIA_TXT_PLACA_AUTO_TRNSP, string GUIA_TXT_CERT_AUTO_TRNSP, string GUIA_TXT_MARCA_AUTO_TRNSP, string GUIA_TXT_LIC_COND_TRNSP, string GUIA_TXT_RUC_TRNSP, string GUIA_TXT_COD_OTR_TRNSP, string GUIA_TXT_RZN_SCL_TRNSP, string GUIA_TXT_COD_MOD_TRNSP, decimal GUIA_MNT_TOTAL_BRUTO, string GUIA_COD_UNID_MED, string ORDEN_COMPRA, string GUIA_REMISION, string MARCA_EXPOR, string ORIGEN_EXPOR, string DESPACHO_EXPOR, string SOLDTO_EXPOR, string SHIITO_EXPOR, string NUMEROCAJAS_EXPOR, decimal PESOBRUTO_EXPOR, decimal PESONETO_EXPOR, decimal VOLUMEN_EXPOR, string ESTAD_ITEM, string FLAG_DETRACCION, ref int flag_retorno_cab)
        {
            return InsertarCabecera(CAMPOS_CAB + CAMPOS_EXPOR, ref flag_retorno_cab,
                NUM_CPE, COD_TIP_CPE, COD_MND, COD_ESTADO_DOC, COD_ESTD_SUNAT, COD_CLIENTE_EMIS, NUM_RUC_EMIS, NOM_RZN_SOC_EMIS, COD_TIP_NIF_EMIS, COD_UBI_EMIS, TXT_DMCL_FISC_EMIS, TXT_URB_EMIS, TXT_PROV_EMIS, TXT_DPTO_EMIS, TXT_DISTR_EMIS, TXT_SERIE, TXT_CORRELATIVO, COD_TIP_ESCENARIO, TXT_PLACA, NUM_IDEN_RECP, COD_TIP_NIF_RECP, NOM_RZN_SOC_RECP, TXT_DMCL_FISC_RECEP,
                MNT_TOT_GRAVADAS, MNT_TOT_INAFECTAS, MNT_TOT_EXONERADAS, MNT_TOT_GRATUITAS, MNT_TOT_DESC_GLOBAL, MNT_TOT_IGV, MNT_TOT_IGV_ISC, MNT_TOT_BASE_IMPONIBLE, MNT_TOT_PERCEPCION, MNT_TOT_A_PERCIBIR, MNT_TOT,
                TXT_DESCR_MOTIVO_BAJA, COD_TIP_NC_ND_REF, TXT_CORRELATIVO_CPE_REF, TXT_SERIE_REF, COD_CPE_REF, TXT_SUSTENTO, FEC_EMIS, FEC_RECP_DOC1, FLAG_NUM_INT, FLAG_ENVIO_BOLETAS, COD_IDEN_CB, COD_IDEN_RD, COD_IDEN_COM_BAJA, FEC_GENER_BAJA, TXT_CORREO_ADQUIRIENTE, FLAG_CORREO, TXT_RESP, COD_OPERACION, PORCENTAJE_DSCTO,
                MNT_ANTICIPO, MNT_OTROS_CARGOS, TIPO_PERCEPCION, PORCENTAJE_PERCEPCION, TIPO_CAMBIO, TXT_CONDICION_PAGO, FLAG_PAGADO, OBSERVACIONES, FLAG_ENVIO_AUTOMATICO,
                GUIA_TXT_COD_UBIG, GUIA_TXT_DMCL_FISC, GUIA_TXT_URB, GUIA_TXT_PROV, GUIA_TXT_DPTO, GUIA_TXT_DISTR, GUIA_TXT_PAIS, GUIA_COD_UBIG_LLEGDA, GUIA_TXT_DMCL_FISC_LLEGDA, GUIA_TXT_URB_LLEGDA, GUIA_TXT_PROV_LLEGDA, GUIA_TXT_DPTO_LLEGDA, GUIA_TXT_DISTR_LLEGDA, GUIA_TXT_PAIS_LLEGDA,
                GUIA_TXT_PLACA_AUTO_TRNSP, GUIA_TXT_CERT_AUTO_TRNSP, GUIA_TXT_MARCA_AUTO_TRNSP, GUIA_TXT_LIC_COND_TRNSP, GUIA_TXT_RUC_TRNSP, GUIA_TXT_COD_OTR_TRNSP, GUIA_TXT_RZN_SCL_TRNSP, GUIA_TXT_COD_MOD_TRNSP, GUIA_MNT_TOTAL_BRUTO, GUIA_COD_UNID_MED, ORDEN_COMPRA, GUIA_REMISION,
                MARCA_EXPOR, ORIGEN_EXPOR, DESPACHO_EXPOR, SOLDTO_EXPOR, SHIITO_EXPOR, NUMEROCAJAS_EXPOR, PESOBRUTO_EXPOR, PESONETO_EXPOR, VOLUMEN_EXPOR, ESTAD_ITEM, FLAG_DETRACCION);
        }

        /// <summary>Inserta una linea del comprobante del facturador ya cargado como flag_retorno_cab.</summary>
        public bool ObjInsertar_DetCabecera_Facturador_Portal_DA(int NUM_LIN_ITEM, string COD_UNID_ITEM, decimal CANT_UNID_ITEM, decimal VAL_VTA_ITEM, string COD_TIP_AFECT_IGV_ITEM, decimal PRC_VTA_UNIT_ITEM, decimal MNT_DSCTO_ITEM, decimal MNT_IGV_ITEM, string TXT_DESCR_ITEM, string COD_ITEM, decimal VAL_UNIT_ITEM, string COD_TIP_SIST_ISC, decimal MNT_ISC_ITEM, int flag_retorno_cab, int numCpeOrigen, string COD_CLIENTE_EMIS, string PORCENTAJE_ISC, string DATO_EXTRA_1, string DATO_EXTRA_2, decimal IMPORTE_TOTAL_ITEM)
        {
            return InsertarDetalle(NUM_LIN_ITEM, COD_UNID_ITEM, CANT_UNID_ITEM, VAL_VTA_ITEM, COD_TIP_AFECT_IGV_ITEM, PRC_VTA_UNIT_ITEM, MNT_DSCTO_ITEM, MNT_IGV_ITEM, TXT_DESCR_ITEM, COD_ITEM, VAL_UNIT_ITEM, COD_TIP_SIST_ISC, MNT_ISC_ITEM, flag_retorno_cab, numCpeOrigen, COD_CLIENTE_EMIS, PORCENTAJE_ISC, DATO_EXTRA_1, DATO_EXTRA_2, IMPORTE_TOTAL_ITEM);
        }

        /// <summary>
        /// Inserta cada comprobante del facturador con sus lineas (FKINTERMEDIA = FK_NUM_CPE_INTERMEDIA),
        /// en una transaccion por comprobante. Las cuotas y anticipos no llevan clave de su comprobante,
        /// asi que solo se insertan cuando la lista trae un solo comprobante. Devuelve false si alguno fallo.
        /// </summary>
        public bool ObjInsertarCabeceraDetalle_Facturador_Portal_DA(List<FAC_CABECERA_INTER> lcabeceraWS, List<FAC_DET_CABECERA_INTER> ldetallesWS, List<FAC_CREDITO_CUOTA_INTER> lcreditoWS, List<FAC_ANTICIPO_INTER> lanticipo)
        {
            bool resultado = true;
            foreach (FAC_CABECERA_INTER c in lcabeceraWS)
            {
                try
                {
                    List<MySqlParameter> pars = new List<MySqlParameter>();
                    string sql = Insert("tbl_cpe_cabecera", CAMPOS_CAB + CAMPOS_EXPOR + " DATO_EXTRA_1 DATO_EXTRA_2 DATO_EXTRA_3 DATO_EXTRA_4 FEC_VENCI MNT_TOT_ICBPER MNT_TOT_DETRAC PERCENT_DETRAC DESCRIP_DETRAC NUM_CTA_BN TIP_DETRAC INFOS_DETRAC COD_TIP_FRMPGO MNTO_CRDT_TTAL", pars,
                        c.FK_NUM_CPE_INTERMEDIA, c.COD_TIP_CPE, c.COD_MND, c.COD_ESTADO_DOC, c.COD_ESTD_SUNAT, c.COD_CLIENTE_EMIS, c.NUM_RUC_EMIS, c.NOM_RZN_SOC_EMIS, c.COD_TIP_NIF_EMIS, c.COD_UBI_EMIS, c.TXT_DMCL_FISC_EMIS, c.TXT_URB_EMIS, c.TXT_PROV_EMIS, c.TXT_DPTO_EMIS, c.TXT_DISTR_EMIS, c.TXT_SERIE, c.TXT_CORRELATIVO, c.COD_TIP_ESCENARIO, c.TXT_PLACA, c.NUM_IDEN_RECP, c.COD_TIP_NIF_RECP, c.NOM_RZN_SOC_RECP, c.TXT_DMCL_FISC_RECEP,
                        c.MNT_TOT_GRAVADAS, c.MNT_TOT_INAFECTAS, c.MNT_TOT_EXONERADAS, c.MNT_TOT_GRATUITAS, c.MNT_TOT_DESC_GLOBAL, c.MNT_TOT_IGV, c.MNT_TOT_IGV_ISC, c.MNT_TOT_BASE_IMPONIBLE, c.MNT_TOT_PERCEPCION, c.MNT_TOT_A_PERCIBIR, c.MNT_TOT,
                        c.TXT_DESCR_MOTIVO_BAJA, c.COD_TIP_NC_ND_REF, c.TXT_CORRELATIVO_CPE_REF, c.TXT_SERIE_REF, c.COD_CPE_REF, c.TXT_SUSTENTO, c.FEC_EMIS, c.FEC_RECP_DOC1, c.FLAG_NUM_INT, c.FLAG_ENVIO_BOLETAS, c.COD_IDEN_CB, c.COD_IDEN_RD, c.COD_IDEN_COM_BAJA, c.FEC_GENER_BAJA, c.TXT_CORREO_ADQUIRIENTE, c.FLAG_CORREO, c.TXT_RESP, c.COD_OPERACION, c.PORCENTAJE_DSCTO,
                        c.MNT_ANTICIPO, c.MNT_OTROS_CARGOS, c.TIPO_PERCEPCION, c.PORCENTAJE_PERCEPCION, c.TIPO_CAMBIO, c.TXT_CONDICION_PAGO, c.FLAG_PAGADO, c.OBSERVACIONES, c.FLAG_ENVIO_AUTOMATICO,
                        c.GUIA_TXT_COD_UBIG, c.GUIA_TXT_DMCL_FISC, c.GUIA_TXT_URB, c.GUIA_TXT_PROV, c.GUIA_TXT_DPTO, c.GUIA_TXT_DISTR, c.GUIA_TXT_PAIS, c.GUIA_COD_UBIG_LLEGDA, c.GUIA_TXT_DMCL_FISC_LLEGDA, c.GUIA_TXT_URB_LLEGDA, c.GUIA_TXT_PROV_LLEGDA, c.GUIA_TXT_DPTO_LLEGDA, c.GUIA_TXT_DISTR_LLEGDA, c.GUIA_TXT_PAIS_LLEGDA,
                        c.GUIA_TXT_PLACA_AUTO_TRNSP, c.GUIA_TXT_CERT_AUTO_TRNSP, c.GUIA_TXT_MARCA_AUTO_TRNSP, c.GUIA_TXT_LIC_COND_TRNSP, c.GUIA_TXT_RUC_TRNSP, c.GUIA_TXT_COD_OTR_TRNSP, c.GUIA_TXT_RZN_SCL_TRNSP, c.GUIA_TXT_COD_MOD_TRNSP, c.GUIA_MNT_TOTAL_BRUTO, c.GUIA_COD_UNID_MED, c.ORDEN_COMPRA, c.GUIA_REMISION,
                        c.MARCA_EXPOR, c.ORIGEN_EXPOR, c.DESPACHO_EXPOR, c.SOLDTO_EXPOR, c.SHIITO_EXPOR, c.NUMEROCAJAS_EXPOR, c.PESOBRUTO_EXPOR, c.PESONETO_EXPOR, c.VOLUMEN_EXPOR, c.ESTAD_ITEM, c.FLAG_DETRACCION,
                        c.DATO_EXTRA_1, c.DATO_EXTRA_2, c.DATO_EXTRA_3, c.DATO_EXTRA_4, c.FEC_VENCI, c.MNT_TOT_ICBPER, c.MNT_TOT_DETRAC, c.PERCENT_DETRAC, c.DESCRIP_DETRAC, c.NUM_CTA_BN, c.TIP_DETRAC, c.INFOS_DETRAC, c.COD_TIP_FRMPGO, c.MNTO_CRDT_TTAL);
                    foreach (FAC_DET_CABECERA_INTER d in ldetallesWS.Where(d => d.FKINTERMEDIA == c.FK_NUM_CPE_INTERMEDIA))
                        sql += Insert("tbl_cpe_det_cabecera", CAMPOS_DET_WS, pars, ULTIMO_ID, d.FKINTERMEDIA, c.COD_CLIENTE_EMIS, d.NUM_LIN_ITEM, d.COD_UNID_ITEM, d.CANT_UNID_ITEM, d.VAL_VTA_ITEM, d.COD_TIP_AFECT_IGV_ITEM, d.PRC_VTA_UNIT_ITEM, d.MNT_DSCTO_ITEM, d.MNT_IGV_ITEM, d.TXT_DESCR_ITEM, d.COD_ITEM, d.COD_PROD_SUNAT, d.VAL_UNIT_ITEM, d.COD_TIP_SIST_ISC, d.PORCENTAJE_ISC, d.MNT_ISC_ITEM, d.VAL_UNIT_ICBPER, d.CANT_ICBPER_ITEM, d.MNT_ICBPER_ITEM, d.DATO_EXTRA_1, d.DATO_EXTRA_2, d.IMPORTE_TOTAL_ITEM);
                    if (lcabeceraWS.Count == 1)
                    {
                        foreach (FAC_CREDITO_CUOTA_INTER q in lcreditoWS ?? new List<FAC_CREDITO_CUOTA_INTER>())
                            sql += Insert("tbl_cpe_credito_cuota", CAMPOS_CUOTA, pars, ULTIMO_ID, q.NUM_CUOTA, q.MNTO_CRDT_CTA, q.FCH_CTA);
                        foreach (FAC_ANTICIPO_INTER a in lanticipo ?? new List<FAC_ANTICIPO_INTER>())
                            sql += Insert("tbl_cpe_anticipo", CAMPOS_ANTICIPO, pars, ULTIMO_ID, a.Txt_serie_anticipo, a.Txt_correlativo_anticipo, a.Cod_afectacion_igv, a.Txt_cod_cpe_anticipo, a.Mnt_anticipo);
                    }
                    if (!string.IsNullOrEmpty(c.RETENCION_CODIGO))
                        sql += Insert("tbl_cpe_retencion", CAMPOS_RETENCION, pars, ULTIMO_ID, c.RETENCION_CODIGO, c.RETENCION_FACTOR, c.RETENCION_BASE, c.RETENCION_MONTO);
                    EjecutarTransaccion(sql, pars);
                }
                catch (Exception ex)
                {
                    resultado = false;
                    ClsLog.Debug("Error al cargar al portal el comprobante " + c.TXT_SERIE + "-" + c.TXT_CORRELATIVO + ": " + ex.Message);
                }
            }
            return resultado;
        }

        public bool ObjInsertarCabecera_Intermedia_Portal_DA(List<WS_FAC_CABECERA_INTER_BE> lcabeceraWS, List<WS_FAC_DET_CABECERA_INTER_BE> ldetallesWS, List<WS_FAC_CREDITO_CUOTA_INTER_BE> lcreditoWS)
        {
            return ObjInsertarCabecera_Intermedia_Portal_UBL_2_1_DA(lcabeceraWS, ldetallesWS, lcreditoWS, null);
        }

        /// <summary>
        /// Inserta cada comprobante de la BD intermedia con sus lineas (FKNUM_CPE), cuotas y anticipos
        /// (NUM_CPE) y su retencion, en una transaccion por comprobante. Una comunicacion de baja (COD_IDEN_CB)
        /// no es un comprobante nuevo: marca la baja en el comprobante ya cargado. Devuelve false si alguno fallo.
        /// </summary>
        public bool ObjInsertarCabecera_Intermedia_Portal_UBL_2_1_DA(List<WS_FAC_CABECERA_INTER_BE> lcabeceraWS, List<WS_FAC_DET_CABECERA_INTER_BE> ldetallesWS, List<WS_FAC_CREDITO_CUOTA_INTER_BE> lcreditocuotaWS, List<WS_FAC_ANTICIPO_INTER_BE> lAnticipoWS)
        {
            bool resultado = true;
            foreach (WS_FAC_CABECERA_INTER_BE c in lcabeceraWS)
            {
                try
                {
                    List<MySqlParameter> pars = new List<MySqlParameter>();
                    if (!string.IsNullOrEmpty(c.COD_IDEN_CB))
                    {
                        DataTable dt = new DataTable();
                        new ClsConexionMysql().EjecutarConsulta(ref dt, "UPDATE tbl_cpe_cabecera SET COD_IDEN_CB = @cb, FEC_GENER_BAJA = @fec, TXT_DESCR_MOTIVO_BAJA = @motivo "
                            + "WHERE COD_CLIENTE_EMIS = @cli AND COD_TIP_CPE = @tip AND TXT_SERIE = @serie AND TXT_CORRELATIVO = @corr",
                            new MySqlParameter("@cb", c.COD_IDEN_CB), new MySqlParameter("@fec", c.FEC_GENER_BAJA), new MySqlParameter("@motivo", c.TXT_DESCR_MOTIVO_BAJA),
                            new MySqlParameter("@cli", c.COD_CLIENTE_EMIS), new MySqlParameter("@tip", c.COD_TIP_CPE), new MySqlParameter("@serie", c.TXT_SERIE), new MySqlParameter("@corr", c.TXT_CORRELATIVO));
                        continue;
                    }
                    string sql = Insert("tbl_cpe_cabecera", CAMPOS_WS, pars,
                        c.FK_NUM_CPE, c.COD_TIP_CPE, c.COD_MND, c.EST_PROCESO, c.COD_ESTD_SUNAT, c.COD_CLIENTE_EMIS, c.NUM_RUC_EMIS, c.NOM_RZN_SOC_EMIS, c.COD_TIP_NIF_EMIS, c.COD_LOC_EMIS, c.COD_UBI_EMIS, c.TXT_DMCL_FISC_EMIS, c.TXT_URB_EMIS, c.TXT_PROV_EMIS, c.TXT_DPTO_EMIS, c.TXT_DISTR_EMIS, c.TXT_SERIE, c.TXT_CORRELATIVO, c.COD_TIP_ESCENARIO, c.TXT_PLACA, c.NUM_IDEN_RECP, c.COD_TIP_NIF_RECP, c.NOM_RZN_SOC_RECP, c.TXT_DMCL_FISC_RECEP,
                        c.PORCENTAJE_DSCTO, c.MNT_ANTICIPO, c.TXT_SERIE_ANTICIPO, c.TXT_CORRELATIVO_ANTICIPO, c.TXT_COD_CPE_ANTICIPO, c.MNT_TOT_GRAVADAS, c.MNT_TOT_INAFECTAS, c.MNT_TOT_EXONERADAS, c.MNT_TOT_GRATUITAS, c.MNT_OTROS_CARGOS, c.MNT_TOT_DESC_GLOBAL, c.MNT_TOT_TRIB_IGV, c.MNT_TOT_TRIB_ISC, c.MNT_TOT_ICBPER, c.TIPO_PERCEPCION, c.MNT_TOT_IMP_PERCEPCION, c.PORCENTAJE_PERCEPCION, c.MNT_TOT_PERCEPCION, c.MNT_TOT_MAS_PERCEPCION, c.MNT_TOT,
                        c.MNT_TOT_DETRAC, c.PERCENT_DETRAC, c.DESCRIP_DETRAC, c.NUM_CTA_BN, c.TIP_DETRAC, c.INFOS_DETRAC, c.TXT_DESCR_MOTIVO_BAJA, c.COD_TIP_NC_ND_REF, c.TXT_CORRELATIVO_CPE_REF, c.TXT_SERIE_REF, c.COD_CPE_REF, c.FEC_EMIS_REF, c.TXT_SUSTENTO, c.FEC_EMIS, c.HORA_EMIS, c.FEC_VENCI, c.FEC_RECP_DOC1, c.FLAG_NUM_INT, c.FLAG_ENVIO_BOLETAS, c.COD_IDEN_CB, c.COD_IDEN_RD, c.COD_IDEN_COM_BAJA, c.FEC_GENER_BAJA,
                        c.TXT_CORREO_ADQUIRIENTE, c.FLAG_CORREO, c.TXT_RESP, c.TIPO_CAMBIO, c.TXT_CONDICION_PAGO, c.COD_MODO_PAGO, c.FLAG_PAGADO, c.COD_OPERACION, c.OBSERVACIONES, c.TXT_ENVIO_SUNAT,
                        c.GUIA_TXT_COD_UBIG, c.GUIA_TXT_DMCL_FISC, c.GUIA_TXT_URB, c.GUIA_TXT_PROV, c.GUIA_TXT_DPTO, c.GUIA_TXT_DISTR, c.GUIA_TXT_PAIS, c.GUIA_COD_UBIG_LLEGDA, c.GUIA_TXT_DMCL_FISC_LLEGDA, c.GUIA_TXT_URB_LLEGDA, c.GUIA_TXT_PROV_LLEGDA, c.GUIA_TXT_DPTO_LLEGDA, c.GUIA_TXT_DISTR_LLEGDA, c.GUIA_TXT_PAIS_LLEGDA,
                        c.GUIA_TXT_PLACA_AUTO_TRNSP, c.GUIA_TXT_CERT_AUTO_TRNSP, c.GUIA_TXT_MARCA_AUTO_TRNSP, c.GUIA_TXT_LIC_COND_TRNSP, c.GUIA_TXT_RUC_TRNSP, c.GUIA_TXT_COD_OTR_TRNSP, c.GUIA_TXT_RZN_SCL_TRNSP, c.GUIA_TXT_COD_MOD_TRNSP, c.GUIA_MNT_TOTAL_BRUTO, c.GUIA_COD_UNID_MED, c.ORDEN_COMPRA, c.GUIA_REMISION, c.DATO_EXTRA_1, c.DATO_EXTRA_2, c.DATO_EXTRA_3, c.DATO_EXTRA_4,
                        c.MARCA_EXPOR, c.ORIGEN_EXPOR, c.DESPACHO_EXPOR, c.SOLDTO_EXPOR, c.SHIITO_EXPOR, c.NUMEROCAJAS_EXPOR, c.PESOBRUTO_EXPOR, c.PESONETO_EXPOR, c.VOLUMEN_EXPOR, c.TIP_PAGO == 0 ? null : c.TIP_PAGO.ToString(), c.MONTO_CRDT_TTAL, c.ESTAD_ITEM);
                    foreach (WS_FAC_DET_CABECERA_INTER_BE d in ldetallesWS.Where(d => d.FKNUM_CPE == c.FK_NUM_CPE))
                        sql += Insert("tbl_cpe_det_cabecera", CAMPOS_DET_WS, pars, ULTIMO_ID, d.FKNUM_CPE, d.COD_CLIENTE_EMIS, d.NUM_LIN_ITEM, d.COD_UNID_ITEM, d.CANT_UNID_ITEM, d.VAL_VTA_ITEM, d.COD_TIP_AFECT_IGV_ITEM, d.PRC_VTA_UNIT_ITEM, d.MNT_DSCTO_ITEM, d.MNT_IGV_ITEM, d.TXT_DESC_ITEM, d.COD_ITEM, d.COD_PROD_SUNAT, d.VAL_UNIT_ITEM, d.COD_TIP_SIST_ISC, d.PORCENTAJE_ISC, d.MNT_IGV_ISC, d.VAL_UNIT_ICBPER, d.CANT_ICBPER_ITEM, d.MNT_ICBPER_ITEM, d.DATO_EXTRA_1, d.DATO_EXTRA_2, d.SUBTOTAL);
                    foreach (WS_FAC_CREDITO_CUOTA_INTER_BE q in (lcreditocuotaWS ?? new List<WS_FAC_CREDITO_CUOTA_INTER_BE>()).Where(q => q.NUM_CPE == c.FK_NUM_CPE))
                        sql += Insert("tbl_cpe_credito_cuota", CAMPOS_CUOTA, pars, ULTIMO_ID, q.NUM_CUOTA, q.MONTO_CUOTA, q.FECHA_CUOTA);
                    foreach (WS_FAC_ANTICIPO_INTER_BE a in (lAnticipoWS ?? new List<WS_FAC_ANTICIPO_INTER_BE>()).Where(a => a.NUM_CPE == c.FK_NUM_CPE))
                        sql += Insert("tbl_cpe_anticipo", CAMPOS_ANTICIPO, pars, ULTIMO_ID, a.TXT_SERIE, a.TXT_CORRELATIVO, a.COD_AFECTAC_IGV, a.COD_REL_ATRI, a.MONTO);
                    if (!string.IsNullOrEmpty(c.RETENCION_CODIGO))
                        sql += Insert("tbl_cpe_retencion", CAMPOS_RETENCION, pars, ULTIMO_ID, c.RETENCION_CODIGO, c.RETENCION_FACTOR, c.RETENCION_BASE, c.RETENCION_MONTO);
                    EjecutarTransaccion(sql, pars);
                }
                catch (Exception ex)
                {
                    resultado = false;
                    ClsLog.Debug("Error al cargar al portal el comprobante " + c.TXT_SERIE + "-" + c.TXT_CORRELATIVO + ": " + ex.Message);
                }
            }
            return resultado;
        }
    }
}
