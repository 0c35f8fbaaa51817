using GARTALIO_BE;
using System;
using System.Collections.Generic;
using System.Data;
using GARTALIO_UTIL;
using MySqlConnector;

namespace GARTALIO_DA
{
    public class ClsConsultas_DA
    {
        /// <summary>Los llamadores no capturan errores: se registran y se devuelve false.</summary>
        private static bool Consultar(ref DataTable dt, string sql, MySqlParameter parametro)
        {
            try
            {
                return new ClsConexionMysql().EjecutarConsulta(ref dt, sql, parametro);
            }
            catch (Exception ex)
            {
                ClsLog.Debug("Error en la extraccion: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Lineas de los comprobantes listos de la BD intermedia posteriores al voucher dado ("" = todos);
        /// el voucher es la clave intermedia (NUM_VOUCHER).
        /// </summary>
        public bool ObjConsultasDetalle_Cab_DA(ref DataTable Otbl, string voucherDetaCab)
        {
            return Consultar(ref Otbl, "SELECT d.*, d.NUM_CPE_INTERMEDIA AS NUM_VOUCHER FROM tbl_inter_detalle d "
                + "JOIN tbl_inter_cabecera c ON c.NUM_CPE_INTERMEDIA = d.NUM_CPE_INTERMEDIA WHERE c.FLAG_CARGA = 2 AND d.NUM_CPE_INTERMEDIA > @vch ORDER BY d.NUM_CPE_INTERMEDIA, d.NUM_LIN_ITEM",
                new MySqlParameter("@vch", voucherDetaCab == "" ? "0" : voucherDetaCab));
        }

        /// <summary>
        /// Cabeceras listas de la BD intermedia posteriores al ultimo voucher ya en el portal ("" = todas),
        /// con las columnas que copia ObjInsertarTblCabeceraMysql_BL.
        /// </summary>
        public bool ObjConsultas_DA(ref DataTable Otbl, string ultimoVch)
        {
            return Consultar(ref Otbl, "SELECT *, NUM_CPE_INTERMEDIA AS NUM_VOUCHER, '' AS COD_ERROR_SUNAT FROM tbl_inter_cabecera "
                + "WHERE FLAG_CARGA = 2 AND NUM_CPE_INTERMEDIA > @vch ORDER BY NUM_CPE_INTERMEDIA", new MySqlParameter("@vch", ultimoVch == "" ? "0" : ultimoVch));
        }
    }
}
