// Stand-in for the BAT1 scale SDK: the characters the scale's display and keyboard accept in names.
using System.Linq;

namespace Bat1
{
    public static class Constants
    {
        /// <summary>
        /// What scales of firmware 7 accept: capital letters, digits, space, dot and dash.
        /// </summary>
        public static readonly char[] PermittedInputLetersOldScales =
            Enumerable.Range('A', 26).Concat(Enumerable.Range('0', 10)).Select(c => (char)c)
                .Concat(new[] { ' ', '.', '-' }).ToArray();

        /// <summary>
        /// What scales of firmware 8 accept: the older set and a few more signs.
        /// </summary>
        public static readonly char[] PermittedInputLeters =
            PermittedInputLetersOldScales.Concat(new[] { ',', '+', '/', '_', '#', '(', ')' }).ToArray();
    }
}
