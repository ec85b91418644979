/*
 * Validates edits to AdvisorOne panel objects and keeps related settings consistent. Validate is
 * the entry point. It matches the object's FullObjectName against fixed name patterns and either
 * returns a verdict directly or hands off to a specialised helper. Several helpers also write
 * other objects in the same panel, such as device type codes, sensor option defaults, the editable
 * flags, or the paired backup trigger and attempt counts. The sensor helpers read two option
 * tables that the static constructor loads once. ValidateAccount is a separate entry point that
 * locks a fixed list of objects against user editing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using PanelDefinition2;
using CommonTools;
using EDUIWorkflowInterfaces;
using EDUIRes;

using System.Diagnostics;
using System.Windows.Forms;

namespace Validation2
{
    /// <summary>
    /// Stateless apart from the two static option tables, so every method works only through the
    /// object and panel it is given.
    /// </summary>
    class AdvisorOneValidation
    {
        /// <summary>
        /// Per-sensor-group option table, indexed by the numeric SnGroup value. Shared by all calls
        /// and loaded once in the static constructor.
        /// </summary>
        static SensorGroupsData sensorGroupsData;
        /// <summary>
        /// Per-sensor-type option table, indexed by the numeric SnType value. It is used instead of
        /// the group table only when the sensor group is 44.
        /// </summary>
        static SensorTypesData sensorTypesData;

        /// <summary>
        /// Runs once, before the first use of the class. If opening or parsing either resource
        /// throws, the runtime raises a TypeInitializationException and the whole class becomes
        /// unusable.
        /// </summary>
        static AdvisorOneValidation()
        {
            sensorGroupsData = new SensorGroupsData(ResourceStream.Open("DataOptionsByGroup.inc"));
            sensorTypesData = new SensorTypesData(ResourceStream.Open("DataOptionsByType.inc"));
        }

        /// <summary>
        /// Checks run in source order, and the first branch that returns decides the result. Some
        /// branches return only in certain cases and otherwise fall through to later checks, such
        /// as the UGList test, the UGUserType test, the Authorities block and the CsName test.
        /// Reordering the checks can therefore change which rule applies.
        /// </summary>
        public static bool Validate(CObjectInstance obj, CDeviceInstance panel, bool showErrors)
        {
            // When the entry assembly's full name starts with this prefix, every value passes
            // without any other check.
            if (Assembly.GetEntryAssembly().FullName.StartsWith("PanelDefinitionManager"))
            {
                return true;
            }

            // Holds the index parsed from the name by FindIndex. It is reused by the Authorities
            // checks below.
            int i = -1;
            if (obj.FullObjectName.StartsWith("AdvisorOne.Users(") && obj.FullObjectName.Contains("UserGroup.UGList_"))
            {
                i = CommonValidation.FindIndex(obj.FullObjectName);
                // User group list slots UGList_1 to UGList_3 are refused for every user. Other
                // UGList_N members fall through to the remaining checks.
                if (obj.FullObjectName.EndsWith(".UGList_1") || obj.FullObjectName.EndsWith(".UGList_2") || obj.FullObjectName.EndsWith(".UGList_3"))
                {
                    return false;
                }
            }

            if (obj.FullObjectName.StartsWith("AdvisorOne.Authorities(") && obj.FullObjectName.EndsWith(").UGUserType"))
            {
                i = CommonValidation.FindIndex(obj.FullObjectName);
                // Authorities 0 to 2 never accept a UGUserType change. From index 3 up, the
                // Installer and Dealer user types are refused and any other type falls through. An
                // index below 0 matches neither branch.
                if (i >= 0 && i <= 2)
                {
                    return false;
                }
                else if (i >= 3)
                {
                    if (Convert.ToInt32(obj.Value) == Convert.ToInt32(obj.TypeMaker.Parse("UserType", "Installer")) || Convert.ToInt32(obj.Value) == Convert.ToInt32(obj.TypeMaker.Parse("UserType", "Dealer")))
                    {
                        return false;
                    }
                }
            }

            // Applies to every member of every authority, including the UGUserType members that
            // passed the check above.
            if (obj.FullObjectName.StartsWith("AdvisorOne.Authorities("))
            {
                i = CommonValidation.FindIndex(obj.FullObjectName);
                if (obj.FullObjectName.EndsWith(").UserGroupName"))
                {
                    // Names at indexes 0 to 7 cannot be changed. From index 8 up, a null or empty
                    // name is refused. For example, setting
                    // "AdvisorOne.Authorities(9).UserGroupName" to "" returns false, while a
                    // non-empty name breaks out and continues to the suffix check below.
                    switch (i)
                    {
                        case 0:
                        case 1:
                        case 2:
                        case 3:
                        case 4:
                        case 5:
                        case 6:
                        case 7:
                            return false;

                        default:
                            if (obj.Value == null || string.IsNullOrEmpty(obj.Value.ToString()))
                            {
                                return false;
                            }
                            break;
                    }
                }
                else if (i == 1)
                {
                    return false;
                }
                else if (i == 2)
                {
                    if (obj.FullObjectName.Contains(").Notification."))
                    {
                        return false;
                    }

                    if (obj.FullObjectName.Contains(").PartitionPrivilages."))
                    {
                        return false;
                    }

                    if (obj.FullObjectName.Contains(").SystemWidePrivilages."))
                    {
                        return false;
                    }
                }

                // These four members are refused for every authority index.
                if (obj.FullObjectName.EndsWith(".USE_DURESS") || obj.FullObjectName.EndsWith(".LATCH_FCTN") || obj.FullObjectName.EndsWith(".SMS_CONTROL") || obj.FullObjectName.EndsWith(".SMS_NOTIFY"))
                {
                    return false;
                }
            }

            // Only the wireless RFID member is routed to a helper. Other wireless device members
            // continue to the generic checks below.
            if (obj.FullObjectName.StartsWith("AdvisorOne.WirelessDevices(") && obj.FullObjectName.EndsWith(").WrldPortParms.DIP_RFID"))
            {
                return ValidateWirelessDevices(obj, panel, showErrors);
            }

            // Every sensor member goes to ValidateSensors. The read-only checks at the end of this
            // method therefore only see SnGroup, SnType and SnOptions members whose names do not
            // start with this prefix, and ValidateSensors repeats those checks for sensors.
            if (obj.FullObjectName.StartsWith("AdvisorOne.Sensors("))
            {
                return ValidateSensors(obj, panel, showErrors);
            }

            if (obj.FullObjectName.StartsWith("AdvisorOne.Interfaces("))
            {
                return ValidateDataLinks(obj, panel, showErrors);
            }

            // Matches by suffix alone, so a UserPin member under any collection is sent to
            // ValidateUserPin.
            if (obj.FullObjectName.EndsWith(").UserPin"))
            {
                return ValidateUserPin(obj, panel, showErrors);
            }

            if (obj.FullObjectName.EndsWith(").MainOptions.BackupCsNum"))
            {
                return ValidateCSBackupPhone(obj, panel, showErrors);
            }

            if (obj.FullObjectName.EndsWith(").MainOptions.BackupUsageTrigger"))
            {
                return ValidateTrigger(obj, panel, showErrors);
            }

            if (obj.FullObjectName.EndsWith(").MainOptions.MaxAttempts"))
            {
                return ValidateMaxAttempts(obj, panel, showErrors);
            }

            // An empty central station name is refused. A non-empty name keeps going through the
            // remaining checks.
            if (obj.FullObjectName.EndsWith(").CsName"))
            {
                if (obj.Value == null || string.IsNullOrEmpty(obj.Value.ToString()))
                {
                    return false;
                }
            }

            // Because the suffix is a full path, this refuses the name of secure device 0 only.
            if (obj.FullObjectName.EndsWith("AdvisorOne.SecureDevices(0).SecuredDeviceName"))
            {
                return false;
            }

            if (obj.FullObjectName.EndsWith(").PrtName"))
            {
                return false;
            }

            if (obj.FullObjectName.EndsWith(").ConnectionName"))
            {
                return ValidateConnectionNames(obj);
            }

            #region Read Only Members

            // Each read-only rule pairs a member suffix with specific values. When one matches, a
            // message box is shown whatever showErrors says, and the value is refused. The rules
            // form an else-if chain, so at most one rule is tested per name.
            if (obj.FullObjectName.EndsWith(").OutputPortId.ObjectClass") && Convert.ToInt32(obj.Value) == 4)
            {
                MessageBox.Show(ResourceStrings.LoadString("VALIDATION_READONLY"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            else if (obj.FullObjectName.EndsWith(").Variant.ConnVariant") && Convert.ToInt32(obj.Value) == 4)
            {
                MessageBox.Show(ResourceStrings.LoadString("VALIDATION_READONLY"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            else if (obj.FullObjectName.EndsWith(").SnGroup") && Convert.ToInt32(obj.Value) == 45)
            {
                MessageBox.Show(ResourceStrings.LoadString("VALIDATION_READONLY"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            else if (obj.FullObjectName.EndsWith(").SnInpPort.SnInpPortClass") && Convert.ToInt32(obj.Value) == 10)
            {
                MessageBox.Show(ResourceStrings.LoadString("VALIDATION_READONLY"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            else if (obj.FullObjectName.EndsWith(").SnOptions.SnoAlarmType"))
            {
                int value = Convert.ToInt32(obj.Value);
                if (value == 3 || value == 12)
                {
                    MessageBox.Show(ResourceStrings.LoadString("VALIDATION_READONLY"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return false;
                }
            }
            else if (obj.FullObjectName.EndsWith(").SnOptions.SnoKswAction"))
            {
                int value = Convert.ToInt32(obj.Value);
                if (value == 7 || value == 8)
                {
                    MessageBox.Show(ResourceStrings.LoadString("VALIDATION_READONLY"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return false;
                }
            }
            else if (obj.FullObjectName.EndsWith(").SnType") && Convert.ToInt32(obj.Value) == 0)
            {
                MessageBox.Show(ResourceStrings.LoadString("VALIDATION_READONLY"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }

            #endregion

            // Any name that no rule above caught is accepted.
            return true;
        }

        /// <summary>
        /// Derives the device type from the RFID string and writes it into sibling members of the
        /// same device. It refuses an RFID that is already used by another wireless device or by a
        /// sensor.
        /// </summary>
        static bool ValidateWirelessDevices(CObjectInstance obj, CDeviceInstance panel, bool showErrors)
        {
            // The index is taken from FullObjectID, not from the name as in Validate.
            int index = CommonValidation.FindIndex(obj.FullObjectID);
            string rfId = obj.StringValue;
            if (rfId == null) rfId = string.Empty;
            TypeMaker typeMaker = panel.TypeMaker;

            // Stays 0 if the type digit cannot be parsed, which leads to the default case of the
            // switch below.
            int devType = 0;

            // Only an 8-character string starting with "*0" is treated as a typed RFID. Any other
            // string, including an empty one, resets DIP_DEVTYPE to 0xff and is accepted.
            if (rfId.StartsWith("*0") && rfId.Length == 8)
            {
                int digit;
                // The third character is parsed as one hex digit, 0 to 15, so devType falls
                // between 48 and 63. For example, "*03....." gives 3 and devType 51, and
                // "*0F....." gives 15 and devType 63.
                if (int.TryParse(rfId.Substring(2, 1), System.Globalization.NumberStyles.AllowHexSpecifier, null, out digit)) devType = 48 + digit;
            }
            else
            {
                panel[string.Format("AdvisorOne.WirelessDevices({0}).WrldPortParms.DIP_DEVTYPE", index)].Value = (byte)0xff;
                // A non-blank RFID in an unrecognised format is cleared to null rather than
                // rejected, and the method still returns true.
                if (!string.IsNullOrWhiteSpace(rfId))
                {
                    panel[string.Format("AdvisorOne.WirelessDevices({0}).WrldPortParms.DIP_RFID", index)].Value = null;
                }
                return true;
            }

            // The duplicate checks run only for recognised RFIDs. They first compare against other
            // wireless devices, then against sensor digital RFIDs. A sensor RFID sits one level
            // deeper, so its display name comes from Parent.Parent.Parent instead of
            // Parent.Parent.
            CObjectInstance objInstance = CommonValidation.FindEqualObjectInstance(obj, "AdvisorOne.WirelessDevices()", "AdvisorOne.WirelessDevices().WrldPortParms.DIP_RFID", panel, true);
            if (objInstance != null)
            {
                if (showErrors)
                {
                    CommonValidation.ShowErrorMessage(string.Format(ResourceStrings.LoadString("CANNOT_SAME_AS"), obj.Parent.Parent.Name, objInstance.Parent.Parent.Name));
                }
                return false;
            }

            objInstance = CommonValidation.FindEqualObjectInstance(obj, "AdvisorOne.Sensors()", "AdvisorOne.Sensors().SnInpPortParms.DIGITAL.DIP_RFID", panel, true);
            if (objInstance != null)
            {
                if (showErrors)
                {
                    CommonValidation.ShowErrorMessage(string.Format(ResourceStrings.LoadString("CANNOT_SAME_AS"), obj.Parent.Parent.Name, objInstance.Parent.Parent.Parent.Name));
                }
                return false;
            }


            // Type digit 3 (51) or B (59) sets port class enum 18 and wireless variant 3. Digit F
            // (63) sets port class 19 and variant 1. Any other digit stores DIP_DEVTYPE 0xff and
            // refuses the RFID.
            switch (devType)
            {
                case 51:
                case 59:
                    panel[string.Format("AdvisorOne.WirelessDevices({0}).WrldPort.SnInpPortClass", index)].Value = System.Convert.ToByte(typeMaker.GetEnumValue("SnInpPortClass", 18));
                    panel[string.Format("AdvisorOne.WirelessDevices({0}).WrldPortParms.DIP_DEVTYPE", index)].Value = System.Convert.ToByte(typeMaker.GetEnumValue("DigRfDevType", devType));
                    panel[string.Format("AdvisorOne.WirelessDevices({0}).WrldVariant.WrldVariant", index)].Value = System.Convert.ToByte(typeMaker.GetEnumValue("WrldType", 3));
                    return true;

                case 63:
                    panel[string.Format("AdvisorOne.WirelessDevices({0}).WrldPort.SnInpPortClass", index)].Value = System.Convert.ToByte(typeMaker.GetEnumValue("SnInpPortClass", 19));
                    panel[string.Format("AdvisorOne.WirelessDevices({0}).WrldPortParms.DIP_DEVTYPE", index)].Value = System.Convert.ToByte(typeMaker.GetEnumValue("DigRfDevType", devType));
                    panel[string.Format("AdvisorOne.WirelessDevices({0}).WrldVariant.WrldVariant", index)].Value = System.Convert.ToByte(typeMaker.GetEnumValue("WrldType", 1));
                    return true;

                default:
                    panel[string.Format("AdvisorOne.WirelessDevices({0}).WrldPortParms.DIP_DEVTYPE", index)].Value = System.Convert.ToByte(typeMaker.GetEnumValue("DigRfDevType", 0xff));
                    return false;
            }
        }

        /// <summary>
        /// First drops sensor values that may not be chosen. It then keeps dependent members in
        /// step: analog end-of-line and option restrictions, the digital RFID device type and
        /// special parameters, and all type- or group-driven option defaults and editable flags.
        /// </summary>
        static bool ValidateSensors(CObjectInstance obj, CDeviceInstance panel, bool showErrors)
        {
            int index = CommonValidation.FindIndex(obj.FullObjectID);

            #region Discard invalid values
            // Of all input port classes, only 9 and 18 are accepted for sensors.
            if (obj.FullObjectName.EndsWith(".SnInpPort.SnInpPortClass"))
            {
                switch (System.Convert.ToInt32(obj.Value))
                {
                    case 9:
                    case 18:
                        break;

                    default:
                        return false;
                }
            }
            if (obj.FullObjectName.EndsWith(").SnGroup") && System.Convert.ToInt32(obj.Value) == 45)
            {
                MessageBox.Show(ResourceStrings.LoadString("VALIDATION_READONLY"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            if (obj.FullObjectName.EndsWith(").SnOptions.SnoAlarmType"))
            {
                int value = System.Convert.ToInt32(obj.Value);
                if (value == 3 || value == 12)
                {
                    MessageBox.Show(ResourceStrings.LoadString("VALIDATION_READONLY"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return false;
                }
            }
            if (obj.FullObjectName.EndsWith(").SnOptions.SnoKswAction"))
            {
                int value = System.Convert.ToInt32(obj.Value);
                if (value == 7 || value == 8)
                {
                    MessageBox.Show(ResourceStrings.LoadString("VALIDATION_READONLY"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return false;
                }
            }
            if (obj.FullObjectName.EndsWith(").SnType") && System.Convert.ToInt32(obj.Value) == 0)
            {
                MessageBox.Show(ResourceStrings.LoadString("VALIDATION_READONLY"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            #endregion

            // The restrictions depend on the processing mode stored in the panel for this sensor.
            // Mode 0 uses EOLR and any other mode uses EOLR_1. Mode 1 uses Opts_Dual and any other
            // mode uses Opts_Single.
            if (obj.FullObjectName.Contains(".SnInpPortParms.ANALOG.AIP_"))
            {
                byte procMode = Convert.ToByte(panel[string.Format("AdvisorOne.Sensors({0}).SnInpPortParms.ANALOG.AIP_PROC_MODE", index)].Value);

                CRestriction eolRestriction = (procMode == 0) ? panel.DeviceDefinition.PanelNamespace.SimpleObjectTypes["EOLR"].Restriction : panel.DeviceDefinition.PanelNamespace.SimpleObjectTypes["EOLR_1"].Restriction;
                CRestriction optionRestriction = (procMode == 1) ? panel.DeviceDefinition.PanelNamespace.SimpleObjectTypes["Opts_Dual"].Restriction : panel.DeviceDefinition.PanelNamespace.SimpleObjectTypes["Opts_Single"].Restriction;

                // A change of processing mode is never refused here. Instead, the current EOL and
                // option values are reset to their restriction defaults whenever they no longer
                // fit.
                if (obj.FullObjectName.EndsWith(".SnInpPortParms.ANALOG.AIP_PROC_MODE"))
                {
                    CObjectInstance eolInstance = panel[string.Format("AdvisorOne.Sensors({0}).SnInpPortParms.ANALOG.AIP_EOL", index)];
                    CObjectInstance optionInstance = panel[string.Format("AdvisorOne.Sensors({0}).SnInpPortParms.ANALOG.AIP_OPTS", index)];

                    if (!optionRestriction.Validate(optionInstance.Value))
                    {
                        optionInstance.Value = optionRestriction.DefaultValue;
                    }

                    if (!eolRestriction.Validate(eolInstance.Value))
                    {
                        eolInstance.Value = eolRestriction.DefaultValue;
                    }
                }
                else if (obj.FullObjectName.EndsWith(".SnInpPortParms.ANALOG.AIP_EOL"))
                {
                    if (!eolRestriction.Validate(obj.Value))
                    {
                        return false;
                    }
                }
                else if (obj.FullObjectName.EndsWith(".SnInpPortParms.ANALOG.AIP_OPTS"))
                {
                    if (!optionRestriction.Validate(obj.Value))
                    {
                        return false;
                    }
                }
            }

            // Sensor RFIDs must be unique across both sensors and wireless devices. The error
            // names take the sensor's display name from three levels up.
            if (obj.FullObjectName.EndsWith(").SnInpPortParms.DIGITAL.DIP_RFID"))
            {
                string rfId = obj.StringValue;
                if (rfId == null) rfId = string.Empty;

                CObjectInstance objInstance = CommonValidation.FindEqualObjectInstance(obj, "AdvisorOne.Sensors()", "AdvisorOne.Sensors().SnInpPortParms.DIGITAL.DIP_RFID", panel, true);
                if (objInstance != null)
                {
                    if (showErrors)
                    {
                        CommonValidation.ShowErrorMessage(string.Format(ResourceStrings.LoadString("CANNOT_SAME_AS"), obj.Parent.Parent.Parent.Name, objInstance.Parent.Parent.Parent.Name));
                    }
                    return false;
                }

                objInstance = CommonValidation.FindEqualObjectInstance(obj, "AdvisorOne.WirelessDevices()", "AdvisorOne.WirelessDevices().WrldPortParms.DIP_RFID", panel, true);
                if (objInstance != null)
                {
                    if (showErrors)
                    {
                        CommonValidation.ShowErrorMessage(string.Format(ResourceStrings.LoadString("CANNOT_SAME_AS"), obj.Parent.Parent.Parent.Name, objInstance.Parent.Parent.Name));
                    }
                    return false;
                }

                TypeMaker typeMaker = panel.TypeMaker;
                // Unlike the wireless helper, an unrecognised format keeps 0xff and is still
                // accepted. The type is written to DIP_DEVTYPE either way.
                int devType = 0xff;
                if (rfId.StartsWith("*0") && rfId.Length == 8)
                {
                    int digit;
                    if (int.TryParse(rfId.Substring(2, 1), System.Globalization.NumberStyles.AllowHexSpecifier, null, out digit)) devType = 48 + digit;
                }
                panel[string.Format("AdvisorOne.Sensors({0}).SnInpPortParms.DIGITAL.DIP_DEVTYPE", index)].Value = System.Convert.ToByte(typeMaker.GetEnumValue("DigRfDevType", devType));
                // Type 0x3A, which is hex digit A (48 + 10), sets special device parameter enum 1.
                // Every other type sets enum 0.
                if (devType == 0x3A)
                {
                    panel[string.Format("AdvisorOne.Sensors({0}).SnInpPortParms.DIGITAL.DIP_PARAMS.SnSpecDevParms", index)].Value = System.Convert.ToByte(typeMaker.GetEnumValue("SnSpecDevParmsEnum", 1));
                }
                else
                {
                    panel[string.Format("AdvisorOne.Sensors({0}).SnInpPortParms.DIGITAL.DIP_PARAMS.SnSpecDevParms", index)].Value = System.Convert.ToByte(typeMaker.GetEnumValue("SnSpecDevParmsEnum", 0));
                }

                return true;
            }

            // Repeats the special-parameter rule for direct device type edits. Only a boxed byte
            // equal to 0x3A selects enum 1, so a value of another boxed type always gives enum 0.
            if (obj.FullObjectName.EndsWith(").SnInpPortParms.DIGITAL.DIP_DEVTYPE"))
            {
                TypeMaker typeMaker = panel.TypeMaker;
                if (obj.Value is byte && (byte)obj.Value == 0x3A)
                {
                    panel[string.Format("AdvisorOne.Sensors({0}).SnInpPortParms.DIGITAL.DIP_PARAMS.SnSpecDevParms", index)].Value = System.Convert.ToByte(typeMaker.GetEnumValue("SnSpecDevParmsEnum", 1));
                }
                else
                {
                    panel[string.Format("AdvisorOne.Sensors({0}).SnInpPortParms.DIGITAL.DIP_PARAMS.SnSpecDevParms", index)].Value = System.Convert.ToByte(typeMaker.GetEnumValue("SnSpecDevParmsEnum", 0));
                }
            }

            #region Sensor Type & Group Settings
            // The sensor record is obj.ComponentRoot. Its SnGroup value is read from the panel
            // rather than from obj. First throws InvalidOperationException if any expected child
            // member is missing.
            if (obj.FullObjectName.EndsWith(").SnGroup") || obj.FullObjectName.EndsWith(").SnType") )
            {
                bool isGroup = obj.FullObjectName.EndsWith(".SnGroup");

                CObjectInstance sensorsInstance = obj.ComponentRoot;
                int sensorGroup = Convert.ToInt32(sensorsInstance.Children.First(item => item.ObjectName == "SnGroup").Value);
                CObjectInstance sensorTypeInstance = sensorsInstance.Children.First(item => item.ObjectName == "SnType");
                int sensorType = 0;

                if( isGroup )
                {
                    // Builds the group suffix by taking the group table's SensorType entry and
                    // removing "SN_TYPE_". It then picks the first SnType enum ID that ends with
                    // "_" + suffix. If no ID matches, SnType keeps its value and sensorType stays
                    // 0.
                    string group = sensorGroupsData.SensorType[sensorGroup].Replace("SN_TYPE_", "");
                    foreach (string id in ((sensorTypeInstance.Restriction as CRestrictionEnum).GetIDs()))
                    {
                        if (id.EndsWith("_" + group))
                        {
                            sensorType = Convert.ToInt32((sensorTypeInstance.Restriction as CRestrictionEnum).GetValueFromID(id));
                            sensorTypeInstance.Value = (sensorTypeInstance.Restriction as CRestrictionEnum).GetValueFromID(id);
                            // The sensor type can only be edited by the user when the group is 44.
                            // For any other group, the type is fixed by the group.
                            sensorTypeInstance.Security.Editable = (sensorGroup == 44) ? COMPONENT_SCOPE.USER : COMPONENT_SCOPE.NONE;
                            break;
                        }
                    }
                }
                else
                {
                    sensorType = Convert.ToInt32(sensorTypeInstance.Value);
                }

                // Set Sensor General Options
                foreach (CObjectInstance binOptionInstance in (sensorsInstance.Children.First(item => item.ObjectName == "SnOptions").Children.First(item => item.ObjectName == "SnoBinOptions").Children))
                {
                    // Set default value
                    int optionIndex = binOptionInstance.BaseObjectID;
                    bool value = sensorGroupsData.BinaryOptionsValue[sensorGroup][optionIndex];
                    bool editable = sensorGroupsData.BinaryOptionsEnabled[sensorGroup][optionIndex];

                    // Set sensor type specific
                    if( sensorGroup == 44 )
                    {
                        value = sensorTypesData.BinaryOptionsValue[sensorType][optionIndex];
                        editable = sensorTypesData.BinaryOptionsEnabled[sensorType][optionIndex];
                    }

                    binOptionInstance.Value = value;
                    binOptionInstance.Security.Editable = editable ? COMPONENT_SCOPE.USER : COMPONENT_SCOPE.NONE;
                }

                // Set Sensor options and enabled data based on sensor type or sensor group 
                ISensorData data = ( (sensorGroup == 44 ) ? sensorTypesData : (ISensorData)sensorGroupsData);
                int dataIndex = sensorGroup == 44 ? sensorType : sensorGroup;

                // Sensor Display Category
                CObjectInstance snChild = sensorsInstance.Children.First(item => item.ObjectName == "SnDispCategory");
                // Each call overwrites the member's value and its editable flag, so user changes
                // to these options are replaced whenever the group or type changes.
                SetSensorOptions(snChild, data.DisplayCategory, data.DisplayCatEnabled, dataIndex);

                // Sensor ChimeMode Options
                snChild = sensorsInstance.Children.First(item => item.ObjectName == "SnoChimeMode");
                SetSensorOptions(snChild, data.ChimeMode, data.ChimeModeEnabled, dataIndex);
 
                // Sensor Stay Mode Options
                snChild = sensorsInstance.Children.First(item => item.ObjectName == "SnBinOptStay");
                SetSensorOptions(snChild, data.StayModeTable, data.StayModeEnabled, dataIndex);

                // Sensor Night Mode Options
                snChild = sensorsInstance.Children.First(item => item.ObjectName == "SnBinOptNight");
                SetSensorOptions(snChild, data.NightModeTable, data.NightModeEnabled, dataIndex);

                CObjectInstance sensorOptionsInstance = sensorsInstance.Children.First(item => item.ObjectName == "SnOptions");

                // Sensor KSW Action Options
                snChild = sensorOptionsInstance.Children.First(item => item.ObjectName == "SnoKswAction");
                SetSensorOptions(snChild, data.KswMode, data.KswModeEnabled, dataIndex);

                // Sensor Tech Mode Options
                snChild = sensorOptionsInstance.Children.First(item => item.ObjectName == "SnoTechMode");
                SetSensorOptions(snChild, data.TechnicalMode, data.TechnicalEnabled, dataIndex);

                // Sensor Entry Delay Options
                snChild = sensorOptionsInstance.Children.First(item => item.ObjectName == "SnoEntryDelay");
                SetSensorOptions(snChild, data.EntryDelay, data.EntryDelayEnabled, dataIndex);

                // Sensor Alarm Type Options
                snChild = sensorOptionsInstance.Children.First(item => item.ObjectName == "SnoAlarmType");
                SetSensorOptions(snChild, data.AlarmType, data.AlarmTypeEnabled, dataIndex);
            }
            #endregion

            return true;
        }

        /// <summary>
        /// Parses the table's string entry in the context of the target member's type and sets the
        /// editable flag from the matching position in the parallel list. An index beyond either
        /// list throws ArgumentOutOfRangeException.
        /// </summary>
        static void SetSensorOptions( CObjectInstance snChild, List<string> sensorData, List<bool> snOptEnabled, int index )
        {
            snChild.Value = CSimpleDataType.Parse(sensorData[index], snChild);
            snChild.Security.Editable = snOptEnabled[index] ? COMPONENT_SCOPE.USER : COMPONENT_SCOPE.NONE;
        }

        static bool ValidateDataLinks(CObjectInstance obj, CDeviceInstance panel, bool showErrors)
        {
            // Data link names are refused for every interface.
            if (obj.FullObjectName.EndsWith(").DataLinkName"))
            {
                return false;
            }

            // The same refused encryption codes apply to both Wi-Fi client and access point
            // settings. A message box is shown whatever showErrors says.
            if (obj.FullObjectName.EndsWith(".WifiClientConf.Encryption") || obj.FullObjectName.EndsWith(".WifiApConf.Encryption"))
            {
                switch (Convert.ToInt32(obj.Value))
                {
                    case 0x00: // Disabled
                    case 0x02: // WEP
                    case 0x03: // WEP128
                        MessageBox.Show(ResourceStrings.LoadString("VALIDATION_READONLY"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A PIN is refused if it duplicates another user's PIN or is not exactly PinLength digits.
        /// An empty PIN is accepted. Any exception, such as a missing member, is traced and the PIN
        /// is refused.
        /// </summary>
        static bool ValidateUserPin(CObjectInstance obj, CDeviceInstance panel, bool showErrors)
        {
            try
            {
                CObjectInstance pinLength = panel.Children["AdvisorOne.SystemOptions.SysAccess.PinLength"];
                CObjectInstance userRoot = panel.Children["AdvisorOne.Users()"];

                // Compares against Users(0) up to the user count. The FullObjectID test keeps the
                // PIN from matching itself, and an empty PIN never counts as a duplicate.
                for (int i = 0; i < userRoot.Children.Count; i++)
                {
                    string fullObjectId = string.Format("AdvisorOne.Users({0}).UserPin", i);
                    CObjectInstance tempUserPin = panel[fullObjectId];

                    if (!string.IsNullOrEmpty(obj.StringValue) && obj.StringValue == tempUserPin.StringValue && obj.FullObjectID != tempUserPin.FullObjectID)
                    {
                        return false;
                    }
                }

                // Fills in the configured length. For example, a PinLength of 4 gives
                // "^([0-9]{4})$", so "1234" passes and "12345" or "12a4" fail.
                string pattern = "^([0-9]{})$";
                pattern = pattern.Replace("{}", "{" + pinLength.Value + "}");

                if (!string.IsNullOrEmpty(obj.StringValue))
                {
                    return System.Text.RegularExpressions.Regex.IsMatch(obj.StringValue, pattern);
                }

                return true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("AdvisorOneValidation.cs; " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Keeps BackupUsageTrigger no greater than MaxAttempts in the same central station by
        /// lowering the trigger. For example, trigger 5 with max 3 becomes 3. Both values must be
        /// boxed ints, because the unboxing casts throw otherwise, and nothing here catches that.
        /// </summary>
        public static bool ValidateTrigger(CObjectInstance obj, CDeviceInstance panel, bool showErrors)
        {
            string indexObject = StringHelper.ReturnFirstIndexID(obj.FullObjectID);
            string maxAttemptsString = string.Format("AdvisorOne.CentralStations({0}).MainOptions.MaxAttempts", indexObject);
            CObjectInstance maxAttempts = panel[maxAttemptsString];
            if ((int)obj.Value > (int)maxAttempts.Value)
            {
                obj.Value = maxAttempts.Value;
            }

            return true;
        }

        /// <summary>
        /// The counterpart of ValidateTrigger. Lowering MaxAttempts below the trigger pulls the
        /// trigger down with it, so max 2 with trigger 4 sets the trigger to 2. It always returns
        /// true.
        /// </summary>
        public static bool ValidateMaxAttempts(CObjectInstance obj, CDeviceInstance panel, bool showErrors)
        {
            string indexObject = StringHelper.ReturnFirstIndexID(obj.FullObjectID);
            string triggerString = string.Format("AdvisorOne.CentralStations({0}).MainOptions.BackupUsageTrigger", indexObject);
            CObjectInstance trigger = panel[triggerString];
            if ((int)obj.Value < (int)trigger.Value)
            {
                trigger.Value = obj.Value;
            }

            return true;
        }

        /// <summary>
        /// A connection name is accepted only if it is non-null and not whitespace.
        /// </summary>
        public static bool ValidateConnectionNames(CObjectInstance obj)
        {
            if (obj.Value == null) return false;
            if (string.IsNullOrWhiteSpace(obj.Value.ToString())) return false;
            return true;
        }

        /// <summary>
        /// The value is a one-based central station number where 0 means none. A station cannot
        /// back itself up. It may only pick a station whose BackupMode is 0, and it may not pick
        /// one that another station already uses as backup. Unlike ValidateUserPin, any exception
        /// is traced and the value is accepted.
        /// </summary>
        public static bool ValidateCSBackupPhone(CObjectInstance obj, CDeviceInstance panel, bool showErrors)
        {
            string indexObject = "";

            CObjectInstance backupPhoneNumber;
            string backupPhoneString = "";

            try
            {
                indexObject = StringHelper.ReturnFirstIndexID(obj.FullObjectID);

                // the first (0) entry does not matter and will show as None
                string value = obj.Value.ToString();
                if (value == "0")
                {
                    return true;
                }

                // Converts the choice to a zero-based station index. For example, a value of 3
                // refers to CentralStations(2). The comparison with the station's own index is
                // done on the index text returned by ReturnFirstIndexID.
                value = (Convert.ToInt32(value) - 1).ToString();

                // check to ensure the value is not same as the existing CS
                if (value == indexObject)
                {
                    return false;
                }

                // check to ensure the entry is being set to backup so that end user can NOT
                // set another CS as backup if it is not already configured as such.
                string backupModeString = string.Format("AdvisorOne.CentralStations({0}).MainOptions.BackupMode", (value));
                // Unboxes to Byte, so a BackupMode stored as another boxed type throws and reaches
                // the catch, which accepts the value.
                if ((Byte)panel[backupModeString].Value != 0)
                {
                    Trace.WriteLine("Mode must be designated as Backup.");
                    return false;
                }


                if (indexObject == value)
                {
                    return false;
                }

                // Skips the station being edited. A missing BackupCsNum on any other station
                // refuses the value, as does an equal value on any other station.
                for (int csCount = 0; csCount < panel.Children["AdvisorOne.CentralStations()"].ObjectCount; csCount++)
                {
                    if (csCount.ToString() != indexObject)
                    {
                        backupPhoneString = string.Format("AdvisorOne.CentralStations({0}).MainOptions.BackupCsNum", (csCount));
                        backupPhoneNumber = panel.Children[backupPhoneString];
                        if (backupPhoneNumber == null)
                        {
                            return false;
                        }
                        if ((int)obj.Value == (int)backupPhoneNumber.Value)
                        {
                            return false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Error in ValidateCSBackupPhone: " + e.Message);
                return true;
            }
            return true;
        }

        /// <summary>
        /// Builds a fixed list of object IDs and makes each one non-editable, including all nested
        /// members. The user 2 entries are added only when the panel has been contacted. Authority
        /// 13 is locked for revisions starting with "2-", and authority 5 otherwise.
        /// </summary>
        public static void ValidateAccount(IPanelAccount panelAccount)
        {
            List<string> objIds = new List<string>();

            if (panelAccount.PanelContacted)
            {
                objIds.Add("AdvisorOne.EncryptionKey");
                objIds.Add("AdvisorOne.Users(2).UserName");
                objIds.Add("AdvisorOne.Users(2).UserPin");
                objIds.Add("AdvisorOne.Users(2).UserPhone");
                objIds.Add("AdvisorOne.Users(2).UserLang");
                objIds.Add("AdvisorOne.Users(2).UserSmsOn");
                objIds.Add("AdvisorOne.Users(2).Authorities");
                objIds.Add("AdvisorOne.Users(2).UserEmailOn");
                objIds.Add("AdvisorOne.Users(2).UserGroup");
                // Entries that appear twice in the list are simply locked again.
                objIds.Add("AdvisorOne.Users(2).UserEmailOn");
                objIds.Add("AdvisorOne.Users(2).UserGroup");
                objIds.Add("AdvisorOne.Users(2).SIP");
                objIds.Add("AdvisorOne.Users(2).UserLkeyWinBeg");
                objIds.Add("AdvisorOne.Users(2).UserLkeyWinPeriod");
            }

            objIds.Add("AdvisorOne.Authorities(1)");
            objIds.Add("AdvisorOne.Authorities(2)");

            if (panelAccount.Panel.Type.Revision.StartsWith("2-"))
            {
                objIds.Add("AdvisorOne.Authorities(13)");
            }
            else
            {
                objIds.Add("AdvisorOne.Authorities(5)");
            }

            objIds.Add("AdvisorOne.Outputs(0).OutName");
            objIds.Add("AdvisorOne.Outputs(0).OutputPortId.ObjectClass");
            objIds.Add("AdvisorOne.Outputs(0).OutputPortId.ObjectIdentifier");
            objIds.Add("AdvisorOne.Outputs(0).OutputPortId.OutputNumber");
            objIds.Add("AdvisorOne.Outputs(0).Partitions.PartList_1");
            objIds.Add("AdvisorOne.Outputs(0).Partitions.PartList_2");
            objIds.Add("AdvisorOne.Outputs(0).Partitions.PartList_3");
            objIds.Add("AdvisorOne.Outputs(0).Partitions.PartList_4");
            objIds.Add("AdvisorOne.Outputs(0).Partitions.PartList_5");
            objIds.Add("AdvisorOne.Outputs(0).Partitions.PartList_6");
            objIds.Add("AdvisorOne.Outputs(0).Partitions.PartList_7");
            objIds.Add("AdvisorOne.Outputs(0).Partitions.PartList_8");
            objIds.Add("AdvisorOne.Outputs(0).MaintOptions.OutVariant");
            objIds.Add("AdvisorOne.Outputs(0).LogEventsLimit");
            objIds.Add("AdvisorOne.Outputs(1).OutName");
            objIds.Add("AdvisorOne.Outputs(1).OutputPortId.ObjectClass");
            objIds.Add("AdvisorOne.Outputs(1).OutputPortId.ObjectIdentifier");
            objIds.Add("AdvisorOne.Outputs(1).OutputPortId.OutputNumber");
            objIds.Add("AdvisorOne.Outputs(1).Partitions.PartList_1");
            objIds.Add("AdvisorOne.Outputs(1).Partitions.PartList_2");
            objIds.Add("AdvisorOne.Outputs(1).Partitions.PartList_3");
            objIds.Add("AdvisorOne.Outputs(1).Partitions.PartList_4");
            objIds.Add("AdvisorOne.Outputs(1).Partitions.PartList_5");
            objIds.Add("AdvisorOne.Outputs(1).Partitions.PartList_6");
            objIds.Add("AdvisorOne.Outputs(1).Partitions.PartList_7");
            objIds.Add("AdvisorOne.Outputs(1).Partitions.PartList_8");
            objIds.Add("AdvisorOne.Outputs(1).MaintOptions.OutVariant");
            objIds.Add("AdvisorOne.Outputs(1).LogEventsLimit");

            foreach (string objId in objIds)
            {
                // A lookup that returns null is skipped by SetEditable.
                SetEditable(panelAccount.Panel.PanelDetails2[objId], false);
            }
        }

        /// <summary>
        /// Applies the flag to the object and, for complex or array objects, to every descendant.
        /// Locking a whole authority therefore locks each member inside it.
        /// </summary>
        private static void SetEditable(CObjectInstance obj, bool editable)
        {
            if (obj != null)
            {
                obj.Security.Editable = editable ? COMPONENT_SCOPE.USER : COMPONENT_SCOPE.NONE;

                if (obj.IsComplex || obj.IsArray)
                {
                    foreach (CObjectInstance childObj in obj.Children)
                    {
                        SetEditable(childObj, editable);
                    }
                }
            }
        }
    }
}
