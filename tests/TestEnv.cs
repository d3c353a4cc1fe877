using System;
using System.IO;
using saezuri.NLP;
using Xunit;

// Tests change the process's working directory, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace saezuri.Tests
{
    /// <summary>
    /// Paths of the checkout, a scratch folder, and sentences analyzed through an engine (CaboCha by default).
    /// </summary>
    public static class TestEnv
    {
        public static string Root
        {
            get
            {
                string dir = Path.GetDirectoryName(typeof(TestEnv).Assembly.Location);
                while (!Directory.Exists(Path.Combine(dir, "stubs"))) dir = Path.GetDirectoryName(dir.TrimEnd('/'));
                return dir;
            }
        }

        /// <summary>
        /// Makes stubs/ the working directory, where the wrappers look for the engines.
        /// </summary>
        public static void InStubs()
        {
            Directory.SetCurrentDirectory(Path.Combine(Root, "stubs"));
        }

        public static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "saezuri-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static CSentence Cabocha(string text)
        {
            return Analyze(new CSentence(text));
        }

        public static CSentence Analyze(CSentence sentence)
        {
            InStubs();
            Assert.True(CCabocha.AvailableCheck());
            return Analyze(new CCabocha(), sentence);
        }

        public static CSentence Analyze(NLPBASE nlp, CSentence sentence)
        {
            Assert.True(nlp.Analyze(sentence.Text), nlp.Error);
            Assert.True(sentence.ConvertTo(nlp.ResultText));
            return sentence;
        }

        public static CDocument Document(string text)
        {
            CDocument doc = new CDocument();
            doc.ConvertShortEssay(text);
            foreach (CSentence sentence in doc.GetALLSentenceList()) Analyze(sentence);
            return doc;
        }
    }
}
