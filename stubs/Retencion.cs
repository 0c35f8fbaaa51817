// STAND-IN (ver Program.cs).
public static class Retencion
{
    public static void Mapear(WebApplication app)
    {
    }
}
