/*
 * Builds one parameter record from a bracketed source entry, one field at a time, and uses a
 * linear state machine to keep the fields in a fixed order. A caller creates it with a file path
 * and line number, then calls EnterData with each state and its text: Type, Name, ShortName,
 * AppName, ParamType, ParamAttribute, ParamSize, ParamSign, ParamDescr, DefaultValue, SortIndex,
 * SetCallback, GetCallback, and finally ExitBracket. Any step out of that order prints the file
 * and line and throws. Storing the type derives four function names, and storing the name computes
 * a code through Helper.GetSCode. SetContextKeyboardInject fills a fixed record directly, and the
 * setters let later stages adjust limits, value set, bucket and duplicate data.
 */
using System;

namespace RegParamCollect {
    public class ParamContext {
        /// <summary>
        /// The last state accepted. EnterNextState only moves it forward one step along the chain,
        /// so it records how far the entry has been parsed.
        /// </summary>
        private ParamCollectStates _curstate;
        /// <summary>
        /// File path and line number are kept only so that EnterDataErrMsg can report where a parse
        /// failed.
        /// </summary>
        private string _filePath;
        private int _lineNum;

        /// <summary>
        /// Not set by the parser. Only SetContextKeyboardInject or the specialcase setter changes
        /// it; otherwise it keeps the enum's default value.
        /// </summary>
        private Helper.SpecialCases _specialcase;
        private string _type;
        private string _name;
        private string _shortname;
        private string _app_name;
        private string _param_type;
        private string _param_attribute;
        private string _param_size;
        private string _param_sign;
        private string _param_descr;
        private string _default_value;
        private string _sort_index;
        private string _setcallback;
        private string _getcallback;
        /// <summary>
        /// Min and max are set to "0" and "1" when the parameter type is neither radio nor numeric.
        /// For those two types they stay null until set through minval and maxval.
        /// </summary>
        private string _minvalue;
        private string _maxvalue;
        /// <summary>
        /// Held as text. valsetArray hands it to Helper.ValsetToArray whenever it is read.
        /// </summary>
        private string _valset;
        private string _editflag;
        private string _setfunction;
        private string _getfunction;
        private string _setstubfunction;
        private string _getstubfunction;
        /// <summary>
        /// Both stub-in-code flags start false and change only through their properties.
        /// </summary>
        private bool _setstubfnInCode;
        private bool _getstubfnInCode;
        /// <summary>
        /// Starts at -1 in the file constructor and changes only through bucketIndex.
        /// </summary>
        private int _bucketIndex;
        /// <summary>
        /// Set from Helper.GetSCode when the name is stored. It stays 0 if no name is entered.
        /// </summary>
        private int _namescode;

        private bool _duplicatescodeflag;
        private int _allparamlinesindex;

        private OverrideOptions _overrideopt;

        /// <summary>
        /// Apart from the first three and the last, the members are listed in the exact order
        /// EnterData must receive them. EnterNextState always rejects stUnknown, stCreated,
        /// stEnterBracket and stParamCollectStatesNum. No shown code assigns stCreated.
        /// </summary>
        public enum ParamCollectStates {
            stUnknown = 0,
            stCreated,
            stEnterBracket,
            stType,
            stName,
            stShortName,
            stAppName,
            stParamType,
            stParamAttribute,
            stParamSize,
            stParamSign,
            stParamDescr,
            stDefaultValue,
            stSortIndex,
            stSetCallback,
            stGetCallback,
            stExitBracket,
            stParamCollectStatesNum,
        };

        /// <summary>
        /// Each context has its own Helper, used for GetSCode when the name is stored and for
        /// ValsetToArray when valsetArray is read.
        /// </summary>
        Helper h = new Helper();

        /// <summary>
        /// The state stays stUnknown, and EnterNextState accepts stType only from stEnterBracket,
        /// so any EnterData with content on this instance throws. It can be filled only through
        /// SetContextKeyboardInject and the setters. Until then _overrideopt, _valset and the other
        /// strings are null.
        /// </summary>
        public ParamContext() {
            _curstate = ParamCollectStates.stUnknown;
            _setstubfnInCode = false;
            _getstubfnInCode = false;
        }

        /// <summary>
        /// Starting at stEnterBracket means the first field EnterData accepts is stType.
        /// </summary>
        public ParamContext(string filePath, int lineNum) {
            _curstate = ParamCollectStates.stEnterBracket;
            _filePath = filePath;
            _lineNum = lineNum;

            _setstubfnInCode = false;
            _getstubfnInCode = false;
            //default empty valset should be 2 entries
            _valset = "{ 0, 1}";
            _editflag = "true";
            _bucketIndex = -1;
            _namescode = 0;
            _duplicatescodeflag = false;
            _allparamlinesindex = 0;
            _overrideopt = new OverrideOptions();
        }

        /// <summary>
        /// This overload advances the state without storing anything and reports failure by
        /// returning false instead of throwing. For example, at stType a call with stName returns
        /// true and moves on, leaving _name null and _namescode 0. stExitBracket always returns
        /// false here and leaves the state unchanged.
        /// </summary>
        public bool EnterData(ParamCollectStates pstate) {
            switch (pstate) {
                case ParamCollectStates.stExitBracket: return false;
                default: return EnterNextState(pstate);
            }
        }

        /// <summary>
        /// Each case first tries to advance the state and stores the content only if that succeeds.
        /// A failure goes to EnterDataErrMsg, which throws. stUnknown, stCreated, stEnterBracket
        /// and stParamCollectStatesNum match no case, so passing them does nothing at all.
        /// </summary>
        public void EnterData(ParamCollectStates pstate, string content) {
            switch (pstate) {
                case ParamCollectStates.stType:
                    if (EnterNextState(pstate) == true) {
                        // The type text is the stem of all four function names. For example,
                        // "gblFoo" gives get_gblFoo, set_gblFoo, gblFoo_cbgetstubfn and
                        // gblFoo_cbsetstubfn.
                        _type = content;
                        _getfunction = "get_" + content;
                        _setfunction = "set_" + content;
                        _getstubfunction = content + "_cbgetstubfn";
                        _setstubfunction = content + "_cbsetstubfn";
                    }
                    else
                        EnterDataErrMsg();
                    break;

                case ParamCollectStates.stName:
                    if (EnterNextState(pstate) == true) {
                        _name = content;
                        _namescode = h.GetSCode(content);
                    }
                    else
                        EnterDataErrMsg();
                    break;

                case ParamCollectStates.stShortName:
                    if (EnterNextState(pstate) == true)
                        _shortname = content;
                    else
                        EnterDataErrMsg();
                    break;

                case ParamCollectStates.stAppName:
                    if (EnterNextState(pstate) == true)
                        _app_name = content;
                    else
                        EnterDataErrMsg();
                    break;

                case ParamCollectStates.stParamType: //RADIO, NUMERIC, etc, etc
                    if (EnterNextState(pstate) == true) {
                        _param_type = content;
                        // Only the two exact strings are exempt; any other type text gets the
                        // limits "0" and "1". The test runs when the type is entered, so changing
                        // the type text later would not reset the limits.
                        if (!(_param_type == "PARAM_TYPE_RADIO" || _param_type == "PARAM_TYPE_NUMERIC")) {
                            _minvalue = "0";
                            _maxvalue = "1";
                        }
                    }
                    else
                        EnterDataErrMsg();
                    break;

                case ParamCollectStates.stParamAttribute:
                    if (EnterNextState(pstate) == true)
                        _param_attribute = content;
                    else
                        EnterDataErrMsg();
                    break;

                case ParamCollectStates.stParamSize:   //Number of bytes
                    if (EnterNextState(pstate) == true)
                        _param_size = content;
                    else
                        EnterDataErrMsg();
                    break;

                case ParamCollectStates.stParamSign:
                    if (EnterNextState(pstate) == true)
                        _param_sign = content;
                    else
                        EnterDataErrMsg();
                    break;

                case ParamCollectStates.stParamDescr:
                    if (EnterNextState(pstate) == true)
                        _param_descr = content;
                    else
                        EnterDataErrMsg();
                    break;

                case ParamCollectStates.stDefaultValue:
                    if (EnterNextState(pstate) == true)
                        _default_value = content;
                    else
                        EnterDataErrMsg();
                    break;

                case ParamCollectStates.stSortIndex:
                    if (EnterNextState(pstate) == true)
                        _sort_index = content;
                    else
                        EnterDataErrMsg();
                    break;

                case ParamCollectStates.stSetCallback:
                    if (EnterNextState(pstate) == true)
                        _setcallback = content;
                    else
                        EnterDataErrMsg();
                    break;
                case ParamCollectStates.stGetCallback:
                    if (EnterNextState(pstate) == true)
                        _getcallback = content;
                    else
                        EnterDataErrMsg();
                    break;

                // The closing step stores nothing. It succeeds only right after stGetCallback,
                // which marks the record as complete.
                case ParamCollectStates.stExitBracket:
                    if (EnterNextState(pstate) == false)
                        EnterDataErrMsg();
                    break;
            }
        }

        /// <summary>
        /// Prints the stored file and line, then always throws a plain Exception, so the break that
        /// follows each call is never reached on failure. The message does not say which field was
        /// out of order.
        /// </summary>
        void EnterDataErrMsg() {
            Console.WriteLine("processing error file: {0} line: {1}", _filePath, _lineNum);
            throw (new Exception("Parsing error"));
        }

        /// <summary>
        /// Each state is accepted only if the current state is the one just before it in the chain,
        /// and on success the state moves there. When a step fails, the state stays as it was. For
        /// example, at stName a call with stAppName fails because stShortName is required first,
        /// and the state stays stName. The method can never move the state into stUnknown,
        /// stCreated or stEnterBracket.
        /// </summary>
        bool EnterNextState(ParamCollectStates pstate) {
            bool success = true;

            switch (pstate) {
                case ParamCollectStates.stUnknown: success = false; break;
                case ParamCollectStates.stCreated: success = false; break;
                case ParamCollectStates.stEnterBracket: success = false; break;
                case ParamCollectStates.stType:
                    if (_curstate == ParamCollectStates.stEnterBracket)
                        _curstate = pstate;
                    else
                        success = false;
                    break;
                case ParamCollectStates.stName:
                    if (_curstate == ParamCollectStates.stType)
                        _curstate = pstate;
                    else
                        success = false;
                    break;
                case ParamCollectStates.stShortName:
                    if (_curstate == ParamCollectStates.stName)
                        _curstate = pstate;
                    else
                        success = false;
                    break;
                case ParamCollectStates.stAppName:
                    if (_curstate == ParamCollectStates.stShortName)
                        _curstate = pstate;
                    else
                        success = false;
                    break;
                case ParamCollectStates.stParamType:
                    if (_curstate == ParamCollectStates.stAppName)
                        _curstate = pstate;
                    else
                        success = false;
                    break;
                case ParamCollectStates.stParamAttribute:
                    if (_curstate == ParamCollectStates.stParamType)
                        _curstate = pstate;
                    else
                        success = false;
                    break;
                case ParamCollectStates.stParamSize:
                    if (_curstate == ParamCollectStates.stParamAttribute)
                        _curstate = pstate;
                    else
                        success = false;
                    break;
                case ParamCollectStates.stParamSign:
                    if (_curstate == ParamCollectStates.stParamSize)
                        _curstate = pstate;
                    else
                        success = false;
                    break;
                case ParamCollectStates.stParamDescr:
                    if (_curstate == ParamCollectStates.stParamSign)
                        _curstate = pstate;
                    else
                        success = false;
                    break;
                case ParamCollectStates.stDefaultValue:
                    if (_curstate == ParamCollectStates.stParamDescr)
                        _curstate = pstate;
                    else
                        success = false;
                    break;
                case ParamCollectStates.stSortIndex:
                    if (_curstate == ParamCollectStates.stDefaultValue)
                        _curstate = pstate;
                    else
                        success = false;
                    break;
                case ParamCollectStates.stSetCallback:
                    if (_curstate == ParamCollectStates.stSortIndex)
                        _curstate = pstate;
                    else
                        success = false;
                    break;
                case ParamCollectStates.stGetCallback:
                    if (_curstate == ParamCollectStates.stSetCallback)
                        _curstate = pstate;
                    else
                        success = false;
                    break;
                case ParamCollectStates.stExitBracket:
                    if (_curstate == ParamCollectStates.stGetCallback)
                        _curstate = pstate;
                    else
                        success = false;
                    break;
                default: success = false; break;
            }

            return success;
        }

        //setting the context (structure) for keyboard injection parameter
        public void SetContextKeyboardInject() {
            // Writes every field directly and bypasses the state machine. _curstate, _bucketIndex,
            // _namescode, _duplicatescodeflag and _allparamlinesindex are left as they were, so
            // _namescode is not computed for this name.
            _filePath = "na";//NA
            _lineNum = 0;//NA
            _specialcase = Helper.SpecialCases.spc_zreserved;//is Z reserved
            _type = "gblKeyboardInject";
            // The name is stored with surrounding quote characters as part of the string.
            _name = "\"KeyboardInject\"";
            _shortname = "KeyboardInject";
            _app_name = "na";//NA
            _param_type = "PARAM_TYPE_NUMERIC";
            _param_attribute = "0x884";
            _param_size = "1";
            _param_sign = "false";
            _param_descr = "keyboardInjectDescr";
            _default_value = "0x00";
            _setcallback = "na";
            _getcallback = "na";
            _minvalue = "0";
            // Here min and max are both "0", unlike the "0" and "1" the parser sets for
            // non-numeric types.
            _maxvalue = "0";
            _valset = "{ 0, 1}";
            _editflag = "false";
            _sort_index = "0";
            _setfunction = "na";
            _getfunction = "na";
            // The stub names follow the same pattern EnterData builds from the type, while the get
            // and set function names are "na".
            _setstubfunction = "gblKeyboardInject_cbsetstubfn";
            _getstubfunction = "gblKeyboardInject_cbgetstubfn";
            _setstubfnInCode = false;
            _getstubfnInCode = false;
            _overrideopt = new OverrideOptions();
        }

        /// <summary>
        /// A caller can compare this with stExitBracket to check that an entry was closed after all
        /// of its fields.
        /// </summary>
        public ParamCollectStates GetState {
            get { return _curstate; }
        }

        public int GetLineNumber {
            get { return _lineNum; }
        }

        public String GetFilePath {
            get { return _filePath; }
        }

        public string ctype {
            get { return _type; }
        }

        public string cname {
            get { return _name; }
        }

        public string cshortname {
            get { return _shortname; }
        }

        public string capp_name {
            get { return _app_name; }
        }

        public string cparamtype {
            get { return _param_type; }
        }

        /// <summary>
        /// Only some properties have setters. Later stages can replace attribute, default value,
        /// sort index, limits, value set and edit flag, while type, name and the other parsed
        /// fields are read-only.
        /// </summary>
        public string cparamattribute {
            get { return _param_attribute; }
            set { _param_attribute = value; }
        }

        public string cparamsize {
            get { return _param_size; }
        }

        public string cparamsign {
            get { return _param_sign; }
        }

        public string cparamdescr {
            get { return _param_descr; }
        }

        public string cdefaultvalue {
            get { return _default_value; }
            set { _default_value = value; }
        }

        public string csortindex {
            get { return _sort_index; }
            set { _sort_index = value; }
        }

        public string csetcallback {
            get { return _setcallback; }
        }

        public string cgetcallback {
            get { return _getcallback; }
        }

        public string minval {
            get { return _minvalue; }
            set { _minvalue = value; }
        }

        public string maxval {
            get { return _maxvalue; }
            set { _maxvalue = value; }
        }

        public string valset {
            get { return _valset; }
            set { _valset = value; }
        }

        public string editflag {
            get { return _editflag; }
            set { _editflag = value; }
        }

        /// <summary>
        /// Parses valset again on every read, so a value assigned through valset is reflected the
        /// next time this is read.
        /// </summary>
        public string[] valsetArray {
            get { return (h.ValsetToArray(valset)); }
        }

        public Helper.SpecialCases specialcase {
            get { return _specialcase; }
            set { _specialcase = value; }
        }

        /// <summary>
        /// These names are built only when stType is entered, or set by SetContextKeyboardInject.
        /// Before that they are null.
        /// </summary>
        public string GetFunctionName { get { return _getfunction; } }
        public string SetFunctionName { get { return _setfunction; } }

        public string GetStubFunctionName { get { return _getstubfunction; } }
        public string SetStubFunctionName { get { return _setstubfunction; } }

        public bool GetStubFnInCode {
            get { return _getstubfnInCode; }
            set { _getstubfnInCode = value; }
        }

        public bool SetStubFnInCode {
            get { return _setstubfnInCode; }
            set { _setstubfnInCode = value; }
        }

        public int bucketIndex {
            get { return _bucketIndex; }
            set { _bucketIndex = value; }
        }

        /// <summary>
        /// Read-only. It changes only when a name is entered through EnterData.
        /// </summary>
        public int namescode {
            get { return _namescode; }
        }

        /// <summary>
        /// Starts false in the file constructor and is changed only through this property.
        /// </summary>
        public bool duplicatescodeflag {
            get { return _duplicatescodeflag; }
            set { _duplicatescodeflag = value; }
        }

        /// <summary>
        /// Starts at 0 in the file constructor and is changed only through this property.
        /// </summary>
        public int allparamlinesindex {
            get { return _allparamlinesindex; }
            set { _allparamlinesindex = value; }
        }

        /// <summary>
        /// Both the file constructor and SetContextKeyboardInject create a new OverrideOptions.
        /// After the parameterless constructor alone it stays null.
        /// </summary>
        public OverrideOptions overrideopt {
            get { return _overrideopt; }
            set { _overrideopt = value; }
        }
    }
}
