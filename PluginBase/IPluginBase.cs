using System.Collections.Generic;
using System.Windows.Forms;

namespace PluginBase
{
    /// <summary>
    /// A desktop plug-in as the host program loads it: the host calls Load, then PluginsLoaded,
    /// shows the ToolStripButton and ConfigForm, and calls SaveSettings when it closes.
    /// </summary>
    public interface IPluginBase
    {
        void Load(IApplicationBase app);
        void PluginsLoaded(List<IPluginBase> plugins);
        bool Enabled { get; set; }
        Form ConfigForm { get; }
        ToolStripButton ToolStripButton { get; set; }
        string Name { get; }
        object OptMethod1(object[] param);
        object OptMethod2(object[] param);
        void SaveSettings();
    }
}
