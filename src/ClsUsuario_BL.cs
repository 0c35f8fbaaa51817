/*
 * Checks user credentials and fetches user-client data through the user data-access class, turning
 * each outcome into a boolean. The checking methods read a "contar" column from the first returned
 * row and count the string "1" as success.
 */
using System;
using System.Data;
using GARTALIO_DA;

namespace TALLETIA
{
    public class ClsUsuario_BL
    {
        /// <summary>
        /// With exactly one row, "contar" equal to "1" decides the result and overrides the
        /// data-access flag. With zero rows or several, the query flag is returned unchanged.
        /// Exceptions are not caught here.
        /// </summary>
        public bool ObtenerUsuarioBL(string pusuario, string ppassword)
        {
            bool bResul = false;
            DataTable dt = new DataTable();
            ClsUsuario_DA objDA = new ClsUsuario_DA();

            bResul = objDA.ObtenerUsuarioDA(ref dt, pusuario, ppassword);

            if (dt.Rows.Count == 1)
            {
                if (dt.Rows[0]["contar"].ToString().Equals("1"))
                {
                    bResul = true;
                }
                else
                {
                    bResul = false;
                }
            }

            return bResul;
        }

        public bool Consulta_Usuario_ClienteBL(ref DataTable oData, string pusuario, string ppassword)
        {
            bool flag = false;
            ClsUsuario_DA obj = new ClsUsuario_DA();

            try
            {

                flag = obj.Consulta_Usuario_ClienteDA(ref oData, pusuario, ppassword);
            }
            catch (Exception ex)
            {
                string error = ex.ToString();
                flag = false;
            }

            return flag;
        }

        /// <summary>
        /// Row 0 is read without checking the count, so an empty table throws and the catch turns
        /// it into false, the same result as a count other than "1".
        /// </summary>
        public bool ValidarUsuario_EnvioCpes_BL(int pcodcliente, string pusuario, string ppassword)
        {
            bool bResul = false;
            ClsUsuario_DA objDA = new ClsUsuario_DA();
            DataTable dt = new DataTable();

            try
            {

                bResul = objDA.ValidarUsuario_EnvioCpes_DA(ref dt, pcodcliente, pusuario, ppassword);

                if (dt.Rows[0]["contar"].ToString().Equals("1"))
                {
                    bResul = true;
                }
                else
                {
                    bResul = false;
                }
            }
            catch (Exception ex)
            {
                string error = ex.ToString();
                bResul = false;
            }

            return bResul;
        }

        /// <summary>
        /// Only the data-access flag decides the result; the filled table is not read here.
        /// </summary>
        public bool ValidarUsuario_ActualizarResp_BL(string pusuario, string ppassword)
        {

            bool bResul = false;
            ClsUsuario_DA objDA = new ClsUsuario_DA();
            DataTable dt = new DataTable();

            try
            {

                bResul = objDA.ValidarUsuario_ActualizarResp_DA(ref dt, pusuario, ppassword);

                
            }
            catch (Exception ex)
            {
                string error = ex.ToString();
                bResul = false;
            }

            return bResul;
        }

    }
}
