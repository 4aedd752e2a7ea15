using System.Windows.Forms;


using BelneVel.KRCModel;
using BelneVel.KRCModel.Robot;
using BelneVel.KRCModel.Commands;
using BelneVel.PlugIn;

namespace BelneVel.KRCListMonitor
{
    /// <summary>
    /// Kernel of the ListMonitor PlugIn. Handles the keyboard input and parses the
    /// configuration file.
    /// </summary>
    [PlugInQuality(PlugInRole.FullPlugIn, LoadingType = PlugInLoadingType.AutoLoad, CanUnLoad = false)]
    [PlugInPlacement(DispPlacement.BelowBar, DisplayMode = DispMode.ContinuouslyShown, CommandBarMode = CmdBarMode.RobotListMonitor)]
    public partial class KRCListMonitor : PlugInBase, IPlugIn
    {
    }
}
