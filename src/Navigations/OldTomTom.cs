namespace FenvaVia.Navigations
{
    /// <summary>
    /// Old TomTom on a removable drive (ITN); export() retries it as TomTomRiderITN by its name.
    /// </summary>
    class OldTomTom : Navigation
    {
        public override ExportMethods.ExportMethod ExportMethod
        {
            get
            {
                return new ExportMethods.PortableDrives.OldTomTomRemovableDriveExportMethod();
            }
        }

        public override Format getFormat()
        {
            return Format.ITN;
        }

        public override string Name
        {
            get
            {
                return strings.tomtom;
            }
        }
    }
}
