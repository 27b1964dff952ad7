/*
 * Navigation entry that asks for GPX 1.1 and exports through the GPX portable-device method; each
 * read of ExportMethod builds a new exporter.
 */
namespace FenvaVia.Navigations
{
    class TomTomRider : Navigation
    {
        public override ExportMethods.ExportMethod ExportMethod
        {
            get
            {
                return new ExportMethods.PortableDevices.TomTomRider();
            }
        }

        public override Format getFormat()
        {
            return Format.GPX1_1;
        }

        public override string Name
        {
            get
            {
                return strings.tomtom_rider;
            }
        }
    }
}
