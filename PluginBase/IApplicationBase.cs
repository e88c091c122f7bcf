using System.Windows.Forms;

namespace PluginBase
{
    /// <summary>
    /// The desktop host as a plug-in sees it.
    /// </summary>
    public interface IApplicationBase
    {
        /// <summary>
        /// The host's main window, the MDI parent of the plug-ins' windows.
        /// </summary>
        Form Form { get; }
    }
}
