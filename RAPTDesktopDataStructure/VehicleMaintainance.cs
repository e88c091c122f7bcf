using System;
using System.Collections.Generic;
using System.Linq;
using SqlDbConnection;

/// <summary>
/// Vehicle maintainance - data structure for maintainance operations done on a vehicle
/// </summary>

namespace RAPTDesktopDataStructure
{
    /// <summary>
    /// One maintenance done on a vehicle. The vehicle id is passed to Save and is not held by the
    /// record.
    /// </summary>
    public class VehicleMaintainance : Item
    {
        User _MaintainanceMan;      //person executing maintainance
        DateTime _MaintainanceDate;  //date when maintainance was done
        string _Notes;                //text details about the maintainance
        int _KilometerReading;         //kilometer reading in the time of this maintainance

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

        public VehicleMaintainance()
        {
        }

        public VehicleMaintainance(ulong Id, User MaintainanceMan, DateTime MaintainanceDate, string Notes, int KilometerReading,
            User CreateBy, DateTime CreateDate, User LastEditBy, DateTime LastEditDate, bool Valid)
        : base(Id, CreateBy, CreateDate, LastEditBy, LastEditDate, Valid)
        { 
            this.MaintainanceMan = MaintainanceMan;
            this.MaintainanceDate = MaintainanceDate;
            this.Notes = Notes;
            this.KilometerReading = KilometerReading;
        }

        /// <summary>
        /// Loads data from database given by connection string (is member of item)
        /// </summary>
        /// <param name="id">id of the loaded item</param>
        /// <param name="TreeDepth">if set to 0, it will load only this item, no sub entries, if set to different, it will load sub items to set depth</param>
        /// <returns></returns>
        public static VehicleMaintainance LoadFromDb(ulong id, string ConnectionString, int TreeDepth)
        {
            DbConnection db = DbConnection.GetInstance(ConnectionString);
            List<Dictionary<string, object>> rv = db.DoCommandDict("EXEC vehiclemaintainance_sel_sp @trantype = 'ONE'," +
                "\t@id = " + id.ToString());
            if (rv.Count == 0)
                throw new Exception("No record found");
            VehicleMaintainance tp = new VehicleMaintainance(
                Convert.ToUInt64(rv[0]["id"]),
                TreeDepth > 0 ? User.LoadFromDb(Convert.ToUInt64(rv[0]["maintainancemanid"]), "", TreeDepth - 1) : null,
                DateTime.Parse(rv[0]["maintainancedate"].ToString()),
                rv[0]["notes"].ToString(),
                Convert.ToInt32(rv[0]["kilometerreading"]),
                TreeDepth > 0 ? User.LoadFromDb(Convert.ToUInt64(rv[0]["createby"]), "", TreeDepth - 1) : null,
                Convert.ToDateTime(rv[0]["createdate"]),
                TreeDepth > 0 ? User.LoadFromDb(Convert.ToUInt64(rv[0]["lasteditby"]), "", TreeDepth - 1) : null,
                Convert.ToDateTime(rv[0]["lasteditdate"]),
                Convert.ToBoolean(rv[0]["valid"]) );
            return tp;
        }
        
        /// <summary>
        /// Saves class to the database given by connection string and updates only current instance
        /// After use of this function you will ned to use LoadFromDB with same ID to reload all members
        /// </summary>
        /// <param name="ConnectionString"></param>
        /// <param name="savingUser"></param>
        /// <param name="saveType"></param>
        /// <param name="vehicle"></param>
        /// <returns></returns>
        public void Save(string ConnectionString, User savingUser, SaveType saveType, Vehicle vehicle)
        {
            DbConnection db = DbConnection.GetInstance(ConnectionString);
            List<Dictionary<string, object>> rv = null;

            if (saveType == SaveType.NEW)
            {
                List<object> parameters = new List<object>();
                parameters.Add("NEW"); //trantype
                parameters.Add(0); //id
                // vehicle and MaintainanceMan must not be null; their ids are sent in these
                // positions.
                parameters.Add(Convert.ToInt64(vehicle.Id));
                parameters.Add(Convert.ToInt64(MaintainanceMan.Id));
                parameters.Add(MaintainanceDate);
                // Kilometer reading comes before notes here, unlike the order of the constructor
                // arguments; the procedure expects this order.
                parameters.Add(KilometerReading);
                parameters.Add(Notes);
                parameters.Add(Valid ? 1 : 0);              //valid
                parameters.Add(Convert.ToInt64(savingUser.Id));   //savingUser ID
                rv = db.DoExecProcedureOrderedParameters("vehiclemaintainance_save_sp", parameters);
            }
            else
            if (saveType == SaveType.EDIT)
            {
                List<object> parameters = new List<object>();
                parameters.Add("EDIT"); //trantype
                parameters.Add(Convert.ToInt64(Id)); //id
                parameters.Add(Convert.ToInt64(vehicle.Id));
                parameters.Add(Convert.ToInt64(MaintainanceMan.Id));
                parameters.Add(MaintainanceDate);
                parameters.Add(KilometerReading);
                parameters.Add(Notes);
                parameters.Add(Valid ? 1 : 0);              //valid
                parameters.Add(Convert.ToInt64(savingUser.Id));   //savingUser ID
                rv = db.DoExecProcedureOrderedParameters("vehiclemaintainance_save_sp", parameters);
            }

            //Update the calss instance especially if it is NEW
            if (rv != null)
            {
                Id = Convert.ToUInt64(rv[0]["id"]);
                CreateBy = User.LoadFromDb(Convert.ToUInt64(rv[0]["createby"]), "", 0);
                CreateDate = Convert.ToDateTime(rv[0]["createdate"]);
                LastEditBy = User.LoadFromDb(Convert.ToUInt64(rv[0]["lasteditby"]), "", 0);
                LastEditDate = Convert.ToDateTime(rv[0]["lasteditdate"]);
            }
        }

        public string MaintainanceManName {
            get {
                if (MaintainanceMan != null)
                {
                    // Displays as surname, a space, name and then the id in brackets with no space
                    // before it, for example "Smith John(5)". Empty when no person is loaded.
                    return MaintainanceMan.Surname + " " + MaintainanceMan.Name + "(" + MaintainanceMan.Id + ")";
                }
                else
                {
                    return "";
                }
            }
        }
    }
}
