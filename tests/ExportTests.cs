using System;
using System.IO;
using FenvaVia.ExportMethods.Exceptions;
using FenvaVia.ExportMethods.PortableDevices;
using FenvaVia.ExportMethods.PortableDrives;
using FenvaVia.ExportMethods.RemovableDrives;
using FenvaVia.Logging;
using FenvaVia.Navigations;
using Xunit;
using Devices = FenvaVia.ExportMethods.PortableDevices;

/// <summary>
/// Each navigation's download and exporter, and the portable-device exporters against device
/// folders of the PortableDeviceLib stand-in.
/// </summary>
public class ExportTests : IDisposable
{
    readonly string devices = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
    readonly string route = Path.GetTempFileName();

    public ExportTests()
    {
        ServerLogger.StartLogging();
        Environment.SetEnvironmentVariable("PORTABLE_DEVICES", devices);
        File.WriteAllText(route, "new route");
    }

    public void Dispose()
    {
        Directory.Delete(devices, true);
        File.Delete(route);
    }

    /// <summary>
    /// Four navigations share Devices.GarminNew and differ only in version, e.g. GarminBeta gives
    /// "1.1beta"; the non-GPX formats give an empty version.
    /// </summary>
    [Theory]
    [InlineData(typeof(OldTomTom), typeof(OldTomTomRemovableDriveExportMethod), "itn", "")]
    [InlineData(typeof(TomTomRiderITN), typeof(TomTomRiderITNDevice), "itn", "")]
    [InlineData(typeof(FenvaVia.Navigations.TomTomRider), typeof(Devices.TomTomRider), "gpx", "1.1")]
    [InlineData(typeof(Garmin), typeof(Devices.GarminNew), "gpx", "1.0")]
    [InlineData(typeof(FenvaVia.Navigations.GarminNew), typeof(Devices.GarminNew), "gpx", "1.1")]
    [InlineData(typeof(GarminBeta), typeof(Devices.GarminNew), "gpx", "1.1beta")]
    [InlineData(typeof(BMWMotor), typeof(Devices.GarminNew), "gpx", "1.1")]
    [InlineData(typeof(Interphone), typeof(InterphoneRemovableDriveExportMethod), "kml", "")]
    [InlineData(typeof(BMWAuto), typeof(BMWAutoRemovableDriveExportMethod), "tar.gz", "")]
    public void NavigationDownloadsItsFormatForItsExporter(Type type, Type exporter, string extension, string version)
    {
        var navigation = (Navigation)Activator.CreateInstance(type);
        Assert.IsType(exporter, navigation.ExportMethod);
        Assert.Equal(extension, FenvaVia.FormatMethods.getExtensionString(navigation.getFormat()));
        Assert.Equal(version, FenvaVia.FormatMethods.getVersionString(navigation.getFormat()));
    }

    /// <summary>
    /// E.g. ("Garmin Zumo 660", "Garmin/GPX") makes devices/Garmin Zumo 660/Internal
    /// Storage/Garmin/GPX and returns the Internal Storage path.
    /// </summary>
    string Storage(string device, params string[] folders)
    {
        string storage = Path.Combine(devices, device, "Internal Storage");
        foreach (string folder in folders)
        {
            Directory.CreateDirectory(Path.Combine(storage, folder));
        }
        return storage;
    }

    /// <summary>
    /// The rows fix a preference, not a listing order: Garmin/NewFiles beats GPX and Garmin/GPX,
    /// GPX beats Garmin/GPX, and Garmin/Voice is passed over.
    /// </summary>
    [Theory]
    [InlineData("Garmin/NewFiles", "GPX|Garmin/GPX|Garmin/NewFiles")]
    [InlineData("GPX", "GPX|Garmin/GPX")]
    [InlineData("Garmin/GPX", "Garmin/GPX|Garmin/Voice")]
    public void GarminWritesIntoTheFirstFolderItFinds(string expected, string folders)
    {
        string storage = Storage("Garmin Zumo 660", folders.Split('|'));
        new Devices.GarminNew().Export(route, "Eifel Loop");
        // Listing all .gpx files in the storage shows the route was written once, named as the
        // title plus .gpx.
        Assert.Equal(new[] { Path.Combine(storage, expected, "Eifel Loop.gpx") },
            Directory.GetFiles(storage, "*.gpx", SearchOption.AllDirectories));
    }

    [Fact]
    public void FileOfTheSameNameIsReplaced()
    {
        string gpx = Path.Combine(Storage("Garmin Zumo 660", "Garmin/GPX"), "Garmin/GPX/Eifel Loop.gpx");
        File.WriteAllText(gpx, "old route");
        new Devices.GarminNew().Export(route, "Eifel Loop");
        Assert.Equal("new route", File.ReadAllText(gpx));
    }

    [Fact]
    public void WithoutMatchingDeviceTheExportFails()
    {
        Storage("Garmin Zumo 660", "Garmin/Voice");
        // Assert.Throws matches the exact type: plain Exception from GarminNew,
        // TomTomRiderException from TomTomRider.
        Assert.Equal("Device not found", Assert.Throws<Exception>(() => new Devices.GarminNew().Export(route, "Eifel Loop")).Message);
        Assert.Equal("Device not found", Assert.Throws<TomTomRiderException>(() => new Devices.TomTomRider().Export(route, "Eifel Loop")).Message);
    }
}
