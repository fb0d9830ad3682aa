namespace LoopCalc.Views {
    using System.Windows;
    using System.Windows.Controls;
    using LoopCalc;
    
    
    /// <summary>
    /// ViewHelp
    /// </summary>
    public partial class ViewHelp : System.Windows.Controls.UserControl {
        
        private MainWindow parentWindow;
        
        /// <summary>
        /// ViewHelp
        /// </summary>
        public ViewHelp() {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler((s, e) => {
                //Retieve the parent window
                parentWindow = Window.GetWindow(this) as MainWindow;
                
                //If no MainWindow is a parent, then there is a fatal error
                if (parentWindow == null)
                {
                    // Both resource keys must exist in the application resources.
                    MessageBox.Show(App.Current.Resources["msg_RefError"].ToString(), App.Current.Resources["cap_FatalError"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                    //Close the window without loading
                    Window.GetWindow(this).Close();
                    return;
                }

                // Runs in Loaded rather than the constructor because the visual tree and the
                // owning window exist only after load. Each TextBox found gets a copy handler that
                // cancels drag-drop copies only, so keyboard copy still works.
                foreach (TextBox textBox in MainWindow.FindVisualChildren<TextBox>(this))
                {
                    //Prevent dragging of text
                    DataObject.AddCopyingHandler(textBox, (tb, @as) => { if (@as.IsDragDrop) @as.CancelCommand(); });
                }
            });
        }
        
        private void ImgCloseHelp_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            // Relies on Loaded having set parentWindow; a click before load, or after the
            // no-MainWindow path, would meet a null field.
            parentWindow.GoToHome();
        }
    }
}
