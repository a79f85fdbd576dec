using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;

/// <summary>
/// Runs the start as a player would: the host (and the server stand-in) as programs, with typed
/// commands, at a clock set by faketime (UTC) that both share.
/// </summary>
public sealed class Server : IDisposable
{
    readonly Process process;
    public string Url { get; }

    public Server(string at = null, int highestId = 10)
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Url = $"http://127.0.0.1:{port}/v1/";
        process = Play.Start(Play.Built("stubs/Server", "Server.dll"), at, port + " " + highestId);
        process.StandardOutput.ReadLine();
    }

    public void Dispose()
    {
        process.Kill();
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

    public static string NewSave() => Directory.CreateTempSubdirectory("hill").FullName;

    internal static Process Start(string dll, string at, string args = "", string save = null, string url = null)
    {
        var info = at == null
            ? new ProcessStartInfo("dotnet", $"\"{dll}\" {args}")
            : new ProcessStartInfo("faketime", $"\"{at}\" dotnet \"{dll}\" {args}");
        info.RedirectStandardInput = info.RedirectStandardOutput = true;
        info.Environment["TZ"] = "UTC";
        if (save != null) info.Environment["SAVE_DIR"] = save;
        info.Environment["SERVER_URL"] = url ?? "http://127.0.0.1:9/v1/";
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
