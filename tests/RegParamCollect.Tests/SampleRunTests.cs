/*
 * End-to-end tests of the built program. A fixture runs it once on a copy of the sample root, and
 * most tests read that run's output and generated files. Tests that need a broken or changed tree
 * make their own copy and run the program again. Results are checked by exact text in the
 * generated header and C source, with Section cutting out the part of a file a test is about.
 */
using System.IO;
using Xunit;

namespace RegParamCollect.Tests
{
    /// <summary>One run of the program on a copy of the sample root, shared by the tests that read it.</summary>
    public class SampleRun
    {
        /// <summary>
        /// xUnit builds this fixture once for the whole class, so the program runs a single time
        /// and every test sees the same root, output and exit code.
        /// </summary>
        public readonly string Root = RunProgram.CopySample();
        public readonly string Output;
        public readonly int ExitCode;

        public SampleRun()
        {
            ExitCode = RunProgram.Run(out Output, Root);
        }
    }

    public class SampleRunTests : IClassFixture<SampleRun>
    {
        readonly SampleRun _run;

        public SampleRunTests(SampleRun run)
        {
            _run = run;
        }

        static string Section(string text, string from, string to)
        {
            // Returns the text from the first occurrence of from up to, but not including, the
            // next occurrence of to. If either string is missing, Substring throws.
            text = text.Substring(text.IndexOf(from));
            return text.Substring(0, text.IndexOf(to));
        }

        [Fact]
        public void WritesFiveFilesWithOneRowPerParameterAndKeyboardInject()
        {
            Assert.Equal(0, _run.ExitCode);
            foreach (string f in new[] { RunProgram.ParamsH, RunProgram.UsercfgC, "Drivers/BSP/Feature/canopyAuto_usercfg.h",
                                         "TouchGFX/gui/src/simulator/canopyAuto_usercfg.c", "TouchGFX/gui/include/gui/simulator/canopyAuto_usercfg.h" })
            {
                Assert.Contains("Created => " + Path.Combine(_run.Root, f), _run.Output);
                Assert.True(File.Exists(Path.Combine(_run.Root, f)), f);
            }
            string h = RunProgram.Read(_run.Root, RunProgram.ParamsH);
            Assert.Contains("{ \"gblKeyboardInject\", \"KeyboardInject\", 0x884,", h);
            // Each parameter row starts with two spaces and a quoted name, so the split yields
            // rows + 1 pieces: five rows, one of them gblKeyboardInject.
            Assert.Equal(5, h.Split("  { \"").Length - 1);
        }

        [Fact]
        public void AcceptsTheOtherTreeLayout()
        {
            string root = RunProgram.CopySample();
            // With TouchGFX renamed to TouchGFX_Oxpecker, the program still finds its folders and
            // writes the simulator file there.
            Directory.Move(Path.Combine(root, "TouchGFX"), Path.Combine(root, "TouchGFX_Oxpecker"));
            string output;

            Assert.Equal(0, RunProgram.Run(out output, root));
            Assert.Contains("Volume", RunProgram.Read(root, "TouchGFX_Oxpecker/gui/src/simulator/canopyAuto_usercfg.c"));
        }

        [Fact]
        public void AssignsFixedExplicitAndAllocatedNumbersAndBuckets()
        {
            string h = RunProgram.Read(_run.Root, RunProgram.ParamsH);
            // 0x860 and the explicit 0x8A0 and 0x8A1 appear as written, and Volume gets 0x8C3, the
            // first number the engine hands out when it chooses.
            Assert.Contains("{ \"gblDispTout\", \"Display Timeout\", 0x860,", h);
            Assert.Contains("{ \"sampleBeep\", \"Key Beep\", 0x8A0,", h);
            Assert.Contains("{ \"sampleTheme\", \"Theme\", 0x8A1,", h);
            Assert.Contains("{ \"sampleVolume\", \"Volume\", 0x8C3,", h);

            string c = RunProgram.Read(_run.Root, RunProgram.UsercfgC);
            Assert.Contains(".display_timeout = 0x1E,", c);
            Assert.Contains("return user_cfg_temporary.display_timeout;", c);
            string buckets = Section(c, "GetBucketIndex(uint16_t attributeNumber )", "return retval;");
            Assert.Contains("case 0x8A0: // \"Key Beep\" PARAM_TYPE_BOOL ps_byte", buckets);
            Assert.Contains("case 0x8C3: // \"Volume\" PARAM_TYPE_NUMERIC ps_byte", buckets);
            // 0x860 gets no bucket case, which fits BucketIndex refusing parameters that are not
            // vendor-new.
            Assert.DoesNotContain("0x860", buckets);
        }

        [Fact]
        public void DescriptorsLandInTablesAndGenericSetInt()
        {
            string h = RunProgram.Read(_run.Root, RunProgram.ParamsH);
            // The Volume row carries size 1, default 0x05, the range 0 to 10 and its three NVALs.
            Assert.Contains("0x8C3, 1, \"false\", 0x05, \"na\", 0, 10, {0, 5, 10}, spc_vendornew", h);
            Assert.Contains("0x8A1, 20, \"false\", 0x00, \"Dark\", 0, 0, { 0 }, spc_vendornew, 4", h);

            string c = RunProgram.Read(_run.Root, RunProgram.UsercfgC);
            // Inside the generic set switch, the Volume case rejects values above max 10 and has
            // one case per NVAL.
            string volume = Section(c, "case 0x8C3:  // \"Volume\"", "} // switch");
            Assert.Contains("if (  value > 10)", volume);
            Assert.Contains("if ( false == true )", volume);
            Assert.Contains("case 0:", volume);
            Assert.Contains("case 5:", volume);
            Assert.Contains("case 10:", volume);
        }

        [Fact]
        public void StubDefinedInFeatureSourceGetsNoEmptyBody()
        {
            string c = RunProgram.Read(_run.Root, RunProgram.UsercfgC);
            // sampleVolume's set stub already exists in a feature source, so only a call to it is
            // generated. Its get stub and sampleBeep's set stub still get generated bodies.
            Assert.DoesNotContain("void sampleVolume_cbsetstubfn(uint32_t value)", c);
            Assert.Contains("sampleVolume_cbsetstubfn( cvalue );", c);
            Assert.Contains("void sampleVolume_cbgetstubfn(uint32_t * value)", c);
            Assert.Contains("void sampleBeep_cbsetstubfn(uint32_t value)", c);
        }

        [Fact]
        public void PrintsCountTable()
        {
            // Each count row shows the name, the count found and the limit.
            Assert.Matches(@"APPLICATION_COUNT\s+\|\s+2 \|\s+10", _run.Output);
            Assert.Matches(@"Vendor String PARAM Count\s+\|\s+1 \|\s+15", _run.Output);
            Assert.Matches(@"""Settings""\s+\|\s+2 \|\s+18", _run.Output);
            Assert.Matches(@"""Display""\s+\|\s+2 \|\s+18", _run.Output);
        }

        [Fact]
        public void OtherPackagingToolVersionStopsBeforeAnyFile()
        {
            string root = RunProgram.CopySample();
            string xml = Path.Combine(root, "bldChainVersions.xml");
            File.WriteAllText(xml, File.ReadAllText(xml).Replace("2.4.0.0", "2.5.0.0"));
            string output;

            Assert.Equal(1, RunProgram.Run(out output, root));
            Assert.Contains("RegParamCollect error: Error: Oxpecker_Package_Tool.exe invalid version: 2.4.0.0. Expected version: 2.5.0.0", output);
            Assert.False(File.Exists(Path.Combine(root, RunProgram.ParamsH)));
        }

        [Fact]
        public void DuplicateSetCallbackNamesFileAndLine()
        {
            string root = RunProgram.CopySample();
            string cpp = Path.Combine(root, "TouchGFX/gui/src/display_screen/DisplayView.cpp");
            // Giving Beep the Theme set callback makes the second use a duplicate. The error names
            // the source file and the line where it was found, and the parameter header is left
            // empty.
            File.WriteAllText(cpp, File.ReadAllText(cpp).Replace("sampleBeepSet", "sampleThemeSet"));
            string output;

            Assert.Equal(1, RunProgram.Run(out output, root));
            Assert.Contains("Error: setcallback: sampleThemeSet has already been defined; must be unique", output);
            Assert.Contains("Parse Error: Duplication Error", output);
            Assert.Contains("File: " + cpp + ", Line: 30", output);
            Assert.Equal("", RunProgram.Read(root, RunProgram.ParamsH));
        }

        [Fact]
        public void NoArgumentPrintsUsage()
        {
            string output;

            // Without a root argument, the program prints its usage and exits with 1.
            Assert.Equal(1, RunProgram.Run(out output));
            Assert.Contains("Usage: RegParamCollect <DCS-Oxpecker Rootfolder>", output);
        }

        [Theory]
        [InlineData("", "RegParamCollect: bad rootfolder: ")]
        [InlineData("TouchGFX/gui/src", "RegParamCollect bad scanfolder: ")]
        [InlineData("Drivers/BSP/Feature", "RegParamCollect: bad stubfunc scanfolder: ")]
        [InlineData("Core/Inc", "OutPr: canopycoreincDir folder not found: ")]
        [InlineData("TouchGFX/gui/include/gui/simulator", "SimPr: folder not found : ")]
        public void MissingFolderIsNamed(string folder, string message)
        {
            string root = RunProgram.CopySample();
            Directory.Delete(Path.Combine(root, folder), true);
            string output;

            Assert.Equal(1, RunProgram.Run(out output, root));
            Assert.Contains(message + Path.Combine(root, folder), output);
        }
    }
}
