/*
 * Finds a CaboCha executable, runs it on a sentence and keeps the output. The static constructor
 * runs AvailableCheck once, and that sets the shared static ExePath, RCPath and Enabled. Every
 * instance reads those fields, so whatever path was found last is used by all analyses. Analyze
 * and ReAnalyze put input text and a built argument string through the inherited CommandExecute.
 * They store its output in ResultText or a message in Error, and return true or false instead of
 * throwing.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace saezuri.NLP
{
    /// <summary>
    /// CABOCHAの分析機能を提供するクラス
    /// </summary>
    public class CCabocha : NLPBASE
    {
        /// <summary>
        /// exe を起動する際の引数
        /// </summary>
        private static string Argument = "-f1 ";    //改行コードの取得に失敗することがあるので，-f1 を指定

        /// <summary>
        /// exe ファイルのパス
        /// </summary>
        private static string cabocha_exe = "";
        /// <summary>
        /// The setter changes only the path. Enabled is left as it was, so setting a path by hand
        /// does not turn analysis on.
        /// </summary>
        public static string ExePath { get { return cabocha_exe; } set { cabocha_exe = value; } }

        /// <summary>
        /// cabocharc ファイルのパス
        /// </summary>
        private static string cabocharc = "";
        /// <summary>
        /// This is set only when the bundled copy is found, and it is stored as a relative path,
        /// not the absolute EXPECTED_CABOCHARC. In every other case it keeps its earlier value,
        /// which starts empty.
        /// </summary>
        public static string RCPath { get { return cabocharc; } private set { cabocharc = value; } }

        private static bool _enabled = false;
        /// <summary>
        /// CaboChaの実行可能状態かどうか
        /// </summary>
        public static bool Enabled { get { return _enabled; } private set { _enabled = value; } }

        /// <summary>
        /// CaboChaのバージョンを返す
        /// CaboChaが見つからないときは，空文字列を返す
        /// </summary>
        public static string Version
        {
            get
            {
                // This is worked out again on each read from the current ExePath and is not
                // cached.
                return GetVersion(ExePath);
            }
        }

        /// <summary>
        /// CaboChaの実行ファイルのパスが見つかるかをチェックして，実行可能かどうかの結果を返す
        /// </summary>
        /// <returns>チェックが完了し，実行可能であると分かったなら true</returns>
        public static bool AvailableCheck()
        {
            //アプリケーションの場所を求める
            string DIR_APP = Path.GetFullPath(".");//アプリケーションの場所
            
            //フォルダを示すディレクトリ区切り文字で終わっていなかったら，区切り文字を追加する．
            DIR_APP += ( DIR_APP.EndsWith(@"\") == true ) ? "" : @"\";

            //cabocha.exe と cabocharc の場所を探す
            //"cabocha\bin\cabocha.exe" と "cabocha\etc\cabocharc" であることが期待されている．
            string EXPECTED_CABOCHAPATH = DIR_APP + @"cabocha\bin\cabocha.exe";
            string EXPECTED_CABOCHARC = DIR_APP + @"cabocha\etc\cabocharc";
            // The bundled copy is used only when both the exe and the rc file exist. If either one
            // is missing, the search moves on.
            if ( File.Exists(EXPECTED_CABOCHAPATH) && File.Exists(EXPECTED_CABOCHARC) )
            {
                //実行時にカレントとなるフォルダに，cabocha フォルダがあるので，そちらを優先的に利用する．
                RCPath = @"..\etc\cabocharc";
                ExePath = EXPECTED_CABOCHAPATH;
                Enabled = true;
            }
            else
            {
                //見つからなければ，
                //CaboChaがデフォルトインストールされていた場合
                const string default_path_1 = @"C:\Program Files\CaboCha\bin\cabocha.exe";
                // This branch sets no RCPath, so CaboCha is started without -r.
                if ( File.Exists(default_path_1))
                {
                    ExePath = default_path_1;
                    Enabled = true;
                }
                else
                {

                    //それも無理なら，レジストリを見に行く
                    RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"Software\Cabocha");
                    if (regKey != null)
                    {
                        // If the value is missing, the default "error" is returned. File.Exists
                        // fails for it, so the code falls through to the bare "cabocha.exe"
                        // fallback.
                        string reg_rc_path = (string)regKey.GetValue("cabocharc", "error");//CABOCHAの辞書へのパス
                        regKey.Close();
                        //存在確認
                        if (File.Exists(reg_rc_path))
                        {
                            //"...\Cabocha\etc\cabocharc"から，"...\Cabocha\bin\cabocha.exe"を探す
                            const string BIN_CABOCHAEXE = @"bin\cabocha.exe";

                            //"\etc\cabocharc" より左側を取り出して，さらに "\bin\cabocha.exe" をつなげる
                            string posPath = Path.GetDirectoryName(reg_rc_path).TrimEnd(new char[] { '\\' });
                            // The code drops the last folder and adds bin. For example,
                            // "D:\CaboCha\etc\cabocharc" gives the folder "D:\CaboCha\etc", which
                            // is cut to "D:\CaboCha" and then becomes
                            // "D:\CaboCha\bin\cabocha.exe".
                            posPath = posPath.Substring(0, posPath.LastIndexOf('\\')) + @"\" + BIN_CABOCHAEXE;
                            if (File.Exists(posPath))
                            {
                                //cabocha.exe が見つかった．
                                ExePath = posPath;
                                Enabled = true;
                                // The early return skips the fallback below, which would otherwise
                                // reset Enabled to false.
                                return Enabled;
                            }
                        }
                    }

                    //それでもだめなら，"cabocha.exe" で起動しようとして，失敗したら，実行時にエラー。
                    ExePath = "cabocha.exe";
                    // The name is stored, but Enabled stays false, so Analyze and ReAnalyze refuse
                    // to run until AvailableCheck succeeds.
                    Enabled = false;
                }

            }

            return Enabled;
        }

        /// <summary>
        /// The runtime calls this once, before the first use of the class, so the static fields are
        /// filled before any instance exists.
        /// </summary>
        static CCabocha()
        {
            //最初に実行可能ファイルのチェックをしておく
            AvailableCheck();
        }

        public CCabocha()
        {
            // The constructor does not throw. It only records the message, and the object can
            // still be used.
            if (Enabled == false)
            {
                Error = "CABOCHAの実行パスが正しく設定されていません";
            }
        }

        /// <summary>
        /// 文の解析を行う
        /// </summary>
        /// <param name="_sentence">解析する文</param>
        /// <returns>文の分析に成功したなら true</returns>
        public override bool Analyze(string _sentence)
        {
            // This is set before any check, so it holds the input even when the analysis fails.
            OriginalSentence = _sentence;
            // The arguments put "-r" and the quoted RCPath before Argument when RCPath is set. For
            // example, `-r "..\etc\cabocharc" -f1 `, or just `-f1 ` otherwise.
            try
            {
                //実行前のチェック
                if (Enabled == false)
                {
                    Error = "実行可能状態ではないのに，解析しようとしています";
                    return false;
                }

                if (string.IsNullOrEmpty(_sentence))
                {
                    Error = string.Format("解析対象の文がカラです．");
                    return false;
                }

                //CaboChaの実行
                //rcファイルがある場合は，引数で指定してやる．
                string result = CommandExecute(ExePath,( string.IsNullOrEmpty(RCPath) ? "" : "-r \"" + RCPath + "\" ") + Argument,_sentence);

                //失敗している場合は，null
                if (result != null)
                {
                    ResultText = result;
                    return true;
                }
                else
                {
                    Error = "CABOCHAの実行中にエラーが発生しました．";
                    return false;
                }

            }
            catch (System.Exception e)
            {
                // Any exception, for example from starting the process, turns into a false return
                // with its message.
                Error = e.Message;
                return false;
            }

        }

        /// <summary>
        /// This runs CaboCha on text that is already split over several lines. It adds -I2 to the
        /// arguments that Analyze uses.
        /// </summary>
        public bool ReAnalyze(string _sentence, string _chunked)
        {
            // Input on one line goes to Analyze with _chunked, so OriginalSentence becomes
            // _chunked rather than _sentence.
            if (!_chunked.Contains("\r\n"))
                return this.Analyze(_chunked); //1行なら普通に解析
            OriginalSentence = _sentence;
            try
            {
                //実行前のチェック
                if (Enabled == false)
                {
                    Error = "実行可能状態ではないのに，解析しようとしています";
                    return false;
                }

                if (string.IsNullOrEmpty(_chunked))
                {
                    Error = string.Format("解析対象の文がカラです．");
                    return false;
                }

                //CaboChaの実行
                //rcファイルがある場合は，引数で指定してやる．
                string result = CommandExecute(ExePath, (string.IsNullOrEmpty(RCPath) ? "" : "-r \"" + RCPath + "\" ") + Argument + " -I2", _chunked);
                //失敗している場合は，null
                if (result != null)
                {
                    ResultText = result;
                    return true;
                }
                else
                {
                    Error = "CABOCHAの実行中にエラーが発生しました．";
                    return false;
                }

            }
            catch (System.Exception e)
            {
                Error = e.Message;
                return false;
            }
        }
    }
}
