/*
 * Same device match and root destination as the GPX variant, but writes toName.itn. Failures,
 * including "Device not found", become TomTomRiderException with the original exception as inner.
 */
using PortableDeviceLib;
using PortableDeviceLib.Model;
using System;
using System.Linq;
using FenvaVia.ExportMethods.Exceptions;
using FenvaVia.Logging;


namespace FenvaVia.ExportMethods.PortableDevices
{
    class TomTomRiderITNDevice : PortableDeviceExportMethod
    {
        public override bool IsCorrectStorage(PortableDevice device, PortableDeviceFunctionalObject storage)
        {
            string lookingFor = "tomtom";
            ServerLogger.Log("Looking for device.Model lowercase contains {0}, got {1}", lookingFor, device.Model);

            // Every storage of a matching device passes, so the first one enumerated is used.
            return device.Model.ToLower().Contains(lookingFor);
        }

        public override PortableDeviceContainerObject DestinationFolder(PortableDeviceFunctionalObject storage)
        {
            ServerLogger.Log("Placing in /");
            return storage;
        }

        public override string Filename(string toName)
        {
            // For example, "Route" becomes "Route.itn".
            return toName + ".itn";
        }

        public override void Export(string path, string toName)
        {
            try
            {
                base.Export(path, toName);
                
            }
            catch (Exception e)
            {
                throw new TomTomRiderException(e.Message, e);
            }
        }
    }
}
