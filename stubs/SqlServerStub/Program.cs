// Stand-in for the head office's SQL Server: starts the TDS server of TdsServer.cs on a
// loopback port, backed by a SQLite file. Usage: SqlServerStub <port> <database file> <user> <password>
using SqlServerStub;

if (args.Length != 4)
{
    Console.Error.WriteLine("usage: SqlServerStub <port> <database file> <user> <password>");
    return 2;
}
using (var server = new TdsServer(int.Parse(args[0]), args[1], args[2], args[3]))
{
    Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{server.Port}, database {args[1]}");
    Thread.Sleep(Timeout.Infinite);
}
return 0;
