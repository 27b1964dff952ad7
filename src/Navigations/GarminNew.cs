namespace FenvaVia.Navigations
{
    /// <summary>
    /// Newer Garmin models that read GPX 1.1, through the portable-device Garmin exporter.
    /// </summary>
    class GarminNew : Navigation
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
            return Format.GPX1_1;
        }

        public override string Name
        {
            get
            {
                return strings.garmin_new;
            }
        }
    }
}
