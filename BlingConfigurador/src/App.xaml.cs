using System.Windows;

namespace BlingConfigurador;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : Application
{
}
