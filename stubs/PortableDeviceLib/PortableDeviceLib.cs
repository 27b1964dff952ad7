// Stand-in for PortableDeviceLib, the Windows Portable Devices (MTP) library, which these machines
// lack: each folder under the folder that PORTABLE_DEVICES names is a connected device, its
// folder name is the device's model and friendly name, and its sub-folders are its storages.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PortableDeviceLib.Model;

namespace PortableDeviceLib
{
    public class PortableDeviceCollection
    {
        public static PortableDeviceCollection Instance { get; private set; }

        public static void CreateInstance(string appName, float majorVersion, float minorVersion)
        {
            Instance = new PortableDeviceCollection();
        }

        public bool AutoConnectToPortableDevice { get; set; }

        public IEnumerable<PortableDevice> Devices
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("PORTABLE_DEVICES");
                if (root == null || !Directory.Exists(root))
                {
                    return Enumerable.Empty<PortableDevice>();
                }
                return Directory.GetDirectories(root).Select(d => new PortableDevice(d)).ToList();
            }
        }

        public int Count
        {
            get { return Devices.Count(); }
        }
    }

    public class PortableDevice
    {
        internal readonly string Folder;
        // How many levels below the device RefreshContent listed; nothing before it is called.
        internal int Levels;

        internal PortableDevice(string folder)
        {
            Folder = folder;
        }

        public string Model
        {
            get { return Path.GetFileName(Folder); }
        }

        public string FriendlyName
        {
            get { return Model; }
        }

        public void RefreshContent(PathEnumerateHelper helper)
        {
            Levels = helper.Levels;
        }

        public void Disconnect()
        {
            Levels = 0;
        }
    }

    /// <summary>
    /// A pattern such as "/.*/.*/.*/": each ".*" is one level of the device that gets listed.
    /// </summary>
    public class PathEnumerateHelper
    {
        internal readonly int Levels;

        public PathEnumerateHelper(string pattern)
        {
            Levels = pattern.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Length;
        }
    }

    public class StorageServicesAdapter
    {
        private readonly PortableDevice device;

        public StorageServicesAdapter(PortableDevice device)
        {
            this.device = device;
        }

        public IEnumerable<PortableDeviceFunctionalObject> Storages
        {
            get
            {
                return Directory.GetDirectories(device.Folder)
                    .Select(d => new PortableDeviceFunctionalObject(d, 1, device)).ToList();
            }
        }

        /// <summary>
        /// The program deletes only files, before it pushes one of the same name.
        /// </summary>
        public void Delete(PortableDeviceObject item)
        {
            File.Delete(item.Path);
        }

        /// <summary>
        /// Like a device, refuses to write over an object of the same name.
        /// </summary>
        public void Push(PortableDeviceContainerObject folder, Stream stream, string name, ulong size)
        {
            using (FileStream file = new FileStream(System.IO.Path.Combine(folder.Path, name), FileMode.CreateNew))
            {
                stream.CopyTo(file);
            }
        }
    }
}
