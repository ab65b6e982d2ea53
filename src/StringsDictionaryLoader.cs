/*
 * Resolves text keys to strings from named XML dictionaries. The first call for a dictionary loads
 * its file into a key-to-text map and caches it, and later calls read only the cache.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

// The program's texts, from StreamingAssets/Strings/{dictionary}.xml, each file read once.
public class StringsDictionaryLoader
{
    public static readonly StringsDictionaryLoader Instance = new StringsDictionaryLoader();

    private readonly Dictionary<string, Dictionary<string, string>> dictionaries = new Dictionary<string, Dictionary<string, string>>();

    public string GetString(string dictionary, string key)
    {
        if (!dictionaries.TryGetValue(dictionary, out Dictionary<string, string> strings))
        {
            strings = new Dictionary<string, string>();
            XmlDocument document = new XmlDocument();
            document.Load(Path.Combine(Application.streamingAssetsPath, "Strings", dictionary + ".xml"));
            // Only direct string children of the root count, and a key that appears twice keeps
            // the text of its last element.
            foreach (XmlElement element in document.DocumentElement.SelectNodes("string"))
            {
                strings[element.GetAttribute("key")] = element.InnerText;
            }
            // The map is cached only after the whole file has loaded, so if Load throws, nothing
            // is stored and the next call tries the file again.
            dictionaries[dictionary] = strings;
        }
        // A key with no text stands for itself.
        return strings.TryGetValue(key, out string text) ? text : key;
    }
}
