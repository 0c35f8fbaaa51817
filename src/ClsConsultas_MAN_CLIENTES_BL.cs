/*
 * Thin wrappers over ClsQuerys_MAN_CLIENTES_DA, each creating a new data-access object per call.
 * Insert and update pass the FAC_CABECERA through and return the data-layer result, or false when
 * it throws. The lookup returns the data layer's table, or an empty table named Datos when the
 * query throws.
 */
using System;
using System.Data;
using GARTALIO_BE;
using GARTALIO_DA;

namespace TALLETIA
{
    public class ClsConsultas_MAN_CLIENTES_BL
    {

        public bool INSERT_MAN_CLIENTE(FAC_CABECERA oCabecera)
        {
            bool insert_cliente;

            ClsQuerys_MAN_CLIENTES_DA queryMan = new ClsQuerys_MAN_CLIENTES_DA();

            try
            {
                insert_cliente = queryMan.INSERT_MAN_CLIENTE(oCabecera);
            }
            catch ( Exception ex)
            {
                ex.ToString();
                insert_cliente = false;
            }

            return insert_cliente;
        }

        public bool UPDATE_MAN_CLIENTE(FAC_CABECERA oCabecera)
        {
            bool update_cliente;

            ClsQuerys_MAN_CLIENTES_DA queryMan = new ClsQuerys_MAN_CLIENTES_DA();
            try
            {
                update_cliente = queryMan.UPDATE_MAN_CLIENTE(oCabecera);
            }
            catch (Exception ex)
            {
                ex.ToString();
                update_cliente = false;
            }
            return update_cliente;
        }

        /// <summary>
        /// The empty table named Datos is created first so it can be returned if the query throws;
        /// on success it is replaced by the data layer's table.
        /// </summary>
        public DataTable CONSULTA_MAN_CLIENTES(string numruc)
        {
            DataTable consulta_cliente = new DataTable("Datos");

            ClsQuerys_MAN_CLIENTES_DA queryMan = new ClsQuerys_MAN_CLIENTES_DA();
            try
            {
                consulta_cliente = queryMan.CONSULTA_MAN_CLIENTES(numruc);
            }
            catch (Exception ex)
            {
                ex.ToString();
            }

            return consulta_cliente;
        }


    }
}
