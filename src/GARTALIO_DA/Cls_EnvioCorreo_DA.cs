using GARTALIO_BE;
using System;
using System.Collections.Generic;
using System.Data;

namespace GARTALIO_DA
{
    public class Cls_EnvioCorreo_DA
    {
        public bool ActualizarEstadoCorreoErroneo_DA(string NUM_CPE) { throw new NotImplementedException(); }
        public bool ActualizarEstadoCorreo_DA(string numCpe, string codCpe, string codCli) { throw new NotImplementedException(); }
        public bool ObtenerPendienteEnvioCorreo_DA(ref DataTable OdtConsultaMysql2, string cod_cli_emis) { throw new NotImplementedException(); }
        public bool ObtieneCorreoCliente(ref DataTable oData, string num_iden_recp) { throw new NotImplementedException(); }
    }
}
