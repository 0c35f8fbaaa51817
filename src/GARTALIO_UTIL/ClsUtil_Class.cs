using GARTALIO_BE;
using GARTALIO_DA;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace GARTALIO_UTIL
{
    /// <summary>
    /// Estados del resumen diario y de la comunicacion de baja, y consulta de sus tickets en SUNAT.
    /// </summary>
    public class ClsUtil_Class
    {
        /// <summary>
        /// Deja los documentos de la lista (claves separadas por comas) con el estado del documento, el de
        /// SUNAT y el codigo de respuesta dados. El ultimo argumento no se usa: su unico llamador pasa "1".
        /// </summary>
        public bool ActualizarEstadoDocSunatRsptSunat_BL(string cCadenaCpe, string estadoDoc, string estadoSunat, string codigo, string p4)
        {
            return new Cls_Servicio_Envio_DA().ActualizarRespuestaLista_DA(cCadenaCpe, null, null, null, estadoDoc, estadoSunat, codigo, "");
        }

        /// <summary>
        /// getStatus del ticket de una comunicacion de baja: aceptada, sus documentos (claves NUM_CPE_MIN a
        /// NUM_CPE_MAX con ese ticket) quedan de baja ("105"); rechazada, en "104". False sin respuesta.
        /// </summary>
        public bool CosultarTicket_Baja_Util(Tuple<FAC_CABECERA, ICollection<FAC_DET_CABECERA>> tuple, FAC_PARAMETROS oParametros, FAC_CDR dataCdr, string cliente, string NUM_CPE_MIN, string NUM_CPE_MAX, string ticket)
        {
            return Responder(oParametros, ticket, NUM_CPE_MIN, NUM_CPE_MAX, "105");
        }

        /// <summary>
        /// getStatus de cada ticket de resumen diario del cliente aun sin respuesta: sus documentos quedan
        /// aceptados ("101", "105" las bajas) o rechazados ("104"). False si alguno quedo sin respuesta.
        /// </summary>
        public bool CosultarTicket_Resum_Util(FAC_PARAMETROS oParametros, string cliente)
        {
            DataTable tickets = new DataTable();
            new Cls_Servicio_Envio_DA().ConsultaTicket_Resumen_DA(ref tickets, cliente);
            bool respondidos = true;
            foreach (DataRow fila in tickets.Rows)
                respondidos &= Responder(oParametros, fila["TICKET_ID_RECEP_SUNAT"].ToString(), fila["NUM_CPE_MIN"].ToString(), fila["NUM_CPE_MAX"].ToString(), "101");
            return respondidos;
        }

        public string TotalNumCpesResumen(ICollection<FAC_DET_RESUMEN> obj_listadet)
        {
            return string.Join(",", obj_listadet.Select(d => d.NUM_CPE));
        }

        private static bool Responder(FAC_PARAMETROS parametros, string ticket, string numMin, string numMax, string aceptado)
        {
            (string Estado, string Codigo, string Mensaje) respuesta = ClsGeneracionXML.ConsultarTicket(parametros, ticket);
            ClsLog.Debug(string.Format("Ticket {0}: {1} {2} {3}", ticket, respuesta.Estado, respuesta.Codigo, respuesta.Mensaje));
            if (respuesta.Estado == null)
                return false;
            return new Cls_Servicio_Envio_DA().ActualizarRespuestaLista_DA(null, ticket, numMin, numMax, "02", respuesta.Estado == "101" ? aceptado : respuesta.Estado, respuesta.Codigo, respuesta.Mensaje);
        }
    }
}
