using System;
using System.Collections.Generic;
using System.Linq;
using SqlDbConnection;

/// <summary>
/// Vehicle category - categories define vehicle category
/// They control time in years to next technical control
/// </summary>

namespace RAPTDesktopDataStructure
{
    public class VehicleCategory : Item, IComparable
    {
        string _Category;       //Category name, t.j. A1, A2, B, C, C1, D, F
        string _Description;    //Category description
        int _TechnicalControlFirst;     // year to the first technical control
        int _TechnicalControlPeriod;    //period between technical controls in years

        public string Category
        {
            get { return _Category; }
            set { _Category = value; }
        }

        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }

        public int TechnicalControlFirst
        {
            get { return _TechnicalControlFirst; }
            set { _TechnicalControlFirst = value; }
        }

        public int TechnicalControlPeriod
        {
            get { return _TechnicalControlPeriod; }
            set { _TechnicalControlPeriod = value; }
        }

        public VehicleCategory()
        {
        }

        public VehicleCategory(ulong Id, string Category, string Description, int TechnicalControlFirst, int TechnicalControlPeriod, User CreateBy, DateTime CreateDate, User LastEditBy, DateTime LastEditDate, bool Valid)
        : base(Id, CreateBy, CreateDate, LastEditBy, LastEditDate, Valid)
        { 
            this.Category = Category;
            this.Description = Description;
            this.TechnicalControlFirst = TechnicalControlFirst;
            this.TechnicalControlPeriod = TechnicalControlPeriod;
        }

        /// <summary>
        /// Loads data from database given by connection string (is member of item)
        /// </summary>
        /// <param name="id">id of the loaded item</param>
        /// <param name="TreeDepth">if set to 0, it will load only this item, no sub entries, if set to different, it will load sub items to set depth</param>
        /// <returns></returns>
        public static VehicleCategory LoadFromDb(ulong id, string ConnectionString, int TreeDepth)
        {
            // The id is a ulong and is written into the command as digits, so only a number
            // reaches the procedure text.
            DbConnection db = DbConnection.GetInstance(ConnectionString);
            List<Dictionary<string, object>> rv = db.DoCommandDict("EXEC vehiclecategory_sel_sp @trantype = 'ONE'," +
                "\t@id = " + id.ToString());
            // An unknown id throws instead of returning null, so callers must handle the
            // exception.
            if (rv.Count == 0)
                throw new Exception("No record found");
            // The first row alone is used. Users are loaded only when TreeDepth is above 0, with
            // one less depth, so depth 0 leaves CreateBy and LastEditBy null.
            VehicleCategory tp = new VehicleCategory(
                Convert.ToUInt64(rv[0]["id"]),
                rv[0]["category"].ToString(),
                rv[0]["description"].ToString(),
                Convert.ToInt32(rv[0]["technicalcontrolfirst"]),
                Convert.ToInt32(rv[0]["technicalcontrolperiod"]),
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
        /// <returns></returns>
        public void Save(string ConnectionString, User savingUser, SaveType saveType)
        {
            DbConnection db = DbConnection.GetInstance(ConnectionString);
            List<Dictionary<string, object>> rv = null;

            // Parameters are passed by position, so their order must match the procedure's
            // argument list: trantype, id, fields, valid, saving user.
            if (saveType == SaveType.NEW)
            {
                List<object> parameters = new List<object>();
                parameters.Add("NEW"); //trantype
                // A new record is sent with id 0; the id comes back in the result row.
                parameters.Add(0); //id
                parameters.Add(Category);
                parameters.Add(Description);
                parameters.Add(TechnicalControlFirst);
                parameters.Add(TechnicalControlPeriod);
                parameters.Add(Valid ? 1 : 0);              //valid
                // savingUser must not be null. Its ulong id is converted to Int64, which throws
                // for ids above Int64.MaxValue.
                parameters.Add(Convert.ToInt64(savingUser.Id));   //savingUser ID
                rv = db.DoExecProcedureOrderedParameters("vehiclecategory_save_sp", parameters);
            }
            else
            if (saveType == SaveType.EDIT)
            {
                List<object> parameters = new List<object>();
                parameters.Add("EDIT"); //trantype
                parameters.Add(Convert.ToInt64(Id)); //id
                parameters.Add(Category);
                parameters.Add(Description);
                parameters.Add(TechnicalControlFirst);
                parameters.Add(TechnicalControlPeriod);
                parameters.Add(Valid ? 1 : 0);              //valid
                parameters.Add(Convert.ToInt64(savingUser.Id));   //savingUser ID
                rv = db.DoExecProcedureOrderedParameters("vehiclecategory_save_sp", parameters);
            }

            //Update the entries
            if (rv != null)
            {
                // Only the id and audit fields are refreshed from the saved row; the users are
                // loaded without sub entries. Other fields keep their in-memory values.
                Id = Convert.ToUInt64(rv[0]["id"]);
                CreateBy = User.LoadFromDb(Convert.ToUInt64(rv[0]["createby"]), "", 0);
                CreateDate = Convert.ToDateTime(rv[0]["createdate"]);
                LastEditBy = User.LoadFromDb(Convert.ToUInt64(rv[0]["lasteditby"]), "", 0);
                LastEditDate = Convert.ToDateTime(rv[0]["lasteditdate"]);
            }
        }

        /// <summary>
        /// Orders categories by name only. It throws when o is not a VehicleCategory or when
        /// Category is null.
        /// </summary>
        public int CompareTo(Object o)
        {
            return Category.CompareTo(((VehicleCategory)o).Category);
        }

    }
}
