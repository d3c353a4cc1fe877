/*
 * Runs the Yahoo morphological and dependency analyzers against a local Python server in place of
 * the web service. An xUnit class fixture starts that server once on a free loopback port and
 * kills it when the class is done. Each test instance points both analyzers' static service URLs
 * at it, and the tests check the parsed morphemes, segments and heads, the error for a missing
 * application id, and the Enabled check.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using saezuri.NLP;
using Xunit;

namespace saezuri.Tests
{
    /// <summary>
    /// Starts the Yahoo stand-in (stubs/yahoo/server.py) on 127.0.0.1 for the tests of this class.
    /// </summary>
    public sealed class YahooServer : IDisposable
    {
        readonly Process server;
        public readonly string Address;

        public YahooServer()
        {
            // Binding to port 0 lets the system choose a free port; the listener is stopped at
            // once so the server can take that port.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            server = Process.Start(new ProcessStartInfo("python3",
                "\"" + Path.Combine(TestEnv.Root, "stubs", "yahoo", "server.py") + "\" " + port) { UseShellExecute = false });
            Address = "http://127.0.0.1:" + port;
            // Polls up to 100 times, 100 ms apart (about 10 seconds), until a connection succeeds;
            // if none does, the constructor returns anyway and the tests fail on their own.
            for (int i = 0; i < 100; i++)
            {
                try { new TcpClient("127.0.0.1", port).Close(); return; }
                catch (SocketException) { System.Threading.Thread.Sleep(100); }
            }
        }

        public void Dispose()
        {
            // Kills the server process and waits for it to exit.
            server.Kill();
            server.WaitForExit();
        }
    }

    /// <summary>
    /// The fixture is shared, so one server serves every test of this class.
    /// </summary>
    public class YahooTests : IClassFixture<YahooServer>
    {
        readonly YahooServer server;

        public YahooTests(YahooServer _server)
        {
            server = _server;
            // xUnit makes a new instance for each test, so this resets the URLs that
            // AnAddressWithoutTheServiceIsNotEnabled changes.
            CYahooMA.SearviceURL = server.Address + "/MAService/V1/parse";
            CYahooDA.SearviceURL = server.Address + "/DAService/V1/parse";
        }

        [Fact]
        public void MaGivesMorphemesWithReadings()
        {
            Assert.True(CYahooMA.Enabled);
            CSentence sentence = TestEnv.Analyze(new CYahooMA("test-app"), new CSentence("本を読んだ人"));
            Assert.Equal(new[] { "本", "を", "読ん", "だ", "人" }, sentence.MorphemeList.ConvertAll(m => m.Text));
            // The sentence's reading is the morphemes' readings joined together.
            Assert.Equal("ホンヲヨンダヒト", sentence.Read);
            Assert.Equal("動詞", sentence.MorphemeList[2].Pos);
            Assert.Equal("五段・マ行", sentence.MorphemeList[2].InflectedType);
            Assert.Equal("読む", sentence.MorphemeList[2].Basis);
        }

        [Fact]
        public void DaGivesSegmentsWithHeads()
        {
            Assert.True(CYahooDA.Enabled);
            CSentence sentence = TestEnv.Analyze(new CYahooDA("test-app"), new CSentence("本を読んだ人が来た。"));
            Assert.Equal(new[] { "本を", "読んだ", "人が", "来た。" }, sentence.SegmentList.ConvertAll(s => s.Text));
            // Each value is the index of the segment it modifies; the last segment modifies none
            // and gives -1.
            Assert.Equal(new[] { 1, 2, 3, -1 }, sentence.SegmentList.ConvertAll(s => s.ModifyIndex));
            // Modify must be the very segment object that ModifyIndex points to, not a copy.
            Assert.Same(sentence.SegmentList[1], sentence.SegmentList[0].Modify);
            Assert.Equal("ヨン", sentence.MorphemeList[2].Read);
        }

        [Fact]
        public void AnEmptyApplicationIdGivesFalse()
        {
            CYahooMA ma = new CYahooMA("");
            // An empty or null id sets this error in the constructor, and Analyze then gives
            // false.
            Assert.Equal("Yahoo ApplicationIDが設定されていません．", ma.Error);
            Assert.False(ma.Analyze("本を読んだ"));
            CYahooDA da = new CYahooDA(null);
            Assert.Equal("Yahoo ApplicationIDが設定されていません．", da.Error);
            Assert.False(da.Analyze("本を読んだ"));

            // Instances made afterwards with an id still analyze.
            Assert.True(new CYahooMA("test-app").Analyze("本を読んだ"));
            // The empty id must stay with that one instance and not carry over to later ones.
            Assert.True(new CYahooDA("test-app").Analyze("本を読んだ"));
        }

        [Fact]
        public void AnAddressWithoutTheServiceIsNotEnabled()
        {
            // A path where the server has no service makes Enabled false.
            CYahooMA.SearviceURL = server.Address + "/missing";
            Assert.False(CYahooMA.Enabled);
        }
    }
}
