/*
 * Writes the same file, as toName.tar.gz, into two folders on removable drives:
 * BMWData\Navigation\Routes and BMWData\Nav. Each folder has a private nested subclass that
 * accepts any ready removable drive, creates its folder while checking the drive, and supplies the
 * relative path. The outer Export runs the two in turn, each scanning the drives on its own, so
 * the copies can land on different drives. A failure in either is reported as "Drive not found",
 * and the original exception is not kept.
 */
using FenvaVia.Logging;
using System;
using System.IO;

namespace FenvaVia.ExportMethods.RemovableDrives
{
    class BMWAutoRemovableDriveExportMethod : RemovableDriveExportMethod
    {
        private class BMWExportNavRoutes : RemovableDriveExportMethod
        {

            /// <summary>
            /// Accepts any ready removable drive. The check itself creates the Routes folders, so
            /// the later File.Copy in the base Export has somewhere to write.
            /// </summary>
            public override bool IsValidDrive(DriveInfo d)
            {
                ServerLogger.Log("DriveInfo: {0}", d);
                if (d.IsReady)
                {
                    if (d.DriveType.Equals(DriveType.Removable))
                    {
                        // If /BmwData doesn't exist, we try to create it
                        if (!File.Exists(d.RootDirectory.ToString() + @"\BMWData"))
                        {
                            // Create directories
                            var path = d.RootDirectory.ToString() + @"\BMWData\Navigation\Routes";
                            ServerLogger.Log("Creating directory: {0}", path);
                            // CreateDirectory makes every missing level of the path and leaves
                            // existing folders untouched.
                            Directory.CreateDirectory(path);
                        }
                        return true;
                    }
                }

                ServerLogger.Log("Couldn't find it, contents:");
                foreach (FileInfo f in d.RootDirectory.GetFiles())
                {
                    ServerLogger.Log(f.FullName);
                }
                return false;
            }

            public override string ExportDestination(string toName)
            {
                // For example, "Ride" becomes BMWData\Navigation\Routes\Ride.tar.gz.
                return string.Format(@"BMWData\Navigation\Routes\{0}.tar.gz", toName);
            }
        }

        private class BMWExportNav : RemovableDriveExportMethod
        {
            /// <summary>
            /// Same rule as the Routes variant, but it creates BMWData\Nav instead.
            /// </summary>
            public override bool IsValidDrive(DriveInfo d)
            {
                ServerLogger.Log("DriveInfo: {0}", d);
                if (d.IsReady)
                {
                    if (d.DriveType.Equals(DriveType.Removable))
                    {
                        // If /BmwData doesn't exist, we try to create it
                        if (!File.Exists(d.RootDirectory.ToString() + @"\BMWData"))
                        {
                            // Create directories
                            var path = d.RootDirectory.ToString() + @"\BMWData\Nav";
                            ServerLogger.Log("Creating directory: {0}", path);
                            Directory.CreateDirectory(path);
                        }
                        return true;
                    }
                }

                ServerLogger.Log("Couldn't find it, contents:");
                foreach (FileInfo f in d.RootDirectory.GetFiles())
                {
                    ServerLogger.Log(f.FullName);
                }
                return false;
            }

            public override string ExportDestination(string toName)
            {
                return string.Format(@"BMWData\Nav\{0}.tar.gz", toName);
            }
        }
        public override Boolean IsValidDrive(DriveInfo d)
        {
            // The outer checks delegate to the Routes variant only.
            return new BMWExportNavRoutes().IsValidDrive(d);
        }

        public override string ExportDestination(string toName)
        {
            return new BMWExportNavRoutes().ExportDestination(toName);
        }

        public override void Export(string path, string toName)
        {
            try
            {
                ServerLogger.Log("BMW export to /BMWData/Navigation/Routes");
                // If this first copy throws, the Nav copy is never attempted.
                new BMWExportNavRoutes().Export(path, toName);
                ServerLogger.Log("BMW export to /BMWData/Nav");
                new BMWExportNav().Export(path, toName);
            }
            catch (Exception)
            {
                ServerLogger.Log("Could not find drive");
                throw new Exception("Drive not found");
            }
        }
    }
}
