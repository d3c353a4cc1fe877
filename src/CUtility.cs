/*
 * Static helpers that do not depend on each other: a colour palette built once from the ColorName
 * enum, sorting a dictionary by value, saving and loading objects as XML or binary files, copying
 * folders, zipping and unzipping with DotNetZip, turning a password into an HMACSHA1 digest
 * string, and a VB input dialog. The save, zip and unzip methods catch every exception and return
 * false. The load methods catch every exception and return default(T), so a caller sees null or
 * zero rather than an error. Binary loading passes each type named in the stream through
 * SafeTypeBinder, which throws for any type outside its allow-list. The zip methods read and write
 * entry names in the Shift JIS encoding taken from CNLP.CODE_SJIS.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Drawing;
using Ionic.Zip;
using System.Collections;

using saezuri.NLP;


namespace saezuri
{
    /// <summary>
    /// ユーティリティ
    /// </summary>
    public class CUtility
    {
        /// <summary>
        /// 色名
        /// </summary>
        public enum ColorName
        {
        Black,
		White,
		DimGray,
		Gray,
		DarkGray,
		Silver,
		LightGray,
		Gainsboro,
		WhiteSmoke,
        Maroon,
		DarkRed,
		Red,
		Brown,
		Firebrick,
		IndianRed,
		Snow,
		LightCoral,
		RosyBrown,
		MistyRose,
		Salmon,
		Tomato,
		DarkSalmon,
		Coral,
		OrangeRed,
		LightSalmon,
		Sienna,
		SeaShell,
		Chocolate,
		SaddleBrown,
		SandyBrown,
		PeachPuff,
		Peru,
		Linen,
		Bisque,
		DarkOrange,
		BurlyWood,
		Tan,
		AntiqueWhite,
		NavajoWhite,
		BlanchedAlmond,
		PapayaWhip,
		Moccasin,
		Orange,
		Wheat,
		OldLace,
		FloralWhite,
		DarkGoldenrod,
		Goldenrod,
		Cornsilk,
		Gold,
		Khaki,
		LemonChiffon,
		PaleGoldenrod,
		DarkKhaki,
		Beige,
		LightGoldenrodYellow,
        Olive,
		Yellow,
		LightYellow,
		Ivory,
		OliveDrab,
		YellowGreen,
		DarkOliveGreen,
		GreenYellow,
		Chartreuse,
		LawnGreen,
		DarkSeaGreen,
		LightGreen,
		ForestGreen,
		LimeGreen,
		PaleGreen,
        DarkGreen,
		Green,
		Lime,
		Honeydew,
		SeaGreen,
		MediumSeaGreen,
		SpringGreen,
		MintCream,
		MediumSpringGreen,
		MediumAquamarine,
		Aquamarine,
		Turquoise,
		LightSeaGreen,
		MediumTurquoise,
		DarkSlateGray,
		PaleTurquoise,
		Teal,
		DarkCyan,
        Cyan,
		Aqua,
		LightCyan,
		Azure,
		DarkTurquoise,
		CadetBlue,
		PowderBlue,
		LightBlue,
		DeepSkyBlue,
		SkyBlue,
		LightSkyBlue,
		SteelBlue,
		AliceBlue,
		DodgerBlue,
		SlateGray,
		LightSlateGray,
		LightSteelBlue,
		CornflowerBlue,
		RoyalBlue,
		MidnightBlue,
		Lavender,
		Navy,
		DarkBlue,
		MediumBlue,
		Blue,
		GhostWhite,
		SlateBlue,
		DarkSlateBlue,
		MediumSlateBlue,
		MediumPurple,
		BlueViolet,
        Indigo,
		DarkOrchid,
		DarkViolet,
		MediumOrchid,
		Thistle,
		Plum,
		Violet,
		Purple,
		DarkMagenta,
		Fuchsia,
        Magenta,
		Orchid,
		MediumVioletRed,
		DeepPink,
		HotPink,
		LavenderBlush,
		PaleVioletRed,
		Crimson,
		Pink,
		LightPink
        }

        /// <summary>
        /// color list
        /// </summary>
        private static List<Color> colorList;

        /// <summary>
        /// 64bit OSかどうか
        /// </summary>
        public static bool Is64bitOS
        {
            get
            {
                // Any platform other than Windows NT falls through to false without reading the
                // variable.
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    // The machine-level value is read rather than the process value, because a
                    // 32-bit process on 64-bit Windows sees "x86" in its own environment while the
                    // machine setting still says "AMD64".
                    String architecture =
                        Environment.GetEnvironmentVariable(
                          "PROCESSOR_ARCHITECTURE",
                          EnvironmentVariableTarget.Machine);
                    // A missing variable or "x86" means 32-bit; any other value, such as "AMD64"
                    // or "ARM64", is treated as 64-bit.
                    if (architecture == null || (
                          architecture == "x86"))
                    {
                        return false; // 32ビット
                    }
                    return true; // 64ビット
                }
                return false; // おそらく32ビット
            }
        }

        static CUtility()
        {
            colorList = new List<Color>();
            // Enum.GetNames orders names by value, which for this implicitly numbered enum is
            // declaration order, so ColorList[i] is the colour named by (ColorName)i; for example,
            // index 0 is Black and index 1 is White.
            string[] names = Enum.GetNames(typeof(CUtility.ColorName));

            foreach (string name in names)
            {
                // Color.FromName resolves each enum name to the matching System.Drawing known
                // colour.
                colorList.Add(Color.FromName(name));
            }

        }

        public static List<Color> ColorList
        {

            // Returns the shared list itself, not a copy, so a caller that adds or removes items
            // changes the palette for every other caller.
            get { return CUtility.colorList; }

        }
        
        /// <summary>
        /// 値でソート
        /// </summary>
        /// <param name="dict"></param>
        /// <param name="isAscending"></param>
        /// <returns></returns>
        public static List<KeyValuePair<TKey, TValue>> SortByValue<TKey, TValue>(IDictionary<TKey, TValue> dict, bool isAscending) where TValue : IComparable<TValue>
        {
            // Copies the pairs into a new list, so sorting never touches the dictionary; a null
            // dictionary throws ArgumentNullException here, which is not caught.
            List<KeyValuePair<TKey, TValue>> myList = new List<KeyValuePair<TKey, TValue>>(dict);
            if (myList.Count == 0)//valueListが空の場合
            {
                return myList;
            }

            if (isAscending)//昇順
            {
                // Compares values only; for example {a:3, b:1, c:2} sorts to b, c, a. List.Sort is
                // not stable, so keys with equal values may come out in any order.
                myList.Sort((kvp1, kvp2) => kvp1.Value.CompareTo(kvp2.Value));
            }
            else//降順
            {
                // The operands are swapped to get descending order; the same input gives a, c, b.
                myList.Sort((kvp1, kvp2) => kvp2.Value.CompareTo(kvp1.Value));
            }
            return myList;
        }

        /// <summary>
        /// xmlファイルの保存
        /// </summary>
        /// <param name="_filename"></param>
        /// <param name="_data"></param>
        /// <returns></returns>
        public static bool SaveData(string _filename, object _data)
        {

            try
            {
                string dirname = Path.GetDirectoryName(_filename);
                // For a bare file name, GetDirectoryName returns an empty string: the file goes to
                // the current folder, and no folder is created.
                if (!string.IsNullOrEmpty(dirname) && !Directory.Exists(dirname)) Directory.CreateDirectory(dirname);

                // The serializer is built from the runtime type of _data, so LoadData must be
                // called with that same type. A null _data throws here, and the catch turns that
                // into false.
                System.Xml.Serialization.XmlSerializer x = new System.Xml.Serialization.XmlSerializer(_data.GetType());
                // FileMode.Create truncates any existing file before writing to it.
                using (System.IO.FileStream f = new System.IO.FileStream(_filename, System.IO.FileMode.Create))
                    x.Serialize(f, _data);
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// ファイルのロード
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="_filename"></param>
        /// <returns></returns>
        public static T LoadData<T>(string _filename)
        {
            // Stays default(T) if the file is missing or the XML does not match T, so a failed
            // load cannot be told apart from a stored default value.
            T ret = default(T);
            try
            {
                System.Xml.Serialization.XmlSerializer x = new System.Xml.Serialization.XmlSerializer(typeof(T));
                using (System.IO.FileStream f = new System.IO.FileStream(_filename, System.IO.FileMode.Open))
                    ret = (T)x.Deserialize(f);
            }
            catch
            {
            }
            return ret;
        }



        /// <summary>
        /// バイナリファイルの保存
        /// </summary>
        /// <param name="_filename"></param>
        /// <param name="_data"></param>
        /// <returns></returns>
        public static bool SaveDataBinary(string _filename, object _data)
        {
            try
            {
                string dirname = Path.GetDirectoryName(_filename);
                if (!string.IsNullOrEmpty(dirname) && !Directory.Exists(dirname)) Directory.CreateDirectory(dirname);

                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                // BinaryFormatter needs _data and every object it reaches to be marked
                // [Serializable]; otherwise it throws, and the method returns false.
                using (System.IO.FileStream f = new System.IO.FileStream(_filename, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                    bf.Serialize(f, _data);
            }
            catch
            {
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// バイナリのロード
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="_filename"></param>
        /// <returns></returns>
        public static T LoadDataBinary<T>(string _filename)
        {
            T ret = default(T);

            try
            {
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                // The binder is set before Deserialize so that every type named in the stream goes
                // through SafeTypeBinder.BindToType. A refused type throws, and the catch below
                // returns default(T).
                bf.Binder = new SafeTypeBinder();
                using (System.IO.FileStream f = new System.IO.FileStream(_filename, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                    ret = (T)bf.Deserialize(f);
            }
            catch
            {
            }

            return ret;
        }

        /// <summary>
        /// バイナリのロード時に許可する型を制限する
        /// </summary>
        internal sealed class SafeTypeBinder : System.Runtime.Serialization.SerializationBinder
        {
            /// <summary>
            /// Resolves the assembly-qualified name built from the two parts. A name that does not
            /// resolve, or a resolved type that fails IsAllowed, throws SerializationException and
            /// stops the whole load.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(string.Format("{0}, {1}", typeName, assemblyName));
                if (type == null || !IsAllowed(type))
                    throw new System.Runtime.Serialization.SerializationException("許可されていない型です: " + typeName);
                return type;
            }

            private static bool IsAllowed(Type type)
            {
                // Arrays are judged by their element type, so CSegment[] is allowed exactly when
                // CSegment is.
                if (type.IsArray) return IsAllowed(type.GetElementType());
                // Each generic argument is checked first, and then the open definition. For
                // example, List<CSegment> passes: CSegment is in this assembly, and List`1 is in
                // System.Collections.Generic. Dictionary<string, Action> fails because Action is a
                // delegate.
                if (type.IsGenericType)
                {
                    foreach (Type arg in type.GetGenericArguments())
                        if (!IsAllowed(arg)) return false;
                    type = type.GetGenericTypeDefinition();
                }
                // Delegate types are refused even when they are declared in this assembly, because
                // this check runs before the assembly check.
                if (typeof(Delegate).IsAssignableFrom(type)) return false;
                if (type.Assembly == typeof(CUtility).Assembly) return true;
                // Enums from any assembly pass, along with primitives and the listed value types.
                if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                    || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid)) return true;
                // Any other type is allowed only by namespace, which covers every type in
                // System.Collections.Generic and System.Drawing.
                return type.Namespace == "System.Collections.Generic" || type.Namespace == "System.Drawing";
            }
        }

        /// <summary>
        /// フォルダのコピー
        /// </summary>
        /// <param name="sourceFileName"></param>
        /// <param name="destFileName"></param>
        public static void CopyDirectory(string sourceFileName, string destFileName)
        {
            // The true argument overwrites files that already exist in the destination. Files that
            // exist only in the destination are left in place, so the copy merges into an existing
            // folder.
            Microsoft.VisualBasic.FileIO.FileSystem.CopyDirectory(sourceFileName, destFileName, true);
        }
        
        /// <summary>
        /// ファイルリストの圧縮
        /// </summary>
        /// <param name="_zipfile"></param>
        /// <param name="_fileList"></param>
        /// <returns></returns>
        public static bool ZipCompression(string _zipfile, List<string> _fileList)
        {
            try
            {
                using (ZipFile zippackage = new ZipFile())
                {
                    //保存先のEncodingをShift JISにセット
                    //ファイル名はEncodingクラスのインスタンスを作って変換
                    zippackage.AlternateEncoding = saezuri.NLP.CNLP.CODE_SJIS;
                    // Shift JIS is used only for entry names that the default encoding cannot
                    // represent; all other names are written normally.
                    zippackage.AlternateEncodingUsage = ZipOption.AsNecessary;
                    zippackage.CompressionLevel = Ionic.Zlib.CompressionLevel.BestSpeed;
                    // ZIP64 extensions are added only when sizes or counts go beyond the classic
                    // ZIP limits.
                    zippackage.UseZip64WhenSaving = Zip64Option.AsNecessary;
                    // A file that cannot be read while saving is skipped, so the archive is still
                    // written without it and the method still returns true.
                    zippackage.ZipErrorAction = ZipErrorAction.Skip;

                    zippackage.AddFiles(_fileList);

                    zippackage.Save(_zipfile);
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 圧縮
        /// </summary>
        /// <param name="_zipfile"></param>
        /// <param name="_folder"></param>
        /// <returns></returns>
        public static bool ZipDirectoryCompression(string _zipfile, string _folder)
        {
            try
            {
                using (ZipFile zippackage = new ZipFile())
                {
                    //保存先のEncodingをShift JISにセット
                    //ファイル名はEncodingクラスのインスタンスを作って変換
                    zippackage.AlternateEncoding = saezuri.NLP.CNLP.CODE_SJIS;
                    zippackage.AlternateEncodingUsage = ZipOption.AsNecessary;
                    zippackage.CompressionLevel = Ionic.Zlib.CompressionLevel.BestSpeed;
                    zippackage.UseZip64WhenSaving = Zip64Option.AsNecessary;
                    zippackage.ZipErrorAction = ZipErrorAction.Skip;

                    // Adds the folder's files and subfolders recursively.
                    zippackage.AddDirectory(_folder);

                    zippackage.Save(_zipfile);
                }
            }
            catch
            {
                return false;
            }
            return true;
        }        
       
        /// <summary>
        /// 解凍
        /// </summary>
        /// <param name="_zipfile"></param>
        /// <param name="_folder"></param>
        /// <returns></returns>
        public static bool ZipExtraction(string _zipfile, string _folder)
        {
            try
            {
                // The ReadOptions encoding is applied while the central directory is parsed, so
                // names stored in Shift JIS come out correctly when each entry is enumerated.
                using (ZipFile zip = ZipFile.Read(_zipfile, new ReadOptions { Encoding = saezuri.NLP.CNLP.CODE_SJIS }))
                {
                    //ファイル名をsjisで記録されている場合
                    zip.AlternateEncoding = saezuri.NLP.CNLP.CODE_SJIS;
                    zip.ExtractExistingFile = Ionic.Zip.ExtractExistingFileAction.OverwriteSilently;

                    // An empty _folder means the current directory. GetFullPath gives an absolute,
                    // normalised base for the containment test below.
                    string baseDir = Path.GetFullPath(string.IsNullOrEmpty(_folder) ? "." : _folder);
                    // The trailing separator stops a sibling folder from passing the prefix test;
                    // for example, with a base of C:\out, C:\outside\x does not start with
                    // C:\out\.
                    string basePrefix = baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseDir : baseDir + Path.DirectorySeparatorChar;

                    foreach (ZipEntry e in zip)
                    {
                        //展開先フォルダの外を指すエントリは展開しない
                        string target = Path.GetFullPath(Path.Combine(baseDir, e.FileName.Replace('/', Path.DirectorySeparatorChar)));
                        // An entry is extracted only if its resolved path lies under the base, or
                        // is the base itself. For example, with a base of C:\out, the entry
                        // "../x.txt" resolves to C:\x.txt and is skipped, while "a/b.txt" resolves
                        // to C:\out\a\b.txt and is extracted.
                        if (!target.StartsWith(basePrefix, StringComparison.OrdinalIgnoreCase)
                            && !string.Equals(target.TrimEnd(Path.DirectorySeparatorChar), baseDir.TrimEnd(Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase))
                            continue;

                        e.Extract(_folder, Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
                    }
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Encodes the password as UTF-16 bytes and computes an HMACSHA1 digest keyed with a
        /// constant string. It then writes each digest byte as a decimal number. A null Password
        /// throws from GetBytes, and nothing here catches it.
        /// </summary>
        public static string ConvertPasswordForStorage(string Password)
        {
            // Convert the password string to a byte array
            System.Text.UnicodeEncoding encoding = new System.Text.UnicodeEncoding();
            byte[] bytes = encoding.GetBytes(Password);
            byte[] inArray = null;

            // Variable to hold the return string
            string returnStr = "";

            // Choose encoding scheme
            System.Web.Security.MembershipPasswordFormat PasswordFormat = System.Web.Security.MembershipPasswordFormat.Hashed;

            // Are we using SHA1 encoding?
            if (PasswordFormat == System.Web.Security.MembershipPasswordFormat.Hashed)
            {
                // Create a hash algorithm object
                System.Security.Cryptography.HMACSHA1 HashAlgorithm = new System.Security.Cryptography.HMACSHA1();

                // Create the key bytes user to seed the hash alg
                byte[] KeyBytes = encoding.GetBytes("SECRET_KEY_PLACEHOLDER");
                HashAlgorithm.Key = KeyBytes;

                // Get the hash value of the byte[] password
                inArray = HashAlgorithm.ComputeHash(bytes);

                // Convert the byte array to a string
                foreach (byte b in inArray)
                {
                    // The bytes are joined with no separator, so the 20-byte digest becomes a
                    // string of 20 to 60 digits; for example, the bytes 7, 120, 0 give "71200".
                    returnStr += b.ToString();
                }
            }

            // If not using SHA1 encoding, determine whether we're using symetric encryption methods
            else if (PasswordFormat == System.Web.Security.MembershipPasswordFormat.Encrypted)
            {
                // Copy the salt Key bytes into the key byte array
                byte[] KeyBytes = encoding.GetBytes("SECRET_KEY_PLACEHOLDER");

                // Create the symmetrical encryption object
                System.Security.Cryptography.TripleDESCryptoServiceProvider TripleDes = new System.Security.Cryptography.TripleDESCryptoServiceProvider();
                TripleDes.Key = KeyBytes;
                TripleDes.IV = new byte[8];

                // Encrypt the data
                System.IO.MemoryStream OutStream = new System.IO.MemoryStream();
                System.Security.Cryptography.CryptoStream CryptoStream = new System.Security.Cryptography.CryptoStream(OutStream, TripleDes.CreateEncryptor(), System.Security.Cryptography.CryptoStreamMode.Write);
                CryptoStream.Write(bytes, 0, bytes.Length);
                CryptoStream.FlushFinalBlock();

                // Convert the encrypted data into a string
                inArray = OutStream.ToArray();
                foreach (byte b in inArray)
                {
                    returnStr += b.ToString();
                }

                // Clenaup
                CryptoStream.Close();
            }

            // If no password format provided, then just return the current password
            else if (PasswordFormat == System.Web.Security.MembershipPasswordFormat.Clear)
            {
                returnStr = Password;
            }

            // Return the results to caller
            return returnStr;
        }

        /// <summary>
        /// 入力ダイアログ
        /// </summary>
        /// <param name="message"></param>
        /// <param name="title"></param>
        /// <returns></returns>
        public static string InputBox(string message, string title)
        {
            // The -1 coordinates let the dialog choose its own position. The dialog returns the
            // empty string both when cancelled and when confirmed with empty input.
            return Microsoft.VisualBasic.Interaction.InputBox(message, title, "", -1, -1);
        }

    }
}
