/*
 * Exercises the Advisor One validation against a panel loaded from AdvisorOne.def, which sits
 * beside the test assembly. Set repeats the host's cycle of setting, validating and restoring a
 * value. Value and Editable read the outcome, OpenAccount builds the account the host would, and
 * MessagesShown counts the message boxes that a call raises. Each test asserts which inputs are
 * accepted and what the related members and editable flags look like afterwards.
 */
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
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so every test starts from the
        /// definition's defaults and nothing set in one test carries into another.
        /// </summary>
        readonly CDeviceInstance panel = new CDeviceInstance(Path.Combine(Path.GetDirectoryName(typeof(AdvisorOneValidationTests).Assembly.Location), "AdvisorOne.def"));

        // as the host does: set the new value, validate it, put the old value back when it is rejected
        bool Set(string id, string text, bool showErrors = false)
        {
            // An unknown id gives null here, and the next line then throws NullReferenceException,
            // so every id must exist in AdvisorOne.def.
            CObjectInstance obj = panel[id];
            object oldValue = obj.Value;
            // Text that is neither an enum id of the member's type nor convertible to the type of
            // its default value makes Parse throw, e.g. "abc" for an int member.
            obj.Value = CSimpleDataType.Parse(text, obj);
            bool accepted = AdvisorOneValidation.Validate(obj, panel, showErrors);
            // Only obj is restored, so any other member that the validation changed keeps its new
            // value; several tests below depend on that.
            if (!accepted) obj.Value = oldValue;
            return accepted;
        }

        /// <summary>
        /// The value comes back boxed, so asserts must use the member's exact type: a boxed (byte)0
        /// is not Equal to a boxed int 0.
        /// </summary>
        object Value(string id) { return panel[id].Value; }

        /// <summary>
        /// Any scope other than USER reads as read-only.
        /// </summary>
        bool Editable(string id) { return panel[id].Security.Editable == COMPONENT_SCOPE.USER; }

        // as the host does when an account is opened
        void OpenAccount(string revision, bool contacted)
        {
            PanelAccount account = new PanelAccount { PanelContacted = contacted };
            account.Panel.Type.Revision = revision;
            // The account carries this same panel, so whatever ValidateAccount changes shows up in
            // later Value and Editable calls.
            account.Panel.PanelDetails2 = panel;
            AdvisorOneValidation.ValidateAccount(account);
        }

        // a message box waits for OK: a timer started before the call closes each box that opens, as a user would
        static int MessagesShown(Action call)
        {
            int shown = 0;
            // A Windows Forms timer ticks on this thread's message loop, so it fires only while a
            // modal box pumps messages; a call that opens nothing finishes before any tick and
            // counts 0.
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) =>
                {
                    // The forms are copied to a list first, so that closing them cannot change the
                    // collection being walked.
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    {
                        form.Close();
                        shown++;
                    }
                };
                timer.Start();
                call();
            }
            // Leaving the using block disposes the timer, which stops it, before the count is
            // returned.
            return shown;
        }

        /// <summary>
        /// UGList_2 of user 4 is refused while UGList_4 is accepted; the refused "Installer" is
        /// undone by Set, and the accepted id Master is stored as its enum byte, 0.
        /// </summary>
        [Fact]
        public void UserGroupsAndAuthoritiesRejectTheFixedEntries()
        {
            Assert.False(Set("AdvisorOne.Users(4).UserGroup.UGList_2", "1"));
            Assert.True(Set("AdvisorOne.Users(4).UserGroup.UGList_4", "1"));
            Assert.False(Set("AdvisorOne.Authorities(1).SystemWidePrivilages.ARM_DISARM", "true"));
            Assert.False(Set("AdvisorOne.Authorities(3).UGUserType", "Installer"));
            Assert.True(Set("AdvisorOne.Authorities(3).UGUserType", "Master"));
            Assert.Equal((byte)0, Value("AdvisorOne.Authorities(3).UGUserType"));
        }

        /// <summary>
        /// "Night" is refused as the name of Authorities(7) but accepted for Authorities(8), where
        /// an empty name is refused.
        /// </summary>
        [Fact]
        public void AuthorityRulesDependOnTheIndexAndMember()
        {
            Assert.False(Set("AdvisorOne.Authorities(2).UGUserType", "User"));
            Assert.False(Set("AdvisorOne.Authorities(4).UGUserType", "Dealer"));
            Assert.False(Set("AdvisorOne.Authorities(2).Notification.ALARM_NOTIFY", "true"));
            Assert.False(Set("AdvisorOne.Authorities(2).PartitionPrivilages.PART_1", "true"));
            Assert.True(Set("AdvisorOne.Authorities(3).PartitionPrivilages.PART_1", "true"));
            Assert.False(Set("AdvisorOne.Authorities(3).SystemWidePrivilages.SMS_NOTIFY", "true"));
            Assert.False(Set("AdvisorOne.Authorities(7).UserGroupName", "Night"));
            Assert.False(Set("AdvisorOne.Authorities(8).UserGroupName", ""));
            Assert.True(Set("AdvisorOne.Authorities(8).UserGroupName", "Night"));
        }

        /// <summary>
        /// One accepted RF id also writes three other members of the same element: device type 59,
        /// port class 18 and variant 3.
        /// </summary>
        [Fact]
        public void WirelessRfIdSetsTheDeviceTypeAndClass()
        {
            Assert.True(Set("AdvisorOne.WirelessDevices(0).WrldPortParms.DIP_RFID", "*0B12345"));

            Assert.Equal((byte)59, Value("AdvisorOne.WirelessDevices(0).WrldPortParms.DIP_DEVTYPE"));
            Assert.Equal((byte)18, Value("AdvisorOne.WirelessDevices(0).WrldPort.SnInpPortClass"));
            Assert.Equal((byte)3, Value("AdvisorOne.WirelessDevices(0).WrldVariant.WrldVariant"));
        }

        [Fact]
        public void WirelessRfIdOfOtherDevicesOrFormsIsRejectedOrCleared()
        {
            Assert.True(Set("AdvisorOne.WirelessDevices(1).WrldPortParms.DIP_RFID", "*0F00001"));
            Assert.Equal((byte)19, Value("AdvisorOne.WirelessDevices(1).WrldPort.SnInpPortClass"));
            Assert.Equal((byte)1, Value("AdvisorOne.WirelessDevices(1).WrldVariant.WrldVariant"));

            Assert.False(Set("AdvisorOne.WirelessDevices(1).WrldPortParms.DIP_RFID", "*0100001"));
            Assert.False(Set("AdvisorOne.WirelessDevices(1).WrldPortParms.DIP_RFID", "*0G00001"));
            // Set restores only the RF id, so DIP_DEVTYPE stays as the validation calls left it,
            // which is 0xff.
            Assert.Equal("*0F00001", Value("AdvisorOne.WirelessDevices(1).WrldPortParms.DIP_RFID"));
            Assert.Equal((byte)0xff, Value("AdvisorOne.WirelessDevices(1).WrldPortParms.DIP_DEVTYPE"));

            Assert.True(Set("AdvisorOne.WirelessDevices(2).WrldPortParms.DIP_RFID", "B12345"));
            // "B12345" is accepted, yet the value ends up null, so being accepted does not mean
            // that the text is kept.
            Assert.Null(Value("AdvisorOne.WirelessDevices(2).WrldPortParms.DIP_RFID"));
            Assert.True(Set("AdvisorOne.WirelessDevices(3).WrldPortParms.DIP_RFID", ""));
            Assert.Equal("", Value("AdvisorOne.WirelessDevices(3).WrldPortParms.DIP_RFID"));
            Assert.Equal((byte)0xff, Value("AdvisorOne.WirelessDevices(3).WrldPortParms.DIP_DEVTYPE"));
        }

        [Fact]
        public void DuplicateRfIdBetweenWirelessDevicesAndSensorsIsRejectedWithAMessage()
        {
            Assert.True(Set("AdvisorOne.WirelessDevices(0).WrldPortParms.DIP_RFID", "*0B12345"));
            Assert.True(Set("AdvisorOne.Sensors(0).SnInpPortParms.DIGITAL.DIP_RFID", "*0312345"));

            // The duplicate check spans both arrays: an RF id already used by a wireless device or
            // a sensor is refused on the other. A message appears when showErrors is true, and
            // none appears when it is false (last line).
            Assert.Equal(1, MessagesShown(() => Assert.False(Set("AdvisorOne.WirelessDevices(1).WrldPortParms.DIP_RFID", "*0B12345", true))));
            Assert.Equal(1, MessagesShown(() => Assert.False(Set("AdvisorOne.WirelessDevices(1).WrldPortParms.DIP_RFID", "*0312345", true))));
            Assert.Equal(1, MessagesShown(() => Assert.False(Set("AdvisorOne.Sensors(1).SnInpPortParms.DIGITAL.DIP_RFID", "*0312345", true))));
            Assert.Equal(1, MessagesShown(() => Assert.False(Set("AdvisorOne.Sensors(1).SnInpPortParms.DIGITAL.DIP_RFID", "*0B12345", true))));
            Assert.Equal(0, MessagesShown(() => Assert.False(Set("AdvisorOne.Sensors(1).SnInpPortParms.DIGITAL.DIP_RFID", "*0B12345"))));
        }

        [Fact]
        public void SensorInputsKeepTheirAllowedValues()
        {
            Assert.True(Set("AdvisorOne.Sensors(0).SnInpPort.SnInpPortClass", "Wireless"));
            Assert.False(Set("AdvisorOne.Sensors(0).SnInpPort.SnInpPortClass", "Fixed"));
            // Group 45 is refused with a message even though Set passes showErrors false here.
            Assert.Equal(1, MessagesShown(() => Assert.False(Set("AdvisorOne.Sensors(0).SnGroup", "45"))));

            Assert.True(Set("AdvisorOne.Sensors(0).SnInpPortParms.DIGITAL.DIP_RFID", "*0A12345"));
            // On a sensor, "*0A12345" sets DIP_DEVTYPE to 0x3A and SnSpecDevParms to 1, while
            // "*0G12345" is still accepted but leaves DIP_DEVTYPE at 0xff.
            Assert.Equal((byte)0x3A, Value("AdvisorOne.Sensors(0).SnInpPortParms.DIGITAL.DIP_DEVTYPE"));
            Assert.Equal((byte)1, Value("AdvisorOne.Sensors(0).SnInpPortParms.DIGITAL.DIP_PARAMS.SnSpecDevParms"));
            Assert.True(Set("AdvisorOne.Sensors(0).SnInpPortParms.DIGITAL.DIP_RFID", "*0G12345"));
            Assert.Equal((byte)0xff, Value("AdvisorOne.Sensors(0).SnInpPortParms.DIGITAL.DIP_DEVTYPE"));
        }

        /// <summary>
        /// Each refusal shows one message even with showErrors false; the accepted SnoKswAction 6
        /// shows none.
        /// </summary>
        [Fact]
        public void SensorReadOnlyValuesShowTheMessage()
        {
            Assert.Equal(1, MessagesShown(() => Assert.False(Set("AdvisorOne.Sensors(0).SnOptions.SnoAlarmType", "12"))));
            Assert.Equal(1, MessagesShown(() => Assert.False(Set("AdvisorOne.Sensors(0).SnOptions.SnoKswAction", "7"))));
            Assert.Equal(1, MessagesShown(() => Assert.False(Set("AdvisorOne.Sensors(0).SnType", "ST_UNUSED"))));
            Assert.Equal(0, MessagesShown(() => Assert.True(Set("AdvisorOne.Sensors(0).SnOptions.SnoKswAction", "6"))));
        }

        [Fact]
        public void AnalogEolAndOptionsFollowTheProcessingMode()
        {
            // In the starting mode, EOL 2 is accepted and OPTS 3 is refused. Mode 1 forces EOL to
            // 1 and reverses which of the two is accepted. Mode 2 then resets OPTS to 0 and keeps
            // EOL at 1.
            Assert.True(Set("AdvisorOne.Sensors(2).SnInpPortParms.ANALOG.AIP_EOL", "2"));
            Assert.False(Set("AdvisorOne.Sensors(2).SnInpPortParms.ANALOG.AIP_OPTS", "3"));

            Assert.True(Set("AdvisorOne.Sensors(2).SnInpPortParms.ANALOG.AIP_PROC_MODE", "1"));
            Assert.Equal((byte)1, Value("AdvisorOne.Sensors(2).SnInpPortParms.ANALOG.AIP_EOL"));
            Assert.False(Set("AdvisorOne.Sensors(2).SnInpPortParms.ANALOG.AIP_EOL", "2"));
            Assert.True(Set("AdvisorOne.Sensors(2).SnInpPortParms.ANALOG.AIP_OPTS", "3"));

            Assert.True(Set("AdvisorOne.Sensors(2).SnInpPortParms.ANALOG.AIP_PROC_MODE", "2"));
            Assert.Equal((byte)0, Value("AdvisorOne.Sensors(2).SnInpPortParms.ANALOG.AIP_OPTS"));
            Assert.Equal((byte)1, Value("AdvisorOne.Sensors(2).SnInpPortParms.ANALOG.AIP_EOL"));
        }

        [Fact]
        public void DigitalDeviceTypeSetsTheSpecialParameters()
        {
            Assert.True(Set("AdvisorOne.Sensors(4).SnInpPortParms.DIGITAL.DIP_DEVTYPE", "Smoke"));
            Assert.Equal((byte)1, Value("AdvisorOne.Sensors(4).SnInpPortParms.DIGITAL.DIP_PARAMS.SnSpecDevParms"));
            Assert.True(Set("AdvisorOne.Sensors(4).SnInpPortParms.DIGITAL.DIP_DEVTYPE", "Motion"));
            Assert.Equal((byte)0, Value("AdvisorOne.Sensors(4).SnInpPortParms.DIGITAL.DIP_PARAMS.SnSpecDevParms"));
        }

        /// <summary>
        /// Accepting group 13 also writes the type, display category, alarm type and supervised
        /// option, and locks each checked member except SnoVerify.
        /// </summary>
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

        /// <summary>
        /// Group 44 leaves SnType editable. After ST_FIRE, Sensors(5) gets category 4 and a locked
        /// bypass, while Sensors(6), under group 2, gets category 1 and entry delay 2 for the same
        /// type.
        /// </summary>
        [Fact]
        public void Group44TakesItsOptionsFromTheSensorType()
        {
            Assert.True(Set("AdvisorOne.Sensors(5).SnGroup", "44"));
            Assert.Equal((byte)1, Value("AdvisorOne.Sensors(5).SnType"));
            Assert.True(Editable("AdvisorOne.Sensors(5).SnType"));
            Assert.Equal((byte)1, Value("AdvisorOne.Sensors(5).SnOptions.SnoEntryDelay"));

            Assert.True(Set("AdvisorOne.Sensors(5).SnType", "ST_FIRE"));
            Assert.Equal((byte)4, Value("AdvisorOne.Sensors(5).SnDispCategory"));
            Assert.False(Editable("AdvisorOne.Sensors(5).SnOptions.SnoBinOptions.SnoBypass"));

            Assert.True(Set("AdvisorOne.Sensors(6).SnGroup", "2"));
            Assert.True(Set("AdvisorOne.Sensors(6).SnType", "ST_FIRE"));
            Assert.Equal((byte)1, Value("AdvisorOne.Sensors(6).SnDispCategory"));
            Assert.Equal((byte)2, Value("AdvisorOne.Sensors(6).SnOptions.SnoEntryDelay"));
        }

        /// <summary>
        /// Interface 0's name is refused, client encryption 2 and access-point encryption 0 are
        /// refused with a message, and encryption 5 is accepted.
        /// </summary>
        [Fact]
        public void InterfaceNamesAndWeakEncryptionAreRejected()
        {
            Assert.False(Set("AdvisorOne.Interfaces(0).DataLinkName", "Link"));
            Assert.Equal(1, MessagesShown(() => Assert.False(Set("AdvisorOne.Interfaces(0).WifiClientConf.Encryption", "2"))));
            Assert.Equal(1, MessagesShown(() => Assert.False(Set("AdvisorOne.Interfaces(1).WifiApConf.Encryption", "0"))));
            Assert.True(Set("AdvisorOne.Interfaces(1).WifiApConf.Encryption", "5"));
        }

        /// <summary>
        /// At the default PIN length, "1234" is accepted for user 0 but refused as a duplicate for
        /// user 1, "123" is refused and an empty PIN is accepted; after PinLength 6, a six-digit
        /// PIN is accepted.
        /// </summary>
        [Fact]
        public void UserPinMustBeUniqueAndOfThePinLength()
        {
            Assert.True(Set("AdvisorOne.Users(0).UserPin", "1234"));
            Assert.False(Set("AdvisorOne.Users(1).UserPin", "1234"));
            Assert.False(Set("AdvisorOne.Users(1).UserPin", "123"));
            Assert.True(Set("AdvisorOne.Users(1).UserPin", ""));

            Assert.True(Set("AdvisorOne.SystemOptions.SysAccess.PinLength", "6"));
            Assert.True(Set("AdvisorOne.Users(1).UserPin", "654321"));
        }

        /// <summary>
        /// Station 0 may take backup 0 but not 1 or 2; once station 1's BackupMode is 0, station 0
        /// may take 2, and station 2 then may not.
        /// </summary>
        [Fact]
        public void BackupStationMustBeAnotherUnusedBackup()
        {
            Assert.True(Set("AdvisorOne.CentralStations(0).MainOptions.BackupCsNum", "0"));
            Assert.False(Set("AdvisorOne.CentralStations(0).MainOptions.BackupCsNum", "1"));
            Assert.False(Set("AdvisorOne.CentralStations(0).MainOptions.BackupCsNum", "2"));

            Assert.True(Set("AdvisorOne.CentralStations(1).MainOptions.BackupMode", "0"));
            Assert.True(Set("AdvisorOne.CentralStations(0).MainOptions.BackupCsNum", "2"));
            Assert.False(Set("AdvisorOne.CentralStations(2).MainOptions.BackupCsNum", "2"));
        }

        /// <summary>
        /// A trigger of 10 is accepted but stored as 8. MaxAttempts 5 pulls the trigger down to 5,
        /// and raising MaxAttempts to 9 leaves it at 5. These members hold ints, so the expected
        /// values are plain ints.
        /// </summary>
        [Fact]
        public void TriggerAndMaxAttemptsStayInStep()
        {
            Assert.True(Set("AdvisorOne.CentralStations(1).MainOptions.BackupUsageTrigger", "10"));
            Assert.Equal(8, Value("AdvisorOne.CentralStations(1).MainOptions.BackupUsageTrigger"));

            Assert.True(Set("AdvisorOne.CentralStations(1).MainOptions.MaxAttempts", "5"));
            Assert.Equal(5, Value("AdvisorOne.CentralStations(1).MainOptions.BackupUsageTrigger"));
            Assert.True(Set("AdvisorOne.CentralStations(1).MainOptions.MaxAttempts", "9"));
            Assert.Equal(5, Value("AdvisorOne.CentralStations(1).MainOptions.BackupUsageTrigger"));
        }

        /// <summary>
        /// CsName "" and ConnectionName " " are refused, and SecuredDeviceName "Lock" is refused at
        /// index 0 but accepted at 1.
        /// </summary>
        [Fact]
        public void NamesThatMustStayAreRejected()
        {
            Assert.False(Set("AdvisorOne.CentralStations(0).CsName", ""));
            Assert.True(Set("AdvisorOne.CentralStations(0).CsName", "Main"));
            Assert.False(Set("AdvisorOne.Connections(0).ConnectionName", " "));
            Assert.True(Set("AdvisorOne.Connections(0).ConnectionName", "Cloud"));
            Assert.False(Set("AdvisorOne.SecureDevices(0).SecuredDeviceName", "Lock"));
            Assert.True(Set("AdvisorOne.SecureDevices(1).SecuredDeviceName", "Lock"));
            Assert.False(Set("AdvisorOne.Partitions(1).PrtName", "Garage"));
        }

        /// <summary>
        /// ObjectClass 4 and ConnVariant 4 are refused with a message, while ObjectClass 3 is
        /// accepted.
        /// </summary>
        [Fact]
        public void ReadOnlyMembersShowTheMessage()
        {
            Assert.Equal(1, MessagesShown(() => Assert.False(Set("AdvisorOne.Outputs(2).OutputPortId.ObjectClass", "4"))));
            Assert.Equal(1, MessagesShown(() => Assert.False(Set("AdvisorOne.Connections(1).Variant.ConnVariant", "4"))));
            Assert.True(Set("AdvisorOne.Outputs(2).OutputPortId.ObjectClass", "3"));
        }

        /// <summary>
        /// For the contacted revision "2-03", EncryptionKey, user 2's PIN and group entry,
        /// authority 13's ARM_DISARM and output 1's PartList_8 become read-only. User 3's PIN,
        /// authority 5's name and output 2's name stay editable.
        /// </summary>
        [Fact]
        public void OpeningAContactedAccountMakesTheFixedSettingsReadOnly()
        {
            OpenAccount("2-03", true);

            Assert.False(Editable("AdvisorOne.EncryptionKey"));
            Assert.False(Editable("AdvisorOne.Users(2).UserPin"));
            Assert.False(Editable("AdvisorOne.Users(2).UserGroup.UGList_4"));
            Assert.True(Editable("AdvisorOne.Users(3).UserPin"));
            Assert.False(Editable("AdvisorOne.Authorities(13).SystemWidePrivilages.ARM_DISARM"));
            Assert.True(Editable("AdvisorOne.Authorities(5).UserGroupName"));
            Assert.False(Editable("AdvisorOne.Outputs(1).Partitions.PartList_8"));
            Assert.True(Editable("AdvisorOne.Outputs(2).OutName"));
        }

        /// <summary>
        /// For "3-01" not contacted, EncryptionKey and user 2's PIN stay editable, and authority
        /// 13's name stays editable. Authority 1's UGUserType and authority 5's name become
        /// read-only, whereas authority 5's name stays editable in the test above.
        /// </summary>
        [Fact]
        public void AccountOfAnotherRevisionNotContactedKeepsTheUsersEditable()
        {
            OpenAccount("3-01", false);

            Assert.True(Editable("AdvisorOne.EncryptionKey"));
            Assert.True(Editable("AdvisorOne.Users(2).UserPin"));
            Assert.False(Editable("AdvisorOne.Authorities(1).UGUserType"));
            Assert.False(Editable("AdvisorOne.Authorities(5).UserGroupName"));
            Assert.True(Editable("AdvisorOne.Authorities(13).UserGroupName"));
        }
    }
}
