using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;

namespace SpaceGame
{
    /// <summary>
    /// The processor and memory figures GameLocic reports at start, read from the system's /proc and /sys files.
    /// A figure the system does not give is 0, a processor without a model name is named by its architecture.
    /// </summary>
    static class NativeStatHelpers
    {
        // in MHz: the core's highest clock, else the clock /proc/cpuinfo shows for it
        public static int getCPUClock(int core)
        {
            // cpuinfo_max_freq is in kHz, so dividing by 1000 gives MHz; 3400000 gives 3400.
            string max_khz = "/sys/devices/system/cpu/cpu" + core + "/cpufreq/cpuinfo_max_freq";
            if (File.Exists(max_khz))
                return int.Parse(File.ReadAllText(max_khz).Trim()) / 1000;
            // Used only when the core has no cpufreq entry; returns 0 when /proc/cpuinfo has no
            // "cpu MHz" line for it either.
            string mhz = CpuInfo(core, "cpu MHz");
            // The file always uses a dot as decimal separator, hence InvariantCulture; the
            // fraction is cut off, so "2394.458" gives 2394.
            return mhz == null ? 0 : (int)double.Parse(mhz, CultureInfo.InvariantCulture);
        }

        public static string getCPUType(int core)
        {
            return CpuInfo(core, "model name") ?? RuntimeInformation.ProcessArchitecture.ToString();
        }

        public static int getAvailableCPUCores()
        {
            return Environment.ProcessorCount;
        }

        // in bytes
        public static ulong getAvailablePhysicalMemory()
        {
            return MemInfo("MemAvailable");
        }

        // in bytes: the free swap space, Linux's page file
        public static ulong getAvailablePagefileMemory()
        {
            return MemInfo("SwapFree");
        }

        // the value of a "key : value" line in the core's part of /proc/cpuinfo
        private static string CpuInfo(int core, string key)
        {
            string processor = null;
            // The lines after a "processor : n" line belong to core n until the next such line; a
            // key found under another core, or before any processor line, is skipped.
            foreach (string line in File.ReadLines("/proc/cpuinfo"))
            {
                // The blank lines between the cores have no colon.
                int colon = line.IndexOf(':');
                if (colon < 0)
                    continue;
                string name = line.Substring(0, colon).Trim();
                // Compared as text, so "processor : 3" matches core 3.
                if (name == "processor")
                    processor = line.Substring(colon + 1).Trim();
                else if (name == key && processor == core.ToString())
                    return line.Substring(colon + 1).Trim();
            }
            return null;
        }

        // /proc/meminfo gives kB
        private static ulong MemInfo(string key)
        {
            foreach (string line in File.ReadLines("/proc/meminfo"))
            {
                // Matching the key with its colon keeps one key from matching a longer one that
                // starts with it; "MemAvailable:   8123456 kB" gives 8123456 * 1024 bytes.
                if (line.StartsWith(key + ":"))
                    return ulong.Parse(line.Substring(key.Length + 1).Trim().Split(' ')[0]) * 1024;
            }
            // 0 when the system does not list the key.
            return 0;
        }
    }
}
