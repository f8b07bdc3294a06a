using System.Windows;

// The controls' default styles are in Themes/Generic.xaml of this assembly; there are no
// theme-specific dictionaries.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
