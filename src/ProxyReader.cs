/*
 * Reads proxy settings from an XML file whose root is ProxyParams into public fields.
 * Tools.GetFileFromFTP uses those fields to build the proxy address and credentials.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Updater
{
    public class ProxyReader
    {
        public bool ProxyEnabled;
        public string ProxyServer;
        public string ProxyPort;
        public string ProxyUsername;
        public string ProxyPassword;
        public bool ProxyAuth;

        /// <summary>
        /// Any failure is logged and not rethrown, so a missing or bad file leaves the fields
        /// unchanged (false or null on a new reader).
        /// </summary>
        public void GetProxy(string FileName)
        {
            try
            {
                ProxyXml p;
                XmlSerializer ser = new XmlSerializer(typeof(ProxyXml));
                using (FileStream fs = new FileStream(FileName, FileMode.Open))
                {
                    p = (ProxyXml)ser.Deserialize(fs);
                }

                // Convert.ToBoolean accepts "true" or "false" in any case and gives false for
                // null; other text throws, and fields assigned before that point keep their new
                // values.
                ProxyEnabled = Convert.ToBoolean(p.Enabled);
                ProxyServer = p.Server;
                ProxyPort = p.Port;
                ProxyUsername = p.Username;
                ProxyPassword = p.Password;
                ProxyAuth = Convert.ToBoolean(p.Auth);
            }
            catch (Exception ex)
            {
                string ExMessage = "Error: " + ex.Message + "\nStack:" + ex.StackTrace;
                Logger.Log.Error(ExMessage);
            }
        }

        /// <summary>
        /// XmlSerializer maps each element to a string property; the text is converted only in
        /// GetProxy.
        /// </summary>
        [XmlRoot("ProxyParams")]
        public class ProxyXml
        {
            [XmlElement("Enabled")]
            public string Enabled { get; set; }
            [XmlElement("Server")]
            public string Server { get; set; }
            [XmlElement("Port")]
            public string Port { get; set; }
            [XmlElement("Username")]
            public string Username { get; set; }
            [XmlElement("Password")]
            public string Password { get; set; }
            [XmlElement("Auth")]
            public string Auth { get; set; }
        }

    }
}
