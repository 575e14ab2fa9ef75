// Stand-in for System.Management (WMI), compiled in where the build is not on Windows: under Mono
// ManagementObjectSearcher.Get throws NotImplementedException, and WMI is a Windows service. It holds
// only what SerialPortInfo calls. "select * from Win32_SerialPort" gives one object for each entry
// of the folder named by the environment variable COM_PORTS, where the SerialPort stand-in opens its
// ports, with DeviceID and Name holding the entry's name; every other class gives no objects.
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string query;

        public ManagementObjectSearcher(string queryString)
        {
            query = queryString;
        }

        public ManagementObjectCollection Get()
        {
            ManagementObjectCollection objects = new ManagementObjectCollection();
            string ports = Environment.GetEnvironmentVariable("COM_PORTS");
            if (query.Substring(query.LastIndexOf(' ') + 1) == "Win32_SerialPort" && Directory.Exists(ports))
            {
                foreach (string entry in Directory.GetFileSystemEntries(ports))
                {
                    ManagementObject port = new ManagementObject();
                    port.Properties.values["DeviceID"] = port.Properties.values["Name"] = Path.GetFileName(entry);
                    objects.objects.Add(port);
                }
            }
            return objects;
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        internal readonly List<ManagementObject> objects = new List<ManagementObject>();

        public IEnumerator GetEnumerator()
        {
            return objects.GetEnumerator();
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObject : IDisposable
    {
        public readonly PropertyDataCollection Properties = new PropertyDataCollection();

        public void Dispose()
        {
        }
    }

    public class PropertyDataCollection
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public PropertyData this[string propertyName]
        {
            get
            {
                if (!values.ContainsKey(propertyName))
                    throw new ManagementException(ManagementStatus.NotFound);
                return new PropertyData { Value = values[propertyName] };
            }
        }
    }

    public class ManagementException : Exception
    {
        public ManagementException(ManagementStatus errorCode) : base(errorCode.ToString())
        {
            ErrorCode = errorCode;
        }

        public ManagementStatus ErrorCode { get; private set; }
    }

    public class PropertyData
    {
        public object Value { get; internal set; }
    }
}
