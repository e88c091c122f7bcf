/*
 * Represents one stop of a trip: a point, the time it is passed and its order number, on top of
 * the Item audit fields. LoadFromDb reads one row through the trippoints select procedure and
 * builds the object. It always loads the point, and loads the audit users only while TreeDepth is
 * above zero. Save sends the fields, tied to a given trip, as ordered parameters to the save
 * procedure. It then copies the id and audit fields from the first returned row back onto the
 * instance.
 */
using System;
using System.Collections.Generic;
using SqlDbConnection;

namespace RAPTDesktopDataStructure
{
    public class TripPoint : Item
    {
        Point _ThroughfarePoint;    //point throughofare
        DateTime _ThroughfareDateTime;    //date of point throughfare
        int _SeqNo;                     //index in the trip - the order of travelling
        public Point ThroughfarePoint
            {
                get { return _ThroughfarePoint; }
                set { _ThroughfarePoint = value; }
            }
        public DateTime ThroughfareDateTime
            {
                get { return _ThroughfareDateTime; }
                set { _ThroughfareDateTime = value; }
            }
        public int Seqno
            {
                get { return _SeqNo; }
                set { _SeqNo = value; }
            }

        public TripPoint()
        { }

        public TripPoint(ulong Id, Point ThroughfarePoint, DateTime ThroughfareDateTime, int Seqno, User CreateBy, DateTime CreateDate, User LastEditBy, DateTime LastEditDate, bool Valid)
        : base(Id, CreateBy, CreateDate, LastEditBy, LastEditDate, Valid)
        {
            this.ThroughfarePoint = ThroughfarePoint;
            // The date 1900-01-01 from the row becomes DateTime.MinValue, and Save sends an empty
            // string for MinValue, so this value survives a load-and-save round trip.
            this.ThroughfareDateTime = (ThroughfareDateTime == DateTime.Parse("1900-01-01 00:00:00.000")) ? DateTime.MinValue : ThroughfareDateTime;
            this.Seqno = Seqno;
        }

        public static TripPoint LoadFromDb(ulong id, string ConnectionString, int TreeDepth)
        {
            DbConnection db = DbConnection.GetInstance(ConnectionString);
            // The id is appended into the command text. Only the first returned row is read, and
            // an empty result throws.
            List<Dictionary<string, object>> rv = db.DoCommandDict("EXEC trippoints_sel_sp @trantype = 'ONE'," +
                "\t@id = " + id.ToString());
            if (rv.Count == 0)
                throw new Exception("No record found");
            // The point is always loaded with depth 0 and an empty connection string. With
            // TreeDepth 2 the creating and editing users load with depth 1; with TreeDepth 0 they
            // stay null.
            TripPoint tp = new TripPoint(
                Convert.ToUInt64(rv[0]["id"]),
                Point.LoadFromDb(Convert.ToUInt64(rv[0]["pointid"]), "", 0),
                Convert.ToDateTime(rv[0]["throughfaredatetime"]),
                Convert.ToInt32(rv[0]["seqno"]),
                TreeDepth > 0 ? User.LoadFromDb(Convert.ToUInt64(rv[0]["createby"]), "", TreeDepth - 1) : null,
                Convert.ToDateTime(rv[0]["createdate"]),
                TreeDepth > 0 ? User.LoadFromDb(Convert.ToUInt64(rv[0]["lasteditby"]), "", TreeDepth - 1) : null,
                Convert.ToDateTime(rv[0]["lasteditdate"]),
                Convert.ToBoolean(rv[0]["valid"]) );
            return tp;
        }
        
        /// <summary>
        /// Saves class to the database given by connection string and updates only current instance
        /// After use of this function you will need to use LoadFromDB with same ID to reload all members
        /// </summary>
        /// <param name="ConnectionString"></param>
        /// <param name="trip"></param>
        /// <param name="savingUser"></param>
        /// <param name="saveType"></param>
        /// <returns></returns>
        public void Save(string ConnectionString, Trip trip, User savingUser, SaveType saveType)
        {
            // The trip, savingUser and ThroughfarePoint are dereferenced for their ids, so all
            // three must be non-null.
            DbConnection db = DbConnection.GetInstance(ConnectionString);
            List<Dictionary<string, object>> rv = null;

            if (saveType == SaveType.NEW)
            {
                // Values are positional: the order trantype, id, trip id, point id, sequence
                // number, time, valid flag, saving user id must match the procedure's parameter
                // list. NEW sends id 0.
                List<object> parameters = new List<object>();
                parameters.Add("NEW"); //trantype
                parameters.Add(0); //id
                parameters.Add(Convert.ToInt64(trip.Id));
                parameters.Add(Convert.ToInt64(ThroughfarePoint.Id));
                parameters.Add(Seqno);
                parameters.Add((ThroughfareDateTime == DateTime.MinValue) ? "" : (object)ThroughfareDateTime);
                parameters.Add(Valid ? 1 : 0);              //valid
                parameters.Add(Convert.ToInt64(savingUser.Id));   //savingUser ID
                rv = db.DoExecProcedureOrderedParameters("trippoints_save_sp", parameters);
            }
            else
            if (saveType == SaveType.EDIT)
            {
                // Uses the same order as NEW, but passes this object's current Id to the
                // procedure.
                List<object> parameters = new List<object>();
                parameters.Add("EDIT"); //trantype
                parameters.Add(Convert.ToInt64(Id)); //id
                parameters.Add(Convert.ToInt64(trip.Id));
                parameters.Add(Convert.ToInt64(ThroughfarePoint.Id));
                parameters.Add(Seqno);
                parameters.Add((ThroughfareDateTime == DateTime.MinValue) ? "" : (object)ThroughfareDateTime);
                parameters.Add(Valid ? 1 : 0);              //valid
                parameters.Add(Convert.ToInt64(savingUser.Id));   //savingUser ID
                rv = db.DoExecProcedureOrderedParameters("trippoints_save_sp", parameters);
            }

            //Update the thrippoint entry
            if (rv != null)
            {
                // rv stays null only if saveType is neither enum value, and then nothing is sent
                // or updated. Otherwise the first returned row supplies the id, which a NEW save
                // needs, and the audit users are loaded with depth 0.
                Id = Convert.ToUInt64(rv[0]["id"]);
                CreateBy = User.LoadFromDb(Convert.ToUInt64(rv[0]["createby"]), "", 0);
                CreateDate = Convert.ToDateTime(rv[0]["createdate"]);
                LastEditBy = User.LoadFromDb(Convert.ToUInt64(rv[0]["lasteditby"]), "", 0);
                LastEditDate = Convert.ToDateTime(rv[0]["lasteditdate"]);
            }
        }

        /// <summary>
        /// Gives an empty string instead of throwing when no point is attached.
        /// </summary>
        public string PointName {
            get {
                if (ThroughfarePoint != null)
                {
                    return ThroughfarePoint.Name;
                }
                else return "";
            }
        }
    }
}
