using System.Windows.Media;

namespace LoopCalc.Views
{
    /// <summary> Colours the view XAML takes through x:Static. </summary>
    public static class StylesColorsFonts
    {
        /// <summary> Foreground of a main result in error: the same red as MainWindow.colorFrgError. </summary>
        public static readonly SolidColorBrush COLOR_FRG_MAIN_ERROR = Brushes.Red;
    }
}
