using System;
using System.IO;

namespace Elberix.Flow.Studio.Common
{
    /// <summary>
    /// What identifies this device to the server at sign-in.
    /// </summary>
    public static class LoginCommon
    {
        private static readonly string DeviceIdFile = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ElbeRix", "Flow Studio", "device.id");

        /// <summary>
        /// The device's identifier: made on first use and kept per Windows user, so it stays the
        /// same across starts.
        /// </summary>
        public static Guid GetDeviceId()
        {
            if (File.Exists(DeviceIdFile) && Guid.TryParse(File.ReadAllText(DeviceIdFile).Trim(), out var id))
                return id;

            id = Guid.NewGuid();
            Directory.CreateDirectory(Path.GetDirectoryName(DeviceIdFile));
            File.WriteAllText(DeviceIdFile, id.ToString());
            return id;
        }

        public static string GetDeviceName()
        {
            return Environment.MachineName;
        }
    }
}
