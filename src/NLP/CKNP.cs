/*
 * Finds a KNP executable and runs it on JUMAN output. The static constructor calls AvailableCheck
 * once to fill the shared static ExePath and Enabled, which every instance reads. Analyze runs
 * CJuman on the sentence and pipes its ResultText to the KNP process through CommandExecute with
 * Argument. It leaves the output in ResultText, or a message in Error when a step fails.
 */
using System;
using System.IO;

namespace saezuri.NLP
{
    /// <summary>
    /// KNPのデータをまとめたクラス
    /// </summary>
    public class CKNP:NLPBASE
    {
        #region"private変数"

        private static string Argument = "-bnsttab -debug";
        private static string _ExePath;
        private static bool _Enabled;

        #endregion
        #region "プロパティ"
        /// <summary>
        /// 実行パス.
        /// </summary>
        public static string ExePath
        {
            get { return _ExePath; }
            // The setter only stores the path; Enabled is not recomputed, so it keeps the value
            // AvailableCheck last set.
            set { _ExePath = value; }
        }

        /// <summary>
        /// 実行可能状態ですか？
        /// 実行パスのを設定すると，自動で適当な値に設定する．
        /// </summary>
        public static bool Enabled
        {
            get { return _Enabled; }
            private set { _Enabled = value; }
        }

        /// <summary>
        /// バージョンを取得
        /// Ver2.0以降のみ対応
        /// </summary>
        public static string Version
        {
            // Calls GetVersion with the current ExePath on every read, so a path assigned later is
            // used.
            get { return GetVersion(ExePath); }
        }
        #endregion

        #region "public関数"
        /// <summary>
        /// 実行環境が正常かどうかを調べる
        /// </summary>
        public static bool AvailableCheck()
        {
            System.String sPath = System.IO.Path.GetFullPath(".");
            // Adds a trailing backslash only when missing, so a working directory of C:\work gives
            // C:\work\knp\knp.exe in the check below.
            sPath += (sPath.EndsWith("\\")) ? "" : "\\";
            //このカレントディレクトリ配下にあるか
            if (System.IO.File.Exists(sPath + "knp\\knp.exe"))
            {
                ExePath = sPath + "knp\\knp.exe";
                Enabled = true;
                return Enabled;
            }
            //C:\Program Files\knpにあるか
            if (System.IO.File.Exists("C:\\Program Files\\knp\\knp.exe"))
            {
                ExePath = "C:\\Program Files\\knp\\knp.exe";
                Enabled = true;
                return Enabled;
            }
            //レジストリにあるか
            Microsoft.Win32.RegistryKey rkey;
            // Places are tried in order: the working directory, the fixed Program Files path, then
            // the InstallLocation under this uninstall key; the first existing file wins and
            // returns true.
            rkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\KNP_is1");
            if (rkey != null)
            {
                // A missing InstallLocation value yields the default "error", and the existence
                // check below then decides the outcome.
                String sDir = (string)rkey.GetValue("InstallLocation", "error");
                rkey.Close();
                if (System.IO.File.Exists(sDir + "\\knp.exe"))
                {
                    ExePath = sDir + "\\knp.exe";
                    Enabled = true;
                    return Enabled;
                }
            }
            else
            {
                //No Regist
                Enabled = false;
                // Without the key, ExePath keeps its previous value and only Enabled is cleared.
                return false;
            }
            ExePath = "knp.exe";
            Enabled = false;
            return Enabled;
        }

        #endregion

        #region "constructor"
        /// <summary>
        /// static constructor
        /// </summary>
        static CKNP()
        {
            // Runs before the class is first used, so ExePath and Enabled are set before any
            // instance or Analyze call.
            AvailableCheck();
        }
        /// <summary>
        /// constructor(NEW)
        /// </summary>
        public CKNP()
        {
            if (Enabled == false)
            {
                Error = "KNPの実行パスが正しく設定されていません";
            }
        }
        #endregion

        #region "override関数"
        /// <summary>
        /// 解析実行
        /// </summary>
        /// <param name="_sentence">解析対象のString(UTF-8)</param>
        public override bool Analyze(String _sentence)
        {
            // Set before any check, so it holds the input even when the call fails.
            OriginalSentence = _sentence;
            try
            {
                if (Enabled == false)
                {
                    Error = "実行可能状態ではないのに，解析しようとしています";
                    return false;
                }

                //---
                if (string.IsNullOrEmpty(_sentence) == true)
                {
                    Error = string.Format("解析対象の文がカラです．");
                    return false;
                }

                //---
                //形態素解析の実行
                CJuman cJuman = new CJuman();
                if (cJuman.Analyze(_sentence) == true)
                {
                    //---
                    //コマンド実行
                    String sResult = CommandExecute(ExePath, Argument, cJuman.ResultText);
                    // Only null counts as a failure of the process itself; any other string, even
                    // an empty one, is treated as success.
                    if (sResult != null)
                    {
                        ResultText = sResult;
                        return true;
                    }
                    else
                    {
                        //プロセスそのものの実行エラー
                        Error = "KNPの実行中にエラーが発生しました．";
                        return false;
                    }
                }
                else
                {
                    Error = "JUMANの実行中にエラーが発生しました．";
                    return false;
                }
            }
            catch (Exception ee)
            {
                // Any exception from JUMAN or the process run becomes a false return with its
                // message in Error.
                Error = ee.Message;
                return false;
            }
        }

        #endregion
    }
}
