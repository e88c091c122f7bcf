/*
 * Links a trip to a stored Point with a sequence number and an optional passing time, loaded
 * through trippoints_sel_sp and saved through trippoints_save_sp. Loading also fetches the
 * referenced Point by its pointid. An unset passing time is kept as DateTime.MinValue in memory.
 * The constructor and Save translate it at the database boundary.
 */
using System;
using System.Collections.Generic;
using SqlDbConnectionMobile;

namespace SybeRenDataStructure
{
    public class TripPoint : Item
    {
        private Point _throughfarepoint;
        private DateTime _throughfaredatetime;
        private int _seqno;

        public Point ThroughfarePoint
        {
            get { return _throughfarepoint; }
            set { _throughfarepoint = value; }
        }

        public DateTime ThroughfareDateTime
        {
            get { return _throughfaredatetime; }
            set { _throughfaredatetime = value; }
        }

        public int Seqno
        {
            get { return _seqno; }
            set { _seqno = value; }
        }
        

        public TripPoint()
        {
        }

        public TripPoint(ulong Id, Point ThroughfarePoint, DateTime ThroughfareDateTime, int Seqno, User CreateBy, DateTime CreateDate, User LastEditBy, DateTime LastEditDate, bool Valid)
            : base(Id, CreateBy, CreateDate, LastEditBy, LastEditDate, Valid)
        {
            this.ThroughfarePoint = ThroughfarePoint;
            // A passing time of 1900-01-01 00:00 counts as none and becomes DateTime.MinValue.
            // Save sends MinValue as an empty string, so an unset time stays unset across a save
            // and reload.
            this.ThroughfareDateTime = DateTime.Parse("1900-01-01 00:00:00.000")== ThroughfareDateTime?DateTime.MinValue:ThroughfareDateTime;
            this.Seqno = Seqno;
        }

        /// <summary>
        /// Throws when no row comes back. The Point is loaded through Point.LoadFromDb, which
        /// throws the same way if pointid has no row. The users are left null.
        /// </summary>
        public static TripPoint LoadFromDb(ulong id, string ConnectionString, int TreeDepth)
        {
            DbConnection dbConnection = DbConnection.GetInstance(ConnectionString);
            List<Dictionary<string, object>> dt = dbConnection.DoCommandDict("EXEC trippoints_sel_sp @trantype = 'ONE',\t@id = " + id.ToString());
            if (dt.Count == 0)
            {
                throw new Exception("No record found");
            }

            TripPoint newTripPoint = new TripPoint(Convert.ToUInt64(dt[0]["id"]),
                Point.LoadFromDb(Convert.ToUInt64(dt[0]["pointid"]),"", 0),
                Convert.ToDateTime(dt[0]["throughfaredatetime"]),
                Convert.ToInt32(dt[0]["seqno"]),
                null,
                Convert.ToDateTime(dt[0]["createdate"]),
                null,
                Convert.ToDateTime(dt[0]["lasteditdate"]),
                Convert.ToBoolean(dt[0]["valid"]));

            return newTripPoint;
        }

        /// <summary>
        /// Positional parameters: trantype, id (0 for a new row), trip id, point id, seqno, passing
        /// time, valid as 1 or 0, and saving user id. trip, ThroughfarePoint and savingUser are all
        /// dereferenced, so none may be null.
        /// </summary>
        public void Save(string ConnectionString, Trip trip, User savingUser, SaveType saveType)
        {
            DbConnection dbConnection = DbConnection.GetInstance(ConnectionString);

            List<Dictionary<string, object>> dt = null;

            if (saveType == SaveType.NEW)
            {
                List<object> prm = new List<object>();
                prm.Add("NEW");
                prm.Add(0);
                prm.Add(Convert.ToInt64(trip.Id));
                prm.Add(Convert.ToInt64(ThroughfarePoint.Id));
                prm.Add(Seqno);
                // The cast to object lets the conditional return either a string or a DateTime, so
                // an unset time goes out as an empty string.
                prm.Add(ThroughfareDateTime == DateTime.MinValue?"":(object)ThroughfareDateTime);
                prm.Add(Valid ? 1 : 0);
                prm.Add(Convert.ToInt64(savingUser.Id));

                dt = dbConnection.DoExecProcedureOrderedParameters("trippoints_save_sp", prm);

                
            }
            else if (saveType == SaveType.EDIT)
            {
                List<object> prm = new List<object>();
                prm.Add("EDIT");
                prm.Add(Convert.ToInt64(Id));
                prm.Add(Convert.ToInt64(trip.Id));
                prm.Add(Convert.ToInt64(ThroughfarePoint.Id));
                prm.Add(Seqno);
                prm.Add(ThroughfareDateTime == DateTime.MinValue?"":(object)ThroughfareDateTime);
                prm.Add(Valid ? 1 : 0);
                prm.Add(Convert.ToInt64(savingUser.Id));

                dt = dbConnection.DoExecProcedureOrderedParameters("trippoints_save_sp", prm);
            }

            // Only the id and the dates are refreshed, and ThroughfarePoint and Seqno keep their
            // values in memory.
            if (dt != null)
            {
                this.Id = Convert.ToUInt64(dt[0]["id"]);
                CreateDate = Convert.ToDateTime(dt[0]["createdate"]);
                LastEditDate = Convert.ToDateTime(dt[0]["lasteditdate"]);
            }
        }

        /// <summary>
        /// Returns an empty string instead of throwing when no point is attached.
        /// </summary>
        public String PointName
        {
            get
            {
                if (ThroughfarePoint != null)
                {
                    return ThroughfarePoint.Name;
                }
                else
                {
                        return "";
                }
            }
        }
    }
}
