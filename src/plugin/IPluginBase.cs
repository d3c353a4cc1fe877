/*
 * Finds plugins and defines the types plugins share. CPluginInfo scans a folder's DLLs by
 * reflection for public, non-abstract classes that implement IPlugin, recording each file path and
 * type name. CreateInstance later loads that assembly and creates the class by name. IPluginBase
 * gives IPlugin implementations default state and Check and Exercise methods that return empty
 * lists for subclasses to override. CExercise and CExerciseCategory carry generated questions and
 * the plugin and type that produced them.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using saezuri.NLP;
using System.IO;

namespace saezuri.plugin
{
    public class CPluginInfo
    {
        private string _location;
        private string _className;

        /// <summary>
        /// Private, so instances come only from FindPlugins.
        /// </summary>
        private CPluginInfo(string path, string cls)
        {
            _location = path;
            _className = cls;
        }

        public string Location
        {
            get
            {
                return _location;
            }
        }

        public string ClassName
        {
            get
            {
                return _className;
            }
        }

        //指定フォルダのDLLからプラグインを探す
        public static CPluginInfo[] FindPlugins(string pluginDir)
        {
            List<CPluginInfo> plugins = new List<CPluginInfo>();
            string ifName = typeof(IPlugin).FullName;

            // A missing folder is created if possible, with failures ignored, and null is returned
            // either way. A folder without DLLs also gives null, while DLLs with no plugin classes
            // give an empty array, so callers must handle both.
            if (!Directory.Exists(pluginDir))
            {
                try
                {
                    Directory.CreateDirectory(pluginDir);
                }
                catch
                {
                }
                return null;
            }

            string[] dlls = Directory.GetFiles(pluginDir, "*.dll");
            if (dlls.Length == 0) return null;

            foreach (string dll in dlls)
            {
                try
                {
                    // Any failure loading a DLL or listing its types skips that whole file without
                    // a trace. A DLL holding several plugin classes yields one entry per class,
                    // all with the same Location.
                    System.Reflection.Assembly asm = System.Reflection.Assembly.LoadFrom(dll);
                    foreach (Type t in asm.GetTypes())
                    {
                        // The interface is matched by its full name.
                        if (t.IsClass && t.IsPublic && !t.IsAbstract && t.GetInterface(ifName) != null)
                        {
                            plugins.Add(new CPluginInfo(dll, t.FullName));
                        }
                    }
                }
                catch
                {
                }
            }

            return plugins.ToArray();
        }

        public IPlugin CreateInstance()
        {
            try
            {
                System.Reflection.Assembly asm = System.Reflection.Assembly.LoadFrom(Location);
                // Returns null when the class name is not found in the assembly, and the catch
                // also turns load and cast failures into null.
                return (IPlugin)asm.CreateInstance(ClassName);
            }
            catch
            {
                return null;
            }
        }

        public static IPlugin GetPluginByName(string AssemblyName, IPlugin[] Plugins)
        {
            // The first plugin whose AssemblyName matches is returned, or null if none does.
            foreach (IPlugin plugin in Plugins)
            {
                if (plugin.AssemblyName == AssemblyName) return plugin;
            }
            return null;
        }
    }

    public abstract class IPluginBase : IPlugin
    {
        public IPluginBase()
        {
            // Only Role and Enabled get defaults here; the other bool properties start false and
            // the strings start null.
            Role = ROLETYPE.OTHER;
            Enabled = true;
        }

        //ロードするプラグインがロードしたいプラグインのAssemblerNameを判定するために使う
        public string AssemblyName
        {
            get
            {
                // The assembly of the plugin class itself, whoever reads this property.
                return GetType().Assembly.GetName().Name;
            }
        }

        public string Name { get; set; }                                //プラグインの名前

        public string Description { get; set; }                         //プラグインの説明文

        public bool Enabled { get; set; }                               //プラグインが有効状態かどうか

        public string Help { get; set; }                                //プラグインの簡単なヘルプ

        public string Version
        {
            get
            {
                // Reports the version of the plugin class's own assembly.
                return GetType().Assembly.GetName().Version.ToString();
            }
        }

        //プラグインファイルのフォルダ先を取る
        public static string PluginFolder
        {
            get
            {
                // Resolved against the current working directory.
                string ret = Path.GetFullPath(".\\plugins\\");

                // The fallback reads the current ASP.NET request, which exists only while a web
                // request is being handled; outside one the plugins folder stays as above.
                if (!Directory.Exists(ret) && System.Web.HttpContext.Current != null) ret = System.Web.HttpContext.Current.Server.MapPath("./Bin/plugins/");

                return Path.GetFullPath(ret);
            }
        }

        public static string SettingFolder
        {
            get
            {
                // An unset or empty value falls back to PluginFolder, so assigning null or ""
                // restores the fallback.
                if (String.IsNullOrEmpty(settingFolder)) return PluginFolder;
                return settingFolder;
            }
            set
            {
                settingFolder = value;
            }
        }
        private static string settingFolder { get; set; }

        public ROLETYPE Role { get; set; }

        public bool EnabledCheck { get; set; }

        /// <summary>
        /// The Check overloads return a new empty list, meaning no findings, unless a subclass
        /// overrides them.
        /// </summary>
        public virtual List<CCheck> Check(CSentence SentencesData)
        {
            List<CCheck> checkList = new List<CCheck>();

            return checkList;
        }

        public virtual List<CCheck> Check(CParagraph ParagraphData)
        {
            List<CCheck> checkList = new List<CCheck>();

            return checkList;
        }

        public virtual List<CCheck> Check(CDocument DocumentData)
        {
            List<CCheck> checkList = new List<CCheck>();

            return checkList;
        }

        public bool EnabledMistake { get; set; }

        public virtual List<CExercise> Exercise(CSentence SentencesData, int type)
        {
            List<CExercise> ret = new List<CExercise>();
            return ret;
        }

        public virtual List<CExercise> Exercise(List<CSentence> SentencesData, int type)
        {
            List<CExercise> ret = new List<CExercise>();
            return ret;
        }

        /// <summary>
        /// One list per instance with no setter; subclasses declare their exercise categories by
        /// adding to it.
        /// </summary>
        private List<CExerciseCategory> exerciseTypeList = new List<CExerciseCategory>();

        public List<CExerciseCategory> ExerciseTypeList
        {
            get
            {
                return exerciseTypeList;
            }
        }

        public bool HasSetupDialog { get; set; }                        //プラグインが設定ダイアログを持っているかどうか

        public virtual void ShowSetupDialog()
        {
            return;
        }

        /// <summary>
        /// Does nothing; plugins holding resources have no hook here to release them.
        /// </summary>
        public void Dispose()
        {
            return;
        }

        public object Tag { get; set; }
    }

    public class CExercise
    {
        public string ID { get; private set; }
        public string ExaminationSentence { get; set; }
        public enum QUESTIONTYPE
        {
            MATCH = 0,
            CHOICE = 1,
            CHOICEMULTI = 2,
            FILLCHOICE = 3,
            FILLWRITE = 4,
            PLUGIN = 9
        }

        public static bool IsEqual(CExercise _a, CExercise _b)
        {
            // Strings compare by value and Category by its fields, so ID, Answer, Limit and the
            // points are ignored, and two exercises with different IDs can be equal. Both Category
            // values must be non-null.
            if (_a.ChoiceStrings != _b.ChoiceStrings) return false;
            if (_a.CorrectAnswer != _b.CorrectAnswer) return false;
            if (_a.PresentationSentence != _b.PresentationSentence) return false;
            if (_a.QuestionType != _b.QuestionType) return false;
            if (_a.Category.PluginAssemblye != _b.Category.PluginAssemblye) return false;
            if (_a.Category.Type != _b.Category.Type) return false;
            if (_a.Category.ExaminationSentence != _b.Category.ExaminationSentence) return false;
            return true;
        }

        /// <summary>
        /// Indexed directly by the QUESTIONTYPE value: PLUGIN = 9 reaches the last entry, and the
        /// entries at 5 to 8 have no matching enum member.
        /// </summary>
        private string[] QuestionTypeStrings = new string[] { "完全一致", "単一選択式", "複数選択式", "複数選択穴埋め式", "複数記述穴埋め式", "自由記述式","","","","プラグイン" };
        public QUESTIONTYPE QuestionType { get; set; }
        public string QuestionTypeString { get { return QuestionTypeStrings[(int)QuestionType]; } }
        public CExerciseCategory Category { get; set; }

        public int Limit { get; set; }                              //何秒以内に回答を用意するか？

        public string PresentationSentence { get; set; }            //提示文

        public string ChoiceStrings { get; set; }                   //提示文には含まれない選択肢   

        public int OptionValue { get; set; }                        //複合選択問題のときに，提示できない選択肢には値（乱数）を仕込んでおいて，それを判断に使ってやる．

        public string Answer { get; set; }                          //解答

        public string CorrectAnswer { get; set; }                   //正しい解答

        public int PointOfBase { get; set; }                        //この問題を正解した場合に入る得点．0以上１００以下

        public bool PointInALL { get; set; }                        //この問題を解いた回数に関わらず得点が入るのかどうか
        
        public CSentence ORIGINAL { get; set; }                     //この問題を生成するときに使った文を保存しておく．（主に作問プラグインで使う）

        public CExercise()
        {
            QuestionType = QUESTIONTYPE.MATCH;
            // Each new exercise gets a fresh GUID string as ID, and only this class can change it.
            ID = Guid.NewGuid().ToString();
        }
    }

    public class CExerciseCategory
    {
        /// <summary>
        /// One shared instance with public setters, so changing its properties changes it for every
        /// exercise that refers to it.
        /// </summary>
        public static CExerciseCategory NONE { get; set; }

        static CExerciseCategory()
        {
            //None の作成
            NONE = new CExerciseCategory();
            NONE.ExaminationSentence = "";
            NONE.PluginAssemblye = "";
            // Type -1 marks the absence of a category.
            NONE.Type = -1;
            NONE.TypeString = "";
        }

        public string ExaminationSentence { get; set; }     //問題文
        public string PluginAssemblye { get; set; }         //作成したプラグインのアセンブラ名
        public int Type { get; set; }                       //問題作成に使った識別子
        public string TypeString { get; set; }              //問題作成に使った識別子の説明文
    
    }
}
