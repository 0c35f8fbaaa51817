/*
 * Business-layer pass-throughs to the secondary-tables data-access class for lookup lists, plus
 * two static helpers. One helper computes the next correlative for a series, the other reads a
 * configured JSON path. Exceptions from the pass-throughs reach the caller.
 */
using System;
using System.Data;
using GARTALIO_DA;

namespace TALLETIA
{
    public class ClsTablas_Secundarias_BL
    {

        public bool ObjMonedaBL(ref DataTable oData)
        {
            ClsTablasSecundarias_DA objDA = new ClsTablasSecundarias_DA();


            return objDA.ObjMonedaDA(ref oData);

        }

        public bool ObjCorrelativoBL(ref DataTable oData)
        {
            ClsTablasSecundarias_DA objDA = new ClsTablasSecundarias_DA();


            return objDA.ObjCorrelativoDA(ref oData);
        }

        public bool ObjTipoDocumentoBL(ref DataTable oData)
        {
            ClsTablasSecundarias_DA objDA = new ClsTablasSecundarias_DA();


            return objDA.ObTipoDocumentoDA(ref oData);
        }

        public bool ObjEstadoSunatBL(ref DataTable oData)
        {
            ClsTablasSecundarias_DA objDA = new ClsTablasSecundarias_DA();

            return objDA.ObjEstadoSunatDA(ref oData);
        }

        public bool ObjEstadoDocBL(ref DataTable oData)
        {
            ClsTablasSecundarias_DA objDA = new ClsTablasSecundarias_DA();

            return objDA.ObjEstadoDocDA(ref oData);
        }

        /// <summary>
        /// With rows, the TXT_CORRELATIVO of the last row is parsed and incremented, then the
        /// result is left-padded with zeros to eight characters. For example, "00000041" becomes 42
        /// and is returned as "00000042". With no rows, "001" pads to "00000001". A non-numeric
        /// value makes Convert.ToInt32 throw, and nothing here catches it.
        /// </summary>
        public static string ObtenerUltimoCorrelativoBL(string ptipocpe, string pserie, string codEmis)
        {
            DataTable dt = new DataTable();
            string correlativo = "";
            ClsTablasSecundarias_DA cls_Sec = new ClsTablasSecundarias_DA();
            cls_Sec.ObetenerUltimoCorrelativoDA(ref dt, ptipocpe, pserie, codEmis);

            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    correlativo = dr["TXT_CORRELATIVO"].ToString();
                }
                correlativo = (Convert.ToInt32(correlativo) + 1).ToString();
            }
            else
            {
                correlativo = "001";
            }

            correlativo = correlativo.PadLeft(8, '0');
            return correlativo;
        }

        /// <summary>
        /// Returns the value column of the last row, or an empty string when there are no rows or
        /// the query throws; a caller cannot tell those two cases apart.
        /// </summary>
        public static string ObtenerRutaJson_BL(string cod_parametro)
        {
            DataTable dt = new DataTable();
            string rutaJson = "";
            try
            {
                ClsTablasSecundarias_DA objDA = new ClsTablasSecundarias_DA();
                objDA.ObtenerRutaJson_DA(ref dt,cod_parametro);

                if(dt.Rows.Count>0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        rutaJson = dr["TXT_VALOR_PARAMETRO"].ToString();
                    }

                }


            }
            catch(Exception ex )
            {
                string error = ex.ToString();
            }

            return rutaJson;

        }

    }
}
