using System.Windows;

// Default styles of the controls (IconFont, Card, DataGridPaging, DataGridTouchOptimized) are in
// Themes/Generic.xaml of this assembly.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
