using System;
using System.Collections.Generic;
using System.Linq;

using SqlDbConnection;

namespace RAPTDesktopDataStructure
{
    /// <summary>
    /// Named map location with a radius. The radius is in the Circle field, used by
    /// GetDecimalDegCircle.
    /// </summary>
    public class Point : Item 
    {
        /// <summary>
        /// Point name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// LatitudeGPS in decimal degrees
        /// </summary>
        public double Latitude { get; set; }

        /// <summary>
        /// LongitudeGPS in decimal degrees
        /// </summary>
        public double Longitude { get; set; }

        /// <summary>
        /// Radius of circle in kilometres
        /// </summary>
        public float Circle { get; set; }

        /// <summary>
        /// Constructor setting all fields
        /// </summary>
        public Point(UInt64 Id, string Name, double Latitude, double Longitude, float Circle, User CreateBy, DateTime CreateDate, User LastEditBy, DateTime LastEditDate, bool Valid) :
            base(Id, CreateBy, CreateDate, LastEditBy, LastEditDate, Valid)
        {
            this.Name = Name;
            this.Latitude = Latitude;
            this.Longitude = Longitude;
            this.Circle = Circle;
        }

        /// <summary>
        /// Empty constructor
        /// </summary>
        public Point() : base()
        {
        }

        /// <summary>
        /// Load Point with given id from database.
        /// </summary>
        /// <param name="id">Unique Point identifier</param>
        /// <returns>Data-filled Point object</returns>
        public static Point LoadFromDb(UInt64 id, string ConnectionString, Int32 TreeDepth)
        {
            DbConnection db = DbConnection.GetInstance(ConnectionString); //get current open connection
            List<Dictionary<string, object>> ret; //list of rows form database with name of column to values
            ret = db.DoCommandDict("EXEC point_sel_sp @trantype = 'ONE'," +
                                                            "\t@id = " + id.ToString());
            if (ret.Count == 0)
            {
                throw new Exception("No record found");
            }

            Point p = new Point(Convert.ToUInt64(ret[0]["id"]),
                                                ret[0]["name"].ToString(),
                                                Convert.ToDouble(ret[0]["latitude"]),
                                                Convert.ToDouble(ret[0]["longitude"]),
                                                float.Parse(ret[0]["circle"].ToString()),
                                                (TreeDepth > 0 ? User.LoadFromDb(Convert.ToUInt64(ret[0]["createby"]), "", TreeDepth - 1) : null),
                                                Convert.ToDateTime(ret[0]["createdate"]),
                                                (TreeDepth > 0 ? User.LoadFromDb(Convert.ToUInt64(ret[0]["lasteditby"]), "", TreeDepth - 1) : null),
                                                Convert.ToDateTime(ret[0]["lasteditdate"]),
                                                Convert.ToBoolean(ret[0]["valid"]));

            return p;
        }

        /// <summary>
        /// Save instance of point to db - by calling stored procedure
        /// </summary>
        /// <param name="savingUser">User saving this record</param>
        /// <param name="saveType">New of edit mode</param>
        public void Save(string ConnectionString, User savingUser, SaveType saveType)
        {
            DbConnection db = DbConnection.GetInstance(ConnectionString); //get current open connection
            List<Dictionary<string, object>> ret = null; //list of rows form database with name of column to values
            // Parameters are positional: mode, id, name, latitude, longitude, circle, valid flag,
            // saving user.
            if (saveType == SaveType.NEW)
            {
                List<object> pars = new List<object>();
                pars.Add("NEW");
                pars.Add(0);
                pars.Add(this.Name);
                pars.Add(this.Latitude);
                pars.Add(this.Longitude);
                pars.Add(this.Circle);
                pars.Add((this.Valid ? 1 : 0));
                pars.Add(Convert.ToInt64(savingUser.Id));

                ret = db.DoExecProcedureOrderedParameters("point_save_sp", pars);
            }
            else if (saveType == SaveType.EDIT)
            {
                List<object> pars = new List<object>();
                pars.Add("EDIT");
                pars.Add(Convert.ToInt64(this.Id));
                pars.Add(this.Name);
                pars.Add(this.Latitude);
                pars.Add(this.Longitude);
                pars.Add(this.Circle);
                pars.Add((this.Valid ? 1 : 0));
                pars.Add(Convert.ToInt64(savingUser.Id));

                ret = db.DoExecProcedureOrderedParameters("point_save_sp", pars);
            }

            if (ret != null)
            {
                this.Id = Convert.ToUInt64(ret[0]["id"]); //new record
                this.CreateBy = User.LoadFromDb(Convert.ToUInt64(ret[0]["createby"]), "", 0);
                this.CreateDate = Convert.ToDateTime(ret[0]["createdate"]);
                this.LastEditBy = User.LoadFromDb(Convert.ToUInt64(ret[0]["lasteditby"]), "", 0);
                this.LastEditDate = Convert.ToDateTime(ret[0]["lasteditdate"]);
            }
        }

        /// <summary>
        /// Conversion of DMS to decimal degree representation
        /// </summary>
        /// <param name="deg">Degree component</param>
        /// <param name="min">Minute component</param>
        /// <param name="sec">Second component</param>
        /// <param name="orientation">Orientaion 'N', 'S', 'W', 'E'</param>
        /// <returns>Returns decimal degree representation of DMS</returns>
        public static double DMStoDecimalDeg(int deg, int min, double sec, string orientation)
        {
            // Seconds are folded into minutes, then minutes into degrees. For example 50° 30' 36"
            // gives (0.6 + 30) / 60 + 50 = 50.51.
            double decDeg = sec / 60.0;
            decDeg = (decDeg + min) / 60.0;
            decDeg = decDeg + deg;
            // south and west as negative
            if (orientation == "S" || orientation == "W")
            {
                decDeg = -decDeg;
            }
            else if (!(orientation == "N" || orientation == "E"))
            {
                throw new ArgumentException("Orientain has to be in N,S,E,W");
            }

            return decDeg;
        }

        /// <summary>
        /// Latitude in DMS string representation
        /// </summary>
        public string LatitudeString
        {
            get
            {
                return DecimalDegtoDMSString(this.Latitude, true);
            }
        }

        /// <summary>
        /// Longitude in DMS string representation
        /// </summary>
        public string LongitudeString
        {
            get
            {
                return DecimalDegtoDMSString(this.Longitude, false);
            }
        }

        /// <summary>
        /// Converts DegDec to DMS
        /// </summary>
        /// <param name="decDeg">DegDec</param>
        /// <param name="latitude">Latitude or Longitude</param>
        /// <returns>Returns string in format DD° MM' SS.SS'' or/and E|W|N|S</returns>
        public static string DecimalDegtoDMS(double decDeg, bool latitude, out int deg, out int min, out double sec, out string orientation)
        {
            string ret;
            // The magnitude is split into parts, and the sign is moved into orientation. For
            // example -50.51 gives 50° 30' 36'' S. Floating rounding can give seconds just below
            // 60.
            double d = Math.Abs(decDeg);
            deg = (int)d;
            d -= deg;
            d *= 60;
            min = (int)d;
            d -= min;
            d *= 60;
            sec = d;
            // Zero counts as N or E.
            if (decDeg >= 0 && latitude)
            {
                orientation = "N";
            }
            else if (decDeg < 0 && latitude)
            {
                orientation = "S";
            }
            else if (decDeg >= 0 && !latitude)
            {
                orientation = "E";
            }
            else
            {
                orientation = "W";
            }
            // The "##.###" format prints no digits for a seconds value of 0, and rounds to 3
            // decimals.
            ret = String.Format("{0}° {1}' {2:##.###}'' {3}", deg, min, sec, orientation);
            return ret;
        }

        /// <summary>
        /// Converts DegDec to DMS string representation
        /// </summary>
        /// <param name="decDeg">DegDec</param>
        /// <param name="latitude">Latitude or Longitude</param>
        /// <returns>Returns string in format DD° MM' SS.SS'' or/and E|W|N|S</returns>
        public static string DecimalDegtoDMSString(double decDeg, bool latitude)
        {
            int deg, min;
            double sec;
            string orientation;
            return Point.DecimalDegtoDMS(decDeg, latitude, out deg, out min, out sec, out orientation);
        }
        
        /// <summary>
        /// Circle radius expressed in decimal degrees 
        /// </summary>
        public void GetDecimalDegCircle(out double x, out double y)
        {
            // Dividing by 111.12, the kilometres in one degree of latitude, gives degrees, since
            // Circle is in kilometres. The latitude step y is constant. The longitude step x grows
            // by 1/cos(latitude) and is unbounded near the poles, for example about twice y at
            // 60°.
            y = Circle / 111.12;
            x = Circle / (111.12 * Math.Cos(deg2rad(Latitude)));
        }


        //:::                                                                         :::
        //:::  This routine calculates the distance between two points (given the     :::
        //:::  latitude/longitude of those points).                                   :::
        //:::                                                                         :::
        //:::  Definitions:                                                           :::
        //:::    South latitudes are negative, east longitudes are positive           :::
        //:::                                                                         :::
        //:::  Passed to function:                                                    :::
        //:::    lat1, lon1 = Latitude and Longitude of point 1 (in decimal degrees)  :::
        //:::    lat2, lon2 = Latitude and Longitude of point 2 (in decimal degrees)  :::
        //:::    unit = the unit you desire for results                               :::
        //:::           where: 'M' is statute miles (default)                         :::
        //:::                  'K' is kilometers                                      :::
        //:::                  'N' is nautical miles                                  :::
        public static double distance(double lat1, double lon1, double lat2, double lon2, char unit)
        {
            // Spherical law of cosines. Any unit other than 'K' or 'N' gives statute miles.
            double theta = lon1 - lon2;
            double dist = Math.Sin(deg2rad(lat1)) * Math.Sin(deg2rad(lat2)) + Math.Cos(deg2rad(lat1)) * Math.Cos(deg2rad(lat2)) * Math.Cos(deg2rad(theta));
            // The clamp keeps Acos inside [-1, 1], so rounding just past 1 for identical points
            // gives 0 instead of NaN.
            dist = Math.Acos(Math.Max(-1.0, Math.Min(1.0, dist)));
            dist = rad2deg(dist);
            // Degrees times 60 gives nautical miles, and times 1.1515 gives statute miles. For
            // example, 1° of arc is about 69.09 mi.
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
        //get the radian version of the longitude and latitude values
        private static double deg2rad(double deg) 
        {
            return (deg * Math.PI / 180.0); 
        }
        //reverse the process to get back to degrees 
        private static double rad2deg(double rad) 
        { 
            return (rad / Math.PI * 180.0); 
        }
    }
}
