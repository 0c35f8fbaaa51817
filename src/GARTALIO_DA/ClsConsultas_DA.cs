using GARTALIO_BE;
using System;
using System.Collections.Generic;
using System.Data;

namespace GARTALIO_DA
{
    public class ClsConsultas_DA
    {
        public bool ObjConsultasDetalle_Cab_DA(ref DataTable Otbl, string voucherDetaCab) { throw new NotImplementedException(); }
        public bool ObjConsultas_DA(ref DataTable Otbl, string ultimoVch) { throw new NotImplementedException(); }
    }
}
