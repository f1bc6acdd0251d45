// Stand-in for the phone: dotnet run --project stubs/host -- --backend http://127.0.0.1:5080
using DRABETRO.Host;

var backend = args.SkipWhile(a => a != "--backend").Skip(1).FirstOrDefault();
var host = new Host(backend, Console.WriteLine);
Console.Write(host.Screen());
string line;
while (!host.Crashed && (line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    if (line.Trim() == "") continue;
    Console.WriteLine("> " + line.Trim());
    Console.Write(host.Run(line));
}
return host.Crashed ? 1 : 0;
