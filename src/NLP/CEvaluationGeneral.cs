/*
 * Computes size, sentence-length, vocabulary and readability statistics for the CDocument given to
 * the constructor. Every property recomputes its value from the document's text, paragraphs,
 * sentences, morphemes and words on each read, and nothing is cached. The composite figures
 * (averages, Flesch scores, variety rate, Yule's K) are built by reading the basic count
 * properties. The unique-word dictionary feeds both the unique-word count and Yule's K.
 */
using System;
using System.Collections.Generic;

namespace saezuri.NLP {
    //汎用の評価プログラム
    public class CEvaluationGeneral {
        CDocument _Document { get; set; }   //対象のドキュメント

        //文字数(すべて)
        public int TotalCharCount {
            get {
                // Only CRLF pairs are removed, so a lone LF or CR, spaces and tabs all count;
                // "ab\r\ncd" gives 4.
                return _Document.TextRaw.Replace("\r\n", "").Length;
            }
        }

        //文字数（空白・改行などの制御文字を含まない）
        public int TotalCharCountNonSpace {
            get {
                return _Document.TextRaw.Replace("\r\n", "").Replace("　", "").Replace(" ", "").Replace("\t","").Length;
            }
        }

        //段落の数
        public int ParagraphCount {
            get {
                return _Document.ParagraphList.Count;
            }
        }

        //文の数（全段落）
        public int TotalSentenceCount {
            get {
                int cnt = 0;

                // Sums the sentence counts of all paragraphs; a document with no paragraphs gives
                // 0.
                foreach (var par in _Document.ParagraphList) {
                    cnt += par.SentenceList.Count;
                }

                return cnt;
            }
        }

        //漢字含有率
        public int KanjiContentPercentage {
            get {
                // The text passed is stripped exactly as in TotalCharCountNonSpace, so spaces,
                // tabs and CRLF do not enter the rate.
                return CNLP.GetKanjiRate(_Document.TextRaw.Replace("\r\n", "").Replace("　", "").Replace(" ", "").Replace("\t", ""));
            }
        }

        //一段落に含まれる文の数の平均
        public double AverageOfSentenceInParagraph {
            get {
                if (ParagraphCount == 0) return 0;
                // The int cast truncates instead of rounding to one decimal: 7 sentences over 3
                // paragraphs is 2.333, then 23.33, then 23, giving 2.3; 2 over 3 gives 0.6, not
                // 0.7.
                return ((int)((double)TotalSentenceCount / ParagraphCount * 10.0)) / 10.0;
            }
        }

        //一文の平均文字数
        public double AverageSentenceLength {
            get {
                if (TotalSentenceCount == 0) return 0;
                // Same truncation to one decimal: 95 non-space characters over 4 sentences is
                // 23.75, then 237, giving 23.7.
                return ((int)((double)TotalCharCountNonSpace / TotalSentenceCount * 10.0)) / 10.0;
            }
        }

        //文字数の中央値
        public double MedianSentenceLength {
            get {
                var list = _Document.GetALLSentenceTextList();
                
                // Orders by raw length and breaks ties by length after removing the listed
                // punctuation marks; the tie-break only reorders equal-length strings, so the
                // median below, taken from raw Length, does not depend on it.
                Comparison<string> r = new Comparison<string>(
                    (_a, _b) =>
                    {
                        if (_a.Length == _b.Length) return _a.Replace("，", "").Replace("．", "").Replace("、", "").Replace("。", "").Replace("！", "").Replace("？", "").Length
                                                            - _b.Replace("，", "").Replace("．", "").Replace("、", "").Replace("。", "").Replace("！", "").Replace("？", "").Length; //文字数が同じ時は，句読点を抜いて比較       
                        return _a.Length - _b.Length;
                    }
                );
                list.Sort(r);

                if (list.Count == 0) {
                    return 0;
                }else if (list.Count % 2 == 0) {
                    // With an even count the two middle lengths are averaged: lengths 3, 5, 8, 10
                    // give (5 + 8) / 2 = 6.5; with an odd count 3, 5, 8 gives the middle value 5.
                    return (list[list.Count / 2 - 1].Length + list[list.Count / 2].Length) / 2.0;
                }else{
                    return list[list.Count / 2].Length;
                }
            }
        }

        //一番長い文章の文字数
        public int MaxSentenceLength {
            get {
                var list = _Document.GetALLSentenceTextList();
                // Starts at 0, so a document without sentences gives 0.
                int maxcnt = 0;
                foreach (var _s in list) {
                    maxcnt = Math.Max(maxcnt, _s.Length);
                }
                return maxcnt;
            }
        }

        //一番短い文章
        public int MinSentenceLength {
            get {
                var list = _Document.GetALLSentenceTextList();
                int mincnt = int.MaxValue;
                foreach (var _s in list) {
                    mincnt = Math.Min(mincnt, _s.Length);
                }
                // No sentences leave the int.MaxValue start value in place, and it is reported as
                // 0 instead.
                if (mincnt == int.MaxValue) mincnt = 0;
                return mincnt;
            }
        }

        //形態素の数（全段落）＝　Morpheme Count
        public int TotalMorphemeCount {
            get {
                var slist = _Document.GetALLSentenceList();  //文章リストの取得

                int cnt = 0;
                foreach (var sen in slist) {              //文章ごと
                    // Morphemes are counted unfiltered, including any belonging to symbol words
                    // that WordList drops.
                    cnt += sen.MorphemeList.Count;         //形態素数を足し合わせて行く
                }

                return cnt;
            }
        }

        //全文章の形態素リスト＝　Morpheme List
        public List<CMorpheme> MorphemeList {
            get {
                var slist = _Document.GetALLSentenceList();  //文章リストの取得

                // A new list is built on each read, so adding to or removing from it leaves the
                // sentences' own lists unchanged.
                List<CMorpheme> list = new List<CMorpheme>();
                foreach (var sen in slist) {
                    list.AddRange(sen.MorphemeList);         //形態素リストを拡張していく
                }

                return list;                
            }
        }

        //語の数(記号を除く)　= Word Count
        public int TotalWordCount {
            get {
                // Builds the whole WordList on each read just to count it.
                return WordList.Count;
            }
        }

        //語リスト(記号を除く) = Word List
        public List<CWord> WordList {
            get {
                var slist = _Document.GetALLSentenceList();
                List<CWord> wlist = new List<CWord>();

                foreach (var sen in slist) {
                    foreach (var word in sen.WordList) {
                        // Only SYMBOL words are skipped; every other type is kept, duplicates
                        // included.
                        if (word.Type == CWord.WORDTYPE.SYMBOL) continue;
                        wlist.Add(word);
                    }
                }

                return wlist;
            }
        }

        /// <summary>
        /// Unlike WordList, nothing is excluded by default: a word is kept only if its Type is in
        /// searchType, in document order and with duplicates, and an empty searchType yields an
        /// empty list.
        /// </summary>
        public List<CWord> GetTermList(List<CWord.WORDTYPE> searchType)
        {
            var slist = _Document.GetALLSentenceList();
            List<CWord> wlist = new List<CWord>();

            foreach (var sen in slist)
            {
                foreach (var word in sen.WordList)
                {
                    if (searchType.Contains(word.Type))
                    {
                        wlist.Add(word);
                    }
                }
            }

            return wlist;
        }

        /// <summary>
        /// Wraps the single type in a one-element list and delegates to the list overload.
        /// </summary>
        public List<CWord> GetTermList(CWord.WORDTYPE searchType)
        {
            return GetTermList(new List<CWord.WORDTYPE>()
            {
                searchType
            });
        }

        //ユニークな語の数　＝　Unique Word Count
        public int TotalUniqueWordCount {
            get {
                return UniqueWordList.Count;
            }
        }

        //ユニークな語のディクショナリ
        public Dictionary<CWord, int> UniqueWordList {
            get {
                var wlist = WordList;

                // Each key is the first word of its group and each value is how many words merged
                // into it.
                Dictionary<CWord, int> wdic = new Dictionary<CWord, int>();
                bool bhit = false;
                foreach (var word in wlist) {
                    bhit = false;
                    foreach (var _w in wdic.Keys) {
                        // Two words merge when their Type matches and either Text or TextBasis
                        // matches; two inflected forms with the same TextBasis and Type become one
                        // key with count 2. The scan stops at the first matching key.
                        if ((word.Text == _w.Text || word.TextBasis == _w.TextBasis) && word.Type == _w.Type) {
                            wdic[_w]++;
                            bhit = true;
                            break;
                        }
                    }
                    if(!bhit){
                        wdic.Add(word, 1);
                    }
                }

                return wdic;
            }
        }

        //R.Flesh 文の易読性
        public double FleschReadingEase {
            get {
                // Words per sentence and morphemes per word stand in for sentence length and
                // syllables per word. Both become 0 when their divisor is 0, so an empty document
                // scores 206.835. With 20 words, 2 sentences and 30 morphemes: ASL 10, ASW 1.5,
                // score 206.835 - 10.15 - 126.9 = 69.785.
                double ASL = (TotalSentenceCount != 0) ? (double)TotalWordCount / TotalSentenceCount : 0; //Average Sentence Length
                double ASW = (TotalWordCount != 0) ? (double)TotalMorphemeCount / TotalWordCount : 0;      //Average Syllables Per Word
                return 206.835 - (1.015) * ASL - 84.6 * ASW;
            }
        }

        //R.Flesh-Kincaid Grande Level
        public double FleschKincaidGradeLevel {
            get {
                double ASL = (TotalSentenceCount != 0) ? (double)TotalWordCount / TotalSentenceCount : 0; //Average Sentence Length
                double ASW = (TotalWordCount != 0) ? (double)TotalMorphemeCount / TotalWordCount : 0;      //Average Syllables Per Word
                // Same inputs as FleschReadingEase; an empty document gives -15.59, and the
                // 20-word example gives 3.9 + 17.7 - 15.59 = 6.01.
                return (0.39) * ASL + 11.8 * ASW - 15.59;
            }
        }

        //語彙のバリエーションの割合
        public double VarietyRateVocabulary {
            get {
                // Unique words over all words: 8 unique among 10 gives 0.8; 0 with no words.
                return (TotalWordCount != 0) ? (double)TotalUniqueWordCount / TotalWordCount : 0;
            }
        }

        //Yule's K
        //http://en.wikipedia.org/wiki/Yule%27s_K
        public double YuleK {
            get {
                // Collects the distinct frequencies r from the unique-word counts, sorted
                // ascending. Each read of UniqueWordList rebuilds the dictionary.
                List<int> repeatlist = new List<int>();
                foreach (int r in UniqueWordList.Values) {
                    if (!repeatlist.Contains(r)) repeatlist.Add(r);
                }
                repeatlist.Sort();

                int sigma = 0;
                foreach (int r in repeatlist) {
                    int vr = 0;
                    foreach (int _r in UniqueWordList.Values) if (r == _r) vr++;
                    // sigma is the sum of r² times V_r, where V_r is the number of unique words
                    // seen exactly r times. For the words a, a, b: frequencies 2 and 1 give sigma
                    // = 4·1 + 1·1 = 5.
                    sigma += r * r * vr;
                }

                // K = 10^4 · (sigma - N) / N²; for the a, a, b example N = 3, so K = 10000 · 2 / 9
                // ≈ 2222.2. With no words the fixed value 9990 is returned.
                return (TotalWordCount != 0) ? Math.Pow(10, 4) * (sigma - TotalWordCount) / Math.Pow(TotalWordCount, 2) : 9990;
            }
        }

        /// <summary>
        /// Only the reference is stored; every property reads the document again when accessed.
        /// </summary>
        public CEvaluationGeneral(CDocument _doc) {
            _Document = _doc;
        }
    }
}
