// STAND-IN (ver Program.cs): servicio web de retenciones (App.config "retencion_ws"). No guarda nada:
// acepta un comprobante de retencion (RT) bien formado del cliente cuyas credenciales
// "USUARIO:PASS" llegan en Authorization, y rechaza lo demas con el motivo en Mensaje.
using System.Text.Json.Nodes;

public static class Retencion
{
    /// <summary>Clientes conocidos: codigo, RUC y credenciales (las filas de db/cliente_local.sql).</summary>
    public static readonly Dictionary<string, (string Ruc, string Credenciales)> Clientes = new()
    {
        ["1"] = ("20100000001", "MODDATOS:moddatos"),
    };

    public static void Mapear(WebApplication app)
    {
        app.MapPost("/retencion", async (HttpRequest request) =>
        {
            JsonObject doc = await Leer(request);
            string cliente = doc?["COD_CLIENTE_EMIS"]?.ToString() ?? "";
            string motivo =
                doc == null ? "El cuerpo no es un objeto JSON" :
                !Clientes.TryGetValue(cliente, out var datos) || datos.Credenciales != request.Headers.Authorization.ToString() ? "Credenciales no validas para el cliente " + cliente :
                doc["Identificador"]?.ToString() != "RT" ? "El documento no es una retencion (RT)" :
                doc["NUM_RUC_EMIS"]?.ToString() != datos.Ruc ? "El RUC del emisor no corresponde al cliente" :
                string.IsNullOrEmpty(doc["TXT_SERIE"]?.ToString()) || string.IsNullOrEmpty(doc["TXT_CORRELATIVO"]?.ToString()) ? "Falta la serie o el correlativo" :
                (doc["Detalles"] as JsonArray)?.Count is null or 0 ? "La retencion no tiene documentos relacionados" : null;
            return Results.Json(new
            {
                Resultado = motivo == null,
                Mensaje = motivo ?? $"Retencion {doc["TXT_SERIE"]}-{doc["TXT_CORRELATIVO"]} recibida",
            }, new System.Text.Json.JsonSerializerOptions());
        });
    }

    /// <summary>El cuerpo como objeto JSON, o null si no lo es.</summary>
    public static async Task<JsonObject> Leer(HttpRequest request)
    {
        try { return JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync()) as JsonObject; }
        catch (System.Text.Json.JsonException) { return null; }
    }
}
