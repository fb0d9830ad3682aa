/*
 * Backs a WPF user control where eight loops get one kind of input at a time. The kind is picked
 * by the Tag of the CbCSRcLL combo box, which MainWindow.ParseCommandParam splits into inpIndx
 * (which check and model array apply) and arrIndx (which field or array slot). GotFocus records
 * the loop from the focused textbox's Tag. KeyUp and LostFocus then use that loop and those
 * indices to repair the typed text, clamp it, store it in MainWindow.AllDevices and the shared
 * view model, and rerun the loop and battery calculations. CheckResult_LL and CheckResult_CS set
 * per-loop Below/Above warning flags and a border value in static view-model arrays, and changes
 * reach the window by reassigning those arrays to its properties. Loaded must run first, because
 * the handlers reach the window through parentWindow, which it sets.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using LoopCalc.Models;

namespace LoopCalc.Views
{
    /// <summary>
    /// Interaction logic for ViewLineFull.xaml
    /// </summary>
    public partial class ViewLineFull : UserControl
    {
        /// <summary>
        /// The MainWindow hosting this control, set in Loaded because the control has no window
        /// before it is loaded; the two selection handlers skip their work while it is still null.
        /// </summary>
        private MainWindow parentWindow;
        /// <summary>
        /// Tag string of the selected CbCSRcLL item, parsed again by each handler that needs the
        /// current indices.
        /// </summary>
        private string param;
        /// <summary>
        /// String forms of the two indices, written by ParseCommandParam through ref; KeyUp also
        /// passes them unchanged to ValidateValues.
        /// </summary>
        private string sInpIndx = "0";
        private string sArrayIndx = "0";
        /// <summary>
        /// Tag text of the focused textbox, parsed into loopNr in GotFocus.
        /// </summary>
        private string sLoopNr = "0";
        /// <summary>
        /// Loop being edited, 0 to 7. GotFocus sets loopNr and loopNrOut to the same number, so
        /// code indexing with either one reaches the same slot.
        /// </summary>
        private int loopNr = 0;
        private int loopNrOut = 0;
        /// <summary>
        /// inpIndx 0 selects the CrossSecInput check, 1 the RcInput check, and 2 or more the
        /// LoopLenInput path; arrIndx picks the array, display field or color slot within that
        /// path.
        /// </summary>
        private int inpIndx = 0;
        private int arrIndx = 0;
        /// <summary>
        /// Starter value passed to Calculate as a string; stays -1 until a combo change or a
        /// keystroke sets it to arrIndx.
        /// </summary>
        private int calcStarter = -1;

        /// <summary>
        /// Blocks drag-and-drop copying from the eight Text_CSRcLL textboxes at once and leaves the
        /// rest to Loaded, when the control has a window.
        /// </summary>
        public ViewLineFull()
        {
            InitializeComponent();

            // IsDragDrop is true only when the copy is part of a drag, so cancelling here stops
            // text being dragged out while clipboard copying still works; the same handler is
            // repeated for each of the eight boxes.
            DataObject.AddCopyingHandler(Text_CSRcLL0, (tb, e) =>
            {
                if (e.IsDragDrop)
                {
                    e.CancelCommand();
                }
            });

            DataObject.AddCopyingHandler(Text_CSRcLL1, (tb, e) =>
            {
                if (e.IsDragDrop)
                {
                    e.CancelCommand();
                }
            });

            DataObject.AddCopyingHandler(Text_CSRcLL2, (tb, e) =>
            {
                if (e.IsDragDrop)
                {
                    e.CancelCommand();
                }
            });

            DataObject.AddCopyingHandler(Text_CSRcLL3, (tb, e) =>
            {
                if (e.IsDragDrop)
                {
                    e.CancelCommand();
                }
            });

            DataObject.AddCopyingHandler(Text_CSRcLL4, (tb, e) =>
            {
                if (e.IsDragDrop)
                {
                    e.CancelCommand();
                }
            });

            DataObject.AddCopyingHandler(Text_CSRcLL5, (tb, e) =>
            {
                if (e.IsDragDrop)
                {
                    e.CancelCommand();
                }
            });

            DataObject.AddCopyingHandler(Text_CSRcLL6, (tb, e) =>
            {
                if (e.IsDragDrop)
                {
                    e.CancelCommand();
                }
            });

            DataObject.AddCopyingHandler(Text_CSRcLL7, (tb, e) =>
            {
                if (e.IsDragDrop)
                {
                    e.CancelCommand();
                }
            });

            // Loaded runs once the control is in a window's visual tree, so Window.GetWindow can
            // now find the host.
            Loaded += (s, e) =>
            {
                parentWindow = Window.GetWindow(this) as MainWindow;

                // Without a MainWindow host none of the handlers can work, so an error box built
                // from the application resources is shown and the window is closed.
                if (parentWindow == null)
                {
                    _ = MessageBox.Show(Application.Current.Resources["msg_RefError"].ToString(),
                        Application.Current.Resources["cap_FatalError"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);

                    Window.GetWindow(this).Close();
                    return;
                }

                // Runs the checks once for all loops with CheckInputs false, so at start only the
                // computed-value flags are evaluated and the input flags keep what the view model
                // holds; loops with no devices get their flags cleared instead.
                if ((ComboBoxItem)CbCSRcLL.SelectedItem != null)
                {
                    param = ((ComboBoxItem)CbCSRcLL.SelectedItem).Tag.ToString();
                    // ParseCommandParam writes both index strings through ref; int.Parse throws if
                    // either is not a whole number.
                    MainWindow.ParseCommandParam(in param, ref sInpIndx, ref sArrayIndx);

                    inpIndx = int.Parse(sInpIndx);
                    arrIndx = int.Parse(sArrayIndx);

                    // Eight loops are assumed, so every per-loop array indexed here must hold at
                    // least eight entries. inpIndx 0 checks CrossSecInput, 1 checks RcInput, 2 or
                    // above checks LoopLenInput, and a negative value checks nothing.
                    for (int i = 0; i < 8; i++)
                    {
                        if (inpIndx < 2)
                        {
                            if (inpIndx == 0)
                            {
                                CheckResult_LL(parentWindow, inpIndx, MainWindow.AllDevices.CrossSecInput[i], int.Parse(parentWindow.DisplayClassNr), false, i);
                            }
                            else if (inpIndx == 1)
                            {
                                CheckResult_LL(parentWindow, inpIndx, MainWindow.AllDevices.RcInput[i], int.Parse(parentWindow.DisplayClassNr), false, i);
                            }
                        }
                        else
                        {
                            CheckResult_CS(parentWindow, MainWindow.AllDevices.LoopLenInput[i], int.Parse(parentWindow.DisplayClassNr), false, i);
                        }
                    }

                    // Reassigns the shared arrays to the window properties so the window receives
                    // the flags set by the checks above.
                    parentWindow.DisplayTooltips_Below = MainWindow.ObjViewModelLoopCalc._displayTooltips_Below;
                    parentWindow.DisplayTooltips_Above = MainWindow.ObjViewModelLoopCalc._displayTooltips_Above;
                    parentWindow.DisplayTextboxBorder = MainWindow.ObjViewModelLoopCalc._displayTextboxBorder;

                    // disallow dragging text from all textboxes
                    foreach (TextBox textBox in MainWindow.FindVisualChildren<TextBox>(this))
                    {
                        // Covers every textbox found in the visual tree at load time, beyond the
                        // eight named ones handled in the constructor, which thus get a second
                        // identical handler.
                        DataObject.AddCopyingHandler(textBox, (tb, args) =>
                        {
                            if (args.IsDragDrop)
                            {
                                args.CancelCommand();
                            }
                        });
                    }
                }
            };
        }

        /// <summary>
        /// Toggles the help popup and loads its text only when opening. The resource string marks
        /// line breaks with '@', which is replaced by a newline, so 'A@B' shows as two lines.
        /// </summary>
        private void InfoCsRcLl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            PupCsRcLls.IsOpen = !PupCsRcLls.IsOpen;

            if (PupCsRcLls.IsOpen)
            {
                StringBuilder sb = new StringBuilder(Application.Current.Resources["pup_CsRcLl"].ToString());

                _ = sb.Replace('@', '\n');

                PupCsRcLls_Text.SetValue(TextBlock.TextProperty, sb.ToString());
            }
        }

        /// <summary>
        /// A click anywhere on the popup closes it.
        /// </summary>
        private void PupCsRcLl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            PupCsRcLls.IsOpen = false;
        }

        /// <summary>
        /// Toggles the class popup and, on opening, loads the picture for the current
        /// DisplayClassNr: 0 the Loop image, 1 the Line image; any other number keeps the previous
        /// picture. int.Parse throws if DisplayClassNr is not a whole number.
        /// </summary>
        private void InfoClassAB_MouseUp(object sender, MouseButtonEventArgs e)
        {
            PupClassAB.IsOpen = !PupClassAB.IsOpen;

            if (PupClassAB.IsOpen)
            {
                int classNr = int.Parse(parentWindow.DisplayClassNr);

                switch (classNr)
                {
                    case 0:
                        ImgClassAB.Source = new BitmapImage(new Uri("pack://application:,,,/Images/Loop"));
                        break;
                    case 1:
                        ImgClassAB.Source = new BitmapImage(new Uri("pack://application:,,,/Images/Line"));
                        break;
                }
            }
        }

        /// <summary>
        /// A click on the popup closes it.
        /// </summary>
        private void PupClassAB_MouseDown(object sender, MouseButtonEventArgs e)
        {
            PupClassAB.IsOpen = false;
        }

        /// <summary>
        /// Switching the input kind resets every warning on all eight loops, recalculates each loop
        /// with the new starter and method, then rechecks each loop including its input range. The
        /// null guard skips any change raised before Loaded has set parentWindow; Loaded handles
        /// the initial selection itself.
        /// </summary>
        private void CbCSRcLL_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (parentWindow != null)
            {
                if ((ComboBoxItem)CbCSRcLL.SelectedItem != null)
                {
                    // Clears all seven flag slots (0 to 6) and the border value of each loop, so
                    // flags from the previous input kind do not stay visible.
                    for (int i = 0; i < 8; i++)
                    {
                        for (int j = 0; j < 7; j++)
                        {
                            MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[i][j] = false;
                            MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[i][j] = false;
                        }

                        MainWindow.ObjViewModelLoopCalc._displayTextboxBorder[i] = 0;
                    }

                    parentWindow.DisplayTooltips_Below = MainWindow.ObjViewModelLoopCalc._displayTooltips_Below;
                    parentWindow.DisplayTooltips_Above = MainWindow.ObjViewModelLoopCalc._displayTooltips_Above;
                    parentWindow.DisplayTextboxBorder = MainWindow.ObjViewModelLoopCalc._displayTextboxBorder;

                    param = ((ComboBoxItem)CbCSRcLL.SelectedItem).Tag.ToString();

                    MainWindow.ParseCommandParam(in param, ref sInpIndx, ref sArrayIndx);

                    inpIndx = int.Parse(sInpIndx);
                    arrIndx = int.Parse(sArrayIndx);

                    // calcStarter takes arrIndx, and the method number is 4 for the CrossSecInput
                    // and RcInput kinds and 5 for the length kind, the same numbers KeyUp uses for
                    // those fields.
                    calcStarter = arrIndx;

                    int calcMethod = inpIndx < 2 ? 4 : 5;

                    for (int i = 0; i < 8; i++)
                    {
                        // Each loop records inpIndx, not arrIndx, as its starter display value.
                        MainWindow.ObjViewModelLoopCalc._displayCsRcCalcStarter[i] = inpIndx.ToString();

                        // Each loop is calculated on its own, with i passed as both loop numbers,
                        // and shown; the battery calculation then runs and the results are shown
                        // again, so the battery calculation runs once per loop, eight times in
                        // all.
                        parentWindow.ObjModelLoopCalc.Calculate(i, i, calcMethod, calcStarter.ToString());
                        parentWindow.DisplayCalcResults(i, i);

                        parentWindow.ObjModelBattCalc.Calculate();
                        parentWindow.DisplayCalcResults(i, i);
                    }

                    // The starter array is pushed to the window once, after all loops are done.
                    parentWindow.DisplayCsRcCalcStarter = MainWindow.ObjViewModelLoopCalc._displayCsRcCalcStarter;

                    // CheckInputs is true here, so the input range flags for the new kind are
                    // rebuilt along with the computed-value flags.
                    for (int i = 0; i < 8; i++)
                    {
                        if (inpIndx < 2)
                        {
                            if (inpIndx == 0)
                            {
                                CheckResult_LL(parentWindow, inpIndx, MainWindow.AllDevices.CrossSecInput[i], int.Parse(parentWindow.DisplayClassNr), true, i);
                            }
                            else if (inpIndx == 1)
                            {
                                CheckResult_LL(parentWindow, inpIndx, MainWindow.AllDevices.RcInput[i], int.Parse(parentWindow.DisplayClassNr), true, i);
                            }
                        }
                        else
                        {
                            CheckResult_CS(parentWindow, MainWindow.AllDevices.LoopLenInput[i], int.Parse(parentWindow.DisplayClassNr), true, i);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the warning flags for one loop's CrossSecInput (input 0) or RcInput (input 1) value
        /// and for that loop's computed length, then pushes the flag arrays to the window. sender
        /// must be the MainWindow: null returns without changes and any other type throws on the
        /// cast. With CheckInputs false the input flag and border value stay as they are.
        /// </summary>
        public void CheckResult_LL(object sender, int input, double val, int classNr, bool CheckInputs, int loop)
        {
            if (sender == null)
            {
                return;
            }

            // A loop with no devices shows no warnings: slots 0, 1, 3 and 4 and its border value
            // are cleared, pushed, and all checks are skipped.
            if (MainWindow.AllDevices.CountAllDevices[loop] == 0)
            {
                MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[loop][0] = false;
                MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[loop][0] = false;

                MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[loop][1] = false;
                MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[loop][1] = false;

                MainWindow.ObjViewModelLoopCalc._displayTextboxBorder[loop] = 0;

                MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[loop][3] = false;
                MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[loop][3] = false;

                MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[loop][4] = false;
                MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[loop][4] = false;

                ((MainWindow)sender).DisplayTooltips_Below = MainWindow.ObjViewModelLoopCalc._displayTooltips_Below;
                ((MainWindow)sender).DisplayTooltips_Above = MainWindow.ObjViewModelLoopCalc._displayTooltips_Above;
                ((MainWindow)sender).DisplayTextboxBorder = MainWindow.ObjViewModelLoopCalc._displayTextboxBorder;

                return;
            }

            if (CheckInputs)
            {
                switch (input)
                {
                    // Both tests are strict, so exactly 0.05 or 2.5 counts as in range. Example:
                    // 0.04 sets the Below flag, 3 sets the Above flag, 1.5 clears both; either
                    // warning sets the border value to 2, a value in range resets it to 0.
                    case 0:         // Txtb: CS input
                        if (val < 0.05)
                        {
                            MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[loop][0] = true;
                            MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[loop][0] = false;
                            MainWindow.ObjViewModelLoopCalc._displayTextboxBorder[loop] = 2;
                        }
                        else if (val > 2.5)
                        {
                            MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[loop][0] = false;
                            MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[loop][0] = true;
                            MainWindow.ObjViewModelLoopCalc._displayTextboxBorder[loop] = 2;
                        }
                        else
                        {
                            MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[loop][0] = false;
                            MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[loop][0] = false;
                            MainWindow.ObjViewModelLoopCalc._displayTextboxBorder[loop] = 0;
                        }

                        break;
                    case 1:         // Txtb: Rc input
                        // Same pattern for RcInput with bounds 13 and 850: 12 is flagged below,
                        // 900 above, while 13 and 850 themselves pass.
                        if (val < 13)
                        {
                            MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[loop][1] = true;
                            MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[loop][1] = false;
                            MainWindow.ObjViewModelLoopCalc._displayTextboxBorder[loop] = 2;
                        }
                        else if (val > 850)
                        {
                            MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[loop][1] = false;
                            MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[loop][1] = true;
                            MainWindow.ObjViewModelLoopCalc._displayTextboxBorder[loop] = 2;
                        }
                        else
                        {
                            MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[loop][1] = false;
                            MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[loop][1] = false;
                            MainWindow.ObjViewModelLoopCalc._displayTextboxBorder[loop] = 0;
                        }

                        break;
                }
            }

            // Class 0 checks the shown DisplayLoopLenD1 into slot 3; other class numbers besides 1
            // change no length flag. The value is parsed from the window's display string, so
            // double.Parse throws if that text is not a number in the current culture. Zero or
            // less flags Below, over MAX_LOOPLEN_VALUE flags Above, and the border value is not
            // touched.
            if (classNr == 0)
            {
                if (double.Parse(((MainWindow)sender).DisplayLoopLenD1[loop]) <= 0)
                {
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[loop][3] = true;
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[loop][3] = false;
                }
                else if (double.Parse(((MainWindow)sender).DisplayLoopLenD1[loop]) > ModelHardware.MAX_LOOPLEN_VALUE)
                {
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[loop][3] = false;
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[loop][3] = true;
                }
                else
                {
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[loop][3] = false;
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[loop][3] = false;
                }
            }
            else if (classNr == 1)
            {
                // Same rules as class 0, applied to DisplayLoopLenD2 and slot 4.
                if (double.Parse(((MainWindow)sender).DisplayLoopLenD2[loop]) <= 0)
                {
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[loop][4] = true;
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[loop][4] = false;
                }
                else if (double.Parse(((MainWindow)sender).DisplayLoopLenD2[loop]) > ModelHardware.MAX_LOOPLEN_VALUE)
                {
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[loop][4] = false;
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[loop][4] = true;
                }
                else
                {
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[loop][4] = false;
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[loop][4] = false;
                }
            }

            ((MainWindow)sender).DisplayTooltips_Below = MainWindow.ObjViewModelLoopCalc._displayTooltips_Below;
            ((MainWindow)sender).DisplayTooltips_Above = MainWindow.ObjViewModelLoopCalc._displayTooltips_Above;
            ((MainWindow)sender).DisplayTextboxBorder = MainWindow.ObjViewModelLoopCalc._displayTextboxBorder;
        }

        /// <summary>
        /// Counterpart of CheckResult_LL for a LoopLenInput value: slot 2 holds the length input's
        /// flags, slots 5 and 6 the computed cross-section values for class 0 and class 1. A null
        /// sender returns without changes, and CheckInputs false leaves slot 2 and the border value
        /// alone.
        /// </summary>
        public void CheckResult_CS(object sender, double val, int classNr, bool CheckInputs, int loop)
        {
            if (sender == null)
            {
                return;
            }

            // Loops without devices get slots 2, 5 and 6 and their border value cleared, pushed,
            // and skip all checks.
            if (MainWindow.AllDevices.CountAllDevices[loop] == 0)
            {
                MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[loop][2] = false;
                MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[loop][2] = false;
                MainWindow.ObjViewModelLoopCalc._displayTextboxBorder[loop] = 0;

                MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[loop][5] = false;
                MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[loop][5] = false;

                MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[loop][6] = false;
                MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[loop][6] = false;

                ((MainWindow)sender).DisplayTooltips_Below = MainWindow.ObjViewModelLoopCalc._displayTooltips_Below;
                ((MainWindow)sender).DisplayTooltips_Above = MainWindow.ObjViewModelLoopCalc._displayTooltips_Above;
                ((MainWindow)sender).DisplayTextboxBorder = MainWindow.ObjViewModelLoopCalc._displayTextboxBorder;

                return;
            }

            // Both comparisons are strict, so a value equal to either bound passes; a warning sets
            // the border value to 2 and a value in range resets it to 0.
            if (CheckInputs)
            {
                // Each loop is checked against its own minimum length.
                if (val < ModelHardware.Min_LoopLen_Value[loop])
                {
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[loop][2] = true;
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[loop][2] = false;
                    MainWindow.ObjViewModelLoopCalc._displayTextboxBorder[loop] = 2;
                }
                else if (val > ModelHardware.MAX_LOOPLEN_VALUE)
                {
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[loop][2] = false;
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[loop][2] = true;
                    MainWindow.ObjViewModelLoopCalc._displayTextboxBorder[loop] = 2;
                }
                else
                {
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[loop][2] = false;
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[loop][2] = false;
                    MainWindow.ObjViewModelLoopCalc._displayTextboxBorder[loop] = 0;
                }
            }

            // The computed DisplayCrossSecD1 (class 0, slot 5) or DisplayCrossSecD2 (class 1, slot
            // 6) is flagged Below at zero or less and Above over 2.5, the same upper bound as the
            // CrossSecInput field; the border value is left as it is.
            if (classNr == 0)
            {
                if (double.Parse(((MainWindow)sender).DisplayCrossSecD1[loop]) <= 0)
                {
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[loop][5] = true;
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[loop][5] = false;
                }
                else if (double.Parse(((MainWindow)sender).DisplayCrossSecD1[loop]) > 2.5)
                {
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[loop][5] = false;
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[loop][5] = true;
                }
                else
                {
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[loop][5] = false;
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[loop][5] = false;
                }
            }
            else if (classNr == 1)
            {
                if (double.Parse(((MainWindow)sender).DisplayCrossSecD2[loop]) <= 0)
                {
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[loop][6] = true;
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[loop][6] = false;
                }
                else if (double.Parse(((MainWindow)sender).DisplayCrossSecD2[loop]) > 2.5)
                {
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[loop][6] = false;
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[loop][6] = true;
                }
                else
                {
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[loop][6] = false;
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[loop][6] = false;
                }
            }

            ((MainWindow)sender).DisplayTooltips_Below = MainWindow.ObjViewModelLoopCalc._displayTooltips_Below;
            ((MainWindow)sender).DisplayTooltips_Above = MainWindow.ObjViewModelLoopCalc._displayTooltips_Above;
            ((MainWindow)sender).DisplayTextboxBorder = MainWindow.ObjViewModelLoopCalc._displayTextboxBorder;
        }

        /// <summary>
        /// Stores the class number from the chosen item's Tag in the view model and the window,
        /// swaps the picture as InfoClassAB_MouseUp does, and rechecks all eight loops with the new
        /// class. inpIndx here is whatever the last parse left, 0 until Loaded or another handler
        /// has parsed the combo Tag.
        /// </summary>
        private void CbClassAB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (parentWindow != null)
            {
                if ((ComboBoxItem)CbClassAB.SelectedItem != null)
                {
                    MainWindow.ObjViewModelLoopCalc._displayClassNr = ((ComboBoxItem)CbClassAB.SelectedItem).Tag.ToString();
                    parentWindow.DisplayClassNr = MainWindow.ObjViewModelLoopCalc._displayClassNr;

                    int classNr = int.Parse(parentWindow.DisplayClassNr);

                    switch (classNr)
                    {
                        case 0:
                            ImgClassAB.Source = new BitmapImage(new Uri("pack://application:,,,/Images/Loop"));
                            break;
                        case 1:
                            ImgClassAB.Source = new BitmapImage(new Uri("pack://application:,,,/Images/Line"));
                            break;
                    }

                    for (int i = 0; i < 8; i++)
                    {
                        if (inpIndx < 2)
                        {
                            if (inpIndx == 0)
                            {
                                CheckResult_LL(parentWindow, inpIndx, MainWindow.AllDevices.CrossSecInput[i], classNr, true, i);
                            }
                            else if (inpIndx == 1)
                            {
                                CheckResult_LL(parentWindow, inpIndx, MainWindow.AllDevices.RcInput[i], classNr, true, i);
                            }
                        }
                        else
                        {
                            CheckResult_CS(parentWindow, MainWindow.AllDevices.LoopLenInput[i], classNr, true, i);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rechecks the loop held in loopNr, which is whatever the last GotFocus set, against
        /// freshly parsed indices; a CbCSRcLL item must be selected, since its Tag is read
        /// directly.
        /// </summary>
        private void TextBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            param = ((ComboBoxItem)CbCSRcLL.SelectedItem).Tag.ToString();

            MainWindow.ParseCommandParam(in param, ref sInpIndx, ref sArrayIndx);

            inpIndx = int.Parse(sInpIndx);
            arrIndx = int.Parse(sArrayIndx);

            if (inpIndx < 2)
            {
                if (inpIndx == 0)
                {
                    CheckResult_LL(parentWindow, inpIndx, MainWindow.AllDevices.CrossSecInput[loopNr], int.Parse(parentWindow.DisplayClassNr), true, loopNr);
                }
                else if (inpIndx == 1)
                {
                    CheckResult_LL(parentWindow, inpIndx, MainWindow.AllDevices.RcInput[loopNr], int.Parse(parentWindow.DisplayClassNr), true, loopNr);
                }
            }
            else
            {
                CheckResult_CS(parentWindow, MainWindow.AllDevices.LoopLenInput[loopNr], int.Parse(parentWindow.DisplayClassNr), true, loopNr);
            }
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Without a selected kind there are no indices to work with, so focus changes nothing.
            if ((ComboBoxItem)CbCSRcLL.SelectedItem == null)
            {
                return;
            }

            param = ((ComboBoxItem)CbCSRcLL.SelectedItem).Tag.ToString();

            MainWindow.ParseCommandParam(in param, ref sInpIndx, ref sArrayIndx);

            inpIndx = int.Parse(sInpIndx);
            arrIndx = int.Parse(sArrayIndx);

            // The textbox Tag holds its loop number; the chained assignment copies it into loopNr,
            // loopNrOut and both AllDevices.LoopChoosen fields, so this control and the device
            // model agree on the current loop.
            sLoopNr = ((TextBox)sender).Tag.ToString();

            loopNr = loopNrOut = MainWindow.AllDevices.LoopChoosen = MainWindow.AllDevices.LoopChoosenOut = int.Parse(sLoopNr);


            if (inpIndx < 2)
            {
                string inp = (sender as TextBox).Text;

                // A valid zero is cleared so typing starts fresh, yet the unchanged text is still
                // remembered in TabsTextPrev[5], the last good text for the CrossSecInput and
                // RcInput fields; invalid text reverts to that remembered text.
                if (ModelHardware.IsValidDouble(inp))
                {
                    if (double.Parse(inp) == 0)
                    {
                        (sender as TextBox).Clear();
                    }

                    parentWindow.TabsTextPrev[5] = inp;
                }
                else
                {
                    (sender as TextBox).Text = parentWindow.TabsTextPrev[5];
                }

                // The textbox text, possibly just cleared, goes into the display array picked by
                // arrIndx: 0 for displayCrossSecInput, 1 for displayRc.
                if (arrIndx == 0)
                {
                    MainWindow.ObjViewModelLoopCalc.displayCrossSecInput[loopNrOut] = (sender as TextBox).Text;
                    parentWindow.DisplayCrossSecInput = MainWindow.ObjViewModelLoopCalc.displayCrossSecInput;
                }
                else if (arrIndx == 1)
                {
                    MainWindow.ObjViewModelLoopCalc.displayRc[loopNrOut] = (sender as TextBox).Text;
                    parentWindow.DisplayRc = MainWindow.ObjViewModelLoopCalc.displayRc;
                }
            }
            else
            {
                // Length fields get the on-focus background unless they already carry the active
                // background color; their last good text lives in TabsTextPrev[4].
                if ((sender as TextBox).Background != MainWindow.colorBkgActTxtb)
                {
                    MainWindow.ObjViewModelLoopCalc.backgroundColorLL[loopNr][arrIndx] = MainWindow.colorBkgOnFocus;
                    parentWindow.BackgroundColorLL = MainWindow.ObjViewModelLoopCalc.backgroundColorLL;
                }

                parentWindow.TabsTextPrev[4] = (sender as TextBox).Text;
            }

            // Slots 0 to 2 and the border value are cleared for this loop, then the check below
            // with CheckInputs true rebuilds only the slot for the current kind from the stored
            // number. Example: with inpIndx 0, slot 0 is recomputed from CrossSecInput while slots
            // 1 and 2 stay cleared.
            MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[loopNr][0] = false;
            MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[loopNr][0] = false;

            MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[loopNr][1] = false;
            MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[loopNr][1] = false;

            MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[loopNr][2] = false;
            MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[loopNr][2] = false;

            MainWindow.ObjViewModelLoopCalc._displayTextboxBorder[loopNr] = 0;

            parentWindow.DisplayTooltips_Below = MainWindow.ObjViewModelLoopCalc._displayTooltips_Below;
            parentWindow.DisplayTooltips_Above = MainWindow.ObjViewModelLoopCalc._displayTooltips_Above;
            parentWindow.DisplayTextboxBorder = MainWindow.ObjViewModelLoopCalc._displayTextboxBorder;

            if (inpIndx < 2)
            {
                if (inpIndx == 0)
                {
                    CheckResult_LL(parentWindow, inpIndx, MainWindow.AllDevices.CrossSecInput[loopNr], int.Parse(parentWindow.DisplayClassNr), true, loopNr);
                }
                else if (inpIndx == 1)
                {
                    CheckResult_LL(parentWindow, inpIndx, MainWindow.AllDevices.RcInput[loopNr], int.Parse(parentWindow.DisplayClassNr), true, loopNr);
                }
            }
            else
            {
                CheckResult_CS(parentWindow, MainWindow.AllDevices.LoopLenInput[loopNr], int.Parse(parentWindow.DisplayClassNr), true, loopNr);
            }
        }

        /// <summary>
        /// Undoes the focus styling, restores or keeps the text, writes it to the display arrays
        /// and rechecks the loop, using loopNr, inpIndx and arrIndx exactly as GotFocus left them.
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (inpIndx < 2)
            {
                // Passive background for the CrossSecInput and RcInput fields, held in
                // backgroundColorCS, unless the box carries the active color.
                if ((sender as TextBox).Background != MainWindow.colorBkgActTxtb)
                {
                    MainWindow.ObjViewModelLoopCalc.backgroundColorCS[loopNr][arrIndx] = MainWindow.colorBkgPassTxtb;
                    parentWindow.BackgroundColorCS = MainWindow.ObjViewModelLoopCalc.backgroundColorCS;
                }

                // An empty field gets back the last good text; a valid non-empty one becomes the
                // new last good text, and an invalid one is replaced by it.
                if ((sender as TextBox).Text.Length == 0)
                {
                    (sender as TextBox).Text = parentWindow.TabsTextPrev[5];
                }
                else
                {
                    string inp = (sender as TextBox).Text;

                    if (ModelHardware.IsValidDouble(inp))
                    {
                        parentWindow.TabsTextPrev[5] = inp;
                    }
                    else
                    {
                        (sender as TextBox).Text = parentWindow.TabsTextPrev[5];
                    }
                }

                // The warnings of the field being left are cleared before its text is stored; the
                // check at the end of this method sets them again from the stored number.
                if (arrIndx == 0)
                {
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[loopNr][0] = false;
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[loopNr][0] = false;
                    MainWindow.ObjViewModelLoopCalc._displayTextboxBorder[loopNr] = 0;
                    MainWindow.ObjViewModelLoopCalc.displayCrossSecInput[loopNr] = (sender as TextBox).Text;
                    parentWindow.DisplayCrossSecInput = MainWindow.ObjViewModelLoopCalc.displayCrossSecInput;
                }
                else if (arrIndx == 1)
                {
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[loopNr][1] = false;
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[loopNr][1] = false;
                    MainWindow.ObjViewModelLoopCalc._displayTextboxBorder[loopNr] = 0;
                    MainWindow.ObjViewModelLoopCalc.displayRc[loopNr] = (sender as TextBox).Text;
                    parentWindow.DisplayRc = MainWindow.ObjViewModelLoopCalc.displayRc;
                }

                parentWindow.DisplayTooltips_Below = MainWindow.ObjViewModelLoopCalc._displayTooltips_Below;
                parentWindow.DisplayTooltips_Above = MainWindow.ObjViewModelLoopCalc._displayTooltips_Above;
                parentWindow.DisplayTextboxBorder = MainWindow.ObjViewModelLoopCalc._displayTextboxBorder;
            }
            else
            {
                // Only inpIndx exactly 2 gets the passive background in backgroundColorLL; higher
                // values change no color.
                if (inpIndx == 2)
                {
                    if ((sender as TextBox).Background != MainWindow.colorBkgActTxtb)
                    {
                        MainWindow.ObjViewModelLoopCalc.backgroundColorLL[loopNr][arrIndx] = MainWindow.colorBkgPassTxtb;
                        parentWindow.BackgroundColorLL = MainWindow.ObjViewModelLoopCalc.backgroundColorLL;
                    }
                }
            }

            // The loop chosen in GotFocus is published to the battery view model and then to the
            // window.
            MainWindow.ObjViewModelBattery.displayLoopChoosen = MainWindow.AllDevices.LoopChoosen.ToString();
            parentWindow.DisplayLoopChoosen = MainWindow.ObjViewModelBattery.displayLoopChoosen;

            // CheckInputs is true, so after leaving, the field's warnings reflect its stored
            // number rather than the text.
            if (inpIndx < 2)
            {
                if (inpIndx == 0)
                {
                    CheckResult_LL(parentWindow, inpIndx, MainWindow.AllDevices.CrossSecInput[loopNr], int.Parse(parentWindow.DisplayClassNr), true, loopNr);
                }
                else if (inpIndx == 1)
                {
                    CheckResult_LL(parentWindow, inpIndx, MainWindow.AllDevices.RcInput[loopNr], int.Parse(parentWindow.DisplayClassNr), true, loopNr);
                }
            }
            else
            {
                CheckResult_CS(parentWindow, MainWindow.AllDevices.LoopLenInput[loopNr], int.Parse(parentWindow.DisplayClassNr), true, loopNr);
            }
        }

        /// <summary>
        /// When the field still shows only the zero placeholder (ZERO_CROSS_FORMAT for the first
        /// two kinds, ZERO_INT_FORMAT for inpIndx 2), the first key clears it before the textbox
        /// handles that key, so typed digits replace the zero instead of being added to it. Tab and
        /// both Shift keys are left out, so moving between fields, Shift+Tab included, keeps the
        /// placeholder.
        /// </summary>
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if ((inpIndx < 2 && (sender as TextBox).Text == MainWindow.ZERO_CROSS_FORMAT) || (inpIndx == 2 && (sender as TextBox).Text == MainWindow.ZERO_INT_FORMAT))
            {
                if (e.Key != Key.Tab && e.Key != Key.LeftShift && e.Key != Key.RightShift)
                {
                    (sender as TextBox).Clear();
                }
            }
        }

        /// <summary>
        /// Runs after every key release and does the main work on the typed value: repair the text,
        /// clamp it, store it, recalculate and refresh warnings. The first branch handles the
        /// CrossSecInput and RcInput fields, the second the length fields.
        /// </summary>
        private void TextBox_KeyUp(object sender, KeyEventArgs e)
        {
            int caretIndex;
            string s;
            double sDouble;

            if (inpIndx < 2)
            {
                // Saved first because the text replacements below can move the caret; it is put
                // back at the end of this branch.
                caretIndex = (sender as TextBox).CaretIndex;

                // The other decimal separator is turned into the system one, so either can be
                // typed; the result is held in s and reaches the field only through later steps.
                s = (sender as TextBox).Text.Replace(MainWindow.OTHER_DECIMAL_SEPARATOR_STR, MainWindow.OS_DECIMAL_SEPARATOR_STR);

                // A text with more separators than TooManySeparators allows for a count of 1
                // reverts to the last good text in TabsTextPrev[5].
                if (MainWindow.TooManySeparators(s, 1))
                {
                    (sender as TextBox).Text = parentWindow.TabsTextPrev[5];

                    s = (sender as TextBox).Text;
                }

                // When RedundantZeros matches, the text is rewritten through
                // double.Parse(s).ToString(), so a text of 007 would come back as 7; text that is
                // not a valid number reverts instead.
                if (MainWindow.RedundantZeros(s))
                {
                    if (ModelHardware.IsValidDouble(s))
                    {
                        (sender as TextBox).Text = double.Parse(s).ToString();
                    }
                    else
                    {
                        (sender as TextBox).Text = parentWindow.TabsTextPrev[5];
                    }

                    s = (sender as TextBox).Text;
                }

                // A key outside the allowed set that leaves an invalid number republishes the
                // stored display arrays and stops, so nothing is stored or recalculated.
                if (!ModelHardware.IsAllowedKey(e) && !ModelHardware.IsValidDouble(s))
                {
                    parentWindow.DisplayCrossSecInput = MainWindow.ObjViewModelLoopCalc.displayCrossSecInput;
                    parentWindow.DisplayRc = MainWindow.ObjViewModelLoopCalc.displayRc;
                    parentWindow.DisplayLoopLenInput = MainWindow.ObjViewModelLoopCalc.displayLoopLenInput;

                    return;
                }

                // Every message box flag is set back to true and CalcResultBatt is set to -1
                // before the new value is calculated.
                for (int i = 0; i < parentWindow.ShowMessageBoxes.Length; i++)
                {
                    parentWindow.ShowMessageBoxes[i] = true;
                    ModelHardware.CalcResultBatt = -1;
                }

                // The loop's length values are reset in the device model, the view model and the
                // window, in that order, before the new input is applied.
                MainWindow.AllDevices.InitLoopLengths(loopNr);
                MainWindow.ObjViewModelLoopCalc.InitValuesLoopLengths(loopNr);
                parentWindow.InitDisplaysLoopLengths(loopNr);

                sDouble = 0;

                // When ValidateValues rejects the text, a lone decimal separator becomes 0 plus
                // that separator and the caret moves one place right (from 1 after typing it to
                // 2); other non-empty text reverts, and empty text stays empty.
                if (!MainWindow.ValidateValues(loopNr, sInpIndx, sArrayIndx, s))
                {
                    if (s.Length > 0)
                    {
                        if (s.Length == 1 && s == MainWindow.OS_DECIMAL_SEPARATOR_STR)
                        {
                            (sender as TextBox).Text = "0" + MainWindow.OS_DECIMAL_SEPARATOR_STR;
                            caretIndex++;
                        }
                        else
                        {
                            (sender as TextBox).Text = parentWindow.TabsTextPrev[5];
                        }
                    }

                    s = (sender as TextBox).Text;
                }

                // Empty text stores 0 for the field and shows its zero format. sDouble stays 0, so
                // the switch below then flags the field Below and stores s, the empty text, as its
                // display value.
                if (s.Length == 0)
                {
                    switch (arrIndx)
                    {
                        case 0:
                            MainWindow.AllDevices.CrossSecInput[loopNr] = 0;
                            MainWindow.ObjViewModelLoopCalc.displayCrossSecInput[loopNr] = MainWindow.ZERO_CROSS_FORMAT;
                            parentWindow.DisplayCrossSecInput = MainWindow.ObjViewModelLoopCalc.displayCrossSecInput;
                            break;
                        case 1:
                            MainWindow.AllDevices.RcInput[loopNr] = 0;
                            MainWindow.ObjViewModelLoopCalc.displayRc[loopNr] = MainWindow.ZERO_DOUBLE_FORMAT;
                            parentWindow.DisplayRc = MainWindow.ObjViewModelLoopCalc.displayRc;
                            break;
                    }
                }
                else
                {
                    // Non-empty text is parsed only if valid; otherwise sDouble stays 0 and is
                    // treated like an entry under the minimum.
                    if (ModelHardware.IsValidDouble(s))
                    {
                        sDouble = double.Parse(s);
                    }
                }

                switch (arrIndx)
                {
                    case 0:     // CS input
                        // Above 2.5 the value is clamped to 2.5, its text replaced and the Above
                        // flag set; below 0.05 it is kept but flagged Below. Example: typing 3
                        // stores and shows 2.5 with the Above flag and border value 2, while
                        // typing 0.01 stores 0.01 with the Below flag.
                        if (sDouble > 2.5)
                        {
                            sDouble = 2.5;
                            s = sDouble.ToString();
                            sDouble = double.Parse(s);
                            MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[loopNr][0] = false;
                            MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[loopNr][0] = true;
                            MainWindow.ObjViewModelLoopCalc._displayTextboxBorder[loopNr] = 2;
                        }
                        else if (sDouble < 0.05)
                        {
                            MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[loopNr][0] = true;
                            MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[loopNr][0] = false;
                            MainWindow.ObjViewModelLoopCalc._displayTextboxBorder[loopNr] = 2;
                        }
                        else
                        {
                            MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[loopNr][0] = false;
                            MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[loopNr][0] = false;
                            MainWindow.ObjViewModelLoopCalc._displayTextboxBorder[loopNr] = 0;
                        }

                        parentWindow.DisplayTooltips_Below = MainWindow.ObjViewModelLoopCalc._displayTooltips_Below;
                        parentWindow.DisplayTooltips_Above = MainWindow.ObjViewModelLoopCalc._displayTooltips_Above;
                        parentWindow.DisplayTextboxBorder = MainWindow.ObjViewModelLoopCalc._displayTextboxBorder;

                        MainWindow.AllDevices.CrossSecInput[loopNr] = sDouble;

                        MainWindow.ObjViewModelLoopCalc.displayCrossSecInput[loopNr] = s;
                        parentWindow.DisplayCrossSecInput = MainWindow.ObjViewModelLoopCalc.displayCrossSecInput;
                        break;
                    case 1:     // Rc input
                        // RcInput clamps at 850 and flags under 13 the same way: 900 is stored as
                        // 850 with the Above flag, 10 is kept and flagged Below.
                        if (sDouble > 850)
                        {
                            sDouble = 850;
                            s = sDouble.ToString();
                            sDouble = double.Parse(s);
                            MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[loopNr][1] = false;
                            MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[loopNr][1] = true;
                            MainWindow.ObjViewModelLoopCalc._displayTextboxBorder[loopNr] = 2;
                        }
                        else if (sDouble < 13)
                        {
                            MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[loopNr][1] = true;
                            MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[loopNr][1] = false;
                            MainWindow.ObjViewModelLoopCalc._displayTextboxBorder[loopNr] = 2;
                        }
                        else
                        {
                            MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[loopNr][1] = false;
                            MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[loopNr][1] = false;
                            MainWindow.ObjViewModelLoopCalc._displayTextboxBorder[loopNr] = 0;
                        }

                        parentWindow.DisplayTooltips_Below = MainWindow.ObjViewModelLoopCalc._displayTooltips_Below;
                        parentWindow.DisplayTooltips_Above = MainWindow.ObjViewModelLoopCalc._displayTooltips_Above;
                        parentWindow.DisplayTextboxBorder = MainWindow.ObjViewModelLoopCalc._displayTextboxBorder;

                        MainWindow.AllDevices.RcInput[loopNr] = sDouble;

                        MainWindow.ObjViewModelLoopCalc.displayRc[loopNr] = s;

                        parentWindow.DisplayRc = MainWindow.ObjViewModelLoopCalc.displayRc;
                        break;
                }

                // The edited field becomes the calculation starter and the field marked as focused
                // for this loop; Calculate then runs with method 4 and the results are shown,
                // followed by the battery calculation and a second display refresh.
                calcStarter = arrIndx;

                MainWindow.ObjViewModelLoopCalc._displayCsRcOnFocus[loopNr] = arrIndx;
                parentWindow.DisplayCsRcOnFocus = MainWindow.ObjViewModelLoopCalc._displayCsRcOnFocus;

                parentWindow.ObjModelLoopCalc.Calculate(loopNr, loopNrOut, 4, calcStarter.ToString());
                parentWindow.DisplayCalcResults(loopNr, loopNrOut);

                parentWindow.ObjModelBattCalc.Calculate();
                parentWindow.DisplayCalcResults(loopNr, loopNrOut);

                // The stored text becomes the last good text; an empty field is remembered as its
                // zero format, ZERO_CROSS_FORMAT for arrIndx 0 and ZERO_DOUBLE_FORMAT otherwise.
                if (s.Length > 0)
                {
                    parentWindow.TabsTextPrev[5] = s;
                }
                else
                {
                    parentWindow.TabsTextPrev[5] = arrIndx == 0 ? MainWindow.ZERO_CROSS_FORMAT : MainWindow.ZERO_DOUBLE_FORMAT;
                }

                // CheckInputs false keeps the input flags just set by the switch and only
                // refreshes the computed length flag for the current class.
                if (inpIndx < 2)
                {
                    if (inpIndx == 0)
                    {
                        CheckResult_LL(parentWindow, inpIndx, MainWindow.AllDevices.CrossSecInput[loopNr], int.Parse(parentWindow.DisplayClassNr), false, loopNr);
                    }
                    else if (inpIndx == 1)
                    {
                        CheckResult_LL(parentWindow, inpIndx, MainWindow.AllDevices.RcInput[loopNr], int.Parse(parentWindow.DisplayClassNr), false, loopNr);
                    }
                }

                (sender as TextBox).CaretIndex = caretIndex;
            }
            else
            {
                // Length fields keep their last good text in TabsTextPrev[4]. TooManySeparators is
                // called with a count of 0, and on a match the text reverts with the caret and
                // scroll moved to the end.
                s = (sender as TextBox).Text;

                if (MainWindow.TooManySeparators(s, 0))
                {
                    (sender as TextBox).Text = parentWindow.TabsTextPrev[4];

                    s = (sender as TextBox).Text;

                    (sender as TextBox).CaretIndex = (sender as TextBox).Text.Length;

                    (sender as TextBox).ScrollToEnd();
                }

                // Same round trip through double as in the first branch, falling back to the last
                // good length text when the number is invalid.
                if (MainWindow.RedundantZeros(s))
                {
                    if (ModelHardware.IsValidDouble(s))
                    {
                        (sender as TextBox).Text = double.Parse(s).ToString();
                    }
                    else
                    {
                        (sender as TextBox).Text = parentWindow.TabsTextPrev[4];
                    }

                    s = (sender as TextBox).Text;
                }

                // Rejected text reverts to the last good text, or becomes 0 when the field is
                // empty.
                if (!MainWindow.ValidateValues(loopNr, sInpIndx, sArrayIndx, s))
                {
                    if (s.Length > 0)
                    {
                        (sender as TextBox).Text = parentWindow.TabsTextPrev[4];
                    }
                    else
                    {
                        (sender as TextBox).Text = "0";
                    }

                    s = (sender as TextBox).Text;
                }

                double dVal = 0;

                // An empty field stores 0 in the array picked by arrIndx (0 LoopLenInput, 1
                // CableLenTo1stDeviceA, 2 CableLenTo1stDeviceB) and shows ZERO_INT_FORMAT, with
                // dVal left at 0.
                if (s.Length == 0)
                {
                    switch (arrIndx)
                    {
                        case 0:
                            MainWindow.AllDevices.LoopLenInput[loopNrOut] = 0;
                            (sender as TextBox).Text = MainWindow.ZERO_INT_FORMAT;
                            break;
                        case 1:
                            MainWindow.AllDevices.CableLenTo1stDeviceA[loopNrOut] = 0;
                            (sender as TextBox).Text = MainWindow.ZERO_INT_FORMAT;
                            break;
                        case 2:
                            MainWindow.AllDevices.CableLenTo1stDeviceB[loopNrOut] = 0;
                            (sender as TextBox).Text = MainWindow.ZERO_INT_FORMAT;
                            break;
                    }
                }
                else
                {
                    dVal = double.Parse(s);
                }

                // The edited cell gets the passive foreground and the on-focus background, and the
                // current flag arrays are pushed before the range checks below change them.
                MainWindow.ObjViewModelLoopCalc.foregroundColorLL[loopNr][arrIndx] = MainWindow.colorFrgPassTxtb;
                MainWindow.ObjViewModelLoopCalc.backgroundColorLL[loopNr][arrIndx] = MainWindow.colorBkgOnFocus;
                parentWindow.ForegroundColorLL = MainWindow.ObjViewModelLoopCalc.foregroundColorLL;
                parentWindow.BackgroundColorLL = MainWindow.ObjViewModelLoopCalc.backgroundColorLL;

                parentWindow.DisplayTooltips_Below = MainWindow.ObjViewModelLoopCalc._displayTooltips_Below;
                parentWindow.DisplayTooltips_Above = MainWindow.ObjViewModelLoopCalc._displayTooltips_Above;
                parentWindow.DisplayTextboxBorder = MainWindow.ObjViewModelLoopCalc._displayTextboxBorder;

                // A value over MAX_LOOPLEN_VALUE is clamped to it, with the Above flag and border
                // value 2; overMax is kept so the check after Calculate does not clear that flag
                // again.
                bool overMax = dVal > ModelHardware.MAX_LOOPLEN_VALUE;
                if (overMax)
                {
                    (sender as TextBox).Text = ModelHardware.MAX_LOOPLEN_VALUE.ToString();
                    dVal = double.Parse((sender as TextBox).Text);
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[loopNr][2] = false;
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[loopNr][2] = true;
                    MainWindow.ObjViewModelLoopCalc._displayTextboxBorder[loopNr] = 2;
                }

                // The (int) cast drops any fraction from the stored number while the text shows
                // dVal, so 12.7 would store 12 and display 12.7; only arrIndx 0 also updates
                // displayLoopLenInput and the window.
                switch (arrIndx)
                {
                    case 0:     // loop length at start of loop
                        MainWindow.AllDevices.LoopLenInput[loopNrOut] = (int)dVal;
                        (sender as TextBox).Text = dVal.ToString();
                        MainWindow.ObjViewModelLoopCalc.displayLoopLenInput[loopNrOut] = dVal.ToString();
                        parentWindow.DisplayLoopLenInput = MainWindow.ObjViewModelLoopCalc.displayLoopLenInput;
                        break;
                    case 1:       // length of cable leading to first device in loop
                        MainWindow.AllDevices.CableLenTo1stDeviceA[loopNrOut] = (int)dVal;
                        (sender as TextBox).Text = dVal.ToString();
                        break;
                    case 2:
                        MainWindow.AllDevices.CableLenTo1stDeviceB[loopNrOut] = (int)dVal;
                        (sender as TextBox).Text = dVal.ToString();
                        break;
                }

                // Calculate runs with method 5 and arrIndx as the starter before the length flag
                // is settled below.
                parentWindow.ObjModelLoopCalc.Calculate(loopNr, loopNrOut, 5, arrIndx.ToString());

                // The length flag is recomputed after Calculate, because that call can set
                // CrossSecD1 to zero, which marks the entry as too short even when the length
                // itself is in range. A clamped length keeps the over-maximum flag set above
                // unless it is also under the minimum.
                if (MainWindow.AllDevices.LoopLenInput[loopNrOut] < ModelHardware.Min_LoopLen_Value[loopNrOut] || MainWindow.AllDevices.CrossSecD1[loopNrOut] == 0)
                {
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[loopNr][2] = true;
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[loopNr][2] = false;
                    MainWindow.ObjViewModelLoopCalc._displayTextboxBorder[loopNr] = 2;
                }
                else if (!overMax)
                {
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Below[loopNr][2] = false;
                    MainWindow.ObjViewModelLoopCalc._displayTooltips_Above[loopNr][2] = false;
                    MainWindow.ObjViewModelLoopCalc._displayTextboxBorder[loopNr] = 0;
                }

                // Results are shown, the battery calculation runs, and results are shown again,
                // the same order as in the first branch.
                parentWindow.DisplayCalcResults(loopNr, loopNrOut);

                parentWindow.ObjModelBattCalc.Calculate();
                parentWindow.DisplayCalcResults(loopNr, loopNrOut);

                // CheckInputs false keeps slot 2 and the border value set above and only refreshes
                // the computed cross-section flag for the class; loopNr and loopNrOut hold the
                // same number here, both set in GotFocus.
                CheckResult_CS(parentWindow, MainWindow.AllDevices.LoopLenInput[loopNr], int.Parse(parentWindow.DisplayClassNr), false, loopNr);

                // The final text becomes the last good text for the length fields.
                parentWindow.TabsTextPrev[4] = (sender as TextBox).Text;
            }
        }
    }
}
