// STAND-IN (ver Program.cs): POST <prisatro_api>/billservice, que usa PrisatroApiProxy.sendBillService.
// Acepta un objeto JSON no vacio con las credenciales "USUARIO:PASS" de un cliente conocido en
// Authorization (las de Retencion.Clientes) y responde Resultado/Mensaje segun lo recibido.
public static class Prisatro
{
    public static void Mapear(WebApplication app)
    {
        app.MapPost("/prisatro/billservice", async (HttpRequest request) =>
        {
            var doc = await Retencion.Leer(request);
            string autorizacion = request.Headers.Authorization.ToString();
            string motivo =
                !Retencion.Clientes.Values.Any(c => c.Credenciales == autorizacion) ? "Credenciales no validas" :
                doc == null || doc.Count == 0 ? "La solicitud esta vacia o no es un objeto JSON" : null;
            return Results.Json(new
            {
                Resultado = motivo == null,
                Mensaje = motivo ?? "Recibido: " + string.Join(", ", doc.Select(p => p.Key + "=" + p.Value)),
            }, new System.Text.Json.JsonSerializerOptions());
        });
    }
}
