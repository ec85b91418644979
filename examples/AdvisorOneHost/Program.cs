using System;
using System.IO;
using System.Reflection;

using PanelDefinition2;
using EDUIWorkflowInterfaces;

namespace AdvisorOneHost
{
    // Does the host program's part for the Advisor One validation: loads the panel and, for each argument,
    // <full id>=<text>  sets the value, validates it and puts the old value back when it is rejected;
    // ?<full id>        prints the value (of each member, for a complex object or an array) and whether it is editable;
    // account:<revision>:contacted|new  opens the account over the panel (ValidateAccount).
    static class Program
    {
        static void Main(string[] args)
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            CDeviceInstance panel = new CDeviceInstance(Path.Combine(folder, "AdvisorOne.def"));
            Type validation = Assembly.LoadFrom(Path.Combine(folder, "AdvisorOneValidation.dll")).GetType("Validation2.AdvisorOneValidation", true);

            foreach (string arg in args)
            {
                if (arg.StartsWith("account:"))
                {
                    string[] parts = arg.Split(':');
                    PanelAccount account = new PanelAccount { PanelContacted = parts[2] == "contacted" };
                    account.Panel.Type.Revision = parts[1];
                    account.Panel.PanelDetails2 = panel;
                    validation.GetMethod("ValidateAccount").Invoke(null, new object[] { account });
                    Console.WriteLine("account opened: revision {0}, {1}", parts[1], account.PanelContacted ? "contacted" : "not contacted");
                    continue;
                }

                string[] pair = arg.TrimStart('?').Split(new[] { '=' }, 2);
                CObjectInstance obj = panel[pair[0]];
                if (obj == null)
                {
                    Console.WriteLine("{0}: the panel has no such object", pair[0]);
                }
                else if (arg.StartsWith("?"))
                {
                    Print(obj);
                }
                else
                {
                    object oldValue = obj.Value;
                    obj.Value = CSimpleDataType.Parse(pair[1], obj);
                    bool accepted = (bool)validation.GetMethod("Validate").Invoke(null, new object[] { obj, panel, true });
                    if (!accepted) obj.Value = oldValue;
                    Console.WriteLine("{0} = {1}: {2}", obj.FullObjectID, pair[1], accepted ? "accepted" : "rejected");
                }
            }
        }

        static void Print(CObjectInstance obj)
        {
            if (obj.IsComplex || obj.IsArray)
            {
                foreach (CObjectInstance child in obj.Children) Print(child);
                return;
            }
            Console.WriteLine("  {0} = {1} ({2})", obj.FullObjectID, obj.StringValue, obj.Security.Editable == COMPONENT_SCOPE.USER ? "editable" : "read-only");
        }
    }
}
