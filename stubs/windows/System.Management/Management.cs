// Stands in for the framework's System.Management (WMI): only the members the installer calls.
// It serves Win32_Printer from the stand-in print system's queues, kept by
// stubs/windows/powershell.exe in $LFP_PRINT_SYSTEM/queues/<queue name>/, and keeps a queue's
// DACL in its file "dacl", one ACE a line: AceType, AceFlags, AccessMask, trustee SID, trustee name
// (tab-separated).
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementBaseObject : Component
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object this[string propertyName]
        {
            // An unknown property reads as null here, whereas System.Management throws
            // ManagementException.
            get { return properties.TryGetValue(propertyName, out var value) ? value : null; }
            set { properties[propertyName] = value; }
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
        private readonly string queueFolder;

        public ManagementObject()
        {
        }

        internal ManagementObject(string queueFolder)
        {
            this.queueFolder = queueFolder;
            this["Name"] = Path.GetFileName(queueFolder);
        }

        public ManagementBaseObject GetMethodParameters(string methodName)
        {
            // Every method name gets the same object holding only a null Descriptor, whereas
            // System.Management returns the in-parameters of the named method.
            return new ManagementBaseObject { ["Descriptor"] = null };
        }

        public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, InvokeMethodOptions options)
        {
            string daclFile = Path.Combine(queueFolder, "dacl");
            // 1801: ERROR_INVALID_PRINTER_NAME, the queue is gone.
            if (!Directory.Exists(queueFolder))
                return new ManagementBaseObject { ["ReturnValue"] = 1801u };
            if (methodName == "GetSecurityDescriptor")
            {
                var lines = File.Exists(daclFile) ? File.ReadAllLines(daclFile) : new string[0];
                var dacl = lines.Where(l => l.Length > 0).Select(l => l.Split('\t')).Select(f => (ManagementBaseObject)new ManagementObject
                {
                    ["AceType"] = uint.Parse(f[0]),
                    ["AceFlags"] = uint.Parse(f[1]),
                    ["AccessMask"] = uint.Parse(f[2]),
                    ["Trustee"] = new ManagementObject { ["SIDString"] = f[3], ["Name"] = f[4] },
                }).ToArray();
                return new ManagementBaseObject { ["ReturnValue"] = 0u, ["Descriptor"] = new ManagementBaseObject { ["DACL"] = dacl } };
            }
            if (methodName == "SetSecurityDescriptor")
            {
                var dacl = (ManagementBaseObject[])((ManagementBaseObject)inParameters["Descriptor"])["DACL"];
                File.WriteAllLines(daclFile, dacl.Select(ace =>
                {
                    var trustee = (ManagementBaseObject)ace["Trustee"];
                    return string.Join("\t", Convert.ToUInt32(ace["AceType"]), Convert.ToUInt32(ace["AceFlags"]), Convert.ToUInt32(ace["AccessMask"]), trustee["SIDString"], trustee["Name"]);
                }));
                return new ManagementBaseObject { ["ReturnValue"] = 0u };
            }
            throw new ArgumentException("Method not found: " + methodName);
        }
    }

    public class ManagementClass : ManagementObject
    {
        /// <summary>
        /// The path is ignored, and CreateInstance returns an empty object, whereas
        /// System.Management binds to the named WMI class.
        /// </summary>
        public ManagementClass(ManagementPath path)
        {
        }

        public ManagementObject CreateInstance()
        {
            return new ManagementObject();
        }
    }

    public class ManagementPath
    {
        public ManagementPath(string path)
        {
        }
    }

    public class InvokeMethodOptions
    {
    }

    public class ManagementObjectSearcher : Component
    {
        private readonly string query;

        public ManagementObjectSearcher(string queryString)
        {
            query = queryString;
        }

        public ManagementObjectCollection Get()
        {
            // Only SELECT * FROM Win32_Printer, optionally followed by WHERE Name = '...', is
            // accepted, and anything else throws ArgumentException; System.Management runs any WQL
            // query.
            var match = Regex.Match(query, @"^\s*SELECT \* FROM Win32_Printer(?: WHERE Name = '((?:[^'\\]|\\.)*)')?\s*$", RegexOptions.IgnoreCase);
            if (!match.Success)
                throw new ArgumentException("Invalid query: " + query);
            string name = match.Groups[1].Success ? Regex.Replace(match.Groups[1].Value, @"\\(.)", "$1") : null;
            string folder = Path.Combine(Environment.GetEnvironmentVariable("LFP_PRINT_SYSTEM") ?? ".", "queues");
            var queues = Directory.Exists(folder) ? Directory.GetDirectories(folder) : new string[0];
            return new ManagementObjectCollection(queues
                .Where(q => name == null || string.Equals(Path.GetFileName(q), name, StringComparison.OrdinalIgnoreCase))
                .Select(q => new ManagementObject(q)).ToList());
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            this.objects = objects;
        }

        public int Count => objects.Count;

        public ManagementObjectEnumerator GetEnumerator() => new ManagementObjectEnumerator(objects.GetEnumerator());

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Dispose()
        {
        }

        public class ManagementObjectEnumerator : IEnumerator, IDisposable
        {
            private List<ManagementObject>.Enumerator inner;

            internal ManagementObjectEnumerator(List<ManagementObject>.Enumerator inner)
            {
                this.inner = inner;
            }

            public ManagementBaseObject Current => inner.Current;

            object IEnumerator.Current => Current;

            public bool MoveNext() => inner.MoveNext();

            public void Reset() => throw new NotSupportedException();

            public void Dispose()
            {
            }
        }
    }
}
