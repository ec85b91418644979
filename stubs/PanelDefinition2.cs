// Stand-in for the host's PanelDefinition2 library: the panel's object tree, its simple types and their
// restrictions, loaded from a plain-text panel definition (AdvisorOne.def). Only the members that the validation calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace PanelDefinition2
{
    public enum COMPONENT_SCOPE { NONE, USER }

    public class CSecurity
    {
        public COMPONENT_SCOPE Editable { get; set; } = COMPONENT_SCOPE.USER;
    }

    public class CRestriction
    {
        public CRestriction(object defaultValue) { DefaultValue = defaultValue; }

        public object DefaultValue { get; }

        public virtual bool Validate(object value) { return value != null && value.GetType() == DefaultValue.GetType(); }
    }

    // A byte enum: its ids in order, the first one the default
    public class CRestrictionEnum : CRestriction
    {
        readonly List<KeyValuePair<string, byte>> entries;

        public CRestrictionEnum(List<KeyValuePair<string, byte>> entries) : base(entries[0].Value) { this.entries = entries; }

        public IEnumerable<string> GetIDs() { return entries.Select(entry => entry.Key); }

        public object GetValueFromID(string id) { return entries.First(entry => entry.Key == id).Value; }

        public override bool Validate(object value) { return value != null && entries.Any(entry => entry.Value == Convert.ToInt32(value)); }
    }

    public class CSimpleDataType
    {
        public CSimpleDataType(CRestriction restriction) { Restriction = restriction; }

        public CRestriction Restriction { get; }

        // text to the object's type: an enum id, or the text as a number, bool or string
        public static object Parse(string text, CObjectInstance obj)
        {
            CRestrictionEnum restriction = obj.DataType.Restriction as CRestrictionEnum;
            if (restriction != null && restriction.GetIDs().Contains(text)) return restriction.GetValueFromID(text);
            return Convert.ChangeType(text, obj.DataType.Restriction.DefaultValue.GetType(), CultureInfo.InvariantCulture);
        }
    }

    public class TypeMaker
    {
        readonly Dictionary<string, CSimpleDataType> types;

        public TypeMaker(Dictionary<string, CSimpleDataType> types) { this.types = types; }

        public object Parse(string type, string id) { return ((CRestrictionEnum)types[type].Restriction).GetValueFromID(id); }

        // as Enum.ToObject does: any number as a value of the enum's underlying type (byte), an id or not
        public object GetEnumValue(string type, int number)
        {
            if (!(types[type].Restriction is CRestrictionEnum)) throw new ArgumentException(type + " is not an enum");
            return unchecked((byte)number);
        }
    }

    public class CObjectInstance
    {
        public CObjectInstance(string fullObjectID, CObjectInstance parent, CSimpleDataType dataType, bool isArray, TypeMaker typeMaker)
        {
            FullObjectID = fullObjectID;
            Parent = parent;
            DataType = dataType;
            IsArray = isArray;
            TypeMaker = typeMaker;
            Value = dataType == null ? null : dataType.Restriction.DefaultValue;
        }

        // e.g. AdvisorOne.Users() for an array, AdvisorOne.Users(2) for its element, AdvisorOne.Users(2).UserPin
        public string FullObjectID { get; }
        public string FullObjectName { get { return FullObjectID; } }
        public string Name { get { return FullObjectID.Substring(FullObjectID.LastIndexOf('.') + 1); } }
        public string ObjectName { get { return Name.Split('(')[0]; } }

        public object Value { get; set; }
        public string StringValue { get { return Value == null ? null : Convert.ToString(Value, CultureInfo.InvariantCulture); } }

        public CObjectInstance Parent { get; }
        public List<CObjectInstance> Children { get; } = new List<CObjectInstance>();
        // the array element that holds this object
        public CObjectInstance ComponentRoot { get { return Parent == null || Parent.IsArray ? this : Parent.ComponentRoot; } }
        public int BaseObjectID { get { return Parent.Children.IndexOf(this); } }
        public int ObjectCount { get { return Children.Count; } }

        // null for complex objects and arrays
        public CSimpleDataType DataType { get; }
        public CRestriction Restriction { get { return DataType == null ? null : DataType.Restriction; } }
        public CSecurity Security { get; } = new CSecurity();
        public bool IsArray { get; }
        public bool IsComplex { get { return DataType == null && !IsArray; } }
        public TypeMaker TypeMaker { get; }
    }

    public class CPanelNamespace
    {
        public Dictionary<string, CSimpleDataType> SimpleObjectTypes { get; } = new Dictionary<string, CSimpleDataType>();
    }

    public class CDeviceDefinition
    {
        public CPanelNamespace PanelNamespace { get; } = new CPanelNamespace();
    }

    public class CDeviceInstance
    {
        readonly Dictionary<string, CObjectInstance> objects = new Dictionary<string, CObjectInstance>();

        // Reads a panel definition: "enum Name Id=value ..." (a byte enum, its first entry the default),
        // "Path type [default]" (a member; Name[n] in the path is an array of n), '#' comments
        public CDeviceInstance(string definitionPath)
        {
            Dictionary<string, CSimpleDataType> types = DeviceDefinition.PanelNamespace.SimpleObjectTypes;
            types["string"] = new CSimpleDataType(new CRestriction(string.Empty));
            types["bool"] = new CSimpleDataType(new CRestriction(false));
            types["byte"] = new CSimpleDataType(new CRestriction((byte)0));
            types["int"] = new CSimpleDataType(new CRestriction(0));
            TypeMaker = new TypeMaker(types);

            foreach (string line in File.ReadLines(definitionPath))
            {
                string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0 || words[0].StartsWith("#")) continue;
                if (words[0] == "enum")
                {
                    types[words[1]] = new CSimpleDataType(new CRestrictionEnum(words.Skip(2).Select(word => word.Split('='))
                        .Select(pair => new KeyValuePair<string, byte>(pair[0], byte.Parse(pair[1]))).ToList()));
                    continue;
                }

                string[] names = words[0].Split('.');
                IEnumerable<CObjectInstance> members = new CObjectInstance[] { null };
                for (int n = 0; n < names.Length; n++)
                {
                    CSimpleDataType dataType = n == names.Length - 1 ? types[words[1]] : null;
                    members = members.SelectMany(parent => Add(parent, names[n], dataType)).ToList();
                }
                if (words.Length > 2)
                {
                    foreach (CObjectInstance member in members) member.Value = CSimpleDataType.Parse(words[2], member);
                }
            }
        }

        // by full id, null when absent
        public CObjectInstance this[string fullObjectID]
        {
            get
            {
                CObjectInstance obj;
                objects.TryGetValue(fullObjectID, out obj);
                return obj;
            }
        }

        // the host looks objects up through Children[id] as well
        public CDeviceInstance Children { get { return this; } }
        public TypeMaker TypeMaker { get; }
        public CDeviceDefinition DeviceDefinition { get; } = new CDeviceDefinition();

        // the objects that one name of a path stands for under parent: the member, or the elements of the array Name[n]
        IEnumerable<CObjectInstance> Add(CObjectInstance parent, string name, CSimpleDataType dataType)
        {
            string prefix = parent == null ? string.Empty : parent.FullObjectID + ".";
            string[] parts = name.Split('[', ']');
            if (parts.Length == 1) return new[] { GetOrAdd(prefix + name, parent, dataType, false) };

            CObjectInstance array = GetOrAdd(prefix + parts[0] + "()", parent, null, true);
            return Enumerable.Range(0, int.Parse(parts[1])).Select(i => GetOrAdd(prefix + parts[0] + "(" + i + ")", array, dataType, false));
        }

        CObjectInstance GetOrAdd(string fullObjectID, CObjectInstance parent, CSimpleDataType dataType, bool isArray)
        {
            CObjectInstance obj = this[fullObjectID];
            if (obj == null)
            {
                obj = new CObjectInstance(fullObjectID, parent, dataType, isArray, TypeMaker);
                objects[fullObjectID] = obj;
                if (parent != null) parent.Children.Add(obj);
            }
            return obj;
        }
    }
}
