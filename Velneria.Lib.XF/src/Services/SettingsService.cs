/*
 * Reads and writes typed app settings through Xamarin.Essentials Preferences, limited to bool,
 * int, float, double and string. GetValue chooses the Preferences overload from the generic type,
 * and SetValue chooses it from the runtime type of the value. Storing a null value deletes the key
 * instead of writing it. Any other type makes either method throw ArgumentException.
 */
using System;
using Xamarin.Essentials;

namespace Velneria.Lib.XF.Services
{
    public class SettingsService : ISettingsService
    {
        /// <summary>
        /// Each branch casts through object because a bool or int cannot be cast straight to an
        /// open T; boxing first works because T is exactly that type.
        /// </summary>
        public T GetValue<T>(string key, T defaultValue = default)
        {
            if (typeof(T) == typeof(bool))
            {
                return (T)(object)Preferences.Get(key, Convert.ToBoolean(defaultValue));
            }

            if (typeof(T) == typeof(int))
            {
                return (T)(object)Preferences.Get(key, Convert.ToInt32(defaultValue));
            }

            if (typeof(T) == typeof(float))
            {
                return (T)(object)Preferences.Get(key, Convert.ToSingle(defaultValue));
            }

            if (typeof(T) == typeof(double))
            {
                return (T)(object)Preferences.Get(key, Convert.ToDouble(defaultValue));
            }

            if (typeof(T) == typeof(string))
            {
                return (T)(object)Preferences.Get(key, Convert.ToString(defaultValue));
            }

            throw new ArgumentException("Type " + typeof(T).Name + " is not supported by the settings service");
        }

        public void SetValue(string key, object value)
        {
            // Deleting on null means a later GetValue for this key returns the caller's default.
            if (value == null)
            {
                Preferences.Remove(key);
            }
            else if (value is bool)
            {
                Preferences.Set(key, (bool)value);
            }
            else if (value is int)
            {
                Preferences.Set(key, (int)value);
            }
            else if (value is float)
            {
                Preferences.Set(key, (float)value);
            }
            else if (value is double)
            {
                Preferences.Set(key, (double)value);
            }
            else if (value is string)
            {
                Preferences.Set(key, (string)value);
            }
            else
            {
                // Types must match exactly, so a long or decimal is rejected rather than narrowed.
                throw new ArgumentException("Type " + value.GetType().Name + " is not supported by the settings service");
            }
        }
    }
}
