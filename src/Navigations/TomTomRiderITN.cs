/*
 * Shares its display name with the GPX entry, but requests ITN and exports through the ITN device
 * method, so the two differ only by format.
 */
using FenvaVia.ExportMethods.PortableDevices;

namespace FenvaVia.Navigations
{
    internal class TomTomRiderITN : Navigation
    {
        public override ExportMethods.ExportMethod ExportMethod
        {
            get { return new TomTomRiderITNDevice(); }
        }

        public override Format getFormat()
        {
            return Format.ITN;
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
