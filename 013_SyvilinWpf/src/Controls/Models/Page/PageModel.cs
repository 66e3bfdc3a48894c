/*
 * Plain data for building a PageViewModel: main and optional menu pages, a bar menu source and the
 * default detail page. IMenuPage adds an icon and a bar menu to a navigation page.
 */
using System;
using System.Collections.Generic;
using Syvilin.Wpf.Resources.StockIcons;

namespace Syvilin.Wpf.Controls.Models.Page
{
    public class PageModel
    {
        public IEnumerable<IMenuPage> MainMenuItems { get; set; }
        public IEnumerable<IMenuPage> OptionalMenuItems { get; set; }
        public Uri BarMenu { get; set; }
        public INavigationPage DefaultDetail { get; set; }
    }

    public interface IMenuPage : INavigationPage
    {
        StockIcon Icon { get; }
        Uri BarMenu { get; }
    }
}
