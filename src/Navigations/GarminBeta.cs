namespace FenvaVia.Navigations
{
    /// <summary>
    /// Garmin that reads the beta variant of GPX 1.1, through the portable-device Garmin exporter.
    /// </summary>
    class GarminBeta : Navigation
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
            return Format.GPX1_1_BETA;
        }

        public override string Name
        {
            get
            {
                return strings.garmin_beta;
            }
        }
    }
}
