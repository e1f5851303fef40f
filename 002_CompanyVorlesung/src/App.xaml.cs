using System.Windows;

namespace Company_Vorlesung
{
    public partial class App : Application
    {
    }
}
