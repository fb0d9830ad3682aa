/*
 * Switches the window between three panel variants, between a collapsed and an expanded layout,
 * and handles the header and content-area clicks. selectPanel and panel_Click keep two parallel
 * selection arrays in step: the bool array _displayCurrentPanel and the string array
 * ObjViewModelLoopCalc.displaySelectedPanel. When a panel change lowers the allowed count at index
 * 20 of the chosen loop, selectPanel recalculates that loop. toggleWindow flips mainWinExpanded,
 * rearranges the grid rows and columns and the UserContent data contexts, and reruns the loop and
 * battery calculations. The hamburger menu closes through the shared canCloseHamenu flag, which
 * the focus and click handlers set before calling closeHamenu.
 */
using System;
using System.IO.Compression;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Shell;
using System.IO.Packaging;
using System.Drawing.Imaging;

using LoopCalc.ViewModels;
using LoopCalc.Models;

using Newtonsoft.Json;

using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.HSSF.Util;
using NPOI.XSSF.UserModel;
using NPOI.HSSF.UserModel;
using NPOI.XSSF.Util;

using MigraDocCore.DocumentObjectModel.Visitors;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;
using Application = System.Windows.Application;
using Point = System.Windows.Point;
using Control = System.Windows.Controls.Control;
using Window = System.Windows.Window;
using Button = System.Windows.Controls.Button;
using RadioButton = System.Windows.Controls.RadioButton;
using CheckBox = System.Windows.Controls.CheckBox;
using Clipboard = System.Windows.Forms.Clipboard;
using Cursor = System.Windows.Input.Cursor;
using Image = System.Windows.Controls.Image;
using Cursors = System.Windows.Input.Cursors;
using Brushes = System.Windows.Media.Brushes;
using ListBox = System.Windows.Controls.ListBox;
using Orientation = System.Windows.Controls.Orientation;
using HorizontalAlignment = System.Windows.HorizontalAlignment;

namespace LoopCalc {
    public partial class MainWindow : Window, INotifyPropertyChanged {

        #region === Panels ============================================================================================================================================

        /// <summary>
        /// Applies panel index 0, 1 or 2; any other index only updates PanelType and the arrows and
        /// layout below. The previous radio button is un-bolded first and radbtnPrev is reassigned
        /// in each branch, so only one panel label is bold at a time.
        /// </summary>
        private void selectPanel(int panelIndex) {
            radbtnPrev.SetValue(FontWeightProperty, FontWeights.Normal);
            if(panelIndex == 0) {
                _displayCurrentPanel = new bool[] { true, false, false };
                ObjViewModelLoopCalc.displaySelectedPanel = new string[] { "True", "False", "False" };
                panel_iRIS8.SetValue(FontWeightProperty, FontWeights.Bold);
                LblPanel.SetResourceReference(ContentProperty, "lbl_IRIS8");
                // The guard skips the entry for LoopChoosen 8, which toggleWindow maps to the
                // periphery button. The count at index 20 must be an integer string, since
                // int.Parse throws otherwise. Panels 0 and 1 cap it at 20: a stored "25" becomes
                // "20" and the loop is recalculated, while "12" is left alone.
                if(AllDevices.LoopChoosen < 8 && int.Parse(ObjViewModelLoopCalc.displayModuleCounter[AllDevices.LoopChoosen][20]) > 20) {
                    ObjViewModelLoopCalc.displayModuleCounter[AllDevices.LoopChoosen][20] = (20).ToString();

                    // Builds a fresh 8×22 array that copies only the chosen loop's row; the other
                    // seven rows stay arrays of nulls. Assigning a new array object to
                    // DisplayModuleCounter, rather than editing in place, hands the capped row to
                    // the property.
                    string[][] tmpArray = new string[8][];
                    for(int k = 0; k < tmpArray.Length; k++) tmpArray[k] = new string[22];
                    for(int k = 0; k < 22; k++) tmpArray[AllDevices.LoopChoosen][k] = ObjViewModelLoopCalc.displayModuleCounter[AllDevices.LoopChoosen][k];
                    DisplayModuleCounter = tmpArray;

                    // Recalculates the chosen loop with module input, using the stored starter
                    // value of the output loop, so the displayed results match the capped count.
                    ObjModelLoopCalc.Calculate(AllDevices.LoopChoosen, AllDevices.LoopChoosenOut, ViewModelLoopCalc.INPUT_MODULES, ObjViewModelLoopCalc._displayCsRcCalcStarter[AllDevices.LoopChoosenOut]);
                    DisplayCalcResults(AllDevices.LoopChoosen, AllDevices.LoopChoosenOut);
                }
                // BOSEC is only offered on panel 0; panels 1 and 2 uncheck, disable and grey it
                // out.
                ChbBOSEC.SetValue(IsEnabledProperty, true);
                ChbBOSEC.SetValue(ForegroundProperty, Brushes.Black);
                radbtnPrev = panel_iRIS8;
                // In the collapsed layout panel 0 gets a 95-pixel Row3, against 65 for the other
                // panels; in the expanded layout resizeMainWin sets the size instead.
                if(!mainWinExpanded) {
                    Row3.Height = (GridLength)new GridLengthConverter().ConvertFromString("95"); //Row 3
                    RowLoopsConsumption.Height = (GridLength)new GridLengthConverter().ConvertFromString("30"); //Row 4 - loops - consumption
                }
            } else if(panelIndex == 1) {
                _displayCurrentPanel = new bool[] { false, true, false };
                ObjViewModelLoopCalc.displaySelectedPanel = new string[] { "False", "True", "False" };
                panel_iRIS4.SetValue(FontWeightProperty, FontWeights.Bold);
                LblPanel.SetResourceReference(ContentProperty, "lbl_IRIS4");
                // Setting IsChecked through SetValue does not raise Click, so ChbBOSEC_Click and
                // its confirmation prompt do not run here.
                ChbBOSEC.SetValue(ToggleButton.IsCheckedProperty, false);
                ChbBOSEC.SetValue(IsEnabledProperty, false);
                ChbBOSEC.SetValue(ForegroundProperty, Brushes.Gray);
                if(AllDevices.LoopChoosen < 8 && int.Parse(ObjViewModelLoopCalc.displayModuleCounter[AllDevices.LoopChoosen][20]) > 20) {
                    ObjViewModelLoopCalc.displayModuleCounter[AllDevices.LoopChoosen][20] = (20).ToString();

                    string[][] tmpArray = new string[8][];
                    for(int k = 0; k < tmpArray.Length; k++) tmpArray[k] = new string[22];
                    for(int k = 0; k < 22; k++) tmpArray[AllDevices.LoopChoosen][k] = ObjViewModelLoopCalc.displayModuleCounter[AllDevices.LoopChoosen][k];
                    DisplayModuleCounter = tmpArray;

                    ObjModelLoopCalc.Calculate(AllDevices.LoopChoosen, AllDevices.LoopChoosenOut, ViewModelLoopCalc.INPUT_MODULES, ObjViewModelLoopCalc._displayCsRcCalcStarter[AllDevices.LoopChoosenOut]);
                    DisplayCalcResults(AllDevices.LoopChoosen, AllDevices.LoopChoosenOut);
                }
                radbtnPrev = panel_iRIS4;
                if(!mainWinExpanded) {
                    Row3.Height = (GridLength)new GridLengthConverter().ConvertFromString("65"); //Row 3
                    RowLoopsConsumption.Height = (GridLength)new GridLengthConverter().ConvertFromString("30"); //Row 4 - loops - consumption
                }
            } else if(panelIndex == 2) {
                // Panel 2 marks both the second and third bool slots but only the third string
                // slot. panel_Click tests for slots 1 and 2 being true together to tell panel 2
                // from panel 1.
                _displayCurrentPanel = new bool[] { false, true, true };
                ObjViewModelLoopCalc.displaySelectedPanel = new string[] { "False", "False", "True" };
                panel_SIMPO.SetValue(FontWeightProperty, FontWeights.Bold);
                LblPanel.SetResourceReference(ContentProperty, "lbl_SIMPO");
                ChbBOSEC.SetValue(ToggleButton.IsCheckedProperty, false);
                ChbBOSEC.SetValue(IsEnabledProperty, false);
                ChbBOSEC.SetValue(ForegroundProperty, Brushes.Gray);
                // Panel 2 allows at most 5 at index 20, so a "12" left from panel 0 becomes "5"
                // and the loop is recalculated.
                if(AllDevices.LoopChoosen < 8 && int.Parse(ObjViewModelLoopCalc.displayModuleCounter[AllDevices.LoopChoosen][20]) > 5) {
                    ObjViewModelLoopCalc.displayModuleCounter[AllDevices.LoopChoosen][20] = (5).ToString();

                    string[][] tmpArray = new string[8][];
                    for(int k = 0; k < tmpArray.Length; k++) tmpArray[k] = new string[22];
                    for(int k = 0; k < 22; k++) tmpArray[AllDevices.LoopChoosen][k] = ObjViewModelLoopCalc.displayModuleCounter[AllDevices.LoopChoosen][k];
                    DisplayModuleCounter = tmpArray;

                    ObjModelLoopCalc.Calculate(AllDevices.LoopChoosen, AllDevices.LoopChoosenOut, ViewModelLoopCalc.INPUT_MODULES, ObjViewModelLoopCalc._displayCsRcCalcStarter[AllDevices.LoopChoosenOut]);
                    DisplayCalcResults(AllDevices.LoopChoosen, AllDevices.LoopChoosenOut);
                }
                radbtnPrev = panel_SIMPO;
                if(!mainWinExpanded) {
                    Row3.Height = (GridLength)new GridLengthConverter().ConvertFromString("65"); //Row 3
                    RowLoopsConsumption.Height = (GridLength)new GridLengthConverter().ConvertFromString("30"); //Row 4 - loops - consumption
                }
            }
            // PanelType is stored before the switch below, which reads it to pick the scroll
            // limits.
            AllDevices.PanelType = panelIndex;
            DisplayCurrentPanel = _displayCurrentPanel;
            DisplaySelectedPanel = ObjViewModelLoopCalc.displaySelectedPanel;

            // Keeps the bare panel caption; ChbBOSEC_Click appends the BOSEC suffix to this value
            // rather than to the current label, so the suffix is never doubled.
            tagPanel = LblPanel.Content.ToString();

            // The horizontal loop list restarts at its left edge, so the left arrow is dimmed and
            // has no tooltip.
            LeftScrollArrow.Opacity = 0.25;
            LeftScrollArrow.ToolTip = null;
            LeftScrollArrow_ToolTipLast = "";

            // Panel 1 scrolls one page, to the periphery; panel 2 cannot scroll, so Max_H_offset
            // is 0 and the right arrow is dimmed; panel 0 and any other value scroll to
            // SCROLL_PAGE_LOOPS_MAX with the extender tooltip. The *_ToolTipLast fields keep the
            // resource key, or "" for none.
            switch(AllDevices.PanelType) {
                case 1:
                    RightScrollArrow.Opacity = 1;
                    Max_H_offset = SCROLL_PAGE_LOOPS;
                    RightScrollArrow.ToolTip = Application.Current.Resources["cap_Periphery"].ToString();
                    RightScrollArrow_ToolTipLast = "cap_Periphery";
                    break;
                case 2:
                    RightScrollArrow.Opacity = 0.25;
                    Max_H_offset = 0;
                    RightScrollArrow.ToolTip = null;
                    RightScrollArrow_ToolTipLast = "";
                    break;
                default:
                    RightScrollArrow.Opacity = 1;
                    Max_H_offset = SCROLL_PAGE_LOOPS_MAX;
                    RightScrollArrow.ToolTip = Application.Current.Resources["per_Extender"].ToString();
                    RightScrollArrow_ToolTipLast = "per_Extender";
                    break;
            }

            //arrows activity/ tooltip on resize/ panel change - if currently corresponding, graphics and restoration
            if(ActualWidth > MAINWIN_MINWIDTH_SWAP_ARROWFUNC) {
                // Above MAINWIN_MINWIDTH_SWAP_ARROWFUNC the limits set above are overridden: both
                // arrows are dimmed, the list returns to offset 0, the page is reset to -1 and the
                // tooltips are rebuilt for that page.
                LeftScrollArrow.Opacity = RightScrollArrow.Opacity = 0.25;
                ScrollViewerLoops.ScrollToHorizontalOffset(0);
                ScrollLoopsPage = -1;
                MakeArrowsTooltips(ScrollLoopsPage);
            }

            // In expanded mode resizeMainWin recomputes the size; in collapsed mode only the
            // minimum width is reset, so the current width stays.
            if(mainWinExpanded) {
                resizeMainWin();
            } else {
                // Chained assignment over two lines: MinWidth takes the collapsed width and is
                // then written back as a dependency property value.
                MainWin.MinWidth =
                MAINWIN_WIDTH_COLLAPSED;
                MainWin.SetValue(MinWidthProperty, MainWin.MinWidth);
            }
        }

        /// <summary>
        /// Runs after the radio button has already changed its checked state. Declining the prompt
        /// restores the selection from _displayCurrentPanel; accepting calls Init, which starts
        /// again with the panel index from the button's Tag. That Tag must hold an integer.
        /// </summary>
        private void panel_Click(object sender, RoutedEventArgs e) {
            // If the menu timer exists, the menu icon is set to match openHamenu and the timer is
            // restarted before the prompt appears.
            if(hamenuTimer != null) {
                if(openHamenu) {
                    ObjViewModelLoopCalc._displayImgHamenu = "/Images/hamenu_close";
                    DisplayImgHamenu = ObjViewModelLoopCalc._displayImgHamenu;
                } else {
                    ObjViewModelLoopCalc._displayImgHamenu = "/Images/hamenu_open";
                    DisplayImgHamenu = ObjViewModelLoopCalc._displayImgHamenu;
                }
                hamenuTimer.IsEnabled = true;
                hamenuTimer.Start();
            }

            if(MessageBox.Show(Application.Current.Resources["msg_Reset_Panel"].ToString(), Application.Current.Resources["cap_Confirm"].ToString(), MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No) {
                // Rebuilds both selection arrays from the bool pattern selectPanel wrote. {true,…}
                // is panel 0, {false,true,true} is panel 2, and anything else falls back to panel
                // 1. New arrays are assigned so the properties receive new objects.
                if(_displayCurrentPanel[0] == true) {
                    ObjViewModelLoopCalc.displaySelectedPanel = new string[] { "True", "False", "False" };
                    _displayCurrentPanel = new bool[] { true, false, false };
                } else if(_displayCurrentPanel[1] == true && _displayCurrentPanel[2] == true) {
                    ObjViewModelLoopCalc.displaySelectedPanel = new string[] { "False", "False", "True" };
                    _displayCurrentPanel = new bool[] { false, true, true };
                } else {
                    ObjViewModelLoopCalc.displaySelectedPanel = new string[] { "False", "True", "False" };
                    _displayCurrentPanel = new bool[] { false, true, false };
                }
                DisplayCurrentPanel = _displayCurrentPanel;
                DisplaySelectedPanel = ObjViewModelLoopCalc.displaySelectedPanel;
            } else {
                Init(false, int.Parse(((sender as RadioButton).Tag).ToString()));
            }
        }




        #endregion === Panels =========================================================================================================================================

        #region === Header ============================================================================================================================================

        /// <summary>
        /// Shows help in the content area. It hides the device, loop-calc, loop and consumption
        /// strips and, in collapsed mode, stretches UserContent1 over rows 1–4 and columns 0–2. In
        /// expanded mode the current grid placement is left as is.
        /// </summary>
        private void Help_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            StpanButtonsDevices.Visibility = Visibility.Collapsed;
            StpanButtonsLoopCalc.Visibility = Visibility.Collapsed;
            GridButtonsLoops.Visibility = Visibility.Collapsed;
            StpanConsumptions.Visibility = Visibility.Collapsed;
            if(!mainWinExpanded) {
                UserContent1.SetValue(Grid.RowProperty, 1);
                UserContent1.SetValue(Grid.RowSpanProperty, 4);
                UserContent1.SetValue(Grid.ColumnProperty, 0);
                UserContent1.SetValue(Grid.ColumnSpanProperty, 3);
            }
            // The help view model is created once and reused on later clicks.
            if(vmHelp == null) vmHelp = new ViewModelHelp();
            UserContent1.DataContext = vmHelp;
            LblCategory.Content = Application.Current.Resources["hm_Help"].ToString();
            // Sets the flag before closing, so closeHamenu runs here even after a focus change
            // into the menu cleared it.
            canCloseHamenu = true;
            closeHamenu();
        }

        /// <summary>
        /// After confirmation the reset icon spins and the window is set up again for the current
        /// PanelType.
        /// </summary>
        private void LblReset_MouseDown(object sender, MouseButtonEventArgs e) {
            if(MessageBox.Show(Application.Current.Resources["msg_Reset"].ToString(), Application.Current.Resources["cap_Confirm"].ToString(), MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes) {
                DoubleAnimation da_reset = new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(0.5)));
                Storyboard sb_reset = new Storyboard();
                Storyboard.SetTarget(da_reset, ImgReset);
                // The property path only resolves if ImgReset's RenderTransform is a
                // RotateTransform; a new storyboard rotates it from 0 to 360 degrees over 0.5 s on
                // every reset.
                Storyboard.SetTargetProperty(da_reset, new PropertyPath("(UIElement.RenderTransform).(RotateTransform.Angle)"));
                sb_reset.Children.Add(da_reset);
                sb_reset.Begin();
                // Begin only starts the animation, so Init runs while the icon is still turning.
                Init(false, AllDevices.PanelType);
            }
        }

        #endregion === Header =========================================================================================================================================

        #region === UserContent =======================================================================================================================================

        /// <summary>
        /// Focus moving into the main grid closes an open menu (width above 0), unless
        /// Menu_GotFocus has just cleared the flag. In that case this one event is skipped and the
        /// flag is set again for the next one.
        /// </summary>
        private void MainGrid_GotFocus(object sender, RoutedEventArgs e) {
            if(GridHamenuPanel.Width > 0 && canCloseHamenu == true) closeHamenu();
            canCloseHamenu = true;
        }

        /// <summary>
        /// Clears the flag so the focus event that reaches MainGrid_GotFocus does not close the
        /// menu being used.
        /// </summary>
        private void Menu_GotFocus(object sender, RoutedEventArgs e) {
            canCloseHamenu = false;
        }


        /// <summary>
        /// There are three paths. Checking and confirming sets up the window again with BOSEC;
        /// checking and declining unchecks the box again; unchecking applies at once with no prompt
        /// and no Init. Each path updates the model flag, the bosec field and the Bosec property in
        /// that order, then rebuilds the label from tagPanel.
        /// </summary>
        private void ChbBOSEC_Click(object sender, RoutedEventArgs e) {
            canCloseHamenu = true;
            closeHamenu();
            ModelHardware.BOSEC_variant = ChbBOSEC.IsChecked.Value;
            if(ModelHardware.BOSEC_variant) {
                // Example: with tagPanel "A" and box content "B", a confirmed check leaves the
                // label as "A (B)", while declining or unchecking leaves it as "A".
                if(MessageBox.Show(Application.Current.Resources["msg_Reset_Bosec"].ToString(), Application.Current.Resources["cap_Confirm"].ToString(), MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes) {
                    bosec = ModelHardware.BOSEC_variant;
                    Bosec = bosec;
                    Init(true, AllDevices.PanelType);
                    tagBOSEC = ModelHardware.BOSEC_variant ? " (" + (ChbBOSEC.Content.ToString() + ")") : "";
                    LblPanel.Content = tagPanel + tagBOSEC;
                } else {
                    // The box is unchecked first and the model flag is read back from it, so
                    // model, field and property all end as false.
                    ChbBOSEC.SetValue(ToggleButton.IsCheckedProperty, false);
                    ModelHardware.BOSEC_variant = ChbBOSEC.IsChecked.Value;
                    bosec = ModelHardware.BOSEC_variant;
                    Bosec = bosec;

                    tagBOSEC = ModelHardware.BOSEC_variant ? " (" + (ChbBOSEC.Content.ToString() + ")") : "";
                    LblPanel.Content = tagPanel + tagBOSEC;
                }
            } else {
                bosec = ModelHardware.BOSEC_variant;
                Bosec = bosec;
                tagBOSEC = ModelHardware.BOSEC_variant ? " (" + (ChbBOSEC.Content.ToString() + ")") : "";
                LblPanel.Content = tagPanel + tagBOSEC;
            }

            // Each path recalculates the chosen loop with -1 and "-1" as input selector and value.
            ObjModelLoopCalc.Calculate(AllDevices.LoopChoosen, AllDevices.LoopChoosenOut, -1, "-1");
            DisplayCalcResults(AllDevices.LoopChoosen, AllDevices.LoopChoosenOut);
        }

        /// <summary>
        /// Only closes the menu; the checkbox state is handled elsewhere, through its binding.
        /// </summary>
        private void ChbLineVisible_Click(object sender, RoutedEventArgs e) {
            canCloseHamenu = true;
            closeHamenu();
        }

        /// <summary>
        /// Same as above: forces the menu to close after any generic checkbox click.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e) {
            canCloseHamenu = true;
            closeHamenu();
        }

        #endregion === UserContent ====================================================================================================================================

        #region main window ===========================================================================================================================================

        /// <summary>
        /// Fills the ref arguments from the cursor position. The size comes from the screen under
        /// the cursor, and the primary screen is taken as the one containing point (0,0).
        /// primScreen is true when both lookups return the same screen index.
        /// </summary>
        private void getScreenRes(ref bool primScreen, ref double currScreenW, ref double currScreenH, ref double primScreenW, ref double primScreenH) {
            var mP = WindowHelpers.GetCursorPosition();
            int currScreen = WindowHelpers.CurrentScreenIndex((int)mP.X, (int)mP.Y);
            var currentScreen = WindowHelpers.ScreenRealRes(WindowHelpers.CurrentScreenName((int)mP.X, (int)mP.Y));
            mP = currentScreen;
            currScreenW = mP.X;
            currScreenH = mP.Y;

            int primScreenIndex = WindowHelpers.CurrentScreenIndex(0, 0);
            var primaryScreen = WindowHelpers.ScreenRealRes(WindowHelpers.CurrentScreenName(0, 0));
            mP = primaryScreen;
            primScreenW = mP.X;
            primScreenH = mP.Y;

            primScreen = (currScreen == primScreenIndex) ? true : false;
        }

        /// <summary>
        /// Sets the minimum height and limits the starting height to the work area height, so the
        /// window cannot open taller than the usable screen.
        /// </summary>
        private void MainWin_Loaded(object sender, RoutedEventArgs e) {
            MinHeight = MAINWIN_HEIGHT_DEFAULT;
            if(Height > SystemParameters.WorkArea.Height) {
                Height = SystemParameters.WorkArea.Height;
            }
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) {
            return IntPtr.Zero;
        }

        /// <summary>
        /// Changing main window from collapsed to expanded (bigger) style and vice versa.
        /// </summary>
        private void toggleWindow() {

            // The screen values are gathered before the mode is flipped; the branches below do not
            // read them.
            double currScreenW = 0, currScreenH = 0, primScreenW = 0, primScreenH = 0;
            bool primScreen = false;
            getScreenRes(ref primScreen, ref currScreenW, ref currScreenH, ref primScreenW, ref primScreenH);

            // The flag is flipped first, so the branches below describe the new mode: true means
            // the window is being expanded.
            mainWinExpanded = !mainWinExpanded;

            if(mainWinExpanded) {
                // Row1's actual height is saved before it is set to zero; the collapse branch
                // restores it from row1Height. The restore therefore depends on an earlier expand
                // having stored it.
                resizeMainWin();
                // Row 1 height is kept in row1Height before being collapsed to 0, so the collapsed layout
                // can restore it.
                row1Height = Row1.ActualHeight;
                Row1.Height = new GridLength(0);

                UserContent1.SetValue(Grid.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
                UserContent1.SetValue(Grid.RowProperty, 2);
                UserContent1.SetValue(Grid.RowSpanProperty, 1);
                UserContent1.SetValue(Grid.ColumnProperty, 1);
                UserContent1.SetValue(Grid.ColumnSpanProperty, 1);

                StpanButtonsDevices.Visibility = Visibility.Visible;

                // The three full-size device view models are built once; later expansions reuse
                // them with their state.
                if(vmFull_Det == null) vmFull_Det = new ViewModelDevDetectorsFull();
                if(vmFull_Mod == null) vmFull_Mod = new ViewModelDevModulesFull();
                if(vmFull_Snd == null) vmFull_Snd = new ViewModelDevSoundersFull();

                // The device tab active last picks the content: modules, accessories, sounders or,
                // by default, detectors. With no previous device button, detectors are shown and
                // their button is made active.
                if(btnPrev_Device != null) {
                    switch(btnPrev_Device.Name) {
                        case "BtnModules": UserContent1.DataContext = vmFull_Mod; break;
                        case "BtnAccessories": UserContent1.DataContext = vmDevAcc; break;
                        case "BtnSounders": UserContent1.DataContext = vmFull_Snd; break;
                        default: UserContent1.DataContext = vmFull_Det; break;
                    }
                } else {
                    UserContent1.DataContext = vmFull_Det;
                    setActiveButton_Devices(BtnDetectors);
                }
                if(vmFull_Line == null) vmFull_Line = new ViewModelLineFull();
                UserContent2.DataContext = vmFull_Line;
                if(vmFull_Batt == null) vmFull_Batt = new ViewModelBattFull();
                UserContent3.DataContext = vmFull_Batt;

                // Both branches turn off cross-section override mode, so neither layout starts in
                // it.
                ObjViewModelLoopCalc.overrideModeCS = false;
                OverrideModeCS = ObjViewModelLoopCalc.overrideModeCS;

                StpanButtonsLoopCalc.Visibility = Visibility.Hidden;
                GridButtonsLoops.Visibility = Visibility.Collapsed;
                StpanConsumptions.Visibility = Visibility.Collapsed;
                lblConsumptionVisibility = Visibility.Collapsed;
                DisplayConsumptionLabels = lblConsumptionVisibility;

                // The collapsed category caption is stored so that collapsing can put it back; the
                // caption is replaced while expanded.
                lblCategoryTmp = LblCategory.Content.ToString();
                LblCategory.Content = Application.Current.Resources["cap_Devices"].ToString();

                //ToggleWin Tooltip 
                ObjViewModelLoopCalc._displayTooltip_ToggleWin = Application.Current.Resources["tt_Collapse"].ToString();
                DisplayTooltip_ToggleWin = ObjViewModelLoopCalc._displayTooltip_ToggleWin;
                //Collapse/Expand ToggleWin Button
                ObjViewModelLoopCalc._displayImgToggleWindow = "/Images/collapse_window";
                DisplayImgToggleWindow = ObjViewModelLoopCalc._displayImgToggleWindow;

                // Picks the calculation input from the input number: below 2 gives INPUT_CROSSSECTION,
                // otherwise INPUT_LOOPLENGTH; if it is not a valid int both stay -1.
                int inputIndex = -1;
                int inputNr = -1;
                if(ModelHardware.IsValidInt(ObjViewModelLoopCalc._displayInputNr)) {
                    inputNr = int.Parse(ObjViewModelLoopCalc._displayInputNr);
                    inputIndex = inputNr < 2 ? ViewModelLoopCalc.INPUT_CROSSSECTION : ViewModelLoopCalc.INPUT_LOOPLENGTH;
                }

                // Recalculates all eight loops, each into its own output index, with the same
                // input. Results are shown after the loop calculation and shown again after the
                // battery calculation, so the battery figures are included. Example:
                // _displayInputNr "1" gives INPUT_CROSSSECTION with 1, and "3" gives
                // INPUT_LOOPLENGTH with 3.
                for(int i = 0; i < 8; i++) {
                    ObjModelLoopCalc.Calculate(i, i, inputIndex, inputNr.ToString());
                    DisplayCalcResults(i, i);
                    ObjModelBattCalc.Calculate();
                    DisplayCalcResults(i, i);
                }

                GridLengthConverter gridLengthConverter = new GridLengthConverter();
                Row3.Height = (GridLength)gridLengthConverter.ConvertFromString("95");
                RowLoopsConsumption.Height = (GridLength)gridLengthConverter.ConvertFromString("30");
                // Every loop's starter value is set to the input number string, so later
                // single-loop recalculations, such as in selectPanel, start from the same input.
                for(int i = 0; i < 8; i++) ObjViewModelLoopCalc._displayCsRcCalcStarter[i] = ObjViewModelLoopCalc._displayInputNr;
                DisplayCsRcCalcStarter = ObjViewModelLoopCalc._displayCsRcCalcStarter;

            } else {
                // The second and third content areas are only used when expanded, so their data
                // contexts are cleared.
                UserContent2.DataContext = null;
                UserContent3.DataContext = null;
                // Width and minimum width share one chained assignment; the height goes back to
                // the default, and all three are then written as dependency property values.
                MainWin.MinWidth =
                MainWin.Width = MAINWIN_WIDTH_COLLAPSED;
                MainWin.Height = MAINWIN_HEIGHT_DEFAULT;
                MainWin.SetValue(WidthProperty, MainWin.Width);
                MainWin.SetValue(HeightProperty, MainWin.Height);
                MainWin.SetValue(MinWidthProperty, MainWin.MinWidth);

                ObjViewModelLoopCalc.overrideModeCS = false;
                OverrideModeCS = ObjViewModelLoopCalc.overrideModeCS;

                StpanButtonsLoopCalc.Visibility = Visibility.Visible;
                GridButtonsLoops.Visibility = Visibility.Visible;
                StpanConsumptions.Visibility = Visibility.Visible;
                lblConsumptionVisibility = Visibility.Visible;
                DisplayConsumptionLabels = lblConsumptionVisibility;

                // Restores the Row1 height saved during the last expand.
                Row1.Height = new GridLength(row1Height);

                UserContent1.SetValue(Grid.RowProperty, 1);
                UserContent1.SetValue(Grid.RowSpanProperty, 2);
                UserContent1.SetValue(Grid.ColumnProperty, 0);
                UserContent1.SetValue(Grid.ColumnSpanProperty, 3);
                GridLengthConverter gridLengthConverter = new GridLengthConverter();

                // Col1 gets a proportional "65*" width, so it takes its share of the free space
                // rather than a fixed size.
                GridLength gd = (GridLength)gridLengthConverter.ConvertFromString("65*");
                Col1.Width = gd;
                UserContent1.SetValue(Grid.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);

                ObjViewModelLoopCalc._displayTooltip_ToggleWin = Application.Current.Resources["tt_Expand"].ToString();
                DisplayTooltip_ToggleWin = ObjViewModelLoopCalc._displayTooltip_ToggleWin;
                ObjViewModelLoopCalc._displayImgToggleWindow = "/Images/expand_window";
                DisplayImgToggleWindow = ObjViewModelLoopCalc._displayImgToggleWindow;
                // Puts back the caption saved when expanding.
                LblCategory.Content = lblCategoryTmp;

                // Makes the last category button active again and restores its view model. The
                // devices category, and no previous category at all, reselect the devices button;
                // the devices case also reselects the last device tab, falling back to detectors.
                if(btnPrev_Category != null) {
                    switch(btnPrev_Category.Name) {
                        case "BtnLoopLength":
                            setActiveButton(BtnLoopLength);
                            UserContent1.DataContext = vmLoopLen;
                            break;
                        case "BtnCrossSec":
                            setActiveButton(BtnCrossSec);
                            UserContent1.DataContext = vmCrossSec;
                            break;
                        case "BtnBattery":
                            setActiveButton(BtnBattery);
                            UserContent1.DataContext = vmBattery;
                            break;
                        default:
                            setActiveButton(BtnDevices);
                            if(btnPrev_Device != null) setActiveButton_Devices(btnPrev_Device);
                            else setActiveButton_Devices(BtnDetectors);
                            break;
                    }
                } else {
                    setActiveButton(BtnDevices);
                    setActiveButton_Devices(BtnDetectors);
                }
                // Both are set before the loop button is activated, so that activation sees the
                // current loop as the last real one and the click flag cleared.
                lastRealLoopBtn = AllDevices.LoopChoosen;
                realLoopBtnClick = false;
                // Loops 0–7 map to the eight loop buttons and 8 to the periphery button; any other
                // value falls back to loop 1.
                switch(AllDevices.LoopChoosen) {
                    case 0: setActiveButton_Loops(BtnLoop1); break;
                    case 1: setActiveButton_Loops(BtnLoop2); break;
                    case 2: setActiveButton_Loops(BtnLoop3); break;
                    case 3: setActiveButton_Loops(BtnLoop4); break;
                    case 4: setActiveButton_Loops(BtnLoop5); break;
                    case 5: setActiveButton_Loops(BtnLoop6); break;
                    case 6: setActiveButton_Loops(BtnLoop7); break;
                    case 7: setActiveButton_Loops(BtnLoop8); break;
                    case 8: setActiveButton_Loops(BtnPeriphery); break;
                    default: setActiveButton_Loops(BtnLoop1); break;
                }
                // The collapsed view shows one loop, so only the chosen loop is recalculated,
                // using the starter value of its output loop, and the battery calculation follows
                // it.
                ObjModelLoopCalc.Calculate(AllDevices.LoopChoosen, AllDevices.LoopChoosenOut, -1, ObjViewModelLoopCalc._displayCsRcCalcStarter[AllDevices.LoopChoosenOut]);
                DisplayCalcResults(AllDevices.LoopChoosen, AllDevices.LoopChoosenOut);
                ObjModelBattCalc.Calculate();
                DisplayCalcResults(AllDevices.LoopChoosen, AllDevices.LoopChoosenOut);
            }
        }

        public void LblToggleWindow_MouseDown(object sender, MouseButtonEventArgs e) {
            toggleWindow();
        }

        #endregion main window ========================================================================================================================================

    }
}
