/*
 * Has no members, so an instance carries no data of its own.
 */
namespace GARTALIO_BE
{
    public class FAC_CDR
    {
    }
}
