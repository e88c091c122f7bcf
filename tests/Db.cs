using System.Drawing;
using Xunit;

[assembly: Xunit.v3.Parallelization(Mode = Xunit.Sdk.ParallelMode.None)]

namespace Tests
{
    /// <summary>
    /// Starts a fresh SQL Server stand-in in this process and points the desktop and mobile
    /// connections (the shared instances the data objects use) at it.
    /// </summary>
    static class Db
    {
        public static string Start()
        {
            SqlServer.TdsServer server = new SqlServer.TdsServer(0);
            server.Start();
            string connectionString = "Data Source=127.0.0.1," + server.Port + ";Initial Catalog=rapt;User ID=sa;Password=sa";
            new SqlDbConnection.DbConnection(connectionString);
            new SqlDbConnectionMobile.DbConnection(connectionString);
            return connectionString;
        }

        public static Bitmap Picture(Color color)
        {
            Bitmap picture = new Bitmap(8, 6);
            using (Graphics g = Graphics.FromImage(picture))
                g.Clear(color);
            return picture;
        }
    }
}
