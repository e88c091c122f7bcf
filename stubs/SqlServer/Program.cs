// Stand-in for SQL Server, which can't be had here: started with a port, it listens on 127.0.0.1
// and answers the stored procedures that the data objects call (see Database.cs).
using System;
using System.Threading;

namespace SqlServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            TdsServer server = new TdsServer(int.Parse(args[0]));
            server.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1," + server.Port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
