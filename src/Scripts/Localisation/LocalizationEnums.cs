/*
 * Maps the operating system's language to a game language: Russian, Spanish and German map to
 * their own values, and every other system language falls back to English.
 */
using UnityEngine;

namespace Localization
{
    public static class GameLanguages
    {
        public static GameLanguage GetLanguagesUserSystem
        {
            get
            {
                switch (Application.systemLanguage)
                {
                    case SystemLanguage.Russian:
                        return GameLanguage.Russian;
                    case SystemLanguage.Spanish:
                        return GameLanguage.Spanish;
                    case SystemLanguage.German:
                        return GameLanguage.German;
                    default:
                        return GameLanguage.English;
                }
            }
        }
    }
}
