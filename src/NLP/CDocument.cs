/*
 * Turns raw short-essay text into a tree of paragraphs and sentences, and holds check results at
 * document, paragraph and sentence level. DivideShortEssay asks GetParagraphIndex for paragraph
 * start offsets, cuts the text there, and then cuts each paragraph at sentence-ending characters
 * that lie outside brackets. ConvertShortEssay wraps the resulting pieces in CParagraph and
 * CSentence objects. The static separator and bracket lists are shared by every document, so
 * changing them alters all later splitting. Disabled checks can be collected before saving and
 * re-applied after checks run again, and Save and Load round-trip the document as XML.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Windows.Forms;

using saezuri.plugin;

namespace saezuri.NLP
{
    /// <summary>
    /// 文書（通常は短編文章）クラス．１つの文書で１つのインスタンスを持つ。
    /// 
    /// 文書は，複数のパラグラフを持つ。
    /// パラグラフは複数の文を持つ。
    /// 文は複数の自然文解析結果を持つ。
    /// </summary>
    [Serializable]
    public class CDocument
    {
        /// <summary>
        /// 文書の文区切りに含める文字
        /// </summary>
        private static List<char> periodChar;
        /// <summary>
        /// Runs once before the type is first used. It fills the separator lists with their
        /// defaults and sets the two bracket groups, which DivideShortEssay reads by character
        /// position.
        /// </summary>
        static CDocument()
        {
            ResetPeriodChar();
            ResetParagraphChar();
            // Each string needs at least four characters: full-width opener, full-width closer,
            // half-width opener, half-width closer. Both openers raise one shared counter and both
            // closers lower it, so 「 is balanced by ｣ as well as by 」.
            BracketsChars1 = new List<string>() { @"（）()", @"｛｝{}", @"「」｢｣" };
            // Each string needs at least two characters, opener then closer. Each one gets its own
            // counter, placed after the BracketsChars1 counters.
            BracketsChars2 = new List<string>() { @"『』", @"【】" };
        }

        /// <summary>
        /// 文書の文区切りに含める文字
        /// </summary>
        public static List<char> PeriodChar { get { return periodChar; } set { periodChar = value; } }
        /// <summary>
        /// リセット
        /// </summary>
        public static void ResetPeriodChar()
        { PeriodChar = new List<char>() { '。', '．', '？', '！' }; }

        /// <summary>
        /// 文書の段落区切りに含める文字列
        /// </summary>
        private static List<string> paragraphChar;
        /// <summary>
        /// 文書の段落区切りに含める文字列
        /// </summary>
        public static List<string> ParagraphChar { get { return paragraphChar; } set { paragraphChar = value; } }
        /// <summary>
        /// リセット
        /// </summary>
        public static void ResetParagraphChar()
        { ParagraphChar = new List<string>() { "\r\n　", "\r\n\r\n", "\r\n\t", "\r\n  " }; }

        private static List<string> bracketsChars1;
        /// <summary>
        /// カッコの割当種別１
        /// </summary>
        public static List<string> BracketsChars1 { get { return bracketsChars1; } set { bracketsChars1 = value; } }

        private static List<string> bracketsChars2;
        /// <summary>
        /// カッコの割当種別２
        /// </summary>
        public static List<string> BracketsChars2 { get { return bracketsChars2; } set { bracketsChars2 = value; } }

        /// <summary>
        /// Only Save's caller and FileName read this path. The parameterless Save builds its own
        /// file name and does not use it.
        /// </summary>
        private string fileNamePath;
        /// <summary>
        /// 文書のパス（セーブ，ロード用のパス）
        /// </summary>
        public string FileNamePath { get { return fileNamePath; } set { fileNamePath = value; } }
        /// <summary>
        /// ファイル名（拡張子つき，パス除去版）
        /// </summary>
        public string FileName { get 
        { 
            // Returns an empty string rather than the bare name whenever no file exists at
            // FileNamePath, including when the path is null.
            if(!File.Exists(FileNamePath))
                return "";
            return Path.GetFileName(FileNamePath);
        } }

        private string id;
        /// <summary>
        /// 文書ID
        /// </summary>
        public string ID { get { return id; } set { id = value; } }
        private string date;
        /// <summary>
        /// 文書を作成された日付
        /// </summary>
        public string Date { get { return date; } set { date = value; } }

        private string title;
        /// <summary>
        /// タイトル
        /// </summary>
        public string Title { get { return title; } set { title = value; } }

        private object tag;
        /// <summary>
        /// Untyped slot for callers; nothing in this class reads or writes it.
        /// </summary>
        public object Tag { get { return tag; } set { tag = value; } }
        
        /// <summary>
        /// Paragraphs in text order; ConvertShortEssay clears and refills this list.
        /// </summary>
        private List<CParagraph> paragraphList;
        /// <summary>
        /// 段落のリスト
        /// </summary>
        public List<CParagraph> ParagraphList { get { return paragraphList; } private set { paragraphList = value; } }
        /// <summary>
        /// 文書のレベルのチェック
        /// </summary>
        private List<CCheck> checkList;
        /// <summary>
        /// 文書のレベルのチェック
        /// </summary>
        public List<CCheck> CheckList { get { return checkList; } private set { checkList = value; } }
        /// <summary>
        /// 無視した要素を復元するために保存．（インスタンスはセーブしないように）．セーブ時に統合するが，ロードすると初期化される
        /// </summary>
        private List<CCheck> exceptedCheckList;
        /// <summary>
        /// 無視した要素を復元するために保存．（インスタンスはセーブしないように）．セーブ時に統合するが，ロードすると初期化される
        /// </summary>
        private List<CCheck> ExceptedCheckList { get { return exceptedCheckList; } set { exceptedCheckList = value; } }
        
        /// <summary>
        /// Marked XmlIgnore on its property, so it is not saved. The constructor creates it with a
        /// back-reference to this document.
        /// </summary>
        private CEvaluationGeneral attribute;
        [XmlIgnore]
        public CEvaluationGeneral Attribute
        {
            get { return attribute; }
            private set { attribute = value; }
        }
        /// <summary>
        /// Creates every list empty, so the members below can loop over them without null checks on
        /// a new document.
        /// </summary>
        public CDocument()
        {
            ParagraphList = new List<CParagraph>();
            Attribute = new CEvaluationGeneral(this);
            CheckList = new List<CCheck>();
            ExceptedCheckList = new List<CCheck>();
        }

        /// <summary>
        /// テキストがすべて含まれる
        /// </summary>
        [XmlIgnore]
        public string TextRaw
        {
            get
            {
                // Appends "\r\n" after every paragraph, including the last. Paragraphs "A" and "B"
                // give "A\r\nB\r\n", and an empty document gives "".
                StringBuilder sb = new StringBuilder();
                foreach (CParagraph paragraph in ParagraphList)
                    sb.Append(paragraph.TextRaw).Append("\r\n");
                return sb.ToString();
            }
        }
        /// <summary>
        /// テキストがすべて含まれる
        /// </summary>
        [XmlIgnore]
        public string Text
        {
            get
            {
                // Same layout as TextRaw, but built from each paragraph's cleaned sentence text.
                StringBuilder sb = new StringBuilder();
                foreach (CParagraph paragraph in ParagraphList)
                    sb.Append(paragraph.Text).Append("\r\n");
                return sb.ToString();
            }
        }
        /// <summary>
        /// 文書に含まれる文の平文部分をすべて取得したもの。リポジトリとの照合用
        /// </summary>
        /// <returns></returns>
        public List<string> GetALLSentenceTextList()
        {
            // Collects sentence texts paragraph by paragraph, in list order; duplicate texts are
            // kept.
            List<string> result = new List<string>();
            foreach (CParagraph paragraph in ParagraphList)
            {
                foreach (CSentence sentence in paragraph.SentenceList)
                    result.Add(sentence.Text);
            }
            return result;
        }
        /// <summary>
        /// 文書に含まれるすべての文のインスタンスを取得する
        /// </summary>
        /// <returns></returns>
        public List<CSentence> GetALLSentenceList()
        {
            // The list is new, but it holds the same CSentence objects as the paragraphs, so
            // changes made through it show in the document.
            List<CSentence> result = new List<CSentence>();
            foreach (CParagraph paragraph in ParagraphList)
                result.AddRange(paragraph.SentenceList);
            return result;
        }

        /// <summary>
        /// paragraphCharの文字を検索し分割する
        /// 返却値：index listの確保
        /// </summary>
        /// <param name="_text"></param>
        public static List<int> GetParagraphIndex(string _text)
        {
            List<int> result = new List<int>();
            string[] spliter = _text.Split(ParagraphChar.ToArray(), StringSplitOptions.RemoveEmptyEntries);
            int nextSearchIndex = 0;
            foreach (string sp in spliter)
            {
                // A lone line break can remain as a piece, for example when three line breaks in a
                // row are split by "\r\n\r\n". It is not a paragraph.
                if (sp == "\r\n")
                    continue;
                // Searching from the end of the previous match keeps a repeated piece from
                // matching an earlier copy of the same text.
                int index = _text.IndexOf(sp, nextSearchIndex);
                if (index == -1)
                {
                    // If a piece cannot be found, the whole list is emptied. DivideShortEssay then
                    // returns no paragraphs at all.
                    result.Clear();
                    break;
                }
                // Moves the start back to just after the preceding line break. The indentation
                // that made up part of the separator (the full-width space before "C。" above) then
                // stays with its paragraph.
                int changeIndex = _text.LastIndexOf("\r\n",index);
                if (changeIndex != -1)
                {
                    if(changeIndex + 2 != index)
                        index = changeIndex + 2;
                }
                result.Add(index);
                nextSearchIndex = index + sp.Length;
            }
            return result;
        }

        /// <summary>
        /// 文章を段落と文に分割し，文書へと変形する
        /// </summary>
        /// <param name="_text"></param>
        public void ConvertShortEssay(string _text)
        {
            // Shortcut for ConvertShortEssay(DivideShortEssay(_text)).
            ConvertShortEssay(DivideShortEssay(_text));
        }
        /// <summary>
        /// DivideShortEssayで分割したものを使い，文書へと変形する
        /// </summary>
        /// <param name="_paragraphs"></param>
        public void ConvertShortEssay(List<List<string>> _paragraphs)
        {
            // Old paragraphs are dropped together with their paragraph-level and sentence-level
            // checks. The document-level CheckList is left as it was.
            ParagraphList.Clear();
            CParagraph paragraph = null;
            CSentence sentence = null;
            foreach (List<string> sentences in _paragraphs)
            {
                paragraph = new CParagraph();
                foreach (string text in sentences)
                {
                    string temp = text.Replace("\r\n", "").Trim(new char[]{' ','　','\t'});
                    sentence = new CSentence(temp);
                    sentence.TextRaw = text;
                    paragraph.SentenceList.Add(sentence);
                }
                ParagraphList.Add(paragraph);
            }
            GC.Collect();
        }
        /// <summary>
        /// 短編文章を，段落に分割し
        /// いわゆる文を抽出，文区切り文字で分割したリストを2重で作る。
        /// </summary>
        /// <param name="_text"></param>
        public static List<List<string>> DivideShortEssay(string _text)
        {
            List<List<string>> result = new List<List<string>>();
            List<int> ParagraphIndex = GetParagraphIndex(_text);
            List<string> paragraphProvisional = new List<string>();
            for (int i = 0; i < ParagraphIndex.Count - 1; i++)
            {
                paragraphProvisional.Add(_text.Substring(ParagraphIndex[i], ParagraphIndex[i + 1] - ParagraphIndex[i]));
            }
            if (ParagraphIndex.Count != 0)
                paragraphProvisional.Add(_text.Substring(ParagraphIndex[ParagraphIndex.Count - 1]));

            foreach (string text in paragraphProvisional)
            {
                // A paragraph that is only whitespace produces no sentence list.
                if (text.Trim() == "")
                    continue;

                List<string> sentences = new List<string>();
                string str = text;
                int BracketsChars1Size = BracketsChars1.Count;
                // Each pass takes one sentence off the front of str.
                while (str.Length != 0)
                {
                    bool flag = false;
                    // The counters are rebuilt on each pass, so bracket balance is measured from
                    // the start of the text that remains.
                    int[] count = new int[BracketsChars1.Count + BracketsChars2.Count];
                    for (int i = 0; i < str.Length; i++)
                    {
                        for (int j = 0; j < BracketsChars1.Count; j++)
                        {
                            if (str[i] == BracketsChars1[j][0]) count[j] += 1;
                            if (str[i] == BracketsChars1[j][1]) count[j] -= 1;
                            if (str[i] == BracketsChars1[j][2]) count[j] += 1;
                            if (str[i] == BracketsChars1[j][3]) count[j] -= 1;
                            // A stray closer is clamped to zero and not carried as a negative.
                            // "）終わり。" therefore still splits at 。.
                            if (count[j] < 0) count[j] = 0;
                        }
                        for (int j = 0; j < BracketsChars2.Count; j++)
                        {
                            if (str[i] == BracketsChars2[j][0]) count[BracketsChars1Size + j]++;
                            if (str[i] == BracketsChars2[j][1]) count[BracketsChars1Size + j]--;
                            if (count[BracketsChars1Size + j] < 0) count[BracketsChars1Size + j] = 0;
                        }
                        bool isSum0 = true;
                        foreach (int c in count)
                            if (c != 0)
                            {
                                isSum0 = false;
                                break;
                            }
                        // Splits only when every bracket counter is zero. "彼は「はい。」と言った。" stays one
                        // sentence, because the first 。 falls inside 「」 while the counter is 1.
                        if (isSum0 && PeriodChar.Contains(str[i]))
                        {
                            // The sentence keeps its terminator, and str is shortened so the next
                            // pass starts after it.
                            sentences.Add(str.Substring(0, i + 1));
                            str = str.Remove(0, i + 1);
                            flag = true;
                            break;
                        }
                    }
                    //何も文字が残らない場合．既に改行文字を最後に追加している
                    //＞行前後の空白文字を削除しても
                    if (str.Replace("\r\n", "").Replace(" ", "").Replace("　", "").Replace("\t", "").Length == 0)
                    {
                        // A remainder made only of line breaks, spaces, full-width spaces or tabs
                        // is dropped. The paragraph "A。\r\n\r\n" therefore yields just "A。".
                        break;
                    }
                    //文区切り文字で分割できない場合
                    if (!flag)
                    {
                        //文字列の最初と最後の文字がカッコの場合はカッコをとる
                        for (int j = 0; j < BracketsChars1.Count; j++)
                        {
                            // No terminator lies outside brackets. While the rest both starts with
                            // an opener and ends with a closer of this group, the leading
                            // bracketed block is split off as its own sentence, so "（注）（補足）" gives
                            // "（注）" and "（補足）".
                            flag = true;
                            while (flag && str.Length != 0)
                            {
                                flag = false;
                                if ((str[0] == BracketsChars1[j][0] || str[0] == BracketsChars1[j][2]) && (str[str.Length-1] == BracketsChars1[j][1] || str[str.Length-1] == BracketsChars1[j][3]))
                                {
                                    int n = 0;
                                    for (int i = 0; i < str.Length; i++)
                                    {
                                        if (str[i] == BracketsChars1[j][0]) n++;
                                        if (str[i] == BracketsChars1[j][1]) n--;
                                        if (str[i] == BracketsChars1[j][2]) n++;
                                        if (str[i] == BracketsChars1[j][3]) n--;
                                        // The depth returns to zero at the closer that matches the
                                        // first opener. If it never does, nothing is split and the
                                        // loop for this group ends.
                                        if (n == 0)
                                        {
                                            sentences.Add(str.Substring(0, i + 1));
                                            str = str.Remove(0, i + 1);
                                            flag = true;
                                            break;
                                        }
                                    }
                                }                                
                            }
                        }
                        // Runs the same peeling for the single-pair groups, after all
                        // BracketsChars1 groups are done.
                        for (int j = 0; j < BracketsChars2.Count; j++)
                        {
                            flag = true;
                            while (flag && str.Length != 0)
                            {
                                flag = false;
                                if (str[0] == BracketsChars2[j][0] && str[str.Length-1] == BracketsChars2[j][1])
                                {
                                    int n = 0;
                                    for (int i = 0; i < str.Length; i++)
                                    {
                                        if (str[i] == BracketsChars2[j][0]) n++;
                                        if (str[i] == BracketsChars2[j][1]) n--;
                                        if (n == 0)
                                        {
                                            sentences.Add(str.Substring(0, i + 1));
                                            str = str.Remove(0, i + 1);
                                            flag = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        // Whatever remains becomes the last sentence and the paragraph ends. "A。B"
                        // gives "A。" and "B", and "（注）本文）" gives "（注）" and "本文）".
                        if (str.Length != 0) sentences.Add(str);
                        break;
                    }
                }
                result.Add(sentences);
            }
            return result;
        }

        /// <summary>
        /// 既にリポジトリチェックが行われた文の情報を文書に上書きする。
        /// （リポジトリチェック時は，この作業を行うと逆に時間がかかるので，リポジトリ側で処理を行う）
        /// </summary>
        public void SetOverWrite( Dictionary<string, string> existSentences)
        {
            // Matches on the exact cleaned Text of each sentence. A null dictionary or a missing
            // key leaves the sentence untouched.
            for (int i = 0; i < ParagraphList.Count; i++)
                for (int j = 0; j < ParagraphList[i].SentenceList.Count; j++)
                {
                    //そもそも該当する文がない場合はコンバート対象にならない
                    string text = ParagraphList[i].SentenceList[j].Text;
                    if (existSentences != null && existSentences.ContainsKey(text))
                    {
                        ParagraphList[i].SentenceList[j].ConvertTo(existSentences[text]);
                    }
                }
        }

        /// <summary>
        /// Replaces each character from Path.GetInvalidFileNameChars with '_', so "a/b" becomes
        /// "a_b".
        /// </summary>
        private static string ValidFileName(string s){
            string result = s;
            foreach (char c in System.IO.Path.GetInvalidFileNameChars())
                result = result.Replace(c, '_');
            return result;
        }

        /// <summary>
        /// セーブを行う。ファイル名は決定済（ファイル変換関数で実施）
        /// </summary>
        public void Save()
        {

            // The name comes from ID first, then Title, then the current time as text.
            string filename = DateTime.Now.ToString();
            if (!string.IsNullOrEmpty(ID))
                filename = ID;
            else if (!string.IsNullOrEmpty(Title))
                filename = Title;
            // The file goes into the application's startup folder. FileMode.Create overwrites an
            // existing file, so two documents with the same ID replace each other.
            Save(Application.StartupPath + "\\" + ValidFileName(filename) + ".xml");
        }
        /// <summary>
        /// 指定ファイル名でセーブを行う
        /// </summary>
        /// <param name="filename"></param>
        private void Save(string filename)
        {
            // XmlSerializer writes public read/write members. Members marked XmlIgnore, such as
            // Attribute, TextRaw and Text, are left out.
            XmlSerializer xs = new XmlSerializer(typeof(CDocument));
            using (FileStream tw = new FileStream(filename, FileMode.Create))
                xs.Serialize(tw, this);
        }
        public static CDocument Load(string filename)
        {
            XmlSerializer xs = new XmlSerializer(typeof(CDocument));
            XmlReaderSettings settings = new XmlReaderSettings();
            // A file that contains a DTD throws during reading, and with no resolver no external
            // resource is fetched.
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;
            CDocument c;
            using (FileStream tr = new FileStream(filename, FileMode.Open))
            using (XmlReader reader = XmlReader.Create(tr, settings))
                c = (CDocument)xs.Deserialize(reader);
            // After reading, each sentence with a stored ResultText passes it to ConvertTo.
            // Sentences with an empty ResultText stay as they were read.
            foreach (CSentence sentence in c.GetALLSentenceList())
                if (!string.IsNullOrEmpty(sentence.ResultText)) sentence.ConvertTo(sentence.ResultText);
            return c;
        }
        /// <summary>
        /// CCheckの情報をクリアーにし，check状態に戻す
        /// </summary>
        public void ResetCheckData()
        {
            // Clears checks at all three levels. ExceptedCheckList is kept, so carried-over
            // exclusions survive a re-check.
            CheckList.Clear();
            foreach (CParagraph paragraph in ParagraphList)
            {
                paragraph.CheckList.Clear();
                foreach (CSentence sentence in paragraph.SentenceList)
                    sentence.CheckList.Clear();
            }
        }
        /// <summary>
        /// 無視したCCheckを含めて取得する。セーブ直前に活用
        /// </summary>
        /// <returns></returns>
        public List<CCheck> GetExceptedCheckData()
        {
            // Returns the same CCheck instances, not copies: disabled checks from document,
            // paragraph and sentence level, followed by the carried-over list.
            List<CCheck> result = new List<CCheck>();
            //文書レベル
            foreach (CCheck c in CheckList)
            {
                if (!c.Enabled)
                    result.Add(c);
            }
            //段落，文レベル
            foreach (CParagraph paragraph in ParagraphList)
            {
                foreach (CCheck c in paragraph.CheckList)
                {
                    if (!c.Enabled)
                        result.Add(c);
                }
                foreach (CSentence sentence in paragraph.SentenceList)
                {
                    foreach (CCheck c in sentence.CheckList)
                    {
                        if (!c.Enabled)
                            result.Add(c);
                    }
                }
            }
            //ロード時に継承したもの
            result.AddRange(ExceptedCheckList);
            return result;
        }
        /// <summary>
        /// リポジトリなどで既に保存されていたチェックデータを引き継ぐ場合に活用する。
        /// </summary>
        /// <param name="_ExceptedCheckList"></param>
        public void OverWriteExceptedCheckData(List<CCheck> _ExceptedCheckList)
        {
            // For each incoming check, every current check that IsEqual reports as matching is
            // disabled. One incoming check can disable several current checks.
            List<CCheck> used = new List<CCheck>();
            // ToArray takes a snapshot, because _ExceptedCheckList is shrunk inside this loop.
            foreach (CCheck _e in _ExceptedCheckList.ToArray())
            {
                //除外要素はここで検索して再実行して確認する
                //文書レベル
                foreach (CCheck c in CheckList)
                {
                    if (c.IsEqual(_e))
                    {
                        c.Enabled = false;
                        used.Add(_e);
                    }
                }
                //段落，文レベル
                foreach (CParagraph paragraph in ParagraphList)
                {
                    foreach (CCheck c in paragraph.CheckList)
                    {
                        if (c.IsEqual(_e))
                        {
                            c.Enabled = false;
                            used.Add(_e);
                        }
                    }
                    foreach (CSentence sentence in paragraph.SentenceList)
                    {
                        foreach (CCheck c in sentence.CheckList)
                        {
                            if (c.IsEqual(_e))
                            {
                                c.Enabled = false;
                                used.Add(_e);
                            }
                        }
                    }
                }
                //載ったチェック項目を削除
                _ExceptedCheckList.RemoveAll(_c => used.Contains(_c));
                //残ったチェックを入れ直して引き継ぎチェックの完了
                ExceptedCheckList.Clear();
                // The clear and refill run inside the loop. After the last pass, ExceptedCheckList
                // holds exactly the incoming checks that matched nothing, and the caller's list is
                // cut to the same set. An empty input leaves ExceptedCheckList unchanged.
                ExceptedCheckList.AddRange(_ExceptedCheckList);
            }
        }
        /// <summary>
        /// CheckIDに一致するCCheckインスタンスを引く。チェック済項目を確認する
        /// </summary>
        /// <param name="_ID"></param>
        /// <returns></returns>
        public CCheck FindCheckByCheckID(string _ID)
        {
            // Search order is, for each paragraph, its sentences first and then the paragraph
            // itself. The first match wins.
            CCheck c;
            foreach (CParagraph parag in ParagraphList)
            {
                foreach (CSentence sent in parag.SentenceList)
                {
                    c = sent.CheckList.Find(_c => _c.ID == _ID);
                    if (c != null)
                        return c;
                }
                c = parag.CheckList.Find(_c => _c.ID == _ID);
                if (c != null)
                    return c;
            }
            // Document-level checks are searched last. List.Find returns null when nothing
            // matches.
            return CheckList.Find(_c => _c.ID == _ID);
        }
        /// <summary>
        /// CheckIDに一致する文のインスタンスを引く
        /// </summary>
        /// <param name="_ID"></param>
        /// <returns></returns>
        public CSentence FindSentenceByCheckID(string _ID)
        {
            // Looks only at sentence-level checks, so an ID belonging to a paragraph-level or
            // document-level check returns null.
            foreach (CParagraph parag in ParagraphList)
            {
                foreach (CSentence sent in parag.SentenceList)
                {
                    foreach (CCheck c in sent.CheckList)
                    {
                        if (c.ID == _ID)
                            return sent;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// 文書のチェック個数を取得する
        /// </summary>
        /// <param name="_isOnlyEnabled"></param>
        /// <returns></returns>
        public int CheckNumberCountDocument(bool _isOnlyEnabled)
        {
            // With _isOnlyEnabled true, only enabled checks count; with false, every check counts.
            int result = 0;
            foreach (CCheck c in CheckList)
            {
                if (_isOnlyEnabled && !c.Enabled)
                    continue;
                result++;
            }
            return result;
        }
        public int CheckNumberCountParagraph(bool _isOnlyEnabled)
        {
            // Counts paragraph-level checks only; sentence checks are not included.
            int result = 0;
            foreach (CParagraph p in ParagraphList)
            {
                foreach (CCheck c in p.CheckList)
                {
                    if (_isOnlyEnabled && !c.Enabled)
                        continue;
                    result++;
                }
            }
            return result;
        }
        public int CheckNumberCountSentence(bool _isOnlyEnabled)
        {
            // Counts sentence-level checks across all paragraphs.
            int result = 0;
            foreach (CParagraph p in ParagraphList)
            {
                foreach (CSentence s in p.SentenceList)
                {
                    foreach (CCheck c in s.CheckList)
                    {
                        if (_isOnlyEnabled && !c.Enabled)
                            continue;
                        result++;
                    }
                }
            }

            return result;
        }


    }
}
