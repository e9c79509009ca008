using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.Data.Sqlite;
using SqlServerStub;

namespace POSTransfer.Tests;

/// <summary>
/// A till: its own copy of the built program, pointed by its App.config at a head office
/// stand-in of its own (headoffice.sql and its sample rows), or at a port where nothing listens.
/// </summary>
sealed class Till : IDisposable
{
    static readonly string Output = typeof(Till).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
        .Single(a => a.Key == "POSTransferOutput").Value;

    public readonly string Dir = Directory.CreateTempSubdirectory("till").FullName;
    public string ItemDb => Path.Combine(Dir, "tempDB", "item.db");
    public string HeadOffice => Path.Combine(Dir, "headoffice.db");
    TdsServer server;

    public Till(bool serverUp = true, string password = "pos123")
    {
        foreach (var file in Directory.GetFiles(Output).Where(f => !f.EndsWith(".db"))) // not a sale.db of a run by hand
            File.Copy(file, Path.Combine(Dir, Path.GetFileName(file)));
        int port;
        if (serverUp)
        {
            server = new TdsServer(0, HeadOffice, "pos", "pos123");
            port = server.Port;
        }
        else
        {
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
        }
        var config = Path.Combine(Dir, "POSTransfer.exe.config");
        var xml = XDocument.Load(config);
        foreach (var (key, value) in new[] { ("ServerPort", port.ToString()), ("DbPass", password) })
            xml.Descendants("add").Single(e => (string)e.Attribute("key") == key).SetAttributeValue("value", value);
        xml.Save(config);
    }

    /// <summary>Runs POSTransfer.exe under Mono: its exit code and printed lines.</summary>
    public (int Code, string[] Lines) Run(params string[] args)
    {
        var start = new ProcessStartInfo("mono", ["POSTransfer.exe", .. args])
        {
            WorkingDirectory = Dir,
            RedirectStandardOutput = true,
            StandardOutputEncoding = System.Text.Encoding.UTF8,
        };
        start.Environment["MONO_IOMAP"] = "all";
        start.Environment["LANG"] = "C.UTF-8";
        using var process = Process.Start(start);
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return (process.ExitCode, output.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
    }

    /// <summary>Runs SQL on the head office's database.</summary>
    public List<string> Server(string sql) => Query(HeadOffice, sql);

    /// <summary>Rows of a query on a SQLite file, each row's values joined by '|'.</summary>
    public static List<string> Query(string file, string sql)
    {
        using var db = new SqliteConnection($"Data Source={file};Pooling=False");
        db.Open();
        using var cmd = db.CreateCommand();
        cmd.CommandText = sql;
        using var reader = cmd.ExecuteReader();
        var rows = new List<string>();
        while (reader.Read())
            rows.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(i => Convert.ToString(reader.GetValue(i)))));
        return rows;
    }

    public List<string> Local(string sql) => Query(ItemDb, sql);

    public void Dispose()
    {
        server?.Dispose();
        Directory.Delete(Dir, true);
    }
}
