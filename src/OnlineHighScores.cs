/*
 * Fetches and submits per-map best move counts against a web server whose base URL is read from
 * server.cfg. Initialize must run first to set the shared static base URL. GetScore and
 * SubmitScore build query URLs and go through FetchHTTP, which turns every failure into an
 * "ERROR:" reply. On a "MOVED:" reply, FetchHTTP has UpdateServer rewrite server.cfg, then
 * retries.
 */
using System;
using System.Text;
using System.Net;
using System.IO;

namespace CellularWarfare
{
    public class OnlineHighScores
    {
        /// <summary>
        /// Stays empty until Initialize finds a url line, and FetchHTTP treats empty as online
        /// records being disabled.
        /// </summary>
        public static string server = "";

        public static void Initialize()
        {
            if (File.Exists("server.cfg"))
            {
                StreamReader reader = new StreamReader("server.cfg");
                while (!reader.EndOfStream)
                {
                    string line = reader.ReadLine();
                    if (!line.StartsWith("//"))
                    {
                        string[] commandAndArg = line.Split(new string[] { "=" }, StringSplitOptions.None);
                        // A line with no "=" or more than one "=" does not split into exactly two
                        // parts and is skipped.
                        if (commandAndArg.Length == 2)
                        {
                            switch (commandAndArg[0])
                            {
                                case "url":
                                    // If several url lines appear, the last one read wins.
                                    server = commandAndArg[1];
                                    break;
                            }
                        }
                    }
                }
                reader.Close();
            }
        }

        public static int GetScore(string mapname)
        {
            // A non-numeric reply makes Convert.ToInt32 throw, which is reported as an unknown
            // error; every path except a numeric reply returns -1.
            try {
                string result = FetchHTTP(server + "getscore.php?map=" + Uri.EscapeDataString(mapname));
                // Substring(7) drops the seven characters of "ERROR: " so only the server's
                // message is shown.
                if (result.Contains("ERROR:"))     { Main.SetErrorText(result.Substring(7)); }
                else if (result.Contains("FAIL:")) { return -1; } //do nothing
                else                               { return Convert.ToInt32(result); }
            } catch (Exception)                    { Main.SetErrorText("Unknown error while retrieving world records."); }
            return -1;
        }

        public static void SubmitScore(string map, int moves)
        {
            try {
                // Only ERROR replies are shown to the player; any other response is ignored.
                string result = FetchHTTP(server + "submitscore.php?map=" + Uri.EscapeDataString(map) + "&moves=" + moves + "&version=3");
                if (result.Contains("ERROR:")) { Main.SetErrorText(result.Substring(7)); }
            } catch (Exception)                { Main.SetErrorText("Could not submit score."); }
            return;
        }

        //Note: This code guarantees any messages from the site get put into "result"
        public static string FetchHTTP(string url)
        {
            // Returning an ERROR string instead of throwing lets callers show it through their
            // usual ERROR branch.
            if (server == "") { return "ERROR: No valid server.cfg, online records disabled."; }
            try {
                string result = "";
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
                using HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                using Stream resStream = response.GetResponseStream();
                byte[] buf = new byte[8192];
                int count = -1;
                // count starts at -1 so the loop body runs at least once; Read returning 0 marks
                // the end of the stream, and each chunk is decoded as ASCII.
                while (count != 0)
                {
                    count = resStream.Read(buf, 0, buf.Length);
                    if (count > 0) result += Encoding.ASCII.GetString(buf, 0, count);
                }
                if (result.Contains("MOVED:")) {
                    // The old base is kept so the retry can swap it for the new base within the
                    // same request URL.
                    string oldServer = server;
                    UpdateServer(result);
                    return FetchHTTP(url.Replace(oldServer, server));
                }
                return result;
            } catch                             { return "ERROR: Could not connect to world record server."; }
        }

        //Receives an HTTP moved message and adjusts the server URL and server.cfg
        public static void UpdateServer(string moveMessage)
        {
            // Substring(7) skips the seven characters of "MOVED: ", leaving the new base URL.
            server = moveMessage.Substring(7);
            const bool APPEND = false;
            // Overwrites server.cfg so the next Initialize reads the new URL; Initialize skips the
            // two comment lines.
            StreamWriter writer = new StreamWriter("server.cfg", APPEND);
            writer.WriteLine("//Sets the URL to the world record server. May be modified by the game if the server tells the client to.");
            writer.WriteLine("//Auto-updated on " + DateTime.Now.ToString("yyyy-MM-dd"));
            writer.WriteLine("url=" + server);
            writer.Close();
        }
    }
}
