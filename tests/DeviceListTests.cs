using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using FenvaVia;
using FenvaVia.Navigations;
using Xunit;

/// <summary>
/// The device list as ConnectorForm builds it. The form's constructor reads the link from the
/// process's command line, which a test host doesn't have, so the list is built on a form whose
/// constructor has not run.
/// </summary>
public class DeviceListTests
{
    readonly object form = FormatterServices.GetUninitializedObject(typeof(ConnectorForm));
    readonly ComboBox box = new ComboBox { BindingContext = new BindingContext(), Width = 100 };

    List<string> Build(bool routeTrack)
    {
        typeof(ConnectorForm).GetField("BrandBox", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, box);
        typeof(ConnectorForm).GetMethod("setRouteTrackEnabled", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { routeTrack });
        return box.Items.Cast<KeyValuePair<string, Navigation>>().Select(p => p.Key).ToList();
    }

    [Theory]
    [InlineData(false, "TomTom (ITN)|TomTom Rider (GPX 1.1)|Garmin (GPX 1.0)|Garmin (new models) (GPX 1.1)|Garmin beta (GPX 1.1 beta)|Interphone (KML)|BMW car (TAR.GZ)|BMW Motorrad (GPX 1.1)")]
    [InlineData(true, "TomTom Rider (GPX 1.1)|Garmin (GPX 1.0)|Garmin (new models) (GPX 1.1)|Garmin beta (GPX 1.1 beta)|BMW Motorrad (GPX 1.1)")]
    public void ListsEachDeviceWithItsFormat(bool routeTrack, string devices)
    {
        Assert.Equal(devices.Split('|'), Build(routeTrack));
    }

    [Fact]
    public void DropDownWidensToTheLongestEntry()
    {
        string longest = Build(false).OrderBy(d => d.Length).Last();
        using (Graphics g = box.CreateGraphics())
        {
            Assert.Equal((int)g.MeasureString(longest, box.Font).Width, box.DropDownWidth);
        }
    }
}
