/*
 * Exercises ControllerMapsCities for maps and points: saving, renaming, listing with and without
 * pictures, name checks, bounds filtering, invalidation and deletion. The controller is created
 * after Db.Start and the admin load, the order its callers use. A second controller instance shows
 * that its writes are refused, returning null, once another instance has written since its last
 * load. They are accepted again after it reloads.
 */
using System.Collections.Generic;
using System.Linq;
using RAPTDesktopDataStructure;
using RAPTDesktopMapsCitiesModule.Controller;
using Xunit;
using Color = System.Drawing.Color;
using Point = RAPTDesktopDataStructure.Point;

namespace Tests
{
    /// <summary>
    /// The maps and cities controller through the SQL Server stand-in, created
    /// as its callers do, after the connection.
    /// </summary>
    public class MapsCitiesTests
    {
        readonly User admin;
        readonly ControllerMapsCities controller;

        public MapsCitiesTests()
        {
            Db.Start();
            admin = User.LoadFromDb(1, "", 0);
            controller = new ControllerMapsCities();
        }

        /// <summary>
        /// Every map covers latitude 46 to 47 and longitude 18 to 19, which the bounds test relies
        /// on.
        /// </summary>
        static Map NewMap(string name)
        {
            return new Map { Name = name, MaxLatitude = 47, MinLatitude = 46, MaxLongitude = 19, MinLongitude = 18, Picture = Db.Picture(Color.Gray) };
        }

        static List<string> Names(IEnumerable<Map> maps)
        {
            return maps.Select(m => m.Name).ToList();
        }

        [Fact]
        public void MapsAreSavedUpdatedListedAndLoaded()
        {
            Map map = controller.SaveMap(NewMap("Somogy"), admin);
            // A name already taken by a saved map is no longer free; an unused name still is.
            Assert.False(controller.CheckMapFree("Somogy"));
            Assert.True(controller.CheckMapFree("Zala"));
            map.Name = "Somogy megye";
            controller.UpdateMap(map, admin);

            // UpdateMap renamed the record rather than adding one, so the listing has a single
            // entry.
            Assert.Equal(new[] { "Somogy megye" }, Names(controller.LoadMaps()));
            Assert.Equal(8, controller.LoadMaps()[0].Picture.Width);
            Assert.Null(controller.LoadMapsWithoutPicture()[0].Picture);
            Map loaded = controller.LoadMap(map.Id);
            Assert.Equal("Somogy megye", loaded.Name);
            Assert.Equal("admin", loaded.CreateBy.Login);
            // This controller made the last write, so its data counts as current.
            Assert.True(controller.ActualDataMap());
        }

        [Fact]
        public void PointsAreSavedUpdatedListedAndNamesChecked()
        {
            Point point = controller.SavePoint(new Point { Name = "Kaposvar", Latitude = 46.36, Longitude = 17.8, Circle = 4 }, admin);
            Assert.False(controller.CheckPointNameFree("Kaposvar"));
            point.Circle = 6;
            controller.UpdatePoint(point, admin);

            Point loaded = Assert.Single(controller.LoadPoints());
            Assert.Equal("Kaposvar", loaded.Name);
            Assert.Equal(6f, loaded.Circle);
            Assert.True(controller.CheckPointNameFree("Siofok"));
            Assert.True(controller.ActualDataPoint());
        }

        [Fact]
        public void AWriteFromAnotherInstanceIsRefusedUntilThisOneLoadsAgain()
        {
            controller.SaveMap(NewMap("First"), admin);
            controller.SavePoint(new Point { Name = "First", Latitude = 46.5 }, admin);
            // The other instance loads after the first map and point exist, so its data is current
            // at that moment.
            ControllerMapsCities other = new ControllerMapsCities();
            other.LoadMapsWithoutPicture();
            other.LoadPoints();
            // New writes through the first controller make the other instance's loaded data out of
            // date.
            Map second = controller.SaveMap(NewMap("Second"), admin);
            controller.SavePoint(new Point { Name = "Second", Latitude = 46.5 }, admin);

            Assert.False(other.ActualDataMap());
            Assert.Null(other.SaveMap(NewMap("Third"), admin));
            Assert.Null(other.UpdateMap(second, admin));
            Assert.Null(other.InvalidateMap(second, admin));
            Assert.Null(other.SavePoint(new Point { Name = "Third" }, admin));
            Assert.Equal(new[] { "First", "Second" }, Names(controller.LoadMaps()));
            // The refused point was not stored, so its name is still free.
            Assert.True(controller.CheckPointNameFree("Third"));

            // Reloading maps and loading points on a map count as fresh loads, so the other
            // instance's writes succeed again.
            other.LoadMaps();
            other.LoadPointsOnMap(second);
            Assert.NotNull(other.SaveMap(NewMap("Third"), admin));
            Assert.NotNull(other.SavePoint(new Point { Name = "Third" }, admin));
            // The other instance's point write makes the first controller's point data out of date
            // in turn.
            Assert.False(controller.ActualDataPoint());
        }

        [Fact]
        public void PointsOnAMapAreThoseInsideItsBounds()
        {
            Map map = controller.SaveMap(NewMap("Bounds"), admin);
            controller.SavePoint(new Point { Name = "Inside", Latitude = 46.5, Longitude = 18.5 }, admin);
            controller.SavePoint(new Point { Name = "Corner", Latitude = 47, Longitude = 18 }, admin);
            controller.SavePoint(new Point { Name = "North", Latitude = 47.1, Longitude = 18.5 }, admin);
            controller.SavePoint(new Point { Name = "West", Latitude = 46.5, Longitude = 17.9 }, admin);

            // Bounds are inclusive: Corner sits exactly on the 47/18 edge and is kept, while North
            // (47.1) and West (17.9) fall outside.
            Assert.Equal(new[] { "Inside", "Corner" }, controller.LoadPointsOnMap(map).Select(p => p.Name));
        }

        [Fact]
        public void APointNameWithAnApostropheIsFound()
        {
            controller.SavePoint(new Point { Name = "O'Brien's Farm" }, admin);

            // A name containing apostrophes is found by an exact match.
            Assert.False(controller.CheckPointNameFree("O'Brien's Farm"));
            // A shorter prefix of a taken name still counts as free.
            Assert.True(controller.CheckPointNameFree("O'Brien"));
        }

        [Fact]
        public void InvalidatedOrDeletedItemsLeaveTheListings()
        {
            Map kept = controller.SaveMap(NewMap("Kept"), admin);
            Map invalid = controller.SaveMap(NewMap("Invalid"), admin);
            Map deleted = controller.SaveMap(NewMap("Deleted"), admin);
            Point point = controller.SavePoint(new Point { Name = "Gone", Latitude = 46.5, Longitude = 18.5 }, admin);

            // InvalidateMap returns the map with Valid set to false.
            Assert.False(controller.InvalidateMap(invalid, admin).Valid);
            controller.DeleteMap(deleted);
            controller.InvalidatePoint(point, admin);

            Assert.Equal(new[] { "Kept" }, Names(controller.LoadMapsWithoutPicture()));
            // Once a map is invalidated, its name is free again.
            Assert.True(controller.CheckMapFree("Invalid"));
            // LoadMap by Id still returns an invalidated map.
            Assert.False(controller.LoadMap(invalid.Id).Valid);
            // A deleted map is gone entirely, and loading it throws with the message "No record
            // found".
            Assert.Equal("No record found", Assert.Throws<System.Exception>(() => controller.LoadMap(deleted.Id)).Message);
            Assert.Empty(controller.LoadPoints());
            // The invalidated point lies inside Kept's bounds but is still left out.
            Assert.Empty(controller.LoadPointsOnMap(kept));
            Assert.True(controller.CheckPointNameFree("Gone"));
        }
    }
}
