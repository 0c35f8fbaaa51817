/*
 * Reads issuer data and writes SUNAT response state back onto document headers, calling
 * Cls_Resp_Sunat_FacturadorWeb_DA for both. The two update methods walk a list of headers and turn
 * each header's fields into strings or nulls. They then pass each header to a fresh data-access
 * object, so every header is its own write. Dates become "yyyy-MM-dd HH:mm:ss" text before they
 * reach the data layer. Every method catches all exceptions and reports them only as a false
 * result, so callers get no error detail.
 */
using System;
using System.Collections.Generic;
using GARTALIO_BE;
using GARTALIO_DA;
using System.Data;

namespace TALLETIA
{
    public class Cls_Resp_Sunat_FacturadorWeb_BL
    {
        /// <summary>
        /// Fills oData through the data layer and returns that call's result; any exception it
        /// throws becomes false.
        /// </summary>
        public static Boolean ConsultaEmisor_BL(ref DataTable oData)
        {
            Boolean flat = false;
            Cls_Resp_Sunat_FacturadorWeb_DA oBE = new Cls_Resp_Sunat_FacturadorWeb_DA();
            try
            {
                flat = oBE.ConsultaEmisor_DA(ref oData);
            }
            catch (Exception ex)
            {
                flat = false;
            }
            return flat;
        }

        //ObjUpdateEstado_SUNAT_FACTURADOR_WEB
        public static Boolean ObjUpdateEstado_SUNAT_FACTURADOR_WEB_BL(IList<FAC_CABECERA> listacab)
        {
            // Returns true only when every header's update succeeded. An empty list writes
            // nothing and returns false.
            Boolean flat = false;
            try
            {
                // Only a non-empty list starts the flag at true, and the &= below can only clear
                // it, never set it again.
                flat = listacab.Count > 0;
                for (int iCont = 0; iCont < listacab.Count; iCont++)
                {
                    string txt_serie = listacab[iCont].TXT_SERIE.ToString();
                    string txt_correlativo = listacab[iCont].TXT_CORRELATIVO.ToString();
                    string tip_pos_emision = listacab[iCont].COD_TIP_ESCENARIO.ToString();
                    string cod_tipo_cpe = listacab[iCont].COD_TIP_CPE.ToString();

                    string sFechaEnvioSUNAT = null;
                    // Null and a value whose text is empty both become null. Anything else goes
                    // through Convert.ToDateTime and is rewritten on a 24-hour clock, so a time of
                    // 2:07:09 PM is sent as 14:07:09. A value Convert.ToDateTime cannot read
                    // throws, which ends the loop with false; headers already written stay
                    // written.
                    if (listacab[iCont].FEC_ENV_SUNAT == null || listacab[iCont].FEC_ENV_SUNAT.ToString() == "")
                        sFechaEnvioSUNAT = null;
                    else
                        sFechaEnvioSUNAT = Convert.ToDateTime(listacab[iCont].FEC_ENV_SUNAT).ToString("yyyy-MM-dd HH:mm:ss");

                    string sTicketID = null;
                    // Unlike the date fields, the ticket and the code and flag fields below are
                    // only checked for null, so an empty value is passed on as an empty string
                    // rather than as null.
                    if (listacab[iCont].TICKET_ID_RECEP_SUNAT == null)
                        sTicketID = null;
                    else
                        sTicketID = listacab[iCont].TICKET_ID_RECEP_SUNAT.ToString();

                    string sFecRecepSUNAT = null;
                    if (listacab[iCont].FEC_RECEP_DOC_SUNAT == null || listacab[iCont].FEC_RECEP_DOC_SUNAT.ToString() == "")
                        sFecRecepSUNAT = null;
                    else
                        sFecRecepSUNAT = Convert.ToDateTime(listacab[iCont].FEC_RECEP_DOC_SUNAT).ToString("yyyy-MM-dd HH:mm:ss");

                    string sFecGeneDOCSUNAT = null;
                    if (listacab[iCont].FEC_GENE_DOC_SUNAT == null || listacab[iCont].FEC_GENE_DOC_SUNAT.ToString() == "")
                        sFecGeneDOCSUNAT = null;
                    else
                        sFecGeneDOCSUNAT = Convert.ToDateTime(listacab[iCont].FEC_GENE_DOC_SUNAT).ToString("yyyy-MM-dd HH:mm:ss");
                    
                    string sCodRptaEnvSUNAT = null;
                    if (listacab[iCont].COD_RPTA_ENV_SUNAT == null)
                        sCodRptaEnvSUNAT = null;
                    else
                        sCodRptaEnvSUNAT = listacab[iCont].COD_RPTA_ENV_SUNAT.ToString();

                    string sCodEstdSUNAT = null;
                    if (listacab[iCont].COD_ESTD_SUNAT == null)
                        sCodEstdSUNAT = null;
                    else
                        sCodEstdSUNAT = listacab[iCont].COD_ESTD_SUNAT.ToString();

                    string sEstProceso = null;
                    if (listacab[iCont].EST_PROCESO == null)
                        sEstProceso = null;
                    else
                        sEstProceso = listacab[iCont].EST_PROCESO.ToString();

                    string sFlagCorreo = null;
                    if (listacab[iCont].FLAG_CORREO == null)
                        sFlagCorreo = null;
                    else
                        sFlagCorreo = listacab[iCont].FLAG_CORREO.ToString();

                    string sFlagNumInt = null;
                    if (listacab[iCont].FLAG_NUM_INT == null)
                        sFlagNumInt = null;
                    else
                        sFlagNumInt = listacab[iCont].FLAG_NUM_INT.ToString();

                    string strTipoDocIden = listacab[iCont].COD_IDEN_CB.ToString();

                    string sFecRecepDOC2 = null;
                    if (listacab[iCont].FEC_RECP_DOC2 == null || listacab[iCont].FEC_RECP_DOC2.ToString() == "")
                        sFecRecepDOC2 = null;
                    else
                        sFecRecepDOC2 = Convert.ToDateTime(listacab[iCont].FEC_RECP_DOC2).ToString("yyyy-MM-dd HH:mm:ss");

                    // COD_CLIENTE_EMIS, COD_TIP_CPE and FK_NUM_CPE_INTERMEDIA are converted
                    // without a null check, so a null in any of them throws and ends the whole
                    // batch with false.
                    string sCodCliente = listacab[iCont].COD_CLIENTE_EMIS.ToString();

                    string sTxt_Resp = null;
                    // The response text follows the date rule: null and empty text both become
                    // null.
                    if (listacab[iCont].TXT_RESP == null || listacab[iCont].TXT_RESP.ToString() == "")
                        sTxt_Resp = null;
                    else
                        sTxt_Resp = listacab[iCont].TXT_RESP.ToString();

                    string num_cpe_intermedia = listacab[iCont].FK_NUM_CPE_INTERMEDIA.ToString();

                    // The bool &= does not short-circuit, so the update still runs for every later
                    // header after one has failed, and only the returned flag records the failure.
                    // Argument order must match the data-layer signature: CPE type first,
                    // intermediate CPE number last.
                    flat &= new Cls_Resp_Sunat_FacturadorWeb_DA().ObjActualizarEstado_RespSunatFacturadorWeb_DA(cod_tipo_cpe, sFechaEnvioSUNAT, sTicketID, sFecRecepSUNAT, sFecGeneDOCSUNAT, sCodRptaEnvSUNAT,
                                                                                                    sCodEstdSUNAT, sEstProceso, sFlagCorreo, sFlagNumInt, sFecRecepDOC2, sCodCliente, sTxt_Resp, num_cpe_intermedia);
                }
            }
            catch (Exception ex)
            {
                // Nothing is rolled back here; each header before the exception was already
                // written by its own data-layer call.
                flat = false;
            }

            return flat;
        }

        //ObjUpdateEstado_SUNAT_FACTURADOR_WEB Retencion
        public Boolean ObjUpdateEstadoRetencion_SUNAT_FACTURADOR_WEB_BL(List<FAC_CABECERA_RET_BE> listacab)
        {
            Boolean flat = false;

            try
            {
                flat = listacab.Count > 0;
                for (int iCont = 0; iCont < listacab.Count; iCont++)
                {
                    string cod_tipo_cpe = listacab[iCont].COD_TIP_CPE.ToString();
                    string sFechaEnvioSUNAT = null;
                    // Same date rule as the sales headers: null or empty text becomes null, and
                    // other values are sent as yyyy-MM-dd HH:mm:ss.
                    if (listacab[iCont].FECHA_ENVIO_SUNAT == null || listacab[iCont].FECHA_ENVIO_SUNAT.ToString() == "")
                        sFechaEnvioSUNAT = null;
                    else
                        sFechaEnvioSUNAT = Convert.ToDateTime(listacab[iCont].FECHA_ENVIO_SUNAT).ToString("yyyy-MM-dd HH:mm:ss");

                    string sTicketID = null;
                    if (listacab[iCont].TICKET_ID_RECEP_SUNAT == null)
                        sTicketID = null;
                    else
                        sTicketID = listacab[iCont].TICKET_ID_RECEP_SUNAT.ToString();

                    string sFecRecepSUNAT = null;
                    if (listacab[iCont].FEC_RECEP_DOC_SUNAT == null || listacab[iCont].FEC_RECEP_DOC_SUNAT.ToString() == "")
                        sFecRecepSUNAT = null;
                    else
                        sFecRecepSUNAT = Convert.ToDateTime(listacab[iCont].FEC_RECEP_DOC_SUNAT).ToString("yyyy-MM-dd HH:mm:ss");


                    string sFecGeneDOCSUNAT = null;
                    if (listacab[iCont].FEC_GENE_DOC_SUNAT == null || listacab[iCont].FEC_GENE_DOC_SUNAT.ToString() == "")
                        sFecGeneDOCSUNAT = null;
                    else
                        sFecGeneDOCSUNAT = Convert.ToDateTime(listacab[iCont].FEC_GENE_DOC_SUNAT).ToString("yyyy-MM-dd HH:mm:ss");

                    string sCodRptaEnvSUNAT = null;
                    if (listacab[iCont].COD_RPTA_ENV_SUNAT == null)
                        sCodRptaEnvSUNAT = null;
                    else
                        sCodRptaEnvSUNAT = listacab[iCont].COD_RPTA_ENV_SUNAT.ToString();

                    string sCodEstdSUNAT = null;
                    if (listacab[iCont].COD_ESTD_SUNAT == null)
                        sCodEstdSUNAT = null;
                    else
                        sCodEstdSUNAT = listacab[iCont].COD_ESTD_SUNAT.ToString();

                    string sEstProceso = null;
                    if (listacab[iCont].EST_PROCESO == null)
                        sEstProceso = null;
                    else
                        sEstProceso = listacab[iCont].EST_PROCESO.ToString();

                    // The mail flag is not read from the retention header; a fixed empty string
                    // fills its argument slot.
                    string sFlagCorreo = "";
                    string sFlagNumInt = null;
                    if (listacab[iCont].FLAG_NUM_INT == null)
                        sFlagNumInt = null;
                    else
                        sFlagNumInt = listacab[iCont].FLAG_NUM_INT.ToString();

                    string sFecRecepDOC2 = null;
                    if (listacab[iCont].FEC_RECP_DOC2 == null || listacab[iCont].FEC_RECP_DOC2.ToString() == "")
                        sFecRecepDOC2 = null;
                    else
                        sFecRecepDOC2 = Convert.ToDateTime(listacab[iCont].FEC_RECP_DOC2).ToString("yyyy-MM-dd HH:mm:ss");

                    string sCodCliente = listacab[iCont].COD_CLIENTE_EMIS.ToString();

                    string sTxt_Resp = null;
                    if (listacab[iCont].TXT_RESP == null || listacab[iCont].TXT_RESP.ToString() == "")
                        sTxt_Resp = null;
                    else
                        sTxt_Resp = listacab[iCont].TXT_RESP.ToString();

                    string num_cpe_intermedia = listacab[iCont].FK_NUM_CPE_INTERMEDIA.ToString();
                    // As above, &= keeps calling the data layer for each remaining header after a
                    // failure, and every header gets its own data-access object.
                    flat &= new Cls_Resp_Sunat_FacturadorWeb_DA().ObjActualizarEstado_RespSunatFacturadorWebRetencion_DA(cod_tipo_cpe, sFechaEnvioSUNAT, sTicketID, sFecRecepSUNAT, sFecGeneDOCSUNAT, sCodRptaEnvSUNAT,
                                                                                                    sCodEstdSUNAT, sEstProceso, sFlagCorreo, sFlagNumInt, sFecRecepDOC2, sCodCliente, sTxt_Resp, num_cpe_intermedia);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a null key field or an unreadable date, leaves earlier
                // headers written and returns false.
                flat = false;
            }

            return flat;
        }
    }
}
