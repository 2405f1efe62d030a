/*
 * Wraps one registry key opened under a hive, which is the current-user hive when none is given,
 * and offers typed reads with defaults, typed writes, deletion, and listing of its values and
 * subkeys. Every constructor ends in Open, which creates any missing keys along the
 * backslash-separated path before opening the target. The value reads and writes check the key
 * field, so they throw ArgumentNullException once Close or Dispose has cleared it. Dispose runs
 * from the finalizer as well.
 */
using System;

using Microsoft.Win32;

namespace EvvaRo.Utilities.EasyRegistry
{
    public class EasyRegistry : IDisposable
    {
        public EasyRegistry(RegistryKey hive, string name)
            : this(hive, name, false)
        {
        }

        /// <summary>
        /// Holds the open key until Dispose sets it back to null.
        /// </summary>
        private RegistryKey key = null;

        public EasyRegistry(RegistryKey hive, string name, bool writable)
        {
            key = Open(hive, name, writable);
        }

        public EasyRegistry(string name)
            : this(Registry.CurrentUser, name)
        {
        }

        public EasyRegistry(string name, bool writable)
            : this(Registry.CurrentUser, name, writable)
        {
        }

        public bool Exists(string name)
        {
            // A missing value reads as null, so an empty string value still counts as existing.
            return GetValue(name) != null;
        }

        public RegistryValueKind GetValueKind(string name)
        {
            return key.GetValueKind(name);
        }

        public string GetValue(string name, string defaultValue)
        {
            object value = GetValue(name);
            // The default replaces only a missing value. An existing value is always converted, so
            // a stored string "12" read through the long overload gives 12, and text that does not
            // parse makes Convert throw.
            if (value == null) value = defaultValue;
            return Convert.ToString(value);
        }

        public long GetValue(string name, long defaultValue)
        {
            object value = GetValue(name);
            if (value == null) value = defaultValue;
            return Convert.ToInt64(value);
        }

        public bool GetValue(string name, bool defaultValue)
        {
            object value = GetValue(name);
            if (value == null) value = defaultValue;
            // Convert.ToBoolean turns the DWord 1 or 0 that the bool SetValue writes back into
            // true or false.
            return Convert.ToBoolean(value);
        }

        protected object GetValue(string name)
        {
            if (key == null || name == null)
                throw new ArgumentNullException();
            return key.GetValue(name);
        }

        public object GetValue(string name, object defaultValue)
        {
            object value = GetValue(name);
            if (value == null) value = defaultValue;
            return value;
        }

        public void SetValue(string name, string value)
        {
            if (key == null || name == null)
                throw new ArgumentNullException();
            key.SetValue(name, value, RegistryValueKind.String);
        }

        public void SetValue(string name, long value)
        {
            if (key == null || name == null)
                throw new ArgumentNullException();
            // A DWord holds 32 bits, so a long outside that range cannot be stored this way and
            // the call throws.
            key.SetValue(name, value, RegistryValueKind.DWord);
        }

        public void SetValue(string name, bool value)
        {
            if (key == null || name == null)
                throw new ArgumentNullException();
            key.SetValue(name, value ? 1 : 0, RegistryValueKind.DWord);
        }

        public void SetValue(string name, object value)
        {
            if (key == null || name == null)
                throw new ArgumentNullException();
            key.SetValue(name, value);
        }

        public void DeleteValue(string name)
        {
            if (key == null || name == null)
                throw new ArgumentNullException();
            // Passing true makes deleting a missing value throw ArgumentException rather than do
            // nothing.
            key.DeleteValue(name, true);
        }

        public int SubKeysLength
        {
            get { return key.SubKeyCount; }
        }

        public string[] SubKeys
        {
            get { return key.GetSubKeyNames(); }
        }

        public int Length
        {
            get {return key.ValueCount;}
        }

        public object[] Names
        {
            get { return key.GetValueNames(); }
        }

        public object[] Values
        {
            get 
            {
                // Each name is read back one by one, so Values lines up index for index with Names
                // while the key is unchanged between the calls.
                string[] names = key.GetValueNames();
                object[] values = new object[names.Length];
                for (int i=0; i<names.Length; ++i)
                    values[i] = GetValue(names[i]);
                return values;
            }
        }

        private RegistryKey Open(RegistryKey hive, string name, bool writable)
        {
            RegistryKey key = hive.OpenSubKey(name, writable);
            // When the key is missing, the path is split at its last backslash. The parent is
            // opened writable, which recursively creates its own missing ancestors, the child is
            // created, and both handles are closed before the target is reopened with the
            // requested access. For "A\B\C" with only "A" present, B is created first, then C.
            if (key == null)
            {
                int i = name.LastIndexOf('\\');
                if (i < 0)
                    throw new ArgumentException("Error in Open");
                string parentname = name.Substring(0, i);
                string subname = name.Substring(i + 1);
                RegistryKey parentkey = Open(hive, parentname, true);
                parentkey.CreateSubKey(subname).Close();
                parentkey.Close();
                key = hive.OpenSubKey(name, writable);
            }
            return key;
        }

        public void Dispose()
        {
            if (key != null)
            {
                key.Close();
                // Clearing the field makes later Close, Dispose or finalizer calls do nothing.
                key = null;
            }
        }

        public void Close()
        {
            Dispose();
        }

        ~EasyRegistry()
        {
            Dispose();
        }
    }
}
