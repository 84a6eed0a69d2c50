// Stand-in for System.Management (WMI) where the OS is not Windows: the classes and members that
// ServiceOperations and iQi use, for the one WMI class they use, Win32_Service, over the service
// manager stand-in (ServiceDatabase.cs). Queries: SELECT <properties> FROM Win32_Service
// [WHERE <property>='<value>' [OR <property>='<value>' ...]]; methods: Create on the class,
// ChangeStartMode and Delete on a service. syleto.csproj references System.Management only on Windows.
namespace System.Management
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using ServiceManager;

    public class ManagementBaseObject : IDisposable
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object this[string name]
        {
            get { return values[name]; }
            set { values[name] = value; }
        }

        public PropertyDataCollection Properties
        {
            get { return new PropertyDataCollection(this); }
        }

        public void Dispose()
        {
        }
    }

    public class PropertyDataCollection
    {
        private readonly ManagementBaseObject owner;

        internal PropertyDataCollection(ManagementBaseObject owner)
        {
            this.owner = owner;
        }

        public PropertyData this[string name]
        {
            get { return new PropertyData(owner[name]); }
        }
    }

    public class PropertyData
    {
        internal PropertyData(object value)
        {
            Value = value;
        }

        public object Value { get; private set; }
    }

    // a Win32_Service instance
    public class ManagementObject : ManagementBaseObject
    {
        public ManagementBaseObject GetMethodParameters(string methodName)
        {
            return new ManagementBaseObject();
        }

        public virtual ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, object options)
        {
            // ChangeStartMode
            ManagementBaseObject result = new ManagementBaseObject();
            List<string[]> services = ServiceDatabase.Read();
            string[] service = services.Find(s => s[ServiceDatabase.Name] == (string)this["Name"]);
            // 5: the service cannot accept control messages (here: no longer installed)
            result["ReturnValue"] = service == null ? 5u : 0u;
            if (service != null)
            {
                service[ServiceDatabase.StartMode] = (string)inParameters["StartMode"];
                ServiceDatabase.Write(services);
            }
            return result;
        }

        public void Delete()
        {
            List<string[]> services = ServiceDatabase.Read();
            services.RemoveAll(s => s[ServiceDatabase.Name] == (string)this["Name"]);
            ServiceDatabase.Write(services);
        }
    }

    // the Win32_Service class
    public class ManagementClass : ManagementObject
    {
        public ManagementClass(ManagementScope scope, ManagementPath path, object options)
        {
        }

        public override ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, object options)
        {
            // Create
            ManagementBaseObject result = new ManagementBaseObject();
            List<string[]> services = ServiceDatabase.Read();
            string name = (string)inParameters["Name"];
            bool exists = ServiceDatabase.Find(name) != null;
            // 23: the service exists
            result["ReturnValue"] = exists ? 23u : 0u;
            if (!exists)
            {
                services.Add(new string[] { name, (string)inParameters["DisplayName"], (string)inParameters["StartMode"], (string)inParameters["PathName"] });
                ServiceDatabase.Write(services);
            }
            return result;
        }
    }

    public class ManagementScope
    {
        public ManagementScope(string path)
        {
        }
    }

    public class ManagementPath
    {
        public ManagementPath(string path)
        {
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            this.objects = objects;
        }

        public IEnumerator GetEnumerator()
        {
            return objects.GetEnumerator();
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectSearcher
    {
        private static readonly Regex Query = new Regex(@"^\s*SELECT\s+.+?\s+FROM\s+Win32_Service(?:\s+WHERE\s+(.+?))?\s*$", RegexOptions.IgnoreCase);
        private static readonly Regex Condition = new Regex(@"(\w+)\s*=\s*'((?:\\.|[^'\\])*)'");

        private readonly string query;

        public ManagementObjectSearcher(string query)
        {
            this.query = query;
        }

        public ManagementObjectCollection Get()
        {
            Match match = Query.Match(query);
            if (!match.Success)
            {
                throw new NotSupportedException(query);
            }
            List<ManagementObject> objects = new List<ManagementObject>();
            foreach (string[] service in ServiceDatabase.Read())
            {
                ManagementObject item = new ManagementObject();
                item["Name"] = service[ServiceDatabase.Name];
                item["DisplayName"] = service[ServiceDatabase.DisplayName];
                // Create and ChangeStartMode take "Automatic"; the StartMode property says "Auto"
                item["StartMode"] = service[ServiceDatabase.StartMode] == "Automatic" ? "Auto" : service[ServiceDatabase.StartMode];
                item["PathName"] = service[ServiceDatabase.PathName];
                bool selected = !match.Groups[1].Success;
                foreach (Match condition in Condition.Matches(match.Groups[1].Value))
                {
                    // WQL compares strings ignoring case
                    selected |= string.Equals((string)item[condition.Groups[1].Value], Regex.Replace(condition.Groups[2].Value, @"\\(.)", "$1"), StringComparison.OrdinalIgnoreCase);
                }
                if (selected)
                {
                    objects.Add(item);
                }
            }
            return new ManagementObjectCollection(objects);
        }
    }
}
