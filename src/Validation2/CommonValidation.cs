using System.Windows.Forms;

using PanelDefinition2;
using CommonTools;

namespace Validation2
{
    static class CommonValidation
    {
        // the number in the first "(...)" of a full object name, -1 when there is none
        public static int FindIndex(string fullObjectName)
        {
            int index;
            // Text in the parentheses that is not a whole int also gives -1.
            return int.TryParse(StringHelper.ReturnFirstIndexID(fullObjectName), out index) ? index : -1;
        }

        // the object at objectId ("()" standing for each element's index) in the elements of the array arrayId,
        // other than obj, whose value equals obj's; null when there is none, or when ignoreEmpty and obj's value is empty
        public static CObjectInstance FindEqualObjectInstance(CObjectInstance obj, string arrayId, string objectId, CDeviceInstance panel, bool ignoreEmpty)
        {
            // Checked before the search, so with ignoreEmpty an empty value never matches another
            // empty one.
            if (ignoreEmpty && string.IsNullOrEmpty(obj.StringValue))
            {
                return null;
            }

            for (int i = 0; i < panel[arrayId].ObjectCount; i++)
            {
                CObjectInstance other = panel[objectId.Replace("()", "(" + i + ")")];
                // obj is excluded by reference. Equals compares boxed values, so a byte 3 never
                // matches an int 3, and two null values do match.
                if (other != null && other != obj && Equals(other.Value, obj.Value))
                {
                    return other;
                }
            }
            return null;
        }

        public static void ShowErrorMessage(string message)
        {
            MessageBox.Show(message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
