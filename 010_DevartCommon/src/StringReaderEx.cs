/*
 * StringReader that keeps its source text, so GetString returns the whole string however much has
 * been read. Dispose clears the text, after which GetString returns null.
 */
using System.IO;

namespace Devart.Common
{
    public class StringReaderEx : StringReader
    {
        private string _string;

        public StringReaderEx(string s)
            : base(s)
        {
            this._string = s;
        }

        public string GetString()
        {
            return _string; 
        }

        protected override void Dispose(bool disposing)
        {
            _string = null;
            
            base.Dispose(disposing);
        }
    }
}
