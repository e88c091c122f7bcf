using System;

namespace GpsModule
{
    /// <summary>
    /// One fix of the GPS receiver, in decimal degrees.
    /// </summary>
    public class GpsPosition
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public DateTime Time { get; set; }
    }
}
