/*
 * Holds one morpheme: surface form, reading, base form, four part-of-speech levels and inflection
 * data. It is built either from separate values or from one line of analyzer output, where the
 * TOOL value picks the parser for MECAB/CABOCHA, JUMAN/KNP or YAHOO_MA/YAHOO_DA lines. A MeCab or
 * JUMAN line of unexpected shape leaves the properties null. Parent, Next and Prev are only stored
 * here, and Clone or Copy give a shallow copy that shares them.
 */
using System;
using System.Xml.Serialization;

namespace saezuri.NLP
{
    /// <summary>
    /// 形態素情報を格納するクラス
    /// </summary>
    [System.Serializable()]
    public class CMorpheme : System.ICloneable
    {
        #region "プロパティ"

        public String Text { get; set; }
        public String Read { get; set; }
        public String Basis { get; set; }
        public String Pronunciation { get; set; }
        public String Pos { get; private set; }
        public String Pos1 { get; private set; }
        public String Pos2 { get; private set; }
        public String Pos3 { get; private set; }
        /// <summary>
        /// 品詞を-で連結した文字列を取得
        /// </summary>
        public String PosString
        {
            get
            {
                // Joins the four levels and trims '-' and '*' from both ends only. For example,
                // "名詞", "一般", "*", "*" gives "名詞-一般-*-*" and then "名詞-一般". A "*" between real
                // values is kept.
                String pos = string.Format("{0}-{1}-{2}-{3}", Pos, Pos1, Pos2, Pos3);
                return pos.Trim(new char[] { '-', '*' });
            }
        }
        public String InflectedForms { get; set; }
        public String InflectedType { get; set; }
        public String Supplement { get; set; }
        public Object Tag { get; set; }
        public CSegment Parent { get; set; }
        public CMorpheme Next { get; set; }
        public CMorpheme Prev { get; set; }
        public Int32 Position { get; set; }
        #endregion

        #region "コンストラクタ"

        /// <summary>
        /// コンストラクタ
        /// </summary>
        private CMorpheme()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="_word">表層</param>
        /// <param name="_read">読み</param>
        /// <param name="_basis">原型</param>
        /// <param name="_pos">品詞</param>
        /// <param name="_type">活用型</param>
        /// <param name="_forms">活用形</param>
        public CMorpheme(String _word, String _read, String _basis, String _pos, String _type, String _forms)
            : this()
        {
            this.Text = _word;
            this.Read = _read;
            this.Basis = _basis;
            //品詞の分割
            String[] array;
            // _pos must be non-null, since it is split directly.
            Pos3 = Pos2 = Pos1 = Pos = "";
            // Splits on '-' and keeps at most four parts. "名詞-固有名詞-人名" fills Pos, Pos1 and Pos2,
            // while Pos3 keeps the "" set above; a fifth part is dropped.
            array = _pos.Split(new char[] { '-' });
            if (array.Length >= 1) Pos = array[0];
            if (array.Length >= 2) Pos1 = array[1];
            if (array.Length >= 3) Pos2 = array[2];
            if (array.Length >= 4) Pos3 = array[3];

            this.InflectedForms = _forms;
            this.InflectedType = _type;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="_line">Jumanの出力テキスト</param>
        /// <param name="_tool">JUMANかKNPか</param>
        public CMorpheme(String _line, TOOL _tool)
            : this()
        {
            //---
            //MECABかどうか
            if (_tool == TOOL.MECAB || _tool == TOOL.CABOCHA) Initialize_ForMECAB(_line);

            //---
            //JUMANかどうか
            if (_tool == TOOL.JUMAN || _tool == TOOL.KNP) Initialize_ForJUMAN(_line);

            //---
            //YAHOO MAの出力かどうか
            if (_tool == TOOL.YAHOO_MA || _tool == TOOL.YAHOO_DA) Initialize_ForYahooMA(_line);

        }
        
        /// <summary>
        /// MECABのチェック
        /// </summary>
        private void Initialize_ForMECAB(String _line)
        {
            // Surface and features are tab-separated; any column count or feature shape other than
            // the two below leaves the properties null.
            String[] columns = _line.Split(new char[] { '\t' });
            if (columns.Length == 2 || columns.Length == 3)
            {
                String[] features = columns[1].Split(new char[] { ',' });
                // Nine features is a full entry: POS levels in 0-3, inflection type and form in
                // 4-5, base form in 6, reading in 7 and pronunciation in 8.
                if (features.Length == 9)
                {
                    //解析済み
                    Text = columns[0];
                    Read = features[7];
                    Basis = features[6];
                    Pos = features[0];
                    Pos1 = features[1];
                    Pos2 = features[2];
                    Pos3 = features[3];
                    InflectedType = features[4];
                    InflectedForms = features[5];
                    // TrimEnd removes a carriage return left over when the output used CRLF line
                    // endings.
                    Pronunciation = features[8].TrimEnd(new char[] { '\r' });
                    Supplement = "";
                }
                else if (features.Length == 7 && features[6] == "*")
                {
                    //解析できなかった場合
                    Text = columns[0];
                    // An unknown word has only seven features and no reading, so the surface form
                    // is reused as Read and Basis.
                    Read = columns[0];
                    Basis = columns[0];
                    Pos = features[0];
                    Pos1 = features[1];
                    Pos2 = features[2];
                    Pos3 = features[3];

                    InflectedType = features[4];
                    InflectedForms = features[5];

                    Pronunciation = "";
                    Supplement = "";
                }
            }
        }
        /// <summary>
        /// JUMANのチェック
        /// </summary>
        private void Initialize_ForJUMAN(String _line)
        {
            // Fields are space-separated, and fewer than eleven leaves the properties null. Fields
            // 4, 6, 8 and 10 are not read.
            String[] fields = _line.Split(new char[] { ' ' });
            if (fields.Length >= 11)
            {
                Text = fields[0];
                Read = fields[1];
                Basis = fields[2];
                Pos = fields[3];
                // Trimming '*' turns a bare "*" placeholder into "". Pos2 and Pos3 are not
                // assigned on this path and stay null.
                Pos1 = fields[5].Trim(new char[] { '*' });        //品詞細分類
                InflectedType = fields[7].Trim(new char[] { '*' });   //活用型
                InflectedForms = fields[9].Trim(new char[] { '*' });  //活用形

                //対象外の文字列
                Pronunciation = "";
                Supplement = "";

                //補足があるのか
                if (fields.Length >= 12 && fields[11] != "NIL")
                {
                    // Every token from field 11 on that does not start with '<' is appended with a
                    // space. A field 11 of "NIL" skips this, leaving Supplement "".
                    for (int i = 11; i < fields.Length; i++)
                    {
                        if (fields[i].StartsWith("<") == false)
                        {
                            Supplement += fields[i] + " ";
                        }
                    }
                    // Removes the trailing space added after the last kept token.
                    Supplement = Supplement.Trim();
                }
            }
        }

        /// <summary>
        /// YahooMAのチェック
        /// </summary>
        private void Initialize_ForYahooMA(String _line)
        {
            //Yahooは，「読み」のみカタカナで返却される．それ以外は平仮名．
            String[] itemarray = _line.Split(new char[] { ',' });
            // Expects comma-separated items, with the surface in 3, reading in 4, base form in 5
            // and an optional item 6; fewer than six items make the indexing throw.
            Text = itemarray[3];
            // Item 6 is used when present and non-empty, otherwise item 4, and either one goes
            // through CNLP.StrConvHira2Kata. The length test comes first, so a six-item line never
            // reads index 6.
            Read = (itemarray.Length == 6 || string.IsNullOrEmpty(itemarray[6])) 
                    ? CNLP.StrConvHira2Kata(itemarray[4]) : CNLP.StrConvHira2Kata(itemarray[6]);
            Basis = itemarray[5];

            Pos = itemarray[0];
            Pos3 = Pos2 = Pos1 = "";

            //活用形
            InflectedType = "";
            InflectedForms = "";
            Pronunciation = "";
            Supplement = "";

            // Item 1 becomes InflectedType if it contains any of these characters, for example
            // "五段". Otherwise any value other than "*" becomes Pos1, so at most one of the two is
            // set.
            if (itemarray[1].Contains("段")) InflectedType = itemarray[1];
            else if (itemarray[1].Contains("五")) InflectedType = itemarray[1];
            else if (itemarray[1].Contains("四")) InflectedType = itemarray[1];
            else if (itemarray[1].Contains("ニ")) InflectedType = itemarray[1];
            else if (itemarray[1].Contains("一")) InflectedType = itemarray[1];
            else if (itemarray[1] != "*") Pos1 = itemarray[1];

            // A "*" in item 2 means there is no inflected form, so InflectedForms stays "".
            if (itemarray[2] != "*") InflectedForms = itemarray[2];

        }

        #endregion

        #region"Interface関数"
        public Object Clone()
        {
            // MemberwiseClone copies fields only, so the copy shares Parent, Next, Prev and Tag
            // with this instance.
            return MemberwiseClone();
        }
        #endregion

        /// <summary>
        /// shallow copy
        /// </summary>
        /// <returns></returns>
        public CMorpheme Copy()
        {
            // Returns the same object as Clone, typed as CMorpheme.
            return (CMorpheme)this.Clone();
        }

    }
}
