/*
 * Round-trips the mobile data types through Db the same way as the desktop tests, with user 1 as
 * editor. Some mobile loads differ from the desktop ones. A mobile User load returns no picture
 * even though the picture is stored, which the test confirms by loading the same Id through the
 * desktop User type. The mobile Point adds IsPositionInCircle, and the trip test saves its stops
 * in Seqno order with a single path log entry.
 */
using System;
using System.Collections.Generic;
using SybeRenDataStructure;
using Xunit;
using Point = SybeRenDataStructure.Point;
using SaveType = SybeRenDataStructure.Item.SaveType;

namespace Tests
{
    /// <summary>
    /// The mobile data objects through the SQL Server stand-in.
    /// </summary>
    public class MobileDataTests
    {
        readonly User admin;

        public MobileDataTests()
        {
            Db.Start();
            admin = User.LoadFromDb(1, "", 0);
        }

        [Fact]
        public void UserSavedNewAndEditedLoadsBack()
        {
            // Dispatcher is set and Driver left false, so the load can show both flags are kept
            // apart.
            User user = new User { Login = "bela", Surname = "Nagy", Name = "Bela", PhoneNo = "+36 1 234", Dispatcher = true };
            user.DrivingLicense = new List<string> { "B", "D" };
            user.Picture = Db.Picture(System.Drawing.Color.Blue);
            user.Save("", admin, SaveType.NEW);
            user.Street = "Fo utca";
            user.Save("", admin, SaveType.EDIT);

            User loaded = User.LoadFromDb(user.Id, "", 0);
            Assert.Equal(new[] { "bela", "Nagy", "Bela", "Fo utca", "+36 1 234" }, new[] { loaded.Login, loaded.Surname, loaded.Name, loaded.Street, loaded.PhoneNo });
            Assert.True(loaded.Dispatcher && !loaded.Driver);
            Assert.Equal("B, D", loaded.DrivingLicensesString);
            // The picture was saved, but the mobile User load does not return it.
            Assert.Null(loaded.Picture);
            Assert.True(loaded.Contains("234"));
            // The picture goes in with the new user and stays through the mobile edit.
            Assert.Equal(8, RAPTDesktopDataStructure.User.LoadFromDb(user.Id, "", 0).Picture.Width);
        }

        [Fact]
        public void VehicleWithCategoryAndMaintenanceLoadsBack()
        {
            VehicleCategory category = new VehicleCategory { Category = "D", Description = "Bus", TechnicalControlFirst = 1, TechnicalControlPeriod = 1 };
            category.Save("", admin, SaveType.NEW);
            Vehicle vehicle = new Vehicle { Mark = "Ikarus", Type = "415", Category = category, RegistrationMark = "BUS-001", Insurance = "Generali", KilometerReading = 5, Year = 1995 };
            vehicle.DrivingLicenses = new List<string> { "D", "D1" };
            vehicle.Save("", admin, SaveType.NEW);
            VehicleMaintainance maintenance = new VehicleMaintainance { MaintainanceMan = admin, MaintainanceDate = new DateTime(2026, 2, 1), Notes = "Tyres", KilometerReading = 4 };
            // The vehicle must be saved before the maintenance record that takes it as an
            // argument.
            maintenance.Save("", admin, SaveType.NEW, vehicle);

            Vehicle loaded = Vehicle.LoadFromDb(vehicle.Id, "", 0);
            Assert.Equal("D", loaded.CategoryName);
            Assert.Equal(new[] { "D", "D1" }, loaded.DrivingLicenses);
            Assert.Equal("D, D1", loaded.DrivingLicensesString);
            Assert.True(loaded.Contains("BUS") && !loaded.Contains("Volvo"));
            // The maintenance record is loaded on its own by Id, not through the vehicle.
            VehicleMaintainance loadedMaintenance = VehicleMaintainance.LoadFromDb(maintenance.Id, "", 1);
            Assert.Equal("Tyres", loadedMaintenance.Notes);
            Assert.Equal("Administrator (1)", loadedMaintenance.MaintainanceManName);
            // D sorts after C, so the result is positive.
            Assert.True(category.CompareTo(new VehicleCategory { Category = "C" }) > 0);
        }

        [Fact]
        public void PointLoadsBackAndTellsWhetherAPositionIsInItsCircle()
        {
            // 45 + 59/60 + 24/3600 = 45 + 0.983333 + 0.006667 = 45.99.
            Point point = new Point { Name = "Mohacs", Latitude = Point.DMStoDecimalDeg(45, 59, 24, "N"), Longitude = 18.68, Circle = 3 };
            point.Save("", admin, SaveType.NEW);

            Point loaded = Point.LoadFromDb(point.Id, "", 0);
            Assert.Equal("Mohacs", loaded.Name);
            Assert.Equal(45.99, loaded.Latitude, 10);
            Assert.Equal("45° 59' 24'' N", loaded.LatitudeString);
            // 46.0 lies 0.01 degrees north of the stored 45.99 and falls inside radius 3; 46.1
            // lies 0.11 degrees north and falls outside.
            Assert.True(loaded.IsPositionInCircle(46.0, 18.68));
            Assert.False(loaded.IsPositionInCircle(46.1, 18.68));
        }

        [Fact]
        public void MapLoadsBackWithAndWithoutPicture()
        {
            Map map = new Map { Name = "Tolna", MaxLatitude = 46.8, MinLatitude = 46.2, MaxLongitude = 19, MinLongitude = 18.2, Picture = Db.Picture(System.Drawing.Color.Green) };
            map.Save("", admin, SaveType.NEW);

            Map loaded = Map.LoadFromDb(map.Id, "", 1);
            Assert.Equal(new[] { 46.8, 46.2, 19, 18.2 }, new[] { loaded.MaxLatitude, loaded.MinLatitude, loaded.MaxLongitude, loaded.MinLongitude });
            Assert.Equal(8, loaded.Picture.Width);
            Assert.Null(Map.LoadFromDbWithoutPicture(map.Id, "", 0).Picture);
            // The hemisphere letter E keeps the result positive: 18 + 30/60 = 18.5.
            Assert.Equal(18.5, Map.DMStoDecimalDeg(18, 30, 0, "E"));
        }

        [Fact]
        public void TripLoadsBackWithItsPointsAndPathLog()
        {
            VehicleCategory category = new VehicleCategory { Category = "B", Description = "Car" };
            category.Save("", admin, SaveType.NEW);
            Vehicle vehicle = new Vehicle { Mark = "Lada", Type = "2107", Category = category, RegistrationMark = "LAD-007", Insurance = "" };
            vehicle.Save("", admin, SaveType.NEW);
            Trip trip = new Trip { TripVehicle = vehicle, Driver = admin, Purpose = "Post", PlannedDateTimeBegin = new DateTime(2026, 6, 1, 7, 0, 0), PlannedDateTimeEnd = new DateTime(2026, 6, 1, 9, 0, 0) };
            trip.Save("", admin, SaveType.NEW);
            string[] names = { "Baja", "Bacsalmas" };
            for (int i = 0; i < names.Length; i++)
            {
                Point point = new Point { Name = names[i], Latitude = 46.1, Longitude = 19, Circle = 1 };
                point.Save("", admin, SaveType.NEW);
                // Seqno i + 1 makes the first saved stop the start point and the last saved stop
                // the end point.
                new TripPoint { ThroughfarePoint = point, Seqno = i + 1, ThroughfareDateTime = new DateTime(2026, 6, 1, 8, 0, 0) }.Save("", trip, admin, SaveType.NEW);
            }
            new PathLogPoint { Latitude = 46.1, Longitude = 19, ThroughfareDateTime = new DateTime(2026, 6, 1, 7, 30, 0) }.Save("", trip, admin, SaveType.NEW);

            Trip loaded = Trip.LoadFromDb(trip.Id, "", 0);
            Assert.Equal("Baja", loaded.StartPoint);
            Assert.Equal("Bacsalmas", loaded.EndPoint);
            Assert.Equal(new DateTime(2026, 6, 1, 8, 0, 0), loaded.TripPoints[0].ThroughfareDateTime);
            Assert.Equal(46.1, Assert.Single(loaded.PathLog).Latitude);
            // For user 1 the mobile DriverName has a space before the parenthesis.
            Assert.Equal("Administrator (1)", loaded.DriverName);
            Assert.Equal("Lada 2107 LAD-007", loaded.VehicleName);
            // Contains matches both the trip purpose and the vehicle's registration mark.
            Assert.True(loaded.Contains("Post") && loaded.Contains("LAD"));
        }
    }
}
