// Stand-in for SQL Server (see README). There is no SQL Server on these machines: this program
// answers SQL Server clients over TDS on 127.0.0.1 (port from settings.json) and keeps each database
// in a SQLite file. Usage: SqlServer [--settings file] [--load DATABASE=script.sql ...] [--no-serve]
using System.Net;
using System.Net.Sockets;
using SqlServerStandIn;

string settings = Path.Combine(AppContext.BaseDirectory, "settings.json");
var loads = new List<(string Db, string File)>();
bool serve = true;
for (int i = 0; i < args.Length; i++)
{
    switch (args[i])
    {
        case "--settings": settings = args[++i]; break;
        case "--no-serve": serve = false; break;
        case "--load":
            var spec = args[++i].Split('=', 2);
            loads.Add((spec[0], spec[1]));
            break;
    }
}

var server = new Server(settings);
int failures = 0;
foreach (var (db, file) in loads)
{
    server.CreateDatabase(db);
    using var session = new Session(server, db);
    foreach (var outcome in session.RunBatch(File.ReadAllText(file), new(StringComparer.OrdinalIgnoreCase)))
        if (outcome is ErrorOutcome e)
        {
            Console.Error.WriteLine($"[sqlserver] {file}: {e.Number} {e.Message}");
            failures++;
        }
    Console.Error.WriteLine($"[sqlserver] loaded {file} into {db}");
}
if (failures > 0) return 1;
if (!serve) return 0;

var listener = new TcpListener(IPAddress.Loopback, server.Port);
listener.Start();
Console.Error.WriteLine($"[sqlserver] listening on 127.0.0.1:{server.Port}, data in {server.DataFolder}");
while (true)
{
    var socket = listener.AcceptSocket();
    socket.NoDelay = true;
    new Thread(() => new TdsConnection(socket, server).Run()) { IsBackground = true }.Start();
}
