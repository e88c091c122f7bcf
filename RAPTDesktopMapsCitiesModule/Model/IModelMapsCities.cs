/*
 * Data access contract used by the controller. Its update-mark methods let callers detect changes
 * made since their last load.
 */
using System.Collections.Generic;
using RAPTDesktopDataStructure;

namespace RAPTDesktopMapsCitiesModule.Model
{
    interface IModelMapsCities
    {
        // map controll -------------
        
        List<Map> LoadMaps();
        List<Map> LoadMapsWithoutPicture();
        Map UpdateMap(Map map, User userEditBy);
        /// <summary>
        /// The controller ignores the returned map.
        /// </summary>
        Map DeleteMap(Map map);
        Map SaveMap(Map map, User userSaveBy);
        ulong LoadLastUpdateMarkMap();
        
        Map LoadMapId(ulong id);
        
        // point controll -----------
        
        List<Point> LoadPoints();
        List<Point> LoadPointsOnMap(Map map);
        Point UpdatePoint(Point point, User userEditBy);
        Point SavePoint(Point point, User userSaveBy);
        ulong LoadLastUpdateMarkPoint();
        
        /// <summary>
        /// The controller treats a null result as the name being free.
        /// </summary>
        Point LoadPointName(string pointname);
    }
}
