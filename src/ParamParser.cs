/*
 * Validates a text file of registration macros line by line and collects what it finds. ParseFile
 * must run first. It walks each REGISTER_PARAMETER block through a fixed sequence of
 * one-field-per-line states, checks lengths and types against StaticRules and RulesEngine, and
 * adds each finished parameter to a ParamCollection. It also remembers the file path and a list of
 * numeric and string descriptors. GetOptionsWord and GetOptionsWordForString reopen that
 * remembered file to read one REGISTER_DESC_NUM or REGISTER_DESC_STRING block by name. Every
 * problem is reported through ParseError, which prints the location and throws, so parsing stops
 * at the first error.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;
namespace RegParamCollect
{
    /// <summary>
    /// Holds state across calls. The application count and the descriptor list grow with every
    /// ParseFile call on the same instance, and the remembered path always names the most recently
    /// parsed file.
    /// </summary>
    public class ParamParser
    {

        /// <summary>
        /// Set to zero only in the constructor, so parsing several files with one parser gives a
        /// running total over all of them.
        /// </summary>
        int _applicationCount;   // Count of REGISTER_APPLICATION transitions
        Helper _helper;           // Helper
        /// <summary>
        /// Never cleared after construction. Entries from every ParseFile call pile up in the order
        /// their parameter blocks finished.
        /// </summary>
        List<SpecialDescr> _specialDescrList = null;   //  Output: List of Specialized Descriptors
        /// <summary>
        /// Overwritten by each successful ParseFile start, so both GetOptionsWord methods always
        /// reread the latest file, not the one the descriptor came from.
        /// </summary>
        string _fileToparsePath = null;                //  Parsed File we remember incase string extraction happens later.
        public ParamParser()
        {
            _helper = new Helper();
            _specialDescrList = new List<SpecialDescr>();
            _applicationCount = 0;
        }
        /// <summary>
        /// Returns the parser's own list object, so changes a caller makes to it are seen by the
        /// parser and by later callers.
        /// </summary>
        public List<SpecialDescr> SpecialDescrList
        {
            get { return _specialDescrList; }
        }
        public int ApplicationCount
        {
            get { return _applicationCount; }
        }





        //  Get strings
        public void GetOptionsWordForString(string specialDescr,StaticRules srules,ref ParamSetContextString pscs)
        {
  
            // Reopens the file remembered by ParseFile and scans for the named string descriptor.
            // It then reads its fields in order: edit flag, radio-widget flag, default string,
            // then one or more SVAL lines up to the closing bracket. It fills pscs through
            // EnterData. Since ParseError always throws, a normal return means the block was found
            // and pscs is non-null.
            System.IO.FileStream aFile;
            System.IO.StreamReader sReader;
            string aLine;
            // The descriptor is escaped so it is matched literally even when it holds regex
            // characters. It must stand as a whole word, so a longer name that begins with it is
            // passed over. The match can fall anywhere in a line, which is why the name is compared
            // again below.
            string stREGISTER_DESC_STRING = @"(?<SDESCR>\b" + System.Text.RegularExpressions.Regex.Escape(specialDescr) + @"\b)";
            string stEditflag = @"(true|false)";
            string stshowRadioWidget = @"(true|false)";
            // Matches one quoted text, in single or double quotes, allowing backslash-escaped
            // characters inside. For the line "Default", it yields "Default" with both quotes
            // kept.
            string stString = @"([""'])(?:(?=(\\?))\2.)*?\1";
            // Captures the two comma-separated values of a non-empty SVAL entry. For SVAL(abc,
            // def) group 1 is abc, and only group 1 is stored below.
            string stVal = @"SVAL.(\s*[0-9A-Za-z\s@.?*;!~#$%^&-=+`_:;{}]+)\s*,(\s*[0-9A-Za-z\s@.?*;!~#$%^&-=+`_:;{}]+)\s*\)";
            // Matches an SVAL whose first value is empty, such as SVAL(,). The dot stands for the
            // opening bracket. Because this is tried first, an empty entry is recorded as null
            // rather than as text.
            string stVal2 = @"SVAL.\s*,\s*";
            // Null means the block has not been found yet. The loop uses this to choose between
            // searching for the block and reading its fields.
            pscs = null;
            MatchCollection mc;
            var lineno = 0;
            System.Text.RegularExpressions.Regex rxREGISTER_DESC_STRING = new System.Text.RegularExpressions.Regex(stREGISTER_DESC_STRING);
            System.Text.RegularExpressions.Regex rxEditflag = new System.Text.RegularExpressions.Regex(stEditflag);
            System.Text.RegularExpressions.Regex rxshowRadioWidget = new System.Text.RegularExpressions.Regex(stshowRadioWidget);
            System.Text.RegularExpressions.Regex rxString = new System.Text.RegularExpressions.Regex(stString);
            System.Text.RegularExpressions.Regex rxVal = new System.Text.RegularExpressions.Regex(stVal);
            System.Text.RegularExpressions.Regex rxVal2 = new System.Text.RegularExpressions.Regex(stVal2);

            bool eof = false;
            bool specialDescrFound = false;
            // Precondition: ParseFile must have set the path. Otherwise there is no file to search
            // and the call fails at once.
            if (_fileToparsePath == null)
                throw new Exception("GetOptionsWord : cannot call this prior to ParseFile");
            if (File.Exists(_fileToparsePath) == false)
            {
                string msg = "ParseFile not found: " + _fileToparsePath;
                throw new Exception(msg);
            }
            aFile = new FileStream(_fileToparsePath, FileMode.Open, FileAccess.Read);
            sReader = new StreamReader(aFile);
            using (sReader) // also closes the file when ParseError throws
            while (!eof)
            {
                // ReadLine returns null only at end of file, which ends the scan. A block still
                // unfinished at that point is left as it is.
                aLine = sReader.ReadLine();
                if (aLine == null)
                {
                    eof = true;
                    break;
                }
                lineno++;
  


                //   Still looking for the special REGISTER_DESC_STRING
                if (pscs == null)
                {
                    mc = rxREGISTER_DESC_STRING.Matches(aLine);
                    if (mc.Count > 0)
                    {
                        // Strips the macro name, commas and opening brackets to recover the bare
                        // name. REGISTER_DESC_STRING(myDescr, becomes myDescr. Any other text left
                        // on the line makes the comparison below fail.
                        var descrname = aLine.Replace("REGISTER_DESC_STRING", "");
                        descrname = descrname.Replace(",", "");
                        descrname = descrname.Replace("(", "");
                        descrname = descrname.Trim();
                        // A line where the name appears as a whole word but is not the bare macro
                        // line is rejected here. ParseError throws, so such a line ends the search
                        // instead of being skipped.
                        if (specialDescr.CompareTo(descrname) != 0)
                        {
                            string msgerr = string.Format("DescriptorName not matching: {0} expect: {1}", descrname, specialDescr);
                            ParseError(_fileToparsePath, lineno, msgerr);
                        }
                        // Starts the block context with the file and the line of the descriptor.
                        // Later errors inside the block report the location that this context
                        // holds.
                        pscs = new ParamSetContextString(_fileToparsePath, lineno);
                        specialDescrFound = true;
                    }
                }
                else  // Enter REGISTER_DESC_STRING context
                {
                    // Each accepted line hands EnterData the state that the next case expects, so
                    // the fields must appear one per line in this exact order.
                    switch (pscs.GetState)
                    {
                        case ParamSetContextString.ParamSetStringStates.stEnterBracket:
                            mc = rxEditflag.Matches(aLine);
                            // Exactly one true or false must be on the line. A line with none, or
                            // with both words, is an error.
                            if (mc.Count == 1)
                                pscs.EnterData(ParamSetContextString.ParamSetStringStates.stEditflag, mc[0].Value);
                            else
                                ParseError(pscs.GetFilePath, pscs.GetLineNumber, "Expect Editflag (e.g. true) in next line after REGISTER_DESC_STRING");
                            break;
                        case ParamSetContextString.ParamSetStringStates.stEditflag:
                            mc = rxshowRadioWidget.Matches(aLine);
                            if (mc.Count == 1)
                                pscs.EnterData(ParamSetContextString.ParamSetStringStates.stShowRadioWidget, mc[0].Value);
                            else
                                ParseError(pscs.GetFilePath, pscs.GetLineNumber, "Expect showRadioWidget  (e.g. true) in next line after EditFlag");
                            break;
                        case ParamSetContextString.ParamSetStringStates.stShowRadioWidget:
                            // The default string must be the only quoted text on its line. Two
                            // quoted strings give two matches and fail.
                            mc = rxString.Matches(aLine);
                            if (mc.Count == 1)
                                pscs.EnterData(ParamSetContextString.ParamSetStringStates.stDefaultString, mc[0].Value);
                            else
                                ParseError(pscs.GetFilePath, pscs.GetLineNumber, "Expect Default string (e.g. \"String\") in next line after showRadioWidget");
                            break;

                        case ParamSetContextString.ParamSetStringStates.stDefaultString:
                        // Both states share this branch so that every further line is read as
                        // another SVAL entry until the closing bracket is seen.
                        case ParamSetContextString.ParamSetStringStates.stVal:
                            // Try possible empty val

                            mc = rxVal2.Matches(aLine);
                            if(mc.Count==1)
                                pscs.EnterData(ParamSetContextString.ParamSetStringStates.stVal, null);
                            else
                            {
                                Match m = rxVal.Match(aLine);
                                // This pattern has two capture groups, so a successful match
                                // always reports three groups, counting the whole match.
                                if (m.Success && m.Groups.Count == 3)
                                {
                                    pscs.EnterData(ParamSetContextString.ParamSetStringStates.stVal, m.Groups[1].Value);
                                }
                                else
                                    ParseError(pscs.GetFilePath, pscs.GetLineNumber, "Expect SVAL(,) or SVAL( somestring, somestring) ");
                            }


                            // Now check exit bracket
                            if (_helper.ContainsTermBracket(aLine))
                            {
                                // The closing bracket is checked on the same line as the SVAL just
                                // read, so the last entry and the bracket may share a line, as in
                                // SVAL(a, b)).
                                pscs.EnterData(ParamSetContextString.ParamSetStringStates.stExitBracket, "NA");
                                // A block that closes with no entries is rejected. At least one
                                // SVAL line must have been accepted.
                                if (pscs.valList.Count == 0)
                                    ParseError(pscs.GetFilePath, pscs.GetLineNumber, "Expect at least one SVAL( ) entry");
                                // With the radio widget off, the first entry must carry a value.
                                // An empty SVAL(,) recorded as null in first place fails here.
                                if(pscs.showRadioWidget=="false")
                                {
                                    if (string.IsNullOrEmpty(pscs.valList[0]))
                                        ParseError(pscs.GetFilePath, pscs.GetLineNumber, "Need non-empty SVAL entry if radio widget is off e.g. SVAL( somestring,somestring) ");
                                }
                                // Ends the scan as soon as the block closes. Lines after the block
                                // are never read.
                                eof = true;
                            }
                            break;

                        default:
                            break;
                    }
                }


            }
            sReader.Close();
            aFile.Close();
            // Reached only after the whole file was read without ever seeing the descriptor line.
            // The reported line is then the file's last line number.
            if (specialDescrFound == false)
            {
                string msg = string.Format("Error: Missing - expect REGISTER_DESC_STRING for {0}", specialDescr);
                ParseError(_fileToparsePath, lineno, msg);
            }
            return;

        }


        // Get Option Word
        public void GetOptionsWord(string specialDescr,ref ParamSetContext psc)
        {
            // Reopens the file remembered by ParseFile to read the named numeric descriptor block.
            // The fields come one per line: min value, max value, edit flag, radio-widget flag,
            // quoted description, then NVAL lines until a line ends with a double closing bracket.
            // Results are filled into psc. As with the string variant, a normal return means the
            // block was found.
            System.IO.FileStream aFile;
            System.IO.StreamReader sReader;
            string aLine;
            // The escaped descriptor name must stand as a whole word, as in the string variant,
            // and the name is checked again after the match.
            string stREGISTER_DESC_NUM = @"(?<SDESCR>\b" + System.Text.RegularExpressions.Regex.Escape(specialDescr) + @"\b)";
            // Min and max are read as unsigned decimal digits. A line must hold exactly one such
            // run, so 0, passes but a line like 0 18 fails.
            string stminValue = @"[0-9]+";
            string stmaxValue = @"[0-9]+";
            string stEditflag = @"(true|false)";
            string stshowRadioWidget = @"(true|false)";
            string stdescr = @"([""'])(?:(?=(\\?))\2.)*?\1";
            // Takes the hex digits after NVAL and its opening bracket. For NVAL(0x01, Permanent),
            // group 1 is 01.
            string stNVAL = @"NVAL.0x([0-9A-Fa-f]+)";
            // Together these two patterns tell a middle NVAL line from the last one. A line with
            // )), is followed by more entries, while a line with only )) closes the block.
            string stClosePlusComma = @"\)\),";
            string stExitBracket = @"\)\)";
            // Null marks that the descriptor line has not been seen yet.
            psc = null;
            MatchCollection mc;
            var lineno = 0;
            System.Text.RegularExpressions.Regex rxREGISTER_DESC_NUM = new System.Text.RegularExpressions.Regex(stREGISTER_DESC_NUM);
            System.Text.RegularExpressions.Regex rxminValue = new System.Text.RegularExpressions.Regex(stminValue);
            System.Text.RegularExpressions.Regex rxmaxValue = new System.Text.RegularExpressions.Regex(stmaxValue);
            System.Text.RegularExpressions.Regex rxEditflag = new System.Text.RegularExpressions.Regex(stEditflag);
            System.Text.RegularExpressions.Regex rxshowRadioWidget = new System.Text.RegularExpressions.Regex(stshowRadioWidget);
            System.Text.RegularExpressions.Regex rxdescr = new System.Text.RegularExpressions.Regex(stdescr);
            System.Text.RegularExpressions.Regex rxNVAL = new System.Text.RegularExpressions.Regex(stNVAL);
            System.Text.RegularExpressions.Regex rxClosePlusComma = new System.Text.RegularExpressions.Regex(stClosePlusComma);
            System.Text.RegularExpressions.Regex rxExitBracket = new System.Text.RegularExpressions.Regex(stExitBracket);
            bool eof = false;
            bool specialDescrFound = false;
            // Precondition: ParseFile must have run so that the path is known.
            if (_fileToparsePath == null)
                throw new Exception("GetOptionsWord : cannot call this prior to ParseFile");
            if(File.Exists(_fileToparsePath) == false)
            {
                string msg = "ParseFile not found: " + _fileToparsePath;
                throw new Exception(msg);                
            }
            aFile = new FileStream(_fileToparsePath, FileMode.Open, FileAccess.Read);
            sReader = new StreamReader(aFile);
            using (sReader) // also closes the file when ParseError throws
            while (!eof)
            {
                aLine = sReader.ReadLine();
                if (aLine == null)
                {
                    eof = true;
                    break;
                }
                lineno++;

                //   Still looking for the special REGISTER_DESC_NUM
                if(psc==null)
                {
                    mc=rxREGISTER_DESC_NUM.Matches(aLine);
                    if (mc.Count > 0)
                    {
                        // Recovers the bare name from the macro line. REGISTER_DESC_NUM(myDescr,
                        // becomes myDescr, and anything else on the line makes the check below
                        // throw.
                        var descrname=aLine.Replace("REGISTER_DESC_NUM","");
                        descrname=descrname.Replace(",", "");
                        descrname = descrname.Replace("(", "");
                        descrname=descrname.Trim();
                        if(specialDescr.CompareTo(descrname)!=0)
                        {
                            string msgerr = string.Format("DescriptorName not matching: {0} expect: {1}", descrname, specialDescr);
                            ParseError(_fileToparsePath, lineno, msgerr);
                        }
                        psc = new ParamSetContext(_fileToparsePath, lineno);
                        specialDescrFound = true;
                    }
                }
                else  // Enter REGISTER_DESC_NUM context
                {
                    // Fields must arrive in state order, one per line. A blank or extra line
                    // between them fails the pattern for the expected field and throws.
                    switch(psc.GetState)
                    {
                        case ParamSetContext.ParamSetStates.stEnterBracket:
                            // Only the first run of digits is checked for count, so the line must
                            // hold a single number.
                            mc=rxminValue.Matches(aLine);
                            if (mc.Count == 1)
                                psc.EnterData(ParamSetContext.ParamSetStates.stMinValue, mc[0].Value);
                            else
                                ParseError(psc.GetFilePath, psc.GetLineNumber,"Expect MinValue (e.g. 0) in next line after REGISTER_DESC_NUM");
                            break;
                        case ParamSetContext.ParamSetStates.stMinValue:
                            mc = rxmaxValue.Matches(aLine);
                            if (mc.Count == 1)
                                psc.EnterData(ParamSetContext.ParamSetStates.stMaxValue, mc[0].Value);
                            else
                                ParseError(psc.GetFilePath, psc.GetLineNumber, "Expect MaxValue (e.g. 18) in next line after MinValue");
                            break;
                        case ParamSetContext.ParamSetStates.stMaxValue:
                            mc = rxEditflag.Matches(aLine);
                            if (mc.Count == 1)
                                psc.EnterData(ParamSetContext.ParamSetStates.stEditflag, mc[0].Value);
                            else
                                ParseError(psc.GetFilePath, psc.GetLineNumber, "Expect Editflag (e.g. true) in next line after MaxValue");
                            break;
                        case ParamSetContext.ParamSetStates.stEditflag:
                            mc = rxshowRadioWidget.Matches(aLine);
                            if (mc.Count == 1)
                                psc.EnterData(ParamSetContext.ParamSetStates.stShowRadioWidget, mc[0].Value);
                            else
                                ParseError(psc.GetFilePath, psc.GetLineNumber, "Expect showRadioWidget (e.g. true) in next line after EditFlag");
                            break;
                        case ParamSetContext.ParamSetStates.stShowRadioWidget:
                            mc = rxdescr.Matches(aLine);
                            if (mc.Count == 1)
                                psc.EnterData(ParamSetContext.ParamSetStates.stDescr, mc[0].Value);
                            else
                                ParseError(psc.GetFilePath, psc.GetLineNumber, "Expect Description in next line after showRadioWidget");
                            break;

                        case ParamSetContext.ParamSetStates.stDescr:
                        case ParamSetContext.ParamSetStates.stVal:
                            // Exactly one NVAL is allowed per line. Two entries on one line give
                            // two matches and fail.
                            mc = rxNVAL.Matches(aLine);
                            if (mc.Count == 1)
                            {

                                // Matched again to reach the capture group. The pattern has one
                                // group, so a success always reports two groups, counting the
                                // whole match.
                                Match m = rxNVAL.Match(aLine);
                                if (m.Success)
                                {
                                    if (m.Groups.Count == 2)
                                    {
                                        // Puts back the 0x prefix, which the capture leaves out.
                                        // Group 01 is stored as 0x01.
                                        var gp = "0x" + m.Groups[1].Value;
                                        psc.EnterData(ParamSetContext.ParamSetStates.stVal, gp);
                       
                                        // Check if end
                                        MatchCollection mc1 = rxClosePlusComma.Matches(aLine);
                                        MatchCollection mc2 = rxExitBracket.Matches(aLine);
                                        // NVAL(0x02, Temporary)) has no )), and one )), so the
                                        // block ends. NVAL(0x02, Temporary)), counts as a middle
                                        // line and the scan goes on.
                                        if (mc1.Count == 0 && mc2.Count == 1)
                                        {
                                            psc.EnterData(ParamSetContext.ParamSetStates.stExitBracket, "NA");
                                            // Stops reading as soon as the block closes, so later
                                            // lines are never checked.
                                            eof = true;
                                        }
                                    }
                                }
                            }
                            else
                                ParseError(psc.GetFilePath, psc.GetLineNumber, "Expect allowed set (e.g. NVAL(0x01, Permanent) after Description");
                            break;
                        default:
                            break;
                    }
                }
               

            }
            sReader.Close();
            aFile.Close();

            // The file ended without the descriptor line, and this is reported against the last
            // line read.
            if (specialDescrFound==false)
            {
                string msg = string.Format("Error: Missing - expect REGISTER_DESC_NUM for {0}", specialDescr);
                ParseError(_fileToparsePath, lineno, msg);
            }
            return;
        }
        // Read a file to parse
        public void ParseFile(string fileToparsePath,StaticRules sRules,RulesEngine eRules,ref ParamCollection paramcollection)
        {
            // Reads the file once, tracking two things side by side. One is REGISTER_APPLICATION
            // blocks, whose app name must sit two lines after the macro. The other is
            // REGISTER_PARAMETER blocks, whose fields are read in fixed order, one per line,
            // ending with the get-callback name. When that last field is read, the parameter is
            // checked against the rules and added to paramcollection. The path is remembered for
            // the GetOptionsWord methods.
            System.IO.FileStream aFile;
            System.IO.StreamReader sReader;
            string aLine;
            // Found anywhere in a line. Each line where it appears exactly once counts as one
            // application.
            string stREGISTER_APPLICATION = @"(?<RGA>REGISTER_APPLICATION)";
            string stREGISTER_PARAM = @"(?<RGP>REGISTER_PARAMETER)";
            string sttype = @"(?<TYPE>\w+)";
            // The name, short name and app name patterns match quoted text and keep the quotes, so
            // length checks on them include the two quote characters.
            string stname = @"([""'])(?:(?=(\\?))\2.)*?\1";
            string stshortName = @"([""'])(?:(?=(\\?))\2.)*?\1";
            string stappName = @"([""'])(?:(?=(\\?))\2.)*?\1";
            string stparamType = @"(?<TYPE>\w+)";
            // Attribute and default values are tried in hex first, then as plain decimal digits.
            string stattrNumberHex = @"(?<ATTH>0x[0-9A-Fa-f]+)";
            string stattrNumberDec = @"[0-9]+";
            string stparamSize = @"[0-9]+";
            // The sign patterns accept only the literal words true or false. False is tried first
            // below.
            string stparamSignTrue = @"(?<SGNT>true)";
            string stparamSignFalse = @"(?<SGNT>false)";
            string stparamDescr = @"(?<DESC>\w+)";
            string stdefaultValueHex = @"(?<DEF>0x[0-9A-Fa-f]+)";
            string stdefaultValueDec = @"[0-9]+";
            string stsortIndex = @"[0-9]+";
            string stsetcallback = @"(?<CB>\w+)";
            string stgetcallback = @"(?<CB>\w+)";
            System.Text.RegularExpressions.Regex rxREGISTER_APPLICATION = new System.Text.RegularExpressions.Regex(stREGISTER_APPLICATION);
            System.Text.RegularExpressions.Regex rxREGISTER_PARAM = new System.Text.RegularExpressions.Regex(stREGISTER_PARAM);
            System.Text.RegularExpressions.Regex rxtype = new System.Text.RegularExpressions.Regex(sttype);
            System.Text.RegularExpressions.Regex rxname = new System.Text.RegularExpressions.Regex(stname);
            System.Text.RegularExpressions.Regex rxshortName = new System.Text.RegularExpressions.Regex(stshortName);
            System.Text.RegularExpressions.Regex rxappName = new System.Text.RegularExpressions.Regex(stappName);
            System.Text.RegularExpressions.Regex rxparamType = new System.Text.RegularExpressions.Regex(stparamType);
            System.Text.RegularExpressions.Regex rxattrNumberDec = new System.Text.RegularExpressions.Regex(stattrNumberDec);
            System.Text.RegularExpressions.Regex rxattrNumberHex = new System.Text.RegularExpressions.Regex(stattrNumberHex);
            System.Text.RegularExpressions.Regex rxparamSize = new System.Text.RegularExpressions.Regex(stparamSize);
            System.Text.RegularExpressions.Regex rxparamSignTrue=new System.Text.RegularExpressions.Regex(stparamSignTrue);
            System.Text.RegularExpressions.Regex rxparamSignFalse = new System.Text.RegularExpressions.Regex(stparamSignFalse);
            System.Text.RegularExpressions.Regex rxparamDescr = new System.Text.RegularExpressions.Regex(stparamDescr);
            System.Text.RegularExpressions.Regex rxdefaultValueHex= new System.Text.RegularExpressions.Regex(stdefaultValueHex);
            System.Text.RegularExpressions.Regex rxdefaultValueDec = new System.Text.RegularExpressions.Regex(stdefaultValueDec);
            System.Text.RegularExpressions.Regex rxsortIndex = new System.Text.RegularExpressions.Regex(stsortIndex);
            System.Text.RegularExpressions.Regex rxsetcallback = new System.Text.RegularExpressions.Regex(stsetcallback);
            System.Text.RegularExpressions.Regex rxgetcallback = new System.Text.RegularExpressions.Regex(stgetcallback);
            MatchCollection mc;
            ParamContext pc = null;  // Special Context block
            // Taken from BucketIndex.Instance() rather than built for each call. It is used only
            // for vendor-new parameters.
            BucketIndex bucketIndex = BucketIndex.Instance(); // Bucketing of name
            int lineno = 0;
            // Local to this call, so the per-file limit starts again for each file parsed.
            int ParamRegCountPerFile = 0;    //   Per file count - to check for max params in a file.
            bool isAppName = false;          // Start of application declaration esta.
            // Counts lines after REGISTER_APPLICATION. The app name is expected on the second of
            // them.
            int appLineCount = 0;
            Helper helper = new Helper();
            // Checked before the path is stored, so a missing file leaves the previously
            // remembered path in place.
            if (!File.Exists(fileToparsePath))
            {
                string msg = "ParseFile not found: " + fileToparsePath;
                throw new Exception(msg);
            }
            _fileToparsePath = fileToparsePath;
            aFile = new FileStream(fileToparsePath, FileMode.Open, FileAccess.Read);
            sReader = new StreamReader(aFile);
            using (sReader) // also closes the file when ParseError throws
            while (true)
            {
                aLine = sReader.ReadLine();
                if (aLine == null)
                {
                    break;
                }
                
                lineno++;
                //  Got REGISTER_APPLICATION
                mc=rxREGISTER_APPLICATION.Matches(aLine);
                // The app-name tracking below runs on non-macro lines in the same pass as the
                // parameter scan, so the same lines are also searched for REGISTER_PARAMETER.
                if(mc.Count==1)
                {
                        _applicationCount++;
                        isAppName = true;
                        appLineCount = 0;
                  
                }
                else
                {
                    if (isAppName == true)
                    {
                        appLineCount++;
                        if (appLineCount == 2)
                        {
                            mc = rxappName.Matches(aLine);
                            isAppName = false;
                            if (mc.Count == 1)
                            {
                                var appNameVal = mc[0].Value;
                                // Unlike the other length checks, this one drops the quotes.
                                // "MyApp" counts 5, not 7.
                                var appNameLen = appNameVal.Length - 2;     // Take off the two quotes
                                if (appNameLen > sRules.MaxRegApplicationAppNameLen)
                                {
                                    string msg =string.Format("Application Name {0} max length exceeded: {1} allowed: {2}",appNameVal,appNameLen,sRules.MaxRegApplicationAppNameLen);
                                    ParseError(fileToparsePath, lineno, msg);
                                }
                            }
                            else
                            {
                                string msg = string.Format("Internal error expect appname here: {0}", aLine);
                                ParseError(fileToparsePath, lineno, msg);
                            }
                             
                        }
                      

                    }
                        

                    // With no block open, each line is searched for REGISTER_PARAMETER. A new
                    // block can start only after the previous one finished at its get-callback
                    // line.
                    if(pc==null)
                    {
                        mc = rxREGISTER_PARAM.Matches(aLine);
                        if (mc.Count > 0)
                        {

                            pc = new ParamContext(fileToparsePath, lineno);
                            // The count rises before the check, so with a limit of 20 the 21st
                            // registration in a file throws.
                            ParamRegCountPerFile++;
                            if(ParamRegCountPerFile>sRules.MaxParamPerFile)
                            {
                                var msg = string.Format("Number of REGISTER_PARAM per-file exceeded max {0} allowed: {1}", ParamRegCountPerFile, sRules.MaxParamPerFile);
                                ParseError (pc.GetFilePath, pc.GetLineNumber, msg);
                            }
                        }

                    }
                    else    // Expect all the stuff
                    {
                        // Each case reads the field that follows the state just stored. Any line
                        // that fails the expected pattern throws, so the fields cannot be
                        // reordered or split.
                        switch(pc.GetState)
                        {
                            case ParamContext.ParamCollectStates.stEnterBracket:
                                // Requires exactly one word on the line. selManBCEdit, passes, but
                                // a line with two identifiers fails.
                                mc=rxtype.Matches(aLine);
                                if (mc.Count == 1)
                                {
                                    if (mc[0].Value.Length > sRules.MaxTypeLenInMacro)
                                    {
                                        var msg = string.Format("Type length exceeded: {0} allowed: {1}", mc[0].Value.Length, sRules.MaxTypeLenInMacro);
                                        ParseError (pc.GetFilePath, pc.GetLineNumber, msg);
                                    }
                                    else
                                        pc.EnterData(ParamContext.ParamCollectStates.stType, mc[0].Value);
                                }
                                else
                                    ParseError(pc.GetFilePath, pc.GetLineNumber, "Expect Type (e.g. selManBCEdit) in next line after REGISTER_PARAM");
                                break;
                            case ParamContext.ParamCollectStates.stType:
                                mc = rxname.Matches(aLine);
                                if(mc.Count==1)
                                {
                                    // The length includes the quotes. "Manual BC Edit" counts 16
                                    // against MaxNameLenInMacro.
                                    if (mc[0].Value.Length > sRules.MaxNameLenInMacro)
                                    {
                                        var msg = string.Format("Name length exceeded: {0} allowed: {1}", mc[0].Value.Length, sRules.MaxNameLenInMacro);
                                        ParseError(pc.GetFilePath, pc.GetLineNumber, msg);
                                    }
                                    else
                                        pc.EnterData(ParamContext.ParamCollectStates.stName, mc[0].Value);
                                 
                                }
                                else
                                    ParseError(pc.GetFilePath, pc.GetLineNumber, "Expect  Name (e.g. \"Manual BC Edit\" in next line after Type");
                                break;
                            case ParamContext.ParamCollectStates.stName:
                                mc = rxshortName.Matches(aLine);
                                if (mc.Count == 1)
                                {
                                    if (mc[0].Value.Length > sRules.MaxShortNameLenInMacro)
                                    {
                                        var msg = string.Format("ShortName length exceeded: {0} allowed: {1}", mc[0].Value.Length, sRules.MaxShortNameLenInMacro);
                                        ParseError(pc.GetFilePath, pc.GetLineNumber, msg);
                                    }
                                    else
                                        pc.EnterData(ParamContext.ParamCollectStates.stShortName, mc[0].Value);
                                    
                                }
                                else
                                    ParseError(pc.GetFilePath, pc.GetLineNumber, "Expect Short Name (e.g. \"Manual BC Edit\" in next line after Name");
                                break;
                            case ParamContext.ParamCollectStates.stShortName:
                                // The app name inside a parameter block is checked against its own
                                // limit, MaxAppNameLenInMacro, with the quotes counted. This
                                // differs from the REGISTER_APPLICATION check above.
                                mc = rxappName.Matches(aLine);
                                if (mc.Count == 1)
                                {
                                    if (mc[0].Value.Length > sRules.MaxAppNameLenInMacro)
                                    {
                                        var msg = string.Format("AppName length exceeded: {0} allowed: {1}", mc[0].Value.Length, sRules.MaxAppNameLenInMacro);
                                        ParseError(pc.GetFilePath, pc.GetLineNumber, msg);
                                    }
                                    else
                                        pc.EnterData(ParamContext.ParamCollectStates.stAppName, mc[0].Value);
                                  
                                }
                                else
                                    ParseError(pc.GetFilePath, pc.GetLineNumber, "Expect App Name(e.g. \"Manual BC Edit\" in next line after Name");
                                break;
                            case ParamContext.ParamCollectStates.stAppName:
                                mc = rxparamType.Matches(aLine);
                                if (mc.Count == 1)
                                {

                                    // ParseError throws, so EnterData below is reached only for a
                                    // type that Helper accepts.
                                    if (helper.IsValidParamType (mc[0].Value) == false)
                                    {
                                        string msg = "Unsupported Param Type : " + mc[0].Value;
                                        ParseError(pc.GetFilePath, pc.GetLineNumber, msg);

                                    }
                                    pc.EnterData(ParamContext.ParamCollectStates.stParamType, mc[0].Value);
                                }
                                else
                                    ParseError(pc.GetFilePath, pc.GetLineNumber, "Expect Param Type (e.g. \"PARAM_TYPE_NUMERIC\" in next line after Name");
                                break;
                            case ParamContext.ParamCollectStates.stParamType:
                                // Tried first, so 0x889 is stored with its prefix. Only when no
                                // hex value is found is a single decimal run like 2185 accepted.
                                mc = rxattrNumberHex.Matches(aLine);
                                if (mc.Count == 1)
                                {

                                    pc.EnterData(ParamContext.ParamCollectStates.stParamAttribute, mc[0].Value);
                                }
                                else
                                {
                                    mc = rxattrNumberDec.Matches(aLine);
                                    if (mc.Count == 1)
                                        pc.EnterData(ParamContext.ParamCollectStates.stParamAttribute, mc[0].Value);
                                    else
                                        ParseError(pc.GetFilePath, pc.GetLineNumber, "Expect Attribute number (e.g. 0x889 or 2185) in next line after Param Type");
                                }
                                break;
                            case ParamContext.ParamCollectStates.stParamAttribute:
                                mc = rxparamSize.Matches(aLine);
                                if (mc.Count == 1)
                                {
                                    // The line already matched one run of digits, and this asks
                                    // Helper to confirm that the matched text is a number before
                                    // storing it.
                                    if (helper.IsValNumber(mc[0].Value) == false)
                                        ParseError(pc.GetFilePath, pc.GetLineNumber, "Expect Param Size in decimal ( e.g. 1) in next line after Attribute Number");
 

                                    pc.EnterData(ParamContext.ParamCollectStates.stParamSize, mc[0].Value);
                                }
                                else
                                    ParseError(pc.GetFilePath, pc.GetLineNumber, "Expect Param Size (e.g. 1, ) in next line after Attribute Number");
                                break;
                            case ParamContext.ParamCollectStates.stParamSize:
                                // If the line has no false, it is searched for true instead.
                                // Exactly one match of the chosen word is required.
                                mc = rxparamSignFalse.Matches(aLine);
                                if (mc.Count == 0)
                                    mc = rxparamSignTrue.Matches(aLine);
                                if (mc.Count == 1)
                                    pc.EnterData(ParamContext.ParamCollectStates.stParamSign, mc[0].Value);
                                else
                                    ParseError(pc.GetFilePath, pc.GetLineNumber, "Expect Param Sign (e.g. true or false) in next line after Param Size");
                                break;
                            case ParamContext.ParamCollectStates.stParamSign:
                                // The descriptor must be the only word on the line. This name is
                                // what gets recorded for numeric and string parameters later.
                                mc = rxparamDescr.Matches(aLine);
                                if (mc.Count == 1)
                                    pc.EnterData(ParamContext.ParamCollectStates.stParamDescr, mc[0].Value);
                                else
                                    ParseError(pc.GetFilePath, pc.GetLineNumber, "Expect Param Descr (e.g. selManBCEditDescr) in next line after Param Sign");
                                break;
                            case ParamContext.ParamCollectStates.stParamDescr:
                                // Hex is tried before decimal, as for the attribute. A hex value
                                // gives one match, while the same text read as decimal would split
                                // at the x.
                                mc = rxdefaultValueHex.Matches(aLine);
                                if (mc.Count == 1)
                                {
                                    pc.EnterData(ParamContext.ParamCollectStates.stDefaultValue, mc[0].Value);
                                }
                                else
                                {
                                    mc = rxdefaultValueDec.Matches(aLine);
                                    if (mc.Count == 1)
                                        pc.EnterData(ParamContext.ParamCollectStates.stDefaultValue, mc[0].Value);
                                    else
                                        ParseError(pc.GetFilePath, pc.GetLineNumber, "Expect Default value in (e.g. 0x01 or 1) in next line after Param Descr");
                                }
                                break;
                            case ParamContext.ParamCollectStates.stDefaultValue:
                                // A single run of digits is required, so a line such as 1, passes.
                                mc = rxsortIndex.Matches(aLine);
                                if (mc.Count == 1)
                                    pc.EnterData(ParamContext.ParamCollectStates.stSortIndex, mc[0].Value);
                                else
                                    ParseError(pc.GetFilePath, pc.GetLineNumber, "Expect sortIndex (e.g. 1) in next line after Default value");
                                break;
                            case ParamContext.ParamCollectStates.stSortIndex:
                                // A single word is required, which must be the setter function
                                // name.
                                mc = rxsetcallback.Matches(aLine);
                                if (mc.Count == 1)
                                    pc.EnterData(ParamContext.ParamCollectStates.stSetCallback, mc[0].Value);
                                else
                                    ParseError(pc.GetFilePath, pc.GetLineNumber, "Expect setcallback function name in next line after sortIndex");
                                break;
                            case ParamContext.ParamCollectStates.stSetCallback:
                                mc = rxgetcallback.Matches(aLine);
                                if (mc.Count == 1)
                                {
                                    // The get callback is the last field. Everything from here to
                                    // the end of the case finishes the parameter and then resets
                                    // the context.
                                    pc.EnterData(ParamContext.ParamCollectStates.stGetCallback, mc[0].Value);

                                    //  Numeric and string params carry a descriptor block
                                    if ((pc.cparamtype == "PARAM_TYPE_NUMERIC") || (pc.cparamtype == "PARAM_TYPE_STRING"))
                                    {
                                        // Records the descriptor name with the type and param type
                                        // so callers can read it through SpecialDescrList.
                                        _specialDescrList.Add(new SpecialDescr(pc.cparamdescr, pc.ctype, pc.cparamtype));
                                    }

                                    string s;
                                    string msg;
                                    Helper.SpecialCases specialCase;
                                    OverrideOptions overrideOption;

                                    // Special cases handling
                                    int v = helper.hextoint(pc.cparamattribute);  // Need hex representation to match rules
                                    // The rules engine turns the type and attribute number into
                                    // the stored attribute text, a special case and an override
                                    // option. It returns false, with msg set, when no rule
                                    // applies.
                                    if (eRules.GetAttributeValue(pc.ctype, v, out s,out specialCase, out overrideOption, out msg)==false)
                                    {
                                        ParseError(pc.GetFilePath, pc.GetLineNumber, msg);
                                    }
                                    // Replaces the attribute text read from the file with the
                                    // value the rules produced, so later steps see the rule
                                    // output.
                                    pc.cparamattribute = s;
                                    pc.specialcase = specialCase;
                                    pc.overrideopt = overrideOption;
                                    if(pc.cparamtype== "PARAM_TYPE_STRING")
                                    {
                                        // The size is parsed as decimal. The limits below allow
                                        // one less than the rule value, so a rule of 32 accepts
                                        // sizes up to 31.
                                        int vs = Int32.Parse(pc.cparamsize);
                                        if (pc.specialcase == Helper.SpecialCases.spc_zlegacy && vs > (sRules.MaxLegacyParamStrLen - 1))
                                        {
                                            msg = string.Format("String length exceeded : {0} allowed: {1}", vs, sRules.MaxLegacyParamStrLen - 1);
                                            ParseError(pc.GetFilePath, pc.GetLineNumber, msg);
                                        }
                                        if (pc.specialcase == Helper.SpecialCases.spc_vendornew && vs > (sRules.MaxVendorParamStrLen - 1))
                                        {
                                            msg = string.Format("String length exceeded : {0} allowed: {1}", vs, sRules.MaxVendorParamStrLen - 1);
                                            ParseError(pc.GetFilePath, pc.GetLineNumber, msg);
                                        }
                                    }
                                    // A bool size must be the exact text 1. Forms such as 01 are
                                    // rejected too.
                                    if (pc.cparamtype == "PARAM_TYPE_BOOL")
                                    {
                                        if (pc.cparamsize != "1")
                                        {
                                            msg = string.Format("Bool Param length out of range : {0} allowed: {1}", pc.cparamsize, 1);
                                            ParseError(pc.GetFilePath, pc.GetLineNumber, msg);

                                        }
                                    }
   

                                    // Certify bucket-ability of vendor new
                                    if(pc.specialcase==Helper.SpecialCases.spc_vendornew)
                                    {
                                        // Only vendor-new parameters get a bucket index, and it is
                                        // set before the parameter is added to the collection.
                                        int bucketIndexVal;
                                        bucketIndex.GetBucketIndex(pc, out bucketIndexVal); 
                                        pc.bucketIndex = bucketIndexVal;
                                    }
                                     
                                    // Now add to parameter collection - but check for duplicate index/attribute values.
                                    if (paramcollection.AddParam(pc) == false)
                                    {

                                        // AddParam returned false, meaning the collection refused
                                        // this parameter as a duplicate, so parsing stops.
                                        msg = string.Format("Duplication Error");
                                        ParseError(pc.GetFilePath, pc.GetLineNumber, msg);

                                    }
                                    // Finally check the overall counts
                                    if(paramcollection.CheckIfVendorCountsExceeded (sRules,out msg))
                                    {
                                        // Counts are checked after the add, so the parameter that
                                        // pushes a vendor count over its limit is the one
                                        // reported.
                                        ParseError(pc.GetFilePath, pc.GetLineNumber, msg);
                                    }

                                    // Clean the context block for next search
                                    pc = null;

                                }
                                else
                                    ParseError(pc.GetFilePath, pc.GetLineNumber, "Expect getcallback function name in next line after setcallback name");
                                break;


                            default:
                                break;
                        }
                    }

                      

                }

            }
            // Reached only at end of file. An unfinished parameter block at that point produces no
            // error.
            sReader.Close();
            aFile.Close();
            return;
        }

        /// <summary>
        /// Prints the message and location to the console, then always throws an Exception whose
        /// message carries none of those details. A caller that catches it must rely on the console
        /// output.
        /// </summary>
        void ParseError(string filePath,int lineNumber,string notes)
        {
            System.Console.WriteLine("Parse Error: {0} ", notes);
            System.Console.WriteLine("File: {0}, Line: {1}",filePath,lineNumber);
            throw new Exception("Parsing Error");

        }


    }
}
