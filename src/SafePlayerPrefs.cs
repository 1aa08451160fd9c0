/*
 * Detects changes to a set of PlayerPrefs string entries. Each tracked name and value, plus the
 * instance key, is hashed with SHA-512 and stored under "CHECKSUM" followed by the key. Both
 * constructors save at once, so the values present at construction become the baseline that
 * HasBeenEdited recomputes and compares against.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

public class SafePlayerPrefs
{
    private readonly string key;
    private readonly List<string> properties = new List<string>(); 

    /// <summary>
    /// Deserialization also runs this constructor, which overwrites the stored checksum with one
    /// for the current values.
    /// </summary>
    [JsonConstructorAttribute]
    public SafePlayerPrefs(string key, List<string> properties)
    {
        this.key = key;
        foreach (var prop in properties)
        {
            this.properties.Add(prop);
        }
        Save();
    }

    public SafePlayerPrefs(string key, params string[] properties)
    {
        this.key = key;
        foreach (var prop in properties)
        {
            this.properties.Add(prop);
        }
        Save();
    }

    private string GenerateChecksum()
    {
        string src = string.Empty;

        // Each tracked name adds "name:" then its value, so a missing entry hashes the same as an
        // empty string.
        foreach (var prop in properties)
        {
            src += prop + ":"; 
            if (PlayerPrefs.HasKey(prop))
            {
                src += PlayerPrefs.GetString(prop);
            }
        }

        var bytes = Encoding.UTF8.GetBytes(src + key);
        using (var managed = new SHA512Managed())
        {
            var hash = managed.ComputeHash(bytes);
            return Encoding.UTF8.GetString(hash);
        }
    }

    /// <summary>
    /// Generate checksum of tracked properties and write it to player prefs
    /// </summary>
    public void Save()
    {
        var checksum = GenerateChecksum();
        PlayerPrefs.SetString("CHECKSUM" + key, checksum); 
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Check if any of tracked properties have been edited
    /// </summary>
    /// <returns>True if properties have been edited, false otherwise</returns>
    public bool HasBeenEdited()
    {
        // A missing stored checksum counts as edited.
        if (!PlayerPrefs.HasKey("CHECKSUM" + key))
        {
            return true;
        }
        var stored = PlayerPrefs.GetString("CHECKSUM" + key);
        var actual = GenerateChecksum();
        return !stored.Equals(actual);
    }
}
