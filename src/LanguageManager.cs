/*
 * Loads the translation table once on a singleton that survives scene changes and fixes the
 * display language and font from the device's system language. Other scripts then call GetString
 * and read currentFont and currentLanguage.
 */
using UnityEngine;

public class LanguageManager : MonoBehaviour
{
    // Singleton instance.
    public static LanguageManager singleton = null;
    public Font englishFont;
    public Font chineseFont;

    private LanguageData _languageData;
    private Font _currentFont;

    public Font currentFont { get { return _currentFont; } }
    public Language currentLanguage { get { return _languageData.currentLanguage; } }

    void Awake()
    {
        // Check if instance already exists.
        if (singleton == null)
        {
            // If not, set instance to this.
            singleton = this;
            // Make Language Manager a DontDestroyOnLoad object.
            DontDestroyOnLoad(gameObject);
            Init();
        }
        // Destroy other LanguageManager objects.
        else if (singleton != this)
        {
            Destroy(gameObject);
        }
    }

    private void Init()
    {
        _languageData = LanguageData.LoadInGame();

        // Only Chinese and ChineseSimplified select Chinese, and every other system language falls
        // back to English. The choice always overrides the CurrentLanguage read from the XML.
        if (Application.systemLanguage == SystemLanguage.Chinese ||
            Application.systemLanguage == SystemLanguage.ChineseSimplified)
        {
            _languageData.currentLanguage = Language.Chinese;
            _currentFont = chineseFont;
        }
        else
        {
            _languageData.currentLanguage = Language.English;
            _currentFont = englishFont;
        }
    }

    public string GetString(string key)
    {
        return _languageData.GetString(key);
    }
}
