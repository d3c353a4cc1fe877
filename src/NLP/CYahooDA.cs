/*
 * Sends one sentence at a time to the Yahoo dependency-parsing web API and keeps the response body
 * in ResultText, or a message in Error. Whether the service is reachable is held in a static
 * Enabled, computed whenever the service address is assigned. Each instance carries its own
 * application ID. Analyze checks the preconditions and then calls _Analyze for the request.
 */
using System;
using System.Text;
using System.Net.NetworkInformation;

namespace saezuri.NLP
{
    /// <summary>
    /// Yahoo係り受け解析WEB APIを利用して，所定の文字列を解析する
    /// </summary>
    public class CYahooDA : NLPBASE
    {
        private static string serviceURL;
        /// <summary>
        /// Each assignment re-runs AvailableCheck, which makes a network request, and stores the
        /// result in the shared Enabled.
        /// </summary>
        public static string SearviceURL { get { return serviceURL; } set { serviceURL = value; Enabled = AvailableCheck(); } }
        private static bool enabled;
        public static bool Enabled { get { return enabled; } private set { enabled = value; } }

        private string applicationID;
        public string ApplicationID { get { return applicationID; } set { applicationID = value; } }
        public string Version { get { return "V1"; } }

        public static bool AvailableCheck()
        {
            // Returns false at once, with no request, when no network interface is up.
            if (!NetworkInterface.GetIsNetworkAvailable())
                return false;
            System.Net.WebClient w = new System.Net.WebClient();
            w.Encoding = System.Text.Encoding.UTF8;
            bool result = false;
            try
            {
                // The request carries no application ID. A successful download leaves result
                // false.
                w.DownloadString(SearviceURL);
            }
            catch (Exception e)
            {
                // Only an exception whose message contains "401", meaning an unauthorised
                // response, counts as available.
                if (e.Message.Contains("401"))
                    result = true;
            }
            w.Dispose();
            if (!result)
                return false;
            else
                return true;
        }
        static CYahooDA()
        {
            // Assigning through the property triggers AvailableCheck, so Enabled is set when the
            // type loads.
            SearviceURL = "http://jlp.yahooapis.jp/DAService/V1/parse";
        }
        public CYahooDA(string _ApplicationID)
        {
            //使える条件を満たさない時
            ApplicationID = _ApplicationID;
            // Both checks run. When both fail, the ID message overwrites the connection message.
            if (!Enabled)
            {
                Error = "Yahoo係り受け解析サービスに接続できません";
            }
            //ApplicationIDが空白の時
            if (string.IsNullOrEmpty(ApplicationID))
            {
                // Only this instance refuses to analyze (see Analyze); Enabled is shared by all.
                Error = "Yahoo ApplicationIDが設定されていません．";
            }
        }

        /// <summary>
        /// Yahoo 係り受け解析WEB API版を利用して解析する
        /// </summary>
        /// <param name="_sentence"></param>
        /// <returns></returns>
        private bool _Analyze(string _sentence)
        {
            OriginalSentence = _sentence;

            System.Net.WebClient w = new System.Net.WebClient();
            w.Encoding = System.Text.Encoding.UTF8;
            string result = "";
            try
            {
                // EscapeDataString percent-encodes the sentence, so a space becomes %20. The
                // application ID is inserted as it is.
                string text = Uri.EscapeDataString(_sentence);
                string url = string.Format("{0}?appid={1}&sentence={2}", SearviceURL, ApplicationID, text);
                result = w.DownloadString(url);
            }
            catch (Exception e)
            {
                Error = "Yahoo係り受け解析サービスの実行中にエラーが発生しました．" + e.Message;
                // The client is disposed on both the failure path and the success path.
                w.Dispose();
                return false;
            }
            w.Dispose();
            if (result != null)
            {
                ResultText = result;
                return true;
            }
            Error = "Yahoo係り受け解析サービスの実行中にエラーが発生しました．";
            return false;
        }

        public override bool Analyze(string _sentence)
        {
            try
            {
                //実行可能かどうか
                if (!Enabled || string.IsNullOrEmpty(ApplicationID))
                {
                    Error = "実行可能状態ではないのに，解析しようとしています";
                    return false;
                }
                //文字列指定がおかしくないか
                if (string.IsNullOrEmpty(_sentence))
                {
                    Error = string.Format("解析対象の文がカラです．");
                    return false;
                }
                return _Analyze(_sentence);
            }
            catch (Exception e)
            {
                Error = e.Message;
                return false;
            }
        }
    }
}
