/*
 * Represents one logged position with its passing time and stores it through pathlog_sel_sp and
 * pathlog_save_sp. A point is loaded by id from the first returned row. It is saved under a trip,
 * whose id is sent along with it. After a save, the id and both audit dates are taken from the
 * first row the procedure returns.
 */
using System;
using System.Collections.Generic;
using SqlDbConnectionMobile;

namespace SybeRenDataStructure
{
    public class PathLogPoint : Item
    {
        private double _latitude;
        private double _longitude;
        private DateTime _throughfaredatetime;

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

        public DateTime ThroughfareDateTime
        {
            get { return _throughfaredatetime; }
            set { _throughfaredatetime = value; }
        }

        public PathLogPoint()
        {
        }

        public PathLogPoint(ulong Id, double Latitude, double Longitude, DateTime ThroughfareDateTime, User CreateBy, DateTime CreateDate, User LastEditBy, DateTime LastEditDate, bool Valid)
            : base(Id, CreateBy, CreateDate, LastEditBy, LastEditDate, Valid)
        {
            this.Latitude = Latitude;
            this.Longitude = Longitude;
            this.ThroughfareDateTime =  ThroughfareDateTime;
        }

        /// <summary>
        /// Throws when no row comes back. The creating and editing users on the loaded point are
        /// always null.
        /// </summary>
        public static PathLogPoint LoadFromDb(ulong id, string ConnectionString, int TreeDepth)
        {
            DbConnection dbConnection = DbConnection.GetInstance(ConnectionString);
            List<Dictionary<string, object>> dt = dbConnection.DoCommandDict("EXEC pathlog_sel_sp @trantype = 'ONE',\t@id = " + id.ToString());
            if (dt.Count == 0)
            {
                throw new Exception("No record found");
            }

            PathLogPoint newPathLog = new PathLogPoint(Convert.ToUInt64(dt[0]["id"]),
                Convert.ToDouble(dt[0]["latitude"]),
                Convert.ToDouble(dt[0]["longitude"]),
                Convert.ToDateTime(dt[0]["throughfaredatetime"]),
                null,
                Convert.ToDateTime(dt[0]["createdate"]),
                null,
                Convert.ToDateTime(dt[0]["lasteditdate"]),
                Convert.ToBoolean(dt[0]["valid"]));

            return newPathLog;
        }

        /// <summary>
        /// trip.Id and savingUser.Id are both read, so neither argument may be null. A SaveType
        /// other than NEW or EDIT sends nothing and leaves the object unchanged.
        /// </summary>
        public void Save(string ConnectionString, Trip trip, User savingUser, SaveType saveType)
        {
            DbConnection dbConnection = DbConnection.GetInstance(ConnectionString);

            List<Dictionary<string, object>> dt = null;

            if (saveType == SaveType.NEW)
            {
                // Parameters go by position: trantype, id (0 for a new row), trip id, latitude,
                // longitude, passing time, valid as 1 or 0, and saving user id.
                List<object> prm = new List<object>();
                prm.Add("NEW");
                prm.Add(0);
                prm.Add(Convert.ToInt64(trip.Id));
                prm.Add(Latitude);
                prm.Add(Longitude);
                prm.Add(ThroughfareDateTime);
                prm.Add(Valid ? 1 : 0);
                prm.Add(Convert.ToInt64(savingUser.Id));

                dt = dbConnection.DoExecProcedureOrderedParameters("pathlog_save_sp", prm);

                
            }
            else if (saveType == SaveType.EDIT)
            {
                List<object> prm = new List<object>();
                prm.Add("EDIT");
                // Convert.ToInt64 throws OverflowException if the id exceeds Int64.MaxValue.
                prm.Add(Convert.ToInt64(Id));
                prm.Add(Convert.ToInt64(trip.Id));
                prm.Add(Latitude);
                prm.Add(Longitude);
                prm.Add(ThroughfareDateTime);
                prm.Add(Valid ? 1 : 0);
                prm.Add(Convert.ToInt64(savingUser.Id));

                dt = dbConnection.DoExecProcedureOrderedParameters("pathlog_save_sp", prm);
            }

            // Unlike Map.Save, only the id and the dates are refreshed, and CreateBy and
            // LastEditBy keep whatever the object held.
            if (dt != null)
            {
                this.Id = Convert.ToUInt64(dt[0]["id"]);
                CreateDate = Convert.ToDateTime(dt[0]["createdate"]);
                LastEditDate = Convert.ToDateTime(dt[0]["lasteditdate"]);
            }
        }
    }
}
