/*
 * Handles the sounder count boxes and the tone type box of one loop in a WPF editor view, keeping
 * MainWindow's shared device tables and display arrays for the chosen loop in step with what is
 * typed. GotFocus parses the box's Tag into an input index (3 for a sounder count, 6 for the tone
 * type) and an array row, and stores both in fields that the later handlers read, so GotFocus must
 * run before KeyUp or LostFocus. PreviewKeyDown sets a flag that calcSounders requires before it
 * accepts a count. KeyUp, and LostFocus on an empty tone box, call calcSounders. calcSounders
 * validates or clamps the entry, rewrites the counters, totals the loop and then runs the loop and
 * battery calculations on the parent window.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;

using LoopCalc.Models;

namespace LoopCalc.Views
{
    /// <summary>
    /// UserControl for sounders input.
    /// </summary>
    public partial class ViewDevSounders : UserControl
    {
        /// <summary>
        /// Hosting window, set when the control loads and used by every handler to publish display
        /// arrays and run calculations; it stays null until Loaded fires.
        /// </summary>
        private MainWindow parentWindow;

        /// <summary>
        /// Raw Tag text of the focused box, split by MainWindow.ParseCommandParam into sInpIndx and
        /// sArrayIndx.
        /// </summary>
        private string param;
        /// <summary>
        /// Input index and array row as text and as parsed integers; they are set in
        /// TextBox_GotFocus and read by the other handlers and by calcSounders, so they always
        /// describe the box that last got focus.
        /// </summary>
        private string sInpIndx;
        private string sArrayIndx;
        private int inpIndx;
        private int arrIndx;
        /// <summary>
        /// Set by TextBox_PreviewKeyDown and cleared by calcSounders, so a sounder count is
        /// accepted only if a key went through preview since the last calculation.
        /// </summary>
        private bool previewPassed = false;

        /// <summary>
        /// Class constructor.
        /// </summary>
        public ViewDevSounders()
        {
            // Window lookup and TextBox handler setup wait for Loaded, because the window and the
            // visual children are not available in the constructor.
            InitializeComponent();

            this.Loaded += (s, e) =>
            {
                // The control only works inside MainWindow; any other host gives null here and
                // goes down the error path.
                parentWindow = Window.GetWindow(this) as MainWindow;

                if (parentWindow is null)
                {
                    // The message text and caption come from application resources under the keys
                    // shown.
                    MessageBox.Show
                      (
                      Application.Current.Resources["msg_RefError"].ToString(),
                      Application.Current.Resources["cap_FatalError"].ToString(),
                      MessageBoxButton.OK,
                      MessageBoxImage.Error
                      );
                    // The return skips the TextBox handler setup, which would otherwise run on a
                    // control whose window is closing.
                    Window.GetWindow(this).Close();
                    return;
                }

                //Adding an event handler to block drag and drop for all TextBoxes inside this editor view.
                foreach (TextBox textBox in MainWindow.FindVisualChildren<TextBox>(this))
                {
                    // The copying handler catches both clipboard copies and drags; cancelling only
                    // when IsDragDrop is set leaves keyboard copy working.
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

        /// <summary>
        /// TextBox got focus event handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Tag must hold a parameter string that ParseCommandParam can split; int.Parse below
            // throws if either part is not a whole number.
            param = (sender as TextBox).Tag.ToString();
            MainWindow.ParseCommandParam(param, ref sInpIndx, ref sArrayIndx);
            inpIndx = int.Parse(sInpIndx);
            arrIndx = int.Parse(sArrayIndx);

            // Index 3 marks a sounder count box and index 6 the tone type box; other indices
            // change no colors and only record the text.
            if (inpIndx == 3)
            {
                // A box already showing the active background keeps its colors; only boxes without
                // it get the focus highlight.
                if ((sender as TextBox).Background != MainWindow.colorBkgActTxtb)
                {
                    // Column 7 equal to "1" marks a paired row, whose colors sit at arrIndx / 2
                    // (row 10 maps to 5); other rows use arrIndx - 12 (row 20 maps to 8).
                    if (MainWindow.AllDevices.ArraySounders[arrIndx, 7] == "1")
                    {
                        MainWindow.ObjViewModelLoopCalc.foregroundColorSnd[MainWindow.AllDevices.LoopChoosen][arrIndx / 2] = MainWindow.colorFrgPassTxtb;
                        MainWindow.ObjViewModelLoopCalc.backgroundColorSnd[MainWindow.AllDevices.LoopChoosen][arrIndx / 2] = MainWindow.colorBkgOnFocus;
                    }
                    else
                    {
                        MainWindow.ObjViewModelLoopCalc.foregroundColorSnd[MainWindow.AllDevices.LoopChoosen][arrIndx - 12] = MainWindow.colorFrgPassTxtb;
                        MainWindow.ObjViewModelLoopCalc.backgroundColorSnd[MainWindow.AllDevices.LoopChoosen][arrIndx - 12] = MainWindow.colorBkgOnFocus;
                    }
                    // The whole background array is handed to the parent window property after the
                    // element is changed.
                    parentWindow.BackgroundColorSnd = MainWindow.ObjViewModelLoopCalc.backgroundColorSnd;
                }
            }
            else if (inpIndx == 6)
            {
                // The tone type box is highlighted on focus whatever its current value.
                MainWindow.ObjViewModelLoopCalc.backgroundColorTT[MainWindow.AllDevices.LoopChoosen] = MainWindow.colorBkgOnFocus;
                parentWindow.BackgroundColorTT = MainWindow.ObjViewModelLoopCalc.backgroundColorTT;
            }

            // Text at focus time is kept as the rollback value that calcSounders restores when a
            // sounder count fails validation.
            parentWindow.TabsTextPrev[3] = (sender as TextBox).Text;
        }

        /// <summary>
        /// TextBox lost focus event handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {

            // inpIndx and arrIndx still hold the values parsed when this box got focus.
            if (inpIndx == 3)
            {
                // An inactive count box goes back from the focus highlight to pass colors, using
                // the same paired/unpaired index rule as GotFocus.
                if ((sender as TextBox).Background != MainWindow.colorBkgActTxtb)
                {
                    if (MainWindow.AllDevices.ArraySounders[arrIndx, 7] == "1")
                    {
                        MainWindow.ObjViewModelLoopCalc.foregroundColorSnd[MainWindow.AllDevices.LoopChoosen][arrIndx / 2] = MainWindow.colorFrgPassTxtb;
                        MainWindow.ObjViewModelLoopCalc.backgroundColorSnd[MainWindow.AllDevices.LoopChoosen][arrIndx / 2] = MainWindow.colorBkgPassTxtb;
                    }
                    else
                    {
                        MainWindow.ObjViewModelLoopCalc.foregroundColorSnd[MainWindow.AllDevices.LoopChoosen][arrIndx - 12] = MainWindow.colorFrgPassTxtb;
                        MainWindow.ObjViewModelLoopCalc.backgroundColorSnd[MainWindow.AllDevices.LoopChoosen][arrIndx - 12] = MainWindow.colorBkgPassTxtb;
                    }
                    parentWindow.ForegroundColorSnd = MainWindow.ObjViewModelLoopCalc.foregroundColorSnd;
                    parentWindow.BackgroundColorSnd = MainWindow.ObjViewModelLoopCalc.backgroundColorSnd;
                    // Returning here skips the tone type branch; a count box with active colors
                    // falls through and changes nothing.
                    return;
                }
            }

            else if (inpIndx == 6)
            {
                // An empty tone box is filled with the Pulses value and recalculated, so the loop
                // never keeps a blank tone type after focus leaves.
                if ((sender as TextBox).Text.Length == 0)
                {
                    (sender as TextBox).Text = ((int)ModelSounder.ToneTypes.Pulses).ToString();
                    calcSounders(sender);
                }

                // The Pulses value is shown in the thick font weight and any other non-empty value
                // in the light one; both use the default tone background, which replaces the focus
                // highlight.
                if ((sender as TextBox).Text == ((int)ModelSounder.ToneTypes.Pulses).ToString())
                {
                    MainWindow.ObjViewModelLoopCalc.backgroundColorTT[MainWindow.AllDevices.LoopChoosen] = MainWindow.colorBkgDefaultTT;
                    MainWindow.ObjViewModelLoopCalc.fontWeightTT[MainWindow.AllDevices.LoopChoosen] = MainWindow.fontWeightThick;
                }

                else if ((sender as TextBox).Text.Length > 0)
                {
                    MainWindow.ObjViewModelLoopCalc.backgroundColorTT[MainWindow.AllDevices.LoopChoosen] = MainWindow.colorBkgDefaultTT;
                    MainWindow.ObjViewModelLoopCalc.fontWeightTT[MainWindow.AllDevices.LoopChoosen] = MainWindow.fontWeightLight;
                }

                // Background and font weight arrays are published together so the tone box styling
                // updates as one.
                parentWindow.BackgroundColorTT = MainWindow.ObjViewModelLoopCalc.backgroundColorTT;
                parentWindow.FontWeightTT = MainWindow.ObjViewModelLoopCalc.fontWeightTT;

            }

        }

        /// <summary>
        /// TextBox preview KeyDown event handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_PreviewKeyDown(object sender,KeyEventArgs e)
        {
            // A box showing the zero placeholder is cleared on the first real key, so typing
            // replaces the zero instead of appending to it. Tab, Shift and the left and right
            // arrows are excluded so moving through the fields does not wipe them.
            if ((sender as TextBox).Text == MainWindow.ZERO_INT_FORMAT
                && e.Key != Key.Tab
                && e.Key != Key.LeftShift
                && e.Key != Key.RightShift
                && e.Key != Key.Left
                && e.Key != Key.Right)
            {
                (sender as TextBox).Clear();
            }

            // Marks that real key input reached this box, which calcSounders checks before
            // accepting a sounder count.
            previewPassed = true;
        }

        /// <summary>
        /// Validate input values, propagate changes into calculation algorithm and shows results.
        /// </summary>
        /// <param name="sender"></param>
        private void calcSounders(object sender)
        {
            // sStr is the working copy that is parsed below; the box text itself may be rewritten
            // by clamping or rollback.
            string sStr = (sender as TextBox).Text;

            // Empty text or a single space is replaced with the zero placeholder and skips
            // validation, so clearing a box counts as zero.
            if (sStr.Length == 0 || sStr == " ")
            {
                (sender as TextBox).Text = MainWindow.ZERO_INT_FORMAT;
                sStr=MainWindow.ZERO_INT_FORMAT;
            }

            else
            {
                // A count is rejected if ValidateValues fails for this loop, row and text, if
                // TooManySeparators reports true, or if no preview keydown came before this call.
                if (inpIndx == 3)
                {
                    if (!MainWindow.ValidateValues(MainWindow.AllDevices.LoopChoosen, sInpIndx, sArrayIndx, sStr)
                        || MainWindow.TooManySeparators(sStr, 0) || previewPassed == false)
                    {
                        (sender as TextBox).Text = parentWindow.TabsTextPrev[3];
                        (sender as TextBox).CaretIndex = (sender as TextBox).Text.Length;
                        (sender as TextBox).ScrollToEnd();
                        // The rejected text is replaced by the value saved at focus, the caret
                        // moves to its end and the display array gets the restored text, with no
                        // counter or calculation change.
                        previewPassed = false;
                        MainWindow.ObjViewModelLoopCalc.displaySounderCounter[MainWindow.AllDevices.LoopChoosen][MainWindow.SounderDisplayIndx(arrIndx)] = (sender as TextBox).Text;
                        parentWindow.DisplaySounderCounter = MainWindow.ObjViewModelLoopCalc.displaySounderCounter;
                        return;
                    }
                }

                // A tone type must pass ModelHardware.IsValidInt and must not have too many
                // separators.
                if (inpIndx == 6)
                {
                    // A rejected tone type leaves the box empty, restyles it, copies the empty
                    // text to the display array and returns without touching AllDevices.ToneType
                    // or running any calculation.
                    if (!ModelHardware.IsValidInt(sStr) || MainWindow.TooManySeparators(sStr, 0))
                    {
                        (sender as TextBox).Text = "";

                        if ((sender as TextBox).Text == ((int)ModelSounder.ToneTypes.Pulses).ToString())
                        {
                            MainWindow.ObjViewModelLoopCalc.backgroundColorTT[MainWindow.AllDevices.LoopChoosen] = MainWindow.colorBkgDefaultTT;
                            MainWindow.ObjViewModelLoopCalc.fontWeightTT[MainWindow.AllDevices.LoopChoosen] = MainWindow.fontWeightThick;
                        }

                        else if ((sender as TextBox).Text.Length > 0)
                        {
                            MainWindow.ObjViewModelLoopCalc.backgroundColorTT[MainWindow.AllDevices.LoopChoosen] = MainWindow.colorBkgDefaultTT;
                            MainWindow.ObjViewModelLoopCalc.fontWeightTT[MainWindow.AllDevices.LoopChoosen] = MainWindow.fontWeightLight;
                        }

                        else
                        {
                            MainWindow.ObjViewModelLoopCalc.backgroundColorTT[MainWindow.AllDevices.LoopChoosen] = MainWindow.colorBkgOnFocus;
                        }

                        // Tone styling and tone display are published before the early return so
                        // the emptied box shows at once.
                        parentWindow.BackgroundColorTT = MainWindow.ObjViewModelLoopCalc.backgroundColorTT;
                        parentWindow.FontWeightTT = MainWindow.ObjViewModelLoopCalc.fontWeightTT;

                        MainWindow.ObjViewModelLoopCalc.displayToneType[MainWindow.AllDevices.LoopChoosen] = (sender as TextBox).Text;
                        parentWindow.DisplayToneType = MainWindow.ObjViewModelLoopCalc.displayToneType;
                        return;
                    }
                }

            }

            // The flag is cleared here so the next count needs a fresh key press in preview.
            previewPassed = false;
            // The other decimal separator is turned into the OS one before parsing, so either
            // separator is read the same way.
            double dCnt = double.Parse(sStr.Replace(MainWindow.OTHER_DECIMAL_SEPARATOR_STR, MainWindow.OS_DECIMAL_SEPARATOR_STR));

            //Count all sounders for this Loop. Substract sounders from previous calculation.
            if (inpIndx == 3)
            {
                if (MainWindow.AllDevices.ArraySounders[arrIndx, 7] == "0")
                {
                    // An unpaired row holds its count in one slot.
                    MainWindow.AllDevices.CountSounders[MainWindow.AllDevices.LoopChoosen] -= MainWindow.AllDevices.CounterSounders[MainWindow.AllDevices.LoopChoosen, arrIndx];
                }

                else
                {
                    // A paired row may hold its count in either of its two slots, so both are
                    // subtracted.
                    MainWindow.AllDevices.CountSounders[MainWindow.AllDevices.LoopChoosen] -= MainWindow.AllDevices.CounterSounders[MainWindow.AllDevices.LoopChoosen, arrIndx];
                    MainWindow.AllDevices.CountSounders[MainWindow.AllDevices.LoopChoosen] -= MainWindow.AllDevices.CounterSounders[MainWindow.AllDevices.LoopChoosen, arrIndx+1];
                }

                // The running sum is floored at 0 in case the subtraction takes it below zero.
                if (MainWindow.AllDevices.CountSounders[MainWindow.AllDevices.LoopChoosen] < 0)
                {
                    MainWindow.AllDevices.CountSounders[MainWindow.AllDevices.LoopChoosen] = 0;
                }

                // Only a non-empty box is checked against the device limit.
                if ((sender as TextBox).Text.Length > 0)
                {
                    // Total devices on the loop, including this entry, must not exceed 250. When
                    // it would, the entry is cut to the space left. For example, with 240 devices
                    // of which this row holds 5 (in either slot of a paired row), the box becomes
                    // 250 - (240 - 5) = 15.
                    if ((int)dCnt
                        + MainWindow.AllDevices.CountDetectors[MainWindow.AllDevices.LoopChoosen]
                        + MainWindow.AllDevices.CountModules[MainWindow.AllDevices.LoopChoosen]
                        + MainWindow.AllDevices.CountAccessories[MainWindow.AllDevices.LoopChoosen]
                        + MainWindow.AllDevices.CountSounders[MainWindow.AllDevices.LoopChoosen] > ModelHardware.DevNumb)
                    {
                        (sender as TextBox).Text = (ModelHardware.DevNumb
                            - (MainWindow.AllDevices.CountAllDevices[MainWindow.AllDevices.LoopChoosen] - MainWindow.AllDevices.CounterSounders[MainWindow.AllDevices.LoopChoosen, arrIndx]
                            - (MainWindow.AllDevices.ArraySounders[arrIndx, 7] == "1" ? MainWindow.AllDevices.CounterSounders[MainWindow.AllDevices.LoopChoosen, arrIndx + 1] : 0))).ToString();
                        // dCnt is parsed again from the cut text so the stored counter matches
                        // what the box shows.
                        dCnt = double.Parse((sender as TextBox).Text.Replace(MainWindow.OTHER_DECIMAL_SEPARATOR_STR, MainWindow.OS_DECIMAL_SEPARATOR_STR));
                    }

                    else
                    {
                        (sender as TextBox).Text = dCnt.ToString();
                    }

                }
            }

            //Store tone type.
            else if (inpIndx == 6)
            {
                // The tone type is held between 1 and 32 and the tooltip flag is raised when
                // clamping happens, so typing 40 leaves 32 in the box and 0 leaves 1.
                if ((int)dCnt < 1)
                {
                    (sender as TextBox).Text = 1.ToString();
                    MainWindow.ObjViewModelLoopCalc._explicitToneTypeTooltipVisibility = true;
                }
                else if ((int)dCnt > 32)
                {
                    (sender as TextBox).Text = 32.ToString();
                    MainWindow.ObjViewModelLoopCalc._explicitToneTypeTooltipVisibility = true;
                }
                    

                // The box now holds an integer, so it is parsed without separator replacement and
                // stored as the loop's tone type.
                dCnt = double.Parse((sender as TextBox).Text);
                MainWindow.AllDevices.ToneType[MainWindow.AllDevices.LoopChoosen] = (int)dCnt;
                // The tooltip flag goes to the parent window and is then reset, so only the entry
                // that was clamped shows the tooltip.
                parentWindow.ExplicitToneTypeTooltipVisibility = MainWindow.ObjViewModelLoopCalc._explicitToneTypeTooltipVisibility;
                MainWindow.ObjViewModelLoopCalc._explicitToneTypeTooltipVisibility = false;
            }

            //Store sounder counter array.
            if (inpIndx == 3)
            {
                // A paired row keeps its count in slot arrIndx when the loop's tone type is Pulses
                // and in arrIndx + 1 otherwise, with the other slot zeroed; with row 4, a count of
                // 7 and a non-Pulses tone, slot 5 becomes 7 and slot 4 becomes 0.
                if (MainWindow.AllDevices.ArraySounders[arrIndx, 7] == "1")
                {
                    if (MainWindow.AllDevices.ToneType[MainWindow.AllDevices.LoopChoosen] == (int)ModelSounder.ToneTypes.Pulses)
                    {
                        MainWindow.AllDevices.CounterSounders[MainWindow.AllDevices.LoopChoosen, arrIndx + 1] = 0;
                        MainWindow.AllDevices.CounterSounders[MainWindow.AllDevices.LoopChoosen, arrIndx] = (int)dCnt;
                    }

                    else
                    {
                        MainWindow.AllDevices.CounterSounders[MainWindow.AllDevices.LoopChoosen, arrIndx + 1] = (int)dCnt;
                        MainWindow.AllDevices.CounterSounders[MainWindow.AllDevices.LoopChoosen, arrIndx] = 0;
                    }
                }

                else
                {
                    MainWindow.AllDevices.CounterSounders[MainWindow.AllDevices.LoopChoosen, arrIndx] = (int)dCnt;
                }

                // SounderDisplayIndx maps the array row to its place in the display array for this
                // loop.
                MainWindow.ObjViewModelLoopCalc.displaySounderCounter[MainWindow.AllDevices.LoopChoosen][MainWindow.SounderDisplayIndx(arrIndx)] = dCnt.ToString();
                parentWindow.DisplaySounderCounter = MainWindow.ObjViewModelLoopCalc.displaySounderCounter;
            }

            else if (inpIndx == 6)
            {
                // A tone type change can move stored counts between the slots of each paired row.
                int iTempCounter = 0;

                // Steps over rows 0 to 42 two at a time; only rows whose column 7 is "1" are
                // moved.
                for (int j = 0; j < 44; j += 2)
                {
                    if (MainWindow.AllDevices.ArraySounders[j, 7] == "1")
                    {
                        // Under Pulses a count waiting in the second slot moves to the first slot.
                        if (MainWindow.AllDevices.ToneType[MainWindow.AllDevices.LoopChoosen] == (int)ModelSounder.ToneTypes.Pulses
                            && MainWindow.AllDevices.CounterSounders[MainWindow.AllDevices.LoopChoosen, j + 1] > 0)
                        {
                            iTempCounter = MainWindow.AllDevices.CounterSounders[MainWindow.AllDevices.LoopChoosen, j + 1];
                            MainWindow.AllDevices.CounterSounders[MainWindow.AllDevices.LoopChoosen, j + 1] = 0;
                            MainWindow.AllDevices.CounterSounders[MainWindow.AllDevices.LoopChoosen, j] = iTempCounter;
                            MainWindow.ObjViewModelLoopCalc.displaySounderCounter[MainWindow.AllDevices.LoopChoosen][MainWindow.SounderDisplayIndx(j)] = iTempCounter.ToString();
                            parentWindow.DisplaySounderCounter = MainWindow.ObjViewModelLoopCalc.displaySounderCounter;
                        }

                        else if (MainWindow.AllDevices.ToneType[MainWindow.AllDevices.LoopChoosen] != (int)ModelSounder.ToneTypes.Pulses
                            && MainWindow.AllDevices.CounterSounders[MainWindow.AllDevices.LoopChoosen, j] > 0)
                        {
                            iTempCounter = MainWindow.AllDevices.CounterSounders[MainWindow.AllDevices.LoopChoosen, j];
                            MainWindow.AllDevices.CounterSounders[MainWindow.AllDevices.LoopChoosen, j + 1] = iTempCounter;
                            MainWindow.AllDevices.CounterSounders[MainWindow.AllDevices.LoopChoosen, j] = 0;
                            MainWindow.ObjViewModelLoopCalc.displaySounderCounter[MainWindow.AllDevices.LoopChoosen][MainWindow.SounderDisplayIndx(j)] = iTempCounter.ToString();
                            parentWindow.DisplaySounderCounter = MainWindow.ObjViewModelLoopCalc.displaySounderCounter;
                        }
                    }
                }

                // The tone box value is published only after the counters are rearranged.
                MainWindow.ObjViewModelLoopCalc.displayToneType[MainWindow.AllDevices.LoopChoosen] = dCnt.ToString();
                parentWindow.DisplayToneType = MainWindow.ObjViewModelLoopCalc.displayToneType;
            }

            //Count sounders and all devices.
            MainWindow.AllDevices.CountSounders[MainWindow.AllDevices.LoopChoosen] = MainWindow.SumarizeDevices(MainWindow.AllDevices.CounterSounders, MainWindow.AllDevices.LoopChoosen);

            // The loop total adds detectors, modules, accessories and sounders and is the value
            // the limit check reads on the next entry.
            MainWindow.AllDevices.CountAllDevices[MainWindow.AllDevices.LoopChoosen] = MainWindow.AllDevices.CountDetectors[MainWindow.AllDevices.LoopChoosen]
                + MainWindow.AllDevices.CountModules[MainWindow.AllDevices.LoopChoosen]
                + MainWindow.AllDevices.CountAccessories[MainWindow.AllDevices.LoopChoosen]
                + MainWindow.AllDevices.CountSounders[MainWindow.AllDevices.LoopChoosen];

            // Reaching DevNumb as well as exceeding it turns the total label to the error color.
            if (MainWindow.AllDevices.CountAllDevices[MainWindow.AllDevices.LoopChoosen] >= ModelHardware.DevNumb)
            {
                parentWindow.colorFrgAllDevicesLbl[MainWindow.AllDevices.LoopChoosen] = MainWindow.colorFrgError;
            }

            else
            {
                parentWindow.colorFrgAllDevicesLbl[MainWindow.AllDevices.LoopChoosen] = parentWindow.colorFrgActBtn;
            }

            // The whole label color array is published, then the total is written as text to the
            // display array.
            parentWindow.ForegroundAllDevicesLbl = parentWindow.colorFrgAllDevicesLbl;

            MainWindow.ObjViewModelLoopCalc.displayAllDevicesCount[MainWindow.AllDevices.LoopChoosen] = MainWindow.AllDevices.CountAllDevices[MainWindow.AllDevices.LoopChoosen].ToString();
            parentWindow.DisplayAllDevicesCount = MainWindow.ObjViewModelLoopCalc.displayAllDevicesCount;


            // A count box holding the zero placeholder gets pass colors with the focus background;
            // any other value gets the active colors, which GotFocus and LostFocus then leave
            // alone.
            if (inpIndx == 3)
            {
                //switch background color
                if ((sender as TextBox).Text == MainWindow.ZERO_INT_FORMAT)
                {
                    if (MainWindow.AllDevices.ArraySounders[arrIndx, 7] == "1")
                    {
                        MainWindow.ObjViewModelLoopCalc.foregroundColorSnd[MainWindow.AllDevices.LoopChoosen][arrIndx / 2] = MainWindow.colorFrgPassTxtb;
                        MainWindow.ObjViewModelLoopCalc.backgroundColorSnd[MainWindow.AllDevices.LoopChoosen][arrIndx / 2] = MainWindow.colorBkgOnFocus;
                    }
                    else
                    {
                        MainWindow.ObjViewModelLoopCalc.foregroundColorSnd[MainWindow.AllDevices.LoopChoosen][arrIndx - 12] = MainWindow.colorFrgPassTxtb;
                        MainWindow.ObjViewModelLoopCalc.backgroundColorSnd[MainWindow.AllDevices.LoopChoosen][arrIndx - 12] = MainWindow.colorBkgOnFocus;
                    }

                }

                else
                {
                    if (MainWindow.AllDevices.ArraySounders[arrIndx, 7] == "1")
                    {
                        MainWindow.ObjViewModelLoopCalc.foregroundColorSnd[MainWindow.AllDevices.LoopChoosen][arrIndx / 2] = MainWindow.colorFrgActTxtb;
                        MainWindow.ObjViewModelLoopCalc.backgroundColorSnd[MainWindow.AllDevices.LoopChoosen][arrIndx / 2] = MainWindow.colorBkgActTxtb;
                    }
                    else
                    {
                        MainWindow.ObjViewModelLoopCalc.foregroundColorSnd[MainWindow.AllDevices.LoopChoosen][arrIndx - 12] = MainWindow.colorFrgActTxtb;
                        MainWindow.ObjViewModelLoopCalc.backgroundColorSnd[MainWindow.AllDevices.LoopChoosen][arrIndx - 12] = MainWindow.colorBkgActTxtb;
                    }

                }

                // Foreground and background arrays are both published because both may have
                // changed.
                parentWindow.ForegroundColorSnd = MainWindow.ObjViewModelLoopCalc.foregroundColorSnd;
                parentWindow.BackgroundColorSnd = MainWindow.ObjViewModelLoopCalc.backgroundColorSnd;
            }

            else if (inpIndx == 6)
            {
                // Same tone box styling as in LostFocus, with an empty box getting the focus
                // background.
                if ((sender as TextBox).Text == ((int)ModelSounder.ToneTypes.Pulses).ToString())
                {
                    MainWindow.ObjViewModelLoopCalc.backgroundColorTT[MainWindow.AllDevices.LoopChoosen] = MainWindow.colorBkgDefaultTT;
                    MainWindow.ObjViewModelLoopCalc.fontWeightTT[MainWindow.AllDevices.LoopChoosen] = MainWindow.fontWeightThick;
                }

                else if ((sender as TextBox).Text.Length > 0)
                {
                    MainWindow.ObjViewModelLoopCalc.backgroundColorTT[MainWindow.AllDevices.LoopChoosen] = MainWindow.colorBkgDefaultTT;
                    MainWindow.ObjViewModelLoopCalc.fontWeightTT[MainWindow.AllDevices.LoopChoosen] = MainWindow.fontWeightLight;
                }

                else
                {
                    MainWindow.ObjViewModelLoopCalc.backgroundColorTT[MainWindow.AllDevices.LoopChoosen] = MainWindow.colorBkgOnFocus;
                }

                parentWindow.BackgroundColorTT = MainWindow.ObjViewModelLoopCalc.backgroundColorTT;
                parentWindow.FontWeightTT = MainWindow.ObjViewModelLoopCalc.fontWeightTT;
            }



            // The loop calculation runs for the chosen loop and output with the input index that
            // changed and the parent window's calc starter entry for that output.
            parentWindow.ObjModelLoopCalc.Calculate(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut, inpIndx,
                                                    parentWindow.DisplayCsRcCalcStarter[MainWindow.AllDevices.LoopChoosenOut]);

            // Loop results are shown, then the battery calculation runs on those results and the
            // display is refreshed again.
            parentWindow.DisplayCalcResults(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut);

            parentWindow.ObjModelBattCalc.Calculate();

            parentWindow.DisplayCalcResults(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut);

            // The accepted text becomes the new rollback value for the next rejected entry.
            parentWindow.TabsTextPrev[3] = (sender as TextBox).Text;
            return;
        }

        /// <summary>
        /// TextBox KeyUp event handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Navigation keys move between fields and must not start a recalculation or reset the
            // message flags.
            if (e.Key == Key.Left
                || e.Key == Key.Right
                || e.Key == Key.Tab
                || e.Key == Key.LeftShift
                || e.Key == Key.RightShift)
            {
                return;
            }

            // Every message box flag is set again and CalcResultBatt is set to -1 before the
            // recalculation.
            for (int i = 0; i < parentWindow.ShowMessageBoxes.Length; i++)
            {
                parentWindow.ShowMessageBoxes[i] = true;
                ModelHardware.CalcResultBatt = -1;
            }

            // An emptied box shows the zero placeholder before calcSounders parses it.
            if ((sender as TextBox).Text.Length == 0)
            {
                (sender as TextBox).Text = MainWindow.ZERO_INT_FORMAT;
            }

            // Every other key release recalculates with the box's current text.
            calcSounders(sender);

        }

    }
}
