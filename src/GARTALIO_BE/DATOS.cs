/*
 * Pairs an integer code with a text name, both set by the constructor; ObtenerExtension_Archivo_BL
 * uses it for file extensions.
 */
namespace GARTALIO_BE
{
    public class DATOS
    {
        public DATOS(int codigo, string nombre)
        {
            Codigo = codigo;
            Nombre = nombre;
        }

        public int Codigo { get; set; }
        public string Nombre { get; set; }
    }
}
