/*
 * Tests that run ParamParser and ParamCollection in-process on text built by Inputs, checking the
 * messages they print. Tree.Parse writes each text into a fresh copy of the sample root and then
 * applies the descriptors the parser set aside, as the program does. Capture returns the printed
 * output with any thrown message appended, so an empty result means the input passed every check.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using static RegParamCollect.Tests.Inputs;

namespace RegParamCollect.Tests
{
    public class ParserAndCollectionTests
    {
        /// <summary>
        /// Uses a new Tree on each call, so each text is checked against an empty collection.
        /// </summary>
        static string Parse(string text)
        {
            return new Tree().Parse(text);
        }

        [Fact]
        public void ParserLimitsBlocksPerFile()
        {
            // Fifteen blocks in one file are one more than the 14 allowed.
            string text = string.Concat(Enumerable.Range(0, 15).Select(i => Block(Fields("p" + i))));
            Assert.Contains("Number of REGISTER_PARAM per-file exceeded max 15 allowed: 14", Parse(text));
        }

        [Fact]
        public void ParserLimitsLengths()
        {
            // A 31-character type is one over the 30 allowed.
            Assert.Contains("Type length exceeded: 31 allowed: 30", Parse(Block(Fields(new string('t', 31)))));
            // These lengths include the quotes. For the name, 28 characters plus two quotes make
            // 30 against 29 allowed, and for the short and application names, 19 plus two make 21
            // against 20.
            Assert.Contains("Name length exceeded: 30 allowed: 29", Parse(Block(Fields("a", name: "\"" + new string('n', 28) + "\""))));
            Assert.Contains("ShortName length exceeded: 21 allowed: 20", Parse(Block(Fields("a", shortName: "\"" + new string('s', 19) + "\""))));
            Assert.Contains("AppName length exceeded: 21 allowed: 20", Parse(Block(Fields("a", app: "\"" + new string('a', 19) + "\""))));
            // REGISTER_APPLICATION counts its name without the quotes: 17 characters against 16
            // allowed.
            string app = "REGISTER_APPLICATION(\n    app,\n    \"" + new string('a', 17) + "\");\n";
            Assert.Contains("max length exceeded: 17 allowed: 16", Parse(app));
        }

        [Fact]
        public void ParserChecksTypesAndSizes()
        {
            Assert.Contains("Unsupported Param Type : PARAM_TYPE_RADIO", Parse(Block(Fields("a", "PARAM_TYPE_RADIO"))));
            Assert.Contains("Bool Param length out of range : 2 allowed: 1", Parse(Block(Fields("a", size: "2"))));
            string output = Parse(Block(Fields("a", "PARAM_TYPE_STRING", size: "101", def: "0x00")));
            Assert.Contains("String length exceeded : 101 allowed: 100", output);
            // The error location names the file and the first line of the block.
            Assert.Matches(@"File: .*\.cpp, Line: 1\b", output);
        }

        [Fact]
        public void ParserNeedsTheNamedDescriptorBeforeTheParameter()
        {
            string num = Block(Fields("a", "PARAM_TYPE_NUMERIC", def: "0x00"));
            Assert.Matches(@"Parse Error: .*\n.*\.cpp, Line: 10\b", Parse(num));
            // A descriptor whose name carries extra text after aDescr is reported as not matching.
            Assert.Contains("DescriptorName not matching: aDescr x expect: aDescr", Parse(DescNum("aDescr x", "0", "1", "0x00") + num));
        }

        [Fact]
        public void ParserPassesOverALongerDescriptorNameBeforeTheNamedOne()
        {
            // aDescrOld begins with aDescr but is passed over; only the exactly named descriptor
            // is used, for numeric and string descriptors alike, and nothing is printed.
            string num = DescNum("aDescrOld", "0", "1", "0x00") + DescNum("aDescr", "0", "1", "0x00");
            Assert.Equal("", Parse(num + Block(Fields("a", "PARAM_TYPE_NUMERIC", def: "0x00"))));
            string str = DescString("aDescrOld", "Light") + DescString("aDescr", "Light,Dark");
            Assert.Equal("", Parse(str + Block(Fields("a", "PARAM_TYPE_STRING", size: "20", def: "0x01"))));
        }

        [Fact]
        public void CollectionRefusesDuplicates()
        {
            // Each later add repeats exactly one field of a: the get callback, the type, the name
            // or the descriptor name. Each is refused with false and a message, and only the first
            // parameter stays in the collection.
            var col = new Tree().Collection;
            Assert.True(col.AddParam(Ctx(Fields("a"))));
            bool added = true;

            Assert.Contains("getcallback: aGet has already been defined", Capture(() => added = col.AddParam(Ctx(Fields("b", get: "aGet")))));
            Assert.False(added);
            Assert.Contains("type: a has already been defined",
                            Capture(() => added = col.AddParam(Ctx(Fields("a", name: "\"o\"", descr: "o", set: "oSet", get: "oGet")))));
            Assert.False(added);
            Assert.Contains("name: \"a\" has already been defined", Capture(() => added = col.AddParam(Ctx(Fields("c", name: "\"a\"")))));
            Assert.False(added);
            Assert.Contains("descriptorName: aDescr has already been defined", Capture(() => added = col.AddParam(Ctx(Fields("d", descr: "aDescr")))));
            Assert.False(added);
            Assert.Equal(1, col.CountTotal);
        }

        [Fact]
        public void CollectionRefusesBoolDefaultAboveOne()
        {
            // A bool default must be 0 or 1, so 0x02 is refused.
            Assert.Contains("default value: 0x02 is outside allowed range 0 - 1", Capture(() => new Tree().Collection.AddParam(Ctx(Fields("a", def: "0x02")))));
        }

        [Fact]
        public void NamesWithTheSameCharacterSumAreMatchedByStrcmp()
        {
            // "ab" and "ba" have the same character sum, 97 + 98 = 195. The generated lookup
            // therefore must not switch on that sum and compares each name with strcmp instead.
            var tree = new Tree();
            tree.Parse(Block(Fields("ab", attr: "0x8A0")) + Block(Fields("ba", attr: "0x8A1")));
            tree.Collection.CreateParamListFile(tree.Rules, tree.Engine);

            string c = RunProgram.Read(tree.Root, RunProgram.UsercfgC);
            Assert.DoesNotContain("case 195:", c);
            Assert.Contains("if (strcmp(attrname, \"ab\") == 0)", c);
            Assert.Contains("if (strcmp(attrname, \"ba\") == 0)", c);
        }

        [Theory]
        [InlineData("10", "0x00,0x0B", "a has value set: 11 outside of defined min: 0 max:10 range")]
        [InlineData("300", "0x00", "a has max value: 300 outside of supported range. Max allowed: 255")]
        [InlineData("20", "0x00,0x01,0x02,0x03,0x04,0x05,0x06,0x07,0x08,0x09,0x0A", "NVAL Count: 11 exceeds max allowed: 10")]
        public void NumericDescriptorIsChecked(string max, string nvals, string message)
        {
            // Each row breaks one descriptor rule: NVAL 0x0B = 11 lies above max 10, max 300 lies
            // above 255, and 11 NVALs exceed the 10 allowed.
            Assert.Contains(message, Parse(DescNum("aDescr", "0", max, nvals) + Block(Fields("a", "PARAM_TYPE_NUMERIC", def: "0x00"))));
        }

        [Theory]
        [InlineData("20", "0x02", "default (index) 2 is outside range of SVAL array size: 2")]
        [InlineData("3", "0x00", "SVAL[0]: Light size is greater than allowed 3")]
        public void StringDescriptorIsChecked(string size, string def, string message)
        {
            // A default index of 2 lies past the two SVALs, whose indexes are 0 and 1. "Light" has
            // 5 characters against a size of 3.
            Assert.Contains(message, Parse(DescString("aDescr", "Light,Dark") + Block(Fields("a", "PARAM_TYPE_STRING", size: size, def: def))));
        }

        [Theory]
        [InlineData("PARAM_TYPE_STRING", "20", 16, "Vendor String Param Count Exceeded: 16 ; Allowed: 15")]
        [InlineData("PARAM_TYPE_BOOL", "1", 101, "Vendor Byte Param Count Exceeded: 101 ; Allowed: 100")]
        [InlineData("PARAM_TYPE_NUMERIC", "2", 41, "Vendor Word Param Count Exceeded: 41 ; Allowed: 40")]
        public void VendorCountsAreLimited(string ptype, string size, int count, string message)
        {
            var tree = new Tree();
            string msg;
            // The check stays false while count - 1 parameters are in and reports once the
            // count-th is added. Bools of size 1 count as bytes and numerics of size 2 as words.
            for (int i = 0; i < count; i++)
            {
                Assert.False(tree.Collection.CheckIfVendorCountsExceeded(tree.Rules, out msg));
                ParamContext pc = Ctx(Fields("v" + i, ptype, size: size));
                pc.specialcase = Helper.SpecialCases.spc_vendornew;
                tree.Collection.AddParam(pc);
            }
            Assert.True(tree.Collection.CheckIfVendorCountsExceeded(tree.Rules, out msg));
            Assert.Equal(message, msg);
        }
    }
}
