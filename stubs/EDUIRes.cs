// Stand-in for the host's EDUIRes library: its message strings and the embedded resources of the calling assembly.
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace EDUIRes
{
    public static class ResourceStrings
    {
        static readonly Dictionary<string, string> strings = new Dictionary<string, string>
        {
            { "VALIDATION_READONLY", "This value is read-only and cannot be changed." },
            { "CANNOT_SAME_AS", "{0} cannot have the same value as {1}." },
        };

        public static string LoadString(string key) { return strings[key]; }
    }

    public static class ResourceStream
    {
        // the embedded resource of that name of the assembly that calls
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Stream Open(string name) { return Assembly.GetCallingAssembly().GetManifestResourceStream(name); }
    }
}
