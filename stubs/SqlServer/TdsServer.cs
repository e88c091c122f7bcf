// Part of the SQL Server stand-in: the subset of TDS 7.4 that SqlClient needs (pre-login, login,
// SQL batches and sp_executesql calls) on 127.0.0.1, without encryption.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServer
{
    /// <summary>
    /// Listens on the loopback address with one background thread per client. It joins TDS packets
    /// into messages and answers pre-login, login, SQL batches and sp_executesql calls by running
    /// them on one shared Database under a lock. Replies go back as packets of tabular results.
    /// </summary>
    public class TdsServer
    {
        const int PacketSize = 4096;
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        readonly TcpListener listener;
        readonly Database database = new Database();

        /// <summary>
        /// Port 0 takes a free port; Port tells which once started.
        /// </summary>
        public TdsServer(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        public void Start()
        {
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        void Accept()
        {
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                byte type;
                byte[] message;
                try
                {
                    while ((message = ReadMessage(stream, out type)) != null)
                        Send(stream, Answer(type, message));
                }
                catch (IOException)
                {
                    // the client went away
                }
            }
        }

        static byte[] ReadMessage(Stream stream, out byte type)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            do
            {
                if (!ReadFully(stream, header))
                    return null;
                type = header[0];
                byte[] body = new byte[((header[2] << 8) | header[3]) - 8];
                if (!ReadFully(stream, body))
                    return null;
                message.Write(body, 0, body.Length);
            }
            while ((header[1] & 0x01) == 0);
            return message.ToArray();
        }

        static bool ReadFully(Stream stream, byte[] buffer)
        {
            for (int read = 0, n; read < buffer.Length; read += n)
            {
                n = stream.Read(buffer, read, buffer.Length - read);
                if (n == 0)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Sends a reply message in packets of type 4 (tabular result).
        /// </summary>
        static void Send(Stream stream, byte[] reply)
        {
            byte id = 1;
            int offset = 0;
            do
            {
                int length = Math.Min(PacketSize - 8, reply.Length - offset);
                bool last = offset + length == reply.Length;
                int total = length + 8;
                byte[] packet = new byte[total];
                packet[0] = 0x04;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)(total >> 8);
                packet[3] = (byte)total;
                packet[6] = id++;
                Buffer.BlockCopy(reply, offset, packet, 8, length);
                stream.Write(packet, 0, total);
                offset += length;
            }
            while (offset < reply.Length);
        }

        byte[] Answer(byte type, byte[] message)
        {
            MemoryStream reply = new MemoryStream();
            BinaryWriter w = new BinaryWriter(reply);
            BinaryReader r = new BinaryReader(new MemoryStream(message));
            switch (type)
            {
                case 0x12:
                    // pre-login: version 6 bytes at offset 11, encryption "not supported" at 17
                    w.Write(new byte[] { 0x00, 0, 11, 0, 6, 0x01, 0, 17, 0, 1, 0xFF, 10, 0, 0, 0, 0, 0, 0x02 });
                    break;
                // Any login is accepted, because the credentials in the message are never read;
                // SQL Server checks them and rejects a wrong password.
                case 0x10:
                    w.Write((byte)0xE3);
                    w.Write((ushort)(3 + Collation.Length));
                    w.Write((byte)7);
                    w.Write((byte)Collation.Length);
                    w.Write(Collation);
                    w.Write((byte)0);
                    byte[] program = Encoding.Unicode.GetBytes("SqlServer");
                    w.Write((byte)0xAD);
                    w.Write((ushort)(10 + program.Length));
                    w.Write((byte)1);
                    w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
                    w.Write((byte)(program.Length / 2));
                    w.Write(program);
                    w.Write(new byte[] { 16, 0, 0, 0 });
                    Done(w, 0, 0);
                    break;
                case 0x01:
                    r.ReadBytes(r.ReadInt32() - 4);
                    Run(w, Encoding.Unicode.GetString(r.ReadBytes(message.Length - (int)r.BaseStream.Position)), null);
                    break;
                case 0x03:
                    r.ReadBytes(r.ReadInt32() - 4);
                    // Calls that name a procedure instead of giving procedure ID 10 get an error
                    // here, while SQL Server runs any stored procedure called by name.
                    if (r.ReadUInt16() != 0xFFFF || r.ReadUInt16() != 10)
                    {
                        Error(w, "Only sp_executesql calls are served.");
                        break;
                    }
                    r.ReadUInt16();
                    List<object> values = new List<object>();
                    Dictionary<string, object> parameters = new Dictionary<string, object>();
                    while (r.BaseStream.Position < message.Length)
                    {
                        string name = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
                        r.ReadByte();
                        values.Add(ReadValue(r));
                        parameters[name] = values[values.Count - 1];
                    }
                    Run(w, (string)values[0], parameters);
                    break;
                default:
                    Error(w, "Message type " + type + " is not served.");
                    break;
            }
            return reply.ToArray();
        }

        void Run(BinaryWriter w, string sql, Dictionary<string, object> parameters)
        {
            Result result;
            try
            {
                lock (database)
                    result = database.Execute(sql, parameters);
            }
            catch (Exception e)
            {
                Error(w, e.Message);
                return;
            }
            w.Write((byte)0x81);
            w.Write((ushort)result.Columns.Count);
            foreach (Column column in result.Columns)
            {
                w.Write(0u);
                w.Write((ushort)0x0001);
                switch (column.Type)
                {
                    case 'i': w.Write(new byte[] { 0x26, 8 }); break;
                    case 'f': w.Write(new byte[] { 0x6D, 8 }); break;
                    case 'd': w.Write(new byte[] { 0x6F, 8 }); break;
                    case 'b': w.Write(new byte[] { 0x68, 1 }); break;
                    case 'x': w.Write(new byte[] { 0xA5, 0xFF, 0xFF }); break;
                    default: w.Write(new byte[] { 0xE7, 0x40, 0x1F }); w.Write(Collation); break;
                }
                w.Write((byte)column.Name.Length);
                w.Write(Encoding.Unicode.GetBytes(column.Name));
            }
            foreach (object[] row in result.Rows)
            {
                w.Write((byte)0xD1);
                for (int i = 0; i < row.Length; i++)
                    WriteValue(w, result.Columns[i].Type, row[i]);
            }
            Done(w, 0x0010, result.Rows.Count);
        }

        static void WriteValue(BinaryWriter w, char type, object value)
        {
            bool none = value == null || value is DBNull;
            switch (type)
            {
                case 'x':
                    if (none)
                    {
                        w.Write(ulong.MaxValue);
                        break;
                    }
                    byte[] bytes = (byte[])value;
                    w.Write((ulong)bytes.Length);
                    if (bytes.Length > 0)
                    {
                        w.Write(bytes.Length);
                        w.Write(bytes);
                    }
                    w.Write(0);
                    break;
                case 's':
                    if (none)
                    {
                        w.Write((ushort)0xFFFF);
                        break;
                    }
                    byte[] text = Encoding.Unicode.GetBytes((string)value);
                    w.Write((ushort)text.Length);
                    w.Write(text);
                    break;
                default:
                    if (none)
                        w.Write((byte)0);
                    else if (type == 'i')
                    {
                        w.Write((byte)8);
                        w.Write((long)value);
                    }
                    else if (type == 'f')
                    {
                        w.Write((byte)8);
                        w.Write((double)value);
                    }
                    else if (type == 'b')
                    {
                        w.Write((byte)1);
                        w.Write((byte)((bool)value ? 1 : 0));
                    }
                    else
                    {
                        // days since 1900-01-01 and the time of day in 1/300 s
                        DateTime time = (DateTime)value;
                        long ticks = (long)Math.Round(time.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
                        int days = (int)(time.Date - Database.Zero).TotalDays;
                        if (ticks >= 300L * 86400)
                        {
                            days++;
                            ticks = 0;
                        }
                        w.Write((byte)8);
                        w.Write(days);
                        w.Write((uint)ticks);
                    }
                    break;
            }
        }

        /// <summary>
        /// Reads one parameter value as SqlClient sends it for AddWithValue.
        /// </summary>
        static object ReadValue(BinaryReader r)
        {
            byte type = r.ReadByte();
            switch (type)
            {
                case 0x26:
                case 0x6D:
                case 0x6F:
                case 0x68:
                    r.ReadByte();
                    int length = r.ReadByte();
                    if (length == 0)
                        return DBNull.Value;
                    if (type == 0x26)
                        return length == 4 ? r.ReadInt32() : r.ReadInt64();
                    if (type == 0x6D)
                        return length == 4 ? r.ReadSingle() : r.ReadDouble();
                    if (type == 0x68)
                        return r.ReadByte() != 0;
                    int days = r.ReadInt32();
                    return Database.Zero.AddDays(days).AddTicks((long)Math.Round(r.ReadUInt32() * (double)TimeSpan.TicksPerSecond / 300));
                case 0xE7:
                case 0xA5:
                    ushort maxLength = r.ReadUInt16();
                    if (type == 0xE7)
                        r.ReadBytes(Collation.Length);
                    byte[] bytes = maxLength == 0xFFFF ? ReadPlp(r) : ReadShort(r);
                    if (bytes == null)
                        return DBNull.Value;
                    return type == 0xE7 ? (object)Encoding.Unicode.GetString(bytes) : bytes;
                default:
                    throw new IOException("Parameter type " + type + " is not served.");
            }
        }

        static byte[] ReadShort(BinaryReader r)
        {
            ushort length = r.ReadUInt16();
            return length == 0xFFFF ? null : r.ReadBytes(length);
        }

        static byte[] ReadPlp(BinaryReader r)
        {
            if (r.ReadUInt64() == ulong.MaxValue)
                return null;
            MemoryStream value = new MemoryStream();
            for (int chunk = r.ReadInt32(); chunk > 0; chunk = r.ReadInt32())
                value.Write(r.ReadBytes(chunk), 0, chunk);
            return value.ToArray();
        }

        static void Error(BinaryWriter w, string message)
        {
            byte[] text = Encoding.Unicode.GetBytes(message);
            byte[] server = Encoding.Unicode.GetBytes("SqlServer");
            w.Write((byte)0xAA);
            w.Write((ushort)(4 + 1 + 1 + 2 + text.Length + 1 + server.Length + 1 + 4));
            // Every failure is raised with this same error number, state 1 and class 16, whatever
            // went wrong; SQL Server reports the number, state and severity of the actual error.
            w.Write(50000);
            w.Write((byte)1);
            w.Write((byte)16);
            w.Write((ushort)(text.Length / 2));
            w.Write(text);
            w.Write((byte)(server.Length / 2));
            w.Write(server);
            w.Write((byte)0);
            w.Write(1);
            Done(w, 0x0002, 0);
        }

        static void Done(BinaryWriter w, ushort status, long count)
        {
            w.Write((byte)0xFD);
            w.Write(status);
            w.Write((ushort)0xC1);
            w.Write(count);
        }
    }
}
