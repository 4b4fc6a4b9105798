/*
 * Hands out hex attribute numbers for parameter C types. Two dictionaries index the same Attribute
 * objects, one by type name and one by hex string, and both are seeded at construction with fixed
 * entries from 0x860 to 0x894. GetAttributeValue returns the stored entry for a known type. For an
 * unknown type, it either accepts the caller's number if that number lies in the allowed range and
 * is free, or takes the highest free number counting down from the top of the range. It registers
 * the result, so later calls for that type return the same number.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RegParamCollect
{
    public class RulesEngine
    {
        /// <summary>
        /// Inclusive bounds of the assignable range: 0x0860 to 0x08C3 is 2144 to 2243, which is 100
        /// numbers, of which the seeded entries 0x860 through 0x894 take 53.
        /// </summary>
        private const int NUM_CANOPY_PARAM_FIRST = 0x0860;
        private const int NUM_CANOPY_PARAM_LAST = 0x08C3;
        // maps between KEY and ATTRIBUTE value hex
        // the root dictionary stored list
        private Dictionary<string, Attribute> _diTypeAttribute;         // type to attribute dictionary
        /// <summary>
        /// Keyed by hex string, so a lookup built with h.inttohex finds a seeded entry only when it
        /// produces the same spelling as the seeded literals such as "0x860".
        /// AddToAttributeDictionary always puts each entry into both dictionaries.
        /// </summary>
        private Dictionary<string, Attribute> _diHexAttribute;          // num to attribute dictionary

        private Helper h = new Helper();

        /// <summary>
        /// Every seeded type name and hex string must be distinct, because Dictionary.Add throws
        /// ArgumentException on a duplicate key and the constructor would then fail.
        /// </summary>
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
            // These defaults are what every failure path returns: false, "0x00", spc_unknown and
            // null override options, together with an errmsg saying why. errmsg stays empty on
            // success.
            bool boolreturn = false;

            string hexForReturn = "0x00";
            Helper.SpecialCases specialCasesForReturn = Helper.SpecialCases.spc_unknown;
            OverrideOptions overrideOptions = null;
            errmsg = "";
            bool lastavailableAttributeFound = false;

            // if Type is in the rules dictionary fill in those values , ignore param hex attribute num is 0
            if ( _diTypeAttribute.ContainsKey( ctype) == true)
            {
                // A known type wins outright: its stored number, special case and override options
                // are returned and origIntAttributeNum is ignored, so repeat calls for the same
                // type are stable.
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
                        // Example: 0x0900 (2304) is above 0x08C3 and is rejected here; nothing is
                        // registered and the method returns false.
                        errmsg = string.Format( "Attribute: {0} type: {1} outside allowed canopy range", origIntAttributeNum, ctype);
                    }   // attribute number specified is within range
                        //if this allocated param id is in the list already or reserved error
                    else
                    {
                        //if not in list already , add the type and attrib hex to dictionaries 
                        //  specialcase is vendornew , overrideoptions is new
                        string origattribNum = h.inttohex(origIntAttributeNum);
                        // A caller-given number already held by a seeded or earlier-registered
                        // type is refused rather than shared.
                        if (_diHexAttribute.ContainsKey(origattribNum) == true)
                        {
                            errmsg = string.Format("Attribute: {0} type: {1} cannot be used - already in use or reserved", origattribNum, ctype);
                        }
                        else
                        {
                            hexForReturn = origattribNum;
                            specialCasesForReturn = Helper.SpecialCases.spc_vendornew;
                            overrideOptions = new OverrideOptions();
                            // Registering the type means a second request for it takes the
                            // known-type branch above and gets this same number back, even if it
                            // passes a different origIntAttributeNum.
                            AddToAttributeDictionary(new Attribute( hexForReturn, specialCasesForReturn, ctype));
                            boolreturn = true;
                            lastavailableAttributeFound = true;
                        }
                    }
                }       // attrib number is not given so allocate
                else
                {
                    // Allocation walks down from the top of the range. With only the seeded
                    // entries present, the first unknown type gets 0x08C3 and the next one 0x08C2.
                    int tryIntNum = NUM_CANOPY_PARAM_LAST;
                    lastavailableAttributeFound = false;
                    do
                    {
                        string attribNum = h.inttohex(tryIntNum);
                        //if this allocated param id already exists , then reduce by 1 or bad attribute number or reserved error
                        if (_diHexAttribute.ContainsKey(attribNum) == true)
                        {
                            // The decremented number is compared with the lower bound before it is
                            // tried, so the last number examined is NUM_CANOPY_PARAM_FIRST.
                            // Stepping below it ends the loop with this error while boolreturn is
                            // still false.
                            --tryIntNum;
                            if ( tryIntNum < NUM_CANOPY_PARAM_FIRST)
                            {
                                errmsg = string.Format("Attribute type: {0} : Free canopy attribute parameter Id's exhausted", ctype);
                                // The flag ends the loop both here and after a successful
                                // registration; here the break also leaves at once.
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
                            AddToAttributeDictionary(new Attribute(hexForReturn, Helper.SpecialCases.spc_vendornew, ctype));
                            boolreturn = true;
                            lastavailableAttributeFound = true;
                        }
                    } while (lastavailableAttributeFound == false);
                }
            }
            // All out parameters are assigned in this one place, which C# requires before
            // returning; errmsg was already set at the top or on an error path.
            hexAttribute = hexForReturn;
            specialcase = specialCasesForReturn;
            overrideopt = overrideOptions;

            return boolreturn;
        }

        /// <summary>
        /// Returns the live hex-keyed dictionary, including entries registered by GetAttributeValue
        /// so far, not a copy.
        /// </summary>
        public Dictionary<string, Attribute> GetDictionaryOfAttributes
        {
            get { return _diHexAttribute; }
        }

        #region helpers
        private void AddToAttributeDictionary(Attribute att)
        {
            // Both Add calls throw ArgumentException on a duplicate key. GetAttributeValue reaches
            // this only for an unknown type, and only after checking that the hex string is not
            // already in _diHexAttribute.
            _diTypeAttribute.Add(att.ReservedType, att);
            _diHexAttribute.Add(att.AttributeNumberHex, att);
        }

        /// <summary>
        /// Seeds 0x860 through 0x88E as one consecutive run. Entries given an OverrideOptions name
        /// are spc_zlegacywithauto and the other legacy ones spc_zlegacy, followed by one
        /// spc_zreserved entry at 0x884 and spc_vendornew entries from 0x885. Each seeded type name
        /// is returned as-is by GetAttributeValue, and its number can never be accepted or
        /// allocated for another type.
        /// </summary>
        private void AddZebraAttributes()
        {
            //      from define for MD --> #define _REG_APPL_RSVD1 0x0000008E
            // _REG_APPL_RSVD1
            //  done my gblbox2 code as described in doc
            AddToAttributeDictionary(new Attribute("0x860", Helper.SpecialCases.spc_zlegacywithauto, "gblDispTout", new OverrideOptions(@"display_timeout")));
            // The remaining spc_zlegacy entries pass no OverrideOptions.
            AddToAttributeDictionary(new Attribute("0x861", Helper.SpecialCases.spc_zlegacy, "gblF1Key_radio"));
            AddToAttributeDictionary(new Attribute("0x862", Helper.SpecialCases.spc_zlegacy, "gblF2Key_radio"));
            AddToAttributeDictionary(new Attribute("0x863", Helper.SpecialCases.spc_zlegacy, "gblF3Key_radio"));
            AddToAttributeDictionary(new Attribute("0x864", Helper.SpecialCases.spc_zlegacy, "gblF4Key_radio"));
            AddToAttributeDictionary(new Attribute("0x865", Helper.SpecialCases.spc_zlegacy, "gblF5Key_radio"));
            AddToAttributeDictionary(new Attribute("0x866", Helper.SpecialCases.spc_zlegacy, "gblF6Key_radio"));
            AddToAttributeDictionary(new Attribute("0x867", Helper.SpecialCases.spc_zlegacy, "gblF7Key_radio"));
            AddToAttributeDictionary(new Attribute("0x868", Helper.SpecialCases.spc_zlegacy, "gblF8Key_radio"));
            AddToAttributeDictionary(new Attribute("0x869", Helper.SpecialCases.spc_zlegacy, "gblF9Key_radio"));
            // gblManBCEntry 
            AddToAttributeDictionary(new Attribute("0x86A", Helper.SpecialCases.spc_zlegacywithauto, "gblManBCEntry", new OverrideOptions(@"manual_barcode_entry")));
            // gblManQtyEntry 
            AddToAttributeDictionary(new Attribute("0x86B", Helper.SpecialCases.spc_zlegacywithauto, "gblManQtyEntry", new OverrideOptions(@"manual_quantity_entry")));
            //,gblAutoDispBrt,0x000000C7,0x00000124,DAFAULT_VALUE_CHANGE2000000,0x00000037
            //gblAutoDispBrt,0x0000007E,0x0000000F,DAFAULT_VALUE_CHANGE2000000,0x00000037
            // gblAutoDispBrt
            AddToAttributeDictionary(new Attribute("0x86C", Helper.SpecialCases.spc_zlegacywithauto, "gblAutoDispBrt", new OverrideOptions("auto_display_brightness")));
            //gblKeypadBacklight,0x000000C9,0x00000124,DAFAULT_VALUE_CHANGE2000000,0x00000037
            //gblKeypadBacklight,0x00000080,0x0000000F,DAFAULT_VALUE_CHANGE2000000,0x00000037
            // do_keypadbacklight_key
            AddToAttributeDictionary(new Attribute("0x86D", Helper.SpecialCases.spc_zlegacywithauto, "gblKeypadBacklight", new OverrideOptions("keypad_backlight")));
            //gblHomeKey,0x0000012C,0x00000124,DAFAULT_VALUE_CHANGE2000000,0x00000037
            //gblHomeKey,0x00000081,0x0000000F,DAFAULT_VALUE_CHANGE2000000,0x00000037
            // handle_home_key
            AddToAttributeDictionary(new Attribute("0x86E", Helper.SpecialCases.spc_zlegacywithauto, "gblHomeKey", new OverrideOptions("home_key_launch")));
            //,seqManBCEdit,0x00000258,0x00000126,0
            //seqManBCEdit,0x00000082,0x00000010,0
            AddToAttributeDictionary(new Attribute("0x86F", Helper.SpecialCases.spc_zlegacywithauto, "seqManBCEdit", new OverrideOptions("qty_manual_barcode_entry")));
            //seqManQTYEdit,0x00000083,0x00000011,0
            AddToAttributeDictionary(new Attribute("0x870", Helper.SpecialCases.spc_zlegacywithauto, "seqManQTYEdit", new OverrideOptions("qty_manual_quantity_entry")));
            //seqTout,0x00000131,0x00000128,{ .out_min_val = DISP_BRIGHT_OUT_MIN_DEFAULT, .out_max_val=
            // get_quantity_timeout
            AddToAttributeDictionary(new Attribute("0x871", Helper.SpecialCases.spc_zlegacywithauto, "seqTout", new OverrideOptions("quantity_timeout", ", .user_define = 0},")));
            //,selManBCEdit,0x00000259,0x00000126,0
            AddToAttributeDictionary(new Attribute("0x872", Helper.SpecialCases.spc_zlegacywithauto, "selManBCEdit", new OverrideOptions("loc_manual_barcode_entry")));
            //,selManQTYEdit,0x0000025A,0x00000126,0
            AddToAttributeDictionary(new Attribute("0x873", Helper.SpecialCases.spc_zlegacywithauto, "selManQTYEdit", new OverrideOptions("loc_manual_quantity_entry")));
            //selDelim,0x00000137,0x00000129,{ .out_min_val = DISP_BRIGHT_OUT_MIN_DEFAULT, .out_max_val=DISP_BRIGHT_OUT_MAX_DEFAULT , .alloc_size = 0 , .user_define = 0}
            // get_delim_loc
            AddToAttributeDictionary(new Attribute("0x874", Helper.SpecialCases.spc_zlegacywithauto, "selDelim", new OverrideOptions("loc_delimiter", ", .user_define = 0},")));
            //,sinvManBCEdit,0x0000025B,0x00000126,0
            AddToAttributeDictionary(new Attribute("0x875", Helper.SpecialCases.spc_zlegacywithauto, "sinvManBCEdit", new OverrideOptions("invt_manual_barcode_entry")));
            //,sinvManQTYEdit,0x0000025C,0x00000126,0
            AddToAttributeDictionary(new Attribute("0x876", Helper.SpecialCases.spc_zlegacywithauto, "sinvManQTYEdit", new OverrideOptions("invt_manual_quantity_entry")));
            //sinvDelim,0x00000138,0x00000129,{ .out_min_val = DISP_BRIGHT_OUT_MIN_DEFAULT, .out_max_val=DISP_BRIGHT_OUT_MAX_DEFAULT , .alloc_size = 0 , .user_define = 0}
            AddToAttributeDictionary(new Attribute("0x877", Helper.SpecialCases.spc_zlegacywithauto, "sinvDelim", new OverrideOptions("invt_delimiter", ", .user_define = 0},")));
            //,sinvStore,0x0000025E,0x00000126,0
            AddToAttributeDictionary(new Attribute("0x878", Helper.SpecialCases.spc_zlegacywithauto, "sinvStore", new OverrideOptions("invt_store")));
            //,showLiveCapture,0x0000025F,0x00000126,0
            AddToAttributeDictionary(new Attribute("0x879", Helper.SpecialCases.spc_zlegacywithauto, "showLiveCapture", new OverrideOptions("live_capture")));
            //RSVD11 0x8F
            // gbDispOnCharge
            AddToAttributeDictionary(new Attribute("0x87A", Helper.SpecialCases.spc_zlegacywithauto, "gbDispOnCharge", new OverrideOptions("display_on_charge")));
            //,gblF1Key,0x00000064,0x00000124,DAFAULT_VALUE_CHANGE2000000,0x00000337
            //gblF1Key,0x00000090,0x00000334,DAFAULT_VALUE_CHANGE2000000,0x00000037
            AddToAttributeDictionary(new Attribute("0x87B", Helper.SpecialCases.spc_zlegacy, "gblF1Key"));
            AddToAttributeDictionary(new Attribute("0x87C", Helper.SpecialCases.spc_zlegacy, "gblF2Key"));
            AddToAttributeDictionary(new Attribute("0x87D", Helper.SpecialCases.spc_zlegacy, "gblF3Key"));
            AddToAttributeDictionary(new Attribute("0x87E", Helper.SpecialCases.spc_zlegacy, "gblF4Key"));
            AddToAttributeDictionary(new Attribute("0x87F", Helper.SpecialCases.spc_zlegacy, "gblF5Key"));
            AddToAttributeDictionary(new Attribute("0x880", Helper.SpecialCases.spc_zlegacy, "gblF6Key"));
            AddToAttributeDictionary(new Attribute("0x881", Helper.SpecialCases.spc_zlegacy, "gblF7Key"));
            AddToAttributeDictionary(new Attribute("0x882", Helper.SpecialCases.spc_zlegacy, "gblF8Key"));
            AddToAttributeDictionary(new Attribute("0x883", Helper.SpecialCases.spc_zlegacy, "gblF9Key"));
            AddToAttributeDictionary(new Attribute("0x884", Helper.SpecialCases.spc_zreserved, "Reserved_KeyboardInject"));
            // Here begins added vendor specific parameters
            AddToAttributeDictionary(new Attribute("0x885", Helper.SpecialCases.spc_vendornew, "gblQtyXferMode"));
            AddToAttributeDictionary(new Attribute("0x886", Helper.SpecialCases.spc_vendornew, "sqtyDelim"));
            AddToAttributeDictionary(new Attribute("0x887", Helper.SpecialCases.spc_vendornew, "slocDelim"));
            AddToAttributeDictionary(new Attribute("0x888", Helper.SpecialCases.spc_vendornew, "sqtyqtyDelim"));
            AddToAttributeDictionary(new Attribute("0x889", Helper.SpecialCases.spc_vendornew, "slocqtyDelim"));
            AddToAttributeDictionary(new Attribute("0x88A", Helper.SpecialCases.spc_vendornew, "sinvtqtyDelim"));
            AddToAttributeDictionary(new Attribute("0x88B", Helper.SpecialCases.spc_vendornew, "sqtyToutConf"));
            AddToAttributeDictionary(new Attribute("0x88C", Helper.SpecialCases.spc_vendornew, "conflocTout"));
            AddToAttributeDictionary(new Attribute("0x88D", Helper.SpecialCases.spc_vendornew, "gblMinQtyValue"));
            AddToAttributeDictionary(new Attribute("0x88E", Helper.SpecialCases.spc_vendornew, "gblMaxQtyValue"));
        }

        /// <summary>
        /// Reserves 0x88F through 0x894 under placeholder type names, so both the allocator and
        /// caller-given numbers skip them; the constructor calls this after the main seeding.
        /// </summary>
        private void AddZebraFutureAttributes()
        {
            AddToAttributeDictionary(new Attribute("0x88F", Helper.SpecialCases.spc_zfuture, "Reserved2191"));
            AddToAttributeDictionary(new Attribute("0x890", Helper.SpecialCases.spc_zfuture, "Reserved2192"));
            AddToAttributeDictionary(new Attribute("0x891", Helper.SpecialCases.spc_zfuture, "Reserved2193"));
            AddToAttributeDictionary(new Attribute("0x892", Helper.SpecialCases.spc_zfuture, "Reserved2194"));
            AddToAttributeDictionary(new Attribute("0x893", Helper.SpecialCases.spc_zfuture, "Reserved2195"));
            AddToAttributeDictionary(new Attribute("0x894", Helper.SpecialCases.spc_zfuture, "Reserved2196"));
        }
        #endregion
    }
}
