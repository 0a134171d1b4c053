/*
 * Reports a configuration problem along with the name of the file it came from. SAPXmlRenderer
 * throws it when a builder entry is missing from Repository.xml or a KMAT setting is missing from
 * a GUI file.
 */
using System;

namespace Telvovel.XBF.Data
{
    public class ConfigurationFileException : ApplicationException
    {
        string _fileName;


        public ConfigurationFileException(string fileName, string message)
            : base(message)
        {
            _fileName = fileName;
        }

        public ConfigurationFileException(string fileName, string message, Exception innerException)
            : base(message, innerException)
        {
            _fileName = fileName;
        }

        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }
    }
}
