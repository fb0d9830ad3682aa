/*
 * Handles the main window's navigation: switching language from a menu, picking a category
 * (devices, loop length, cross-section, battery), picking a loop or the periphery entry, and
 * moving the hamenu panel. Category handlers place UserContent1 in the grid when the window is not
 * expanded and give it a view model that is created once and then reused. Loop clicks replay the
 * remembered category handler with a null event argument, then rerun the loop and battery
 * calculations and show the results. The hamenu panel's width is changed in steps by hamenuTimer,
 * and openHamenu picks the direction. State shared between handlers includes btnPrev_Category,
 * btnPrev_Loop, realLoopBtnClick and mainWinExpanded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Threading;
using System.Windows.Input;
using System.Resources;
using LoopCalc.Properties;
using LoopCalc.Models;
using LoopCalc.ViewModels;

namespace LoopCalc
{
	/// <summary>
	/// Interakční logika pro MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window, INotifyPropertyChanged
	{
		/// <summary>
		/// Acts only when sender is a MenuItem whose Tag holds a CultureInfo; any other sender or
		/// tag leaves everything unchanged. Every localized caption and tooltip below is read from
		/// Application.Current.Resources after App.Language has been assigned.
		/// </summary>
		private void ChangeLanguageClick(Object sender, EventArgs e)
		{

			MenuItem menuItem = sender as MenuItem;
			if (menuItem != null)
			{
				CultureInfo lang = menuItem.Tag as CultureInfo;
				if (lang != null)
				{
					App.Language = lang;
					// The icon name is the first two letters of the culture name, so "cs-CZ" gives
					// "Images/Flags/cs". The culture name must have at least two characters, or
					// Substring throws.
					DisplayLangIcon = "Images/Flags/" + lang.Name.Substring(0, 2);

					buttonTitles[0] = Application.Current.Resources["cap_Devices"].ToString();
					buttonTitles[1] = Application.Current.Resources["cap_LoopLength"].ToString();
					buttonTitles[2] = Application.Current.Resources["cap_CrossSection"].ToString();
					// The category title follows whichever view model UserContent1 is showing.
					// Anything unmatched, including vmBattPeriphery, falls back to the Devices
					// caption.
					if (UserContent1.DataContext == vmHelp)
						LblCategory.Content = Application.Current.Resources["hm_Help"].ToString();
					else if (UserContent1.DataContext == vmCrossSec)
						LblCategory.Content = Application.Current.Resources["cap_CrossSection"].ToString();
					else if (UserContent1.DataContext == vmLoopLen)
						LblCategory.Content = Application.Current.Resources["cap_LoopLength"].ToString();
					else if (UserContent1.DataContext == vmBattery)
						LblCategory.Content = Application.Current.Resources["cap_Battery"].ToString();
					else
						LblCategory.Content = Application.Current.Resources["cap_Devices"].ToString();
					// lbl1 to lbl3 can be null, so each one is checked before its caption is
					// reset.
					if (lbl1 != null)
						lbl1.Content = Application.Current.Resources["cap_Devices"].ToString();
					if (lbl2 != null)
						lbl2.Content = Application.Current.Resources["cap_LoopLength"].ToString();
					if (lbl3 != null)
						lbl3.Content = Application.Current.Resources["cap_CrossSection"].ToString();

					// The toggle tooltip must match the current window state: Collapse when
					// expanded, Expand otherwise.
					if (mainWinExpanded)
						ObjViewModelLoopCalc._displayTooltip_ToggleWin = Application.Current.Resources["tt_Collapse"].ToString();
					else
						ObjViewModelLoopCalc._displayTooltip_ToggleWin = Application.Current.Resources["tt_Expand"].ToString();

					// The ...ToolTipLast fields hold the resource key of each arrow's current
					// tooltip, so it can be looked up again in the new language. An empty key
					// means the arrow has no tooltip.
					if (LeftScrollArrow_ToolTipLast.Length > 0)
						LeftScrollArrow.ToolTip = Application.Current.Resources[LeftScrollArrow_ToolTipLast].ToString();
					else
						LeftScrollArrow.ToolTip = null;
					if (RightScrollArrow_ToolTipLast.Length > 0)
						RightScrollArrow.ToolTip = Application.Current.Resources[RightScrollArrow_ToolTipLast].ToString();
					else
						RightScrollArrow.ToolTip = null;
					_displayTooltipsStringsMin_Inputs[0] = Application.Current.Resources["tt_SmallVal"].ToString();
					_displayTooltipsStringsMin_Inputs[1] = Application.Current.Resources["tt_SmallVal"].ToString() + " (" + 13d.ToString() + " Ω/km)";
					for (int i = 0; i < 8; i++)
					{
						_displayTooltipsStringsMin_Inputs[2] = Application.Current.Resources["tt_SmallVal"].ToString();
					}
					_displayTooltipsStringsMax_Inputs[0] = Application.Current.Resources["tt_BigVal"].ToString() + " (Max " + 2.5.ToString() + " mm2)";
					_displayTooltipsStringsMax_Inputs[1] = Application.Current.Resources["tt_BigVal"].ToString();
					_displayTooltipsStringsMax_Inputs[2] = Application.Current.Resources["tt_BigVal"].ToString() + " (Max " + ModelHardware.MAX_LOOPLEN_VALUE.ToString() + " m)";
					OnPropertyChanged("");

					// Setting canCloseHamenu first lets closeHamenu shrink the panel even when
					// openHamenu is false.
					canCloseHamenu = true;
					closeHamenu();
				}
			}
		}

		/// <summary>
		/// The four device sub-buttons share one path. Each passes itself to
		/// setActiveButton_Devices.
		/// </summary>
		private void BtnDetectors_Click(object sender, RoutedEventArgs e)
		{
			setActiveButton_Devices(sender as Button);
		}

		private void BtnModules_Click(object sender, RoutedEventArgs e)
		{
			setActiveButton_Devices(sender as Button);
		}

		private void BtnAccessories_Click(object sender, RoutedEventArgs e)
		{
			setActiveButton_Devices(sender as Button);
		}

		private void BtnSounders_Click(object sender, RoutedEventArgs e)
		{
			setActiveButton_Devices(sender as Button);
		}

		/// <summary>
		/// Highlights the Devices category and restores the previously chosen device sub-button.
		/// Unlike the other category handlers, this one does not change UserContent1.DataContext.
		/// </summary>
		private void BtnDevices_Click(object sender, RoutedEventArgs e)
		{
			setActiveButton(sender as Button);
			setActiveButton_Devices(btnPrev_Device);
			GridButtonsLoops.Visibility= Visibility.Visible;
			if (!mainWinExpanded)
			{
				// In the collapsed window the content starts at column 1 and spans two columns,
				// leaving column 0 free.
				UserContent1.SetValue(Grid.RowProperty, 2);
				UserContent1.SetValue(Grid.RowSpanProperty, 1);
				UserContent1.SetValue(Grid.ColumnProperty, 1);
				UserContent1.SetValue(Grid.ColumnSpanProperty, 2);
			}
			BtnPeriphery.Visibility = Visibility.Visible;
			// A null e means BtnLoops_Click called this handler. That caller highlights the loop
			// button itself, with realLoopBtnClick true. A user click instead clears the flag and
			// re-highlights btnPrev_Loop.
			if (e != null)
			{
				realLoopBtnClick = false;
				setActiveButton_Loops(btnPrev_Loop);
			}
		}

		private void BtnLoopLength_Click(object sender, RoutedEventArgs e)
		{
			setActiveButton(sender as Button);
			GridButtonsLoops.Visibility = Visibility.Visible;
			if (!mainWinExpanded)
			{
				UserContent1.SetValue(Grid.RowProperty, 2);
				UserContent1.SetValue(Grid.RowSpanProperty, 1);
				UserContent1.SetValue(Grid.ColumnProperty, 0);
				UserContent1.SetValue(Grid.ColumnSpanProperty, 3);
			}

			// The view model is built on first use and the same instance is reused on later
			// visits.
			if (vmLoopLen == null) vmLoopLen = new ViewModelLoopLength();
			UserContent1.DataContext = vmLoopLen;

			BtnPeriphery.Visibility = Visibility.Collapsed;
			// BtnPeriphery is hidden in this category, so a periphery selection falls back to
			// BtnLoop1. lastRealLoopBtn takes BtnLoop1's Tag parsed as an integer.
			if (btnPrev_Loop.Name == BtnPeriphery.Name)
			{
				btnPrev_Loop = BtnLoop1;
				lastRealLoopBtn = Int32.Parse(BtnLoop1.Tag.ToString());
			}
			if (e != null)
			{
				realLoopBtnClick = false;
				setActiveButton_Loops(btnPrev_Loop);
			}
		}

		private void BtnCrossSec_Click(object sender, RoutedEventArgs e)
		{
			setActiveButton(sender as Button);
			GridButtonsLoops.Visibility = Visibility.Visible;
			if (!mainWinExpanded)
			{
				UserContent1.SetValue(Grid.RowProperty, 2);
				UserContent1.SetValue(Grid.RowSpanProperty, 1);
				UserContent1.SetValue(Grid.ColumnProperty, 0);
				UserContent1.SetValue(Grid.ColumnSpanProperty, 3);
			}

			if (vmCrossSec == null) vmCrossSec = new ViewModelCrossSection();
			UserContent1.DataContext = vmCrossSec;

			BtnPeriphery.Visibility = Visibility.Collapsed;
			if (btnPrev_Loop.Name == BtnPeriphery.Name)
			{
				btnPrev_Loop = BtnLoop1;
				lastRealLoopBtn = Int32.Parse(BtnLoop1.Tag.ToString());
			}
			if (e != null)
			{
				realLoopBtnClick = false;
				setActiveButton_Loops(btnPrev_Loop);
			}
		}

		private void BtnBattery_Click(object sender, RoutedEventArgs e)
		{
			setActiveButton(sender as Button);
			// Battery hides the loop buttons, so the content fills rows 1 to 3 and all three
			// columns.
			GridButtonsLoops.Visibility = Visibility.Collapsed;
			if (!mainWinExpanded)
			{
				UserContent1.SetValue(Grid.RowProperty, 1);
				UserContent1.SetValue(Grid.RowSpanProperty, 3);
				UserContent1.SetValue(Grid.ColumnProperty, 0);
				UserContent1.SetValue(Grid.ColumnSpanProperty, 3);
			}

			if (vmBattery == null) vmBattery = new ViewModelBattery();
			UserContent1.DataContext = vmBattery;
		}

		private void BtnLoops_Click(object sender, RoutedEventArgs e)
		{
			// The Tag must be integer text, or Parse throws. Tags below 8 set both LoopChoosen and
			// LoopChoosenOut; a tag of "3" sets both to 3. Tags of 8 or more leave both values as
			// they were.
			int loopNumber = Int32.Parse(((Button)sender).Tag.ToString());
			if (loopNumber < 8)
				AllDevices.LoopChoosen = loopNumber;

			if (loopNumber < 8)
				AllDevices.LoopChoosenOut = loopNumber;

			if (!mainWinExpanded)
			{
				// The content leaves column 0 to the device buttons only while they are visible;
				// otherwise it spans the full width.
				if (StpanButtonsDevices.Visibility == Visibility.Visible)
				{
					UserContent1.SetValue(Grid.RowProperty, 2);
					UserContent1.SetValue(Grid.RowSpanProperty, 1);
					UserContent1.SetValue(Grid.ColumnProperty, 1);
					UserContent1.SetValue(Grid.ColumnSpanProperty, 2);
				}
				else
				{
					UserContent1.SetValue(Grid.RowProperty, 2);
					UserContent1.SetValue(Grid.RowSpanProperty, 1);
					UserContent1.SetValue(Grid.ColumnProperty, 0);
					UserContent1.SetValue(Grid.ColumnSpanProperty, 3);
				}
			}

			// With PanelType 0 the rows become 95 and 30 whether or not the window is expanded.
			// Other panel types get 65 and 30, and only when the window is collapsed.
			if (AllDevices.PanelType == 0)
			{
				TypeConverter gridLengthConverter = new GridLengthConverter();
				GridLength row3NewHeight = (GridLength)gridLengthConverter.ConvertFromString("95");
				GridLength row4NewHeight = (GridLength)gridLengthConverter.ConvertFromString("30");
				Row3.Height = row3NewHeight;
				RowLoopsConsumption.Height = row4NewHeight;
			}
			else if (!mainWinExpanded)
			{
				TypeConverter gridLengthConverter = new GridLengthConverter();
				GridLength row3NewHeight = (GridLength)gridLengthConverter.ConvertFromString("65");
				GridLength row4NewHeight = (GridLength)gridLengthConverter.ConvertFromString("30");
				Row3.Height = row3NewHeight;
				RowLoopsConsumption.Height = row4NewHeight;
			}

			// Replays the last category with a null event argument, so that handler rebuilds the
			// layout but skips its own loop-button resync. Any index other than 1, 2 or 3 goes to
			// Devices.
			switch (tagToIndex(btnPrev_Category))
			{
				case 1: //ho_DevicesButton = 0, ho_LoopLengthButton = 1, ho_CrossSectionButton = 2, ho_BatteryButton=3
					BtnLoopLength_Click(btnPrev_Category, null);
					break;
				case 2:
					BtnCrossSec_Click(btnPrev_Category, null);
					break;
				case 3:
					BtnBattery_Click(btnPrev_Category, null);
					break;
				default:
					BtnDevices_Click(btnPrev_Category, null);
					break;
			}
			// The flag is set before setActiveButton_Loops so the call is treated as a real loop
			// click.
			realLoopBtnClick = true;
			setActiveButton_Loops(sender as Button);
			// Runs the loop calculation for the chosen loop and output, using the cross-section
			// starter stored at index LoopChoosenOut. The battery calculation runs next, and only
			// then are results displayed for the same pair.
			ObjModelLoopCalc.Calculate(AllDevices.LoopChoosen, AllDevices.LoopChoosenOut, -1, ObjViewModelLoopCalc._displayCsRcCalcStarter[AllDevices.LoopChoosenOut]);
			ObjModelBattCalc.Calculate();
			DisplayCalcResults(AllDevices.LoopChoosen, AllDevices.LoopChoosenOut);
		}

		private void BtnPeriphery_Click(object sender, RoutedEventArgs e)
		{
			if (!mainWinExpanded)
			{
				UserContent1.SetValue(Grid.RowProperty, 2);
				UserContent1.SetValue(Grid.RowSpanProperty, 1);
				UserContent1.SetValue(Grid.ColumnProperty, 0);
				UserContent1.SetValue(Grid.ColumnSpanProperty, 3);
			}
			// The periphery view sets the consumption row to 0, hiding it, and makes Row3 30 units
			// shorter than in the loop view.
			if (AllDevices.PanelType == 0)
			{
				TypeConverter gridLengthConverter = new GridLengthConverter();
				GridLength row3NewHeight = (GridLength)gridLengthConverter.ConvertFromString("65");
				GridLength row4NewHeight = (GridLength)gridLengthConverter.ConvertFromString("0");
				Row3.Height = row3NewHeight;
				RowLoopsConsumption.Height = row4NewHeight;
			}
			else if (!mainWinExpanded)
			{
				TypeConverter gridLengthConverter = new GridLengthConverter();
				GridLength row3NewHeight = (GridLength)gridLengthConverter.ConvertFromString("35");
				GridLength row4NewHeight = (GridLength)gridLengthConverter.ConvertFromString("0");
				Row3.Height = row3NewHeight;
				RowLoopsConsumption.Height = row4NewHeight;
			}

			// Parsing and re-formatting makes the Tag canonical, so "08" is shown as "8"; a
			// non-integer tag throws. LoopChoosen and LoopChoosenOut are not changed here, so the
			// later calculation uses the last loop chosen.
			ObjViewModelBattery.displayLoopChoosen = Int32.Parse(((Button)sender).Tag.ToString()).ToString();
			DisplayLoopChoosen = ObjViewModelBattery.displayLoopChoosen;

			if (vmBattPeriphery == null) vmBattPeriphery = new ViewModelBattPeriphery();
			UserContent1.DataContext = vmBattPeriphery;

			realLoopBtnClick = true;
			setActiveButton_Loops(sender as Button);
			ObjModelBattCalc.Calculate();
			DisplayCalcResults(AllDevices.LoopChoosen, AllDevices.LoopChoosenOut);
		}

		/// <summary>
		/// Does nothing until hamenuTimer exists, and then only if openHamenu or canCloseHamenu is
		/// true. Clearing openHamenu makes the next ticks shrink the panel, and clearing
		/// canCloseHamenu uses up the permission given by the language handler.
		/// </summary>
		private void closeHamenu()
		{
			if (hamenuTimer != null)
			{
				if (openHamenu || canCloseHamenu)
				{
					ObjViewModelLoopCalc._displayImgHamenu = "/Images/" + "hamenu_open";
					DisplayImgHamenu = ObjViewModelLoopCalc._displayImgHamenu;

					ObjViewModelLoopCalc._hamenuCompact = Boolean.TrueString;
					HamenuCompact = ObjViewModelLoopCalc._hamenuCompact;

					openHamenu = false;
					canCloseHamenu = false;
					hamenuTimer.IsEnabled = true;
					hamenuTimer.Start();
				}
			}
		}

		/// <summary>
		/// Each tick moves GridHamenuPanel.Width by 5. Opening stops at HAMENU_WIDTH_FULL or more
		/// and clears openHamenu, so the next start closes the panel. Closing stops at 0, sets
		/// openHamenu again, resets the bound width to "0" and clears both list selections.
		/// </summary>
		private void hamenuTimer_Tick(object sender, EventArgs e)
		{
			if (openHamenu)
			{
				GridHamenuPanel.Width += 5;
				if (GridHamenuPanel.Width >= HAMENU_WIDTH_FULL)
				{
					hamenuTimer.Stop();
					hamenuTimer.IsEnabled = false;
					openHamenu = false;
					return;
				}
			}
			else
			{
				if (GridHamenuPanel.Width > 0)
				{
					GridHamenuPanel.Width -= 5;
				}
				else
				{
					hamenuTimer.Stop();
					hamenuTimer.IsEnabled = false;
					openHamenu = true;

					ObjViewModelLoopCalc.displayHamenuWidth = "0";
					DisplayHamenuWidth = ObjViewModelLoopCalc.displayHamenuWidth;

					ListViewCategory.UnselectAll();
					ListViewHelp.UnselectAll();
				}
			}
		}

		/// <summary>
		/// Clicks are ignored while the timer is running. displayHamenuWidth must hold integer text
		/// for Parse. The state moves from closed to compact when chbCompactHamenu is set, from
		/// compact, or closed without the compact option, to full, and from any other width to
		/// closed.
		/// </summary>
		private void LblHamenu_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (hamenuTimer.IsEnabled)
				return;
			if (e.LeftButton == MouseButtonState.Pressed)
			{
				if (openHamenu && Int32.Parse(ObjViewModelLoopCalc.displayHamenuWidth) == 0 && chbCompactHamenu)
				{
					ObjViewModelLoopCalc.displayHamenuWidth = (HAMENU_WIDTH_COMPACT).ToString();
					DisplayHamenuWidth = ObjViewModelLoopCalc.displayHamenuWidth;

					ObjViewModelLoopCalc._hamenuCompact = Boolean.TrueString;
					HamenuCompact = ObjViewModelLoopCalc._hamenuCompact;
				}
				else if (Int32.Parse(ObjViewModelLoopCalc.displayHamenuWidth) == HAMENU_WIDTH_COMPACT || (Int32.Parse(ObjViewModelLoopCalc.displayHamenuWidth) == 0 && !chbCompactHamenu))
				{
					ObjViewModelLoopCalc._displayImgHamenu = "/Images/" + "hamenu_close";
					DisplayImgHamenu = ObjViewModelLoopCalc._displayImgHamenu;

					ObjViewModelLoopCalc.displayHamenuWidth = (HAMENU_WIDTH_FULL).ToString();
					DisplayHamenuWidth = ObjViewModelLoopCalc.displayHamenuWidth;

					ObjViewModelLoopCalc._hamenuCompact = Boolean.FalseString;
					HamenuCompact = ObjViewModelLoopCalc._hamenuCompact;
					// The compact opening ended with openHamenu false; the timer must open, not close.
					openHamenu = true;
				}
				else
				{
					// openHamenu is left alone here. A finished opening has already cleared it, so
					// the timer shrinks the panel.
					ObjViewModelLoopCalc._displayImgHamenu = "/Images/" + "hamenu_open";
					DisplayImgHamenu = ObjViewModelLoopCalc._displayImgHamenu;

					ObjViewModelLoopCalc.displayHamenuWidth = "0";
					DisplayHamenuWidth = ObjViewModelLoopCalc.displayHamenuWidth;

					// compact mode
					ObjViewModelLoopCalc._hamenuCompact = Boolean.TrueString;
					HamenuCompact = ObjViewModelLoopCalc._hamenuCompact;
				}
				// All three branches end by starting the timer, which also blocks further clicks
				// until the movement finishes.
				hamenuTimer.IsEnabled = true;
				hamenuTimer.Start();
			}
		}

		/// <summary>
		/// The first true flag in _displayCurrentPanel, checked from index 2 down, picks the width.
		/// With index 2 true the width is 780 even if index 1 is also true. MinWidth is set to the
		/// same value, so the user cannot shrink the window below it.
		/// </summary>
		private void resizeMainWin()
		{
			if (_displayCurrentPanel[2])    // user content 3 cross-sections
				MainWin.Width = 780;
			else if (_displayCurrentPanel[1]) // user content 2 loop length
				MainWin.Width = 950;
			else                            // user content 1 devices
				MainWin.Width = 1300;
			MainWin.Height = MAINWIN_HEIGHT_DEFAULT;
			MainWin.SetValue(FrameworkElement.WidthProperty, MainWin.Width);
			MainWin.SetValue(FrameworkElement.HeightProperty, MainWin.Height);
			MainWin.MinWidth = MainWin.Width;
			MainWin.SetValue(FrameworkElement.MinWidthProperty, MainWin.MinWidth);
		}
	}
}
