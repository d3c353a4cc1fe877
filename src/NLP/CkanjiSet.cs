/*
 * Stores a list of kanji entries and a list of radicals, with lookups by character text or by
 * radical ID. The whole set is saved or loaded as XML or binary in the same way as the homonym
 * set. A CKanji records strokes, levels, several reading lists and a RadicalID, which
 * FindRadical(int) can resolve against RadicalList. Find and FindRadical accept a char or a
 * string; the char form converts to a one-character string and reuses the string lookup.
 * Parameterless Save and SaveBinary build a time-stamped name under the startup folder, and the
 * static loaders return a new set.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace saezuri.NLP
{
    /// <summary>
    /// 漢字集
    /// </summary>
    [Serializable()]
    public class CkanjiSet
    {
        /// <summary>
        /// Backing field written by the binary formatter; the XML file uses the KanjiList property
        /// instead.
        /// </summary>
        private List<CKanji> kanjiList;
        public List<CKanji> KanjiList
        {
            get { return kanjiList; }
            set { kanjiList = value; }
        }

        private List<CRadical> radicalList;
        public List<CRadical> RadicalList
        {
            get { return radicalList; }
            set { radicalList = value; }
        }

        public CkanjiSet()
        {
            KanjiList = new List<CKanji>();
            RadicalList = new List<CRadical>();
        }

        /// <summary>
        /// A char is one UTF-16 unit, so this overload can never find a kanji stored as a surrogate
        /// pair; such entries are reachable only through the string overload.
        /// </summary>
        public CKanji Find(char _Text)
        {
            return Find(_Text.ToString());
        }
        public CKanji Find(string _Text)
        {
            // Returns the first CKanji with ordinally equal Text, or null if none matches.
            return KanjiList.Find(_kanji => _kanji.Text == _Text);
        }
        public CRadical FindRadical(char _Text)
        {
            return FindRadical(_Text.ToString());
        }
        public CRadical FindRadical(string _Text)
        {
            return RadicalList.Find(_rad => _rad.Text == _Text);
        }
        /// <summary>
        /// When IDs repeat, the first match wins, and null comes back when none fits. This includes
        /// the default RadicalID of 0 unless some radical has ID 0.
        /// </summary>
        public CRadical FindRadical(int _ID)
        {
            return RadicalList.Find(_rad => _rad.ID == _ID);
        }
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
            string strDate = DateTime.Now.ToString();
            // Ends in .xml, while SaveBinary uses the same "kanji" prefix with no extension.
            Save(Application.StartupPath + @"\kanji" + ValidFileName(strDate) + ".xml");
        }
        public void Save(string filename)
        {
            // XML output uses property names such as Stroke, OnS and Kun, not the private field
            // names, so renaming a property breaks reading of older XML files.
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(CkanjiSet));
            System.IO.FileStream fs = new System.IO.FileStream(filename, System.IO.FileMode.Create);
            serializer.Serialize(fs, this);
            fs.Close();
        }

        public void SaveBinary()
        {
            string strDate = DateTime.Now.ToString();
            SaveBinary(Application.StartupPath + @"\kanji" + ValidFileName(strDate));
        }
        public void SaveBinary(string filename)
        {
            // Construct a BinaryFormatter and use it
            // to serialize the data to the stream.
            System.IO.FileStream fs = new System.IO.FileStream(filename, System.IO.FileMode.Create, System.IO.FileAccess.Write);
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            // Binary output is keyed by private field names such as Ckanjistroke and Conyomi, so
            // renaming those fields breaks reading of older binary files.
            formatter.Serialize(fs, this);
            fs.Close();
        }

        public static CkanjiSet Load(string filename)
        {
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(CkanjiSet));
            CkanjiSet _set;
            // FileMode.Open throws if the file is missing, and the using block closes the stream
            // even on failure.
            using (System.IO.FileStream fs = new System.IO.FileStream(filename, System.IO.FileMode.Open))
                _set = (CkanjiSet)serializer.Deserialize(fs);
            return _set;
        }

        public static CkanjiSet LoadBinary(string filename)
        {
            // The cast below throws InvalidCastException if the file's root object is not a
            // CkanjiSet.
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            // Only the types that CUtility.LoadDataBinary allows may be created from the file.
            formatter.Binder = new CUtility.SafeTypeBinder();
            CkanjiSet _set;
            using (System.IO.FileStream fs = new System.IO.FileStream(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                _set = (CkanjiSet)formatter.Deserialize(fs);
            return _set;
        }


    }

    /// <summary>
    /// 漢字一つを表すクラス
    /// </summary>
    [Serializable()]
    public class CKanji
    {
        /// <summary>
        /// The constructor leaves this null, unlike the other strings, so a fresh CKanji has no
        /// Text and Find matches it only when given null.
        /// </summary>
        private string text;
        private int Ckanjistroke;
        private int Clearnlv;
        private int Cjislv;
        private bool Ccommon;
        private string Csimilar;
        private int CradicalID;
        private string Cparts;
        private List<string> Conyomi;
        private List<string> Ckunyomi;
        private List<string> Con;
        private List<string> Ckun;

        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        public int Stroke
        {
            get { return Ckanjistroke; }
            set { Ckanjistroke = value; }
        }

        public int LearnLv
        {
            get { return Clearnlv; }
            set { Clearnlv = value; }
        }

        public int JISLv
        {
            get { return Cjislv; }
            set { Cjislv = value; }
        }

        public bool IsCommon
        {
            get { return Ccommon; }
            set { Ccommon = value; }
        }

        public string Similar
        {
            get { return Csimilar; }
            set { Csimilar = value; }
        }

        public int RadicalID
        {
            get { return CradicalID; }
            set { CradicalID = value; }
        }

        public string Parts
        {
            get { return Cparts; }
            set { Cparts = value; }
        }

        public List<string> OnS
        {
            get { return Conyomi; }
            set { Conyomi = value; }
        }

        public List<string> KunS
        {
            get { return Ckunyomi; }
            set { Ckunyomi = value; }
        }

        public List<string> On
        {
            get { return Con; }
            set { Con = value; }
        }

        public List<string> Kun
        {
            get { return Ckun; }
            set { Ckun = value; }
        }

        /// <summary>
        /// LearnLv and JISLv start at 9 rather than 0. The four reading lists start empty so
        /// entries can be added without null checks.
        /// </summary>
        public CKanji()
        {
            Stroke = 0;
            LearnLv = 9;
            JISLv = 9;
            IsCommon = false;
            Similar = "";
            RadicalID = 0;
            Parts = "";
            OnS = new List<string>();
            KunS = new List<string>();
            On = new List<string>();
            Kun = new List<string>();
        }
    }

    /// <summary>
    /// 漢字の部首を示すクラス
    /// </summary>
    [Serializable]
    public class CRadical
    {
        /// <summary>
        /// Has only auto-properties and no constructor, so a new radical has ID and Stroke 0 and
        /// null Text and Read; an unset ID therefore collides with a kanji's default RadicalID.
        /// </summary>
        public int ID { get; set; }
        public string Text { get; set; }
        public string Read { get; set; }
        public int Stroke { get; set; }

    }

}
