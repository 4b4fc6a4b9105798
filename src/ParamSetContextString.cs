using System;
using System.Collections.Generic;
using System.Linq;

namespace RegParamCollect
{
    /// <summary>
    /// Class used to store and drive the PARAM desc string
    /// passed in through _ALLOW_SET
    /// </summary>
    public class ParamSetContextString
    {
        /// <summary>
        /// Same order rules as ParamSetContext but with no min or max: editflag, radio widget,
        /// default string, then one or more values.
        /// </summary>
        public enum ParamSetStringStates
        {
            stUnknown,  // _curstate and EnterNextState when first parsed for ParamSet descriptor
            stCreated,  // This is a dummy state that will never be reached as this class instance will be deleted when back to EnterNextState in PARAM:Unknown
            stEnterBracket,     // ALLOW_SET ({ )
            stEditflag,     // { , editflag , 
            stShowRadioWidget,  // { ,  editflag , show radiowidget ,
            stDefaultString,    // { , editflag , show radiowidget , "default string" ,
            stVal,  // { , editflag , show radiowidget , "default string" , val , 
            stExitBracket,  //{ ,  editflag , show radiowidget , "default string" , val, }
            stParamSetStatesNum // boundary
        };
        private ParamSetStringStates _curstate;
        private string _filePath;           // file path name used in message in case EnterData throws error
        private int _lineNum;               // correspond line number passed in from UI of C file for the message
        private string _editflag;           // these are enterData filled in
        private string _showRadioWidget;
        private string _defaultString;
        /// <summary>
        /// Created only by the two-argument constructor; the parameterless one leaves it null, so
        /// adding a stVal before the list exists would throw.
        /// </summary>
        private List<string> _valList;

        //constructor when reaching ALLOW_SET
        public ParamSetContextString()
        {
            _curstate = ParamSetStringStates.stUnknown;
        }
        // Constructor for type Character currently the only type with ParamSet in string format
        public ParamSetContextString( string filePath, int lineNum)
        {
            _curstate = ParamSetStringStates.stEnterBracket;
            _filePath = filePath;
            _lineNum = lineNum;
            _valList = new List<string>();
        }

        // Entry Data and Exit Data functions
        public void EnterData( ParamSetStringStates pstate, string content)
        {
            switch (pstate)
            {
                case ParamSetStringStates.stEditflag:
                    if (EnterNextState(pstate) == true)
                        _editflag = content;
                    else
                        EnterDataErrMsg();
                    break;
                case ParamSetStringStates.stShowRadioWidget:
                    if (EnterNextState(pstate) == true)
                        _showRadioWidget = content;
                    else
                        EnterDataErrMsg();
                    break;
                case ParamSetStringStates.stDefaultString:
                    if (EnterNextState(pstate) == true)
                        _defaultString = content;
                    else
                        EnterDataErrMsg();
                    break;
                case ParamSetStringStates.stVal:
                    if (EnterNextState(pstate) == true)
                        _valList.Add( content);
                    else
                        EnterDataErrMsg();
                    break;
                case ParamSetStringStates.stExitBracket:
                    // Needs at least one stVal before the closing bracket, so an empty value list
                    // is rejected.
                    if (EnterNextState(pstate) == false)
                        EnterDataErrMsg();
                    break;
                default:
                    break;
            }
        }
        #region helpers
        /// <summary>
        /// Always throws after printing file and line.
        /// </summary>
        private void EnterDataErrMsg()
        {
            Console.WriteLine("processing error file: {0} line: {1}", _filePath, _lineNum);
            throw new Exception("Parsing Error");
        }

        /// <summary>
        /// Advances only to the state after the current one; stVal may repeat, and a refused
        /// request leaves _curstate unchanged.
        /// </summary>
        private bool EnterNextState(ParamSetStringStates pstate)
        {
            bool success = true;
            switch (pstate)
            {
                case ParamSetStringStates.stUnknown:
                case ParamSetStringStates.stCreated:
                case ParamSetStringStates.stEnterBracket:
                    success = false;
                    break;
                case ParamSetStringStates.stEditflag:
                    if (_curstate == ParamSetStringStates.stEnterBracket)
                        _curstate = pstate;
                    else
                        success = false;
                    break;
                case ParamSetStringStates.stShowRadioWidget:
                    if (_curstate == ParamSetStringStates.stEditflag)
                        _curstate = pstate;
                    else
                        success = false;
                    break;
                case ParamSetStringStates.stDefaultString:
                    if (_curstate == ParamSetStringStates.stShowRadioWidget)
                        _curstate = pstate;
                    else
                        success = false;
                    break;
                case ParamSetStringStates.stVal:
                    if (_curstate == ParamSetStringStates.stDefaultString || _curstate == ParamSetStringStates.stVal)
                        _curstate = pstate;
                    else
                        success = false;
                    break;
                case ParamSetStringStates.stExitBracket:
                    if (_curstate == ParamSetStringStates.stVal)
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
        public ParamSetStringStates GetState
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

        public string editFlag
        {
            get { return _editflag; }
        }
        public string showRadioWidget
        {
            get { return _showRadioWidget; }
        }
        /// <summary>
        /// Returns the live list, so callers' changes alter this context.
        /// </summary>
        public List<string> valList
        {
            get { return _valList; }
        }

        public string defaultString
        {
            get { return _defaultString; }
        }
        #endregion
    }

}
