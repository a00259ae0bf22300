/*
 * Describes a selectable language by name and code, with a local-language flag that starts false;
 * ToString returns Name.
 */
namespace AN.InstrumentManager.Common.Translations
{
    public class Language
    {
        public bool IsLocalLanguage { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public Language()
        {
            IsLocalLanguage = false;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
