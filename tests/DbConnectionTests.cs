using System;
using System.Collections.Generic;
using System.Data;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The desktop and mobile DbConnection against the SQL Server stand-in.
    /// </summary>
    public class DbConnectionTests
    {
        public DbConnectionTests()
        {
            Db.Start();
        }

        static dynamic Connection(string side)
        {
            return side == "desktop" ? (object)SqlDbConnection.DbConnection.GetInstance() : SqlDbConnectionMobile.DbConnection.GetInstance();
        }

        [Theory]
        [InlineData("desktop")]
        [InlineData("mobile")]
        public void CommandsAndProcedureCallsReturnTheirRows(string side)
        {
            dynamic db = Connection(side);
            // GetInstance with an argument must hand back the same instance as without one.
            Assert.Same(db, side == "desktop" ? (object)SqlDbConnection.DbConnection.GetInstance("unused") : SqlDbConnectionMobile.DbConnection.GetInstance("unused"));

            DataTable table = db.DoCommand("EXEC users_sel_sp @trantype = 'ONE',\t@id = 1");
            Assert.Equal("admin", table.Rows[0]["login"]);
            Assert.Equal("admin", ((DataTable)db.DoExecProcedure("users_sel_sp", "ONE", "1")).Rows[0]["login"]);
            // The apostrophe and comma in the name check that parameters pass through intact; the
            // saved id is then matched against a lookup by that name.
            List<Dictionary<string, object>> saved = db.DoExecProcedureOrderedParameters("point_save_sp", new List<object> { "NEW", 0, "O'Brien, Baja", 46.5, 18.25, 2.5f, 1, 1L });
            Assert.Equal("O'Brien, Baja", saved[0]["name"]);
            List<List<object>> ids = db.DoExecProcedureList("point_sel_sp", "ONE_POINT_ID", "0", "O'Brien, Baja");
            Assert.Equal(saved[0]["id"], ids[0][0]);
            List<Dictionary<string, object>> point = db.DoCommandDict("exec point_sel_sp 'ONE', " + ids[0][0]);
            Assert.Equal(18.25, point[0]["longitude"]);
            Assert.Empty(db.DoExecProcedureDict("updatemarks_sel_sp", "ONE", "point"));
        }

        [Theory]
        [InlineData("desktop")]
        [InlineData("mobile")]
        public void AFailingCommandIsRethrownWithTheLocalizedMessageAndTheCommand(string side)
        {
            dynamic db = Connection(side);
            Exception e = Assert.Throws<Exception>(() => db.DoExecProcedureDict("nosuch_sp", "ONE"));
            // The message must begin with the Portuguese text and the exec line with its @0
            // placeholder, then carry the server's own error text.
            Assert.StartsWith("Erro ao processar comando 'exec nosuch_sp @0'.\n", e.Message);
            Assert.Contains("Could not find stored procedure 'nosuch_sp'.", e.Message);
            // The connection is closed again and serves the next command.
            Assert.Single(db.DoExecProcedureList("users_sel_sp", "ALL_ID"));
        }
    }
}
