/*
 * Mutable pair of strings, a ctype and a stub function name, each null until set through its
 * property.
 */
namespace RegParamCollect
{
    public class StubFnInfo
    {
        private string _type;
        private string _stubfunction;

        /* constructor */
        public StubFnInfo()
        {
        }

        /* properties */
        public string ctype
        {
            get { return _type; }
            set { _type = value;}
        }

        public string StubFunctionName
        {
            get { return _stubfunction; }
            set { _stubfunction = value; }
        }

    }

}
