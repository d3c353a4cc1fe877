/*
 * Holds one chunk of a dependency parse: its morphemes and its links to the segment it depends on
 * (its head) and to the segments that depend on it. The public constructor reads the chunk index,
 * head index and link type from one line of KNP, CaboCha or Yahoo dependency output, and the tool
 * value chooses the parser. ModifyReBuild is then called to attach the head object and add this
 * segment to the head's dependent lists. The text, reading, pronunciation and part-of-speech
 * properties join the per-morpheme values on each read. ModifyedChain and ModifyedALLChains walk
 * ModifiedList recursively to collect the segments that hang below this one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace saezuri.NLP
{
    /// <summary>
    /// 区節に似たデータ構造のクラス
    /// </summary>
    [Serializable]
    public class CSegment
    {
        /// <summary>
        /// このデータのIndex
        /// </summary>
        public int Index { get; private set; }

        /// <summary>
        /// 係り受けの情報
        /// </summary>
        public string Information { get; set; }

        /// <summary>
        /// 係る先
        /// </summary>
        public CSegment Modify { get; set; }

        /// <summary>
        /// 係る先のIndex
        /// </summary>
        public int ModifyIndex { get; set; }

        /// <summary>
        /// 係っている先のリスト
        /// </summary>
        public List<CSegment> ModifiedList { get; set; }

        /// <summary>
        /// 係っている先のIndexのリスト
        /// </summary>
        public List<int> ModifiedIndexList { get; set; }

        /// <summary>
        /// 係り先までの距離（係り受けとなっている区節の個数）
        /// </summary>
        public int ModifyLength { get; set; }

        /// <summary>
        /// 係り先との係り受けタイプ
        /// </summary>
        public DependencyTYPE ModifyType { get; set; }

        public List<CSegment> ParallelDependList { get; set; }

        /// <summary>
        /// 形態素のリスト
        /// </summary>
        public List<CMorpheme> MorphemeList { get; set; }

        /// <summary>
        /// Returns null for a segment with no morphemes instead of throwing; MorphemeLast follows
        /// the same rule.
        /// </summary>
        public CMorpheme MorphemeFirst { get { return MorphemeList.Count == 0 ? null : MorphemeList[0]; } }

        public CMorpheme MorphemeLast { get { return MorphemeList.Count == 0 ? null : MorphemeList[MorphemeList.Count - 1]; } }

        /// <summary>
        /// 形態素解析で取得した情報
        /// </summary>
        public List<CWord> WordList { get; set; }

        /// <summary>
        /// この区節の文字情報
        /// </summary>
        public string Text
        {
            // Joins the morpheme texts in list order with no separator; a segment with no
            // morphemes gives the empty string.
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (CMorpheme m in MorphemeList)
                {
                    sb.Append(m.Text);
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// この区節の読み情報
        /// </summary>
        public string Read
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (CMorpheme m in MorphemeList)
                {
                    sb.Append(m.Read);
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// この区節の発音情報
        /// </summary>
        public string Pronunciation
        {
            // Falls back to the reading for each morpheme whose pronunciation is null or empty.
            // For example, pronunciation "A" and "" with readings "x" and "b" give "Ab".
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (CMorpheme m in MorphemeList)
                {
                    if (!string.IsNullOrEmpty(m.Pronunciation))
                        sb.Append(m.Pronunciation);
                    else
                        sb.Append(m.Read);
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// この区節の品詞情報
        /// </summary>
        public string PosString
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (CMorpheme m in MorphemeList)
                {
                    // Each part is followed by a comma, and trailing commas are trimmed at the
                    // end; for example, "N" and "P" give "N,P". TrimEnd strips every trailing
                    // comma, including any at the end of the last morpheme's own string.
                    sb.Append(string.Format("{0},", m.PosString));
                }
                return sb.ToString().TrimEnd(',');
            }
        }

        /// <summary>
        /// タグ
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// 次の区節
        /// </summary>
        public CSegment Next { get; set; }

        /// <summary>
        /// １つ前の区節
        /// </summary>
        public CSegment Prev { get;set;  }
                
        /// <summary>
        /// 位置 0:文頭、1:文末、2：中間、3：文頭・文末
        /// </summary>
        public int Position { get; set; }
        
        /// <summary>
        /// どの区節に係る可能性があるか
        /// </summary>
        public List<int> CandidateModifyNum { get; private set; }

        /// <summary>
        /// この区節のへと係っている区節のリストを取得
        /// </summary>
        public List<CSegment> ModifyedChain
        {
            // Returns this segment plus every segment that reaches it through ModifiedList,
            // directly or through other segments, sorted by Index. ModifiedList links must not
            // form a cycle, because the recursion visits each child again even when that child is
            // already in the list.
            get
            {
                List<CSegment> list = new List<CSegment>();

                _ModifyedChain(this, list);

                list.Sort(delegate (CSegment a, CSegment b) { return a.Index - b.Index; });

                return list;
            }
        }

        private void _ModifyedChain(CSegment _s, List<CSegment> ret)
        {
            // The Contains check compares references and keeps a segment reached by two routes
            // from being listed twice; it makes the walk quadratic in the number of segments.
            if(!ret.Contains(_s)) ret.Add(_s);
            foreach (CSegment s in _s.ModifiedList)
            {
                _ModifyedChain(s, ret);
            }
        }

        /// <summary>
        /// この区節へと係っているすべてのパスのリストを取得
        /// </summary>
        public List<List<CSegment>> ModifyedALLChains
        {
            // Builds one list for each direct dependent: this segment plus that dependent's
            // subtree, sorted by Index, in ModifiedList order. For example, if segment 3 has
            // dependents 1 and 2, and segment 0 depends on 1, the result is [[0,1,3],[2,3]]. A
            // segment with no dependents gives an empty outer list.
            get
            {
                List<List<CSegment>> ret_list = new List<List<CSegment>>();

                foreach (CSegment s in this.ModifiedList)
                {
                    List<CSegment> list = new List<CSegment>();


                    list.Add(this); //先にthisを入れておいて最後にソートするため

                    _ModifyedChain(s,list);

                    list.Sort(delegate (CSegment a, CSegment b) { return a.Index - b.Index; });

                    ret_list.Add(list);
                }

                return ret_list;
            }

        }   
        
        /// <summary>
        /// Every public construction runs this through : this(), so the lists are never null. A
        /// ModifyIndex of -1 stands until a parser sets another value.
        /// </summary>
        private CSegment()
        {
            this.ModifyIndex = -1;
            this.ModifiedList = new List<CSegment>();
            this.ModifiedIndexList = new List<int>();
            this.MorphemeList = new List<CMorpheme>();
            this.ParallelDependList = new List<CSegment>();
            this.CandidateModifyNum = new List<int>();
        }

        /// <summary>
        /// 区節
        /// </summary>
        /// <param name="_information"></param>
        /// <param name="_index"></param>
        /// <param name="_tool"></param>
        public CSegment(string _information, int _index, TOOL _tool) : this()
        {
            // Exactly one parser runs. Any other TOOL value leaves Index 0, ModifyIndex -1 and
            // Information null.
            if (_tool == TOOL.KNP) Initialize_ForKNP(_information, _index);
            if (_tool == TOOL.CABOCHA) Initialize_ForCabocha(_information, _index);
            if (_tool == TOOL.YAHOO_DA) Initialize_ForYahooDA(_information, _index);
        }

        private void Initialize_ForKNP(string _information, int _index)
        {
            this.Information = _information;
            string[] sa_information = _information.Split(' ');
            try
            {
                this.Index = _index;
                // Field 1 of the space-separated KNP line holds the head index with a type letter;
                // for example, "2D" gives 2. Trailing D, O, A and P letters are stripped before
                // parsing. The index comes from the caller, not from the line.
                this.ModifyIndex = int.Parse(sa_information[1].TrimEnd('D', 'O', 'A', 'P'));
                // The last character picks the link type; for example, "2D" gives DEPENDENCY, "2P"
                // gives PARATAXIS, and any other letter gives OTHER.
                char lastchar = sa_information[1][sa_information[1].Length - 1];
                if (lastchar == 'D')
                    this.ModifyType = DependencyTYPE.DEPENDENCY;
                else if (lastchar == 'A')
                    this.ModifyType = DependencyTYPE.APPOSITION;
                else if (lastchar == 'P')
                    this.ModifyType = DependencyTYPE.PARATAXIS;
                else
                    this.ModifyType = DependencyTYPE.OTHER;
            }
            catch
            {
                // A line too short or with an unparsable number returns early, so ModifyLength
                // stays 0 and only the fields set before the failure keep their values.
                return;
            }
            // Distance from this segment to its head, counted in segments. For example, index 0
            // with head 2 gives 2; a root line with head -1 at index 4 gives -5.
            this.ModifyLength = this.ModifyIndex - this.Index;
        }

        private void Initialize_ForCabocha(string _information, int _index)
        {
            this.Information = _information;
            string[] sa_information = _information.Split(' ');
            try
            {
                // In CaboCha lines, field 1 is the chunk's own index and field 2 is the head with
                // its type letter; for example, "* 0 2D ..." gives Index 0, head 2, DEPENDENCY.
                // The _index argument is ignored, and ModifyLength is left for ModifyReBuild to
                // set.
                this.Index = int.Parse(sa_information[1]);
                this.ModifyIndex = int.Parse(sa_information[2].TrimEnd('D', 'O', 'A', 'P'));
                char lastchar = sa_information[2][sa_information[2].Length - 1];
                if (lastchar == 'D')
                    this.ModifyType = DependencyTYPE.DEPENDENCY;
                else if (lastchar == 'A')
                    this.ModifyType = DependencyTYPE.APPOSITION;
                else if (lastchar == 'P')
                    this.ModifyType = DependencyTYPE.PARATAXIS;
                else
                    this.ModifyType = DependencyTYPE.OTHER;
            }
            catch
            {
                return;
            }
        }
        private void Initialize_ForYahooDA(string _information, int _index)
        {
            this.Information = _information;
            try
            {
                this.Index = _index;
                // The whole string must be the head index, and the link type is always DEPENDENCY.
                this.ModifyIndex = int.Parse(_information);
                this.ModifyType = DependencyTYPE.DEPENDENCY;//YahooDAの場合おそらく全部DEPENDENCY??
            }
            catch
            {
                return;
            }
        }

        /// <summary>
        /// 係り先を設定し直す
        /// </summary>
        /// <param name="_modify"></param>
        internal void ModifyReBuild(CSegment _modify)
        {
            // Each call appends this segment to the head's dependent lists and never removes it
            // from a previous head's lists. Calling it twice with the same head lists the segment
            // twice, and a null head clears Modify but leaves ModifyLength unchanged.
            this.Modify = _modify;
            if (_modify != null)
            {
                // Recomputed from the two segments' Index values; this is the only place a CaboCha
                // or Yahoo segment gets its ModifyLength.
                this.ModifyLength = _modify.Index - this.Index;
                _modify.ModifiedList.Add(this);
                _modify.ModifiedIndexList.Add(this.Index);
            }


        }

    }


}
