/*
 * Holds one language code paired with a string value as a plain mutable pair, with no checks on
 * either field.
 */
namespace AeroApp.Localization
{
    class LanguageSetting
    {
        private string languageCode; //language code
        private string languageValue;

        public string LanguageCode
        {
            get { return languageCode; }
            set { languageCode = value; }
        }

        public string Value
        {
            get { return languageValue; }
            set { languageValue = value; }
        }

    }
}
