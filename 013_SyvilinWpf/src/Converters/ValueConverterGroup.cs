/*
 * Chains a list of value converters into one. Convert passes the value through each converter in
 * list order, and each converter takes the previous output and its own slice of the
 * comma-separated parameter.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Data;

namespace Syvilin.Wpf.Converters
{
    public class ValueConverterGroup : List<IValueConverter>, IValueConverter
    {
        #region Implementation of IValueConverter

        /// <summary>
        /// Set by each Convert call and read by GetParameter during the chain that call runs.
        /// </summary>
        private string[] parameters;

        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter is split on commas not preceded by a backslash: "a,b\,c" gives "a" and
            // "b\,c", the second unescaped to "b,c". A null parameter gives every converter a null
            // parameter.
            if (parameter != null)
            { parameters = Regex.Split(parameter.ToString(), "(?<!\\\\),"); }
            else
            { parameters = null; }
            // An empty group returns the value unchanged.
            return this.Aggregate(value, (current, converter) => converter.Convert(current, targetType, GetParameter(converter), culture));
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }

        private string GetParameter(IValueConverter converter)
        {
            if (parameters == null)
                return null;
            // The converter's position in the list picks its slice. With converters A, B and C and
            // the parameter "x,y", C gets null because index 2 lies past the end. A converter
            // added twice gets the slice for its first position both times.
            int index = IndexOf(converter);
            string result;
            try
            {
                result = parameters[index];
            }
            catch (System.IndexOutOfRangeException)
            {
                result = null;
            }
            if (result != null)
                result = Regex.Unescape(result);
            return result;
        }
        #endregion
    }
}
