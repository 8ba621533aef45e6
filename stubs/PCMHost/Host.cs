// Stand-in for the engineering host tool (not the real host) and for the protection relay: a
// kernel built from a plain-text project file (see README), with its navigator, configuration
// data server, parameter data server and a relay that keeps named values and fault records.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;

namespace PCMHost
{
    public class Kernel : IPCMKernel, IPCMNavigator, IPCMNavigatorStructure, IPCMConfigurationDataServer, IParameterDataServer, IPCMCommunicationServer
    {
        public Kernel(string dataLocation, Version frameVersion)
        {
            PCMDataLocation = dataLocation;
            PCMFrameVersion = frameVersion;
            Root = new NavigatorObject(this, "Project", new PlainObjectType("Project"));
        }

        public string PCMDataLocation { get; private set; }
        public Version PCMFrameVersion { get; set; }
        public NavigatorObject Root { get; private set; }
        public IPCMNavigator Navigator { get { return this; } }
        public List<IPCMObjectType_v3> ObjectTypes = new List<IPCMObjectType_v3>();

        public event CDSResyncControlsEventHandler CDSResyncControlsEvent;

        public object GetServiceTool(string name)
        {
            switch (name)
            {
                case "ConfigurationDataServer":
                case "ParameterDataServer":
                case "Communication":
                    return this;
                default:
                    throw new ArgumentException("No service tool " + name);
            }
        }

        public IPCMNavigatorStructure GetStructure(DataStructureType type) { return this; }

        public IPCMNavigatorStructureObject GetRoot() { return Root; }

        public void ResyncControls()
        {
            if (CDSResyncControlsEvent != null)
                CDSResyncControlsEvent(this, EventArgs.Empty);
        }

        public IEnumerable<NavigatorObject> AllObjects()
        {
            return Root.Descendants();
        }

        public NavigatorObject Find(string caption)
        {
            NavigatorObject found = AllObjects().FirstOrDefault(o => o.Caption == caption);
            if (found == null)
                throw new ArgumentException("No object " + caption);
            return found;
        }

        public IEditedParameter GetEditedParameter(IPCMNavigatorStructureObject iedNso, string name, bool useDefault)
        {
            object value;
            if (!((NavigatorObject)iedNso).EditedParameters.TryGetValue(name, out value))
                throw new KeyNotFoundException("No edited parameter " + name);
            return new EditedParameter(value);
        }

        public IPCMCommunicationSession OpenSession(IPCMNavigatorStructureObject iedNso)
        {
            return ((NavigatorObject)iedNso).Relay;
        }

        /// <summary>
        /// Reads a project file: lines of 'frame', 'object', 'property', 'edited', 'relay' and
        /// 'fault' (see README); '#' starts a comment.
        /// </summary>
        public static Kernel Load(string projectFile, string dataLocation, IEnumerable<IPCMObjectType_v3> objectTypes)
        {
            Kernel kernel = new Kernel(dataLocation, new Version(2, 4));
            kernel.ObjectTypes.AddRange(objectTypes);
            foreach (string raw in File.ReadAllLines(projectFile))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                string keyword = line.Split(' ')[0];
                string[] fields = line.Substring(keyword.Length).Split('|').Select(f => f.Trim()).ToArray();
                switch (keyword)
                {
                    case "frame":
                        kernel.PCMFrameVersion = new Version(fields[0]);
                        break;
                    case "object":
                        kernel.Root.Add(fields[0].Split('/'), kernel.ObjectTypes.FirstOrDefault(t => t.Name == fields[1]) ?? new PlainObjectType(fields[1]));
                        break;
                    case "property":
                        kernel.Find(fields[0]).Properties[fields[1]] = fields[2];
                        break;
                    case "edited":
                        kernel.Find(fields[0]).EditedParameters[fields[1]] = fields[2];
                        break;
                    case "relay":
                        kernel.Find(fields[0]).Relay.Values[fields[1]] = fields[2];
                        break;
                    case "fault":
                        kernel.Find(fields[0]).Relay.FaultRecord(int.Parse(fields[1]))[fields[2]] = fields[3];
                        break;
                    default:
                        throw new FormatException("Unknown line: " + line);
                }
            }
            return kernel;
        }

        private class EditedParameter : IEditedParameter
        {
            private object value;
            public EditedParameter(object value) { this.value = value; }
            public object GetValue() { return value; }
        }
    }

    /// <summary>The type of a folder, or of an object that no loaded plug-in handles.</summary>
    public class PlainObjectType : IPCMObjectType_v3
    {
        public PlainObjectType(string name) { Name = name; }
        public string Name { get; private set; }
        public void Initialize(IPCMKernel kernel) { }
        public Dictionary<Guid, PCMVerb> GetVerbs(IPCMNavigatorStructureObject nso) { return new Dictionary<Guid, PCMVerb>(); }
        public object CreatePropertySet() { return null; }
    }

    /// <summary>A folder or object of the project, with its properties (the data structure object).</summary>
    public class NavigatorObject : IPCMNavigatorStructureObject, IPCMDataStructureObject
    {
        private Kernel kernel;

        public NavigatorObject(Kernel kernel, string caption, IPCMObjectType_v3 objectType)
        {
            this.kernel = kernel;
            Caption = caption;
            PCMObjectType = objectType;
            GuidValue = Guid.NewGuid().ToString();
            Relay = new Relay();
            // A new object of a type takes the properties of the property set the type hands over.
            object propertySet = objectType.CreatePropertySet();
            if (propertySet != null)
            {
                foreach (System.ComponentModel.PropertyDescriptor property in System.ComponentModel.TypeDescriptor.GetProperties(propertySet))
                    Properties[property.Name] = property.GetValue(propertySet);
            }
        }

        public IPCMKernel Kernel { get { return kernel; } }
        public IPCMDataStructureObject Dso { get { return this; } }
        public string Caption { get; private set; }
        public string GuidValue { get; private set; }
        public IPCMObjectType_v3 PCMObjectType { get; private set; }
        public IList<IPCMNavigatorStructureObject> Children { get; } = new List<IPCMNavigatorStructureObject>();
        public Dictionary<string, object> Properties = new Dictionary<string, object>();
        public Dictionary<string, object> EditedParameters = new Dictionary<string, object>();
        public Relay Relay { get; private set; }

        public bool HasProperty(string name) { return Properties.ContainsKey(name); }

        public object GetPropertyValue(string name)
        {
            object value;
            return Properties.TryGetValue(name, out value) ? value : null;
        }

        public void SetPropertyValue(string name, object value) { Properties[name] = value; }

        public void Add(string[] path, IPCMObjectType_v3 objectType)
        {
            NavigatorObject child = Children.Cast<NavigatorObject>().FirstOrDefault(c => c.Caption == path[0]);
            if (child == null)
            {
                child = new NavigatorObject(kernel, path[0], path.Length == 1 ? objectType : new PlainObjectType("Folder"));
                Children.Add(child);
            }
            if (path.Length > 1)
                child.Add(path.Skip(1).ToArray(), objectType);
        }

        public IEnumerable<NavigatorObject> Descendants()
        {
            foreach (NavigatorObject child in Children)
            {
                yield return child;
                foreach (NavigatorObject descendant in child.Descendants())
                    yield return descendant;
            }
        }
    }

    /// <summary>
    /// Stand-in for the protection relay: named values, and fault records whose values the
    /// FLTMSTA1 names answer for the record that SelRow.Oper.ctlVal selects.
    /// </summary>
    public class Relay : IPCMCommunicationSession
    {
        public Dictionary<string, object> Values = new Dictionary<string, object>();
        private Dictionary<int, Dictionary<string, object>> faultRecords = new Dictionary<int, Dictionary<string, object>>();
        private int selectedRecord = 1;
        public bool SessionOpen;

        public Dictionary<string, object> FaultRecord(int record)
        {
            if (!faultRecords.ContainsKey(record))
                faultRecords[record] = new Dictionary<string, object>();
            return faultRecords[record];
        }

        public PCMParameterDescription[] Read(IList<string> names, int timeoutSeconds)
        {
            SessionOpen = true;
            return names.Select(name => new PCMParameterDescription(name, ValueOf(name))).ToArray();
        }

        private object ValueOf(string name)
        {
            Dictionary<string, object> record;
            if (faultRecords.TryGetValue(selectedRecord, out record) && record.ContainsKey(name))
                return record[name];
            if (Values.ContainsKey(name))
                return Values[name];
            throw new InvalidOperationException("The relay has no value " + name);
        }

        public void Write(IList<PCMParameterDescription> values, int timeoutSeconds)
        {
            SessionOpen = true;
            foreach (PCMParameterDescription value in values)
            {
                Values[value.Name] = value.Value;
                if (value.Name == "LD0.FLTMSTA1.SelRow.Oper.ctlVal")
                    selectedRecord = Convert.ToInt32(value.Value);
            }
        }

        public void Close()
        {
            SessionOpen = false;
        }
    }
}
