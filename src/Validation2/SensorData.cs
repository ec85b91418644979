/*
 * Turns a text stream of comma-separated rows into parallel lists, one per option, where entry i
 * of every list comes from data row i. Subclasses pass the column where the options start and read
 * their own leading columns from rows.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Validation2
{
    // A table of sensor options: a comma-separated row a sensor group or type, in order; blank and '#' lines skipped.
    // From the column firstOption on, a row holds the value and editable flag (1 or 0) of each option of ISensorData
    // in its order, then the values and the editable flags of the binary options as strings of 1 and 0.
    abstract class SensorData : ISensorData
    {
        /// <summary>
        /// Each kept row, fields trimmed, in file order; subclasses derive their extra lists from
        /// it once this constructor has returned.
        /// </summary>
        protected readonly List<string[]> rows = new List<string[]>();

        protected SensorData(Stream stream, int firstOption)
        {
            // Auto-property initializers run before this constructor body, so these arrays hold
            // the very lists that the properties return, and filling them fills the properties.
            List<string>[] values = { DisplayCategory, ChimeMode, StayModeTable, NightModeTable, KswMode, TechnicalMode, EntryDelay, AlarmType };
            List<bool>[] enabled = { DisplayCatEnabled, ChimeModeEnabled, StayModeEnabled, NightModeEnabled, KswModeEnabled, TechnicalEnabled, EntryDelayEnabled, AlarmTypeEnabled };

            // Disposing the reader also closes the caller's stream.
            using (StreamReader reader = new StreamReader(stream))
            {
                for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
                {
                    // Only a '#' in the first column marks a comment, because StartsWith is
                    // checked on the untrimmed line.
                    if (line.Trim().Length == 0 || line.StartsWith("#")) continue;

                    string[] row = line.Split(',').Select(field => field.Trim()).ToArray();
                    rows.Add(row);
                    // With firstOption 2, the eight value/flag pairs fill columns 2 to 17, the
                    // binary values column 18 and their flags column 19; a shorter row throws
                    // IndexOutOfRangeException.
                    int column = firstOption;
                    for (int i = 0; i < values.Length; i++)
                    {
                        values[i].Add(row[column++]);
                        // Any flag other than exactly "1" reads as false.
                        enabled[i].Add(row[column++] == "1");
                    }
                    // Each character becomes one bool, and the lengths of the two strings are not
                    // checked against each other.
                    BinaryOptionsValue.Add(row[column++].Select(bit => bit == '1').ToArray());
                    BinaryOptionsEnabled.Add(row[column].Select(bit => bit == '1').ToArray());
                }
            }
        }

        public List<string> DisplayCategory { get; } = new List<string>();
        public List<bool> DisplayCatEnabled { get; } = new List<bool>();
        public List<string> ChimeMode { get; } = new List<string>();
        public List<bool> ChimeModeEnabled { get; } = new List<bool>();
        public List<string> StayModeTable { get; } = new List<string>();
        public List<bool> StayModeEnabled { get; } = new List<bool>();
        public List<string> NightModeTable { get; } = new List<string>();
        public List<bool> NightModeEnabled { get; } = new List<bool>();
        public List<string> KswMode { get; } = new List<string>();
        public List<bool> KswModeEnabled { get; } = new List<bool>();
        public List<string> TechnicalMode { get; } = new List<string>();
        public List<bool> TechnicalEnabled { get; } = new List<bool>();
        public List<string> EntryDelay { get; } = new List<string>();
        public List<bool> EntryDelayEnabled { get; } = new List<bool>();
        public List<string> AlarmType { get; } = new List<string>();
        public List<bool> AlarmTypeEnabled { get; } = new List<bool>();
        public List<bool[]> BinaryOptionsValue { get; } = new List<bool[]>();
        public List<bool[]> BinaryOptionsEnabled { get; } = new List<bool[]>();
    }
}
