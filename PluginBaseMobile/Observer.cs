namespace Observer
{
    /// <summary>
    /// Something that reports to observers, such as the GPS receiver.
    /// </summary>
    public interface IObservable
    {
    }

    public interface IObserver
    {
        /// <summary>
        /// Called by the observable with what it reports; the GPS receiver passes one GpsPosition.
        /// </summary>
        void update(IObservable observable, object[] args);
    }
}
