namespace Localization
{
    /// <summary>
    /// Languages of the text table (LocalizationDatabaseBase). None = not chosen yet: the system language is taken.
    /// </summary>
    public enum GameLanguage
    {
        /// <summary>
        /// Keep first: as value zero it is the default, so an unset field reads as None.
        /// </summary>
        None,
        English,
        Russian,
        Spanish,
        German
    }
}
