/*
 * Code-behind for a user control with two expandable sections and numeric text boxes that take
 * loop and cable lengths, which it validates, stores and recalculates. When the control loads it
 * finds its hosting MainWindow, and most of the other work goes through that window and its static
 * models. Focus handlers parse each box's Tag into an input index and an array index, and later
 * handlers reuse them. Within one keystroke, PreviewKeyDown runs before KeyUp. On a key release
 * KeyUp cleans the text, falls back to the last accepted value on bad input, writes the result to
 * the device arrays, runs the calculations and sets the tooltip flags.
 */
using System.Windows;
using System.Windows.Controls;

namespace LoopCalc.Views {
    /// <summary>
    /// Interakční logika pro ViewCrossSection.xaml
    /// </summary>
    public partial class ViewCrossSection : UserControl {

        /// <summary>
        /// Set in the Loaded handler, so it is null until the control is loaded; the focus and key
        /// handlers dereference it.
        /// </summary>
        private MainWindow parentWindow;
        /// <summary>
        /// Tag text of the box that last got focus, split by ParseCommandParam into sInpIndx and
        /// sArrayIndx; arrIndx is the parsed array index that the LostFocus and KeyUp handlers rely
        /// on.
        /// </summary>
        private string param;
        private string sInpIndx, sArrayIndx;
        int arrIndx;
        /// <summary>
        /// Top margins saved when an expander opens, so that the matching Collapsed handler can put
        /// the labels and tooltips back where they were.
        /// </summary>
        int LblLoopD1_TopPrev, LblLoopD2_TopPrev, LblLoopD2met_TopPrev, LblLineD2met_TopPrev,
            LLA_ToolTip_TopPrev, LLB_ToolTip_TopPrev, LblLineD1_TopPrev, LblLineD2_TopPrev;
        /// <summary>
        /// Set by PreviewKeyDown and cleared by KeyUp, so a key release is handled only when its
        /// key press went through this control's preview handler first.
        /// </summary>
        bool previewPassed;

        public ViewCrossSection() {
            InitializeComponent();

            // Limits how many characters can be typed into the loop length box.
            TbxLoopLength.MaxLength = Models.ModelHardware.MAX_LL_TEXT_LENGTH;

            // The window lookup waits for Loaded because the control is not yet in a window's
            // visual tree when the constructor runs.
            Loaded += (s, e) => {
                parentWindow = Window.GetWindow(this) as MainWindow;
                // Without the hosting MainWindow the handlers cannot work, so the user sees a
                // fatal error and the window is closed.
                if (parentWindow == null) {
                    MessageBox.Show(Application.Current.Resources["msg_RefError"].ToString(),
                        Application.Current.Resources["cap_FatalError"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                    Window.GetWindow(this).Close();
                    return;
                }

                // Every TextBox in this control's visual tree gets a copying handler that cancels
                // drag and drop. Clipboard copying still works.
                foreach (TextBox dp in MainWindow.FindVisualChildren<TextBox>(this)) {
                    DataObject.AddCopyingHandler(dp, (tb, args) => {
                        if (args.IsDragDrop)
                            args.CancelCommand();
                    });
                }
            };
        }

        private void ExpLoop_Expanded(object sender, RoutedEventArgs e) {
            // Opening the section makes it 170 units tall. The current label tops are saved first,
            // then each label is pushed down by that height.
            ExpLoop.Height = 170;
            LblLoopD1_TopPrev = (int)LblLoopD1.Margin.Top;
            LblLoopD2_TopPrev = (int)LblLoopD2.Margin.Top;
            LblLoopD2met_TopPrev = (int)LblLoopD2met.Margin.Top;
            LLA_ToolTip_TopPrev = (int)LLA_ToolTip.Margin.Top;
            // Worked example: a label with top margin 200 moves to 370.
            LblLoopD1.Margin = new Thickness(LblLoopD1.Margin.Left, ExpLoop.Height + LblLoopD1.Margin.Top, LblLoopD1.Margin.Right, LblLoopD1.Margin.Bottom);
            LblLoopD2.Margin = new Thickness(LblLoopD2.Margin.Left, ExpLoop.Height + LblLoopD2.Margin.Top, LblLoopD2.Margin.Right, LblLoopD2.Margin.Bottom);
            LblLoopD2met.Margin = new Thickness(LblLoopD2met.Margin.Left, ExpLoop.Height + LblLoopD2met.Margin.Top, LblLoopD2met.Margin.Right, LblLoopD2met.Margin.Bottom);
            // The tooltip moves a further 70 units down, so a top of 200 becomes 200 + 170 + 70 =
            // 440.
            LLA_ToolTip.Margin = new Thickness(LLA_ToolTip.Margin.Left, ExpLoop.Height + LLA_ToolTip.Margin.Top + 70, LLA_ToolTip.Margin.Right, LLA_ToolTip.Margin.Bottom);
        }

        private void ExpLoop_Collapsed(object sender, RoutedEventArgs e) {
            // Restores the tops saved in ExpLoop_Expanded, so that handler must have run first; if
            // it has not, the saved fields are still 0 and the labels go to top 0.
            ExpLoop.Height = 100;
            LblLoopD1.Margin = new Thickness(LblLoopD1.Margin.Left, LblLoopD1_TopPrev, LblLoopD1.Margin.Right, LblLoopD1.Margin.Bottom);
            LblLoopD2.Margin = new Thickness(LblLoopD2.Margin.Left, LblLoopD2_TopPrev, LblLoopD2.Margin.Right, LblLoopD2.Margin.Bottom);
            LblLoopD2met.Margin = new Thickness(LblLoopD2met.Margin.Left, LblLoopD2met_TopPrev, LblLoopD2met.Margin.Right, LblLoopD2met.Margin.Bottom);
            LLA_ToolTip.Margin = new Thickness(LLA_ToolTip.Margin.Left, LLA_ToolTip_TopPrev, LLA_ToolTip.Margin.Right, LLA_ToolTip.Margin.Bottom);
            LblLoopD1_TopPrev = (int)LblLoopD1.Margin.Top - (int)ExpLoop.Height;
            LblLoopD2_TopPrev = (int)LblLoopD2.Margin.Top - (int)ExpLoop.Height;
            LblLoopD2met_TopPrev = (int)LblLoopD2met.Margin.Top - (int)ExpLoop.Height;
            LLA_ToolTip_TopPrev = (int)LLA_ToolTip.Margin.Top - (int)ExpLoop.Height;
        }

        private void ExpLine_Expanded(object sender, RoutedEventArgs e) {
            // Same scheme as ExpLoop_Expanded for the line section: height 170, labels moved down
            // by 170 and the tooltip by 240. The int casts drop any fractional part of the
            // margins.
            ExpLine.Height = 170;
            LblLineD1_TopPrev = (int)LblLineD1.Margin.Top;
            LblLineD2_TopPrev = (int)LblLineD2.Margin.Top;
            LblLineD2met_TopPrev = (int)LblLineD2met.Margin.Top;
            LLB_ToolTip_TopPrev = (int)LLB_ToolTip.Margin.Top;
            LblLineD1.Margin = new Thickness(LblLineD1.Margin.Left, ExpLine.Height + LblLineD1.Margin.Top, LblLineD1.Margin.Right, LblLineD1.Margin.Bottom);
            LblLineD2.Margin = new Thickness(LblLineD2.Margin.Left, ExpLine.Height + LblLineD2.Margin.Top, LblLineD2.Margin.Right, LblLineD2.Margin.Bottom);
            LblLineD2met.Margin = new Thickness(LblLineD2met.Margin.Left, ExpLine.Height + LblLineD2met.Margin.Top, LblLineD2met.Margin.Right, LblLineD2met.Margin.Bottom);
            LLB_ToolTip.Margin = new Thickness(LLB_ToolTip.Margin.Left, ExpLine.Height + LLB_ToolTip.Margin.Top + 70, LLB_ToolTip.Margin.Right, LLB_ToolTip.Margin.Bottom);
        }

        private void ExpLine_Collapsed(object sender, RoutedEventArgs e) {
            // Puts back the tops saved by ExpLine_Expanded; the section goes back to a height of
            // 100.
            ExpLine.Height = 100;
            LblLineD1.Margin = new Thickness(LblLineD1.Margin.Left, LblLineD1_TopPrev, LblLineD1.Margin.Right, LblLineD1.Margin.Bottom);
            LblLineD2.Margin = new Thickness(LblLineD2.Margin.Left, LblLineD2_TopPrev, LblLineD2.Margin.Right, LblLineD2.Margin.Bottom);
            LblLineD2met.Margin = new Thickness(LblLineD2met.Margin.Left, LblLineD2met_TopPrev, LblLineD2met.Margin.Right, LblLineD2met.Margin.Bottom);
            LLB_ToolTip.Margin = new Thickness(LLB_ToolTip.Margin.Left, LLB_ToolTip_TopPrev, LLB_ToolTip.Margin.Right, LLB_ToolTip.Margin.Bottom);
            LblLineD1_TopPrev = (int)LblLineD1.Margin.Top - (int)ExpLine.Height;
            LblLineD2_TopPrev = (int)LblLineD2.Margin.Top - (int)ExpLine.Height;
            LblLineD2met_TopPrev = (int)LblLineD2met.Margin.Top - (int)ExpLine.Height;
            LLB_ToolTip_TopPrev = (int)LLB_ToolTip.Margin.Top - (int)ExpLine.Height;
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e) {
            // The Tag must hold a parameter string that ParseCommandParam can split; int.Parse
            // throws if the array index part is not a whole number.
            param = (sender as TextBox).Tag.ToString();
            MainWindow.ParseCommandParam(in param, ref sInpIndx, ref sArrayIndx);
            arrIndx = int.Parse(sArrayIndx);
            // Boxes already shown in the active background colour keep it. Any other box is given
            // the focus colour in the per-loop colour table, and the table is assigned back to the
            // window property.
            if ((sender as TextBox).Background != MainWindow.colorBkgActTxtb) {
                MainWindow.ObjViewModelLoopCalc.backgroundColorLL[MainWindow.AllDevices.LoopChoosen][arrIndx] = MainWindow.colorBkgOnFocus;
                parentWindow.BackgroundColorLL = MainWindow.ObjViewModelLoopCalc.backgroundColorLL;
            }
            // Stores the text as it was on entry, which KeyUp uses as the fallback for rejected
            // input.
            parentWindow.TabsTextPrev[4] = (sender as TextBox).Text;
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e) {
            // Uses arrIndx from the last GotFocus, so the colour goes to the table slot of the box
            // that is losing focus.
            if ((sender as TextBox).Background != MainWindow.colorBkgActTxtb) {
                MainWindow.ObjViewModelLoopCalc.backgroundColorLL[MainWindow.AllDevices.LoopChoosen][arrIndx] = MainWindow.colorBkgPassTxtb;
                parentWindow.BackgroundColorLL = MainWindow.ObjViewModelLoopCalc.backgroundColorLL;
            }
        }

        private void TbxLoopLength_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
            // clear the field when any key except tab and shift is pressed after default value appeared
            if ((sender as TextBox).Text == MainWindow.ZERO_INT_FORMAT && e.Key != System.Windows.Input.Key.Tab
                && e.Key != System.Windows.Input.Key.LeftShift && e.Key != System.Windows.Input.Key.RightShift)
                (sender as TextBox).Clear();
            // Set even when the key is Tab or Shift, but KeyUp ignores those keys before reading
            // this flag.
            previewPassed = true;
        }

        private void TbxLoopLength_KeyUp(object sender, System.Windows.Input.KeyEventArgs e) {
            // Caret movement, Tab and Shift leave the value as it is. A KeyUp with no
            // PreviewKeyDown before it, as when a key was pressed in another control, is also
            // ignored.
            if (e.Key == System.Windows.Input.Key.Left || e.Key == System.Windows.Input.Key.Right || e.Key == System.Windows.Input.Key.Tab
                || e.Key == System.Windows.Input.Key.LeftShift || e.Key == System.Windows.Input.Key.RightShift || !previewPassed)
                return;

            // Any edit turns every message box flag back on and sets the battery result to -1.
            for (int i = 0; i < parentWindow.ShowMessageBoxes.Length; i++) {
                parentWindow.ShowMessageBoxes[i] = true;
                Models.ModelHardware.CalcResultBatt = -1;
            }
            // An emptied box is refilled with the zero default at once, so the checks below never
            // see empty text unless a fallback value was itself empty.
            if ((sender as TextBox).Text.Length == 0)
                (sender as TextBox).Text = MainWindow.ZERO_INT_FORMAT.ToString();
            // Cleared here so a later KeyUp needs a new key press first.
            previewPassed = false;
            string sTextboxValue = (sender as TextBox).Text;

            // more than 1 separator detected
            if (MainWindow.TooManySeparators(sTextboxValue, 0)) {
                (sender as TextBox).Text = parentWindow.TabsTextPrev[4];
                // The rejected text is replaced by the value saved on focus or last accepted, and
                // the caret goes to the end.
                sTextboxValue = (sender as TextBox).Text;
                (sender as TextBox).CaretIndex = (sender as TextBox).Text.Length;
                (sender as TextBox).ScrollToEnd();
            }
            // convert 1000.00 -> 1000; reduce redundant zeros
            if (MainWindow.RedundantZeros(sTextboxValue)) {
                // If the text parses, it is rewritten in the shorter form that double.ToString
                // gives; otherwise the saved value comes back.
                if (Models.ModelHardware.IsValidDouble(sTextboxValue))
                    (sender as TextBox).Text = double.Parse(sTextboxValue).ToString();
                else
                    (sender as TextBox).Text = parentWindow.TabsTextPrev[4];
                sTextboxValue = (sender as TextBox).Text;
            }
            // loop cable length
            if (!MainWindow.ValidateValues(MainWindow.AllDevices.LoopChoosen, sInpIndx, sArrayIndx, sTextboxValue)) {
                // Rejected non-empty text goes back to the saved value, and empty text becomes
                // "0".
                if (sTextboxValue.Length > 0)
                    (sender as TextBox).Text = parentWindow.TabsTextPrev[4];
                else
                    (sender as TextBox).Text = "0";
                sTextboxValue = (sender as TextBox).Text;
            }

            // Throws if the input index from the Tag is not a whole number.
            int inpIndx = int.Parse(sInpIndx);
            double userVal = 0;
            // Reached only when a fallback value was empty. The array slot chosen by arrIndx is
            // zeroed and userVal stays 0.
            if (sTextboxValue.Length == 0) {
                switch (arrIndx) {
                    case 0:
                        MainWindow.AllDevices.LoopLenInput[MainWindow.AllDevices.LoopChoosenOut] = 0;
                        (sender as TextBox).Text = MainWindow.ZERO_INT_FORMAT;
                        break;
                    case 1:
                        MainWindow.AllDevices.CableLenTo1stDeviceA[MainWindow.AllDevices.LoopChoosenOut] = 0;
                        (sender as TextBox).Text = MainWindow.ZERO_INT_FORMAT;
                        break;
                    case 2:
                        MainWindow.AllDevices.CableLenTo1stDeviceB[MainWindow.AllDevices.LoopChoosenOut] = 0;
                        (sender as TextBox).Text = MainWindow.ZERO_INT_FORMAT;
                        break;
                }
            } else
                userVal = double.Parse(sTextboxValue);

            //loop cable len - tooltips
            if (userVal < Models.ModelHardware.Min_LoopLen_Value[MainWindow.AllDevices.LoopChoosenOut]) {
                MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[MainWindow.AllDevices.LoopChoosen][2] = true;
                MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[MainWindow.AllDevices.LoopChoosen][2] = false;
            } else if (userVal > Models.ModelHardware.MAX_LOOPLEN_VALUE) {
                (sender as TextBox).Text = Models.ModelHardware.MAX_LOOPLEN_VALUE.ToString();
                userVal = double.Parse((sender as TextBox).Text);
                MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[MainWindow.AllDevices.LoopChoosen][2] = false;
                MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[MainWindow.AllDevices.LoopChoosen][2] = true;
            } else {
                MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[MainWindow.AllDevices.LoopChoosen][2] = false;
                MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[MainWindow.AllDevices.LoopChoosen][2] = false;
            }
            // The flag arrays are assigned back to the window properties after they are changed.
            parentWindow.DisplayTooltips_Below = MainWindow.ObjViewModelLoopCalc._displayTooltips_Below;
            parentWindow.DisplayTooltips_Above = MainWindow.ObjViewModelLoopCalc._displayTooltips_Above;

            // Loop Cable Length
            if (inpIndx == 5) {
                switch (arrIndx) {
                    case 0:
                        // The device array gets the value cut toward zero (12.7 is stored as 12),
                        // while the box and the display string keep 12.7.
                        MainWindow.AllDevices.LoopLenInput[MainWindow.AllDevices.LoopChoosenOut] = (int)userVal;
                        (sender as TextBox).Text = userVal.ToString();
                        MainWindow.ObjViewModelLoopCalc.displayLoopLenInput[MainWindow.AllDevices.LoopChoosenOut] = userVal.ToString();
                        parentWindow.DisplayLoopLenInput = MainWindow.ObjViewModelLoopCalc.displayLoopLenInput;
                        break;
                    case 1:
                        MainWindow.AllDevices.CableLenTo1stDeviceA[MainWindow.AllDevices.LoopChoosenOut] = (int)userVal;
                        (sender as TextBox).Text = userVal.ToString();
                        MainWindow.ObjViewModelLoopCalc.displayCableLenTo1stDeviceA[MainWindow.AllDevices.LoopChoosenOut] = userVal.ToString();
                        parentWindow.DisplayCableLenTo1stDeviceA = MainWindow.ObjViewModelLoopCalc.displayCableLenTo1stDeviceA;
                        break;
                    case 2:
                        MainWindow.AllDevices.CableLenTo1stDeviceB[MainWindow.AllDevices.LoopChoosenOut] = (int)userVal;
                        (sender as TextBox).Text = userVal.ToString();
                        MainWindow.ObjViewModelLoopCalc.displayCableLenTo1stDeviceB[MainWindow.AllDevices.LoopChoosenOut] = userVal.ToString();
                        parentWindow.DisplayCableLenTo1stDeviceB = MainWindow.ObjViewModelLoopCalc.displayCableLenTo1stDeviceB;
                        break;
                }
                // calculate CableCalculator
                parentWindow.ObjModelLoopCalc.Calculate(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut, inpIndx, arrIndx.ToString());
                parentWindow.DisplayCalcResults(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut);
                // calculate BatteryCalculator
                parentWindow.ObjModelBattCalc.Calculate();
                parentWindow.DisplayCalcResults(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut);
                // update input number
                MainWindow.ObjViewModelLoopCalc._displayInputNr = "2";
                parentWindow.DisplayInputNr = MainWindow.ObjViewModelLoopCalc._displayInputNr;

                // cable cross-section calculations
                if (double.Parse(parentWindow.DisplayCrossSecD1[MainWindow.AllDevices.LoopChoosen]) <= 0) {
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[MainWindow.AllDevices.LoopChoosen][5] = true;
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[MainWindow.AllDevices.LoopChoosen][5] = false;
                } else if (double.Parse(parentWindow.DisplayCrossSecD1[MainWindow.AllDevices.LoopChoosen]) > 2.5) {
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[MainWindow.AllDevices.LoopChoosen][5] = false;
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[MainWindow.AllDevices.LoopChoosen][5] = true;
                } else {
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[MainWindow.AllDevices.LoopChoosen][5] = false;
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[MainWindow.AllDevices.LoopChoosen][5] = false;
                }

                // Slot 6 applies the same limits to cross-section D2.
                if (double.Parse(parentWindow.DisplayCrossSecD2[MainWindow.AllDevices.LoopChoosen]) <= 0) {
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[MainWindow.AllDevices.LoopChoosen][6] = true;
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[MainWindow.AllDevices.LoopChoosen][6] = false;
                } else if (double.Parse(parentWindow.DisplayCrossSecD2[MainWindow.AllDevices.LoopChoosen]) > 2.5) {
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[MainWindow.AllDevices.LoopChoosen][6] = false;
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[MainWindow.AllDevices.LoopChoosen][6] = true;
                } else {
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[MainWindow.AllDevices.LoopChoosen][6] = false;
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[MainWindow.AllDevices.LoopChoosen][6] = false;
                }
                parentWindow.DisplayTooltips_Below = MainWindow.ObjViewModelLoopCalc._displayTooltips_Below;
                parentWindow.DisplayTooltips_Above = MainWindow.ObjViewModelLoopCalc._displayTooltips_Above;
                // The updated tooltip flags and the text box border state are passed back to the
                // window.
                parentWindow.DisplayTextboxBorder = MainWindow.ObjViewModelLoopCalc._displayTextboxBorder;

                // The value that was accepted and stored becomes the fallback for the next
                // rejected entry.
                parentWindow.TabsTextPrev[4] = (sender as TextBox).Text;
            }
        }
    }
}
