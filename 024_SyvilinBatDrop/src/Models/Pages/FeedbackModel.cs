/*
 * Describes the feedback navigation page: its view Uri, localized title and icon. GetChildren
 * yields one Uri, the feedback detail view, which AppBootstrapper takes with ElementAt(0) as the
 * feedback page's sub-content target.
 */
using System.Collections.Generic;
using Syvilin.Wpf.Controls.Models;
using Syvilin.Wpf.Controls.Models.Page;
using Syvilin.Wpf.StockIcons;

namespace Syvilin.Bat.Drop.Models.Pages;

public class FeedbackModel : INavigationPage
{
    #region Implementation of IPage

    public Uri Source { get; set; } = ModelHelper.GetUriFromType(typeof(Views.Feedback.FeedbackView));
    public string Title
    {
        get { return Properties.Resources.Feedback; }
    }

    public PackIconStockIconsKind Icon
    {
        get { return PackIconStockIconsKind.MiscellaneousDrawing; }
    }

    public IEnumerable<Uri> GetChildren()
    {
        return [ModelHelper.GetUriFromType(typeof (Views.Feedback.FeedbackDetailView))];
    }

    #endregion
}
