/*
 * Holds a description, a ctype and a parameter type, fixed by the constructor and readable through
 * get-only properties; nothing here checks the values for null.
 */
namespace RegParamCollect
{
    public class SpecialDescr
    {
        private string _descr;
        private string _ctype;
        private string _param_type;

        public SpecialDescr(string descr, string ctype, string cparamtype)
        {
            _descr = descr;
            _ctype = ctype;
            _param_type = cparamtype;
        }


        public string Descr
        {
            get { return _descr; }

        }

        public string CType
        {
            get { return _ctype; }
        }

        public string ParamType
        {
            get { return _param_type; }
        }

    }
}
