/*
 * Turns rows from ClsCpe_Cabecera_DA queries into the entity objects used for document headers,
 * line items, credit installments, advances, retentions, summaries, retention documents, remission
 * guides, PDF data and voiding lists. Each public method runs one query and copies columns into
 * fields, often as a raw string plus a "…2" copy formatted with N2, N3 or N4. Each method reports
 * success as a bool and turns any caught failure into false rather than letting it propagate.
 * Results go into objects or collections the caller passes in. ObtenerCpe_RetencionesBL reads
 * COD_MND and TIPO_CAMBIO that ObtenerCpe_CabeceraBL sets, and the voiding header list feeds
 * ObtenerCpe_Detalle_ComunicacionBajaBL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARTALIO_BE;
using System.Data;
using GARTALIO_DA;
using GARTALIO_UTIL;
using System.Configuration;
using System.Globalization;

namespace TALLETIA
{
        /// <summary>
        /// Holds one shared query object for the first five query methods. The later methods create
        /// their own ClsCpe_Cabecera_DA on each call, so the class keeps no other state between
        /// calls.
        /// </summary>
        public class ClsCpe_Cabecera_BL
        {
        /// <summary>
        /// Created once in the constructor and reused by ObtenerCpe_CabeceraBL,
        /// ObtenerCpe_DetCabeceraBL, ObtenerCpe_Credito_CuotaBL, ObtenerCpe_AnticiposBL and
        /// ObtenerCpe_RetencionesBL. The DataTables it fills are local to each call, so calls do
        /// not share row data.
        /// </summary>
        private ClsCpe_Cabecera_DA _dataRegistro;

        /// <summary>
        /// The only setup is creating the query object used through _dataRegistro.
        /// </summary>
        public ClsCpe_Cabecera_BL()
            {
            _dataRegistro = new ClsCpe_Cabecera_DA();
            }
        /// <summary>
        /// Shared log4net logger. Only the first five query methods write to it.
        /// ObtenerCpe_Cabecera_ResumenBol_BL logs through ClsLog.Debug instead, and the remaining
        /// methods drop their exceptions without logging.
        /// </summary>
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(ClsCpe_Cabecera_BL));
        /// <summary>
        /// Fills pCabecera from the first header row for document pnumcpe, with one branch for
        /// TipoCpe "01"/"03" and another for "07"/"08". Any other type runs neither branch, makes
        /// no query and returns false without logging. Every exception is logged and turned into
        /// false, whether from a false query result, an empty table, a DBNull passed to
        /// Convert.ToDecimal or an unparseable date. Fields assigned before the failure stay on
        /// pCabecera, so a false result can leave a half-filled header.
        /// </summary>
        public bool ObtenerCpe_CabeceraBL(ref FAC_CABECERA pCabecera, string TipoCpe, string pnumcpe)
            {
            bool valor = false;
            // Filled by the query. Only its first row is read, so any extra rows are ignored.
            DataTable dt = new DataTable();
            try
                {
                // Invoice-type branch. Besides copying columns, it maps the payment method, adds
                // any advance into the sales sum and recomputes MNT_TOT3. It also translates the
                // operation code through app settings and derives the advance document code.
                if (TipoCpe == "01" || TipoCpe == "03" )
                    {
                    valor = _dataRegistro.ObtenerCabeceraDA(ref dt, TipoCpe, pnumcpe);
                    if (!valor)
                        {
                        // Thrown only to reach the catch at the end, which logs it and returns
                        // false. Callers see the bool, never this exception.
                        throw new InvalidOperationException("Fallo al obtener Cabecera");

                        }
                    else
                       {
                        // Throws IndexOutOfRangeException when the query succeeds but returns no
                        // rows. That also ends in the catch and a false result.
                        DataRow dr = dt.Rows[0];

                        // Payment method: a null, empty or "1" COD_TIP_FRMPGO becomes TIP_PAGO "1"
                        // with a credit total of "0.00". Any other value becomes "2" and takes
                        // MNTO_CRDT_TTAL as stored, so a stored code of "3" is also written out as
                        // "2".
                        if (dr["COD_TIP_FRMPGO"] is DBNull || dr["COD_TIP_FRMPGO"].ToString() == "" || dr["COD_TIP_FRMPGO"].ToString() == "1")
                            {
                            pCabecera.TIP_PAGO = "1";
                            pCabecera.MONTO_CRDT_TTAL = "0.00";
                            }
                        else
                            {
                            pCabecera.TIP_PAGO = "2";
                            pCabecera.MONTO_CRDT_TTAL = dr["MNTO_CRDT_TTAL"].ToString();

                        }

                        // These decimals exist only to build the N2-formatted "…2" fields.
                        // Convert.ToDecimal throws on DBNull, so a null in any of these columns
                        // fails the whole header, unlike MNT_TOT_ICBPER further down, which has a
                        // default.
                        decimal var_MNT_TOT_GRAVADAS = Convert.ToDecimal(dr["MNT_TOT_GRAVADAS"]);

                        decimal var_MNT_TOT_INAFECTAS = Convert.ToDecimal(dr["MNT_TOT_INAFECTAS"]);

                        decimal var_MNT_TOT_EXONERADAS = Convert.ToDecimal(dr["MNT_TOT_EXONERADAS"]);

                        decimal var_MNT_TOT_GRATUITAS = Convert.ToDecimal(dr["MNT_TOT_GRATUITAS"]);

                        decimal var_MNT_TOT_DESC_GLOBAL = Convert.ToDecimal(dr["MNT_TOT_DESC_GLOBAL"]);

                        // PORCENTAJE_DSCTO is the one amount here allowed to be null.
                        // DBNull.ToString() is the empty string, so null or empty reads as "0". It
                        // ends up as "0" in the raw field and "0.00" in the N2 copy.
                        decimal var_PORCENTAJE_DSCTO = Convert.ToDecimal(dr["PORCENTAJE_DSCTO"].ToString() == "" ? "0" : dr["PORCENTAJE_DSCTO"]);

                        decimal var_MNT_TOT_IGV = Convert.ToDecimal(dr["MNT_TOT_IGV"]);

                        decimal var_MNT_TOT = Convert.ToDecimal(dr["MNT_TOT"]);

                        decimal var_MNT_OTROS_CARGOS = Convert.ToDecimal(dr["MNT_OTROS_CARGOS"]);


                        // Exchange rate is copied as text. ObtenerCpe_RetencionesBL later converts
                        // it with Convert.ToDecimal in the current culture, so that call depends
                        // on the stored text being a decimal in that culture.
                        pCabecera.TIPO_CAMBIO = dr["TIPO_CAMBIO"].ToString();
                        pCabecera.NUM_CPE = dr["NUM_CPE"].ToString();
                        pCabecera.COD_MND = dr["COD_MND"].ToString();
                        pCabecera.TXT_PLACA = dr["TXT_PLACA"].ToString();
                        pCabecera.SUMATORIA_VAL_VENTA = dr["SUMATORIA_VAL_VENTA"].ToString();
                        // An advance counts as present when its text is neither empty (which is
                        // how null prints) nor "0.00". In that case the sales sum becomes advance
                        // plus SUMATORIA_VAL_VENTA, rounded to two places with the default to-even
                        // rule: 100.00 + 250.50 gives "350.50". The same test guards the MNT_TOT3
                        // recalculation further down, which reads this adjusted sum.
                        if (dr["MNT_ANTICIPO"] != null && dr["MNT_ANTICIPO"].ToString() != "" && dr["MNT_ANTICIPO"].ToString() != "0.00")
                        {
                            // Both values are converted in the current culture; a non-numeric
                            // advance throws here and fails the header.
                            var mntAnticipo = Convert.ToDecimal(dr["MNT_ANTICIPO"]);
                            var sumatoriaValorVenta = Convert.ToDecimal(dr["SUMATORIA_VAL_VENTA"]);
                            pCabecera.SUMATORIA_VAL_VENTA = Math.Round((mntAnticipo + sumatoriaValorVenta), 2).ToString();
                        }
                        // Each amount gets a raw copy from the column text and an N2 copy from the
                        // decimal read above. N2 uses the current culture, so 1234.5 prints as
                        // "1,234.50" under en-US, while the raw copy keeps the database form.
                        pCabecera.MNT_TOT_GRAVADAS = dr["MNT_TOT_GRAVADAS"].ToString();
                        pCabecera.MNT_TOT_GRAVADAS2 = String.Format("{0:N2}", var_MNT_TOT_GRAVADAS);
                        pCabecera.TXT_VERS_UBL = dr["TXT_VERS_UBL"].ToString();
                        pCabecera.TXT_VERS_ESTRUCT_UBL = dr["TXT_VERS_ESTRUCT_UBL"].ToString();
                        pCabecera.TXT_SERIE = dr["TXT_SERIE"].ToString();
                        pCabecera.TXT_CORRELATIVO = dr["TXT_CORRELATIVO"].ToString();
                        pCabecera.COD_TIP_ESCENARIO = dr["COD_TIP_ESCENARIO"].ToString();

                        // The date goes through ToString and Convert.ToDateTime in the current
                        // culture and comes out as yyyy-MM-dd, dropping the time. A null FEC_EMIS
                        // prints as the empty string, which does not parse and fails the header.
                        pCabecera.FEC_EMIS = Convert.ToDateTime(dr["FEC_EMIS"].ToString()).ToString("yyyy-MM-dd");
                        // Emission time has three cases. A null HORA_EMIS falls back to the time
                        // part of FEC_EMIS as HH:mm:ss, a non-null empty value becomes "00:00:00",
                        // and anything else is kept as stored.
                        if (dr["HORA_EMIS"] is DBNull)
                            { pCabecera.HORA_EMIS = Convert.ToDateTime(dr["FEC_EMIS"]).ToString("HH:mm:ss"); }
                        else { pCabecera.HORA_EMIS = dr["HORA_EMIS"].ToString();
                            if(dr["HORA_EMIS"].ToString() == "")
                                {
                                pCabecera.HORA_EMIS = "00:00:00";
                                }
                        }
                        // A null due date stays empty, because DBNull prints as the empty string.
                        // Only a present value is parsed and reformatted to yyyy-MM-dd.
                        if (dr["FEC_VENCI"] is DBNull)
                            { pCabecera.FEC_VENCI = dr["FEC_VENCI"].ToString(); }
                        else
                            { pCabecera.FEC_VENCI = Convert.ToDateTime(dr["FEC_VENCI"].ToString()).ToString("yyyy-MM-dd"); }

                        pCabecera.COD_TIP_CPE = dr["COD_TIP_CPE"].ToString();
                        pCabecera.COD_CLIENTE_EMIS = dr["COD_CLIENTE_EMIS"].ToString();
                        pCabecera.COD_LOC_EMIS = dr["COD_LOC_EMIS"].ToString();
                        pCabecera.TXT_RESP = dr["TXT_RESP"].ToString();
                        pCabecera.NUM_RUC_EMIS = dr["NUM_RUC_EMIS"].ToString();
                        pCabecera.NOM_RZN_SOC_EMIS = dr["NOM_RZN_SOC_EMIS"].ToString();
                        pCabecera.COD_TIP_NIF_EMIS = dr["COD_TIP_NIF_EMIS"].ToString();
                        // NOM_COMER_EMIS is filled from the NOM_RZN_SOC_EMIS column, so in this
                        // method both fields carry the same text.
                        pCabecera.NOM_COMER_EMIS = dr["NOM_RZN_SOC_EMIS"].ToString();
                        pCabecera.COD_UBI_EMIS = dr["COD_UBI_EMIS"].ToString();
                        pCabecera.TXT_DMCL_FISC_EMIS = dr["TXT_DMCL_FISC_EMIS"].ToString();
                        pCabecera.TXT_PROV_EMIS = dr["TXT_PROV_EMIS"].ToString();
                        pCabecera.TXT_DPTO_EMIS = dr["TXT_DPTO_EMIS"].ToString();
                        pCabecera.TXT_DISTR_EMIS = dr["TXT_DISTR_EMIS"].ToString();
                        pCabecera.TXT_URB_EMIS = dr["TXT_URB_EMIS"].ToString();
                        pCabecera.TXT_RESOLUCION = dr["TXT_RESOLUCION_SUNAT"].ToString();
                        // The recipient identifier is trimmed, so surrounding spaces in the stored
                        // value are dropped. The PDF header method copies it untrimmed.
                        pCabecera.NUM_IDEN_RECP = dr["NUM_IDEN_RECP"].ToString().Trim();
                        pCabecera.COD_TIP_NIF_RECP = dr["COD_TIP_NIF_RECP"].ToString();
                        pCabecera.NOM_RZN_SOC_RECP = dr["NOM_RZN_SOC_RECP"].ToString();
                        pCabecera.MNT_TOT_TRIB_IGV = dr["MNT_TOT_IGV"].ToString();
                        pCabecera.MNT_TOT_TRIB_IGV2 = String.Format("{0:N2}", var_MNT_TOT_IGV);
                        pCabecera.MNT_TOT_TRIB_ISC = dr["MNT_TOT_IGV_ISC"].ToString();
                        // A null MNT_TOT_ICBPER defaults to 0.00M, which prints as "0.00" because
                        // decimal keeps its scale. A present value is printed as stored.
                        pCabecera.MNT_TOT_ICBPER = (dr["MNT_TOT_ICBPER"] is DBNull ? 0.00M : dr["MNT_TOT_ICBPER"]).ToString();
                        pCabecera.MNT_TOT = dr["MNT_TOT"].ToString();
                        pCabecera.MNT_TOT2 = String.Format("{0:N2}", var_MNT_TOT);
                        // MNT_TOT3 is gravadas plus IGV, parsed back from the strings just set
                        // with decimal.Parse in the current culture: "100.00" and "18.00" give
                        // 118.00. It is overwritten just below when an advance exists.
                        pCabecera.MNT_TOT3 = (decimal.Parse(pCabecera.MNT_TOT_GRAVADAS) + decimal.Parse(pCabecera.MNT_TOT_TRIB_IGV)).ToString();
                        if (dr["MNT_ANTICIPO"] != null && dr["MNT_ANTICIPO"].ToString() != "" && dr["MNT_ANTICIPO"].ToString() != "0.00")
                        {
                            // With an advance, MNT_TOT3 is rebuilt from the adjusted sales sum.
                            // The tax is 18% of that sum, or zero when MNT_TOT_EXONERADAS or
                            // MNT_TOT_INAFECTAS is positive; it is added to the sum and rounded to
                            // two places. For a sum of 350.50 the tax is 63.09 and MNT_TOT3 is
                            // "413.59"; with an exonerated total of 5.00 it stays "350.50".
                            decimal var_MNT_TOT_TRIB_IGV = Convert.ToDecimal(pCabecera.SUMATORIA_VAL_VENTA) * (decimal)0.18;
                            if (var_MNT_TOT_EXONERADAS > (decimal)0.00 || var_MNT_TOT_INAFECTAS > (decimal)0.00)
                            {
                                var_MNT_TOT_TRIB_IGV = 0.00M;
                            }

                            var mnt_TOT3 = var_MNT_TOT_TRIB_IGV + Convert.ToDecimal(pCabecera.SUMATORIA_VAL_VENTA);
                            pCabecera.MNT_TOT3 = Math.Round(mnt_TOT3, 2).ToString();
                        }

                        // Perception fields are copied as text. MNT_TOT_IMP_PERCEPCION is read
                        // from column MNT_TOT_BASE_IMPONIBLE, and TIPO_PERCEPCION is set only in
                        // this branch.
                        pCabecera.MNT_TOT_IMP_PERCEPCION = dr["MNT_TOT_BASE_IMPONIBLE"].ToString();
                        pCabecera.TIPO_PERCEPCION = dr["TIPO_PERCEPCION"].ToString();
                        pCabecera.PORCENTAJE_PERCEPCION = dr["PORCENTAJE_PERCEPCION"].ToString();
                        pCabecera.MNT_TOT_PERCEPCION = dr["MNT_TOT_PERCEPCION"].ToString();
                        pCabecera.MNT_TOT_MAS_PERCEPCION = dr["MNT_TOT_MAS_PERCEPCION"].ToString();
                        // The total in words is built twice: by enletras from the MNT_TOT string
                        // and by ConvertAmount from its decimal. If TryParse fails, the decimal
                        // stays 0.00M, so ConvertAmount receives zero instead of the call
                        // throwing.
                        pCabecera.TXT_TOTAL_EN_LETRAS = ConveterNumberText.enletras(pCabecera.MNT_TOT);
                        decimal Result_TXT_TOTAL_EN_LETRAS = 0.00M;
                        Decimal.TryParse(pCabecera.MNT_TOT, out Result_TXT_TOTAL_EN_LETRAS);
                        pCabecera.TXT_TOTAL_EN_LETRAS2 = ConveterNumberText.ConvertAmount(Result_TXT_TOTAL_EN_LETRAS);
                        pCabecera.COD_OPERACION = dr["COD_OPERACION"].ToString();
                       
                            // Operation-code translation: app settings tipoperacion20_cod and
                            // tipoperacion20_value are semicolon lists read in parallel, and the
                            // first code equal to COD_OPERACION is replaced by the value at the
                            // same index. With "A;B" and "X;Y", a code of "B" becomes "Y", and a
                            // code in neither list stays as read. If either key is missing, or the
                            // value list is shorter than the match index, the code throws; the
                            // empty catch then keeps the original code.
                            try
                            {
                                var tipoperacion_cod = ConfigurationManager.AppSettings["tipoperacion20_cod"].Split(';');
                                var tipoperacion_value = ConfigurationManager.AppSettings["tipoperacion20_value"].Split(';');
                                for (int i = 0; i < tipoperacion_cod.Length; i++)
                                    {
                                    if (pCabecera.COD_OPERACION == tipoperacion_cod[i])
                                        {
                                        pCabecera.COD_OPERACION = tipoperacion_value[i];
                                        break;
                                        }
                                    }
                            }
                            catch
                            {

                            }
                            // These assignments sit outside the settings try, so a failed
                            // translation never skips them.
                            pCabecera.MNT_TOT_INAFECTAS = dr["MNT_TOT_INAFECTAS"].ToString();
                            pCabecera.MNT_TOT_INAFECTAS2 = String.Format("{0:N2}", var_MNT_TOT_INAFECTAS);
                            pCabecera.MNT_TOT_EXONERADAS = dr["MNT_TOT_EXONERADAS"].ToString();
                            pCabecera.MNT_TOT_EXONERADAS2 = String.Format("{0:N2}", var_MNT_TOT_EXONERADAS);
                            pCabecera.MNT_TOT_GRATUITAS = dr["MNT_TOT_GRATUITAS"].ToString();
                            pCabecera.MNT_TOT_GRATUITAS2 = String.Format("{0:N2}", var_MNT_TOT_GRATUITAS);
                            pCabecera.MNT_TOT_DESC_GLOBAL = dr["MNT_TOT_DESC_GLOBAL"].ToString();
                            pCabecera.MNT_TOT_DESC_GLOBAL2 = String.Format("{0:N2}", var_MNT_TOT_DESC_GLOBAL);
                            // The discount percentage is written from the decimal, not the column,
                            // so a null reads as "0" and the N2 copy as "0.00".
                            pCabecera.PORCENTAJE_DSCTO = var_PORCENTAJE_DSCTO.ToString();
                            pCabecera.PORCENTAJE_DSCTO2 = String.Format("{0:N2}", var_PORCENTAJE_DSCTO);
                            pCabecera.MNT_OTROS_CARGOS = dr["MNT_OTROS_CARGOS"].ToString();
                            pCabecera.MNT_OTROS_CARGOS2 =String.Format("{0:N2}", var_MNT_OTROS_CARGOS);
                            pCabecera.TXT_DMCL_FISC_RECEP = dr["TXT_DMCL_FISC_RECEP"].ToString();
                            pCabecera.TXT_SUSTENTO = dr["TXT_SUSTENTO"].ToString();


                        // Guide fields are copied as text. GUIA_TXT_DMCL_FISC also carries the
                        // advance reference list that is parsed further down when the scenario
                        // code is "02".
                        pCabecera.GUIA_TXT_COD_UBIG = dr["GUIA_TXT_COD_UBIG"].ToString();
                        pCabecera.GUIA_TXT_DMCL_FISC = dr["GUIA_TXT_DMCL_FISC"].ToString();
                        pCabecera.GUIA_TXT_URB = dr["GUIA_TXT_URB"].ToString();
                        pCabecera.GUIA_TXT_PROV = dr["GUIA_TXT_PROV"].ToString();
                        pCabecera.GUIA_TXT_DPTO = dr["GUIA_TXT_DPTO"].ToString();
                        pCabecera.GUIA_TXT_DISTR = dr["GUIA_TXT_DISTR"].ToString();
                        pCabecera.GUIA_TXT_PAIS = dr["GUIA_TXT_PAIS"].ToString();
                        pCabecera.GUIA_COD_UBIG_LLEGDA = dr["GUIA_COD_UBIG_LLEGDA"].ToString();
                        pCabecera.GUIA_TXT_DMCL_FISC_LLEGDA = dr["GUIA_TXT_DMCL_FISC_LLEGDA"].ToString();
                        pCabecera.GUIA_TXT_URB_LLEGDA = dr["GUIA_TXT_URB_LLEGDA"].ToString();
                        pCabecera.GUIA_TXT_PROV_LLEGDA = dr["GUIA_TXT_PROV_LLEGDA"].ToString();
                        pCabecera.GUIA_TXT_DPTO_LLEGDA = dr["GUIA_TXT_DPTO_LLEGDA"].ToString();
                        pCabecera.GUIA_TXT_DISTR_LLEGDA = dr["GUIA_TXT_DISTR_LLEGDA"].ToString();
                        pCabecera.GUIA_TXT_PAIS_LLEGDA = dr["GUIA_TXT_PAIS_LLEGDA"].ToString();
                        pCabecera.GUIA_TXT_PLACA_AUTO_TRNSP = dr["GUIA_TXT_PLACA_AUTO_TRNSP"].ToString();
                        pCabecera.GUIA_TXT_CERT_AUTO_TRNSP = dr["GUIA_TXT_CERT_AUTO_TRNSP"].ToString();
                        pCabecera.GUIA_TXT_MARCA_AUTO_TRNSP = dr["GUIA_TXT_MARCA_AUTO_TRNSP"].ToString();
                        pCabecera.GUIA_TXT_LIC_COND_TRNSP = dr["GUIA_TXT_LIC_COND_TRNSP"].ToString();
                        pCabecera.GUIA_TXT_RUC_TRNSP = dr["GUIA_TXT_RUC_TRNSP"].ToString();
                        pCabecera.GUIA_TXT_COD_OTR_TRNSP = dr["GUIA_TXT_COD_OTR_TRNSP"].ToString();
                        pCabecera.GUIA_TXT_RZN_SCL_TRNSP = dr["GUIA_TXT_RZN_SCL_TRNSP"].ToString();
                        pCabecera.GUIA_TXT_COD_MOD_TRNSP = dr["GUIA_TXT_COD_MOD_TRNSP"].ToString();
                        pCabecera.GUIA_MNT_TOTAL_BRUTO = dr["GUIA_MNT_TOTAL_BRUTO"].ToString();
                        pCabecera.GUIA_COD_UNID_MED = dr["GUIA_COD_UNID_MED"].ToString();
                        pCabecera.TXT_CONDICION_PAGO = dr["TXT_CONDICION_PAGO"].ToString();
                        pCabecera.COD_MODO_PAGO = dr["COD_MODO_PAGO"].ToString();
                        pCabecera.OBSERVACIONES = dr["OBSERVACIONES"].ToString();

                        pCabecera.FLAG_ENVIO_AUTOMATICO = dr["FLAG_ENVIO_AUTOMATICO"].ToString();
                        // FLAG_NUM_INT is read inside its own try. If the query returns no such
                        // column, the DataRow indexer throws ArgumentException and the field keeps
                        // whatever pCabecera already held, instead of failing the header.
                        try
                        { pCabecera.FLAG_NUM_INT = dr["FLAG_NUM_INT"].ToString(); }
                        catch (Exception ex) { }

                        pCabecera.MARCA_EXPOR = dr["MARCA_EXPOR"].ToString();
                        pCabecera.ORIGEN_EXPOR = dr["ORIGEN_EXPOR"].ToString();
                        pCabecera.DESPACHO_EXPOR = dr["DESPACHO_EXPOR"].ToString();
                        pCabecera.SOLDTO_EXPOR = dr["SOLDTO_EXPOR"].ToString();
                        pCabecera.SHIITO_EXPOR = dr["SHIITO_EXPOR"].ToString();
                        pCabecera.NUMEROCAJAS_EXPOR = dr["NUMEROCAJAS_EXPOR"].ToString();
                        pCabecera.PESOBRUTO_EXPOR = dr["PESOBRUTO_EXPOR"].ToString();
                        pCabecera.PESONETO_EXPOR = dr["PESONETO_EXPOR"].ToString();
                        pCabecera.VOLUMEN_EXPOR = dr["VOLUMEN_EXPOR"].ToString();
                        pCabecera.ORDEN_COMPRA = dr["ORDEN_COMPRA"].ToString();
                        if (dr["GUIA_REMISION"].ToString().Equals("") || dr["GUIA_REMISION"].ToString().Equals(null))
                        {
                            pCabecera.GUIA_REMISION = dr["GUIA_REMISION"].ToString();
                        }
                        else
                        {
                                pCabecera.GUIA_REMISION = dr["GUIA_REMISION"].ToString();
                        }
                        
                        pCabecera.DATO_EXTRA_1 = dr["DATO_EXTRA_1"].ToString();
                        pCabecera.DATO_EXTRA_2 = dr["DATO_EXTRA_2"].ToString();
                        pCabecera.DATO_EXTRA_3 = dr["DATO_EXTRA_3"].ToString();
                        pCabecera.DATO_EXTRA_4 = dr["DATO_EXTRA_4"].ToString();

                        // A null detraction amount becomes "0.00" and leaves MNT_TOT_DETRAC2
                        // untouched. A present value is copied raw and in N2; a non-numeric value
                        // throws and fails the header.
                        if (dr["MNT_TOT_DETRAC"] is DBNull)
                        {
                            pCabecera.MNT_TOT_DETRAC = "0.00";
                        }
                        else
                        {
                            var data_MNT_TOT_DETRAC = Convert.ToDecimal(dr["MNT_TOT_DETRAC"]);
                            pCabecera.MNT_TOT_DETRAC = dr["MNT_TOT_DETRAC"].ToString();
                            pCabecera.MNT_TOT_DETRAC2 = String.Format("{0:N2}", data_MNT_TOT_DETRAC);
                        }

                        pCabecera.PERCENT_DETRAC = dr["PERCENT_DETRAC"].ToString();
                        // An empty or null percentage is replaced by "0.00", so after this method
                        // PERCENT_DETRAC is never empty in the invoice branch.
                        if (string.IsNullOrEmpty(pCabecera.PERCENT_DETRAC))
                        {
                            pCabecera.PERCENT_DETRAC = "0.00";
                        }
                        pCabecera.DESCRIP_DETRAC = dr["DESCRIP_DETRAC"].ToString();
                        pCabecera.NUM_CTA_BN = dr["NUM_CTA_BN"].ToString();
                        pCabecera.TIP_DETRAC = dr["TIP_DETRAC"].ToString();
                        pCabecera.INFOS_DETRAC = dr["INFOS_DETRAC"].ToString();


                        // Same pattern for the advance: null gives "0.00" and leaves MNT_ANTICIPO2
                        // unset, while a present value is copied raw and in N2. The value set here
                        // is what the scenario "02" test below compares with "0.00".
                        if (dr["MNT_ANTICIPO"] is DBNull)
                        {
                            pCabecera.MNT_ANTICIPO = "0.00";
                        }
                        else
                        {
                            var data_MNT_ANTICIPO = Convert.ToDecimal(dr["MNT_ANTICIPO"]);
                            pCabecera.MNT_ANTICIPO = dr["MNT_ANTICIPO"].ToString();
                            pCabecera.MNT_ANTICIPO2 = String.Format("{0:N2}", data_MNT_ANTICIPO);
                        }


                        // Scenario "02" applies when GUIA_TXT_DMCL_FISC is non-empty and the
                        // advance is not "0.00". The advance reference then comes from that field,
                        // laid out as three ';' parts each holding a comma list, and only the
                        // first series and first correlative are used. "F001,F002;15,16;1,1" gives
                        // series "F001", correlative "15" and code "02". Fewer than three ';'
                        // parts throws IndexOutOfRangeException, which fails the header.
                        if (pCabecera.COD_TIP_ESCENARIO == "02" && pCabecera.GUIA_TXT_DMCL_FISC != "" && pCabecera.MNT_ANTICIPO != "0.00")
                        {
                            string[] anticipoArray = pCabecera.GUIA_TXT_DMCL_FISC.Split(new char[] { ';' });

                            string[] serie = (anticipoArray[0].Split(new char[] { ',' }));
                            string[] correlativo = (anticipoArray[1].Split(new char[] { ',' }));
                            string[] indicador = (anticipoArray[2].Split(new char[] { ',' }));

                            pCabecera.TXT_SERIE_ANTICIPO = serie[0];
                            pCabecera.TXT_CORRELATIVO_ANTICIPO = correlativo[0];
                            // A series with 'F' anywhere in it gives "02"; any other series gives
                            // "03".
                            if (pCabecera.TXT_SERIE_ANTICIPO.Contains('F'))
                            {
                                pCabecera.TXT_COD_CPE_ANTICIPO = "02";
                            }
                            else
                            {
                                pCabecera.TXT_COD_CPE_ANTICIPO = "03";
                            }
                        }
                        else
                        {
                            // Otherwise the advance reference comes from its own columns. The code
                            // is first set from the advance series: 'F' gives "02", 'B' gives
                            // "03", and neither leaves the field as it was.
                            pCabecera.TXT_SERIE_ANTICIPO = dr["TXT_SERIE_ANTICIPO"].ToString();
                            pCabecera.TXT_CORRELATIVO_ANTICIPO = dr["TXT_CORRELATIVO_ANTICIPO"].ToString();
                            if (pCabecera.TXT_SERIE_ANTICIPO.Contains('F'))
                            {
                                pCabecera.TXT_COD_CPE_ANTICIPO = "02";
                            }
                            else if (pCabecera.TXT_SERIE_ANTICIPO.Contains('B'))
                            {
                                pCabecera.TXT_COD_CPE_ANTICIPO = "03";
                            }

                            // When that code is not the empty string, it is reset from the
                            // document's own TXT_SERIE: a series containing 'F' gives "02", any
                            // other gives "03". So an advance "B001" on document "F001" first gets
                            // "03" and ends as "02".
                            if (pCabecera.TXT_COD_CPE_ANTICIPO != "")
                            {
                                if (pCabecera.TXT_SERIE.Contains('F'))
                                {
                                    pCabecera.TXT_COD_CPE_ANTICIPO = "02";
                                }
                                else
                                {
                                    pCabecera.TXT_COD_CPE_ANTICIPO = "03";
                                }
                            }
                        }

                        // Reached only after every assignment above succeeded. An exception on the
                        // way skips it, and the catch sets false.
                        valor = true;
                        }
                    }

                // Note-type branch. It is a separate if, but TipoCpe cannot match both branches,
                // so at most one of them runs per call.
                if (TipoCpe == "08" || TipoCpe == "07")
                    {
                    valor = _dataRegistro.ObtenerCabeceraDA(ref dt, TipoCpe, pnumcpe);
                    if (!valor)
                        {
                        throw new InvalidOperationException("Fallo al obtener Cabecera");

                        }
                    else
                        {
                        // Same single-row read as the invoice branch, and an empty table throws
                        // here too. This branch adds the referenced document fields but leaves out
                        // the payment mapping, the advance arithmetic, the operation-code
                        // translation and the derivation of the advance code.
                        DataRow dr = dt.Rows[0];
                        decimal var_MNT_TOT_GRAVADAS = Convert.ToDecimal(dr["MNT_TOT_GRAVADAS"]);
                        decimal var_MNT_TOT_INAFECTAS = Convert.ToDecimal(dr["MNT_TOT_INAFECTAS"]);
                        decimal var_MNT_TOT_EXONERADAS = Convert.ToDecimal(dr["MNT_TOT_EXONERADAS"]);
                        decimal var_MNT_TOT_GRATUITAS = Convert.ToDecimal(dr["MNT_TOT_GRATUITAS"]);
                        decimal var_MNT_TOT_DESC_GLOBAL = Convert.ToDecimal(dr["MNT_TOT_DESC_GLOBAL"]);
                        decimal var_PORCENTAJE_DSCTO = Convert.ToDecimal(dr["PORCENTAJE_DSCTO"].ToString() == "" ? "0" : dr["PORCENTAJE_DSCTO"]);
                        decimal var_MNT_TOT_IGV = Convert.ToDecimal(dr["MNT_TOT_IGV"]);
                        decimal var_MNT_TOT = Convert.ToDecimal(dr["MNT_TOT"]);
                        decimal var_MNT_OTROS_CARGOS = Convert.ToDecimal(dr["MNT_OTROS_CARGOS"]);
                        // Unlike the invoice branch, COD_TIP_ESCENARIO, FEC_VENCI, TIPO_PERCEPCION
                        // and the guide address fields are not set here, so they keep whatever
                        // pCabecera already held.
                        pCabecera.NUM_CPE = dr["NUM_CPE"].ToString();
                        pCabecera.COD_MND = dr["COD_MND"].ToString();
                        pCabecera.TXT_PLACA = dr["TXT_PLACA"].ToString();
                        pCabecera.SUMATORIA_VAL_VENTA = dr["SUMATORIA_VAL_VENTA"].ToString();
                        pCabecera.TIPO_CAMBIO = dr["TIPO_CAMBIO"].ToString();
                        pCabecera.MNT_TOT_GRAVADAS = dr["MNT_TOT_GRAVADAS"].ToString();
                        pCabecera.MNT_TOT_GRAVADAS2 = String.Format("{0:N2}", var_MNT_TOT_GRAVADAS);
                        pCabecera.TXT_VERS_UBL = dr["TXT_VERS_UBL"].ToString();
                        pCabecera.TXT_VERS_ESTRUCT_UBL = dr["TXT_VERS_ESTRUCT_UBL"].ToString();
                        pCabecera.TXT_SERIE = dr["TXT_SERIE"].ToString();
                        pCabecera.TXT_CORRELATIVO = dr["TXT_CORRELATIVO"].ToString();
                        pCabecera.FEC_EMIS = Convert.ToDateTime(dr["FEC_EMIS"].ToString()).ToString("yyyy-MM-dd");

                        // A null HORA_EMIS still falls back to the FEC_EMIS time. An empty value,
                        // however, is kept empty rather than turned into "00:00:00".
                        if (dr["HORA_EMIS"] is DBNull)
                        { pCabecera.HORA_EMIS = Convert.ToDateTime(dr["FEC_EMIS"]).ToString("HH:mm:ss"); }
                        else { pCabecera.HORA_EMIS = dr["HORA_EMIS"].ToString(); }
                        
                        
                        pCabecera.COD_TIP_CPE = dr["COD_TIP_CPE"].ToString();
                        pCabecera.COD_CLIENTE_EMIS = dr["COD_CLIENTE_EMIS"].ToString();
                        pCabecera.COD_LOC_EMIS = dr["COD_LOC_EMIS"].ToString();
                        pCabecera.TXT_RESP = dr["TXT_RESP"].ToString();
                        pCabecera.NUM_RUC_EMIS = dr["NUM_RUC_EMIS"].ToString();
                        pCabecera.NOM_RZN_SOC_EMIS = dr["NOM_RZN_SOC_EMIS"].ToString();
                        pCabecera.COD_TIP_NIF_EMIS = dr["COD_TIP_NIF_EMIS"].ToString();
                        pCabecera.NOM_COMER_EMIS = dr["NOM_RZN_SOC_EMIS"].ToString();
                        pCabecera.COD_UBI_EMIS = dr["COD_UBI_EMIS"].ToString();
                        pCabecera.TXT_DMCL_FISC_EMIS = dr["TXT_DMCL_FISC_EMIS"].ToString();
                        pCabecera.TXT_PROV_EMIS = dr["TXT_PROV_EMIS"].ToString();
                        pCabecera.TXT_DPTO_EMIS = dr["TXT_DPTO_EMIS"].ToString();
                        pCabecera.TXT_DISTR_EMIS = dr["TXT_DISTR_EMIS"].ToString();
                        pCabecera.TXT_URB_EMIS = dr["TXT_URB_EMIS"].ToString();
                        pCabecera.TXT_RESOLUCION = dr["TXT_RESOLUCION_SUNAT"].ToString();
                        pCabecera.NUM_IDEN_RECP = dr["NUM_IDEN_RECP"].ToString().Trim();
                        pCabecera.COD_TIP_NIF_RECP = dr["COD_TIP_NIF_RECP"].ToString();
                        pCabecera.NOM_RZN_SOC_RECP = dr["NOM_RZN_SOC_RECP"].ToString();
                        pCabecera.MNT_TOT_TRIB_IGV = dr["MNT_TOT_IGV"].ToString();
                        pCabecera.MNT_TOT_TRIB_IGV2 = String.Format("{0:N2}", var_MNT_TOT_IGV);
                        pCabecera.MNT_TOT_TRIB_ISC = dr["MNT_TOT_IGV_ISC"].ToString();
                        pCabecera.MNT_TOT_ICBPER = (dr["MNT_TOT_ICBPER"] is DBNull ? 0.00M : dr["MNT_TOT_ICBPER"]).ToString();
                        pCabecera.MNT_TOT = dr["MNT_TOT"].ToString();
                        pCabecera.MNT_TOT2 = String.Format("{0:N2}", var_MNT_TOT);
                        pCabecera.MNT_TOT_IMP_PERCEPCION = dr["MNT_TOT_BASE_IMPONIBLE"].ToString();
                        pCabecera.MNT_TOT_PERCEPCION = dr["MNT_TOT_PERCEPCION"].ToString();
                        pCabecera.MNT_TOT_MAS_PERCEPCION = dr["MNT_TOT_MAS_PERCEPCION"].ToString();
                        pCabecera.TXT_TOTAL_EN_LETRAS = ConveterNumberText.enletras(pCabecera.MNT_TOT);
                        decimal Result_TXT_TOTAL_EN_LETRAS = 0.00M;
                        Decimal.TryParse(pCabecera.MNT_TOT, out Result_TXT_TOTAL_EN_LETRAS);
                        pCabecera.TXT_TOTAL_EN_LETRAS2 = ConveterNumberText.ConvertAmount(Result_TXT_TOTAL_EN_LETRAS);
                        // The operation code is copied without the app-settings translation
                        // applied in the invoice branch.
                        pCabecera.COD_OPERACION = dr["COD_OPERACION"].ToString();
                        pCabecera.MNT_TOT_INAFECTAS = dr["MNT_TOT_INAFECTAS"].ToString();
                        pCabecera.MNT_TOT_INAFECTAS2 = String.Format("{0:N2}", var_MNT_TOT_INAFECTAS);
                        pCabecera.MNT_TOT_EXONERADAS = dr["MNT_TOT_EXONERADAS"].ToString();
                        pCabecera.MNT_TOT_EXONERADAS2 = String.Format("{0:N2}", var_MNT_TOT_EXONERADAS);
                        pCabecera.MNT_TOT_GRATUITAS = dr["MNT_TOT_GRATUITAS"].ToString();
                        pCabecera.MNT_TOT_GRATUITAS2 = String.Format("{0:N2}", var_MNT_TOT_GRATUITAS);
                        pCabecera.MNT_TOT_DESC_GLOBAL = dr["MNT_TOT_DESC_GLOBAL"].ToString();
                        pCabecera.MNT_TOT_DESC_GLOBAL2 = String.Format("{0:N2}", var_MNT_TOT_DESC_GLOBAL);
                        pCabecera.PORCENTAJE_DSCTO = var_PORCENTAJE_DSCTO.ToString();
                        pCabecera.PORCENTAJE_DSCTO2 = String.Format("{0:N2}", var_PORCENTAJE_DSCTO);
                        pCabecera.MNT_OTROS_CARGOS = dr["MNT_OTROS_CARGOS"].ToString();
                        pCabecera.MNT_OTROS_CARGOS2 = String.Format("{0:N2}", var_MNT_OTROS_CARGOS);
                        pCabecera.TXT_DMCL_FISC_RECEP = dr["TXT_DMCL_FISC_RECEP"].ToString();
                        pCabecera.TXT_SUSTENTO = dr["TXT_SUSTENTO"].ToString();
                        // Reference document fields. A null FEC_EMIS_REF stays empty; a present
                        // one is reparsed and written as yyyy-MM-dd.
                        pCabecera.COD_TIP_NC_ND_REF = dr["COD_TIP_NC_ND_REF"].ToString();
                        pCabecera.TXT_SERIE_REF = dr["TXT_SERIE_REF"].ToString();
                        if (dr["FEC_EMIS_REF"] is DBNull )
                            { pCabecera.FEC_EMIS_REF = dr["FEC_EMIS_REF"].ToString(); }
                            else { pCabecera.FEC_EMIS_REF = Convert.ToDateTime(dr["FEC_EMIS_REF"].ToString()).ToString("yyyy-MM-dd"); }
                        pCabecera.TXT_CORRELATIVO_CPE_REF = dr["TXT_CORRELATIVO_CPE_REF"].ToString();
                        pCabecera.COD_CPE_REF = dr["COD_CPE_REF"].ToString();
                        pCabecera.TXT_SUSTENTO = dr["TXT_SUSTENTO"].ToString();
                        pCabecera.TXT_CONDICION_PAGO = dr["TXT_CONDICION_PAGO"].ToString();
                        pCabecera.OBSERVACIONES = dr["OBSERVACIONES"].ToString();

                        pCabecera.FLAG_ENVIO_AUTOMATICO = dr["FLAG_ENVIO_AUTOMATICO"].ToString();
                        // Same guard as in the invoice branch: a missing FLAG_NUM_INT column
                        // leaves the field unchanged instead of failing the note.
                        try
                        { pCabecera.FLAG_NUM_INT = dr["FLAG_NUM_INT"].ToString(); }
                        catch (Exception ex) { }


                        pCabecera.MARCA_EXPOR = dr["MARCA_EXPOR"].ToString();
                        pCabecera.ORIGEN_EXPOR = dr["ORIGEN_EXPOR"].ToString();
                        pCabecera.DESPACHO_EXPOR = dr["DESPACHO_EXPOR"].ToString();
                        pCabecera.SOLDTO_EXPOR = dr["SOLDTO_EXPOR"].ToString();
                        pCabecera.SHIITO_EXPOR = dr["SHIITO_EXPOR"].ToString();
                        pCabecera.NUMEROCAJAS_EXPOR = dr["NUMEROCAJAS_EXPOR"].ToString();
                        pCabecera.PESOBRUTO_EXPOR = dr["PESOBRUTO_EXPOR"].ToString();
                        pCabecera.PESONETO_EXPOR = dr["PESONETO_EXPOR"].ToString();
                        pCabecera.VOLUMEN_EXPOR = dr["VOLUMEN_EXPOR"].ToString();
                        pCabecera.ORDEN_COMPRA = dr["ORDEN_COMPRA"].ToString();
                        if (dr["GUIA_REMISION"].ToString().Equals("") || dr["GUIA_REMISION"].ToString().Equals(null))
                        {
                            pCabecera.GUIA_REMISION = dr["GUIA_REMISION"].ToString();
                        }
                        else
                        {
                            // Guide numbers containing a dash are normalised. A three-character
                            // first part gets a leading "0" and is rejoined with the second part,
                            // so "001-456" becomes "0001-456". Parts after a second dash are
                            // dropped, so "001-45-6" gives "0001-45". Values without a dash are
                            // copied as is.
                            if (dr["GUIA_REMISION"].ToString().Contains("-"))
                            {
                                var serieguia = "";
                                var guia = dr["GUIA_REMISION"].ToString().Split('-');
                                serieguia = guia[0].Length == 3 ? "0" + guia[0] : guia[0];
                                pCabecera.GUIA_REMISION = serieguia + "-" + guia[1];
                            }
                            else
                            {
                                pCabecera.GUIA_REMISION = dr["GUIA_REMISION"].ToString();
                            }
                        }
                        pCabecera.DATO_EXTRA_1 = dr["DATO_EXTRA_1"].ToString();
                        pCabecera.DATO_EXTRA_2 = dr["DATO_EXTRA_2"].ToString();
                        pCabecera.DATO_EXTRA_3 = dr["DATO_EXTRA_3"].ToString();
                        pCabecera.DATO_EXTRA_4 = dr["DATO_EXTRA_4"].ToString();

                        // Only four guide fields are carried for notes, against the full guide set
                        // in the invoice branch.
                        pCabecera.GUIA_TXT_DMCL_FISC = dr["GUIA_TXT_DMCL_FISC"].ToString();
                        pCabecera.GUIA_TXT_DMCL_FISC_LLEGDA = dr["GUIA_TXT_DMCL_FISC_LLEGDA"].ToString();
                        pCabecera.GUIA_TXT_RZN_SCL_TRNSP = dr["GUIA_TXT_RZN_SCL_TRNSP"].ToString();
                        pCabecera.GUIA_TXT_MARCA_AUTO_TRNSP = dr["GUIA_TXT_MARCA_AUTO_TRNSP"].ToString();

                        // Detraction amount follows the invoice rule: null gives "0.00" and leaves
                        // the N2 copy unset.
                        if (dr["MNT_TOT_DETRAC"] is DBNull)
                        {
                            pCabecera.MNT_TOT_DETRAC = "0.00";
                        }
                        else
                        {
                            var data_MNT_TOT_DETRAC = Convert.ToDecimal(dr["MNT_TOT_DETRAC"]);
                            pCabecera.MNT_TOT_DETRAC = dr["MNT_TOT_DETRAC"].ToString();
                            pCabecera.MNT_TOT_DETRAC2 = String.Format("{0:N2}", data_MNT_TOT_DETRAC);
                        }
                        // Unlike the invoice branch, an empty PERCENT_DETRAC is left empty here.
                        pCabecera.PERCENT_DETRAC = dr["PERCENT_DETRAC"].ToString();
                        pCabecera.DESCRIP_DETRAC = dr["DESCRIP_DETRAC"].ToString();
                        pCabecera.NUM_CTA_BN = dr["NUM_CTA_BN"].ToString();
                        pCabecera.TIP_DETRAC = dr["TIP_DETRAC"].ToString();
                        pCabecera.INFOS_DETRAC = dr["INFOS_DETRAC"].ToString();

                        // Advance amount: null gives "0.00"; otherwise the value is copied raw and
                        // in N2.
                        if (dr["MNT_ANTICIPO"] is DBNull)
                        {
                            pCabecera.MNT_ANTICIPO = "0.00";
                        }
                        else
                        {
                            var data_MNT_ANTICIPO = Convert.ToDecimal(dr["MNT_ANTICIPO"]);
                            pCabecera.MNT_ANTICIPO = dr["MNT_ANTICIPO"].ToString();
                            pCabecera.MNT_ANTICIPO2 = String.Format("{0:N2}", data_MNT_ANTICIPO);
                        }

                        // The advance code is taken straight from column TXT_COD_CPE_ANTICIPO,
                        // with none of the series-based derivation used for invoices.
                        pCabecera.TXT_SERIE_ANTICIPO = dr["TXT_SERIE_ANTICIPO"].ToString();
                        pCabecera.TXT_CORRELATIVO_ANTICIPO = dr["TXT_CORRELATIVO_ANTICIPO"].ToString();
                        pCabecera.TXT_COD_CPE_ANTICIPO = dr["TXT_COD_CPE_ANTICIPO"].ToString();
                        // TIP_PAGO and MONTO_CRDT_TTAL are copied raw. A null payment method
                        // therefore gives an empty TIP_PAGO here, where the invoice branch would
                        // give "1".
                        pCabecera.TIP_PAGO = dr["COD_TIP_FRMPGO"].ToString();
                        pCabecera.MONTO_CRDT_TTAL = dr["MNTO_CRDT_TTAL"].ToString();

                        valor = true;
                    }

                    }
                }
            catch (Exception Err)
                {
                // Every failure in either branch ends here. The exception is logged with its
                // details and the method returns false, and pCabecera may already hold part of the
                // new values.
                _log.Error("Error cabecera, detalle: ",Err);
                valor = false;
                }

            return valor;
            }


/// <summary>
/// Appends one FAC_DET_CABECERA per detail row of pnumcpe to the caller's collection. The
/// collection must be non-null and is not cleared first, so calling twice with the same collection
/// doubles the lines. A row that fails conversion stops the loop: lines already added stay, the
/// error is logged and false is returned. An empty result adds nothing and returns true.
/// </summary>
public bool ObtenerCpe_DetCabeceraBL(ref ICollection<FAC_DET_CABECERA> pdetCabecera, string pnumcpe)
    {
      bool valor = false;
    DataTable dt = new DataTable();
    int i = 0;
    try
    {

        valor = _dataRegistro.ObtenerDetCabeceraDA(ref dt, pnumcpe);
        if (!valor)
            {
            // Raised only to route a failed query to the logging catch below.
            throw new InvalidOperationException("Fallo al obtener Detalle de Cabecera");

        }
        else
        {
            foreach (DataRow dr in dt.Rows)
            {
                var det = new FAC_DET_CABECERA();
                i++;
                det.NUM_LIN_ITEM = dr["NUM_LIN_ITEM"].ToString();
                det.COD_UNID_ITEM = dr["COD_UNID_ITEM"].ToString();
                // Quantity: the raw copy is the decimal's ToString in the current culture, and the
                // "2" copy uses N3. So 1234.5 gives "1234.5" and "1,234.500" under en-US.
                var var_CANT_UNID_ITEM = Convert.ToDecimal(dr["CANT_UNID_ITEM"]);
                det.CANT_UNID_ITEM = var_CANT_UNID_ITEM.ToString();
                det.CANT_UNID_ITEM2 = String.Format("{0:N3}", var_CANT_UNID_ITEM);


                decimal var_VAL_VTA_ITEM = Convert.ToDecimal(dr["VAL_VTA_ITEM"]);
                // VAL_VTA_ITEM uses format "F" with the invariant culture, which always gives two
                // decimals and a '.' separator whatever the machine settings: 12.5 becomes
                // "12.50". The N2 copy below still follows the current culture.
                det.VAL_VTA_ITEM = Convert.ToDecimal(dr["VAL_VTA_ITEM"]).ToString("F", CultureInfo.InvariantCulture);
                det.VAL_VTA_ITEM2 = String.Format("{0:N2}", var_VAL_VTA_ITEM);

                det.COD_TIP_AFECT_IGV_ITEM = dr["COD_TIP_AFECT_IGV_ITEM"].ToString();
                // Unit price keeps the column text and an N4 copy, so 3.5 gives "3.5000" in the
                // copy.
                decimal var_PRC_VTA_UNIT_ITEM = Convert.ToDecimal(dr["PRC_VTA_UNIT_ITEM"]);
                det.PRC_VTA_UNIT_ITEM = dr["PRC_VTA_UNIT_ITEM"].ToString();
                det.PRC_VTA_UNIT_ITEM2 = String.Format("{0:N4}", var_PRC_VTA_UNIT_ITEM);
                det.MNT_DSCTO_ITEM = dr["MNT_DSCTO_ITEM"].ToString();
                det.MNT_IGV_ITEM = dr["MNT_IGV_ITEM"].ToString();
                det.COD_TIP_SIST_ISC = dr["COD_TIP_SIST_ISC"].ToString();
                det.MNT_IGV_ISC = dr["MNT_ISC_ITEM"].ToString();
                det.PORCENTAJE_ISC = dr["PORCENTAJE_ISC"].ToString();
                det.TXT_DESC_ITEM = dr["TXT_DESCR_ITEM"].ToString();
                det.COD_PROD_SUNAT = dr["COD_PROD_SUNAT"].ToString();
                det.COD_ITEM = dr["COD_ITEM"].ToString();
                // VAL_UNIT_ITEM keeps the decimal's own text and VAL_UNIT_ITEM2 an N4 copy. The
                // PDF detail method fills these two the other way round.
                var var_VAL_UNIT_ITEM = Convert.ToDecimal(dr["VAL_UNIT_ITEM"]);
                det.VAL_UNIT_ITEM = var_VAL_UNIT_ITEM.ToString();
                det.VAL_UNIT_ITEM2 = String.Format("{0:N4}", var_VAL_UNIT_ITEM);
                decimal var_SUBTOTAL = Convert.ToDecimal(dr["SUBTOTAL"]);
                det.SUBTOTAL = dr["SUBTOTAL"].ToString();
                det.SUBTOTAL2 = String.Format("{0:N2}", var_SUBTOTAL);
                // Per-item ICBPER fields default to zero when null. The unit value is rounded to
                // two places with to-even rounding, so 0.125 gives "0.12" and 0.135 gives "0.14".
                // The count is converted to Int32, so a null prints as "0".
                det.VAL_UNIT_ICBPER = Math.Round(Convert.ToDecimal(dr["VAL_UNIT_ICBPER"] is DBNull ? 0.00M : dr["VAL_UNIT_ICBPER"]), 2).ToString();
                det.CANT_ICBPER_ITEM = Convert.ToInt32(dr["CANT_ICBPER_ITEM"] is DBNull ? 0 : dr["CANT_ICBPER_ITEM"]).ToString();
                det.MNT_ICBPER_ITEM = (dr["MNT_ICBPER_ITEM"] is DBNull ? 0.00M : dr["MNT_ICBPER_ITEM"]).ToString();
                det.DATO_EXTRA_1 = dr["DATO_EXTRA_1"].ToString();
                det.DATO_EXTRA_2 = dr["DATO_EXTRA_2"].ToString();

                pdetCabecera.Add(det);


            }
            valor = true;
        }
    }
    catch (Exception Err)
    {
            // Logged and reported as false. The caller's collection may already hold part of the
            // lines.
            _log.Error("Error detalle: ", Err);
            valor = false;
    }

    return valor;
}

/// <summary>
/// Appends one FAC_CREDITO_CUOTA per installment row of pnumcpe. Both amount fields get the same
/// raw MNT_CRDT_CTA text. The due date is reformatted to yyyy-MM-dd, so a null FCHA_CTA, whose text
/// is empty, throws and ends the call with false and a partial list.
/// </summary>
public bool ObtenerCpe_Credito_CuotaBL(ref ICollection<FAC_CREDITO_CUOTA> pcreCuota, string pnumcpe)
    {
    bool valor = false;
    DataTable dt = new DataTable();
    try
    {
        valor = _dataRegistro.ObtenerCreditoCuotaDA(ref dt, pnumcpe);
        if (!valor)
        { throw new InvalidOperationException("Fallo al obtener Credito Cuotas"); } 
        else
        {
            foreach (DataRow dr in dt.Rows)
            {
                var cuota = new FAC_CREDITO_CUOTA();
                cuota.NUM_CPE = dr["NUM_CPE"].ToString();
                cuota.NUM_CUOTA = dr["NUM_CUOTA"].ToString();
                cuota.MONTO_CUOTA = dr["MNT_CRDT_CTA"].ToString();
                cuota.MONTO_CUOTA2 = dr["MNT_CRDT_CTA"].ToString();
                cuota.FECHA_CUOTA = Convert.ToDateTime(dr["FCHA_CTA"].ToString()).ToString("yyyy-MM-dd");
                pcreCuota.Add(cuota);
            }
            // Zero installments still return true with nothing added.
            valor = true;
        }
    }
    catch (Exception Err)
        {
        // Logged like the other shared-field methods; the collection keeps rows added before the
        // failure.
        _log.Error("Error Credito cuota: ", Err);
        valor = false;
        }

    return valor;
}

        /// <summary>
        /// Appends one FAC_ANTICIPO per advance row, numbered 1, 2, 3… in ALEATORIO in row order.
        /// The header's CODIGO_CARGO_OTRAS_DEDUCCIONES is set from the COD_AFECTAC_IGV of the last
        /// row only, and only when at least one row exists. With no rows the header is left alone
        /// and true is returned.
        /// </summary>
        public bool ObtenerCpe_AnticiposBL(ref ICollection<FAC_ANTICIPO> pAnticipoI, FAC_CABECERA pCabecera,string pnumcpe)
        {
            bool valor = false;
            DataTable dt = new DataTable();
            try
            {
                valor = _dataRegistro.ObtenerAnticiposDA(ref dt, pnumcpe);
                if (!valor)
                { throw new InvalidOperationException("Fallo al obtener Credito Cuotas"); }
                else
                {
                    // Row counter. It is local, so numbering restarts at 1 on each call even
                    // though the collection is appended to.
                    int item = 0;
                    string tipoCPE = "04";
                    foreach (DataRow dr in dt.Rows)
                    {
                        item++;
                        var anticipo = new FAC_ANTICIPO();
                        anticipo.ALEATORIO = item;
                        anticipo.TXT_SERIE_ANTICIPO = dr["TXT_SERIE"].ToString();
                        anticipo.TXT_CORRELATIVO_ANTICIPO = dr["TXT_CORRELATIVO"].ToString();
                        // The advance code field is read from column COD_AFECTAC_IGV, and the
                        // amount from MONTO.
                        anticipo.TXT_COD_CPE_ANTICIPO = dr["COD_AFECTAC_IGV"].ToString();
                        anticipo.CODIGO_REL_A_TRIBUTO = dr["COD_REL_ATRI"].ToString();
                        anticipo.MONTO_ANTICIPO = dr["MONTO"].ToString();
                        // Overwritten on every row, so after the loop it holds the last row's
                        // code.
                        tipoCPE = anticipo.TXT_COD_CPE_ANTICIPO;
                        pAnticipoI.Add(anticipo);
                    }

                    if (dt.Rows.Count > 0)
                    {
                        pCabecera.CODIGO_CARGO_OTRAS_DEDUCCIONES = tipoCPE;
                    }
                    valor = true;
                }
            }
            catch (Exception Err)
            {
                _log.Error("Error Traer los anticipos: ", Err);
                valor = false;
            }

            return valor;
        }

        /// <summary>
        /// Reads the first retention row for pnumcpe into pCabecera. A RETENCION_CODIGO that is
        /// neither empty nor "0" sets tieneRetencion and copies code, factor, amount and base as
        /// text. No rows leave the header untouched and still return true.
        /// </summary>
        public bool ObtenerCpe_RetencionesBL(ref FAC_CABECERA pCabecera, string pnumcpe)
        {
            bool valor = false;
            DataTable dt = new DataTable();
            try
           {
                valor = _dataRegistro.ObtenerRetencionDA(ref dt, pnumcpe);

            if (!valor)
            { throw new InvalidOperationException("Fallo al obtener Retencion"); }
            else
            {
                if (dt.Rows.Count > 0)
                {
                    // Only the first row is used; any further retention rows are ignored.
                    DataRow dr = dt.Rows[0];

                    if (dr["RETENCION_CODIGO"] != null)
                    {
                        if (dr["RETENCION_CODIGO"].ToString() != "" && dr["RETENCION_CODIGO"].ToString() != "0")
                        {
                            pCabecera.tieneRetencion = true;
                            
                            pCabecera.RETENCION_CODIGO = dr["RETENCION_CODIGO"].ToString();
                            pCabecera.RETENCION_FACTOR = dr["RETENCION_FACTOR"].ToString();
                            pCabecera.RETENCION_MONTO =  dr["RETENCION_MONTO"].ToString();
                            pCabecera.RETENCION_BASE = dr["RETENCION_BASE"].ToString();
                    }
                        // The soles conversion sits outside the retention-code check. It runs
                        // whenever a row exists, COD_MND is not "PEN" and TIPO_CAMBIO is
                        // non-empty. Both values are read from pCabecera, so the header is
                        // expected to be loaded by ObtenerCpe_CabeceraBL first. A rate of 3.75
                        // with RETENCION_MONTO_DECIMAL of 100.00 gives "375.00". A rate that is
                        // not a decimal in the current culture throws and returns false.
                        if (pCabecera.COD_MND != "PEN" && !string.IsNullOrEmpty(pCabecera.TIPO_CAMBIO))
                        {
                            var cantRetSoles = Math.Round((Convert.ToDecimal(pCabecera.TIPO_CAMBIO) * pCabecera.RETENCION_MONTO_DECIMAL), 2);
                            pCabecera.RETENCION_MONTO_SOLES = cantRetSoles.ToString();
                        }
                    }
                }
                valor = true;
            }
        }
            catch (Exception Err)
            {
                _log.Error("Error Traer los anticipos: ", Err); 
                valor = false;
            }

            return valor;
        }

        /// <summary>
        /// Builds a summary for emission date pfechaemision and client codCli. Header values come
        /// from the first row of dtParametroNumCpeIntermedia, and each row of the main table
        /// becomes a FAC_DET_RESUMEN appended to oDetCabeceraResum. Any failure is written to
        /// ClsLog and returns false, possibly with part of the lines already appended.
        /// </summary>
        public bool ObtenerCpe_Cabecera_ResumenBol_BL(ref FAC_CABECERA pCabecera, ref ICollection<FAC_DET_RESUMEN> oDetCabeceraResum, ref FAC_PARAMETROS oParametros, string pfechaemision, string pfechaGeneResumenDiario,string codCli)
            {
            // Left unassigned on purpose: every path assigns it, either from the query result or
            // false in the catch.
            bool valor;
            int iNUM_LINEA = 0;

            // This method creates its own query object instead of using _dataRegistro.
            ClsCpe_Cabecera_DA oClsCpe_Cabecera_DA = new ClsCpe_Cabecera_DA();
            DataTable dt = new DataTable();
            DataTable dtParametroNumCpeIntermedia = new DataTable();
            try
                {
                // One call fills both tables: dt with one row per document, and
                // dtParametroNumCpeIntermedia with the issuer and version values used for the
                // header.
                valor = oClsCpe_Cabecera_DA.ObtenerCabeceraResumenBolDA(ref dt, ref dtParametroNumCpeIntermedia,  pfechaemision, codCli);

                if (!valor)
                    throw new InvalidOperationException("Fallo al obtener Cabecera");
                else
                    {

                    // With no rows, the header and list are left as they were and valor keeps the
                    // query's true, so an empty summary still counts as success.
                    if (dt.Rows.Count > 0)
                        {

                        // Header values come from the parameter table's first row. If that table
                        // is empty while dt has rows, this line throws and the method returns
                        // false.
                        pCabecera.TXT_RESOLUCION = dtParametroNumCpeIntermedia.Rows[0]["TXT_RESOLUCION_SUNAT"].ToString();
                        pCabecera.TXT_VERS_UBL = dtParametroNumCpeIntermedia.Rows[0]["TXT_VERS_UBL"].ToString();
                        pCabecera.TXT_VERS_ESTRUCT_UBL = dtParametroNumCpeIntermedia.Rows[0]["TXT_VERS_ESTRUCT_UBL"].ToString();
                        // FEC_EMIS and FEC_GENE_DOC_SUNAT are taken from the parameters as given,
                        // without the yyyy-MM-dd reformatting used elsewhere.
                        pCabecera.FEC_EMIS = pfechaemision;
                        pCabecera.EST_PROCESO = "02"; //Por defecto se envía como Aceptado
                        pCabecera.COD_ESTD_SUNAT = "101"; //Por defecto se envía como Aceptado
                        pCabecera.FEC_GENE_DOC_SUNAT = pfechaGeneResumenDiario;
                        pCabecera.NUM_RUC_EMIS = dtParametroNumCpeIntermedia.Rows[0]["NUM_RUC_EMIS"].ToString();
                        pCabecera.NOM_RZN_SOC_EMIS = dtParametroNumCpeIntermedia.Rows[0]["NOM_RZN_SOC_EMIS"].ToString();
                        pCabecera.COD_TIP_NIF_EMIS = dtParametroNumCpeIntermedia.Rows[0]["COD_TIP_NIF_EMIS"].ToString();
                        pCabecera.COD_CLIENTE_EMIS = codCli; // parametro de entrada

                        foreach (var dr in dt.AsEnumerable())
                            {
                            // Lines are numbered from 1 in row order. The counter is local, so
                            // numbering restarts on each call even though the list is appended to.
                            iNUM_LINEA++;
                            FAC_DET_RESUMEN oFAC_DET_RESUMEN = new FAC_DET_RESUMEN();
                            oFAC_DET_RESUMEN.NUM_LINEA = iNUM_LINEA;
                            oFAC_DET_RESUMEN.NUM_CPE = dr["NUM_CPE"].ToString();
                            oFAC_DET_RESUMEN.NUMCPE_REGISTROBAJA = dr["NUMCPE_REGISTROBAJA"].ToString();
                            // Currency is fixed to "PEN" for every summary line; no currency
                            // column is read.
                            oFAC_DET_RESUMEN.COD_MND = "PEN";
                            oFAC_DET_RESUMEN.TXT_SERIE = dr["TXT_SERIE"].ToString();
                            oFAC_DET_RESUMEN.TXT_CORRELATIVO = dr["TXT_CORRELATIVO"].ToString();
                            oFAC_DET_RESUMEN.TXT_SERIE_CORRELATIVO_BOL = dr["TXT_SERIECORRELATIVO"].ToString();
                            oFAC_DET_RESUMEN.COD_TIP_CPE = dr["COD_TIP_CPE"].ToString();
                            oFAC_DET_RESUMEN.NUM_IDEN_RECP = dr["NUM_IDEN_RECP"].ToString();
                            oFAC_DET_RESUMEN.COD_TIP_NIF_RECP = dr["COD_TIP_NIF_RECP"].ToString();
                            // A missing FLAG_NUM_INT column makes the indexer throw. Here the
                            // catch sets "0" rather than leaving the field unset.
                            try
                             { oFAC_DET_RESUMEN.FLAG_NUM_INT = dr["FLAG_NUM_INT"].ToString(); }
                            catch(Exception ex)
                            { oFAC_DET_RESUMEN.FLAG_NUM_INT = "0"; }

                            // Reference fields are read only for "07" and "08" lines, so rows of
                            // other types do not need those columns filled.
                            if (oFAC_DET_RESUMEN.COD_TIP_CPE=="07" || oFAC_DET_RESUMEN.COD_TIP_CPE=="08")
                                {
                                oFAC_DET_RESUMEN.COD_TIP_NC_ND_REF = dr["COD_TIP_NC_ND_REF"].ToString();
                                oFAC_DET_RESUMEN.TXT_CORRELATIVO_CPE_REF = dr["TXT_CORRELATIVO_CPE_REF"].ToString();
                                oFAC_DET_RESUMEN.TXT_SERIE_REF = dr["TXT_SERIE_REF"].ToString();
                                oFAC_DET_RESUMEN.COD_CPE_REF = dr["COD_CPE_REF"].ToString();
                                oFAC_DET_RESUMEN.TXT_SERIECORRELATIVOREF = dr["TXT_SERIECORRELATIVOREF"].ToString();
                                }
                            oFAC_DET_RESUMEN.ESTAD_ITEM = dr["ESTAD_ITEM"].ToString();
                            // ESTAD_ITEM is replaced by "1" when the row's Mensaje is exactly "CPE
                            // por declarar". A null Mensaje prints as empty and keeps the column
                            // value.
                            if( (dr["Mensaje"] != null) && (dr["Mensaje"].ToString()== "CPE por declarar"))
                                {
                                oFAC_DET_RESUMEN.ESTAD_ITEM = "1";
                                }
                            // Amounts are parsed from text with Convert.ToDecimal in the current
                            // culture. Only MNT_TOT_ICBPER has a null default of 0; a null in any
                            // other amount column gives empty text, throws, and fails the whole
                            // summary.
                            oFAC_DET_RESUMEN.MNT_TOT_ICBPER_RESUM_BOL = Convert.ToDecimal(dr["MNT_TOT_ICBPER"] is DBNull ? 0 : dr["MNT_TOT_ICBPER"]);
                            oFAC_DET_RESUMEN.MNT_TOT_RESUM_BOL = Convert.ToDecimal(dr["MNT_TOT"].ToString());
                            oFAC_DET_RESUMEN.MNT_TOT_GRAVADAS_RESUM_BOL = Convert.ToDecimal(dr["MNT_TOT_GRAVADAS"].ToString());
                            oFAC_DET_RESUMEN.MNT_TOT_TRIB_IGV_RESUM_BOL = Convert.ToDecimal(dr["MNT_TOT_IGV"].ToString());
                            oFAC_DET_RESUMEN.MNT_TOT_TRIB_ISC_RESUM_BOL = Convert.ToDecimal(dr["MNT_TOT_IGV_ISC"].ToString());
                            oFAC_DET_RESUMEN.MNT_TOT_INAFECTO_RESUM_BOL = Convert.ToDecimal(dr["MNT_TOT_INAFECTAS"].ToString());
                            oFAC_DET_RESUMEN.MNT_TOT_EXONERADO_RESUM_BOL = Convert.ToDecimal(dr["MNT_TOT_EXONERADAS"].ToString());
                            oFAC_DET_RESUMEN.MNT_TOT_GRATUITAS_RESUM_BOL = Convert.ToDecimal(dr["MNT_TOT_GRATUITAS"].ToString());
                            oFAC_DET_RESUMEN.MNT_TOT_DESCUENTO_RESUM_BOL = Convert.ToDecimal(dr["MNT_TOT_DESC_GLOBAL"].ToString());
                            // Other charges are not read from the row, so every line carries 0.00.
                            oFAC_DET_RESUMEN.MNT_TOT_OTROS_CARGOS_RESUM_BOL = 0.00M;
                            oFAC_DET_RESUMEN.COD_TIP_INAFECTO = dr["COD_TIP_INAFECTO"].ToString();
                            oFAC_DET_RESUMEN.COD_TIP_EXONERADO = dr["COD_TIP_EXONERADO"].ToString();
                            oFAC_DET_RESUMEN.COD_TIP_GRATUITAS = dr["COD_TIP_GRATUITAS"].ToString();

                            oDetCabeceraResum.Add(oFAC_DET_RESUMEN);

                            }

                        valor = true;

                        }



                    }


                }
            catch (Exception ex)
                {
                // Errors here go to ClsLog as both the message and the full exception text, not to
                // _log.
                ClsLog.Debug(ex.Message);
                ClsLog.Debug(ex.ToString());
                valor = false;
                }

            return valor;
            }



        /// <summary>
        /// Fills one retention-document header for type "20"; any other type skips the query and
        /// returns false. Every row overwrites the same object, so with several rows the last one
        /// wins. With none, the object is untouched but true is returned.
        /// </summary>
        public bool ObtenerCpe_Cabecera_RET_BL(ref FAC_CABECERA_RET_BE pCabeceraret, string TipoCpe, string pnumcpe, string codCli)
            {
            bool valor = false;
            ClsCpe_Cabecera_DA oClsCpe_Cabecera_DA = new ClsCpe_Cabecera_DA();
            ConveterNumberText convertirnn = new ConveterNumberText();
            DataTable dt = new DataTable();

            try
            {
                if (TipoCpe == "20")
                {
                    // Queries by type, number and client together, unlike the header method above,
                    // which uses the number alone.
                    valor = oClsCpe_Cabecera_DA.ObtenerCabeceraRETDA(ref dt, TipoCpe, pnumcpe, codCli);
                    if (!valor)
                        throw new InvalidOperationException("Fallo al obtener Cabecera");
                    else
                        {
                        foreach (var dr in dt.AsEnumerable())
                        {
                            
                            pCabeceraret.NUM_CPE = dr["NUM_CPE"].ToString();
                            pCabeceraret.COD_MND = dr["COD_MND"].ToString();
                            pCabeceraret.COD_TIP_CPE = dr["COD_TIP_CPE"].ToString();
                            pCabeceraret.COD_ESTADO_DOC = dr["COD_ESTADO_DOC"].ToString();
                            pCabeceraret.COD_CLIENTE_EMIS = dr["COD_CLIENTE_EMIS"].ToString();
                            pCabeceraret.TXT_VERS_UBL = dr["TXT_VERS_UBL"].ToString();
                            pCabeceraret.TXT_VERS_ESTRUCT_UBL = dr["TXT_VERS_ESTRUCT_UBL"].ToString();


                            pCabeceraret.NUM_RUC_EMIS = dr["NUM_RUC_EMIS"].ToString();
                            pCabeceraret.NOM_RZN_SOC_EMIS = dr["NOM_RZN_SOC_EMIS"].ToString();
                            pCabeceraret.COD_TIP_NIF_EMIS = dr["COD_TIP_NIF_EMIS"].ToString();
                            // NOM_COMER_EMIS repeats the NOM_RZN_SOC_EMIS column, as in the other
                            // header methods.
                            pCabeceraret.NOM_COMER_EMIS = dr["NOM_RZN_SOC_EMIS"].ToString();
                            pCabeceraret.COD_UBIGEO_EMIS = dr["COD_UBI_EMIS"].ToString();
                            pCabeceraret.TXT_DMCL_FISC_EMIS = dr["TXT_DMCL_FISC_EMIS"].ToString();
                            pCabeceraret.TXT_PROV_EMIS = dr["TXT_PROV_EMIS"].ToString();
                            pCabeceraret.TXT_DPTO_EMIS = dr["TXT_DPTO_EMIS"].ToString();
                            pCabeceraret.TXT_DISTR_EMIS = dr["TXT_DISTR_EMIS"].ToString();
                            pCabeceraret.TXT_URB_EMIS = dr["TXT_URB_EMIS"].ToString();
                            pCabeceraret.TXT_COD_PAIS_EMIS = dr["TXT_COD_PAIS_EMIS"].ToString();

                            pCabeceraret.TXT_SERIE = dr["TXT_SERIE"].ToString();
                            pCabeceraret.TXT_CORRELATIVO = dr["TXT_CORRELATIVO"].ToString();
                            
                            pCabeceraret.COD_TIP_ESCENARIO = dr["COD_TIP_ESCENARIO"].ToString();
                            pCabeceraret.NUM_IDEN_PROV = dr["NUM_IDEN_PROV"].ToString();
                            pCabeceraret.COD_TIP_NIF_PROV = dr["COD_TIP_NIF_PROV"].ToString();
                            pCabeceraret.NOM_RZN_SOC_PROV = dr["NOM_RZN_SOC_PROV"].ToString();
                            pCabeceraret.COD_UBI_PROV = dr["COD_UBI_PROV"].ToString();
                            pCabeceraret.TXT_DMCL_FISC_PROV = dr["TXT_DMCL_FISC_PROV"].ToString();
                            pCabeceraret.TXT_URB_PROV = dr["TXT_URB_PROV"].ToString();
                            pCabeceraret.TXT_PROV_PROV = dr["TXT_PROV_PROV"].ToString();
                            pCabeceraret.TXT_DPTO_PROV = dr["TXT_DPTO_PROV"].ToString();
                            pCabeceraret.TXT_COD_PAIS_PROV = dr["TXT_COD_PAIS_PROV"].ToString();
                            pCabeceraret.TXT_DISTR_PROV = dr["TXT_DISTR_PROV"].ToString();

                            pCabeceraret.TXT_RESP = dr["TXT_RESP"].ToString();
                            pCabeceraret.TXT_TASA = dr["TXT_TASA"].ToString();
                            pCabeceraret.TXT_PERCENT_TASA = dr["TXT_PERCENT_TASA"].ToString();


                            pCabeceraret.OBSERVACIONES = dr["OBSERVACIONES"].ToString();

                            pCabeceraret.FLAG_ENVIO_AUTOMATICO = dr["FLAG_ENVIO_AUTOMATICO"].ToString();
                            pCabeceraret.MNT_TOT_RETENIDO = dr["MNT_TOT_RETENIDO"].ToString();
                            pCabeceraret.MNT_TOT_PAGADO = dr["MNT_TOT_PAGADO"].ToString();




                            // FEC_EMIS is reparsed and written as yyyy-MM-dd. A null value gives
                            // empty text, which throws and makes the call return false.
                            pCabeceraret.FEC_EMIS = Convert.ToDateTime(dr["FEC_EMIS"].ToString()).ToString("yyyy-MM-dd");
                            // The amount in words is built from MNT_TOT_PAGADO, set a few lines
                            // above, so the order of these assignments matters.
                            pCabeceraret.TXT_TOTAL_EN_LETRAS = ConveterNumberText.enletras(pCabeceraret.MNT_TOT_PAGADO);
                        }

                    }

                        valor = true;

                }
            }
        
            catch(Exception Ex)
            {

                // Exceptions are not logged here; the caller sees only false, and pCabeceraret may
                // be partly filled.
                valor = false;
            }


            return valor;
            }


        /// <summary>
        /// Appends one retention detail per row for type "20". For other types the query is
        /// skipped, dt stays empty and the method returns true with nothing added. Five date
        /// columns go through Convert.ToDateTime on their text, so a null in any of them (empty
        /// text) raises FormatException. That ends the call with false, and earlier rows stay in
        /// the list.
        /// </summary>
        public bool ObtenerCpe_DetCabecera_RETBL(ref List<FAC_DET_CABECERA_RET_BE> pdetCabeceraret, string TipoCpe, string pnumcpe, string codCli)
            {
            bool valor = false;
            ClsCpe_Cabecera_DA oClsCpe_Cabecera_DA = new ClsCpe_Cabecera_DA();
             DataTable dt = new DataTable();


            try
            {

                if (TipoCpe == "20")
                {
                    valor = oClsCpe_Cabecera_DA.ObtenerDetCabecera_RETDA(ref dt, TipoCpe, pnumcpe, codCli);
                    if (!valor)
                        { throw new InvalidOperationException("Fallo al obtener Detalle de Cabecera"); }
                }

                    // This loop runs for every type; only type "20" can give it rows to process.
                    foreach (DataRow dr in dt.Rows)
                    {
                        var det = new FAC_DET_CABECERA_RET_BE();
                        det.NUM_LIN_ITEM = dr["NUM_LIN_ITEM"].ToString();
                        det.COD_TIP_CPE = dr["COD_TIP_CPE"].ToString();
                        det.TXT_SERIE_REL = dr["TXT_SERIE_REL"].ToString();
                        det.TXT_CORRELATIVO_REL = dr["TXT_CORRELATIVO_REL"].ToString();
                        det.FEC_EMIS_RELAC = Convert.ToDateTime(dr["FEC_EMIS_REL"].ToString()).ToString("yyyy-MM-dd");
                        det.COD_MND_RELAC = dr["COD_MND"].ToString();
                        det.MNT_TOTAL_RELAC = dr["MNT_TOTAL_REL"].ToString();
                        det.TIPO_CAMBIO = dr["TIPO_CAMBIO"].ToString();
                        det.FEC_TIPO_CAMBIO = Convert.ToDateTime(dr["FEC_TIPO_CAMBIO"].ToString()).ToString("yyyy-MM-dd");
                        det.MNT_TOT_SIN_RETENCION = dr["MNT_SIN_RETENCION"].ToString();
                        det.TXT_NUMERO_PAGO_RELAC = dr["NUM_PAGO"].ToString();
                        det.FEC_PAGO_RELAC = Convert.ToDateTime(dr["FECHA_PAGO"].ToString()).ToString("yyyy-MM-dd");
                        det.MNT_TOT_RETENIDO = dr["MNT_RETENIDO"].ToString();
                        det.MNT_TOT_NETO_PAGADO = dr["MNT_TOT_NETO_PAGADO"].ToString();
                        det.FEC_RETENCION = Convert.ToDateTime(dr["FEC_RETENCION"].ToString()).ToString("yyyy-MM-dd");

                        det.NUM_CPE = dr["NUM_CPE"].ToString();
                        det.COD_CLIENTE_EMIS = dr["COD_CLIENTE_EMIS"].ToString();
                        pdetCabeceraret.Add(det);
                    }

                        // Reached after the loop whether or not the query ran, so an empty or
                        // skipped result counts as success.
                        valor = true;

             }
            catch(Exception Ex)
            {

                valor = false;
            }


            return valor;
            }


        /// <summary>
        /// Fills a remission-guide header from the rows for pnumcpe. As with the retention header,
        /// the last row wins and an empty result still gives true. FEC_EMIS and TRANS_FEC_INI are
        /// reparsed with DateTime.Parse and written as yyyy-MM-dd, and MNT_TOT_PESO_BRUTO becomes a
        /// decimal, so nulls in those columns fail the call. HORA_EMIS is copied as stored.
        /// </summary>
        public bool ObtenerCpe_Cabecera_GuiaRemision_BL(ref FAC_CABECERA_GUIA_REMISION pCabeceragr, string pnumcpe)
        {
            bool valor = false;
            ClsCpe_Cabecera_DA oClsCpe_Cabecera_DA = new ClsCpe_Cabecera_DA();
            DataTable dt = new DataTable();

            try
            {

                    valor = oClsCpe_Cabecera_DA.ObtenerCabecera_GUIAREMISION_DA(ref dt, pnumcpe);
                    if (!valor)
                        throw new InvalidOperationException("Fallo al obtener Cabecera");
                    else
                        {
                        foreach (var dr in dt.AsEnumerable())
                        {
                            pCabeceragr.NUM_CPE = dr["NUM_CPE"].ToString();
                            pCabeceragr.COD_TIP_CPE = dr["COD_TIP_CPE"].ToString();
                            pCabeceragr.COD_CLIENTE_EMIS = dr["COD_CLIENTE_EMIS"].ToString();
                            pCabeceragr.TXT_SERIE = dr["TXT_SERIE"].ToString();
                            pCabeceragr.TXT_CORRELATIVO = dr["TXT_CORRELATIVO"].ToString();

                            pCabeceragr.NUM_RUC_REM = dr["NUM_RUC_REM"].ToString();
                            pCabeceragr.NOM_RZN_SOC_REM = dr["NOM_RZN_SOC_REM"].ToString();
                            pCabeceragr.TXT_DMCL_FISC_REM = dr["TXT_DMCL_FISC_REM"].ToString();
                            pCabeceragr.COD_TIP_NIF_REM = dr["COD_TIP_NIF_REM"].ToString();
                            pCabeceragr.NUM_RUC_DEST = dr["NUM_RUC_DEST"].ToString();
                            pCabeceragr.NOM_RZN_SOC_DEST = dr["NOM_RZN_SOC_DEST"].ToString();
                            pCabeceragr.COD_TIP_NIF_DEST = dr["COD_TIP_NIF_DEST"].ToString();
                            pCabeceragr.NUM_RUC_PROV = dr["NUM_RUC_PROV"].ToString();
                            pCabeceragr.NOM_RZN_SOC_PROV = dr["NOM_RZN_SOC_PROV"].ToString();
                            pCabeceragr.COD_TIP_NIF_PROV = dr["COD_TIP_NIF_PROV"].ToString();

                            // The date text is produced and parsed in the current culture, then
                            // written as yyyy-MM-dd, which drops any time part.
                            pCabeceragr.FEC_EMIS = DateTime.Parse(dr["FEC_EMIS"].ToString()).ToString("yyyy-MM-dd");
                            pCabeceragr.HORA_EMIS = dr["HORA_EMIS"].ToString();
                            pCabeceragr.COD_UBI_PARTIDA = dr["COD_UBI_PARTIDA"].ToString();
                            pCabeceragr.TXT_DOMICILIO_PARTIDA = dr["TXT_DOMICILIO_PARTIDA"].ToString();
                            pCabeceragr.TXT_DOMICILIO_LLEGADA = dr["TXT_DOMICILIO_LLEGADA"].ToString();
                            pCabeceragr.COD_UBI_LLEGADA = dr["COD_UBI_LLEGADA"].ToString();

                            pCabeceragr.TRANS_NUM_CONTENEDOR = dr["TRANS_NUM_CONTENEDOR"].ToString();

                            pCabeceragr.TRANS_CONDUCT_COD_TIP_NIF = dr["TRANS_CONDUCT_COD_TIP_NIF"].ToString();
                            pCabeceragr.TRANS_CONDUCT_NUM_IDEN = dr["TRANS_CONDUCT_NUM_IDEN"].ToString();
                            pCabeceragr.TRANS_TXT_PLACA = dr["TRANS_TXT_PLACA"].ToString();
                            pCabeceragr.TRANS_TXT_NOMBRE = dr["TRANS_TXT_NOMBRE"].ToString();
                            pCabeceragr.TRANS_TXT_RUC = dr["TRANS_TXT_RUC"].ToString();
                            pCabeceragr.TRANS_COD_TIP_NIF = dr["TRANS_COD_TIP_NIF"].ToString();
                            pCabeceragr.TRANS_FEC_INI = DateTime.Parse(dr["TRANS_FEC_INI"].ToString()).ToString("yyyy-MM-dd");

                            pCabeceragr.TRANS_COD_TIP_MODALIDAD = dr["TRANS_COD_TIP_MODALIDAD"].ToString();
                            pCabeceragr.CANT_BULTOS_EXPOR = dr["CANT_BULTOS_EXPOR"].ToString();
                            pCabeceragr.COD_UNID_PESO_BRUTO = dr["COD_UNID_PESO_BRUTO"].ToString();
                            // Gross weight is converted from its text. A null prints as empty, and
                            // Convert.ToDecimal then throws FormatException.
                            pCabeceragr.MNT_TOT_PESO_BRUTO = Convert.ToDecimal(dr["MNT_TOT_PESO_BRUTO"].ToString());
                            pCabeceragr.OBSERVACIONES = dr["OBSERVACIONES"].ToString();
                            pCabeceragr.TXT_DESC_MOTIV_TRAS = dr["TXT_DESC_MOTIV_TRAS"].ToString();
                            pCabeceragr.COD_MOT_TRASALADO = dr["COD_MOT_TRASALADO"].ToString();
                            // FLAG_NUM_INT is read here without the guard used in
                            // ObtenerCpe_CabeceraBL, so a missing column fails the whole call.
                            pCabeceragr.FLAG_NUM_INT = dr["FLAG_NUM_INT"].ToString();
                            pCabeceragr.FK_NUM_CPE_INTERMEDIA = dr["FK_NUM_CPE_INTERMEDIA"].ToString();
                            pCabeceragr.TXT_RESP = dr["TXT_RESP"].ToString();
                            pCabeceragr.DATO_EXTRA_1 = dr["DATO_EXTRA_1"].ToString();
                            pCabeceragr.DATO_EXTRA_2 = dr["DATO_EXTRA_2"].ToString();
                            pCabeceragr.DATO_EXTRA_3 = dr["DATO_EXTRA_3"].ToString();
                            pCabeceragr.DATO_EXTRA_4 = dr["DATO_EXTRA_4"].ToString();
                            pCabeceragr.TXT_SERIE_BAJA = dr["TXT_SERIE_BAJA"].ToString();
                            pCabeceragr.TXT_CORRELATIVO_BAJA = dr["TXT_CORRELATIVO_BAJA"].ToString();
                            
                        }

                    }

                // Set after the if/else. A false query result has already thrown past it into the
                // catch.
                valor = true;

            }

            catch 
            {

                // Bare catch: nothing is logged, and pCabeceragr may be partly filled.
                valor = false;
            }


            return valor;
        }


        /// <summary>
        /// Appends one guide line per row for pnumcpe. Quantity is kept as a decimal and everything
        /// else as text. An empty result adds nothing and returns true; a failure returns false and
        /// keeps the lines added so far.
        /// </summary>
        public bool ObtenerCpe_DetCabecera_GuiaRemision_BL(ref List<FAC_DET_CABECERA_GUIA_REMISION> pdetCabeceraret,  string pnumcpe)
        {
            bool valor = false;
            ClsCpe_Cabecera_DA oClsCpe_Cabecera_DA = new ClsCpe_Cabecera_DA();
            DataTable dt = new DataTable();

            try
            {

             
                    valor = oClsCpe_Cabecera_DA.ObtenerDetCabecera_GUIAREMISION_DA(ref dt,  pnumcpe);
                    if (!valor)
                    { throw new InvalidOperationException("Fallo al obtener Detalle de Cabecera"); }

                    foreach (DataRow dr in dt.Rows)
                    {
                    var det = new FAC_DET_CABECERA_GUIA_REMISION();
                    det.NUM_DET_GUIA_REMISION = dr["NUM_DET_GUIA_REMISION"].ToString();
                    det.NUM_LIN_ITEM = dr["NUM_LIN_ITEM"].ToString();
                    det.COD_ITEM = dr["COD_ITEM"].ToString();
                    det.TXT_DESCR_ITEM = dr["TXT_DESCR_ITEM"].ToString();
                    det.COD_PROD_SUNAT = dr["COD_PROD_SUNAT"].ToString();
                    // A null quantity throws InvalidCastException from Convert.ToDecimal and fails
                    // the call.
                    det.CANT_UNID_ITEM = Convert.ToDecimal(dr["CANT_UNID_ITEM"]);
                    det.COD_UNID_ITEM = dr["COD_UNID_ITEM"].ToString();
                    det.DATO_EXTRA_1 = dr["DATO_EXTRA_1"].ToString();
                    det.DATO_EXTRA_2 = dr["DATO_EXTRA_2"].ToString();
                    det.DATO_EXTRA_3 = dr["DATO_EXTRA_3"].ToString();
                    det.DATO_EXTRA_4 = dr["DATO_EXTRA_4"].ToString();
                    det.NUM_CPE = dr["NUM_CPE"].ToString();
                    det.FK_CPE_INTERMEDIA = dr["FK_CPE_INTERMEDIA"].ToString();
                    det.COD_CLIENTE_EMIS  = dr["COD_CLIENTE_EMIS"].ToString();
                    
                    pdetCabeceraret.Add(det);
                    }

                valor = true;

            }
            catch    
            {

                valor = false;
            }


            return valor;
        }


        /// <summary>
        /// Delegates the send-date update for numCpe to the query layer and returns its result. Any
        /// exception is swallowed and reported as false.
        /// </summary>
        public bool Actualizar_FechaEnvio_Sunat_BL(string numCpe)
        {
            bool valor = false;
            ClsCpe_Cabecera_DA oClsCpe_Cabecera_DA = new ClsCpe_Cabecera_DA();
            try
            {
                valor = oClsCpe_Cabecera_DA.Actualizar_FechaEnvio_Sunat_DA(numCpe);
            }
            catch   
            {
                
            }

            return valor;
        }

        /// <summary>
        /// Same pattern for remission guides: the query layer's result, or false on an exception.
        /// </summary>
        public bool Actualizar_FechaEnvio_Sunat_GuiaRemision_BL(string numCpe)
        {
            bool valor = false;
            ClsCpe_Cabecera_DA oClsCpe_Cabecera_DA = new ClsCpe_Cabecera_DA();
            try
            {
                valor = oClsCpe_Cabecera_DA.Actualizar_FechaEnvio_Sunat_GuiaRemision_DA(numCpe);
            }
            catch
            {

            }

            return valor;
        }

        /// <summary>
        /// Same pattern for retention documents, which also need codCli to identify the record.
        /// </summary>
        public bool Actualizar_FechaEnvio_SunatRetencion_BL(string numCpe, string codCli)
        {
            bool valor = false;
            ClsCpe_Cabecera_DA oClsCpe_Cabecera_DA = new ClsCpe_Cabecera_DA();
            try
            {
                valor = oClsCpe_Cabecera_DA.Actualizar_FechaEnvio_SunatRetencion_DA(numCpe,codCli);
            }
            catch(Exception ex)
            {
                var mensaje = ex.ToString();
            }

            return valor;
        }



        /// <summary>
        /// Loads header data for the PDF by RUC, type, series, correlative and client, rather than
        /// by document number. Types "01"/"03" and "07"/"08" each copy only part of what
        /// ObtenerCpe_CabeceraBL fills: there is no payment mapping, advance arithmetic,
        /// operation-code translation or second words text. Other types return false. The last row
        /// wins, an empty result returns true, and errors return false without logging.
        /// </summary>
        public bool ObtenerCpe_Cabecera_PDF_BL(ref FAC_CABECERA pCabecera, string pRuc, string pTipodoc, string pSerie, string pCorrelativo, string pCliente)

            {
            bool valor = false;
            ClsCpe_Cabecera_DA oClsCpe_Cabecera_DA = new ClsCpe_Cabecera_DA();
            ConveterNumberText convertirnn = new ConveterNumberText();
            DataTable dt = new DataTable();

            try
            {
                //Factura o boleta
                if (pTipodoc == "01" || pTipodoc == "03")

                {
                    valor = oClsCpe_Cabecera_DA.ObtenerCabeceraPDF_DA(ref dt, pRuc, pTipodoc, pSerie, pCorrelativo, pCliente);
                    if (!valor)
                        throw new InvalidOperationException("Fallo al obtener Cabecera");
                    else
                    {
                        foreach (var dr in dt.AsEnumerable())
                        {

                            // As in the main header method, these conversions throw on a null
                            // amount and fail the whole call.
                            decimal var_MNT_TOT_GRAVADAS = Convert.ToDecimal(dr["MNT_TOT_GRAVADAS"]);

                            decimal var_MNT_TOT_INAFECTAS = Convert.ToDecimal(dr["MNT_TOT_INAFECTAS"]);

                            decimal var_MNT_TOT_EXONERADAS = Convert.ToDecimal(dr["MNT_TOT_EXONERADAS"]);

                            decimal var_MNT_TOT_GRATUITAS = Convert.ToDecimal(dr["MNT_TOT_GRATUITAS"]);

                            decimal var_MNT_TOT_DESC_GLOBAL = Convert.ToDecimal(dr["MNT_TOT_DESC_GLOBAL"]);

                            decimal var_MNT_TOT_IGV = Convert.ToDecimal(dr["MNT_TOT_IGV"]);

                            decimal var_MNT_TOT = Convert.ToDecimal(dr["MNT_TOT"]);

                            decimal var_MNT_OTROS_CARGOS = Convert.ToDecimal(dr["MNT_OTROS_CARGOS"]);


                            // NUM_CPE is taken from column NUM_CPE_INTERMEDIA in this query.
                            pCabecera.NUM_CPE = dr["NUM_CPE_INTERMEDIA"].ToString();
                            pCabecera.COD_MND = dr["COD_MND"].ToString();
                            pCabecera.TXT_PLACA = dr["TXT_PLACA"].ToString();

                            pCabecera.MNT_TOT_GRAVADAS = dr["MNT_TOT_GRAVADAS"].ToString();
                            pCabecera.MNT_TOT_GRAVADAS2 = String.Format("{0:N2}", var_MNT_TOT_GRAVADAS);
                            pCabecera.TXT_VERS_UBL = dr["TXT_VERS_UBL"].ToString();
                            pCabecera.TXT_VERS_ESTRUCT_UBL = dr["TXT_VERS_ESTRUCT_UBL"].ToString();
                            pCabecera.TXT_SERIE = dr["TXT_SERIE"].ToString();
                            pCabecera.TXT_CORRELATIVO = dr["TXT_CORRELATIVO"].ToString();

                            // FEC_EMIS is reparsed to yyyy-MM-dd; HORA_EMIS is not filled by this
                            // method.
                            pCabecera.FEC_EMIS = Convert.ToDateTime(dr["FEC_EMIS"].ToString()).ToString("yyyy-MM-dd");
                            // A null due date stays empty. The note branch below does not set a
                            // due date at all.
                            if (dr["FEC_VENCI"] is DBNull)
                            { pCabecera.FEC_VENCI = dr["FEC_VENCI"].ToString(); }
                            else
                            { pCabecera.FEC_VENCI = Convert.ToDateTime(dr["FEC_VENCI"].ToString()).ToString("yyyy-MM-dd"); }


                            pCabecera.COD_TIP_CPE = dr["COD_TIP_CPE"].ToString();
                            pCabecera.COD_CLIENTE_EMIS = dr["COD_CLIENTE_EMIS"].ToString();
                            pCabecera.TXT_RESP = dr["TXT_RESP"].ToString();
                            pCabecera.NUM_RUC_EMIS = dr["NUM_RUC_EMIS"].ToString();
                            pCabecera.NOM_RZN_SOC_EMIS = dr["NOM_RZN_SOC_EMIS"].ToString();
                            pCabecera.COD_TIP_NIF_EMIS = dr["COD_TIP_NIF_EMIS"].ToString();
                            pCabecera.NOM_COMER_EMIS = dr["NOM_RZN_SOC_EMIS"].ToString();
                            pCabecera.COD_UBI_EMIS = dr["COD_UBI_EMIS"].ToString();
                            pCabecera.TXT_DMCL_FISC_EMIS = dr["TXT_DMCL_FISC_EMIS"].ToString();
                            pCabecera.TXT_PROV_EMIS = dr["TXT_PROV_EMIS"].ToString();
                            pCabecera.TXT_DPTO_EMIS = dr["TXT_DPTO_EMIS"].ToString();
                            pCabecera.TXT_DISTR_EMIS = dr["TXT_DISTR_EMIS"].ToString();
                            pCabecera.TXT_URB_EMIS = dr["TXT_URB_EMIS"].ToString();
                            pCabecera.TXT_RESOLUCION = dr["TXT_RESOLUCION_SUNAT"].ToString();
                            // The recipient identifier is copied without the trim applied in
                            // ObtenerCpe_CabeceraBL.
                            pCabecera.NUM_IDEN_RECP = dr["NUM_IDEN_RECP"].ToString();
                            pCabecera.COD_TIP_NIF_RECP = dr["COD_TIP_NIF_RECP"].ToString();
                            pCabecera.NOM_RZN_SOC_RECP = dr["NOM_RZN_SOC_RECP"].ToString();
                            pCabecera.MNT_TOT_TRIB_IGV = dr["MNT_TOT_IGV"].ToString();
                            pCabecera.MNT_TOT_TRIB_IGV2 = String.Format("{0:N2}", var_MNT_TOT_IGV);
                            pCabecera.MNT_TOT_TRIB_ISC = dr["MNT_TOT_IGV_ISC"].ToString();
                            pCabecera.MNT_TOT = dr["MNT_TOT"].ToString();
                            pCabecera.MNT_TOT2 = String.Format("{0:N2}", var_MNT_TOT);
                            pCabecera.MNT_TOT_IMP_PERCEPCION = dr["MNT_TOT_BASE_IMPONIBLE"].ToString();
                            pCabecera.MNT_TOT_PERCEPCION = dr["MNT_TOT_PERCEPCION"].ToString();
                            pCabecera.MNT_TOT_MAS_PERCEPCION = dr["MNT_TOT_MAS_PERCEPCION"].ToString();
                            // Only the enletras text is produced; TXT_TOTAL_EN_LETRAS2 is not set
                            // by this method.
                            pCabecera.TXT_TOTAL_EN_LETRAS = ConveterNumberText.enletras(pCabecera.MNT_TOT);
                            pCabecera.COD_OPERACION = dr["COD_OPERACION"].ToString();
                            pCabecera.MNT_TOT_INAFECTAS = dr["MNT_TOT_INAFECTAS"].ToString();
                            pCabecera.MNT_TOT_INAFECTAS2 = String.Format("{0:N2}", var_MNT_TOT_INAFECTAS);
                            pCabecera.MNT_TOT_EXONERADAS = dr["MNT_TOT_EXONERADAS"].ToString();
                            pCabecera.MNT_TOT_EXONERADAS2 = String.Format("{0:N2}", var_MNT_TOT_EXONERADAS);
                            pCabecera.MNT_TOT_GRATUITAS = dr["MNT_TOT_GRATUITAS"].ToString();
                            pCabecera.MNT_TOT_GRATUITAS2 = String.Format("{0:N2}", var_MNT_TOT_GRATUITAS);
                            pCabecera.MNT_TOT_DESC_GLOBAL = dr["MNT_TOT_DESC_GLOBAL"].ToString();
                            pCabecera.MNT_TOT_DESC_GLOBAL2 = String.Format("{0:N2}", var_MNT_TOT_DESC_GLOBAL);
                            pCabecera.MNT_OTROS_CARGOS = dr["MNT_OTROS_CARGOS"].ToString();
                            pCabecera.MNT_OTROS_CARGOS2 = String.Format("{0:N2}", var_MNT_OTROS_CARGOS);
                            pCabecera.TXT_DMCL_FISC_RECEP = dr["TXT_DMCL_FISC_RECEP"].ToString();
                            pCabecera.TXT_SUSTENTO = dr["TXT_SUSTENTO"].ToString();




                            pCabecera.DATO_EXTRA_1 = dr["DATO_EXTRA_1"].ToString();
                            pCabecera.DATO_EXTRA_2 = dr["DATO_EXTRA_2"].ToString();
                            pCabecera.DATO_EXTRA_3 = dr["DATO_EXTRA_3"].ToString();
                            pCabecera.DATO_EXTRA_4 = dr["DATO_EXTRA_4"].ToString();

                            pCabecera.GUIA_TXT_COD_UBIG = dr["GUIA_TXT_COD_UBIG"].ToString();
                            pCabecera.GUIA_TXT_DMCL_FISC = dr["GUIA_TXT_DMCL_FISC"].ToString();
                            pCabecera.GUIA_TXT_URB = dr["GUIA_TXT_URB"].ToString();
                            pCabecera.GUIA_TXT_PROV = dr["GUIA_TXT_PROV"].ToString();
                            pCabecera.GUIA_TXT_DPTO = dr["GUIA_TXT_DPTO"].ToString();
                            pCabecera.GUIA_TXT_DISTR = dr["GUIA_TXT_DISTR"].ToString();
                            pCabecera.GUIA_TXT_PAIS = dr["GUIA_TXT_PAIS"].ToString();
                            pCabecera.GUIA_COD_UBIG_LLEGDA = dr["GUIA_COD_UBIG_LLEGDA"].ToString();
                            pCabecera.GUIA_TXT_DMCL_FISC_LLEGDA = dr["GUIA_TXT_DMCL_FISC_LLEGDA"].ToString();
                            pCabecera.GUIA_TXT_URB_LLEGDA = dr["GUIA_TXT_URB_LLEGDA"].ToString();
                            pCabecera.GUIA_TXT_PROV_LLEGDA = dr["GUIA_TXT_PROV_LLEGDA"].ToString();
                            pCabecera.GUIA_TXT_DPTO_LLEGDA = dr["GUIA_TXT_DPTO_LLEGDA"].ToString();
                            pCabecera.GUIA_TXT_DISTR_LLEGDA = dr["GUIA_TXT_DISTR_LLEGDA"].ToString();
                            pCabecera.GUIA_TXT_PAIS_LLEGDA = dr["GUIA_TXT_PAIS_LLEGDA"].ToString();
                            pCabecera.GUIA_TXT_PLACA_AUTO_TRNSP = dr["GUIA_TXT_PLACA_AUTO_TRNSP"].ToString();
                            pCabecera.GUIA_TXT_CERT_AUTO_TRNSP = dr["GUIA_TXT_CERT_AUTO_TRNSP"].ToString();
                            pCabecera.GUIA_TXT_MARCA_AUTO_TRNSP = dr["GUIA_TXT_MARCA_AUTO_TRNSP"].ToString();
                            pCabecera.GUIA_TXT_LIC_COND_TRNSP = dr["GUIA_TXT_LIC_COND_TRNSP"].ToString();
                            pCabecera.GUIA_TXT_RUC_TRNSP = dr["GUIA_TXT_RUC_TRNSP"].ToString();
                            pCabecera.GUIA_TXT_COD_OTR_TRNSP = dr["GUIA_TXT_COD_OTR_TRNSP"].ToString();
                            pCabecera.GUIA_TXT_RZN_SCL_TRNSP = dr["GUIA_TXT_RZN_SCL_TRNSP"].ToString();
                            pCabecera.GUIA_TXT_COD_MOD_TRNSP = dr["GUIA_TXT_COD_MOD_TRNSP"].ToString();
                            pCabecera.GUIA_MNT_TOTAL_BRUTO = dr["GUIA_MNT_TOTAL_BRUTO"].ToString();
                            pCabecera.GUIA_COD_UNID_MED = dr["GUIA_COD_UNID_MED"].ToString();
                            pCabecera.TXT_CONDICION_PAGO = dr["TXT_CONDICION_PAGO"].ToString();



                            pCabecera.OBSERVACIONES = dr["OBSERVACIONES"].ToString();
                            
                            pCabecera.FLAG_ENVIO_AUTOMATICO = dr["FLAG_ENVIO_AUTOMATICO"].ToString();
                            pCabecera.ORDEN_COMPRA = dr["ORDEN_COMPRA"].ToString();
                            // The guide number is copied as stored, without the dash normalisation
                            // that ObtenerCpe_CabeceraBL applies to notes.
                            pCabecera.GUIA_REMISION = dr["GUIA_REMISION"].ToString();

                            // Null detraction becomes "0.00". PERCENT_DETRAC, however, is not
                            // defaulted when empty.
                            if (dr["MNT_TOT_DETRAC"] is DBNull)
                            {
                                pCabecera.MNT_TOT_DETRAC = "0.00";
                            }
                            else
                            {
                                var data_MNT_TOT_DETRAC = Convert.ToDecimal(dr["MNT_TOT_DETRAC"]);
                                pCabecera.MNT_TOT_DETRAC = dr["MNT_TOT_DETRAC"].ToString();
                                pCabecera.MNT_TOT_DETRAC2 = String.Format("{0:N2}", data_MNT_TOT_DETRAC);
                            }

                            pCabecera.PERCENT_DETRAC = dr["PERCENT_DETRAC"].ToString();
                            pCabecera.DESCRIP_DETRAC = dr["DESCRIP_DETRAC"].ToString();
                            pCabecera.NUM_CTA_BN = dr["NUM_CTA_BN"].ToString();
                            pCabecera.TIP_DETRAC = dr["TIP_DETRAC"].ToString();
                            pCabecera.INFOS_DETRAC = dr["INFOS_DETRAC"].ToString();
                            
                        }
                        // Set after the loop, so an empty result still counts as success.
                        valor = true;
                    }
                }


                //NC  Y ND


                if (pTipodoc == "08" || pTipodoc == "07")

                {
                    DataTable dt_ReferenciaDocumento = new DataTable();
                    // Same query as the invoice branch; the note's reference document fields are
                    // added further down.
                    valor = oClsCpe_Cabecera_DA.ObtenerCabeceraPDF_DA(ref dt, pRuc, pTipodoc, pSerie, pCorrelativo, pCliente);
                    if (!valor)
                        throw new InvalidOperationException("Fallo al obtener Cabecera");
                    else
                    {
                        foreach (var dr in dt.AsEnumerable())
                        {

                            decimal var_MNT_TOT_GRAVADAS = Convert.ToDecimal(dr["MNT_TOT_GRAVADAS"]);

                            decimal var_MNT_TOT_INAFECTAS = Convert.ToDecimal(dr["MNT_TOT_INAFECTAS"]);

                            decimal var_MNT_TOT_EXONERADAS = Convert.ToDecimal(dr["MNT_TOT_EXONERADAS"]);

                            decimal var_MNT_TOT_GRATUITAS = Convert.ToDecimal(dr["MNT_TOT_GRATUITAS"]);

                            decimal var_MNT_TOT_DESC_GLOBAL = Convert.ToDecimal(dr["MNT_TOT_DESC_GLOBAL"]);

                            decimal var_MNT_TOT_IGV = Convert.ToDecimal(dr["MNT_TOT_IGV"]);

                            decimal var_MNT_TOT = Convert.ToDecimal(dr["MNT_TOT"]);

                            decimal var_MNT_OTROS_CARGOS = Convert.ToDecimal(dr["MNT_OTROS_CARGOS"]);


                            pCabecera.NUM_CPE = dr["NUM_CPE_INTERMEDIA"].ToString();
                            pCabecera.COD_MND = dr["COD_MND"].ToString();
                            pCabecera.TXT_PLACA = dr["TXT_PLACA"].ToString();


                            pCabecera.MNT_TOT_GRAVADAS = dr["MNT_TOT_GRAVADAS"].ToString();
                            pCabecera.MNT_TOT_GRAVADAS2 = String.Format("{0:N2}", var_MNT_TOT_GRAVADAS);
                            pCabecera.TXT_VERS_UBL = dr["TXT_VERS_UBL"].ToString();
                            pCabecera.TXT_VERS_ESTRUCT_UBL = dr["TXT_VERS_ESTRUCT_UBL"].ToString();
                            pCabecera.TXT_SERIE = dr["TXT_SERIE"].ToString();
                            pCabecera.TXT_CORRELATIVO = dr["TXT_CORRELATIVO"].ToString();

                            pCabecera.FEC_EMIS = Convert.ToDateTime(dr["FEC_EMIS"].ToString()).ToString("yyyy-MM-dd");


                            pCabecera.COD_TIP_CPE = dr["COD_TIP_CPE"].ToString();
                            pCabecera.COD_CLIENTE_EMIS = dr["COD_CLIENTE_EMIS"].ToString();
                            pCabecera.TXT_RESP = dr["TXT_RESP"].ToString();
                            pCabecera.NUM_RUC_EMIS = dr["NUM_RUC_EMIS"].ToString();
                            pCabecera.NOM_RZN_SOC_EMIS = dr["NOM_RZN_SOC_EMIS"].ToString();
                            pCabecera.COD_TIP_NIF_EMIS = dr["COD_TIP_NIF_EMIS"].ToString();
                            pCabecera.NOM_COMER_EMIS = dr["NOM_RZN_SOC_EMIS"].ToString();
                            pCabecera.COD_UBI_EMIS = dr["COD_UBI_EMIS"].ToString();
                            pCabecera.TXT_DMCL_FISC_EMIS = dr["TXT_DMCL_FISC_EMIS"].ToString();
                            pCabecera.TXT_PROV_EMIS = dr["TXT_PROV_EMIS"].ToString();
                            pCabecera.TXT_DPTO_EMIS = dr["TXT_DPTO_EMIS"].ToString();
                            pCabecera.TXT_DISTR_EMIS = dr["TXT_DISTR_EMIS"].ToString();
                            pCabecera.TXT_URB_EMIS = dr["TXT_URB_EMIS"].ToString();
                            pCabecera.TXT_RESOLUCION = dr["TXT_RESOLUCION_SUNAT"].ToString();
                            pCabecera.NUM_IDEN_RECP = dr["NUM_IDEN_RECP"].ToString();
                            pCabecera.COD_TIP_NIF_RECP = dr["COD_TIP_NIF_RECP"].ToString();
                            pCabecera.NOM_RZN_SOC_RECP = dr["NOM_RZN_SOC_RECP"].ToString();
                            pCabecera.MNT_TOT_TRIB_IGV = dr["MNT_TOT_IGV"].ToString();
                            pCabecera.MNT_TOT_TRIB_IGV2 = String.Format("{0:N2}", var_MNT_TOT_IGV);
                            pCabecera.MNT_TOT_TRIB_ISC = dr["MNT_TOT_IGV_ISC"].ToString();
                            pCabecera.MNT_TOT = dr["MNT_TOT"].ToString();
                            pCabecera.MNT_TOT2 = String.Format("{0:N2}", var_MNT_TOT);
                            pCabecera.MNT_TOT_IMP_PERCEPCION = dr["MNT_TOT_BASE_IMPONIBLE"].ToString();
                            pCabecera.MNT_TOT_PERCEPCION = dr["MNT_TOT_PERCEPCION"].ToString();
                            pCabecera.MNT_TOT_MAS_PERCEPCION = dr["MNT_TOT_MAS_PERCEPCION"].ToString();
                            pCabecera.TXT_TOTAL_EN_LETRAS = ConveterNumberText.enletras(pCabecera.MNT_TOT);
                            pCabecera.COD_OPERACION = dr["COD_OPERACION"].ToString();
                            pCabecera.MNT_TOT_INAFECTAS = dr["MNT_TOT_INAFECTAS"].ToString();
                            pCabecera.MNT_TOT_INAFECTAS2 = String.Format("{0:N2}", var_MNT_TOT_INAFECTAS);
                            pCabecera.MNT_TOT_EXONERADAS = dr["MNT_TOT_EXONERADAS"].ToString();
                            pCabecera.MNT_TOT_EXONERADAS2 = String.Format("{0:N2}", var_MNT_TOT_EXONERADAS);
                            pCabecera.MNT_TOT_GRATUITAS = dr["MNT_TOT_GRATUITAS"].ToString();
                            pCabecera.MNT_TOT_GRATUITAS2 = String.Format("{0:N2}", var_MNT_TOT_GRATUITAS);
                            pCabecera.MNT_TOT_DESC_GLOBAL = dr["MNT_TOT_DESC_GLOBAL"].ToString();
                            pCabecera.MNT_TOT_DESC_GLOBAL2 = String.Format("{0:N2}", var_MNT_TOT_DESC_GLOBAL);
                            pCabecera.MNT_OTROS_CARGOS = dr["MNT_OTROS_CARGOS"].ToString();
                            pCabecera.MNT_OTROS_CARGOS2 = String.Format("{0:N2}", var_MNT_OTROS_CARGOS);
                            pCabecera.TXT_DMCL_FISC_RECEP = dr["TXT_DMCL_FISC_RECEP"].ToString();
                            pCabecera.TXT_SUSTENTO = dr["TXT_SUSTENTO"].ToString();


                            pCabecera.DATO_EXTRA_1 = dr["DATO_EXTRA_1"].ToString();
                            pCabecera.DATO_EXTRA_2 = dr["DATO_EXTRA_2"].ToString();
                            pCabecera.DATO_EXTRA_3 = dr["DATO_EXTRA_3"].ToString();
                            pCabecera.DATO_EXTRA_4 = dr["DATO_EXTRA_4"].ToString();

                            pCabecera.COD_TIP_NC_ND_REF = dr["COD_TIP_NC_ND_REF"].ToString();
                            pCabecera.TXT_SERIE_REF = dr["TXT_SERIE_REF"].ToString();
                            // A null reference date stays empty; a present one is written as
                            // yyyy-MM-dd.
                            if (dr["FEC_EMIS_REF"] is DBNull)
                            { pCabecera.FEC_EMIS_REF = dr["FEC_EMIS_REF"].ToString(); }
                            else { pCabecera.FEC_EMIS_REF = Convert.ToDateTime(dr["FEC_EMIS_REF"].ToString()).ToString("yyyy-MM-dd"); }
                            pCabecera.TXT_CORRELATIVO_CPE_REF = dr["TXT_CORRELATIVO_CPE_REF"].ToString();
                            pCabecera.COD_CPE_REF = dr["COD_CPE_REF"].ToString();
                            pCabecera.TXT_SUSTENTO = dr["TXT_SUSTENTO"].ToString();
                            pCabecera.TXT_CONDICION_PAGO = dr["TXT_CONDICION_PAGO"].ToString();
                            pCabecera.OBSERVACIONES = dr["OBSERVACIONES"].ToString();

                            pCabecera.FLAG_ENVIO_AUTOMATICO = dr["FLAG_ENVIO_AUTOMATICO"].ToString();
                            pCabecera.ORDEN_COMPRA = dr["ORDEN_COMPRA"].ToString();
                            pCabecera.GUIA_REMISION = dr["GUIA_REMISION"].ToString();

                            if (dr["MNT_TOT_DETRAC"] is DBNull)
                            {
                                pCabecera.MNT_TOT_DETRAC = "0.00";
                            }
                            else
                            {
                                var data_MNT_TOT_DETRAC = Convert.ToDecimal(dr["MNT_TOT_DETRAC"]);
                                pCabecera.MNT_TOT_DETRAC = dr["MNT_TOT_DETRAC"].ToString();
                                pCabecera.MNT_TOT_DETRAC2 = String.Format("{0:N2}", data_MNT_TOT_DETRAC);
                            }

                            pCabecera.PERCENT_DETRAC = dr["PERCENT_DETRAC"].ToString();
                            pCabecera.DESCRIP_DETRAC = dr["DESCRIP_DETRAC"].ToString();
                            pCabecera.NUM_CTA_BN = dr["NUM_CTA_BN"].ToString();
                            pCabecera.TIP_DETRAC = dr["TIP_DETRAC"].ToString();
                            pCabecera.INFOS_DETRAC = dr["INFOS_DETRAC"].ToString();

                        }

                        // Success is reported even when no row came back.
                        valor = true;

                    }

                }

            }
            catch (Exception Ex)
            {

                valor = false;
            }


            return valor;
            }



        /// <summary>
        /// Appends PDF detail lines for types "01"/"03" or "07"/"08". Both branches run the same
        /// query, and any other type leaves dt empty, so the method returns true with nothing
        /// added. Compared with ObtenerCpe_DetCabeceraBL, there are no ICBPER fields or product
        /// code, and the quantity text is fixed to three decimals. VAL_UNIT_ITEM and VAL_UNIT_ITEM2
        /// hold the N4 and raw forms the other way round.
        /// </summary>
        public  bool ObtenerCpe_DetCabeceraPDF_BL(ref List<FAC_DET_CABECERA> pdetCabecera, string TipoCpe, string pnumcpe, string codCli)
        {
            bool valor = false;
            ClsCpe_Cabecera_DA oClsCpe_Cabecera_DA = new ClsCpe_Cabecera_DA();
            DataTable dt = new DataTable();


            try
            {

                //Factura o boleta

                if (TipoCpe == "01" || TipoCpe == "03")
                {
                    // Both type branches call the same query with the same arguments; only an
                    // unmatched type skips it.
                    valor = oClsCpe_Cabecera_DA.ObtenerDetCabecera_INTERMEDIA_DA(ref dt, TipoCpe, pnumcpe, codCli);
                    if (!valor)
                    { throw new InvalidOperationException("Fallo al obtener Detalle de Cabecera"); }

                }

                //Nota de credito o debito
                if (TipoCpe == "07" || TipoCpe == "08")
                {
                    valor = oClsCpe_Cabecera_DA.ObtenerDetCabecera_INTERMEDIA_DA(ref dt, TipoCpe, pnumcpe, codCli);
                    if (!valor)
                    { throw new InvalidOperationException("Fallo al obtener Detalle de Cabecera"); }

                }


                foreach (DataRow dr in dt.Rows)
                    {
                        var det = new FAC_DET_CABECERA();
                        det.NUM_LIN_ITEM = dr["NUM_LIN_ITEM"].ToString();
                        det.COD_UNID_ITEM = dr["COD_UNID_ITEM"].ToString();
                        var var_CANT_UNID_ITEM = Convert.ToDecimal(dr["CANT_UNID_ITEM"]);
                        // Quantity text uses "F3" with the invariant culture: 2 becomes "2.000"
                        // and 1234.5 becomes "1234.500" with no group separator. The N3 copy
                        // groups digits in the current culture.
                        det.CANT_UNID_ITEM = Convert.ToDecimal(dr["CANT_UNID_ITEM"]).ToString("F3", CultureInfo.InvariantCulture);
                        det.CANT_UNID_ITEM2 = String.Format("{0:N3}", var_CANT_UNID_ITEM);


                        decimal var_VAL_VTA_ITEM = Convert.ToDecimal(dr["VAL_VTA_ITEM"]);
                        det.VAL_VTA_ITEM = Convert.ToDecimal(dr["VAL_VTA_ITEM"]).ToString("F", CultureInfo.InvariantCulture);
                        det.VAL_VTA_ITEM2 = String.Format("{0:N2}", var_VAL_VTA_ITEM);

                        det.COD_TIP_AFECT_IGV_ITEM = dr["COD_TIP_AFECT_IGV_ITEM"].ToString();
                        decimal var_PRC_VTA_UNIT_ITEM = Convert.ToDecimal(dr["PRC_VTA_UNIT_ITEM"]);
                        det.PRC_VTA_UNIT_ITEM = dr["PRC_VTA_UNIT_ITEM"].ToString();
                        det.PRC_VTA_UNIT_ITEM2 = String.Format("{0:N4}", var_PRC_VTA_UNIT_ITEM);
                        det.MNT_DSCTO_ITEM = dr["MNT_DSCTO_ITEM"].ToString();
                        det.MNT_IGV_ITEM = dr["MNT_IGV_ITEM"].ToString();
                        det.COD_TIP_SIST_ISC = dr["COD_TIP_SIST_ISC"].ToString();
                        det.MNT_IGV_ISC = dr["MNT_ISC_ITEM"].ToString();
                        det.PORCENTAJE_ISC = dr["PORCENTAJE_ISC"].ToString();
                        det.TXT_DESC_ITEM = dr["TXT_DESCR_ITEM"].ToString();
                        det.COD_ITEM = dr["COD_ITEM"].ToString();
                        var var_VAL_UNIT_ITEM = Convert.ToDecimal(dr["VAL_UNIT_ITEM"]);
                        // The N4 text goes into VAL_UNIT_ITEM here (3.5 gives "3.5000"), and the
                        // stored text into VAL_UNIT_ITEM2.
                        det.VAL_UNIT_ITEM = String.Format("{0:N4}", var_VAL_UNIT_ITEM);
                        det.VAL_UNIT_ITEM2 = dr["VAL_UNIT_ITEM"].ToString();
                        decimal var_SUBTOTAL = Convert.ToDecimal(dr["SUBTOTAL"]);
                        det.SUBTOTAL = dr["SUBTOTAL"].ToString();
                        det.SUBTOTAL2 = String.Format("{0:N2}", var_SUBTOTAL);
                        det.DATO_EXTRA_1 = dr["DATO_EXTRA_1"].ToString();
                        det.DATO_EXTRA_2 = dr["DATO_EXTRA_2"].ToString();

                        pdetCabecera.Add(det);
                    }

                    // Reached whenever no row threw, including when no query ran.
                    valor = true;

            }
            catch (Exception Ex)
            {

                valor = false;
            }


            return valor;
        }



        /// <summary>
        /// Lists the documents to be voided for the given type, dates and client. Each row becomes
        /// a new FAC_CABECERA appended to lcabecera and also assigned to pCabecera, so afterwards
        /// pCabecera holds the last row's header. With no rows, both are left as given and true is
        /// returned. Failures are not logged, and lcabecera keeps entries added before the error.
        /// </summary>
        public bool ObtenerCpe_Cabecera_ComunicacionBajaBL(ref FAC_CABECERA pCabecera,ref List<FAC_CABECERA> lcabecera,  string TipoCpe, string fechaemis_min, string fechagen_baja, string pcodcli)
            {
            bool valor = false;
            ClsCpe_Cabecera_DA oClsCpe_Cabecera_DA = new ClsCpe_Cabecera_DA();
            DataTable dt = new DataTable();

            try
                {

                valor = oClsCpe_Cabecera_DA.ObtenerCabecera_ComunicacionBajaDA(ref dt, TipoCpe, fechaemis_min, fechagen_baja, pcodcli);
                if (!valor)
                    {
                    throw new InvalidOperationException("Fallo al obtener Cabecera");
                    }
                else
                    {
                    if (dt.Rows.Count > 0)
                        {
                        foreach (var dr in dt.AsEnumerable())
                            {
                            // A fresh header per row keeps each list entry's values separate from
                            // the next row's.
                            pCabecera = new FAC_CABECERA();
                            pCabecera.NUM_CPE = dr["NUM_CPE"].ToString();
                            pCabecera.TXT_VERS_UBL = dr["TXT_VERS_UBL"].ToString();
                            pCabecera.TXT_VERS_ESTRUCT_UBL = dr["TXT_VERS_ESTRUCT_UBL"].ToString();
                            pCabecera.COD_IDEN_CB = dr["COD_IDEN_CB"].ToString();
                            pCabecera.TXT_SERIE = dr["TXT_SERIE"].ToString();
                            pCabecera.TXT_CORRELATIVO = dr["TXT_CORRELATIVO"].ToString();
                            // Both dates are reparsed and written as yyyy-MM-dd. A null in either
                            // gives empty text, which throws and fails the call.
                            pCabecera.FEC_EMIS = Convert.ToDateTime(dr["FEC_EMIS"].ToString()).ToString("yyyy-MM-dd");
                            pCabecera.FEC_GENER_BAJA = Convert.ToDateTime(dr["FEC_GENER_BAJA"].ToString()).ToString("yyyy-MM-dd");
                            pCabecera.TXT_CORRELATIVO_BAJA = dr["TXT_CORRELATIVO_BAJA"].ToString();
                            pCabecera.COD_TIP_CPE = dr["COD_TIP_CPE"].ToString();
                            // EST_PROCESO and COD_ESTD_SUNAT come from COD_ESTADO_DOC and
                            // COD_ESTADO_SUNAT, and VALID_RECH from VALID.
                            pCabecera.EST_PROCESO = dr["COD_ESTADO_DOC"].ToString();
                            pCabecera.COD_ESTD_SUNAT = dr["COD_ESTADO_SUNAT"].ToString();
                            pCabecera.COD_CLIENTE_EMIS = dr["COD_CLIENTE_EMIS"].ToString();
                            pCabecera.NUM_RUC_EMIS = dr["NUM_RUC_EMIS"].ToString();
                            pCabecera.NOM_RZN_SOC_EMIS = dr["NOM_RZN_SOC_EMIS"].ToString();
                            pCabecera.COD_TIP_NIF_EMIS = dr["COD_TIP_NIF_EMIS"].ToString();
                            pCabecera.COD_UBI_EMIS = dr["COD_UBI_EMIS"].ToString();
                            pCabecera.TXT_DMCL_FISC_EMIS = dr["TXT_DMCL_FISC_EMIS"].ToString();
                            pCabecera.TXT_PROV_EMIS = dr["TXT_PROV_EMIS"].ToString();
                            pCabecera.TXT_DPTO_EMIS = dr["TXT_DPTO_EMIS"].ToString();
                            pCabecera.TXT_DISTR_EMIS = dr["TXT_DISTR_EMIS"].ToString();
                            pCabecera.TXT_URB_EMIS = dr["TXT_URB_EMIS"].ToString();
                            pCabecera.TXT_DESCR_MOTIVO_BAJA = dr["TXT_DESCR_MOTIVO_BAJA"].ToString();
                            pCabecera.VALID_RECH = dr["VALID"].ToString();
                            lcabecera.Add(pCabecera);
                            }
                        }

                    valor = true;

                    }



                }
            catch (Exception ex)
                {

                valor = false;
                }


            return valor;
            }


        /// <summary>
        /// Builds the voiding lines from headers already loaded by
        /// ObtenerCpe_Cabecera_ComunicacionBajaBL, without another query. Each header gives one
        /// FAC_DET_BAJA in list order, carrying type, series, correlative and reason, numbered 1,
        /// 2, 3… in NUM_LIN_ITEM. An empty list gives no lines and true. A null list throws inside
        /// the try and gives false.
        /// </summary>
        public bool ObtenerCpe_Detalle_ComunicacionBajaBL( List<FAC_CABECERA> lcabecera , ref List<FAC_DET_BAJA> pDetBaja, string pcodcli)
        {
            bool valor = false;

            

            try
            {
                int cont = 0;
                for (int i=0;  i< lcabecera.Count; i++)
                    {
                    FAC_DET_BAJA det = new FAC_DET_BAJA();
                    cont = cont + 1;
                    det.COD_TIP_CPE = lcabecera[i].COD_TIP_CPE;
                    det.TXT_SERIE = lcabecera[i].TXT_SERIE;
                    det.TXT_CORRELATIVO = lcabecera[i].TXT_CORRELATIVO;
                    det.TXT_DESCR_MOTIVO_BAJA = lcabecera[i].TXT_DESCR_MOTIVO_BAJA;
                    det.NUM_LIN_ITEM = cont;
                    pDetBaja.Add(det);
                    }

                    valor = true;

            }

            catch (Exception ex)
            {

                valor = false;
            }


            return valor;
        }



        /// <summary>
        /// Runs stored procedure SP_ACTUALIZAR_A_RECHAZADO_LAS_CB for numcpe through
        /// ClsConexionMysql, bypassing ClsCpe_Cabecera_DA. It returns the execution result, or
        /// false on any exception.
        /// </summary>
        public bool ActualizarARechazadoNumCpe(string numcpe)
        {
            bool valor = false;
            ClsConexionMysql clsConexionMysql = new ClsConexionMysql();
            DataTable dt = new DataTable();

            string nombre_Sp = "SP_ACTUALIZAR_A_RECHAZADO_LAS_CB";

            try


            {

                  // Parameter names and values are parallel arrays matched by index. A new
                  // parameter needs an entry at the same position in both.
                  string[] NOMBRES_PARAMETROS = new string[1] { "pNUM_CPE" };
                  string[] valores = new string[1] { numcpe };




                   // The result comes straight from EjecutarSpConParametros; dt is passed along
                   // for that call to use.
                   valor = clsConexionMysql.EjecutarSpConParametros(nombre_Sp, NOMBRES_PARAMETROS, valores, dt);
                   // The table is disposed on both the normal and the exception path; it is never
                   // returned to the caller.
                   dt.Dispose();
              
   

            }
            catch (Exception ex)
            {
                dt.Dispose();
                valor = false;
            }


            return valor;
        }

    }
}
