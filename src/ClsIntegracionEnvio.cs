/*
 * Declares an empty public class with no fields or methods.
 */
namespace TALLETIA
{
    public class ClsIntegracionEnvio
    {
    }
}
