// Stand-in for the engine's SystemInfo: this machine as the device.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class SystemInfo
    {
        private static string s_DeviceId;

        // A hash of the machine's id (or, lacking one, its name), so it stays the same between runs.
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_DeviceId != null)
                    return s_DeviceId;
                string source = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : "";
                if (source.Length == 0)
                    source = Environment.MachineName;
                using (SHA1 sha = SHA1.Create())
                {
                    StringBuilder hex = new StringBuilder();
                    foreach (byte b in sha.ComputeHash(Encoding.UTF8.GetBytes(source)))
                        hex.Append(b.ToString("x2"));
                    return s_DeviceId = hex.ToString();
                }
            }
        }

        // The memory in megabytes, from the system's own count.
        public static int systemMemorySize
        {
            get
            {
                if (File.Exists("/proc/meminfo"))
                    foreach (string line in File.ReadAllLines("/proc/meminfo"))
                        if (line.StartsWith("MemTotal:"))
                            return (int)(long.Parse(line.Substring(9).Trim().Split(' ')[0]) / 1024);
                return 0;
            }
        }
    }
}
