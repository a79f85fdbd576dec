using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;

/// <summary>
/// Runs the start as a player would: the host (and the server stand-in) as programs, with typed
/// commands, at a clock set with Debian's faketime (UTC) that both share.
/// </summary>
public sealed class Server : IDisposable
{
    readonly Process process;
    public string Url { get; }

    public Server(string at = null, int highestId = 10)
    {
        int port = Play.FreePort();
        Url = $"http://127.0.0.1:{port}/v1/";
        process = Play.Start(Play.Built("stubs/Server", "Server.dll"), at, port + " " + highestId);
        var ready = new System.Threading.ManualResetEventSlim();
        process.OutputDataReceived += (_, e) => { lock (log) log.AppendLine(e.Data); ready.Set(); };
        process.BeginOutputReadLine();
        ready.Wait(10000);
    }

    readonly System.Text.StringBuilder log = new System.Text.StringBuilder();

    /// <summary>One line a request: what was asked and what it answered.</summary>
    public string Log { get { lock (log) return log.ToString(); } }

    /// <summary>The log once it holds the text, or after five seconds.</summary>
    public string Await(string text)
    {
        for (int i = 0; i < 50 && !Log.Contains(text); i++) System.Threading.Thread.Sleep(100);
        return Log;
    }

    public void Dispose()
    {
        process.Kill(true);
        process.WaitForExit();
    }
}

public static class Play
{
    static readonly string root = FindRoot();
    static readonly string config = AppContext.BaseDirectory.Contains("/Release/") ? "Release" : "Debug";

    static string FindRoot()
    {
        var dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "Hill.sln"))) dir = Path.GetDirectoryName(dir);
        return dir;
    }

    internal static string Built(string project, string dll) => Path.Combine(root, project, "bin", config, "net10.0", dll);

    static readonly string FakeTimeLibrary = Directory.GetDirectories("/usr/lib")
        .Select(d => Path.Combine(d, "faketime", "libfaketimeMT.so.1")).First(File.Exists);

    /// <summary>A port that nothing on this machine listens on now.</summary>
    internal static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    public static string NewSave() => Directory.CreateTempSubdirectory("hill").FullName;

    internal static Process Start(string dll, string at, string args = "", string save = null, string url = null, string lang = null)
    {
        var info = new ProcessStartInfo("dotnet", $"\"{dll}\" {args}");
        if (at != null)
        {
            // libfaketime itself, as the faketime wrapper would load it (the wrapper's semaphore can clash)
            info.Environment["LD_PRELOAD"] = FakeTimeLibrary;
            info.Environment["FAKETIME"] = at.StartsWith("@") ? at : "@" + at;
        }
        info.RedirectStandardInput = info.RedirectStandardOutput = true;
        info.Environment["TZ"] = "UTC";
        if (save != null) info.Environment["SAVE_DIR"] = save;
        info.Environment["SERVER_URL"] = url ?? "http://127.0.0.1:9/v1/";
        if (lang != null) info.Environment["LANG"] = lang;
        return Process.Start(info);
    }

    /// <summary>Plays the commands at the host and gives back all that it printed.</summary>
    public static string Host(string save, Server server, string at, params string[] commands)
    {
        using var p = Start(Built("example", "Hill.dll"), at, "", save, server?.Url);
        p.StandardInput.Write(string.Join("\n", commands.Append("quit")) + "\n");
        p.StandardInput.Close();
        var output = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        return output;
    }

    /// <summary>What each "show" printed, in order.</summary>
    public static string[] Shows(string output) =>
        output.Split("> show\n").Skip(1).Select(part => part.Split("\n> ")[0]).ToArray();

    /// <summary>The text after "> command" up to the next command.</summary>
    public static string After(string output, string command)
    {
        int i = output.IndexOf("> " + command + "\n", StringComparison.Ordinal);
        if (i < 0) return "";
        var rest = output.Substring(i + command.Length + 3);
        int next = rest.IndexOf("\n> ", StringComparison.Ordinal);
        return next < 0 ? rest : rest.Substring(0, next + 1);
    }
}

/// <summary>The host kept running, so that a test can act between commands (such as stopping the server).</summary>
public sealed class Session : IDisposable
{
    readonly Process process;

    public Session(string save, Server server, string at, string lang = null) =>
        process = Play.Start(Play.Built("example", "Hill.dll"), at, "", save, server?.Url, lang);

    /// <summary>Runs the commands and gives back what they printed.</summary>
    public string Do(params string[] commands)
    {
        foreach (var c in commands.Append("mark")) process.StandardInput.WriteLine(c);
        var text = new System.Text.StringBuilder();
        for (string line; (line = process.StandardOutput.ReadLine()) != null && line != "? mark";) text.AppendLine(line);
        return text.ToString();
    }

    public void Dispose() => process.Kill(true);
}
