/*
 * Tracks e-mail delivery of issued documents through FLAG_CORREO in tbl_cpe_cabecera, where '0' is
 * pending, '1' is sent and '2' is failed. The pending query selects only '0', so marking a
 * document '1' or '2' removes it from the next pending list.
 */
using GARTALIO_BE;
using GARTALIO_UTIL;
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Data;

namespace GARTALIO_DA
{
    public class Cls_EnvioCorreo_DA
    {
        /// <summary>Marca el correo del documento como fallido (FLAG_CORREO = '2'); no lanza.</summary>
        public bool ActualizarEstadoCorreoErroneo_DA(string NUM_CPE)
        {
            try
            {
                DataTable dt = new DataTable();
                // Matches on NUM_CPE alone, so every header with that number is marked, whatever
                // its type or client.
                return new ClsConexionMysql().EjecutarConsulta(ref dt, "UPDATE tbl_cpe_cabecera SET FLAG_CORREO = '2' WHERE NUM_CPE = @num", new MySqlParameter("@num", NUM_CPE));
            }
            catch (Exception ex)
            {
                ClsLog.Debug("ActualizarEstadoCorreoErroneo_DA: " + ex.Message);
                return false;
            }
        }

        /// <summary>Marca el correo del documento como enviado (FLAG_CORREO = '1').</summary>
        public bool ActualizarEstadoCorreo_DA(string numCpe, string codCpe, string codCli)
        {
            DataTable dt = new DataTable();
            // Unlike the failure mark, the three keys narrow this to one client's document of one
            // type.
            return new ClsConexionMysql().EjecutarConsulta(ref dt, "UPDATE tbl_cpe_cabecera SET FLAG_CORREO = '1' WHERE NUM_CPE = @num AND COD_TIP_CPE = @tip AND COD_CLIENTE_EMIS = @cli",
                new MySqlParameter("@num", numCpe), new MySqlParameter("@tip", codCpe), new MySqlParameter("@cli", codCli));
        }

        /// <summary>Documentos aceptados (101) o de baja (105) del cliente con el correo pendiente.</summary>
        public bool ObtenerPendienteEnvioCorreo_DA(ref DataTable OdtConsultaMysql2, string cod_cli_emis)
        {
            // The client join is inner, so a header without its emitter row is not listed. The
            // type join is left, so an unknown type still appears, with a null TXT_DESCR_CPE.
            // States other than 101 and 105 are never listed.
            return new ClsConexionMysql().EjecutarConsulta(ref OdtConsultaMysql2,
                "SELECT c.COD_ESTADO_SUNAT, c.COD_CLIENTE_EMIS, c.NUM_CPE, c.NUM_IDEN_RECP, e.NOM_RZN_SOC_EMIS, c.NOM_RZN_SOC_RECP, e.NUM_RUC_EMIS, " +
                "c.COD_TIP_CPE, t.TXT_DESCR_CPE, c.TXT_SERIE, c.TXT_CORRELATIVO, c.MNT_TOT, c.COD_MND, c.FEC_EMIS, c.TXT_CORREO_ADQUIRIENTE, c.COD_IDEN_CB " +
                "FROM tbl_cpe_cabecera c INNER JOIN tbl_cliente e ON e.COD_CLIENTE = c.COD_CLIENTE_EMIS LEFT JOIN tbl_cpe t ON t.COD_TIP_CPE = c.COD_TIP_CPE " +
                "WHERE c.COD_CLIENTE_EMIS = @cli AND c.COD_ESTADO_SUNAT IN ('101', '105') AND c.FLAG_CORREO = '0' ORDER BY c.NUM_CPE",
                new MySqlParameter("@cli", cod_cli_emis));
        }

        /// <summary>Correos del adquiriente por su numero de documento de identidad.</summary>
        public bool ObtieneCorreoCliente(ref DataTable oData, string num_iden_recp)
        {
            // DISTINCT returns each address once, even when many documents carry it. IFNULL makes
            // null and empty addresses both excluded.
            return new ClsConexionMysql().EjecutarConsulta(ref oData,
                "SELECT DISTINCT NUM_IDEN_RECP, TXT_CORREO_ADQUIRIENTE FROM tbl_cpe_cabecera WHERE NUM_IDEN_RECP = @iden AND IFNULL(TXT_CORREO_ADQUIRIENTE, '') <> ''",
                new MySqlParameter("@iden", num_iden_recp));
        }
    }
}
