/*
 * Copies a file onto the first ready removable drive that a subclass accepts. Export checks each
 * drive with IsValidDrive, builds root + "\" + ExportDestination(toName), overwrites any file
 * already there and returns. An exception on one drive is logged and the next drive is tried. If
 * no drive takes the file, it throws "Drive not found".
 */
using FenvaVia.Logging;
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace FenvaVia.ExportMethods
{
    abstract class RemovableDriveExportMethod : ExportMethod
    {
        public abstract string ExportDestination(string toName);

        public virtual Boolean IsValidDrive(DriveInfo drive)
        {
            // Not-ready drives are rejected before DriveType is read.
            if (drive.IsReady)
            {
                return drive.DriveType.Equals(DriveType.Removable);
            }
            return false;
        }

        public override void Export(string path, string toName)
        {
            foreach (DriveInfo d in DriveInfo.GetDrives())
            {
                try
                {
                    ServerLogger.Log("Visiting drive {0}", d);
                    if (d.IsReady)
                    {
                        ServerLogger.Log("Is valid?");
                        if (IsValidDrive(d))
                        {

                            ServerLogger.Log("Found {0}", d.VolumeLabel);

                            // Write the receiving file to the device
                            string dest = d.RootDirectory.ToString() + @"\" + ExportDestination(toName);
                            ServerLogger.Log("Copying file {0} to {1}", path, dest);
                            // Overwrite is on. File.Copy does not create folders, so a missing
                            // destination folder throws, and the catch below moves on to the next
                            // drive.
                            File.Copy(path, dest, true);

                            return;
                        }
                        else
                        {
                            ServerLogger.Log("Device is not the valid drive");
                        }
                    }
                    else
                    {
                        ServerLogger.Log("Device is not ready");
                    }
                }
                catch (Exception ex)
                {
                    ServerLogger.Log("Caught exception {0}", ex.ToString());
                    ServerLogger.Log("Continuing");
                }
                // Drive not found, move onto next one
            }
            // Nothing was found
            throw new Exception("Drive not found");
        }
    }
}
