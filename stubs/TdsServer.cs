// SQL Server 的替身（stand-in）：不是 SQL Server。
// 在 127.0.0.1 上讲站点用到的那一小部分 TDS 7.4（预登录、登录、文本批处理），
// 把每个批处理交给 SQLite（Mono.Data.Sqlite）执行；登录中的每个数据库（Initial Catalog）一个 SQLite 文件。
// SQL 按 SQLite 的语法执行，不翻译 T-SQL；不支持事务、RPC 与参数，不检查密码。
// 用法：mono TdsServer.exe <端口> <数据目录>
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Mono.Data.Sqlite;

class TdsServer
{
    static string dataDir;

    static void Main(string[] args)
    {
        dataDir = args[1];
        Directory.CreateDirectory(dataDir);
        TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
        listener.Start();
        Console.WriteLine("TdsServer: 127.0.0.1:" + args[0] + " -> " + dataDir);
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(new TdsServer(client.GetStream()).Serve) { IsBackground = true }.Start();
        }
    }

    Stream stream;
    int packetSize = 4096;
    SqliteConnection db;
    MemoryStream reply = new MemoryStream();

    TdsServer(Stream stream)
    {
        this.stream = stream;
    }

    //逐个读取请求消息并应答
    void Serve()
    {
        try
        {
            byte type;
            byte[] message;
            while ((message = ReadMessage(out type)) != null)
            {
                if (type == 0x12) Put(0x00, 0x00, 11, 0x00, 6, 0x01, 0x00, 17, 0x00, 1, 0xFF, 14, 0, 0, 0, 0, 0, 0x02); //预登录：版本与“不支持加密”
                else if (type == 0x10) Login(message);
                else if (type == 0x01) Batch(message);
                else if (type == 0x06) Done(0x20, 0); //取消
                else Error("不支持的请求类型 " + type);
                Flush();
            }
        }
        catch (IOException)
        {
        }
        finally
        {
            if (db != null) db.Dispose();
            stream.Dispose();
        }
    }

    byte[] ReadMessage(out byte type)
    {
        MemoryStream message = new MemoryStream();
        byte[] head = new byte[8];
        type = 0;
        do
        {
            if (!ReadFull(head)) return null;
            type = head[0];
            byte[] body = new byte[(head[2] << 8 | head[3]) - 8];
            if (!ReadFull(body)) return null;
            message.Write(body, 0, body.Length);
        } while ((head[1] & 1) == 0);
        return message.ToArray();
    }

    bool ReadFull(byte[] buffer)
    {
        for (int got = 0, n; got < buffer.Length; got += n)
        {
            if ((n = stream.Read(buffer, got, buffer.Length - got)) <= 0) return false;
        }
        return true;
    }

    //LOGIN7：包大小在第 8 字节，数据库名的偏移与长度在第 68、70 字节
    void Login(byte[] m)
    {
        int size = BitConverter.ToInt32(m, 8);
        if (size > 512) packetSize = size;
        string name = Encoding.Unicode.GetString(m, BitConverter.ToUInt16(m, 68), BitConverter.ToUInt16(m, 70) * 2);
        // A database name with no file yet gets a new, empty SQLite file here, whereas SQL Server
        // refuses a login to a database that does not exist.
        db = new SqliteConnection("Data Source=" + Path.Combine(dataDir, (name == "" ? "master" : name) + ".db") + ";Journal Mode=WAL");
        db.Open();
        byte[] prog = Encoding.Unicode.GetBytes("TdsServer");
        Put(0xAD); Short(1 + 4 + 1 + prog.Length + 4); //LOGINACK，TDS 7.4
        Put(1, 0x74, 0x00, 0x00, 0x04, (byte)(prog.Length / 2)); Put(prog); Put(1, 0, 0, 0);
        Done(0, 0);
    }

    //SQL 批处理：跳过 ALL_HEADERS，其余为 UCS-2 文本
    void Batch(byte[] m)
    {
        int skip = BitConverter.ToInt32(m, 0);
        string sql = Encoding.Unicode.GetString(m, skip, m.Length - skip);
        if (sql.Trim() == "")
        {
            Done(0, 0);
            return;
        }
        string first = sql.TrimStart().Split(new char[] { ' ', '\t', '\r', '\n' }, 2)[0].ToLower();
        bool dml = first == "insert" || first == "update" || first == "delete";
        try
        {
            using (SqliteCommand cmd = new SqliteCommand(sql, db))
            using (SqliteDataReader reader = cmd.ExecuteReader())
            {
                do
                {
                    if (reader.FieldCount > 0) Rows(reader);
                } while (reader.NextResult());
                Done(dml ? 0x10 : 0, dml ? reader.RecordsAffected : 0);
            }
        }
        catch (Exception e)
        {
            reply.SetLength(0);
            Error(e.Message);
        }
    }

    //结果集：每列按 NVARCHAR(4000) 发送
    void Rows(SqliteDataReader reader)
    {
        Put(0x81); Short(reader.FieldCount);
        for (int i = 0; i < reader.FieldCount; i++)
        {
            Put(0, 0, 0, 0, 1, 0, 0xE7); Short(8000); Put(0x09, 0x04, 0xD0, 0x00, 0x34);
            Name(reader.GetName(i));
        }
        long count = 0;
        for (; reader.Read(); count++)
        {
            Put(0xD1);
            for (int i = 0; i < reader.FieldCount; i++)
            {
                if (reader.IsDBNull(i))
                {
                    Short(0xFFFF);
                    continue;
                }
                string value = Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture);
                // Values longer than 4000 characters are cut to 4000, whereas SQL Server returns
                // the whole value.
                if (value.Length > 4000) value = value.Substring(0, 4000);
                Short(value.Length * 2); Put(Encoding.Unicode.GetBytes(value));
            }
        }
        Done(0x11, count);
    }

    //ERROR（级别 16），再以 DONE_ERROR 结束，客户端抛出 SqlException
    void Error(string text)
    {
        Put(0xAA); Short(4 + 1 + 1 + 2 + text.Length * 2 + 1 + 1 + 4);
        // Every failure is reported as error number 50000, state 1 and class 16 with SQLite's
        // message, whereas SQL Server reports each error's own number, state and severity.
        Put(BitConverter.GetBytes(50000)); Put(1, 16); Short(text.Length); Put(Encoding.Unicode.GetBytes(text));
        Put(0, 0); Put(BitConverter.GetBytes(1));
        Done(0x02, 0);
    }

    void Done(int status, long count)
    {
        Put(0xFD); Short(status); Short(0); Put(BitConverter.GetBytes(count));
    }

    void Name(string name)
    {
        Put((byte)name.Length); Put(Encoding.Unicode.GetBytes(name));
    }

    void Short(int value)
    {
        Put((byte)value, (byte)(value >> 8));
    }

    void Put(params byte[] bytes)
    {
        reply.Write(bytes, 0, bytes.Length);
    }

    //按客户端要求的包大小分包发送
    void Flush()
    {
        byte[] data = reply.ToArray();
        reply.SetLength(0);
        int max = packetSize - 8;
        for (int pos = 0, id = 1; pos < data.Length; pos += max, id++)
        {
            int n = Math.Min(max, data.Length - pos);
            stream.Write(new byte[] { 0x04, (byte)(pos + n >= data.Length ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, (byte)id, 0 }, 0, 8);
            stream.Write(data, pos, n);
        }
    }
}
