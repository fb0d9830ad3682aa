using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LoopCalc.Models;
using LoopCalc.ViewModels;

namespace LoopCalc.Views
{
    public partial class ViewDevDetectorsFull : UserControl
    {
        MainWindow parentWindow;

        // Input string parameter variables
        string param, sInpIndx, sArrayIndx, sLoopNr;
        string sValue;
        int loopNr, loopNrOut, inpIndx, arrIndx;
        double value;
        string chFromDown;

        public ViewDevDetectorsFull()
        {
            InitializeComponent();

            Loaded += (s, e) =>
            {
                parentWindow = Window.GetWindow(this) as MainWindow;
                if (parentWindow == null)
                {
                    MessageBox.Show(Application.Current.Resources["msg_RefError"].ToString(), Application.Current.Resources["cap_FatalError"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                    // Without the main window no handler can run, so the window is closed.
                    Window.GetWindow(this).Close();
                    return;
                }

                foreach (TextBox tb in MainWindow.FindVisualChildren<TextBox>(this))
                {
                    // Drag-and-drop copying out of the boxes is cancelled; clipboard copy still
                    // works.
                    DataObject.AddCopyingHandler(tb, (_, @as) => { if (@as.IsDragDrop) { @as.CancelCommand(); } });
                }
            };
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            param = ((TextBox)sender).Tag.ToString();
            MainWindow.ParseCommandParamFull(in param, ref sInpIndx, ref sArrayIndx, ref sLoopNr);
            // The chosen loop is stored globally, in all four loop indices, so other panels, the
            // loop display and the model follow this field.
            loopNr = loopNrOut = MainWindow.AllDevices.LoopChoosen = MainWindow.AllDevices.LoopChoosenOut = int.Parse(sLoopNr);
            inpIndx = int.Parse(sInpIndx);
            arrIndx = int.Parse(sArrayIndx);

            // Text background color is set to focus color if it wasn't set to active color before
            if (((TextBox)sender).Background != MainWindow.colorBkgActTxtb)
            {
                MainWindow.ObjViewModelLoopCalc.backgroundColorDet[loopNr][arrIndx] = MainWindow.colorBkgOnFocus;
                parentWindow.BackgroundColorDet = MainWindow.ObjViewModelLoopCalc.backgroundColorDet;
            }

            // The text on entry is kept so a rejected keystroke can restore it.
            parentWindow.TabsTextPrev[0] = ((TextBox)sender).Text;
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Reset back color
            if (((TextBox)sender).Background != MainWindow.colorBkgActTxtb)
            {
                MainWindow.ObjViewModelLoopCalc.backgroundColorDet[loopNr][arrIndx] = MainWindow.colorBkgPassTxtb;
                parentWindow.BackgroundColorDet = MainWindow.ObjViewModelLoopCalc.backgroundColorDet;
            }

            // Refresh loop number choice!
            MainWindow.ObjViewModelBattery.displayLoopChoosen = MainWindow.AllDevices.LoopChoosen.ToString();
            parentWindow.DisplayLoopChoosen = MainWindow.ObjViewModelBattery.displayLoopChoosen;
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            sValue = "";

            // Caret, Tab and Shift keys change no value and KeyUp skips them, so nothing is taken
            // out of the loop total for them and a box showing zero keeps its zero.
            if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Tab || e.Key == Key.LeftShift || e.Key == Key.RightShift) return;

            // Reset a current value
            if (((TextBox)sender).Text == MainWindow.ZERO_INT_FORMAT) ((TextBox)sender).Clear();

            // Clipboard handles up CTRL+C and CTRL+X
            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl) return;

            for (int ix = 0; ix < parentWindow.ShowMessageBoxes.Length; ix++)
            {
                parentWindow.ShowMessageBoxes[ix] = true;
                ModelHardware.CalcResultBatt = -1;
            }

            // Get character from e.Key
            chFromDown = MainWindow.GetCharFromKey(e.Key);

            // Insert keyed value at CaretIndex, or replace the selection with it
            if (((TextBox)sender).SelectionLength == 0)
            {
                // KeyDown runs before the key reaches the text, so the value the box would hold is
                // built by hand: the typed character is inserted at the caret, or replaces the
                // selected part of the text when a selection exists.
                sValue = ((TextBox)sender).Text.Insert(((TextBox)sender).CaretIndex, chFromDown);
            }
            else
            {
                sValue = ((TextBox)sender).Text.Remove(((TextBox)sender).SelectionStart, ((TextBox)sender).SelectionLength).Insert(((TextBox)sender).SelectionStart, chFromDown);
            }

            // Set value to ZERO at least and perform further validation
            if (sValue.Length == 0 || sValue == " ")
            {
                sValue = MainWindow.ZERO_INT_FORMAT;
            }
            else if (!MainWindow.ValidateValues(loopNr, sInpIndx, sArrayIndx, sValue) || MainWindow.TooManySeparators(sValue, 0))
            {
                ((TextBox)sender).Text = parentWindow.TabsTextPrev[0];
                // KeyUp writes sValue into the box, so it gets the restored text, not the rejected one.
                sValue = ((TextBox)sender).Text;
                MainWindow.ObjViewModelLoopCalc.displayDetectorCounter[loopNr][arrIndx] = ((TextBox)sender).Text;
                parentWindow.DisplayDetectorCounter = MainWindow.ObjViewModelLoopCalc.displayDetectorCounter;
                ((TextBox)sender).CaretIndex = ((TextBox)sender).Text.Length;
                ((TextBox)sender).ScrollToEnd();
                return;
            }

            // Both decimal separators are accepted; the other one is swapped for the system one so
            // double.Parse reads the value under the current culture.
            value = double.Parse(sValue.Replace(MainWindow.OTHER_DECIMAL_SEPARATOR_STR, MainWindow.OS_DECIMAL_SEPARATOR_STR));

            // CountDetectors is reduced by this field's stored count before the cap test and is
            // rebuilt in full from CounterDetectors on KeyUp, so the subtraction here is only for
            // the test. It is clamped at zero so a stale total never goes negative.
            MainWindow.AllDevices.CountDetectors[loopNr] -= MainWindow.AllDevices.CounterDetectors[loopNr, arrIndx];
            if (MainWindow.AllDevices.CountDetectors[loopNr] < 0)
            {
                MainWindow.AllDevices.CountDetectors[loopNr] = 0;
            }

            if (sValue.Length > 0)
            {
                // The 250 cap is checked against the loop total with this field's old count
                // already taken out of CountDetectors, so the new entry replaces it rather than
                // adding to it. Index 9 is exempt from the cap, matching its exclusion from the
                // detector sum on KeyUp.
                if ((int)value + MainWindow.AllDevices.CountDetectors[loopNr] + MainWindow.AllDevices.CountModules[loopNr] + MainWindow.AllDevices.CountAccessories[loopNr] + MainWindow.AllDevices.CountSounders[loopNr] > ModelHardware.DevNumb && arrIndx != (int)DEV_DET.FRIFRL)
                {
                    // Over the cap, sValue becomes the room left for this field: 250 minus all
                    // devices except this field's current count. With 240 devices of which this
                    // field holds 10, up to 20 fit. KeyUp then writes that figure into the box.
                    sValue = (ModelHardware.DevNumb - (MainWindow.AllDevices.CountAllDevices[loopNr] - MainWindow.AllDevices.CounterDetectors[loopNr, arrIndx])).ToString();
                    value = double.Parse(sValue.Replace(MainWindow.OTHER_DECIMAL_SEPARATOR_STR, MainWindow.OS_DECIMAL_SEPARATOR_STR));
                    return;
                }
                
                sValue = value.ToString();
            }
        }

        private void TextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Navigation and modifier keys
            if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Tab || e.Key == Key.LeftShift || e.Key == Key.RightShift) return;

            if (((TextBox)sender).Text.Length == 0)
            {
                ((TextBox)sender).Text = MainWindow.ZERO_INT_FORMAT;
                sValue = ((TextBox)sender).Text;
            }
            // With no value from KeyDown (Ctrl, Delete, Back, a paste) the box text is taken only
            // when it is a number; other text falls through to the restore below.
            else if ((sValue == null || sValue == "" || sValue == " ") && ModelHardware.IsValidDouble(((TextBox)sender).Text)) {
                sValue = ((TextBox)sender).Text;
            }
            else if (ModelHardware.IsValidDouble(sValue))
            {
                // Prevent value replace during deletion
                if (e.Key != Key.Delete && e.Key != Key.Back)
                    ((TextBox)sender).Text = sValue;
                sValue = ((TextBox)sender).Text;
            }
            else
            {
                ((TextBox)sender).Text = parentWindow.TabsTextPrev[0];
                sValue = ((TextBox)sender).Text;
            }

            value = double.Parse(sValue.Replace(MainWindow.OTHER_DECIMAL_SEPARATOR_STR, MainWindow.OS_DECIMAL_SEPARATOR_STR));

            if (inpIndx == 0)
            {
                MainWindow.AllDevices.CounterDetectors[loopNr, arrIndx] = (int)value;
                MainWindow.ObjViewModelLoopCalc.displayDetectorCounter[loopNr][arrIndx] = value.ToString();
                parentWindow.DisplayDetectorCounter = MainWindow.ObjViewModelLoopCalc.displayDetectorCounter;

                // Index 9 is left out of the detector total, so it does not count toward the loop
                // device count.
                MainWindow.AllDevices.CountDetectors[loopNr] = MainWindow.SumarizeDevices(MainWindow.AllDevices.CounterDetectors, loopNr) - MainWindow.AllDevices.CounterDetectors[loopNr, (int)DEV_DET.FRIFRL];
                MainWindow.AllDevices.CountAllDevices[loopNr] = MainWindow.AllDevices.CountDetectors[loopNr] + MainWindow.AllDevices.CountModules[loopNr] + MainWindow.AllDevices.CountAccessories[loopNr] + MainWindow.AllDevices.CountSounders[loopNr];
                // The count label turns to the error colour at 250 or more, the loop's device
                // limit.
                if (MainWindow.AllDevices.CountAllDevices[loopNr] >= ModelHardware.DevNumb) { parentWindow.colorFrgAllDevicesLbl[loopNr] = MainWindow.colorFrgError; }
                else { parentWindow.colorFrgAllDevicesLbl[loopNr] = parentWindow.colorFrgActBtn; }
                parentWindow.ForegroundAllDevicesLbl = parentWindow.colorFrgAllDevicesLbl;             
                MainWindow.ObjViewModelLoopCalc.displayAllDevicesCount[loopNr] = MainWindow.AllDevices.CountAllDevices[loopNr].ToString();
                parentWindow.DisplayAllDevicesCount = MainWindow.ObjViewModelLoopCalc.displayAllDevicesCount;
                
                if (((TextBox)sender).Text == MainWindow.ZERO_INT_FORMAT)
                {
                    MainWindow.ObjViewModelLoopCalc.foregroundColorDet[loopNr][arrIndx] = MainWindow.colorFrgPassTxtb;
                    MainWindow.ObjViewModelLoopCalc.backgroundColorDet[loopNr][arrIndx] = MainWindow.colorBkgOnFocus;
                }
                else
                {
                    MainWindow.ObjViewModelLoopCalc.foregroundColorDet[loopNr][arrIndx] = MainWindow.colorFrgActTxtb;
                    MainWindow.ObjViewModelLoopCalc.backgroundColorDet[loopNr][arrIndx] = MainWindow.colorBkgActTxtb;
                }
                
                parentWindow.ForegroundColorDet = MainWindow.ObjViewModelLoopCalc.foregroundColorDet;
                parentWindow.BackgroundColorDet = MainWindow.ObjViewModelLoopCalc.backgroundColorDet;
                
                // The loop calculation runs first; the battery calculation and the results shown
                // after it depend on the updated loop values.
                parentWindow.ObjModelLoopCalc.Calculate(loopNr, loopNrOut, inpIndx, parentWindow.DisplayInputNr);
                parentWindow.DisplayCalcResults(loopNr, loopNrOut);
                
                parentWindow.ObjModelBattCalc.Calculate();
                parentWindow.DisplayCalcResults(loopNr, loopNrOut);
                
                // The cable check depends on which input mode is shown: 0 and 1 check line length
                // from cross section or from the second input, 2 checks the cross section from
                // loop length.
                if (MainWindow.ObjViewModelLoopCalc._displayInputNr == "0")
                { MainWindow.ObjViewLineFull.CheckResult_LL(parentWindow, 0, MainWindow.AllDevices.CrossSecInput[loopNr], int.Parse(parentWindow.DisplayClassNr), true, loopNr); } 
                else if (MainWindow.ObjViewModelLoopCalc._displayInputNr == "1")
                { MainWindow.ObjViewLineFull.CheckResult_LL(parentWindow, 1, MainWindow.AllDevices.RcInput[loopNr], int.Parse(parentWindow.DisplayClassNr), true, loopNr); } 
                else if (MainWindow.ObjViewModelLoopCalc._displayInputNr == "2")
                { MainWindow.ObjViewLineFull.CheckResult_CS(parentWindow, MainWindow.AllDevices.LoopLenInput[loopNr], int.Parse(parentWindow.DisplayClassNr), true, loopNr); }

                // The accepted text becomes the restore point for the next rejected keystroke.
                parentWindow.TabsTextPrev[0] = ((TextBox)sender).Text;

            } // if (inpIndx == 0)

        } // private void TextBox_KeyUp(object sender, KeyEventArgs e)

    } // public partial class ViewDevDetectorsFull : UserControl
} // namespace LoopCalc.Views
