// STAND-IN (ver Program.cs).
public static class Prisatro
{
    public static void Mapear(WebApplication app)
    {
    }
}
