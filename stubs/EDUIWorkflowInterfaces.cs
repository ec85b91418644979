// Stand-in for the host's EDUIWorkflowInterfaces library: the opened account that the host hands to ValidateAccount.
using PanelDefinition2;

namespace EDUIWorkflowInterfaces
{
    public interface IPanelAccount
    {
        bool PanelContacted { get; }
        Panel Panel { get; }
    }

    public class PanelType
    {
        public string Revision { get; set; }
    }

    public class Panel
    {
        public PanelType Type { get; } = new PanelType();
        public CDeviceInstance PanelDetails2 { get; set; }
    }

    public class PanelAccount : IPanelAccount
    {
        public bool PanelContacted { get; set; }
        public Panel Panel { get; } = new Panel();
    }
}
