/*
 * Keeps a latest version and a web root path, which change only through the two setters, and reads
 * named connection strings from a per-version Config.xml under the application base directory.
 */
using System.Linq;
using System.Xml.Linq;

namespace Updater.ConfigurationBase
{
    public class Configuration_Versino_1
    {
        public string LatestVersion { get; private set; }

        public string WebRootDirectory { get; private set; }

        public string GetConnectionString(string version, string name)
        {
            // For example, version "1.0.0" loads <base>/1.0.0/Config.xml.
            XDocument doc = XDocument.Load(CurrentWorkDirectory.FullName + "/" + version + "/Config.xml");
            // First throws InvalidOperationException when no add element has this name.
            return doc.Descendants("add").First(e => (string)e.Attribute("name") == name).Attribute("connectionString").Value;
        }

        public void SetLatestVersion(string version)
        {
            LatestVersion = version;
        }

        public void SetWebRootDirectory(string path)
        {
            WebRootDirectory = path;
        }
    }
}
