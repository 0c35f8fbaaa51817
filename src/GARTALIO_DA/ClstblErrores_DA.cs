using GARTALIO_BE;
using System;
using System.Collections.Generic;
using System.Data;

namespace GARTALIO_DA
{
    public class ClstblErrores_DA
    {
        public bool ErroresDA(ref DataTable dtDatos) { throw new NotImplementedException(); }
    }
}
