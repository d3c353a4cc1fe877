/*
 * Tests CDocument: how text splits into paragraphs and sentences, a save-and-load round trip,
 * check counts at the document, paragraph and sentence levels, and lookup by check ID. They also
 * cover how excepted checks are merged, converting only the sentences given by text, and encoding
 * detection in ReadFile.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using saezuri.NLP;
using saezuri.plugin;
using Xunit;

namespace saezuri.Tests
{
    public class DocumentTests
    {
        const string Essay = "　今日は晴れです。彼は「雨だ。」と言った。\r\n　明日は雨でしょう。傘を\r\n持って行く";

        [Fact]
        public void ConvertShortEssaySplitsParagraphsAndSentences()
        {
            CDocument doc = new CDocument();
            doc.ConvertShortEssay(Essay);

            Assert.Equal(2, doc.ParagraphList.Count);
            // The 。 inside 「」 does not end a sentence.
            Assert.Equal(new[] { "今日は晴れです。", "彼は「雨だ。」と言った。" },
                doc.ParagraphList[0].SentenceList.ConvertAll(s => s.Text));
            Assert.Equal(new[] { "明日は雨でしょう。", "傘を持って行く" },
                doc.ParagraphList[1].SentenceList.ConvertAll(s => s.Text));
            // Text drops the leading space and the inner line break, TextRaw keeps both, and
            // doc.Text ends each paragraph with \r\n.
            Assert.Equal("　今日は晴れです。", doc.ParagraphList[0].SentenceList[0].TextRaw);
            Assert.Equal("傘を\r\n持って行く", doc.ParagraphList[1].SentenceList[1].TextRaw);
            Assert.Equal("今日は晴れです。彼は「雨だ。」と言った。\r\n明日は雨でしょう。傘を持って行く\r\n", doc.Text);
        }

        /// <summary>
        /// Builds a check with one range, starting at start and as long as the text.
        /// </summary>
        static CCheck Check(string text, int start, bool enabled)
        {
            CCheck check = new CCheck() { Text = text, TargetText = text, PluginAssembly = "test", Enabled = enabled };
            check.TargetRange.Add(new CCheck.RangePosition(start, text.Length));
            return check;
        }

        [Fact]
        public void SaveAndLoadGiveTheAnalyzedDocumentBack()
        {
            CDocument doc = TestEnv.Document("　本を読んだ。\r\n　私は本を読む。人が来た。");
            // Save writes <ID>.xml into Application.StartupPath, so a fresh ID per run keeps files
            // apart; the file is deleted after loading.
            doc.ID = "saezuri-test-" + System.Guid.NewGuid().ToString("N");
            doc.Title = "題";
            // Disabled, so it must come back as the only excepted check of the loaded document.
            CCheck check = Check("本", 2, false);
            doc.ParagraphList[1].SentenceList[0].CheckList.Add(check);

            doc.Save();
            string file = Path.Combine(Application.StartupPath, doc.ID + ".xml");
            CDocument loaded = CDocument.Load(file);
            File.Delete(file);

            Assert.Equal(doc.ID, loaded.ID);
            Assert.Equal("題", loaded.Title);
            Assert.Equal(2, loaded.ParagraphList.Count);
            List<CSentence> before = doc.GetALLSentenceList(), after = loaded.GetALLSentenceList();
            Assert.Equal(before.Count, after.Count);
            for (int i = 0; i < before.Count; i++)
            {
                Assert.Equal(before[i].Text, after[i].Text);
                Assert.Equal(before[i].TextRaw, after[i].TextRaw);
                Assert.Equal(before[i].ResultText, after[i].ResultText);
                Assert.Equal(before[i].MorphemeList.Count, after[i].MorphemeList.Count);
                Assert.Equal(before[i].SegmentList.Count, after[i].SegmentList.Count);
            }
            Assert.Equal(new[] { "私は", "本を", "読む。" }, after[1].SegmentList.ConvertAll(s => s.Text));
            CCheck excepted = Assert.Single(loaded.GetExceptedCheckData());
            Assert.Equal(check.ID, excepted.ID);
            Assert.True(check.IsEqual(excepted));
            Assert.Same(after[1], loaded.FindSentenceByCheckID(check.ID));
        }

        static CDocument CheckedDocument()
        {
            CDocument doc = new CDocument();
            // The blank line gives two paragraphs. There is one enabled document check, one
            // disabled paragraph check, and three sentence checks, of which 降 is disabled.
            doc.ConvertShortEssay("本を読んだ。人が来た。\r\n\r\n雨が降る。");
            doc.CheckList.Add(Check("本", 0, true));
            doc.ParagraphList[0].CheckList.Add(Check("人", 6, false));
            doc.ParagraphList[0].SentenceList[1].CheckList.Add(Check("来", 2, true));
            doc.ParagraphList[1].SentenceList[0].CheckList.Add(Check("雨", 0, true));
            doc.ParagraphList[1].SentenceList[0].CheckList.Add(Check("降", 2, false));
            return doc;
        }

        [Fact]
        public void CheckCountsFollowEnabledAndResetClearsThem()
        {
            CDocument doc = CheckedDocument();
            // With true only enabled checks count, with false all of them: paragraph 1 and 0,
            // sentence 3 and 2.
            Assert.Equal(1, doc.CheckNumberCountDocument(false));
            Assert.Equal(1, doc.CheckNumberCountDocument(true));
            Assert.Equal(1, doc.CheckNumberCountParagraph(false));
            Assert.Equal(0, doc.CheckNumberCountParagraph(true));
            Assert.Equal(3, doc.CheckNumberCountSentence(false));
            Assert.Equal(2, doc.CheckNumberCountSentence(true));

            doc.ResetCheckData();
            Assert.Equal(0, doc.CheckNumberCountDocument(false) + doc.CheckNumberCountParagraph(false) + doc.CheckNumberCountSentence(false));
        }

        [Fact]
        public void FindByCheckIdLooksThroughEveryLevel()
        {
            CDocument doc = CheckedDocument();
            CSentence rain = doc.ParagraphList[1].SentenceList[0];
            // FindCheckByCheckID searches all three levels and gives null for an unknown ID;
            // FindSentenceByCheckID finds only sentence checks, so a paragraph check's ID gives
            // null.
            Assert.Same(rain.CheckList[1], doc.FindCheckByCheckID(rain.CheckList[1].ID));
            Assert.Same(doc.ParagraphList[0].CheckList[0], doc.FindCheckByCheckID(doc.ParagraphList[0].CheckList[0].ID));
            Assert.Same(doc.CheckList[0], doc.FindCheckByCheckID(doc.CheckList[0].ID));
            Assert.Null(doc.FindCheckByCheckID("none"));

            Assert.Same(rain, doc.FindSentenceByCheckID(rain.CheckList[0].ID));
            Assert.Null(doc.FindSentenceByCheckID(doc.ParagraphList[0].CheckList[0].ID));
        }

        [Fact]
        public void OverWriteExceptedCheckDataDisablesMatchingChecks()
        {
            CDocument doc = CheckedDocument();
            CCheck rain = doc.ParagraphList[1].SentenceList[0].CheckList[0];
            CCheck unmatched = Check("晴", 0, false);
            List<CCheck> excepted = new List<CCheck>() { Check("雨", 0, false), unmatched };

            // The given 雨 check starts at 0 like the sentence's 雨 check, so that check becomes
            // disabled; 晴 matches nothing and is kept.
            doc.OverWriteExceptedCheckData(excepted);
            Assert.False(rain.Enabled);
            Assert.True(doc.CheckList[0].Enabled);
            // The disabled checks of the document, then the unmatched one it keeps.
            Assert.Equal(new[] { "人", "雨", "降", "晴" }, doc.GetExceptedCheckData().ConvertAll(c => c.Text));

            // The document's own excepted checks match themselves and are not kept twice.
            doc.OverWriteExceptedCheckData(doc.GetExceptedCheckData());
            Assert.Equal(new[] { "人", "雨", "降", "晴" }, doc.GetExceptedCheckData().ConvertAll(c => c.Text));
        }

        [Fact]
        public void SetOverWriteConvertsOnlyTheSentencesItHolds()
        {
            CSentence analyzed = TestEnv.Cabocha("本を読んだ。");
            CDocument doc = new CDocument();
            doc.ConvertShortEssay("本を読んだ。人が来た。");

            // Keys are sentence texts and values are engine results; the sentence with no entry
            // keeps its empty morpheme list.
            doc.SetOverWrite(new Dictionary<string, string>() { { "本を読んだ。", analyzed.ResultText } });
            Assert.Equal(new[] { "本を", "読んだ。" }, doc.ParagraphList[0].SentenceList[0].SegmentList.ConvertAll(s => s.Text));
            Assert.Empty(doc.ParagraphList[0].SentenceList[1].MorphemeList);
        }
    }

    public class ReadFileTests
    {
        /// <summary>
        /// Shift_JIS, EUC-JP, UTF-8 and ISO-2022-JP: each must be detected by its code page, and
        /// ReadFile must turn LF into CRLF.
        /// </summary>
        [Theory]
        [InlineData(932)]
        [InlineData(51932)]
        [InlineData(65001)]
        [InlineData(50220)]
        public void ReadFileDetectsTheCodeAndMakesCrlf(int codePage)
        {
            string text = "日本語の文章です。\n二行目もあります。\n";
            string file = Path.Combine(TestEnv.NewFolder(), "text.txt");
            File.WriteAllBytes(file, Encoding.GetEncoding(codePage).GetBytes(text));

            Assert.Equal(codePage, CNLP.GetCharacterCode(file).CodePage);
            Assert.Equal(text.Replace("\n", "\r\n"), CNLP.ReadFile(file));
        }
    }
}
