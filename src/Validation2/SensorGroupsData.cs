using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Validation2
{
    // The sensor options by group (DataOptionsByGroup.inc), a row a group 0-45: group, sensor type, options
    class SensorGroupsData : SensorData
    {
        public SensorGroupsData(Stream stream) : base(stream, 2)
        {
            // Column 1 of each row, by the same index as the option lists.
            SensorType = rows.Select(row => row[1]).ToList();
        }

        public List<string> SensorType { get; }
    }
}
