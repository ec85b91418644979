using System.IO;

namespace Validation2
{
    // The sensor options by sensor type (DataOptionsByType.inc), a row each SnType value: type, options
    class SensorTypesData : SensorData
    {
        /// <summary>
        /// Options start at column 1, right after the type.
        /// </summary>
        public SensorTypesData(Stream stream) : base(stream, 1)
        {
        }
    }
}
