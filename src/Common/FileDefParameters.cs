/*
 * Holds a directory, a template file name and a template file extension as mutable properties. The
 * only public constructor sets all three at once, and the private parameterless one stops callers
 * from creating an empty instance.
 */
namespace RALRIZA.Common
{
    public class FileDefParameters
    {
        string _directory;
        string _templateFileName;
        string _templateFileExt;

        public string directory
        {
            get { return _directory; }
            set { _directory = value; }
        }
        public string templateFileName
        {
            get { return _templateFileName; }
            set { _templateFileName = value; }
        }
        public string templateFileExt
        {
            get { return _templateFileExt; }
            set
            {
                _templateFileExt = value;
            }
        }

        private FileDefParameters() { }
        public FileDefParameters(string dir, string templName, string templExt)
        {
            _directory = dir;
            _templateFileName = templName;
            _templateFileExt = templExt;
        }
    }//FileDefParameters

}//namespace RALRIZA.Common
