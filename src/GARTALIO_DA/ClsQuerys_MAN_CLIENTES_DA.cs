/*
 * Reads, inserts and updates emitter clients in tbl_cliente, keyed by RUC, taking the field values
 * from an invoice header entity. Insert and update share one parameter builder, so both send the
 * same fourteen named values.
 */
using GARTALIO_BE;
using MySqlConnector;
using System.Data;

namespace GARTALIO_DA
{
    public class ClsQuerys_MAN_CLIENTES_DA
    {
        /// <summary>
        /// Returns all columns of the clients with that RUC. The boolean from the query is not
        /// passed on, so the caller sees only the table, which is empty when nothing matched.
        /// </summary>
        public DataTable CONSULTA_MAN_CLIENTES(string numruc)
        {
            DataTable dt = new DataTable();
            new ClsConexionMysql().EjecutarConsulta(ref dt, "SELECT * FROM tbl_cliente WHERE NUM_RUC_EMIS = @ruc", new MySqlParameter("@ruc", numruc));
            return dt;
        }

        /// <summary>Inserta el cliente; sin COD_CLIENTE_EMIS el codigo lo da la tabla.</summary>
        public bool INSERT_MAN_CLIENTE(FAC_CABECERA oCabecera)
        {
            DataTable dt = new DataTable();
            // NULLIF turns an empty @cod into NULL, so a blank code lets the table assign one.
            return new ClsConexionMysql().EjecutarConsulta(ref dt,
                "INSERT INTO tbl_cliente (COD_CLIENTE, NUM_RUC_EMIS, NOM_RZN_SOC_EMIS, NOM_COMER_EMIS, COD_TIP_NIF_EMIS, COD_UBI_EMIS, TXT_DMCL_FISC_EMIS, TXT_URB_EMIS, " +
                "TXT_PROV_EMIS, TXT_DPTO_EMIS, TXT_DISTR_EMIS, TXT_RESOLUCION_SUNAT, TXT_VERS_UBL, TXT_VERS_ESTRUCT_UBL) VALUES (NULLIF(@cod, ''), @ruc, @rzn, @comer, @nif, @ubi, " +
                "@dmcl, @urb, @prov, @dpto, @distr, @resol, @ubl, @estruct)", Parametros(oCabecera));
        }

        public bool UPDATE_MAN_CLIENTE(FAC_CABECERA oCabecera)
        {
            DataTable dt = new DataTable();
            // The RUC is the match key and is never changed here. @cod is sent but not used by
            // this statement.
            return new ClsConexionMysql().EjecutarConsulta(ref dt,
                "UPDATE tbl_cliente SET NOM_RZN_SOC_EMIS = @rzn, NOM_COMER_EMIS = @comer, COD_TIP_NIF_EMIS = @nif, COD_UBI_EMIS = @ubi, TXT_DMCL_FISC_EMIS = @dmcl, " +
                "TXT_URB_EMIS = @urb, TXT_PROV_EMIS = @prov, TXT_DPTO_EMIS = @dpto, TXT_DISTR_EMIS = @distr, TXT_RESOLUCION_SUNAT = @resol, TXT_VERS_UBL = @ubl, " +
                "TXT_VERS_ESTRUCT_UBL = @estruct WHERE NUM_RUC_EMIS = @ruc", Parametros(oCabecera));
        }

        private static MySqlParameter[] Parametros(FAC_CABECERA c)
        {
            return new[]
            {
                new MySqlParameter("@cod", c.COD_CLIENTE_EMIS), new MySqlParameter("@ruc", c.NUM_RUC_EMIS), new MySqlParameter("@rzn", c.NOM_RZN_SOC_EMIS),
                new MySqlParameter("@comer", c.NOM_COMER_EMIS), new MySqlParameter("@nif", c.COD_TIP_NIF_EMIS), new MySqlParameter("@ubi", c.COD_UBI_EMIS),
                new MySqlParameter("@dmcl", c.TXT_DMCL_FISC_EMIS), new MySqlParameter("@urb", c.TXT_URB_EMIS), new MySqlParameter("@prov", c.TXT_PROV_EMIS),
                new MySqlParameter("@dpto", c.TXT_DPTO_EMIS), new MySqlParameter("@distr", c.TXT_DISTR_EMIS), new MySqlParameter("@resol", c.TXT_RESOLUCION),
                new MySqlParameter("@ubl", c.TXT_VERS_UBL), new MySqlParameter("@estruct", c.TXT_VERS_ESTRUCT_UBL),
            };
        }
    }
}
