/*
 * Wraps the model for maps and points and adds a freshness check to writes. Loading maps or points
 * caches the model's current update mark for that kind. Each save or update first compares the
 * cached mark with the model's current mark. If they differ, it returns null and writes nothing.
 * After a successful write the mark is read again. Map and point marks are kept separately.
 */
using System.Collections.Generic;
using RAPTDesktopMapsCitiesModule.Model;
using RAPTDesktopDataStructure;

namespace RAPTDesktopMapsCitiesModule.Controller
{
    public class ControllerMapsCities : IControllerMapsCities
    {
        /// <summary>
        /// Cached update marks. A value of 0 means no mark has been read yet, and the ActualData
        /// checks then let writes through.
        /// </summary>
        private ulong lastUpdateMarkMap = 0;
        private ulong lastUpdateMarkPoint = 0;
        
        private Model.IModelMapsCities model = new Model.ModelMapsCities();
        
        // **********************    
        // map controll ---------

        public List<Map> LoadMaps()
        {
            lastUpdateMarkMap = model.LoadLastUpdateMarkMap();
            return model.LoadMaps();
        }
        
        public List<Map> LoadMapsWithoutPicture()
        {
            lastUpdateMarkMap = model.LoadLastUpdateMarkMap();
            return model.LoadMapsWithoutPicture();
        }
     
        public Map LoadMap(ulong id)
        {
            return model.LoadMapId(id);
        }
        
        public Map UpdateMap(Map map, User userEditBy)
        {
            // Example: the cached mark is 5 and the model now reports 6 after another edit, so the
            // check fails and null is returned with nothing written.
            if(ActualDataMap())
            {
                Map m = model.UpdateMap(map,userEditBy);
                // Read the mark again so that this controller's own write does not make its next
                // write look stale.
                lastUpdateMarkMap = model.LoadLastUpdateMarkMap();
                return m;
            }
            else
            {
                return null;
            }
        }
        
        public Map InvalidateMap(Map map, User userEditBy)
        {
            if(ActualDataMap())
            {
                // Reloads the stored map by id, so unsaved changes in the passed object are
                // dropped and only Valid changes. The freshness check runs again inside UpdateMap.
                map = Map.LoadFromDb(map.Id, "", 1);
                map.Valid = false;
                return UpdateMap(map,userEditBy);
            }
            else
            {
                return null;
            }
        }
        
        public void DeleteMap(Map map)
        {
            model.DeleteMap(map);
        }
        
        public Map SaveMap(Map map, User userSaveBy)
        {
            if(ActualDataMap())
            {
                Map m = model.SaveMap(map,userSaveBy);
                lastUpdateMarkMap = model.LoadLastUpdateMarkMap();
                return m;
            }
            else
            {
                return null;
            }
        }
        
        public bool ActualDataMap()
        {
            // With no mark cached yet there is nothing to compare, so the data counts as current.
            if(lastUpdateMarkMap != 0)
            {
                return lastUpdateMarkMap == model.LoadLastUpdateMarkMap();
            }
            else
            {
                return true;
            }
        }
        
        public bool CheckMapFree(string mapname)
        {
            // Compares names with exact, case-sensitive string equality against every map. A null
            // list counts as the name being free.
            List<Map> l = model.LoadMapsWithoutPicture();
            if(l != null)
            {
                foreach(Map m in l)
                {
                    // exists
                    if(mapname == m.Name)
                    {
                        return false;
                    }
                }
                return true;
            }
            else
            {
                return true;
            }
        }
        
        // ************************
        // point controll ---------
        
        public List<Point> LoadPoints()
        {
            lastUpdateMarkPoint = model.LoadLastUpdateMarkPoint();
            return model.LoadPoints();
        }
        
        public List<Point> LoadPointsOnMap(Map map)
        {
            lastUpdateMarkPoint = model.LoadLastUpdateMarkPoint();
            return model.LoadPointsOnMap(map);
        }
        
        public Point UpdatePoint(Point point, User userEditBy)
        {
            if(ActualDataPoint())
            {
                Point p = model.UpdatePoint(point,userEditBy);
                lastUpdateMarkPoint = model.LoadLastUpdateMarkPoint();
                return p;
            }
            else
            {
                return null;
            }
        }
        
        public Point InvalidatePoint(Point point, User userEditBy)
        {
            // Sets Valid on the caller's object before the freshness check, so the point stays
            // marked invalid even when UpdatePoint returns null.
            point.Valid = false;
            return UpdatePoint(point,userEditBy);
        }
        
        public Point SavePoint(Point point, User userSaveBy)
        {
            if(ActualDataPoint())
            {
                Point p = model.SavePoint(point,userSaveBy);
                lastUpdateMarkPoint = model.LoadLastUpdateMarkPoint();
                return p;
            }
            else
            {
                return null;
            }
        }
        
        public bool ActualDataPoint()
        {
            if(lastUpdateMarkPoint != 0)
            {
                return lastUpdateMarkPoint == model.LoadLastUpdateMarkPoint();
            }
            else
            {
                return true;
            }
        }
        
        /// <summary>
        /// The name is free only when the model finds no point with this exact name.
        /// </summary>
        public bool CheckPointNameFree(string pointname)
        {
            // not exists
            return model.LoadPointName(pointname) == null;
        }
    }
}
