/*
 * Tests ProxyReader.GetProxy against a ProxyParams.xml file in a temporary folder. A complete file
 * fills every proxy property, with the port kept as the string "3128". A truncated file leaves the
 * properties at their defaults.
 */
using System.IO;
using Xunit;

namespace Updater.Tests
{
    public class ProxyReaderTests
    {
        [Fact]
        public void GetProxyReadsProxyParams()
        {
            string file = Path.Combine(FtpServer.TempFolder(), "ProxyParams.xml");
            File.WriteAllText(file, "<ProxyParams><Enabled>true</Enabled><Server>proxy.local</Server>" +
                "<Port>3128</Port><Auth>true</Auth><Username>user</Username><Password>secret</Password></ProxyParams>");
            var reader = new ProxyReader();

            reader.GetProxy(file);

            Assert.True(reader.ProxyEnabled);
            Assert.Equal("proxy.local", reader.ProxyServer);
            Assert.Equal("3128", reader.ProxyPort);
            Assert.True(reader.ProxyAuth);
            Assert.Equal("user", reader.ProxyUsername);
            Assert.Equal("secret", reader.ProxyPassword);
        }

        [Fact]
        public void GetProxyOnAMalformedFileSetsNothing()
        {
            string file = Path.Combine(FtpServer.TempFolder(), "ProxyParams.xml");
            // The closing tag is missing, so the file is malformed. The test expects that even the
            // Enabled value before the break is not applied.
            File.WriteAllText(file, "<ProxyParams><Enabled>true</Enabled>");
            var reader = new ProxyReader();

            reader.GetProxy(file);

            Assert.False(reader.ProxyEnabled);
            Assert.Null(reader.ProxyServer);
        }
    }
}
