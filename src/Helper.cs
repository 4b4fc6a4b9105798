/*
 * Stateless utilities for parsing parameter definitions. They recognise decimal and hex text and
 * convert between hex strings and ints. They also classify parameter type names, split
 * brace-wrapped value sets, and map the size strings "1", "2" and "4" to byte, word and dword with
 * their maximum values. CheckParamsize chains these steps: it maps the size to a type, parses the
 * maximum, and compares it with that type's limit.
 */
using System;
using System.Linq;
using System.Xml.Serialization;

namespace RegParamCollect
{
    /// <summary>
    /// Helper class
    /// </summary>
    public class Helper
    {
        public Helper()
        {
        }


        public string Version { get { return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(); } }


        /// <summary>
        /// Uses int.TryParse with default settings, so a sign and surrounding whitespace are
        /// accepted but hex text such as "0x1F" is not.
        /// </summary>
        public bool IsValNumber(string val)
        {
            int numval = -1;
            return int.TryParse(val, out numval);
        }

        /// <summary>
        /// Only a lowercase 'x' qualifies, and the text must then convert through hextoint without
        /// giving -1: "0x1F" passes, while "0X1F" and "0xZZ" fail.
        /// </summary>
        public bool IsValHex(string val)
        {
            bool b = false;

            if (val.Contains('x'))
            {
                var hv = hextoint(val);
                if (hv != -1) b = true;
            }
            return b;
        }

        /// <summary>
        /// Tries decimal first and falls back to the hex test, so both "42" and "0x2A" pass.
        /// </summary>
        public bool IsValHexOrNumber(string val)
        {
            bool b = true;
            if (!IsValNumber(val))
            {
                if (!IsValHex(val))
                    b = false;
            }
            return b;
        }

        /// <summary>
        /// Returns -1 when parsing fails. A lowercase or uppercase 'x' anywhere marks the text as
        /// hex; leading x and 0 characters are trimmed and the rest is parsed as hex, so "0x1A"
        /// becomes "1A" and yields 26. Text without an 'x' is parsed as decimal.
        /// </summary>
        public int hextoint(string hexval)
        {

            string instr;
            int retVal = -1;
            bool hexflag = false;

            if (hexval.Contains('x'))
            {
                instr = hexval.TrimStart(new Char[] { 'x', '0' });
                hexflag = true;
            }
            else if (hexval.Contains('X'))
            {
                instr = hexval.TrimStart(new Char[] { 'X', '0' });
                hexflag = true;
            }
            else
            {
                instr = hexval;
                hexflag = false;
            }

            // Trimming can consume the whole string, so "0x" and "0x00" give 0 here instead of
            // reaching the parser.
            if (instr.Length == 0)
            {
                retVal = 0;
                return retVal;
            }
            try
            {
                if (hexflag)
                {
                    retVal = Int32.Parse(instr, System.Globalization.NumberStyles.HexNumber);
                    return retVal;
                }
                retVal = Int32.Parse(instr);
                return retVal;
            }
            catch
            {
                retVal = -1;
                return retVal;
            }
        }

        /// <summary>
        /// Formats with uppercase digits and a 0x prefix, so 255 gives "0xFF". Negative values show
        /// their 32-bit two's complement, so -1 gives "0xFFFFFFFF".
        /// </summary>
        public string inttohex(int intvalue)
        {
            string val = "0x" + intvalue.ToString("X");
            return val;
        }





        /// <summary>
        /// Bool, radio and numeric count as integer-valued, while string and character do not. Any
        /// other name is logged to the console and treated as false.
        /// </summary>
        public bool IsIntValueParam(string paramtype)
        {
            switch (paramtype)
            {
                case "PARAM_TYPE_BOOL":
                case "PARAM_TYPE_RADIO":
                case "PARAM_TYPE_NUMERIC":
                    return true;
                case "PARAM_TYPE_STRING":
                case "PARAM_TYPE_CHARACTER":
                    return false;
                default:
                    Console.WriteLine("IsIntValueParam: error unknown paramtype: " + paramtype);
                    return false;
            }
        }

        /// <summary>
        /// Only string counts. Bool and numeric give false, and anything else, character included,
        /// is logged and treated as false.
        /// </summary>
        public bool IsStringValueParam(string paramtype)
        {
            switch (paramtype)
            {
                case "PARAM_TYPE_BOOL":
                case "PARAM_TYPE_NUMERIC":
                    return false;
                case "PARAM_TYPE_STRING":
                    return true;
                default:
                    Console.WriteLine("IsIntValueParam: error unknown paramtype: " + paramtype);
                    return false;
            }
        }


        /// <summary>
        /// Accepts exactly the four type names listed; any other text gives false.
        /// </summary>
        public bool IsValidParamType(string ctype)
        {
            bool rval = false;

            switch (ctype)
            {
                case "PARAM_TYPE_BOOL":
                case "PARAM_TYPE_NUMERIC":
                case "PARAM_TYPE_STRING":
                case "PARAM_TYPE_CHARACTER":
                    rval = true;
                    break;
            }

            return rval;
        }


        /// <summary>
        /// Strips braces only at the very ends, removes all whitespace, then splits on commas, so
        /// "{ 1, 2 ,3 }" gives "1", "2" and "3". An empty set "{}" yields one empty string, not an
        /// empty array.
        /// </summary>
        public string[] ValsetToArray(string valset)
        {
            var s = valset.Trim(new char[] { '{', '}' });

            var sfinalstrip = RemoveWhiteSpace(s);

            var dvaluearray = sfinalstrip.Split(new char[] { ',' });

            return dvaluearray;
        }

        private static string RemoveWhiteSpace(string input)
        {
            return new string(input.ToCharArray()
                .Where(c => !Char.IsWhiteSpace(c))
                .ToArray());
        }


        public enum SpecialCases { spc_unknown, spc_zlegacy, spc_zlegacynoauto, spc_zlegacywithauto, spc_zreserved, spc_vendornew, spc_zfuture};

        public string spcase(SpecialCases spc)
        {
            switch (spc)
            {
                case SpecialCases.spc_unknown:
                    return "spc_unknown";
                case SpecialCases.spc_zlegacy:
                    return "spc_zlegacy";
                case SpecialCases.spc_zlegacynoauto:
                    return "spc_zlegacynoauto";
                case SpecialCases.spc_zlegacywithauto:
                    return "spc_zlegacywithauto";
                case SpecialCases.spc_zreserved:
                    return "spc_zreserved";
                case SpecialCases.spc_vendornew:
                    return "spc_vendornew";
                case SpecialCases.spc_zfuture:
                    return "spc_zfuture";
                default:
                    return "spc_unknown";
            }
        }

        /// <summary>
        /// Removes all double quotes and sums the character codes of what remains, so AB, quoted or
        /// not, gives 65 + 66 = 131. Order does not matter, so BA gives the same code.
        /// </summary>
        public int GetSCode(string str)
        {
            int retval = 0;
            var s = str.Replace("\"", "");
            var slen = s.Length;
            for (var i = 0; i < slen; i++)
            {
                retval += s[i];
            }

            return retval;
        }

        /// <summary>
        /// True only when the line has exactly one more ')' than '(', as in "x(a))". A balanced
        /// line, or one with two extra closing brackets, gives false.
        /// </summary>
        public bool ContainsTermBracket(string line)
        {
            bool b = false;
            var opened = line.Count(f => f == '(');
            var closed = line.Count(f => f == ')');
            if ((closed - opened) == 1) b = true;
            return b;
        }

        public enum ParamSizeType { ps_unknown, ps_byte, ps_word, ps_dword };

        /// <summary>
        /// Any size text other than "1", "2" or "4" gives ps_unknown.
        /// </summary>
        public ParamSizeType ConvertParamSizeToType(string paramsize)
        {
            ParamSizeType pst = ParamSizeType.ps_unknown;
            switch(paramsize)
            {
                case "1":
                    pst = ParamSizeType.ps_byte;
                    break;
                case "2":
                    pst = ParamSizeType.ps_word;
                    break;
                case "4":
                    pst = ParamSizeType.ps_dword;
                    break;

            }
            return pst;
        }

        /// <summary>
        /// ps_unknown throws; the other types give the largest unsigned value of 8, 16 or 32 bits.
        /// </summary>
        public uint GetMaxValFromParamSize(ParamSizeType pstype)
        {
            uint maxval = 0;
            switch(pstype)
            {
                case ParamSizeType.ps_unknown:
                    throw new Exception("GetMaxValFromParamSize : Unknown pstype");
                case ParamSizeType.ps_byte:
                    maxval = 0xff;
                    break;
                case ParamSizeType.ps_word:
                    maxval = 0xffff;
                    break;
                case ParamSizeType.ps_dword:
                    maxval = 0xffffffff;
                    break;
            }
            return maxval;
        }

        /// <summary>
        /// maxvalue must be a plain decimal that fits in a signed int; hex strings and values above
        /// 2147483647 always fail, so a dword check never actually reaches 0xffffffff. Negative
        /// decimals fail too.
        /// </summary>
        public bool CheckParamsize(string paramsize, string maxvalue)
        {
            bool b = false;
            var pst = ConvertParamSizeToType(paramsize);
            if (pst!= ParamSizeType.ps_unknown)
            {
                uint mval;
                if (IsValNumber(maxvalue) && uint.TryParse(maxvalue, out mval))
                {
                    // Example: size "1" allows values up to 255, so "255" passes and "256" fails.
                    if (!(mval > GetMaxValFromParamSize(pst))) b = true;
                }
            }
            return b;
        }

    }
}
