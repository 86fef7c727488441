using System.Windows;

namespace BelvoTec.Studio;

public partial class App : Application
{
}
