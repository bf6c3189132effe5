using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Valrizo.ValrizoInstaller
{
    public static class Helpers
    {
        /// <summary>
        /// Compares dotted versions part by part as numbers, so "1.10" is newer than "1.9"; a
        /// missing part counts as 0, and a part that is not a number is compared as text. Returns
        /// a negative number when a is older than b, 0 when both are equal, and a positive number
        /// when a is newer. A null or empty version is older than any version.
        /// </summary>
        public static int CompareVersions(string a, string b)
        {
            bool missingA = string.IsNullOrEmpty(a);
            bool missingB = string.IsNullOrEmpty(b);
            if (missingA || missingB)
                return (missingA ? 0 : 1) - (missingB ? 0 : 1);

            string[] partsA = a.Split('.');
            string[] partsB = b.Split('.');
            for (int i = 0; i < Math.Max(partsA.Length, partsB.Length); i++)
            {
                string partA = i < partsA.Length ? partsA[i] : "0";
                string partB = i < partsB.Length ? partsB[i] : "0";
                int result = long.TryParse(partA, out long numberA) && long.TryParse(partB, out long numberB)
                    ? numberA.CompareTo(numberB)
                    : string.CompareOrdinal(partA, partB);
                if (result != 0)
                    return result;
            }

            return 0;
        }

        /// <summary>
        /// An add-in is recommended when an installed Autodesk product has its platform and at
        /// least one of its versions fits an installed product's version.
        /// </summary>
        public static bool IsRecommended(IValrizoApp valrizoApp)
        {
            return valrizoApp.HasEffect && valrizoApp.ValrizoAppVersions.Any(x => x.HasEffect);
        }

        /// <summary>
        /// The picture as a frozen WPF image, e.g. a flag of Properties.Resources.
        /// </summary>
        public static ImageSource ToImageSource(Bitmap bitmap)
        {
            using var stream = new MemoryStream();
            bitmap.Save(stream, ImageFormat.Png);
            stream.Position = 0;
            BitmapFrame frame = BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            frame.Freeze();
            return frame;
        }

        /// <summary>
        /// The icon of an Autodesk product's program as a WPF image.
        /// </summary>
        public static ImageSource ToImageSource(this Icon icon)
        {
            using Bitmap bitmap = icon.ToBitmap();
            return ToImageSource(bitmap);
        }
    }
}
