using GARTALIO_BE;
using System;
using System.Collections.Generic;
using System.Data;

namespace GARTALIO_DA
{
    public class Cls_Proceso_Carga_DA
    {
        public bool ActualizarFlagCarga_DA(int FK_NUM_CPE) { throw new NotImplementedException(); }
        public bool ActualizarFlagCarga_Intermedia_DA(int p0) { throw new NotImplementedException(); }
        public bool ConsultaClientesFacturador_DA(ref DataTable oData) { throw new NotImplementedException(); }
        public bool ConsultaClientesPortal_DA(ref DataTable oData) { throw new NotImplementedException(); }
        public bool ObjClsConsultaAnticipo_Intermedia_DA(ref DataTable Otbl, string pnumcpe) { throw new NotImplementedException(); }
        public bool ObjClsConsultaCred_Cuota_Intermedia_DA(ref DataTable Otbl, string pnumcpe) { throw new NotImplementedException(); }
        public bool ObjClsConsultaDet_BD_Intermedia_DA(ref DataTable Otbl, string pnumcpe, string codCli) { throw new NotImplementedException(); }
        public bool ObjClsConsultaRetenciones_Intermedia_DA(ref DataTable Otbl, string pnumcpe) { throw new NotImplementedException(); }
        public bool ObjClsConsulta_BD_Intermedia_DA(ref DataTable Otbl, string codCli) { throw new NotImplementedException(); }
        public bool ObjConsulta_Cargar_Anticipo_DA(ref DataTable Otbl, string pnumcpe) { throw new NotImplementedException(); }
        public bool ObjConsulta_Cargar_Anticipos_DA(ref DataTable Otbl, string pnumcpe) { throw new NotImplementedException(); }
        public bool ObjConsulta_Cargar_Credito_cuotas_DA(ref DataTable Otbl, string pnumcpe) { throw new NotImplementedException(); }
        public bool ObjConsulta_Cargar_Detalle_cabecera_DA(ref DataTable Otbl, string pnumcpe, string codCli) { throw new NotImplementedException(); }
        public bool ObjConsulta_Cargar_Detalle_cabecera_GuiaRemision_DA(ref DataTable Otbl, string pnumcpe) { throw new NotImplementedException(); }
        public bool ObjConsulta_Cargar_Retenciones_DA(ref DataTable Otbl, string pnumcpe) { throw new NotImplementedException(); }
        public bool ObjConsulta_Cargar_cabecera_DA(ref DataTable Otbl, string codCli) { throw new NotImplementedException(); }
        public bool ObjConsulta_Cargar_cabecera_GuiaRemision_DA(ref DataTable Otbl, string codCli) { throw new NotImplementedException(); }
        public bool ObjInsertar_Cpes_CB_Intermedia_DA(FAC_CABECERA_INTER oCabecera, ref string mensaje) { throw new NotImplementedException(); }
        public bool ObjInsertar_Cpes_Intermedia_DA(FAC_CABECERA_INTER oCabecera, ICollection<FAC_DET_CABECERA_INTER> ldetalles, ICollection<FAC_CREDITO_CUOTA_INTER> lcreditoCuota, ICollection<FAC_ANTICIPO_INTER> lanticipos, ref string mensaje) { throw new NotImplementedException(); }
        public bool ObjInsertar_Cpes_Notas_Intermedia_DA(FAC_CABECERA_INTER oCabecera, ICollection<FAC_DET_CABECERA_INTER> ldetalles, ICollection<FAC_CREDITO_CUOTA_INTER> listaCreditoCuota, ref string mensaje) { throw new NotImplementedException(); }
        public bool objActualizar_Flag_Carga_Facturador_DA(int p0) { throw new NotImplementedException(); }
        public bool objActualizar_Flag_Carga_Facturador_GuiaRemision_DA(string pNumCpe) { throw new NotImplementedException(); }
    }
}
