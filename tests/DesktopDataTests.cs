/*
 * Round-trips each desktop data type through Db. Every test saves objects with Save, passing the
 * admin user loaded in the constructor, then loads them back with LoadFromDb and compares stored
 * fields, derived strings and helper calculations. xUnit builds a new instance for each test, so
 * each test runs after its own Db.Start call. NewUser and NewTrip build shared fixtures. NewTrip
 * saves objects in the order their references need: category, vehicle and trip first, then points
 * with their trip points, then path log entries.
 */
using System;
using System.Collections.Generic;
using Color = System.Drawing.Color;
using RAPTDesktopDataStructure;
using Xunit;
using Point = RAPTDesktopDataStructure.Point;
using SaveType = RAPTDesktopDataStructure.Item.SaveType;

namespace Tests
{
    /// <summary>
    /// The desktop data objects through the SQL Server stand-in.
    /// </summary>
    public class DesktopDataTests
    {
        /// <summary>
        /// User 1, loaded after Db.Start. It is passed as the editing user to every Save, and the
        /// loads expect it back as creator or editor with login admin.
        /// </summary>
        readonly User admin;

        public DesktopDataTests()
        {
            Db.Start();
            admin = User.LoadFromDb(1, "", 0);
        }

        /// <summary>
        /// Saves a driver with two licences as SaveType.NEW and returns it. Callers then use its
        /// Id, which only exists after that save.
        /// </summary>
        internal static User NewUser(User admin, string login)
        {
            User user = new User { Login = login, Surname = "Kovacs", Name = "Anna", City = "Pecs", PostCode = 7621, HouseNo = 12, Driver = true };
            user.DrivingLicense = new List<string> { "B", "C" };
            user.Save("", admin, SaveType.NEW);
            return user;
        }

        [Fact]
        public void UserSavedNewAndEditedLoadsBackWithLicencesAndPicture()
        {
            // The user is saved twice, first NEW and then EDIT with a picture and email added, so
            // the load by the same Id must show the edited fields.
            User user = NewUser(admin, "anna");
            user.Picture = Db.Picture(Color.Red);
            user.Email = "anna@example.org";
            user.Save("", admin, SaveType.EDIT);

            User loaded = User.LoadFromDb(user.Id, "", 1);
            Assert.Equal(new[] { "anna", "Kovacs", "Anna", "Pecs", "anna@example.org" }, new[] { loaded.Login, loaded.Surname, loaded.Name, loaded.City, loaded.Email });
            Assert.Equal(7621, loaded.PostCode);
            Assert.True(loaded.Driver && !loaded.Administrator);
            Assert.Equal(new[] { "B", "C" }, loaded.DrivingLicense);
            // DrivingLicensesString joins the list with comma and space, so B and C give "B, C".
            Assert.Equal("B, C", loaded.DrivingLicensesString);
            // The image from Db.Picture comes back 8 pixels wide, which shows the picture was
            // stored and read back.
            Assert.Equal(8, loaded.Picture.Width);
            Assert.Equal("admin", loaded.CreateBy.Login);
            // Contains matches part of a field: "Pec" is found inside the saved city.
            Assert.True(loaded.Contains("Pec"));
        }

        [Fact]
        public void VehicleWithCategoryAndMaintenanceLoadsBack()
        {
            VehicleCategory category = new VehicleCategory(0, "C", "Lorry", 1, 2, null, DateTime.Now, null, DateTime.Now, true);
            category.Save("", admin, SaveType.NEW);
            Vehicle vehicle = new Vehicle { Mark = "Ikarus", Type = "280", Category = category, RegistrationMark = "ABC-123", Insurance = "Allianz", KilometerReading = 1000, Year = 1990 };
            vehicle.DrivingLicenses = new List<string> { "B", "C" };
            vehicle.Save("", admin, SaveType.NEW);
            // Maintenance is saved with the vehicle as an extra argument, which links the record
            // to it; the vehicle therefore has to be saved first.
            VehicleMaintainance maintenance = new VehicleMaintainance { MaintainanceMan = admin, MaintainanceDate = new DateTime(2026, 3, 1), Notes = "Oil", KilometerReading = 900 };
            maintenance.Save("", admin, SaveType.NEW, vehicle);

            Vehicle loaded = Vehicle.LoadFromDb(vehicle.Id, "", 1);
            Assert.Equal("C", loaded.CategoryName);
            Assert.Equal("Lorry", loaded.Category.Description);
            Assert.Equal(new[] { "B", "C" }, loaded.DrivingLicenses);
            Assert.Equal("B, C", loaded.DrivingLicensesString);
            // The expected value is the in-memory vehicle's own LastTechnicalControlDate, not a
            // fixed date, so the check holds however that value is derived.
            Assert.Equal(vehicle.LastTechnicalControlDate, loaded.LastTechnicalControlDate);
            // Assert.Single fails unless exactly one maintenance record is loaded with the
            // vehicle.
            VehicleMaintainance loadedMaintenance = Assert.Single(loaded.Maintainances);
            Assert.Equal("Oil", loadedMaintenance.Notes);
            Assert.Equal(new DateTime(2026, 3, 1), loadedMaintenance.MaintainanceDate);
            // MaintainanceManName is the user's name followed by the Id in parentheses after a
            // space: user 1 gives "Administrator (1)".
            Assert.Equal("Administrator (1)", loadedMaintenance.MaintainanceManName);
            Assert.True(loaded.Contains("ABC"));
            // CompareTo orders by the Category text, so C before D gives a negative result.
            Assert.True(category.CompareTo(new VehicleCategory { Category = "D" }) < 0);
        }

        [Fact]
        public void PointLoadsBackAndConvertsBetweenDmsAndDegrees()
        {
            // DMStoDecimalDeg adds degrees, minutes/60 and seconds/3600: 46 + 4/60 + 21.36/3600 =
            // 46 + 0.066667 + 0.005933 = 46.0726.
            Point point = new Point { Name = "Pecs", Latitude = Point.DMStoDecimalDeg(46, 4, 21.36, "N"), Longitude = 18.2333, Circle = 5 };
            point.Save("", admin, SaveType.NEW);

            Point loaded = Point.LoadFromDb(point.Id, "", 1);
            Assert.Equal("Pecs", loaded.Name);
            Assert.Equal(46.0726, loaded.Latitude, 10);
            Assert.Equal(5f, loaded.Circle);
            // LatitudeString turns the decimal value back into degrees, minutes, seconds and
            // hemisphere: 46.0726 gives 46° 4' 21.36'' N.
            Assert.Equal("46° 4' 21.36'' N", loaded.LatitudeString);
            double x, y;
            // The circle radius is converted to degrees. The latitude span is 5/111.12 ≈ 0.045.
            // The longitude span is also divided by the cosine of the latitude, because degrees of
            // longitude get shorter away from the equator.
            loaded.GetDecimalDegCircle(out x, out y);
            Assert.Equal(5 / 111.12, y, 10);
            Assert.Equal(5 / (111.12 * Math.Cos(46.0726 * Math.PI / 180)), x, 10);
            // With unit 'K', one degree of latitude along the same meridian comes to about 111.2
            // km.
            Assert.Equal(111.2, Point.distance(46, 18, 47, 18, 'K'), 1);
        }

        [Fact]
        public void MapLoadsBackWithAndWithoutPicture()
        {
            Map map = new Map { Name = "Baranya", MaxLatitude = 46.5, MinLatitude = 45.5, MaxLongitude = 19, MinLongitude = 17.5, Picture = Db.Picture(Color.Blue) };
            map.Save("", admin, SaveType.NEW);

            Map loaded = Map.LoadFromDb(map.Id, "", 1);
            Assert.Equal(new[] { 46.5, 45.5, 19, 17.5 }, new[] { loaded.MaxLatitude, loaded.MinLatitude, loaded.MaxLongitude, loaded.MinLongitude });
            Assert.Equal(6, loaded.Picture.Height);
            Assert.Equal("admin", loaded.LastEditBy.Login);
            // LoadFromDbWithoutPicture leaves Picture null, while LoadFromDb fills it.
            Assert.Null(Map.LoadFromDbWithoutPicture(map.Id, "", 0).Picture);
            // The hemisphere letter S makes the result negative: 45 + 30/60 = 45.5, so -45.5.
            Assert.Equal(-45.5, Map.DMStoDecimalDeg(45, 30, 0, "S"));
        }

        /// <summary>
        /// Builds a trip whose stops are saved in reverse Seqno order and whose path log entries
        /// are saved later-time first. TripLoadsBackWithItsPointsAndPathLog uses this to check that
        /// loading puts both lists in order.
        /// </summary>
        internal static Trip NewTrip(User admin, User driver, bool approved)
        {
            VehicleCategory category = new VehicleCategory(0, "B", "Car", 4, 2, null, DateTime.Now, null, DateTime.Now, true);
            category.Save("", admin, SaveType.NEW);
            Vehicle vehicle = new Vehicle { Mark = "Skoda", Type = "Octavia", Category = category, RegistrationMark = "XYZ-987", Insurance = "", Year = 2020 };
            vehicle.Save("", admin, SaveType.NEW);
            Trip trip = new Trip { TripVehicle = vehicle, Driver = driver, Purpose = "Delivery", ApproximateDistance = 60, FinalKilometerReading = 1234 };
            trip.PlannedDateTimeBegin = new DateTime(2026, 5, 4, 8, 0, 0);
            trip.PlannedDateTimeEnd = new DateTime(2026, 5, 4, 12, 0, 0);
            // Only an approved trip gets ApprovedBy and ApprovedDateTime; without approval those
            // stay unset.
            if (approved)
            {
                trip.Approved = true;
                trip.ApprovedBy = admin;
                trip.ApprovedDateTime = new DateTime(2026, 5, 3, 9, 0, 0);
            }
            trip.Save("", admin, SaveType.NEW);
            string[] names = { "Pecs", "Mohacs", "Szekszard" };
            for (int i = 0; i < names.Length; i++)
            {
                // Latitudes step down by 0.1 per stop (46, 45.9, 45.8), so the points are
                // distinct.
                Point point = new Point { Name = names[i], Latitude = 46 - i * 0.1, Longitude = 18.5, Circle = 2 };
                point.Save("", admin, SaveType.NEW);
                // Saved out of order: the last stop first.
                TripPoint tripPoint = new TripPoint { ThroughfarePoint = point, Seqno = 3 - i };
                // The first saved stop (Seqno 3, the end point) gets no passage time. i = 1 gets
                // 10:30 and i = 2 gets 9:30.
                if (i > 0)
                    tripPoint.ThroughfareDateTime = new DateTime(2026, 5, 4, 11 - i, 30, 0);
                tripPoint.Save("", trip, admin, SaveType.NEW);
            }
            // Minutes 40 and 10 are saved in that order, against time order.
            foreach (int minute in new[] { 40, 10 })
                new PathLogPoint { Latitude = 46, Longitude = 18.5, ThroughfareDateTime = new DateTime(2026, 5, 4, 9, minute, 0) }.Save("", trip, admin, SaveType.NEW);
            return trip;
        }

        [Fact]
        public void TripLoadsBackWithItsPointsAndPathLog()
        {
            User driver = NewUser(admin, "driver");
            Trip trip = NewTrip(admin, driver, true);

            Trip loaded = Trip.LoadFromDb(trip.Id, "", 1);
            // Loaded stops follow Seqno, not save order: Szekszard 1, Mohacs 2, Pecs 3.
            Assert.Equal(new[] { "Szekszard", "Mohacs", "Pecs" }, loaded.TripPoints.ConvertAll(p => p.PointName));
            Assert.Equal("Szekszard", loaded.StartPoint);
            Assert.Equal("Pecs", loaded.EndPoint);
            // The stop saved without a passage time loads as DateTime.MinValue.
            Assert.Equal(DateTime.MinValue, loaded.TripPoints[2].ThroughfareDateTime);
            Assert.Equal(new DateTime(2026, 5, 4, 9, 30, 0), loaded.TripPoints[0].ThroughfareDateTime);
            // PathLog comes back in time order, 10 before 40, although 40 was saved first.
            Assert.Equal(new[] { 10, 40 }, loaded.PathLog.ConvertAll(p => p.ThroughfareDateTime.Minute));
            // DriverName is surname, space, name, then the Id in parentheses with no space before
            // it, unlike MaintainanceManName.
            Assert.Equal("Kovacs Anna(" + driver.Id + ")", loaded.DriverName);
            Assert.Equal("Skoda Octavia XYZ-987", loaded.VehicleName);
            Assert.Equal("admin", loaded.ApprovedBy.Login);
            Assert.Equal(new DateTime(2026, 5, 4, 12, 0, 0), loaded.PlannedDateTimeEnd);
            // Contains matches the start point but not the middle stop.
            Assert.True(loaded.Contains("Szeksz") && !loaded.Contains("Mohacs"));
        }
    }
}
