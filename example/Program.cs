/*
 * Writes a string, a long and a bool into a writable key and reads each back with a default of the
 * same type. It then prints every name beside its value, lists the parent key's sub-keys through a
 * second read-only instance, and finally deletes one value and reports the remaining count.
 */
using System;
using EvvaRo.Utilities.EasyRegistry;

class Program
{
    static void Main()
    {
        using (var reg = new EasyRegistry(@"Software\EvvaRo\EasyRegistryExample", true))
        {
            reg.SetValue("Name", "example");
            reg.SetValue("Count", 42L);
            reg.SetValue("Enabled", true);
            Console.WriteLine("Name = " + reg.GetValue("Name", ""));
            Console.WriteLine("Count = " + reg.GetValue("Count", 0L));
            Console.WriteLine("Enabled = " + reg.GetValue("Enabled", false));
            // Names and Values come back as two arrays paired only by index, so this loop relies
            // on both listing values in the same order.
            object[] names = reg.Names, values = reg.Values;
            for (int i = 0; i < names.Length; ++i)
                Console.WriteLine("  " + names[i] + ": " + values[i]);
            using (var parent = new EasyRegistry(@"Software\EvvaRo"))
                Console.WriteLine("Sub-keys of Software\\EvvaRo: " + string.Join(", ", parent.SubKeys));
            reg.DeleteValue("Count");
            Console.WriteLine("After DeleteValue(\"Count\"): Exists = " + reg.Exists("Count") + ", " + reg.Length + " values");
        }
    }
}
