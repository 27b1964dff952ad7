using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using FenvaVia;
using FenvaVia.Navigations;
using Xunit;

public class DeviceListTests
{
    [Fact]
    public void Probe()
    {
        var form = (ConnectorForm)FormatterServices.GetUninitializedObject(typeof(ConnectorForm));
        var box = new ComboBox { BindingContext = new BindingContext() };
        typeof(ConnectorForm).GetField("BrandBox", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, box);
        typeof(ConnectorForm).GetMethod("setRouteTrackEnabled", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { true });
        var names = box.Items.Cast<KeyValuePair<string, Navigation>>().Select(p => p.Key).ToList();
        Assert.Equal(new[] { "x" }, names);
    }
}
