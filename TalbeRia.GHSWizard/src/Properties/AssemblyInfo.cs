using System.Windows;

// The default styles of the module's controls (CasEditor, CollectionViewItemSwitcher) are in
// Themes/Generic.xaml.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
