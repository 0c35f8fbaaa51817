/*
 * Loads invoice headers and their detail lines from entity lists into the database through
 * cls_Proceso_CargaWS_DA. Two of the methods loop over the headers one at a time. For each header
 * they take the key the data layer hands back through a ref argument and insert that header's
 * matching detail lines under it, folding each header's result into one boolean. The other three
 * methods pass whole lists, including instalment and advance-payment lists, to a single data-layer
 * call. Each method catches any exception, logs it and returns false, and the static Debug helper
 * appends timestamped lines to a fixed log file.
 */
using GARTALIO_DA;
using System;
using System.Collections.Generic;
using GARTALIO_BE;
using GARTALIO_UTIL;

namespace TALLETIA
{
    public class cls_Proceso_CargaWS_BL
    {
        /// <summary>
        /// This is a static property, so one value is shared by every instance and thread. Code
        /// outside the class can set it, but Debug reassigns it before each write, so a value set
        /// elsewhere never changes where Debug writes.
        /// </summary>
        public static string filename { get; set; }

         
        /// <summary>
        /// Saves each header and, when the data layer reports a nonzero key for it, the detail
        /// lines that belong to it. The result is true only when every header's insert succeeded;
        /// failures are also logged. An empty header list returns false without touching the data
        /// layer.
        /// </summary>
        public bool Obj_Insertar_Cabecera_PortalBL(List<FAC_CABECERA_INTER> lcabeceraWS, List<FAC_DET_CABECERA_INTER> ldetallesWS)
        {
            bool rpta = false;
            // One data-access object serves every header and detail insert made during this call.
            cls_Proceso_CargaWS_DA objdaProcesoMigracion = new cls_Proceso_CargaWS_DA();

            try
            {
                // This variable is declared once, before the loop, and passed by ref into each
                // header insert. The detail step reads whatever value that call leaves in it, and
                // that value is sent as the parent key of each detail inserted for the header.
                int flag_retorno_cab = 0;
                // The result starts as true only when there is at least one header, and each
                // insert result is then ANDed in. Example with three headers where the second
                // fails: true, then true & false = false, then false & true = false, so the method
                // returns false.
                rpta = lcabeceraWS.Count > 0;

                // Headers are handled in list order. Each header's details are inserted straight
                // after it, before the next header is tried.
                for (int i = 0; i < lcabeceraWS.Count; i++)
                {
                    ClsLog.Debug("Inicio Paso 3 : Insercion de Cabecera" + i);
                    // Each money field is converted with decimal.Parse before the call, using the
                    // current culture's separators. A null value or text that is not a number
                    // throws here, the data layer is not called for this header, and control jumps
                    // to the catch, so no later header is tried.
                    bool insertada =
                    objdaProcesoMigracion.ObjInsertarCabeceraMysql_DA(
                        lcabeceraWS[i].NUM_CPE,
                        lcabeceraWS[i].COD_TIP_CPE,
                        lcabeceraWS[i].COD_MND,
                        lcabeceraWS[i].COD_ESTADO_DOC,
                        lcabeceraWS[i].COD_ESTD_SUNAT,
                        lcabeceraWS[i].COD_CLIENTE_EMIS,
                        lcabeceraWS[i].NUM_RUC_EMIS,
                        lcabeceraWS[i].NOM_RZN_SOC_EMIS,
                        lcabeceraWS[i].COD_TIP_NIF_EMIS,
                        lcabeceraWS[i].COD_UBI_EMIS,
                        lcabeceraWS[i].TXT_DMCL_FISC_EMIS,
                        lcabeceraWS[i].TXT_URB_EMIS,
                        lcabeceraWS[i].TXT_PROV_EMIS,
                        lcabeceraWS[i].TXT_DPTO_EMIS,
                        lcabeceraWS[i].TXT_DISTR_EMIS,
                        lcabeceraWS[i].TXT_SERIE,
                        lcabeceraWS[i].TXT_CORRELATIVO,
                        lcabeceraWS[i].COD_TIP_ESCENARIO,
                        lcabeceraWS[i].TXT_PLACA, 
                        lcabeceraWS[i].NUM_IDEN_RECP,
                        lcabeceraWS[i].COD_TIP_NIF_RECP,
                        lcabeceraWS[i].NOM_RZN_SOC_RECP,
                        lcabeceraWS[i].TXT_DMCL_FISC_RECEP,
                        decimal.Parse(lcabeceraWS[i].MNT_TOT_GRAVADAS),
                        decimal.Parse(lcabeceraWS[i].MNT_TOT_INAFECTAS),
                        decimal.Parse(lcabeceraWS[i].MNT_TOT_EXONERADAS),
                        decimal.Parse(lcabeceraWS[i].MNT_TOT_GRATUITAS),
                        decimal.Parse(lcabeceraWS[i].MNT_TOT_DESC_GLOBAL),
                        decimal.Parse(lcabeceraWS[i].MNT_TOT_IGV),
                        decimal.Parse(lcabeceraWS[i].MNT_TOT_IGV_ISC),
                        decimal.Parse(lcabeceraWS[i].MNT_TOT_BASE_IMPONIBLE),
                        decimal.Parse(lcabeceraWS[i].MNT_TOT_PERCEPCION),
                        decimal.Parse(lcabeceraWS[i].MNT_TOT_A_PERCIBIR),
                        decimal.Parse(lcabeceraWS[i].MNT_TOT),
                        lcabeceraWS[i].TXT_DESCR_MOTIVO_BAJA,
                        lcabeceraWS[i].COD_TIP_NC_ND_REF,
                        lcabeceraWS[i].TXT_CORRELATIVO_CPE_REF,
                        lcabeceraWS[i].TXT_SERIE_REF,
                        lcabeceraWS[i].COD_CPE_REF,
                        lcabeceraWS[i].TXT_SUSTENTO,
                        lcabeceraWS[i].FEC_EMIS,
                        lcabeceraWS[i].FEC_RECP_DOC1,
                        lcabeceraWS[i].FLAG_NUM_INT,
                        lcabeceraWS[i].FLAG_ENVIO_BOLETAS,
                        lcabeceraWS[i].COD_IDEN_CB,
                        lcabeceraWS[i].COD_IDEN_RD,
                        lcabeceraWS[i].COD_IDEN_COM_BAJA,
                        lcabeceraWS[i].FEC_GENER_BAJA,
                        lcabeceraWS[i].TXT_CORREO_ADQUIRIENTE,
                        lcabeceraWS[i].FLAG_CORREO,
                        lcabeceraWS[i].TXT_RESP,
                        lcabeceraWS[i].COD_OPERACION,
                        lcabeceraWS[i].PORCENTAJE_DSCTO,
                        decimal.Parse(lcabeceraWS[i].MNT_ANTICIPO),
                        decimal.Parse(lcabeceraWS[i].MNT_OTROS_CARGOS),
                        lcabeceraWS[i].TIPO_PERCEPCION,
                        lcabeceraWS[i].PORCENTAJE_PERCEPCION,
                        decimal.Parse(lcabeceraWS[i].TIPO_CAMBIO),
                        lcabeceraWS[i].TXT_CONDICION_PAGO,
                        lcabeceraWS[i].FLAG_PAGADO,
                        lcabeceraWS[i].OBSERVACIONES,
                        lcabeceraWS[i].FLAG_ENVIO_AUTOMATICO,
                        lcabeceraWS[i].GUIA_TXT_COD_UBIG,
                        lcabeceraWS[i].GUIA_TXT_DMCL_FISC,
                        lcabeceraWS[i].GUIA_TXT_URB,
                        lcabeceraWS[i].GUIA_TXT_PROV,
                        lcabeceraWS[i].GUIA_TXT_DPTO,
                        lcabeceraWS[i].GUIA_TXT_DISTR,
                        lcabeceraWS[i].GUIA_TXT_PAIS,
                        lcabeceraWS[i].GUIA_COD_UBIG_LLEGDA,
                        lcabeceraWS[i].GUIA_TXT_DMCL_FISC_LLEGDA,
                        lcabeceraWS[i].GUIA_TXT_URB_LLEGDA,
                        lcabeceraWS[i].GUIA_TXT_PROV_LLEGDA,
                        lcabeceraWS[i].GUIA_TXT_DPTO_LLEGDA,
                        lcabeceraWS[i].GUIA_TXT_DISTR_LLEGDA,
                        lcabeceraWS[i].GUIA_TXT_PAIS_LLEGDA,
                        lcabeceraWS[i].GUIA_TXT_PLACA_AUTO_TRNSP,
                        lcabeceraWS[i].GUIA_TXT_CERT_AUTO_TRNSP,
                        lcabeceraWS[i].GUIA_TXT_MARCA_AUTO_TRNSP,
                        lcabeceraWS[i].GUIA_TXT_LIC_COND_TRNSP,
                        lcabeceraWS[i].GUIA_TXT_RUC_TRNSP,
                        lcabeceraWS[i].GUIA_TXT_COD_OTR_TRNSP,
                        lcabeceraWS[i].GUIA_TXT_RZN_SCL_TRNSP,
                        lcabeceraWS[i].GUIA_TXT_COD_MOD_TRNSP,
                        decimal.Parse(lcabeceraWS[i].GUIA_MNT_TOTAL_BRUTO),
                        lcabeceraWS[i].GUIA_COD_UNID_MED,
                        lcabeceraWS[i].ORDEN_COMPRA,
                        lcabeceraWS[i].GUIA_REMISION,
                        lcabeceraWS[i].DATO_EXTRA_1,
                        lcabeceraWS[i].DATO_EXTRA_2,
                        lcabeceraWS[i].DATO_EXTRA_3,
                        lcabeceraWS[i].DATO_EXTRA_4,
                        lcabeceraWS[i].ESTAD_ITEM,
                        ref flag_retorno_cab);
                    // The &= operator does not short-circuit, so a failed header does not stop the
                    // loop and later headers are still inserted.
                    rpta &= insertada;

                    // These log lines go through ClsLog, not through this class's own Debug
                    // method.
                    ClsLog.Debug("Fecha 1" + lcabeceraWS[i].FEC_EMIS);
                    ClsLog.Debug("Fecha 2" + lcabeceraWS[i].FEC_RECP_DOC1);
                    ClsLog.Debug("Intentos" + lcabeceraWS[i].FLAG_NUM_INT);
                    // The header index and the returned key are joined with a dash. For example,
                    // header 0 with key 57 logs as "...Cabecera0-57".
                    ClsLog.Debug("Fin Paso 3 : Insercion de Cabecera" + i + "-" + flag_retorno_cab);

                    // This branch only picks the log message. Whether details are inserted depends
                    // on the returned key below, not on insertada.
                    if (insertada)
                    { ClsLog.Debug("Cabecera insertada con exito" + i); }
                    else
                    { ClsLog.Debug("error al insertar cabecera" + i); }

                    // A key of zero means no detail line is inserted for this header.
                    if (flag_retorno_cab != 0)
                    {
                        // Every header scans the whole detail list. For example, 3 headers and 4
                        // details give 12 comparisons. A detail that matches no header is never
                        // inserted, and a detail that matches two headers with the same number is
                        // inserted under each of them.
                        for (int j = 0; j < ldetallesWS.Count; j++)
                        {
                            // A detail belongs to this header when its FKINTERMEDIA equals the
                            // header's NUM_CPE.
                            if (lcabeceraWS[i].NUM_CPE == ldetallesWS[j].FKINTERMEDIA)
                            {
                                // The detail receives two keys: the value returned for its header,
                                // and its own FKINTERMEDIA converted to int. Any failed Convert
                                // call throws into the catch and stops the remaining details and
                                // headers.
                                objdaProcesoMigracion.ObjInsertarDetCabeceraMysql_DA(
                                    Convert.ToInt32(ldetallesWS[j].NUM_LIN_ITEM),
                                    ldetallesWS[j].COD_UNID_ITEM,
                                    Convert.ToDecimal(ldetallesWS[j].CANT_UNID_ITEM),
                                    Convert.ToDecimal(ldetallesWS[j].VAL_VTA_ITEM),
                                    ldetallesWS[j].COD_TIP_AFECT_IGV_ITEM,
                                    Convert.ToDecimal(ldetallesWS[j].PRC_VTA_UNIT_ITEM),
                                    Convert.ToDecimal(ldetallesWS[j].MNT_DSCTO_ITEM),
                                    Convert.ToDecimal(ldetallesWS[j].MNT_IGV_ITEM),
                                    ldetallesWS[j].TXT_DESCR_ITEM,
                                    ldetallesWS[j].COD_ITEM,
                                    Convert.ToDecimal(ldetallesWS[j].VAL_UNIT_ITEM),
                                    ldetallesWS[j].COD_TIP_SIST_ISC,
                                    Convert.ToDecimal(ldetallesWS[j].MNT_ISC_ITEM),
                                    flag_retorno_cab,
                                    Convert.ToInt32(ldetallesWS[j].FKINTERMEDIA),
                                    ldetallesWS[j].COD_CLIENTE_EMIS,
                                    ldetallesWS[j].PORCENTAJE_ISC,
                                    ldetallesWS[j].DATO_EXTRA_1,
                                    ldetallesWS[j].DATO_EXTRA_2,
                                    Convert.ToDecimal(ldetallesWS[j].IMPORTE_TOTAL_ITEM));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged; headers saved before it stay saved and callers see
                // false.
                ClsLog.Debug(ex.ToString());
                // Because the flag is forced to false here, callers cannot tell a partly saved
                // batch from one where nothing was saved.
                rpta = false;
            }

            // An empty header list reaches this line with false, since the loop never runs.
            return rpta;
        }

        /// <summary>
        /// Works like Obj_Insertar_Cabecera_PortalBL but calls the facturador-portal data methods
        /// and also sends the export and detraction fields. The same parse rules apply, and the
        /// result again is true only when every header's insert succeeded.
        /// </summary>
        public bool Obj_Insertar_Cabecera_Facturador_PortalBL(List<FAC_CABECERA_INTER> lcabeceraWS, List<FAC_DET_CABECERA_INTER> ldetallesWS)
        {
            bool rpta = false;
            Cls_Proceso_Carga_BL objdaProcesoMigracion = new Cls_Proceso_Carga_BL();
            // All header and detail writes in this method go through this one data-access object.
            cls_Proceso_CargaWS_DA objdaProcesoMigracion2 = new cls_Proceso_CargaWS_DA();
            try
            {
                int flag_retorno_cab = 0;
                // As in the first method, the result starts as true only for a non-empty list and
                // is then ANDed with each header's insert result.
                rpta = lcabeceraWS.Count > 0;

                for (int i = 0; i < lcabeceraWS.Count; i++)
                {
                    ClsLog.Debug("Inicio Paso 3 : Insercion de Cabecera" + i);
                    // Unlike the first method, this call sends FK_NUM_CPE_INTERMEDIA in place of
                    // NUM_CPE and omits the header's DATO_EXTRA fields. It adds the export fields
                    // and FLAG_DETRACCION. PESOBRUTO_EXPOR, PESONETO_EXPOR and VOLUMEN_EXPOR also
                    // go through decimal.Parse, so any of them can throw for a header.
                    bool insertada =
                    objdaProcesoMigracion2.ObjInsertar_Cabecera_Facturador_Portal_DA(
                        lcabeceraWS[i].FK_NUM_CPE_INTERMEDIA,
                        lcabeceraWS[i].COD_TIP_CPE,
                        lcabeceraWS[i].COD_MND,
                        lcabeceraWS[i].COD_ESTADO_DOC,
                        lcabeceraWS[i].COD_ESTD_SUNAT,
                        lcabeceraWS[i].COD_CLIENTE_EMIS,
                        lcabeceraWS[i].NUM_RUC_EMIS,
                        lcabeceraWS[i].NOM_RZN_SOC_EMIS,
                        lcabeceraWS[i].COD_TIP_NIF_EMIS,
                        lcabeceraWS[i].COD_UBI_EMIS,
                        lcabeceraWS[i].TXT_DMCL_FISC_EMIS,
                        lcabeceraWS[i].TXT_URB_EMIS,
                        lcabeceraWS[i].TXT_PROV_EMIS,
                        lcabeceraWS[i].TXT_DPTO_EMIS,
                        lcabeceraWS[i].TXT_DISTR_EMIS,
                        lcabeceraWS[i].TXT_SERIE,
                        lcabeceraWS[i].TXT_CORRELATIVO,
                        lcabeceraWS[i].COD_TIP_ESCENARIO,
                        lcabeceraWS[i].TXT_PLACA,
                        lcabeceraWS[i].NUM_IDEN_RECP,
                        lcabeceraWS[i].COD_TIP_NIF_RECP,
                        lcabeceraWS[i].NOM_RZN_SOC_RECP,
                        lcabeceraWS[i].TXT_DMCL_FISC_RECEP,
                        decimal.Parse(lcabeceraWS[i].MNT_TOT_GRAVADAS),
                        decimal.Parse(lcabeceraWS[i].MNT_TOT_INAFECTAS),
                        decimal.Parse(lcabeceraWS[i].MNT_TOT_EXONERADAS),
                        decimal.Parse(lcabeceraWS[i].MNT_TOT_GRATUITAS),
                        decimal.Parse(lcabeceraWS[i].MNT_TOT_DESC_GLOBAL),
                        decimal.Parse(lcabeceraWS[i].MNT_TOT_IGV),
                        decimal.Parse(lcabeceraWS[i].MNT_TOT_IGV_ISC),
                        decimal.Parse(lcabeceraWS[i].MNT_TOT_BASE_IMPONIBLE),
                        decimal.Parse(lcabeceraWS[i].MNT_TOT_PERCEPCION),
                        decimal.Parse(lcabeceraWS[i].MNT_TOT_A_PERCIBIR),
                        decimal.Parse(lcabeceraWS[i].MNT_TOT),
                        lcabeceraWS[i].TXT_DESCR_MOTIVO_BAJA,
                        lcabeceraWS[i].COD_TIP_NC_ND_REF,
                        lcabeceraWS[i].TXT_CORRELATIVO_CPE_REF,
                        lcabeceraWS[i].TXT_SERIE_REF,
                        lcabeceraWS[i].COD_CPE_REF,
                        lcabeceraWS[i].TXT_SUSTENTO,
                        lcabeceraWS[i].FEC_EMIS,
                        lcabeceraWS[i].FEC_RECP_DOC1,
                        lcabeceraWS[i].FLAG_NUM_INT,
                        lcabeceraWS[i].FLAG_ENVIO_BOLETAS,
                        lcabeceraWS[i].COD_IDEN_CB,
                        lcabeceraWS[i].COD_IDEN_RD,
                        lcabeceraWS[i].COD_IDEN_COM_BAJA,
                        lcabeceraWS[i].FEC_GENER_BAJA,
                        lcabeceraWS[i].TXT_CORREO_ADQUIRIENTE,
                        lcabeceraWS[i].FLAG_CORREO,
                        lcabeceraWS[i].TXT_RESP,
                        lcabeceraWS[i].COD_OPERACION,
                        lcabeceraWS[i].PORCENTAJE_DSCTO,
                        decimal.Parse(lcabeceraWS[i].MNT_ANTICIPO),
                        decimal.Parse(lcabeceraWS[i].MNT_OTROS_CARGOS),
                        lcabeceraWS[i].TIPO_PERCEPCION,
                        lcabeceraWS[i].PORCENTAJE_PERCEPCION,
                        decimal.Parse(lcabeceraWS[i].TIPO_CAMBIO),
                        lcabeceraWS[i].TXT_CONDICION_PAGO,
                        lcabeceraWS[i].FLAG_PAGADO,
                        lcabeceraWS[i].OBSERVACIONES,
                        lcabeceraWS[i].FLAG_ENVIO_AUTOMATICO,
                        lcabeceraWS[i].GUIA_TXT_COD_UBIG,
                        lcabeceraWS[i].GUIA_TXT_DMCL_FISC,
                        lcabeceraWS[i].GUIA_TXT_URB,
                        lcabeceraWS[i].GUIA_TXT_PROV,
                        lcabeceraWS[i].GUIA_TXT_DPTO,
                        lcabeceraWS[i].GUIA_TXT_DISTR,
                        lcabeceraWS[i].GUIA_TXT_PAIS,
                        lcabeceraWS[i].GUIA_COD_UBIG_LLEGDA,
                        lcabeceraWS[i].GUIA_TXT_DMCL_FISC_LLEGDA,
                        lcabeceraWS[i].GUIA_TXT_URB_LLEGDA,
                        lcabeceraWS[i].GUIA_TXT_PROV_LLEGDA,
                        lcabeceraWS[i].GUIA_TXT_DPTO_LLEGDA,
                        lcabeceraWS[i].GUIA_TXT_DISTR_LLEGDA,
                        lcabeceraWS[i].GUIA_TXT_PAIS_LLEGDA,
                        lcabeceraWS[i].GUIA_TXT_PLACA_AUTO_TRNSP,
                        lcabeceraWS[i].GUIA_TXT_CERT_AUTO_TRNSP,
                        lcabeceraWS[i].GUIA_TXT_MARCA_AUTO_TRNSP,
                        lcabeceraWS[i].GUIA_TXT_LIC_COND_TRNSP,
                        lcabeceraWS[i].GUIA_TXT_RUC_TRNSP,
                        lcabeceraWS[i].GUIA_TXT_COD_OTR_TRNSP,
                        lcabeceraWS[i].GUIA_TXT_RZN_SCL_TRNSP,
                        lcabeceraWS[i].GUIA_TXT_COD_MOD_TRNSP,
                        decimal.Parse(lcabeceraWS[i].GUIA_MNT_TOTAL_BRUTO),
                        lcabeceraWS[i].GUIA_COD_UNID_MED,
                        lcabeceraWS[i].ORDEN_COMPRA,
                        lcabeceraWS[i].GUIA_REMISION,
                        lcabeceraWS[i].MARCA_EXPOR,
                        lcabeceraWS[i].ORIGEN_EXPOR,
                        lcabeceraWS[i].DESPACHO_EXPOR,
                        lcabeceraWS[i].SOLDTO_EXPOR,
                        lcabeceraWS[i].SHIITO_EXPOR,
                        lcabeceraWS[i].NUMEROCAJAS_EXPOR,
                        decimal.Parse(lcabeceraWS[i].PESOBRUTO_EXPOR),
                        decimal.Parse(lcabeceraWS[i].PESONETO_EXPOR),
                        decimal.Parse(lcabeceraWS[i].VOLUMEN_EXPOR),
                        lcabeceraWS[i].ESTAD_ITEM,
                        lcabeceraWS[i].FLAG_DETRACCION,
                        ref flag_retorno_cab);
                    // Later headers are still attempted after one fails. Only the returned value
                    // records the failure.
                    rpta &= insertada;

                    ClsLog.Debug("Fecha 1" + lcabeceraWS[i].FEC_EMIS);
                    ClsLog.Debug("Fecha 2" + lcabeceraWS[i].FEC_RECP_DOC1);
                    ClsLog.Debug("Intentos" + lcabeceraWS[i].FLAG_NUM_INT);
                    // The logged key is the one the data call just left in flag_retorno_cab.
                    ClsLog.Debug("Fin Paso 3 : Insercion de Cabecera" + i + "-" + flag_retorno_cab);

                    if (insertada)
                    { ClsLog.Debug("Cabecera insertada con exito" + i); }
                    else
                    { ClsLog.Debug("error al insertar cabecera" + i); }

                    // Details are linked to the key returned for this header. The header is only
                    // matched by FK_NUM_CPE_INTERMEDIA, and that same value is then converted to int as the
                    // detail's foreign key.
                    if (flag_retorno_cab != 0)
                    {
                        // The full detail list is scanned again for each header, so matching costs
                        // headers × details comparisons.
                        for (int j = 0; j < ldetallesWS.Count; j++)
                        {
                            // Details with no matching header are silently left out of the load.
                            if (lcabeceraWS[i].FK_NUM_CPE_INTERMEDIA == ldetallesWS[j].FKINTERMEDIA)
                            {
                                // The returned header key is passed in the same position as in the
                                // first method's detail insert. Any conversion error ends the
                                // whole batch through the catch.
                                objdaProcesoMigracion2.ObjInsertar_DetCabecera_Facturador_Portal_DA(
                                    Convert.ToInt32(ldetallesWS[j].NUM_LIN_ITEM),
                                    ldetallesWS[j].COD_UNID_ITEM,
                                    Convert.ToDecimal(ldetallesWS[j].CANT_UNID_ITEM),
                                    Convert.ToDecimal(ldetallesWS[j].VAL_VTA_ITEM),
                                    ldetallesWS[j].COD_TIP_AFECT_IGV_ITEM,
                                    Convert.ToDecimal(ldetallesWS[j].PRC_VTA_UNIT_ITEM),
                                    Convert.ToDecimal(ldetallesWS[j].MNT_DSCTO_ITEM),
                                    Convert.ToDecimal(ldetallesWS[j].MNT_IGV_ITEM),
                                    ldetallesWS[j].TXT_DESCR_ITEM,
                                    ldetallesWS[j].COD_ITEM,
                                    Convert.ToDecimal(ldetallesWS[j].VAL_UNIT_ITEM),
                                    ldetallesWS[j].COD_TIP_SIST_ISC,
                                    Convert.ToDecimal(ldetallesWS[j].MNT_ISC_ITEM),
                                    flag_retorno_cab,
                                    Convert.ToInt32(ldetallesWS[j].FKINTERMEDIA),
                                    ldetallesWS[j].COD_CLIENTE_EMIS,
                                    ldetallesWS[j].PORCENTAJE_ISC,
                                    ldetallesWS[j].DATO_EXTRA_1,
                                    ldetallesWS[j].DATO_EXTRA_2,
                                    Convert.ToDecimal(ldetallesWS[j].IMPORTE_TOTAL_ITEM));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // As in the other method, the exception is logged and false reaches the caller.
                ClsLog.Debug(ex.ToString());
                rpta = false;
            }

            // When there are no headers the result is false, even though nothing failed.
            return rpta;
        }
        /// <summary>
        /// Appends one line to a fixed file under C:\Servicios_PRISATRO\Log. Each call opens and
        /// closes the file, so no handle is kept between calls. The static filename is overwritten
        /// on every call, so reading it only reflects this path after Debug has run at least once.
        /// If the folder does not exist or the file cannot be opened, AppendText throws to the
        /// caller.
        /// </summary>
        public static void Debug(string text)
        {
            // Path.Combine adds no extra separator because the folder part already ends in a
            // backslash. AppendText creates the file if it is missing, but it does not create the
            // folder.
            filename = System.IO.Path.Combine(@"C:\Servicios_PRISATRO\Log\", "WEBSERVICE_AMAZON.log");

            bool activo = false;
            activo = Convert.ToBoolean(true);
            if (activo)
            {
                // The line prefix has the form yyyyMMdd-HH:mm:ss fff, from one clock read.
                // Example: a call at 14:05:09.123 gives a prefix ending in -14:05:09 123.
                string currentDate = DateTime.Now.ToString("yyyyMMdd-HH:mm:ss fff");
                // The using block disposes the writer, which flushes the line and releases the
                // file before the method returns.
                using (System.IO.StreamWriter w = System.IO.File.AppendText(filename))
                {
                    // A pipe separates the timestamp from the text. If the text itself contains
                    // line breaks, it spans several lines in the file, and only the first of them
                    // carries the prefix.
                    w.WriteLine(currentDate + "|" + text);
                }
            }

        }
        /// <summary>
        /// All three lists are handed to the data layer in a single call, and the order and linking
        /// of headers, details and instalments are left entirely to it. Any exception is logged
        /// and returned as false.
        /// </summary>
        public bool Obj_Insertar_Cabecera_Intermedia_PortalBL(List<WS_FAC_CABECERA_INTER_BE> lcabeceraWS, List<WS_FAC_DET_CABECERA_INTER_BE> ldetallesWS, List<WS_FAC_CREDITO_CUOTA_INTER_BE> lcreditoWS)
        {
            bool rpta = false;
            cls_Proceso_CargaWS_DA objdaProceso = new cls_Proceso_CargaWS_DA();

            try
            {
                // The data layer's boolean is returned unchanged. This layer adds no count check,
                // so an empty list is judged entirely by the data layer.
                rpta =
                objdaProceso.ObjInsertarCabecera_Intermedia_Portal_DA(lcabeceraWS, ldetallesWS, lcreditoWS);
            }
            catch (Exception ex)
            {
                // This failure is logged through ClsLog only. Nothing is written to this class's
                // own log file.
                ClsLog.Debug(ex.ToString());
                rpta = false;
            }

            return rpta;
        }

        /// <summary>
        /// Passes headers, details, instalments and advance payments to the data layer in one call
        /// and returns its boolean. Unlike the looping methods, it does no parsing or matching
        /// here, so bad numeric text or links between lists are whatever the data layer makes of
        /// them. An exception is logged through ClsLog and returned as false.
        /// </summary>
        public bool Obj_InsertarCabecera_Facturador_PortalBL(List<FAC_CABECERA_INTER> lcabeceraWS, List<FAC_DET_CABECERA_INTER> ldetallesWS, List<FAC_CREDITO_CUOTA_INTER> lcreditoWS, List<FAC_ANTICIPO_INTER> lanticipo)
        {
            bool rpta = false;
            Cls_Proceso_Carga_BL objdaProceso = new Cls_Proceso_Carga_BL();
            cls_Proceso_CargaWS_DA objdaProceso2 = new cls_Proceso_CargaWS_DA();
            try
            {
                // All four lists go to the data layer together, so any ordering of inserts across
                // them is decided there.
                rpta =
                objdaProceso2.ObjInsertarCabeceraDetalle_Facturador_Portal_DA(lcabeceraWS, ldetallesWS, lcreditoWS, lanticipo);
            }
            catch (Exception ex)
            {
                ClsLog.Debug(ex.ToString());
                rpta = false;
            }

            return rpta;
        }

        /// <summary>
        /// The instalment and advance lists are optional. If a caller leaves them out, they are
        /// forwarded to the data layer as null, with no substitution of empty lists here.
        /// </summary>
        public bool Obj_Insertar_Cabecera_Intermedia_Portal_UBL_2_1_BL(List<WS_FAC_CABECERA_INTER_BE> lcabeceraWS, List<WS_FAC_DET_CABECERA_INTER_BE> ldetallesWS, List<WS_FAC_CREDITO_CUOTA_INTER_BE> lcreditocuotaWS = null, List<WS_FAC_ANTICIPO_INTER_BE> lAnticipoWS = null)
        {
            bool rpta = false;
            cls_Proceso_CargaWS_DA objdaProceso = new cls_Proceso_CargaWS_DA();

            try
            {
                // Any exception from this call, including one caused by a null list, lands in the
                // catch below.
                rpta =
                    objdaProceso.ObjInsertarCabecera_Intermedia_Portal_UBL_2_1_DA(lcabeceraWS, ldetallesWS, lcreditocuotaWS,lAnticipoWS);
            }
            catch (Exception ex)
            {
                // The result is set to false before anything is logged. If logging then throws,
                // the exception escapes the method instead of false being returned.
                rpta = false;
                ClsLog.Debug("proceso de carga fallo por = " + ex.ToString());
                // The unqualified Debug call resolves to this class's static method, so the
                // failure is also written to the fixed log file. If that folder is missing,
                // AppendText throws from inside this catch, and the exception propagates to the
                // caller.
                Debug("No entro a el ObjInsertarCabecera_Intermedia_Portal_UBL_2_1_DA" + ex.ToString());                
            }

            // Success is reported only when the data layer itself returns true.
            return rpta;
        }
    }
}
