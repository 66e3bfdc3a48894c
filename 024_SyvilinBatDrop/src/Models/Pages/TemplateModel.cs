/*
 * Describes the templates navigation page: its view Uri, localized title and icon. Its only child
 * Uri is the template detail view, which AppBootstrapper takes with ElementAt(0) for the templates
 * page's navigation callback.
 */
using System.Collections.Generic;
using Syvilin.Wpf.Controls.Models;
using Syvilin.Wpf.Controls.Models.Page;
using Syvilin.Wpf.StockIcons;

namespace Syvilin.Bat.Drop.Models.Pages;

public class TemplateModel : INavigationPage
{
    #region Implementation of IPage

    public Uri Source { get; set; } = ModelHelper.GetUriFromType(typeof(Views.Template.TemplatesView));
    public string Title
    {
        get { return Properties.Resources.Templates; }
    }


    public PackIconStockIconsKind Icon
    {
        get { return PackIconStockIconsKind.MiscellaneousLayers; }
    }

    public IEnumerable<Uri> GetChildren()
    {
        return [ModelHelper.GetUriFromType(typeof (Views.Template.TemplateDetailView))];
    }

    #endregion
}
