using GARTALIO_BE;
using System;
using System.Collections.Generic;
using System.Data;

namespace GARTALIO_DA
{
    public class ClsUsuario_DA
    {
        public bool Consulta_Usuario_ClienteDA(ref DataTable oData, string pusuario, string ppassword) { throw new NotImplementedException(); }
        public bool ObtenerUsuarioDA(ref DataTable dt, string pusuario, string ppassword) { throw new NotImplementedException(); }
        public bool ValidarUsuario_ActualizarResp_DA(ref DataTable dt, string pusuario, string ppassword) { throw new NotImplementedException(); }
        public bool ValidarUsuario_EnvioCpes_DA(ref DataTable dt, int pcodcliente, string pusuario, string ppassword) { throw new NotImplementedException(); }
    }
}
