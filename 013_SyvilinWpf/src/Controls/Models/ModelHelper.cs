/*
 * Builds a WPF pack URI to a XAML resource from a type's full name, with the assembly name taken
 * out and the namespace path turned into folders.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Syvilin.Wpf.Controls.Models
{
    public static class ModelHelper
    {
        public static Uri GetUriFromType(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }

            // get endpoint assembly name
            string inName = type.Assembly.GetName().Name;

            // remove assembly name from type
            string outType = type.FullName.Replace(inName, string.Empty, StringComparison.OrdinalIgnoreCase);

            // make into path
            outType = outType.Replace('.', '/');

            return new Uri($"pack://application:,,,{outType}.xaml");
        }
    }
}
