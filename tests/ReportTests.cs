/*
 * Runs ReportGenerator's trip record, maintenance record and filtered trip list into .xls files,
 * then reopens each file's first sheet with NPOI and checks single cells by 1-based row and
 * column. Each test instance writes to its own new temp folder. Report runs the generator and
 * treats a Win32Exception, raised by its final step of opening the file, as the normal end.
 * NewTrip builds a trip whose stops are stored out of Seqno order, so the checks show which
 * reports sort stops and which take them as stored.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using RAPTDesktopDataStructure;
using RAPTDesktopReportGeneratorModule;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The reports written through the Excel stand-in, read back with NPOI.
    /// </summary>
    public class ReportTests
    {
        /// <summary>
        /// xUnit makes a new instance per test, so every test gets a folder of its own.
        /// </summary>
        readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        readonly ReportGenerator generator = new ReportGenerator();

        /// <summary>
        /// Runs a report; its last step, opening the file in the user's program, has no program here.
        /// </summary>
        static ISheet Report(Action report, string file)
        {
            try
            {
                // Any exception other than Win32Exception fails the test; the file must be fully
                // written before that final step, since it is read just after.
                report();
            }
            catch (Win32Exception)
            {
            }
            using (FileStream stream = File.OpenRead(file))
                return new HSSFWorkbook(stream).GetSheetAt(0);
        }

        static string Cell(ISheet sheet, int row, int column)
        {
            // A formula cell gives its worked-out text.
            return sheet.GetRow(row - 1)?.GetCell(column - 1)?.StringCellValue;
        }

        static Trip NewTrip(bool finished)
        {
            Trip trip = new Trip
            {
                Driver = new User { Surname = "Kovacs", Name = "Anna" },
                TripVehicle = new Vehicle { Mark = "Skoda", Type = "Octavia", RegistrationMark = "XYZ-987" },
                PlannedDateTimeBegin = new DateTime(2026, 5, 4, 8, 0, 0),
                PlannedDateTimeEnd = new DateTime(2026, 5, 4, 12, 0, 0),
                Finished = finished,
                FinishedDateTime = new DateTime(2026, 5, 4, 11, 45, 0),
                FinalKilometerReading = finished ? 1234 : 0,
            };
            // Stops go in as Seqno 3, 1, 2, so a report sorted by Seqno reads Pecs - Mohacs -
            // Szekszard.
            string[] names = { "Szekszard", "Pecs", "Mohacs" };
            int[] order = { 3, 1, 2 };
            for (int i = 0; i < 3; i++)
            {
                TripPoint stop = new TripPoint { ThroughfarePoint = new Point { Name = names[i] }, Seqno = order[i] };
                if (order[i] < 3)
                    stop.ThroughfareDateTime = new DateTime(2026, 5, 4, 8 + order[i], 0, 0);
                trip.TripPoints.Add(stop);
            }
            return trip;
        }

        [Fact]
        public void TripRecordWithTheStopListing()
        {
            Trip trip = NewTrip(true);
            trip.ApprovedBy = new User { Surname = "Nagy", Name = "Bela" };
            trip.ValidateBy = new User { Surname = "Toth", Name = "Eva" };
            string file = Path.Combine(folder, "trip.xls");

            ISheet sheet = Report(() => generator.TripRecord(trip, file, true), file);
            Assert.Equal(new[] { "Kovacs Anna", "Skoda Octavia", "XYZ-987", "Nagy Bela", "Toth Eva" }, new[] { Cell(sheet, 3, 3), Cell(sheet, 5, 3), Cell(sheet, 7, 3), Cell(sheet, 9, 3), Cell(sheet, 11, 3) });
            Assert.Equal(trip.PlannedDateTimeBegin.ToString(), Cell(sheet, 3, 11));
            Assert.Equal(trip.PlannedDateTimeEnd.ToString(), Cell(sheet, 5, 11));
            Assert.Equal(trip.FinishedDateTime.ToString(), Cell(sheet, 9, 11));
            Assert.Equal("1234", Cell(sheet, 11, 11));
            Assert.Equal("Pecs - Mohacs - Szekszard", Cell(sheet, 17, 6));
            // Row 17 holds the first stop's time; row 19 holds the last stop's, empty here since
            // Seqno 3 has none.
            Assert.Equal(new DateTime(2026, 5, 4, 9, 0, 0).ToString(), Cell(sheet, 17, 2));
            Assert.Null(Cell(sheet, 19, 2));
            // The listing takes every other row from 30, in Seqno order; column 8 is each stop's
            // time.
            Assert.Equal(new[] { "Pecs", "Mohacs", "Szekszard" }, new[] { Cell(sheet, 30, 2), Cell(sheet, 32, 2), Cell(sheet, 34, 2) });
            Assert.Equal(new DateTime(2026, 5, 4, 10, 0, 0).ToString(), Cell(sheet, 32, 8));
            Assert.Null(Cell(sheet, 34, 8));
            Assert.Equal("Trip record", Cell(sheet, 1, 1));
        }

        [Fact]
        public void TripRecordWithoutTheListingOfAnUnfinishedTrip()
        {
            Trip trip = NewTrip(false);
            // Gives the last stop a time, which then shows at row 19.
            trip.TripPoints.Find(p => p.Seqno == 3).ThroughfareDateTime = new DateTime(2026, 5, 4, 11, 30, 0);
            string file = Path.Combine(folder, "trip.xls");

            ISheet sheet = Report(() => generator.TripRecord(trip, file, false), file);
            Assert.Equal("Kovacs Anna", Cell(sheet, 3, 3));
            // No approver was set, and the unfinished trip leaves the finish time empty.
            Assert.Null(Cell(sheet, 9, 3));
            Assert.Null(Cell(sheet, 9, 11));
            Assert.Equal("0", Cell(sheet, 11, 11));
            Assert.Equal("Pecs - Mohacs - Szekszard", Cell(sheet, 17, 6));
            Assert.Equal(new DateTime(2026, 5, 4, 11, 30, 0).ToString(), Cell(sheet, 19, 2));
            // With the listing switched off, its rows stay empty.
            Assert.Null(Cell(sheet, 30, 2));
            Assert.Null(Cell(sheet, 32, 8));
        }

        [Fact]
        public void MaintenanceRecord()
        {
            Vehicle vehicle = new Vehicle { Mark = "Ikarus", Type = "280", RegistrationMark = "BUS-001" };
            VehicleMaintainance maintenance = new VehicleMaintainance { MaintainanceMan = new User { Surname = "Szabo", Name = "Jozsef" }, MaintainanceDate = new DateTime(2026, 3, 1), Notes = "Oil and filters" };
            string file = Path.Combine(folder, "maintenance.xls");

            ISheet sheet = Report(() => generator.MaintainanceRecord(vehicle, maintenance, file), file);
            // The vehicle cell joins mark, type and registration; with no reading set, the reading
            // cell stays empty.
            Assert.Equal(new[] { "Szabo Jozsef", "Ikarus 280 BUS-001", new DateTime(2026, 3, 1).ToShortDateString(), null, "Oil and filters" },
                new[] { Cell(sheet, 4, 5), Cell(sheet, 6, 5), Cell(sheet, 8, 5), Cell(sheet, 10, 5), Cell(sheet, 14, 1) });

            // A minimum date leaves the date cell empty, while a reading of 900 is written.
            maintenance.MaintainanceDate = DateTime.MinValue;
            maintenance.KilometerReading = 900;
            sheet = Report(() => generator.MaintainanceRecord(vehicle, maintenance, file), file);
            Assert.Null(Cell(sheet, 8, 5));
            Assert.Equal("900", Cell(sheet, 10, 5));
        }

        [Fact]
        public void FilteredTripsList()
        {
            Trip finished = NewTrip(true);
            Trip planned = NewTrip(false);
            // Only the planned trip's stops are sorted; the finished one keeps stored order.
            planned.TripPoints.Sort((x, y) => x.Seqno.CompareTo(y.Seqno));
            string file = Path.Combine(folder, "trips.xls");

            ISheet sheet = Report(() => generator.TripsFiltred(new List<Trip> { finished, planned, new Trip { Driver = new User { Surname = "Lone" } } }, file), file);
            // Row 3 shows the list takes the first and last stops as stored (Seqno 3 and 2), not
            // by Seqno: the first has no time, the last passes at 10:00.
            Assert.Equal(new[] { "Kovacs Anna", "Skoda Octavia XYZ-987", "Szekszard", "Mohacs", finished.PlannedDateTimeBegin.ToString(), finished.PlannedDateTimeEnd.ToString(), null, new DateTime(2026, 5, 4, 10, 0, 0).ToString(), "1234" },
                new[] { Cell(sheet, 3, 1), Cell(sheet, 3, 2), Cell(sheet, 3, 3), Cell(sheet, 3, 4), Cell(sheet, 3, 5), Cell(sheet, 3, 6), Cell(sheet, 3, 7), Cell(sheet, 3, 8), Cell(sheet, 3, 9) });
            // The planned trip's reading cell stays empty, unlike the trip record's "0".
            Assert.Equal(new[] { "Pecs", "Szekszard", new DateTime(2026, 5, 4, 9, 0, 0).ToString(), null, null },
                new[] { Cell(sheet, 4, 3), Cell(sheet, 4, 4), Cell(sheet, 4, 7), Cell(sheet, 4, 8), Cell(sheet, 4, 9) });
            // A null first name leaves a trailing space, and a trip without stops leaves the stop
            // cells empty.
            Assert.Equal("Lone ", Cell(sheet, 5, 1));
            Assert.Null(Cell(sheet, 5, 3));
            Assert.Equal("Driver", Cell(sheet, 2, 1));
        }
    }
}
