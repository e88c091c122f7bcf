/*
 * Records one maintenance event of a vehicle: who did it, when, the kilometre reading and notes,
 * plus the creator and editor fields passed to Item. LoadFromDb reads one row through
 * vehiclemaintainance_sel_sp and, depending on TreeDepth, also loads the referenced users through
 * User.LoadFromDb. Save writes the event for a given vehicle through vehiclemaintainance_save_sp
 * and then reloads the creator and editor. MaintainanceManName formats the maintenance person for
 * display.
 */
using System;
using System.Collections.Generic;
using SqlDbConnectionMobile;

namespace SybeRenDataStructure
{
    public class VehicleMaintainance : Item
    {
        private User _MaintainanceMan;
        private DateTime _MaintainanceDate;
        private string _Notes;
        private int _KilometerReading;

        public User MaintainanceMan
        {
            get { return _MaintainanceMan; }
            set { _MaintainanceMan = value; }
        }

        public DateTime MaintainanceDate
        {
            get { return _MaintainanceDate; }
            set { _MaintainanceDate = value; }
        }

        public string Notes
        {
            get { return _Notes; }
            set { _Notes = value; }
        }

        public int KilometerReading
        {
            get { return _KilometerReading; }
            set { _KilometerReading = value; }
        }

        #region Construct and meta

        public VehicleMaintainance()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the VehicleMaintainance class.
        /// </summary>
        public VehicleMaintainance(ulong Id,
                User MaintainanceMan,
                DateTime MaintainanceDate,
                string Notes,
                int KilometerReading,
                User CreateBy,
                DateTime CreateDate,
                User LastEditBy,
                DateTime LastEditDate,
            bool Valid)
            : base(Id, CreateBy, CreateDate, LastEditBy, LastEditDate, Valid)
        {
            this.MaintainanceMan = MaintainanceMan;
            this.MaintainanceDate = MaintainanceDate;
            this.Notes = Notes;
            this.KilometerReading = KilometerReading;
        }


        /// <summary>
        /// Loads from the database.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="ConnectionString">The connection string of the database.</param>
        /// <param name="TreeDepth">The tree depth.</param>
        /// <returns></returns>
        public static VehicleMaintainance LoadFromDb(ulong id, string ConnectionString, int TreeDepth)
        {
            DbConnection conn = DbConnection.GetInstance(ConnectionString);

            // Selects in ONE mode by id. When no rows come back, a plain Exception is thrown.
            List<Dictionary<string, object>> RecordList = conn.DoCommandDict(
                "EXEC vehiclemaintainance_sel_sp "
                + "@trantype = 'ONE',"
                + "\t@id = " + id.ToString()
                );

            if (RecordList.Count == 0)
            {
                throw new Exception("No record found");
            }

            // TreeDepth decides whether referenced users are loaded. Above 0, the maintenance
            // person, creator and last editor are each fetched with User.LoadFromDb and TreeDepth
            // - 1, which costs three extra queries. At 0 all three stay null, so
            // MaintainanceManName then returns "". maintainancedate is parsed from its text with
            // DateTime.Parse under the current culture, while the audit dates go through
            // Convert.ToDateTime.
            VehicleMaintainance res = new VehicleMaintainance(
                    Convert.ToUInt64(RecordList[0]["id"]),
                    TreeDepth > 0 ?
                        User.LoadFromDb(Convert.ToUInt64(RecordList[0]["maintainancemanid"]), "", TreeDepth - 1) :
                        null,
                    DateTime.Parse(RecordList[0]["maintainancedate"].ToString()),
                    RecordList[0]["notes"].ToString(),
                    Convert.ToInt32(RecordList[0]["kilometerreading"]),
                    TreeDepth > 0 ?
                        User.LoadFromDb(Convert.ToUInt64(RecordList[0]["createby"]), "", TreeDepth - 1) :
                        null,
                    Convert.ToDateTime(RecordList[0]["createdate"]),
                    TreeDepth > 0 ?
                        User.LoadFromDb(Convert.ToUInt64(RecordList[0]["lasteditby"]), "", TreeDepth - 1) :
                        null,
                    Convert.ToDateTime(RecordList[0]["lasteditdate"]),
                    Convert.ToBoolean(RecordList[0]["valid"])
            );

            return res;
        }

        /// <summary>
        /// Saves this specified VehicleMaintainance to the database.
        /// </summary>
        /// <param name="savingUser">The saving user.</param>
        /// <param name="saveType">Type of the save.</param>
        public void Save(string ConnectionString, User savingUser, SaveType saveType, Vehicle vehicle)
        {
            // Saves the event against the given vehicle. vehicle and MaintainanceMan must both be
            // set, because NEW and EDIT read both ids. savingUser is recorded as the one making
            // the change.
            DbConnection conn = DbConnection.GetInstance(ConnectionString);
            List<Dictionary<string, object>> rows = null;

            // Only NEW and EDIT call the procedure; NEW sends id 0 and EDIT sends this object's
            // Id. The values are positional, so the order vehicle, person, date, kilometres,
            // notes, valid flag, saving user must stay aligned with the procedure's parameters.
            if (saveType == SaveType.NEW)
            {
                List<object> parameters = new List<object>();
                parameters.Add("NEW");
                parameters.Add(0);
                parameters.Add(Convert.ToInt64(vehicle.Id));
                parameters.Add(Convert.ToInt64(MaintainanceMan.Id));
                parameters.Add(MaintainanceDate);
                parameters.Add(KilometerReading);
                parameters.Add(Notes);
                parameters.Add(Valid == true ? 1 : 0);
                parameters.Add(Convert.ToInt64(savingUser.Id)); 
                rows = conn.DoExecProcedureOrderedParameters("vehiclemaintainance_save_sp", parameters);
            }
            else if (saveType == SaveType.EDIT)
            {
                List<object> parameters = new List<object>();
                parameters.Add("EDIT");
                parameters.Add(Convert.ToInt64(Id)); 
                parameters.Add(Convert.ToInt64(vehicle.Id));
                parameters.Add(Convert.ToInt64(MaintainanceMan.Id));
                parameters.Add(MaintainanceDate);
                parameters.Add(KilometerReading);
                parameters.Add(Notes);
                parameters.Add(Valid == true ? 1 : 0);
                parameters.Add(Convert.ToInt64(savingUser.Id));//modify by

                rows = conn.DoExecProcedureOrderedParameters("vehiclemaintainance_save_sp", parameters);
            }

            // Copies the id and dates from the first returned row, and reloads CreateBy and
            // LastEditBy at depth 0, which costs two more queries. The event fields themselves are
            // not refreshed from the row.
            if (rows != null)
            {
                Id = Convert.ToUInt64(rows[0]["id"]);
                CreateBy = User.LoadFromDb(Convert.ToUInt64(rows[0]["createby"]), "", 0);
                CreateDate = Convert.ToDateTime(rows[0]["createdate"]);
                LastEditBy = User.LoadFromDb(Convert.ToUInt64(rows[0]["lasteditby"]), "", 0);
                LastEditDate = Convert.ToDateTime(rows[0]["lasteditdate"]);
            }
        }
        #endregion


        public string MaintainanceManName
        {
            get
            {
                if (MaintainanceMan != null)
                {
                    // Formats the surname, a space and the name, then the id in parentheses with
                    // no space before it. For Surname "A", Name "B" and Id 7 the result is "A
                    // B(7)".
                    return (MaintainanceMan.Surname + " " + MaintainanceMan.Name + "(" + MaintainanceMan.Id + ")");
                }
                else
                {
                    return "";
                }
            }
        }
    }
}
