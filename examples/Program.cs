/*
 * Reads the text file named by the first argument, splits it into paragraphs and sentences, then
 * analyzes each sentence with the chosen engine and prints its morphemes, segments and clauses.
 * After every sentence has been converted, it prints the document statistics, runs each loadable
 * plugin over each sentence and prints its findings. Finally it opens a window with three views of
 * the first sentence, but only if that sentence has segments. The exit code is 2 without
 * arguments, 1 when an engine is disabled or an analysis fails, and 0 otherwise.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using saezuri.NLP;
using saezuri.plugin;

namespace saezuri.Example
{
    /// <summary>
    /// Example &lt;text file&gt; [mecab|cabocha|juman|knp|yahoo-ma|yahoo-da] [service address] [application id]
    /// Analyzes a text file, prints the analysis, the statistics and the plugins' findings, and shows
    /// the first sentence in the three views when it has segments. Run it with the engines' folder (stubs/) as the working
    /// directory.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// STAThread is needed because Show runs a Windows Forms message loop on this thread.
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("Example <text file> [mecab|cabocha|juman|knp|yahoo-ma|yahoo-da] [service address] [application id]");
                return 2;
            }
            // Without a second argument the engine is cabocha; any unrecognized name also falls to
            // CCabocha in Engine's default case.
            string engine = args.Length > 1 ? args[1] : "cabocha";

            CDocument doc = new CDocument();
            doc.ConvertShortEssay(CNLP.ReadFile(args[0]));

            foreach (CSentence sentence in doc.GetALLSentenceList())
            {
                bool enabled;
                // A new engine object is made for each sentence. The address and application id
                // only matter to the yahoo engines: a null address leaves the service URL as it
                // was, and the id defaults to an empty string.
                NLPBASE nlp = Engine(engine, args.Length > 2 ? args[2] : null, args.Length > 3 ? args[3] : "", out enabled);
                // The enabled flag is tested first, so Analyze is never called on a disabled
                // engine; either failure prints nlp.Error and stops the run before any statistics.
                if (!enabled || !nlp.Analyze(sentence.Text))
                {
                    Console.WriteLine(nlp.Error);
                    return 1;
                }
                // ConvertTo parses the engine's result text into the sentence's morphemes,
                // segments, clause and tree, which Print reads next.
                sentence.ConvertTo(nlp.ResultText);
                Print(sentence);
            }

            CEvaluationGeneral a = doc.Attribute;
            Console.WriteLine("== statistics");
            Console.WriteLine("characters {0} (without spaces {1}), paragraphs {2}, sentences {3}, morphemes {4}, words {5}, unique words {6}",
                a.TotalCharCount, a.TotalCharCountNonSpace, a.ParagraphCount, a.TotalSentenceCount, a.TotalMorphemeCount, a.TotalWordCount, a.TotalUniqueWordCount);
            Console.WriteLine("kanji {0}%, sentences per paragraph {1}, sentence length: average {2}, median {3}, max {4}, min {5}",
                a.KanjiContentPercentage, a.AverageOfSentenceInParagraph, a.AverageSentenceLength, a.MedianSentenceLength, a.MaxSentenceLength, a.MinSentenceLength);
            Console.WriteLine("Flesch reading ease {0:F2}, Flesch-Kincaid grade {1:F2}, vocabulary variety {2:F2}, Yule's K {3:F1}",
                a.FleschReadingEase, a.FleschKincaidGradeLevel, a.VarietyRateVocabulary, a.YuleK);

            Console.WriteLine("== plugins in {0}", IPluginBase.PluginFolder);
            // FindPlugins gives null for a folder without DLLs, as the tests show, so ?? turns
            // that into an empty loop; a plugin whose CreateInstance returns null is skipped.
            foreach (CPluginInfo info in CPluginInfo.FindPlugins(IPluginBase.PluginFolder) ?? new CPluginInfo[0])
            {
                IPlugin plugin = info.CreateInstance();
                if (plugin == null) continue;
                foreach (CSentence sentence in doc.GetALLSentenceList())
                    foreach (CCheck check in plugin.Check(sentence))
                        Console.WriteLine("{0}: {1} 「{2}」 {3}", plugin.Name, sentence.Text, check.TargetText, check.Text);
            }

            // A segment-less result, such as mecab's, leaves nothing for the views, so the window
            // is only opened when segments exist.
            if (doc.GetALLSentenceList()[0].SegmentList.Count > 0) Show(doc.GetALLSentenceList()[0]);
            return 0;
        }

        /// <summary>
        /// Maps an engine name to its wrapper and returns the class's static Enabled flag through
        /// enabled. For the yahoo engines, a given address becomes the static SearviceURL with
        /// every trailing slash trimmed and the service path added, so "x/" and "x" both give
        /// "x/MAService/V1/parse"; the URL stays set for the rest of the run.
        /// </summary>
        static NLPBASE Engine(string name, string address, string appid, out bool enabled)
        {
            switch (name)
            {
                case "mecab": enabled = CMecab.Enabled; return new CMecab();
                case "juman": enabled = CJuman.Enabled; return new CJuman();
                case "knp": enabled = CKNP.Enabled; return new CKNP();
                case "yahoo-ma":
                case "yahoo-da":
                    if (name == "yahoo-ma")
                    {
                        if (address != null) CYahooMA.SearviceURL = address.TrimEnd('/') + "/MAService/V1/parse";
                        CYahooMA ma = new CYahooMA(appid);
                        enabled = CYahooMA.Enabled;
                        return ma;
                    }
                    if (address != null) CYahooDA.SearviceURL = address.TrimEnd('/') + "/DAService/V1/parse";
                    CYahooDA da = new CYahooDA(appid);
                    enabled = CYahooDA.Enabled;
                    return da;
                default: enabled = CCabocha.Enabled; return new CCabocha();
            }
        }

        /// <summary>
        /// Prints each morpheme's text, part of speech and reading, then each segment's index,
        /// text, the index of the segment it modifies and its typed words, and finally the clause
        /// tree.
        /// </summary>
        static void Print(CSentence sentence)
        {
            Console.WriteLine("== {0}", sentence.Text);
            foreach (CMorpheme m in sentence.MorphemeList)
                Console.WriteLine("  {0}\t{1}\t{2}", m.Text, m.PosString, m.Read);
            foreach (CSegment s in sentence.SegmentList)
            {
                Console.Write("  [{0}] {1} -> {2}:", s.Index, s.Text, s.ModifyIndex);
                foreach (CWord w in s.WordList) Console.Write(" {0}({1})", w.Text, w.TypeString);
                Console.WriteLine();
            }
            if (sentence.Clause != null) PrintClauses(sentence.Clause, "  ");
        }

        /// <summary>
        /// Prints the children of the given clause, not the clause itself, so the sentence's top
        /// clause acts only as a container; each level of recursion indents by two more spaces.
        /// </summary>
        static void PrintClauses(CClause clause, string indent)
        {
            foreach (CClause c in clause.ClauseList)
            {
                Console.WriteLine("{0}{1}: {2}", indent, c.TypeString, c.TextModified);
                PrintClauses(c, indent + "  ");
            }
        }

        static void Show(CSentence sentence)
        {
            Form form = new Form { Text = sentence.Text, Width = 900, Height = 720 };
            Panel[] panels = new Panel[3];
            // Three 220-pixel panels docked at the top take 660 of the form's 720-pixel height.
            for (int i = 2; i >= 0; i--)
            {
                panels[i] = new Panel { Dock = DockStyle.Top, Height = 220, BackColor = Color.White, BorderStyle = BorderStyle.FixedSingle };
                form.Controls.Add(panels[i]);
            }
            CSentenceView sentenceView = new CSentenceView(panels[0], sentence);
            CClauseView clauseView = new CClauseView(panels[1], sentence);
            CTreeView treeView = new CTreeView(panels[2], sentence.Tree);
            // Drawing waits for the Shown event, so the views draw once the form is on screen;
            // Application.Run blocks until the window is closed.
            form.Shown += delegate
            {
                sentenceView.Draw();
                clauseView.Draw();
                treeView.Draw();
            };
            Application.Run(form);
        }
    }
}
