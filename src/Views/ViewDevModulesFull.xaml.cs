/*
 * Handles typing into a loop view's module, accessory and devices-per-WEA count boxes, and keeps
 * the shared counters in MainWindow.AllDevices and the view-model display, colour and tooltip
 * arrays in step with the text. Each box's Tag holds an input index, an array index and a loop
 * number. GotFocus parses the Tag into fields that KeyDown, KeyUp and LostFocus then read, so a
 * box must get focus before its key events are meaningful. KeyDown builds the text the key would
 * give, validates and clamps it, takes the cell's old count out of the loop total and leaves the
 * result in sValue. KeyUp writes sValue into the box, stores the new count, rebuilds the totals,
 * recolours the boxes and reruns the loop and battery calculations.
 */
using LoopCalc.Models;
using LoopCalc.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Brushes = System.Windows.Media.Brushes;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;
using MessageBox = System.Windows.MessageBox;

namespace LoopCalc.Views {
    public partial class ViewDevModulesFull : UserControl {

        /// <summary>
        /// Set in the Loaded handler and used by every handler without a null check, so no key or
        /// focus handler may run before Loaded has found the MainWindow.
        /// </summary>
        MainWindow parentWindow;

        /// <summary>
        /// Raw Tag text of the focused box, kept only as the input to ParseCommandParamFull.
        /// </summary>
        string param;
        /// <summary>
        /// The three string parts are filled by ParseCommandParamFull. sInpIndx and sArrayIndx are
        /// also passed unparsed to ValidateValues in KeyDown.
        /// </summary>
        string sInpIndx;
        string sArrayIndx;
        string sLoopNr;
        /// <summary>
        /// Hands the candidate text from KeyDown to KeyUp. An empty value here tells KeyUp that
        /// KeyDown produced nothing, so it must read the box text instead.
        /// </summary>
        string sValue;
        /// <summary>
        /// loopNr and loopNrOut always hold the same value, because GotFocus sets both from one
        /// parse. Both are passed on to the calculation and result display calls.
        /// </summary>
        int loopNr;
        int loopNrOut;
        /// <summary>
        /// Selects which counter, display and colour arrays a box edits. Index 1 uses the module
        /// arrays, 2 the accessory arrays and 9 the devices-per-WEA arrays in the battery view
        /// model. Any other index changes no counter.
        /// </summary>
        int inpIndx;
        /// <summary>
        /// Column within the loop row. Module columns 18 and 19 also drive WEA columns 0 and 1
        /// (arrIndx - 18). A devices-per-WEA column c feeds back into module column c + 18.
        /// </summary>
        int arrIndx;
        /// <summary>
        /// Numeric form of sValue. It is reparsed after each rewrite of sValue, and KeyUp casts it
        /// to int when storing.
        /// </summary>
        double value;
        /// <summary>
        /// Character that GetCharFromKey returns for the pressed key, inserted into a copy of the
        /// box text.
        /// </summary>
        string chFromDown;

        public ViewDevModulesFull()
        {
            InitializeComponent();
            // The MainWindow is looked up on Loaded rather than in the constructor, since
            // Window.GetWindow has no window to return before the control is placed in one.
            Loaded += (s, e) =>
            {
                parentWindow = Window.GetWindow(this) as MainWindow;
                // Every handler needs a MainWindow host. Under any other host the error is shown
                // and the hosting window is closed.
                if (parentWindow == null)
                {
                    MessageBox.Show(Application.Current.Resources["msg_RefError"].ToString(), Application.Current.Resources["cap_FatalError"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                    Window.GetWindow(this).Close();
                    return;
                }
                // Only text boxes in the visual tree at load time get the handler.
                foreach (System.Windows.Controls.TextBox t in MainWindow.FindVisualChildren<System.Windows.Controls.TextBox>(this))
                {
                    DataObject.AddCopyingHandler(t, (tb, args) =>
                    {
                        // Only drag-drop copies are cancelled. Clipboard copies go through
                        // unchanged.
                        if (args.IsDragDrop)
                        {
                            args.CancelCommand();
                        }
                        return;
                    });
                }
            };
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // The Tag must be non-null and in the form ParseCommandParamFull expects. Each of its
            // three parts must parse as an int, or int.Parse throws here.
            param = (sender as TextBox).Tag.ToString();
            MainWindow.ParseCommandParamFull(param, ref sInpIndx, ref sArrayIndx, ref sLoopNr);
            // The parsed loop number is written into the four loop indices at once; LostFocus
            // indexes CounterDevPerWEA with the shared AllDevices.LoopChoosen.
            loopNr = loopNrOut = MainWindow.AllDevices.LoopChoosen = MainWindow.AllDevices.LoopChoosenOut = int.Parse(sLoopNr);
            inpIndx = int.Parse(sInpIndx);
            arrIndx = int.Parse(sArrayIndx);
            // Boxes that already show the active background, which KeyUp gives to non-zero values,
            // keep it. Only passive boxes switch to the focus colour.
            if ((sender as TextBox).Background != MainWindow.colorBkgActTxtb)
            {
                if (inpIndx == 1)
                {
                    MainWindow.ObjViewModelLoopCalc.backgroundColorMod[loopNr][arrIndx] = MainWindow.colorBkgOnFocus;
                    // After each change, the changed array is assigned to the matching MainWindow
                    // property. The same pattern is used for every colour, display and visibility
                    // array in this file.
                    parentWindow.BackgroundColorMod = MainWindow.ObjViewModelLoopCalc.backgroundColorMod;
                }
                else if (inpIndx == 2)
                {
                    MainWindow.ObjViewModelLoopCalc.backgroundColorAcc[loopNr][arrIndx] = MainWindow.colorBkgOnFocus;
                    parentWindow.BackgroundColorAcc = MainWindow.ObjViewModelLoopCalc.backgroundColorAcc;
                }
                else if (inpIndx == 9)
                {
                    MainWindow.ObjViewModelBattery._backColorDevPerWEA[loopNr][arrIndx] = MainWindow.colorBkgOnFocus;
                    parentWindow.BackColorDevPerWEA = MainWindow.ObjViewModelBattery._backColorDevPerWEA;
                }
            }
            // Stores the text that KeyDown and KeyUp restore when input is rejected.
            // Devices-per-WEA boxes share slot 1 with module boxes, and accessory boxes use slot
            // 2.
            if (inpIndx == 1 || inpIndx == 9)
            {
                parentWindow.TabsTextPrev[1] = (sender as System.Windows.Controls.TextBox).Text;
            }
            else if (inpIndx == 2)
            {
                parentWindow.TabsTextPrev[2] = (sender as System.Windows.Controls.TextBox).Text;
            }
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Mirrors GotFocus: only boxes without the active background drop the focus colour.
            if ((sender as TextBox).Background != MainWindow.colorBkgActTxtb)
            {
                if (inpIndx == 1)
                {
                    MainWindow.ObjViewModelLoopCalc.backgroundColorMod[loopNr][arrIndx] = MainWindow.colorBkgPassTxtb;
                    parentWindow.BackgroundColorMod = MainWindow.ObjViewModelLoopCalc.backgroundColorMod;
                }
                else if (inpIndx == 2)
                {
                    MainWindow.ObjViewModelLoopCalc.backgroundColorAcc[loopNr][arrIndx] = MainWindow.colorBkgPassTxtb;
                    parentWindow.BackgroundColorAcc = MainWindow.ObjViewModelLoopCalc.backgroundColorAcc;
                }
                else if (inpIndx == 9)
                {
                    // A devices-per-WEA box with a zero count is marked with the error colour when
                    // focus leaves. LoopChoosen was set equal to loopNr in GotFocus.
                    if (MainWindow.AllDevices.CounterDevPerWEA[MainWindow.AllDevices.LoopChoosen, arrIndx] == 0)
                    {
                        MainWindow.ObjViewModelBattery._backColorDevPerWEA[loopNr][arrIndx] = MainWindow.colorBkgError;
                    }
                    else
                    {
                        MainWindow.ObjViewModelBattery._backColorDevPerWEA[loopNr][arrIndx] = MainWindow.colorBkgPassTxtb;
                    }
                    parentWindow.BackColorDevPerWEA = MainWindow.ObjViewModelBattery._backColorDevPerWEA;
                }
            }
            // Shows the loop of the box that just lost focus.
            MainWindow.ObjViewModelBattery.displayLoopChoosen = loopNr.ToString();
            parentWindow.DisplayLoopChoosen = MainWindow.ObjViewModelBattery.displayLoopChoosen;
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Cleared first, so that an early return for a modifier or caret key leaves sValue
            // empty, and KeyUp then falls back to the box text.
            sValue = "";
            // A box that shows only the zero text is cleared, so a typed digit replaces the zero
            // instead of being appended to it; the caret keys and Shift, which KeyUp skips, keep it.
            if ((sender as TextBox).Text == MainWindow.ZERO_INT_FORMAT && e.Key != Key.Left && e.Key != Key.Right && e.Key != Key.LeftShift && e.Key != Key.RightShift)
            {
                (sender as TextBox).Clear();
            }
            // Ctrl alone, the caret keys and Shift change no text, and KeyUp skips them without
            // rebuilding the totals, so none of them may take this cell out of the totals here.
            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl || e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.LeftShift || e.Key == Key.RightShift)
            {
                return;
            }
            // Sets every message-box flag to true and resets the battery result to -1 on each
            // text-changing key.
            for (int a = 0; a < parentWindow.ShowMessageBoxes.Length; a++)
            {
                parentWindow.ShowMessageBoxes[a] = true;
                ModelHardware.CalcResultBatt = -1;
            }
            // Builds the candidate text from the key before the box itself changes, so it can be
            // checked and clamped first.
            chFromDown = MainWindow.GetCharFromKey(e.Key);
            // With no selection the character goes in at the caret. With a selection the typed
            // character replaces the selected part of the text.
            if ((sender as TextBox).SelectionLength == 0)
            {
                sValue = (sender as TextBox).Text.Insert((sender as TextBox).CaretIndex, chFromDown);
            }
            else
            {
                sValue = (sender as TextBox).Text.Remove((sender as TextBox).SelectionStart, (sender as TextBox).SelectionLength).Insert((sender as TextBox).SelectionStart, chFromDown);
            }
            // An empty or single-space candidate is taken as zero instead of being validated.
            if (sValue.Length == 0 || sValue == " ")
            {
                sValue = MainWindow.ZERO_INT_FORMAT;
            }
            else
            {
                // Rejected text, whether ValidateValues fails or TooManySeparators finds too many
                // separators, puts back the text saved in GotFocus or by the last KeyUp. The
                // display array is updated to match, and no counter is touched.
                if (!MainWindow.ValidateValues(loopNr, sInpIndx, sArrayIndx, sValue) || MainWindow.TooManySeparators(sValue, 0))
                {
                    (sender as TextBox).Text = parentWindow.TabsTextPrev[1];
                    if (inpIndx == 1)
                    {
                        (sender as TextBox).Text = parentWindow.TabsTextPrev[1];
                        // The module display array is changed here but handed to MainWindow only
                        // after the branch, together with the caret reset.
                        MainWindow.ObjViewModelLoopCalc.displayModuleCounter[loopNr][arrIndx] = (sender as TextBox).Text;
                    }
                    else if (inpIndx == 2)
                    {
                        (sender as TextBox).Text = parentWindow.TabsTextPrev[2];
                        MainWindow.ObjViewModelLoopCalc.displayAccessoryCounter[loopNr][arrIndx] = (sender as TextBox).Text;
                        parentWindow.DisplayAccessoryCounter = MainWindow.ObjViewModelLoopCalc.displayAccessoryCounter;
                    }
                    else if (inpIndx == 9)
                    {
                        (sender as TextBox).Text = parentWindow.TabsTextPrev[1];
                        MainWindow.ObjViewModelBattery._displayDevPerWEACounter[loopNr][arrIndx] = (sender as TextBox).Text;
                        parentWindow.DisplayDevPerWEACounter = MainWindow.ObjViewModelBattery._displayDevPerWEACounter;
                    }
                    (sender as TextBox).CaretIndex = (sender as TextBox).Text.Length;
                    (sender as TextBox).ScrollToEnd();
                    parentWindow.DisplayModuleCounter = MainWindow.ObjViewModelLoopCalc.displayModuleCounter;
                    // KeyUp writes sValue into the box, so it gets the restored text, not the rejected one.
                    sValue = (sender as TextBox).Text;
                    return;
                }
            }
            // The alternate decimal separator is swapped for the OS one, so text typed with either
            // separator parses under the current culture.
            value = double.Parse(sValue.Replace(MainWindow.OTHER_DECIMAL_SEPARATOR_STR, MainWindow.OS_DECIMAL_SEPARATOR_STR));
            if (inpIndx == 1)
            {
                // Takes the cell's old count out of the loop total, so the checks below compare
                // the new value with the rest of the loop. Example: CountModules 30 with this cell
                // at 5 leaves 25. KeyUp later rebuilds the total with the new value.
                MainWindow.AllDevices.CountModules[loopNr] = MainWindow.AllDevices.CountModules[loopNr] - MainWindow.AllDevices.CounterModules[loopNr, arrIndx];
                if (MainWindow.AllDevices.CountModules[loopNr] < 0)
                {
                    MainWindow.AllDevices.CountModules[loopNr] = 0;
                }
                // For the WEA columns, the cross-loop unit total is summed again from CounterWEA,
                // which still holds this cell's old unit count.
                if (arrIndx == 18 || arrIndx == 19)
                {
                    MainWindow.AllDevices.CountAllWEA = MainWindow.SumarizeDevices_AllLoops(MainWindow.AllDevices.CounterWEA);
                    if (MainWindow.AllDevices.CountAllWEA < 0)
                    {
                        MainWindow.AllDevices.CountAllWEA = 0;
                    }
                }
            }
            else if (inpIndx == 2)
            {
                // Same removal for accessories. The result is clamped at zero because column 1 is
                // left out of CountAccessories but can still be subtracted here.
                MainWindow.AllDevices.CountAccessories[loopNr] = MainWindow.AllDevices.CountAccessories[loopNr] - MainWindow.AllDevices.CounterAccessories[loopNr, arrIndx];
                if (MainWindow.AllDevices.CountAccessories[loopNr] < 0)
                {
                    MainWindow.AllDevices.CountAccessories[loopNr] = 0;
                }
            }
            else if (inpIndx == 9)
            {
                // Same removal for the devices-per-WEA total of the loop.
                MainWindow.AllDevices.CountDevPerWEA[loopNr] = MainWindow.AllDevices.CountDevPerWEA[loopNr] - MainWindow.AllDevices.CounterDevPerWEA[loopNr, arrIndx];
                if (MainWindow.AllDevices.CountDevPerWEA[loopNr] < 0)
                {
                    MainWindow.AllDevices.CountDevPerWEA[loopNr] = 0;
                }
            }
            if (sValue.Length > 0)
            {
                if (inpIndx == 1)
                {
                    // Columns 20 and 21 share one cap across all loops. The sum counts both
                    // columns in every other loop and, in the current loop, only the column not
                    // being edited, so the typed value is compared with everything else.
                    if (arrIndx == 20 || arrIndx == 21)
                    {
                        int countOMModules = 0;
                        for (int i = 0; i < (int)ModelHardware.Loops.Number; i++)
                        {
                            if (i == loopNr)
                            {
                                if (arrIndx == 20)
                                {
                                    countOMModules = countOMModules + MainWindow.AllDevices.CounterModules[i, 21];
                                }
                                else if (arrIndx == 21)
                                {
                                    countOMModules = countOMModules + MainWindow.AllDevices.CounterModules[i, 20];
                                }
                            }
                            else
                            {
                                countOMModules = countOMModules + MainWindow.AllDevices.CounterModules[i, 20] + MainWindow.AllDevices.CounterModules[i, 21];
                            }
                        }
                        // The cap depends on PanelType: 20 for types 0 and 1, 5 for type 2, and
                        // none for other types. Example: type 2 with 3 counted elsewhere and 4
                        // typed gives 7 > 5, so the value becomes 2 and the mimic tooltip flag is
                        // set.
                        if (MainWindow.AllDevices.PanelType == 0 && countOMModules + (int)value > 20)
                        {
                            value = 20 - countOMModules;
                            sValue = value.ToString();
                            MainWindow.ObjViewModelLoopCalc._explicitMimicTooltipVisibility = true;
                        }
                        else if (MainWindow.AllDevices.PanelType == 1 && countOMModules + (int)value > 20)
                        {
                            value = 20 - countOMModules;
                            sValue = value.ToString();
                            MainWindow.ObjViewModelLoopCalc._explicitMimicTooltipVisibility = true;
                        }
                        else if (MainWindow.AllDevices.PanelType == 2 && countOMModules + (int)value > 5)
                        {
                            value = 5 - countOMModules;
                            sValue = value.ToString();
                            MainWindow.ObjViewModelLoopCalc._explicitMimicTooltipVisibility = true;
                        }
                    }
                }
                else if (inpIndx == 9)
                {
                    // Devices per WEA are capped by the column's unit count times MaxDevPerWEA and
                    // by the loop's free room. Example: 2 units, MaxDevPerWEA 4 and 10 typed gives
                    // 10 > 8, so the value becomes the smaller of 8 and DevNumb minus
                    // CountAllDevices minus the 2 units.
                    if ((int)value > MainWindow.AllDevices.CounterWEA[loopNr, arrIndx] * MainWindow.AllDevices.MaxDevPerWEA || (int)value > ModelHardware.DevNumb - MainWindow.AllDevices.CountAllDevices[loopNr])
                    {
                        value = Math.Min(MainWindow.AllDevices.CounterWEA[loopNr, arrIndx] * MainWindow.AllDevices.MaxDevPerWEA, ModelHardware.DevNumb - MainWindow.AllDevices.CountAllDevices[loopNr] - MainWindow.AllDevices.CounterWEA[loopNr, arrIndx]);
                        MainWindow.ObjViewModelLoopCalc._explicitDPWEATooltipVisibility = true;
                    }
                    // Rewrites sValue from the number even when no cap applied, so KeyUp shows the
                    // normalised number, not the raw keystroke text.
                    sValue = value.ToString();
                }
                // Each tooltip flag is passed to MainWindow and then cleared, so a tooltip follows
                // only the keystroke that set its flag.
                parentWindow.ExplicitMimicTooltipVisibility = MainWindow.ObjViewModelLoopCalc._explicitMimicTooltipVisibility;
                MainWindow.ObjViewModelLoopCalc._explicitMimicTooltipVisibility = false;
                parentWindow.ExplicitDPWEATooltipVisibility = MainWindow.ObjViewModelLoopCalc._explicitDPWEATooltipVisibility;
                MainWindow.ObjViewModelLoopCalc._explicitDPWEATooltipVisibility = false;
                // Projected device count of the loop with the new value, checked against DevNumb
                // below.
                int count = 0;
                if (inpIndx == 1 || inpIndx == 2)
                {
                    // For columns 18 and 19, a value above MaxWEA is cut to MaxWEA minus the units
                    // in every other WEA cell. Example: MaxWEA 10, CountAllWEA 7 and this cell 3
                    // give 10 - (7 - 3) = 6.
                    if (arrIndx == 18 || arrIndx == 19)
                    {
                        if ((int)value > MainWindow.AllDevices.MaxWEA)
                        {
                            (sender as TextBox).Text = (MainWindow.AllDevices.MaxWEA - (MainWindow.AllDevices.CountAllWEA - MainWindow.AllDevices.CounterWEA[loopNr, arrIndx - 18])).ToString();
                            value = MainWindow.AllDevices.MaxWEA - (MainWindow.AllDevices.CountAllWEA - MainWindow.AllDevices.CounterWEA[loopNr, arrIndx - 18]);
                        }
                    }
                    // The loop totals here exclude this cell's old count, which was removed above,
                    // so adding the value gives the loop total after the edit.
                    count = (int)value + MainWindow.AllDevices.CountDetectors[loopNr] + MainWindow.AllDevices.CountModules[loopNr] + MainWindow.AllDevices.CountAccessories[loopNr] + MainWindow.AllDevices.CountSounders[loopNr];
                    if (arrIndx == 18 || arrIndx == 19)
                    {
                        // Module cells 18 and 19 also carry the devices of their WEA units, so
                        // those devices count toward the loop.
                        count = count + MainWindow.AllDevices.CounterDevPerWEA[loopNr, arrIndx - 18];
                    }
                }
                else if (inpIndx == 9)
                {
                    // For devices per WEA, the units of the column are counted together with the
                    // devices typed for them.
                    count = (int)value + MainWindow.AllDevices.CounterWEA[loopNr, arrIndx] + MainWindow.AllDevices.CountDetectors[loopNr] + MainWindow.AllDevices.CountModules[loopNr] + MainWindow.AllDevices.CountAccessories[loopNr] + MainWindow.AllDevices.CountSounders[loopNr];
                }
                // When the loop would go over DevNumb, sValue becomes the room left for this cell,
                // value is parsed from it, and the method returns.
                if (count > ModelHardware.DevNumb)
                {
                    // Accessory column 1 keeps the typed value even over the limit. KeyUp leaves
                    // that column out of CountAccessories.
                    if (inpIndx == 2 && arrIndx == 1)
                    {
                        sValue = value.ToString();
                        return;
                    }
                    if (inpIndx == 1)
                    {
                        if (arrIndx != 18 && arrIndx != 19)
                        {
                            // CountAllDevices comes from the last KeyUp and still includes this
                            // cell's old count, which is added back. Example: DevNumb 100,
                            // CountAllDevices 95 and this cell at 5 give 100 - (95 - 5) = 10.
                            sValue = (ModelHardware.DevNumb - (MainWindow.AllDevices.CountAllDevices[loopNr] - MainWindow.AllDevices.CounterModules[loopNr, arrIndx])).ToString();
                        }
                        else
                        {
                            // For the WEA columns the limit is MaxWEA instead, with the same
                            // add-back of the cell's old units.
                            sValue = (MainWindow.AllDevices.MaxWEA - (MainWindow.AllDevices.CountAllWEA - MainWindow.AllDevices.CounterWEA[loopNr, arrIndx - 18])).ToString();
                        }
                    }
                    else if (inpIndx == 2)
                    {
                        sValue = (ModelHardware.DevNumb - (MainWindow.AllDevices.CountAllDevices[loopNr] - MainWindow.AllDevices.CounterAccessories[loopNr, arrIndx])).ToString();
                    }
                    else if (inpIndx == 9)
                    {
                        sValue = Math.Min(MainWindow.AllDevices.CounterWEA[loopNr, arrIndx] * MainWindow.AllDevices.MaxDevPerWEA, ModelHardware.DevNumb - MainWindow.AllDevices.CountAllDevices[loopNr] - MainWindow.AllDevices.CounterWEA[loopNr, arrIndx]).ToString();
                    }
                    value = double.Parse(sValue.Replace(MainWindow.OTHER_DECIMAL_SEPARATOR_STR, MainWindow.OS_DECIMAL_SEPARATOR_STR));
                    return;
                }
                // Normalises sValue to the number's own text, such as any clamped value, for KeyUp
                // to write.
                sValue = value.ToString();
            }
        }

        private void TextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Caret, Tab and Shift keys change neither the box nor the counters. Ctrl is not
            // skipped here and goes through the empty-sValue path.
            if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Tab || e.Key == Key.LeftShift || e.Key == Key.RightShift)
            {
                return;
            }
            // A box left empty, for example after deleting its last character, is reset to the
            // zero text and stored as zero.
            if ((sender as TextBox).Text.Length == 0)
            {
                (sender as TextBox).Text = MainWindow.ZERO_INT_FORMAT;
                sValue = (sender as TextBox).Text;
            }
            else
            {
                // With no value from KeyDown (Ctrl, a paste) the box text is taken only when it is
                // a number; other text falls through to the restore below.
                if ((sValue == null || sValue == "" || sValue == " ") && ModelHardware.IsValidDouble((sender as TextBox).Text))
                {
                    sValue = (sender as TextBox).Text;
                }
                else if (ModelHardware.IsValidDouble(sValue))
                {
                    // For Delete and Backspace the box's own edit is kept, and sValue is
                    // overwritten with the box text.
                    if (e.Key != Key.Delete && e.Key != Key.Back)
                    {
                        (sender as TextBox).Text = sValue;
                    }
                    sValue = (sender as TextBox).Text;
                }
                else
                {
                    (sender as TextBox).Text = parentWindow.TabsTextPrev[inpIndx == 2 ? 2 : 1];
                    sValue = (sender as TextBox).Text;
                }
            }
            value = double.Parse(sValue.Replace(MainWindow.OTHER_DECIMAL_SEPARATOR_STR, MainWindow.OS_DECIMAL_SEPARATOR_STR));
            if (inpIndx == 1)
            {
                // Stores the plain value first. For the WEA columns it is rewritten below as units
                // plus devices.
                MainWindow.AllDevices.CounterModules[loopNr, arrIndx] = (int)value;
                if (arrIndx == 18 || arrIndx == 19)
                {
                    // Caps units typed above MaxWEA to what the other WEA cells leave free, using
                    // the same formula as KeyDown.
                    if ((int)value > MainWindow.AllDevices.MaxWEA)
                    {
                        value = MainWindow.AllDevices.MaxWEA - (MainWindow.AllDevices.CountAllWEA - MainWindow.AllDevices.CounterWEA[loopNr, arrIndx - 18]);
                    }
                    MainWindow.AllDevices.CounterWEA[loopNr, arrIndx - 18] = (int)value;
                    MainWindow.AllDevices.CountAllWEA = MainWindow.SumarizeDevices_AllLoops(MainWindow.AllDevices.CounterWEA);
                    // With no units left in the column, its devices-per-WEA count is reset to
                    // zero.
                    if (MainWindow.AllDevices.CounterWEA[loopNr, arrIndx - 18] == 0)
                    {
                        MainWindow.AllDevices.CounterDevPerWEA[loopNr, arrIndx - 18] = 0;
                    }
                    // The module cell holds units plus their devices while the box shows only
                    // units. Example: 3 units with 6 devices per WEA store 9.
                    MainWindow.AllDevices.CounterModules[loopNr, arrIndx] = MainWindow.AllDevices.CounterModules[loopNr, arrIndx] + MainWindow.AllDevices.CounterDevPerWEA[loopNr, arrIndx - 18];
                    MainWindow.AllDevices.CountModules[loopNr] = MainWindow.SumarizeDevices(MainWindow.AllDevices.CounterModules, loopNr);
                    // If the total across all loops still goes over MaxWEA, the box is forced down
                    // to what is left. The cell is then rebuilt as units plus devices per unit,
                    // and both totals are summed again.
                    if (MainWindow.AllDevices.CountAllWEA > MainWindow.AllDevices.MaxWEA)
                    {
                        MainWindow.ObjViewModelLoopCalc._explicitWEATooltipVisibility = true;
                        (sender as TextBox).Text = (MainWindow.AllDevices.MaxWEA - (MainWindow.AllDevices.CountAllWEA - MainWindow.AllDevices.CounterWEA[loopNr, arrIndx - 18])).ToString();
                        value = double.Parse((sender as TextBox).Text.Replace(MainWindow.OTHER_DECIMAL_SEPARATOR_STR, MainWindow.OS_DECIMAL_SEPARATOR_STR));
                        // The clamped units plus the devices per WEA form the module cell again,
                        // as in the step above.
                        MainWindow.AllDevices.CounterModules[loopNr, arrIndx] = (int)value + MainWindow.AllDevices.CounterDevPerWEA[loopNr, arrIndx - 18];
                        MainWindow.AllDevices.CountModules[loopNr] = MainWindow.SumarizeDevices(MainWindow.AllDevices.CounterModules, loopNr);
                        MainWindow.AllDevices.CounterWEA[loopNr, arrIndx - 18] = (int)value;
                        MainWindow.AllDevices.CountAllWEA = MainWindow.SumarizeDevices_AllLoops(MainWindow.AllDevices.CounterWEA);
                    }
                    // A devices-per-WEA box with a zero count gets the error background, because
                    // its units then have no devices.
                    if (MainWindow.AllDevices.CounterDevPerWEA[loopNr, arrIndx - 18] == 0)
                    {
                        MainWindow.ObjViewModelBattery._foreColorDevPerWEA[loopNr][arrIndx - 18] = MainWindow.colorFrgPassTxtb;
                        MainWindow.ObjViewModelBattery._backColorDevPerWEA[loopNr][arrIndx - 18] = MainWindow.colorBkgError;
                    }
                    else
                    {
                        MainWindow.ObjViewModelBattery._foreColorDevPerWEA[loopNr][arrIndx - 18] = MainWindow.colorFrgActTxtb;
                        MainWindow.ObjViewModelBattery._backColorDevPerWEA[loopNr][arrIndx - 18] = MainWindow.colorBkgActTxtb;
                    }
                    parentWindow.ForeColorDevPerWEA = MainWindow.ObjViewModelBattery._foreColorDevPerWEA;
                    parentWindow.BackColorDevPerWEA = MainWindow.ObjViewModelBattery._backColorDevPerWEA;
                    // Shows the devices-per-WEA count, which may have just been reset to zero.
                    MainWindow.ObjViewModelBattery._displayDevPerWEACounter[loopNr][arrIndx - 18] = MainWindow.AllDevices.CounterDevPerWEA[loopNr, arrIndx - 18].ToString();
                    parentWindow.DisplayDevPerWEACounter = MainWindow.ObjViewModelBattery._displayDevPerWEACounter;
                    MainWindow.AllDevices.CountDevPerWEA[loopNr] = MainWindow.SumarizeDevices_WEA(MainWindow.AllDevices.CounterWEA, MainWindow.AllDevices.CounterDevPerWEA, loopNr);
                    // With CountAllWEA at 0 both sides are 0 and the label is not marked.
                    // Otherwise the test is the same as CountDevPerWEA > MaxDevPerWEA.
                    if (MainWindow.AllDevices.CountAllWEA * MainWindow.AllDevices.CountDevPerWEA[loopNr] > MainWindow.AllDevices.CountAllWEA * MainWindow.AllDevices.MaxDevPerWEA)
                    {
                        parentWindow.colorFrgAllDevicesLbl[loopNr] = MainWindow.colorFrgError;
                    }
                    else
                    {
                        parentWindow.colorFrgAllDevicesLbl[loopNr] = parentWindow.colorFrgActBtn;
                    }
                    parentWindow.ForegroundAllDevicesLbl = parentWindow.colorFrgAllDevicesLbl;
                    if (MainWindow.AllDevices.CountAllWEA > MainWindow.AllDevices.MaxWEA)
                    {
                        parentWindow.colorFrgAllDevicesLbl[loopNr] = MainWindow.colorFrgError;
                    }
                    else
                    {
                        parentWindow.colorFrgAllDevicesLbl[loopNr] = parentWindow.colorFrgActBtn;
                    }
                    // The devices-per-WEA box is shown only while its column has at least one
                    // unit.
                    MainWindow.ObjViewModelBattery._visibilityDevPerWEA[loopNr][arrIndx - 18] = MainWindow.AllDevices.CounterWEA[loopNr, arrIndx - 18] > 0;
                    parentWindow.ExplicitDevPerWEAVisibility = MainWindow.ObjViewModelBattery._visibilityDevPerWEA;
                }
                // The display shows units only, not the stored units-plus-devices count.
                MainWindow.ObjViewModelLoopCalc.displayModuleCounter[loopNr][arrIndx] = value.ToString();
                parentWindow.DisplayModuleCounter = MainWindow.ObjViewModelLoopCalc.displayModuleCounter;
                MainWindow.AllDevices.CountModules[loopNr] = MainWindow.SumarizeDevices(MainWindow.AllDevices.CounterModules, loopNr);
                // A zero box gets the passive foreground with the focus background. A non-zero box
                // gets both active colours, which GotFocus and LostFocus then leave in place.
                if ((sender as TextBox).Text == MainWindow.ZERO_INT_FORMAT)
                {
                    MainWindow.ObjViewModelLoopCalc.foregroundColorMod[loopNr][arrIndx] = MainWindow.colorFrgPassTxtb;
                    MainWindow.ObjViewModelLoopCalc.backgroundColorMod[loopNr][arrIndx] = MainWindow.colorBkgOnFocus;
                }
                else
                {
                    MainWindow.ObjViewModelLoopCalc.foregroundColorMod[loopNr][arrIndx] = MainWindow.colorFrgActTxtb;
                    MainWindow.ObjViewModelLoopCalc.backgroundColorMod[loopNr][arrIndx] = MainWindow.colorBkgActTxtb;
                }
                parentWindow.ForegroundColorMod = MainWindow.ObjViewModelLoopCalc.foregroundColorMod;
                parentWindow.BackgroundColorMod = MainWindow.ObjViewModelLoopCalc.backgroundColorMod;
                // The accepted text becomes the restore point for the next rejected keystroke.
                parentWindow.TabsTextPrev[1] = (sender as TextBox).Text;
            }
            // One-shot like the KeyDown tooltips: the WEA tooltip shows only after the keystroke
            // that went over MaxWEA.
            parentWindow.ExplicitWEATooltipVisibility = MainWindow.ObjViewModelLoopCalc._explicitWEATooltipVisibility;
            MainWindow.ObjViewModelLoopCalc._explicitWEATooltipVisibility = false;
            if (inpIndx == 9)
            {
                // Swaps the old devices count out of the linked module cell and the new one in.
                // Example: cell 9 (3 units + 6) with 4 typed becomes 3 + 4 = 7.
                MainWindow.AllDevices.CounterModules[loopNr, arrIndx + 18] = MainWindow.AllDevices.CounterModules[loopNr, arrIndx + 18] - MainWindow.AllDevices.CounterDevPerWEA[loopNr, arrIndx];
                MainWindow.AllDevices.CounterDevPerWEA[loopNr, arrIndx] = (int)value;
                MainWindow.AllDevices.CounterModules[loopNr, arrIndx + 18] = MainWindow.AllDevices.CounterModules[loopNr, arrIndx + 18] + MainWindow.AllDevices.CounterDevPerWEA[loopNr, arrIndx];
                MainWindow.AllDevices.CountModules[loopNr] = MainWindow.SumarizeDevices(MainWindow.AllDevices.CounterModules, loopNr);
                MainWindow.ObjViewModelBattery._displayDevPerWEACounter[loopNr][arrIndx] = value.ToString();
                parentWindow.DisplayDevPerWEACounter = MainWindow.ObjViewModelBattery._displayDevPerWEACounter;
                MainWindow.AllDevices.CountDevPerWEA[loopNr] = MainWindow.SumarizeDevices_WEA(MainWindow.AllDevices.CounterWEA, MainWindow.AllDevices.CounterDevPerWEA, loopNr);
                // Marks the loop's device label when the summed devices per WEA exceed
                // MaxDevPerWEA.
                if (MainWindow.AllDevices.CountDevPerWEA[loopNr] > MainWindow.AllDevices.MaxDevPerWEA)
                {
                    parentWindow.colorFrgAllDevicesLbl[loopNr] = MainWindow.colorFrgError;
                }
                else
                {
                    parentWindow.colorFrgAllDevicesLbl[loopNr] = parentWindow.colorFrgActBtn;
                }
                parentWindow.ForegroundAllDevicesLbl = parentWindow.colorFrgAllDevicesLbl;
                // A zero count gets the error background, matching LostFocus and the WEA branch
                // above.
                if ((sender as TextBox).Text == MainWindow.ZERO_INT_FORMAT)
                {
                    MainWindow.ObjViewModelBattery._foreColorDevPerWEA[loopNr][arrIndx] = MainWindow.colorFrgPassTxtb;
                    MainWindow.ObjViewModelBattery._backColorDevPerWEA[loopNr][arrIndx] = MainWindow.colorBkgError;
                }
                else
                {
                    MainWindow.ObjViewModelBattery._foreColorDevPerWEA[loopNr][arrIndx] = MainWindow.colorFrgActTxtb;
                    MainWindow.ObjViewModelBattery._backColorDevPerWEA[loopNr][arrIndx] = MainWindow.colorBkgActTxtb;
                }
                parentWindow.ForeColorDevPerWEA = MainWindow.ObjViewModelBattery._foreColorDevPerWEA;
                parentWindow.BackColorDevPerWEA = MainWindow.ObjViewModelBattery._backColorDevPerWEA;
                parentWindow.TabsTextPrev[1] = (sender as TextBox).Text;
            }
            if (inpIndx == 2)
            {
                // Accessories are stored as typed. The display array shows the same number.
                MainWindow.AllDevices.CounterAccessories[loopNr, arrIndx] = (int)value;
                MainWindow.ObjViewModelLoopCalc.displayAccessoryCounter[loopNr][arrIndx] = value.ToString();
                parentWindow.DisplayAccessoryCounter = MainWindow.ObjViewModelLoopCalc.displayAccessoryCounter;
                // Column 1 is left out of the loop's accessory total. Example: a row summing to 12
                // with column 1 at 4 gives 8.
                MainWindow.AllDevices.CountAccessories[loopNr] = MainWindow.SumarizeDevices(MainWindow.AllDevices.CounterAccessories, loopNr) - MainWindow.AllDevices.CounterAccessories[loopNr, 1];
                if ((sender as TextBox).Text == MainWindow.ZERO_INT_FORMAT)
                {
                    MainWindow.ObjViewModelLoopCalc.foregroundColorAcc[loopNr][arrIndx] = MainWindow.colorFrgPassTxtb;
                    MainWindow.ObjViewModelLoopCalc.backgroundColorAcc[loopNr][arrIndx] = MainWindow.colorBkgPassTxtb;
                }
                else
                {
                    MainWindow.ObjViewModelLoopCalc.foregroundColorAcc[loopNr][arrIndx] = MainWindow.colorFrgActTxtb;
                    MainWindow.ObjViewModelLoopCalc.backgroundColorAcc[loopNr][arrIndx] = MainWindow.colorBkgActTxtb;
                }
                parentWindow.ForegroundColorAcc = MainWindow.ObjViewModelLoopCalc.foregroundColorAcc;
                parentWindow.BackgroundColorAcc = MainWindow.ObjViewModelLoopCalc.backgroundColorAcc;
                parentWindow.TabsTextPrev[2] = (sender as TextBox).Text;
            }
            // The loop total is rebuilt from the four group totals. The label turns to the error
            // colour once it reaches DevNumb, not only when it goes over.
            MainWindow.AllDevices.CountAllDevices[loopNr] = MainWindow.AllDevices.CountDetectors[loopNr] + MainWindow.AllDevices.CountModules[loopNr] + MainWindow.AllDevices.CountAccessories[loopNr] + MainWindow.AllDevices.CountSounders[loopNr];
            if (MainWindow.AllDevices.CountAllDevices[loopNr] >= ModelHardware.DevNumb)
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
            // The loop calculation runs first and its results are shown, then the battery
            // calculation runs and the results are shown again.
            parentWindow.ObjModelLoopCalc.Calculate(loopNr, loopNrOut, inpIndx, parentWindow.DisplayInputNr);
            parentWindow.DisplayCalcResults(loopNr, loopNrOut);
            parentWindow.ObjModelBattCalc.Calculate();
            parentWindow.DisplayCalcResults(loopNr, loopNrOut);
            // The line check follows the displayed input number: "0" checks against CrossSecInput,
            // "1" against RcInput and "2" against LoopLenInput. Any other value runs no check.
            if (MainWindow.ObjViewModelLoopCalc._displayInputNr == "0")
            {
                MainWindow.ObjViewLineFull.CheckResult_LL(parentWindow, 0, MainWindow.AllDevices.CrossSecInput[loopNr], int.Parse(parentWindow.DisplayClassNr), true, loopNr);
            }
            else if (MainWindow.ObjViewModelLoopCalc._displayInputNr == "1")
            {
                MainWindow.ObjViewLineFull.CheckResult_LL(parentWindow, 1, MainWindow.AllDevices.RcInput[loopNr], int.Parse(parentWindow.DisplayClassNr), true, loopNr);
            }
            else if (MainWindow.ObjViewModelLoopCalc._displayInputNr == "2")
            {
                MainWindow.ObjViewLineFull.CheckResult_CS(parentWindow, MainWindow.AllDevices.LoopLenInput[loopNr], int.Parse(parentWindow.DisplayClassNr), true, loopNr);
            }
            (sender as TextBox).CaretIndex = (sender as TextBox).Text.Length;
            (sender as TextBox).ScrollToEnd();
        }
    }
}
