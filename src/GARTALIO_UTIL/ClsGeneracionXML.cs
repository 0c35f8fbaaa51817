using GARTALIO_BE;
using System;
using System.Collections.Generic;
using System.Data;

namespace GARTALIO_UTIL
{
    public class ClsGeneracionXML
    {
        public bool Envio_Actualizacion_GeneracionXML(FAC_CABECERA cabecera, FAC_PARAMETROS clienteParametros) { throw new NotImplementedException(); }
        public bool GeneracionXml(FAC_CABECERA cabecera, ICollection<FAC_DET_CABECERA> detalles, ICollection<FAC_CREDITO_CUOTA> creditoCuotas, ICollection<FAC_ANTICIPO> anticipos, FAC_PARAMETROS clienteParametros) { throw new NotImplementedException(); }
        public bool GeneracionXmlGuiaRemision(FAC_CABECERA_GUIA_REMISION obj_cab, List<FAC_DET_CABECERA_GUIA_REMISION> obj_lista, FAC_PARAMETROS obj_param, string pnumcpe) { throw new NotImplementedException(); }
        public bool GeneracionXmlRET(FAC_CABECERA_RET_BE obj_cab, List<FAC_DET_CABECERA_RET_BE> obj_detalle, ref FAC_PARAMETROS obj_param, ref string pathrd, ref string xmluniquecod, string hdntipoCpe, string pnumcpe) { throw new NotImplementedException(); }
        public bool GeneracionXmlResumenBoletas(FAC_CABECERA obj_cab, ICollection<FAC_DET_RESUMEN> obj_listadet, FAC_PARAMETROS parametros, string pFechaGeneracion, string cliente, string FEC_EMIS) { throw new NotImplementedException(); }
        public bool GeneracionXmlbaja(FAC_CABECERA obj_cab, List<FAC_DET_BAJA> obj_detalle, List<FAC_CABECERA> list_num, FAC_PARAMETROS obj_param, string hdntipoCpe, string fechagen_baja, string cod_cli) { throw new NotImplementedException(); }
    }
}
