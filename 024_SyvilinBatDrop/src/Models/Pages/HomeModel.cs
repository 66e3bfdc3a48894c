/*
 * Describes the home navigation page: its view Uri, localized title and icon. Its only child Uri
 * is the scale detail view, which AppBootstrapper takes with ElementAt(0) for the home page's
 * navigation callback.
 */
using System.Collections.Generic;
using Syvilin.Wpf.Controls.Models;
using Syvilin.Wpf.Controls.Models.Page;
using Syvilin.Wpf.StockIcons;

namespace Syvilin.Bat.Drop.Models.Pages;

public class HomeModel : INavigationPage
{
    #region Implementation of IPage

    public Uri Source { get; set; } = ModelHelper.GetUriFromType(typeof(Views.Home.HomeView));
    public string Title
    {
        get { return Properties.Resources.Home; }
    }

    public PackIconStockIconsKind Icon
    {
        get { return PackIconStockIconsKind.MiscellaneousHome; }
    }

    public IEnumerable<Uri> GetChildren()
    {
        return [ModelHelper.GetUriFromType(typeof (Views.Home.ScaleDetailView))];
    }

    #endregion
}
