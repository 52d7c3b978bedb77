// Stand-in for the SQL Server instance .\Formulacion, which these machines don't have. It is not a
// database: it interprets no SQL and returns no rows. It answers the SQL Browser's instance lookup on
// UDP 127.0.0.1:1434 and, on its own TCP port, just enough TDS for Open, ExecuteNonQuery and Close:
// every batch or parameterised command succeeds with nothing returned. It prints each login and each
// batch, in order.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    static class Program
    {
        static void Main()
        {
            var tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            int port = ((IPEndPoint)tcp.LocalEndpoint).Port;
            var browser = new UdpClient(new IPEndPoint(IPAddress.Loopback, 1434));
            new Thread(() => AnswerInstanceLookups(browser, port)) { IsBackground = true }.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port);
            while (true)
            {
                TcpClient client = tcp.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        // Request: 0x04 followed by the instance name and a terminating zero.
        static void AnswerInstanceLookups(UdpClient browser, int port)
        {
            while (true)
            {
                var from = new IPEndPoint(IPAddress.Any, 0);
                byte[] request = browser.Receive(ref from);
                if (request.Length < 2 || request[0] != 0x04)
                    continue;
                string instance = Encoding.ASCII.GetString(request, 1, request.Length - 1).TrimEnd('\0');
                byte[] text = Encoding.ASCII.GetBytes("ServerName;" + Environment.MachineName + ";InstanceName;" + instance.ToUpperInvariant() +
                    ";IsClustered;No;Version;15.0.2000.5;tcp;" + port + ";;");
                var reply = new byte[3 + text.Length];
                reply[0] = 0x05;
                reply[1] = (byte)text.Length;
                reply[2] = (byte)(text.Length >> 8);
                text.CopyTo(reply, 3);
                browser.Send(reply, reply.Length, from);
            }
        }

        static void Serve(TcpClient client)
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                byte type;
                byte[] message;
                while ((message = ReadMessage(stream, out type)) != null)
                {
                    if (type == 0x12)
                        Reply(stream, 0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 15, 0, 0x07, 0xD0, 0, 0, 0x02);
                    else if (type == 0x10)
                        Login(stream, message);
                    else if (type == 0x01)
                    {
                        int headers = BitConverter.ToInt32(message, 0);
                        Console.WriteLine("batch: " + Encoding.Unicode.GetString(message, headers, message.Length - headers));
                        Reply(stream, Done());
                    }
                    else if (type == 0x03)
                    {
                        Console.WriteLine("batch: " + Rpc(message));
                        Reply(stream, Done());
                    }
                }
            }
        }

        static void Login(NetworkStream stream, byte[] login)
        {
            string user = Login7Field(login, 40);
            string database = Login7Field(login, 68);
            Console.WriteLine("login: user=" + user + " database=" + database);
            var tokens = new MemoryStream();
            Write(tokens, EnvChange(1, database, "master"));
            byte[] program = Encoding.Unicode.GetBytes("Stand-in");
            var ack = new byte[1 + 4 + 1 + program.Length + 4];
            ack[0] = 1;
            ack[1] = 0x74; ack[2] = 0x00; ack[3] = 0x00; ack[4] = 0x04;
            ack[5] = (byte)(program.Length / 2);
            program.CopyTo(ack, 6);
            ack[ack.Length - 4] = 15;
            Write(tokens, Token(0xAD, ack));
            Write(tokens, EnvChange(4, "4096", "4096"));
            // The collation (Latin1_General, case-insensitive), which SqlCommand gives its text parameters.
            Write(tokens, Token(0xE3, new byte[] { 7, 5, 0x09, 0x04, 0xD0, 0x00, 0x34, 0 }));
            Write(tokens, Done());
            Reply(stream, tokens.ToArray());
        }

        // LOGIN7 keeps each field as an offset and a length in characters at a fixed place.
        static string Login7Field(byte[] login, int at)
        {
            int offset = BitConverter.ToUInt16(login, at);
            int characters = BitConverter.ToUInt16(login, at + 2);
            return Encoding.Unicode.GetString(login, offset, characters * 2);
        }

        // A parameterised command comes as an RPC of sp_executesql: the headers, the procedure (by name or
        // by number), two option bytes, then each parameter as a name, a status byte, its type and its
        // value. Only the nvarchar parameters that SqlCommand sends for short texts are read: the
        // statement, the declaration of the parameters, then the values, each printed as name=value.
        static string Rpc(byte[] rpc)
        {
            int at = BitConverter.ToInt32(rpc, 0);
            int procedure = BitConverter.ToUInt16(rpc, at);
            at += (procedure == 0xFFFF ? 4 : 2 + 2 * procedure) + 2;
            var text = new StringBuilder();
            while (at < rpc.Length)
            {
                string name = Encoding.Unicode.GetString(rpc, at + 1, 2 * rpc[at]);
                at += 1 + 2 * rpc[at] + 1 + 1 + 2 + 5;
                int length = BitConverter.ToUInt16(rpc, at);
                string value = Encoding.Unicode.GetString(rpc, at + 2, length);
                at += 2 + length;
                if (text.Length == 0)
                    text.Append(value);
                else if (name != "")
                    text.Append("\n" + name + "=" + value);
            }
            return text.ToString();
        }

        static byte[] EnvChange(byte kind, string newValue, string oldValue)
        {
            byte[] now = Encoding.Unicode.GetBytes(newValue);
            byte[] before = Encoding.Unicode.GetBytes(oldValue);
            var body = new byte[1 + 1 + now.Length + 1 + before.Length];
            body[0] = kind;
            body[1] = (byte)newValue.Length;
            now.CopyTo(body, 2);
            body[2 + now.Length] = (byte)oldValue.Length;
            before.CopyTo(body, 3 + now.Length);
            return Token(0xE3, body);
        }

        static byte[] Token(byte kind, byte[] body)
        {
            var token = new byte[3 + body.Length];
            token[0] = kind;
            token[1] = (byte)body.Length;
            token[2] = (byte)(body.Length >> 8);
            body.CopyTo(token, 3);
            return token;
        }

        // DONE with DONE_COUNT set and a row count of 0.
        static byte[] Done()
        {
            var done = new byte[13];
            done[0] = 0xFD;
            done[1] = 0x10;
            return done;
        }

        static void Write(Stream to, byte[] bytes)
        {
            to.Write(bytes, 0, bytes.Length);
        }

        static void Reply(NetworkStream stream, params byte[] payload)
        {
            int length = 8 + payload.Length;
            var packet = new byte[length];
            packet[0] = 0x04;
            packet[1] = 0x01;
            packet[2] = (byte)(length >> 8);
            packet[3] = (byte)length;
            packet[6] = 1;
            payload.CopyTo(packet, 8);
            Write(stream, packet);
        }

        // Joins the packets of one message until the one whose status has the end-of-message bit.
        static byte[] ReadMessage(NetworkStream stream, out byte type)
        {
            var message = new MemoryStream();
            var header = new byte[8];
            type = 0;
            do
            {
                if (!ReadExactly(stream, header))
                    return null;
                type = header[0];
                var payload = new byte[((header[2] << 8) | header[3]) - 8];
                if (!ReadExactly(stream, payload))
                    return null;
                Write(message, payload);
            } while ((header[1] & 0x01) == 0);
            return message.ToArray();
        }

        static bool ReadExactly(NetworkStream stream, byte[] buffer)
        {
            for (int read = 0, n; read < buffer.Length; read += n)
                if ((n = stream.Read(buffer, read, buffer.Length - read)) == 0)
                    return false;
            return true;
        }
    }
}
