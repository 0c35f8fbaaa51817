using GARTALIO_BE;
using System;
using System.Collections.Generic;
using System.Data;

namespace GARTALIO_UTIL
{
    public class Cls_Validacion_Dias_Emision
    {
        public bool ValidaDiasEmisionCPES(DateTime p0, int p1) { throw new NotImplementedException(); }
        public bool ValidaDiasEmisionResumen(DateTime FechaGeneracion) { throw new NotImplementedException(); }
    }
}
