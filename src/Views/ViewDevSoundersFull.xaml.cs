/*
 * Keeps per-loop sounder counts and a per-loop tone type in step with the shared device totals,
 * display arrays and calculation results on every keystroke. GotFocus parses the box's Tag into an
 * input index, an array row and a loop number and keeps them in fields that the other handlers
 * read, so it must run before any key handler. KeyDown builds the text the keystroke would
 * produce, then validates and caps it and leaves the result in sValue. KeyUp writes that value
 * into the box, stores the count, rebuilds the totals, recolors the fields and reruns the loop and
 * battery calculations. TabsTextPrev[3] holds the last accepted text, which is what rejected input
 * is restored to.
 */
using System;
using System.Linq;
using System.Resources;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using LoopCalc.Models;

namespace LoopCalc.Views
{
    /// <summary>
    /// Interaction logic for ViewDevSoundersFull.xaml
    /// </summary>
    public partial class ViewDevSoundersFull : UserControl
    {
        /// <summary>
        /// Event wiring waits for Loaded, because the parent window and the visual tree of text
        /// boxes are only available once the control is in a window.
        /// </summary>
        public ViewDevSoundersFull()
        {
            InitializeComponent();
            Loaded += (ws, ew) => // otherwise MainWindow.GetWindow(this) was Null, thus exception was thrown
            {
                parentWindow = (MainWindow.GetWindow(this) as MainWindow);
                // Every handler below writes through parentWindow, so without it the panel cannot
                // work and the hosting window is closed instead.
                if(parentWindow == null)
                {
                    MessageBox.Show(Application.Current.Resources["msg_RefError"].ToString(), Application.Current.Resources["cap_FatalError"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                    Window.GetWindow(this).Close();
                    return;
                }

                // Each text box gets a copying handler that cancels only copies raised by dragging
                // selected text; keyboard and menu copies are not cancelled.
                foreach(TextBox txb in MainWindow.FindVisualChildren<TextBox>(this))
                {
                    DataObject.AddCopyingHandler(txb, (tb, @as) =>
                    {
                        if(@as.IsDragDrop)
                        {
                            @as.CancelCommand();
                        }
                    });
                }
            };
        }

        /// <summary>
        /// Set once in Loaded; all handlers assume it is non-null.
        /// </summary>
        private MainWindow parentWindow;
        /// <summary>
        /// Filled by GotFocus from the focused box's Tag and shared with the key handlers; sValue
        /// carries the value KeyDown prepared over to KeyUp.
        /// </summary>
        private string param, sInpIndx, sArrayIndx, sLoopNr, sValue;
        /// <summary>
        /// loopNr and loopNrOut always receive the same loop number here, and both are passed to
        /// the calculation calls.
        /// </summary>
        private int loopNr, loopNrOut, inpIndx, arrIndx;
        /// <summary>
        /// Numeric form of sValue, re-parsed in each handler that needs it.
        /// </summary>
        private double value;
        /// <summary>
        /// Character for the last key pressed, taken from MainWindow.GetCharFromKey.
        /// </summary>
        private string chFromDown;

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // The Tag string names the input index, the array row and the loop; int.Parse below
            // throws if any part is not an integer.
            param = (sender as TextBox).Tag.ToString();
            MainWindow.ParseCommandParamFull(param, ref sInpIndx, ref sArrayIndx, ref sLoopNr);
            // The focused loop also becomes the global loop selection, which LostFocus later shows
            // through displayLoopChoosen.
            loopNr = loopNrOut = MainWindow.AllDevices.LoopChoosen = MainWindow.AllDevices.LoopChoosenOut = int.Parse(sLoopNr);
            inpIndx = int.Parse(sInpIndx);
            arrIndx = int.Parse(sArrayIndx);

            // Index 3 boxes hold sounder counts and index 6 boxes hold the loop's tone type, as
            // the handlers below treat them.
            if(inpIndx == 3)
            {
                // section below needed when checking going from tabPageClasser to tabPageDet without saving
                if((sender as TextBox).Background != MainWindow.colorBkgActTxtb)
                {
                    // A row flagged "1" in column 7 maps to color slot arrIndx / 2, and any other
                    // row maps to arrIndx - 12; for example, paired row 6 uses slot 3 and row 20
                    // uses slot 8.
                    if(MainWindow.AllDevices.ArraySounders[arrIndx,7] == "1")// first part of list is alarms, second is sounders - with no Alarm property
                    {
                        MainWindow.ObjViewModelLoopCalc.foregroundColorSnd[loopNr][arrIndx / 2] = MainWindow.colorFrgPassTxtb;
                        MainWindow.ObjViewModelLoopCalc.backgroundColorSnd[loopNr][arrIndx / 2] = MainWindow.colorBkgOnFocus;
                    }
                    else
                    {
                        MainWindow.ObjViewModelLoopCalc.foregroundColorSnd[loopNr][arrIndx - 12] = MainWindow.colorFrgPassTxtb;
                        MainWindow.ObjViewModelLoopCalc.backgroundColorSnd[loopNr][arrIndx - 12] = MainWindow.colorBkgOnFocus;
                    }

                    // The edited array is handed back to the window property after each change,
                    // and the same pattern is used for every display array here.
                    parentWindow.BackgroundColorSnd = MainWindow.ObjViewModelLoopCalc.backgroundColorSnd;
                }
            }
            else if(inpIndx == 6)
            {
                MainWindow.ObjViewModelLoopCalc.backgroundColorTT[loopNr] = MainWindow.colorBkgOnFocus;
                parentWindow.BackgroundColorTT = MainWindow.ObjViewModelLoopCalc.backgroundColorTT;
            }

            // The text at focus time is the fallback that rejected keystrokes restore.
            parentWindow.TabsTextPrev[3] = (sender as TextBox).Text;
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Only boxes that are not showing the active background (empty or zero counts) go back
            // to the passive colors when focus leaves.
            if(inpIndx == 3)
            {
                if((sender as TextBox).Background != MainWindow.colorBkgActTxtb)
                {
                    if(MainWindow.AllDevices.ArraySounders[arrIndx, 7] == "1")// first part of list is alarms, second is sounders - with no Alarm property
                    {
                        MainWindow.ObjViewModelLoopCalc.foregroundColorSnd[loopNr][arrIndx / 2] = MainWindow.colorFrgPassTxtb;
                        MainWindow.ObjViewModelLoopCalc.backgroundColorSnd[loopNr][arrIndx / 2] = MainWindow.colorBkgPassTxtb;
                    }
                    else
                    {
                        MainWindow.ObjViewModelLoopCalc.foregroundColorSnd[loopNr][arrIndx - 12] = MainWindow.colorFrgPassTxtb;
                        MainWindow.ObjViewModelLoopCalc.backgroundColorSnd[loopNr][arrIndx - 12] = MainWindow.colorBkgPassTxtb;
                    }

                    parentWindow.BackgroundColorSnd = MainWindow.ObjViewModelLoopCalc.backgroundColorSnd;
                }
            }
            else if(inpIndx == 6)
            {
                // An empty tone type box falls back to the Pulses value, so the loop always keeps
                // a tone type.
                if((sender as TextBox).Text.Length == 0)
                {
                    (sender as TextBox).Text = ((int)ModelSounder.ToneTypes.Pulses).ToString();
                }

                // The Pulses value is shown in thick type and every other tone type in light type.
                if((sender as TextBox).Text == ((int)ModelSounder.ToneTypes.Pulses).ToString())
                {
                    MainWindow.ObjViewModelLoopCalc.backgroundColorTT[loopNr] = MainWindow.colorBkgDefaultTT;
                    MainWindow.ObjViewModelLoopCalc.fontWeightTT[loopNr] = MainWindow.fontWeightThick;
                }
                else if((sender as TextBox).Text.Length > 0)
                {
                    MainWindow.ObjViewModelLoopCalc.backgroundColorTT[loopNr] = MainWindow.colorBkgDefaultTT;
                    MainWindow.ObjViewModelLoopCalc.fontWeightTT[loopNr] = MainWindow.fontWeightLight;
                }

                parentWindow.BackgroundColorTT = MainWindow.ObjViewModelLoopCalc.backgroundColorTT;
                parentWindow.FontWeightTT = MainWindow.ObjViewModelLoopCalc.fontWeightTT;
            }

            // Publishes the loop chosen in GotFocus to the battery view.
            MainWindow.ObjViewModelBattery.displayLoopChoosen = MainWindow.AllDevices.LoopChoosen.ToString();
            parentWindow.DisplayLoopChoosen = MainWindow.ObjViewModelBattery.displayLoopChoosen;
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Cleared first so that KeyUp can tell when this handler produced no value, for
            // example on a Ctrl key.
            sValue = "";

            // A box showing only zero is cleared so that typing a digit replaces the zero instead
            // of appending to it; the caret keys and Shift, which KeyUp skips, keep it.
            if((sender as TextBox).Text == MainWindow.ZERO_INT_FORMAT && e.Key != Key.Left && e.Key != Key.Right && e.Key != Key.LeftShift && e.Key != Key.RightShift)
            {
                (sender as TextBox).Clear();
            }

            // Ctrl alone is ignored so that copy and paste shortcuts do not trigger validation. The
            // caret keys and Shift change no text and KeyUp skips them without rebuilding the
            // totals, so they must not take this row out of the totals or set the tone type here.
            if(e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl || e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.LeftShift || e.Key == Key.RightShift)
            {
                return;
            }

            // Any real keystroke re-enables the window's message boxes and sets the stored battery
            // result to -1, which the recalculation in KeyUp replaces.
            for(int i = 0; i < parentWindow.ShowMessageBoxes.Length; i++)
            {
                parentWindow.ShowMessageBoxes[i] = true;
                ModelHardware.CalcResultBatt = -1;
            }

            // The pending character is added by hand because the box's own text does not change
            // until after KeyDown.
            chFromDown = MainWindow.GetCharFromKey(e.Key);

            // With a selection the typed character replaces the selected part of the text;
            // otherwise it is inserted at the caret.
            if((sender as TextBox).SelectionLength == 0)
            {
                // With text "12", caret at 1 and key "5", the candidate becomes "152".
                sValue = (sender as TextBox).Text.Insert((sender as TextBox).CaretIndex, chFromDown);
            }
            else
            {
                sValue = (sender as TextBox).Text.Remove((sender as TextBox).SelectionStart, (sender as TextBox).SelectionLength).Insert((sender as TextBox).SelectionStart, chFromDown);
            }

            // A blank candidate stands for zero and skips validation.
            if(sValue.Length == 0 || sValue == " ")
            {
                sValue = MainWindow.ZERO_INT_FORMAT;
            }
            else
            {
                if(inpIndx == 3)
                {
                    // A rejected count restores the last accepted text and shows it in the sounder
                    // counter display again.
                    if(!MainWindow.ValidateValues(loopNr, sInpIndx, sArrayIndx, sValue) || MainWindow.TooManySeparators(sValue, 0))
                    {
                        (sender as TextBox).Text = parentWindow.TabsTextPrev[3];
                        (sender as TextBox).CaretIndex = (sender as TextBox).Text.Length;
                        (sender as TextBox).ScrollToEnd();

                        MainWindow.ObjViewModelLoopCalc.displaySounderCounter[loopNr][MainWindow.SounderDisplayIndx(arrIndx)] = (sender as TextBox).Text;
                        parentWindow.DisplaySounderCounter = MainWindow.ObjViewModelLoopCalc.displaySounderCounter;
                        // KeyUp writes sValue into the box, so it gets the restored text, not the rejected one.
                        sValue = (sender as TextBox).Text;
                        return;
                    }
                }
                else if(inpIndx == 6)
                {
                    // The tone type must be an integer; on rejection the restored text is styled
                    // as LostFocus would style it, with the focus background when it is empty.
                    if(!ModelHardware.IsValidInt(sValue) || MainWindow.TooManySeparators(sValue, 0))
                    {
                        (sender as TextBox).Text = parentWindow.TabsTextPrev[3];

                        if((sender as TextBox).Text == ((int)ModelSounder.ToneTypes.Pulses).ToString())
                        {
                            MainWindow.ObjViewModelLoopCalc.backgroundColorTT[loopNr] = MainWindow.colorBkgDefaultTT;
                            MainWindow.ObjViewModelLoopCalc.fontWeightTT[loopNr] = MainWindow.fontWeightThick;
                        }
                        else if((sender as TextBox).Text.Length > 0)
                        {
                            MainWindow.ObjViewModelLoopCalc.backgroundColorTT[loopNr] = MainWindow.colorBkgDefaultTT;
                            MainWindow.ObjViewModelLoopCalc.fontWeightTT[loopNr] = MainWindow.fontWeightLight;
                        }
                        else
                        {
                            MainWindow.ObjViewModelLoopCalc.backgroundColorTT[loopNr] = MainWindow.colorBkgOnFocus;
                        }

                        parentWindow.BackgroundColorTT = MainWindow.ObjViewModelLoopCalc.backgroundColorTT;
                        parentWindow.FontWeightTT = MainWindow.ObjViewModelLoopCalc.fontWeightTT;
                        sValue = (sender as TextBox).Text;
                        return;
                    }
                }
            }

            // The other decimal separator is swapped for the system one so that double.Parse
            // accepts either form.
            value = double.Parse(sValue.Replace(MainWindow.OTHER_DECIMAL_SEPARATOR_STR, MainWindow.OS_DECIMAL_SEPARATOR_STR));

            if(inpIndx == 3)
            {
                if(MainWindow.AllDevices.ArraySounders[arrIndx, 7] == "0")
                {
                    // This row's current count is taken out of the loop total for the limit check
                    // below; KeyUp rebuilds CountSounders from CounterSounders, so the removal
                    // does not last.
                    MainWindow.AllDevices.CountSounders[loopNr] -= MainWindow.AllDevices.CounterSounders[loopNr, arrIndx];
                }
                else
                {
                    MainWindow.AllDevices.CountSounders[loopNr] -= MainWindow.AllDevices.CounterSounders[loopNr, arrIndx];
                    MainWindow.AllDevices.CountSounders[loopNr] -= MainWindow.AllDevices.CounterSounders[loopNr, arrIndx + 1];
                }

                // The total is clamped so that a stale total smaller than this row's counts cannot
                // go negative.
                if(MainWindow.AllDevices.CountSounders[loopNr] < 0)
                {
                    MainWindow.AllDevices.CountSounders[loopNr] = 0;
                }

                if(sValue.Length > 0)
                {
                    // With a device limit of 100, other devices at 90 and a typed 30, the sum 120
                    // is over the limit, so the value is cut to the room that is left.
                    if(((int)value + MainWindow.AllDevices.CountDetectors[loopNr] + MainWindow.AllDevices.CountModules[loopNr] + MainWindow.AllDevices.CountAccessories[loopNr] + MainWindow.AllDevices.CountSounders[loopNr]) > ModelHardware.DevNumb)
                    {
                        // The room is computed from CountAllDevices, the total stored at the last
                        // KeyUp, with this field's current count (both slots of a paired row) added
                        // back so it is not counted twice.
                        sValue = (ModelHardware.DevNumb - (MainWindow.AllDevices.CountAllDevices[loopNr] - MainWindow.AllDevices.CounterSounders[loopNr, arrIndx] - (MainWindow.AllDevices.ArraySounders[arrIndx, 7] == "1" ? MainWindow.AllDevices.CounterSounders[loopNr, arrIndx + 1] : 0))).ToString();
                        // With a limit of 100, a stored total of 95 and this field at 5, the room
                        // is 100 - (95 - 5) = 10, so sValue becomes "10".
                        value = double.Parse(sValue.Replace(MainWindow.OTHER_DECIMAL_SEPARATOR_STR, MainWindow.OS_DECIMAL_SEPARATOR_STR));
                    }
                    else
                    {
                        // Rewriting through double normalizes the text, so "05" becomes "5".
                        sValue = value.ToString();
                    }
                }
            }
            else if(inpIndx == 6)
            {
                // Tone types are kept between 1 and 32, so "0" becomes "1" and "40" becomes "32",
                // and the tooltip flag is raised to show that the value was corrected.
                if((int)value < 1)
                {
                    sValue = 1.ToString();
                    MainWindow.ObjViewModelLoopCalc._explicitToneTypeTooltipVisibility = true;
                }
                else if((int)value > 32)
                {
                    sValue = 32.ToString();
                    MainWindow.ObjViewModelLoopCalc._explicitToneTypeTooltipVisibility = true;
                }

                // An unclamped sValue has already passed IsValidInt, so it parses without the
                // separator swap.
                value = double.Parse(sValue);

                // The tone type is stored here in KeyDown, before KeyUp moves the paired counts to
                // match it.
                MainWindow.AllDevices.ToneType[loopNr] = (int)value;
                parentWindow.ExplicitToneTypeTooltipVisibility = MainWindow.ObjViewModelLoopCalc._explicitToneTypeTooltipVisibility;
                // The flag is pushed to the window and then reset, so the tooltip shows only for
                // the keystroke that was corrected.
                MainWindow.ObjViewModelLoopCalc._explicitToneTypeTooltipVisibility = false;
            }
        }

        private void TextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Caret, Tab and Shift keys change no value, so the totals and calculations are not
            // redone.
            if(e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Tab || e.Key == Key.LeftShift || e.Key == Key.RightShift)
            {
                return;
            }

            // An emptied box shows zero instead of staying blank.
            if((sender as TextBox).Text.Length == 0)
            {
                (sender as TextBox).Text = MainWindow.ZERO_INT_FORMAT;
                sValue = (sender as TextBox).Text;
            }
            // With no value from KeyDown (Ctrl, a paste) the box text is taken only when it is a
            // number; other text falls through to the restore below.
            else if((sValue == null || sValue == "" || sValue == " ") && ModelHardware.IsValidDouble((sender as TextBox).Text))
            {
                // Pasted text is accepted here when it parses as a number.
                sValue = (sender as TextBox).Text;
            }
            else if(ModelHardware.IsValidDouble(sValue))
            {
                if(e.Key != Key.Delete && e.Key != Key.Back) // here cause cant be done in 2nd validation, then user cant use Delete nor Back
                {
                    (sender as TextBox).Text = sValue;
                }

                // After Delete or Back, the box's own edited text is taken as the value, since
                // sValue was built before the deletion.
                sValue = (sender as TextBox).Text;
            }
            else
            {
                (sender as TextBox).Text = parentWindow.TabsTextPrev[3];
                // Anything that is not a number goes back to the last accepted text.
                sValue = (sender as TextBox).Text;
            }

            // The same separator swap as in KeyDown, so the box text parses whichever separator it
            // uses.
            value = double.Parse(sValue.Replace(MainWindow.OTHER_DECIMAL_SEPARATOR_STR, MainWindow.OS_DECIMAL_SEPARATOR_STR));

            if(inpIndx == 3)
            {
                // A paired row keeps one count in one of two slots: slot arrIndx under Pulses and
                // slot arrIndx + 1 otherwise, with the unused slot zeroed so the count is not
                // summed twice.
                if(MainWindow.AllDevices.ArraySounders[arrIndx, 7] == "1")
                {
                    if(MainWindow.AllDevices.ToneType[loopNr] == (int)ModelSounder.ToneTypes.Pulses)
                    {
                        MainWindow.AllDevices.CounterSounders[loopNr, arrIndx + 1] = 0;
                        MainWindow.AllDevices.CounterSounders[loopNr, arrIndx] = (int)value;
                    }
                    else
                    {
                        MainWindow.AllDevices.CounterSounders[loopNr, arrIndx + 1] = (int)value;
                        MainWindow.AllDevices.CounterSounders[loopNr, arrIndx] = 0;
                    }
                }
                else
                {
                    // An unpaired row has a single slot.
                    MainWindow.AllDevices.CounterSounders[loopNr, arrIndx] = (int)value;
                }

                // SounderDisplayIndx maps the array row to its position in the counter display.
                MainWindow.ObjViewModelLoopCalc.displaySounderCounter[loopNr][MainWindow.SounderDisplayIndx(arrIndx)] = value.ToString();
                parentWindow.DisplaySounderCounter = MainWindow.ObjViewModelLoopCalc.displaySounderCounter;
            }
            else if(inpIndx == 6)
            {
                int currVal = 0;
                // Paired rows start on even indices, so the loop steps by two over the first 44
                // rows and moves each paired count into the slot that fits the new tone type.
                for(int i = 0; i < 44; i += 2)
                {
                    if(MainWindow.AllDevices.ArraySounders[i, 7] == "1")
                    {
                        // For example, if row 4 held 3 in slot 5 and the tone type is now Pulses,
                        // slot 4 gets 3 and slot 5 gets 0.
                        if(MainWindow.AllDevices.ToneType[loopNr] == (int)ModelSounder.ToneTypes.Pulses && MainWindow.AllDevices.CounterSounders[loopNr, i + 1] > 0)
                        {
                            currVal = MainWindow.AllDevices.CounterSounders[loopNr, i + 1];
                            MainWindow.AllDevices.CounterSounders[loopNr, i + 1] = 0;
                            MainWindow.AllDevices.CounterSounders[loopNr, i] = currVal;

                            MainWindow.ObjViewModelLoopCalc.displaySounderCounter[loopNr][MainWindow.SounderDisplayIndx(i)] = currVal.ToString();
                            parentWindow.DisplaySounderCounter = MainWindow.ObjViewModelLoopCalc.displaySounderCounter;
                        }
                        else if(MainWindow.AllDevices.ToneType[loopNr] != (int)ModelSounder.ToneTypes.Pulses && MainWindow.AllDevices.CounterSounders[loopNr, i] > 0)
                        {
                            // Under any other tone type the count moves the other way, from slot i
                            // to slot i + 1.
                            currVal = MainWindow.AllDevices.CounterSounders[loopNr, i];
                            MainWindow.AllDevices.CounterSounders[loopNr, i + 1] = currVal;
                            MainWindow.AllDevices.CounterSounders[loopNr, i] = 0;

                            MainWindow.ObjViewModelLoopCalc.displaySounderCounter[loopNr][MainWindow.SounderDisplayIndx(i)] = currVal.ToString();
                            parentWindow.DisplaySounderCounter = MainWindow.ObjViewModelLoopCalc.displaySounderCounter;
                        }
                    }
                }

                MainWindow.ObjViewModelLoopCalc.displayToneType[loopNr] = value.ToString();
                parentWindow.DisplayToneType = MainWindow.ObjViewModelLoopCalc.displayToneType;
            }

            // Totals are rebuilt from the per-slot counters, which replaces the temporary
            // subtraction done in KeyDown.
            MainWindow.AllDevices.CountSounders[loopNr] = MainWindow.SumarizeDevices(MainWindow.AllDevices.CounterSounders, loopNr);
            MainWindow.AllDevices.CountAllDevices[loopNr] = MainWindow.AllDevices.CountDetectors[loopNr] + MainWindow.AllDevices.CountModules[loopNr] + MainWindow.AllDevices.CountAccessories[loopNr] + MainWindow.AllDevices.CountSounders[loopNr];
            // Reaching the device limit, not only going over it, turns the total label to the
            // error color.
            if(MainWindow.AllDevices.CountAllDevices[loopNr] >= ModelHardware.DevNumb)
            {
                parentWindow.colorFrgAllDevicesLbl[loopNr] = MainWindow.colorFrgError;
            }
            else
            {
                parentWindow.colorFrgAllDevicesLbl[loopNr] = parentWindow.colorFrgActBtn;
            }

            parentWindow.ForegroundAllDevicesLbl = parentWindow.colorFrgAllDevicesLbl;
            MainWindow.ObjViewModelLoopCalc.displayAllDevicesCount[loopNr] = MainWindow.AllDevices.CountAllDevices[loopNr].ToString();
            parentWindow.DisplayAllDevicesCount = MainWindow.ObjViewModelLoopCalc.displayAllDevicesCount;

            if(inpIndx == 3)
            {
                // A zero count gets the passive colors and any other count gets the active ones,
                // which is what GotFocus and LostFocus check to decide whether to recolor.
                if((sender as TextBox).Text == MainWindow.ZERO_INT_FORMAT)
                {
                    if(MainWindow.AllDevices.ArraySounders[arrIndx, 7] == "1")
                    {
                        MainWindow.ObjViewModelLoopCalc.foregroundColorSnd[loopNr][arrIndx / 2] = MainWindow.colorFrgPassTxtb;
                        MainWindow.ObjViewModelLoopCalc.backgroundColorSnd[loopNr][arrIndx / 2] = MainWindow.colorBkgOnFocus;
                    }
                    else
                    {
                        MainWindow.ObjViewModelLoopCalc.foregroundColorSnd[loopNr][arrIndx - 12] = MainWindow.colorFrgPassTxtb;
                        MainWindow.ObjViewModelLoopCalc.backgroundColorSnd[loopNr][arrIndx - 12] = MainWindow.colorBkgOnFocus;
                    }
                }
                else
                {
                    if(MainWindow.AllDevices.ArraySounders[arrIndx, 7] == "1")
                    {
                        MainWindow.ObjViewModelLoopCalc.foregroundColorSnd[loopNr][arrIndx / 2] = MainWindow.colorFrgActTxtb;
                        MainWindow.ObjViewModelLoopCalc.backgroundColorSnd[loopNr][arrIndx / 2] = MainWindow.colorBkgActTxtb;
                    }
                    else
                    {
                        MainWindow.ObjViewModelLoopCalc.foregroundColorSnd[loopNr][arrIndx - 12] = MainWindow.colorFrgActTxtb;
                        MainWindow.ObjViewModelLoopCalc.backgroundColorSnd[loopNr][arrIndx - 12] = MainWindow.colorBkgActTxtb;
                    }
                }

                parentWindow.ForegroundColorSnd = MainWindow.ObjViewModelLoopCalc.foregroundColorSnd;
                parentWindow.BackgroundColorSnd = MainWindow.ObjViewModelLoopCalc.backgroundColorSnd;
            }
            else if(inpIndx == 6)
            {
                // The tone type styling matches LostFocus: thick for Pulses, light for other
                // values, and the focus background when the box is empty.
                if((sender as TextBox).Text == ((int)ModelSounder.ToneTypes.Pulses).ToString())
                {
                    MainWindow.ObjViewModelLoopCalc.backgroundColorTT[loopNr] = MainWindow.colorBkgDefaultTT;
                    MainWindow.ObjViewModelLoopCalc.fontWeightTT[loopNr] = MainWindow.fontWeightThick;
                }
                else if((sender as TextBox).Text.Length > 0)
                {
                    MainWindow.ObjViewModelLoopCalc.backgroundColorTT[loopNr] = MainWindow.colorBkgDefaultTT;
                    MainWindow.ObjViewModelLoopCalc.fontWeightTT[loopNr] = MainWindow.fontWeightLight;
                }
                else
                {
                    MainWindow.ObjViewModelLoopCalc.backgroundColorTT[loopNr] = MainWindow.colorBkgOnFocus;
                }

                parentWindow.BackgroundColorTT = MainWindow.ObjViewModelLoopCalc.backgroundColorTT;
                parentWindow.FontWeightTT = MainWindow.ObjViewModelLoopCalc.fontWeightTT;
            }

            // The loop calculation runs first and its results are shown before the battery
            // calculation.
            parentWindow.ObjModelLoopCalc.Calculate(loopNr, loopNrOut, inpIndx, parentWindow.DisplayInputNr);

            parentWindow.DisplayCalcResults(loopNr, loopNrOut);

            // The battery calculation follows and its results are displayed again, so the view
            // shows the state after both calculations.
            parentWindow.ObjModelBattCalc.Calculate();

            parentWindow.DisplayCalcResults(loopNr, loopNrOut);

            // The input mode shown in the window picks the check: "0" uses the cross-section
            // input, "1" the Rc input and "2" the loop length input; int.Parse throws if the class
            // number shown is not an integer.
            if(MainWindow.ObjViewModelLoopCalc._displayInputNr == "0")
            {
                MainWindow.ObjViewLineFull.CheckResult_LL(parentWindow, 0, MainWindow.AllDevices.CrossSecInput[loopNr], int.Parse(parentWindow.DisplayClassNr), true, loopNr);
            }
            else if(MainWindow.ObjViewModelLoopCalc._displayInputNr == "1")
            {
                MainWindow.ObjViewLineFull.CheckResult_LL(parentWindow, 1, MainWindow.AllDevices.RcInput[loopNr], int.Parse(parentWindow.DisplayClassNr), true, loopNr);
            }
            else if(MainWindow.ObjViewModelLoopCalc._displayInputNr == "2")
            {
                MainWindow.ObjViewLineFull.CheckResult_CS(parentWindow, MainWindow.AllDevices.LoopLenInput[loopNr], int.Parse(parentWindow.DisplayClassNr), true, loopNr);
            }

            // The accepted text becomes the restore point for the next rejected keystroke.
            parentWindow.TabsTextPrev[3] = (sender as TextBox).Text;
        }
    }
}
