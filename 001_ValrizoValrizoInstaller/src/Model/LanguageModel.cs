/*
 * Holds a language's display name, identifier and image. The name and ID are fixed at
 * construction, but the image can be replaced later.
 */
using System.Windows.Media;

namespace Valrizo.ValrizoInstaller.Model
{
    public class LanguageModel
    {
        public LanguageModel(string displayName, string id, ImageSource imageSource)
        {
            DisplayName = displayName;
            ID = id;
            Image = imageSource;
        }

        public string DisplayName { get; }

        public string ID { get; }

        public ImageSource Image { get; set; }
    }
}
