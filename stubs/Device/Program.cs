// The phone stand-in's entry: settings, then one typed command a line from the keyboard or a pipe.
using FenroRo.Device;

string api = "http://127.0.0.1:5080", prefs = Path.Combine(Path.GetTempPath(), "fenroro-prefs.json");
string? sms = null;
for (var i = 0; i + 1 < args.Length; i += 2)
{
    switch (args[i])
    {
        case "--api": api = args[i + 1]; break;
        case "--prefs": prefs = args[i + 1]; break;
        case "--sms": sms = args[i + 1]; break;
        default: Console.Error.WriteLine($"unknown setting {args[i]}"); return 2;
    }
}

var phone = new Phone(api, prefs, sms);
Console.WriteLine(phone.StartScreen);
while (Console.ReadLine() is { } line)
{
    if (line.Trim() == "quit") break;
    if (line.Trim().Length == 0 || line.TrimStart().StartsWith('#')) continue;
    Console.WriteLine($"> {line.Trim()}");
    Console.WriteLine(phone.Execute(line));
}
return 0;
