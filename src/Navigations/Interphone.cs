/*
 * Ties the Interphone entry to KML and an exporter from the PortableDrives namespace, not
 * RemovableDrives as for BMW car; each ExportMethod read makes a new one.
 */
namespace FenvaVia.Navigations
{
    /// <summary>
    /// Interphone MobileNavigator on a removable drive (KML).
    /// </summary>
    class Interphone : Navigation
    {
        public override ExportMethods.ExportMethod ExportMethod
        {
            get
            {
                return new ExportMethods.PortableDrives.InterphoneRemovableDriveExportMethod();
            }
        }

        public override Format getFormat()
        {
            return Format.KML;
        }

        public override string Name
        {
            get
            {
                return strings.interphone;
            }
        }
    }
}
