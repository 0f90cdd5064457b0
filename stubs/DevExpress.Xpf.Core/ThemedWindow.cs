// Stand-in for DevExpress's ThemedWindow (DevExpress can't be had here): a plain WPF window, so
// that CaliburnMicroDevExpress compiles. It draws no theme.
namespace DevExpress.Xpf.Core
{
    public class ThemedWindow : System.Windows.Window
    {
    }
}
