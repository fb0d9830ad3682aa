/*
 * Code-behind for a set of accessory count fields on the chosen loop. Each TextBox's Tag holds an
 * input index and an array slot; GotFocus parses these into fields that LostFocus and KeyUp reuse,
 * so GotFocus must run first for the same box. PreviewKeyDown marks a key press, and KeyUp then
 * checks it. On KeyUp the entry is validated, restored if rejected, and capped to the loop's
 * device limit. It is then written into the shared device counters and view-model arrays and
 * pushed to the parent window, after which the loop and battery calculations run again.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using LoopCalc.Models;

namespace LoopCalc.Views
{
    public partial class ViewDevAccessories : UserControl
    {
        /// <summary>
        /// Resolved in Loaded rather than in the constructor, since a window can only be found once
        /// the control sits in a visual tree; every handler below dereferences it.
        /// </summary>
        private MainWindow parentWindow;

        private string param;
        /// <summary>
        /// Filled by ParseCommandParam in GotFocus; sInpIndx goes to validation and, parsed,
        /// decides in KeyUp whether counters are written (only at 2), while sArrayIndx is the slot
        /// in the per-loop accessory arrays.
        /// </summary>
        private string sInpIndx;
        private string sArrayIndx;
        /// <summary>
        /// Slot of the box that last got focus, reused by LostFocus and KeyUp, so these act on
        /// whichever box GotFocus saw last.
        /// </summary>
        private int arrIndx;
        /// <summary>
        /// Set by PreviewKeyDown and cleared by KeyUp, so a KeyUp without a key-down in this
        /// control, such as a key pressed before focus moved here, is rejected like an invalid
        /// entry.
        /// </summary>
        private bool previewPassed = false;

        public ViewDevAccessories()
        {
            InitializeComponent();
            Loaded += (s, e) =>
            {
                // The handlers need MainWindow members, so if the host isn't a MainWindow the
                // window is closed instead of running without it.
                parentWindow = Window.GetWindow(this) as MainWindow;
                if (parentWindow == null)
                {
                    MessageBox.Show(Application.Current.Resources["msg_RefError"].ToString(),
                        Application.Current.Resources["cap_FatalError"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                    Window.GetWindow(this).Close();
                    return;
                }
                foreach (TextBox tb in MainWindow.FindVisualChildren<TextBox>(this))
                {
                    // Only drag-and-drop copying is cancelled, so text can't be dragged out of a
                    // field while ordinary copy still works.
                    DataObject.AddCopyingHandler(tb, new DataObjectCopyingEventHandler((sender, args) =>
                    {
                        if (args.IsDragDrop)
                            args.CancelCommand();
                    }));
                }
            };
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            param = ((sender as TextBox).Tag).ToString();
            MainWindow.ParseCommandParam(in param, ref sInpIndx, ref sArrayIndx);
            // int.Parse throws if the array part of the Tag isn't numeric.
            arrIndx = int.Parse(sArrayIndx);

            // A box already in the active colour keeps it, and only passive boxes switch to the
            // focus colour; the whole per-loop array is then handed back to the parent window's
            // property.
            if ((sender as TextBox).Background != MainWindow.colorBkgActTxtb)
            {
                MainWindow.ObjViewModelLoopCalc.backgroundColorAcc[MainWindow.AllDevices.LoopChoosen][arrIndx] = MainWindow.colorBkgOnFocus;
                parentWindow.BackgroundColorAcc = MainWindow.ObjViewModelLoopCalc.backgroundColorAcc;
            }
            // The text at focus time is kept so that a rejected keystroke restores this box's own text.
            parentWindow.TabsTextPrev[2] = (sender as TextBox).Text;
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if ((sender as TextBox).Background != MainWindow.colorBkgActTxtb)
            {
                // Mirrors GotFocus, returning a non-active box to the passive background at the
                // slot taken from the preceding GotFocus.
                MainWindow.ObjViewModelLoopCalc.backgroundColorAcc[MainWindow.AllDevices.LoopChoosen][arrIndx] = MainWindow.colorBkgPassTxtb;
                parentWindow.BackgroundColorAcc = MainWindow.ObjViewModelLoopCalc.backgroundColorAcc;
            }
        }

        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // A field holding only zero is cleared on the first typed key, so typing replaces the
            // zero instead of appending to it; Tab, Shift and the left and right arrows keep it, as
            // KeyUp skips them, so focus or the caret can move away.
            if ((sender as TextBox).Text == MainWindow.ZERO_INT_FORMAT)
            {
                if ((e.Key != Key.Tab) && (e.Key != Key.LeftShift) && (e.Key != Key.RightShift) && (e.Key != Key.Left) && (e.Key != Key.Right))
                {
                    (sender as TextBox).Clear();
                }
            }
            previewPassed = true;
        }
        
        private void TextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Navigation keys change neither text nor counts, so they leave before the message-box
            // and battery resets.
            if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Tab || e.Key == Key.LeftShift || e.Key == Key.RightShift)
            {
                return;
            }

            // Every ShowMessageBoxes slot is set, and the battery result is set to -1, on every
            // edit key before validation; the reset repeats once per slot, with the same effect as
            // doing it once.
            for (int i = 0; i < parentWindow.ShowMessageBoxes.Length; i++)
            {
                parentWindow.ShowMessageBoxes[i] = true;
                ModelHardware.CalcResultBatt = -1;
            }

            // An emptied field, e.g. after Backspace on a single digit, shows zero again and is
            // processed as zero.
            if ((sender as TextBox).Text.Length == 0)
            {
                (sender as TextBox).Text = MainWindow.ZERO_INT_FORMAT;
            }
            string sTbx = (sender as TextBox).Text;

            if ((sTbx.Length == 0) || (sTbx == " "))
            {
                (sender as TextBox).Text = MainWindow.ZERO_INT_FORMAT;
                sTbx = MainWindow.ZERO_INT_FORMAT;
            }
            else
            {
                // A rejected entry restores the text saved at focus or after the last accepted
                // entry and moves the caret to the end. It writes that text back to the display
                // array and leaves all counters untouched.
                if (!MainWindow.ValidateValues(MainWindow.AllDevices.LoopChoosen, sInpIndx, sArrayIndx, sTbx) ||
                        MainWindow.TooManySeparators(sTbx, 0) || !previewPassed)
                {
                    (sender as TextBox).Text = parentWindow.TabsTextPrev[2];
                    (sender as TextBox).CaretIndex = (sender as TextBox).Text.Length;
                    (sender as TextBox).ScrollToEnd();
                    previewPassed = false;
                    MainWindow.ObjViewModelLoopCalc.displayAccessoryCounter[MainWindow.AllDevices.LoopChoosen][arrIndx] = (sender as TextBox).Text;
                    parentWindow.DisplayAccessoryCounter = MainWindow.ObjViewModelLoopCalc.displayAccessoryCounter;
                    return;
                }
            }

            previewPassed = false;
            int iInpIndx = int.Parse(sInpIndx);
            // The alternative decimal separator is swapped for the system one, so either form
            // parses under the current culture.
            double value = double.Parse(sTbx.Replace(MainWindow.OTHER_DECIMAL_SEPARATOR_STR, MainWindow.OS_DECIMAL_SEPARATOR_STR));

            // Calculate loop devices counter
            MainWindow.AllDevices.CountAccessories[MainWindow.AllDevices.LoopChoosen] =
                    MainWindow.AllDevices.CountAccessories[MainWindow.AllDevices.LoopChoosen] -
                        MainWindow.AllDevices.CounterAccessories[MainWindow.AllDevices.LoopChoosen, arrIndx];
            // This field's old count is taken out first, so the limit check weighs only the new
            // entry against the rest of the loop; the clamp stops the total going negative.
            if (MainWindow.AllDevices.CountAccessories[MainWindow.AllDevices.LoopChoosen] < 0)
            {
                MainWindow.AllDevices.CountAccessories[MainWindow.AllDevices.LoopChoosen] = 0;
            }

            // Text can't be empty here, as empty input became zero above; an accepted entry is
            // rewritten from the parsed value, so 007 shows as 7.
            if ((sender as TextBox).Text.Length > 0)
            {
                // The 250 limit is checked against detectors, modules, accessories and sounders after this
                // field's old count was removed, so only the new entry pushes the loop over; e.g.
                // with 240 other devices and an entry of 30, the field is cut back. Index 1 is
                // exempt, as it is left out of the accessory and loop totals below.
                if (((int)value + MainWindow.AllDevices.CountDetectors[MainWindow.AllDevices.LoopChoosen] +
                        MainWindow.AllDevices.CountModules[MainWindow.AllDevices.LoopChoosen] +
                            MainWindow.AllDevices.CountAccessories[MainWindow.AllDevices.LoopChoosen] +
                            MainWindow.AllDevices.CountSounders[MainWindow.AllDevices.LoopChoosen]) > ModelHardware.DevNumb && arrIndx != 1)
                {
                    (sender as TextBox).Text = (ModelHardware.DevNumb -
                        (MainWindow.AllDevices.CountAllDevices[MainWindow.AllDevices.LoopChoosen] -
                            MainWindow.AllDevices.CounterAccessories[MainWindow.AllDevices.LoopChoosen, arrIndx])).ToString();
                    // The field is cut to the room left. With a limit of 250, a loop total of 245
                    // of which this field held 5, and an entry of 20, the check gives 20 + 240 =
                    // 260 and the text becomes 250 - (245 - 5) = 10. value is then reparsed from
                    // it.
                    value = double.Parse((sender as TextBox).Text.Replace(MainWindow.OTHER_DECIMAL_SEPARATOR_STR, MainWindow.OS_DECIMAL_SEPARATOR_STR));
                }
                else
                {
                    (sender as TextBox).Text = value.ToString();
                }
            }

            // Counters, colours and calculations change only for boxes whose Tag has input index
            // 2; for other boxes the handler ends after the text is normalised.
            if (iInpIndx == 2)
            {
                // The count is stored truncated to an int while the display gets the double's
                // text, so a fractional entry that passed validation is counted without its
                // fraction.
                MainWindow.AllDevices.CounterAccessories[MainWindow.AllDevices.LoopChoosen, arrIndx] = (int)value;
                MainWindow.ObjViewModelLoopCalc.displayAccessoryCounter[MainWindow.AllDevices.LoopChoosen][arrIndx] = value.ToString();
                parentWindow.DisplayAccessoryCounter = MainWindow.ObjViewModelLoopCalc.displayAccessoryCounter;

                // Update loop devices counter
                // Accessory index 1 is left out of the accessory total, and accessories stay out of
                // the module total, as in the other views.
                MainWindow.AllDevices.CountAccessories[MainWindow.AllDevices.LoopChoosen] = MainWindow.SumarizeDevices(MainWindow.AllDevices.CounterAccessories,
                        MainWindow.AllDevices.LoopChoosen) - MainWindow.AllDevices.CounterAccessories[MainWindow.AllDevices.LoopChoosen, 1];
                // The loop total is rebuilt from the four category counts, so the label colour and
                // the displayed total below use the fresh value.
                MainWindow.AllDevices.CountAllDevices[MainWindow.AllDevices.LoopChoosen] =
                    MainWindow.AllDevices.CountDetectors[MainWindow.AllDevices.LoopChoosen] +
                    MainWindow.AllDevices.CountModules[MainWindow.AllDevices.LoopChoosen] +
                    MainWindow.AllDevices.CountAccessories[MainWindow.AllDevices.LoopChoosen] +
                        MainWindow.AllDevices.CountSounders[MainWindow.AllDevices.LoopChoosen];

                // Highlight act. loop count if number of devices reaches the limit
                if (MainWindow.AllDevices.CountAllDevices[MainWindow.AllDevices.LoopChoosen] >= ModelHardware.DevNumb)
                {
                    // Reaching the limit exactly already turns the label to the error colour,
                    // while the cap above only cuts entries that go over it.
                    parentWindow.colorFrgAllDevicesLbl[MainWindow.AllDevices.LoopChoosen] = MainWindow.colorFrgError;
                }
                else
                {
                    parentWindow.colorFrgAllDevicesLbl[MainWindow.AllDevices.LoopChoosen] = parentWindow.colorFrgActBtn;
                }
                parentWindow.ForegroundAllDevicesLbl = parentWindow.colorFrgAllDevicesLbl;

                MainWindow.ObjViewModelLoopCalc.displayAllDevicesCount[MainWindow.AllDevices.LoopChoosen] =
                    MainWindow.AllDevices.CountAllDevices[MainWindow.AllDevices.LoopChoosen].ToString();
                parentWindow.DisplayAllDevicesCount = MainWindow.ObjViewModelLoopCalc.displayAllDevicesCount;

                // Set foreground and background colors
                if ((sender as TextBox).Text == MainWindow.ZERO_INT_FORMAT)
                {
                    // A zero entry gets the passive foreground but the focus background, as the
                    // box still has focus; a non-zero entry takes the active colours, which
                    // GotFocus and LostFocus then leave unchanged.
                    MainWindow.ObjViewModelLoopCalc.foregroundColorAcc[MainWindow.AllDevices.LoopChoosen][arrIndx] = MainWindow.colorFrgPassTxtb;
                    MainWindow.ObjViewModelLoopCalc.backgroundColorAcc[MainWindow.AllDevices.LoopChoosen][arrIndx] = MainWindow.colorBkgOnFocus;
                }
                else
                {
                    MainWindow.ObjViewModelLoopCalc.foregroundColorAcc[MainWindow.AllDevices.LoopChoosen][arrIndx] = MainWindow.colorFrgActTxtb;
                    MainWindow.ObjViewModelLoopCalc.backgroundColorAcc[MainWindow.AllDevices.LoopChoosen][arrIndx] = MainWindow.colorBkgActTxtb;
                }
                parentWindow.ForegroundColorAcc = MainWindow.ObjViewModelLoopCalc.foregroundColorAcc;
                parentWindow.BackgroundColorAcc = MainWindow.ObjViewModelLoopCalc.backgroundColorAcc;

                // Do the calculation for actually selected loop
                parentWindow.ObjModelLoopCalc.Calculate(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut, iInpIndx,
                    parentWindow.DisplayCsRcCalcStarter[MainWindow.AllDevices.LoopChoosenOut]);
                parentWindow.DisplayCalcResults(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut);

                // Calculate main batt. values
                parentWindow.ObjModelBattCalc.Calculate();
                // Results are shown again after the battery calculation so the display covers
                // both, and the accepted text becomes the restore point for the next rejected key.
                parentWindow.DisplayCalcResults(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut);

                // Keep previous value
                parentWindow.TabsTextPrev[2] = (sender as TextBox).Text;
            }
        }
    }
}
