using GARTALIO_BE;
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Data;

namespace GARTALIO_DA
{
    public class ClsCpe_Cabecera_DA
    {
        /// <summary>
        /// Respuesta de SUNAT de un documento de tbl_cpe_cabecera: estados, codigo y texto, fecha de
        /// recepcion (solo con respuesta) y un intento mas.
        /// </summary>
        public bool ActualizarRespuestaSunat_DA(string numCpe, string estadoDoc, string estadoSunat, string codigo, string mensaje)
        {
            DataTable dt = new DataTable();
            return new ClsConexionMysql().EjecutarConsulta(ref dt, "UPDATE tbl_cpe_cabecera SET COD_ESTADO_DOC = @doc, COD_ESTADO_SUNAT = @sunat, "
                + "COD_RPTA_ENVIO_SUNAT = @cod, TXT_RPTA_SUNAT = @msg, FECHA_RECP_SUNAT = IF(@doc = '02', NOW(), FECHA_RECP_SUNAT), "
                + "FLAG_NUM_INT = IFNULL(FLAG_NUM_INT, 0) + 1 WHERE NUM_CPE = @num",
                new MySqlParameter("@doc", estadoDoc), new MySqlParameter("@sunat", estadoSunat), new MySqlParameter("@cod", codigo),
                new MySqlParameter("@msg", mensaje), new MySqlParameter("@num", numCpe));
        }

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
        public bool ObtenerConteoRegistrosProcesoDA(string p0, ref DataTable dtLotes) { throw new NotImplementedException(); }
        public bool ObtenerCreditoCuotaDA(ref DataTable dt, string pnumcpe) { throw new NotImplementedException(); }
        public bool ObtenerDetCabeceraDA(ref DataTable dt, string pnumcpe) { throw new NotImplementedException(); }
        public bool ObtenerDetCabecera_GUIAREMISION_DA(ref DataTable dt, string pnumcpe) { throw new NotImplementedException(); }
        public bool ObtenerDetCabecera_INTERMEDIA_DA(ref DataTable dt, string TipoCpe, string pnumcpe, string codCli) { throw new NotImplementedException(); }
        public bool ObtenerDetCabecera_RETDA(ref DataTable dt, string TipoCpe, string pnumcpe, string codCli) { throw new NotImplementedException(); }
        public bool ObtenerIdCabecera(ref DataTable dtNumCpe, string tipCpe, string serie, string correlativo, string cliente) { throw new NotImplementedException(); }
        public bool ObtenerRetencionDA(ref DataTable dt, string pnumcpe) { throw new NotImplementedException(); }
    }
}
