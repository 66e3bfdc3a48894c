/*
 * Names of the stock icons. IconResolver turns a member into its ToString name and uses that as a
 * resource dictionary key, so renaming a member changes the key it needs.
 */
namespace Syvilin.Wpf.Resources.StockIcons
{
    public enum StockIcon
    {
        Add,
        GoBack,
        Bird,
        Calendar,
        CheckMark,
        Close,
        CloudUpload,
        DialMeter,
        Edit,
        Feedback,
        Guide,
        Menu,
        Home,
        WindowMinimize,
        Apply,
        FilterData,
        TrashBin,
        ErrorMark,
        FemaleSign,
        MaleSign,
        Previous,
        ApplyAccented,
        Next,
        SadFace,
        Clock,
        Delete,
        MaleFemaleSign,
        None,
        Unknown,
        Information,
        Happy,
        Sad,
        Sensor,
        CircularStar,
        PinkHeart,
        BlueDiamond
    }
}
