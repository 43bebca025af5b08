// Stands in for WMI's System.Management.ManagementObject, which Mono does not implement: it
// answers only win32_logicaldisk's Size and FreeSpace, read from DriveInfo.
using System.IO;

namespace System.Management
{
    /// <summary>
    /// A logical disk named by a path such as win32_logicaldisk.deviceid='C:'.
    /// </summary>
    public class ManagementObject : IDisposable
    {
        private string _path;
        private DriveInfo _driveInfo;

        public ManagementObject(string path)
        {
            _path = path;
        }

        /// <summary>
        /// Finds the drive whose root is the quoted device id followed by a directory separator.
        /// </summary>
        public void Get()
        {
            int start = _path.IndexOf('\'') + 1;
            string deviceId = _path.Substring(start, _path.LastIndexOf('\'') - start);
            _driveInfo = new DriveInfo(deviceId + Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Size or FreeSpace in bytes, as WMI's UInt64; null for any other property.
        /// </summary>
        public object this[string propertyName]
        {
            get
            {
                switch (propertyName)
                {
                    case "Size":
                        return (ulong)_driveInfo.TotalSize;
                    case "FreeSpace":
                        return (ulong)_driveInfo.TotalFreeSpace;
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Holds nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
