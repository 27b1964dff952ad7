/*
 * Finds a portable-device storage with a GPX folder and writes toName.gpx into it.
 * IsCorrectStorage checks three layouts in order (/Garmin/NewFiles, a top-level /GPX, /Garmin/GPX)
 * and records in the type field which one matched. DestinationFolder then walks down to that
 * folder. The base Export calls these two on the same instance, one after the other. Folder names
 * are compared in lowercase.
 */
using FenvaVia.Logging;
using PortableDeviceLib;
using PortableDeviceLib.Model;
using System;
using System.Linq;
using System.IO;

namespace FenvaVia.ExportMethods.PortableDevices
{
    class GarminNew : PortableDeviceExportMethod
    {

        /// <summary>
        /// 1 = /GPX, 2 = /Garmin/GPX, 3 = /Garmin/NewFiles; it stays 0 until IsCorrectStorage first
        /// matches.
        /// </summary>
        private int type;
        public override bool IsCorrectStorage(PortableDevice device, PortableDeviceFunctionalObject storage)
        {
            ServerLogger.Log("GarminNew: Looking for /GPX/ or /Garmin/GPX");
            // NewFiles is checked first, so a storage holding both /Garmin/NewFiles and /GPX uses
            // NewFiles.
            if (isSubDir(storage, "newfiles"))
            {
                ServerLogger.Log("Found /Garmin/NewFiles/");
                type = 3;
                return true;
            }
            if (storage.Childs.Count(c => c.Name.ToLower().Equals("gpx")) > 0)
            {
                ServerLogger.Log("Found /GPX/");
                type = 1;
                return true;
            }
            if (isSubDir(storage, "gpx"))
            {
                ServerLogger.Log("Found /Garmin/GPX/");
                type = 2;
                return true;
            }
            ServerLogger.Log("Found nothing; contents are:");
            foreach(PortableDeviceObject t in storage.Childs){
                ServerLogger.Log(t.Name);
            }
            return false;
        }

        public override PortableDeviceContainerObject DestinationFolder(PortableDeviceFunctionalObject storage)
        {
            switch (type)
            {
                case 1:
                    // Single throws if two children match once lowercased, for example "GPX" and
                    // "gpx"; the base Export catches that and skips this storage.
                    return (PortableDeviceContainerObject)storage.Childs.Single(c => c.Name.ToLower().Equals("gpx"));
                case 2:
                    return (PortableDeviceContainerObject)((PortableDeviceContainerObject)storage.Childs.Single(c => c.Name.ToLower().Equals("garmin"))).Childs.Single(c => c.Name.ToLower().Equals("gpx"));
                case 3:
                    return (PortableDeviceContainerObject)((PortableDeviceContainerObject)storage.Childs.Single(c => c.Name.ToLower().Equals("garmin"))).Childs.Single(c => c.Name.ToLower().Equals("newfiles"));
                default:
                    // Reached only if no earlier IsCorrectStorage call matched, so type is still
                    // 0.
                    throw new FileNotFoundException();
            }
        }

        public override string Filename(string toName)
        {
            // For example, "Route" becomes "Route.gpx".
            return toName + ".gpx";
        }

        private Boolean isSubDir(PortableDeviceFunctionalObject storage, String subfolder)
        {
            ServerLogger.Log("Looking for /Garmin/"+subfolder+"/ ");
            if (storage.Childs.Count(c => c.Name.ToLower().Equals("garmin")) <= 0)
            {
                return false;
            }
            ServerLogger.Log("Found /Garmin");
            PortableDeviceContainerObject garmin = (PortableDeviceContainerObject)storage.Childs.Single(c => c.Name.ToLower().Equals("garmin"));
            ServerLogger.Log("Looking for /Garmin/"+subfolder+"/ ");
            // The subfolder is lowercased as well, so passing "NewFiles" matches a folder named
            // "newfiles".
            var found = garmin.Childs.Count(c => c.Name.ToLower().Equals(subfolder.ToLower())) > 0;
            if (found)
            {
                ServerLogger.Log("Found /Garmin/"+subfolder);
            }
            else
            {
                ServerLogger.Log("Couldn't find /Garmin/"+subfolder+" -- contents of /Garmin/ are:");
                foreach (PortableDeviceObject g in garmin.Childs)
                {
                    ServerLogger.Log(g.Name);
                }
            }
            return found;
        }

        public override string RefreshPath()
        {
            // One more level than the base pattern.
            return "/.*/.*/.*/.*";
        }
    }
}
