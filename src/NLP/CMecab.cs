/*
 * Finds the MeCab executable and its resource file, keeps their paths in static state, and runs
 * the executable on a sentence through NLPBASE.CommandExecute. The static constructor runs
 * AvailableCheck once, before first use, so ExePath, RCPath and Enabled are shared by all
 * instances. The instance constructor and Analyze only read Enabled and report problems through
 * Error. On success Analyze keeps the raw output in ResultText.
 */
using System;
using System.IO;

namespace saezuri.NLP
{
    public class CMecab : NLPBASE
    {
        /// <summary>
        /// Assigning ExePath directly does not update Enabled; only AvailableCheck sets Enabled.
        /// </summary>
        public static string ExePath { get; set; }      //EXEファイルのパス
        public static string RCPath { get; private set; }        //RCファイルのパス
        public static bool Enabled { get; private set; }         //実行できる状態かどうか

        /// <summary>
        /// Private and never reassigned after its empty initializer, so it adds nothing to the
        /// command line.
        /// </summary>
        private static string Argument = "";

        //解析エンジンのバージョンを取る
        public static string Version{
            get{
                return NLPBASE.GetVersion(ExePath);
            }
        }

        //サービスがちゃんと利用できる状態なのかを確認する．
        public static bool AvailableCheck()
        {
            // The search starts from the current working directory, not from the program's own
            // folder.
            string curdir = Path.GetFullPath(".");
            curdir += (curdir.EndsWith("\\")) ? "" : "\\";

            /* まずコードと共にあるフォルダからMecabを探す */
            string exefile = curdir + "mecab\\bin\\mecab.exe";
            string rcfile = curdir + "mecab\\etc\\mecabrc";

            if (System.IO.File.Exists(exefile) && System.IO.File.Exists(rcfile))
            {
                // CommandExecute sets the working directory to the executable's folder
                // (mecab\bin), so this relative path reaches mecab\etc\mecabrc.
                RCPath = @"..\etc\mecabrc";     //カレントをEXEのフォルダに移すので，ディレクトリ名を挿入する必要はない．
                ExePath = exefile;
                Enabled = true;
                return Enabled;
            }

            /* それが駄目なら，デフォルトのフォルダを探す */
            exefile = @"C:\Program Files\MeCab\bin\mecab.exe";
            // On this path RCPath is not set, so it keeps its earlier value, which is null on the
            // first check, and Analyze then passes no -r option.
            if (File.Exists(exefile))
            {
                ExePath = exefile;
                Enabled = true;
                return Enabled;
            }

            /* デフォルトがだめならレジストリを使う */
            Microsoft.Win32.RegistryKey regkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\MeCab");
            // The early false returns leave ExePath unchanged and turn Enabled off.
            if(regkey == null) {
                //DO NOTHING ( マシン単位でのMECAB登録がない )
                Enabled = false;
                return false;
            }

            // When the registry value is missing, the default string "error" is what gets tested
            // as a file path.
            string rcpath = (string)regkey.GetValue("mecabrc", "error");
            regkey.Close();
            if (!File.Exists(rcpath))
            {
                Enabled = false;
                return false;
            }
            else
            {
                // The executable is expected in a bin folder beside the resource file's folder:
                // C:\X\etc\mecabrc gives C:\X\etc, then C:\X, then C:\X\bin\mecab.exe.
                exefile = Path.GetDirectoryName(rcpath).TrimEnd('\\');
                exefile = exefile.Substring(0, exefile.LastIndexOf('\\')) + @"\bin\mecab.exe";
                if (File.Exists(exefile))
                {
                    ExePath = exefile;
                    Enabled = true;
                    return Enabled;
                }
            }

            // Reached only when the registry names an existing resource file but no executable
            // sits beside it.
            ExePath = "mecab.exe";
            Enabled = false;
            return Enabled;
        }

        static CMecab()
        {
            AvailableCheck();
        }

        public CMecab()
        {
            if (!Enabled)
            {
                Error = "MECABの実行パスが正しく設定されていません";
            }
        }

        public override bool Analyze(string _sentence)
        {
            OriginalSentence = _sentence;
            try
            {
                //実行可能な状態ではない場合
                if (!Enabled)
                {
                    Error = "実行可能状態ではないのに，解析しようとしています";
                    return false;
                }

                //実行対象の文がカラの場合
                if (String.IsNullOrEmpty(_sentence))
                {
                    Error = String.Format("解析対象の文がカラです．");
                    return false;
                }

                //MECABの実行時に，入力可能な最大のバイト数が決まっているらしく，8192を超えると実行時のbufferに当たらなくて，
                //プログラム自体が暴走する．
                //回避のためにバイト数を計算し，これがある値を超えている場合はMECABを実行する時にバッファを指定して解消する．

                int _bytes = CNLP.CODE_SJIS.GetByteCount(_sentence);
                // Byte count in CNLP.CODE_SJIS decides the buffer option: 9000 bytes gives " -b
                // 9128", while 8191 bytes adds nothing.
                string _optstr = (_bytes >= 8192) ? string.Format(@" -b {0}", _bytes + 128) : "";   //2013.11.24 (ひと手間掛けて,お化けが出る現象を回避）

                // The command line is -r "RCPath" (when set), then Argument, then the buffer
                // option; the sentence itself goes to standard input.
                string result = NLPBASE.CommandExecute(ExePath, 
                    ((String.IsNullOrEmpty(RCPath)) ? "" : "-r \"" + RCPath + "\" ") + Argument + _optstr,
                    _sentence);

                //実行結果を取得する．
                if (result != null)
                {
                    // A null result means CommandExecute got no output after all its attempts.
                    ResultText = result;
                    return true;
                }

                Error = "MECABの実行中にエラーが発生しました．";
                return false;
            }
            catch (Exception ex)
            {
                Error = ex.Message;
                return false;
            }
        }
    }
}
