/*
 * Models a map picture bounded by a latitude/longitude box and moves it to and from the database
 * through map_sel_sp and map_save_sp, using the object from DbConnection.GetInstance. Loading
 * reads the first returned row and turns the picture column back into a Bitmap. When TreeDepth is
 * above zero, it also loads the creating and editing users one level shallower. Saving encodes the
 * picture to JPEG bytes, sends positional parameters and refreshes the id and audit fields from
 * the returned row. A degrees-minutes-seconds helper converts coordinates to signed decimal
 * degrees.
 */
using System;
using System.Collections.Generic;
using SqlDbConnectionMobile;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace SybeRenDataStructure
{
    public class Map : Item
    {
        private string _name;
        private Image _picture;
        private double _maxlatitude;
        private double _minlatitude;
        private double _maxlongitude;
        private double _minlongitude;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public Image Picture
        {
            get { return _picture; }
            set { _picture = value; }
        }

        public double MaxLatitude
        {
            get { return _maxlatitude; }
            set { _maxlatitude = value; }
        }

        public double MinLatitude
        {
            get { return _minlatitude; }
            set { _minlatitude = value; }
        }

        public double MaxLongitude
        {
            get { return _maxlongitude; }
            set { _maxlongitude = value; }
        }

        public double MinLongitude
        {
            get { return _minlongitude; }
            set { _minlongitude = value; }
        }
        public Map()
        {
        }

        public Map(ulong Id, string Name, double MaxLatitude, double MinLatitude, double MaxLongitude, double MinLongitude, Image Picture, User CreateBy, DateTime CreateDate, User LastEditBy, DateTime LastEditDate, bool Valid )
            : base(Id, CreateBy, CreateDate, LastEditBy, LastEditDate, Valid)
        {
            this.Id = Id;
            this.Name = Name;
            this.MaxLatitude = MaxLatitude;
            this.MinLatitude = MinLatitude;
            this.MaxLongitude = MaxLongitude;
            this.MinLongitude = MinLongitude;
            this.Picture = Picture;
        }

        /// <summary>
        /// Re-encodes the image as JPEG whatever its source format. A null image yields an empty
        /// array, and Save sends that as the picture parameter.
        /// </summary>
        protected static byte[] GetImageBytes(Image image)
        {
            if (image != null)
            {
                MemoryStream ms = new MemoryStream();
                image.Save(ms, ImageFormat.Jpeg);

                int length = Convert.ToInt32(ms.Length);
                byte[] result = new byte[length];

                BinaryReader br = new BinaryReader(ms);
                // Image.Save leaves the stream position at the end, so it is rewound before the
                // bytes are read back.
                ms.Seek(0, SeekOrigin.Begin);
                result = br.ReadBytes(length);

                return result;
            }
            else
                return new byte[0];
        }

        /// <summary>
        /// Reverses GetImageBytes: an empty array leaves the stream empty and gives null instead of
        /// a Bitmap.
        /// </summary>
        protected static Image GetImageFromBytes(byte[] input)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms);
            bw.Write(input);

            if (ms.Length > 0)
            {
                // The rewind is needed because the Bitmap constructor reads from the current
                // position, and the write left it at the end.
                ms.Seek(0, SeekOrigin.Begin);
                return new Bitmap(ms);
            }
            else
                return null;
        }

        /// <summary>
        /// Throws when the procedure returns no rows and otherwise uses only the first row.
        /// TreeDepth limits how far related users load: with 1 both users are loaded with depth 0,
        /// and with 0 they stay null.
        /// </summary>
        public static Map LoadFromDb(ulong id, string ConnectionString, int TreeDepth)
        {
            DbConnection dbConnection = DbConnection.GetInstance(ConnectionString);
            List<Dictionary<string, object>> dt = dbConnection.DoCommandDict("EXEC map_sel_sp @trantype = 'ONE',\t@id = " + id.ToString());
            if (dt.Count == 0)
            {
                throw new Exception("No record found");
            }

            Image img = null;

            // A DBNull picture column leaves the map without an image instead of failing the
            // byte[] cast.
            if (dt[0]["picture"] != System.DBNull.Value)
            {
                img = GetImageFromBytes((byte[])dt[0]["picture"]);
            }

            Map newMap = new Map(Convert.ToUInt64(dt[0]["id"]),
                dt[0]["name"].ToString(),
                Convert.ToDouble(dt[0]["maxlatitude"]),
                Convert.ToDouble(dt[0]["minlatitude"]),
                Convert.ToDouble(dt[0]["maxlongitude"]),
                Convert.ToDouble(dt[0]["minlongitude"]),
                img,
                TreeDepth > 0 ? User.LoadFromDb(Convert.ToUInt64(dt[0]["createby"]), "", TreeDepth - 1) : null,
                Convert.ToDateTime(dt[0]["createdate"]),
                TreeDepth > 0 ? User.LoadFromDb(Convert.ToUInt64(dt[0]["lasteditby"]), "", TreeDepth - 1) : null,
                Convert.ToDateTime(dt[0]["lasteditdate"]),
                Convert.ToBoolean(dt[0]["valid"]));

            return newMap;
        }

        /// <summary>
        /// Works like LoadFromDb but requests the row without its picture, so Picture on the result
        /// is always null.
        /// </summary>
        public static Map LoadFromDbWithoutPicture(ulong id, string ConnectionString, int TreeDepth)
        {
            DbConnection dbConnection = DbConnection.GetInstance(ConnectionString);
            List<Dictionary<string, object>> dt = dbConnection.DoCommandDict("EXEC map_sel_sp @trantype = 'ONE_WITHOUT_PICTURE',\t@id = " + id.ToString());
            if (dt.Count == 0)
            {
                throw new Exception("No record found");
            }


            Map newMap = new Map(Convert.ToUInt64(dt[0]["id"]),
                dt[0]["name"].ToString(),
                Convert.ToDouble(dt[0]["maxlatitude"]),
                Convert.ToDouble(dt[0]["minlatitude"]),
                Convert.ToDouble(dt[0]["maxlongitude"]),
                Convert.ToDouble(dt[0]["minlongitude"]),
                null,
                TreeDepth > 0 ? User.LoadFromDb(Convert.ToUInt64(dt[0]["createby"]), "", TreeDepth - 1) : null,
                Convert.ToDateTime(dt[0]["createdate"]),
                TreeDepth > 0 ? User.LoadFromDb(Convert.ToUInt64(dt[0]["lasteditby"]), "", TreeDepth - 1) : null,
                Convert.ToDateTime(dt[0]["lasteditdate"]),
                Convert.ToBoolean(dt[0]["valid"]));

            return newMap;
        }

        /// <summary>
        /// Any SaveType other than NEW or EDIT sends nothing and leaves the object unchanged.
        /// savingUser.Id is read, so savingUser must not be null.
        /// </summary>
        public void Save(string ConnectionString, User savingUser, SaveType saveType)
        {
            DbConnection dbConnection = DbConnection.GetInstance(ConnectionString);

            List<Dictionary<string, object>> dt = null;

            if (saveType == SaveType.NEW)
            {
                // Parameters go by position: trantype, id, name, max latitude, max longitude, min
                // latitude, min longitude, picture bytes, valid as 1 or 0, and saving user id.
                // This order differs from the constructor's latitude-pair-then-longitude-pair
                // order.
                List<object> prm = new List<object>();
                prm.Add("NEW");
                // A new row is sent with id 0, and the real id comes back in the returned row.
                prm.Add(0);
                prm.Add(Name);
                prm.Add(MaxLatitude);
                prm.Add(MaxLongitude);
                prm.Add(MinLatitude);
                prm.Add(MinLongitude);
                prm.Add(GetImageBytes(Picture));
                prm.Add(Valid ? 1 : 0);
                prm.Add(Convert.ToInt64(savingUser.Id));

                dt = dbConnection.DoExecProcedureOrderedParameters("map_save_sp", prm);

                
            }
            else if (saveType == SaveType.EDIT)
            {
                List<object> prm = new List<object>();
                prm.Add("EDIT");
                // Convert.ToInt64 throws OverflowException for an id above Int64.MaxValue.
                prm.Add(Convert.ToInt64(Id));
                prm.Add(Name);
                prm.Add(MaxLatitude);
                prm.Add(MaxLongitude);
                prm.Add(MinLatitude);
                prm.Add(MinLongitude);
                prm.Add(GetImageBytes(Picture));
                prm.Add(Valid ? 1 : 0);
                prm.Add(Convert.ToInt64(savingUser.Id));

                dt = dbConnection.DoExecProcedureOrderedParameters("map_save_sp", prm);
            }

            if (dt != null)
            {
                // Adopts the stored id and audit values so the object matches its row. Both users
                // are loaded with depth 0.
                this.Id = Convert.ToUInt64(dt[0]["id"]);
                CreateBy = User.LoadFromDb(Convert.ToUInt64(dt[0]["createby"]), "", 0);
                CreateDate = Convert.ToDateTime(dt[0]["createdate"]);
                LastEditBy = User.LoadFromDb(Convert.ToUInt64(dt[0]["lasteditby"]), "", 0);
                LastEditDate = Convert.ToDateTime(dt[0]["lasteditdate"]);
            }
        }

        /// <summary>
        /// Example: 10°, 30', 36'' with "S" gives 36/60 = 0.6, then (0.6 + 30)/60 = 0.51, then plus
        /// 10 = 10.51, negated to -10.51. The test is case-sensitive, so anything except the exact
        /// strings N, S, E or W throws.
        /// </summary>
        public static double DMStoDecimalDeg(int deg, int min, double sec, string orientation)
        {
            double dec = sec / 60.0;
            dec = (dec + min) / 60.0;
            dec += deg;

            if (orientation == "S" || orientation == "W")
                dec *= -1;
            else if (orientation != "N" && orientation != "E")
                throw new ArgumentException("Orientain has to be in N,S,E,W");

            return dec;
        }
    }
}
