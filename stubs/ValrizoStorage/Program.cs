// Stand-in for the Valrizo storage server, which cannot be had here. Start:
//   dotnet run --project stubs/ValrizoStorage [port]     (port 5080 by default)
using System;
using System.Threading;
using Valrizo.ValrizoStorage;

int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
using var server = new StorageServer(port, AppContext.BaseDirectory);
server.Start();
Console.WriteLine($"Valrizo storage stand-in listening on http://localhost:{port}/ (Ctrl+C stops it)");
Thread.Sleep(Timeout.Infinite);
