/*
 * Hands out a ResourceManager subclass whose two GetString overloads both forward the requested
 * name to LocalizationXamManager, so its lookups replace the resource-based ones.
 */
using System.Globalization;
using System.Resources;

namespace WPFLocalization
{
    /// <summary>
    /// Gives the program's localized strings as a ResourceManager; they come from
    /// LocalizationXamManager.
    /// </summary>
    public static class LocalizationManager
    {
        public static ResourceManager ResourceManager { get; } = new XamResourceManager();

        private class XamResourceManager : ResourceManager
        {
            public override string GetString(string name)
            {
                return Lib.Controls.LocalizationXamManager.GetString(name);
            }

            public override string GetString(string name, CultureInfo culture)
            {
                // The culture argument is not passed on, so every culture gets the same string for
                // a name.
                return Lib.Controls.LocalizationXamManager.GetString(name);
            }
        }
    }
}
