/*
 * Holds a list of homonym groups, where each group shares one reading and lists its written forms,
 * each with a meaning and an enabled flag. The whole set can be read or written as XML or as a
 * binary file. CHomonymSet owns the list of CHomonym groups, and Find picks a group by its
 * reading. The group's own methods then filter its CHomonymOne entries by text and enabled state.
 * Save and SaveBinary without arguments build a time-stamped name under the application's startup
 * folder and pass it to the overload that takes a path, while the static Load and LoadBinary
 * return a new set.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace saezuri.NLP
{
    /// <summary>
    /// 同音語
    /// </summary>
    [Serializable()]
    public class CHomonymSet
    {

        /// <summary>
        /// Backing field of HomonymList. The binary formatter writes this field, while the XML
        /// serializer writes the public property, so renaming either one changes the stored format
        /// for that file type.
        /// </summary>
        private List<CHomonym> homoList;
        public List<CHomonym> HomonymList
        {
            get { return homoList; }
            set { homoList = value; }
        }

        /// <summary>
        /// Starts with an empty list so that Find and the save methods work on a new set.
        /// XmlSerializer also needs this public parameterless constructor.
        /// </summary>
        public CHomonymSet()
        {
            HomonymList = new List<CHomonym>();
        }

        /// <summary>
        /// 指定した読みの同音語を探す
        /// </summary>
        /// <param name="_Read">検索する同音語集の読み方（ふりがな）</param>
        /// <returns></returns>
        public CHomonym Find(string _Read)
        {
            // List.Find returns the first group whose Read is equal by ordinal string comparison,
            // or null when none matches. Callers must check for null, and a duplicate reading
            // later in the list is never returned.
            return HomonymList.Find(_homo => _homo.Read == _Read);
        }

        /// <summary>
        /// Replaces every character that Path.GetInvalidFileNameChars reports for the current
        /// platform with '_', so a timestamp containing a character such as ':' can form part of a
        /// file name.
        /// </summary>
        private static string ValidFileName(string s)
        {
            foreach (char c in System.IO.Path.GetInvalidFileNameChars())
            {
                s = s.Replace(c, '_');
            }
            return s;
        }

        public void Save()
        {
            // DateTime.Now.ToString() follows the current culture, so both the name and the
            // characters that ValidFileName must replace depend on machine settings. Two saves
            // whose timestamps format to the same text get the same name, and the later one
            // overwrites the earlier.
            string strDate = DateTime.Now.ToString();
            Save(Application.StartupPath + @"\homonym" + ValidFileName(strDate) + ".xml");
        }

        public void Save(string filename)
        {
            // XmlSerializer writes only public read/write properties, so the data reaches the file
            // through HomonymList, Read, Items, Enabled, Text and Mean.
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(CHomonymSet));
            // FileMode.Create replaces any existing file with the same name.
            System.IO.FileStream fs = new System.IO.FileStream(filename, System.IO.FileMode.Create);
            serializer.Serialize(fs, this);
            fs.Close();
        }

        public void SaveBinary()
        {
            string strDate = DateTime.Now.ToString();
            // Unlike the XML file, the binary file name gets no extension.
            SaveBinary(Application.StartupPath + @"\homonym" + ValidFileName(strDate));
        }
        public void SaveBinary(string filename)
        {
            // Construct a BinaryFormatter and use it
            // to serialize the data to the stream.
            System.IO.FileStream fs = new System.IO.FileStream(filename, System.IO.FileMode.Create, System.IO.FileAccess.Write);
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            // BinaryFormatter writes the object graph field by field, which is why every class
            // here carries [Serializable]; a reachable type without it would make Serialize throw.
            formatter.Serialize(fs, this);
            fs.Close();
        }

        public static CHomonymSet Load(string filename)
        {
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(CHomonymSet));
            CHomonymSet set;
            // FileMode.Open throws if the file does not exist, and the using block closes the
            // stream even when deserialization throws.
            using (System.IO.FileStream fs = new System.IO.FileStream(filename, System.IO.FileMode.Open))
                set = (CHomonymSet)serializer.Deserialize(fs);

            return set;
        }

        public static CHomonymSet LoadBinary(string filename)
        {
            // The cast below throws InvalidCastException if the file's root object is some other
            // type, even one the binder lets through.
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            // Only the types that CUtility.LoadDataBinary allows may be created from the file.
            formatter.Binder = new CUtility.SafeTypeBinder();
            CHomonymSet set;
            using (System.IO.FileStream fs = new System.IO.FileStream(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                set = (CHomonymSet)formatter.Deserialize(fs);

            return set;
        }


    }

    /// <summary>
    /// 同じ読みをもった同音語集
    /// </summary>
    [Serializable()]
    public class CHomonym
    {
        private string read;
        /// <summary>
        /// 読み方（ふりがな）
        /// </summary>
        public string Read
        {
            get { return read; }
            set { read = value; }
        }

        private List<CHomonymOne> items;
        /// <summary>
        /// 同音語
        /// </summary>
        public List<CHomonymOne> Items
        {
            get { return items; }
            set { items = value; }
        }

        /// <summary>
        /// Group-wide switch. None of the filtering methods below consult it, so callers must check
        /// it themselves.
        /// </summary>
        private bool enabled;
        /// <summary>
        /// この同音語集全体が使用可能かどうか
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        public CHomonym()
        {
            Read = "";
            Items = new List<CHomonymOne>();
            Enabled = true;
        }

        /// <summary>
        /// Builds a new list of references to the same CHomonymOne objects, in Items order. It
        /// leaves out every entry whose Text equals _Text and, when _enableOnly is true, every
        /// disabled entry. For A (enabled), B (disabled) and C (enabled), ItemsExcept("A", true)
        /// gives [C] and ItemsExcept("A") gives [B, C].
        /// </summary>
        public List<CHomonymOne> ItemsExcept(string _Text, bool _enableOnly)
        {
            List<CHomonymOne> ret = new List<CHomonymOne>();

            foreach (CHomonymOne item in Items)
            {
                if ((_enableOnly == true) && (item.Enabled == false)) { continue; }
                if (item.Text != _Text)
                {
                    ret.Add(item);
                }
            }

            return ret;
        }
        /// <summary>
        /// Keeps disabled entries.
        /// </summary>
        public List<CHomonymOne> ItemsExcept(string _Text)
        {
            return ItemsExcept(_Text, false);
        }

        /// <summary>
        /// Applies the same filter as ItemsExcept but returns only the Text strings, so entries
        /// with equal Text yield repeated strings.
        /// </summary>
        public List<string> ItemsTextExcept(string _Text, bool _enableOnly)
        {
            List<string> ret = new List<string>();

            foreach (CHomonymOne item in Items)
            {
                if ((_enableOnly == true) && (item.Enabled == false)) { continue; }
                if (item.Text != _Text)
                {
                    ret.Add(item.Text);
                }
            }

            return ret;
        }

        public List<string> ItemsTextExcept(string _Text)
        {
            return ItemsTextExcept(_Text, false);
        }

        /// <summary>
        /// True only when an entry with exactly this Text is also enabled, so a disabled match
        /// returns false, unlike the default ItemsExcept filter. The loop stops at the first hit.
        /// </summary>
        public bool Contains(string _Text)
        {
            bool ret = false;
            foreach (CHomonymOne item in Items)
            {
                if ((item.Text == _Text) && (item.Enabled == true))
                {
                    ret = true;
                    break;
                }
            }

            return ret;
        }

        /// <summary>
        /// 同音語についてのクラス
        /// </summary>
        [Serializable()]
        public class CHomonymOne
        {
            private string text;
            /// <summary>
            /// 表記
            /// </summary>
            public string Text
            {
                get { return text; }
                set { text = value; }
            }

            private string mean;
            /// <summary>
            /// 意味
            /// </summary>
            public string Mean
            {
                get { return mean; }
                set { mean = value; }
            }
            /// <summary>
            /// 有効かどうか
            /// </summary>
            private bool enabled;
            public bool Enabled
            {
                get { return enabled; }
                set { enabled = value; }
            }

            /// <summary>
            /// New entries start enabled with empty text and meaning, so Contains can match them as
            /// soon as Text is set.
            /// </summary>
            public CHomonymOne()
            {
                Text = "";
                Mean = "";
                Enabled = true;
            }
        }
    }
}
