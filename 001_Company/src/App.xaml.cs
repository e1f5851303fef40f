using System.Windows;

namespace Company
{
    public partial class App : Application
    {
    }
}
