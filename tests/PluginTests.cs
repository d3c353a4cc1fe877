/*
 * Defines a checker plugin in the test assembly, then tests plugin discovery, creation, calling
 * and lookup by assembly name. It also tests how CCheck splits by range and compares, and that
 * exercises compare without their IDs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using saezuri.NLP;
using saezuri.plugin;
using Xunit;

namespace saezuri.Tests
{
    /// <summary>
    /// A checker plugin of the tests: reports the sentence's first character.
    /// </summary>
    public class FirstCharacterChecker : IPluginBase
    {
        public FirstCharacterChecker()
        {
            Name = "FirstCharacterChecker";
        }

        /// <summary>
        /// Reports the first character with range (0, 1); an empty sentence text would make
        /// Substring throw.
        /// </summary>
        public override List<CCheck> Check(CSentence SentencesData)
        {
            CCheck check = new CCheck() { Text = "first", TargetText = SentencesData.Text.Substring(0, 1), PluginAssembly = AssemblyName };
            check.TargetRange.Add(new CCheck.RangePosition(0, 1));
            return new List<CCheck>() { check };
        }
    }

    public class PluginTests
    {
        [Fact]
        public void APluginDerivedFromIPluginBaseIsFoundCreatedAndCalled()
        {
            // The folder scanned is the test assembly's, and Assert.Single needs this class to be
            // the only plugin found there.
            CPluginInfo[] infos = CPluginInfo.FindPlugins(Path.GetDirectoryName(typeof(PluginTests).Assembly.Location));
            CPluginInfo info = Assert.Single(infos);
            Assert.Equal(typeof(FirstCharacterChecker).FullName, info.ClassName);

            IPlugin plugin = info.CreateInstance();
            Assert.Equal("FirstCharacterChecker", plugin.Name);
            CCheck check = Assert.Single(plugin.Check(new CSentence("本を読んだ。")));
            Assert.Equal("本", check.TargetText);
            Assert.Equal("saezuri.Tests", check.PluginAssembly);

            // The lookup matches the assembly name, not the plugin's Name, so "saezuri" finds
            // nothing.
            Assert.Same(plugin, CPluginInfo.GetPluginByName("saezuri.Tests", new[] { plugin }));
            Assert.Null(CPluginInfo.GetPluginByName("saezuri", new[] { plugin }));
        }

        [Fact]
        public void FindPluginsGivesNullWithoutDlls()
        {
            // A missing folder is created and gives null, as does a folder holding only non-DLL
            // files.
            string missing = Path.Combine(TestEnv.NewFolder(), "plugins");
            Assert.Null(CPluginInfo.FindPlugins(missing));
            Assert.True(Directory.Exists(missing));
            File.WriteAllText(Path.Combine(missing, "readme.txt"), "no plugins");
            Assert.Null(CPluginInfo.FindPlugins(missing));

            // Outside a web request, a working directory without plugins/ still names that folder.
            Directory.SetCurrentDirectory(TestEnv.NewFolder());
            // PluginFolder is the full path of plugins under the current directory, ending with a
            // separator.
            Assert.Equal(Path.GetFullPath("plugins") + Path.DirectorySeparatorChar, IPluginBase.PluginFolder);
            Assert.Null(CPluginInfo.FindPlugins(IPluginBase.PluginFolder));
        }

        static CCheck Check(params CCheck.RangePosition[] ranges)
        {
            CCheck check = new CCheck() { Text = "t", TargetText = "本", PluginAssembly = "p" };
            check.TargetRange.AddRange(ranges);
            return check;
        }

        [Fact]
        public void DivideByRangeGivesOneCheckPerRange()
        {
            // A range is (start, length), so End is 5 + 3 = 8; a check with one range comes back
            // as the same object.
            CCheck single = Check(new CCheck.RangePosition(5, 3));
            Assert.Same(single, Assert.Single(single.DivideByRange()));
            Assert.Equal(8, single.TargetRange[0].End);

            // Each part keeps the ID and the Enabled flag and holds one range.
            CCheck two = Check(new CCheck.RangePosition(1, 1), new CCheck.RangePosition(4, 1));
            two.Enabled = false;
            List<CCheck> parts = two.DivideByRange();
            Assert.Equal(2, parts.Count);
            Assert.All(parts, p => Assert.Equal(two.ID, p.ID));
            Assert.All(parts, p => Assert.False(p.Enabled));
            Assert.Equal(new[] { 1, 4 }, parts.ConvertAll(p => Assert.Single(p.TargetRange).Start));
        }

        [Fact]
        public void IsEqualNeedsARangeWithTheSameStart()
        {
            // A check with no ranges is not equal even to itself; equality needs a range with the
            // same start, and the lengths 1 and 4 do not matter.
            CCheck none = Check();
            Assert.False(none.IsEqual(none));
            CCheck a = Check(new CCheck.RangePosition(2, 1));
            Assert.True(a.IsEqual(Check(new CCheck.RangePosition(2, 4))));
            Assert.False(a.IsEqual(Check(new CCheck.RangePosition(3, 1))));
        }

        [Fact]
        public void ExercisesCompareWithoutTheirIds()
        {
            CExerciseCategory category = new CExerciseCategory() { PluginAssemblye = "p", Type = 1, ExaminationSentence = "問" };
            CExercise a = new CExercise() { Category = category, PresentationSentence = "文", CorrectAnswer = "答", QuestionType = CExercise.QUESTIONTYPE.PLUGIN };
            CExercise b = new CExercise() { Category = category, PresentationSentence = "文", CorrectAnswer = "答", QuestionType = CExercise.QUESTIONTYPE.PLUGIN };
            // Exercises with the same fields get different IDs, yet IsEqual holds until
            // CorrectAnswer differs.
            Assert.NotEqual(a.ID, b.ID);
            Assert.True(CExercise.IsEqual(a, b));
            b.CorrectAnswer = "別";
            Assert.False(CExercise.IsEqual(a, b));
            Assert.Equal("プラグイン", a.QuestionTypeString);
        }
    }
}
