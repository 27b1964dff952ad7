/*
 * Portable-device export that accepts any storage of a device whose Model contains "tomtom" in any
 * case, and writes toName.gpx to that storage's root. Any failure, including the base "Device not
 * found", is rethrown as TomTomRiderException, keeping the message and the inner exception.
 */
using PortableDeviceLib;
using PortableDeviceLib.Model;
using System;
using System.Linq;
using FenvaVia.ExportMethods.Exceptions;
using FenvaVia.Logging;

namespace FenvaVia.ExportMethods.PortableDevices
{
    class TomTomRider : PortableDeviceExportMethod
    {
        public override bool IsCorrectStorage(PortableDevice device, PortableDeviceFunctionalObject storage)
        {
            string lookingFor = "tomtom";
            ServerLogger.Log("Looking for device.Model lowercase contains {0}, got {1}", lookingFor, device.Model);
            // The storage is not examined, so the first storage listed on a matching device
            // receives the file.
            return device.Model.ToLower().Contains(lookingFor);
         }

        public override PortableDeviceContainerObject DestinationFolder(PortableDeviceFunctionalObject storage)
        {
            ServerLogger.Log("Placing in /");
            return storage;
        }

        public override string Filename(string toName)
        {
            return toName + ".gpx";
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
