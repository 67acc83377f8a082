// Stand-in for Xamarin.Essentials' Preferences: the served package only throws off a device.
// The values are kept in an XML file in the app's data folder, so they survive a restart.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Only these overloads exist here; the library also has ContainsKey, Clear, long and DateTime
    /// values, and a shared-name argument that picks a separate store.
    /// </summary>
    public static class Preferences
    {
        static readonly object FileLock = new object();

        static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Preferences.xml");

        public static bool Get(string key, bool defaultValue) => Get(key, defaultValue, bool.Parse);

        public static int Get(string key, int defaultValue) => Get(key, defaultValue, x => int.Parse(x, CultureInfo.InvariantCulture));

        public static float Get(string key, float defaultValue) => Get(key, defaultValue, x => float.Parse(x, CultureInfo.InvariantCulture));

        public static double Get(string key, double defaultValue) => Get(key, defaultValue, x => double.Parse(x, CultureInfo.InvariantCulture));

        public static string Get(string key, string defaultValue) => Get(key, defaultValue, x => x);

        public static void Set(string key, bool value) => Write(key, value.ToString());

        public static void Set(string key, int value) => Write(key, value.ToString(CultureInfo.InvariantCulture));

        public static void Set(string key, float value) => Write(key, value.ToString("R", CultureInfo.InvariantCulture));

        public static void Set(string key, double value) => Write(key, value.ToString("R", CultureInfo.InvariantCulture));

        public static void Set(string key, string value) => Write(key, value);

        public static void Remove(string key) => Write(key, null);

        static T Get<T>(string key, T defaultValue, Func<string, T> parse)
        {
            lock (FileLock)
            {
                var value = (string)Load().Root.Elements("Preference").FirstOrDefault(x => (string)x.Attribute("Key") == key)?.Attribute("Value");
                return value == null ? defaultValue : parse(value);
            }
        }

        static void Write(string key, string value)
        {
            lock (FileLock)
            {
                var document = Load();
                document.Root.Elements("Preference").Where(x => (string)x.Attribute("Key") == key).Remove();
                if (value != null)
                {
                    document.Root.Add(new XElement("Preference", new XAttribute("Key", key), new XAttribute("Value", value)));
                }
                document.Save(FilePath);
            }
        }

        static XDocument Load() => File.Exists(FilePath) ? XDocument.Load(FilePath) : new XDocument(new XElement("Preferences"));
    }
}
