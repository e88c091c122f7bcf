/*
 * Represents a vehicle trip as a database record that is read and written through stored
 * procedures. LoadFromDb reads the trip row and loads its vehicle, driver, approving user and
 * validating user through their own LoadFromDb methods. It then reads the ids of the trip points
 * and path log points and loads each one with a separate call. Save sends every field in a fixed
 * positional order to one save procedure and stores the id it returns. The derived text properties
 * feed Contains, which searches for a substring across driver, route, reading, purpose and
 * vehicle.
 */
using System;
using System.Collections.Generic;
using SqlDbConnectionMobile;


namespace SybeRenDataStructure
{
    /// <summary>
    /// Extends Item, whose constructor receives the id, the creator, the last editor, their dates
    /// and the Valid flag. Trip adds the planning, approval, completion and validation state of a
    /// journey.
    /// </summary>
    public class Trip : Item
    {
        private Vehicle tripVehicle;
        private User driver;
        private string purpose;
        private int approximateDistance;
        private bool approved;
        private User approvedBy;
        private DateTime approvedDateTime;
        private DateTime plannedDateTimeBegin;
        private DateTime plannedDateTimeEnd;
        private bool finished;
        private DateTime finishedDateTime;
        private int finalKilometerReading;
        private bool validated;
        private DateTime validateDateTime;
        private User validateBy;

        /// <summary>
        /// Ordered route of the trip. StartPoint reads the first entry and EndPoint reads the last,
        /// so list order is route order.
        /// </summary>
        private List<TripPoint> tripPoints;
        /// <summary>
        /// Path log points of the trip. Both constructors leave both lists non-null, but the public
        /// setters can still assign null.
        /// </summary>
        private List<PathLogPoint> pathLog;

        public Vehicle TripVehicle
        {
            get { return tripVehicle; }
            set { tripVehicle = value; }
        }

        public User Driver
        {
            get { return driver; }
            set { driver = value; }
        }

        public string Purpose
        {
            get { return purpose; }
            set { purpose = value; }
        }

        public int ApproximateDistance
        {
            get { return approximateDistance; }
            set { approximateDistance = value; }
        }

        public bool Approved
        {
            get { return approved; }
            set { approved = value; }
        }

        public User ApprovedBy
        {
            get { return approvedBy; }
            set { approvedBy = value; }
        }

        public DateTime ApprovedDateTime
        {
            get { return approvedDateTime; }
            set { approvedDateTime = value; }
        }

        public DateTime PlannedDateTimeBegin
        {
            get { return plannedDateTimeBegin; }
            set { plannedDateTimeBegin = value; }
        }

        public DateTime PlannedDateTimeEnd
        {
            get { return plannedDateTimeEnd; }
            set { plannedDateTimeEnd = value; }
        }

        public bool Finished
        {
            get { return finished; }
            set { finished = value; }
        }

        public DateTime FinishedDateTime
        {
            get { return finishedDateTime; }
            set { finishedDateTime = value; }
        }

        public int FinalKilometerReading
        {
            get { return finalKilometerReading; }
            set { finalKilometerReading = value; }
        }

        public bool Validated
        {
            get { return validated; }
            set { validated = value; }
        }

        public DateTime ValidateDateTime
        {
            get { return validateDateTime; }
            set { validateDateTime = value; }
        }

        public User ValidateBy
        {
            get { return validateBy; }
            set { validateBy = value; }
        }

        public List<TripPoint> TripPoints
        {
            get { return tripPoints; }
            set { tripPoints = value; }
        }

        public List<PathLogPoint> PathLog
        {
            get { return pathLog; }
            set { pathLog = value; }
        }

        /// <summary>
        /// Every scalar field stays at its default. The DateTime fields stay at DateTime.MinValue,
        /// which Save sends as an empty string for the approved, finished and validated times.
        /// </summary>
        public Trip()
        {
            PathLog = new List<PathLogPoint>();
            TripPoints = new List<TripPoint>();
        }

        /// <summary>
        /// Stores the given references as they are, so the two lists are shared with the caller.
        /// The id and audit fields go to the base constructor.
        /// </summary>
        public Trip(ulong Id, Vehicle TripVehicle, User Driver, string Purpose, int ApproximateDistance, bool Approved, User ApprovedBy, DateTime ApprovedDateTime, DateTime PlannedDateTimeBegin, DateTime PlannedDateTimeEnd, bool Finished, DateTime FinishedDateTime, int FinalKilometerReading, bool Validated, DateTime ValidateDateTime, User ValidateBy, List<TripPoint> TripPoints, List<PathLogPoint> PathLog, User CreateBy, DateTime CreateDate, User LastEditBy, DateTime LastEditDate, bool Valid)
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

            // Null lists are replaced with empty ones, so a trip built from null arguments still
            // has lists that can be added to.
            if (this.PathLog == null)
                this.PathLog = new List<PathLogPoint>();
            if (this.TripPoints == null)
                this.TripPoints = new List<TripPoint>();
        }

        /// <summary>
        /// Builds a full trip from the row with the given id and throws an Exception with "No
        /// record found" when the query returns nothing. Related objects are loaded eagerly by
        /// their own LoadFromDb calls.
        /// </summary>
        public static Trip LoadFromDb(ulong id, string ConnectionString, int TreeDepth)
        {
            DbConnection dbConnection = DbConnection.GetInstance(ConnectionString);

            // The id is a ulong, so its decimal text is appended straight into the EXEC statement.
            // Only the first returned row is used.
            List<Dictionary<string, object>> rows = dbConnection.DoCommandDict(@"EXEC trip_sel_sp @trantype = 'ONE',	@id = " + id.ToString());
            if (rows.Count == 0)
            {
                throw new Exception("No record found");
            }

            // A DBNull approver id gives a null ApprovedBy and no lookup. Save turns that null
            // back into DBNull.
            User approvedByObj;
            if (rows[0]["approvedbyid"] != System.DBNull.Value)
                approvedByObj = User.LoadFromDb(Convert.ToUInt64(rows[0]["approvedbyid"]), "", 0);
            else
                approvedByObj = null;

            // Same rule for the validating user.
            User validatedByObj;
            if (rows[0]["validatedbyid"] != System.DBNull.Value)
                validatedByObj = User.LoadFromDb(Convert.ToUInt64(rows[0]["validatedbyid"]), "", 0);
            else
                validatedByObj = null;


            // Arguments follow the constructor's positional order. Both list slots get null here
            // and are replaced just below. The creator and last editor slots get null, while their
            // dates still come from the row.
            Trip auxTrip = new Trip(Convert.ToUInt64(rows[0]["id"]), Vehicle.LoadFromDb(Convert.ToUInt64(rows[0]["vehicleid"]), "", 0), User.LoadFromDb(Convert.ToUInt64(rows[0]["userid"]), "", 0), rows[0]["purpose"].ToString(), Convert.ToInt32(rows[0]["approximatedistance"]), Convert.ToBoolean(rows[0]["approved"]), approvedByObj, Convert.ToDateTime(rows[0]["approveddatetime"]), Convert.ToDateTime(rows[0]["planneddatetimebegin"]), Convert.ToDateTime(rows[0]["planneddatetimeend"]), Convert.ToBoolean(rows[0]["finished"]), Convert.ToDateTime(rows[0]["finishdatetime"]), Convert.ToInt32(rows[0]["finalkilometerreading"]), Convert.ToBoolean(rows[0]["validated"]), Convert.ToDateTime(rows[0]["validatedatetime"]), validatedByObj, null, null, null, Convert.ToDateTime(rows[0]["createdate"]), null, Convert.ToDateTime(rows[0]["lasteditdate"]), Convert.ToBoolean(rows[0]["valid"]));

            //tripPonts
            auxTrip.TripPoints = new List<TripPoint>();
            // The values reach the procedure as parameters. The middle "0" fills the id slot,
            // which is unused in this mode, and the trip id selects the rows.
            string[] parameters2 = new string[] { "ALL_ID_FORTRIP", "0", id.ToString() };
            // Each returned row supplies only an id, and the trip point itself is fetched with one
            // more query. A trip with 5 points therefore costs 6 calls here.
            rows = dbConnection.DoExecProcedureDict("trippoints_sel_sp", parameters2);
            foreach (Dictionary<string, object> row in rows)
            {
                // Points are appended in the order the procedure returns them, which is the order
                // StartPoint and EndPoint read.
                auxTrip.TripPoints.Add(TripPoint.LoadFromDb(ulong.Parse(row["id"].ToString()), "", 0));
            }

            //pathLogPoints
            auxTrip.PathLog = new List<PathLogPoint>();
            string[] parameters3 = new string[] { "ALL_ID_FORTRIP", "0", id.ToString() };
            // Path log points are gathered the same way, with one LoadFromDb call per returned id.
            rows = dbConnection.DoExecProcedureDict("pathlog_sel_sp", parameters3);
            foreach (Dictionary<string, object> row in rows)
            {
                auxTrip.PathLog.Add(PathLogPoint.LoadFromDb(ulong.Parse(row["id"].ToString()), "", 0));
            }

            return auxTrip;
        }

        /// <summary>
        /// Writes the trip through trip_save_sp with positional parameters, so the order of the Add
        /// calls must match the procedure's parameter list. NEW sends 0 as the id and EDIT sends
        /// the current Id. Any other SaveType sends nothing and leaves Id unchanged. TripVehicle,
        /// Driver and savingUser must be set, because their Ids are read directly.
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
                parameters.Add(Convert.ToInt64(TripVehicle.Id));
                parameters.Add(Convert.ToInt64(Driver.Id));
                parameters.Add(Purpose);
                parameters.Add(ApproximateDistance);
                // Booleans are sent as 1 or 0.
                parameters.Add(Approved ? 1 : 0);
                // An absent approver is sent as DBNull. A DateTime.MinValue approval time is sent
                // as an empty string rather than a date, and the same applies to the finished and
                // validated times below.
                parameters.Add(ApprovedBy == null ? DBNull.Value : (object)Convert.ToInt64(ApprovedBy.Id));
                parameters.Add(ApprovedDateTime == DateTime.MinValue ? "" : (object)ApprovedDateTime);
                parameters.Add(PlannedDateTimeBegin);
                parameters.Add(PlannedDateTimeEnd);
                parameters.Add(Finished ? 1 : 0);
                parameters.Add(FinishedDateTime == DateTime.MinValue ? "" : (object)FinishedDateTime);
                parameters.Add(FinalKilometerReading);
                parameters.Add(Validated ? 1 : 0);
                parameters.Add(ValidateDateTime == DateTime.MinValue ? "" : (object)ValidateDateTime);
                parameters.Add(ValidateBy == null ? DBNull.Value : (object)Convert.ToInt64(ValidateBy.Id));
                parameters.Add(Valid ? 1 : 0);
                parameters.Add(Convert.ToInt64(savingUser.Id));
                rows = dbConnection.DoExecProcedureOrderedParameters("trip_save_sp", parameters);

            }
            else if (saveType == SaveType.EDIT)
            {
                // Identical to the NEW list except for the mode text and the real Id in the second
                // slot.
                List<object> parameters = new List<object>();
                parameters.Add("EDIT");
                parameters.Add(Convert.ToInt64(Id));
                parameters.Add(Convert.ToInt64(TripVehicle.Id));
                parameters.Add(Convert.ToInt64(Driver.Id));
                parameters.Add(Purpose);
                parameters.Add(ApproximateDistance);
                parameters.Add(Approved ? 1 : 0);
                parameters.Add(ApprovedBy == null ? DBNull.Value : (object)Convert.ToInt64(ApprovedBy.Id));
                parameters.Add(ApprovedDateTime == DateTime.MinValue ? "" : (object)ApprovedDateTime);
                parameters.Add(PlannedDateTimeBegin);
                parameters.Add(PlannedDateTimeEnd);
                parameters.Add(Finished ? 1 : 0);
                parameters.Add(FinishedDateTime == DateTime.MinValue ? "" : (object)FinishedDateTime);
                parameters.Add(FinalKilometerReading);
                parameters.Add(Validated ? 1 : 0);
                parameters.Add(ValidateDateTime == DateTime.MinValue ? "" : (object)ValidateDateTime);
                parameters.Add(ValidateBy == null ? DBNull.Value : (object)Convert.ToInt64(ValidateBy.Id));
                parameters.Add(Valid ? 1 : 0);
                parameters.Add(Convert.ToInt64(savingUser.Id));
                rows = dbConnection.DoExecProcedureOrderedParameters("trip_save_sp", parameters);
            }

            // The first returned row carries the stored id, and this is how a NEW trip gets its
            // key. CreateDate and LastEditDate are not refreshed here.
            if (rows != null)
            {
                Id = Convert.ToUInt64(rows[0]["id"]);
            }
        }

        /// <summary>
        /// Gives the name of the first trip point's ThroughfarePoint. Returns an empty string when
        /// the list is null or empty. With points A, B and C it gives A's name.
        /// </summary>
        public string StartPoint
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
                        return "";
                }
                else
                    return "";
            }
        }

        /// <summary>
        /// Gives the name of the last trip point's ThroughfarePoint, with the same empty-string
        /// cases as StartPoint. With a single point it equals StartPoint.
        /// </summary>
        public string EndPoint
        {
            get
            {
                if (TripPoints != null)
                {
                    if (TripPoints.Count > 0)
                    {
                        return TripPoints[TripPoints.Count - 1].ThroughfarePoint.Name;
                    }
                    else
                        return "";
                }
                else
                    return "";
            }
        }

        /// <summary>
        /// Joins surname, a space, name and the id in parentheses, with no space before the
        /// parenthesis. For example, surname S, name N and id 42 give "S N(42)".
        /// </summary>
        public string DriverName
        {
            get
            {
                if (Driver != null)
                    return Driver.Surname + " " + Driver.Name + "(" + Driver.Id + ")";
                else
                    return "";
            }
        }

        /// <summary>
        /// Joins mark, type and registration mark with single spaces. Returns an empty string when
        /// no vehicle is set.
        /// </summary>
        public string VehicleName
        {
            get
            {
                if (TripVehicle != null)
                    return TripVehicle.Mark + " " + TripVehicle.Type + " " + TripVehicle.RegistrationMark;
                else
                    return "";
            }
        }

        /// <summary>
        /// Case-sensitive ordinal substring search that returns at the first matching field. It
        /// checks driver, end point, final kilometer reading, purpose, start point and vehicle, in
        /// that order. A reading of 12345 matches "234". A null value throws ArgumentNullException
        /// at the first check.
        /// </summary>
        public bool Contains(string value)
        {
            if (DriverName.Contains(value))
                return true;
            if (EndPoint.Contains(value))
                return true;
            if (FinalKilometerReading.ToString().Contains(value))
                return true;
            if (Purpose.Contains(value))
                return true;
            if (StartPoint.Contains(value))
                return true;
            if (VehicleName.Contains(value))
                return true;

            return false;
        }
    }
}
