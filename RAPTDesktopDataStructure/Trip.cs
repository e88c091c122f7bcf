/*
 * Represents a planned vehicle trip with its approval, completion and validation state, plus trip
 * points and a path log, and loads or saves it through stored procedures. LoadFromDb reads the
 * trip row and resolves the referenced vehicle and users. It then makes two more procedure calls
 * to collect trip point and path log ids, and loads each one by id. Save sends the scalar fields
 * by position and copies the returned id and audit data back onto the object. The read-only
 * properties build display strings from the loaded references, and Contains searches those strings
 * for a filter value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SqlDbConnection;

namespace RAPTDesktopDataStructure
{
    public class Trip:Item
    {
        public Vehicle TripVehicle { get; set; }
        public User Driver { get; set; }
        public String Purpose { get; set; }
        public int ApproximateDistance { get; set; }
        public Boolean Approved { get; set; }
        public User ApprovedBy { get; set; }
        public DateTime ApprovedDateTime { get; set; }
        public DateTime PlannedDateTimeBegin { get; set; }
        public DateTime PlannedDateTimeEnd { get; set; }
        public Boolean Finished { get; set; }
        public DateTime FinishedDateTime { get; set; }
        public int FinalKilometerReading { get; set; }
        public Boolean Validated { get; set; }
        public DateTime ValidateDateTime { get; set; }
        public User ValidateBy { get; set; }
        public List<TripPoint> TripPoints { get; set; }
        public List<PathLogPoint> PathLog { get; set; }

        /// <summary>
        /// Both lists start empty rather than null, so callers can add to them without a check.
        /// </summary>
        public Trip()
        {
            PathLog = new List<PathLogPoint>();
            TripPoints = new List<TripPoint>();
        }
        public Trip(ulong Id, Vehicle TripVehicle, User Driver, String Purpose, int ApproximateDistance, Boolean Approved,
            User ApprovedBy, DateTime ApprovedDateTime, DateTime PlannedDateTimeBegin, DateTime PlannedDateTimeEnd,
            Boolean Finished, DateTime FinishedDateTime, int FinalKilometerReading, Boolean Validated, DateTime ValidateDateTime,
            User ValidateBy, List<TripPoint> TripPoints, List<PathLogPoint> PathLog, User CreateBy, DateTime CreateDate, User LastEditBy, DateTime LastEditDate, Boolean Valid)
            : base(Id, CreateBy, CreateDate, LastEditBy, LastEditDate, Valid)
        {
            
            this.TripVehicle = TripVehicle;
            this.Driver = Driver;
            this.Purpose = Purpose;
            this.ApproximateDistance = ApproximateDistance;
            this.Approved = Approved;
            this.ApprovedBy = ApprovedBy;
            this.ApprovedDateTime = ApprovedDateTime;
            this.PlannedDateTimeBegin = PlannedDateTimeBegin;
            this.PlannedDateTimeEnd = PlannedDateTimeEnd;
            this.Finished = Finished;
            this.FinishedDateTime = FinishedDateTime;
            this.FinalKilometerReading = FinalKilometerReading;
            this.Validated = Validated;
            this.ValidateBy = ValidateBy;
            this.ValidateDateTime = ValidateDateTime;                        
            this.TripPoints = TripPoints;
            this.PathLog = PathLog;
            // Null lists are replaced with empty ones, so after construction both lists are
            // non-null. LoadFromDb relies on this when it passes null and fills the lists
            // afterwards.
            if (PathLog == null)
            {
                this.PathLog = new List<PathLogPoint>();
            }
            if (TripPoints == null)
            {
                this.TripPoints = new List<TripPoint>();
            }
        }
        /// <summary>
        /// Reads only the first row of the trip query and throws when there is none. The vehicle
        /// and the driver are always loaded, with depth 0. The creator and last editor are loaded
        /// only when TreeDepth is greater than 0.
        /// </summary>
        public static Trip LoadFromDb(ulong id, String ConnectionString, int TreeDepth)
        {
            DbConnection DB = DbConnection.GetInstance(ConnectionString);
            List<Dictionary<String, Object>> Results;
            Results=DB.DoCommandDict("EXEC trip_sel_sp @trantype = 'ONE'," +
					"	@id = " + id.ToString()
                    );
            if (Results.Count == 0)
            {
                throw new Exception("No record found");
            }
            User ApprovedBy, ValidateBy;
            // The approver and the validator are loaded whenever their column is not NULL, with
            // TreeDepth - 1. This holds even when TreeDepth is 0, in which case they get -1.
            if (Results[0]["approvedbyid"] != DBNull.Value)
            {
                ApprovedBy = User.LoadFromDb(Convert.ToUInt64(Results[0]["approvedbyid"]), "", TreeDepth - 1);
            }
            else ApprovedBy = null;
            if (Results[0]["validatedbyid"] != DBNull.Value)
            {
                ValidateBy=User.LoadFromDb(Convert.ToUInt64(Results[0]["validatedbyid"]), "", TreeDepth - 1);
            }
            else ValidateBy = null;
            // Both lists are passed as null and replaced further down by the results of two
            // separate queries.
            Trip ret= new Trip(Convert.ToUInt64(Results[0]["id"]),
                Vehicle.LoadFromDb(Convert.ToUInt64(Results[0]["vehicleid"]), "", 0),
                User.LoadFromDb(Convert.ToUInt64(Results[0]["userid"]), "", 0),                
                Results[0]["purpose"].ToString(),
                Convert.ToInt32(Results[0]["approximatedistance"]),
                Convert.ToBoolean(Results[0]["approved"]),
                ApprovedBy,
                Convert.ToDateTime(Results[0]["approveddatetime"]),
                Convert.ToDateTime(Results[0]["planneddatetimebegin"]),
                Convert.ToDateTime(Results[0]["planneddatetimeend"]),
                Convert.ToBoolean(Results[0]["finished"]),
                Convert.ToDateTime(Results[0]["finishdatetime"]),
                Convert.ToInt32(Results[0]["finalkilometerreading"]),
                Convert.ToBoolean(Results[0]["validated"]),
                Convert.ToDateTime(Results[0]["validatedatetime"]),
                ValidateBy,
                null,
                null,
                TreeDepth>0?User.LoadFromDb(Convert.ToUInt64(Results[0]["createby"]),"",TreeDepth-1):null,
                Convert.ToDateTime(Results[0]["createdate"]),
                TreeDepth > 0 ? User.LoadFromDb(Convert.ToUInt64(Results[0]["lasteditby"]), "", TreeDepth - 1) : null,
                Convert.ToDateTime(Results[0]["lasteditdate"]),
                Convert.ToBoolean(Results[0]["valid"]));

            List<TripPoint> TPPoints = new List<TripPoint>();

            // The parameters are matched by position with trantype, id and trip id.
            String[] TPPointsParams = {"ALL_ID_FORTRIP","0",id.ToString()};

            // Results is reused here because the trip row has already been consumed. Each row
            // supplies only an id; the full point is then loaded with its own query at depth 1, so
            // N points cost N extra queries. The list keeps the order of the returned rows, which
            // StartPoint and EndPoint depend on.
            Results=DB.DoExecProcedureDict("trippoints_sel_sp", TPPointsParams);
            foreach (Dictionary<String, Object> row in Results)
            { 
                TPPoints.Add(TripPoint.LoadFromDb(UInt64.Parse(row["id"].ToString()), "", 1));
            }

            ret.TripPoints = TPPoints;

            List<PathLogPoint> PLPoints = new List<PathLogPoint>();

            // Uses the same positional layout as the trip point query: trantype, id, trip id.
            String[] PLPointsParams = { "ALL_ID_FORTRIP", "0", id.ToString() };

            Results = DB.DoExecProcedureDict("pathlog_sel_sp", PLPointsParams);
            foreach (Dictionary<String, Object> row in Results)
            {
                PLPoints.Add(PathLogPoint.LoadFromDb(UInt64.Parse(row["id"].ToString()), "", 1));
            }

            ret.PathLog = PLPoints;

            return ret;
        }
        /// <summary>
        /// TripVehicle, Driver and savingUser must be non-null, because their Id is read
        /// unconditionally. The parameters are positional and must match the procedure's order. NEW
        /// sends id 0, and EDIT sends the current Id. Any other SaveType does nothing.
        /// </summary>
        public void Save(String ConnectionString, User savingUser, SaveType saveType)
        {
            DbConnection DB = DbConnection.GetInstance(ConnectionString);
            List<Dictionary<String, Object>> Results = null ;
            if (saveType == SaveType.NEW)
            {
                List<Object> parameters = new List<object>();
                parameters.Add("NEW");
                parameters.Add(0);
                parameters.Add(Convert.ToInt64(TripVehicle.Id));
                parameters.Add(Convert.ToInt64(Driver.Id));
                parameters.Add(Purpose);
                parameters.Add(ApproximateDistance);
                parameters.Add(Approved ? 1 : 0);
                // A missing approver is sent as a database NULL instead of an id.
                parameters.Add(ApprovedBy != null? (Object)Convert.ToInt64(ApprovedBy.Id) : DBNull.Value);
                // DateTime.MinValue marks a date as unset and is sent as an empty string. The
                // planned begin and end dates have no such check and are always sent as dates.
                parameters.Add(ApprovedDateTime == DateTime.MinValue ? "" : (Object)ApprovedDateTime);
                parameters.Add(PlannedDateTimeBegin);
                parameters.Add(PlannedDateTimeEnd);
                parameters.Add(Finished?1:0);
                parameters.Add(FinishedDateTime == DateTime.MinValue ? "" : (Object)FinishedDateTime);
                parameters.Add(FinalKilometerReading);
                parameters.Add(Validated ? 1 : 0);
                parameters.Add(ValidateDateTime == DateTime.MinValue ? "" : (Object)ValidateDateTime);
                // A missing validator is sent as a database NULL.
                parameters.Add(ValidateBy != null ? (Object)Convert.ToInt64(ValidateBy.Id) : DBNull.Value);
                parameters.Add(Valid?1:0);
                parameters.Add(Convert.ToInt64(savingUser.Id));
                Results = DB.DoExecProcedureOrderedParameters("trip_save_sp", parameters);
            }
            if (saveType == SaveType.EDIT)
            {
                List<Object> parameters = new List<object>();
                parameters.Add("EDIT");
                parameters.Add(Convert.ToInt64(Id));
                parameters.Add(Convert.ToInt64(TripVehicle.Id));
                parameters.Add(Convert.ToInt64(Driver.Id));
                parameters.Add(Purpose);
                parameters.Add(ApproximateDistance);
                parameters.Add(Approved ? 1 : 0);
                parameters.Add(ApprovedBy == null ? DBNull.Value : (Object)Convert.ToInt64(ApprovedBy.Id));
                parameters.Add(ApprovedDateTime == DateTime.MinValue ? "" : (Object)ApprovedDateTime);
                parameters.Add(PlannedDateTimeBegin);
                parameters.Add(PlannedDateTimeEnd);
                parameters.Add(Finished ? 1 : 0);
                parameters.Add(FinishedDateTime == DateTime.MinValue ? "" : (Object)FinishedDateTime);
                parameters.Add(FinalKilometerReading);
                parameters.Add(Validated ? 1 : 0);
                parameters.Add(ValidateDateTime == DateTime.MinValue ? "" : (Object)ValidateDateTime);
                parameters.Add(ValidateBy == null ? DBNull.Value : (Object)Convert.ToInt64(ValidateBy.Id));
                parameters.Add(Valid ? 1 : 0);
                parameters.Add(Convert.ToInt64(savingUser.Id));
                Results = DB.DoExecProcedureOrderedParameters("trip_save_sp", parameters);
            }
            // The first returned row supplies the id (the new one for NEW) and the audit fields.
            // The users are loaded with depth 0.
            if (Results != null)
            {
                Id = Convert.ToUInt64(Results[0]["id"]);
                CreateBy = User.LoadFromDb(Convert.ToUInt64(Results[0]["createby"]), "", 0);
                CreateDate = Convert.ToDateTime(Results[0]["createdate"]);
                LastEditBy = User.LoadFromDb(Convert.ToUInt64(Results[0]["lasteditby"]), "", 0);
                LastEditDate = Convert.ToDateTime(Results[0]["lasteditdate"]);
            }
        }

        /// <summary>
        /// Returns the name of the first trip point's ThroughfarePoint, or "" when the list is null
        /// or empty. The point's ThroughfarePoint must be loaded.
        /// </summary>
        public String StartPoint
        {
            get
            {
                if (TripPoints != null)
                {
                    if (TripPoints.Count > 0)
                    {
                        return TripPoints[0].ThroughfarePoint.Name;
                    }
                    else
                    {
                        return "";
                    }
                }
                else
                {
                    return "";
                }
            }
        }
        /// <summary>
        /// Returns the name of the last trip point in list order, with the same empty-string
        /// fallbacks as StartPoint.
        /// </summary>
        public String EndPoint
        {
            get
            {
                if (TripPoints != null)
                {
                    if (TripPoints.Count > 0)
                    {
                        return TripPoints[TripPoints.Count-1].ThroughfarePoint.Name;
                    }
                    else
                    {
                        return "";
                    }
                }
                else
                {
                    return "";
                }
            }
        }

        public String DriverName
        {
            get
            {
                if (Driver != null)
                {
                    // Produces "Surname Name(Id)". For example, Surname "S", Name "N" and Id 7
                    // give "S N(7)".
                    return Driver.Surname + " " + Driver.Name + "(" + Driver.Id.ToString() + ")";
                }
                else return "";
            }
        }
        public String VehicleName
        {
            get
            {
                if (TripVehicle != null)
                {
                    // Joins mark, type and registration mark with single spaces.
                    return TripVehicle.Mark + " " + TripVehicle.Type + " " + TripVehicle.RegistrationMark;
                }
                else return "";
            }
        }

        /// <summary>
        /// Returns true on the first field that contains value, using case-sensitive
        /// String.Contains. An empty value always matches at the first check, because DriverName is
        /// never null. FinalKilometerReading is matched as text, so 12345 matches "234".
        /// </summary>
        public Boolean Contains(String value)
        {
            if (DriverName.Contains(value)) return true;
            if (EndPoint.Contains(value)) return true;
            if (FinalKilometerReading.ToString().Contains(value)) return true;
            if (Purpose.Contains(value)) return true;
            if (StartPoint.Contains(value)) return true;
            if (VehicleName.Contains(value)) return true;
            return false;
        }
    }
}
