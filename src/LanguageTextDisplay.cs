/*
 * Localizes a UI Text at startup. It fills the text from its key, applies the current font and, in
 * English only, can switch to a set alignment.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageTextDisplay : MonoBehaviour {

    public string key;
    public bool useEnglishTextAlignment;
    public TextAnchor englishTextAlignment;

    void Start ()
    {
        Text textField = GetComponent<Text>();

        // An empty key keeps the authored text, but the font is still replaced.
        if (key != string.Empty)
        {
            textField.text = LanguageManager.singleton.GetString(key);
        }
        textField.font = LanguageManager.singleton.currentFont;

        if (LanguageManager.singleton.currentLanguage == Language.English && useEnglishTextAlignment)
        {
            textField.alignment = englishTextAlignment;
        }
	}
}
