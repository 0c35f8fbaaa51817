/*
 * Reads each client's JSON voucher files from its input folder, checks them and loads them into
 * the intermediate database. The client list drives an outer loop, and each client's folder
 * listing drives an inner loop over files. Each file is deserialized, validated, then sent by its
 * Identificador to one insert method, and the result goes to ProcesarSi. Failures are caught at
 * three levels (whole run, client, file), so one bad file or client does not stop the rest. A
 * failed file is logged and moved to the client's error folder.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using System.IO;
using System.Data;

using GARTALIO_DA;
using GARTALIO_BE;
using GARTALIO_UTIL;

namespace TALLETIA
{
    public class LecturaJson : ClsIntegracionLectura
    {
        public override void LeerArchivos()
        {
            try
            {

                ClsLog.Debug($"Inicia servicio de lectura JSON");

                // Declared once for the whole run, but every path that reaches ProcesarSi assigns
                // it first, because an unknown Identificador throws instead, so no earlier file's
                // result carries over.
                bool insertOk = false;

                // One instance serves every client and every file in the run.
                Cls_Proceso_Carga_BL VarBL = new Cls_Proceso_Carga_BL();
                DataTable dtClientesPortal = new DataTable();

                // The filled table supplies the COD_CLIENTE, NUM_RUC_EMIS, USUARIO and PASS
                // columns read below.
                VarBL.ConsultaClientesPortal_BL(ref dtClientesPortal);

                ClsLog.Debug($"- Cantidad de clientes en bd intemedia: {dtClientesPortal.Rows.Count}");

                foreach (DataRow row in dtClientesPortal.Rows)
                {
                    // A failure here, such as missing parameters, logs the full exception and
                    // moves on to the next client.
                    try
                    {
                    ClsLog.Debug($"- Cliente N°: {row["COD_CLIENTE"].ToString()}");

                    var parametros = new FAC_PARAMETROS();
                    Cls_Consulta_BD_Intermedia_BL VarConsulta = new Cls_Consulta_BD_Intermedia_BL();
                    // These per-client parameters give the input folder (VRutaFiles) and the error
                    // folder (VRutaFilesError).
                    VarConsulta.ObtenerParametrosRutasFiles_BL(ref parametros, row["COD_CLIENTE"].ToString());

                    // The pattern requires the client's tax id followed by at least one more
                    // character before ".json"; GetFiles throws if VRutaFiles is missing, which
                    // is logged for this client and the run goes on with the next one.
                    var files = Directory.GetFiles(parametros.VRutaFiles, $"{row["NUM_RUC_EMIS"].ToString()}?*.json");

                    ClsLog.Debug($"- Archivos a procesar del cliente: {files.Count().ToString()}");

                    foreach (var file in files)
                    {
                        var fileName = Path.GetFileName(file);
                        // The insert methods fill this by ref; the RT branch leaves it empty.
                        string referenceId = string.Empty;

                        ClsLog.Debug($"- Nombre de archivo a procesar: {fileName}");

                        var comprobante = new FAC_COMPROBANTE_INTER();

                        try
                        {
                            using (TextReader reader = new StreamReader(file))
                            {
                                try
                                {
                                    // The whole file is read as one string; an empty file
                                    // deserializes to null and is rejected just below.
                                    comprobante = (FAC_COMPROBANTE_INTER)JsonConvert.DeserializeObject(reader.ReadToEnd(), typeof(FAC_COMPROBANTE_INTER));

                                    if (comprobante == null)
                                        throw new InvalidOperationException("El archivo JSON no cumple el formato establecido para la conversion.");
                                }
                                catch (Exception ex)
                                {
                                    // Only the inner message is kept, so the per-file catch logs
                                    // this text without the original stack trace.
                                    var exDetail = new Exception($"Excepcion en la coversion del JSON, detalle: {ex.Message}");
                                    throw exDetail;
                                }
                            }

                            // Rejects a file whose own client code differs from the client being
                            // processed, even though its name matched that client's tax id.
                            if (comprobante.COD_CLIENTE_EMIS != row["COD_CLIENTE"].ToString())
                            {
                                throw new InvalidOperationException("El codigo del cliente generado no coincide con el establecido.");
                            }

                            // CB files skip the detail checks, but every other identifier,
                            // including unknown ones, must have at least one detail before
                            // reaching the routing below.
                            if (comprobante.Identificador != "CB")
                            {
                                if (comprobante.Detalles == null)
                                    throw new InvalidOperationException("El archivo JSON no contiene atributo detalles.");

                                if (!comprobante.Detalles.Any())
                                    throw new InvalidOperationException("El archivo JSON no contiene elementos de detalle.");

                                //Valida cuotas para venta al credito
                                if (comprobante.COD_TIP_FRMPGO == "2")
                                {
                                    if (comprobante.CuotasCredito == null)
                                        throw new InvalidOperationException("El archivo JSON no contiene atributo CuotaCredito.");

                                    if (!comprobante.CuotasCredito.Any())
                                        throw new InvalidOperationException("El archivo JSON no contiene elementos de CreditoCuota.");
                                }
                            }

                            if (comprobante.Identificador == "FC" || comprobante.Identificador == "BC")
                            {
                                // An empty due date is turned into null before insertion; null or
                                // non-empty dates pass unchanged.
                                if (comprobante.FEC_VENCI != null && comprobante.FEC_VENCI.Length == 0)
                                    comprobante.FEC_VENCI = null;
                                // Only invoice-type FC and BC files also send Anticipos; CC and DC
                                // files send details and installments without them.
                                insertOk = VarBL.Obj_Insertar_Cpes_Intermedia_BL(comprobante, comprobante.Detalles, comprobante.CuotasCredito, comprobante.Anticipos, ref referenceId);
                            }
                            else if (comprobante.Identificador == "CC" || comprobante.Identificador == "DC")
                            {
                                insertOk = VarBL.Obj_Insertar_Cpes_Notas_Intermedia_BL(comprobante, comprobante.Detalles, comprobante.CuotasCredito, ref referenceId);
                            }
                            else if (comprobante.Identificador == "CB")
                            {
                                insertOk = VarBL.Obj_Insertar_Cpes_CB_Intermedia_BL(comprobante, ref referenceId);
                            }
                            else if (comprobante.Identificador == "RT")
                            {
                                // RT files go through a different insert call that takes the
                                // client row's credentials joined as "USUARIO:PASS" and returns no
                                // reference id.
                                insertOk = VarBL.Obj_Insertar_Cpes_WS(comprobante, $"{row["USUARIO"]}:{row["PASS"]}");
                            }
                            else
                            {
                                throw new InvalidOperationException("El archivo JSON no contiene identificador de cabecera.");
                            }

                            // ProcesarSi is called with the insert result whether it is true or
                            // false.
                            ProcesarSi(insertOk, parametros, comprobante, fileName, referenceId);
                        }
                        catch (Exception ex)
                        {
                            // The error is recorded against VRutaFiles and the file name joined
                            // with no separator, so the folder value needs a trailing separator to
                            // form a real path.
                            ClsLog.Debug(ex.Message);
                            Log(parametros.VRutaFiles + fileName, ex.Message);
                            // The failed file leaves the input folder, so later runs no longer
                            // pick it up from there.
                            MoverErrores(parametros.VRutaFiles, parametros.VRutaFilesError, fileName);
                            ClsLog.Debug($"- Se termino de procesar con una excepcion, archivo: {fileName}");
                        }
                    }
                    }
                    catch (Exception ex)
                    {
                        ClsLog.Debug(ex.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached only by a failure reading the client list; a failure for one client,
                // such as its parameters or folder listing, is logged in the loop.
                ClsLog.Debug(ex.Message);
                ClsLog.Debug(ex.ToString());
            }
        }

        /// <summary>
        /// A fixed descriptive label returned for this reader.
        /// </summary>
        public override string Version { get { return "Sunat: UBL 2.1 + ICBPER y futuros datos"; } }
    }
}
