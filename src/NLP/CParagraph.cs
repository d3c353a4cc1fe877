/*
 * Holds one paragraph's sentences in order, plus its paragraph-level checks.
 * CDocument.ConvertShortEssay builds instances, and they are saved as part of the document's XML.
 * TextRaw and Text join sentences with no separator, while CDocument adds "\r\n" after each
 * paragraph.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Xml.Serialization;

using saezuri.plugin;

namespace saezuri.NLP
{
    /// <summary>
    /// 段落クラス．１つの段落で１つのインスタンスを持つ。
    /// </summary>
    [Serializable]
    public class CParagraph
    {

        private string title;
        /// <summary>
        /// Title is not set anywhere in the splitting code.
        /// </summary>
        public string Title { get { return title; } set { title = value; } }
        private List<CSentence> sentenceList;
        /// <summary>
        /// ParagraphListを持つDocumentは1つのみ。
        /// Serializeリストの保持。文章全体，元文章は保持しない。
        /// </summary>
        public List<CSentence> SentenceList { get { return sentenceList; } private set { sentenceList = value; } }
        private List<CCheck> checkList;
        /// <summary>
        /// 段落のレベルのチェック
        /// </summary>
        public List<CCheck> CheckList { get { return checkList; } private set { checkList = value; } }

        /// <summary>
        /// Both lists start empty, so TextRaw and Text of a new paragraph give "".
        /// </summary>
        public CParagraph()
        {
            SentenceList = new List<CSentence>();
            CheckList = new List<CCheck>();
        }


        /// <summary>
        /// テキストがすべて含まれる
        /// </summary>
        [XmlIgnore]
        public string TextRaw
        {
            get
            {
                // Keeps each sentence's own raw line breaks and spaces, because sentences are
                // joined as they are.
                StringBuilder sb = new StringBuilder();
                foreach (CSentence sentence in SentenceList)
                    sb.Append(sentence.TextRaw);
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
                // Sentences "A。" and "B。" give "A。B。".
                StringBuilder sb = new StringBuilder();
                foreach (CSentence sentence in SentenceList)
                    sb.Append(sentence.Text);
                return sb.ToString();
            }
        }
    }
}
