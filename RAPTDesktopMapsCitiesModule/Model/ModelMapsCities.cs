/*
 * Loads, saves and deletes maps and points through stored procedures on one connection, and reads
 * back a per-kind update mark. The list loaders ask a select procedure for ids only, then build
 * each object with its own load-by-id call. Each save, update or delete of a map or point is
 * followed by an UPDATE_MARK call for that kind ("map" or "point"). LoadLastUpdateMarkMap and
 * LoadLastUpdateMarkPoint read that mark back, with 0 meaning no mark row was found.
 */
using System;
using System.Collections.Generic;
using SqlDbConnection;
using RAPTDesktopDataStructure;

namespace RAPTDesktopMapsCitiesModule.Model
{
    public class ModelMapsCities: IModelMapsCities
    {
        /// <summary>
        /// Taken from DbConnection.GetInstance when the model is created; every method below sends
        /// its procedure calls through this field.
        /// </summary>
        private DbConnection connection = DbConnection.GetInstance();        

        //MAPS
        public List<Map> LoadMaps()
        {
            List<Map> maps = new List<Map>();

            string[] parameters = new string[] { "ALL_ID" };
            // In ALL_ID mode only the id column is used; ulong.Parse throws on an empty,
            // non-numeric or negative id, so one bad row aborts the whole load.
            List<Dictionary<string, object>> items = connection.DoExecProcedureDict("map_sel_sp", parameters);
            foreach (Dictionary<string, object> item in items)
            {
                // Each map is built by a separate LoadFromDb call per id, so N rows mean N further
                // loads after the select.
                maps.Add(Map.LoadFromDb(ulong.Parse(item["id"].ToString()), "", 1));
            }

            return maps;
        }

        public List<Map> LoadMapsWithoutPicture()
        {
            List<Map> maps = new List<Map>();

            string[] parameters = new string[] { "ALL_ID" };
            List<Dictionary<string, object>> items = connection.DoExecProcedureDict("map_sel_sp", parameters);
            foreach (Dictionary<string, object> item in items)
            {
                // Same flow as LoadMaps; only the per-id loader differs.
                maps.Add(Map.LoadFromDbWithoutPicture(ulong.Parse(item["id"].ToString()), "", 1));
            }
            return maps;
        }
        public Map UpdateMap(Map map, User userEditBy)
        {
            // The mark is refreshed only after Save returns, so a Save that throws leaves the map
            // mark unchanged.
            map.Save("", userEditBy, Item.SaveType.EDIT);
            
            //update act
            string[] parametersUP = new string[] { "UPDATE_MARK", "map" };
            connection.DoExecProcedureDict("updatemarks_save_sp", parametersUP);

            return map;
        }
        public Map DeleteMap(Map map)
        {
            //Delete map
            connection.DoExecProcedureDict("map_save_sp", new string[] { "DELETE", map.Id.ToString(), "", "0", "0", "0","0" });
            
            //update act
            string[] parametersUP = new string[] { "UPDATE_MARK", "map" };
            // Reached only after the DELETE call returns, so a failing delete does not bump the
            // map mark.
            connection.DoExecProcedureDict("updatemarks_save_sp", parametersUP);

            // The deleted map object is handed back as it was, still holding its old Id.
            return map;
        }
        public Map SaveMap(Map map, User userSaveBy)
        {
            map.Save("", userSaveBy, Item.SaveType.NEW);
            
            //update act
            string[] parametersUP = new string[] { "UPDATE_MARK", "map" };
            connection.DoExecProcedureDict("updatemarks_save_sp", parametersUP);
            
            return map;
        }
        public UInt64 LoadLastUpdateMarkMap() 
        {
            // Stays 0 when updatemarks_sel_sp returns no row for "map", so callers cannot tell
            // "never marked" from a mark of 0.
            UInt64 upd = 0;

            string[] parameters = new string[] { "ONE", "map" };
            List<Dictionary<string, object>> items = connection.DoExecProcedureDict("updatemarks_sel_sp", parameters);
            if (items.Count > 0)
            {
                // If several rows come back, only the first one's updatemark is used.
                upd = UInt64.Parse(items[0]["updatemark"].ToString());
            }
            return upd;
        }
        public Map LoadMapId(ulong id)
        {
            return Map.LoadFromDb(id, "", 1);
        }



        //POINTS
        public List<Point> LoadPoints()
        {
            List<Point> points = new List<Point>();

            string[] parameters = new string[] { "ALL_ID" };
            List<Dictionary<string, object>> items = connection.DoExecProcedureDict("point_sel_sp", parameters);
            foreach (Dictionary<string, object> item in items)
            {
                // Points are loaded the same way as maps: one id select, then one LoadFromDb per
                // id.
                points.Add(Point.LoadFromDb(ulong.Parse(item["id"].ToString()),"",1));
            }

            return points;
        }

        /// <summary> Method that returns list of points on one map.
        /// </summary>
        /// <param name="map"> Map </param>
        /// <returns> List of points </returns>
        public List<Point> LoadPointsOnMap(Map map)
        {
            List<Point> points = new List<Point>();

            // Every value, text or number, is passed as a parameter; the map id is the fourth.
            string[] parameters = new string[] { "ALL_ID_ONMAP", "0", "", map.Id.ToString() };
            List<Dictionary<string, object>> items = connection.DoExecProcedureDict("point_sel_sp", parameters);
            foreach (Dictionary<string, object> item in items)
            {
                // Only the id is read from each row; the point itself comes from a fresh load by
                // that id.
                points.Add(Point.LoadFromDb(ulong.Parse(item["id"].ToString()), "", 1));
            }
            return points;
        }

        public Point UpdatePoint(Point point, User userEditBy)
        {
            point.Save("",  userEditBy, Item.SaveType.EDIT);

            //update act
            string[] parametersUP = new string[] { "UPDATE_MARK", "point" };
            // Marks the "point" kind, not "map", even though the point belongs to a map.
            connection.DoExecProcedureDict("updatemarks_save_sp", parametersUP);

            return point;
        }
        public Point SavePoint(Point point, User userSaveBy)
        {
            point.Save("", userSaveBy, Item.SaveType.NEW);
            
            //update act
            string[] parametersUP = new string[] { "UPDATE_MARK", "point" };
            // As in SavePoint's sibling UpdatePoint, the mark call runs only after a successful
            // Save.
            connection.DoExecProcedureDict("updatemarks_save_sp", parametersUP);


            return point;
        }
        public UInt64 LoadLastUpdateMarkPoint() 
        {
            // For example, an empty result for "point" returns 0, while a row with updatemark "42"
            // returns 42.
            UInt64 upd = 0;

            string[] parameters = new string[] { "ONE", "point" };
            List<Dictionary<string, object>> items = connection.DoExecProcedureDict("updatemarks_sel_sp", parameters);
            if (items.Count > 0)
            {
                upd = UInt64.Parse(items[0]["updatemark"].ToString());
            }

            return upd;
        }
        public Point LoadPointName(string pointname)
        {
            // Stays null when no row matches the name, so callers must check for null.
            Point point = null;

            // The name is passed as a parameter; a null name is sent as an empty text.
            string[] parameters = new string[] { "ONE_POINT_ID", "0", pointname ?? ""};
            List<Dictionary<string, object>> items = connection.DoExecProcedureDict("point_sel_sp", parameters);
            if (items.Count > 0)
            {
                // When several points share a name, only the first returned row's id is loaded.
                point = Point.LoadFromDb(ulong.Parse(items[0]["id"].ToString()), "", 1);
            }
            return point;
        }

    }
}
