/*
 * Unit tests that call the program's helper, rules engine, bucket index, parse contexts, static
 * rules, version check and file scanner directly, in-process, instead of running the built
 * program. Tests that need a source tree take their own copy of the sample root from
 * RunProgram.CopySample. Parameter contexts are built field by field through Inputs.Ctx, so tests
 * do not share collections or files. The BucketIndex tests use a local subclass so that each test
 * gets a separate instance whose counts start at zero.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace RegParamCollect.Tests
{
    public class HelperAndRulesTests
    {
        /// <summary>
        /// hextoint reads both notations. "0x1F" gives 1*16 + 15 = 31, text without the prefix is
        /// read as decimal, and text that is neither gives -1 instead of throwing.
        /// </summary>
        [Fact]
        public void HexToIntReadsHexAndDecimalAndGivesMinusOneOnBadText()
        {
            var h = new Helper();
            Assert.Equal(31, h.hextoint("0x1F"));
            Assert.Equal(25, h.hextoint("25"));
            Assert.Equal(-1, h.hextoint("zz"));
        }

        /// <summary>
        /// With a size of 1, the value 255 passes and 256 fails. A size of 3 is refused even for
        /// the value 1.
        /// </summary>
        [Fact]
        public void CheckParamsizeAcceptsTheSizeMaximumOnly()
        {
            var h = new Helper();
            Assert.True(h.CheckParamsize("1", "255"));
            Assert.False(h.CheckParamsize("1", "256"));
            Assert.False(h.CheckParamsize("3", "1"));
        }

        /// <summary>
        /// Braces, commas and the spaces around each item are all removed, leaving only the three
        /// values.
        /// </summary>
        [Fact]
        public void ValsetToArraySplitsAndStripsBraces()
        {
            Assert.Equal(new[] { "1", "2", "3" }, new Helper().ValsetToArray("{ 1, 2 ,3 }"));
        }

        /// <summary>
        /// Both refusals come back as false with a message: 0x8C4 lies above the allowed range, and
        /// 0x862 is a number already used or reserved.
        /// </summary>
        [Fact]
        public void RulesEngineRefusesNumbersOutOfRangeOrTaken()
        {
            var re = new RulesEngine();
            string hex, msg;
            Helper.SpecialCases sc;
            OverrideOptions oo;

            Assert.False(re.GetAttributeValue("a", 0x8C4, out hex, out sc, out oo, out msg));
            Assert.Contains("outside allowed canopy range", msg);
            Assert.False(re.GetAttributeValue("b", 0x862, out hex, out sc, out oo, out msg));
            Assert.Contains("0x862 type: b cannot be used - already in use or reserved", msg);
        }

        /// <summary>
        /// Passing 0 asks the engine to choose a number. A new engine hands out 0x8C3 first, counts
        /// down one at a time and marks each context as spc_vendornew.
        /// </summary>
        [Fact]
        public void RulesEngineAllocatesDownwardUntilExhausted()
        {
            var re = new RulesEngine();
            string hex, msg;
            Helper.SpecialCases sc;
            OverrideOptions oo;

            Assert.True(re.GetAttributeValue("p0", 0, out hex, out sc, out oo, out msg));
            Assert.Equal("0x8C3", hex);
            Assert.Equal(Helper.SpecialCases.spc_vendornew, sc);
            Assert.True(re.GetAttributeValue("p1", 0, out hex, out sc, out oo, out msg));
            Assert.Equal("0x8C2", hex);
            // 0x895..0x8C3 are free at the start: 47 numbers in all.
            for (int i = 2; i < 47; i++)
                Assert.True(re.GetAttributeValue("p" + i, 0, out hex, out sc, out oo, out msg));
            // After 2 + 45 requests, the last number handed out is 0x8C3 - 46 = 0x895, the bottom
            // of the range, so the 48th request finds nothing left.
            Assert.Equal("0x895", hex);
            Assert.False(re.GetAttributeValue("p47", 0, out hex, out sc, out oo, out msg));
            Assert.Contains("exhausted", msg);
        }

        /// <summary>
        /// Gives each test its own BucketIndex, so the counts per size start at zero and no count
        /// carries over between tests.
        /// </summary>
        class FreshBucketIndex : BucketIndex { }

        /// <summary>
        /// Builds a parsed context as if the engine had given it attribute number attr and marked
        /// it vendor-new. The type name is made from attr, so contexts with different numbers do
        /// not clash.
        /// </summary>
        static ParamContext Vendor(string attr, string ptype, string size)
        {
            ParamContext pc = Inputs.Ctx(Inputs.Fields("t" + attr, ptype, size: size));
            pc.cparamattribute = attr;
            pc.specialcase = Helper.SpecialCases.spc_vendornew;
            return pc;
        }

        [Fact]
        public void BucketIndexCountsEachSizeSeparately()
        {
            var bi = new FreshBucketIndex();
            int b;
            // Indexes are counted per storage size. The one-byte numeric, the 20-byte string and
            // the two-byte numeric each start their own count at 0, and the one-byte bool then
            // becomes the second one-byte entry, with index 1.
            bi.GetBucketIndex(Vendor("0x8C3", "PARAM_TYPE_NUMERIC", "1"), out b);
            Assert.Equal(0, b);
            bi.GetBucketIndex(Vendor("0x8C2", "PARAM_TYPE_STRING", "20"), out b);
            Assert.Equal(0, b);
            bi.GetBucketIndex(Vendor("0x8C1", "PARAM_TYPE_NUMERIC", "2"), out b);
            Assert.Equal(0, b);
            bi.GetBucketIndex(Vendor("0x8C0", "PARAM_TYPE_BOOL", "1"), out b);
            Assert.Equal(1, b);
            // Asking again for 0x8C3 returns its earlier index 0 instead of taking a new slot.
            bi.GetBucketIndex(Vendor("0x8C3", "PARAM_TYPE_NUMERIC", "1"), out b);
            Assert.Equal(0, b);
        }

        [Fact]
        public void BucketIndexRefusesNonVendorAndUnsupportedSize()
        {
            var bi = new FreshBucketIndex();
            int b;
            // Only vendor-new contexts get a bucket. The legacy special case throws an exception
            // naming the attribute, and a numeric of size 3 is refused with an internal error.
            ParamContext legacy = Vendor("0x860", "PARAM_TYPE_NUMERIC", "1");
            legacy.specialcase = Helper.SpecialCases.spc_zlegacywithauto;
            Assert.Contains("not supported for attr: 0x860", Assert.Throws<Exception>(() => bi.GetBucketIndex(legacy, out b)).Message);
            Assert.Contains("Internal Error attr: 0x8C3",
                            Assert.Throws<Exception>(() => bi.GetBucketIndex(Vendor("0x8C3", "PARAM_TYPE_NUMERIC", "3"), out b)).Message);
        }

        [Fact]
        public void ContextsRefuseFieldsOutOfOrder()
        {
            // A fresh context accepts only its first field. Entering a later state first throws,
            // for the parameter, numeric set and string set contexts alike.
            Assert.Throws<Exception>(() => new ParamContext("f", 1).EnterData(ParamContext.ParamCollectStates.stName, "\"n\""));
            Assert.Throws<Exception>(() => new ParamSetContext("f", 1).EnterData(ParamSetContext.ParamSetStates.stMaxValue, "1"));
            Assert.Throws<Exception>(() => new ParamSetContextString("f", 1).EnterData(ParamSetContextString.ParamSetStringStates.stDefaultString, "\"s\""));
        }

        [Fact]
        public void ValueListsNeedAtLeastOneValue()
        {
            // Every header field of each descriptor is entered but no NVAL or SVAL, so closing the
            // bracket throws because the value list is empty.
            var psc = new ParamSetContext("f", 1);
            psc.EnterData(ParamSetContext.ParamSetStates.stMinValue, "0");
            psc.EnterData(ParamSetContext.ParamSetStates.stMaxValue, "1");
            psc.EnterData(ParamSetContext.ParamSetStates.stEditflag, "true");
            psc.EnterData(ParamSetContext.ParamSetStates.stShowRadioWidget, "false");
            psc.EnterData(ParamSetContext.ParamSetStates.stDescr, "\"d\"");
            Assert.Throws<Exception>(() => psc.EnterData(ParamSetContext.ParamSetStates.stExitBracket, "NA"));

            var pscs = new ParamSetContextString("f", 1);
            pscs.EnterData(ParamSetContextString.ParamSetStringStates.stEditflag, "true");
            pscs.EnterData(ParamSetContextString.ParamSetStringStates.stShowRadioWidget, "false");
            pscs.EnterData(ParamSetContextString.ParamSetStringStates.stDefaultString, "\"s\"");
            Assert.Throws<Exception>(() => pscs.EnterData(ParamSetContextString.ParamSetStringStates.stExitBracket, "NA"));
        }

        [Fact]
        public void PerApplicationCountIsReportedOverAnotherFailedLimit()
        {
            // Nineteen parameters of application "App" exceed the per-application limit of 18,
            // while ApplicationCount is also raised to 11. The thrown message is the
            // per-application one, so that check is reported first.
            var tree = new Tree();
            for (int i = 0; i < 19; i++)
                tree.Collection.AddParam(Inputs.Ctx(Inputs.Fields("p" + i)));
            tree.Collection.ApplicationCount = 11;

            string msg = Assert.Throws<Exception>(() => tree.Rules.RulesCheck(tree.Collection)).Message;
            Assert.Equal("StaticRules: Exceeded Max params with Application: \"App\" : 19 Allowed: 18", msg);
        }

        [Fact]
        public void VersionchkNamesWhatIsMissing()
        {
            // Each step breaks one more thing, and the message shows which check runs first. With
            // the program's own entry renamed, the reference versions cannot be read. Once the
            // packaging tool's executable is also gone, its absence is reported instead. Once the
            // XML itself is gone, the XML error wins.
            string root = RunProgram.CopySample();
            string xml = Path.Combine(root, "bldChainVersions.xml");
            string text = File.ReadAllText(xml);

            File.WriteAllText(xml, text.Replace("RegParamCollect.exe", "Other.exe"));
            Assert.StartsWith("Error: unable to read reference versions", Assert.Throws<Exception>(() => new Versionchk(root)).Message);
            File.Delete(Path.Combine(root, "Oxpecker_Package_Tool.exe"));
            Assert.StartsWith("File not found: ", Assert.Throws<Exception>(() => new Versionchk(root)).Message);
            File.Delete(xml);
            Assert.StartsWith("Bad bldChainVersions.xml: ", Assert.Throws<Exception>(() => new Versionchk(root)).Message);
        }

        [Fact]
        public void VersionchkReadsAReadOnlyVersionFile()
        {
            string root = RunProgram.CopySample();
            string xml = Path.Combine(root, "bldChainVersions.xml");
            // The file is made readable by its owner only. The test passes if the constructor
            // returns without throwing, so Versionchk must read the file without asking for write
            // access.
            File.SetUnixFileMode(xml, UnixFileMode.UserRead);
            // root passes the mode bits; the immutable flag refuses it write access too
            Process.Start("chattr", "+i " + xml).WaitForExit();
            // The finally clears the immutable flag even when the constructor throws, so the temp
            // copy can still be removed.
            try { new Versionchk(root); }
            finally { Process.Start("chattr", "-i " + xml).WaitForExit(); }
        }

        [Fact]
        public void FileCollectSkipsCodeCacheAndPicksExtensionsPerScan()
        {
            string dir = Path.Combine(Path.GetTempPath(), "rpc-" + Guid.NewGuid().ToString("N"));
            // Places sources at the top, inside code_cache folders at two depths, and a header,
            // all in a unique temp folder.
            foreach (string f in new[] { "a/x.cpp", "a/y.c", "a/z.h", "code_cache/w.cpp", "b/code_cache/v.c", "b/dalveNia_usercfg.c" })
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(dir, f)));
                File.WriteAllText(Path.Combine(dir, f), "");
            }

            var fc = new FileCollect();
            // The default scan keeps only .cpp files outside any code_cache folder, so x.cpp is
            // the single result.
            fc.ScanFiles(dir);
            Assert.Equal(new[] { "x.cpp" }, fc.CollectedFiles.Select(f => f.Name));

            // The stub-function scan also takes .c files, but it still skips code_cache folders
            // and leaves out dalveNia_usercfg.c. Names are sorted because directory order is not
            // fixed.
            var stub = new FileCollect(FileCollect.FileScanCases.flscan_stubfn);
            stub.ScanFiles(dir);
            Assert.Equal(new[] { "x.cpp", "y.c" }, stub.CollectedFiles.Select(f => f.Name).OrderBy(n => n));
        }
    }
}
