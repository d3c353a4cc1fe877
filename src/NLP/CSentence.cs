/*
 * Turns the raw text output of a Japanese morphological or dependency analyzer (MeCab, JUMAN, KNP,
 * CaboCha, or Yahoo XML responses) into a sentence object that holds morphemes, segments, grouped
 * words, a clause hierarchy and a dependency tree. ConvertTo is the entry point: it stores the raw
 * result, picks a parser from the given or detected tool, then gives morphemes and segments
 * character positions and neighbour links. Only when segments exist does it go on to run
 * parallel-dependency extraction, word grouping, clause analysis and tree building, in that order.
 * The morpheme and segment lists belong to the sentence and are cleared on every conversion. The
 * tree is cached, and is built lazily on first access if no conversion built it.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace saezuri.NLP
{
    /// <summary>
    /// 一文を表現する
    /// </summary>
    public class CSentence
    {
        /// <summary>
        /// Backing field for NONE; it is assigned once, in the static constructor.
        /// </summary>
        private static CSentence none;

        //Base Propaty
        private string text;
        /// <summary>
        /// 文字列
        /// </summary>
        public string Text
        {
            get => text;
            set => text = value;
        }
        public string TextRaw
        {
            get
            {
                // Returns Text whenever no raw text was set (null or empty), so callers can always
                // read TextRaw without checking which form was stored.
                return string.IsNullOrEmpty(textRaw) ? Text : textRaw;
            }
            set
            {
                textRaw = value;
            }
        }
        private string textRaw;

        /// <summary>
        /// Holds the last analyzer output passed to ConvertTo; every parser and GetToolType read it
        /// from here rather than taking it as a parameter.
        /// </summary>
        private string resultText;
        public string ResultText { get => resultText; set => resultText = value; }

        public string Read
        {
            get
            {
                // Concatenates each morpheme's Read in list order; before any conversion
                // MorphemeList is empty, so this returns an empty string.
                StringBuilder _read = new StringBuilder();
                foreach (CMorpheme m in MorphemeList)
                {
                    _read.Append(m.Read);
                }
                return _read.ToString();
            }
        }
        public string Pronunciation
        {
            get
            {
                StringBuilder _pro = new StringBuilder();
                foreach (CMorpheme m in MorphemeList)
                {
                    // Falls back per morpheme, so a sentence can mix pronunciations and readings,
                    // for example when only some morphemes carry a pronunciation.
                    if (!string.IsNullOrEmpty(m.Pronunciation))
                        _pro.Append(m.Pronunciation);
                    else
                        _pro.Append(m.Read);
                }
                return _pro.ToString();
            }
        }

        /// <summary>
        /// Clause.SegmentにもSegmentが格納されているほか
        /// 各形態素での格納場所が異なるので注意
        /// </summary>
        private List<CSegment> segmentList;
        /// <summary>
        /// The segment, morpheme, clause, word and tree graphs are excluded from XmlSerializer
        /// output.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public List<CSegment> SegmentList
        {
            get => segmentList;
            private set => segmentList = value;
        }
        /// <summary>
        /// Returns null on an empty list instead of throwing, which is the state for morpheme-only
        /// tools and before conversion; the same holds for SegmentLast, MorphemeFirst and
        /// MorphemeLast.
        /// </summary>
        public CSegment SegmentFirst => SegmentList.Count == 0 ? null : SegmentList[0];
        public CSegment SegmentLast => SegmentList.Count == 0 ? null : SegmentList[SegmentList.Count - 1];

        /// <summary>
        /// All morphemes of the sentence in analyzer order. In the KNP, CaboCha and Yahoo DA paths,
        /// each segment's MorphemeList holds the same instances as this list, not copies.
        /// </summary>
        private List<CMorpheme> morphemeList;
        [System.Xml.Serialization.XmlIgnore]
        public List<CMorpheme> MorphemeList
        {
            get => morphemeList;
            private set => morphemeList = value;
        }
        public CMorpheme MorphemeFirst => MorphemeList.Count == 0 ? null : MorphemeList[0];
        public CMorpheme MorphemeLast => MorphemeList.Count == 0 ? null : MorphemeList[MorphemeList.Count - 1];

        /// <summary>
        /// Root clause built by AnalyzeWord_Clause; it stays null until a conversion produces at
        /// least one segment.
        /// </summary>
        private CClause clause;
        [System.Xml.Serialization.XmlIgnore]
        public CClause Clause
        {
            get => clause;
            private set => clause = value;
        }

        [System.Xml.Serialization.XmlIgnore]
        public List<CWord> WordList
        {
            get
            {
                // Builds a new list on every get by concatenating each segment's WordList, so
                // adding to the result changes no segment. Words exist only after
                // AnalyzeWord_Clause has assigned them.
                List<CWord> _word = new List<CWord>();
                foreach (CSegment s in SegmentList)
                {
                    _word.AddRange(s.WordList);
                }
                return _word;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public CTree Tree
        {
            get
            {
                // ConvertTo normally builds the tree already. If it has not, the first access
                // builds it. Because BuildTree returns null when there are no segments, every
                // access on such a sentence tries again.
                if (tree == null) tree = BuildTree();
                return tree;
            }
        }
        private CTree tree;
        /// <summary>
        /// Backing field for Tag; no code in this class reads or writes it.
        /// </summary>
        private object tag;
        /// <summary>
        /// Tagに意味はありません。
        /// ユーザーが自由にできます。
        /// </summary>
        public object Tag { get => tag; set => tag = value; }
        /// <summary>
        /// Created empty by the constructor; since the setter is private, the list instance is
        /// never replaced afterwards.
        /// </summary>
        private List<saezuri.plugin.CCheck> checkList;
        public List<saezuri.plugin.CCheck> CheckList
        {
            get => checkList;
            private set => checkList = value;
        }

        // Static
        /// <summary>
        /// null存在回避用
        /// </summary>
        public static CSentence NONE { get => none; private set => none = value; }
        /// <summary>
        /// Chains to the public constructor with null text; being private, it is reached only from
        /// the static constructor that builds NONE.
        /// </summary>
        private CSentence() : this(null) { }
        static CSentence()
        {
            // NONE is one shared sentinel with null Text and empty lists, so callers can hold it
            // in place of null; anything added to its lists is seen by every holder.
            NONE = new CSentence();
        }

        public CSentence(string _sentence)
        {
            // The lists are created before any conversion so that Read, Pronunciation, WordList
            // and the First/Last properties work on an unconverted sentence.
            MorphemeList = new List<CMorpheme>();
            SegmentList = new List<CSegment>();
            CheckList = new List<saezuri.plugin.CCheck>();
            Text = _sentence;
        }

        /// <summary>
        /// 変換する
        /// </summary>
        public bool ConvertTo(string _analyzedata)
        {
            // Passing TOOL.NONE makes AnalyzeResultConvert detect the format from the text itself.
            return ConvertTo(_analyzedata, TOOL.NONE);
        }
        public bool ConvertTo(string _analyzedata, TOOL _tool)
        {
            // Must be set before parsing, because every parser reads ResultText rather than a
            // parameter.
            ResultText = _analyzedata;

            AnalyzeResultConvert(_tool);
            // Runs after parsing so that positions and Next/Prev links are computed on the freshly
            // rebuilt lists.
            CalcCharIndex();

            // MeCab, JUMAN and Yahoo MA outputs yield no segments. These later stages index the
            // last segment, so they are skipped for those formats.
            if (SegmentList.Count != 0)
            {
                // Must come before BuildTree, which turns each segment's ParallelDependList into
                // behind links. AnalyzeWord_Clause assigns segment words before clause analysis
                // reads them.
                ParallelDependCheck();      //並列係り受けのチェック
                AnalyzeWord_Clause();       //Word解析と節解析
                tree = BuildTree();
            }
            // Always returns true. Malformed input surfaces as exceptions instead, for example an
            // XmlException from LoadXml in the Yahoo paths.
            return true;
        }

        /// <summary>
        /// 解析結果の変換
        /// </summary>
        private void AnalyzeResultConvert(TOOL _tool)
        {
            // Clearing makes a repeated ConvertTo replace the previous analysis rather than append
            // to it.
            MorphemeList.Clear();
            SegmentList.Clear();

            // Detection runs only when no tool was given. A tool value not matched below leaves
            // both lists empty.
            if (_tool == TOOL.NONE) _tool = GetToolType();
            if (_tool == TOOL.MECAB) _AnalyzeResultConvertMorpheme(TOOL.MECAB);
            else if (_tool == TOOL.JUMAN) _AnalyzeResultConvertMorpheme(TOOL.JUMAN);
            else if (_tool == TOOL.KNP) AnalyzeResultConvertKnp();
            else if (_tool == TOOL.CABOCHA) _AnalyzeResultConvertCabocha();
            else if (_tool == TOOL.YAHOO_MA) _AnalyzeResultConvertYahooMA();
            else if (_tool == TOOL.YAHOO_DA) _AnalyzeResultConvertYahooDA();
        }
        /// <summary>
        /// 解析結果の変換(形態素解析プログラムの結果)
        /// </summary>
        private void _AnalyzeResultConvertMorpheme(TOOL _tool)
        {
            CMorpheme _morpheme = null;
            // CRLF is normalised first so that splitting on '\n' leaves no trailing '\r' in any
            // line. Each remaining non-empty line other than "EOS" and lines beginning with '@'
            // becomes one morpheme, parsed in the format of the given tool.
            string[] _data = ResultText.Replace("\r\n", "\n").Split('\n');
            foreach (string s in _data)
            {
                if (string.IsNullOrEmpty(s)
                    || s == "EOS" || s[0] == '@') continue;

                _morpheme = new CMorpheme(s, _tool);
                if (_morpheme != null) MorphemeList.Add(_morpheme);
            }
        }
        /// <summary>
        /// 解析結果の変換(KNPの結果)
        /// </summary>
        private void AnalyzeResultConvertKnp()
        {
            // First pass: it drops the header and the dependency matrix and keeps only the lines
            // that follow the "# S-ID:" marker. The marker line itself is not kept, because it is
            // handled by its own branch.
            string[] _data = ResultText.Replace("\r\n", "\n").Split('\n');

            StringBuilder _dataBuilder = new StringBuilder();
            bool todata = false;
            StringBuilder _matrixBuilder = new StringBuilder();
            // matrixArea is a small state machine. It is 0 before the matrix; "<< DPND MATRIX >>"
            // sets it to 1. Each dash rule line raises it (2, 3), and the third dash line turns 4
            // into -1, meaning the matrix is finished. After that, dash lines fall through to the
            // else branch like ordinary lines.
            int matrixArea = 0;
            foreach (string s in _data)
            {
                // Everything from the case-structure section onward is ignored.
                if (s == "<Case Structure Analysis Data>")
                    break;
                else if (s.StartsWith("# S-ID:"))
                    todata = true;
                else if (s.StartsWith("<< DPND MATRIX >>") && _matrixBuilder.Length == 0)
                    matrixArea = 1;
                else if (s.StartsWith("-") && matrixArea != -1)
                {
                    matrixArea++;
                    if (matrixArea == 4) matrixArea = -1;
                }
                else
                {
                    // Marker lines and the counted dash rule lines are never appended to either
                    // builder.
                    if (matrixArea > 0) _matrixBuilder.AppendLine(s);
                    if (todata) _dataBuilder.AppendLine(s);
                }
            }

            // If no "# S-ID:" line appeared, nothing is parsed and both lists stay empty.
            if (_dataBuilder.Length != 0)
            {
                //ここから解析
                _AnalyzeResultConvertKnp(_dataBuilder.ToString());
            }
        }
        /// <summary>
        /// Second pass: each line starting with "* " opens a new segment with ids counting up from
        /// 0. Every other non-empty, non-"EOS" line is parsed as a JUMAN-format morpheme and added
        /// both to the sentence list and to the current segment.
        /// </summary>
        private void _AnalyzeResultConvertKnp(string _data)
        {
            CMorpheme _morpheme = null;
            CSegment _segment = null;
            string[] _lines = _data.Replace("\r\n", "\n").Split('\n');
            int _id = 0;
            foreach (string s in _lines)
            {
                if (s.StartsWith("* "))
                {
                    _segment = new CSegment(s, _id++, TOOL.KNP);
                    if (_segment != null) SegmentList.Add(_segment);
                }
                else
                {
                    if (s == "EOS" || string.IsNullOrEmpty(s)) continue;

                    _morpheme = new CMorpheme(s, TOOL.JUMAN);
                    if (_morpheme != null)
                    {
                        MorphemeList.Add(_morpheme);
                        _segment.MorphemeList.Add(_morpheme);
                    }
                }
            }

            // Resolves each head only after all segments exist. ModifyIndex is used as a position
            // in SegmentList, which matches because the ids were assigned 0, 1, 2… in list order.
            // A value of -1 means no head, and the segment is rebuilt with null.
            foreach (CSegment s in SegmentList)
            {
                if (s.ModifyIndex != -1) s.ModifyReBuild(SegmentList[s.ModifyIndex]);
                else s.ModifyReBuild(null);
            }
        }
        /// <summary>
        /// 解析結果の変換(CaboChaの結果)
        /// </summary>
        private void _AnalyzeResultConvertCabocha()
        {
            // Same line structure as KNP, but the morpheme lines are parsed in MeCab format.
            CMorpheme _morpheme = null;
            CSegment _segment = null;
            string[] _data = ResultText.Replace("\r\n", "\n").Split('\n');
            foreach (string s in _data)
            {
                if (s.StartsWith("* "))
                {
                    // Unlike the KNP path, this passes -1 as the id.
                    _segment = new CSegment(s, -1, TOOL.CABOCHA);
                    if (_segment != null) SegmentList.Add(_segment);
                }
                else
                {
                    if (s == "EOS" || string.IsNullOrEmpty(s)) continue;

                    _morpheme = new CMorpheme(s, TOOL.MECAB);
                    if (_morpheme != null)
                    {
                        MorphemeList.Add(_morpheme);
                        _segment.MorphemeList.Add(_morpheme);
                    }
                }
            }
            // Heads are resolved by treating ModifyIndex as a position in SegmentList, once every
            // segment has been created.
            foreach (CSegment s in SegmentList)
            {
                if (s.ModifyIndex != -1) s.ModifyReBuild(SegmentList[s.ModifyIndex]);
                else s.ModifyReBuild(null);
            }
            // Each morpheme gets its owning segment as Parent, after all segment heads are
            // resolved.
            foreach (CSegment s in SegmentList)
            {
                for(int i = 0; i < s.MorphemeList.Count; i++)
                    s.MorphemeList[i].Parent = s;
            }
        }
        /// <summary>
        /// 解析結果の変換(YahooMAの結果)
        /// </summary>
        private void _AnalyzeResultConvertYahooMA()
        {
            // The result is expected to be a ResultSet root with exactly one child. The first
            // word_list under that child supplies one morpheme per word element. Any other shape
            // yields no morphemes without raising an error.
            System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();
            xmldoc.LoadXml(ResultText);

            CMorpheme _morpheme = null;
            System.Xml.XmlNode node = null;
            System.Xml.XmlElement rootElement = xmldoc.DocumentElement;
            if (rootElement.Name == "ResultSet" && rootElement.ChildNodes.Count == 1)
            {
                node = rootElement.ChildNodes[0];

                System.Xml.XmlNode wordList = null;
                foreach (System.Xml.XmlNode child in node.ChildNodes)
                {
                    if (child.Name == "word_list") {
                        wordList = child;
                        // Only the first word_list is used.
                        break;
                    }
                }

                if (wordList != null)
                {
                    foreach (System.Xml.XmlNode child in wordList.ChildNodes)
                    {
                        if (child.Name == "word")
                        {
                            _morpheme = new CMorpheme(child.InnerText, TOOL.YAHOO_MA);
                            if (_morpheme != null) MorphemeList.Add(_morpheme);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 解析結果の変換(Yahoo_DAの結果)
        /// </summary>
        private void _AnalyzeResultConvertYahooDA()
        {
            // The path walked is ResultSet, then a single Result, then its single child. Each
            // Chunk child under it becomes a segment, built from its Id and Dependency text, and
            // each Morphem inside the chunk's MorphemList becomes a morpheme. Any other shape
            // yields no segments.
            CMorpheme _morpheme = null;
            CSegment _segment = null;

            System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();
            xmldoc.LoadXml(ResultText);

            System.Xml.XmlNode node = null;
            System.Xml.XmlElement rootElement = xmldoc.DocumentElement;
            if (rootElement.Name == "ResultSet" && rootElement.ChildNodes.Count == 1)
            {
                node = rootElement.ChildNodes[0];
                if (node.Name == "Result" && node.ChildNodes.Count == 1)
                {
                    node = node.ChildNodes[0];
                    foreach (System.Xml.XmlNode chunk in node.ChildNodes)
                    {
                        if (chunk.Name == "Chunk")
                        {
                            // If an Id, Dependency or MorphemList element is missing, the XmlNode
                            // indexer returns null and the access throws. A non-numeric Id makes
                            // Convert.ToInt32 throw a FormatException.
                            int id = Convert.ToInt32(chunk["Id"].InnerText);
                            string modifies = chunk["Dependency"].InnerText;
                            _segment = new CSegment(modifies, id, TOOL.YAHOO_DA);
                            if (_segment != null) SegmentList.Add(_segment);

                            System.Xml.XmlNode morphemList = chunk["MorphemList"];
                            foreach (System.Xml.XmlNode morphem in morphemList.ChildNodes)
                            {
                                if (morphem.Name == "Morphem")
                                {
                                    string baseform = morphem["Baseform"].InnerText;
                                    string surface = morphem["Surface"].InnerText;
                                    string reading = morphem["Reading"].InnerText;

                                    // When the surface form is longer than the base form, the
                                    // surplus tail of the surface is appended to the reading,
                                    // unless that tail is made only of CJK ideographs. Example: a
                                    // 2-character base form with a 3-character surface gives a
                                    // 1-character tail. If that character is kana, the reading
                                    // gains it; if it is a kanji, the reading stays as given.
                                    if (surface.Length > baseform.Length)
                                    {
                                        string okurigana = surface.Substring(baseform.Length);
                                        if (!System.Text.RegularExpressions.Regex.IsMatch(okurigana, @"^\p{IsCJKUnifiedIdeographs}*$"))
                                        {
                                            reading += okurigana;
                                        }
                                    }

                                    // The feature string and the adjusted reading are joined with
                                    // a comma and parsed in the Yahoo MA format, so the reading
                                    // becomes the last comma field.
                                    _morpheme = new CMorpheme(morphem["Feature"].InnerText + "," + reading, TOOL.YAHOO_MA);
                                    if (_morpheme != null)
                                    {
                                        MorphemeList.Add(_morpheme);
                                        _segment.MorphemeList.Add(_morpheme);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // As in the other dependency paths, ModifyIndex is used as a position in SegmentList,
            // so the lookup relies on Chunk order matching those indices.
            foreach (CSegment s in SegmentList)
            {
                if (s.ModifyIndex != -1) s.ModifyReBuild(SegmentList[s.ModifyIndex]);
                else s.ModifyReBuild(null);
            }
            foreach (CSegment s in SegmentList)
            {
                for (int i = 0; i < s.MorphemeList.Count; i++)
                    s.MorphemeList[i].Parent = s;
            }
        }

        /// <summary>
        /// 形態素と文節に文字インデックスを与える
        /// </summary>
        private void CalcCharIndex()
        {
            // Each morpheme's Text is searched for in Text starting just after the end of the
            // previous match, which skips any characters between them. Example: for Text "今日は晴れ"
            // and morphemes "今日", "は", "晴れ": IndexOf("今日", 0) gives 0 and nowIndex becomes
            // 0+2-1=1; "は" is found from 2 at 2; "晴れ" is found from 3 at 3. If a morpheme is not
            // found, its Position is -1.
            string _text = Text;
            int nowIndex = -1;
            for (int i = 0; i < MorphemeList.Count; i++)
            {
                nowIndex = _text.IndexOf(MorphemeList[i].Text, nowIndex + 1);
                MorphemeList[i].Position = nowIndex;
                nowIndex += MorphemeList[i].Text.Length - 1;

                // Links neighbours so that the first morpheme has no Prev and the last has no
                // Next.
                if (i != MorphemeList.Count - 1) MorphemeList[i].Next = MorphemeList[i + 1];
                if (i != 0) MorphemeList[i].Prev = MorphemeList[i - 1];
            }
            nowIndex = -1;
            // Segments get the same treatment as morphemes: forward search for positions and
            // neighbour links.
            for (int i = 0; i < SegmentList.Count; i++)
            {
                nowIndex = _text.IndexOf(SegmentList[i].Text, nowIndex + 1);
                SegmentList[i].Position = nowIndex;
                nowIndex += SegmentList[i].Text.Length - 1;

                if (i != SegmentList.Count - 1) SegmentList[i].Next = SegmentList[i + 1];
                if (i != 0) SegmentList[i].Prev = SegmentList[i - 1];
            }
        }

        //並列係り受け関係の抽出
        private void _ParallelDependCheck(CSegment _pitch, CSegment _depend)
        {
            // Follows a chain of PARATAXIS heads starting from _depend. At the first segment that
            // is not PARATAXIS, its head is added to _pitch's parallel list. Example: with A
            // (PARATAXIS)→B→C, the call (A, A) recurses to (A, B), and A gains C, which is the
            // head its coordinate partner B depends on.
            if (_depend.ModifyType == DependencyTYPE.PARATAXIS)
            {
                _ParallelDependCheck(_pitch, _depend.Modify);
            }
            else if (_depend.Modify != null)
                _pitch.ParallelDependList.Add(_depend.Modify);
        }
        /// <summary>
        /// Also walks to the end of the PARATAXIS chain, but there it looks at the segments that
        /// modify that end segment. An earlier, non-PARATAXIS modifier gains _pitch as a parallel
        /// head. A later modifier is added to _pitch's list only when _pitch itself is not
        /// PARATAXIS.
        /// </summary>
        private void _ParallelDependCheck2(CSegment _pitch, CSegment _depend)
        {
            if (_depend.ModifyType == DependencyTYPE.PARATAXIS)
            {
                _ParallelDependCheck2(_pitch, _depend.Modify);
            }
            else
            {
                foreach (CSegment s in _depend.ModifiedList)
                {
                    if (s == _pitch) continue;
                    else if (s.Index < _pitch.Index
                        && s.ModifyType != DependencyTYPE.PARATAXIS)
                        s.ParallelDependList.Add(_pitch);
                    else if (s.Index > _pitch.Index
                        && _pitch.ModifyType != DependencyTYPE.PARATAXIS)
                        _pitch.ParallelDependList.Add(s);
                }
            }
        }
        /// <summary>
        /// Root segments (no head) are skipped. Each PARATAXIS segment runs both helpers with
        /// itself as both the starting point and the segment being walked.
        /// </summary>
        private void ParallelDependCheck()
        {
            //並列構造の係り受けの抽出
            //目印である「〜て、〜」等の「、」によりレベル1レベルコードでの並列を防ぐ

            foreach (CSegment s in SegmentList)
            {
                if (s.Modify == null) continue;
                else if (s.ModifyType == DependencyTYPE.PARATAXIS)
                {
                    _ParallelDependCheck(s, s);
                    _ParallelDependCheck2(s, s);
                }
            }
        }

        /// <summary>
        /// 節解析をする再帰関数
        /// </summary>
        /// <param name="_chains">節構造に当てはめようとしている係り受け連鎖</param>
        /// <param name="_Modify">親節</param>
        private CClause _AnalyzeClause(List<CSegment> _chains, CClause _Modify)
        {
            // The last element of the chain is the modified segment (end). Scanning backward, the
            // first element whose head is end starts a new clause headed by end; that clause holds
            // every chain element except end. Its type is then classified, with later rules
            // overriding earlier ones. Child clauses are built recursively from the chains that
            // modify the clause's last segment. If no element modifies end, the method returns
            // null.
            CSegment end = _chains[_chains.Count - 1];//被係り受け文節のみの文節
            for (int i = _chains.Count - 1; i >= 0; i--)
            {
                CSegment pitch = _chains[i];
                if (pitch.Modify == end)
                {
                    //今回の節を作成。構造は現段階では不明
                    CClause _incluseclause = new CClause(end);

                    //被修飾部分のみの文節を外して新たに節の形での係り受け連鎖のリストを作成

                    for (int n = 0; n < _chains.Count - 1; n++)
                        _incluseclause.SegmentList.Add(_chains[n]);

                    //「動詞,名詞」で「動詞」がなぜ動詞と名詞の間にあると限らないのか。
                    //それは例えば「ちゃんと勉強している彼」のような場合に「し」・「て」・「い」の結びが
                    //後ろに行かないからである。
                    //そこを避けつつ極力「動詞,名詞」のひとかたまりから外さないように枝を伸ばす。
                    bool clausecheck;
                    // Adnominal candidate: the modifier starts with a verb or adjective, the head
                    // starts with a noun, and the clause holds at least two segments, so the chain
                    // had three or more.
                    if ((pitch.WordList[0].Type == CWord.WORDTYPE.VERB
                        || pitch.WordList[0].Type == CWord.WORDTYPE.ADJECTIVE)
                        && pitch.Modify.WordList[0].Type == CWord.WORDTYPE.NOUN
                        && _incluseclause.SegmentList.Count >= 2)
                    {
                        clausecheck = true;
                        // Walks the modifier's words from the last one down to index 1, skipping
                        // symbols. If the first non-symbol word reached is a particle, the clause
                        // is not adnominal. Example: words [VERB, PARTICLE] give false, while
                        // [VERB, SYMBOL] keep true.
                        for (int n = pitch.WordList.Count - 1; n >= 1; n--)
                        {
                            if (pitch.WordList[n].Type == CWord.WORDTYPE.SYMBOL) continue;
                            else if (pitch.WordList[n].Type == CWord.WORDTYPE.PARTICLE)
                            {
                                clausecheck = false;
                                break;
                            }
                            else break;
                        }
                        // A head noun whose first morpheme is dependent (非自立) cancels the
                        // adnominal type, except when that morpheme is "日".
                        if (pitch.Modify.MorphemeFirst.PosString.Contains("非自立"))
                        {
                            if (pitch.Modify.MorphemeFirst.Text != "日")   //ただし「日」は除く
                                clausecheck = false;
                        }
                        if (clausecheck)
                        {
                            _incluseclause.Type = CClause.CLAUSETYPE.ADNOMINAL;
                        }
                    }
                    // This nominal type overrides an adnominal result set just above.
                    if ((pitch.WordList[0].Type == CWord.WORDTYPE.VERB
                        || pitch.WordList[0].Type == CWord.WORDTYPE.ADJECTIVE)
                        && (end.MorphemeFirst.Text == "こと"
                            || (end.MorphemeFirst.Text == "ところ" && end.MorphemeFirst.PosString == "名詞-非自立-副詞可能")))
                    {
                        _incluseclause.Type = CClause.CLAUSETYPE.NOMINAL_NOUN;
                    }
                    if ((pitch.WordList[0].Type == CWord.WORDTYPE.VERB
                        || pitch.WordList[0].Type == CWord.WORDTYPE.ADJECTIVE)
                        && (end.WordList[0].Type == CWord.WORDTYPE.VERB
                            || end.WordList[0].Type == CWord.WORDTYPE.ADJECTIVE))
                    {
                        // Checks the last morpheme of the modifier's first word, not the last
                        // morpheme of the whole segment.
                        CMorpheme _morpheme = pitch.WordList[0].MorphemeList[pitch.WordList[0].MorphemeList.Count - 1];
                        if (_morpheme.PosString == "助詞-接続助詞")
                        {
                            _incluseclause.Type = CClause.CLAUSETYPE.ADVERBIAL;
                        }
                    }
                    // Any clause that matched no rule is marked NORMAL, so no returned clause
                    // stays UNKNOWN.
                    if (_incluseclause.Type == CClause.CLAUSETYPE.UNKNOWN) _incluseclause.Type = CClause.CLAUSETYPE.NORMAL;

                    //この文節にかかる係り受け連鎖をCaluseに追加。
                    //被修飾部分のみの節はそれだけでなるたつ事があるので例外的に除く必要がある。

                    List<List<CSegment>> _childChains = _incluseclause.SegmentList[_incluseclause.SegmentList.Count - 1].ModifyedALLChains;
                    // Children are built in reverse chain order, so ClauseList ends up in the
                    // reverse of the order ModifyedALLChains returns.
                    for (int n = _childChains.Count - 1; n >= 0; n--)
                    {
                        CClause chainClause = _AnalyzeClause(_childChains[n], _incluseclause);
                        _incluseclause.ClauseList.Add(chainClause);
                    }

                    // The Contains check keeps a clause from being registered twice as a child of
                    // the same parent.
                    _incluseclause.Modify = _Modify;
                    if (!_Modify.ModifiedList.Contains(_incluseclause))
                        _Modify.ModifiedList.Add(_incluseclause);
                    return _incluseclause;
                }
            }
            return null;
        }
        /// <summary>
        /// 動詞／名詞／助詞／助動詞などの解析
        /// </summary>
        private void AnalyzeWord_Clause()
        {
            // Words must be assigned first, because _AnalyzeClause reads WordList on both the
            // modifier and the head.
            foreach (CSegment s in SegmentList)
            {
                s.WordList = GetOneWordListFromSegment(s);
            }

            // The root clause has no head segment and holds only the sentence's final segment;
            // every chain into that segment becomes a top-level child clause.
            Clause = new CClause(null);
            Clause.SegmentList.Add(SegmentList[SegmentList.Count - 1]);

            //Sentence全体に含まれるchains
            List<List<CSegment>> chains = SegmentList[SegmentList.Count - 1].ModifyedALLChains;
            // Walked in reverse, matching the child order that _AnalyzeClause produces.
            for (int i = chains.Count - 1; i >= 0; i--)
            {
                CClause clause = _AnalyzeClause(chains[i], Clause);
                Clause.ClauseList.Add(clause);
            }

            // Runs once, after the whole clause hierarchy has been built.
            Clause.ContainCountUpdate();
        }

        /// <summary>
        /// Segment→List(Word)
        /// 形態素の複数の組み合わせからなる品詞
        /// </summary>
        public static List<CWord> GetOneWordListFromSegment(CSegment _segment)
        {
            // Scans the segment's morphemes from right to left. They are collected in _stockWord,
            // inserted at the front so it keeps left-to-right order. Some morphemes flush the
            // stock as one word, become a one-morpheme word on their own, or both. Words are also
            // inserted at the front, so the result is in sentence order. Example: [猫 (名詞-一般), が
            // (助詞-格助詞)]: "が" becomes a standalone PARTICLE, "猫" falls through into the stock, and
            // the final flush makes it a NOUN, giving [NOUN, PARTICLE].
            CWord word = null;
            List<CWord> _returnword = new List<CWord>();
            List<CMorpheme> _stockWord = new List<CMorpheme>();
            for (int i = _segment.MorphemeList.Count - 1; i >= 0; i--)
            {
                CMorpheme m = _segment.MorphemeList[i];

                // Symbols other than alphabet letters, fillers and "その他" flush whatever is pending
                // to their right, then form a word of their own.
                if ((m.Pos == "記号" && m.PosString != "記号-アルファベット")
                    || m.Pos == "フィラー" || m.Pos == "その他")
                {
                    if (_stockWord.Count != 0)
                        _returnword.Insert(0, _WordListCheck(_stockWord, _segment));
                    _stockWord.Clear();

                    _stockWord.Add(m);
                    _returnword.Insert(0, _WordListCheck(_stockWord, _segment));
                    _stockWord.Clear();
                    continue;
                }
                else if (m.Pos == "感動詞")
                {
                    // An interjection stands alone only when nothing is pending. Otherwise it
                    // falls through and joins the pending stock.
                    if (_stockWord.Count == 0)
                    {
                        word = new CWord(CWord.WORDTYPE.INTERJECTION, m);
                        _returnword.Insert(0, word);
                        continue;
                    }
                }
                else if (m.PosString.Contains("動詞-非自立"))
                {
                    // A dependent verb right after a conjunctive particle stays in the stock, so
                    // forms such as verb+て+いる remain one word.
                    if (i - 1 >= 0 && _segment.MorphemeList[i - 1].PosString.Contains("助詞-接続助詞"))
                    {
                        _stockWord.Insert(0, m);
                        continue;
                    }
                }
                else if (m.Pos == "助詞")
                {
                    // A conjunctive particle after an independent verb, and a binding particle
                    // after an auxiliary verb, fall through into the stock. Any other
                    // non-conjunctive particle becomes a standalone word, while remaining
                    // conjunctive particles also join the stock.
                    if (m.PosString.Contains("助詞-接続助詞") && i - 1 >= 0
                        && _segment.MorphemeList[i - 1].PosString.Contains("動詞-自立"))
                    {
                        //これは助詞「て」「で」「たら」等で区切ることなく動詞とひとくくりにする
                    }
                    else if (m.PosString.Contains("助詞-係助詞") && i - 1 >= 0
                        && _segment.MorphemeList[i - 1].PosString.Contains("助動詞"))
                    {
                        //例：「売れない」の「ない」といったような用法の「ない」はこちらの処理。
                    }
                    else if (!m.PosString.Contains("助詞-接続助詞"))
                    {
                        if (_stockWord.Count != 0)
                            _returnword.Insert(0, _WordListCheck(_stockWord, _segment));
                        _stockWord.Clear();

                        _stockWord.Add(m);
                        _returnword.Insert(0, _WordListCheck(_stockWord, _segment));
                        _stockWord.Clear();
                        continue;
                    }
                }
                else if (m.Pos == "名詞")
                {
                    // Dependent general nouns and pronouns always become separate one-morpheme
                    // words.
                    if (m.PosString.Contains("名詞-非自立-一般"))
                    {
                        if (_stockWord.Count != 0)
                            _returnword.Insert(0, _WordListCheck(_stockWord, _segment));
                        _stockWord.Clear();

                        _stockWord.Add(m);
                        _returnword.Insert(0, _WordListCheck(_stockWord, _segment));
                        _stockWord.Clear();
                        continue;
                    }
                    else if (m.PosString.Contains("名詞-代名詞"))
                    {
                        if (_stockWord.Count != 0)
                            _returnword.Insert(0, _WordListCheck(_stockWord, _segment));
                        _stockWord.Clear();

                        _stockWord.Add(m);
                        _returnword.Insert(0, _WordListCheck(_stockWord, _segment));
                        _stockWord.Clear();
                        continue;
                    }
                    else if (i + 1 < _segment.MorphemeList.Count && m.PosString.Contains("助動詞語幹")
                        && _segment.MorphemeList[i + 1].PosString.Contains("助動詞"))
                    {
                        //助動詞語幹こちらの処理には回さない
                    }
                    else if (i + 1 < _segment.MorphemeList.Count && m.PosString.Contains("名詞-ナイ形容詞語幹")
                        && _segment.MorphemeList[i + 1].PosString.Contains("助動詞") &&
                        _segment.MorphemeList[i + 1].InflectedType == "特殊・ナイ")
                    {
                        //形容詞語幹こちらの処理には回さない
                    }
                    else if (m.PosString.Contains("名詞-形容動詞語幹") && i + 1 < _segment.MorphemeList.Count
                        && _segment.MorphemeList[i + 1].PosString.Contains("助動詞"))
                    {
                        //形容動詞語幹こちらの処理には回さない
                    }
                    else if (i + 1 < _segment.MorphemeList.Count && _segment.MorphemeList[i + 1].PosString.Contains("助動詞"))
                    {
                        // A noun followed by an auxiliary verb flushes the pending auxiliary part
                        // as its own word, then starts a new stock by falling through. The stem
                        // cases above instead fall through without flushing, so a stem stays
                        // grouped with its auxiliary.
                        if (_stockWord.Count != 0)
                            _returnword.Insert(0, _WordListCheck(_stockWord, _segment));
                        _stockWord.Clear();
                    }
                }
                else if (m.Pos == "連体詞")
                {
                    // An adnominal flushes what is pending to its right and then starts a new
                    // stock with itself.
                    if (_stockWord.Count != 0)
                        _returnword.Insert(0, _WordListCheck(_stockWord, _segment));
                    _stockWord.Clear();
                }
                else if (m.Pos == "接続詞")
                {
                    // Conjunctions always form a word of their own.
                    if (_stockWord.Count != 0)
                        _returnword.Insert(0, _WordListCheck(_stockWord, _segment));
                    _stockWord.Clear();

                    _stockWord.Add(m);
                    _returnword.Insert(0, _WordListCheck(_stockWord, _segment));
                    _stockWord.Clear();
                    continue;
                }
                _stockWord.Insert(0, m);
            }
            // Flushes the leftmost group, which has no further boundary morpheme to trigger it.
            if (_stockWord.Count != 0)
                _returnword.Insert(0, _WordListCheck(_stockWord, _segment));

            return _returnword;
        }

        /// <summary>
        /// List(CMorpheme)→Word
        /// </summary>
        private static CWord _WordListCheck(List<CMorpheme> _stockWord, CSegment _segment)
        {
            // The type is decided by the first morpheme, scanning left to right, whose part of
            // speech has a rule that returns. Rules that do not return move the scan on to the
            // next morpheme: a prefix with an unmatched tail, or an adverb, conjunction, symbol or
            // adnominal inside a multi-morpheme stock. If nothing matches, or the stock is empty,
            // the result is UNKNOWN.
            for (int s = 0; s < _stockWord.Count; s++)
            {
                if (_stockWord[s].Pos == "動詞")
                {
                    // Example: [動詞, 名詞] becomes a single NOUN, while [動詞, 助動詞] becomes a VERB.
                    if (_stockWord.Count > 1 && _stockWord[_stockWord.Count - 1].Pos == "名詞")
                    {
                        //取得した並びの最終的な品詞が「名詞」で
                        //「動詞」を含む場合これを一つの名詞に括る
                        return new CWord(CWord.WORDTYPE.NOUN, _stockWord);
                    }
                    else
                    {
                        return new CWord(CWord.WORDTYPE.VERB, _stockWord);
                    }
                }
                else if (_stockWord[s].Pos == "助詞")
                {
                    return new CWord(CWord.WORDTYPE.PARTICLE, _stockWord);
                }
                else if (_stockWord[s].Pos == "名詞")
                {
                    // Moves s to the first サ変接続 noun at or after s. This branch always returns, so
                    // the moved s only affects the checks below. Example: [名詞-一般, 名詞-サ変接続, 動詞-自立]
                    // sets s to 1, and the next morpheme is 動詞-自立, so the result is VERB.
                    for (int k = s; k < _stockWord.Count; k++)
                    {
                        if (_stockWord[k].PosString.Contains("サ変接続"))
                        {
                            s = k;
                            break;
                        }
                    }

                    // A lone adverb-capable noun counts as ADVERB only if it is the segment's only
                    // non-symbol morpheme; otherwise it is a NOUN.
                    if (_stockWord.Count == 1 && _stockWord[0].PosString.Contains("副詞"))
                    {
                        int countNonSymbol = 0;
                        foreach(CMorpheme m in _segment.MorphemeList)
                            if (!m.PosString.Contains("記号")) countNonSymbol++;

                        if (countNonSymbol == 1)
                            return new CWord(CWord.WORDTYPE.ADVERB, _stockWord);
                        else
                            return new CWord(CWord.WORDTYPE.NOUN, _stockWord);
                    }
                    else if (_stockWord.Count == 1 && _stockWord[0].PosString.Contains("非自立-一般"))
                    {
                        return new CWord(CWord.WORDTYPE.RELATIVEPRONOUN, _stockWord);
                    }
                    else if (_stockWord.Count == 1 && _stockWord[0].PosString.Contains("非自立-形容動詞語幹"))
                    {
                        return new CWord(CWord.WORDTYPE.RELATIVEPRONOUN, _stockWord);
                    }
                    else if (_stockWord.Count > s + 1 && _stockWord[s].PosString.Contains("サ変接続")
                        && _stockWord[s + 1].PosString.Contains("動詞-自立"))
                    {
                        return new CWord(CWord.WORDTYPE.VERB, _stockWord);
                    }
                    else if (_stockWord.Count > s + 1 && _stockWord[s].PosString.Contains("形容詞語幹")
                        && _stockWord[s + 1].PosString.Contains("助動詞"))
                    {
                        return new CWord(CWord.WORDTYPE.ADJECTIVE, _stockWord);
                    }
                    else if (_stockWord.Count > s + 1 && _stockWord[s].PosString.Contains("形容動詞語幹")
                        && _stockWord[s + 1].PosString.Contains("助動詞"))
                    {
                        return new CWord(CWord.WORDTYPE.ADJECTIVE, _stockWord);
                    }
                    else if (_stockWord.Count > s + 1 && _stockWord[s].PosString.Contains("助動詞")
                        && _stockWord[s + 1].PosString.Contains("助動詞"))
                    {
                        return new CWord(CWord.WORDTYPE.AUXILIARYVERB, _stockWord);
                    }
                    else return new CWord(CWord.WORDTYPE.NOUN, _stockWord);
                }
                else if (_stockWord[s].Pos == "助動詞")
                {
                    return new CWord(CWord.WORDTYPE.AUXILIARYVERB, _stockWord);
                }
                else if (_stockWord[s].Pos == "接頭詞")
                {
                    // A prefix takes its type from the last morpheme of the stock. With any other
                    // tail, or when the prefix stands alone, the scan moves on to the next
                    // morpheme.
                    if (_stockWord.Count > 1)
                    {
                        if (_stockWord[_stockWord.Count - 1].Pos == "名詞")
                            return new CWord(CWord.WORDTYPE.NOUN, _stockWord);
                        else if (_stockWord[_stockWord.Count - 1].Pos == "形容詞")
                            return new CWord(CWord.WORDTYPE.ADJECTIVE, _stockWord);
                        else if (_stockWord[_stockWord.Count - 1].Pos == "動詞")
                            return new CWord(CWord.WORDTYPE.VERB, _stockWord);
                    }
                    //そのほかのパターンも存在していることを確認。
                }
                else if (_stockWord[s].Pos == "副詞")
                {
                    if (_stockWord.Count == 1)
                        return new CWord(CWord.WORDTYPE.ADVERB, _stockWord);
                }
                else if (_stockWord[s].Pos == "接続詞")
                {
                    if (_stockWord.Count == 1)
                        return new CWord(CWord.WORDTYPE.CONJUNCTION, _stockWord);
                }
                else if (_stockWord[s].Pos == "形容詞")
                {
                    return new CWord(CWord.WORDTYPE.ADJECTIVE, _stockWord);
                }
                else if (_stockWord[s].Pos == "未知語")
                {
                    return new CWord(CWord.WORDTYPE.NOUN, _stockWord);
                }
                else if (_stockWord[s].PosString.Contains("記号-アルファベット"))
                {
                    return new CWord(CWord.WORDTYPE.NOUN, _stockWord);
                }
                else if (_stockWord[s].Pos == "記号")
                {
                    if (_stockWord.Count == 1)
                        return new CWord(CWord.WORDTYPE.SYMBOL, _stockWord);
                }
                else if (_stockWord[s].Pos == "連体詞")
                {
                    if (_stockWord.Count == 1)
                        return new CWord(CWord.WORDTYPE.ADNOMINAL, _stockWord);
                }
                else if (_stockWord.Count == 1 &&
                    (_stockWord[s].Pos == "フィラー" || _stockWord[s].Pos == "その他"))
                {
                    return new CWord(CWord.WORDTYPE.OTHER, _stockWord);
                }
            }
            return new CWord(CWord.WORDTYPE.UNKNOWN, _stockWord);
        }


        //解析プログラムの種類判定
        private TOOL GetToolType()
        {
            //cabocha判定
            if (ResultText.StartsWith("* 0"))
                return TOOL.CABOCHA;

            //knp判定
            if (ResultText.StartsWith("# S-ID:1")) return TOOL.KNP;
            // The prefix tests run before the substring and first-line tests, so a CaboCha or KNP
            // header wins over anything later in the text.
            if (ResultText.StartsWith("Setting default")) return TOOL.KNP;

            //YahooMA判定
            if (ResultText.Contains("MAService"))
                return TOOL.YAHOO_MA;
            // Yahoo XML is recognised by a service name appearing anywhere in the text, not by
            // position.
            if (ResultText.Contains("DAService"))
                return TOOL.YAHOO_DA;

            // From here, the format is decided by the first line alone.
            string[] f = ResultText.Replace("\r\n", "\n").Split('\n');

            if (f.Length > 0)
            {
                string l = f[0];

                //knp判定
                if (l == "*") return TOOL.KNP;

                // Counts tabs as a length difference. Example: "B\t名詞,固有名詞,一般" drops one character
                // without tabs, giving 1, which means MeCab; JUMAN lines, as the sample below
                // shows, carry more tabs.
                int tabnumber = l.Length - l.Replace("\t", "").Length;

                //mecab判定
                if (tabnumber == 1) return TOOL.MECAB;

                //jumanとmecabの用語数比較
                //==JUMAN==
                //B	B	びー	名詞 固有名詞 人名 一般 (ラテン文字アルファベット大文字２文字)...
                //
                //明日 明日	めいにち	名詞 副詞可能
                //==MECAB==
                //B	名詞,固有名詞,一般,*,*,*,B,*,*

                return TOOL.JUMAN;
            }
            return TOOL.NONE;
        }

        /// <summary>
        /// 係り受け木の作成
        /// </summary>
        private CTree BuildTree()
        {
            // With no segments there is nothing to root the tree, so null is returned.
            // Morpheme-only tools always reach this case.
            if (SegmentList.Count == 0) return null;

            CNode node = null;
            CNode childNode = null;
            CLink edge = null;
            //ノードの作成
            node = new CNode(SegmentList[SegmentList.Count - 1]);
            // The final segment is the root node. All other segments are added as nodes from the
            // second-to-last down to the first, each labelled with its segment text.
            node.Label = SegmentList[SegmentList.Count - 1].Text;
            CTree tree = new CTree(node);
            for (int i = SegmentList.Count - 2; i >= 0; i--)
            {
                node = new CNode(SegmentList[i]);
                node.Label = SegmentList[i].Text;
                tree.NodeList.Add(node);
            }
            //リンクの作成
            for (int i = SegmentList.Count - 2; i >= 0; i--)
            {
                // Each segment except the last is linked under the node of its head. When FindNode
                // finds no node for the head, the segment gets no link.
                node = tree.FindNode(SegmentList[i].Modify);
                if (node != null)
                {
                    childNode = tree.FindNode(SegmentList[i]);
                    edge = new CLink(node, childNode);
                    tree.LinkList.Add(edge);
                    node.OutLink.Add(edge);
                    childNode.InLink.Add(edge);
                }
            }
            // Parallel dependencies become edges only in BehindLinkList; they are not added to any
            // node's InLink or OutLink. The last segment's parallel list is not scanned.
            for (int i = SegmentList.Count - 2; i >= 0; i--)
            {
                foreach (CSegment s in SegmentList[i].ParallelDependList)
                {
                    node = tree.FindNode(s);
                    if (node != null)
                    {
                        childNode = tree.FindNode(SegmentList[i]);
                        edge = new CLink(node, childNode);
                        tree.BehindLinkList.Add(edge);
                    }
                }
            }
            // Called only after every node, link and behind link has been added.
            tree.RebuildTree();
            return tree;
        }
    }
}
