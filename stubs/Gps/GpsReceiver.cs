// Stand-in for the GPS receiver of the mobile device, which can't be had here: it replays a track
// file, one fix a line ("latitude, longitude, time"), one fix a second, off the UI thread as a
// real receiver reports.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using Observer;

namespace GpsModule
{
    public class GpsReceiver : IObservable
    {
        readonly string track;
        readonly List<IObserver> observers = new List<IObserver>();

        public GpsReceiver(string track)
        {
            this.track = track;
        }

        public void AddObserver(IObserver observer)
        {
            lock (observers)
                observers.Add(observer);
        }

        /// <summary>
        /// Starts the replay on a thread of its own.
        /// </summary>
        public void Start()
        {
            new Thread(Replay) { IsBackground = true }.Start();
        }

        void Replay()
        {
            foreach (string line in File.ReadAllLines(track))
            {
                string[] fields = line.Split(',');
                if (fields.Length < 3)
                    continue;
                GpsPosition position = new GpsPosition
                {
                    Latitude = double.Parse(fields[0], CultureInfo.InvariantCulture),
                    Longitude = double.Parse(fields[1], CultureInfo.InvariantCulture),
                    Time = DateTime.Parse(fields[2], CultureInfo.InvariantCulture),
                };
                lock (observers)
                {
                    foreach (IObserver observer in observers)
                        observer.update(this, new object[] { position });
                }
                Thread.Sleep(1000);
            }
        }
    }
}
