using Observer;

namespace PluginBaseMobile
{
    /// <summary>
    /// The mobile host as a plug-in sees it.
    /// </summary>
    public interface IApplicationBase
    {
        /// <summary>
        /// Registers an observer for the fixes of the host's GPS receiver.
        /// </summary>
        void AddGpsObserver(IObserver observer);
    }
}
