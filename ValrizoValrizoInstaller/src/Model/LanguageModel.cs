/*
 * Immutable name-and-ID record with a replaceable image, used for both languages and regions.
 */
using System.Windows.Media;
namespace Valrizo.ValrizoInstaller.Model
{
    public class LanguageModel
    {
        public LanguageModel(string displayName, string id, ImageSource imageSource)
        {
            this.DisplayName = displayName;
            this.ID = id;
            this.Image = imageSource;
        }
        public string DisplayName { get; }
        public string ID { get; }
        /// <summary>
        /// Only Image has a setter, and it may be null, as with the Other region.
        /// </summary>
        public ImageSource Image { get; set; }
    }
}
