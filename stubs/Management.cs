// Stand-in for Windows' WMI (System.Management) off Windows, with only the members that
// ProgramProcessing calls. The devices come from the text file norlemex_devices.txt next to the
// program, one device a line as "Description|Caption"; no file means no devices.
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        public ManagementObjectSearcher(string queryString)
        {
        }

        public List<ManagementObject> Get()
        {
            List<ManagementObject> devices = new List<ManagementObject>();
            string filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "norlemex_devices.txt");
            if (File.Exists(filePath))
            {
                foreach (string line in File.ReadAllLines(filePath))
                {
                    string[] fields = line.Split('|');
                    if (fields.Length == 2)
                    {
                        devices.Add(new ManagementObject(fields[0], fields[1]));
                    }
                }
            }
            return devices;
        }
    }

    public class ManagementObject
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public ManagementObject(string description, string caption)
        {
            properties["Description"] = description;
            properties["Caption"] = caption;
        }

        public object GetPropertyValue(string propertyName)
        {
            return properties[propertyName];
        }
    }
}
