/*
 * Starts the game as a separate dotnet process from the assembly that holds MainMenue and drives
 * it through standard input. The data folder, player name, lobby folder and port are passed to it
 * as environment variables. Everything the process writes to standard output and error is gathered
 * into one shared buffer. Do, Show and Until read that buffer from a length they remember first,
 * so each call only sees text written after it began. Until is the one waiting loop: it polls, and
 * it throws with the full output once time runs out or the process has ended.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;

// A running instance of the game, started as the README starts it, with its own data folder
sealed class Instance : IDisposable
{
    /// <summary>
    /// Folder next to the test assembly that holds the test media, such as map.png and the mp3
    /// files.
    /// </summary>
    public static readonly string Data = Path.Combine(AppContext.BaseDirectory, "data");
    readonly Process process;
    readonly StringBuilder output = new StringBuilder();
    public readonly string DataPath;

    public Instance(string name = "Anna", string dataPath = null, string steamDir = null, int port = 0)
    {
        DataPath = dataPath ?? NewFolder();
        ProcessStartInfo start = new ProcessStartInfo("dotnet", typeof(MainMenue).Assembly.Location)
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
        };
        start.Environment["GAME_DATA_PATH"] = DataPath;
        start.Environment["STEAM_NAME"] = name;
        // Without a given folder each instance gets its own, so only instances passed the same
        // steamDir share one.
        start.Environment["STEAM_DIR"] = steamDir ?? NewFolder();
        // Port 0 is passed on as the text "0" when no port is given.
        start.Environment["GAME_PORT"] = port.ToString();
        process = Process.Start(start);
        // Both handlers run on reader threads, so every access to the buffer, Output included,
        // goes under its lock.
        process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
        process.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
    }

    public static string NewFolder() => Directory.CreateTempSubdirectory("quiz").FullName;

    public static int FreePort()
    {
        // Binding to port 0 lets the system choose an unused loopback port, which is read back and
        // then released.
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    public string Output { get { lock (output) return output.ToString(); } }

    // Sends the lines and waits until each has been taken (the start echoes it)
    public Instance Do(params string[] lines)
    {
        foreach (string line in lines)
        {
            // Only output after this mark counts, so an echo of an earlier identical line cannot
            // end the wait.
            int mark = Output.Length;
            process.StandardInput.WriteLine(line);
            // Empty lines and lines starting with # or / are sent without waiting for an echo; in
            // the tests the / lines are file paths typed after a select or upload command.
            if (!line.StartsWith("#") && line.Length > 0 && !line.StartsWith("/"))
                Until(() => Output.IndexOf("> " + line.Trim(), mark) >= 0, "> " + line);
        }
        return this;
    }

    // What the next "show" prints
    public string Show()
    {
        int mark = Output.Length;
        Do("show", "wait 0");
        string o = Output.Substring(mark);
        // The slice starts at the echo of show and ends before the echo of wait 0, which Do has
        // already waited for, so IndexOf finds it.
        return o.Substring(0, o.IndexOf("> wait 0"));
    }

    // Shows the screen until it holds the text
    public string ShowUntil(string text, double seconds = 10)
    {
        string screen = "";
        Until(() => (screen = Show()).Contains(text), text, seconds);
        return screen;
    }

    public void Until(Func<bool> done, string what, double seconds = 10)
    {
        Stopwatch clock = Stopwatch.StartNew();
        // done is checked before the time limit, so a condition already met returns even if the
        // process has exited.
        while (!done())
        {
            if (clock.Elapsed.TotalSeconds > seconds || process.HasExited)
                throw new TimeoutException($"waited for {what}; output:\n{Output}");
            Thread.Sleep(50);
        }
    }

    public void Dispose()
    {
        if (!process.HasExited)
            process.Kill();
        // The data and lobby folders are left on disk, so a board written by a stopped instance
        // can still be read.
        process.WaitForExit();
    }
}
