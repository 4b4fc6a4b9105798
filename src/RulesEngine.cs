using System;
using System.Collections.Generic;
using System.Linq;

namespace RegParamCollect
{
    /// <summary>
    /// Maps parameter types to attribute IDs in the range 0x0860..0x08C3. Fixed entries are loaded
    /// at construction, and each new type takes an ID on first request.
    /// </summary>
    public class RulesEngine
    {
        /// <summary>
        /// Inclusive bounds: 0x0860 to 0x08C3 gives 100 IDs, of which 0x860..0x896 are taken by the
        /// fixed entries.
        /// </summary>
        private const int NUM_CANOPY_PARAM_FIRST = 0x0860;
        private const int NUM_CANOPY_PARAM_LAST = 0x08C3;
        // maps between KEY and ATTRIBUTE value hex
        // the root dictionary stored list
        private Dictionary<string, Attribute> _diTypeAttribute;         // type to attribute dictionary
        /// <summary>
        /// Keys come from the Attribute objects; the fixed entries use forms like "0x860", so IDs
        /// built with inttohex match them only if it gives that same form.
        /// </summary>
        private Dictionary<string, Attribute> _diHexAttribute;          // num to attribute dictionary

        private Helper h = new Helper();

        public RulesEngine()
        {
            _diTypeAttribute = new Dictionary<string, Attribute>();
            _diHexAttribute = new Dictionary<string, Attribute>();
            AddZebraAttributes();
            AddZebraFutureAttributes();                         // add the future attributes after initialization attribute
        }

        // main driver function, each time an attribute is requested it is entered in the dictionary
        public bool GetAttributeValue( string ctype, int origIntAttributeNum, out string hexAttribute, out Helper.SpecialCases specialcase, 
                                        out OverrideOptions overrideopt, out string errmsg)
        {
            bool boolreturn = false;
            Helper h = new Helper();

            string hexForReturn = "0x00";
            Helper.SpecialCases specialCasesForReturn = Helper.SpecialCases.spc_unknown;
            OverrideOptions overrideOptions = null;
            errmsg = "";
            bool lastavailableAttributeFound = false;

            // if Type is in the rules dictionary fill in those values , ignore param hex attribute num is 0
            if ( _diTypeAttribute.ContainsKey( ctype) == true)
            {
                hexForReturn = _diTypeAttribute[ctype].AttributeNumberHex;
                specialCasesForReturn = _diTypeAttribute[ctype].SpecialCase;
                overrideOptions = _diTypeAttribute[ctype].OverrideOption;
                boolreturn = true;
            }
            // Type not found in rules file
            else
            {
                // since type not found in rules file either use the attribute number specified in the parameter Id or...
                //  if that is not specified then allocate one from the signed int range from 0x0860 to 0x08C3
                // if specified must be within range or return error
                if (origIntAttributeNum != 0 )
                {
                    // first check if param id is within bounds of NUM_CANOPY_PARAM_FIRST to NUM_CANOPY_PARAM_LAST
                    // if not bad attribute number
                    if (origIntAttributeNum < NUM_CANOPY_PARAM_FIRST || origIntAttributeNum > NUM_CANOPY_PARAM_LAST)
                    {
                        errmsg = string.Format( "Attribute: {0} type: {1} outside allowed canopy range", origIntAttributeNum, ctype);
                    }   // attribute number specified is within range
                        //if this allocated param id is in the list already or reserved error
                    else
                    {
                        //if not in list already , add the type and attrib hex to dictionaries 
                        //  specialcase is vendornew , overrideoptions is new
                        string origattribNum = h.inttohex(origIntAttributeNum);
                        // Refuses an ID already held by a fixed or earlier allocated type, e.g.
                        // 0x862.
                        if (_diHexAttribute.ContainsKey(origattribNum) == true)
                        {
                            errmsg = string.Format("Attribute: {0} type: {1} cannot be used - already in use or reserved", origattribNum, ctype);
                        }
                        else
                        {
                            hexForReturn = origattribNum;
                            specialCasesForReturn = Helper.SpecialCases.spc_vendornew;
                            overrideOptions = new OverrideOptions();
                            Attribute inst = new Attribute( hexForReturn, specialCasesForReturn, ctype);
                            AddToAttributeDictionary(inst);
                            boolreturn = true;
                            lastavailableAttributeFound = true;
                        }
                    }
                }       // attrib number is not given so allocate
                else
                {
                    // Allocation starts at the top of the range and works down, so the first free
                    // ID is 0x8C3, then 0x8C2, away from the fixed IDs at the bottom.
                    int tryIntNum = NUM_CANOPY_PARAM_LAST;
                    lastavailableAttributeFound = false;
                    do
                    {
                        string attribNum = h.inttohex(tryIntNum);
                        //if this allocated param id already exists , then reduce by 1 or bad attribute number or reserved error
                        if (_diHexAttribute.ContainsKey(attribNum) == true)
                        {
                            --tryIntNum;
                            // Ends the search once every ID down to 0x0860 is in use; the flag is
                            // set only to leave the loop, and the return value stays false.
                            if ( tryIntNum < NUM_CANOPY_PARAM_FIRST)
                            {
                                errmsg = string.Format("Attribute type: {0} : Free canopy attribute parameter Id's exhausted", ctype);
                                lastavailableAttributeFound = true;
                                break;
                            }
                        }     // if this is not found in the dictionary , add the type and attrib hex to all dictionaries 
                              //  specialcase is vendornew , overrideoptions is new
                        else
                        {
                            hexForReturn = h.inttohex(tryIntNum);
                            specialCasesForReturn = Helper.SpecialCases.spc_vendornew;
                            overrideOptions = new OverrideOptions();
                            Attribute inst = new Attribute(hexForReturn, Helper.SpecialCases.spc_vendornew, ctype);
                            AddToAttributeDictionary(inst);
                            boolreturn = true;
                            lastavailableAttributeFound = true;
                        }
                    } while (lastavailableAttributeFound == false);
                }
            }
            hexAttribute = hexForReturn;
            specialcase = specialCasesForReturn;
            overrideopt = overrideOptions;

            return boolreturn;
        }

        public Dictionary<string, Attribute> GetDictionaryOfAttributes
        {
            get { return _diHexAttribute; }
        }

        #region helpers
        /// <summary>
        /// Adds to both dictionaries; a repeated type or ID makes Dictionary.Add throw, so no two
        /// types can share an ID.
        /// </summary>
        private void AddToAttributeDictionary(Attribute att)
        {
            _diTypeAttribute.Add(att.ReservedType, att);
            _diHexAttribute.Add(att.AttributeNumberHex, att);
        }

        /// <summary>
        /// These fixed type-to-ID pairs must be loaded before any allocation so that allocated IDs
        /// never collide with them.
        /// </summary>
        private void AddZebraAttributes()
        {
            //      from define for MD --> #define _REG_APPL_RSVD1 0x0000008E
            // _REG_APPL_RSVD1
            //  done my gblbox2 code as described in doc
            Attribute inst0 = new Attribute("0x860", Helper.SpecialCases.spc_zlegacywithauto, "gblDispTout", new OverrideOptions(@"display_timeout"));
            AddToAttributeDictionary(inst0);
            Attribute inst1 = new Attribute("0x861", Helper.SpecialCases.spc_zlegacy, "gblF1Key_radio");
            AddToAttributeDictionary(inst1);
            Attribute inst2 = new Attribute("0x862", Helper.SpecialCases.spc_zlegacy, "gblF2Key_radio");
            AddToAttributeDictionary(inst2);
            Attribute inst3 = new Attribute("0x863", Helper.SpecialCases.spc_zlegacy, "gblF3Key_radio");
            AddToAttributeDictionary(inst3);
            Attribute inst4 = new Attribute("0x864", Helper.SpecialCases.spc_zlegacy, "gblF4Key_radio");
            AddToAttributeDictionary(inst4);
            Attribute inst5 = new Attribute("0x865", Helper.SpecialCases.spc_zlegacy, "gblF5Key_radio");
            AddToAttributeDictionary(inst5);
            Attribute inst6 = new Attribute("0x866", Helper.SpecialCases.spc_zlegacy, "gblF6Key_radio");
            AddToAttributeDictionary(inst6);
            Attribute inst7 = new Attribute("0x867", Helper.SpecialCases.spc_zlegacy, "gblF7Key_radio");
            AddToAttributeDictionary(inst7);
            Attribute inst8 = new Attribute("0x868", Helper.SpecialCases.spc_zlegacy, "gblF8Key_radio");
            AddToAttributeDictionary(inst8);
            Attribute inst9 = new Attribute("0x869", Helper.SpecialCases.spc_zlegacy, "gblF9Key_radio");
            AddToAttributeDictionary(inst9);
            // gblManBCEntry 
            Attribute inst11 = new Attribute("0x86A", Helper.SpecialCases.spc_zlegacywithauto, "gblManBCEntry", new OverrideOptions(@"manual_barcode_entry"));
            AddToAttributeDictionary(inst11);
            // gblManQtyEntry 
            Attribute inst12 = new Attribute("0x86B", Helper.SpecialCases.spc_zlegacywithauto, "gblManQtyEntry", new OverrideOptions(@"manual_quantity_entry"));
            AddToAttributeDictionary(inst12);
            //,gblAutoDispBrt,0x000000C7,0x00000124,DAFAULT_VALUE_CHANGE2000000,0x00000037
            //gblAutoDispBrt,0x0000007E,0x0000000F,DAFAULT_VALUE_CHANGE2000000,0x00000037
            // gblAutoDispBrt
            Attribute inst13 = new Attribute("0x86C", Helper.SpecialCases.spc_zlegacywithauto, "gblAutoDispBrt", new OverrideOptions("auto_display_brightness"));
            AddToAttributeDictionary(inst13);
            //gblKeypadBacklight,0x000000C9,0x00000124,DAFAULT_VALUE_CHANGE2000000,0x00000037
            //gblKeypadBacklight,0x00000080,0x0000000F,DAFAULT_VALUE_CHANGE2000000,0x00000037
            // do_keypadbacklight_key
            Attribute inst14 = new Attribute("0x86D", Helper.SpecialCases.spc_zlegacywithauto, "gblKeypadBacklight", new OverrideOptions("keypad_backlight"));
            AddToAttributeDictionary(inst14);
            //gblHomeKey,0x0000012C,0x00000124,DAFAULT_VALUE_CHANGE2000000,0x00000037
            //gblHomeKey,0x00000081,0x0000000F,DAFAULT_VALUE_CHANGE2000000,0x00000037
            // handle_home_key
            Attribute inst15 = new Attribute("0x86E", Helper.SpecialCases.spc_zlegacywithauto, "gblHomeKey", new OverrideOptions("home_key_launch"));
            AddToAttributeDictionary(inst15);
            //,seqManBCEdit,0x00000258,0x00000126,0
            //seqManBCEdit,0x00000082,0x00000010,0
            Attribute inst16 = new Attribute("0x86F", Helper.SpecialCases.spc_zlegacywithauto, "seqManBCEdit", new OverrideOptions("qty_manual_barcode_entry"));
            AddToAttributeDictionary(inst16);
            //seqManQTYEdit,0x00000083,0x00000011,0
            Attribute inst17 = new Attribute("0x870", Helper.SpecialCases.spc_zlegacywithauto, "seqManQTYEdit", new OverrideOptions("qty_manual_quantity_entry"));
            AddToAttributeDictionary(inst17);
            //seqTout,0x00000131,0x00000128,{ .out_min_val = DISP_BRIGHT_OUT_MIN_DEFAULT, .out_max_val=
            // get_quantity_timeout
            Attribute inst18 = new Attribute("0x871", Helper.SpecialCases.spc_zlegacywithauto, "seqTout", new OverrideOptions("quantity_timeout", ", .user_define = 0},"));
            AddToAttributeDictionary(inst18);
            //,selManBCEdit,0x00000259,0x00000126,0
            Attribute inst19 = new Attribute("0x872", Helper.SpecialCases.spc_zlegacywithauto, "selManBCEdit", new OverrideOptions("loc_manual_barcode_entry"));
            AddToAttributeDictionary(inst19);
            //,selManQTYEdit,0x0000025A,0x00000126,0
            Attribute inst20 = new Attribute("0x873", Helper.SpecialCases.spc_zlegacywithauto, "selManQTYEdit", new OverrideOptions("loc_manual_quantity_entry"));
            AddToAttributeDictionary(inst20);
            //selDelim,0x00000137,0x00000129,{ .out_min_val = DISP_BRIGHT_OUT_MIN_DEFAULT, .out_max_val=DISP_BRIGHT_OUT_MAX_DEFAULT , .alloc_size = 0 , .user_define = 0}
            // get_delim_loc
            Attribute inst21 = new Attribute("0x874", Helper.SpecialCases.spc_zlegacywithauto, "selDelim", new OverrideOptions("loc_delimiter", ", .user_define = 0},"));
            AddToAttributeDictionary(inst21);
            //,sinvManBCEdit,0x0000025B,0x00000126,0
            Attribute inst22 = new Attribute("0x875", Helper.SpecialCases.spc_zlegacywithauto, "sinvManBCEdit", new OverrideOptions("invt_manual_barcode_entry"));
            AddToAttributeDictionary(inst22);
            //,sinvManQTYEdit,0x0000025C,0x00000126,0
            Attribute inst23 = new Attribute("0x876", Helper.SpecialCases.spc_zlegacywithauto, "sinvManQTYEdit", new OverrideOptions("invt_manual_quantity_entry"));
            AddToAttributeDictionary(inst23);
            //sinvDelim,0x00000138,0x00000129,{ .out_min_val = DISP_BRIGHT_OUT_MIN_DEFAULT, .out_max_val=DISP_BRIGHT_OUT_MAX_DEFAULT , .alloc_size = 0 , .user_define = 0}
            Attribute inst24 = new Attribute("0x877", Helper.SpecialCases.spc_zlegacywithauto, "sinvDelim", new OverrideOptions("invt_delimiter", ", .user_define = 0},"));
            AddToAttributeDictionary(inst24);
            //,sinvStore,0x0000025E,0x00000126,0
            Attribute inst25 = new Attribute("0x878", Helper.SpecialCases.spc_zlegacywithauto, "sinvStore", new OverrideOptions("invt_store"));
            AddToAttributeDictionary(inst25);
            //,showLiveCapture,0x0000025F,0x00000126,0
            Attribute inst26 = new Attribute("0x879", Helper.SpecialCases.spc_zlegacywithauto, "showLiveCapture", new OverrideOptions("live_capture"));
            AddToAttributeDictionary(inst26);
            //RSVD11 0x8F
            // gbDispOnCharge
            Attribute inst27 = new Attribute("0x87A", Helper.SpecialCases.spc_zlegacywithauto, "gbDispOnCharge", new OverrideOptions("display_on_charge"));
            AddToAttributeDictionary(inst27);
            //,gblF1Key,0x00000064,0x00000124,DAFAULT_VALUE_CHANGE2000000,0x00000337
            //gblF1Key,0x00000090,0x00000334,DAFAULT_VALUE_CHANGE2000000,0x00000037
            Attribute inst28 = new Attribute("0x87B", Helper.SpecialCases.spc_zlegacy, "gblF1Key");
            AddToAttributeDictionary(inst28);
            Attribute inst29 = new Attribute("0x87C", Helper.SpecialCases.spc_zlegacy, "gblF2Key");
            AddToAttributeDictionary(inst29);
            Attribute inst30 = new Attribute("0x87D", Helper.SpecialCases.spc_zlegacy, "gblF3Key");
            AddToAttributeDictionary(inst30);
            Attribute inst31 = new Attribute("0x87E", Helper.SpecialCases.spc_zlegacy, "gblF4Key");
            AddToAttributeDictionary(inst31);
            Attribute inst32 = new Attribute("0x87F", Helper.SpecialCases.spc_zlegacy, "gblF5Key");
            AddToAttributeDictionary(inst32);
            Attribute inst33 = new Attribute("0x880", Helper.SpecialCases.spc_zlegacy, "gblF6Key");
            AddToAttributeDictionary(inst33);
            Attribute inst34 = new Attribute("0x881", Helper.SpecialCases.spc_zlegacy, "gblF7Key");
            AddToAttributeDictionary(inst34);
            Attribute inst35 = new Attribute("0x882", Helper.SpecialCases.spc_zlegacy, "gblF8Key");
            AddToAttributeDictionary(inst35);
            Attribute inst36 = new Attribute("0x883", Helper.SpecialCases.spc_zlegacy, "gblF9Key");
            AddToAttributeDictionary(inst36);
            // Reserved under the type name Reserved_KeyboardInject, so allocation never hands out
            // 0x884.
            Attribute inst37 = new Attribute("0x884", Helper.SpecialCases.spc_zreserved, "Reserved_KeyboardInject");
            AddToAttributeDictionary(inst37);
            // Here begins added vendor specific parameters
            Attribute inst63 = new Attribute("0x885", Helper.SpecialCases.spc_vendornew, "gblQtyXferMode");
            AddToAttributeDictionary(inst63);
            Attribute inst64 = new Attribute("0x886", Helper.SpecialCases.spc_vendornew, "sqtyDelim");
            AddToAttributeDictionary(inst64);
            Attribute inst65 = new Attribute("0x887", Helper.SpecialCases.spc_vendornew, "slocDelim");
            AddToAttributeDictionary(inst65);
            Attribute inst66= new Attribute("0x888", Helper.SpecialCases.spc_vendornew, "sqtyqtyDelim");
            AddToAttributeDictionary(inst66);
            Attribute inst67 = new Attribute("0x889", Helper.SpecialCases.spc_vendornew, "slocqtyDelim");
            AddToAttributeDictionary(inst67);
            Attribute inst68 = new Attribute("0x88A", Helper.SpecialCases.spc_vendornew, "sinvtqtyDelim");
            AddToAttributeDictionary(inst68);
            Attribute inst69 = new Attribute("0x88B", Helper.SpecialCases.spc_vendornew, "sqtyToutConf");
            AddToAttributeDictionary(inst69);
            Attribute inst70 = new Attribute("0x88C", Helper.SpecialCases.spc_vendornew, "conflocTout");
            AddToAttributeDictionary(inst70);
            Attribute inst71 = new Attribute("0x88D", Helper.SpecialCases.spc_vendornew, "gblMinQtyValue");
            AddToAttributeDictionary(inst71);
            Attribute inst72= new Attribute("0x88E", Helper.SpecialCases.spc_vendornew, "gblMaxQtyValue");
            AddToAttributeDictionary(inst72);
        }

        /// <summary>
        /// Holds 0x88F..0x894 under placeholder type names, so allocation skips them.
        /// </summary>
        private void AddZebraFutureAttributes()
        {
            Attribute inst73 = new Attribute("0x88F", Helper.SpecialCases.spc_zfuture, "Reserved2191");
            AddToAttributeDictionary(inst73);
            Attribute inst74 = new Attribute("0x890", Helper.SpecialCases.spc_zfuture, "Reserved2192");
            AddToAttributeDictionary(inst74);
            Attribute inst75 = new Attribute("0x891", Helper.SpecialCases.spc_zfuture, "Reserved2193");
            AddToAttributeDictionary(inst75);
            Attribute inst76 = new Attribute("0x892", Helper.SpecialCases.spc_zfuture, "Reserved2194");
            AddToAttributeDictionary(inst76);
            Attribute inst77 = new Attribute("0x893", Helper.SpecialCases.spc_zfuture, "Reserved2195");
            AddToAttributeDictionary(inst77);
            Attribute inst78 = new Attribute("0x894", Helper.SpecialCases.spc_zfuture, "Reserved2196");
            AddToAttributeDictionary(inst78);
        }
        #endregion
    }
}
