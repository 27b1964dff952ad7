/*
 * Removable-drive export for drives with ttgo.bif at the root; the file is copied to
 * itn\<toName>.itn under the root.
 */
using FenvaVia.Logging;
using System;
using System.IO;

namespace FenvaVia.ExportMethods.PortableDrives
{
    class OldTomTomRemovableDriveExportMethod : RemovableDriveExportMethod
    {
        public override Boolean IsValidDrive(DriveInfo drive)
        {
            string configGoFile = drive.RootDirectory.ToString() + @"/ttgo.bif";
            ServerLogger.Log("Looking for {0}", configGoFile);
            if (base.IsValidDrive(drive) && File.Exists(configGoFile))
            {
                ServerLogger.Log("Found {0}", configGoFile);
                return true;
            }
            ServerLogger.Log("Couldn't find it, contents:");
            foreach (FileInfo f in drive.RootDirectory.GetFiles())
            {
                ServerLogger.Log(f.FullName);
            }

            return false;
        }

        public override string ExportDestination(string toName)
        {
            // For example, "Trip" becomes "itn/Trip.itn".
            return string.Format(@"itn/{0}.itn", toName);
        }
    }
}
