using GARTALIO_BE;
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Data;

namespace GARTALIO_DA
{
    public class ClsCpe_Cabecera_DA
    {
        public bool Actualizar_FechaEnvio_SunatRetencion_DA(string numCpe, string codCli) { throw new NotImplementedException(); }
        public bool Actualizar_FechaEnvio_Sunat_DA(string numCpe) { throw new NotImplementedException(); }
        public bool Actualizar_FechaEnvio_Sunat_GuiaRemision_DA(string numCpe) { throw new NotImplementedException(); }
        public bool ObtenerAnticiposDA(ref DataTable dt, string pnumcpe) { throw new NotImplementedException(); }
        public bool ObtenerCabeceraDA(ref DataTable dt, string TipoCpe, string pnumcpe) { throw new NotImplementedException(); }
        public bool ObtenerCabeceraPDF_DA(ref DataTable dt, string pRuc, string pTipodoc, string pSerie, string pCorrelativo, string pCliente) { throw new NotImplementedException(); }
        public bool ObtenerCabeceraRETDA(ref DataTable dt, string TipoCpe, string pnumcpe, string codCli) { throw new NotImplementedException(); }
        public bool ObtenerCabeceraResumenBolDA(ref DataTable dt, ref DataTable dtParametroNumCpeIntermedia, string pfechaemision, string codCli) { throw new NotImplementedException(); }
        public bool ObtenerCabecera_ComunicacionBajaDA(ref DataTable dt, string TipoCpe, string fechaemis_min, string fechagen_baja, string pcodcli) { throw new NotImplementedException(); }
        public bool ObtenerCabecera_GUIAREMISION_DA(ref DataTable dt, string pnumcpe) { throw new NotImplementedException(); }
        /// <summary>
        /// Cuenta (inProc) los documentos aun sin respuesta de SUNAT recibidos antes de fechaCorte; sin fila cuando no hay.
        /// </summary>
        public bool ObtenerConteoRegistrosProcesoDA(string fechaCorte, ref DataTable dtLotes)
        {
            return new ClsConexionMysql().EjecutarConsulta(ref dtLotes, "SELECT COUNT(*) AS inProc FROM tbl_cpe_cabecera " +
                "WHERE COD_ESTADO_DOC = '01' AND FEC_RECP_DOC1 < @corte HAVING COUNT(*) > 0", new MySqlParameter("@corte", fechaCorte));
        }
        public bool ObtenerCreditoCuotaDA(ref DataTable dt, string pnumcpe) { throw new NotImplementedException(); }
        public bool ObtenerDetCabeceraDA(ref DataTable dt, string pnumcpe) { throw new NotImplementedException(); }
        public bool ObtenerDetCabecera_GUIAREMISION_DA(ref DataTable dt, string pnumcpe) { throw new NotImplementedException(); }
        public bool ObtenerDetCabecera_INTERMEDIA_DA(ref DataTable dt, string TipoCpe, string pnumcpe, string codCli) { throw new NotImplementedException(); }
        public bool ObtenerDetCabecera_RETDA(ref DataTable dt, string TipoCpe, string pnumcpe, string codCli) { throw new NotImplementedException(); }
        public bool ObtenerIdCabecera(ref DataTable dtNumCpe, string tipCpe, string serie, string correlativo, string cliente) { throw new NotImplementedException(); }
        public bool ObtenerRetencionDA(ref DataTable dt, string pnumcpe) { throw new NotImplementedException(); }
    }
}
