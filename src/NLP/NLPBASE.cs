/*
 * NLPBASE is the base for analyzers: Analyze keeps the input in OriginalSentence, the raw output
 * in ResultText and any problem in Error, and the constructor starts the last two as empty
 * strings. CommandExecute runs an external program, feeding input on standard input and returning
 * its standard output, with retries; GetVersion and CMecab use it. CYahooMA instead sends an HTTP
 * GET request to a web service. Its static URL setter probes the service and sets the shared
 * Enabled flag.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Threading;
using System.IO;
using System.Windows.Forms;

namespace saezuri.NLP {
    public abstract class NLPBASE {
        public string OriginalSentence { get; protected set; }      //解析対象の文字列
        public string Error { get; protected set; }                 //エラー
        public string ResultText { get; protected set; }            //解析結果の文字列

        public NLPBASE() {
            Error = "";
            ResultText = "";
        }

        public abstract bool Analyze(string _sentence);

        internal static string GetVersion(string _exefile) {
            // Runs the program with -v and no input; a null result becomes an error message string
            // instead of throwing.
            string res = CommandExecute(_exefile, "-v", null);
            if (res == null) {
                return "バージョン取得エラー";
            }
            return res;
        }

        public static string CommandExecute(string _exefile, string _arg, string _input) {
            string res = null;

            // Up to five attempts (i from 0 to 4), stopping at the first non-empty output. An
            // exception disposes the process and waits 500 ms; empty output without an exception
            // retries at once.
            for (int i = 0; i <= 4; i++) {
                Process myProcess = null;
                try {
                    System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();

                    startInfo.CreateNoWindow = true;
                    startInfo.Arguments = _arg;             //コマンドオプション
                    startInfo.FileName = _exefile;      //実行するファイル
                    // Relative paths in the arguments, such as CMecab's RCPath, resolve against
                    // the executable's folder.
                    startInfo.WorkingDirectory = Path.GetDirectoryName(_exefile);           //作業ディレクトリパス

                    // Standard input is redirected only when there is input, as with the version
                    // query.
                    startInfo.RedirectStandardInput = !String.IsNullOrEmpty(_input);
                    startInfo.RedirectStandardOutput = true;
                    startInfo.UseShellExecute = false;      //コマンドシェルの起動

                    myProcess = Process.Start(startInfo);

                    //入力する文章がある場合は，入力を行う．
                    if (startInfo.RedirectStandardInput) {
                        myProcess.StandardInput.Write(_input);
                        // Closing standard input ends the input so the program can finish; reading
                        // all output before WaitForExit keeps a full output pipe from blocking the
                        // child.
                        myProcess.StandardInput.Close();
                    }

                    res = myProcess.StandardOutput.ReadToEnd();

                    myProcess.WaitForExit();
                    myProcess.Close();
                    myProcess.Dispose();

                    if (!String.IsNullOrEmpty(res)) {
                        break;
                    }
                } catch {
                    if (myProcess != null) myProcess.Dispose();
                    //メモリが足りずに実行できなかった場合にはここにくる．
                    //プロセスが途中で中断しているので，もう一度
                    System.Threading.Thread.Sleep(500);
                }
            }

            // Empty output after every attempt is reported as null, the same as failure.
            if (String.IsNullOrEmpty(res)) return null;
            return res;
        }
    }


    public class CYahooMA : NLPBASE {
        private static string searviceURL;
        /// <summary>
        /// Each assignment probes the service over the network at once and resets Enabled; the
        /// static constructor's assignment sets it at type initialization.
        /// </summary>
        public static string SearviceURL { get { return searviceURL; } set { searviceURL = value; Enabled = AvailableCheck(); } }   //Yahoo API のURL
        public static bool Enabled { get; private set; }                    //実行可能かどうか
        public string ApplicationID { get; set; }
        public string Version { get { return "V1"; } }

        //サービスが有効になっているかどうかを，ダウンロードを試行して実行可能な状態なのかを
        //確認する．
        public static bool AvailableCheck() {
            // Without any available network interface the service counts as unavailable, with no
            // request made.
            if (!System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable()) return false;        //ネットワークに接続されていない場合

            System.Net.WebClient web = new System.Net.WebClient();
            web.Encoding = Encoding.UTF8;
            bool unauthorized = false;
            try {
                // The probe is sent without an application ID. Only an exception whose message
                // contains "401" marks the service as reachable; a normal download or any other
                // failure counts as unavailable.
                web.DownloadString(SearviceURL);
            } catch (Exception ex) {
                if (ex.Message.Contains("401")) unauthorized = true;
            }

            web.Dispose();

            if (!unauthorized) return false; //正常に取ってこれない場合(401なら正常応答)

            return true;
        }

        static CYahooMA() {
            SearviceURL = "http://jlp.yahooapis.jp/MAService/V1/parse";
        }

        public CYahooMA(string _ApplicationID) {
            ApplicationID = _ApplicationID;

            //有効かどうかの確認
            if (!Enabled) {
                Error = "Yahoo形態素解析サービスに接続できません";
            }

            // When both checks fail, this message overwrites the connection message.
            if (String.IsNullOrEmpty(ApplicationID)) {
                // Only this instance refuses to analyze (see Analyze); Enabled is shared by all.
                Error = "Yahoo ApplicationIDが設定されていません．";
            }
        }

        //実際に解析を行うプロック
        private bool _Analyze(string _sentence) {
            OriginalSentence = _sentence;

            System.Net.WebClient web = new System.Net.WebClient();
            web.Encoding = Encoding.UTF8;

            string result = "";
            try {
                // The sentence is percent-encoded, so a space becomes %20.
                string snt = System.Uri.EscapeDataString(_sentence);
                string url = string.Format("{0}?appid={1}&sentence={2}&results=ma&response=feature", SearviceURL, ApplicationID, snt);
                result = web.DownloadString(url);
            } catch (Exception ex) {
                Error = "Yahoo形態素解析サービスの実行中にエラーが発生しました．" + ex.Message;
                web.Dispose();
                return false;
            }

            web.Dispose();

            if (result != null) {
                ResultText = result;
                return true;
            } else {
                Error = "Yahoo形態素解析サービスの実行中にエラーが発生しました．";
                return false;
            }
        }

        //外部公開用のプロック．

        public override bool Analyze(string _sentence) {
            try {
                //実行可能な状態ではない場合
                if (!Enabled || String.IsNullOrEmpty(ApplicationID)) {
                    Error = "実行可能状態ではないのに，解析しようとしています";
                    return false;
                }

                //実行対象の文がカラの場合
                if (String.IsNullOrEmpty(_sentence)) {
                    Error = String.Format("解析対象の文がカラです．");
                    return false;
                }

                // Reached only with a shared Enabled flag, a non-empty ApplicationID on this
                // instance and a non-empty sentence.
                return _Analyze(_sentence);
            } catch (Exception ex) {
                Error = ex.Message;
                return false;
            }
        }
    }
}
