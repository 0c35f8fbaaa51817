// STAND-IN (ver Program.cs).
public static class Sunat
{
    public static void Mapear(WebApplication app)
    {
    }
}
