/*
 * Describes a named place with a latitude, a longitude and a circle radius, loaded and saved
 * through point_sel_sp and point_save_sp. Static helpers convert between degrees-minutes-seconds
 * and signed decimal degrees, and the string properties format the coordinates for display.
 * IsPositionInCircle compares a great-circle distance in kilometres with Circle, so Circle acts as
 * a radius in kilometres.
 */
using System;
using System.Collections.Generic;
using SqlDbConnectionMobile;

namespace SybeRenDataStructure
{
    public class Point : Item
    {
        private string _name;
        private double _latitude;
        private double _longitude;
        private float _circle;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public double Latitude
        {
            get { return _latitude; }
            set { _latitude = value; }
        }

        public double Longitude
        {
            get { return _longitude; }
            set { _longitude = value; }
        }
        public float Circle
        {
            get { return _circle; }
            set { _circle = value; }
        }

        public Point()
        {
        }

        public Point(ulong Id, string Name, double Latitude, double Longitude, float Circle, User CreateBy, DateTime CreateDate, User LastEditBy, DateTime LastEditDate, bool Valid)
            : base(Id, CreateBy, CreateDate, LastEditBy, LastEditDate, Valid)
        {
            this.Name = Name;
            this.Latitude = Latitude;
            this.Longitude = Longitude;
            this.Circle = Circle;
        }
    
        /// <summary>
        /// Throws when no row comes back, and the users are left null. The circle column passes
        /// through its text form into float.Parse.
        /// </summary>
        public static Point LoadFromDb(ulong id, string ConnectionString, int TreeDepth)
        {
            DbConnection dbConnection = DbConnection.GetInstance(ConnectionString);
            List<Dictionary<string, object>> dt = dbConnection.DoCommandDict("EXEC point_sel_sp @trantype = 'ONE',\t@id = " + id.ToString());
            if (dt.Count == 0)
            {
                throw new Exception("No record found");
            }

            Point newPoint = new Point(Convert.ToUInt64(dt[0]["id"]), 
                dt[0]["name"].ToString(), 
                Convert.ToDouble(dt[0]["latitude"]),
                Convert.ToDouble(dt[0]["longitude"]),
                float.Parse(dt[0]["circle"].ToString()),
                null,
                Convert.ToDateTime(dt[0]["createdate"]),
                null,
                Convert.ToDateTime(dt[0]["lasteditdate"]),
                Convert.ToBoolean(dt[0]["valid"]));

            return newPoint;
        }

        /// <summary>
        /// Positional parameters: trantype, id (0 for a new row), name, latitude, longitude,
        /// circle, valid as 1 or 0, and saving user id. savingUser must not be null, and a SaveType
        /// other than NEW or EDIT sends nothing.
        /// </summary>
        public void Save(string ConnectionString, User savingUser, SaveType saveType)
        {
            DbConnection dbConnection = DbConnection.GetInstance(ConnectionString);

            List<Dictionary<string, object>> dt = null;

            if (saveType == SaveType.NEW)
            {
               
                List<object> prm = new List<object>();
                prm.Add("NEW");
                prm.Add(0);
                prm.Add(Name);
                prm.Add(Latitude);
                prm.Add(Longitude);
                prm.Add(Circle);
                prm.Add(Valid ? 1 : 0);
                prm.Add(Convert.ToInt64(savingUser.Id));

                dt = dbConnection.DoExecProcedureOrderedParameters("point_save_sp", prm);

                
            }
            else if (saveType == SaveType.EDIT)
            {
                List<object> prm = new List<object>();
                prm.Add("EDIT");
                prm.Add(Convert.ToInt64(Id));
                prm.Add(Name);
                prm.Add(Latitude);
                prm.Add(Longitude);
                prm.Add(Circle);
                prm.Add(Valid ? 1 : 0);
                prm.Add(Convert.ToInt64(savingUser.Id));

                dt = dbConnection.DoExecProcedureOrderedParameters("point_save_sp", prm);
            }

            // Only the id and the dates are taken back from the returned row, and the users are
            // not reloaded.
            if (dt != null)
            {
                this.Id = Convert.ToUInt64(dt[0]["id"]);
                CreateDate = Convert.ToDateTime(dt[0]["createdate"]);
                LastEditDate = Convert.ToDateTime(dt[0]["lasteditdate"]);
            }
        }
        /// <summary>
        /// Example: 45°, 15', 0'' with "W" gives (0 + 15)/60 = 0.25, then plus 45 = 45.25, negated
        /// to -45.25. N and E keep the sign, and any other string, including lower case, throws.
        /// </summary>
        public static double DMStoDecimalDeg(int deg, int min, double sec, string orientation)
        {
            double dec = sec / 60.0;
            dec = (dec + min) / 60.0;
            dec += deg;
            
            if(orientation == "S" || orientation == "W")
                dec *= -1;
            else if(orientation != "N" && orientation != "E")
                throw new ArgumentException("Orientain has to be in N,S,E,W");
            
            return dec;
        }

        /// <summary>
        /// Latitude is formatted with N or S and Longitude with E or W. For example, 52.37 as a
        /// latitude prints 52° 22' 12'' N.
        /// </summary>
        public String LatitudeString
        { get { return DecimalDegtoDMSString(Latitude, true); } }
        public String LongitudeString
        { get { return DecimalDegtoDMSString(Longitude, false); } }

        /// <summary>
        /// Splits the absolute value into whole degrees, whole minutes and remaining seconds.
        /// Example: -10.51 gives 10° 30' 36'' S. Zero counts as N or E.
        /// </summary>
        public static string DecimalDegtoDMS(double decDeg, Boolean latitude,
                                     out int deg, out int min, out double sec, out String orientation)
        {
            String result;

            // The sign is dropped here and is carried only by the orientation letter chosen below.
            double dec = Math.Abs(decDeg);

            // Casting to int truncates toward zero, which acts as a floor because dec is
            // non-negative. The leftover fraction times 60 gives minutes, and the same step turns
            // the minute fraction into seconds.
            deg = (int)dec;
            dec -= deg;
            dec *= 60;

            min = (int)dec;
            dec -= min;
            dec *= 60;

            sec = dec;

            if (decDeg >= 0 && latitude == true)
                orientation = "N";
            else if (decDeg < 0 && latitude == true)
                orientation = "S";
            else if (decDeg >= 0 && latitude != true)
                orientation = "E";
            else
                orientation = "W";


            // Seconds show at most three decimals and no trailing zeros, so 35.99999 prints as 36.
            result = string.Format("{0}° {1}' {2:##.###}'' {3}", deg,
                                                           min,
                                                           sec,
                                                           orientation);
            return result;
        }

        /// <summary>
        /// Discards the separate parts and returns only the formatted text.
        /// </summary>
        public static string DecimalDegtoDMSString(double decDeg, Boolean latitude)
        {
            int deg, min;
            double sec;
            string orient;
            return DecimalDegtoDMS(decDeg, latitude, out deg, out min, out sec, out orient);
        }

        /// <summary>
        /// The distance is in kilometres ('K'). A point 0.1° of latitude away, about 11.12 km, is
        /// inside only if Circle is at least that.
        /// </summary>
        public bool IsPositionInCircle(double lat, double lon)
        {
            return distance(lat, lon, this.Latitude, this.Longitude, 'K') <= this.Circle;
        }


        //Calculates distance between 2 coordinates
        public static double distance(double lat1, double lon1, double lat2, double lon2, char unit)
        {
            // Spherical law of cosines: this gives the cosine of the central angle from both
            // latitudes and the longitude difference.
            double theta = lon1 - lon2;
            double dist = Math.Sin(deg2rad(lat1)) * Math.Sin(deg2rad(lat2)) + Math.Cos(deg2rad(lat1)) * Math.Cos(deg2rad(lat2)) * Math.Cos(deg2rad(theta));
            // Rounding can push the cosine slightly past ±1 for identical or opposite points, and
            // Math.Acos would then return NaN.
            dist = Math.Max(-1.0, Math.Min(1.0, dist));
            dist = Math.Acos(dist);
            dist = rad2deg(dist);
            // One arc minute equals one nautical mile, and 1.1515 converts nautical miles to
            // statute miles. For example, 1° gives 60 × 1.1515 = 69.09 miles, or 111.19 km with
            // 'K'. Any unit other than 'K' or 'N' returns statute miles.
            dist = dist * 60 * 1.1515;
            if (unit == 'K')
            {
                dist = dist * 1.609344;
            }
            else if (unit == 'N')
            {
                dist = dist * 0.8684;
            }
            return (dist);
        }

        private static double deg2rad(double deg)
        {
            return (deg * Math.PI / 180.0);
        }

        private static double rad2deg(double rad)
        {
            return (rad / Math.PI * 180.0);
        }
    }
}
