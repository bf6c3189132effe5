/*
 * Supplies the fixed list of regions a user can choose from, using LanguageModel as a record of
 * name, ID and flag.
 */
namespace Valrizo.ValrizoInstaller.Model
{
    public class AllRegionsModel
    {
        /// <summary>
        /// Regions are listed alphabetically, except the final Other entry, which has no flag
        /// image. Views that show Image must therefore accept null for that entry.
        /// </summary>
        public AllRegionsModel()
        {
            // IDs are three-letter codes; "neutral" matches the default region of
            // ValrizoAppsProvider.GetValrizoApps.
            AvailableRegions = new LanguageModel[] {
                new LanguageModel("Australia","aus", Helpers.ToImageSource(Properties.Resources.RoundFlagAU)),
                new LanguageModel("Belgium","bel", Helpers.ToImageSource(Properties.Resources.RoundFlagBE)),
                new LanguageModel("Czechia","cze", Helpers.ToImageSource(Properties.Resources.RoundFlagCZ)),
                new LanguageModel("Finland","fin", Helpers.ToImageSource(Properties.Resources.RoundFlagFI)),
                new LanguageModel("France","fra", Helpers.ToImageSource(Properties.Resources.RoundFlagFR)),
                new LanguageModel("Hungary","hun", Helpers.ToImageSource(Properties.Resources.RoundFlagHU)),
                new LanguageModel("Netherlands","nld", Helpers.ToImageSource(Properties.Resources.RoundFlagNL)),
                new LanguageModel("Poland","pol", Helpers.ToImageSource(Properties.Resources.RoundFlagPL)),
                new LanguageModel("Portugal","prt", Helpers.ToImageSource(Properties.Resources.RoundFlagPT)),
                new LanguageModel("Spain","esp", Helpers.ToImageSource(Properties.Resources.RoundFlagES)),
                new LanguageModel("Turkey","tur", Helpers.ToImageSource(Properties.Resources.RoundFlagTR)),
                new LanguageModel("UK","gbr", Helpers.ToImageSource(Properties.Resources.RoundFlagUK)),
                new LanguageModel("US","usa", Helpers.ToImageSource(Properties.Resources.RoundFlagUS)),
                new LanguageModel("Other","neutral", null)
            };
        }
        /// <summary>
        /// Unlike AllLanguagesModel, this model has no property for the selection. The chosen
        /// region ID is the value ValrizoAppsProvider2 passes to storage for the pelrelia-bimdock
        /// product.
        /// </summary>
        public LanguageModel[] AvailableRegions { get; }
    }
}
