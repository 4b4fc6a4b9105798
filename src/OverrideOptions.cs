/*
 * Holds two optional override values, each a string paired with an enable flag, all set once by
 * the chosen constructor and then only readable. A disabled value holds the placeholder "na".
 */
namespace RegParamCollect
{
    public class OverrideOptions
    {
        string _ovgblIdString;
        bool _ovgblIdEnable;
        string _ovconfExtraArg;
        bool _ovconfExtraArgEnable;

        /// <summary>
        /// Enables both overrides.
        /// </summary>
        public OverrideOptions(string modgblidstr, string confextraarg)
        {
            _ovgblIdString = modgblidstr;
            _ovgblIdEnable = true;
            _ovconfExtraArg = confextraarg;
            _ovconfExtraArgEnable = true;
        }

        /// <summary>
        /// Enables only the first override; the extra argument stays disabled.
        /// </summary>
        public OverrideOptions(string modgblidstr)
        {
            _ovgblIdString = modgblidstr;
            _ovgblIdEnable = true;
            _ovconfExtraArg = "na";
            _ovconfExtraArgEnable = false;
        }

        /// <summary>
        /// Disables both overrides.
        /// </summary>
        public OverrideOptions()
        {
            _ovgblIdString = "na";
            _ovgblIdEnable = false;
            _ovconfExtraArg = "na";
            _ovconfExtraArgEnable = false;
        }
        public string ModgblId
        {
            get { return _ovgblIdString; }
        }

        /// <summary>
        /// When false, ModgblId holds "na" rather than a real value.
        /// </summary>
        public bool ModgblIdEnable
        {
            get { return _ovgblIdEnable; }
        }

        public string ModConfExtraArg
        {
            get { return _ovconfExtraArg; }
        }

        public bool ModConfExtraArgEnable
        {
            get { return _ovconfExtraArgEnable; }
        }
    }
}
