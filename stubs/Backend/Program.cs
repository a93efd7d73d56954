// The server stand-in's entry: --seed FILE (default seed.json beside it), --port N (default 5080).
using FenroRo.Backend;

string seed = Path.Combine(AppContext.BaseDirectory, "seed.json"), port = "5080";
for (var i = 0; i + 1 < args.Length; i += 2)
{
    if (args[i] == "--seed") seed = args[i + 1];
    else if (args[i] == "--port") port = args[i + 1];
}
var app = Server.Create(Data.Load(seed), $"http://127.0.0.1:{port}");
app.Run();
