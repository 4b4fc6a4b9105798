/*
 * Enforces fixed upper limits on a ParamCollection and publishes those limits as read-only
 * properties for other code. RulesCheck reads the collection's total and per-type counts, its
 * application count and each application's parameter count, and compares them with private
 * constants. The per-type comparisons go through TotalCountCheck, which picks the limit by
 * PARAM_TYPE_T and prints a console message on failure. RulesCheck keeps a single message and
 * throws a plain Exception with it at the end, so a caller learns of at most one violated limit
 * per call.
 */
using System;

namespace RegParamCollect
{
    public class StaticRules
    {
        /// <summary>
        /// Cap on the total parameter count; the check uses strict greater-than, so exactly 100
        /// passes and 101 fails.
        /// </summary>
        private const int _maxParamAttributes = 100;

        private const int _maxParamTypeNumeric = 100;
        private const int _maxParamTypeBool = 100;
        /// <summary>
        /// A cap of zero means any parameter of this type fails: a count of 1 is already greater
        /// than 0. The character cap below works the same way.
        /// </summary>
        private const int _maxParamTypeRadio = 0;
        private const int _maxParamTypeCharacter = 0;
        private const int _maxParamTypeString = 50;

        /// <summary>
        /// Of the constants from here down, RulesCheck itself uses only _maxApplCount and
        /// _maxParamsPerApp; the rest are only returned by properties for other code to apply.
        /// </summary>
        private const int _maxParamPerFile = 14;
        private const int _maxApplCount = 10;

        private const int _maxStrTypeLenInMacro = 30;
        private const int _maxStrNameLenInMacro = 29;

        private const int _maxStrShortNameLenInMacro = 20;

        private const int _maxStrAppNameLenInMacro = 20;
        private const int _maxStrSetLenInMacro = 10;

        private const int _maxParamsPerApp = 18;

        private const int _maxRegApplicationAppNameLen = 16;

        private const int _maxStrLenForLegacyParam = 20;

        private const int _maxStrLenForVendorParam = 101;

        private const int _maxStrCountVendorParam = 15;
        private const int _maxIntCountVendorParam = 100;
        private const int _maxWordCountVendorParam = 40;
        /// <summary>
        /// Zero, like the radio cap, and no check in this class reads it.
        /// </summary>
        private const int _maxDWordCountVendorParam = 0;

        /// <summary>
        /// Selects which limit TotalCountCheck applies; TOTAL stands for the count across all types
        /// rather than a type of its own.
        /// </summary>
        public enum PARAM_TYPE_T {
                                    PARAM_TYPE_TOTAL=0
                                    , PARAM_TYPE_BOOL=1
                                    , PARAM_TYPE_RADIO=2
                                    , PARAM_TYPE_NUMERIC=3
                                    , PARAM_TYPE_CHARACTER=4
                                    , PARAM_TYPE_STRING=5
        };

        public StaticRules()
        {

        }
        /// <summary>
        /// Throws an Exception carrying one message if a limit is exceeded, and returns normally
        /// otherwise. The count checks form an else-if chain in the order total, bool, radio,
        /// numeric, character, string, applications, so only the first failing one sets the
        /// message.
        /// </summary>
        public void RulesCheck(ParamCollection pcollection)
        {
            // "na" marks that no error was found; the final test compares against it to decide
            // whether to throw.
            string errstr = "na";

            // TotalCountCheck prints its own message too, so a failing count appears once on the
            // console and again in the thrown exception. Example: CountTypeString of 51 against a
            // cap of 50 fails and ends the chain there.
            if (!TotalCountCheck(pcollection.CountTotal, PARAM_TYPE_T.PARAM_TYPE_TOTAL))
                errstr = String.Format("StaticRules: Exceeded Total Parameter count {0} Allowed: {1}", pcollection.CountTotal, _maxParamAttributes);

            else if (!TotalCountCheck(pcollection.CountTypeBool, PARAM_TYPE_T.PARAM_TYPE_BOOL))
                errstr = String.Format("StaticRules: Exceeded TYPE_BOOL Parameter count {0} Allowed: {1}", pcollection.CountTypeBool, _maxParamTypeBool);

            else if (!TotalCountCheck(pcollection.CountTypeRadio, PARAM_TYPE_T.PARAM_TYPE_RADIO))
                errstr = String.Format("StaticRules: Exceeded TYPE_RADIO Parameter count {0} Allowed: {1}", pcollection.CountTypeRadio, _maxParamTypeRadio);

            else if (!TotalCountCheck(pcollection.CountTypeNumeric, PARAM_TYPE_T.PARAM_TYPE_NUMERIC))
                errstr = String.Format("StaticRules: Exceeded TYPE_NUMERIC Parameter count {0} Allowed: {1}", pcollection.CountTypeNumeric, _maxParamTypeNumeric);

            else if (!TotalCountCheck(pcollection.CountTypeCharacter, PARAM_TYPE_T.PARAM_TYPE_CHARACTER))
                errstr = String.Format("StaticRules: Exceeded TYPE_CHARACTER Parameter count {0} Allowed: {1}", pcollection.CountTypeCharacter, _maxParamTypeCharacter);

            else if (!TotalCountCheck(pcollection.CountTypeString, PARAM_TYPE_T.PARAM_TYPE_STRING))
                errstr = String.Format("StaticRules: Exceeded TYPE_STRING Parameter count {0} Allowed: {1}", pcollection.CountTypeString, _maxParamTypeString);

            else if (pcollection.ApplicationCount > _maxApplCount)
                errstr = String.Format("StaticRules: Exceeded Total Application count {0} Allowed: {1}", pcollection.ApplicationCount, _maxApplCount);


            // This loop runs whether or not the chain above already failed, so an application over
            // the per-app cap replaces any earlier message.
            foreach ( string appli in pcollection.AppNameList )
            {
                // Each name in AppNameList gets its count from the collection; more than 18 fails.
                int c_params_perApp = pcollection.CountParamsPerAppName(appli);

                if ( c_params_perApp > _maxParamsPerApp )
                {
                    errstr = String.Format("StaticRules: Exceeded Max params with Application: {0} : {1} Allowed: {2}", appli, c_params_perApp, _maxParamsPerApp);
                    // Stops at the first application over the cap, so later ones go unreported.
                    break;
                }
            }

            if (errstr != "na")
                throw new Exception(errstr);
            return ;
        }

        /* private methods */

        private bool TotalCountCheck(int tcount, PARAM_TYPE_T type)
        {
            // Starts true so a type with no case passes; only an exceeded cap sets it false.
            bool ret = true;
            // Used only for console output; it is not returned, and RulesCheck builds its own text
            // for the exception.
            string errstr = "na";
            // Each case compares with strict greater-than, so a count equal to its cap passes,
            // while for the zero caps of radio and character any positive count fails.
            switch(type)
            {
                case PARAM_TYPE_T.PARAM_TYPE_TOTAL:
                    if ( tcount  > _maxParamAttributes )
                    {
                        errstr = String.Format( "StaticRules: Exceeded Total Param count {0} Allowed: {1}", tcount, _maxParamAttributes );
                        ret = false;
                    }
                    break;
                case PARAM_TYPE_T.PARAM_TYPE_BOOL:
                    if (tcount > _maxParamTypeBool)
                    {
                        errstr = String.Format( "StaticRules: Exceeded PARAM_TYPE_BOOL count {0} Allowed: {1}", tcount, _maxParamTypeBool);
                        ret = false;
                    }
                    break;
                case PARAM_TYPE_T.PARAM_TYPE_CHARACTER:
                    if (tcount > _maxParamTypeCharacter)
                    {
                        errstr = String.Format("StaticRules: Exceeded PARAM_TYPE_CHARACTER count {0} Allowed: {1}", tcount, _maxParamTypeCharacter);
                        ret = false;
                    }
                    break;
                case PARAM_TYPE_T.PARAM_TYPE_NUMERIC:
                    if (tcount > _maxParamTypeNumeric)
                    {
                        errstr = String.Format("StaticRules: Exceeded PARAM_TYPE_NUMERIC count {0} Allowed: {1}", tcount, _maxParamTypeNumeric);
                        ret = false;
                    }
                    break;
                case PARAM_TYPE_T.PARAM_TYPE_RADIO:
                    if (tcount > _maxParamTypeRadio)
                    {
                        errstr = String.Format("StaticRules: Exceeded PARAM_TYPE_RADIO count {0} Allowed: {1}", tcount , _maxParamTypeRadio);
                        ret = false;
                    }
                    break;
                case PARAM_TYPE_T.PARAM_TYPE_STRING:
                    if (tcount > _maxParamTypeString )
                    {
                        errstr = String.Format("StaticRules: Exceeded PARAM_TYPE_STRING count {0} Allowed: {1}", tcount, _maxParamTypeString);
                        ret = false;
                    }
                    break;
                // Reached only by a value outside the six named members; it prints a note but
                // still returns true.
                default:
                    Console.WriteLine("StaticRules: Unsupported type: {0}", type);
                    break;
            }
            if (!ret)
            {
                Console.WriteLine(errstr);
            }
            return ret;
        }


        /* properties */

        public int MaxAttributes
        {
            // Each property below returns one constant unchanged, letting callers apply the same
            // limits outside RulesCheck.
            get { return _maxParamAttributes; }
        }

        public int MaxTypeNumeric
        {
            get { return _maxParamTypeNumeric; }
        }

        public int MaxTypeBool
        {
            get { return _maxParamTypeBool; }
        }

        public int MaxTypeRadio
        {
            get { return _maxParamTypeRadio; }
        }

        public int MaxTypeCharacter
        {
            get { return _maxParamTypeCharacter; }
        }

        public int MaxTypeString
        {
            get { return _maxParamTypeString; }
        }

        public int MaxAppl
        {
            get { return _maxApplCount; }
        }

        public int MaxParamPerFile
        {
            get { return _maxParamPerFile; }
        }

        public int MaxTypeLenInMacro
        {
            get { return _maxStrTypeLenInMacro; }
        }

        public int MaxNameLenInMacro
        {
            get { return _maxStrNameLenInMacro; }
        }

        public int MaxShortNameLenInMacro
        {
            get { return _maxStrShortNameLenInMacro; }
        }

        public int MaxAppNameLenInMacro
        {
            get { return _maxStrAppNameLenInMacro; }
        }

        public int MaxSetLenInMacro
        {
            get { return _maxStrSetLenInMacro; }
        }

        public int MaxLegacyParamStrLen
        {
            get { return _maxStrLenForLegacyParam; }
        }

        public int MaxVendorParamStrLen
        {
            get { return _maxStrLenForVendorParam; }
        }

        public int MaxParamsPerApp
        {
            get { return _maxParamsPerApp; }
        }

        public int MaxVendorParamStrCount
        {
            get { return _maxStrCountVendorParam; }
        }

        public int MaxVendorParamIntCount
        {
            get { return _maxIntCountVendorParam; }
        }

        public int MaxVendorParamWordCount
        {
            get { return _maxWordCountVendorParam; }
        }

        public int MaxVendorParamDWordCount
        {
            get { return _maxDWordCountVendorParam; }
        }

        public int MaxRegApplicationAppNameLen
        {
            get { return _maxRegApplicationAppNameLen; }
        }

    }
}
