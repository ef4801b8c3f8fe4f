/*
 * A single XML-serialized localization entry, holding a key attribute with English and Chinese
 * child elements that GetValue picks between by language.
 */
using UnityEngine;
using System.Xml.Serialization;

public class Translation
{
    [XmlAttribute("Key")]
    public string key;
    [XmlElement("English")]
    public string englishTranslation;
    [XmlElement("Chinese")]
    public string chineseTranslation;

    public Translation()
    {
        key = "New Key";
        englishTranslation = "English Translation";
        chineseTranslation = "中文翻译";
    }

    public string GetValue(Language language)
    {
        switch (language)
        {
            case Language.English:
                return englishTranslation;
            case Language.Chinese:
                return chineseTranslation;
            // A Language value without a case here returns an empty string, not a fallback
            // language.
            default:
                return string.Empty;
        }
    }
}
