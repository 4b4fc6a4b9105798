/*
 * Holds one attribute's hex number, its special case, a reserved type string and override options,
 * all exposed through read-write properties. The two constructors split on the special case: the
 * four-argument one accepts only spc_zlegacywithauto, and the three-argument one rejects it and
 * fills in a default OverrideOptions.
 */
using System;

namespace RegParamCollect
{
    public class Attribute
    {
        private string _attributenumber;
        private Helper.SpecialCases _specialcase;
        private string _reservedtype;
        OverrideOptions _overrideoption;

        /// <summary>
        /// Throws unless the case is spc_zlegacywithauto, so explicit override options are supplied
        /// only with that case.
        /// </summary>
        public Attribute(string attributenumber, Helper.SpecialCases specialcase, string reservedtype, OverrideOptions overrideoption)
        {
            if (specialcase != Helper.SpecialCases.spc_zlegacywithauto)
            {
                throw new Exception("Internal Error in Attribute Constructor");
            }
            _attributenumber = attributenumber;
            _specialcase = specialcase;
            _reservedtype = reservedtype;
            _overrideoption = overrideoption;
        }

        /// <summary>
        /// Rejects spc_zlegacywithauto so that case cannot be built without override options; every
        /// other case gets a freshly constructed OverrideOptions.
        /// </summary>
        public Attribute(string attributenumber, Helper.SpecialCases specialcase, string reservedtype)
        {
            if (specialcase == Helper.SpecialCases.spc_zlegacywithauto)
            {
                throw new Exception("Internal Error in Attribute Constructor - expect override option");
            }
            _attributenumber = attributenumber;
            _specialcase = specialcase;
            _reservedtype = reservedtype;
            _overrideoption = new OverrideOptions();
        }

        public string AttributeNumberHex
        {
            get { return _attributenumber; }
            set { _attributenumber = value; }
        }

        public string ReservedType
        {
            get { return _reservedtype; }
            set { _reservedtype = value; }
        }

        public Helper.SpecialCases SpecialCase
        {
            get { return _specialcase; }
            set { _specialcase = value; }
        }

        public OverrideOptions OverrideOption
        {
            get { return _overrideoption; }
            set { _overrideoption = value; }
        }

    }
}
