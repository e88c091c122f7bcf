/*
 * Contract for loading, checking and writing maps and points. The write methods return null when
 * the caller's cached data is stale.
 */
using System.Collections.Generic;
using RAPTDesktopDataStructure;

namespace RAPTDesktopMapsCitiesModule.Controller
{
    public interface IControllerMapsCities
    {
        // map controll -----------------
        
        List<Map> LoadMaps();
        List<Map> LoadMapsWithoutPicture();
        Map LoadMap(ulong id);
        Map UpdateMap(Map map, User userEditBy);
        /// <summary>
        /// Returns the updated map, or null if the freshness check fails.
        /// </summary>
        Map InvalidateMap(Map map, User userEditBy);
        void DeleteMap(Map map);
        Map SaveMap(Map map, User userSaveBy);
        bool ActualDataMap();
        bool CheckMapFree(string mapname);
        
        // point controll ---------------
        
        List<Point> LoadPoints();
        List<Point> LoadPointsOnMap(Map map);
        Point UpdatePoint(Point point, User userEditBy);
        Point InvalidatePoint(Point point, User userEditBy);
        Point SavePoint(Point point, User userSaveBy);
        bool ActualDataPoint();
        /// <summary>
        /// True when no point already uses the name.
        /// </summary>
        bool CheckPointNameFree(string pointname);
    }
}
