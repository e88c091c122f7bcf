/*
 * Holds a map record (a name, a latitude/longitude bounding box and an optional picture) and moves
 * it to and from the database through stored procedures. The static loaders read one row by id and
 * build a Map, optionally loading the creating and last-editing users. Save writes the current
 * properties back, then refreshes the id and audit fields from the row the procedure returns. The
 * picture travels as JPEG bytes, converted by the two protected helpers. DMStoDecimalDeg is a
 * standalone helper that turns degree-minute-second coordinates into signed decimal degrees.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using SqlDbConnection;
using System.IO;

namespace RAPTDesktopDataStructure
{
    public class Map:Item
    {
        public String Name { get; set; }
        public Image Picture { get; set; }
        public double MaxLatitude { get; set; }
        public double MinLatitude { get; set; }
        public double MaxLongitude { get; set; }
        public double MinLongitude { get; set; }

        public Map() { }
        public Map(ulong Id, String Name, double MaxLatitude, double MinLatitude, double MaxLongitude, double MinLongitude, Image Picture, User CreateBy, DateTime CreateDate, User LastEditBy, DateTime LastEditDate, Boolean Valid):base(Id, CreateBy, CreateDate, LastEditBy, LastEditDate, Valid)
        {
            // Id is also passed to the base constructor; this sets it a second time with the same
            // value.
            this.Id = Id;
            this.Name = Name;
            this.MaxLatitude = MaxLatitude;
            this.MinLatitude = MinLatitude;
            this.MaxLongitude = MaxLongitude;
            this.MinLongitude = MinLongitude;
            this.Picture = Picture;
        }
        //Save Image to a byte array
        protected static byte[] GetImageBytes(Image image)
        {
            // A null picture becomes an empty array, which GetImageFromBytes turns back into null,
            // so a missing picture survives a save and load.
            if (image != null)
            {
                MemoryStream ms = new MemoryStream();
                // The image is re-encoded as JPEG whatever format it was loaded from, so every
                // saved picture is JPEG-compressed.
                image.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                int length = Convert.ToInt32(ms.Length);
                byte[] bytes = new Byte[length];
                BinaryReader br = new BinaryReader(ms);
                // Saving leaves the stream position at its end, so without this rewind ReadBytes
                // would return an empty array.
                ms.Seek(0, SeekOrigin.Begin);
                bytes = br.ReadBytes(length);
                return bytes;
            }
            else return new byte[0];
            
        }

        /// <summary>
        /// Copies the bytes into a memory stream and decodes an Image from it. An empty array
        /// yields null instead of a decoding error. The stream is left open, because
        /// Image.FromStream needs its stream to stay open for as long as the image is used.
        /// </summary>
        protected static Image GetImageFromBytes(byte[] input)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms);
            bw.Write(input);
            if (ms.Length > 0)
            {
                // Writing moved the position to the end, so it must go back to the start before
                // decoding.
                ms.Seek(0, SeekOrigin.Begin);
                return Image.FromStream(ms);
            }
            return null;
        }

        /// <summary>
        /// Loads one map with its picture and reads only the first returned row. It throws when no
        /// row is found. TreeDepth limits how far referenced users are loaded: with 0, CreateBy and
        /// LastEditBy stay null; with 1, each user is loaded with depth 0.
        /// </summary>
        public static Map LoadFromDb(ulong id, String ConnectionString,int TreeDepth)
        {
            DbConnection DB = DbConnection.GetInstance(ConnectionString);
            List<Dictionary<String, Object>> Results;
            Results=DB.DoCommandDict("EXEC map_sel_sp @trantype = 'ONE'," +
					"	@id = " + id.ToString()
                    );
            if (Results.Count == 0)
            {
                throw new Exception("No record found");
            }
            Image picture;
            // A database NULL picture becomes a null Picture; casting DBNull to byte[] would
            // throw.
            if (Results[0]["picture"] == DBNull.Value)
            {
                picture = null;
            }
            else
            {
                picture=GetImageFromBytes((byte[])Results[0]["picture"]);
            }
            Map ret = new Map(Convert.ToUInt64(Results[0]["id"]),
                Results[0]["name"].ToString(),
                Convert.ToDouble(Results[0]["maxlatitude"]),
                Convert.ToDouble(Results[0]["minlatitude"]),
                Convert.ToDouble(Results[0]["maxlongitude"]),
                Convert.ToDouble(Results[0]["minlongitude"]),
                picture,                
                TreeDepth>0?User.LoadFromDb(Convert.ToUInt64(Results[0]["createby"]),"",TreeDepth-1):null,
                Convert.ToDateTime(Results[0]["createdate"]),
                TreeDepth > 0 ? User.LoadFromDb(Convert.ToUInt64(Results[0]["lasteditby"]), "", TreeDepth - 1) : null,
                Convert.ToDateTime(Results[0]["lasteditdate"]),
                Convert.ToBoolean(Results[0]["valid"]));
            return ret;
        }

        /// <summary>
        /// Works like LoadFromDb but asks the procedure for the variant without the picture, so
        /// Picture is always null. Calling Save on such an object sends an empty byte array in the
        /// picture position.
        /// </summary>
        public static Map LoadFromDbWithoutPicture(ulong id, String ConnectionString, int TreeDepth)
        {
            DbConnection DB = DbConnection.GetInstance(ConnectionString);
            List<Dictionary<String, Object>> Results;
            Results = DB.DoCommandDict("EXEC map_sel_sp @trantype = 'ONE_WITHOUT_PICTURE'," +
                    "	@id = " + id.ToString()
                    );
            if (Results.Count == 0)
            {
                throw new Exception("No record found");
            }

            Map ret = new Map(Convert.ToUInt64(Results[0]["id"]),
                Results[0]["name"].ToString(),
                Convert.ToDouble(Results[0]["maxlatitude"]),
                Convert.ToDouble(Results[0]["minlatitude"]),
                Convert.ToDouble(Results[0]["maxlongitude"]),
                Convert.ToDouble(Results[0]["minlongitude"]),
                null,
                TreeDepth > 0 ? User.LoadFromDb(Convert.ToUInt64(Results[0]["createby"]), "", TreeDepth - 1) : null,
                Convert.ToDateTime(Results[0]["createdate"]),
                TreeDepth > 0 ? User.LoadFromDb(Convert.ToUInt64(Results[0]["lasteditby"]), "", TreeDepth - 1) : null,
                Convert.ToDateTime(Results[0]["lasteditdate"]),
                Convert.ToBoolean(Results[0]["valid"]));
            return ret;
        }

        /// <summary>
        /// The procedure takes its parameters by position, so their order must match it exactly.
        /// Note that the order here is max latitude, max longitude, min latitude, min longitude,
        /// which differs from the constructor's order. NEW sends id 0, and EDIT sends the current
        /// Id. Any other SaveType runs nothing and leaves the object unchanged.
        /// </summary>
        public void Save(String ConnectionString, User savingUser, SaveType saveType)
        {
            DbConnection DB = DbConnection.GetInstance(ConnectionString);
            List<Dictionary<String, Object>> Results = null;
            if (saveType == SaveType.NEW)
            {
                List<Object> parameters = new List<object>();
                parameters.Add("NEW");
                parameters.Add(0);
                parameters.Add(Name);
                parameters.Add(MaxLatitude);
                parameters.Add(MaxLongitude);
                parameters.Add(MinLatitude);
                parameters.Add(MinLongitude);
                parameters.Add(Map.GetImageBytes(Picture));
                // Booleans are sent as 1 or 0.
                parameters.Add(Valid ? 1 : 0);
                parameters.Add(Convert.ToInt64(savingUser.Id));
                Results= DB.DoExecProcedureOrderedParameters("map_save_sp", parameters);
            }
            if (saveType == SaveType.EDIT)
            {
                List<Object> parameters = new List<object>();
                parameters.Add("EDIT");
                parameters.Add(Convert.ToInt64(Id));
                parameters.Add(Name);
                parameters.Add(MaxLatitude);
                parameters.Add(MaxLongitude);
                parameters.Add(MinLatitude);
                parameters.Add(MinLongitude);
                parameters.Add(Map.GetImageBytes(Picture));
                parameters.Add(Valid ? 1 : 0);
                parameters.Add(Convert.ToInt64(savingUser.Id));
                Results= DB.DoExecProcedureOrderedParameters("map_save_sp", parameters);
            }
            // The first returned row supplies the id (the newly assigned one for NEW) and the
            // audit fields. The users are loaded with depth 0.
            if (Results!=null)
            {
                Id=Convert.ToUInt64(Results[0]["id"]);
                CreateBy = User.LoadFromDb(Convert.ToUInt64(Results[0]["createby"]), "", 0);
                CreateDate=Convert.ToDateTime(Results[0]["createdate"]);
                LastEditBy = User.LoadFromDb(Convert.ToUInt64(Results[0]["lasteditby"]), "", 0);
                LastEditDate=Convert.ToDateTime(Results[0]["lasteditdate"]);
            }
        }
        /// <summary>
        /// Adds seconds and minutes as fractions of a degree. For example, deg 12, min 30, sec 36,
        /// "N" gives 36/60 = 0.6, then (0.6+30)/60 = 0.51, then 12.51; the same values with "S"
        /// give -12.51.
        /// </summary>
        public static double DMStoDecimalDeg(int deg, int min, double sec, String orientation)
        {
            double ret = sec / 60.0;
            ret = (ret + min) / 60.0;
            ret = ret + deg;
            // The comparison is case-sensitive, so "n" or "s" throws. The sign is applied to the
            // whole sum, so deg, min and sec are expected to be non-negative.
            if (orientation == "S" || orientation == "W")
                ret = ret * -1;
            else
                if (orientation != "N" && orientation != "E")
                    throw new System.ArgumentException("Orientain has to be in N,S,E,W");
            return ret;
        }
    }
}
