/*
 * Runs the program under test as a child process for integration tests and gives them a gRPC
 * channel to it. StartAsync is the entry point: the private constructor picks the port, creates
 * the data folder and starts the process, and StartAsync then feeds stdin and polls until the port
 * accepts connections. Output and error lines go into one buffer that failure messages use.
 * DisposeAsync closes the channel, stops the process and deletes the folder.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Grpc.Net.Client;

namespace Tests;

/// <summary>
/// Starts a built program as the README does: <c>dotnet &lt;dll&gt; ip=localhost port=&lt;free&gt;</c> (and the given
/// arguments) with stdin kept
/// open, a fresh data folder (NGP_IXRAREN_DATA_PATH) and the given environment; optional stdin lines are
/// written first. Waits until the port answers; kills the program and removes the folder at dispose.
/// </summary>
public sealed class ProgramHost : IAsyncDisposable
{
    private readonly Process _process;
    private readonly StringBuilder _output = new();

    public int Port { get; }
    public string DataPath { get; }
    public GrpcChannel Channel { get; }
    /// <summary>
    /// Reads under the same lock the output handlers take, so the copy is consistent.
    /// </summary>
    public string Output { get { lock (_output) return _output.ToString(); } }

    /// <summary>Path of a built program: &lt;repo&gt;/&lt;folder&gt;/bin/&lt;configuration&gt;/&lt;tfm&gt;/&lt;dll&gt;, built like these tests.</summary>
    public static string ProgramPath(string folder, string dll)
    {
        // AppContext.BaseDirectory ends with a separator, which would make Name empty, so it is
        // trimmed first. For a path ending in bin/Release/X, tfm becomes X and configuration
        // becomes Release.
        var baseDir = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
        var tfm = baseDir.Name;
        var configuration = baseDir.Parent!.Name;
        var root = baseDir;
        while (!File.Exists(Path.Combine(root.FullName, "Program.slnx"))) root = root.Parent!;
        return Path.Combine(root.FullName, folder, "bin", configuration, tfm, dll);
    }

    /// <param name="env">Added to the environment; a null value removes the variable. IXRAREN_ENV and
    /// ASPNETCORE_ENVIRONMENT are removed unless given here.</param>
    public static async Task<ProgramHost> StartAsync(string programDll, IDictionary<string, string?> env,
        IEnumerable<string>? stdinLines = null, int timeoutSeconds = 90, IEnumerable<string>? args = null)
    {
        var host = new ProgramHost(programDll, env, args ?? []);
        // Lines are written before waiting for the port, so a program that reads input at startup
        // gets it. Stdin stays open afterwards.
        foreach (var line in stdinLines ?? [])
            await host._process.StandardInput.WriteLineAsync(line);
        await host._process.StandardInput.FlushAsync();
        // Throws if the program exits or the timeout passes before a connection succeeds.
        await host.WaitForPort(TimeSpan.FromSeconds(timeoutSeconds));
        return host;
    }

    private ProgramHost(string programDll, IDictionary<string, string?> env, IEnumerable<string> args)
    {
        Port = FreePort();
        DataPath = Directory.CreateTempSubdirectory("ixraren-test-").FullName;
        var psi = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
            WorkingDirectory = Path.GetDirectoryName(programDll)!,
        };
        psi.ArgumentList.Add(programDll);
        psi.ArgumentList.Add("ip=localhost");
        psi.ArgumentList.Add($"port={Port}");
        foreach (var arg in args) psi.ArgumentList.Add(arg);
        // Removed so the variables inherited from the test runner do not choose the program's
        // environment. Entries in env are applied afterwards and can set them again.
        psi.Environment.Remove("IXRAREN_ENV");
        psi.Environment.Remove("ASPNETCORE_ENVIRONMENT");
        psi.Environment["NGP_IXRAREN_DATA_PATH"] = DataPath;
        foreach (var (key, value) in env)
        {
            if (value is null) psi.Environment.Remove(key);
            else psi.Environment[key] = value;
        }

        _process = new Process { StartInfo = psi };
        // Both streams raise events on their own threads, so they append under one lock. A null
        // Data at the end of a stream appends an empty line.
        _process.OutputDataReceived += (_, e) => { lock (_output) _output.AppendLine(e.Data); };
        _process.ErrorDataReceived += (_, e) => { lock (_output) _output.AppendLine(e.Data); };
        _process.Start();
        // Reading starts only after Start and keeps both pipes drained, so the child does not
        // block on a full buffer.
        _process.BeginOutputReadLine();
        _process.BeginErrorReadLine();
        // The channel connects on first use, so it can be created before the port answers.
        Channel = GrpcChannel.ForAddress($"http://localhost:{Port}");
    }

    private async Task WaitForPort(TimeSpan timeout)
    {
        var until = DateTime.UtcNow + timeout;
        while (true)
        {
            // Checked before each attempt, so a crash fails at once with the captured output
            // instead of waiting out the timeout.
            if (_process.HasExited)
                throw new InvalidOperationException($"Program exited with {_process.ExitCode}:\n{Output}");
            // A SocketException is caught only while the deadline has not passed; after that the
            // filter is false and the exception propagates. With 200 ms between tries, 90 seconds
            // allows about 450 attempts, plus the time each attempt takes.
            try
            {
                using var client = new TcpClient();
                await client.ConnectAsync("localhost", Port);
                return;
            }
            catch (SocketException) when (DateTime.UtcNow < until)
            {
                await Task.Delay(200);
            }
        }
    }

    private static int FreePort()
    {
        // Port 0 lets the operating system choose a free loopback port. The listener is stopped at
        // once so the program can bind that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public async ValueTask DisposeAsync()
    {
        Channel.Dispose();
        // entireProcessTree also ends any processes the program started. Waiting afterwards
        // ensures the files are released before the folder is deleted.
        if (!_process.HasExited) _process.Kill(entireProcessTree: true);
        await _process.WaitForExitAsync();
        _process.Dispose();
        // An IOException, for example from a file still open, is ignored and leaves the folder
        // behind. Other exceptions propagate.
        try { Directory.Delete(DataPath, true); } catch (IOException) { }
    }
}
