// Stand-in for SQL Server, which can't be had here: a small TDS server on 127.0.0.1 that speaks just
// what SqlClient uses to open a connection and call a stored procedure with NVARCHAR parameters.
// PRELOGIN: encryption not supported, so no TLS follows. LOGIN7: LOGINACK, the database, packet size
// and collation, DONE. RPC: prints the call as one JSON line (procedure, parameters by name, as the
// client sent them), then answers RETURNSTATUS 0 and DONEPROC with one row affected.
// Usage: mono SqlServerStandIn.exe PORT
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace SqlServerStandIn
{
    public static class SqlServerStandIn
    {
        private const int PacketSize = 4096;
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS

        public static void Main(string[] args)
        {
            var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            Console.WriteLine("listening on {0}", listener.LocalEndpoint);
            while (true)
            {
                var client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private static void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                try
                {
                    byte type;
                    byte[] message;
                    while ((message = ReadMessage(stream, out type)) != null)
                    {
                        switch (type)
                        {
                            case 0x12:
                                Write(stream, PreLoginResponse());
                                break;
                            case 0x10:
                                Write(stream, LoginResponse(message));
                                break;
                            case 0x03:
                                Console.WriteLine(ReadRpc(message));
                                Write(stream, RpcResponse());
                                break;
                            // Any other packet type, such as an attention or a SQL batch, closes
                            // the connection here, while SQL Server answers both.
                            default:
                                Console.Error.WriteLine("unsupported packet type 0x{0:X2}", type);
                                return;
                        }
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        private static byte[] ReadMessage(Stream stream, out byte type)
        {
            var message = new MemoryStream();
            var header = new byte[8];
            type = 0;
            do
            {
                if (!ReadExactly(stream, header, 8))
                    return null;
                type = header[0];
                var body = new byte[(header[2] << 8 | header[3]) - 8];
                if (!ReadExactly(stream, body, body.Length))
                    return null;
                message.Write(body, 0, body.Length);
            } while ((header[1] & 0x01) == 0);

            return message.ToArray();
        }

        private static bool ReadExactly(Stream stream, byte[] buffer, int count)
        {
            for (int read = 0, n; read < count; read += n)
                if ((n = stream.Read(buffer, read, count - read)) == 0)
                    return false;
            return true;
        }

        private static void Write(Stream stream, byte[] payload)
        {
            byte packetId = 1;
            var offset = 0;
            do
            {
                var length = Math.Min(PacketSize - 8, payload.Length - offset);
                var last = offset + length == payload.Length;
                var total = length + 8;
                stream.Write(new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)(total >> 8), (byte)total, 0, 0, packetId++, 0 }, 0, 8);
                stream.Write(payload, offset, length);
                offset += length;
            } while (offset < payload.Length);
        }

        private static byte[] PreLoginResponse()
        {
            // VERSION 15.0, ENCRYPTION NOT_SUP, INSTOPT ok, THREADID, MARS off.
            var options = new[] { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
            var payload = new MemoryStream();
            var dataOffset = options.Length * 5 + 1;
            for (var i = 0; i < options.Length; i++)
            {
                payload.Write(new[] { (byte)i, (byte)(dataOffset >> 8), (byte)dataOffset, (byte)0, (byte)options[i].Length }, 0, 5);
                dataOffset += options[i].Length;
            }

            payload.WriteByte(0xFF);
            foreach (var option in options)
                payload.Write(option, 0, option.Length);
            return payload.ToArray();
        }

        /// <summary>
        /// Any login is accepted without checking user or password, and the requested database is
        /// announced as current even if none by that name exists; SQL Server authenticates the
        /// login and refuses an unknown database.
        /// </summary>
        private static byte[] LoginResponse(byte[] login)
        {
            // LOGIN7 keeps the database name's offset and length at 68.
            var databaseOffset = BitConverter.ToUInt16(login, 68);
            var databaseLength = BitConverter.ToUInt16(login, 70);
            var database = databaseLength == 0 ? "master" : Encoding.Unicode.GetString(login, databaseOffset, databaseLength * 2);

            var tokens = new BinaryWriter(new MemoryStream());
            EnvChange(tokens, 1, BVarChar(database), BVarChar("master"));
            // Always 4096, whatever size LOGIN7 asks for, while SQL Server grants the size the
            // client requests within its limits.
            EnvChange(tokens, 4, BVarChar(PacketSize.ToString()), BVarChar(PacketSize.ToString()));
            EnvChange(tokens, 7, BVarByte(Collation), BVarByte(new byte[0]));

            var programName = BVarChar("BraviRa SQL Server stand-in");
            tokens.Write((byte)0xAD);
            tokens.Write((ushort)(1 + 4 + programName.Length + 4));
            tokens.Write((byte)1);
            tokens.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 }); // TDS 7.4
            tokens.Write(programName);
            tokens.Write(new byte[] { 15, 0, 0x07, 0xD0 });

            Done(tokens, 0xFD, 0, 0);
            return ((MemoryStream)tokens.BaseStream).ToArray();
        }

        private static string ReadRpc(byte[] rpc)
        {
            var position = BitConverter.ToInt32(rpc, 0); // ALL_HEADERS' total length
            var nameLength = BitConverter.ToUInt16(rpc, position);
            position += 2;
            string procedure;
            if (nameLength == 0xFFFF)
            {
                procedure = "ProcId " + BitConverter.ToUInt16(rpc, position);
                position += 2;
            }
            else
            {
                procedure = Encoding.Unicode.GetString(rpc, position, nameLength * 2);
                position += nameLength * 2;
            }

            position += 2; // option flags
            var parameters = new Dictionary<string, string>();
            while (position < rpc.Length)
            {
                var name = Encoding.Unicode.GetString(rpc, position + 1, rpc[position] * 2);
                position += 1 + rpc[position] * 2 + 1; // name, status flags
                // Another type closes the connection, as Serve swallows the IOException, while SQL
                // Server accepts parameters of every type.
                if (rpc[position] != 0xE7)
                    throw new IOException($"parameter {name}: only NVARCHAR is supported, not type 0x{rpc[position]:X2}");

                var maxLength = BitConverter.ToUInt16(rpc, position + 1);
                position += 1 + 2 + 5; // type, max length, collation
                var value = new MemoryStream();
                var isNull = false;
                if (maxLength == 0xFFFF)
                {
                    // NVARCHAR(MAX) comes in PLP chunks: total length, then chunks up to a zero one.
                    isNull = BitConverter.ToUInt64(rpc, position) == ulong.MaxValue;
                    position += 8;
                    for (int chunk; !isNull && (chunk = BitConverter.ToInt32(rpc, position)) != 0; position += chunk)
                    {
                        position += 4;
                        value.Write(rpc, position, chunk);
                    }

                    position += isNull ? 0 : 4;
                }
                else
                {
                    var length = BitConverter.ToUInt16(rpc, position);
                    isNull = length == 0xFFFF;
                    position += 2;
                    if (!isNull)
                    {
                        value.Write(rpc, position, length);
                        position += length;
                    }
                }

                parameters[name] = isNull ? null : Encoding.Unicode.GetString(value.ToArray());
            }

            return JsonConvert.SerializeObject(new { Procedure = procedure, Parameters = parameters });
        }

        /// <summary>
        /// Nothing runs: every call gets return status 0 and one row affected, while SQL Server
        /// executes the procedure and reports its own status, row count and errors.
        /// </summary>
        private static byte[] RpcResponse()
        {
            var tokens = new BinaryWriter(new MemoryStream());
            tokens.Write((byte)0x79); // RETURNSTATUS
            tokens.Write(0);
            Done(tokens, 0xFE, 0x0010, 1); // DONEPROC, DONE_COUNT
            return ((MemoryStream)tokens.BaseStream).ToArray();
        }

        private static void EnvChange(BinaryWriter tokens, byte type, byte[] newValue, byte[] oldValue)
        {
            tokens.Write((byte)0xE3);
            tokens.Write((ushort)(1 + newValue.Length + oldValue.Length));
            tokens.Write(type);
            tokens.Write(newValue);
            tokens.Write(oldValue);
        }

        private static void Done(BinaryWriter tokens, byte token, ushort status, long rowCount)
        {
            tokens.Write(token);
            tokens.Write(status);
            tokens.Write((ushort)0);
            tokens.Write(rowCount);
        }

        private static byte[] BVarChar(string text)
        {
            var bytes = Encoding.Unicode.GetBytes(text);
            var result = new byte[bytes.Length + 1];
            result[0] = (byte)text.Length;
            bytes.CopyTo(result, 1);
            return result;
        }

        private static byte[] BVarByte(byte[] bytes)
        {
            var result = new byte[bytes.Length + 1];
            result[0] = (byte)bytes.Length;
            bytes.CopyTo(result, 1);
            return result;
        }
    }
}
