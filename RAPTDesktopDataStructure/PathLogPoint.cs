using System;
using System.Collections.Generic;
using System.Linq;

using SqlDbConnection;

namespace RAPTDesktopDataStructure
{
    /// <summary>
    /// A GPS position recorded on a trip. The trip link is only supplied at save time and is not
    /// kept on the object.
    /// </summary>
    public class PathLogPoint : Item 
    {
        /// <summary>
        /// LatGPS
        /// </summary>
        public double Latitude { get; set; }

        /// <summary>
        /// LonGPS
        /// </summary>
        public double Longitude { get; set; }

        /// <summary>
        /// Time when this point in the path was captured
        /// </summary>
        public DateTime ThroughfareDateTime { get; set; }

        public PathLogPoint(
            UInt64 Id, 
            Double Latitude, 
            Double Longitude, 
            DateTime ThroughfareDateTime, 
            User CreateBy, 
            DateTime CreateDate, 
            User LastEditBy, 
            DateTime LastEditDate, 
            Boolean Valid) : 
            base(Id, CreateBy, CreateDate, LastEditBy, LastEditDate, Valid)
        {
            this.Latitude = Latitude;
            this.Longitude = Longitude;
            this.ThroughfareDateTime = ThroughfareDateTime;
        }
        public PathLogPoint() : base()
        {
        }

        /// <summary>
        /// Load PathLogPoint with given id from database.
        /// </summary>
        /// <param name="id">Unique PathLogPoint identifier</param>
        /// <returns>Data-filled PathLogPoint object</returns>
        public static PathLogPoint LoadFromDb(UInt64 id, string ConnectionString, Int32 TreeDepth)
        {
            DbConnection db = DbConnection.GetInstance(ConnectionString); //get current open connection
            List<Dictionary<string, object>> ret; //list of rows form database with name of column to values
            // Loading follows the same pattern as User.LoadFromDb: only the first row is read, and
            // an empty result throws.
            ret = db.DoCommandDict("EXEC pathlog_sel_sp @trantype = 'ONE'," +
                                                            "\t@id = " + id.ToString());
            if (ret.Count == 0)
            {
                throw new Exception("No record found");
            }

            PathLogPoint p = new PathLogPoint(Convert.ToUInt64(ret[0]["id"]),
                                                Convert.ToDouble(ret[0]["latitude"]),
                                                Convert.ToDouble(ret[0]["longitude"]),
                                                Convert.ToDateTime(ret[0]["throughfaredatetime"]),
                                                (TreeDepth > 0 ? User.LoadFromDb(Convert.ToUInt64(ret[0]["createby"]), "", TreeDepth - 1) : null),
                                                Convert.ToDateTime(ret[0]["createdate"]),
                                                (TreeDepth > 0 ? User.LoadFromDb(Convert.ToUInt64(ret[0]["lasteditby"]), "", TreeDepth - 1) : null),
                                                Convert.ToDateTime(ret[0]["lasteditdate"]),
                                                Convert.ToBoolean(ret[0]["valid"]));

            return p;
        }

        /// <summary>
        /// Save instance of path log point to db - by calling stored procedure
        /// </summary>
        /// <param name="trip">Trip this point belongs to</param>
        /// <param name="savingUser">User saving this record</param>
        /// <param name="saveType">New of edit mode</param>
        public void Save(string ConnectionString, Trip trip, User savingUser, SaveType saveType)
        {
            DbConnection db = DbConnection.GetInstance(ConnectionString); //get current open connection
            List<Dictionary<string, object>> ret = null; //list of rows form database with name of column to values
            // Parameters are positional: mode, id, trip id, latitude, longitude, time, valid flag,
            // saving user. Keep the NEW and EDIT orders the same.
            if (saveType == SaveType.NEW)
            {
                List<object> pars = new List<object>();
                pars.Add("NEW");
                pars.Add(0);
                // The trip id is required in both modes. A null trip throws before anything is
                // sent.
                pars.Add(Convert.ToInt64(trip.Id));
                pars.Add(this.Latitude);
                pars.Add(this.Longitude);
                pars.Add(this.ThroughfareDateTime);
                pars.Add((this.Valid ? 1 : 0));
                pars.Add(Convert.ToInt64(savingUser.Id));

                ret = db.DoExecProcedureOrderedParameters("pathlog_save_sp", pars);
            }
            else if (saveType == SaveType.EDIT)
            {
                List<object> pars = new List<object>();
                pars.Add("EDIT");
                pars.Add(Convert.ToInt64(this.Id));
                pars.Add(Convert.ToInt64(trip.Id));
                pars.Add(this.Latitude);
                pars.Add(this.Longitude);
                pars.Add(this.ThroughfareDateTime);
                pars.Add((this.Valid ? 1 : 0));
                pars.Add(Convert.ToInt64(savingUser.Id));

                ret = db.DoExecProcedureOrderedParameters("pathlog_save_sp", pars);
            }

            // Only the id and audit fields are refreshed. The coordinates and time keep their
            // local values.
            if (ret != null)
            {
                this.Id = Convert.ToUInt64(ret[0]["id"]); //new record
                this.CreateBy = User.LoadFromDb(Convert.ToUInt64(ret[0]["createby"]), "", 0);
                this.CreateDate = Convert.ToDateTime(ret[0]["createdate"]);
                this.LastEditBy = User.LoadFromDb(Convert.ToUInt64(ret[0]["lasteditby"]), "", 0);
                this.LastEditDate = Convert.ToDateTime(ret[0]["lasteditdate"]);
            }
        }
    }
}
