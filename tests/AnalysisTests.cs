/*
 * Tests CNLP's character conversions and kanji counts, then sentence analysis results: word
 * grouping, clauses, readings, positions and the dependency tree. They also check a document's
 * statistics against hand-counted values, and the homonym and kanji dictionaries with their XML
 * and binary round trips. Analyzed sentences and documents come from the TestEnv helpers.
 */
using System.Collections.Generic;
using System.IO;
using saezuri.NLP;
using Xunit;

namespace saezuri.Tests
{
    public class CnlpTests
    {
        [Fact]
        public void ConvertsKanaAndWidths()
        {
            // Each conversion is checked in both directions: hiragana and katakana, and half-width
            // and full-width letters and digits.
            Assert.Equal("ホンヲヨム", CNLP.StrConvHira2Kata("ほんをよむ"));
            Assert.Equal("ほんをよむ", CNLP.StrConvKata2Hira("ホンヲヨム"));
            Assert.Equal("ＡＢ１２", CNLP.StrConvHalf2Wide("AB12"));
            Assert.Equal("AB12", CNLP.StrConvWide2Half("ＡＢ１２"));
        }

        [Fact]
        public void ChecksCharacterKinds()
        {
            Assert.True(CNLP.IsKatakana("カタカナ"));
            // A single character of another kind makes the check false.
            Assert.False(CNLP.IsKatakana("カタかな"));
            Assert.True(CNLP.IsHiragana("ひらがな"));
            Assert.False(CNLP.IsHiragana("ひら仮名"));
            Assert.True(CNLP.IsKanji("漢字"));
            Assert.False(CNLP.IsKanji("漢じ"));
            // The test expects an empty string to count as kanji.
            Assert.True(CNLP.IsKanji(""));
        }

        [Fact]
        public void CountsKanji()
        {
            // 2 kanji in 3 characters, the line break left out: 66.6 is truncated to 66.
            Assert.Equal(66, CNLP.GetKanjiRate("漢字\r\nか"));
            // A text that holds only a line break gives 0.
            Assert.Equal(0, CNLP.GetKanjiRate("\r\n"));
            // Only kanji become keys, each with its count: と and the line break are left out, so 本
            // has 2 and 人 has 1.
            Dictionary<char, int> list = CNLP.GetKanjiContentList("本と本と人\n");
            Assert.Equal(2, list.Count);
            Assert.Equal(2, list['本']);
            Assert.Equal(1, list['人']);
        }
    }

    public class SentenceTests
    {
        [Fact]
        public void GroupsMorphemesIntoWords()
        {
            CSentence sentence = TestEnv.Cabocha("図書館で借りた本を読んだ。");
            // Segment 3 is 読んだ。; its morphemes 読ん and だ join into one VERB word whose TextBasis is
            // the base form 読む.
            List<CWord> words = CSentence.GetOneWordListFromSegment(sentence.SegmentList[3]);
            Assert.Equal(new[] { "読んだ", "。" }, words.ConvertAll(w => w.Text));
            Assert.Equal(new[] { CWord.WORDTYPE.VERB, CWord.WORDTYPE.SYMBOL }, words.ConvertAll(w => w.Type).ToArray());
            Assert.Equal("読む", words[0].TextBasis);
            words = CSentence.GetOneWordListFromSegment(sentence.SegmentList[0]);
            Assert.Equal(new[] { CWord.WORDTYPE.NOUN, CWord.WORDTYPE.PARTICLE }, words.ConvertAll(w => w.Type).ToArray());
            Assert.Equal("助詞", words[1].TypeString);
        }

        [Fact]
        public void FindsAnAdnominalClause()
        {
            // The clause that modifies 人 is adnominal: TextModified holds only the modifying part,
            // while Text also includes the head noun.
            CSentence sentence = TestEnv.Cabocha("本を読んだ人");
            CClause clause = Assert.Single(sentence.Clause.ClauseList);
            Assert.Equal(CClause.CLAUSETYPE.ADNOMINAL, clause.Type);
            Assert.Equal("連体節", clause.TypeString);
            Assert.Equal("本を読んだ", clause.TextModified);
            Assert.Equal("本を読んだ人", clause.Text);
            Assert.Equal(1, sentence.Clause.ContainCount);

            // When the sentence ends with 。 and has no head noun, its single clause is NORMAL.
            Assert.Equal(CClause.CLAUSETYPE.NORMAL, Assert.Single(TestEnv.Cabocha("本を読んだ。").Clause.ClauseList).Type);
        }

        [Fact]
        public void GivesReadingsAndPositions()
        {
            // Read gives は as ハ and Pronunciation gives it as ワ. Positions count characters: 私 0,
            // は 1, 本 2, を 3, 読む 4, then 。 6 because 読む is two long; the segments 私は, 本を and 読む。
            // start at 0, 2 and 4.
            CSentence sentence = TestEnv.Cabocha("私は本を読む。");
            Assert.Equal("ワタシハホンヲヨム。", sentence.Read);
            Assert.Equal("ワタシワホンヲヨム。", sentence.Pronunciation);
            Assert.Equal("ワタシワ", sentence.SegmentList[0].Pronunciation);
            Assert.Equal(new[] { 0, 1, 2, 3, 4, 6 }, sentence.MorphemeList.ConvertAll(m => m.Position));
            Assert.Equal(new[] { 0, 2, 4 }, sentence.SegmentList.ConvertAll(s => s.Position));
            Assert.Same(sentence.MorphemeList[1], sentence.MorphemeList[2].Prev);

            // The placeholder sentence has empty lists.
            Assert.Equal("", CSentence.NONE.Read);
            Assert.Empty(CSentence.NONE.WordList);
            Assert.Null(CSentence.NONE.SegmentFirst);
        }

        [Fact]
        public void BuildsTheTreeFromTheSegments()
        {
            // A CaboCha result in which both bunsetsu depend on the last one.
            string result = "* 0 2D 0/1 0.000000\n私\t名詞,代名詞,一般,*,*,*,私,ワタシ,ワタシ\tO\nは\t助詞,係助詞,*,*,*,*,は,ハ,ワ\tO\n"
                + "* 1 2D 0/1 0.000000\n本\t名詞,一般,*,*,*,*,本,ホン,ホン\tO\nを\t助詞,格助詞,一般,*,*,*,を,ヲ,ヲ\tO\n"
                + "* 2 -1D 0/1 0.000000\n読む\t動詞,自立,*,*,五段・マ行,基本形,読む,ヨム,ヨム\tO\nEOS\n";
            // In each "* i jD" header, j is the index of the head bunsetsu: bunsetsu 0 and 1 name
            // 2, and 2 names -1, so it becomes the root.
            CSentence sentence = new CSentence("私は本を読む");
            sentence.ConvertTo(result);

            CTree tree = sentence.Tree;
            Assert.Same(sentence.SegmentLast, tree.Root.Node<CSegment>());
            // The depth counts the root and the leaves, so it is 2; the tree has 3 nodes, 2 of
            // them leaves.
            Assert.Equal(2, tree.DepthMax);
            Assert.Equal(2, tree.Root.LeafNum);
            Assert.Equal(3, tree.Root.NodeNum);
            // Leaves take 1 and 3, the root their average.
            Assert.Equal(new[] { 2, 1, 3 }, tree.NodeList.ConvertAll(n => n.Width));
            // NodeList lists the root first, then 本を before 私は.
            Assert.Equal(new[] { "読む", "本を", "私は" }, tree.NodeList.ConvertAll(n => n.Label));

            // Converted again, the sentence gives a tree of its new segments.
            sentence.ConvertTo(result.Replace("* 0 2D", "* 0 1D"));
            Assert.Equal(3, sentence.Tree.DepthMax);
        }

        [Fact]
        public void TextBasisStopsAfterTheFirstVerbOrAdjective()
        {
            // As these calls use the arguments, they are text, reading, base form, part of speech,
            // inflection type and inflected form.
            CMorpheme noun = new CMorpheme("勉強", "ベンキョウ", "勉強", "名詞-サ変接続", "", "");
            CMorpheme verb = new CMorpheme("し", "シ", "する", "動詞-自立", "サ変・スル", "連用形");
            CMorpheme aux = new CMorpheme("た", "タ", "た", "助動詞", "特殊・タ", "基本形");
            // TextBasis keeps 勉強, uses the verb's base form する and drops the auxiliary た, while
            // Text keeps the surface 勉強した.
            Assert.Equal("勉強する", new CWord(CWord.WORDTYPE.VERB, noun, verb, aux).TextBasis);
            Assert.Equal("する", new CWord(CWord.WORDTYPE.VERB, new List<CMorpheme>() { verb, aux }).TextBasis);
            Assert.Equal("勉強した", new CWord(CWord.WORDTYPE.VERB, noun, verb, aux).Text);
        }
    }

    public class EvaluationTests
    {
        [Fact]
        public void GivesTheStatisticsOfAnAnalyzedDocument()
        {
            // Expected totals: 7 + 15 = 22 characters, 20 without the two ideographic spaces.
            // Sentence lengths are 6, 9 and 5, so the median is 6; 20 / 3 = 6.66… is expected as
            // 6.6. Kanji are 8 of 20 characters, which is 40%.
            CEvaluationGeneral a = TestEnv.Document("　本を読んだ。\r\n　私は厚い本を読む。人が来た。").Attribute;
            Assert.Equal(22, a.TotalCharCount);
            Assert.Equal(20, a.TotalCharCountNonSpace);
            Assert.Equal(2, a.ParagraphCount);
            Assert.Equal(3, a.TotalSentenceCount);
            Assert.Equal(1.5, a.AverageOfSentenceInParagraph);
            Assert.Equal(6.6, a.AverageSentenceLength);
            Assert.Equal(6, a.MedianSentenceLength);
            Assert.Equal(9, a.MaxSentenceLength);
            Assert.Equal(5, a.MinSentenceLength);
            Assert.Equal(40, a.KanjiContentPercentage);
            Assert.Equal(17, a.TotalMorphemeCount);
            // 15 words less the three 。 symbols.
            Assert.Equal(12, a.TotalWordCount);
            Assert.Equal(new[] { "読んだ", "読む", "来た" }, a.GetTermList(CWord.WORDTYPE.VERB).ConvertAll(w => w.Text));
            Assert.Equal(3, a.GetTermList(CWord.WORDTYPE.SYMBOL).Count);
            // 読んだ and 読む are one verb by their base form, 本 and を count twice.
            Assert.Equal(9, a.TotalUniqueWordCount);
            Assert.Equal(new[] { 2, 2, 2 }, new List<int>(a.UniqueWordList.Values).GetRange(0, 3));
            // Flesch uses 12 words / 3 sentences = 4 and 17 morphemes / 12 words; variety is 9
            // unique / 12 words = 0.75. Yule's K takes three words seen twice and six seen once,
            // so Σf² = 18 and 10000 × (18 − 12) / 12² = 416.7.
            Assert.Equal(206.835 - 1.015 * 4 - 84.6 * 17 / 12, a.FleschReadingEase, 6);
            Assert.Equal(0.39 * 4 + 11.8 * 17 / 12 - 15.59, a.FleschKincaidGradeLevel, 6);
            Assert.Equal(0.75, a.VarietyRateVocabulary);
            Assert.Equal(10000.0 * (3 * 4 + 6 - 12) / 144, a.YuleK, 6);
        }

        [Fact]
        public void MedianOfAnEvenCountAndAnEmptyDocument()
        {
            CDocument doc = new CDocument();
            doc.ConvertShortEssay("本を読んだ。人が来た。");
            // The two sentences are 6 and 5 long, so an even count gives the mean of the middle
            // pair, 5.5.
            Assert.Equal(5.5, doc.Attribute.MedianSentenceLength);

            // An empty document gives zero counts, a Flesch score of the constant alone, and 9990
            // for Yule's K.
            CEvaluationGeneral empty = new CDocument().Attribute;
            Assert.Equal(0, empty.TotalCharCount);
            Assert.Equal(0, empty.MedianSentenceLength);
            Assert.Equal(0, empty.MinSentenceLength);
            Assert.Equal(206.835, empty.FleschReadingEase);
            Assert.Equal(9990, empty.YuleK);
        }
    }

    public class DictionaryTests
    {
        [Fact]
        public void HomonymSetFindsAndExcepts()
        {
            // 器械 is disabled. ItemsTextExcept drops the given writing, and with true it also drops
            // disabled items; Contains is false for a disabled item.
            CHomonymSet set = new CHomonymSet();
            CHomonym homonym = new CHomonym() { Read = "きかい" };
            foreach (string text in new[] { "機械", "機会", "器械" })
                homonym.Items.Add(new CHomonym.CHomonymOne() { Text = text, Enabled = text != "器械" });
            set.HomonymList.Add(homonym);

            Assert.Same(homonym, set.Find("きかい"));
            Assert.Null(set.Find("きかく"));
            Assert.Equal(new[] { "機会", "器械" }, homonym.ItemsTextExcept("機械"));
            Assert.Equal(new[] { "機会" }, homonym.ItemsTextExcept("機械", true));
            Assert.Equal(new[] { "機会" }, homonym.ItemsExcept("機械", true).ConvertAll(i => i.Text));
            Assert.True(homonym.Contains("機会"));
            Assert.False(homonym.Contains("器械"));

            // Both formats must keep the disabled flag, since the loaded sets still exclude 器械.
            string dir = TestEnv.NewFolder();
            set.Save(Path.Combine(dir, "h.xml"));
            set.SaveBinary(Path.Combine(dir, "h.bin"));
            foreach (CHomonymSet loaded in new[] { CHomonymSet.Load(Path.Combine(dir, "h.xml")), CHomonymSet.LoadBinary(Path.Combine(dir, "h.bin")) })
                Assert.Equal(new[] { "機会" }, loaded.Find("きかい").ItemsTextExcept("機械", true));

            // A binary file of a type that the loader does not allow is refused, not created.
            Assert.True(CUtility.SaveDataBinary(Path.Combine(dir, "list.bin"), new System.Collections.ArrayList() { "機械" }));
            // An ArrayList saved with SaveDataBinary makes LoadBinary throw
            // SerializationException.
            Assert.Throws<System.Runtime.Serialization.SerializationException>(() => CHomonymSet.LoadBinary(Path.Combine(dir, "list.bin")));
        }

        [Fact]
        public void KanjiSetFindsKanjiAndRadicals()
        {
            // A kanji's RadicalID matches a CRadical's ID. Find takes a char or a string, and
            // FindRadical takes a char or an ID.
            CkanjiSet set = new CkanjiSet();
            CKanji kanji = new CKanji() { Text = "休", Stroke = 6, RadicalID = 9 };
            kanji.On.Add("キュウ");
            set.KanjiList.Add(kanji);
            set.RadicalList.Add(new CRadical() { ID = 9, Text = "亻", Read = "にんべん", Stroke = 2 });

            Assert.Same(kanji, set.Find('休'));
            Assert.Same(kanji, set.Find("休"));
            Assert.Null(set.Find('体'));
            Assert.Equal("にんべん", set.FindRadical('亻').Read);
            Assert.Equal("亻", set.FindRadical(kanji.RadicalID).Text);
            Assert.Null(set.FindRadical(1));

            string dir = TestEnv.NewFolder();
            set.Save(Path.Combine(dir, "k.xml"));
            set.SaveBinary(Path.Combine(dir, "k.bin"));
            // The round trip must keep the on readings and the radical's stroke count.
            foreach (CkanjiSet loaded in new[] { CkanjiSet.Load(Path.Combine(dir, "k.xml")), CkanjiSet.LoadBinary(Path.Combine(dir, "k.bin")) })
            {
                Assert.Equal(new[] { "キュウ" }, loaded.Find("休").On);
                Assert.Equal(2, loaded.FindRadical(9).Stroke);
            }
        }
    }
}
