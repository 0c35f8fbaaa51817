/*
 * Reads pipe-delimited text files and loads each one, through the business-layer load object, into
 * intermediate storage. Each source file is then moved to a success, observation or error folder.
 * LeerArchivos works through the client list, then the configured file extensions, then the
 * matching files in each client's input folder. It parses a file from its first line whose
 * identifier is FC/BC, CC/DC or CB, and each of these has its own field layout and insert call.
 * Lines after an FC/BC or CC/DC header supply advances, installments, a retention and detail
 * items, and the header's client code must equal the current client's code.
 */
using log4net;
using GARTALIO_BE;
using GARTALIO_UTIL;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace TALLETIA
{
    /// <summary>
    /// Concrete reader for the ClsIntegracionLectura base, which declares Version and LeerArchivos
    /// as overridable; it keeps no fields of its own, and all parsing and routing happens inside
    /// LeerArchivos.
    /// </summary>
    public class LecturaTxt : ClsIntegracionLectura
    {
        /// <summary>
        /// Fixed label for the layout this reader handles; it is a constant and does not change
        /// with any file that is read.
        /// </summary>
        public override string Version
        {
            get
            {
                return "Sunat: UBL 2.1 + ICBPER";
            }
        }

        /// <summary>
        /// A failure outside the per-file handler, such as a missing folder or a failed database
        /// query, is logged for that client and the run goes on with the next client; only a
        /// failure reading the client list ends up in the outer catch.
        /// </summary>
        public override void LeerArchivos()
        {
            try
            {
                // Both business-layer objects are created once and reused for every client,
                // extension and file of the run.
                Cls_Proceso_Carga_BL objProcesoCarga = new Cls_Proceso_Carga_BL();
                Cls_Consulta_BD_Intermedia_BL objConsulta = new Cls_Consulta_BD_Intermedia_BL();

                // dtExtensiones is created once and passed by reference to each client's extension
                // query, so the same table instance is reused across all clients.
                DataTable dtExtensiones = new DataTable();
                DataTable dtClientesPortal = new DataTable();
                // Each row must supply COD_CLIENTE and NUM_RUC_EMIS, which are read below by
                // column name; a missing column throws inside the per-client try and skips that
                // client.
                objProcesoCarga.ConsultaClientesPortal_BL(ref dtClientesPortal);
                ClsLog.Debug("Cantidad de clientes:" + dtClientesPortal.Rows.Count);

                // Clients are handled one after another; a failure with one client is logged below
                // and does not stop the loop.
                foreach (DataRow drClientes in dtClientesPortal.Rows)
                {
                    try
                    {
                    // Created fresh for each client, so one client's folder paths and extension
                    // list never carry over to the next.
                    FAC_PARAMETROS obj = new FAC_PARAMETROS();
                    // Filled by the extension query; each entry's Nombre is used as the file-name
                    // suffix searched for in the client's folder.
                    List<DATOS> datos = new List<DATOS>();

                	// This COD_CLIENTE value is what each header line's client field is compared
                	// against below.
                	ClsLog.Debug("Cliente N°:" +drClientes["COD_CLIENTE"].ToString());
                    // The extension list is requested again for every client and no client code is
                    // passed, so every client is searched with whatever list the query returns.
                    objConsulta.ObtenerExtension_Archivo_BL(ref dtExtensiones, ref datos);
                    // Fills VRutaFiles, the input folder, plus the success, observation and error
                    // folders that each file of this client is routed to.
                    objConsulta.ObtenerParametrosRutasFiles_BL(ref obj, drClientes["COD_CLIENTE"].ToString());

                    foreach (var itemEx in datos)
                    {
                        // Logged once per extension entry, before the folder search.
                        ClsLog.Debug("Se obtuvieron extensiones");
                        // Keeps files whose names start with the client's RUC and end with the
                        // extension name, since ? and * together match zero or more characters in
                        // a .NET search pattern; for a RUC 20123456789 and a name .txt the pattern
                        // is 20123456789?*.txt.
                        string[] files = Directory.GetFiles($@"{obj.VRutaFiles}", $@"{drClientes["NUM_RUC_EMIS"].ToString()}?*{ itemEx.Nombre}");
                        
						ClsLog.Debug("Archivos a procesar" + files.Count().ToString());

                        foreach (string fileX in files)
                        {
                            // Only the bare name is kept, because every move and log call below
                            // rebuilds the location from the client's folder settings.
                            string vNombreArchivo = Path.GetFileName(fileX);
                            ClsLog.Debug("Nombre de archivo" + vNombreArchivo);

                            // The whole file is read into memory before parsing, so the lookahead
                            // loops below can index any later line and the reader is closed before
                            // the file is moved.
                            StreamReader dr = new StreamReader(fileX);

                            string line = "";
                            string Mensaje = "";
                            
                            List<string> Lines = new List<string>();
                            // Reads until ReadLine returns null at end of file; every line is kept
                            // as it is, blank lines included.
                            while (line != null)
                            {
                                line = dr.ReadLine();

                                if (line != null)
                                {
                                    Lines.Add(line);
                                }
                            }
                            dr.Close();
                            dr.Dispose();

                            // An empty file is neither parsed nor moved, so it stays in the input
                            // folder.
                            if (Lines.Count > 0)
                            {
                                // Stops at the first line with a known header: every header branch
                                // and the catch clear Lines, so the next check against Lines.Count
                                // fails. Lines with any other identifier are passed over without a
                                // move, and a file with no known header is left in place.
                                for (int i = 0; i < Lines.Count; i++)
                                {
                                    // New collections are made for each line, but only a line that
                                    // matches a header branch fills them.
                                    List<FAC_ANTICIPO_INTER> objAnticipos = new List<FAC_ANTICIPO_INTER>();
                                    List<FAC_CREDITO_CUOTA_INTER> ListCuotas = new List<FAC_CREDITO_CUOTA_INTER>();
                                    List<FAC_DET_CABECERA_INTER> ListDetalle = new List<FAC_DET_CABECERA_INTER>();
                                    FAC_CABECERA_INTER objCabecera = new FAC_CABECERA_INTER();

                                    // Fields are positional and Split keeps empty fields, so |||
                                    // still yields empty strings that keep the indexes aligned. A
                                    // line shorter than its branch expects throws
                                    // IndexOutOfRangeException, and the catch below sends the file
                                    // to the error folder, except for the optional trailing fields
                                    // that have their own try blocks.
                                    string[] vdatos = Lines[i].Split('|');

                                    string identificador = vdatos[0];
                                    ClsLog.Debug($@"el identificador del: {i} es : {identificador}");

                                    try
                                    {
                                        // FC and BC share one layout and one insert call that also
                                        // takes the advance list.
                                        if (identificador.Equals("FC") || identificador.Equals("BC"))
                                        {
                                            // Field 9 must equal the current client's COD_CLIENTE;
                                            // a file whose name carries this client's RUC but
                                            // whose header holds another code is sent to the error
                                            // folder through the catch below.
                                            if (vdatos[9] != drClientes["COD_CLIENTE"].ToString())
                                            {
                                                throw new InvalidOperationException("El codigo del cliente generado no coincide con el establecido.");
                                            }

                                            objCabecera.FEC_EMIS = vdatos[1];
                                            objCabecera.HORA_EMIS = vdatos[2];
                                            objCabecera.TXT_SERIE = vdatos[3];
                                            objCabecera.TXT_CORRELATIVO = vdatos[4];
                                            objCabecera.COD_TIP_CPE = vdatos[5];
                                            objCabecera.COD_MND = vdatos[6];
                                            // Field 7 is passed over in this layout and the
                                            // scenario code is always 01 here, whereas the CC/DC
                                            // branch reads it from field 7.
                                            objCabecera.COD_TIP_ESCENARIO = "01";
                                            objCabecera.TXT_PLACA = vdatos[8];
                                            objCabecera.COD_CLIENTE_EMIS =  vdatos[9];
                                            objCabecera.NUM_RUC_EMIS = vdatos[10];
                                            objCabecera.NOM_RZN_SOC_EMIS = vdatos[11];
                                            objCabecera.COD_TIP_NIF_EMIS = vdatos[12];
                                            objCabecera.COD_LOC_EMIS = vdatos[13];
                                            objCabecera.COD_UBI_EMIS = vdatos[14];
                                            objCabecera.TXT_DMCL_FISC_EMIS = vdatos[15];
                                            objCabecera.TXT_URB_EMIS = vdatos[16];
                                            objCabecera.TXT_PROV_EMIS = vdatos[17];
                                            objCabecera.TXT_DPTO_EMIS = vdatos[18];
                                            objCabecera.TXT_DISTR_EMIS = vdatos[19];
                                            objCabecera.NUM_IDEN_RECP = vdatos[20];
                                            objCabecera.COD_TIP_NIF_RECP = vdatos[21];
                                            objCabecera.NOM_RZN_SOC_RECP = vdatos[22];
                                            objCabecera.TXT_DMCL_FISC_RECEP = vdatos[23];
                                            objCabecera.TXT_CORREO_ADQUIRIENTE = vdatos[24];
                                            // The amount fields 25 to 35 and 38 go through
                                            // RemoveSpecialCharactersForDecimal, while the CC/DC
                                            // branch copies its amount fields unchanged.
                                            objCabecera.MNT_TOT_GRAVADAS = Cls_Formatear_Archivos_Planos.RemoveSpecialCharactersForDecimal(vdatos[25]);
                                            objCabecera.MNT_TOT_INAFECTAS = Cls_Formatear_Archivos_Planos.RemoveSpecialCharactersForDecimal(vdatos[26]);
                                            objCabecera.MNT_TOT_EXONERADAS = Cls_Formatear_Archivos_Planos.RemoveSpecialCharactersForDecimal(vdatos[27]);
                                            objCabecera.MNT_TOT_GRATUITAS = Cls_Formatear_Archivos_Planos.RemoveSpecialCharactersForDecimal(vdatos[28]);
                                            objCabecera.MNT_TOT_DESC_GLOBAL = Cls_Formatear_Archivos_Planos.RemoveSpecialCharactersForDecimal(vdatos[29]);
                                            objCabecera.MNT_TOT_IGV = Cls_Formatear_Archivos_Planos.RemoveSpecialCharactersForDecimal(vdatos[30]);
                                            objCabecera.MNT_TOT_IGV_ISC = Cls_Formatear_Archivos_Planos.RemoveSpecialCharactersForDecimal(vdatos[31]);
                                            objCabecera.MNT_TOT_BASE_IMPONIBLE = Cls_Formatear_Archivos_Planos.RemoveSpecialCharactersForDecimal(vdatos[32]);
                                            objCabecera.MNT_TOT_PERCEPCION = Cls_Formatear_Archivos_Planos.RemoveSpecialCharactersForDecimal(vdatos[33]);
                                            objCabecera.MNT_TOT_A_PERCIBIR = Cls_Formatear_Archivos_Planos.RemoveSpecialCharactersForDecimal(vdatos[34]);
                                            objCabecera.MNT_TOT = Cls_Formatear_Archivos_Planos.RemoveSpecialCharactersForDecimal(vdatos[35]);
                                            objCabecera.COD_OPERACION = vdatos[36];
                                            objCabecera.PORCENTAJE_DSCTO = vdatos[37];

                                            objCabecera.MNT_ANTICIPO = Cls_Formatear_Archivos_Planos.RemoveSpecialCharactersForDecimal(vdatos[38]);
                                            // Field 39 and all later fields of this layout are
                                            // copied as text, without the decimal helper.
                                            objCabecera.MNT_OTROS_CARGOS = vdatos[39];
                                            objCabecera.TIPO_PERCEPCION = vdatos[40];
                                            objCabecera.PORCENTAJE_PERCEPCION = vdatos[41];
                                            objCabecera.TIPO_CAMBIO = vdatos[42];
                                            objCabecera.TXT_CONDICION_PAGO = vdatos[43];
                                            objCabecera.FLAG_PAGADO = vdatos[44];
                                            objCabecera.OBSERVACIONES = vdatos[45];
                                            objCabecera.ORDEN_COMPRA = vdatos[46];
                                            objCabecera.GUIA_REMISION = vdatos[47];
                                            objCabecera.FLAG_ENVIO_AUTOMATICO = vdatos[48];
                                            //DATOS DE GUIA
                                            objCabecera.GUIA_TXT_COD_UBIG = vdatos[49];
                                            objCabecera.GUIA_TXT_DMCL_FISC = vdatos[50];
                                            objCabecera.GUIA_TXT_URB = vdatos[51];
                                            objCabecera.GUIA_TXT_PROV = vdatos[52];
                                            objCabecera.GUIA_TXT_DPTO = vdatos[53];
                                            objCabecera.GUIA_TXT_DISTR = vdatos[54];
                                            objCabecera.GUIA_TXT_PAIS = vdatos[55];
                                            objCabecera.GUIA_COD_UBIG_LLEGDA = vdatos[56];
                                            objCabecera.GUIA_TXT_DMCL_FISC_LLEGDA = vdatos[57];
                                            objCabecera.GUIA_TXT_URB_LLEGDA = vdatos[58];
                                            objCabecera.GUIA_TXT_PROV_LLEGDA = vdatos[59];
                                            objCabecera.GUIA_TXT_DPTO_LLEGDA = vdatos[60];
                                            objCabecera.GUIA_TXT_DISTR_LLEGDA = vdatos[61];
                                            objCabecera.GUIA_TXT_PAIS_LLEGDA = vdatos[62];
                                            objCabecera.GUIA_TXT_PLACA_AUTO_TRNSP = vdatos[63];
                                            objCabecera.GUIA_TXT_CERT_AUTO_TRNSP = vdatos[64];
                                            objCabecera.GUIA_TXT_MARCA_AUTO_TRNSP = vdatos[65];
                                            objCabecera.GUIA_TXT_LIC_COND_TRNSP = vdatos[66];
                                            objCabecera.GUIA_TXT_RUC_TRNSP = vdatos[67];
                                            objCabecera.GUIA_TXT_COD_OTR_TRNSP = vdatos[68];
                                            objCabecera.GUIA_TXT_RZN_SCL_TRNSP = vdatos[69];
                                            objCabecera.GUIA_TXT_COD_MOD_TRNSP = vdatos[70];
                                            objCabecera.GUIA_MNT_TOTAL_BRUTO = vdatos[71];
                                            objCabecera.GUIA_COD_UNID_MED = vdatos[72];
                                            objCabecera.DATO_EXTRA_1 = vdatos[73];
                                            objCabecera.DATO_EXTRA_2 = vdatos[74];
                                            objCabecera.DATO_EXTRA_3 = vdatos[75];
                                            objCabecera.DATO_EXTRA_4 = vdatos[76];
                                            //DATOS DE EXPORTACION
                                            objCabecera.MARCA_EXPOR = vdatos[77];
                                            objCabecera.ORIGEN_EXPOR = vdatos[78];
                                            objCabecera.DESPACHO_EXPOR = vdatos[79];
                                            objCabecera.SOLDTO_EXPOR = vdatos[80];
                                            objCabecera.SHIPTO_EXPOR = vdatos[81];
                                            objCabecera.NUMEROCAJAS_EXPOR = vdatos[82];
                                            objCabecera.PESOBRUTO_EXPOR = vdatos[83];
                                            objCabecera.PESONETO_EXPOR = vdatos[84];
                                            objCabecera.VOLUMEN_EXPOR = vdatos[85];
                                            objCabecera.FEC_VENCI = vdatos[86];
                                            // An empty due date is stored as null instead of an
                                            // empty string.
                                            if (objCabecera.FEC_VENCI.Length == 0)
                                            {
                                                objCabecera.FEC_VENCI = null;
                                            }

                                            // Fields 87 to 92 fill the DETRAC group and bank
                                            // account, and fields 93 to 95 hold a single advance
                                            // reference on the header itself, separate from the AN
                                            // lines read below.
                                            objCabecera.MNT_TOT_DETRAC = vdatos[87];
                                            objCabecera.PERCENT_DETRAC = vdatos[88];
                                            objCabecera.DESCRIP_DETRAC = vdatos[89];
                                            objCabecera.NUM_CTA_BN = vdatos[90];
                                            objCabecera.TIP_DETRAC = vdatos[91];
                                            objCabecera.INFOS_DETRAC = vdatos[92];
                                            objCabecera.TXT_SERIE_ANTICIPO = vdatos[93];
                                            objCabecera.TXT_CORRELATIVO_ANTICIPO = vdatos[94];
                                            objCabecera.TXT_COD_CPE_ANTICIPO = vdatos[95];

                                            //---ICBPER ---------//
                                            try{
                                                // Field 96 is optional: on a line with only 96
                                                // fields the index throws, the empty catch swallows
                                                // it, and MNT_TOT_ICBPER keeps the value a new
                                                // FAC_CABECERA_INTER gives it.
                                                objCabecera.MNT_TOT_ICBPER = vdatos[96];
                                            }
                                            catch { }

                                            //Nuevo campo en v6
                                            try
                                            {
                                                // Fields 97 and 98 are optional. Only the value 2 in
                                                // field 97 keeps both fields as read; any other
                                                // value forces 1 and 0.00, so fields 97 and 98
                                                // holding 3 and 150.00 are stored as 1 and 0.00.
                                                objCabecera.COD_TIP_FRMPGO = vdatos[97];
                                                objCabecera.MNTO_CRDT_TTAL = vdatos[98];

                                                if (vdatos[97] == "2")
                                                {
                                                    objCabecera.COD_TIP_FRMPGO = vdatos[97];
                                                    objCabecera.MNTO_CRDT_TTAL = vdatos[98];
                                                }
                                                else
                                                {
                                                    objCabecera.COD_TIP_FRMPGO = "1";
                                                    objCabecera.MNTO_CRDT_TTAL = "0.00";
                                                }

                                            }
                                            catch
                                            {
                                                // Reached when field 97 or 98 is missing: the form
                                                // falls back to 1 and MNTO_CRDT_TTAL is left at its
                                                // default.
                                                objCabecera.COD_TIP_FRMPGO = "1";
                                            }
                                            //---ICBPER ---------//
                                            int y = 1;
                                            // Collects the run of AN lines right after the header;
                                            // the first line of any other type ends it, so an AN
                                            // line placed later in the file is not read as an
                                            // advance.
                                            for (int j = y; j < Lines.Count; j++)
                                            {
                                                string[] datoslis = Lines[j].Split('|');
                                                if (datoslis[0] != "AN")
                                                {
                                                    break;
                                                }
                                                y++;
                                                FAC_ANTICIPO_INTER objAnticipo = new FAC_ANTICIPO_INTER();
                                                objAnticipo.Txt_serie_anticipo = datoslis[1];
                                                objAnticipo.Txt_correlativo_anticipo = datoslis[2];
                                                objAnticipo.Mnt_anticipo = datoslis[3];
                                                objAnticipo.Cod_afectacion_igv = datoslis[4];
                                                objAnticipo.Txt_cod_cpe_anticipo = datoslis[5];
                                                objAnticipos.Add(objAnticipo);
                                            }

                                            //enlistar cuotas
                                            for (int k = y; k < Lines.Count; k++)
                                            {
                                                // Installment run: starting where the advances
                                                // ended, it takes consecutive FFD or BFD lines,
                                                // reading number, amount and date from fields 1 to
                                                // 3, and it stops at the first other type.
                                                string[] datoslis = Lines[k].Split('|');
                                                string tipo = datoslis[0];

                                                if (tipo != "FFD" && tipo!= "BFD")
                                                {
                                                    break;
                                                }

                                                y++;
                                                FAC_CREDITO_CUOTA_INTER objCuota = new FAC_CREDITO_CUOTA_INTER();
                                                objCuota.NUM_CUOTA = datoslis[1];
                                                objCuota.MNTO_CRDT_CTA = datoslis[2];
                                                objCuota.FCH_CTA = datoslis[3];
                                                ListCuotas.Add(objCuota);
                                            }

                                            //enlistar Retenciones
                                            for (int r = y; r < Lines.Count; r++)
                                            {
                                                // Consecutive FRD lines fill the one set of
                                                // retention fields on the header, so with two FRD
                                                // lines only the second line's values remain.
                                                string[] datoslis = Lines[r].Split('|');
                                                string tipo = datoslis[0];

                                                if (tipo != "FRD")
                                                {
                                                    break;
                                                }

                                                y++;
                                                objCabecera.RETENCION_CODIGO = datoslis[1];
                                                objCabecera.RETENCION_FACTOR = datoslis[2];
                                                objCabecera.RETENCION_BASE = datoslis[3];
                                                objCabecera.RETENCION_MONTO = datoslis[4];
                                            }
                                            // Unlike the runs above, this scan does not stop at
                                            // other types: every FD or BD line from y to the end
                                            // becomes a detail and any other line is passed over.
                                            // Trace for FC, AN, AN, FFD, FD, FD: advances leave y
                                            // at 3, the installment leaves it at 4, the retention
                                            // run stops at the first FD, and list indexes 4 and 5
                                            // give two details.
                                            for (int j = y; j < Lines.Count; j++)
                                            {
                                                string[] datoslis = Lines[j].Split('|');
                                                string tipo = datoslis[0];

                                                if (tipo == "FD" || tipo == "BD")
                                                {
                                                    FAC_DET_CABECERA_INTER objDetalle = new FAC_DET_CABECERA_INTER();
                                                    // Fields 1 to 18 are required; a shorter detail line
                                                    // throws and sends the whole file to the error
                                                    // folder.
                                                    objDetalle.NUM_LIN_ITEM = datoslis[1];
                                                    objDetalle.COD_UNID_ITEM = datoslis[2];
                                                    objDetalle.CANT_UNID_ITEM = datoslis[3];
                                                    objDetalle.VAL_VTA_ITEM = datoslis[4];
                                                    objDetalle.COD_TIP_AFECT_IGV_ITEM = datoslis[5];
                                                    objDetalle.PRC_VTA_UNIT_ITEM = datoslis[6];
                                                    objDetalle.MNT_DSCTO_ITEM = datoslis[7];
                                                    objDetalle.MNT_IGV_ITEM = datoslis[8];
                                                    objDetalle.TXT_DESCR_ITEM = datoslis[9];
                                                    objDetalle.COD_PROD_SUNAT = datoslis[10];
                                                    objDetalle.COD_ITEM = datoslis[11];
                                                    objDetalle.VAL_UNIT_ITEM = datoslis[12];
                                                    objDetalle.COD_TIP_SIST_ISC = datoslis[13];
                                                    objDetalle.MNT_ISC_ITEM = datoslis[14];
                                                    objDetalle.PORCENTAJE_ISC = datoslis[15];
                                                    objDetalle.DATO_EXTRA_1 = datoslis[16];
                                                    objDetalle.DATO_EXTRA_2 = datoslis[17];
                                                    objDetalle.IMPORTE_TOTAL_ITEM = datoslis[18];
                                                    //---ICBPER ---------//
                                                    try {
                                                        // Fields 19 to 21 are optional and assigned one by
                                                        // one, so a line with only 20 fields keeps
                                                        // VAL_UNIT_ICBPER and leaves the other two at their
                                                        // defaults.
                                                        objDetalle.VAL_UNIT_ICBPER = datoslis[19];
                                                        objDetalle.CANT_ICBPER_ITEM = datoslis[20];
                                                        objDetalle.MNT_ICBPER_ITEM = datoslis[21];
                                                    }
                                                    catch { }
                                                    //---ICBPER ---------//

                                                    ListDetalle.Add(objDetalle);
                                                }
                                            }

                                            // Header, details, installments and advances go to the
                                            // load object in one call; a false result carries its
                                            // reason in Mensaje.
                                            if (objProcesoCarga.Obj_Insertar_Cpes_Intermedia_BL(objCabecera, ListDetalle, ListCuotas, objAnticipos, ref Mensaje))
                                            {
                                                ClsLog.Debug("Se registro correctamente el archivo");
                                                // On success the file moves to the success folder
                                                // and the stored header is then flagged through
                                                // ActualizarFlagCarga_Intermedia_BL.
                                                MoverProcesados(obj.VRutaFiles, obj.VRutaFilesSuccess, vNombreArchivo);
                                                objProcesoCarga.ActualizarFlagCarga_Intermedia_BL(objCabecera);
                                                ClsLog.Debug("Se termino de procesar el archivo" + vNombreArchivo);
                                            }
                                            else
                                            {
                                                ClsLog.Debug("Sucedio un problema...");
                                                // A rejected insert is logged with the load layer's
                                                // message against the file and moved to the
                                                // observation folder, not to the error folder used
                                                // for exceptions.
                                                Log(obj.VRutaFiles + vNombreArchivo, Mensaje);
                                                MoverProcesados(obj.VRutaFiles, obj.VRutaFilesObserv, vNombreArchivo);
                                                ClsLog.Debug("Se termino de procesar el archivo" + vNombreArchivo);
                                            }
                                            // Clearing Lines ends the outer line loop, so the rest
                                            // of the file is read only as child lines of this
                                            // header and never parsed as further headers.
                                            ListDetalle.Clear();
                                            ListCuotas.Clear();
                                            Lines.Clear();
                                        }
                                        // Tested after the FC/BC branch with the same identifier,
                                        // so at most one branch runs per line. This layout shares
                                        // fields 1 to 35 with FC/BC but reads the scenario from
                                        // field 7 and copies amounts as read.
                                        if (identificador.Equals("CC") || identificador.Equals("DC"))
                                        {
                                            // Same client-code rule as FC/BC, also on field 9; a
                                            // mismatch sends the file to the error folder.
                                            if (vdatos[9] != drClientes["COD_CLIENTE"].ToString())
                                            {
                                                throw new InvalidOperationException("El codigo del cliente generado no coincide con el establecido.");
                                            }

                                            objCabecera.FEC_EMIS = vdatos[1];
                                            objCabecera.HORA_EMIS = vdatos[2];
                                            objCabecera.TXT_SERIE = vdatos[3];
                                            objCabecera.TXT_CORRELATIVO = vdatos[4];
                                            objCabecera.COD_TIP_CPE = vdatos[5];
                                            objCabecera.COD_MND = vdatos[6];
                                            objCabecera.COD_TIP_ESCENARIO = vdatos[7];
                                            objCabecera.TXT_PLACA = vdatos[8];
                                            objCabecera.COD_CLIENTE_EMIS = vdatos[9];
                                            objCabecera.NUM_RUC_EMIS = vdatos[10];
                                            objCabecera.NOM_RZN_SOC_EMIS = vdatos[11];
                                            objCabecera.COD_TIP_NIF_EMIS = vdatos[12];
                                            objCabecera.COD_LOC_EMIS = vdatos[13];
                                            objCabecera.COD_UBI_EMIS = vdatos[14];
                                            objCabecera.TXT_DMCL_FISC_EMIS = vdatos[15];
                                            objCabecera.TXT_URB_EMIS = vdatos[16];
                                            objCabecera.TXT_PROV_EMIS = vdatos[17];
                                            objCabecera.TXT_DPTO_EMIS = vdatos[18];
                                            objCabecera.TXT_DISTR_EMIS = vdatos[19];
                                            objCabecera.NUM_IDEN_RECP = vdatos[20];
                                            objCabecera.COD_TIP_NIF_RECP = vdatos[21];
                                            objCabecera.NOM_RZN_SOC_RECP = vdatos[22];
                                            objCabecera.TXT_DMCL_FISC_RECEP = vdatos[23];
                                            objCabecera.TXT_CORREO_ADQUIRIENTE = vdatos[24];
                                            objCabecera.MNT_TOT_GRAVADAS = vdatos[25];
                                            objCabecera.MNT_TOT_INAFECTAS = vdatos[26];
                                            objCabecera.MNT_TOT_EXONERADAS = vdatos[27];
                                            objCabecera.MNT_TOT_GRATUITAS = vdatos[28];
                                            objCabecera.MNT_TOT_DESC_GLOBAL = vdatos[29];
                                            objCabecera.MNT_TOT_IGV = vdatos[30];
                                            objCabecera.MNT_TOT_IGV_ISC = vdatos[31];
                                            objCabecera.MNT_TOT_BASE_IMPONIBLE = vdatos[32];
                                            objCabecera.MNT_TOT_PERCEPCION = vdatos[33];
                                            objCabecera.MNT_TOT_A_PERCIBIR = vdatos[34];
                                            objCabecera.MNT_TOT = vdatos[35];
                                            // Fields 36 to 41 hold the referenced document's type,
                                            // series, number, date and code plus the supporting
                                            // text, which shifts the remaining fields six places
                                            // later than in FC/BC; COD_OPERACION is field 42 here
                                            // and 36 there.
                                            objCabecera.COD_TIP_NC_ND_REF = vdatos[36];
                                            objCabecera.TXT_SERIE_REF = vdatos[37];
                                            objCabecera.TXT_CORRELATIVO_CPE_REF = vdatos[38];
                                            objCabecera.FEC_EMIS_REF = vdatos[39];
                                            objCabecera.COD_CPE_REF = vdatos[40];
                                            objCabecera.TXT_SUSTENTO = vdatos[41];
                                            objCabecera.COD_OPERACION = vdatos[42];
                                            objCabecera.PORCENTAJE_DSCTO = vdatos[43];
                                            objCabecera.MNT_ANTICIPO = vdatos[44];
                                            objCabecera.MNT_OTROS_CARGOS = vdatos[45];
                                            objCabecera.TIPO_PERCEPCION = vdatos[46];
                                            objCabecera.PORCENTAJE_PERCEPCION = vdatos[47];
                                            objCabecera.TIPO_CAMBIO = vdatos[48];
                                            objCabecera.OBSERVACIONES = vdatos[49];
                                            objCabecera.FLAG_ENVIO_AUTOMATICO = vdatos[50];
                                            objCabecera.DATO_EXTRA_1 = vdatos[51];
                                            objCabecera.DATO_EXTRA_2 = vdatos[52];
                                            objCabecera.DATO_EXTRA_3 = vdatos[53];
                                            objCabecera.DATO_EXTRA_4 = vdatos[54];

                                            //---ICBPER ---------//
                                            try
                                            {
                                                // The ICBPER total is field 55 here; the same empty
                                                // catch leaves it unset on a shorter line.
                                                objCabecera.MNT_TOT_ICBPER = vdatos[55];
                                            }
                                            catch { }
                                            //---ICBPER ---------//

                                            //Nuevo campo en v6
                                            try
                                            {
                                                // Same rule as FC/BC on fields 56 and 57: only 2
                                                // keeps the values read, and any other value becomes
                                                // 1 and 0.00.
                                                objCabecera.COD_TIP_FRMPGO = vdatos[56];
                                                objCabecera.MNTO_CRDT_TTAL = vdatos[57];

                                                if (vdatos[56] == "2")
                                                {
                                                    objCabecera.COD_TIP_FRMPGO = vdatos[56];
                                                    objCabecera.MNTO_CRDT_TTAL = vdatos[57];
                                                }
                                                else
                                                {
                                                    objCabecera.COD_TIP_FRMPGO = "1";
                                                    objCabecera.MNTO_CRDT_TTAL = "0.00";
                                                }
                                            }
                                            catch
                                            {
                                                // On a missing field 56 or 57 the form is set to
                                                // null here, whereas the FC/BC branch falls back to
                                                // 1.
                                                objCabecera.COD_TIP_FRMPGO = null;
                                            }

                                            // t marks the first detail line. It stays 0 when none
                                            // is found, and the detail loop then starts at the
                                            // header line, which it passes over because its type
                                            // is not CD or DD.
                                            int t = 0;
                                            // Single pass from index 1 that takes installments
                                            // with any of four prefixes and FRD retentions in any
                                            // order, each FRD overwriting the last. It stops at
                                            // the first detail line of any of four prefixes, and
                                            // AN lines are ignored in this layout.
                                            for (int j = 1; j < Lines.Count; j++)
                                            {
                                                string[] datoslis = Lines[j].Split('|');
                                                string tipo = datoslis[0];

                                                if (tipo == "FFD" || tipo == "BFD" || tipo == "CFD" || tipo == "DFD")
                                                {
                                                    FAC_CREDITO_CUOTA_INTER objCuota = new FAC_CREDITO_CUOTA_INTER();
                                                    objCuota.NUM_CUOTA = datoslis[1];
                                                    objCuota.MNTO_CRDT_CTA = datoslis[2];
                                                    objCuota.FCH_CTA = datoslis[3];
                                                    ListCuotas.Add(objCuota);
                                                }

                                                if (tipo == "FRD")
                                                {
                                                    objCabecera.RETENCION_CODIGO = datoslis[1];
                                                    objCabecera.RETENCION_FACTOR = datoslis[2];
                                                    objCabecera.RETENCION_BASE = datoslis[3];
                                                    objCabecera.RETENCION_MONTO = datoslis[4];
                                                }

                                                if (tipo == "FD" || tipo == "BD" || tipo == "CD" || tipo == "DD")
                                                {
                                                    t = j;
                                                    break;
                                                }
                                            }

                                            // Only CD and DD lines become details, so FD or BD
                                            // lines after t are passed over even though they end
                                            // the scan above. Trace for CC, CFD, FRD, CD, CD: the
                                            // scan adds one installment, sets the retention and
                                            // stops with t = 3, and this loop adds two details.
                                            for (int j = t; j < Lines.Count; j++)
                                            {
                                                string[] datoslis = Lines[j].Split('|');
                                                string tipo = datoslis[0];

                                                if (tipo == "CD" || tipo == "DD")
                                                {
                                                    FAC_DET_CABECERA_INTER objDetalle = new FAC_DET_CABECERA_INTER();
                                                    objDetalle.NUM_LIN_ITEM = datoslis[1];
                                                    objDetalle.COD_UNID_ITEM = datoslis[2];
                                                    objDetalle.CANT_UNID_ITEM = datoslis[3];
                                                    objDetalle.VAL_VTA_ITEM = datoslis[4];
                                                    objDetalle.COD_TIP_AFECT_IGV_ITEM = datoslis[5];
                                                    objDetalle.PRC_VTA_UNIT_ITEM = datoslis[6];
                                                    objDetalle.MNT_DSCTO_ITEM = datoslis[7];
                                                    objDetalle.MNT_IGV_ITEM = datoslis[8];
                                                    objDetalle.TXT_DESCR_ITEM = datoslis[9];
                                                    objDetalle.COD_PROD_SUNAT = datoslis[10];
                                                    objDetalle.COD_ITEM = datoslis[11];
                                                    objDetalle.VAL_UNIT_ITEM = datoslis[12];
                                                    objDetalle.COD_TIP_SIST_ISC = datoslis[13];
                                                    objDetalle.MNT_ISC_ITEM = datoslis[14];
                                                    objDetalle.PORCENTAJE_ISC = datoslis[15];
                                                    objDetalle.DATO_EXTRA_1 = datoslis[16];
                                                    objDetalle.DATO_EXTRA_2 = datoslis[17];
                                                    objDetalle.IMPORTE_TOTAL_ITEM = datoslis[18];

                                                    //---ICBPER ---------//
                                                    try
                                                    {
                                                        objDetalle.VAL_UNIT_ICBPER = datoslis[19];
                                                        objDetalle.CANT_ICBPER_ITEM = datoslis[20];
                                                        objDetalle.MNT_ICBPER_ITEM = datoslis[21];
                                                    }
                                                    catch { }
                                                    //---ICBPER ---------//

                                                    ListDetalle.Add(objDetalle);
                                                }
                                            }

                                            
                                            // The note insert takes no advance list, so no
                                            // advances are sent for CC/DC files.
                                            if (objProcesoCarga.Obj_Insertar_Cpes_Notas_Intermedia_BL(objCabecera, ListDetalle, ListCuotas, ref Mensaje))
                                            {
                                                ClsLog.Debug("Se registro correctamente el archivo");
                                                MoverProcesados(obj.VRutaFiles, obj.VRutaFilesSuccess, vNombreArchivo);
                                                objProcesoCarga.ActualizarFlagCarga_Intermedia_BL(objCabecera);
                                                ClsLog.Debug("Se termino de procesar el archivo" + vNombreArchivo);
                                            }
                                            else
                                            {
                                                ClsLog.Debug("Sucedio un problema...");
                                                Log(obj.VRutaFiles + vNombreArchivo, Mensaje);
                                                MoverProcesados(obj.VRutaFiles, obj.VRutaFilesObserv, vNombreArchivo);
                                                ClsLog.Debug("Se termino de procesar el archivo" + vNombreArchivo);
                                            }
                                            // Clearing Lines ends the outer line loop, as in the
                                            // FC/BC branch.
                                            ListDetalle.Clear();
                                            ListCuotas.Clear();
                                            Lines.Clear();
                                        }
                                        // The CB layout is a single header line read from fields 0
                                        // to 9; its client code sits in field 6 rather than 9, and
                                        // no child lines are read.
                                        if (identificador.Equals("CB"))
                                        {
                                            if (vdatos[6] != drClientes["COD_CLIENTE"].ToString())
                                            {
                                                throw new InvalidOperationException("El codigo del cliente generado no coincide con el establecido.");
                                            }

                                            objCabecera.FEC_EMIS = vdatos[1];
                                            objCabecera.FEC_GENER_BAJA = vdatos[2];
                                            objCabecera.COD_TIP_ESCENARIO = vdatos[3];
                                            objCabecera.TXT_SERIE = vdatos[4];
                                            objCabecera.COD_IDEN_CB = vdatos[5];
                                            objCabecera.COD_CLIENTE_EMIS = vdatos[6];
                                            objCabecera.TXT_CORRELATIVO = vdatos[7];
                                            objCabecera.COD_TIP_CPE = vdatos[8];
                                            objCabecera.TXT_DESCR_MOTIVO_BAJA = vdatos[9];

                                            // Only the header is sent. On false the file goes to
                                            // the observation folder, as in the other branches.
                                            if (objProcesoCarga.Obj_Insertar_Cpes_CB_Intermedia_BL(objCabecera, ref Mensaje))
                                            {
                                                ClsLog.Debug("Se registro correctamente el archivo");
                                                MoverProcesados(obj.VRutaFiles, obj.VRutaFilesSuccess, vNombreArchivo);
                                                objProcesoCarga.ActualizarFlagCarga_Intermedia_BL(objCabecera);
                                                ClsLog.Debug("Se termino de procesar el archivo" + vNombreArchivo);
                                            }
                                            else
                                            {
                                                ClsLog.Debug("Sucedio un problema...");
                                                Log(obj.VRutaFiles + vNombreArchivo, Mensaje);
                                                MoverProcesados(obj.VRutaFiles, obj.VRutaFilesObserv, vNombreArchivo);
                                                ClsLog.Debug("Se termino de procesar el archivo" + vNombreArchivo);
                                            }
                                            ListDetalle.Clear();
                                            Lines.Clear();
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // Any exception in a branch, including a client-code
                                        // mismatch or a short line, logs the message against the
                                        // file, moves it to the error folder and clears Lines so
                                        // no later line of that file is tried.
                                        ClsLog.Debug(ex.Message);
                                        Log(obj.VRutaFiles + vNombreArchivo, ex.Message);
                                        MoverErrores(obj.VRutaFiles, obj.VRutaFilesError, vNombreArchivo);
                                        ClsLog.Debug("Se termino de procesar el archivo" + vNombreArchivo);
                                        Lines.Clear();
                                        ListDetalle.Clear();
                                    }
                                }
                            }
                        }
                    }
                    }
                    catch (Exception ex)
                    {
                        // Logs the full exception, stack trace included, and moves on to the next
                        // client; files of this client that were not yet reached stay in the input
                        // folder.
                        ClsLog.Debug(ex.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs with the stack trace and returns normally, so the caller gets no exception
                // when the run stops here.
                ClsLog.Debug(ex.ToString());
            }
        }
    }
}
