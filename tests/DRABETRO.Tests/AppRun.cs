using System.Text.RegularExpressions;
using Xunit;
using BackendProgram = DRABETRO.Backend.Backend;
using PhoneHost = DRABETRO.Host.Host;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DRABETRO.Tests
{
    // The app started in the host stand-in, as a user starts it, against the backend stand-in; each run has a HOME of its own.
    public sealed class AppRun
    {
        /// <summary>
        /// The backend starts once per test process and works on a temporary copy of the data
        /// files, so no test changes the files shipped with the tests.
        /// </summary>
        static readonly Lazy<string> backend = new(() =>
        {
            var data = Directory.CreateTempSubdirectory("drabetro-data").FullName;
            foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "data")))
                File.Copy(file, Path.Combine(data, Path.GetFileName(file)));
            return StartBackend(data);
        });

        // a backend stand-in on its own data folder; one without data files answers with an error status
        public static string StartBackend(string data)
        {
            // Port 0 lets the system choose a free port, so the real address is only known from
            // Urls after the start.
            var app = BackendProgram.Create(new[] { "--urls", "http://127.0.0.1:0", "--data", data });
            app.StartAsync().Wait();
            return app.Urls.First();
        }

        public static string BackendUrl => backend.Value;
        public readonly List<string> Log = new();
        public readonly string Home;
        readonly PhoneHost host;
        public string Screen;

        public AppRun(string backendUrl = null, string home = null)
        {
            Home = home ?? NewHome();
            // HOME is set before the host is built, so this run's app keeps its stored data in its
            // own folder; passing an earlier run's home shares that data.
            Environment.SetEnvironmentVariable("HOME", Home);
            host = new PhoneHost(backendUrl ?? BackendUrl, Log.Add);
            Screen = host.Screen();
            Assert.False(host.Crashed, string.Join("\n", Log));
        }

        public static string NewHome()
        {
            var home = Directory.CreateTempSubdirectory("drabetro-home").FullName;
            Environment.SetEnvironmentVariable("HOME", home);
            return home;
        }

        // an address where nothing answers
        public static string DeadUrl()
        {
            // The port was free a moment ago and the listener is stopped again, so nothing listens
            // there afterwards.
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return "http://127.0.0.1:" + port;
        }

        public string Run(string command)
        {
            Screen = host.Run(command);
            Assert.False(host.Crashed, string.Join("\n", Log));
            return Screen;
        }

        // the number of the nth tappable element on the first line of the screen that holds the text and has it
        public string Number(string text, int nth = 0)
        {
            // Only lines with more than nth bracketed numbers qualify, so a later line is taken
            // when the first line holding the text has too few.
            var line = Screen.Split('\n').FirstOrDefault(l => l.Contains(text) && Regex.Matches(l, @"\[(\d+)\]").Count > nth)
                ?? throw new Exception($"'{text}' is not on the screen:\n{Screen}");
            return Regex.Matches(line, @"\[(\d+)\]")[nth].Groups[1].Value;
        }

        public string Tap(string text, int nth = 0) => Run("tap " + Number(text, nth));
    }
}
