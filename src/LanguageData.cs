/*
 * Holds the game's localized strings as a list of key-to-translation entries plus a chosen
 * language, serialized as XML under a LanguageManager root. Save and Load read and write the file
 * under Application.dataPath, and Load returns an empty set when the file is missing. LoadInGame
 * reads the same file as a TextAsset through Resources. All lookups scan the list linearly by
 * exact key.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

[XmlRoot("LanguageManager")]
public class LanguageData
{
    [XmlElement("CurrentLanguage")]
    public Language currentLanguage;
    [XmlArray("Translations")]
    [XmlArrayItem("Translation")]
    public List<Translation> translations;

    /// <summary>
    /// Resources.Load takes paths relative to a Resources folder without the extension, so this
    /// file is the one LoadInGame reads as "Xml/Others/Language".
    /// </summary>
    private static string _filePath = Path.Combine(Application.dataPath, "Resources/Xml/Others/Language.xml");

    public LanguageData()
    {
        currentLanguage = Language.English;
        translations = new List<Translation>();
    }

    public bool ContainKey(string key)
    {
        return FindEntry(key) >= 0;
    }

    public void AddEntry(Translation translation)
    {
        InsertEntry(translation, true);
    }

    public void UpdateEntry(Translation translation)
    {
        InsertEntry(translation, false);
    }

    public void Remove(Translation translation)
    {
        translations.Remove(translation);
    }

    public void Remove(string key)
    {
        int index = FindEntry(key);
        if (index >= 0)
        {
            Remove(index);
        }
    }

    public void Remove(int index)
    {
        translations.RemoveAt(index);
    }

    public string GetString(string key)
    {
        return GetString(key, currentLanguage);
    }

    public string GetString(string key, Language language)
    {
        int index = FindEntry(key);
        if (index >= 0)
        {
            return translations[index].GetValue(language);
        }
        // An unknown key yields an empty string, not null and not the key itself.
        return string.Empty;
    }

    private void InsertEntry(Translation translation, bool addEntry)
    {
        // AddEntry adds only when the key is absent, so a duplicate key is ignored. UpdateEntry
        // only replaces an existing key, so an unknown key changes nothing.
        int index = FindEntry(translation.key);
        if (index >= 0)
        {
            if (addEntry)
            {
                return;
            }
            else
            {
                translations[index] = translation;
            }
        }
        if (addEntry)
        {
            translations.Add(translation);
        }
    }

    private int FindEntry(string key)
    {
        // The first entry whose key matches exactly is returned, so any later duplicate is never
        // reached.
        for (int i = 0; i < translations.Count; i++)
        {
            if (translations[i].key.Equals(key))
            {
                return i;
            }
        }
        return -1;
    }

    public void Save()
    {
        XmlSerializer serializer = new XmlSerializer(typeof(LanguageData));
        using (StreamWriter writer = new StreamWriter(_filePath))
        {
            serializer.Serialize(writer, this);
        }
    }

    public static LanguageData Load()
    {
        if (File.Exists(_filePath))
        {
            XmlSerializer serializer = new XmlSerializer(typeof(LanguageData));
            using (StreamReader reader = new StreamReader(_filePath))
            {
                return serializer.Deserialize(reader) as LanguageData;
            }
        }
        // A missing file gives a new empty set with English selected, not an error.
        return new LanguageData();
    }

    public static LanguageData LoadInGame()
    {
        TextAsset dataAsset = Resources.Load<TextAsset>("Xml/Others/Language");

        XmlSerializer serializer = new XmlSerializer(typeof(LanguageData));
        StringReader reader = new StringReader(dataAsset.text);
        LanguageData deserializedLanguageData = serializer.Deserialize(reader) as LanguageData;
        reader.Close();

        return deserializedLanguageData;
    }
}

public enum Language
{
    English,
    Chinese
}
