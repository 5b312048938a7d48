using MahApps.Metro;


namespace Belsavia
{
    /// <summary>
    /// Interação lógica para App.xaml
    /// </summary>
    public partial class App
    {
      
    }
}
