// Stand-in for the product's logging and foundation library (PRIRETIA.ACE.LOG.Foundation),
// which can't be had here: only the members that PCKGHLP calls.
using System.Configuration;

namespace PRIRETIA.ACE.LOG.Foundation.Private
{
    public static class Settings
    {
        /// <summary>
        /// Reads the package's location from the running program's config file, appSettings key
        /// "package.languageCode" (for example "Help.en-US"); Location is null where it is missing.
        /// </summary>
        public static PackageInfo ReadPackage(string package, string languageCode)
        {
            return new PackageInfo(ConfigurationManager.AppSettings[package + "." + languageCode]);
        }
    }

    public sealed class PackageInfo
    {
        private string Location_;

        public string Location
        {
            get { return Location_; }
        }

        public PackageInfo(string location)
        {
            Location_ = location;
        }
    }
}
