/*
 * Describes the general settings navigation page: its view Uri, localized title and icon.
 * GetChildren returns an empty array, so the settings page has no sub-page, and AppBootstrapper
 * builds no sub-content callback for it.
 */
using System;
using System.Collections.Generic;
using Syvilin.Wpf.Controls.Models;
using Syvilin.Wpf.Controls.Models.Page;
using Syvilin.Wpf.StockIcons;

namespace Syvilin.Bat.Drop.Models.Pages;

public class SettingsModel : INavigationPage
{
    #region Implementation of IPage

    public Uri Source { get; set; } = ModelHelper.GetUriFromType(typeof(Views.Settings.GeneralSettingsView));
    public string Title
    {
        get { return Properties.Resources.Settings; }
    }

    public PackIconStockIconsKind Icon
    {
        get { return PackIconStockIconsKind.MehrFunctionMarkCotton; }
    }

    public IEnumerable<Uri> GetChildren()
    {
        return Array.Empty<Uri>();
    }

    #endregion
}
