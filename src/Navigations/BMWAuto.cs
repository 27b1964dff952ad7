/*
 * Ties the BMW car entry to the TAR.GZ download format and its removable-drive exporter;
 * ExportMethod builds a new exporter on every read rather than handing out a shared one.
 */
namespace FenvaVia.Navigations
{
    /// <summary>
    /// BMW car navigation on a removable drive (tar.gz).
    /// </summary>
    class BMWAuto : Navigation
    {
        public override ExportMethods.ExportMethod ExportMethod
        {
            get
            {
                return new ExportMethods.RemovableDrives.BMWAutoRemovableDriveExportMethod();
            }
        }

        public override Format getFormat()
        {
            return Format.TAR_GZ;
        }

        public override string Name
        {
            get
            {
                return strings.bmw_auto;
            }
        }
    }
}
