using System;
using System.Linq;

namespace RegParamCollect
{
    /// <summary>
    /// class used to store and drive the levels in the Paramset descriptor
    /// passed in through _ALLOW_SET
    /// </summary>
    public class ParamSetContext
    {
        /// <summary>
        /// States run in declaration order; EnterNextState accepts only the next state, except that
        /// stVal may repeat, so a descriptor must give min, max, editflag, radio widget and
        /// description before any values.
        /// </summary>
        public enum ParamSetStates
        {
            stUnknown,  // _curstate and EnterNextState when first parsed for ParamSet descriptor
            stCreated,  // This is a dummy state that will never be reached as this class instance will be deleted when back to EnterNextState in PARAM:Unknown
            stEnterBracket,     // ALLOW_SET ({ )
            stMinValue,     // { , min value , 
            stMaxValue,     // { , min value , max value , 
            stEditflag,     //{ , min value , max value , editflag , 
            stShowRadioWidget,  //{ , min value , max value , editflag , show radiowidget ,
            stDescr,    //{ , min value , max value , editflag , show radiowidget , "description" ,
            stVal,  //{ , min value , max value , editflag , show radiowidget , "description" , val , 
            stExitBracket,  //{ , min value , max value , editflag , show radiowidget , "description" , val, }
            stParamSetStatesNum // boundary
        };

        /// <summary>
        /// Starts at stUnknown or stEnterBracket depending on the constructor; EnterData never
        /// moves it backwards.
        /// </summary>
        private ParamSetStates _curstate;
        private string _filePath;           // file path name used in message in case EnterData throws error
        private int _lineNum;               // correspond line number passed in from UI of C file for the message
        private string _minVal;             // these are EnterData retrievables used in ExtractData
        private string _maxVal;
        private string _editflag;
        private string _showRadioWidget;
        private string _descr;
        /// <summary>
        /// Null until the first value arrives; later values are appended after ", ", e.g. inputs
        /// 0x10 then 3 give "16, 3".
        /// </summary>
        private string _setVal;             // used to accumulate setVal with a comma

        /// <summary>
        /// Used by EnterData and valsetArray.
        /// </summary>
        private Helper h = new Helper();
        //constructor when reaching ALLOW_SET
        public ParamSetContext()
        {
            _curstate = ParamSetStates.stUnknown;
        }
        // Constructor for type Numeric currently the only type with ParamSet
        public ParamSetContext( string filePath , int lineNum)
        {
            _curstate = ParamSetStates.stEnterBracket;
            _filePath = filePath;
            _lineNum = lineNum;
        }

        // Entry Data and Exit Data functions
        /// <summary>
        /// user function for providing query result for a given query type ( min value , max value , editflag etc.)
        /// </summary>
        /// <param name="pstate"></param>
        /// <param name="content"></param>
        public void EnterData( ParamSetStates pstate , string content)
        {
            switch ( pstate )
            {
                case ParamSetStates.stMinValue:
                    // The state moves forward before the value is checked, so a rejected value
                    // still leaves the context in stMinValue when the exception is thrown.
                    if (EnterNextState(pstate) == true)
                    {
                        //  conversion of number or hex in content is done on invoking the Extract
                        _minVal = content;
                        // Only the format is checked here; the string is stored unconverted and
                        // ordering against maxVal is not checked in this class.
                        if ( ! h.IsValHexOrNumber( _minVal))
                        {
                            string msg0 = string.Format("minimum value : {0} should be a valid number or hex number", _minVal);
                            Console.WriteLine(msg0);
                            EnterDataErrMsg();
                        }
                    }
                    else
                        EnterDataErrMsg();
                    break;
                case ParamSetStates.stMaxValue:
                    if (EnterNextState(pstate) == true)
                    {
                        // conversion of number or hex in content is done on invoking the extract
                        _maxVal = content;
                        if (!h.IsValHexOrNumber(_maxVal))
                        {
                            string msg0 = string.Format("maximum value: {0} should be a valid number or hex number", _maxVal);
                            Console.WriteLine(msg0);
                            EnterDataErrMsg();
                        }
                    }
                    else
                        EnterDataErrMsg();
                    break;
                case ParamSetStates.stEditflag:
                    if (EnterNextState(pstate) == true)
                        _editflag = content;
                    else
                        EnterDataErrMsg();
                    break;
                case ParamSetStates.stShowRadioWidget:
                    if (EnterNextState(pstate) == true)
                        _showRadioWidget = content;
                    else
                        EnterDataErrMsg();
                    break;
                case ParamSetStates.stDescr:
                    if (EnterNextState(pstate) == true)
                        _descr = content;
                    else
                        EnterDataErrMsg();
                    break;
                case ParamSetStates.stVal:
                    if (EnterNextState(pstate) == true)
                    {

                        // EnterDataErrMsg throws, so the conversion below runs only for content
                        // that passed the format check.
                        if (!h.IsValHexOrNumber(content))
                        {
                            string msg0 = string.Format( "Allowed Set : only numbers or hex values supported : {0}", content);
                            Console.WriteLine(msg0);
                            EnterDataErrMsg();
                        }
                        // Values are stored in decimal whatever their input form, e.g. "0x1F" is
                        // stored as "31".
                        int valtoInt = h.hextoint(content);             // convert and collect val as string with numbers interspersed by commas
                        if (_setVal == null)
                            _setVal = valtoInt.ToString();
                        else
                            _setVal = _setVal + ", " + valtoInt.ToString();
                    }
                    else
                        EnterDataErrMsg();
                    break;
                case ParamSetStates.stExitBracket:
                    // Reaching stExitBracket needs at least one stVal first; an empty value list
                    // fails here.
                    if (EnterNextState(pstate) == false)
                        EnterDataErrMsg();
                    break;
                // stUnknown, stCreated, stEnterBracket and the boundary value are ignored without
                // changing state or throwing.
                default:
                    break;
            }
        }

        #region helpers
        /// <summary>
        /// Always throws after printing the location; callers must treat it as not returning.
        /// </summary>
        private void EnterDataErrMsg()
        {
            Console.WriteLine("processing error file: {0} line: {1}", _filePath, _lineNum);
            throw new Exception("Parsing error");
        }


        /// <summary>
        /// Returns false and leaves _curstate unchanged for any out-of-order request; only stVal
        /// may follow itself.
        /// </summary>
        private bool EnterNextState(ParamSetStates pstate)
        {
            bool success = true;
            switch (pstate)
            {
                case ParamSetStates.stUnknown:
                case ParamSetStates.stCreated:     // these states will never be reached
                case ParamSetStates.stEnterBracket:
                    success = false;
                    break;
                case ParamSetStates.stMinValue:
                    if (_curstate == ParamSetStates.stEnterBracket)
                        _curstate = pstate;
                    else
                        success = false;
                    break;
                case ParamSetStates.stMaxValue:
                    if (_curstate == ParamSetStates.stMinValue)
                        _curstate = pstate;
                    else
                        success = false;
                    break;
                case ParamSetStates.stEditflag:
                    if (_curstate == ParamSetStates.stMaxValue)
                        _curstate = pstate;
                    else
                        success = false;
                    break;
                case ParamSetStates.stShowRadioWidget:
                    if (_curstate == ParamSetStates.stEditflag)
                        _curstate = pstate;
                    else
                        success = false;
                    break;
                case ParamSetStates.stDescr:
                    if (_curstate == ParamSetStates.stShowRadioWidget)
                        _curstate = pstate;
                    else
                        success = false;
                    break;
                case ParamSetStates.stVal:
                    if (_curstate == ParamSetStates.stDescr || _curstate == ParamSetStates.stVal)
                        _curstate = pstate;
                    else
                        success = false;
                    break;
                case ParamSetStates.stExitBracket:
                    if (_curstate == ParamSetStates.stVal)
                        _curstate = pstate;
                    else
                        success = false;
                    break;
                default:
                    success = false;
                    break;
            }
            return success;
        }
        #endregion

        #region getters
        public ParamSetStates GetState
        {
            get { return _curstate; }
        }
        public int GetLineNumber
        {
            get { return _lineNum; }
        }

        public string GetFilePath
        {
            get { return _filePath; }
        }

        public string minVal
        {
            get { return _minVal; }
        }

        public string maxVal
        {
            get { return _maxVal; }
        }

        public string editFlag
        {
            get { return _editflag; }
        }
        public string showRadioWidget
        {
            get { return _showRadioWidget; }
        }
        public string descr
        {
            get { return _descr; }
        }

        public string valset
        {
            get { return _setVal; }
        }
        /// <summary>
        /// Derived from the accumulated decimal string on each read; holds nothing until the first
        /// value is entered.
        /// </summary>
        public string[] valsetArray
        {
            get { return h.ValsetToArray( _setVal); }
        }

        #endregion
    }
}
