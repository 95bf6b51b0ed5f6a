// Stand-in for Windows WMI (the framework's System.Management), used where Windows is not. It holds
// only the members that Hardware.cs calls and answers "SELECT * FROM <class>" in the scope's
// namespace from the machine file: the file that STUB_MACHINE names, else machine.ini beside this
// assembly. Each section "[<namespace> <class>]" is one instance and its "Name=Value" lines are the
// instance's properties; "#" starts a comment.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace System.Management {
    public class ManagementScope {
        internal readonly string Path;
        public ManagementScope(string path) { Path = path; }
    }

    public class ObjectQuery {
        internal readonly string QueryString;
        public ObjectQuery(string queryString) { QueryString = queryString; }
    }

    public class EnumerationOptions {
        public TimeSpan Timeout { get; set; }
        public bool ReturnImmediately { get; set; }
    }

    public class ManagementObjectSearcher : IDisposable {
        readonly ManagementScope scope;
        readonly ObjectQuery query;

        /// <summary>
        /// Options are ignored here, unlike WMI, which applies Timeout and ReturnImmediately.
        /// </summary>
        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query, EnumerationOptions options) {
            this.scope = scope; this.query = query;
        }

        public ManagementObjectCollection Get() {
            // Only the bare "SELECT * FROM <class>" form is accepted, whereas WMI also allows
            // property lists and WHERE clauses.
            var match = Regex.Match(query.QueryString, @"^\s*SELECT\s+\*\s+FROM\s+(\w+)\s*$", RegexOptions.IgnoreCase);
            if (!match.Success) throw new ArgumentException("Invalid query: " + query.QueryString);
            var cls = match.Groups[1].Value;
            var sections = MachineFile.Read();
            // WMI names are case-insensitive.
            Func<string, string, bool> same = (a, b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
            // WMI reports an unknown namespace or class with ManagementException, but this stub
            // throws InvalidOperationException.
            if (!sections.Exists(s => same(s.Namespace, scope.Path))) throw new InvalidOperationException("Invalid namespace: " + scope.Path);
            var found = sections.FindAll(s => same(s.Namespace, scope.Path) && same(s.Class, cls));
            if (found.Count == 0) throw new InvalidOperationException("Invalid class: " + cls);
            return new ManagementObjectCollection(found.ConvertAll(s => new ManagementObject(s.Properties)));
        }

        public void Dispose() { }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable {
        readonly List<ManagementObject> items;
        internal ManagementObjectCollection(List<ManagementObject> items) { this.items = items; }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
        public void Dispose() { }
    }

    public class ManagementBaseObject : IDisposable {
        readonly Dictionary<string, string> properties;
        internal ManagementBaseObject(Dictionary<string, string> properties) { this.properties = properties; }

        /// <summary>
        /// Values always come back as strings here, whereas WMI returns each property in its own
        /// type; a missing name throws ArgumentException, not ManagementException.
        /// </summary>
        public object this[string propertyName] {
            get {
                string value;
                if (!properties.TryGetValue(propertyName, out value)) throw new ArgumentException("Not found: " + propertyName);
                return value;
            }
        }

        public void Dispose() { }
    }

    public class ManagementObject : ManagementBaseObject {
        internal ManagementObject(Dictionary<string, string> properties) : base(properties) { }
    }

    sealed class MachineSection {
        public string Namespace, Class;
        public readonly Dictionary<string, string> Properties = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    }

    static class MachineFile {
        internal static List<MachineSection> Read() {
            var path = Environment.GetEnvironmentVariable("STUB_MACHINE");
            if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetDirectoryName(typeof(MachineFile).Assembly.Location), "machine.ini");
            var sections = new List<MachineSection>();
            MachineSection current = null;
            foreach (var raw in File.ReadAllLines(path)) {
                var line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (line.StartsWith("[") && line.EndsWith("]")) {
                    // The class name follows the last space; the namespace is what stands before it.
                    var name = line.Substring(1, line.Length - 2).Trim();
                    var space = name.LastIndexOf(' ');
                    current = new MachineSection { Namespace = space < 0 ? "" : name.Substring(0, space).Trim(), Class = name.Substring(space + 1) };
                    sections.Add(current);
                    continue;
                }
                var equals = line.IndexOf('=');
                if (current != null && equals > 0) current.Properties[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
            }
            return sections;
        }
    }
}
