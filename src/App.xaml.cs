/*
 * The WPF application; App.xaml opens MainWindow at start.
 */
using System.Windows;

namespace Gv_led_fw_update
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
    }
}
