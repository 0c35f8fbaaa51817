// STAND-IN: un solo programa en 127.0.0.1 que sustituye a los servidores externos que no se pueden
// tener aqui: el servicio web de SUNAT (Sunat.cs), el servicio web de retenciones (Retencion.cs) y
// /billservice de la API prisatro (Prisatro.cs). No es parte del producto.
var builder = WebApplication.CreateBuilder(args);
builder.Logging.ClearProviders();
var app = builder.Build();

app.MapGet("/", () => "stand-in");
Sunat.Mapear(app);
Retencion.Mapear(app);
Prisatro.Mapear(app);

app.Run();
