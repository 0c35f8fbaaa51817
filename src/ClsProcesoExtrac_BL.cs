/*
 * Runs the two voucher-based queries of ClsConsultas_BL, header first and then detail-header, each
 * into a fresh local DataTable; an exception from either query reaches the caller.
 */
using System.Data;
using GARTALIO_BE;
using GARTALIO_DA;
using GARTALIO_UTIL;

namespace TALLETIA
{
    public class ClsProcesoExtrac_BL
    {
        public bool ObjProcesoExtraccion()
        {
            bool result = false;
            ClsConsultas_BL consultaBL = new ClsConsultas_BL();
            DataTable objtblMysql = new DataTable();
            DataTable objtblMysqlDetalleCabecera = new DataTable();


            consultaBL.ClsConsulta_BL(ref objtblMysql);
            consultaBL.ClsConsultaDetalleCabecera_BL(ref objtblMysqlDetalleCabecera);


            return result;

        }
    }
}
