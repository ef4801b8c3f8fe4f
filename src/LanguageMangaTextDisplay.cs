/*
 * Hides its game object at startup whenever the current language is Chinese.
 */
using UnityEngine;

public class LanguageMangaTextDisplay : MonoBehaviour {

    void Start ()
    {
        if (LanguageManager.singleton.currentLanguage == Language.Chinese)
        {
            gameObject.SetActive(false);
        }
    }
}
