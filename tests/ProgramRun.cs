using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs FenvaVia.exe the way the README starts it (stubs/start, against the stand-ins) on the
/// test run's display, and works its windows with xdotool as a user would.
/// </summary>
sealed class ProgramRun : IDisposable
{
    public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
    public const string Title = "MelleVex - v4.7";
    static int port = 8460;
    readonly ProcessStartInfo info;
    Process process;
    readonly StringBuilder output = new StringBuilder();
    public readonly string Devices = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
    public readonly string BrowserLog = Path.GetTempFileName();

    public ProgramRun(string link, string routes = null, bool noServer = false)
    {
        info = new ProcessStartInfo("bash", Root + "/stubs/start " + link)
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        };
        info.EnvironmentVariables["PORTABLE_DEVICES"] = Devices;
        info.EnvironmentVariables["BROWSER_LOG"] = BrowserLog;
        info.EnvironmentVariables["NO_SERVER"] = noServer ? "1" : "";
        if (routes != null)
        {
            info.EnvironmentVariables["ROUTES"] = routes;
        }
        Start();
    }

    void Start()
    {
        info.EnvironmentVariables["PORT"] = (port++).ToString();
        process = new Process { StartInfo = info };
        process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
        process.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
        process.Start();
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
    }

    public string Output
    {
        get { lock (output) return output.ToString(); }
    }

    static string Run(string program, string arguments)
    {
        var call = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
        using (var p = Process.Start(call))
        {
            string text = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return text;
        }
    }

    void Until(Func<bool> done, string what)
    {
        for (int i = 0; !done(); i++)
        {
            // Mono here now and then fails to open the display at start: that run is started again.
            if (process.HasExited && Output.Contains("Could not open display"))
            {
                lock (output) output.Clear();
                Start();
            }
            Assert.True(i < 150, "Timed out waiting for " + what + "; output:\n" + Output);
            Thread.Sleep(200);
        }
    }

    /// <summary>
    /// The id of the window, or control, that shows this title or text, once it is there.
    /// </summary>
    public string Window(string name)
    {
        string id = "";
        Until(() => (id = Run("xdotool", "search --name \"^" + Regex.Escape(name) + "$\"").Trim()) != "", name);
        return id.Split('\n')[0];
    }

    /// <summary>
    /// Waits for the window and for the server's answer about the route, and gives the window a
    /// moment to show it.
    /// </summary>
    public void WaitForRoute()
    {
        Window(Title);
        Until(() => Output.Contains("GET /connectorapi/route/"), "the route");
        Thread.Sleep(1000);
    }

    public bool IsShown(string id)
    {
        return Run("xwininfo", "-id " + id).Contains("IsViewable");
    }

    /// <summary>
    /// The id of the main window's control at this place of its client area.
    /// </summary>
    public string Control(string geometry)
    {
        Match m = Regex.Match(Run("xwininfo", "-tree -id " + Window(Title)), @"(0x[0-9a-f]+) .*\)\s+" + Regex.Escape(geometry) + " ");
        Assert.True(m.Success, "No control at " + geometry);
        return m.Groups[1].Value;
    }

    public void Click(string name)
    {
        Run("xdotool", "mousemove --window " + Window(name) + " 5 5 click 1");
    }

    /// <summary>
    /// Keys go to the focused control of the window under the pointer.
    /// </summary>
    public void Keys(string keys)
    {
        Run("xdotool", "mousemove --window " + Window(Title) + " 300 150 key " + keys);
    }

    /// <summary>
    /// Presses the close box of the main window's title bar.
    /// </summary>
    public void Close()
    {
        Run("xdotool", "mousemove --window " + Window(Title) + " 378 10 click 1");
    }

    public string WaitForExit()
    {
        Assert.True(process.WaitForExit(30000), "The program did not exit:\n" + Output);
        process.WaitForExit();
        return Output;
    }

    public void Dispose()
    {
        if (!process.HasExited)
        {
            Run("pkill", "-P " + process.Id);
            process.Kill();
        }
        Directory.Delete(Devices, true);
        File.Delete(BrowserLog);
    }
}
