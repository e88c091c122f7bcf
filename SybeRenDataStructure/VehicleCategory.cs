/*
 * Holds a vehicle category code with a description and two technical-control intervals, and loads
 * or saves it through vehiclecategory_sel_sp and vehiclecategory_save_sp. LoadFromDb builds an
 * object from the first row returned for one id. Save sends the fields by position and copies back
 * only the id and the two dates. CompareTo orders categories by their code text, which lets a list
 * of them be sorted.
 */
using SqlDbConnectionMobile;
using System;
using System.Collections.Generic;

namespace SybeRenDataStructure
{
    public class VehicleCategory : Item, IComparable
    {
        private string _Category; 
        private string _Description;
        private int _TechnicalControlFirst;
        private int _TechnicalControlPeriod;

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

        #region Construct and meta

        /// <summary>
        /// Leaves Category and Description null and both intervals at 0. CompareTo throws
        /// NullReferenceException on an object whose Category is null, so set Category before
        /// sorting.
        /// </summary>
        public VehicleCategory() : base()
        {

        }

        public VehicleCategory(ulong Id,
                string Category,
                string Description,
                int TechnicalControlFirst,
                int TechnicalControlPeriod,
                User CreateBy,
                DateTime CreateDate,
                User LastEditBy,
                DateTime LastEditDate,
            bool Valid)
                : base(Id, CreateBy, CreateDate, LastEditBy, LastEditDate, Valid)
        {
            this.Category = Category;
            this.Description = Description;
            this.TechnicalControlFirst = TechnicalControlFirst;
            this.TechnicalControlPeriod = TechnicalControlPeriod;
        }

        /// <summary>
        /// Loads from the database.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="ConnectionString">The connection string of the database.</param>
        /// <param name="TreeDepth">The tree depth.</param>
        /// <returns></returns>
        public static VehicleCategory LoadFromDb(ulong id, string ConnectionString, int TreeDepth)
        {
            DbConnection conn = DbConnection.GetInstance(ConnectionString);

            // Runs the select procedure in ONE mode with the id written into the command text. An
            // unknown id returns no rows and leads to the plain Exception below.
            List<Dictionary<string, object>> RecordList = conn.DoCommandDict(
                    "EXEC vehiclecategory_sel_sp "
                    + "@trantype = 'ONE',"
                    + "\t@id = " + id.ToString()
                    );

            if (RecordList.Count == 0)
            {
                throw new Exception("No record found");
            }

            // Base
            VehicleCategory res = new VehicleCategory(
                Convert.ToUInt64(RecordList[0]["id"]),
                RecordList[0]["category"].ToString(),
                RecordList[0]["description"].ToString(),
                Convert.ToInt32(RecordList[0]["technicalcontrolfirst"]),
                Convert.ToInt32(RecordList[0]["technicalcontrolperiod"]),
                null,
                Convert.ToDateTime(RecordList[0]["createdate"]),
                null,
                Convert.ToDateTime(RecordList[0]["lasteditdate"]),
                Convert.ToBoolean(RecordList[0]["valid"])
            );

            return res;
        }

        /// <summary>
        /// Saves this specified vehicle category to the database.
        /// </summary>
        /// <param name="savingUser">The saving user.</param>
        public void Save(string ConnectionString, User savingUser, SaveType saveType)
        {
            DbConnection conn = DbConnection.GetInstance(ConnectionString);
            List<Dictionary<string, object>> rows = null;

            // Only NEW and EDIT run the procedure; any other SaveType leaves rows null and changes
            // nothing. The values are positional, so adding or moving one shifts every later
            // parameter. NEW sends 0 as the id and EDIT sends this object's Id.
            if (saveType == SaveType.NEW)
            {
                List<object> parameters = new List<object>();
                parameters.Add("NEW");
                parameters.Add(0);
                parameters.Add(Category);
                parameters.Add(Description);
                parameters.Add(TechnicalControlFirst);
                parameters.Add(TechnicalControlPeriod);
                parameters.Add(Valid == true ? 1 : 0);
                // savingUser must not be null. Its id goes last as the user making the change.
                parameters.Add(Convert.ToInt64(savingUser.Id));

                rows = conn.DoExecProcedureOrderedParameters("vehiclecategory_save_sp", parameters);
            }
            else if (saveType == SaveType.EDIT)
            {
                List<object> parameters = new List<object>();
                parameters.Add("EDIT");
                parameters.Add(Convert.ToInt64(Id));
                parameters.Add(Category);
                parameters.Add(Description);
                parameters.Add(TechnicalControlFirst);
                parameters.Add(TechnicalControlPeriod);
                parameters.Add(Valid == true ? 1 : 0);
                parameters.Add(Convert.ToInt64(savingUser.Id));

                rows = conn.DoExecProcedureOrderedParameters("vehiclecategory_save_sp", parameters);
            }

            // Copies back only the id, which is new after NEW, and the dates set on the server.
            // The other fields keep the values just sent, and CreateBy and LastEditBy are not
            // updated. The procedure must return at least one row.
            if (rows != null)
            {
                Id = Convert.ToUInt64(rows[0]["id"]);
                CreateDate = Convert.ToDateTime(rows[0]["createdate"]);
                LastEditDate = Convert.ToDateTime(rows[0]["lasteditdate"]);
            }
        }

        /// <summary>
        /// Orders by Category using String.CompareTo, which is culture-sensitive; for codes "B" and
        /// "C", B sorts first. The cast throws InvalidCastException when o is any other type, and a
        /// null o throws NullReferenceException.
        /// </summary>
        public int CompareTo(object o)
        {
            return this.Category.CompareTo(((VehicleCategory)(o)).Category);
        }

        #endregion
    }
}
