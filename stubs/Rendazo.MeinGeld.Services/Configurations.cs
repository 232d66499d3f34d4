// Stand-in for the MeinGeld host's configuration (Rendazo.MeinGeld.Services.Configurations): typed settings per module and key, in memory.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Rendazo.MeinGeld.Services.Configurations
{
    public static class Config
    {
        public enum Scope
        {
            User,
            UserSetting
        }

        private static readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public static int GetIntProperty(string module, string key, int defaultValue) => Get(module, key, defaultValue);

        public static bool GetBoolProperty(string module, string key, bool defaultValue) => Get(module, key, defaultValue);

        public static double GetDoubleProperty(string module, string key, double defaultValue) => Get(module, key, defaultValue);

        public static string GetStringProperty(string module, string key, string defaultValue) => Get(module, key, defaultValue);

        public static void SetProperty(Scope scope, string module, string key, object value)
        {
            Values[module + "/" + key] = value;
        }

        private static T Get<T>(string module, string key, T defaultValue)
        {
            return Values.TryGetValue(module + "/" + key, out var value)
                ? (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture)
                : defaultValue;
        }
    }
}
