using System;
using System.Management;
using System.Net.NetworkInformation;

namespace TelvoNia
{
    /// <summary>
    /// Reads the parts of a machine id: the volume serial number, the processor id and the MAC
    /// address. A part the machine does not let us read comes back empty.
    /// </summary>
    public class MachineInfo
    {
        /// <summary>
        /// Serial number of the volume with the given drive letter; an empty drive means C.
        /// </summary>
        public string GetVolumeSerial(string drive)
        {
            if (drive == "")
                drive = "C";
            return ReadWmi("Win32_LogicalDisk.DeviceID=\"" + drive.TrimEnd(':') + ":\"", "VolumeSerialNumber");
        }

        public string GetCPUId()
        {
            return ReadWmi("Win32_Processor.DeviceID=\"CPU0\"", "ProcessorId");
        }

        /// <summary>
        /// Address of the first network adapter that is up and has one, as twelve hex digits.
        /// </summary>
        public string GetMACAddress()
        {
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (ni.NetworkInterfaceType == NetworkInterfaceType.Loopback || ni.OperationalStatus != OperationalStatus.Up)
                    continue;
                string mac = ni.GetPhysicalAddress().ToString();
                if (mac != "")
                    return mac;
            }
            return "";
        }

        private string ReadWmi(string path, string property)
        {
            try
            {
                using (ManagementObject mo = new ManagementObject(path))
                {
                    mo.Get();
                    object val = mo[property];
                    return val == null ? "" : val.ToString();
                }
            }
            catch
            {
                return "";
            }
        }
    }
}
