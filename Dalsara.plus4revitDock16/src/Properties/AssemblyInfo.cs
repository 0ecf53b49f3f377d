using System.Reflection;
using System.Windows;

[assembly: AssemblyTitle("plus4revitDock 2016")]
[assembly: AssemblyProduct("plus4revitDock")]
[assembly: AssemblyCompany("Dalsara")]
[assembly: AssemblyVersion("1.0.0.0")]
// Generic.xaml holds the default styles of PromptableBorder and PromptChrome.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Dock.Tests")]
