/*
 * Ties the Garmin entry to GPX 1.0; since it shares the argument-less GarminNew exporter, it
 * differs from the GarminNew and GarminBeta navigations only in format and shown name.
 */
namespace FenvaVia.Navigations
{
    /// <summary>
    /// Garmin that reads GPX 1.0, through the portable-device Garmin exporter.
    /// </summary>
    class Garmin : Navigation
    {
        public override ExportMethods.ExportMethod ExportMethod
        {
            get
            {
                return new ExportMethods.PortableDevices.GarminNew();
            }
        }

        public override Format getFormat()
        {
            return Format.GPX1_0;
        }

        public override string Name
        {
            get
            {
                return strings.garmin;
            }
        }
    }
}
