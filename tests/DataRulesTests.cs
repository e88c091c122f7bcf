using System;
using System.Collections.Generic;
using Xunit;
using Desktop = RAPTDesktopDataStructure;
using Mobile = SybeRenDataStructure;

namespace Tests
{
    /// <summary>
    /// The rules that the data objects rest on, desktop and mobile.
    /// </summary>
    public class DataRulesTests
    {
        /// <summary>
        /// The user with id 1 on the fresh database, used by the tests as creator and saver.
        /// </summary>
        readonly Desktop.User admin;

        public DataRulesTests()
        {
            // Each Start builds a new server with its own Database, so rows written by one test
            // are not seen by the next.
            Db.Start();
            admin = Desktop.User.LoadFromDb(1, "", 0);
        }

        [Fact]
        public void AnUnsetDateIsStoredAs1900AndATripWithoutApproverLoadsNone()
        {
            Desktop.Trip trip = DesktopDataTests.NewTrip(admin, admin, false);

            // Reloading by id, rather than using the object NewTrip returned, checks what the
            // stored row turns into.
            Desktop.Trip loaded = Desktop.Trip.LoadFromDb(trip.Id, "", 0);
            Assert.Null(loaded.ApprovedBy);
            Assert.Null(loaded.ValidateBy);
            Assert.Equal(new DateTime(1900, 1, 1), loaded.ApprovedDateTime);
            Assert.Equal(new DateTime(1900, 1, 1), loaded.FinishedDateTime);
            ulong lastStop = loaded.TripPoints[2].Id;
            // Reads the raw row through the connection, bypassing the data objects. The column
            // itself must hold 1900-01-01, while both TripPoint classes must turn that value into
            // DateTime.MinValue.
            object stored = SqlDbConnection.DbConnection.GetInstance().DoExecProcedureDict("trippoints_sel_sp", "ONE", lastStop.ToString())[0]["throughfaredatetime"];
            Assert.Equal(new DateTime(1900, 1, 1), stored);
            Assert.Equal(DateTime.MinValue, Desktop.TripPoint.LoadFromDb(lastStop, "", 0).ThroughfareDateTime);
            Assert.Equal(DateTime.MinValue, Mobile.TripPoint.LoadFromDb(lastStop, "", 0).ThroughfareDateTime);
            Assert.Null(Mobile.Trip.LoadFromDb(trip.Id, "", 0).ApprovedBy);
        }

        [Fact]
        public void LicencesKeepTheirFormOverRepeatedSaves()
        {
            // The vehicle of a new trip is reloaded, so the licence list starts from stored data.
            Desktop.Vehicle vehicle = Desktop.Vehicle.LoadFromDb(DesktopDataTests.NewTrip(admin, admin, false).TripVehicle.Id, "", 0);
            vehicle.DrivingLicenses = new List<string> { "B", "BE", "C" };
            vehicle.Save("", admin, Desktop.Item.SaveType.EDIT);
            vehicle = Desktop.Vehicle.LoadFromDb(vehicle.Id, "", 0);
            // Saving, reloading and saving again, first from desktop and then from mobile, must
            // leave the list as it was. A form written by one save and read back must survive
            // being written again by either side.
            vehicle.Save("", admin, Desktop.Item.SaveType.EDIT);
            Mobile.Vehicle mobile = Mobile.Vehicle.LoadFromDb(vehicle.Id, "", 0);
            mobile.Save("", Mobile.User.LoadFromDb(1, "", 0), Mobile.Item.SaveType.EDIT);

            Assert.Equal(new[] { "B", "BE", "C" }, Desktop.Vehicle.LoadFromDb(vehicle.Id, "", 0).DrivingLicenses);
            // A user from NewUser, edited on desktop, must read back on mobile with licences B and
            // C.
            Desktop.User user = DesktopDataTests.NewUser(admin, "licences");
            user.Save("", admin, Desktop.Item.SaveType.EDIT);
            Assert.Equal(new[] { "B", "C" }, Mobile.User.LoadFromDb(user.Id, "", 0).DrivingLicense);
        }

        [Fact]
        public void AMobileEditKeepsTheStoredPicture()
        {
            Desktop.User user = DesktopDataTests.NewUser(admin, "pictured");
            user.Picture = Db.Picture(System.Drawing.Color.Red);
            user.Save("", admin, Desktop.Item.SaveType.EDIT);

            Mobile.User mobile = Mobile.User.LoadFromDb(user.Id, "", 0);
            mobile.City = "Baja";
            // The mobile user is passed as its own editor.
            mobile.Save("", mobile, Mobile.Item.SaveType.EDIT);

            Desktop.User loaded = Desktop.User.LoadFromDb(user.Id, "", 0);
            Assert.Equal("Baja", loaded.City);
            // Db.Picture makes an 8 by 6 bitmap, so a width of 8 after the mobile save shows the
            // stored picture was kept.
            Assert.Equal(8, loaded.Picture.Width);
        }

        [Fact]
        public void LoadingAMissingIdThrowsNoRecordFound()
        {
            // Assert.Throws checks the exact type, so each loader, on both sides, must throw a
            // plain Exception with exactly this message for id 99, which the fresh database does
            // not hold.
            Assert.Equal("No record found", Assert.Throws<Exception>(() => Desktop.Vehicle.LoadFromDb(99, "", 0)).Message);
            Assert.Equal("No record found", Assert.Throws<Exception>(() => Desktop.Map.LoadFromDbWithoutPicture(99, "", 0)).Message);
            Assert.Equal("No record found", Assert.Throws<Exception>(() => Mobile.User.LoadFromDb(99, "", 0)).Message);
            Assert.Equal("No record found", Assert.Throws<Exception>(() => Mobile.Trip.LoadFromDb(99, "", 0)).Message);
        }

        [Fact]
        public void ContainsSearchesTheShownFieldsCaseSensitively()
        {
            Desktop.User user = new Desktop.User { Surname = "Toth", Email = "t@x.hu", PostCode = 11200, Login = "toth" };
            // Matches are substrings of the shown fields, numbers included. "t@x" is found in
            // Email and "12" in PostCode 11200. "tot" is found in Login "toth", since Surname
            // "Toth" differs in case.
            Assert.True(user.Contains("t@x") && user.Contains("12") && user.Contains("tot"));
            // "TOTH" fails because the match is case sensitive, and "Budapest" is in no field.
            Assert.False(user.Contains("TOTH") || user.Contains("Budapest"));
            Mobile.User mobileUser = new Mobile.User { BirthNo = "850101", HouseNo = 7 };
            // "8501" comes from BirthNo and "7" from HouseNo; "9" is in neither.
            Assert.True(mobileUser.Contains("8501") && mobileUser.Contains("7"));
            Assert.False(mobileUser.Contains("9"));

            Desktop.Vehicle vehicle = new Desktop.Vehicle { Mark = "Volvo", Type = "FH", RegistrationMark = "R-1", Insurance = "", Year = 2011, Category = new Desktop.VehicleCategory { Category = "C1" } };
            vehicle.DrivingLicenses.Add("CE");
            // "C1" is found through the category, "CE" through the licence list and "2011" through
            // Year; "volvo" fails on case.
            Assert.True(vehicle.Contains("C1") && vehicle.Contains("CE") && vehicle.Contains("2011"));
            Assert.False(vehicle.Contains("volvo"));

            Mobile.Trip trip = new Mobile.Trip { Purpose = "", FinalKilometerReading = 4321 };
            trip.TripPoints.Add(new Mobile.TripPoint { ThroughfarePoint = new Mobile.Point { Name = "Gyor" } });
            // "432" is part of the reading 4321, and "Gyor" is the name of a trip point's point.
            Assert.True(trip.Contains("432") && trip.Contains("Gyor"));
            Assert.False(trip.Contains("Sopron"));
            // Reading these three on a bare Trip must not throw, and together they make an empty
            // string.
            Assert.Equal("", new Desktop.Trip().StartPoint + new Desktop.Trip().DriverName + new Desktop.Trip().VehicleName);
        }

        [Fact]
        public void DmsConversionsKeepTheOrientationAndRefuseAnUnknownOne()
        {
            int deg, min;
            double sec;
            string orientation;
            // -18.51 as a longitude (false): 0.51° is 30.6′, so 30 minutes and 0.6 × 60 = 36
            // seconds, with W for the negative sign.
            Desktop.Point.DecimalDegtoDMS(-18.51, false, out deg, out min, out sec, out orientation);
            Assert.Equal(new object[] { 18, 30, "W" }, new object[] { deg, min, orientation });
            Assert.Equal(36, sec, 6);
            // With true, the same value is a latitude and gives S.
            Assert.Equal("18° 30' 36'' S", Mobile.Point.DecimalDegtoDMSString(-18.51, true));
            // At zero the seconds print as nothing, with N for latitude and E for longitude.
            Assert.Equal("0° 0' '' N", Desktop.Point.DecimalDegtoDMSString(0, true));
            Assert.Equal(new[] { "0° 0' '' N", "0° 0' '' E" }, new[] { Mobile.Point.DecimalDegtoDMSString(0, true), Mobile.Point.DecimalDegtoDMSString(0, false) });
            // W makes the sum negative: 18 + 30/60 + 36/3600 = 18.51.
            Assert.Equal(-18.51, Desktop.Point.DMStoDecimalDeg(18, 30, 36, "W"), 10);
            // A lowercase letter, an unknown letter, an empty string and a two-letter orientation
            // are each refused with ArgumentException, on Point and Map of both sides.
            Assert.Throws<ArgumentException>(() => Desktop.Point.DMStoDecimalDeg(1, 0, 0, "n"));
            Assert.Throws<ArgumentException>(() => Mobile.Point.DMStoDecimalDeg(1, 0, 0, "X"));
            Assert.Throws<ArgumentException>(() => Desktop.Map.DMStoDecimalDeg(1, 0, 0, ""));
            Assert.Throws<ArgumentException>(() => Mobile.Map.DMStoDecimalDeg(1, 0, 0, "NE"));
        }

        [Fact]
        public void DistanceAndCircleHoldAtTheEdge()
        {
            // At latitude 0.08 the cosine of a point's distance to itself rounds just above 1.
            Assert.Equal(0, Desktop.Point.distance(0.08, 18.2333, 0.08, 18.2333, 'K'));
            // One degree of latitude is expected as 69.09 statute miles ('M') and 60 nautical
            // miles ('N').
            Assert.Equal(69.09, Mobile.Point.distance(0, 0, 1, 0, 'M'), 2);
            Assert.Equal(60, Mobile.Point.distance(0, 0, 1, 0, 'N'), 0);
            Mobile.Point point = new Mobile.Point { Latitude = 0.08, Longitude = 18.2333, Circle = 0 };
            // A circle of 0 still contains the point itself.
            Assert.True(point.IsPositionInCircle(0.08, 18.2333));
            point.Circle = 10;
            // 9.99 and 10.01 divided by 111.2, about the kilometres in one degree, put the
            // position just inside and just outside a circle of 10.
            Assert.True(point.IsPositionInCircle(0.08 + 9.99 / 111.2, 18.2333));
            Assert.False(point.IsPositionInCircle(0.08 + 10.01 / 111.2, 18.2333));
        }
    }
}
