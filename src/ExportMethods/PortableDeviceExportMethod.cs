/*
 * Exports a local file to a portable device found through PortableDeviceLib. Export builds the
 * shared device collection, then walks every device and each of its storages, calling the subclass
 * hooks in a fixed order: IsCorrectStorage, then DestinationFolder, then Filename. A subclass may
 * keep state between the first two calls on the same instance. On the first accepted storage it
 * removes any file with the same name from the destination folder, pushes the new file and
 * returns. An error on one storage or device is logged and the walk goes on. Each visited device
 * is disconnected, and if no push succeeds the method throws "Device not found".
 */
using FenvaVia.Logging;
using PortableDeviceLib;
using PortableDeviceLib.Model;
using System;
using System.Linq;
using System.IO;

namespace FenvaVia.ExportMethods
{
    abstract class PortableDeviceExportMethod : ExportMethod
    {
        // Find out if the storage is the correct storage (for example iGO storage for cars or gps-device storage for gps device)
        public abstract bool IsCorrectStorage(PortableDevice device, PortableDeviceFunctionalObject storage);
        // Find out the correct storage object when storage is found.
        public abstract PortableDeviceContainerObject DestinationFolder(PortableDeviceFunctionalObject storage);
        // Write filename for the file to the device
        public abstract string Filename(string toName);

        public override void Export(string path, string toName)
        {
            ServerLogger.Log("Export PortableDeviceExportMethod");
            ServerLogger.Log("Creating instance of PortableDeviceCollection");
            PortableDeviceCollection.CreateInstance("MRA", 1.0f, 1.0f);
            PortableDeviceCollection.Instance.AutoConnectToPortableDevice = true;

            ServerLogger.Log("instance count = {0}", PortableDeviceCollection.Instance.Count);
            ServerLogger.Log("Devices.Count = {0}", PortableDeviceCollection.Instance.Devices.Count());
            foreach (PortableDevice device in PortableDeviceCollection.Instance.Devices)
            {
                try
                {
                    // RefreshPath is virtual so a subclass can ask for a deeper pattern; GarminNew
                    // returns one with an extra level.
                    string refreshPath = RefreshPath();
                    ServerLogger.Log("Calling refresh on {0} (could be slow!!)", refreshPath);
                    device.RefreshContent(new PortableDeviceLib.PathEnumerateHelper(refreshPath));
                    ServerLogger.Log("Visiting device: {0}", device.FriendlyName);
                    StorageServicesAdapter storageAdapter = new StorageServicesAdapter(device);
                    foreach (PortableDeviceFunctionalObject storage in storageAdapter.Storages)
                    {
                        // This inner try means a failing storage only skips that storage, and the
                        // device's other storages are still tried.
                        try
                        {
                            ServerLogger.Log("Visiting storage: {0}", storage.Name);
                            Boolean correctStorage = IsCorrectStorage(device, storage);
                            ServerLogger.Log("isCorrectStorage? {0}", correctStorage);
                            if (correctStorage)
                            {

                                PortableDeviceContainerObject dest = DestinationFolder(storage);

                                ServerLogger.Log("Using folder {0}", dest.Name);

                                // The size is taken from the local file and passed to Push
                                // together with the open stream.
                                ulong fileSize = (ulong)(new FileInfo(path)).Length;
                                String actualName = Filename(toName);
                                
                                ServerLogger.Log("Ready to write {0} as {1}", toName, actualName);

                                ServerLogger.Log("Deletion check:", toName, actualName);
                                // Check if file exist and then delete them
                                PortableDeviceObject existingFile = dest.Childs.SingleOrDefault(c =>
                                {
                                    ServerLogger.Log("Visiting file {0}", c.Name);
                                    if (c is PortableDeviceFileObject)
                                    {
                                        String name = (c as PortableDeviceFileObject).FileName;
                                        ServerLogger.Log("...which is a file called {0}", name);
                                        return name.Equals(actualName);
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                });
                                // Deleting first means the folder holds one file with this name
                                // after the push, not two.
                                if (existingFile != null)
                                {
                                    ServerLogger.Log("Attempting to delete object {0}", existingFile.Name);
                                    storageAdapter.Delete(existingFile);
                                }

                                ServerLogger.Log("Calling push");
                                using (Stream stream = System.IO.File.OpenRead(path))
                                {
                                    storageAdapter.Push(dest, stream, actualName, fileSize);
                                }
                                // This leaves the whole export after the first successful push,
                                // and the finally block below still disconnects this device.
                                return;

                          }
                        }
                        catch (Exception ex)
                        {
                            ServerLogger.Log("Caught Exception {0} while reading storage {1}", ex.ToString(), storage.Name);
                            ServerLogger.Log("with message: {0}", ex.Message);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ServerLogger.Log("Caught Exception {0} while reading device {1}", ex.ToString(), device.FriendlyName);
                    ServerLogger.Log("with message: {0}", ex.Message);
                }
                finally
                {
                    ServerLogger.Log("Disconnect");
                    // This runs for every device visited, including the one that received the
                    // file.
                    device.Disconnect();
                }
            }

            ServerLogger.Log("No matching devices found");
            // Reached only when no storage of any device was accepted, or when every attempt
            // threw.
            throw new Exception("Device not found");
        }

        /// <summary>
        /// The default pattern, three levels deep.
        /// </summary>
        public virtual String RefreshPath()
        {
            return "/.*/.*/.*/";
        }
    }
}
