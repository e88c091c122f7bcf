// Example for the libraries: records saved through the desktop
// data objects, listed through the maps and cities controller, loaded again on the mobile side and
// written as the three reports. Usage: Records <server,port> <output folder> <password>
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using MD5;
using RAPTDesktopDataStructure;
using RAPTDesktopMapsCitiesModule.Controller;
using RAPTDesktopReportGeneratorModule;
using SaveType = RAPTDesktopDataStructure.Item.SaveType;

namespace Records
{
    static class Program
    {
        static void Main(string[] args)
        {
            // The three arguments are read by position and none is checked, so a run with fewer
            // than three ends in an IndexOutOfRangeException at the first one missing; the first
            // is spliced into the connection string unchanged.
            string connectionString = "Data Source=" + args[0] + ";Initial Catalog=rapt;User ID=sa;Password=sa";
            new SqlDbConnection.DbConnection(connectionString);
            new SqlDbConnectionMobile.DbConnection(connectionString);
            // CreateDirectory also succeeds when the folder already exists, and FullName makes it
            // absolute, so every report path printed below is absolute even for a relative
            // argument.
            string output = Directory.CreateDirectory(args[1]).FullName;
            User admin = User.LoadFromDb(1, "", 0);

            // The password is stored hashed, so the value printed for the user is the hash and not
            // the third argument.
            User driver = new User { Login = "driver", Surname = "Kovacs", Name = "Anna", Driver = true, Password = Md5.HashString(args[2]) };
            driver.DrivingLicense = new List<string> { "B", "C" };
            driver.Save("", admin, SaveType.NEW);
            Console.WriteLine("User " + driver.Id + ": " + driver.Login + ", password " + driver.Password + ", licences " + driver.DrivingLicensesString);

            VehicleCategory category = new VehicleCategory(0, "B", "Car", 4, 2, null, DateTime.Now, null, DateTime.Now, true);
            category.Save("", admin, SaveType.NEW);
            Vehicle vehicle = new Vehicle { Mark = "Skoda", Type = "Octavia", Category = category, RegistrationMark = "XYZ-987", Insurance = "Allianz", KilometerReading = 15000, Year = 2020 };
            // The vehicle asks for licence B, which the driver saved above holds.
            vehicle.DrivingLicenses.Add("B");
            vehicle.Save("", admin, SaveType.NEW);
            VehicleMaintainance maintenance = new VehicleMaintainance { MaintainanceMan = admin, MaintainanceDate = DateTime.Today, Notes = "Oil change", KilometerReading = 15000 };
            maintenance.Save("", admin, SaveType.NEW, vehicle);
            // Loading the vehicle again replaces the object built in memory, so the category name
            // and the maintenance list printed next come from the stored rows; the index 0 relies
            // on the maintenance saved just above.
            vehicle = Vehicle.LoadFromDb(vehicle.Id, "", 1);
            Console.WriteLine("Vehicle " + vehicle.Id + ": " + vehicle.Mark + " " + vehicle.Type + ", category " + vehicle.CategoryName + ", maintenances " + vehicle.Maintainances.Count + " by " + vehicle.Maintainances[0].MaintainanceManName);

            Point pecs = new Point { Name = "Pecs", Latitude = 46.0727, Longitude = 18.2323, Circle = 5 };
            pecs.Save("", admin, SaveType.NEW);
            // 45 degrees 59 minutes 24 seconds north is 45.99 decimal degrees.
            Point mohacs = new Point { Name = "Mohacs", Latitude = Point.DMStoDecimalDeg(45, 59, 24, "N"), Longitude = 18.68, Circle = 3 };
            mohacs.Save("", admin, SaveType.NEW);
            // Both points lie inside these bounds (latitudes 46.0727 and 45.99, longitudes 18.2323
            // and 18.68), so the listing of points on this map below is expected to show both.
            Map map = new Map { Name = "Baranya", MaxLatitude = 46.2, MinLatitude = 45.8, MaxLongitude = 18.8, MinLongitude = 18 };
            map.Save("", admin, SaveType.NEW);
            Console.WriteLine("Points " + pecs.Id + " and " + mohacs.Id + " (" + mohacs.LatitudeString + "), " + Point.distance(pecs.Latitude, pecs.Longitude, mohacs.Latitude, mohacs.Longitude, 'K').ToString("0.0") + " km apart; map " + map.Id);

            Trip trip = new Trip { TripVehicle = vehicle, Driver = driver, Purpose = "Delivery", ApproximateDistance = 45, PlannedDateTimeBegin = DateTime.Today.AddHours(8), PlannedDateTimeEnd = DateTime.Today.AddHours(10) };
            trip.Save("", admin, SaveType.NEW);
            // The sequence numbers give the route's order; the second point is saved without a
            // pass-through time.
            new TripPoint { ThroughfarePoint = pecs, Seqno = 1, ThroughfareDateTime = DateTime.Today.AddHours(8) }.Save("", trip, admin, SaveType.NEW);
            new TripPoint { ThroughfarePoint = mohacs, Seqno = 2 }.Save("", trip, admin, SaveType.NEW);
            new PathLogPoint { Latitude = 46.02, Longitude = 18.45, ThroughfareDateTime = DateTime.Today.AddHours(8.5) }.Save("", trip, admin, SaveType.NEW);
            trip = Trip.LoadFromDb(trip.Id, "", 1);
            Console.WriteLine("Trip " + trip.Id + ": " + trip.DriverName + ", " + trip.VehicleName + ", " + trip.StartPoint + " - " + trip.EndPoint + ", path log " + trip.PathLog.Count);

            ControllerMapsCities controller = new ControllerMapsCities();
            // Each name tested here is already in use by the map it comes from.
            foreach (Map listed in controller.LoadMaps())
                Console.WriteLine("Map " + listed.Id + ": " + listed.Name + ", free name: " + controller.CheckMapFree(listed.Name));
            foreach (Point listed in controller.LoadPointsOnMap(map))
                Console.WriteLine("Point on the map: " + listed.Name + " " + listed.LatitudeString + " " + listed.LongitudeString);

            // The mobile data structure loads the same trip id, so this line shows the
            // desktop-saved trip as the mobile side reads it.
            SybeRenDataStructure.Trip mobile = SybeRenDataStructure.Trip.LoadFromDb(trip.Id, "", 0);
            Console.WriteLine("Mobile trip " + mobile.Id + ": " + mobile.DriverName + ", " + mobile.StartPoint + " - " + mobile.EndPoint + ", " + mobile.TripPoints.Count + " points, path log " + mobile.PathLog.Count);

            ReportGenerator reports = new ReportGenerator();
            Report(file => reports.TripRecord(trip, file, true), Path.Combine(output, "trip.xls"));
            Report(file => reports.MaintainanceRecord(vehicle, vehicle.Maintainances[0], file), Path.Combine(output, "maintenance.xls"));
            Report(file => reports.TripsFiltred(new List<Trip> { trip }, file), Path.Combine(output, "trips.xls"));
        }

        /// <summary>
        /// Each report is written to the given file; only a Win32Exception is absorbed, so any
        /// other failure stops the program before the path is printed and before later reports run.
        /// </summary>
        static void Report(Action<string> report, string file)
        {
            try
            {
                report(file);
            }
            catch (Win32Exception)
            {
                // The report is written; there is no program here to show it.
            }
            Console.WriteLine("Report: " + file);
        }
    }
}
