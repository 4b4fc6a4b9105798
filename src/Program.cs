/*
 * Runs the command-line collection pass. It checks that the single root-folder argument and the
 * expected GUI source and driver subfolders exist, runs the version check, and then parses every
 * collected GUI source file into one shared ParamCollection. Special descriptors from each parser
 * become numeric or string set contexts, which are merged back into that collection. After that,
 * one fixed parameter is added and the driver files are searched for each getter and setter stub
 * name. Rules are then checked, counts printed and the parameter list file written, in that order;
 * any exception along the way ends the run with exit code 1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RegParamCollect
{
    class Program
    {
        /// <summary>
        /// Main returns the int value of one of these, so 0 means the whole pipeline, including
        /// writing the list file, finished.
        /// </summary>
        enum ExitCode : int
        {
            Success = 0,
            Error = 1,
        }

        /// <summary>
        /// Prints two tables: per-type parameter counts against the StaticRules maxima, then each
        /// application name with its parameter count against the single per-app limit. {0,-20}
        /// left-aligns the name in 20 characters and {1,7} and {2,8} right-align the numbers. A
        /// longer value widens its column rather than being cut, as the 10-character MaxAllowed
        /// header does in the 8-wide column.
        /// </summary>
        static void printParamCounts(ParamCollection pc, StaticRules sr)
        {
            Helper h = new Helper();
            Console.WriteLine("--------------------------------------------");
            Console.WriteLine("RegParamParser - {0}", h.Version);
            Console.WriteLine("--------------------------------------------");
            Console.WriteLine(String.Format("{0, -20} | {1, 7} | {2, 8}" ,"Parameters", "Current" , "MaxAllowed"));
            Console.WriteLine("--------------------------------------------");
            Console.WriteLine(String.Format("{0, -20} | {1, 7} | {2, 8}", "APPLICATION_COUNT", pc.ApplicationCount, sr.MaxAppl));
            Console.WriteLine(String.Format("{0, -20} | {1, 7} | {2, 8}", "PARAM_TYPE_BOOL", pc.CountTypeBool, sr.MaxTypeBool));
            Console.WriteLine(String.Format("{0, -20} | {1, 7} | {2, 8}", "PARAM_TYPE_RADIO", pc.CountTypeRadio, sr.MaxTypeRadio));
            Console.WriteLine(String.Format("{0, -20} | {1, 7} | {2, 8}", "PARAM_TYPE_NUMERIC", pc.CountTypeNumeric, sr.MaxTypeNumeric));
            Console.WriteLine(String.Format("{0, -20} | {1, 7} | {2, 8}", "PARAM_TYPE_CHARACTER", pc.CountTypeCharacter, sr.MaxTypeCharacter));
            Console.WriteLine(String.Format("{0, -20} | {1, 7} | {2, 8}", "PARAM_TYPE_STRING", pc.CountTypeString, sr.MaxTypeString));
            Console.WriteLine(String.Format("{0, -20} | {1, 7} | {2, 8}", "TOTAL_PARAMS", pc.CountTotal, sr.MaxAttributes));

            Console.WriteLine("--------------------------------------------");
            Console.WriteLine(String.Format("{0, -20} | {1, 7} | {2, 8}" ,"AppName", "Params" , "MaxAllowed"));
            Console.WriteLine("--------------------------------------------");
            foreach (string appname in pc.AppNameList)
            {
                Console.WriteLine(String.Format("{0, -20} | {1, 7} | {2, 8}", appname , pc.CountParamsPerAppName(appname) , sr.MaxParamsPerApp) );
            }
        }

        /// <summary>
        /// Same layout with a 30-character name column, but it reports vendor parameter counts by
        /// group (bool and byte together, word, string) instead of per type; this is the variant
        /// Main prints after the rules check.
        /// </summary>
        static void printParamCountsEx(ParamCollection pc, StaticRules sr)
        {
            Helper h = new Helper();
            Console.WriteLine("------------------------------------------------------");
            Console.WriteLine("RegParamParser - {0}", h.Version);
            Console.WriteLine("------------------------------------------------------");
            Console.WriteLine(String.Format("{0, -30} | {1, 7} | {2, 8}", "Parameters", "Current", "MaxAllowed"));
            Console.WriteLine("------------------------------------------------------");
            Console.WriteLine(String.Format("{0, -30} | {1, 7} | {2, 8}", "APPLICATION_COUNT", pc.ApplicationCount, sr.MaxAppl));
            Console.WriteLine(String.Format("{0, -30} | {1, 7} | {2, 8}", "Vendor Bool & Byte PARAM Count", pc.BoolByteCountVendorParams, sr.MaxVendorParamIntCount));
            Console.WriteLine(String.Format("{0, -30} | {1, 7} | {2, 8}", "Vendor Word PARAM Count", pc.WordCountVendorParams, sr.MaxVendorParamWordCount));
            Console.WriteLine(String.Format("{0, -30} | {1, 7} | {2, 8}", "Vendor String PARAM Count", pc.StrCountVendorParams, sr.MaxVendorParamStrCount));
            Console.WriteLine("------------------------------------------------------");
            Console.WriteLine(String.Format("{0, -30} | {1, 7} | {2, 8}", "AppName", "Params" , "MaxAllowed"));
            Console.WriteLine("------------------------------------------------------");
            foreach (string appname in pc.AppNameList)
            {
                Console.WriteLine(String.Format("{0, -30} | {1, 7} | {2, 8}", appname, pc.CountParamsPerAppName(appname), sr.MaxParamsPerApp));
            }
        }
        static int Main(string[] args)
        {
            // Starts as Error and becomes Success only after the list file is written, so any
            // exception caught below yields exit code 1.
            ExitCode retcode = ExitCode.Error;

            FileCollect fc = new FileCollect();                                 // files to collect * * .* files
            StaticRules sr = new StaticRules();                                // static rules
            RulesEngine re = new RulesEngine();
            // A second collector built with the stub-function scan case; the files it collects
            // from the driver folder are only searched as plain text below.
            FileCollect stubfnscan = new FileCollect(FileCollect.FileScanCases.flscan_stubfn);

            try
            {
                // Exactly one argument is accepted; throwing here is what turns the usage case
                // into exit code 1.
                if (args.Length != 1)
                {
                    Console.WriteLine("Usage: RegParamCollect <DCS-Oxpecker Rootfolder>");
                    throw (new Exception("Usage: RegCollectParam <DCS-Oxpecker Rootfolder"));
                }
                string rootfolder = args[0];
                string scanFolder;
                if ( ! Directory.Exists(rootfolder))
                {
                    string msg0 = String.Format("RegParamCollect: bad rootfolder: {0}", rootfolder);
                    throw (new Exception(msg0));
                }
                // Process files in scanFolder using the Files classes, _files collected
                if (Directory.Exists(Path.Combine( rootfolder, "TouchGFX")))
                {
                    // The GUI source folder is chosen by which of the two top folder names exists
                    // under the root; the chosen folder must still exist, checked next, or the run
                    // stops.
                    scanFolder = Path.Combine(rootfolder, @"TouchGFX/gui/src");
                }
                else
                {
                    scanFolder = Path.Combine(rootfolder, @"TouchGFX_Oxpecker/gui/src");
                }

                if (!Directory.Exists(scanFolder))
                {
                    string msg0 = String.Format("RegParamCollect bad scanfolder: {0}", scanFolder);
                    throw (new Exception(msg0));
                }
                string stubfnFolder = Path.Combine(rootfolder, @"Drivers/BSP/Feature");
                if (!Directory.Exists(stubfnFolder))
                {
                    string msg0 = String.Format("RegParamCollect: bad stubfunc scanfolder: {0}", stubfnFolder);
                    throw (new Exception(msg0));
                }
                //****************************************
                // Version check
                Versionchk ver = new Versionchk(rootfolder);
                // Runs before any scanning or parsing, so if it throws, nothing is parsed or
                // written.
                ver.VerifyVersions();

                // ****************************************

                ParamCollection paramCol = new ParamCollection(rootfolder);
                // Both folders are scanned up front, but the driver files are read only after all
                // GUI files are parsed, so every stub name is known by then.
                fc.ScanFiles(scanFolder);
                stubfnscan.ScanFiles(stubfnFolder);
                foreach (FileInfo fi in fc.CollectedFiles)
                {
                    // A fresh parser per file, while sr, re and paramCol are shared, so collected
                    // parameters and any attribute numbers handed out by the rules engine
                    // accumulate across all files.
                    ParamParser pp = new ParamParser();
                    pp.ParseFile(fi.FullName, sr, re, ref paramCol);
                    if (pp.SpecialDescrList.Count > 0)
                    {
                        foreach (SpecialDescr i in pp.SpecialDescrList)
                        {
                            // Only string and numeric descriptors are handled. Each gets a context
                            // created in its stUnknown state, which the parser fills from the
                            // descriptor text; it is then merged into the parameter found by its C
                            // type.
                            if (i.ParamType == "PARAM_TYPE_STRING")
                            {
                                ParamSetContextString psc = new ParamSetContextString();
                                pp.GetOptionsWordForString(i.Descr, sr, ref psc);
                                paramCol.AugmentParamContext(psc, i.CType, sr);
                            }
                            else if (i.ParamType == "PARAM_TYPE_NUMERIC")
                            {
                                ParamSetContext psc = new ParamSetContext();
                                pp.GetOptionsWord(i.Descr, ref psc);
                                paramCol.AugmentParamContext(psc, i.CType, sr);
                            }
                            else
                            {// do nothing
                            }
                        }
                    }
                    // Application counts are summed per file, since each parser only counts what
                    // it saw in its own file.
                    paramCol.ApplicationCount = paramCol.ApplicationCount + pp.ApplicationCount;                   // chack number of apps
                }
                // -----------------------------Post file processing----------------------
                // add CANOPY REQUIRED PARAM here
                ParamContext pc = new ParamContext();
                // Added after all files are parsed, so this parameter is present whatever the
                // sources contain.
                pc.SetContextKeyboardInject();
                paramCol.AddParam(pc);

                // Check each stub function name collected from the Param in file scan, if find changethat flag 
                // in context
                foreach (FileInfo fi in stubfnscan.CollectedFiles)
                {
                    // Each driver file is read whole once and then tested against every getter and
                    // setter stub name with an ordinal, case-sensitive substring test. A name
                    // found anywhere in the text marks that C type's stub as present, and nothing
                    // here ever marks one false.
                    using (StreamReader fs = new StreamReader(fi.FullName))
                    {
                        string readText = fs.ReadToEnd();        //read entire text in a file
                        // now go through coll of stub fns found in param context
                        foreach (StubFnInfo i in paramCol.GetStubFnList)
                        {
                            if (readText.Contains(i.StubFunctionName))
                            {
                                paramCol.AugmentGetStubFunctionInCode(i.ctype, true);
                            }
                        }

                        // now go through coll of stub fns found in param context
                        foreach (StubFnInfo i in paramCol.SetStubFnList)
                        {
                            if (readText.Contains(i.StubFunctionName))
                            {
                                paramCol.AugmentSetStubFunctionInCode(i.ctype, true);
                            }
                        }
                    }
                }
                // Perform rules checking
                sr.RulesCheck(paramCol);
                // Printed after RulesCheck, so the counts include the added parameter and the stub
                // flags set above.
                printParamCountsEx(paramCol, sr);
                // Create Param List File
                paramCol.CreateParamListFile( sr, re);
                retcode = ExitCode.Success;

            }
            catch (Exception ex)
            {
                // Every failure lands here: only the message is printed, and retcode is still
                // Error.
                Console.WriteLine("RegParamCollect error: {0}", ex.Message);

            }
            return ((int)retcode);
        }

    }
}
