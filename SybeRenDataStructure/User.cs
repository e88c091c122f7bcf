/*
 * Represents a person account with address, contact details, role flags, password, photo and
 * driving-licence categories, and moves it to and from the database through stored procedures.
 * LoadFromDb runs users_sel_sp for one id and builds a User from the first returned row. Save
 * sends the fields in a fixed order to users_save_sp, then overwrites this object with the row the
 * procedure returns. Licence categories are a list in memory and one comma-joined string in the
 * database, so each direction splits or joins on a comma. Two helpers turn the picture into JPEG
 * bytes and back, and Contains searches most text and number fields for a substring.
 */
using System;
using System.IO;
using System.Drawing;
using SqlDbConnectionMobile;
using System.Collections.Generic;

namespace SybeRenDataStructure
{
    public class User : Item
    {
        private string _Login;
        private string _Surname;
        private string _Name;
        private string _Title;
        private string _Street;
        private int _HouseNo;
        private string _City;
        private string _Email;
        private int _PostCode;
        private string _PhoneNo;
        private string _BirthNo;
        private bool _Driver;
        private bool _Administrator;
        private bool _Dispatcher;
        private string _Password;
        private Image _Picture;
        /// <summary>
        /// Each entry is one category code. Save joins the list with commas and the loaders split
        /// on commas, so a code must not itself contain a comma or it comes back as two entries.
        /// </summary>
        private List<string> _DrivingLicense;

        public string Login
        {
            get
            {
                return _Login;
            }
            set
            {
                _Login = value;
            }
        }
        public string Surname
        {
            get
            {
                return _Surname;
            }
            set
            {
                _Surname = value;
            }
        }
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }
        public string Title
        {
            get
            {
                return _Title;
            }
            set
            {
                _Title = value;
            }
        }
        public string Street
        {
            get
            {
                return _Street;
            }
            set
            {
                _Street = value;
            }
        }
        public int HouseNo
        {
            get
            {
                return _HouseNo;
            }
            set
            {
                _HouseNo = value;
            }
        }
        public string City
        {
            get
            {
                return _City;
            }
            set
            {
                _City = value;
            }
        }
        public string Email
        {
            get
            {
                return _Email;
            }
            set
            {
                _Email = value;
            }
        }
        public int PostCode
        {
            get
            {
                return _PostCode;
            }
            set
            {
                _PostCode = value;
            }
        }

        public string PhoneNo
        {
            get
            {
                return _PhoneNo;
            }
            set
            {
                _PhoneNo = value;
            }
        }

        public string BirthNo
        {
            get
            {
                return _BirthNo;
            }
            set
            {
                _BirthNo = value;
            }
        }

        public bool Driver
        {
            get
            {
                return _Driver;
            }
            set
            {
                _Driver = value;
            }
        }

        public bool Administrator
        {
            get
            {
                return _Administrator;
            }
            set
            {
                _Administrator = value;
            }
        }

        public bool Dispatcher
        {
            get
            {
                return _Dispatcher;
            }
            set
            {
                _Dispatcher = value;
            }
        }

        public string Password
        {
            get
            {
                return _Password;
            }
            set
            {
                _Password = value;
            }
        }

        public Image Picture
        {
            get
            {
                return _Picture;
            }
            set
            {
                _Picture = value;
            }
        }

        public List<string> DrivingLicense
        {
            get
            {
                return _DrivingLicense;
            }
            set
            {
                _DrivingLicense = value;
            }
        }

        #region Construct and meta

        /// <summary>
        /// Every text field starts as an empty string and the licence list starts empty, so
        /// Contains, Save and DrivingLicensesString work on a fresh object without meeting null.
        /// Picture stays null, which Save sends as an empty byte array.
        /// </summary>
        public User()
            : base()
        {
            DrivingLicense = new List<string>();

            Surname = "";
            Login = "";
            Title = "";
            Name = "";
            Street = "";
            HouseNo = 0;
            City = "";
            Email = "";
            PostCode = 0;
            PhoneNo = "";
            BirthNo = "";
            Driver = false;
            Administrator = false;
            Dispatcher = false;
            Password = "";
            Picture = null;
        }

        /// <summary>
        /// Initializes a new instance of the User class.
        /// </summary>
        public User(
            ulong Id,
            string Login,
            string Surname,
            string Name,
            string Title,
            string Street,
            int HouseNo,
            string City,
            string Email,
            int PostCode,
            string PhoneNo,
            string BirthNo,
            bool Driver,
            bool Administrator,
            bool Dispatcher,
            string Password,
            Image Picture,
            List<string> DrivingLicence,
            User CreateBy,
            DateTime CreateDate,
            User LastEditBy,
            DateTime LastEditDate,
            bool Valid
            )
            : base(Id, CreateBy, CreateDate, LastEditBy, LastEditDate, Valid)
        {
            this.Surname = Surname;
            this.Login = Login;
            this.Title = Title;
            this.Name = Name;
            this.Street = Street;
            this.HouseNo = HouseNo;
            this.City = City;
            this.Email = Email;
            this.PostCode = PostCode;
            this.PhoneNo = PhoneNo;
            this.BirthNo = BirthNo;
            this.Driver = Driver;
            this.Administrator = Administrator;
            this.Dispatcher = Dispatcher;
            this.Password = Password;
            this.Picture = Picture;
            // Stores the caller's list instance, so later changes to that list show up here. The
            // list must not be null, because Save and DrivingLicensesString read its Count.
            DrivingLicense = DrivingLicence;
        }

        /// <summary>
        /// Loads from the database.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="ConnectionString">The connection string of the database.</param>
        /// <param name="TreeDepth">The tree depth.</param>
        /// <returns></returns>
        public static User LoadFromDb(ulong id, string ConnectionString, int TreeDepth)
        {
            DbConnection conn = DbConnection.GetInstance(ConnectionString);

            // Runs users_sel_sp in ONE_MOB mode with the id written into the command text. Only
            // the first returned row is used.
            List<Dictionary<string, object>> RecordList = conn.DoCommandDict(
                "EXEC users_sel_sp "
                + "@trantype = 'ONE_MOB',"
                + "\t@id = " + id.ToString()
                );

            // An unknown id yields an empty list and ends here with a plain Exception rather than
            // a null result, so callers must catch it.
            if (RecordList.Count == 0)
            {
                throw new Exception("No record found");
            }

            ulong rId = Convert.ToUInt64(RecordList[0]["id"]);
            string rLogin = RecordList[0]["login"].ToString();
            string rSurname = RecordList[0]["Surname"].ToString();
            string rName = RecordList[0]["Name"].ToString();
            string rTitle = RecordList[0]["Title"].ToString();
            string rStreet = RecordList[0]["Street"].ToString();
            int rHouseNo = Convert.ToInt32(RecordList[0]["HouseNo"]);
            string rCity = RecordList[0]["City"].ToString();
            string rEmail = RecordList[0]["Email"].ToString();
            int rPostCode = Convert.ToInt32(RecordList[0]["PostCode"]);
            string rPhoneNo = RecordList[0]["PhoneNo"].ToString();
            string rBirthNo = RecordList[0]["BirthNo"].ToString();
            bool rDriver = Convert.ToBoolean(RecordList[0]["Driver"]);
            bool rAdministrator = Convert.ToBoolean(RecordList[0]["Administrator"]);
            bool rDispatcher = Convert.ToBoolean(RecordList[0]["Dispatcher"]);
            string rPassword = RecordList[0]["Password"].ToString();
            // The categories arrive as one comma-joined string: "B,C" becomes ["B", "C"]. An empty
            // string becomes a list holding one empty entry, because String.Split always returns
            // at least one element.
            String split = RecordList[0]["DrivingLicenceCategories"].ToString();

            // The image, creator and editor are not read from the row, so Picture, CreateBy and
            // LastEditBy start null. Only the dates and the valid flag come from the row for the
            // base fields.
            User res = new User(
                rId ,
                rLogin,
                rSurname,
                rName,
                rTitle,
                rStreet,
                rHouseNo,
                rCity,
                rEmail,
                rPostCode,
                rPhoneNo,
                rBirthNo,
                rDriver,
                rAdministrator,
                rDispatcher,
                rPassword,
                null,
                new List<string>(split.Split(',')),
                null,
                Convert.ToDateTime(RecordList[0]["createdate"]),
                null,
                Convert.ToDateTime(RecordList[0]["lasteditdate"]),
                Convert.ToBoolean(RecordList[0]["valid"])                
            );
            return res;
        }

        /// <summary>
        /// Saves this specified User to the database.
        /// </summary>
        /// <param name="savingUser">The saving User.</param>
        /// <param name="saveType">Type of the save.</param>
        public void Save(string ConnectionString, User savingUser, SaveType saveType)
        {
            DbConnection conn = DbConnection.GetInstance(ConnectionString);
            List<Dictionary<string, object>> usr = null;

            // Joins the categories with bare commas for storage, so ["B", "C"] gives "B,C". A list
            // holding one empty entry gives "" again, so a load followed by a save keeps the
            // stored value unchanged.
            string drivingLicenseCategories = "";
            for(int i = 0; i < DrivingLicense.Count; ++i)
            {
                if (i != 0) drivingLicenseCategories += ",";
                drivingLicenseCategories += DrivingLicense[i];
            }

            // Only NEW and EDIT run the procedure. For any other SaveType, usr stays null and this
            // object is left as it was.
            if (saveType == SaveType.NEW )
            {
                // The values carry no names, only their position, so the order of these Add calls
                // must match the procedure's parameter order. The NEW and EDIT lists differ only
                // in the mode text and the id.
                List<object> parameters = new List<object>();
                parameters.Add("NEW_MOB");
                // A new record has no id yet, so 0 is sent and the real id comes back in the
                // returned row.
                parameters.Add(0);
                parameters.Add(Login);
                parameters.Add(Surname);
                parameters.Add(Name);
                parameters.Add(Title);
                parameters.Add(Street);
                parameters.Add(HouseNo);
                parameters.Add(City);
                parameters.Add(PostCode);
                parameters.Add(PhoneNo);
                parameters.Add(Email);
                parameters.Add(BirthNo);
                parameters.Add(drivingLicenseCategories);
                // Flags are sent as 1 or 0 rather than as bool.
                parameters.Add(Administrator == true ? 1 : 0);
                parameters.Add(Dispatcher == true ? 1 : 0);
                parameters.Add(Driver == true ? 1 : 0);
                parameters.Add(Password);
                // Sends the picture as JPEG bytes, or as an empty array when there is none.
                parameters.Add(GetImageBytes(Picture));
                parameters.Add(Valid == true ? 1 : 0);
                // savingUser is recorded as the one making the change and must not be null.
                // Converting its unsigned id to Int64 throws OverflowException for values above
                // Int64.MaxValue.
                parameters.Add(Convert.ToInt64(savingUser.Id)); 

                usr = conn.DoExecProcedureOrderedParameters("users_save_sp", parameters);
            }
            else if (saveType == SaveType.EDIT)
            {
                List<object> parameters = new List<object>();
                parameters.Add("EDIT_MOB");
                // An edit targets the existing record through this object's own Id.
                parameters.Add(Convert.ToInt64(Id)); 
                parameters.Add(Login);
                parameters.Add(Surname);
                parameters.Add(Name);
                parameters.Add(Title);
                parameters.Add(Street);
                parameters.Add(HouseNo);
                parameters.Add(City);
                parameters.Add(PostCode);
                parameters.Add(PhoneNo);
                parameters.Add(Email);
                parameters.Add(BirthNo);
                parameters.Add(drivingLicenseCategories);
                parameters.Add(Administrator == true ? 1 : 0);
                parameters.Add(Dispatcher == true ? 1 : 0);
                parameters.Add(Driver == true ? 1 : 0);
                parameters.Add(Password);
                parameters.Add(GetImageBytes(Picture));
                parameters.Add(Valid == true ? 1 : 0);
                parameters.Add(Convert.ToInt64(savingUser.Id));

                usr = conn.DoExecProcedureOrderedParameters("users_save_sp", parameters);
            }

            // Replaces this object's fields with what the database stored, including the new id
            // after NEW and the dates set on the server. Only the first row is read, so the
            // procedure must return at least one.
            if (usr != null)
            {
                Id = Convert.ToUInt64(usr[0]["id"]);
                Login = usr[0]["login"].ToString();
                Surname = usr[0]["Surname"].ToString();
                Title = usr[0]["Title"].ToString();
                Name = usr[0]["Name"].ToString();
                Street = usr[0]["Street"].ToString();
                HouseNo = Convert.ToInt32(usr[0]["HouseNo"]);
                City = usr[0]["City"].ToString();
                Email = usr[0]["Email"].ToString();
                PostCode = Convert.ToInt32(usr[0]["PostCode"]);
                PhoneNo = usr[0]["PhoneNo"].ToString();
                BirthNo = usr[0]["BirthNo"].ToString();
                Driver = Convert.ToBoolean(usr[0]["Driver"]);
                Administrator = Convert.ToBoolean(usr[0]["Administrator"]);
                Dispatcher = Convert.ToBoolean(usr[0]["Dispatcher"]);
                Password = usr[0]["Password"].ToString();
                String split = usr[0]["DrivingLicenceCategories"].ToString();
                // Uses the same comma split as LoadFromDb. Picture, CreateBy and LastEditBy are
                // not refreshed from the row and keep their current values.
                DrivingLicense = new List<string>(split.Split(','));
                Valid = Convert.ToBoolean(usr[0]["valid"]);
                CreateDate = Convert.ToDateTime(usr[0]["createdate"]);
                LastEditDate = Convert.ToDateTime(usr[0]["lasteditdate"]);
            }
        }

        /// <summary>
        /// Encodes the image as JPEG into a memory stream and copies the whole stream into an
        /// array. JPEG is lossy, so a picture that is saved and read back is not bit-for-bit the
        /// same.
        /// </summary>
        protected static byte[] GetImageBytes(Image image)
        {
            if (image != null)
            {
                System.IO.MemoryStream ms = new System.IO.MemoryStream();
                image.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                int length = System.Convert.ToInt32(ms.Length);
                byte[] b = new byte[length];
                BinaryReader br = new BinaryReader(ms);
                // Image.Save leaves the stream position at its end. Without this rewind, ReadBytes
                // would return an empty array.
                ms.Seek(0, System.IO.SeekOrigin.Begin);
                b = br.ReadBytes(length);
                return b;
            }
            else
                return new byte[0];
        }

        /// <summary>
        /// Turns stored bytes back into a Bitmap. An empty array, which is what GetImageBytes
        /// produces for a missing picture, gives null.
        /// </summary>
        protected static Image GetImageFromBytes(byte[] input)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms);
            bw.Write(input);
            if (ms.Length > 0)
            {
                // The write leaves the position at the end, and Bitmap must read from the start.
                // The stream is left open, since a Bitmap built from a stream needs it for as long
                // as the image lives.
                ms.Seek(0, SeekOrigin.Begin);
                return new Bitmap(ms);
            }
            else
                return null;
        }


        #endregion

        #region "Functions"

        /// <summary>
        /// Joins the categories for display with a comma and a space, so ["B", "C"] gives "B, C".
        /// This differs from the comma-only form that Save stores.
        /// </summary>
        public string DrivingLicensesString
        {
            get
            {
                string res = "";

                for (int i = 0; i < DrivingLicense.Count; ++i)
                {
                    if(i > 0)
                    {
                        res += ", ";
                    }
                    res+=DrivingLicense[i];
                }

                return res;
            }
        }

        /// <summary>
        /// Returns true as soon as one field holds value as a substring. The test is ordinal and
        /// case-sensitive, so "abc" does not match "ABC". Numbers are compared as text, so "12"
        /// matches a PostCode of 11200 or a HouseNo of 12. Title, Password and the licence
        /// categories are not searched. An empty value matches every user, and any searched field
        /// that is null throws.
        /// </summary>
        public bool Contains(string value)
        {
            bool res = false;
            if (Surname.Contains(value)) { res = true; }
            else if (Name.Contains(value)) { res = true; }
            else if (Street.Contains(value)) { res = true; }
            else if (City.Contains(value)) { res = true; }
            else if (Email.Contains(value)) { res = true; }
            else if (BirthNo.Contains(value)) { res = true; }
            else if (PhoneNo.Contains(value)) { res = true; }
            else if (PostCode.ToString().Contains(value)) { res = true; }
            else if (HouseNo.ToString().Contains(value)) { res = true; }
            else if (Login.Contains(value)) { res = true; }

            return res;
        }

        #endregion
    }
}
