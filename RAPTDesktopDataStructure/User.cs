/*
 * Maps a user row to an object and back through stored procedures. LoadFromDb reads one row with
 * users_sel_sp and builds a User through the full constructor, loading the creating and
 * last-editing users recursively for up to TreeDepth levels. Save joins the driving-licence list
 * into one comma-separated string, sends a fixed-order parameter list to users_save_sp, and then
 * overwrites the object's fields from the row that comes back. Two helpers turn the picture into
 * JPEG bytes and back, so that a missing picture is stored as an empty byte array and read back as
 * null. Contains does a substring search across most of the text and number fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

using SqlDbConnection;

namespace RAPTDesktopDataStructure
{
    /// <summary>
    /// Class representing the User in the database.
    /// </summary>
    public class User : Item
    {
        /// <summary>
        /// Unique login variable
        /// </summary>
        public string Login { get; set; }

        /// <summary>
        /// User's surname
        /// </summary>
        public string Surname { get; set; }

        /// <summary>
        /// User's name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// User's title
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// User's street
        /// </summary>
        public string Street { get; set; }

        /// <summary>
        /// User's housen number
        /// </summary>
        public int HouseNo { get; set; }

        /// <summary>
        /// User's city
        /// </summary>
        public string City { get; set; }
        
        /// <summary>
        /// User's e-mail 
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// User's postal code
        /// </summary>
        public int PostCode { get; set; }

        /// <summary>
        /// User's phone number
        /// </summary>
        public string PhoneNo { get; set; }

        /// <summary>
        /// User's social security number
        /// </summary>
        public string BirthNo { get; set; }

        /// <summary>
        /// Is user driver
        /// </summary>
        public bool Driver { get; set; }

        /// <summary>
        /// Is user administrator
        /// </summary>
        public bool Administrator { get; set; }

        /// <summary>
        /// Is user dispatcher
        /// </summary>
        public bool Dispatcher { get; set; }

        /// <summary>
        /// Password - hashed
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// User's picture
        /// </summary>
        public Image Picture { get; set; }

        /// <summary>
        /// User's driving license
        /// </summary>
        public List<string> DrivingLicense { get; set; }

        /// <summary>
        /// Empty default constructor
        /// </summary>
        public User()
        {
            // Strings start as empty rather than null, because Contains and Save call string
            // members on these fields and would throw on null.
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

        public User(
            UInt64 Id,
            String Login,
            String Surname,
            String Name,
            String Title,
            String Street,
            Int32 HouseNo,
            String City,
            String Email,
            Int32 PostCode,
            String PhoneNo,
            String BirthNo,
            Boolean Driver,
            Boolean Administrator,
            Boolean Dispatcher,
            String Password,
            Image Picture,
            List<string> DrivingLicence,
            User CreateBy,
            DateTime CreateDate,
            User LastEditBy,
            DateTime LastEditDate,
            Boolean Valid)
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
            // The list passed in is kept as the same reference, so later changes the caller makes
            // to it also show up in DrivingLicense.
            this.DrivingLicense = DrivingLicence;
        }

        /// <summary>
        /// Load User with given id from database.
        /// </summary>
        /// <param name="id">Unique User identifier</param>
        /// <returns>Data-filled User object</returns>
        public static User LoadFromDb(UInt64 id, string ConnectionString, Int32 TreeDepth)
        {
            DbConnection db = DbConnection.GetInstance(ConnectionString); //get current open connection
            List<Dictionary<string, object>> ret; //list of rows form database with name of column to values
            // The id is a UInt64, so its ToString gives only digits before it is joined into the
            // command text.
            ret = db.DoCommandDict("EXEC users_sel_sp @trantype = 'ONE'," +
                                                            "\t@id = " + id.ToString());
            // Zero rows throws. When several rows come back, only the first one is read.
            if (ret.Count == 0)
            {
                throw new Exception("No record found");
            }
            // A DBNull picture leaves Picture null. Save writes a null picture as an empty byte
            // array, and GetImageFromBytes turns an empty array back into null, so a missing
            // picture survives a save and load either way.
            Image Picture = null;
            if (ret[0]["Picture"] != DBNull.Value)
            {
                Picture = GetImageFromBytes((byte[])ret[0]["Picture"]);
            }
            // TreeDepth sets how far the audit users are followed: 0 leaves CreateBy and
            // LastEditBy null, and 1 loads them with their own audit users null. The licence
            // column is split on commas, so "B,C" becomes ["B","C"], and an empty column gives a
            // list holding one empty string.
            return new User(Convert.ToUInt64(ret[0]["id"]), //new record
                ret[0]["login"].ToString(),
                ret[0]["Surname"].ToString(),
                ret[0]["Name"].ToString(),
                ret[0]["Title"].ToString(),
                ret[0]["Street"].ToString(),
                Convert.ToInt32(ret[0]["HouseNo"]),
                ret[0]["City"].ToString(),
                ret[0]["Email"].ToString(),
                Convert.ToInt32(ret[0]["PostCode"]),
                ret[0]["PhoneNo"].ToString(),
                ret[0]["BirthNo"].ToString(),
                Convert.ToBoolean(ret[0]["Driver"]),
                Convert.ToBoolean(ret[0]["Administrator"]),
                Convert.ToBoolean(ret[0]["Dispatcher"]),
                ret[0]["Password"].ToString(),
                Picture,
                new List<string>(ret[0]["DrivingLicenceCategories"].ToString().Split(',')),
                (TreeDepth > 0 ? LoadFromDb(Convert.ToUInt64(ret[0]["createby"]), "" , TreeDepth - 1) : null),
                Convert.ToDateTime(ret[0]["createdate"]),
                (TreeDepth > 0 ? LoadFromDb(Convert.ToUInt64(ret[0]["lasteditby"]), "", TreeDepth - 1) : null),
                Convert.ToDateTime(ret[0]["lasteditdate"]),
                Convert.ToBoolean(ret[0]["valid"])
                            );
        }

        /// <summary>
        /// Save instance of user to db - by calling stored procedure
        /// </summary>
        /// <param name="savingUser">User saving this record</param>
        /// <param name="saveType">New of edit mode</param>
        public void Save(string ConnectionString, User savingUser, SaveType saveType)
        {
            DbConnection db = DbConnection.GetInstance(ConnectionString); //get current open connection
            List<Dictionary<string, object>> ret = null; //list of rows form database with name of column to values
            // Builds the licence column without spaces, for example ["B","C"] gives "B,C" and an
            // empty list gives "". This is the form LoadFromDb splits back apart.
            string DrivingLicenses = "";
            for (int i = 0; i < this.DrivingLicense.Count; i++)
            {
                if (i != 0) DrivingLicenses += ",";
                DrivingLicenses += this.DrivingLicense[i];
            }
            // Only NEW and EDIT run the procedure. Any other SaveType leaves ret null, and the
            // object is then left unchanged.
            if (saveType == SaveType.NEW)
            {
                List<object> pars = new List<object>();
                // The procedure gets its parameters by position, so this order has to match it
                // exactly. It differs from the constructor: PostCode comes before PhoneNo and
                // Email, and the flags go Administrator, Dispatcher, Driver. NEW sends 0 in place
                // of the id.
                pars.Add("NEW");
                pars.Add(0);
                pars.Add(this.Login);
                pars.Add(this.Surname);
                pars.Add(this.Name);
                pars.Add(this.Title);
                pars.Add(this.Street);
                pars.Add(this.HouseNo);
                pars.Add(this.City);
                pars.Add(this.PostCode);
                pars.Add(this.PhoneNo);
                pars.Add(this.Email);
                pars.Add(this.BirthNo);
                pars.Add(DrivingLicenses);
                pars.Add((this.Administrator ? 1 : 0));
                pars.Add((this.Dispatcher ? 1 : 0));
                pars.Add((this.Driver ? 1 : 0));
                pars.Add(this.Password);
                pars.Add(GetImageBytes(Picture));
                pars.Add((this.Valid ? 1 : 0));
                pars.Add(Convert.ToInt64(savingUser.Id));

                ret = db.DoExecProcedureOrderedParameters("users_save_sp", pars);
            }
            else if (saveType == SaveType.EDIT)
            {
                List<object> pars = new List<object>();
                pars.Add("EDIT");
                pars.Add(Convert.ToInt64(this.Id));
                pars.Add(this.Login);
                pars.Add(this.Surname);
                pars.Add(this.Name);
                pars.Add(this.Title);
                pars.Add(this.Street);
                pars.Add(this.HouseNo);
                pars.Add(this.City);
                pars.Add(this.PostCode);
                pars.Add(this.PhoneNo);
                pars.Add(this.Email);
                pars.Add(this.BirthNo);
                pars.Add(DrivingLicenses);
                pars.Add((this.Administrator ? 1 : 0));
                pars.Add((this.Dispatcher ? 1 : 0));
                pars.Add((this.Driver ? 1 : 0));
                pars.Add(this.Password);
                pars.Add(GetImageBytes(Picture));
                pars.Add((this.Valid ? 1 : 0));
                pars.Add(Convert.ToInt64(savingUser.Id));

                ret = db.DoExecProcedureOrderedParameters("users_save_sp", pars);
            }

            // The returned row replaces the local values, so an id assigned to a NEW record and
            // the create and edit dates set by the database end up on this object. Only the first
            // row is read.
            if (ret != null)
            {
                Image p = null;
                if (ret[0]["Picture"] != DBNull.Value)
                {
                    p = GetImageFromBytes((byte[])ret[0]["Picture"]);
                }
                this.Id = Convert.ToUInt64(ret[0]["id"]); //new record
                this.Login = ret[0]["login"].ToString();
                this.Surname = ret[0]["Surname"].ToString();
                this.Title = ret[0]["Title"].ToString();
                this.Name = ret[0]["Name"].ToString();
                this.Street = ret[0]["Street"].ToString();
                this.HouseNo = Convert.ToInt32(ret[0]["HouseNo"]);
                this.City = ret[0]["City"].ToString();
                this.Email = ret[0]["Email"].ToString();
                this.PostCode = Convert.ToInt32(ret[0]["PostCode"]);
                this.PhoneNo = ret[0]["PhoneNo"].ToString();
                this.BirthNo = ret[0]["BirthNo"].ToString();
                this.Driver = Convert.ToBoolean(ret[0]["Driver"]);
                this.Administrator = Convert.ToBoolean(ret[0]["Administrator"]);
                this.Dispatcher = Convert.ToBoolean(ret[0]["Dispatcher"]);
                this.Password = ret[0]["Password"].ToString();
                // Splitting the returned column on commas is the inverse of the join above, with
                // the same empty-string case as in LoadFromDb.
                this.DrivingLicense = new List<string>(ret[0]["DrivingLicenceCategories"].ToString().Split(','));
                this.Valid = Convert.ToBoolean(ret[0]["valid"]);
                this.CreateDate = Convert.ToDateTime(ret[0]["createdate"]);
                this.LastEditDate = Convert.ToDateTime(ret[0]["lasteditdate"]);
                this.Picture = p;

                //Load first level of dependancy
                this.CreateBy = User.LoadFromDb(Convert.ToUInt64(ret[0]["createby"]), ConnectionString, 0);
                // Depth 0 loads the audit users without their own CreateBy and LastEditBy. Unlike
                // LoadFromDb, the caller's connection string is passed on here.
                this.LastEditBy = User.LoadFromDb(Convert.ToUInt64(ret[0]["lasteditby"]), ConnectionString, 0);
            }
        }

        /// <summary>
        /// Auxiliary function for converting to and from db BLOB FIELD
        /// </summary>
        /// <param name="image">Input image</param>
        /// <returns>Returns bytes from this image</returns>
        protected static byte[] GetImageBytes(Image image)
        {
            // A null image becomes an empty byte array, which GetImageFromBytes later reads back
            // as null.
            if (image != null)
            {
                System.IO.MemoryStream ms = new System.IO.MemoryStream();
                // Every save encodes the picture as JPEG, whatever format it was loaded in.
                image.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                int length = Convert.ToInt32(ms.Length);
                byte[] buff = new byte[length];
                System.IO.BinaryReader br = new System.IO.BinaryReader(ms);
                // Image.Save leaves the stream position at the end, so without rewinding ReadBytes
                // would return no bytes. The array allocated just above is replaced by the one
                // ReadBytes returns.
                ms.Seek(0, System.IO.SeekOrigin.Begin);
                buff = br.ReadBytes(length);

                return buff;
            }
            else
                return new byte[0];
        }

        /// <summary>
        /// Auxiliary function for converting from db BLOB FIELD to image
        /// </summary>
        /// <param name="input">Input image bytes</param>
        /// <returns>Returns image from these bytes</returns>
        protected static Image GetImageFromBytes(byte[] input)
        {
            // The bytes are written into the stream and it is rewound before reading. An empty
            // array leaves the length at 0 and gives null. Image.FromStream needs its stream to
            // stay open for the life of the image, so the stream is not disposed here.
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            System.IO.BinaryWriter bwBinaryWriter = new System.IO.BinaryWriter(ms);
            bwBinaryWriter.Write(input);

            if (ms.Length > 0)
            {
                ms.Seek(0, System.IO.SeekOrigin.Begin);
                return Image.FromStream(ms);
            }
            else return null;
        }

        /// <summary>
        /// Gives a display form joined with a comma and a space, for example ["B","C"] gives "B,
        /// C". This differs from the plain comma form Save stores.
        /// </summary>
        public string DrivingLicensesString
        {
            get
            {
                string ret = "";
                for (int i = 0; i < DrivingLicense.Count; i++)
                {
                    if (i > 0) //not first element
                    {
                        ret += ", ";
                    }
                    ret += DrivingLicense[i];
                }
                return ret;
            }
        }

        /// <summary>
        /// Returns true as soon as any field contains value as a substring, using string.Contains,
        /// which compares case-sensitively. Title and Password are not searched.
        /// </summary>
        public bool Contains(string value)
        {
            if (Surname.Contains(value)) return true;
            if (Name.Contains(value)) return true;
            if (Street.Contains(value)) return true;
            if (City.Contains(value)) return true;
            if (Email.Contains(value)) return true;
            if (BirthNo.Contains(value)) return true;
            if (PhoneNo.Contains(value)) return true;
            // The number fields are matched through their decimal text, so PostCode 12000 matches
            // "200".
            if (PostCode.ToString().Contains(value)) return true;
            if (HouseNo.ToString().Contains(value)) return true;
            if (Login.Contains(value)) return true;
            return false;
            
        }
    }
}
