using System;
using System.IO;
using System.Linq;

namespace RegParamCollect.Tests
{
    /// <summary>Small inputs for the tests that call the program's classes directly.</summary>
    static class Inputs
    {
        /// <summary>The thirteen fields of a REGISTER_PARAMETER block, in the order ParseFile reads them.</summary>
        public static string[] Fields(string type, string ptype = "PARAM_TYPE_BOOL", string attr = "0", string size = "1",
                                      string def = "0x01", string name = null, string shortName = "\"S\"", string app = "\"App\"",
                                      string descr = null, string set = null, string get = null)
        {
            return new[] { type, name ?? "\"" + type + "\"", shortName, app, ptype, attr, size, "false",
                           descr ?? type + "Descr", def, "1", set ?? type + "Set", get ?? type + "Get" };
        }

        public static string Block(string[] fields)
        {
            return "REGISTER_PARAMETER(\n    " + string.Join(",\n    ", fields) + ");\n";
        }

        public static string DescNum(string descr, string min, string max, string nvals)
        {
            return "REGISTER_DESC_NUM(" + descr + ",\n    " + min + ",\n    " + max + ",\n    true,\n    false,\n    \"d\",\n"
                   + string.Join(",\n", nvals.Split(',').Select(v => "    NVAL(" + v + ", V)")) + ");\n";
        }

        public static string DescString(string descr, string svals)
        {
            return "REGISTER_DESC_STRING(" + descr + ",\n    true,\n    false,\n    \"d\",\n"
                   + string.Join(",\n", svals.Split(',').Select(v => "    SVAL(" + v + ", " + v + ")")) + ");\n";
        }

        /// <summary>A parameter context filled field by field, as ParseFile fills it.</summary>
        public static ParamContext Ctx(string[] fields)
        {
            var pc = new ParamContext("test.cpp", 1);
            for (int i = 0; i < fields.Length; i++)
                pc.EnterData(ParamContext.ParamCollectStates.stType + i, fields[i]);
            return pc;
        }

        /// <summary>Runs the action and returns what it printed, with the message of an exception it threw last.</summary>
        public static string Capture(Action action)
        {
            var sw = new StringWriter();
            TextWriter old = Console.Out;
            Console.SetOut(sw);
            try { action(); }
            catch (Exception e) { sw.WriteLine(e.Message); }
            finally { Console.SetOut(old); }
            return sw.ToString();
        }
    }

    /// <summary>A copy of the sample root with the program's collection, rules and rules engine.</summary>
    class Tree
    {
        public readonly string Root = RunProgram.CopySample();
        public readonly StaticRules Rules = new StaticRules();
        public readonly RulesEngine Engine = new RulesEngine();
        public ParamCollection Collection;

        public Tree()
        {
            Collection = new ParamCollection(Root);
        }

        /// <summary>
        /// Parses each text as a GUI source file and applies its descriptors, as Program.Main does;
        /// returns what was printed.
        /// </summary>
        public string Parse(params string[] sources)
        {
            return Inputs.Capture(() =>
            {
                foreach (string text in sources)
                {
                    string path = Path.Combine(Root, Guid.NewGuid().ToString("N") + ".cpp");
                    File.WriteAllText(path, text);
                    var pp = new ParamParser();
                    pp.ParseFile(path, Rules, Engine, ref Collection);
                    foreach (SpecialDescr d in pp.SpecialDescrList)
                    {
                        if (d.ParamType == "PARAM_TYPE_STRING")
                        {
                            var psc = new ParamSetContextString();
                            pp.GetOptionsWordForString(d.Descr, Rules, ref psc);
                            Collection.AugmentParamContext(psc, d.CType, Rules);
                        }
                        else
                        {
                            var psc = new ParamSetContext();
                            pp.GetOptionsWord(d.Descr, ref psc);
                            Collection.AugmentParamContext(psc, d.CType, Rules);
                        }
                    }
                }
            });
        }
    }
}
