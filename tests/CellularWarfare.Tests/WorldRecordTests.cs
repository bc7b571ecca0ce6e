/*
 * Starts a local HTTP server that answers record queries, points server.cfg at it, and checks how
 * OnlineHighScores reads each kind of answer. A number is the record, and FAIL and ERROR give -1,
 * with ERROR also showing its text. MOVED makes it ask the new address and write that address back
 * into server.cfg. The submit query is checked for its parameters.
 */
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using CellularWarfare;
using Xunit;

namespace CellularWarfare.Tests
{
    [Collection("Game")]
    public class WorldRecordTests
    {
        private readonly GameFixture fixture;

        public WorldRecordTests(GameFixture fixture)
        {
            this.fixture = fixture;
            fixture.Reset();
        }

        [Fact]
        public void RecordsComeFromTheServerInServerCfgAndItsAnswersAreRead()
        {
            // Listening on port 0 lets the system pick a free port. The probe is stopped so that
            // HttpListener can take that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            // Concurrent because the server loop adds to it on a pool thread while the test reads
            // it.
            ConcurrentQueue<string> asked = new ConcurrentQueue<string>();
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    // Stopping the listener makes GetContext throw HttpListenerException, which
                    // ends the loop.
                    try { context = listener.GetContext(); }
                    catch (HttpListenerException) { return; }
                    string query = context.Request.Url.PathAndQuery;
                    asked.Enqueue(query);
                    // Any query without a matching answer, such as the submit, gets OK.
                    string answer = "OK";
                    if (query == "/getscore.php?map=seven") answer = "7";
                    if (query == "/getscore.php?map=none") answer = "FAIL: no record";
                    if (query == "/getscore.php?map=broken") answer = "ERROR: xyz";
                    if (query == "/getscore.php?map=moved") answer = "MOVED: " + url + "new/";
                    if (query == "/new/getscore.php?map=moved") answer = "5";
                    byte[] body = Encoding.ASCII.GetBytes(answer);
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            });
            File.WriteAllText("server.cfg", "//Sets the URL to the world record server.\nurl=" + url + "\n");
            try
            {
                // Initialize runs after server.cfg is written, so it is expected to read this
                // listener's address.
                OnlineHighScores.Initialize();
                Assert.Equal(7, OnlineHighScores.GetScore("seven"));
                Assert.Equal(-1, OnlineHighScores.GetScore("none"));
                Assert.Equal(-1, OnlineHighScores.GetScore("broken"));
                Assert.Equal("xyz", Main.errorGText.text);
                OnlineHighScores.SubmitScore("_01", 3);
                Assert.Contains("/submitscore.php?map=_01&moves=3&version=3", asked);
                Assert.Equal(5, OnlineHighScores.GetScore("moved"));
                Assert.Contains("url=" + url + "new/", File.ReadAllLines("server.cfg"));
            }
            finally
            {
                listener.Stop();
                File.Delete("server.cfg");
                OnlineHighScores.server = "";
            }
        }
    }
}
