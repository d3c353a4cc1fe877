/*
 * Finds a JUMAN executable once, when the type is first used, and runs it on one sentence at a
 * time through CommandExecute. The output goes to ResultText, or a message to Error.
 * AvailableCheck tries a juman folder under the current directory, then a fixed install folder,
 * then the installer's registry entry. It sets the static ExePath, RCPath and Enabled, which every
 * instance relies on.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace saezuri.NLP
{
    /// <summary>
    /// JUMANを利用して形態素解析を行う
    /// juman形態素解析コンピュータの実行結果を保持する。CommandExecuteを活用して解析を行う。
    /// </summary>
    public class CJuman : NLPBASE
    {
        /// <summary>
        /// Extra options added after the resource-file switch. The static constructor sets it to
        /// empty.
        /// </summary>
        private static string Argument;
        private static string exePath;
        /// <summary>
        /// jumanの実行パス
        /// </summary>
        public static string ExePath { get { return exePath; } set { exePath = value; } }
        private static string rcPath;
        public static string RCPath { get { return rcPath; } private set { rcPath = value; } }

        private static bool enabled;
        public static bool Enabled { get { return enabled; } private set { enabled = value; } }


        /// <summary>
        /// バージョン
        /// </summary>
        public static string Version { get { return GetVersion(ExePath); } }
        /// <summary>
        /// 大元の実行ファイルパス取得，実行可能性を探索する
        /// </summary>
        /// <returns></returns>
        public static bool AvailableCheck()
        {
            //指定が相対パス
            string curdir = Path.GetFullPath(".");
            // Adds a trailing backslash so the joined paths below are well formed.
            curdir += (curdir.EndsWith("\\")) ? "" : "\\";
            string exefile = curdir + @"juman\juman.exe";
            string rcfile = curdir + @"juman\dic\jumanrc";
            if (File.Exists(exefile) && File.Exists(rcfile))
            {
                // Only this branch assigns RCPath. When a later branch succeeds, RCPath stays as
                // it was (null on the first run) and Analyze sends no -r option.
                RCPath = @".\dic\jumanrc";
                ExePath = exefile;
                Enabled = true;
                return Enabled;
            }
            //次にC:\Program Files\juman\juman.exeを探索
            exefile = @"C:\Program Files\juman\juman.exe";
            if (File.Exists(exefile))
            {
                ExePath = exefile;
                Enabled = true;
                return Enabled;
            }
            //レジストリから引く
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\JUMAN_is1");
            if (rk == null)
            {
                Enabled = false;
                return false;
            }
            // When the value is missing, the default "error" builds a path that does not exist, so
            // the check falls through.
            exefile = (string)rk.GetValue("InstallLocation", "error") + @"\juman.exe";
            rk.Close();
            if (File.Exists(exefile))
            {
                ExePath = exefile;
                Enabled = true;
                return Enabled;
            }
            //とにかく，PATHを通すなどの対策ができていること
            ExePath = "juman.exe";
            // The bare executable name is stored, but Enabled stays false, so Analyze still
            // refuses to run.
            Enabled = false;
            return Enabled;
        }
        static CJuman()
        {
            Argument = "";
            // The search runs once per process; Enabled is not refreshed later.
            AvailableCheck();
        }
        public CJuman()
        {
            //ファイルが存在しない場合はエラー
            if (!Enabled)
            {
                // The object is still created; Analyze will return false and overwrite this
                // message.
                Error = "JUMANの実行パスが正しく設定されていません";
            }
        }

        public override bool Analyze(string _sentence)
        {
            OriginalSentence = _sentence;
            try
            {
                //実行パスが指定されているかどうか
                if (!Enabled)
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
                // With RCPath ".\dic\jumanrc" and an empty Argument, the options are -r
                // ".\dic\jumanrc" followed by a space. The sentence is passed as the third
                // argument.
                string result = CommandExecute(ExePath, ((string.IsNullOrEmpty(RCPath)) ? "" :"-r \"" + RCPath + "\" " )+ Argument, _sentence);
                // A null result from CommandExecute counts as a failed run.
                if (result != null)
                {
                    ResultText = result;
                    return true;
                }
                Error = "JUMANの実行中にエラーが発生しました．";
                return false;
            }
            catch (Exception e)
            {
                // Any exception is turned into a false return, with its message in Error.
                Error = e.Message;
                return false;
            }
        }

    }
}
