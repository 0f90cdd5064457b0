/*
 * When the window would extend below the primary screen, it caps its height, centres it
 * horizontally and moves it to the top, skipping that render pass.
 */
using DevExpress.Xpf.Core;
using System.Windows;
using System.Windows.Media;

namespace Caliburn.Micro.DevExpress
{
    public class VelbebexWindow : ThemedWindow
    {
		protected override void OnRender(DrawingContext drawingContext)
		{
            // For example, a window 600 tall at Top 500 on a 1080-high screen reaches 1100, so it
            // is repositioned.
            if (Top + RenderSize.Height > SystemParameters.PrimaryScreenHeight)
            {
                MaxHeight = SystemParameters.PrimaryScreenHeight - 35;
                Left = (SystemParameters.PrimaryScreenWidth - ActualWidth) / 2;
                Top = 0;
                return;
            }
            base.OnRender(drawingContext);
        }

    }
}
