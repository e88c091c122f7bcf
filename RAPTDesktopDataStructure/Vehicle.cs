/*
 * Describes a vehicle with its category, licence categories, odometer, technical control date,
 * insurance, year and maintenance records, on top of the Item audit fields. LoadFromDb reads the
 * vehicle row and loads its category. It then runs a second procedure call that lists maintenance
 * ids for the vehicle and loads each record one by one. Save sends the scalar fields and the
 * category id to the save procedure and copies the returned id and audit fields back; maintenance
 * records are not sent. The display properties and Contains turn fields into strings for lists and
 * text search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SqlDbConnection;

namespace RAPTDesktopDataStructure
{
    public class Vehicle : Item
    {
        string _Mark;           //vehicle mark
        string _Type;           //name of the vehicle
        VehicleCategory _Category;  //vehicle category
        string _RegistrationMark;   //vehicle registration vehicleMark;
        /// <summary>
        /// Stored in the database as one comma-separated string: LoadFromDb splits it and Save
        /// joins it again with ",".
        /// </summary>
        List<string> _DrivingLicenses;   //driving licenses valid for the vehicle
        int _KilometerReading;          //actual kilometer reading
        DateTime _LastTechnicalControlDate; //last time the vehicle went for technical control
        string _Insurance;          //insurance of the vehicle
        int _Year;                  //vehicle production year
        /// <summary>
        /// Null after the default constructor. LoadFromDb always fills it, possibly with an empty
        /// list.
        /// </summary>
        List<VehicleMaintainance> maintenances; //list of maintainances carried out for the vehicle

        public string Mark
        {
            get { return _Mark; }
            set { _Mark = value; }
        }

        public string Type
        {
            get { return _Type; }
            set { _Type = value; }
        }

        public VehicleCategory Category
        {
            get { return _Category; }
            set { _Category = value; }
        }

        public List<string> DrivingLicenses
        {
            get { return _DrivingLicenses; }
            set { _DrivingLicenses = value; }
        }

        public string RegistrationMark
        {
            get { return _RegistrationMark; }
            set { _RegistrationMark = value; }
        }

        public int KilometerReading
        {
            get { return _KilometerReading; }
            set { _KilometerReading = value; }
        }

        public DateTime LastTechnicalControlDate
        {
            get { return _LastTechnicalControlDate; }
            set { _LastTechnicalControlDate = value; }
        }

        public string Insurance
        {
            get { return _Insurance; }
            set { _Insurance = value; }
        }

        public int Year
        {
            get { return _Year; }
            set { _Year = value; }
        }

        public List<VehicleMaintainance> Maintainances
        {
            get { return maintenances; }
            set { maintenances = value; }
        }

        /// <summary>
        /// Only the licence list and the control date get values here. The strings, category and
        /// maintenance list stay null, yet Save and Contains dereference them.
        /// </summary>
        public Vehicle()
        {
            DrivingLicenses = new List<string>();
            LastTechnicalControlDate = DateTime.Today;
        }

        public Vehicle(ulong Id, string Mark, string Type, VehicleCategory Category, string RegistrationMark, List<string> DrivingLicenses,
            int KilometerReading, DateTime LastTechnicalControlDate, string Insurance, int Year, List<VehicleMaintainance> Maintainances,
            User CreateBy, DateTime CreateDate, User LastEditBy, DateTime LastEditDate, bool Valid)
        : base(Id, CreateBy, CreateDate, LastEditBy, LastEditDate, Valid)
        { 
            this.Mark = Mark;
            this.Type = Type;
            this.Category = Category;
            this.RegistrationMark = RegistrationMark;
            this.DrivingLicenses = DrivingLicenses;
            this.KilometerReading = KilometerReading;
            this.LastTechnicalControlDate = LastTechnicalControlDate;
            this.Insurance = Insurance;
            this.Year = Year;
            this.Maintainances = Maintainances;
        }

        /// <summary>
        /// Loads data from database given by connection string (is member of item)
        /// </summary>
        /// <param name="id">id of the loaded item</param>
        /// <param name="TreeDepth">if set to 0, it will load only this item, no sub entries, if set to different, it will load sub items to set depth</param>
        /// <returns></returns>
        public static Vehicle LoadFromDb(ulong id, string ConnectionString, int TreeDepth)
        {
            DbConnection db = DbConnection.GetInstance(ConnectionString);
            List<Dictionary<string, object>> rv = db.DoCommandDict("EXEC vehicle_sel_sp @trantype = 'ONE'," +
                "\t@id = " + id.ToString());
            if (rv.Count == 0)
                throw new Exception("No record found");
            // The category is loaded with depth 0 whatever TreeDepth is; only the audit users
            // honour TreeDepth. A licence string "B,C" becomes ["B", "C"], and an empty string
            // becomes a list holding one empty entry.
            Vehicle tp = new Vehicle(
                Convert.ToUInt64(rv[0]["id"]),
                rv[0]["mark"].ToString(),
                rv[0]["type"].ToString(),
                VehicleCategory.LoadFromDb(Convert.ToUInt64(rv[0]["vehiclecategoryid"]), "", 0),
                rv[0]["registrationmark"].ToString(),
                new List<string>(rv[0]["drivinglicencecategory"].ToString().Split(',')),
                Convert.ToInt32(rv[0]["kilometerreading"]),
                DateTime.Parse(rv[0]["lasttechnicalcontroldate"].ToString()),
                rv[0]["insurance"].ToString(),
                Convert.ToInt32(rv[0]["year"]),
                null,       //load maintenances later
                TreeDepth > 0 ? User.LoadFromDb(Convert.ToUInt64(rv[0]["createby"]), "", TreeDepth - 1) : null,
                Convert.ToDateTime(rv[0]["createdate"]),
                TreeDepth > 0 ? User.LoadFromDb(Convert.ToUInt64(rv[0]["lasteditby"]), "", TreeDepth - 1) : null,
                Convert.ToDateTime(rv[0]["lasteditdate"]),
                Convert.ToBoolean(rv[0]["valid"]) );
            //load list of maintenances
            List<VehicleMaintainance> maintainances = new List<VehicleMaintainance>();
            // Positional string arguments for the maintenance query.
            string[] parameters = { "ALLFORVEHICLE_ID", "0", Convert.ToUInt64(rv[0]["id"]).ToString() };
            // rv is reused for the maintenance rows. Each row's id is loaded separately with depth
            // 1, regardless of the TreeDepth given here, so a vehicle with three records makes
            // three more LoadFromDb calls.
            rv = db.DoExecProcedureDict("vehiclemaintainance_sel_sp", parameters);
            foreach (Dictionary<string, object> dictionary in rv)
{
                maintainances.Add(VehicleMaintainance.LoadFromDb(ulong.Parse(dictionary["id"].ToString()), "", 1));
            }
            // Assigned after construction because the constructor received null in its place.
            tp.Maintainances = maintainances;

            return tp;
        }
        
        /// <summary>
        /// Saves class to the database given by connection string and updates only current instance
        /// After use of this function you will ned to use LoadFromDB with same ID to reload all members
        /// </summary>
        /// <param name="ConnectionString"></param>
        /// <param name="savingUser"></param>
        /// <param name="saveType"></param>
        /// <returns></returns>
        public void Save(string ConnectionString, User savingUser, SaveType saveType)
        {
            // Category, DrivingLicenses and savingUser are dereferenced here and must be non-null.
            DbConnection db = DbConnection.GetInstance(ConnectionString);
            List<Dictionary<string, object>> rv = null;

            if (saveType == SaveType.NEW)
            {
                // Parameter order must match the procedure: trantype, id, mark, type, category id,
                // registration mark, licence string, kilometres, control date, insurance, year,
                // valid flag, saving user id. NEW sends id 0.
                List<object> parameters = new List<object>();
                parameters.Add("NEW");  //trantype
                parameters.Add(0);      //id
                parameters.Add(Mark);
                parameters.Add(Type);
                parameters.Add(Convert.ToInt64(Category.Id));
                parameters.Add(RegistrationMark);
                // ["B", "C"] is sent as "B,C", the same form LoadFromDb splits.
                parameters.Add(string.Join(",", DrivingLicenses));
                parameters.Add(KilometerReading);
                parameters.Add(LastTechnicalControlDate);
                parameters.Add(Insurance);
                parameters.Add(Year);
                parameters.Add(Valid ? 1 : 0);              //valid
                parameters.Add(Convert.ToInt64(savingUser.Id));   //savingUser ID
                rv = db.DoExecProcedureOrderedParameters("vehicle_save_sp", parameters);
            }
            else
            if (saveType == SaveType.EDIT)
            {
                // Uses the same order as NEW, but with the current Id.
                List<object> parameters = new List<object>();
                parameters.Add("EDIT"); //trantype
                parameters.Add(Convert.ToInt64(Id)); //id
                parameters.Add(Mark);
                parameters.Add(Type);
                parameters.Add(Convert.ToInt64(Category.Id));
                parameters.Add(RegistrationMark);
                parameters.Add(string.Join(",", DrivingLicenses));
                parameters.Add(KilometerReading);
                parameters.Add(LastTechnicalControlDate);
                parameters.Add(Insurance);
                parameters.Add(Year);
                parameters.Add(Valid ? 1 : 0);              //valid
                parameters.Add(Convert.ToInt64(savingUser.Id));   //savingUser ID
                rv = db.DoExecProcedureOrderedParameters("vehicle_save_sp", parameters);
            }

            //Update the entries
            if (rv != null)
            {
                // rv is null only when saveType matches neither enum value. Otherwise the first
                // returned row supplies the id, which a NEW vehicle needs before
                // VehicleMaintainance.Save can pass it, and the users load with depth 0.
                Id = Convert.ToUInt64(rv[0]["id"]);
                CreateBy = User.LoadFromDb(Convert.ToUInt64(rv[0]["createby"]), "", 0);
                CreateDate = Convert.ToDateTime(rv[0]["createdate"]);
                LastEditBy = User.LoadFromDb(Convert.ToUInt64(rv[0]["lasteditby"]), "", 0);
                LastEditDate = Convert.ToDateTime(rv[0]["lasteditdate"]);
            }
        }

        /// <summary>
        /// Joins with a comma and a space for display: ["B", "C"] gives "B, C", and an empty list
        /// gives an empty string. Splitting this form on commas would keep the leading spaces, so
        /// it is not the stored form.
        /// </summary>
        public string DrivingLicensesString {
            get {
                String dlic = "";
                for (int i = 0; i < DrivingLicenses.Count; i++) {
                    if (i > 0) {
                        dlic += ", ";
                    }
                    dlic += DrivingLicenses[i];
                }
                return dlic;
            }
        }

        /// <summary>
        /// Returns the category's Category code, or an empty string when no category is set.
        /// </summary>
        public string CategoryName {
            get
            {
                if (Category == null)
                {
                    return "";
                }
                else return Category.Category;
            }
        }

        /// <summary>
        /// Case-sensitive substring search over the category, licences, id, insurance, kilometres,
        /// control date, mark, registration mark, type and year, returning true at the first match.
        /// An empty value matches every vehicle. Numbers and the date use their default ToString,
        /// so "20" matches year 2015, and the date text depends on the current culture. Insurance,
        /// Mark, RegistrationMark and Type must be non-null, as LoadFromDb leaves them.
        /// </summary>
        public bool Contains(string value) {
            if (CategoryName.Contains(value))
            {
                return true;
            }
            if (DrivingLicensesString.Contains(value))
            {
                return true;
            }
            if (Id.ToString().Contains(value))
            {
                return true;
            }
            if (Insurance.Contains(value))
            {
                return true;
            }
            if (KilometerReading.ToString().Contains(value))
            {
                return true;
            }
            if (LastTechnicalControlDate.ToString().Contains(value))
            {
                return true;
            }
            if (Mark.Contains(value))
            {
                return true;
            }
            if (RegistrationMark.Contains(value))
            {
                return true;
            }
            if (Type.Contains(value))
            {
                return true;
            }
            if (Year.ToString().Contains(value))
            {
                return true;
            }

            return false;
        }
    }
}
