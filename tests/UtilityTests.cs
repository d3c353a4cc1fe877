/*
 * Checks CUtility's file helpers against real files in fresh temporary folders: zip compression
 * and extraction, XML and binary saving and loading, dictionary sorting, directory copying,
 * password conversion and the color list. Each test makes its own folder with TestEnv.NewFolder,
 * so no test sees another's files. One test changes the process's working directory, which is why
 * the assembly runs its tests one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ionic.Zip;
using saezuri.NLP;
using Xunit;

namespace saezuri.Tests
{
    public class UtilityTests
    {
        [Fact]
        public void ZipKeepsJapaneseFileNames()
        {
            string dir = TestEnv.NewFolder();
            string source = Path.Combine(dir, "元");
            Directory.CreateDirectory(source);
            File.WriteAllText(Path.Combine(source, "日本.txt"), "日本語の内容");
            string zip = Path.Combine(dir, "a.zip");

            // Reading back with CNLP.CODE_SJIS as the entry-name encoding and still getting
            // "日本.txt" shows that the archive stores its names in a form that this encoding
            // decodes.
            Assert.True(CUtility.ZipDirectoryCompression(zip, source));
            using (ZipFile read = ZipFile.Read(zip, new ReadOptions { Encoding = CNLP.CODE_SJIS }))
                Assert.Equal("日本.txt", Assert.Single(read.Entries).FileName);
            string target = Path.Combine(dir, "先");
            Assert.True(CUtility.ZipExtraction(zip, target));
            Assert.Equal("日本語の内容", File.ReadAllText(Path.Combine(target, "日本.txt")));

            // ZipCompression takes a list of files rather than a folder; the test checks only that
            // exactly one file named 日本.txt comes out, at whatever depth inside the target.
            string list = Path.Combine(dir, "b.zip");
            Assert.True(CUtility.ZipCompression(list, new List<string>() { Path.Combine(source, "日本.txt") }));
            string target2 = Path.Combine(dir, "先2");
            Assert.True(CUtility.ZipExtraction(list, target2));
            string extracted = Assert.Single(Directory.GetFiles(target2, "*", SearchOption.AllDirectories));
            Assert.Equal("日本.txt", Path.GetFileName(extracted));
        }

        [Fact]
        public void ZipExtractionSkipsEntriesOutsideTheFolderAndMissingArchives()
        {
            string dir = TestEnv.NewFolder();
            string zip = Path.Combine(dir, "evil.zip");
            using (ZipFile write = new ZipFile())
            {
                write.AddEntry("ok.txt", "ok");
                // An entry whose name climbs out with "../" would land in dir itself if it were
                // extracted as written.
                write.AddEntry("../outside.txt", "evil");
                write.Save(zip);
            }
            string target = Path.Combine(dir, "out");
            // Extraction still reports true when it skips such an entry, while the safe entry
            // beside it is written normally.
            Assert.True(CUtility.ZipExtraction(zip, target));
            Assert.True(File.Exists(Path.Combine(target, "ok.txt")));
            Assert.False(File.Exists(Path.Combine(dir, "outside.txt")));

            // A path with no archive behind it gives false rather than an exception.
            Assert.False(CUtility.ZipExtraction(Path.Combine(dir, "missing.zip"), target));
        }

        /// <summary>
        /// Builds one reading with two spellings, the second disabled, so the round trips below
        /// must keep order, text and the Enabled flag.
        /// </summary>
        static CHomonymSet Homonyms()
        {
            CHomonymSet set = new CHomonymSet();
            CHomonym homonym = new CHomonym() { Read = "きかい" };
            homonym.Items.Add(new CHomonym.CHomonymOne() { Text = "機械", Mean = "machine" });
            homonym.Items.Add(new CHomonym.CHomonymOne() { Text = "機会", Mean = "chance", Enabled = false });
            set.HomonymList.Add(homonym);
            return set;
        }

        static void AssertHomonyms(CHomonymSet set)
        {
            CHomonym homonym = Assert.Single(set.HomonymList);
            Assert.Equal("きかい", homonym.Read);
            Assert.Equal(new[] { "機械", "機会" }, homonym.Items.ConvertAll(i => i.Text));
            Assert.False(homonym.Items[1].Enabled);
        }

        [Fact]
        public void SaveDataAndSaveDataBinaryRoundTrip()
        {
            // The "sub" folder is never created here, so SaveData and SaveDataBinary must create
            // missing parent folders themselves.
            string dir = Path.Combine(TestEnv.NewFolder(), "sub");
            Assert.True(CUtility.SaveData(Path.Combine(dir, "h.xml"), Homonyms()));
            AssertHomonyms(CUtility.LoadData<CHomonymSet>(Path.Combine(dir, "h.xml")));
            Assert.True(CUtility.SaveDataBinary(Path.Combine(dir, "h.bin"), Homonyms()));
            AssertHomonyms(CUtility.LoadDataBinary<CHomonymSet>(Path.Combine(dir, "h.bin")));

            // A plain file name saves into the current folder.
            Directory.SetCurrentDirectory(dir);
            // This passes only because the working directory was set to dir on the line above.
            Assert.True(CUtility.SaveData("plain.xml", Homonyms()));
            AssertHomonyms(CUtility.LoadData<CHomonymSet>(Path.Combine(dir, "plain.xml")));
        }

        [Fact]
        public void LoadDataBinaryRefusesTypesItsBinderDoesNotAllow()
        {
            string file = Path.Combine(TestEnv.NewFolder(), "list.bin");
            Assert.True(CUtility.SaveDataBinary(file, new System.Collections.ArrayList() { 1, "a" }));
            // The save succeeds, but the load gives null instead of the list, because its type is
            // not one that LoadDataBinary accepts.
            Assert.Null(CUtility.LoadDataBinary<System.Collections.ArrayList>(file));
        }

        [Fact]
        public void SortByValueSortsBothWays()
        {
            Dictionary<string, int> dict = new Dictionary<string, int>() { { "b", 2 }, { "c", 3 }, { "a", 1 } };
            // The keys go in as b, c, a; sorting by value ascending (true) gives a, b, c, and
            // descending (false) gives c, b, a.
            Assert.Equal(new[] { "a", "b", "c" }, CUtility.SortByValue(dict, true).Select(p => p.Key));
            Assert.Equal(new[] { "c", "b", "a" }, CUtility.SortByValue(dict, false).Select(p => p.Key));
        }

        [Fact]
        public void CopyDirectoryCopiesTheTree()
        {
            string dir = TestEnv.NewFolder();
            Directory.CreateDirectory(Path.Combine(dir, "src", "子"));
            File.WriteAllText(Path.Combine(dir, "src", "子", "a.txt"), "a");
            // The destination folder does not exist beforehand, and the nested folder 子 must be
            // recreated inside it.
            CUtility.CopyDirectory(Path.Combine(dir, "src"), Path.Combine(dir, "dst"));
            Assert.Equal("a", File.ReadAllText(Path.Combine(dir, "dst", "子", "a.txt")));
        }

        [Fact]
        public void ConvertPasswordForStorageHashesThePassword()
        {
            string stored = CUtility.ConvertPasswordForStorage("secret");
            Assert.NotEqual("secret", stored);
            // The same password must always give the same stored string, or a later comparison
            // against the stored value would fail.
            Assert.Equal(stored, CUtility.ConvertPasswordForStorage("secret"));
            Assert.NotEqual(stored, CUtility.ConvertPasswordForStorage("secret2"));
        }

        [Fact]
        public void ColorListHoldsTheColorNamesInOrder()
        {
            // ColorList must follow the declaration order of the ColorName enum, name for name.
            Assert.Equal(Enum.GetNames(typeof(CUtility.ColorName)), CUtility.ColorList.Select(c => c.Name));
            Assert.All(CUtility.ColorList, c => Assert.True(c.IsKnownColor));
        }
    }
}
