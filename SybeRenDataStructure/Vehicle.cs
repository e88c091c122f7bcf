/*
 * Represents a vehicle record with its category, licence categories, kilometer reading, inspection
 * date and insurance, stored through stored procedures. LoadFromDb reads one row, loads the
 * category by id and splits the comma-separated licence column into a list. Save joins that list
 * back, sends all fields positionally, then copies the returned id and audit dates onto the
 * object. DrivingLicensesString, CategoryName and Contains provide display text and a substring
 * search over the fields.
 */
using System;
using System.Collections.Generic;
using SqlDbConnectionMobile;

namespace SybeRenDataStructure
{
    /// <summary>
    /// Extends Item for the id and audit fields. LoadFromDb passes null for Maintainances, so a
    /// loaded vehicle carries none.
    /// </summary>
    public class Vehicle : Item
    {
        private string mark;
        private string type;
        private VehicleCategory category;
        private string registrationMark;
        /// <summary>
        /// Licence categories as separate strings. The database holds them as one comma-separated
        /// text.
        /// </summary>
        private List<string> drivingLicenses;
        private int kilometerReading;
        private DateTime lastTechnicalControlDate;
        private string insurance;
        private int year;
        private List<VehicleMaintainance> maintainances;

        public string Mark
        {
            get { return mark; }
            set { mark = value; }
        }

        public string Type
        {
            get { return type; }
            set { type = value; }
        }

        public VehicleCategory Category
        {
            get { return category; }
            set { category = value; }
        }

        public string RegistrationMark
        {
            get { return registrationMark; }
            set { registrationMark = value; }
        }

        public List<string> DrivingLicenses
        {
            get { return drivingLicenses; }
            set { drivingLicenses = value; }
        }

        public int KilometerReading
        {
            get { return kilometerReading; }
            set { kilometerReading = value; }
        }

        public DateTime LastTechnicalControlDate
        {
            get { return lastTechnicalControlDate; }
            set { lastTechnicalControlDate = value; }
        }

        public string Insurance
        {
            get { return insurance; }
            set { insurance = value; }
        }

        public int Year
        {
            get { return year; }
            set { year = value; }
        }

        public List<VehicleMaintainance> Maintainances
        {
            get { return maintainances; }
            set { maintainances = value; }
        }

        /// <summary>
        /// Starts with an empty licence list and today's date as the last technical control.
        /// Maintainances stays null.
        /// </summary>
        public Vehicle()
            : base()
        {
            DrivingLicenses = new List<string>();
            LastTechnicalControlDate = DateTime.Today;
        }

        /// <summary>
        /// Stores references as given, so the licence and maintenance lists are shared with the
        /// caller.
        /// </summary>
        public Vehicle(ulong Id, string Mark, string Type, VehicleCategory Category, string RegistrationMark, List<string> DrivingLicenses, int KilometerReading, DateTime LastTechnicalControlDate, string Insurance, int Year, List<VehicleMaintainance> Maintainances, User CreateBy, DateTime CreateDate, User LastEditBy, DateTime LastEditDate, bool Valid)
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

        public static Vehicle LoadFromDb(ulong id, string ConnectionString, int TreeDepth)
        {
            DbConnection dbConnection = DbConnection.GetInstance(ConnectionString);
            // Appends the numeric id into the EXEC text and uses only the first row. An empty
            // result throws an Exception with "No record found".
            List<Dictionary<string, object>> rows = dbConnection.DoCommandDict(@"EXEC vehicle_sel_sp @trantype = 'ONE',	@id = " + id.ToString());
            if (rows.Count == 0)
            {
                throw new Exception("No record found");
            }

            ulong vehicleId = Convert.ToUInt64(rows[0]["id"]);
            string mark = rows[0]["mark"].ToString();
            string type = rows[0]["type"].ToString();
            VehicleCategory category = VehicleCategory.LoadFromDb(Convert.ToUInt64(rows[0]["vehiclecategoryid"]), "", 0);
            string registrationMark = rows[0]["registrationmark"].ToString();
            // A column of "B,C" becomes the list ["B", "C"]. Spaces are kept, so "B, C" would give
            // " C" as the second entry.
            string drivingLicencesString = rows[0]["drivinglicencecategory"].ToString();
            // The control date goes through ToString and then DateTime.Parse, and both steps use
            // the current culture. Maintainances, the creator and the last editor are passed as
            // null.
            Vehicle auxVehicle = new Vehicle(vehicleId, mark, type, category, registrationMark, new List<string>(drivingLicencesString.Split(',')), Convert.ToInt32(rows[0]["kilometerreading"]), DateTime.Parse(rows[0]["lasttechnicalcontroldate"].ToString()), rows[0]["insurance"].ToString(), Convert.ToInt32(rows[0]["year"]), null, null, Convert.ToDateTime(rows[0]["createdate"]), null, Convert.ToDateTime(rows[0]["lasteditdate"]), Convert.ToBoolean(rows[0]["valid"]));
            return auxVehicle;
        }

        /// <summary>
        /// Same positional scheme as Trip.Save, using vehicle_save_sp. NEW sends id 0, EDIT sends
        /// Id, and any other SaveType sends nothing. Category and savingUser must be non-null,
        /// because their Ids are read directly.
        /// </summary>
        public void Save(string ConnectionString, User savingUser, SaveType saveType)
        {
            DbConnection dbConnection = DbConnection.GetInstance(ConnectionString);
            List<Dictionary<string, object>> rows = null;
            if (saveType == SaveType.NEW)
            {
                List<object> parameters = new List<object>();
                parameters.Add("NEW");
                parameters.Add(0);
                parameters.Add(Mark);
                parameters.Add(Type);
                parameters.Add(Convert.ToInt64(Category.Id));
                parameters.Add(RegistrationMark);
                // Licenses are joined with bare commas, as User keeps them, so the loader's
                // Split(',') gives them back unchanged.
                parameters.Add(string.Join(",", DrivingLicenses));
                parameters.Add(KilometerReading);
                parameters.Add(LastTechnicalControlDate);
                parameters.Add(Insurance);
                parameters.Add(Year);
                parameters.Add(Valid ? 1 : 0);
                parameters.Add(Convert.ToInt64(savingUser.Id));
                rows = dbConnection.DoExecProcedureOrderedParameters("vehicle_save_sp", parameters);
            }
            else if (saveType == SaveType.EDIT)
            {
                List<object> parameters = new List<object>();
                parameters.Add("EDIT");
                parameters.Add(Convert.ToInt64(Id));
                parameters.Add(Mark);
                parameters.Add(Type);
                parameters.Add(Convert.ToInt64(Category.Id));
                parameters.Add(RegistrationMark);
                parameters.Add(string.Join(",", DrivingLicenses));
                parameters.Add(KilometerReading);
                parameters.Add(LastTechnicalControlDate);
                parameters.Add(Insurance);
                parameters.Add(Year);
                parameters.Add(Valid ? 1 : 0);
                parameters.Add(Convert.ToInt64(savingUser.Id));
                rows = dbConnection.DoExecProcedureOrderedParameters("vehicle_save_sp", parameters);
            }

            // Unlike Trip.Save, the returned create and last-edit dates are copied back as well,
            // so the object matches the stored row.
            if (rows != null)
            {
                Id = Convert.ToUInt64(rows[0]["id"]);
                CreateDate = Convert.ToDateTime(rows[0]["createdate"]);
                LastEditDate = Convert.ToDateTime(rows[0]["lasteditdate"]);
            }
        }

        /// <summary>
        /// Joins with a comma and a space for display, so ["B", "C"] gives "B, C". Save instead
        /// joins with bare commas.
        /// </summary>
        public string DrivingLicensesString
        {
            get
            {
                string output = "";
                for (int i = 0; i < DrivingLicenses.Count; i++)
                {
                    if (i > 0)
                        output += ", ";
                    output += DrivingLicenses[i];
                }
                return output;
            }
        }

        /// <summary>
        /// Returns an empty string when no category is set, otherwise the category's Category text.
        /// </summary>
        public string CategoryName
        {
            get
            {
                if (Category == null)
                    return "";
                else
                    return Category.Category;
            }
        }

        /// <summary>
        /// Stops at the first field that contains value as a case-sensitive ordinal substring.
        /// Numbers and the control date are compared as their default strings, so a year of 2015
        /// matches "01". A null value throws ArgumentNullException at the first check.
        /// </summary>
        public bool Contains(string value)
        {
            if (CategoryName.Contains(value))
                return true;
            if (DrivingLicensesString.Contains(value))
                return true;
            if (Id.ToString().Contains(value))
                return true;
            if (Insurance.Contains(value))
                return true;
            if (KilometerReading.ToString().Contains(value))
                return true;
            if (LastTechnicalControlDate.ToString().Contains(value))
                return true;
            if (Mark.Contains(value))
                return true;
            if (RegistrationMark.Contains(value))
                return true;
            if (Type.Contains(value))
                return true;
            if (Year.ToString().Contains(value))
                return true;
            return false;
        }
    }
}
