/*
 * Fills Excel templates with trip and vehicle maintenance data, saves each result as a new
 * workbook, and then opens the saved file. Each public method follows the same sequence: start an
 * Excel instance, open a template, write cells on its first worksheet, save under the caller's
 * file name, close, quit Excel, release the COM objects, and launch the file. The template path is
 * the startup folder plus a file name looked up in the resources. The culture and resource manager
 * fields are shared by all methods for template names and messages. The workbook is closed and
 * Excel quit before the saved file is launched.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using RAPTDesktopDataStructure;
using System.Resources;
using System.Reflection;

using Excel = Microsoft.Office.Interop.Excel;
using System.Globalization;



namespace RAPTDesktopReportGeneratorModule
{
    public class ReportGenerator
    {

        
        /// <summary>
        /// Read once when the generator is created, then used for every resource lookup, so later
        /// culture changes do not affect this instance.
        /// </summary>
        CultureInfo culture = CultureInfo.CurrentCulture;
        System.Resources.ResourceManager rm = new ResourceManager("RAPTDesktopReportGeneratorModule.Language", Assembly.GetExecutingAssembly());

        /// <summary>
        /// The listing flag adds one row per route point below the header block; the header and
        /// route line are written either way.
        /// </summary>
        public void TripRecord(Trip trip, string filename, bool listing)
        {            
            Excel.Application xlExcel;
            Excel.Workbook xlWorkBook;
            Excel.Worksheet xlWorkSheet;

            xlExcel = new Excel.Application();
            // The resource value is appended directly to the startup folder, so it must carry its
            // own leading separator. The arguments open the template without updating links and
            // without adding it to the recently used list.
            xlWorkBook = xlExcel.Workbooks.Open(Application.StartupPath + rm.GetString("TripRecordFile",culture), 0, false, 5, "", "", true, Excel.XlPlatform.xlWindows,
                        "\t", false, false, 0, false, true, 0);
            // Excel collections and Cells are 1-based, so item 1 is the first sheet and Cells[3,
            // 3] is cell C3.
            xlWorkSheet = (Excel.Worksheet)xlWorkBook.Worksheets.get_Item(1);
                  
         

            // Each reference is checked for null, and a missing person or vehicle simply leaves
            // the template cell as it was.
            if (trip.Driver != null) xlWorkSheet.Cells[3, 3] = trip.Driver.Surname + " " + trip.Driver.Name;
            if (trip.TripVehicle != null) xlWorkSheet.Cells[5, 3] = trip.TripVehicle.Mark +" "+ trip.TripVehicle.Type;
            if (trip.TripVehicle != null) xlWorkSheet.Cells[7, 3] = trip.TripVehicle.RegistrationMark;
            if (trip.ApprovedBy != null) xlWorkSheet.Cells[9, 3] = trip.ApprovedBy.Surname +" "+ trip.ApprovedBy.Name;
            if (trip.ValidateBy != null) xlWorkSheet.Cells[11, 3] = trip.ValidateBy.Surname + " " + trip.ValidateBy.Name;

            xlWorkSheet.Cells[3, 11] = trip.PlannedDateTimeBegin.ToString();
            xlWorkSheet.Cells[5, 11] = trip.PlannedDateTimeEnd.ToString();
            // The finish time is written only for finished trips, but the final kilometer reading
            // is always written, including zero.
            if (trip.Finished) xlWorkSheet.Cells[9, 11] = trip.FinishedDateTime.ToString();
            xlWorkSheet.Cells[11, 11] = trip.FinalKilometerReading.ToString();
            if (trip.TripPoints != null)
            {
                // This sorts the caller's list in place by Seqno, so both the route text and the
                // listing below follow sequence order.
                trip.TripPoints.Sort((x, y) => x.Seqno.CompareTo(y.Seqno));
                // The route joins point names with " - ": points A, B, C give "A - B - C", and an
                // empty list gives an empty cell.
                string route = "";
                for (int i = 0; i < trip.TripPoints.Count; i++)
                {
                    if (i > 0) { route += " - "; }
                    route += trip.TripPoints[i].PointName;
                }
                xlWorkSheet.Cells[17, 6] = route;

                // DateTime.MinValue means the point was not passed. The first point's time goes to
                // B17 and the last point's to B19; with a single point, both cells get the same
                // time.
                if (trip.TripPoints.Count > 0)
                {
                    if (trip.TripPoints[0].ThroughfareDateTime > DateTime.MinValue) xlWorkSheet.Cells[17, 2] = trip.TripPoints[0].ThroughfareDateTime.ToString();
                    if (trip.TripPoints[trip.TripPoints.Count - 1].ThroughfareDateTime > DateTime.MinValue) xlWorkSheet.Cells[19, 2] = trip.TripPoints[trip.TripPoints.Count - 1].ThroughfareDateTime.ToString();
                }
            }
            if (listing && trip.TripPoints != null)
            {
                for (int i = 0; i < trip.TripPoints.Count; i++)
                {
                    // Rows start at 30 and step by 2, so the third point (i = 2) lands on row 34.
                    xlWorkSheet.Cells[30 + 2 * i, 2] = trip.TripPoints[i].PointName;
                    // Wrapping the text in a ="..." formula makes Excel show the time string as
                    // written instead of converting it to a date value.
                    if (trip.TripPoints[i].ThroughfareDateTime != DateTime.MinValue) xlWorkSheet.Cells[30 + 2 * i, 8] = "=\"" + trip.TripPoints[i].ThroughfareDateTime.ToString() + "\"";
                }
            }
            xlWorkBook.SaveAs(filename, Excel.XlFileFormat.xlWorkbookNormal , Type.Missing, Type.Missing, Type.Missing,
                  Type.Missing, Excel.XlSaveAsAccessMode.xlExclusive, Type.Missing, Type.Missing, Type.Missing,
                  Type.Missing, Type.Missing);

            // Passing false discards changes to the opened template, whose filled-in copy was
            // already written by SaveAs.
            xlWorkBook.Close(false, null, null);
            xlExcel.Quit();

            this.releaseObject(xlWorkBook);
            this.releaseObject(xlWorkSheet);
            this.releaseObject(xlExcel);

            // Process.Start with a file name opens it in whatever application the shell associates
            // with that extension.
            System.Diagnostics.Process.Start(filename);
        }
        /// <summary>
        /// The vehicle may be null, but the maintenance record is read unconditionally and must not
        /// be.
        /// </summary>
        public void MaintainanceRecord(Vehicle vehicle, VehicleMaintainance maintainance, string filename)
        {
            Excel.Application xlExcel;
            Excel.Workbook xlWorkBook;
            Excel.Worksheet xlWorkSheet;

            xlExcel = new Excel.Application();
            xlWorkBook = xlExcel.Workbooks.Open(Application.StartupPath + rm.GetString("MaintainanceRecordFile",culture), 0, false, 5, "", "", true, Excel.XlPlatform.xlWindows,
                        "\t", false, false, 0, false, true, 0);
            xlWorkSheet = (Excel.Worksheet)xlWorkBook.Worksheets.get_Item(1);

            if (maintainance.MaintainanceMan != null) xlWorkSheet.Cells[4, 5] = maintainance.MaintainanceMan.Surname + " " + maintainance.MaintainanceMan.Name;
            if (vehicle != null) xlWorkSheet.Cells[6, 5] = vehicle.Mark + " " + vehicle.Type + " " + vehicle.RegistrationMark;
            // Only the date part is written, in the short date pattern of the current culture.
            if (maintainance.MaintainanceDate != DateTime.MinValue) xlWorkSheet.Cells[8, 5] = "=\"" + maintainance.MaintainanceDate.Date.ToShortDateString() + "\"";
            // A reading of 0 is treated as not entered and leaves the cell blank.
            if (maintainance.KilometerReading != 0) xlWorkSheet.Cells[10, 5] = "=\"" + maintainance.KilometerReading.ToString()+"\"";
            xlWorkSheet.Cells[14, 1] = maintainance.Notes;

            xlWorkBook.SaveAs(filename, Excel.XlFileFormat.xlWorkbookNormal, Type.Missing, Type.Missing, Type.Missing,
                  Type.Missing, Excel.XlSaveAsAccessMode.xlExclusive, Type.Missing, Type.Missing, Type.Missing,
                  Type.Missing, Type.Missing);

            xlWorkBook.Close(false, null, null);
            xlExcel.Quit();

            this.releaseObject(xlWorkBook);
            this.releaseObject(xlWorkSheet);
            this.releaseObject(xlExcel);

            System.Diagnostics.Process.Start(filename);
        }
        

        /// <summary>
        /// Decrements the runtime wrapper's reference count on the COM object. Any exception is
        /// swallowed, and GC.Collect runs after every call, so each report forces three
        /// collections.
        /// </summary>
        private void releaseObject(object obj)
        {
            try
            {
               System.Runtime.InteropServices.Marshal.ReleaseComObject(obj);
               obj = null;
            }
            catch
            {
               obj = null;
            }
            finally
            {
               GC.Collect();
            }
        }

        /// <summary>
        /// Trip i goes to row 3 + i, with the driver, vehicle, first and last point, planned begin
        /// and end, first and last pass times, and final kilometers in columns 1 to 9. Every trip
        /// must have a Driver and a TripPoints list; the points are used in list order, without
        /// sorting.
        /// </summary>
        public void TripsFiltred(List<Trip> trips, string filename)
        {
            Excel.Application xlExcel;
            Excel.Workbook xlWorkBook;
            Excel.Worksheet xlWorkSheet;

            xlExcel = new Excel.Application();
            xlWorkBook = xlExcel.Workbooks.Open(Application.StartupPath + rm.GetString("TripRecordFiltred",culture), 0, false, 5, "", "", true, Excel.XlPlatform.xlWindows,
                        "\t", false, false, 0, false, true, 0);
            xlWorkSheet = (Excel.Worksheet)xlWorkBook.Worksheets.get_Item(1);

            for (int i = 0; i < trips.Count; i++)
            {
                xlWorkSheet.Cells[3 + i, 1] = trips[i].Driver.Surname + " " + trips[i].Driver.Name;
                xlWorkSheet.Cells[3 + i, 2] = trips[i].VehicleName;
                xlWorkSheet.Cells[3 + i, 5] = "=\"" + trips[i].PlannedDateTimeBegin.ToString() + "\"";
                xlWorkSheet.Cells[3 + i, 6] = "=\"" + trips[i].PlannedDateTimeEnd.ToString() + "\"";

                if (trips[i].TripPoints.Count > 0)
                {
                    xlWorkSheet.Cells[3 + i, 3] = trips[i].TripPoints[0].PointName;
                    xlWorkSheet.Cells[3 + i, 4] = trips[i].TripPoints[trips[i].TripPoints.Count - 1].PointName;

                    if (trips[i].TripPoints[0].ThroughfareDateTime != DateTime.MinValue) xlWorkSheet.Cells[3 + i, 7] = "=\"" + trips[i].TripPoints[0].ThroughfareDateTime.ToString() + "\"";
                    if (trips[i].TripPoints[trips[i].TripPoints.Count - 1].ThroughfareDateTime != DateTime.MinValue) xlWorkSheet.Cells[3 + i, 8] = "=\"" + trips[i].TripPoints[trips[i].TripPoints.Count - 1].ThroughfareDateTime.ToString() + "\"";
                }
                // Unlike TripRecord, a reading of zero or below is left blank here.
                if (trips[i].FinalKilometerReading > 0) xlWorkSheet.Cells[3 + i, 9] = "=\"" + trips[i].FinalKilometerReading + "\"";
            }

            // This is the only report that catches a failed save. After the message, the workbook
            // is still closed, but the file is opened only when it was written.
            bool saved = true;
            try
            {
                xlWorkBook.SaveAs(filename, Excel.XlFileFormat.xlWorkbookNormal, Type.Missing, Type.Missing, Type.Missing,
                          Type.Missing, Excel.XlSaveAsAccessMode.xlExclusive, Type.Missing, Type.Missing, Type.Missing,
                          Type.Missing, Type.Missing);
            }
            catch
            {
                MessageBox.Show(rm.GetString("ErrorInWritingFile", culture), rm.GetString("Error", culture));
                saved = false;
            }

            xlWorkBook.Close(false, null, null);
            xlExcel.Quit();

            this.releaseObject(xlWorkBook);
            this.releaseObject(xlWorkSheet);
            this.releaseObject(xlExcel);

            if (saved) System.Diagnostics.Process.Start(filename);
        }
    }
}
