namespace Syvilin.Wpf.StockIcons
{
    /// <summary>
    /// Icons of the card view models and of the BAT2 program's menu pages.
    /// </summary>
    public enum PackIconStockIconsKind
    {
        FARCloud,
        FASSeedling,
        MetroCheck,
        MiscellaneousHome,
        MiscellaneousLayers,
        MiscellaneousDrawing,
        MehrFunctionMarkCotton
    }
}
