/*
 * Holds one downloadable item as five strings: name, URI, MD5 hash, type and action. The
 * constructor stores them and read-only properties return them unchanged, without checks or
 * normalization.
 */
namespace Taskulon.UpdaterBlock
{
    public class DownloadObject
    {
        private string _uri;
        private string _name;
        private string _md5;
        private string _type;
        private string _action;

        /// <summary>
        /// The parameter order differs from the field order, since name comes before uri, so
        /// callers must pass arguments in this order.
        /// </summary>
        public DownloadObject(string name, string uri, string md5, string type, string action)
        {
            _name = name;
            _uri = uri;
            _md5 = md5;
            _type = type;
            _action = action;
        }

        public string NAME
        {
            get {return _name;}
        }

        public string URI
        {
            get { return _uri; }
        }

        public string MD5
        {
            get { return _md5; }
        }

        public string TYPE
        {
            get { return _type; }
        }

        public string ACTION
        {
            get { return _action; }
        }
    }
}
