/*
 * Supplies the fixed list of interface languages a user can choose from. Each entry has an English
 * display name, a two-letter language code and a round flag image, and the model holds a settable
 * slot for the chosen language.
 */
namespace Valrizo.ValrizoInstaller.Model
{
    public class AllLanguagesModel
    {
        public AllLanguagesModel()
        {
            // Entries are in alphabetical order of display name, and English uses the UK flag.
            // Each flag resource is converted to an ImageSource once, when the model is built.
            AvailableLanguages = new LanguageModel[] { 
                new LanguageModel("Czech","cs",Helpers.ToImageSource(Properties.Resources.RoundFlagCZ)),
                new LanguageModel("Dutch","nl",Helpers.ToImageSource(Properties.Resources.RoundFlagNL)),
                new LanguageModel("English","en",Helpers.ToImageSource(Properties.Resources.RoundFlagUK)),
                new LanguageModel("Finnish","fi",Helpers.ToImageSource(Properties.Resources.RoundFlagFI)),
                new LanguageModel("French","fr",Helpers.ToImageSource(Properties.Resources.RoundFlagFR)),
                new LanguageModel("Hungarian","hu",Helpers.ToImageSource(Properties.Resources.RoundFlagHU)),
                new LanguageModel("Polish","pl",Helpers.ToImageSource(Properties.Resources.RoundFlagPL)),
                new LanguageModel("Portuguese","pt",Helpers.ToImageSource(Properties.Resources.RoundFlagPT)),
                new LanguageModel("Spanish","es",Helpers.ToImageSource(Properties.Resources.RoundFlagES)),
                new LanguageModel("Turkish","tr",Helpers.ToImageSource(Properties.Resources.RoundFlagTR)),
            };
        }
        public LanguageModel[] AvailableLanguages { get;  }
        /// <summary>
        /// Starts as null, and nothing here sets a default, so readers must handle the case where
        /// no language has been chosen.
        /// </summary>
        public LanguageModel SelectedLanguage { get; set; }
    }
}
