using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace Valrizo.ValrizoInstaller.Converters
{
    /// <summary>
    /// Base class for implementing a converter from and to a boolean value.
    /// </summary>
    /// <typeparam name="T">The type of the result when converting from boolean.</typeparam>
    /// <remarks>This class supports TwoWay binding.</remarks>
    public class BooleanConverter<T> : IValueConverter
    {
        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="BooleanConverter&lt;T&gt;" /> class.
        /// </summary>
        /// <param name="trueValue">The value to set when the boolean is evaluated to true.</param>
        /// <param name="falseValue">The value to use when the boolean value is evaluated to false.</param>
        public BooleanConverter(T trueValue, T falseValue)
        {
            // Both values can still be changed afterwards through the public setters, so a XAML
            // instance can override them.
            this.True = trueValue;
            this.False = falseValue;
        }
        #endregion // Construction

        #region Properties

        /// <summary>
        /// Gets the value to use when the boolean value evaluates to true.
        /// </summary>
        /// <value>The value set.</value>
        public T True { get; set; }

        /// <summary>
        /// Gets the value to use when the boolean value evaluates to false.
        /// </summary>
        /// <value>The value set.</value>
        public T False { get; set; }

        #endregion // Properties

        #region IValueConverter Members

        /// <summary>
        /// Converts a boolean into another value.
        /// </summary>
        /// <param name="value">The boolean value to convert.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>The newly converted value.</returns>
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything but a boolean true maps to False. That includes null and any non-bool
            // value, so an unset binding shows the false value.
            return (value is bool && ((bool)value)) ? this.True : this.False;
        }

        /// <summary>
        /// Converts a value into a boolean.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>The boolean value of the input</returns>
        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns false for null or any value not of type T, and true only when the value
            // equals True. With the visibility subclass, Hidden therefore converts back to false.
            return value is T && EqualityComparer<T>.Default.Equals((T)value, this.True);
        }

        #endregion // IValueConverter Members
    }
}
