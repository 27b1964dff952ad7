using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// The window's jobs, each run as the README starts the program.
/// </summary>
public class WindowJobsTests
{
    [Fact]
    public void WithoutLinkShowsInstructionsAndClosesUploadingTheLog()
    {
        using (var run = new ProgramRun(""))
        {
            // With no link the instructions box, titled MelleVex, appears; even after OK the log
            // is dumped on closing.
            run.Window("MelleVex");
            run.Click("OK");
            string output = run.WaitForExit();
            Assert.Contains("No routeID specified", output);
            Assert.Contains("Closing form; dumping log", output);
        }
    }

    [Theory]
    [InlineData("route1", true)]
    [InlineData("Track1", false)]
    public void RouteLinkShowsRouteAndPictureUnlessNoneIsSent(string key, bool picture)
    {
        using (var run = new ProgramRun("mellevex://" + key))
        {
            run.WaitForRoute();
            // The control at 150x110+12+72 holds the route picture: it is shown for route1 and
            // hidden for Track1.
            Assert.Equal(picture, run.IsShown(run.Control("150x110+12+72")));
            run.Close();
            string output = run.WaitForExit();
            // The header uses the lowercased key, so Track1 is expected as track1.
            Assert.Contains("--- log of route " + key.ToLower() + " ---", output);
        }
    }

    /// <summary>
    /// down1 with the server up and route1 with NO_SERVER set both end in a MelleVex dialog; only
    /// the NO_SERVER row expects "Log upload failed" instead of the log header.
    /// </summary>
    [Theory]
    [InlineData("nosuchroute", false, "Unknown route")]
    [InlineData("down1", false, "MelleVex")]
    [InlineData("route1", true, "MelleVex")]
    [InlineData("members1", false, "Membership required")]
    public void ServerAnswerEndsTheSession(string key, bool noServer, string dialog)
    {
        using (var run = new ProgramRun("mellevex://" + key, noServer: noServer))
        {
            run.Window(dialog);
            run.Click("OK");
            string output = run.WaitForExit();
            Assert.Contains(noServer ? "Log upload failed" : "--- log of route " + key, output);
        }
    }

    [Theory]
    [InlineData("Yes", "https://www.mellevex.com/connector/windows\n")]
    [InlineData("No", "")]
    public void UpdatePromptOpensTheDownloadOnYes(string answer, string opened)
    {
        string routes = Path.GetTempFileName();
        // Serving version 4.8, above the running v4.7, brings up the update prompt; BROWSER_LOG
        // gets the address that Yes opens and stays empty on No.
        File.WriteAllText(routes, File.ReadAllText(ProgramRun.Root + "/stubs/routes.json").Replace("\"version\": \"4.7\"", "\"version\": \"4.8\""));
        using (var run = new ProgramRun("mellevex://route1", routes))
        {
            run.Window("Update available");
            run.Click(answer);
            run.WaitForExit();
            Assert.Equal(opened, File.ReadAllText(run.BrowserLog));
        }
        File.Delete(routes);
    }

    /// <summary>
    /// Selects the device that is this many places down the list and presses Export.
    /// </summary>
    static void Export(ProgramRun run, int place)
    {
        run.WaitForRoute();
        if (place > 0)
        {
            // The list starts on its first entry, so place 0 sends no key and place 2 sends "Down
            // Down".
            run.Keys(string.Join(" ", Enumerable.Repeat("Down", place)));
        }
        run.Click("Export");
    }

    [Theory]
    [InlineData(1, "TomTom Rider 2", "Eifel Loop.gpx", "http://www.topografix.com/GPX/1/1")]
    [InlineData(0, "TomTom GO 510", "Eifel Loop.itn", "|Nuerburg|4|")]
    public void ExportWritesTheRouteOntoThePortableDevice(int place, string device, string file, string content)
    {
        using (var run = new ProgramRun("mellevex://route1"))
        {
            Directory.CreateDirectory(Path.Combine(run.Devices, device, "Internal Storage"));
            Export(run, place);
            run.Window("Export completed");
            Assert.Contains(content, File.ReadAllText(Path.Combine(run.Devices, device, "Internal Storage", file)));
            run.Click("OK");
            run.Window("Export");
            run.Close();
            Assert.Contains("Export clicked for key " + (place == 1 ? "TomTom Rider (GPX 1.1)" : "TomTom (ITN)"), run.WaitForExit());
        }
    }

    /// <summary>
    /// Places follow the list order: 1 is TomTom Rider with no device present, and 5 and 6 are
    /// Interphone and BMW car; empty1 fails at download.
    /// </summary>
    [Theory]
    [InlineData("route1", 1, "TomTomRiderException")]
    [InlineData("route1", 5, "Drive not found")]
    [InlineData("route1", 6, "Drive not found")]
    [InlineData("empty1", 0, "Caught download exception")]
    public void FailedExportShowsTheFailureDialog(string key, int place, string cause)
    {
        using (var run = new ProgramRun("mellevex://" + key))
        {
            Export(run, place);
            run.Window("Export failed");
            run.Click("OK");
            run.Close();
            Assert.Contains(cause, run.WaitForExit());
        }
    }
}
