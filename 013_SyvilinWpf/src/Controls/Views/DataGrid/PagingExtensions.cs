using System.Collections.Generic;
using System.Linq;

namespace Syvilin.Wpf.Controls.Views.DataGrid
{
    public static class PagingExtensions
    {
        /// <summary>
        /// The items of one page, pages counted from 1: page 3 of size 5 holds items 11 to 15.
        /// </summary>
        public static IEnumerable<T> Page<T>(this IEnumerable<T> source, int page, int size)
        {
            return source.Skip((page - 1) * size).Take(size).ToList();
        }
    }
}
