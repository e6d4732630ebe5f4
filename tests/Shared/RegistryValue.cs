/*
 * Sets one registry value for a test and, on Dispose, restores the old value, deletes a value that
 * did not exist, or removes the keys the constructor had to create.
 */
using System;
using Microsoft.Win32;

/// <summary>Sets one registry value for a test; Dispose puts back what was there.</summary>
sealed class RegistryValue : IDisposable
{
    readonly RegistryKey root;
    readonly string key, name, made;
    readonly object old;

    public RegistryValue(RegistryKey root, string key, string name, object value)
    {
        this.root = root; this.key = key; this.name = name;
        string[] parts = key.Split('\\');
        // Finds the shortest missing prefix of the path: for A\B\C with only A present, made is
        // A\B.
        for (int i = 1; i <= parts.Length && made == null; i++)
            using (RegistryKey k = root.OpenSubKey(string.Join("\\", parts, 0, i)))
                if (k == null) made = string.Join("\\", parts, 0, i);
        using (RegistryKey k = root.OpenSubKey(key)) old = k == null ? null : k.GetValue(name);
        using (RegistryKey k = root.CreateSubKey(key)) k.SetValue(name, value);
    }

    public void Dispose()
    {
        // Deleting the created tree removes the value as well, so nothing else needs restoring.
        if (made != null) { root.DeleteSubKeyTree(made, false); return; }
        using (RegistryKey k = root.OpenSubKey(key, true))
            if (old != null) k.SetValue(name, old); else k.DeleteValue(name, false);
    }
}
