using System.Windows;

namespace Valrizo.ValrizoInstaller.Converters
{
    /// <summary>
    /// A converter used to convert from a boolean to a visibility option.
    /// </summary>
    /// <seealso cref="Valrizo.ValrizoInstaller.Converters.BooleanConverter{T}" />
    public sealed class BooleanToVisibilityConverter : BooleanConverter<Visibility>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BooleanToVisibilityConverter"/> class.
        /// </summary>
        public BooleanToVisibilityConverter() : base(Visibility.Visible, Visibility.Collapsed)
        { }
    }
}
