/*
 * Removable-drive export for drives that hold Mobilenavigator\Mobilenavigator.exe at the root; the
 * file is written there as toName.kml. IsValidDrive chooses a folder depending on whether an
 * NDrive directory exists at the root and stores it in writePath. ExportDestination reads
 * writePath, so it relies on IsValidDrive having run first on the same instance, as the base
 * Export does.
 */
using FenvaVia.Logging;
using System;
using System.IO;

namespace FenvaVia.ExportMethods.PortableDrives
{
    class InterphoneRemovableDriveExportMethod : RemovableDriveExportMethod
    {
        private String writePath;
        public override bool IsValidDrive(DriveInfo d)
        {
            // Is a mobilenavigator
            Boolean hasFile = base.IsValidDrive(d) && File.Exists(d.RootDirectory.ToString() + @"\Mobilenavigator\Mobilenavigator.exe");
            ServerLogger.Log("Looking for: {0}", hasFile);
            if (hasFile)
            {
                String flavour;
                // For example, with NDrive present, "Trip" is copied to
                // <root>\NDrive\itineraries/Trip.kml.
                if (Directory.Exists(d.RootDirectory.ToString() + @"\NDrive"))
                {
                    flavour = "NDrive";
                    writePath = @"NDrive\itineraries";
                }
                else
                {
                    flavour = "IGO software";
                    writePath = @"Mobilenavigator\content\userdata\route";
                }

                ServerLogger.Log("Found a MobileNavigator {0} with write path {1}", flavour, writePath);
                return true;
            }
            ServerLogger.Log("Couldn't find it, contents:");
            // Only files at the root are listed, not folders.
            foreach (FileInfo f in d.RootDirectory.GetFiles())
            {
                ServerLogger.Log(f.FullName);
            }
            return false;
        }

        public override string ExportDestination(string toName)
        {
            return string.Format(@"{0}/{1}.kml", writePath, toName);
        }
    }
}
