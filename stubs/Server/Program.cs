// The game server's stand-in (not the game's real server): a small HTTP program bound to 127.0.0.1,
// answering from the request, its clock (the machine's time in UTC+8) and messages.json beside it.
// Usage: Server [port=8080] [highest tree id=10]
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
int highestId = args.Length > 1 ? int.Parse(args[1]) : 10;
var messages = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "messages.json")));

var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
Console.WriteLine($"server on http://127.0.0.1:{port}/v1/ (highest tree id {highestId})");

while (true)
{
    var context = listener.GetContext();
    var request = context.Request;
    string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
    var (status, answer) = Answer(request.HttpMethod, request.Url.AbsolutePath, body);
    Console.WriteLine($"{request.HttpMethod} {request.Url.AbsolutePath} {body} -> {status} {answer}");
    var bytes = Encoding.UTF8.GetBytes(answer);
    context.Response.StatusCode = status;
    context.Response.ContentType = "application/json; charset=utf-8";
    try
    {
        context.Response.OutputStream.Write(bytes);
        context.Response.Close();
    }
    catch (HttpListenerException) { } // the game stopped waiting
}

(int, string) Answer(string method, string path, string body)
{
    var now = DateTime.UtcNow.AddHours(8);
    var parts = path.Trim('/').Split('/');
    if (parts.Length < 2 || parts[0] != "v1") return (404, "\"not found\"");
    switch (parts[1])
    {
        case "clock":
            return (200, JsonConvert.SerializeObject(new { Day = now.ToString("yyyy-MM-dd") + "T", Time = now.ToString("HH:mm:ss") }));
        case "cards" when method == "GET":
            var today = new Random(int.Parse(now.ToString("yyyyMMdd")));
            return (200, JsonConvert.SerializeObject(new { IDs = Enumerable.Range(1, 10).OrderBy(_ => today.Next()).Take(6) }));
        case "cards":
            var asked = JObject.Parse(body)["Time"].Select(t => CardFor((string)t["Day"], (int)t["Hour"], now));
            return (200, JsonConvert.SerializeObject(new { IDs = asked }));
        case "messages" when parts.Length == 4:
            var kind = parts[2] switch { "ads" => "Ads", "announce" => "Announce", "plot" => "Plot", _ => null };
            var list = kind == null ? null : (JObject)messages[parts[2]];
            var id = Uri.UnescapeDataString(parts[3]);
            if (list?[id] == null) return (404, "\"no such message\"");
            int number = int.TryParse(id, out var n) ? n : list.Properties().ToList().FindIndex(p => p.Name == id) + 1;
            return (200, new JObject { ["Id"] = number, [kind] = list[id] }.ToString(Formatting.None));
    }
    return (404, "\"not found\"");
}

// -88: not an hour; -99: that card is not issued yet; else a tree id from the day and the hour.
int CardFor(string day, int hour, DateTime now)
{
    if (hour < 0 || hour > 23) return -88;
    var due = DateTime.ParseExact(day, "yyyy-MM-dd", null).AddHours(hour);
    if (due > now) return -99;
    return (int)((due.Ticks / TimeSpan.TicksPerHour * 7919) % highestId) + 1;
}
