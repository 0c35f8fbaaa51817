/*
 * Base for readers that load document files from a folder. A static entry point picks a concrete
 * reader from a type name and runs its LeerArchivos. Shared static helpers let subclasses classify
 * files by extension, append text logs, and move files into success, observation or error folders.
 * ProcesarSi ties these helpers together once a document has been saved. Subclasses must supply
 * LeerArchivos and Version.
 */
using GARTALIO_BE;
using GARTALIO_UTIL;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TALLETIA
{
    public abstract class ClsIntegracionLectura
    {
        #region implementar factoria para un DAO y DTO aprovechar la herencia y estructuras similares para añadir nuevos clientes

        #region metodos de liberar espacios , moverfiles , generar log

        /// <summary>
        /// Chooses a reader by type name, ignoring case; unknown values fall back to the plain text
        /// reader. An exception, including one from LeerArchivos, is logged and passed on to the caller.
        /// </summary>
        public static void VerificarYLeer(string tipoArchivoLectura)
        {
            try
            {
                ClsIntegracionLectura leer = new LecturaTxt();

                // A null type name makes Equals throw a NullReferenceException, which the catch
                // below logs and rethrows.
                if (tipoArchivoLectura.Equals("txt", StringComparison.OrdinalIgnoreCase))
                {
                    leer = new LecturaTxt();
                }
                else if (tipoArchivoLectura.Equals("json", StringComparison.OrdinalIgnoreCase))
                {
                    leer = new LecturaJson();
                }
                else if (tipoArchivoLectura.Equals("siigo", StringComparison.OrdinalIgnoreCase))
                {
                    leer = new LecturaXmlSiigo("es-PE", ".xml");
                }
                else if (tipoArchivoLectura.Equals("antiguotxt", StringComparison.OrdinalIgnoreCase))
                {
                    leer = new LecturaTxtAntiguo();
                }
                else
                {
                    leer = new LecturaTxt();
                }

                leer.LeerArchivos();
            }
            catch (Exception ex)
            {
                ClsLog.Debug(ex.ToString());
                throw;
            }
        }

        #region Metodos para guardar log
        /// <summary>
        /// AppendText creates the file if it is missing. Each call writes a line break before the
        /// text and another after it, so consecutive entries end up separated by a blank line.
        /// </summary>
        protected static void Log(string fileName, string texto)
        {
            using (System.IO.StreamWriter escribir = System.IO.File.AppendText(fileName))
            {
                escribir.WriteLine(Environment.NewLine + texto);
            }
        }
        #endregion

        /// <summary>
        /// Looks only at files directly in sourcePath, not in subfolders, and appends one DATOS
        /// entry per distinct known extension: .CAB gives 1, .NOT gives 2, .CBA gives 3. Entries
        /// follow first appearance in GetFiles. Matching is case-sensitive, so ".cab" is skipped.
        /// The list is appended to and never cleared. A missing folder throws
        /// DirectoryNotFoundException.
        /// </summary>
        protected static void ObtenerExtension(string sourcePath, List<DATOS> listExtension)
        {
            List<string> listString = new List<string>();

            DirectoryInfo info = new DirectoryInfo(sourcePath);
            FileInfo[] fileInfos = info.GetFiles();
            string x = "";
            foreach (FileInfo fInfo in fileInfos)
            {
                x = fInfo.Extension;
                listString.Add(x);
            }

            if (listString.Count > 0)
            {
                listString = listString.Distinct().ToList();
                foreach (string item in listString)
                {
                    if (item == ".CAB")
                        listExtension.Add(new DATOS(1, item));
                    else if (item == ".CBA")
                        listExtension.Add(new DATOS(3, item));
                    else if (item == ".NOT")
                        listExtension.Add(new DATOS(2, item));
                }
            }
        }

        /// <summary>
        /// Creates the destination folder when needed and deletes any file of the same name first,
        /// because File.Move throws when the target already exists. For example, moving "A.CAB"
        /// into the same folder twice leaves only the latest copy.
        /// </summary>
        protected static void MoverProcesados(string sourceFolder, string destFolder, string fileName)
        {
            string pathInicio = Path.Combine(sourceFolder, fileName);
            string pathFin = Path.Combine(destFolder, fileName);

            if (!Directory.Exists(destFolder))
            {
                Directory.CreateDirectory(destFolder);
            }

            if (File.Exists(pathFin))
            {
                File.Delete(pathFin);
                File.Move(pathInicio, pathFin);
            }
            else
            {
                File.Move(pathInicio, pathFin);
            }

        }

        /// <summary>
        /// Same steps as MoverProcesados, aimed at the error folder.
        /// </summary>
        protected static void MoverErrores(string sourcePath, string targetPathError, string fileName)
        {
            string pathInicio = Path.Combine(sourcePath, fileName);
            string pathFin = Path.Combine(targetPathError, fileName);

            if (!Directory.Exists(targetPathError))
            {
                Directory.CreateDirectory(targetPathError);
            }

            if (File.Exists(pathFin))
            {
                File.Delete(pathFin);
                File.Move(pathInicio, pathFin);
            }
            else
            {
                File.Move(pathInicio, pathFin);
            }

        }

        /// <summary>
        /// On success the file moves to VRutaFilesSuccess, and the document is cast to
        /// FAC_CABECERA_INTER for the flag update; that cast throws if the document is of another
        /// type. On failure the message is appended to VRutaFiles + nombreArchivo, joined by plain
        /// concatenation, so VRutaFiles needs a trailing separator. That path is the source file
        /// itself, so the message is moved along with it into VRutaFilesObserv.
        /// </summary>
        protected static void ProcesarSi(bool resultado, FAC_PARAMETROS parametros,FAC_COMPROBANTE_INTER documento,
            string nombreArchivo, string mensaje)
        {
            Cls_Proceso_Carga_BL obj = new Cls_Proceso_Carga_BL();

            if (resultado)
            {
                ClsLog.Debug("- Se registro correctamente el archivo");
                MoverProcesados(parametros.VRutaFiles, parametros.VRutaFilesSuccess, nombreArchivo);
                obj.ActualizarFlagCarga_Intermedia_BL((FAC_CABECERA_INTER)documento);
                ClsLog.Debug(string.Format("- Se termino de procesar, archivo: {0}", nombreArchivo));
            }
            else
            {
                ClsLog.Debug("- Sucedio un problema...");
                Log(parametros.VRutaFiles + nombreArchivo, mensaje);
                MoverProcesados(parametros.VRutaFiles, parametros.VRutaFilesObserv, nombreArchivo);
                ClsLog.Debug(string.Format("- Se termino de procesar, archivo: {0}", nombreArchivo));
            }
        }

        #endregion

        public abstract void LeerArchivos();
        #endregion
        #region propiedad abstracta
        public abstract string Version { get; }
        #endregion
    }
}
