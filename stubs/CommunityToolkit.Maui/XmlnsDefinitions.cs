// Stand-in for CommunityToolkit.Maui (not served): maps the toolkit's XAML namespace to the stand-in's types.
using Microsoft.Maui.Controls;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Views")]
