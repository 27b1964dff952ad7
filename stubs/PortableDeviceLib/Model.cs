// Stand-in for PortableDeviceLib's object model: the files and folders of a device folder (see
// PortableDeviceLib.cs).
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PortableDeviceLib.Model
{
    public class PortableDeviceObject
    {
        internal readonly string Path;
        internal readonly int Level;
        internal readonly PortableDevice Device;

        internal PortableDeviceObject(string path, int level, PortableDevice device)
        {
            Path = path;
            Level = level;
            Device = device;
        }

        public string Name
        {
            get { return System.IO.Path.GetFileName(Path); }
        }
    }

    public class PortableDeviceContainerObject : PortableDeviceObject
    {
        internal PortableDeviceContainerObject(string path, int level, PortableDevice device)
            : base(path, level, device)
        {
        }

        /// <summary>
        /// Only what the device's last RefreshContent reached is listed.
        /// </summary>
        public IEnumerable<PortableDeviceObject> Childs
        {
            get
            {
                if (Level >= Device.Levels)
                {
                    return Enumerable.Empty<PortableDeviceObject>();
                }
                return Directory.GetDirectories(Path)
                    .Select(d => (PortableDeviceObject)new PortableDeviceContainerObject(d, Level + 1, Device))
                    .Concat(Directory.GetFiles(Path).Select(f => new PortableDeviceFileObject(f, Level + 1, Device)))
                    .ToList();
            }
        }
    }

    /// <summary>
    /// A storage of the device.
    /// </summary>
    public class PortableDeviceFunctionalObject : PortableDeviceContainerObject
    {
        internal PortableDeviceFunctionalObject(string path, int level, PortableDevice device)
            : base(path, level, device)
        {
        }
    }

    public class PortableDeviceFileObject : PortableDeviceObject
    {
        internal PortableDeviceFileObject(string path, int level, PortableDevice device)
            : base(path, level, device)
        {
        }

        public string FileName
        {
            get { return Name; }
        }
    }
}
