/*
 * Hands out stable, zero-based bucket numbers for parameter attributes, with a separate counter
 * and lookup table for strings and for 1-, 2- and 4-byte numeric values. One shared instance,
 * created on the first call to Instance(), holds all the tables and counters, so numbering
 * continues across every caller for the life of the process. GetBucketIndex returns the stored
 * number for an attribute already seen in that bucket; otherwise it records the next counter value
 * and advances the counter.
 */
using System;
using System.Collections.Generic;

namespace RegParamCollect
{
    public class BucketIndex
    {
        /// <summary>
        /// The single shared instance; because the constructor is protected, code outside the class
        /// hierarchy reaches it through Instance().
        /// </summary>
        static BucketIndex _instance;


        /// <summary>
        /// Each lead index is the number the next new attribute in its bucket receives, and it
        /// always equals the count of entries already in the matching dictionary.
        /// </summary>
        private int _stringBuckLeadIndex;
        private int _byteBuckLeadIndex;
        private int _wordBuckLeadIndex;
        private int _dwordBuckLeadIndex;
        private Dictionary<string, int> _dicStringBuckIndex = null;
        private Dictionary<string, int> _dicByteBuckIndex = null;
        private Dictionary<string, int> _dicWordBuckIndex = null;
        private Dictionary<string, int> _dicDWordBuckIndex = null;
        Helper _helper = null;

        protected BucketIndex()
        {
            _dicByteBuckIndex = new Dictionary<string, int>();
            _dicWordBuckIndex = new Dictionary<string, int>();
            _dicDWordBuckIndex = new Dictionary<string, int>();
            _dicStringBuckIndex = new Dictionary<string, int>();
            _helper = new Helper();
            _stringBuckLeadIndex = 0;
            _byteBuckLeadIndex = 0;
            _wordBuckLeadIndex = 0;
            _dwordBuckLeadIndex = 0;
        }

        public static BucketIndex Instance()
        {
            if(_instance == null)
            {
                _instance = new BucketIndex();
            }
            return _instance;
        }

        /// <summary>
        /// Each precondition is enforced with an exception: the attribute must be decimal or hex
        /// text, the special case must be spc_vendornew, and the type must be string, numeric or
        /// bool. Keys are the raw attribute text, so "16" and "0x10" count as different attributes.
        /// </summary>
        public void GetBucketIndex(ParamContext pc, out int bucketIndex)
        {
            if (!_helper.IsValHexOrNumber(pc.cparamattribute))
            {
                var s = String.Format("GetBucketIndex Error bad attr: {0}", pc.cparamattribute);
                throw new Exception(s);
            }
            if (pc.specialcase != Helper.SpecialCases.spc_vendornew)
            {
                var s = String.Format("GetBucketIndex bucketIndex not supported for attr: {0} {1}", pc.cparamattribute,
                    pc.specialcase.ToString());
                throw new Exception(s);
            }
            switch (pc.cparamtype)
            {
                case "PARAM_TYPE_STRING":
                    if (_dicStringBuckIndex.ContainsKey(pc.cparamattribute))
                    {
                        bucketIndex = _dicStringBuckIndex[pc.cparamattribute];
                        return;
                    }
                    // Example: a first string attribute "0x10" gets 0 and a second one, "0x11",
                    // gets 1; asking for "0x10" again returns 0 without moving the counter.
                    _dicStringBuckIndex.Add(pc.cparamattribute, _stringBuckLeadIndex);
                    bucketIndex = _stringBuckLeadIndex;
                    _stringBuckLeadIndex++;
                    return;
                case "PARAM_TYPE_NUMERIC":
                case "PARAM_TYPE_BOOL":
                    // Numeric and bool share buckets chosen by size: "1" maps to byte, "2" to word
                    // and "4" to dword. The same attribute seen at two sizes gets an independent
                    // number in each bucket.
                    var pctype = _helper.ConvertParamSizeToType(pc.cparamsize);
                    if (pctype == Helper.ParamSizeType.ps_byte)
                    {
                        if (!_dicByteBuckIndex.ContainsKey(pc.cparamattribute))
                        {
                            _dicByteBuckIndex.Add(pc.cparamattribute, _byteBuckLeadIndex);
                            bucketIndex = _byteBuckLeadIndex;
                            _byteBuckLeadIndex++;
                            return;
                        }
                        bucketIndex = _dicByteBuckIndex[pc.cparamattribute];
                        return;
                    }
                    if (pctype == Helper.ParamSizeType.ps_word)
                    {
                        if (_dicWordBuckIndex.ContainsKey(pc.cparamattribute))
                        {
                            bucketIndex = _dicWordBuckIndex[pc.cparamattribute];
                            return;
                        }
                        _dicWordBuckIndex.Add(pc.cparamattribute, _wordBuckLeadIndex);
                        bucketIndex = _wordBuckLeadIndex;
                        _wordBuckLeadIndex++;
                        return;
                    }
                    if (pctype == Helper.ParamSizeType.ps_dword)
                    {
                        if (_dicDWordBuckIndex.ContainsKey(pc.cparamattribute))
                        {
                            bucketIndex = _dicDWordBuckIndex[pc.cparamattribute];
                            return;
                        }
                        _dicDWordBuckIndex.Add(pc.cparamattribute, _dwordBuckLeadIndex);
                        bucketIndex = _dwordBuckLeadIndex;
                        _dwordBuckLeadIndex++;
                        return;
                    }
                    {
                        // Reached when the size is anything other than "1", "2" or "4".
                        var s = String.Format("GetBucketIndex Internal Error attr: {0} pctype:{1}", pc.cparamattribute, pctype.ToString());
                        throw new Exception(s);
                    }

                default:
                    var ds = String.Format("GetBucketIndex not supported paramtype: {0}", pc.cparamtype);
                    throw new Exception(ds);
            }
        }
    }
}
