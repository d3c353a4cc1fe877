/*
 * Tests the engine wrappers: MeCab and JUMAN morphemes, CaboCha and KNP segments with their heads,
 * CaboCha's clauses and tree, re-analysis of merged chunks, and refusal of an empty sentence.
 * Tests that call an engine directly first call TestEnv.InStubs and the wrapper's AvailableCheck.
 */
using System.Collections.Generic;
using System.Text;
using saezuri.NLP;
using Xunit;

namespace saezuri.Tests
{
    public class EngineTests
    {
        static List<string> Texts(List<CMorpheme> list) { return list.ConvertAll(m => m.Text); }

        [Fact]
        public void MecabGivesMorphemesWithPosAndReadings()
        {
            TestEnv.InStubs();
            Assert.True(CMecab.AvailableCheck());
            CSentence sentence = TestEnv.Analyze(new CMecab(), new CSentence("本を読んだ人"));
            // MeCab splits 読ん and だ. PosString joins the part of speech and its subcategory with
            // '-', and Read joins the katakana readings; no segments are made.
            Assert.Equal(new[] { "本", "を", "読ん", "だ", "人" }, Texts(sentence.MorphemeList));
            Assert.Equal("動詞-自立", sentence.MorphemeList[2].PosString);
            Assert.Equal("読む", sentence.MorphemeList[2].Basis);
            Assert.Equal("ホンヲヨンダヒト", sentence.Read);
            Assert.Empty(sentence.SegmentList);
        }

        [Fact]
        public void CabochaGivesSegmentsWordsClausesAndTree()
        {
            CSentence sentence = TestEnv.Cabocha("本を読んだ人が来た。");

            // ModifyIndex is the head segment's index, with -1 for the last segment, and Modify
            // gives that segment itself.
            Assert.Equal(new[] { "本を", "読んだ", "人が", "来た。" }, sentence.SegmentList.ConvertAll(s => s.Text));
            Assert.Equal(new[] { 1, 2, 3, -1 }, sentence.SegmentList.ConvertAll(s => s.ModifyIndex));
            Assert.Same(sentence.SegmentList[2], sentence.SegmentList[1].Modify);
            Assert.Equal(new[] { "来た", "。" }, sentence.SegmentList[3].WordList.ConvertAll(w => w.Text));
            // The adnominal clause sits one level below the top clause's first child.
            CClause clause = sentence.Clause.ClauseList[0].ClauseList[0];
            Assert.Equal(CClause.CLAUSETYPE.ADNOMINAL, clause.Type);
            Assert.Equal("本を読んだ", clause.TextModified);
            Assert.Equal("来た。", sentence.Tree.Root.Label);
            // One node per segment and one link per dependency: 4 and 3.
            Assert.Equal(4, sentence.Tree.NodeList.Count);
            Assert.Equal(3, sentence.Tree.LinkList.Count);
        }

        [Fact]
        public void ReAnalyzeOfMergedChunksGivesOneSegmentFewer()
        {
            CSentence sentence = TestEnv.Cabocha("本を読んだ人が来た。");
            // The chunked input as a view writes it: the second segment has no header of its own.
            StringBuilder chunked = new StringBuilder();
            for (int i = 0; i < sentence.SegmentList.Count; i++)
            {
                // Every segment but index 1 gets a header, so segment 1's morphemes fall under
                // segment 0's header. Later headers are numbered i − 1, keeping the IDs 0, 1, 2;
                // -1O gives no head, leaving dependencies to ReAnalyze.
                if (i != 1) chunked.AppendFormat("* {0} -1O\r\n", i == 0 ? 0 : i - 1);
                foreach (CMorpheme m in sentence.SegmentList[i].MorphemeList)
                    chunked.AppendFormat("{0}\t{1},{2},{3},{4},{5},{6},{7},{8},{9}\tO\r\n",
                        m.Text, m.Pos, m.Pos1, m.Pos2, m.Pos3, m.InflectedType, m.InflectedForms, m.Basis, m.Read, m.Pronunciation);
            }
            chunked.Append("EOS\r\n");

            CCabocha cabocha = new CCabocha();
            // cabocha.Error becomes the assertion message when ReAnalyze fails.
            Assert.True(cabocha.ReAnalyze(sentence.Text, chunked.ToString()), cabocha.Error);
            CSentence merged = new CSentence(sentence.Text);
            merged.ConvertTo(cabocha.ResultText);
            Assert.Equal(new[] { "本を読んだ", "人が", "来た。" }, merged.SegmentList.ConvertAll(s => s.Text));
            Assert.Equal(new[] { 1, 2, -1 }, merged.SegmentList.ConvertAll(s => s.ModifyIndex));
        }

        [Fact]
        public void JumanGivesMorphemes()
        {
            TestEnv.InStubs();
            Assert.True(CJuman.AvailableCheck());
            CSentence sentence = TestEnv.Analyze(new CJuman(), new CSentence("本を読んだ人"));
            // JUMAN keeps 読んだ as one morpheme with a hiragana reading, and puts the subcategory
            // 普通名詞 in Pos1.
            Assert.Equal(new[] { "本", "を", "読んだ", "人" }, Texts(sentence.MorphemeList));
            Assert.Equal("動詞", sentence.MorphemeList[2].Pos);
            Assert.Equal("読む", sentence.MorphemeList[2].Basis);
            Assert.Equal("よんだ", sentence.MorphemeList[2].Read);
            Assert.Equal("普通名詞", sentence.MorphemeList[0].Pos1);
        }

        [Fact]
        public void KnpGivesSegmentsWithHeads()
        {
            TestEnv.InStubs();
            // Both JUMAN's and KNP's availability checks must pass before KNP is used.
            Assert.True(CJuman.AvailableCheck());
            Assert.True(CKNP.AvailableCheck());
            CSentence sentence = TestEnv.Analyze(new CKNP(), new CSentence("本を読んだ人が来た。"));
            Assert.Equal(new[] { "本を", "読んだ", "人が", "来た。" }, sentence.SegmentList.ConvertAll(s => s.Text));
            Assert.Equal(new[] { 1, 2, 3, -1 }, sentence.SegmentList.ConvertAll(s => s.ModifyIndex));
            Assert.Same(sentence.SegmentList[3], sentence.SegmentList[2].Modify);
            Assert.Equal(DependencyTYPE.DEPENDENCY, sentence.SegmentList[0].ModifyType);
        }

        [Fact]
        public void WrappersRefuseAnEmptySentence()
        {
            TestEnv.InStubs();
            // The checks' results are not asserted; every wrapper must refuse "" with the same
            // error text.
            CMecab.AvailableCheck();
            CCabocha.AvailableCheck();
            CJuman.AvailableCheck();
            CKNP.AvailableCheck();
            foreach (NLPBASE nlp in new NLPBASE[] { new CMecab(), new CCabocha(), new CJuman(), new CKNP() })
            {
                Assert.False(nlp.Analyze(""));
                Assert.Equal("解析対象の文がカラです．", nlp.Error);
            }
        }
    }
}
