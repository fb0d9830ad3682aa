/*
 * Code-behind for a WPF panel that reads two numbers for the selected loop, a cross-section (array
 * index 0) and a resistance (array index 1), and reruns the loop and battery calculations on each
 * change. The Loaded handler finds the hosting MainWindow, sets the out-of-range tooltip flags
 * from the stored values, and blocks drag-and-drop copying from every TextBox. Focus and key
 * handlers all go through processInput, which cleans the text, clamps or flags out-of-range values
 * and then calls the window's models and displays. GotFocus must run before KeyUp or LostFocus,
 * because it fills sInpIndx, sArrayIndx and arrIndx from the focused box's Tag. The last accepted
 * text is kept in the window's TabsTextPrev[5], one slot shared by both fields, and used to revert
 * bad input; the expander handlers shift tooltip label margins by the expander height and restore
 * them on collapse.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LoopCalc.Models;
using static LoopCalc.MainWindow;

namespace LoopCalc.Views
{
    public partial class ViewLoopLength : UserControl
    {
        /// <summary>
        /// Set only inside the Loaded handler, so every other handler here assumes Loaded has
        /// already run.
        /// </summary>
        private MainWindow parentWindow;              // Reference to MainWindow.xaml
        /// <summary>
        /// Raw Tag text of the TextBox that last got focus; ParseCommandParam splits it into the
        /// two index strings below.
        /// </summary>
        private string param;                         // Content of Tag type string
        /// <summary>
        /// Input index string; processInput parses it, and only the value 4 leads to range checks
        /// and a calculation.
        /// </summary>
        private string sInpIndx;                      // InputIndex string
        /// <summary>
        /// Array index string parsed into arrIndx; must hold an integer, or int.Parse in GotFocus
        /// throws.
        /// </summary>
        private string sArrayIndx;                    // ArrayIndex string
        /// <summary>
        /// 0 selects the cross-section field and 1 the resistance field; it keeps the last focused
        /// box's value until the next GotFocus.
        /// </summary>
        private int arrIndx;                          // ArrayIndex int

        // for restoring tooltip vertical position from latest collapsed position 
        private int LblLoopD1_TopPrev, LblLoopD2_TopPrev, LblLoopD2met_TopPrev, LblLineD2met_TopPrev, LLA_ToolTip_TopPrev, LLB_ToolTip_TopPrev, LblLineD1_TopPrev, LblLineD2_TopPrev;

        /// <summary>
        /// Caps the text length, then defers all window-dependent setup to Loaded, since the parent
        /// window is only reachable once the control is in a window.
        /// </summary>
        public ViewLoopLength()
        {
            InitializeComponent();

            // MaxLength limits only typed input; the range checks in processInput still apply.
            TbxCrossSection.MaxLength = ModelHardware.MAX_CS_TEXT_LENGTH;
            TbxRc.MaxLength = ModelHardware.MAX_Rc_TEXT_LENGTH;

            // locate parent window
            Loaded += (s, e) =>
            {
                // The pattern fails if GetWindow returns no window or a window of another type;
                // the error message then closes the window and stops setup.
                if (Window.GetWindow(this) is not MainWindow mainWindow)
                {
                    MessageBox.Show(Application.Current.Resources["msg_RefError"].ToString(), Application.Current.Resources["cap_FatalError"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                    Window.GetWindow(this).Close();
                    return;
                }
                else
                {
                    parentWindow = mainWindow;

                    // predisplay tooltip
                    if (AllDevices.CrossSecInput[AllDevices.LoopChoosenOut] > 2.5)
                    {
                        ObjViewModelLoopCalc._displayTooltips_Below[AllDevices.LoopChoosen][0] = false;
                        ObjViewModelLoopCalc._displayTooltips_Above[AllDevices.LoopChoosen][0] = true;
                    }
                    else if (AllDevices.CrossSecInput[AllDevices.LoopChoosenOut] < 0.05)
                    {
                        ObjViewModelLoopCalc._displayTooltips_Below[AllDevices.LoopChoosen][0] = true;
                        ObjViewModelLoopCalc._displayTooltips_Above[AllDevices.LoopChoosen][0] = false;
                    }
                    else
                    {
                        ObjViewModelLoopCalc._displayTooltips_Below[AllDevices.LoopChoosen][0] = false;
                        ObjViewModelLoopCalc._displayTooltips_Above[AllDevices.LoopChoosen][0] = false;
                    }
                    // Hands the updated flag arrays to the window's properties so its display
                    // picks up the new flags.
                    parentWindow.DisplayTooltips_Below = ObjViewModelLoopCalc._displayTooltips_Below;
                    parentWindow.DisplayTooltips_Above = ObjViewModelLoopCalc._displayTooltips_Above;

                    // Same scheme for resistance in slot 1, with the range 13 to 850.
                    if (AllDevices.RcInput[AllDevices.LoopChoosenOut] > 850)
                    {
                        ObjViewModelLoopCalc._displayTooltips_Below[AllDevices.LoopChoosen][1] = false;
                        ObjViewModelLoopCalc._displayTooltips_Above[AllDevices.LoopChoosen][1] = true;
                    }
                    else if (AllDevices.RcInput[AllDevices.LoopChoosenOut] < 13)
                    {
                        ObjViewModelLoopCalc._displayTooltips_Below[AllDevices.LoopChoosen][1] = true;
                        ObjViewModelLoopCalc._displayTooltips_Above[AllDevices.LoopChoosen][1] = false;
                    }
                    else
                    {
                        ObjViewModelLoopCalc._displayTooltips_Below[AllDevices.LoopChoosen][1] = false;
                        ObjViewModelLoopCalc._displayTooltips_Above[AllDevices.LoopChoosen][1] = false;
                    }
                    parentWindow.DisplayTooltips_Below = ObjViewModelLoopCalc._displayTooltips_Below;
                    parentWindow.DisplayTooltips_Above = ObjViewModelLoopCalc._displayTooltips_Above;

                    // Cancels only drag-and-drop copying out of each TextBox under this control;
                    // clipboard copying is not affected.
                    foreach (var item in FindVisualChildren<TextBox>(this))
                    {
                        DataObject.AddCopyingHandler(item, delegate (object tb, DataObjectCopyingEventArgs @as)
                        {
                            if (@as.IsDragDrop)
                            {
                                @as.CancelCommand();
                            }
                        });
                    }

                };

            };

        }

        // ----------------------------------------------
        // Panel events
        // ----------------------------------------------
        // Loop specific
        // ----------------------------------------------
        private void ExpLoop_Expanded(object sender, RoutedEventArgs e)
        {
            // Expanding sets the height to 170, saves each label's current top margin, then adds
            // 170 to it. The LLA tooltip gets an extra 70, so a top of 20 becomes 20 + 170 + 70 =
            // 260, and 20 is saved for restoring.
            ExpLoop.Height = 170;
            // update current relative positions of tooltip before expanding
            LblLoopD1_TopPrev = (int)LblLoopD1.Margin.Top;
            LblLoopD2_TopPrev = (int)LblLoopD2.Margin.Top;
            LblLoopD2met_TopPrev = (int)LblLoopD2met.Margin.Top;
            LLA_ToolTip_TopPrev = (int)LLA_ToolTip.Margin.Top;
            // ... and adapt vertical position of tooltip when expanding 
            LblLoopD1.Margin = new Thickness(LblLoopD1.Margin.Left, ExpLoop.Height + LblLoopD1.Margin.Top, LblLoopD1.Margin.Right, LblLoopD1.Margin.Bottom);
            LblLoopD2.Margin = new Thickness(LblLoopD2.Margin.Left, ExpLoop.Height + LblLoopD2.Margin.Top, LblLoopD2.Margin.Right, LblLoopD2.Margin.Bottom);
            LblLoopD2met.Margin = new Thickness(LblLoopD2met.Margin.Left, ExpLoop.Height + LblLoopD2met.Margin.Top, LblLoopD2met.Margin.Right, LblLoopD2met.Margin.Bottom);
            LLA_ToolTip.Margin = new Thickness(LLA_ToolTip.Margin.Left, ExpLoop.Height + LLA_ToolTip.Margin.Top + 70, LLA_ToolTip.Margin.Right, LLA_ToolTip.Margin.Bottom);
        }

        /// <summary>
        /// Collapsing sets the height to 100 and puts back the top margins saved at expand time.
        /// </summary>
        private void ExpLoop_Collapsed(object sender, RoutedEventArgs e)
        {
            ExpLoop.Height = 100;
            // ... and restore vertical position of tooltips when collapsing  
            LblLoopD1.Margin = new Thickness(LblLoopD1.Margin.Left, LblLoopD1_TopPrev, LblLoopD1.Margin.Right, LblLoopD1.Margin.Bottom);
            LblLoopD2.Margin = new Thickness(LblLoopD2.Margin.Left, LblLoopD2_TopPrev, LblLoopD2.Margin.Right, LblLoopD2.Margin.Bottom);
            LblLoopD2met.Margin = new Thickness(LblLoopD2met.Margin.Left, LblLoopD2met_TopPrev, LblLoopD2met.Margin.Right, LblLoopD2met.Margin.Bottom);
            LLA_ToolTip.Margin = new Thickness(LLA_ToolTip.Margin.Left, LLA_ToolTip_TopPrev, LLA_ToolTip.Margin.Right, LLA_ToolTip.Margin.Bottom);
            // update current relative positions of tooltip before next expanding
            LblLoopD1_TopPrev = (int)LblLoopD1.Margin.Top - (int)ExpLoop.Height;
            LblLoopD2_TopPrev = (int)LblLoopD2.Margin.Top - (int)ExpLoop.Height;
            LblLoopD2met_TopPrev = (int)LblLoopD2met.Margin.Top - (int)ExpLoop.Height;
            LLA_ToolTip_TopPrev = (int)LLA_ToolTip.Margin.Top - (int)ExpLoop.Height;
           }
        // ----------------------------------------------
        // Line specific
        // ----------------------------------------------
        private void ExpLine_Expanded(object sender, RoutedEventArgs e)
        {
            // Same expand scheme for the line expander: save each top margin, add 170, and add 70
            // more for the LLB tooltip.
            ExpLine.Height = 170;
            // update current relative positions of tooltip before expanding
            LblLineD1_TopPrev = (int)LblLineD1.Margin.Top;
            LblLineD2_TopPrev = (int)LblLineD2.Margin.Top;
            LblLineD2met_TopPrev = (int)LblLineD2met.Margin.Top;
            LLB_ToolTip_TopPrev = (int)LLB_ToolTip.Margin.Top;
            // adapt vertical position of tooltip vertical position when expanding 
            LblLineD1.Margin = new Thickness(LblLineD1.Margin.Left, ExpLine.Height + LblLineD1.Margin.Top, LblLineD1.Margin.Right, LblLineD1.Margin.Bottom);
            LblLineD2.Margin = new Thickness(LblLineD2.Margin.Left, ExpLine.Height + LblLineD2.Margin.Top, LblLineD2.Margin.Right, LblLineD2.Margin.Bottom);
            LblLineD2met.Margin = new Thickness(LblLineD2met.Margin.Left, ExpLine.Height + LblLineD2met.Margin.Top, LblLineD2met.Margin.Right, LblLineD2met.Margin.Bottom);
            LLB_ToolTip.Margin = new Thickness(LLB_ToolTip.Margin.Left, ExpLine.Height + LLB_ToolTip.Margin.Top + 70, LLB_ToolTip.Margin.Right, LLB_ToolTip.Margin.Bottom);

        }

        /// <summary>
        /// Same collapse scheme for the line expander: height 100, restore the saved tops, then
        /// store each top minus 100.
        /// </summary>
        private void ExpLine_Collapsed(object sender, RoutedEventArgs e)
        {
            ExpLine.Height = 100;
            // restore vertical position of tooltips when collapsing  
            LblLineD1.Margin = new Thickness(LblLineD1.Margin.Left, LblLineD1_TopPrev, LblLineD1.Margin.Right, LblLineD1.Margin.Bottom);
            LblLineD2.Margin = new Thickness(LblLineD2.Margin.Left, LblLineD2_TopPrev, LblLineD2.Margin.Right, LblLineD2.Margin.Bottom);
            LblLineD2met.Margin = new Thickness(LblLineD2met.Margin.Left, LblLineD2met_TopPrev, LblLineD2met.Margin.Right, LblLineD2met.Margin.Bottom);
            LLB_ToolTip.Margin = new Thickness(LLB_ToolTip.Margin.Left, LLB_ToolTip_TopPrev, LLB_ToolTip.Margin.Right, LLB_ToolTip.Margin.Bottom);
            // update current relative positions of tooltip before next expanding
            LblLineD1_TopPrev = (int)LblLineD1.Margin.Top - (int)ExpLine.Height;
            LblLineD2_TopPrev = (int)LblLineD2.Margin.Top - (int)ExpLine.Height;
            LblLineD2met_TopPrev = (int)LblLineD2met.Margin.Top - (int)ExpLine.Height;
            LLB_ToolTip_TopPrev = (int)LLB_ToolTip.Margin.Top - (int)ExpLine.Height;

        }

        // ---------------------------------------
        // Focus events                 
        // ---------------------------------------
        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Tag must be a non-null string in the form ParseCommandParam expects; it sets the
            // shared index fields used by every later handler.
            param = ((TextBox)sender).Tag.ToString();
            ParseCommandParam(in param, ref sInpIndx, ref sArrayIndx);
            arrIndx = int.Parse(sArrayIndx);

            // simulate keystroke for for initial input validation and actions
            var routedEvent = Keyboard.KeyDownEvent;
            // A synthetic Enter key-down, so the text is validated and the calculation rerun as
            // soon as the field is entered, before any typing.
            var e1 = new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual((Visual)sender), 0, Key.Enter)
            {
                RoutedEvent = routedEvent
            };

            // Passed by ref because processInput may move it by one, but here the result is not
            // written back to the TextBox.
            int caretIndex = (sender as TextBox).CaretIndex;
            processInput(sender, e1, ref caretIndex);

            //focus input field
            if ((sender as TextBox).Background != colorBkgActTxtb)
            {
                ObjViewModelLoopCalc.backgroundColorCS[AllDevices.LoopChoosen][arrIndx] = colorBkgOnFocus;
                parentWindow.BackgroundColorCS = ObjViewModelLoopCalc.backgroundColorCS;
            }

            // A valid zero is cleared so the user types a fresh value, and valid text becomes the
            // revert value; invalid text is replaced by the last stored revert value.
            string checkStr = (sender as TextBox).Text;
            if (ModelHardware.IsValidDouble(checkStr))
            {
                if (double.Parse(checkStr) == 0)
                {
                    (sender as TextBox).Clear();
                }
                parentWindow.TabsTextPrev[5] = checkStr;
            }
            else
            {
                (sender as TextBox).Text = parentWindow.TabsTextPrev[5];
            }

            // Copies the box text into the display array for the focused field; cross-section
            // returns early, resistance falls through to the end.
            if (arrIndx == 0)
            {
                ObjViewModelLoopCalc.displayCrossSecInput[AllDevices.LoopChoosenOut] = (sender as TextBox).Text;
                parentWindow.DisplayCrossSecInput = ObjViewModelLoopCalc.displayCrossSecInput;
                return; // declaration and exit for A-side input
            }
            if (arrIndx == 1)
            {
                ObjViewModelLoopCalc.displayRc[AllDevices.LoopChoosenOut] = (sender as TextBox).Text;
                parentWindow.DisplayRc = ObjViewModelLoopCalc.displayRc;
            }
        }

        /// <summary>
        /// Mirror of GotFocus: returns a non-active box to the passive background, then keeps or
        /// reverts its text.
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            //defocus input field
            if ((sender as TextBox).Background != colorBkgActTxtb)
            {
                ObjViewModelLoopCalc.backgroundColorCS[AllDevices.LoopChoosen][arrIndx] = colorBkgPassTxtb;
                parentWindow.BackgroundColorCS = ObjViewModelLoopCalc.backgroundColorCS;
            }

            // Leaving a field empty restores the last accepted text rather than leaving it blank.
            // Non-empty valid text becomes the new revert value.
            if ((sender as TextBox).Text.Length == 0)
            {
                (sender as TextBox).Text = parentWindow.TabsTextPrev[5];
            }
            else
            {
                string checkStr = (sender as TextBox).Text;
                if (ModelHardware.IsValidDouble(checkStr))
                {
                    parentWindow.TabsTextPrev[5] = checkStr;
                }
                else
                {
                    (sender as TextBox).Text = parentWindow.TabsTextPrev[5];
                }
            }
        }

       /// <summary>
       /// When the field still shows the zero placeholder, any key except Tab or Shift clears it so
       /// typing replaces it. Shift+Tab navigation leaves it in place.
       /// </summary>
       private void TbxCrossSection_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Checks the exact ZERO_CROSS_FORMAT text, so an edited zero such as "0" followed by a
            // digit is not cleared.
            if(((sender as TextBox).Text == ZERO_CROSS_FORMAT) && (e.Key != Key.Tab) && (e.Key != Key.LeftShift) && (e.Key != Key.RightShift))
            {
                (sender as TextBox).Clear();
            }
        }

        // -----------------------------------------------------------
        // prevent forbidden key input and valid inputs (main part)              
        // -----------------------------------------------------------
        private void processInput(object sender, KeyEventArgs e, ref int caretIndex)
        {
            // Shared by GotFocus, with a synthetic Enter, and KeyUp: cleans the text, reverts bad
            // input, resets the loop's lengths, and for input index 4 clamps, flags and
            // recalculates.
            string checkStr = (sender as TextBox).Text;
            // Replaces OTHER_DECIMAL_SEPARATOR_STR with OS_DECIMAL_SEPARATOR_STR, so double.Parse
            // and the separator checks below see one separator style.
            checkStr = checkStr.Replace(OTHER_DECIMAL_SEPARATOR_STR, OS_DECIMAL_SEPARATOR_STR);
            // If TooManySeparators reports the text, the box falls back to the last accepted text
            // and processing goes on with that.
            if (TooManySeparators(checkStr, 1))
            {
                (sender as TextBox).Text = parentWindow.TabsTextPrev[5];
                checkStr = (sender as TextBox).Text;
            }
            // Reformats through double.Parse and ToString, so a valid "007" becomes "7"; if the
            // text is not a valid double, both the box and the result take the revert value.
            if (RedundantZeros(checkStr))
            {
                (sender as TextBox).Text = ModelHardware.IsValidDouble(checkStr) ? double.Parse(checkStr).ToString() : (sender as TextBox).Text = parentWindow.TabsTextPrev[5];
                checkStr = (sender as TextBox).Text;
            }
            // Exits when the key is not allowed and the text is not valid, only re-pushing the
            // unchanged display arrays; nothing is reset or recalculated.
            if (!(ModelHardware.IsAllowedKey(e) || ModelHardware.IsValidDouble(checkStr)))
            {
                parentWindow.DisplayCrossSecInput = ObjViewModelLoopCalc.displayCrossSecInput;
                parentWindow.DisplayRc = ObjViewModelLoopCalc.displayRc;
                return; // declaration, neutralization and exit for not allowed keys
            }

            //process pre-permitted and valid main input
            for (int i = 0; i < parentWindow.ShowMessageBoxes.Length; i++)
            {
                // Every message-box flag is set to true and the battery result marked as −1 before
                // recalculating.
                parentWindow.ShowMessageBoxes[i] = true;
                ModelHardware.CalcResultBatt = -1;

            }
            // Resets the chosen loop's lengths in the model, view model and window displays, so
            // old results do not remain if no calculation follows.
            AllDevices.InitLoopLengths(AllDevices.LoopChoosen);
            ObjViewModelLoopCalc.InitValuesLoopLengths(AllDevices.LoopChoosen);
            parentWindow.InitDisplaysLoopLengths(AllDevices.LoopChoosen);
            // Stays 0 when the text is empty or not a valid double, which the range test then
            // treats as below the minimum.
            double checkDouble = 0;
            
            // obligatory input 
            if (!ValidateValues(AllDevices.LoopChoosenOut, sInpIndx, sArrayIndx, checkStr))
            {
                // If ValidateValues rejects the text, a lone separator becomes "0" plus the
                // separator and the caret moves past the added digit. Other non-empty text reverts
                // to the last accepted value, and empty text stays empty.
                if (checkStr.Length > 0)
                {
                    if (checkStr.Length == 1 && checkStr == OS_DECIMAL_SEPARATOR_STR)
                    {
                        (sender as TextBox).Text = "0" + OS_DECIMAL_SEPARATOR_STR;
                        caretIndex += 1;
                    }
                    else
                    {
                        (sender as TextBox).Text = parentWindow.TabsTextPrev[5];
                    }
                }
                // Picks up whatever the box now holds, so the steps below work on the corrected
                // text.
                checkStr = (sender as TextBox).Text; //reset to valid entry
            }

            // Parsed only here; an index other than 4 skips the range tests, the flags and the
            // calculation.
            int inpIndx = int.Parse(sInpIndx);
            // An empty field stores 0 and puts the zero format string in the display for the
            // focused field.
            if (checkStr.Length == 0) //return to pre-calculated or default values
            {
                switch (arrIndx)
                {
                    case 0:
                        AllDevices.CrossSecInput[AllDevices.LoopChoosenOut] = 0;
                        // Cross-section uses ZERO_CROSS_FORMAT and resistance ZERO_DOUBLE_FORMAT;
                        // the same pair is stored as the revert value at the end.
                        ObjViewModelLoopCalc.displayCrossSecInput[AllDevices.LoopChoosenOut] = ZERO_CROSS_FORMAT;
                        parentWindow.DisplayCrossSecInput = ObjViewModelLoopCalc.displayCrossSecInput;
                        break;
                    case 1:
                        AllDevices.RcInput[AllDevices.LoopChoosenOut] = 0;
                        ObjViewModelLoopCalc.displayRc[AllDevices.LoopChoosenOut] = ZERO_DOUBLE_FORMAT;
                        parentWindow.DisplayRc = ObjViewModelLoopCalc.displayRc;
                        break;
                }
            }

            // process valid loop lengths data (opening with 0 is allowed)
            else if (ModelHardware.IsValidDouble(checkStr))
            {
                checkDouble = double.Parse(checkStr);
            }

            // extra permissibility range test and accompanying actions      
            if (inpIndx == 4)
            {
                // Only values above the maximum are clamped; values below the minimum are kept and
                // only flagged.
                switch (arrIndx)
                {
                    // test and actions for cross section input
                    case 0:
                        // E.g. 3.1 becomes "2.5" with the above tooltip, while 0.02 stays 0.02
                        // with the below tooltip. ToString uses the current culture, which matches
                        // the later double.Parse.
                        if (checkDouble > 2.5)
                        {
                            checkStr = (2.5).ToString();
                            checkDouble = double.Parse(checkStr);
                            // restricted value
                            ObjViewModelLoopCalc._displayTooltips_Below[AllDevices.LoopChoosen][0] = false;
                            ObjViewModelLoopCalc._displayTooltips_Above[AllDevices.LoopChoosen][0] = true;
                        }
                        else if (checkDouble < 0.05)
                        {
                            //tooltip
                            ObjViewModelLoopCalc._displayTooltips_Below[AllDevices.LoopChoosen][0] = true;
                            ObjViewModelLoopCalc._displayTooltips_Above[AllDevices.LoopChoosen][0] = false;
                        }
                        else
                        {
                            ObjViewModelLoopCalc._displayTooltips_Below[AllDevices.LoopChoosen][0] = false;
                            ObjViewModelLoopCalc._displayTooltips_Above[AllDevices.LoopChoosen][0] = false;
                        }
                        parentWindow.DisplayTooltips_Below = ObjViewModelLoopCalc._displayTooltips_Below;
                        parentWindow.DisplayTooltips_Above = ObjViewModelLoopCalc._displayTooltips_Above;
                        // OK
                        AllDevices.CrossSecInput[AllDevices.LoopChoosenOut] = checkDouble;
                        ObjViewModelLoopCalc.displayCrossSecInput[AllDevices.LoopChoosenOut] = checkStr;
                        parentWindow.DisplayCrossSecInput = ObjViewModelLoopCalc.displayCrossSecInput;
                        // input nr 0: cross section
                        ObjViewModelLoopCalc._displayInputNr = "0";
                        parentWindow.DisplayInputNr = ObjViewModelLoopCalc._displayInputNr;
                        break;

                    // test and actions for resistance input
                    case 1:
                        // Resistance follows the same scheme: e.g. 900 becomes "850" and 5 is kept
                        // with the below tooltip.
                        if (checkDouble > 850)
                        {
                            checkStr = (850).ToString();
                            checkDouble = double.Parse(checkStr);
                            // restricted value
                            ObjViewModelLoopCalc._displayTooltips_Below[AllDevices.LoopChoosen][1] = false;
                            ObjViewModelLoopCalc._displayTooltips_Above[AllDevices.LoopChoosen][1] = true;
                        }
                        else if (checkDouble < 13)
                        {
                            //tooltip
                            ObjViewModelLoopCalc._displayTooltips_Below[AllDevices.LoopChoosen][1] = true;
                            ObjViewModelLoopCalc._displayTooltips_Above[AllDevices.LoopChoosen][1] = false;
                        }
                        else
                        {
                            ObjViewModelLoopCalc._displayTooltips_Below[AllDevices.LoopChoosen][1] = false;
                            ObjViewModelLoopCalc._displayTooltips_Above[AllDevices.LoopChoosen][1] = false;
                        }
                        parentWindow.DisplayTooltips_Below = ObjViewModelLoopCalc._displayTooltips_Below;
                        parentWindow.DisplayTooltips_Above = ObjViewModelLoopCalc._displayTooltips_Above;
                        // OK
                        AllDevices.RcInput[AllDevices.LoopChoosenOut] = checkDouble;
                        ObjViewModelLoopCalc.displayRc[AllDevices.LoopChoosenOut] = checkStr;
                        parentWindow.DisplayRc = ObjViewModelLoopCalc.displayRc;
                        // input nr 1: resistance
                        ObjViewModelLoopCalc._displayInputNr = "1";
                        parentWindow.DisplayInputNr = ObjViewModelLoopCalc._displayInputNr;
                        break;
                }

                // choose the input that starts the calculation (the focused one if within range, otherwise the other one if within range)
                int chosenIndxForCalcStartInput = -1;
                // Prefers the focused field if it is at or above its minimum, and otherwise the
                // other field. E.g. focus on resistance with 5 and a cross-section of 1.5 gives 0;
                // if both are too low the result is −1.
                if (arrIndx == 0 && AllDevices.CrossSecInput[AllDevices.LoopChoosenOut] >= 0.05) //valid Cs start
                    chosenIndxForCalcStartInput = 0;
                else if (arrIndx == 1 && AllDevices.RcInput[AllDevices.LoopChoosenOut] >= 13) //valid Rc start
                    chosenIndxForCalcStartInput = 1;
                else if (arrIndx == 1 && AllDevices.RcInput[AllDevices.LoopChoosenOut] < 13 && AllDevices.CrossSecInput[AllDevices.LoopChoosenOut] >= 0.05) //only valid Cs start
                    chosenIndxForCalcStartInput = 0;
                else if (arrIndx == 0 && AllDevices.CrossSecInput[AllDevices.LoopChoosenOut] < 0.05 && AllDevices.RcInput[AllDevices.LoopChoosenOut] >= 13) //only valid Rc start
                    chosenIndxForCalcStartInput = 1;
                else
                    chosenIndxForCalcStartInput = -1; // reset flag: both wrong

                // Records which field has focus and, as a string, which one starts the
                // calculation.
                ObjViewModelLoopCalc._displayCsRcOnFocus[AllDevices.LoopChoosenOut] = arrIndx;
                parentWindow.DisplayCsRcOnFocus = ObjViewModelLoopCalc._displayCsRcOnFocus;
                ObjViewModelLoopCalc._displayCsRcCalcStarter[AllDevices.LoopChoosenOut] = chosenIndxForCalcStartInput.ToString();
                parentWindow.DisplayCsRcCalcStarter = ObjViewModelLoopCalc._displayCsRcCalcStarter;
                // ... end of error handling and correction

                // combined loop calculation
                parentWindow.ObjModelLoopCalc.Calculate(AllDevices.LoopChoosen, AllDevices.LoopChoosenOut, inpIndx, chosenIndxForCalcStartInput.ToString());
                // Results are displayed once after the loop calculation and again after the
                // battery calculation, which runs next and may depend on the loop results.
                parentWindow.DisplayCalcResults(AllDevices.LoopChoosen, AllDevices.LoopChoosenOut);
                // battery calculation and result display
                parentWindow.ObjModelBattCalc.Calculate();
                parentWindow.DisplayCalcResults(AllDevices.LoopChoosen, AllDevices.LoopChoosenOut);

                // Saves the accepted text as the revert value; for an empty field it saves the
                // zero format of the focused field.
                if (checkStr.Length > 0)
                {
                    parentWindow.TabsTextPrev[5] = checkStr; //store valid input for resetting
                }
                else
                {
                    parentWindow.TabsTextPrev[5] = arrIndx == 0 ? ZERO_CROSS_FORMAT : ZERO_DOUBLE_FORMAT;
                }
            }
        }
        // ----------------------------------------------
        // key up event for reaction on rapid key presses 
        // ----------------------------------------------
        private void TbxKeyUp(object sender, KeyEventArgs e)
        {
            // Runs on every key release so fast typing is validated each time. The caret is
            // written back so a lone separator turned into "0" plus the separator leaves the caret
            // after it: position 1 becomes 2.
            int caretIndex = (sender as TextBox).CaretIndex;
            processInput(sender, e, ref caretIndex);
            (sender as TextBox).CaretIndex = caretIndex;
        }

    }
}
