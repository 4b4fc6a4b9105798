/*
 * Collects parameter definitions into a dictionary keyed by ctype, checks each one as it is added
 * and again when its value set is attached, then writes generated C source and header text through
 * two writers: _outpr for the real target and _simpr for the simulator. Callers first feed
 * AddParam, then call one AugmentParamContext overload per ctype, and may set the stub-function
 * flags, all before CreateParamListFile, which reads the minval, maxval, valset and default fields
 * those steps fill in. AddParam also tallies vendor-new parameters by type and size, and
 * CheckIfVendorCountsExceeded compares those tallies with StaticRules limits. Most rejections
 * print the source file and line, then throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RegParamCollect
{
    public class ParamCollection
    {
        /// <summary>
        /// Distinct application names seen by AddParam, in the order first seen; a parameter whose
        /// capp_name is "na" never adds its name here.
        /// </summary>
        List<string> _appNameList;
        /// <summary>
        /// Writer for the real target's generated files; CreateParamListFile refuses to run unless
        /// its Valid is true.
        /// </summary>
        OutPr _outpr;
        /// <summary>
        /// Writer for the simulator's generated files, built from the same root folder as _outpr
        /// and checked for Valid the same way before any output is written.
        /// </summary>
        SimPr _simpr;
        /// <summary>
        /// Stored and returned only through the ApplicationCount property; no other code in this
        /// class reads or changes it.
        /// </summary>
        int _applicationCount;
        /// <summary>
        /// Vendor-new tallies kept by AddParam and checked by CheckIfVendorCountsExceeded: strings
        /// here, bools plus 1-byte numerics in _intCountVendorParam, 2-byte numerics in
        /// _wordCountVendorParam and 4-byte numerics in _dwordCountVendorParam.
        /// </summary>
        int _strCountVendorParam;
        int _intCountVendorParam;
        int _wordCountVendorParam;
        int _dwordCountVendorParam;

        /// <summary>
        /// Every parameter, keyed by its ctype. AddParam keeps ctype, name, both callbacks and the
        /// descriptor unique across entries, and every later lookup and generated section reads
        /// from this map.
        /// </summary>
        Dictionary<string, ParamContext> _dic_type_paramcontext = null;
        /// <summary>
        /// Shared helper for hex parsing, size checks and type tests; several checks below treat a
        /// -1 from hextoint as a failed parse.
        /// </summary>
        Helper h = new Helper();

        /// <summary>
        /// Both writers are given the same rootfolder; the vendor counters start at zero and only
        /// AddParam increases them.
        /// </summary>
        public ParamCollection(string rootfolder)
        {
			_dic_type_paramcontext = new Dictionary<string, ParamContext>();
            _appNameList = new List<string>();
            _outpr = new OutPr(rootfolder);
            _simpr = new SimPr(rootfolder);
            _strCountVendorParam = 0;
            _intCountVendorParam = 0;
            _wordCountVendorParam = 0;
            _dwordCountVendorParam = 0;
        }


        /// <summary>
        /// Checks a new parameter against the ones already stored and keeps it under its ctype.
        /// Uniqueness failures are thrown and then caught at the end of the method, which prints
        /// them and returns false. The bool default checks run before the try block, so their
        /// exceptions reach the caller instead. Each uniqueness test scans every stored value, so
        /// adding n parameters costs on the order of n squared comparisons.
        /// </summary>
        public bool AddParam(ParamContext pc)
        {
            bool isGood = true;

            if (pc.cparamtype == "PARAM_TYPE_BOOL")
            {
                // A bool default must parse from hex to 0 or 1. For example, "0x01" gives 1 and
                // passes. "0x02" gives 2 and is rejected below as out of range. A value that
                // cannot be parsed yields -1 and raises the internal error.
                int t = h.hextoint(pc.cdefaultvalue);
                if (t == -1)
                {
                    string emsg = string.Format("Add param internal error 1");
                    throw new System.Exception(emsg);
                }

                if (t > 1)
                {
                    Console.WriteLine("File: {0}, Line: {1}", pc.GetFilePath, pc.GetLineNumber);
                    string emsg = string.Format("Error: default value: {0} is outside allowed range {1} - {2}", pc.cdefaultvalue, pc.minval, pc.maxval);
                    throw new System.Exception(emsg);
                }
            }
            try
            {
                // Setter callback names must be unique. A match with any stored parameter prints
                // the new parameter's source location and throws, and the catch at the end turns
                // that into a false return.
                if (_dic_type_paramcontext.Where(x => x.Value.csetcallback == pc.csetcallback).Count() > 0)
                {
                    Console.WriteLine("File: {0}, Line: {1}", pc.GetFilePath, pc.GetLineNumber);
                    string emsg = string.Format("Error: setcallback: {0} has already been defined; must be unique", pc.csetcallback);
                    throw new System.Exception(emsg);
                }

                if (_dic_type_paramcontext.Where(x => x.Value.cgetcallback == pc.cgetcallback).Count() > 0)
                {
                    Console.WriteLine("File: {0}, Line: {1}", pc.GetFilePath, pc.GetLineNumber);
                    string emsg = string.Format("Error: getcallback: {0} has already been defined; must be unique", pc.cgetcallback);
                    throw new System.Exception(emsg);
                }

                // Checking ctype here also keeps the dictionary Add below from hitting a duplicate
                // key, since ctype is the key.
                if (_dic_type_paramcontext.Where(x => x.Value.ctype == pc.ctype).Count() > 0)
                {
                    Console.WriteLine("File: {0}, Line: {1}", pc.GetFilePath, pc.GetLineNumber);
                    string emsg = string.Format("Error: type: {0} has already been defined; must be unique", pc.ctype);
                    throw new System.Exception(emsg);
                }

                if (_dic_type_paramcontext.Where(x => x.Value.cname == pc.cname).Count() > 0)
                {
                    Console.WriteLine("File: {0}, Line: {1}", pc.GetFilePath, pc.GetLineNumber);
                    string emsg = string.Format("Error: name: {0} has already been defined; must be unique", pc.cname);
                    throw new System.Exception(emsg);
                }

                // The descriptor name must be unique too; namescode below is the only one of these
                // checked fields that is allowed to repeat.
                if (_dic_type_paramcontext.Where(x => x.Value.cparamdescr == pc.cparamdescr).Count() > 0)
                {
                    Console.WriteLine("File: {0}, Line: {1}", pc.GetFilePath, pc.GetLineNumber);
                    string emsg = string.Format("Error: descriptorName: {0} has already been defined; must be unique", pc.cparamdescr);
                    throw new System.Exception(emsg);
                }

				
                // A repeated namescode is accepted rather than rejected. Both the new parameter
                // and the first stored one with that namescode get duplicatescodeflag set.
                // CreateParamListFile later writes get-by-name default entries only for flagged
                // parameters.
                if (_dic_type_paramcontext.Where(x => x.Value.namescode == pc.namescode).Count() > 0)
                {
                    pc.duplicatescodeflag = true;
                    bool found = false;
                    // The Where above already found a match, so this loop always sets found; the
                    // throw only guards against the two lookups disagreeing.
                    foreach( KeyValuePair <string, ParamContext> kp in _dic_type_paramcontext)
                    {
                        if(kp.Value.namescode == pc.namescode )
                        {
                            kp.Value.duplicatescodeflag = true;
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        string emsg = string.Format("Error AddParam internal error with namescode handling");
                        throw new Exception(emsg);
                    }

					
                }

	
                // Only reached once every uniqueness check has passed, so a rejected parameter
                // leaves the dictionary, the app list and the vendor counters unchanged.
                _dic_type_paramcontext.Add(pc.ctype, pc);
                
                // default none for App
                if (pc.capp_name != "na")
                {
                    // Each app name is listed once, however many parameters share it.
                    if (!_appNameList.Contains(pc.capp_name))
                        _appNameList.Add(pc.capp_name);
                }

                // Only vendor-new parameters count against the vendor limits. A numeric whose size
                // is not "1", "2" or "4" is counted nowhere. A bool uses the byte counter, so two
                // bools and one 1-byte numeric leave _intCountVendorParam at 3.
                if (pc.specialcase == Helper.SpecialCases.spc_vendornew)
                {
                    if (pc.cparamtype == "PARAM_TYPE_STRING")
                    {
                        _strCountVendorParam++;
                    }
                    else if (pc.cparamtype == "PARAM_TYPE_NUMERIC")
                    {
                        if (pc.cparamsize == "1")
                        {
                            _intCountVendorParam++;
                        }
                        else if (pc.cparamsize == "2")
                        {
                            _wordCountVendorParam++;
                        }
                        else if (pc.cparamsize == "4")
                        {
                            _dwordCountVendorParam++;
                        }
                    }
                    else if( pc.cparamtype == "PARAM_TYPE_BOOL")
                    {
                        _intCountVendorParam++;
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception thrown inside the try, not only the uniqueness errors, ends here:
                // its message is printed and the method returns false.
                Console.WriteLine(e.Message);
                isGood = false;
            }

            return isGood;
        }

        /// <summary>
        /// Attaches a numeric value set to a parameter that AddParam already stored, then checks
        /// it. Min, max, the braced valset and the edit flag are written before any check runs, so
        /// a throw leaves the parameter already holding the new values. An unknown ctype throws at
        /// once.
        /// </summary>
        public void AugmentParamContext( ParamSetContext psc, string ctype, StaticRules srules)
        {
            if (!_dic_type_paramcontext.ContainsKey(ctype))
            {
                string emsgx = "ctype: " + ctype + "not in ParamCollection dictionary";
                throw new Exception(emsgx);
            }

            _dic_type_paramcontext[ctype].minval = psc.minVal;
            _dic_type_paramcontext[ctype].maxval = psc.maxVal;
            // The set text is wrapped in braces for the generated table, so a valset string S is
            // stored as "{S}".
            _dic_type_paramcontext[ctype].valset = "{" + psc.valset + "}";
            _dic_type_paramcontext[ctype].editflag = psc.editFlag;

            // deafult check
            if (!h.IsValHex(_dic_type_paramcontext[ctype].cdefaultvalue))
            {
                Console.WriteLine("File: {0}, Line: {1}", _dic_type_paramcontext[ctype].GetFilePath, _dic_type_paramcontext[ctype].GetLineNumber);
                string emsg = string.Format("{0} default value : {1} should be in hex format e.g. 0x01", ctype, _dic_type_paramcontext[ctype].cdefaultvalue);
                throw new System.Exception(emsg);
            }


            // Check min/max
            int minValue, maxValue;
            // Min and max are compared as ints. For example, minVal "0x00" and maxVal "0x0A" give
            // 0 and 10, so a set entry "0x0C" (12) fails the range check below.
            minValue = h.hextoint(psc.minVal);
            maxValue = h.hextoint(psc.maxVal);

            // Check NVALs
            foreach (string nval in psc.valsetArray)
            {
                int d = h.hextoint(nval);

                // The bounds are inclusive: an entry equal to min or max passes.
                if (d < minValue || d > maxValue)
                {
                    Console.WriteLine("File: {0}, Line: {1}", _dic_type_paramcontext[ctype].GetFilePath, _dic_type_paramcontext[ctype].GetLineNumber);
                    string emsg = string.Format("{0} has value set: {1} outside of defined min: {2} max:{3} range", ctype, d, minValue, maxValue);
                    throw new System.Exception(emsg);
                }
            }


            // Check ParamSize won't roll
            if (!h.CheckParamsize(_dic_type_paramcontext[ctype].cparamsize, psc.maxVal))
            {
                Console.WriteLine("File: {0}, Line: {1}", _dic_type_paramcontext[ctype].GetFilePath, _dic_type_paramcontext[ctype].GetLineNumber);
                string emsg2 = "na";
                // When the size itself is not 1, 2 or 4 bytes, the size error is thrown. Otherwise
                // the max value is too large for the size, and the message quotes the largest
                // value that size allows.
                if (h.ConvertParamSizeToType(_dic_type_paramcontext[ctype].cparamsize) == Helper.ParamSizeType.ps_unknown)
                {
                   emsg2 = string.Format("{0} paramsize : {1} bytes not supported for NumericType. Valid size options are: 1, 2 or 4 bytes",
                                                       ctype, _dic_type_paramcontext[ctype].cparamsize);
                    throw new System.Exception(emsg2);
                }
                    
                emsg2 = string.Format("{0} has max value: {1} outside of supported range. Max allowed: {2}" ,
                                ctype, psc.maxVal, h.GetMaxValFromParamSize(h.ConvertParamSizeToType(_dic_type_paramcontext[ctype].cparamsize)));

                throw new Exception(emsg2);
            }

            // NVAL count check ( do not allow greater than Max Setlen, else macro will fail)
            if (psc.valsetArray.Count() > srules.MaxSetLenInMacro)
            {
                Console.WriteLine("File: {0}, Line: {1}", _dic_type_paramcontext[ctype].GetFilePath, _dic_type_paramcontext[ctype].GetLineNumber);

                string emsg2 = string.Format("NVAL Count: {0} exceeds max allowed: {1}", psc.valsetArray.Count(), srules.MaxSetLenInMacro );
                throw new Exception(emsg2);
            }
        }


        /// <summary>
        /// Attaches a string value set (the SVAL list) to a stored parameter. For strings the
        /// default is an index into the list rather than a value, and cparamsize is the maximum
        /// length of each entry. Once checked, the index is replaced by the chosen entry in quotes.
        /// Numeric bounds are set to "0" and the set to "{ 0 }".
        /// </summary>
        public void AugmentParamContext(ParamSetContextString pscs, string ctype, StaticRules srules)
        {
            bool isGood = false;

            if (!_dic_type_paramcontext.ContainsKey(ctype))
            {
                string emsgx = "ctype: " + ctype + "not in ParamCollection dictionary";
                throw new Exception(emsgx);
            }

            _dic_type_paramcontext[ctype].minval = "0";
            _dic_type_paramcontext[ctype].maxval = "0";
            _dic_type_paramcontext[ctype].valset = "{ 0 }";
            _dic_type_paramcontext[ctype].editflag = pscs.editFlag;

            // The default index must fall within the list. With three SVALs the allowed indices
            // are 0 to 2, so a default of "0x03" throws here.
            int DefVal = h.hextoint(_dic_type_paramcontext[ctype].cdefaultvalue);
            if ( DefVal > pscs.valList.Count - 1)
            {
                string emsg = string.Format("File: {0}, Line: {1}\ndefault (index) {2} is outside range of SVAL array size: {3}", 
                                                pscs.GetFilePath, pscs.GetLineNumber, DefVal, pscs.valList.Count );
                throw new Exception(emsg);
            }

            // size test
            int ps = 0;
            // If the parse fails, the exception thrown inside the try is caught by the bare catch
            // and replaced, so the caller always sees the "size is not a number" message.
            try
            {
                isGood = Int32.TryParse(_dic_type_paramcontext[ctype].cparamsize, out ps);
                if( !isGood)
                {
                    string emsg = string.Format("File: {0}, Line: {1}\nunable to convert size: {2} to int", 
                                                pscs.GetFilePath, pscs.GetLineNumber, _dic_type_paramcontext[ctype].cparamsize);
                    throw new Exception(emsg);
                }
            }
            catch
            {
                string emsg = string.Format("File: {0}, Line: {1}\nsize is not a number", pscs.GetFilePath, pscs.GetLineNumber);
                throw new Exception(emsg);
            }

            // check lengths
            for (int i = 0; i < pscs.valList.Count; i++)
            {
                // Null or empty entries skip the length test. Other entries may be at most ps
                // characters, so with size "8" an entry "ABCDEFGHI" (9 characters) throws.
                if (!string.IsNullOrEmpty(pscs.valList[i]))
                {
                    if (pscs.valList[i].Length > ps)
                    {
                        string emsg = string.Format("File: {0}, Line: {1}\nSVAL[{2}]: {3} size is greater than allowed {4}",
                                                              pscs.GetFilePath, pscs.GetLineNumber, i, pscs.valList[i], ps );
                        throw new Exception(emsg);
                    }
                }
            }

            // default val handling
            int t = 0;
            t = h.hextoint(_dic_type_paramcontext[ctype].cdefaultvalue);
            if (t == -1)
            {
                string emsg = string.Format("File: {0}, Line: {1}\nexpect default value {2} to be in hex format",
                    _dic_type_paramcontext[ctype].GetFilePath, _dic_type_paramcontext[ctype].GetLineNumber, _dic_type_paramcontext[ctype].cdefaultvalue );
                throw new Exception(emsg);
            }
            if (!(t < pscs.valList.Count))
            {
                string emsg = string.Format("File: {0}, Line: {1}\ndefault value {2} is outside SVAL range Allowed: {3}",
                    _dic_type_paramcontext[ctype].GetFilePath, _dic_type_paramcontext[ctype].GetLineNumber, 
                                                                    pscs.valList.Count-1);
                throw new Exception(emsg);
            }


            // After this line cdefaultvalue holds the quoted string, not the index. For example, a
            // default of "0x01" with the list ["OFF", "ON"] becomes "\"ON\"". This overload
            // therefore runs once per ctype, since the index it reads is gone afterwards.
            _dic_type_paramcontext[ctype].cdefaultvalue = "\"" +  pscs.valList[t] + "\"";

            // SVAL count check ( do not allow greater than Max Setlen, else macro will fail)
            if (pscs.valList.Count > srules.MaxSetLenInMacro)
            {
                string emsg = string.Format("File: {0}, Line: {1}\nSVAL Count: {2} exceeds max allowed: {3}", 
                                                _dic_type_paramcontext[ctype].GetFilePath, 
                                                _dic_type_paramcontext[ctype].GetLineNumber, pscs.valList.Count, srules.MaxSetLenInMacro);
                throw new Exception(emsg);
            }
        }






		/// <summary>
		/// Records whether the set stub function for this ctype exists in the code; an unknown
		/// ctype throws.
		/// </summary>
		public void AugmentSetStubFunctionInCode( string ctype,  bool exist)
         {
			 if (!_dic_type_paramcontext.ContainsKey(ctype))
            {
                string emsgx = "AugmentSetStubFunction ctype: " + ctype + "not in ParamCollection dictionary";
                throw new Exception(emsgx);
            }
			
			_dic_type_paramcontext[ctype].SetStubFnInCode = exist;
		 }


		/// <summary>
		/// Records whether the get stub function for this ctype exists in the code; an unknown
		/// ctype throws.
		/// </summary>
		public void AugmentGetStubFunctionInCode( string ctype,  bool exist)
         {
			 if (!_dic_type_paramcontext.ContainsKey(ctype))
            {
                string emsgx = "AugmentGetStubFunction ctype: " + ctype + "not in ParamCollection dictionary";
                throw new Exception(emsgx);
            }
			
			_dic_type_paramcontext[ctype].GetStubFnInCode = exist;
		 }






        ///////
        // AugmentParamLinesIndex
        /////
        void AugmentParamLinesIndex(string ctype, int index)
        {
            // Called from CreateParamListFile to store each parameter's position in attribute
            // order before any table is written.
            if (!_dic_type_paramcontext.ContainsKey(ctype))
            {
                string emsgx = "AugmentParamLinesIndex ctype: " + ctype + "not in ParamCollection dictionary";
                throw new Exception(emsgx);
            }
            _dic_type_paramcontext[ctype].allparamlinesindex = index;
        }


        ////////
        // Create all Param Qfn bi files
        ///////
        public void CreateParamListFile( StaticRules sRules, RulesEngine rulesengine )
        {
            // Writes every generated section in a fixed order: preambles, param table, perm
            // structure, attribute table with per-parameter functions, generic set and get
            // routines, Qfunc, boot init, get-by-name, max length, index, vendor set and get
            // methods, attribute defines, then postambles. Each section walks the parameters
            // sorted by cparamattribute and filters on specialcase, so sections cover different
            // subsets. isFirst marks the first attribute-table row.
            bool isFirst = true;

            // Both writers are checked before anything is written, so this failure leaves no
            // partial output from this call.
            if (!_outpr.Valid)
            {
                throw new Exception("CreateParamListFile: Error: _outpr not initialized");
            }
            if (!_simpr.Valid)
            {
                throw new Exception("CreateParamListFile: Error: _simpr not initialized");
            }


            //////////////////
            // Preamble
            //////////////////
            _outpr.preamble(sRules);
            _outpr.usrcfgH_preamble(sRules);
            _outpr.usrcfgC_preamble();

            _simpr.usrcfgH_preamble(sRules);
            _simpr.usrcfgC_preamble();

            //////////////////
            // usercfgC Param Table
            /////////////////

            // Set Index in ParamContext so we can use later, when like SetIntfn
            // sorted by ParamAttribute
            int index = 0;
            // Indices go to every parameter, including the legacy, reserved and future ones that
            // later tables skip. With attributes sorted A, B, C, the indices are 0, 1 and 2 even
            // if B is never written as a row.
            foreach (KeyValuePair<string, ParamContext> kp1 in _dic_type_paramcontext.OrderBy(key => key.Value.cparamattribute)
                                                                    .ToDictionary(t => t.Key, t => t.Value))
            {
				AugmentParamLinesIndex( kp1.Value.ctype, index );
                ++index;
            }


            /////
            // Need to write params in PARAMATTR order so that indexing works in lib ( based on paramattr)
            /////
            foreach (KeyValuePair<string, ParamContext> kp1 in _dic_type_paramcontext.OrderBy(key => key.Value.cparamattribute)
                                                                    .ToDictionary(t => t.Key, t => t.Value))
            {
				// no Param Areas for legacy types
				if( kp1.Value.specialcase == Helper.SpecialCases.spc_zlegacy )
				{
					continue;
				}
				
				// Reserved and future parameters are left out of the param table as well.
				if( kp1.Value.specialcase == Helper.SpecialCases.spc_zreserved)
				{
					continue;
				}
				
				if( kp1.Value.specialcase == Helper.SpecialCases.spc_zfuture)
				{
					continue;
				}
				
				
                _outpr.usrcfgC_writeusercfg_row(kp1);
            }


            _outpr.usrcfgC_writeusercfg_end();

            //////////////////
            // Write Perm Structure
            ////////////////
            _outpr.usrcfgC_write_permstart();

            /////
            // Need to write params in PARAMATTR order so that indexing works in lib ( based on paramattr)
            ////
            foreach (KeyValuePair<string, ParamContext> kp1 in _dic_type_paramcontext.OrderBy(key => key.Value.cparamattribute)
                                                                                        .ToDictionary(t => t.Key, t => t.Value))
            {
				// no Param Areas for legacy types
				if( kp1.Value.specialcase == Helper.SpecialCases.spc_zlegacy )
				{
					continue;
				}
				
				if( kp1.Value.specialcase == Helper.SpecialCases.spc_zreserved)
				{
					continue;
				}
				
				if( kp1.Value.specialcase == Helper.SpecialCases.spc_zfuture)
				{
					continue;
				}
				
				
                // The perm structure lists the same parameters as the param table above, through
                // the same row writer, so the two stay aligned entry for entry.
                _outpr.usrcfgC_writeusercfg_row(kp1);
            }
            _outpr.usrcfgC_writeusercfg_end();

           

            //////////////
            // usercfgC PAram Attribute Table Create
            /////////////

            /////
            // Need to write params in index order ( once sorted PARAMATTR)
            ////
            string cstr1 = "na";
            // The attribute table skips only future parameters. Legacy and reserved ones still get
            // a row here, even though the per-parameter functions further down skip them.
            foreach (KeyValuePair<string, ParamContext> kp1 in _dic_type_paramcontext.OrderBy(key => key.Value.cparamattribute)
                                                                                        .ToDictionary(t => t.Key, t => t.Value))
            {
                if (kp1.Value.specialcase == Helper.SpecialCases.spc_zfuture)
                {
                    continue;
                }

                string cdef = "na";
                // A null or empty default is written as an unquoted na.
                if (string.IsNullOrEmpty(kp1.Value.cdefaultvalue))
                    cdef = "na";
                else
                    cdef = kp1.Value.cdefaultvalue;

                // String parameters put their default in the string column and 0x00 in the numeric
                // one. Other types do the reverse with a quoted na, so a bool with default "0x01"
                // gets 0x01 and "na".
                _outpr.owrite(isFirst, "\"" + kp1.Value.ctype + "\"",
                                kp1.Value.cname,
                                kp1.Value.cparamattribute, kp1.Value.cparamsize, "\""+kp1.Value.cparamsign+"\"",
                                kp1.Value.cparamtype.Equals("PARAM_TYPE_STRING") ? "0x00" : cdef,
                                kp1.Value.cparamtype.Equals("PARAM_TYPE_STRING") ? cdef : "\"na\"",
                                kp1.Value.minval, kp1.Value.maxval, kp1.Value.valset,
                                kp1.Value.specialcase );

                if (isFirst == true)
                {
                    isFirst = false;
                }

				
				
				
				
                // Legacy and reserved parameters stop after their table row: they get no
                // callbacks, no get or set functions and no struct member.
                if (kp1.Value.specialcase == Helper.SpecialCases.spc_zlegacy)
                {
                    continue;
                }
				if (kp1.Value.specialcase == Helper.SpecialCases.spc_zreserved)
                {
                    continue;
                }

                // do not replicate the legacy value/ spaces accross all titles
                // it can be flaged to lib
                if (kp1.Value.specialcase == Helper.SpecialCases.spc_zlegacywithauto)
                {
                    // skip
                }
                else
                {
                    // callback routines
                    _outpr.usrcfgC_writecallbackroutine(kp1);
                    _simpr.usrcfgC_writecallbackroutine(kp1);
                }

                ///////////
                // Get Fn
                ///////////
                _outpr.usrcfgC_writeGetFunction(kp1);

                ////////////////
                // Set Fn
                ///////////////
                _outpr.usrcfgC_writeSetFunction(kp1);

                // Only vendor-new parameters get a simulator get function. The real target gets
                // get and set functions for every parameter that reaches this point, including
                // legacy-with-auto ones.
                if (kp1.Value.specialcase == Helper.SpecialCases.spc_vendornew)
                {
                    _simpr.usrcfgC_writeGetFunction(kp1);		// SIM
                }

                
				//////
                // Struct for vendor params
                ////////
                if (kp1.Value.specialcase == Helper.SpecialCases.spc_vendornew)
                {
                    // Each vendor-new parameter adds one member to the user-config struct in both
                    // headers. Integer-valued types are sized by paramsize (1, 2 and 4 bytes give
                    // uint8_t, uint16_t and uint32_t); others become a char array one longer than
                    // the size macro. An unknown size throws.
                    if (h.IsIntValueParam(kp1.Value.cparamtype))
                    {
                        switch (h.ConvertParamSizeToType(kp1.Value.cparamsize))
                        {
                            case Helper.ParamSizeType.ps_unknown:
                                string emsg = string.Format("Internal error processing: {0} paramsize: {1}", kp1.Value.ctype, kp1.Value.cparamsize);
                                throw new Exception(emsg);

                            case Helper.ParamSizeType.ps_byte:
                                cstr1 = "   uint8_t  " + kp1.Value.ctype + ";";
                                break;

                            case Helper.ParamSizeType.ps_word:
                                cstr1 = "   uint16_t " + kp1.Value.ctype + ";";
                                break;

                            case Helper.ParamSizeType.ps_dword:
                                cstr1 = "   uint32_t " + kp1.Value.ctype + ";";
                                break;
                        }

                    }
                    else
                    {
					// vendor special case is actually STR_MAX_SIZE  but hidden from titledev
					// titledev thinks its usrcfg sized ( USER_STR_MAX_SIZE)
					// so make a special case exception
						
                        if( kp1.Value.specialcase == Helper.SpecialCases.spc_vendornew)
                            cstr1 = "   char    " + kp1.Value.ctype + "[ZVENDOR_STR_MAX_SIZE + 1];";
                        else
                            cstr1 = "   char    " + kp1.Value.ctype + "[USER_STR_MAX_SIZE + 1];";
                    }
                    _outpr.usrcfgH_write(cstr1);
                    _simpr.usrcfgH_write(cstr1);


                }
            }






            // The struct is closed only after the loop above has written every vendor member.
            _outpr.usrcfgH_termUserConfig();
            _simpr.usrcfgH_termUserConfig();


            ///////////
            // SetParam Function = Qfn
            // We write separately to this internal functions we bury ( GenericX) since sim and outpr overlap
            // its simpler just to write separattly for Sim and for the Real embedded
            ////////////



            _outpr.usrcfgC_writeGenericSetIntPreamble();

            // The simulator writer produces its generic set-int routine in one call, while the
            // real writer gets a preamble, one snippet per parameter and a postamble.
            _simpr.usrcfgC_writeGenericSetInt();



            /////////////////
            // Start callback section of LIB, since it's special, and somewhat inverted logic
            /////////////////
            _outpr.usrcfgH_StartCallbackdefines();
            _simpr.usrcfgH_StartCallbackdefines();


            // Integer-valued parameters only. Legacy-with-auto parameters still get a set-int
            // snippet but no callback define in either header.
            foreach (KeyValuePair<string, ParamContext> kp1 in _dic_type_paramcontext.OrderBy(key => key.Value.cparamattribute)
                                                                .ToDictionary(t => t.Key, t => t.Value))
            {
                if (!h.IsIntValueParam(kp1.Value.cparamtype)) continue;


                if (kp1.Value.specialcase == Helper.SpecialCases.spc_zlegacy) continue;
                if (kp1.Value.specialcase == Helper.SpecialCases.spc_zreserved) continue;
                if (kp1.Value.specialcase == Helper.SpecialCases.spc_zfuture) continue;

                _outpr.usrcfgC_writeGenericSetIntSnip(kp1);

				if( kp1.Value.specialcase != Helper.SpecialCases.spc_zlegacywithauto)
				{
                _outpr.usrcfgH_Callbackdefine(kp1);
                _simpr.usrcfgH_Callbackdefine(kp1);
				}

            }



            _outpr.usrcfgC_writeGenericSetIntPostamble();



            _outpr.usrcfgC_writeGenericSetStringPreamble();

            _simpr.usrcfgC_writeGenericSetString();


            // String-valued counterpart of the loop above; here legacy-with-auto parameters are
            // skipped entirely, snippet and defines alike.
            foreach (KeyValuePair<string, ParamContext> kp1 in _dic_type_paramcontext.OrderBy(key => key.Value.cparamattribute)
                                                                                    .ToDictionary(t => t.Key, t => t.Value))
            {
                if (h.IsIntValueParam(kp1.Value.cparamtype)) continue;

                if (kp1.Value.specialcase == Helper.SpecialCases.spc_zlegacy) continue;
                if (kp1.Value.specialcase == Helper.SpecialCases.spc_zlegacywithauto) continue;
                if (kp1.Value.specialcase == Helper.SpecialCases.spc_zreserved) continue;
                if (kp1.Value.specialcase == Helper.SpecialCases.spc_zfuture) continue;

                ////////////////
                // Generic Set string snip
                ////////////////
                _outpr.usrcfgC_writeGenericSetStringSnip(kp1);

                ////////////////////////////
                // Write Callback defines
                ////////////////////////////
                _outpr.usrcfgH_Callbackdefine(kp1);
                _simpr.usrcfgH_Callbackdefine(kp1);
            }


            _outpr.usrcfgC_writeGenericSetStringPostamble();



            ///////////////////////
            // Write GenericGetInt .Not callback centric
            /////////////////////////
            _outpr.usrcfgC_writeGenericGetIntPreamble();
            // Only the real writer gets per-parameter get-int snippets; the simulator routine is
            // written whole by this one call.
            _simpr.usrcfgC_writeGenericGetInt();

            /////////////
            // Write Get Int snip
            /////////////

            // Generic routine must be used by usersim
            foreach (KeyValuePair<string, ParamContext> kp1 in _dic_type_paramcontext.OrderBy(key => key.Value.cparamattribute)
                                                                        .ToDictionary(t => t.Key, t => t.Value))
            {
                if (!h.IsIntValueParam(kp1.Value.cparamtype)) continue;

                
                if (kp1.Value.specialcase == Helper.SpecialCases.spc_zlegacy) continue;
                if (kp1.Value.specialcase == Helper.SpecialCases.spc_zreserved) continue;
                if (kp1.Value.specialcase == Helper.SpecialCases.spc_zfuture) continue;


                _outpr.usrcfgC_writeGenericGetIntSnip(kp1);

            }
            _outpr.usrcfgC_writeGenericGetIntPostamble();


            ///////////////////////
            // Write GenericGetString .Not callback centric
            /////////////////////////
            _outpr.usrcfgC_writeGenericGetStringPreamble();
            _simpr.usrcfgC_writeGenericGetString();

            /////////////
            // Write Get String snip
            /////////////

            // Generic routine must be used by usersim
            foreach (KeyValuePair<string, ParamContext> kp1 in _dic_type_paramcontext.OrderBy(key => key.Value.cparamattribute)
                                                                                        .ToDictionary(t => t.Key, t => t.Value))
            {
                if (h.IsIntValueParam(kp1.Value.cparamtype)) continue;

                
                if (kp1.Value.specialcase == Helper.SpecialCases.spc_zlegacy) continue;
                if (kp1.Value.specialcase == Helper.SpecialCases.spc_zreserved) continue;
                if (kp1.Value.specialcase == Helper.SpecialCases.spc_zfuture) continue;


                _outpr.usrcfgC_writeGenericGetStringSnip(kp1);

                // callback not required for get
            }
            _outpr.usrcfgC_writeGenericGetStringPostamble();



            /////////////////////
            // Qfunc via strcmp
            ////////////////////
            _outpr.usrcfgC_writeQfuncPreamble();
            // Both writers get the Qfunc preamble, a snippet for each parameter and a postamble,
            // with legacy, reserved and future parameters left out.
            _simpr.usrcfgC_writeQfuncPreamble();


            /////
            // Need to write params in PARAMATTR order so that indexing works in lib ( based on paramattr)
            ////
            foreach (KeyValuePair<string, ParamContext> kp1 in _dic_type_paramcontext.OrderBy(key => key.Value.cparamattribute)
                                                                                    .ToDictionary(t => t.Key, t => t.Value))
            {
                if (kp1.Value.specialcase == Helper.SpecialCases.spc_zlegacy) continue;
                if (kp1.Value.specialcase == Helper.SpecialCases.spc_zreserved) continue;
                if (kp1.Value.specialcase == Helper.SpecialCases.spc_zfuture) continue;


                _outpr.usrcfgC_writeQfuncSnip(kp1);
                _simpr.usrcfgC_writeQfuncSnip(kp1);
            }
            _outpr.usrcfgC_writeQfuncPostamble();
            _simpr.usrcfgC_writeQfuncPostamble();


            ////////
            // Boot Init
            ////////
            _outpr.usrcfgC_writeBIfuncPreamble();

            /////
            // Need to write params in PARAMATTR order so that indexing works in lib ( based on paramattr)
            ////
            foreach (KeyValuePair<string, ParamContext> kp1 in _dic_type_paramcontext.OrderBy(key => key.Value.cparamattribute)
                                                                                    .ToDictionary(t => t.Key, t => t.Value))
            {
				// Boot init also leaves out legacy-with-auto parameters, unlike the Qfunc loop
				// above.
				if (kp1.Value.specialcase == Helper.SpecialCases.spc_zlegacy) continue;
                if (kp1.Value.specialcase == Helper.SpecialCases.spc_zlegacywithauto) continue;
                if (kp1.Value.specialcase == Helper.SpecialCases.spc_zreserved) continue;
                if (kp1.Value.specialcase == Helper.SpecialCases.spc_zfuture) continue;

                _outpr.usercfgC_writeBIfuncSnip(kp1);
            }
            _outpr.usercfgC_writeBIPostamble();


            ////////
            // GetParamByName
            ////////
        #region getparamByName

            _outpr.usrcfgC_getbyname_preamble();
            

            // Get-by-name skips only future and reserved parameters, so legacy ones can still be
            // found by name.
            foreach (KeyValuePair<string, ParamContext> kp1 in _dic_type_paramcontext.OrderBy(key => key.Value.cparamattribute)
                                                                                    .ToDictionary(t => t.Key, t => t.Value))
            {
                if (kp1.Value.specialcase == Helper.SpecialCases.spc_zfuture) continue;
				if (kp1.Value.specialcase == Helper.SpecialCases.spc_zreserved) continue;
				

                _outpr.usrcfgC_getbynamesnip(kp1);
            }
            _outpr.usrcfgC_getbynamedefaultpreamble();



            // The default section lists only parameters that AddParam flagged as sharing a
            // namescode. If no namescode repeats, the section holds just its preamble and
            // postamble.
            foreach (KeyValuePair<string, ParamContext> kp1 in _dic_type_paramcontext.OrderBy(key => key.Value.cparamattribute)
                                                                                    .ToDictionary(t => t.Key, t => t.Value))
            {
                if (kp1.Value.specialcase == Helper.SpecialCases.spc_zfuture) continue;
                if ( kp1.Value.duplicatescodeflag == false) continue;

                _outpr.usrcfgC_getbynamedefaultsnip(kp1);
            }


            _outpr.usrcfgC_getbynamedefault_postamble();
            _outpr.usrcfgC_getbyname_postamble();
        #endregion



        #region getParamMAxLenByAttrFn

            _outpr.usrcfgC_getMaxLenByAttr_Preamble();
            // Max-length lookup covers every parameter except future ones, and each snippet also
            // receives sRules.
            foreach (KeyValuePair<string, ParamContext> kp1 in _dic_type_paramcontext.OrderBy(key => key.Value.cparamattribute)
                                                                                   .ToDictionary(t => t.Key, t => t.Value))
            {
                if (kp1.Value.specialcase == Helper.SpecialCases.spc_zfuture) continue;

                _outpr.usrcfgC_getMaxLenByAttrSnip(kp1, sRules);
            }
            _outpr.usrcfgC_getMaxLenByAttrPostamble();

        #endregion


            /////////
            // Index
            /////////
        #region writepindexfunc

            _outpr.usrcfgC_writepindexfuncPreamble();


            /////
            // Parameter_Count ( Total param count internal to lib with INDEX ORDER
            /////
            foreach (KeyValuePair<string, ParamContext> kp1 in _dic_type_paramcontext.OrderBy(key => key.Value.cparamattribute)
                                                                                        .ToDictionary(t => t.Key, t => t.Value))
            {
                // Future parameters are left out of the written index function, even though they
                // were numbered when indices were assigned at the start.
                if (kp1.Value.specialcase == Helper.SpecialCases.spc_zfuture) continue;
                _outpr.usrcfgC_writepindexfuncSnip(kp1);
            }
            _outpr.usrcfgC_writepindexfuncPostamble();
            _outpr.usrcfgC_getscodefn();
        #endregion


            //////////////////
            // Actual Write 
            /////////////////

            /////////////
            // SetMethods - independent hcme/usersim
            /////////////
            _outpr.usrcfgC_RsmSetIntfn_preamble();
            // For the vendor set and get methods, the simulator writer gets only preambles. The
            // real writer also gets a snippet for each vendor-new parameter and a postamble.
            _simpr.usrcfgC_RsmSetIntfn_preamble();
            foreach (KeyValuePair<string, ParamContext> kp1 in _dic_type_paramcontext.OrderBy(key => key.Value.cparamattribute)
                                                                                    .ToDictionary(t => t.Key, t => t.Value))
            {
                if (kp1.Value.specialcase != Helper.SpecialCases.spc_vendornew) continue;
                _outpr.usrcfgC_RsmSetIntfnSnip(kp1);
            }
            _outpr.usrcfgC_RsmSetIntfn_postamble();

            _outpr.usrcfgC_RsmSetStringfn_preamble();
            _simpr.usrcfgC_RsmSetStringfn_preamble();
            foreach (KeyValuePair<string, ParamContext> kp1 in _dic_type_paramcontext.OrderBy(key => key.Value.cparamattribute)
                                                                                    .ToDictionary(t => t.Key, t => t.Value))
            {
                if (kp1.Value.specialcase != Helper.SpecialCases.spc_vendornew) continue;
                _outpr.usrcfgC_RsmSetStringfnSnip(kp1);
            }
            _outpr.usrcfgC_RsmSetStringfn_postamble();


            /////////////
            // GetMethods - independent hcme/usersim
            /////////////
            _outpr.usrcfgC_RsmGetIntfn_preamble();
            _simpr.usrcfgC_RsmGetIntfn_preamble();
            foreach (KeyValuePair<string, ParamContext> kp1 in _dic_type_paramcontext.OrderBy(key => key.Value.cparamattribute)
                                                                                       .ToDictionary(t => t.Key, t => t.Value))
            {
                if (kp1.Value.specialcase != Helper.SpecialCases.spc_vendornew) continue;
                _outpr.usrcfgC_RsmGetIntfnSnip(kp1);
            }
            _outpr.usrcfgC_RsmGetIntfn_postamble();

            _outpr.usrcfgC_RsmGetStringfn_preamble();
            _simpr.usrcfgC_RsmGetStringfn_preamble();
            foreach (KeyValuePair<string, ParamContext> kp1 in _dic_type_paramcontext.OrderBy(key => key.Value.cparamattribute)
                                                                                       .ToDictionary(t => t.Key, t => t.Value))
            {
                if (kp1.Value.specialcase != Helper.SpecialCases.spc_vendornew) continue;
                _outpr.usrcfgC_RsmGetStringfnSnip(kp1);
            }
            _outpr.usrcfgC_RsmGetStringfn_postamble();




            /////////
            // Params-related to attributes ( so we can link them to the parameters) 
            // we only use for params that have linking to the attribute ( e.g. vendor attrs)
            // there are params that have no link to an attribute- therefore no fn, these are standard published params so
            // no link is created when the attributes is created.
            /////////
            _outpr.usrcfgH_attrdef_preamble();
            _simpr.usrcfgH_attrdef_preamble();
			
			
            // Attribute defines come from the rules engine's attribute dictionary sorted by
            // AttributeNumberHex, not from the parameters; future attributes are skipped.
            foreach (KeyValuePair<string, Attribute> kp1 in rulesengine.GetDictionaryOfAttributes.OrderBy(key => key.Value.AttributeNumberHex)
                                                                    .ToDictionary(t => t.Key, t => t.Value))
            {
                if (kp1.Value.SpecialCase == Helper.SpecialCases.spc_zfuture)
                {
                    continue;
                }
                else
                {
                    _outpr.usrcfgH_attrdef_fn(kp1);
                    _simpr.usrcfgH_attrdef_fn(kp1);

                }
            }

            // The real writer's postamble receives the total parameter count, which includes
            // legacy, reserved and future entries.
            _outpr.usrcfgH_attrdef_postamble(_dic_type_paramcontext.Count);
            _simpr.usrcfgH_attrdef_postamble();



            /////////////
            // Postamble
            /////////////
            _outpr.usrcfgC_postamble();
            _simpr.usrcfgC_postamble();
            _outpr.postamble();
            _outpr.usrcfgH_postamble();
            _simpr.usrcfgH_postamble();



            // Paths are printed only after every postamble has been written.
            Console.WriteLine("Created => {0}", (_outpr.AutoParamsPath));
            Console.WriteLine("Created => {0}", (_outpr.AutousrcfgC_path));
            Console.WriteLine("Created => {0}", (_outpr.AutousrcfgH_path));

            Console.WriteLine("Created => {0}", (_simpr.AutousrcfgC_path));
            Console.WriteLine("Created => {0}", (_simpr.AutousrcfgH_path));
        }


        /// <summary>
        /// Only count the entries we want to put in the output file
        /// </summary>
        /// <param name="appName"></param>
        /// <returns></returns>
        public int CountParamsPerAppName(string appName)
        {
            // Counts every stored parameter whose capp_name equals appName, with no specialcase
            // excluded; passing "na" counts the parameters that have no app.
            return _dic_type_paramcontext.Where(x => x.Value.capp_name == appName).Count();
        }

        /////
        // Returns true if any config count exceeds allowed
        /////
        public bool CheckIfVendorCountsExceeded(StaticRules srules, out string emsg)
        {
            // The checks form an else-if chain, so emsg reports only the first category over its
            // limit, in the order string, byte, word, dword. With strings and words both over,
            // only the string message comes back. emsg stays empty when the result is false.
            bool isExceeded = false;
            emsg = string.Empty;
            if (_strCountVendorParam > srules.MaxVendorParamStrCount)
            {
                emsg = string.Format("Vendor String Param Count Exceeded: {0} ; Allowed: {1}",
                                        _strCountVendorParam, srules.MaxVendorParamStrCount);
                isExceeded = true;
            }
            else if (_intCountVendorParam > srules.MaxVendorParamIntCount)
            {
                emsg = string.Format("Vendor Byte Param Count Exceeded: {0} ; Allowed: {1}",
                                        _intCountVendorParam, srules.MaxVendorParamIntCount);
                isExceeded = true;
            }
            else if (_wordCountVendorParam > srules.MaxVendorParamWordCount)
            {
                emsg = string.Format("Vendor Word Param Count Exceeded: {0} ; Allowed: {1}",
                                        _wordCountVendorParam, srules.MaxVendorParamWordCount);
                isExceeded = true;
            }

            else if (_dwordCountVendorParam > srules.MaxVendorParamDWordCount)
            {
                emsg = string.Format("Vendor DWord Param Count Exceeded: {0} ; Allowed: {1}",
                                        _dwordCountVendorParam, srules.MaxVendorParamDWordCount);
                isExceeded = true;
            }

            return isExceeded;
        }



        #region PropertiesFromCtype
        /// <summary>
        /// Each count here scans the whole dictionary on every call, and CountTotal includes
        /// legacy, reserved and future entries.
        /// </summary>
        public int CountTotal { get { return _dic_type_paramcontext.Count; } }
        public int CountTypeRadio { get { return _dic_type_paramcontext.Where(x => x.Value.cparamtype == "PARAM_TYPE_RADIO").Count(); } }
        public int CountTypeBool { get { return _dic_type_paramcontext.Where(x => x.Value.cparamtype == "PARAM_TYPE_BOOL").Count(); } }
        public int CountTypeNumeric { get { return _dic_type_paramcontext.Where(x => x.Value.cparamtype == "PARAM_TYPE_NUMERIC").Count(); } }
        public int CountTypeCharacter { get { return _dic_type_paramcontext.Where(x => x.Value.cparamtype == "PARAM_TYPE_CHARACTER").Count(); } } 
        public int CountTypeString { get { return _dic_type_paramcontext.Where(x => x.Value.cparamtype == "PARAM_TYPE_STRING").Count(); } }
        #endregion



        public int ApplicationCount
        {
            get
            {
                return _applicationCount;
            }
            set
            {
                _applicationCount = value;
            }
        }



		public List<StubFnInfo> GetStubFnList
		{
			// Builds a new list on every access, pairing each ctype with its get stub function
			// name, so changes to the returned list do not reach the collection.
			get{
				

				// copy list of ctype functions
				// this list is  created for only used to finalize code created, to add in stub functions

				List<StubFnInfo> list = _dic_type_paramcontext.Select(p=>new StubFnInfo
																				{
																					ctype = p.Value.ctype,
																					StubFunctionName = p.Value.GetStubFunctionName
																				} ).ToList();
				return list;

			}
		}

				/// <summary>
				/// Same as GetStubFnList, but it pairs each ctype with its set stub function name.
				/// </summary>
				public List<StubFnInfo> SetStubFnList
		{
			get{			
				// copy list of ctype functions
				// this list is  created for only used to finalize code created, to add in stub functions

				List<StubFnInfo> list = _dic_type_paramcontext.Select(p=>new StubFnInfo
																				{
																					ctype = p.Value.ctype,
																					StubFunctionName = p.Value.SetStubFunctionName
																				} ).ToList();
				return list;

			}
		}



        /// <summary>
        /// Returns the field itself rather than a copy, so a caller's changes to the list show up
        /// in this collection.
        /// </summary>
        public List<string> AppNameList { get { return _appNameList; } }
        /// <summary>
        /// Counts vendor-new bools together with 1-byte numerics, since AddParam adds both to
        /// _intCountVendorParam.
        /// </summary>
        public int BoolByteCountVendorParams { get { return _intCountVendorParam; } }
        public int WordCountVendorParams { get { return _wordCountVendorParam; } }
        public int StrCountVendorParams { get { return _strCountVendorParam; } }


    }
}
