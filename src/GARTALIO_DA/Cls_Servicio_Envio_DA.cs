using GARTALIO_BE;
using System;
using System.Collections.Generic;
using System.Data;

namespace GARTALIO_DA
{
    public class Cls_Servicio_Envio_DA
    {
        public bool CambioEstadoCbResumenes(string cliente, string cadena) { throw new NotImplementedException(); }
        public bool ConsultaPendienteResumen_DA(ref DataTable pCursor, string cliente) { throw new NotImplementedException(); }
        public bool ConsultaTicket_Comunicacion_Baja_DA(ref DataTable oData, string cliente) { throw new NotImplementedException(); }
        public bool ObtenerCbResumenes(ref DataTable pCursorResumenes, string cliente) { throw new NotImplementedException(); }
        public bool ObtenerPedientesaEnvio_ComunicacionBaja_DA(ref DataTable dtPendientesEnvio, string cliente) { throw new NotImplementedException(); }
        public bool ObtenerReintentosEnvioDA(ref DataTable dtPendientesEnvio, string cliente) { throw new NotImplementedException(); }
        public bool ObtenerReintentosEnvioGuiaRemisionDA(ref DataTable dtPendientesEnvio, string cliente) { throw new NotImplementedException(); }
        public bool ObtenerReintentosEnvioRETDA(ref DataTable dtPendientesEnvio, string cliente) { throw new NotImplementedException(); }
    }
}
