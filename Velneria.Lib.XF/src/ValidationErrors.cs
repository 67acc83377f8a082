/*
 * A dictionary of error messages by key whose indexer never throws. Reading a missing key gives an
 * empty string, and writing a null or whitespace message removes the key or adds nothing. Because
 * only real messages are stored, IsEmpty means there are no errors.
 */
using System.Collections.Generic;

namespace Velneria.Lib.XF
{
    public class ValidationErrors : Dictionary<string, string>
    {
        public bool IsEmpty => Count == 0;

        /// <summary>
        /// Clear and the indexer hide the base members rather than override them, so code that
        /// holds this object as a plain Dictionary gets the base behaviour, which throws on a
        /// missing key.
        /// </summary>
        public new void Clear() => base.Clear();

        public new string this[string key]
        {
            get
            {
                // Key not in dictionary
                if (!ContainsKey(key))
                {
                    return string.Empty;
                }

                return base[key];
            }

            set
            {
                // Replace existing key value
                if (ContainsKey(key))
                {
                    // Clear value
                    if (string.IsNullOrWhiteSpace(value))
                    {
                        Remove(key);
                    }
                    else
                    {
                        base[key] = value;
                    }

                    return;
                }

                // Add new key and value
                if (!string.IsNullOrWhiteSpace(value))
                {
                    Add(key, value);
                }
            }
        }
    }
}
