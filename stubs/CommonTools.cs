// Stand-in for the host's CommonTools library: the one helper that the validation calls.
namespace CommonTools
{
    public static class StringHelper
    {
        // the text in the first "(...)" of a full id: "2" for AdvisorOne.CentralStations(2).MainOptions.MaxAttempts, empty when there is none
        public static string ReturnFirstIndexID(string fullId)
        {
            int start = fullId.IndexOf('(') + 1;
            return start == 0 ? string.Empty : fullId.Substring(start, fullId.IndexOf(')', start) - start);
        }
    }
}
