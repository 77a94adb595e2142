// Stand-in for Microsoft SQL Server, which can't be had here. It speaks the part of TDS 7.4 that
// Mono's SqlClient uses (pre-login, login, SQL batch, RPC sp_executesql with nvarchar parameters)
// on 127.0.0.1:1433 and runs each statement on one in-memory SQLite database.
// Start: dotnet run --project stubs/SqlServer -- src/MvcApplication1/App_Data/Task.sql
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace SqlServer
{
    public class Program
    {
        private static readonly SqliteConnection database = new SqliteConnection("Data Source=:memory:");
        private static readonly DateTime baseDate = new DateTime(1900, 1, 1);
        private static readonly byte[] collation = { 9, 4, 0xD0, 0, 0x34 };

        public static void Main(string[] args)
        {
            database.Open();
            using (SqliteCommand command = database.CreateCommand())
            {
                command.CommandText = File.ReadAllText(args[0]);
                command.ExecuteNonQuery();
            }
            TcpListener listener = new TcpListener(IPAddress.Loopback, 1433);
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:1433");
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)).Start();
            }
        }

        //一个连接上的所有消息
        private static void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    byte[] header = new byte[8];
                    while (true)
                    {
                        MemoryStream message = new MemoryStream();
                        do
                        {
                            stream.ReadExactly(header);
                            byte[] data = new byte[(header[2] << 8 | header[3]) - 8];
                            stream.ReadExactly(data);
                            message.Write(data);
                        }
                        while ((header[1] & 1) == 0);

                        MemoryStream reply = new MemoryStream();
                        BinaryWriter writer = new BinaryWriter(reply);
                        if (header[0] == 0x12)
                        {
                            writer.Write(new byte[] { 0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 16, 0, 0, 0, 0, 0, 2 });
                        }
                        else if (header[0] == 0x10)
                        {
                            // Any login is answered with success here without checking the user
                            // name or password, whereas SQL Server refuses a login whose
                            // credentials it does not accept.
                            writer.Write(new byte[] { 0xE3, 8, 0, 7, 5 });
                            writer.Write(collation);
                            writer.Write(new byte[] { 0, 0xAD, 28, 0, 1, 0x74, 0, 0, 4 });
                            WriteName(writer, "SqlServer");
                            writer.Write(new byte[] { 16, 0, 0, 0 });
                            WriteDone(writer, 0, 0);
                        }
                        else
                        {
                            Execute(message.ToArray(), header[0], writer);
                        }
                        Send(stream, reply.ToArray());
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        private static void Send(Stream stream, byte[] payload)
        {
            int offset = 0;
            do
            {
                int length = Math.Min(4088, payload.Length - offset);
                byte last = (byte)(offset + length == payload.Length ? 1 : 0);
                stream.Write(new byte[] { 4, last, (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, 1, 0 });
                stream.Write(payload, offset, length);
                offset += length;
            }
            while (offset < payload.Length);
        }

        //SQL batch (0x01) 或 RPC sp_executesql (0x03)
        private static void Execute(byte[] message, byte type, BinaryWriter writer)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(message));
            reader.ReadBytes(reader.ReadInt32() - 4);
            // Statement text goes straight to SQLite, so it runs under SQLite's SQL dialect
            // instead of T-SQL, and statements SQL Server would accept can fail here.
            using (SqliteCommand command = database.CreateCommand())
            {
                if (type == 0x01)
                {
                    command.CommandText = Encoding.Unicode.GetString(reader.ReadBytes(message.Length));
                }
                else
                {
                    int nameLength = reader.ReadUInt16();
                    // The procedure name is skipped unread, so every RPC is run as if it were
                    // sp_executesql, while SQL Server runs whichever procedure the request names.
                    reader.ReadBytes(nameLength == 0xFFFF ? 4 : nameLength * 2 + 2);
                    reader.ReadBytes(2);
                    command.CommandText = ReadString(reader);
                    reader.ReadBytes(2);
                    string declaration = ReadString(reader);
                    while (reader.BaseStream.Position < message.Length)
                    {
                        string name = Encoding.Unicode.GetString(reader.ReadBytes(reader.ReadByte() * 2));
                        byte status = reader.ReadByte();
                        string value = ReadString(reader);
                        if ((status & 2) != 0)
                        {
                            WriteError(writer, 8178, "The parameterized query '(" + declaration + ")" + command.CommandText
                                + "' expects the parameter '" + name + "', which was not supplied.");
                            return;
                        }
                        command.Parameters.AddWithValue(name, (object)value ?? DBNull.Value);
                    }
                }
                try
                {
                    // One lock over a single shared SQLite connection makes statements from all
                    // connections run one at a time, where SQL Server runs sessions concurrently.
                    lock (database)
                    {
                        using (SqliteDataReader rows = command.ExecuteReader())
                        {
                            WriteRows(writer, rows);
                        }
                    }
                }
                catch (Exception ex) when (ex is SqliteException || ex is FormatException)
                {
                    writer.BaseStream.SetLength(0);
                    // Every SQLite or parse failure is sent as error 50000 with SQLite's message,
                    // not with the error number and text SQL Server would give.
                    WriteError(writer, 50000, ex.Message);
                }
            }
        }

        //NVARCHAR: 类型, 最大长度, 排序规则, 值 (最大长度 0xFFFF 时为 PLP)
        private static string ReadString(BinaryReader reader)
        {
            reader.ReadByte();
            bool plp = reader.ReadUInt16() == 0xFFFF;
            reader.ReadBytes(5);
            if (!plp)
            {
                int length = reader.ReadUInt16();
                return length == 0xFFFF ? null : Encoding.Unicode.GetString(reader.ReadBytes(length));
            }
            if (reader.ReadUInt64() == ulong.MaxValue)
                return null;
            MemoryStream value = new MemoryStream();
            for (int length = reader.ReadInt32(); length > 0; length = reader.ReadInt32())
                value.Write(reader.ReadBytes(length));
            return Encoding.Unicode.GetString(value.ToArray());
        }

        private static void WriteRows(BinaryWriter writer, SqliteDataReader rows)
        {
            long count = rows.RecordsAffected;
            if (rows.FieldCount > 0)
            {
                count = 0;
                writer.Write((byte)0x81);
                writer.Write((short)rows.FieldCount);
                for (int i = 0; i < rows.FieldCount; i++)
                {
                    writer.Write(0);
                    writer.Write((short)1);
                    if (IsDate(rows, i))
                    {
                        writer.Write(new byte[] { 0x6F, 8 });
                    }
                    else
                    {
                        // Each column not declared datetime, numbers included, is described as
                        // nvarchar and its values are sent as invariant-culture text, unlike SQL
                        // Server, which sends each column in its own declared type.
                        writer.Write(new byte[] { 0xE7, 0x40, 0x1F });
                        writer.Write(collation);
                    }
                    WriteName(writer, rows.GetName(i));
                }
                for (; rows.Read(); count++)
                {
                    writer.Write((byte)0xD1);
                    for (int i = 0; i < rows.FieldCount; i++)
                    {
                        bool isNull = rows.IsDBNull(i);
                        string value = isNull ? null : Convert.ToString(rows.GetValue(i), CultureInfo.InvariantCulture);
                        if (IsDate(rows, i))
                        {
                            writer.Write((byte)(isNull ? 0 : 8));
                            if (isNull)
                                continue;
                            //SQL Server 把 '' 存为 1900-01-01
                            DateTime date = value == "" ? baseDate : DateTime.Parse(value, CultureInfo.InvariantCulture);
                            writer.Write((date.Date - baseDate).Days);
                            writer.Write((int)Math.Round(date.TimeOfDay.TotalMilliseconds * 0.3));
                        }
                        else if (isNull)
                        {
                            writer.Write((ushort)0xFFFF);
                        }
                        else
                        {
                            writer.Write((ushort)(value.Length * 2));
                            writer.Write(Encoding.Unicode.GetBytes(value));
                        }
                    }
                }
            }
            WriteDone(writer, 0x10, count);
        }

        private static bool IsDate(SqliteDataReader rows, int i)
        {
            return rows.GetDataTypeName(i).Equals("datetime", StringComparison.OrdinalIgnoreCase);
        }

        private static void WriteName(BinaryWriter writer, string name)
        {
            writer.Write((byte)name.Length);
            writer.Write(Encoding.Unicode.GetBytes(name));
        }

        private static void WriteDone(BinaryWriter writer, short status, long count)
        {
            writer.Write((byte)0xFD);
            writer.Write(status);
            writer.Write((short)0);
            writer.Write(count);
        }

        private static void WriteError(BinaryWriter writer, int number, string text)
        {
            writer.Write((byte)0xAA);
            writer.Write((short)(14 + text.Length * 2));
            writer.Write(number);
            writer.Write(new byte[] { 1, 16 });
            writer.Write((short)text.Length);
            writer.Write(Encoding.Unicode.GetBytes(text));
            writer.Write(new byte[] { 0, 0, 1, 0, 0, 0 });
            WriteDone(writer, 2, 0);
        }
    }
}
