using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using PanelDefinition2;
using EDUIWorkflowInterfaces;
using Validation2;
using Xunit;

namespace AdvisorOne.Tests
{
    public class AdvisorOneValidationTests
    {
        readonly CDeviceInstance panel = new CDeviceInstance(Path.Combine(Path.GetDirectoryName(typeof(AdvisorOneValidationTests).Assembly.Location), "AdvisorOne.def"));

        // as the host does: set the new value, validate it, put the old value back when it is rejected
        bool Set(string id, string text, bool showErrors = false)
        {
            CObjectInstance obj = panel[id];
            object oldValue = obj.Value;
            obj.Value = CSimpleDataType.Parse(text, obj);
            bool accepted = AdvisorOneValidation.Validate(obj, panel, showErrors);
            if (!accepted) obj.Value = oldValue;
            return accepted;
        }

        object Value(string id) { return panel[id].Value; }

        bool Editable(string id) { return panel[id].Security.Editable == COMPONENT_SCOPE.USER; }

        // a message box waits for OK: a timer started before the call closes each box that opens, as a user would
        static int MessagesShown(Action call)
        {
            int shown = 0;
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    {
                        form.Close();
                        shown++;
                    }
                };
                timer.Start();
                call();
            }
            return shown;
        }

        [Fact]
        public void SensorGroupSetsTypeAndOptionsFromItsRow()
        {
            Assert.True(Set("AdvisorOne.Sensors(3).SnGroup", "13"));

            Assert.Equal((byte)4, Value("AdvisorOne.Sensors(3).SnType"));
            Assert.False(Editable("AdvisorOne.Sensors(3).SnType"));
            Assert.Equal((byte)4, Value("AdvisorOne.Sensors(3).SnDispCategory"));
            Assert.False(Editable("AdvisorOne.Sensors(3).SnDispCategory"));
            Assert.Equal((byte)2, Value("AdvisorOne.Sensors(3).SnOptions.SnoAlarmType"));
            Assert.Equal(true, Value("AdvisorOne.Sensors(3).SnOptions.SnoBinOptions.SnoSupervised"));
            Assert.False(Editable("AdvisorOne.Sensors(3).SnOptions.SnoBinOptions.SnoSupervised"));
            Assert.True(Editable("AdvisorOne.Sensors(3).SnOptions.SnoBinOptions.SnoVerify"));
        }
    }
}
