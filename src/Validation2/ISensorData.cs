using System.Collections.Generic;

namespace Validation2
{
    // The sensor options of one table, a list entry a row: the value of each option and whether it is editable
    interface ISensorData
    {
        /// <summary>
        /// Each Enabled list pairs with the value list above it by index: entry i of both comes
        /// from row i of the table.
        /// </summary>
        List<string> DisplayCategory { get; }
        List<bool> DisplayCatEnabled { get; }
        List<string> ChimeMode { get; }
        List<bool> ChimeModeEnabled { get; }
        List<string> StayModeTable { get; }
        List<bool> StayModeEnabled { get; }
        List<string> NightModeTable { get; }
        List<bool> NightModeEnabled { get; }
        List<string> KswMode { get; }
        List<bool> KswModeEnabled { get; }
        List<string> TechnicalMode { get; }
        List<bool> TechnicalEnabled { get; }
        List<string> EntryDelay { get; }
        List<bool> EntryDelayEnabled { get; }
        List<string> AlarmType { get; }
        List<bool> AlarmTypeEnabled { get; }
    }
}
