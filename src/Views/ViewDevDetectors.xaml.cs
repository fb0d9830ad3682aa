/*
 * Code-behind for a view of numeric detector-count text boxes, one box per detector type on the
 * selected loop. Focus events read the box's Tag to learn which input and array slot it edits.
 * They also remember its text so a rejected edit can be rolled back. Key events check each edit,
 * limit it against the loop's device total and write it into the shared device counters on
 * MainWindow. They then recolour the boxes and labels and rerun the loop and battery calculations.
 * Each handler depends on the parent MainWindow found when the view loads.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LoopCalc.Models;

namespace LoopCalc.Views
{
    /// <summary>
    /// Interaction logic for ViewDevDetectors.xaml
    /// </summary>
    public partial class ViewDevDetectors : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Set once in Loaded; every handler goes through it, so events that fire before Loaded
        /// would find it null.
        /// </summary>
        private MainWindow parentWindow = null;
        private string param = null;
        /// <summary>
        /// Input index and array index taken from the focused box's Tag in GotFocus, then reused by
        /// LostFocus and KeyUp for the same box.
        /// </summary>
        private string sInpIndx = null;
        private string sArrayIndx = null;
        private int arrIndx = 0;
        /// <summary>
        /// Set by PreviewKeyDown and cleared by KeyUp, so a KeyUp that had no PreviewKeyDown in
        /// this view is treated as invalid and undone.
        /// </summary>
        private bool previewPassed = false;
        public ViewDevDetectors()
        {
            InitializeComponent();
            this.Loaded += (s, e) =>
            {
                // Runs in Loaded rather than in the constructor because the window and visual tree
                // exist only once the view is loaded.
                parentWindow = Window.GetWindow(this) as MainWindow;
                if (parentWindow == null)
                {
                    System.Windows.MessageBox.Show(System.Windows.Application.Current.Resources["msg_RefError"].ToString(), System.Windows.Application.Current.Resources["cap_FatalError"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                    Window.GetWindow(this).Close();
                    return;
                }
                // Cancels only drag-and-drop copies out of each box, while clipboard copy still
                // works.
                foreach (TextBox textBox in MainWindow.FindVisualChildren<TextBox>(this))
                {
                    DataObject.AddCopyingHandler(textBox, (tb, @as) =>
                    {
                        if (@as.IsDragDrop)
                        {
                            @as.CancelCommand();
                        }
                    });
                }
            };
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // The Tag holds a command parameter that ParseCommandParam splits into the input index
            // and the array slot; int.Parse throws if the slot part is not numeric.
            param = ((sender as TextBox).Tag).ToString();
            MainWindow.ParseCommandParam(param, ref sInpIndx, ref sArrayIndx);
            arrIndx = int.Parse(sArrayIndx);
            // Boxes that already show an active value keep their active colour, and only the
            // others get the focus highlight.
            if (((sender as TextBox).Background) != MainWindow.colorBkgActTxtb)
            {
                MainWindow.ObjViewModelLoopCalc.backgroundColorDet[MainWindow.AllDevices.LoopChoosen][arrIndx] = MainWindow.colorBkgOnFocus;
                parentWindow.BackgroundColorDet = MainWindow.ObjViewModelLoopCalc.backgroundColorDet;
            }
            // Holds the text as it was on entry, so KeyUp can put it back if an edit fails
            // checking.
            parentWindow.TabsTextPrev[0] = (sender as System.Windows.Controls.TextBox).Text;
        }


        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // arrIndx still holds the slot set when this box got focus, so the matching colour
            // entry is reset to the passive colour.
            if (((sender as TextBox).Background) != MainWindow.colorBkgActTxtb)
            {
                MainWindow.ObjViewModelLoopCalc.backgroundColorDet[MainWindow.AllDevices.LoopChoosen][arrIndx] = MainWindow.colorBkgPassTxtb;
                parentWindow.BackgroundColorDet = MainWindow.ObjViewModelLoopCalc.backgroundColorDet;
            }
        }

        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // A box showing only zero is cleared on the first real keystroke so the digit replaces
            // the zero instead of being appended. Tab, Shift and the left and right arrows are
            // excluded, as KeyUp skips them, so moving focus or the caret keeps the zero.
            if ((sender as TextBox).Text == MainWindow.ZERO_INT_FORMAT && e.Key != Key.Tab && e.Key != Key.LeftShift && e.Key != Key.RightShift && e.Key != Key.Left && e.Key != Key.Right)
            {
                (sender as TextBox).Clear();
            }
            previewPassed = true;
        }
        private void TextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // These keys only move focus or the caret, so no recalculation is done for them.
            if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Tab || e.Key == Key.LeftShift || e.Key == Key.RightShift)
            {
                return;
            }
            // Each pass re-enables one message box flag and resets the stored battery result,
            // leaving both to be set again by the calculations below.
            for (int i = 0; i < parentWindow.ShowMessageBoxes.Length; i++)
            {
                parentWindow.ShowMessageBoxes[i] = true;
                ModelHardware.CalcResultBatt = -1;
            }

            if ((sender as TextBox).Text.Length == 0)
            {
                (sender as TextBox).Text = MainWindow.ZERO_INT_FORMAT;
            }
            string sVal = (sender as TextBox).Text;
            // Besides the empty case above, a single space is turned back into zero and processed
            // as a zero count.
            if (sVal.Length == 0 || sVal == " ")
            {
                (sender as TextBox).Text = MainWindow.ZERO_INT_FORMAT;
                sVal = MainWindow.ZERO_INT_FORMAT;
                previewPassed = false;
            }
            else if (!MainWindow.ValidateValues(MainWindow.AllDevices.LoopChoosen, sInpIndx, sArrayIndx, sVal) || MainWindow.TooManySeparators(sVal, 0) || previewPassed == false)
            {
                (sender as TextBox).Text = parentWindow.TabsTextPrev[0];
                (sender as TextBox).CaretIndex = (sender as TextBox).Text.Length;
                (sender as TextBox).ScrollToEnd();
                previewPassed = false;
                MainWindow.ObjViewModelLoopCalc.displayDetectorCounter[MainWindow.AllDevices.LoopChoosen][arrIndx] = (sender as TextBox).Text;
                parentWindow.DisplayDetectorCounter = MainWindow.ObjViewModelLoopCalc.displayDetectorCounter;
                return;
            }
            else
            {
                previewPassed = false;
            }

            int iInpIndx = int.Parse(sInpIndx);
            // Swaps the other decimal separator for the OS one so double.Parse accepts either form
            // of input.
            double value = double.Parse(sVal.Replace(MainWindow.OTHER_DECIMAL_SEPARATOR_STR, MainWindow.OS_DECIMAL_SEPARATOR_STR));
            // Takes this box's old count out of the detector total, leaving only the other
            // detectors for the cap check; the result is clamped at zero.
            MainWindow.AllDevices.CountDetectors[MainWindow.AllDevices.LoopChoosen] -= MainWindow.AllDevices.CounterDetectors[MainWindow.AllDevices.LoopChoosen, arrIndx];
            if (MainWindow.AllDevices.CountDetectors[MainWindow.AllDevices.LoopChoosen] < 0)
            {
                MainWindow.AllDevices.CountDetectors[MainWindow.AllDevices.LoopChoosen] = 0;
            }
            if ((sender as TextBox).Text.Length > 0)
            {
                // Cap check: the typed value plus the other detectors and all modules, accessories
                // and sounders on this loop must not exceed 250. FRIFRL is exempt because it is
                // also left out of the detector count below. Example: with 240 other
                // devices, typing 15 gives 255, so the box is rewritten to 250 - 240 = 10.
                if (((int)value + MainWindow.AllDevices.CountDetectors[MainWindow.AllDevices.LoopChoosen] + MainWindow.AllDevices.CountModules[MainWindow.AllDevices.LoopChoosen] + MainWindow.AllDevices.CountAccessories[MainWindow.AllDevices.LoopChoosen] + MainWindow.AllDevices.CountSounders[MainWindow.AllDevices.LoopChoosen]) > ModelHardware.DevNumb && arrIndx != (int)DEV_DET.FRIFRL)
                {
                    (sender as TextBox).Text = (ModelHardware.DevNumb - (MainWindow.AllDevices.CountAllDevices[MainWindow.AllDevices.LoopChoosen] - MainWindow.AllDevices.CounterDetectors[MainWindow.AllDevices.LoopChoosen, arrIndx])).ToString();
                    value = double.Parse((sender as TextBox).Text.Replace(MainWindow.OTHER_DECIMAL_SEPARATOR_STR, MainWindow.OS_DECIMAL_SEPARATOR_STR));
                }
                else
                {
                    (sender as TextBox).Text = value.ToString();
                }
            }
            // The counters, colours and calculations below are updated only for input index 0.
            if (iInpIndx == 0)
            {
                MainWindow.AllDevices.CounterDetectors[MainWindow.AllDevices.LoopChoosen, arrIndx] = (int)value;
                MainWindow.ObjViewModelLoopCalc.displayDetectorCounter[MainWindow.AllDevices.LoopChoosen][arrIndx] = value.ToString();
                parentWindow.DisplayDetectorCounter = MainWindow.ObjViewModelLoopCalc.displayDetectorCounter;
                // The detector total is rebuilt from all slots, with FRIFRL left out, instead of
                // adding the new value to the reduced total.
                MainWindow.AllDevices.CountDetectors[MainWindow.AllDevices.LoopChoosen] = MainWindow.SumarizeDevices(MainWindow.AllDevices.CounterDetectors, MainWindow.AllDevices.LoopChoosen) - MainWindow.AllDevices.CounterDetectors[MainWindow.AllDevices.LoopChoosen, (int)DEV_DET.FRIFRL];
                MainWindow.AllDevices.CountAllDevices[MainWindow.AllDevices.LoopChoosen] = MainWindow.AllDevices.CountDetectors[MainWindow.AllDevices.LoopChoosen] + MainWindow.AllDevices.CountModules[MainWindow.AllDevices.LoopChoosen] + MainWindow.AllDevices.CountAccessories[MainWindow.AllDevices.LoopChoosen] + MainWindow.AllDevices.CountSounders[MainWindow.AllDevices.LoopChoosen];
                // The label already turns to the error colour when the total reaches the limit,
                // not only when it goes past it.
                if (MainWindow.AllDevices.CountAllDevices[MainWindow.AllDevices.LoopChoosen] >= ModelHardware.DevNumb)
                {
                    parentWindow.colorFrgAllDevicesLbl[MainWindow.AllDevices.LoopChoosen] = MainWindow.colorFrgError;
                }
                else
                {
                    parentWindow.colorFrgAllDevicesLbl[MainWindow.AllDevices.LoopChoosen] = parentWindow.colorFrgActBtn;
                }
                parentWindow.ForegroundAllDevicesLbl = parentWindow.colorFrgAllDevicesLbl;
                MainWindow.ObjViewModelLoopCalc.displayAllDevicesCount[MainWindow.AllDevices.LoopChoosen] = MainWindow.AllDevices.CountAllDevices[MainWindow.AllDevices.LoopChoosen].ToString();
                parentWindow.DisplayAllDevicesCount = MainWindow.ObjViewModelLoopCalc.displayAllDevicesCount;
                // A zero count gets passive text with the focus background, because the box still
                // has focus; any other count gets the active colours, which GotFocus and LostFocus
                // then keep.
                if ((sender as TextBox).Text == MainWindow.ZERO_INT_FORMAT)
                {
                    MainWindow.ObjViewModelLoopCalc.foregroundColorDet[MainWindow.AllDevices.LoopChoosen][arrIndx] = MainWindow.colorFrgPassTxtb;
                    MainWindow.ObjViewModelLoopCalc.backgroundColorDet[MainWindow.AllDevices.LoopChoosen][arrIndx] = MainWindow.colorBkgOnFocus;
                }
                else
                {
                    MainWindow.ObjViewModelLoopCalc.foregroundColorDet[MainWindow.AllDevices.LoopChoosen][arrIndx] = MainWindow.colorFrgActTxtb;
                    MainWindow.ObjViewModelLoopCalc.backgroundColorDet[MainWindow.AllDevices.LoopChoosen][arrIndx] = MainWindow.colorBkgActTxtb;
                }
                parentWindow.ForegroundColorDet = MainWindow.ObjViewModelLoopCalc.foregroundColorDet;
                parentWindow.BackgroundColorDet = MainWindow.ObjViewModelLoopCalc.backgroundColorDet;
                // The loop calculation runs first and its results are displayed, then the battery
                // calculation runs and the results are displayed again.
                parentWindow.ObjModelLoopCalc.Calculate(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut, iInpIndx, parentWindow.DisplayCsRcCalcStarter[MainWindow.AllDevices.LoopChoosenOut]);
                parentWindow.DisplayCalcResults(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut);
                parentWindow.ObjModelBattCalc.Calculate();
                parentWindow.DisplayCalcResults(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut);
                // Makes the accepted text the new value to fall back on for later edits in this
                // box.
                parentWindow.TabsTextPrev[0] = (sender as TextBox).Text;
            }
        }
    }
}
