using System;
using System.Collections.Generic;
using Syvilin.Wpf.Controls.Models.Page;

namespace Syvilin.Wpf.Controls.Models.Navigation
{
    /// <summary>
    /// One page of a page set with its menus: what a navigation shows and the menu entry to select.
    /// </summary>
    public class NavigationItem
    {
        public IEnumerable<IMenuPage> MainMenuItems { get; set; }
        public IEnumerable<IMenuPage> OptionalMenuItems { get; set; }
        public Uri BarMenu { get; set; }
        public INavigationPage Item { get; set; }
        public int SelectedMenuIndex { get; set; }
    }
}
