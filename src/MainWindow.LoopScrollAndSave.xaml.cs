using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;
using Newtonsoft.Json;
using System.Windows.Media;
using System.Windows.Threading;
using LoopCalc.Models;


using System.Reflection;

namespace LoopCalc
{
	public partial class MainWindow : Window, INotifyPropertyChanged
	{
		private void ListViewItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (sender is ListViewItem lviHeader)																	// switch from Panels to new Calculation
			{
				StpanButtonsLoopCalc.Visibility = Visibility.Visible;												// show <<insert>> button
				GridButtonsLoops.Visibility = Visibility.Visible;													// show loop buttons
				StpanConsumptions.Visibility = Visibility.Visible;													// show consump.part

				if (lviHeader.Tag.ToString() == "0")
				{ BtnDevices_Click(BtnDevices, e); }																// activate Devices
				else if (lviHeader.Tag.ToString() == "1")
				{ BtnLoopLength_Click(BtnLoopLength, e); }															// activate Loop Length
				else if (lviHeader.Tag.ToString() == "2")
				{ BtnCrossSec_Click(BtnCrossSec, e); }																// activate CrossSection
				else if (lviHeader.Tag.ToString() == "3")
				{ BtnBattery_Click(BtnBattery, e); }																// activate Battery
																													
				canCloseHamenu = true;																				// by Click 
				closeHamenu();																						// close drop down				
			}
		}
		private void MakeArrowsTooltips(int ScrollLoopsPage)
		{
			// Page 1 is the leftmost page, so the left arrow has no tooltip. The right tooltip
			// names the page that comes next for the current panel type.
			if (ScrollLoopsPage == 1)							// page 1 - loops: LOOP1 - LOOP4
			{
				LeftScrollArrow.ToolTip = null;									// delete tooltip
				LeftScrollArrow_ToolTipLast = "";	// indicator of last tooltip-text

				switch (AllDevices.PanelType)									// RightScrollArrow - next arrow tooltip
				{
					case 0:														// LOOP8 PANEL
					default:
						// The tooltip stores the resolved text and the "...Last" field stores the
						// resource key. A missing key makes ToString throw a
						// NullReferenceException.
						RightScrollArrow.ToolTip = Application.Current.Resources["per_Extender"].ToString();
						RightScrollArrow_ToolTipLast = "per_Extender";			// indicator of last tooltip-text
						break;

					case 1:														// LOOP4 PANEL
						RightScrollArrow.ToolTip = Application.Current.Resources["cap_Periphery"].ToString();
						RightScrollArrow_ToolTipLast = "cap_Periphery";			// indicator of last tooltip-text
						break;

					case 2:														// LOOP2 PANEL
						RightScrollArrow.ToolTip = null;						
						RightScrollArrow_ToolTipLast = "";						// indicator of last tooltip-text
						break;
				}
	
	
	
			}
			else if (ScrollLoopsPage == 2)					// page 2 - periphery
			{
				switch (AllDevices.PanelType)									// LeftScrollArrow - prev arrow tooltip
				{
					case 1:														// LOOP4 PANEL
						LeftScrollArrow.ToolTip = Application.Current.Resources["per_Panel"].ToString();
						LeftScrollArrow_ToolTipLast = "per_Panel";				// indicator of last tooltip-text
						break;

					case 2:														// LOOP2 PANEL
						LeftScrollArrow.ToolTip = null;
						LeftScrollArrow_ToolTipLast = "";						// indicator of last tooltip-text
						break;

					default:													// LOOP8, Extender
						LeftScrollArrow.ToolTip = Application.Current.Resources["per_Panel"].ToString();		// LOOP8 PANEL
						LeftScrollArrow_ToolTipLast = "per_Panel";				// indicator of last tooltip-text
						break;
				}



				switch (AllDevices.PanelType)									// RightScrollArrow - next arrow tooltip
				{
					case 1:														// LOOP4 PANEL
						RightScrollArrow.ToolTip = null;						// delete tooltip
						RightScrollArrow_ToolTipLast = "";						// indicator of last tooltip-text
						break;
						
					case 2:														// LOOP2 PANEL
						RightScrollArrow.ToolTip = null;						// delete tooltip
						RightScrollArrow_ToolTipLast = "";						// indicator of last tooltip-text
						break;
						
					default:													// LOOP8 PANEL, Extender
						RightScrollArrow.ToolTip = Application.Current.Resources["cap_Periphery"].ToString();
						RightScrollArrow_ToolTipLast = "cap_Periphery";			// indicator of last tooltip-text
						break;
				}
			}
			else if (ScrollLoopsPage > 0)								// loop_active_field
			{
				switch (AllDevices.PanelType)									// LeftScrollArrow - prev arrow tooltip
				{
					case 1:														// LOOP4 PANEL
						LeftScrollArrow.ToolTip = Application.Current.Resources["per_Panel"].ToString();
						LeftScrollArrow_ToolTipLast = "per_Panel";				// indicator of last tooltip-text
						break;

					case 2:														// LOOP2 PANEL
						LeftScrollArrow.ToolTip = null;
						LeftScrollArrow_ToolTipLast = "";						// indicator of last tooltip-text
						break;

					default:													// LOOP8, Extender
						LeftScrollArrow.ToolTip = Application.Current.Resources["per_Extender"].ToString();		// LOOP8 PANEL
						LeftScrollArrow_ToolTipLast = "per_Extender";			// indicator of last tooltip-text
						break;
				}

				RightScrollArrow.ToolTip = null;						// delete tooltip
				RightScrollArrow_ToolTipLast = "";						// indicator of last tooltip-text
			}
			else if (ScrollLoopsPage <= 0)													// load 'per_ScrollLeft', 'per_ScrollRight' tooltips at startup
			{
				LeftScrollArrow.ToolTip = Application.Current.Resources["per_ScrollLeft"].ToString();
				LeftScrollArrow_ToolTipLast = "per_ScrollLeft";						// indicator of last tooltip-text

				RightScrollArrow.ToolTip = Application.Current.Resources["per_ScrollRight"].ToString();
				RightScrollArrow_ToolTipLast = "per_ScrollRight";					// indicator of last tooltip-text
			}
		}
		private void StartAnimation(bool toTheRight)
		{
			DispatcherTimer dt = new DispatcherTimer();
			// The start offset comes from the current page. For example, with page 2 and a page
			// width of 350 the offset is 350, and each 1 ms tick moves it by 10 pixels.
			double counter = (ScrollLoopsPage - 1) * SCROLL_PAGE_LOOPS;
			EventHandler eh = null;

			eh = new EventHandler
			(
				(object s, EventArgs a) =>
				{
					if (toTheRight)
					{
						counter += 10;
					}
					else
					{
						counter -= 10;
					}


					if (counter < 0)
					{
						counter = 0;
					}
					else if (counter > Max_H_offset)
					{
						counter = Max_H_offset;
					}
					
					
					// Each page is 350 pixels wide, so the animation stops only on a page
					// boundary. Counter must start on a multiple of 10 and of 350, which holds
					// while SCROLL_PAGE_LOOPS is a multiple of 350. Clamping to Max_H_offset stops
					// the animation only if Max_H_offset is itself a multiple of 350; otherwise
					// the timer keeps ticking at the edge.
					if (Math.Abs(counter) % SCROLL_PAGE_LOOPS == 0)
					{
						dt.Stop();
						// Unhooking the handler lets the timer and its closure be released. A new
						// timer is created on every call.
						dt.Tick -= eh;
						ScrollViewerLoops.ScrollToHorizontalOffset(counter);
						if (toTheRight)
						{
							ScrollLoopsPage++;
						}
						else
						{
							ScrollLoopsPage--;
						}

						if (counter <= 0)			// left arrow
						{
							LeftScrollArrow.Opacity = 0.25;

							// A LOOP2 panel (PanelType 2) has nothing to scroll to on the right,
							// so its right arrow always stays dimmed.
							RightScrollArrow.Opacity = (AllDevices.PanelType == 2) ? 0.25 : 1;
						}
						else if (counter >= Max_H_offset)	// right arrow
						{
							LeftScrollArrow.Opacity = 1;
							RightScrollArrow.Opacity = 0.25;

						}
						else			// middle
						{
							LeftScrollArrow.Opacity = 1;
							RightScrollArrow.Opacity = (AllDevices.PanelType == 2) ? 0.25 : 1;
						}
						MakeArrowsTooltips(ScrollLoopsPage);
						// Cleared only after the page number and arrows are updated, so arrow and
						// wheel input stays blocked for the whole animation.
						loopsTimerTicking = false;
						return;
					}

					
					// Already set before dt.Start(), so arrow and wheel input is blocked from the
					// start; set again on every step.
					loopsTimerTicking = true;
					
					ScrollViewerLoops.ScrollToHorizontalOffset(counter);
				}
			);

			dt.Interval = new TimeSpan(0, 0, 0, 0, 1);
			dt.Tick += eh;
			loopsTimerTicking = true;
			dt.Start();
		}
		private void LeftArrow_MouseDown(object sender, MouseButtonEventArgs e)
		{			
			// Opacity below 1 marks an arrow as disabled. Its click then does not scroll; it
			// reselects a loop button instead. The same happens while an animation is running.
			if (loopsTimerTicking || LeftScrollArrow.Opacity < 1)
			{
				//reselect btn - swapping arrow function when mainwin small
				if ((this.ActualWidth >= MAINWIN_MINWIDTH_SWAP_ARROWFUNC) || (LeftScrollArrow.Opacity < 1 && RightScrollArrow.Opacity < 1))
				{
					switch (lastRealLoopBtn)																//mimic active button
					{
						// lastRealLoopBtn 0 stands for the periphery page. Going left from it
						// selects the last loop of the panel type, or Periphery when
						// tagToIndex(btnPrev_Category) is below 1.
						case 0:																				//rightvisible
							if (tagToIndex(btnPrev_Category) < 1)											
							{
								BtnPeriphery_Click(BtnPeriphery, null);
								break;
							}
							else
							{
								switch (AllDevices.PanelType)
								{
									case 0:
									{ BtnLoops_Click(BtnLoop8, null);  break; }															//LOOP8 PANEL
									case 1:
									{ BtnLoops_Click(BtnLoop4, null);  break; }															//LOOP4 PANEL
									case 2:
									{ BtnLoops_Click(BtnLoop2, null);  break; }															//LOOP2 PANEL
									default:
										break;
								}
							}
							break;																		//goto page 2

						case 1:
						{ BtnLoops_Click(BtnLoop1, null);  break; }
						case 2:
						{ BtnLoops_Click(BtnLoop2, null);  break; }
						case 3:
						{ BtnLoops_Click(BtnLoop3, null);  break; }
						case 4:
						{ BtnLoops_Click(BtnLoop4, null);  break; }
						case 5:
						{ BtnLoops_Click(BtnLoop5, null);  break; }
						case 6:
						{ BtnLoops_Click(BtnLoop6, null);  break; }
						case 7:
						{ BtnLoops_Click(BtnLoop7, null);  break; }

						case 8:
							{
								switch (AllDevices.PanelType)
								{
									case 0:
									{ BtnLoops_Click(BtnLoop8, null);  break; }															//LOOP8 PANEL
									case 1:
									{ BtnLoops_Click(BtnLoop4, null);  break; }															//LOOP4 PANEL
									case 2:
									{ BtnLoops_Click(BtnLoop2, null);  break; }															//LOOP2 PANEL
									default:
										break;
								}
								break;
							}
						default:
							break;
					}
					
					// A value of -1 falls into the "<= 0" branch of MakeArrowsTooltips, which
					// restores the generic scroll tooltips.
					ScrollLoopsPage = -1;																	//mark no page is in it's initial position	
					MakeArrowsTooltips(ScrollLoopsPage);
				}
			}
			else
			{ StartAnimation(false); }
		}
		private void RightArrow_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (loopsTimerTicking || RightScrollArrow.Opacity < 1)
			{
				//reselect btn - swapping arrow function when mainwin small
				if ((this.ActualWidth >= MAINWIN_MINWIDTH_SWAP_ARROWFUNC) || (LeftScrollArrow.Opacity < 1 && RightScrollArrow.Opacity < 1))
				{
					switch (lastRealLoopBtn)																//mimic active button
					{
						// Going right wraps around. Past the last loop of the panel (3 for LOOP2,
						// 4 for LOOP4, 8 for LOOP8) it goes to Periphery or back to LOOP1.
						case 0:																				
							{ BtnLoops_Click(BtnLoop2, null);  break; }		

						case 1:
							{
								switch (AllDevices.PanelType)
								{
									case 0:
									{ BtnLoops_Click(BtnLoop3, null);  break; }															//LOOP8 PANEL
									case 1:
									{ BtnLoops_Click(BtnLoop3, null);  break; }															//LOOP4 PANEL
									case 2:
									{
										if (tagToIndex(btnPrev_Category) < 1)										
										{
											BtnPeriphery_Click(BtnPeriphery, null);
											break;
										}
										else
										{
											BtnLoops_Click(BtnLoop1, null);
										}
										break;
									}																										//LOOP2 PANEL
									default:
										break;
								}
								break;
							}

						case 2:
						{ BtnLoops_Click(BtnLoop4, null);  break; }
						case 3:
							{
								switch (AllDevices.PanelType)
								{
									case 0:
									{ BtnLoops_Click(BtnLoop5, null);  break; }															//LOOP8 PANEL
									case 1:
									{
										if (tagToIndex(btnPrev_Category) < 1)										
										{
											BtnPeriphery_Click(BtnPeriphery, null);
											break;
										}
										else
										{
											BtnLoops_Click(BtnLoop1, null);
										}
										break;
									}																										//LOOP4 PANEL
									default:
										break;
								}
								break;
							}

						case 4:
						{ BtnLoops_Click(BtnLoop6, null);  break; }
						case 5:
						{ BtnLoops_Click(BtnLoop7, null);  break; }
						case 6:
						{ BtnLoops_Click(BtnLoop8, null);  break; }

						case 7:
							{
								if (tagToIndex(btnPrev_Category) < 1)										
								{
									BtnPeriphery_Click(BtnPeriphery, null);
									break;
								}
								else
								{
									BtnLoops_Click(BtnLoop1, null);
								}
								break;
							}																												//goto page 1
						case 8:
						{ BtnLoops_Click(BtnLoop1, null);  break; }
						default:
							break;
					}
					ScrollLoopsPage = -1;																	//mark no page is in it's initial position	
					MakeArrowsTooltips(ScrollLoopsPage);
				}
			}
			else
			{ StartAnimation(true); }
		}
		private void ScrollViewerLoops_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e) 
		{
			// Marking the event handled stops the outer ScrollViewer from scrolling vertically as
			// well.
			e.Handled = true;																					// avoid parent controller's scroll
			
			if (loopsTimerTicking) return;
			
		
			
			// A positive Delta means the wheel turned away from the user, which scrolls to the
			// left. Only enabled arrows, those at full opacity, start the animation.
			if (e.Delta > 0)
			{
				if (LeftScrollArrow.Opacity == 1)
				{ StartAnimation(false); }
			}
			else
			{ 
				if(RightScrollArrow.Opacity == 1)
				{ StartAnimation(true); }
			}
		}

		public string DisplayLoopChoosen
		{
			get
			{ return ObjViewModelBattery.displayLoopChoosen; }
			set
			{ if (value != null) { ObjViewModelBattery.displayLoopChoosen = value; OnPropertyChanged("DisplayLoopChoosen"); } }
		}
		public string[] DisplayLoop
		{
			get
			{ return _displayLoop; }
			set
			{  
				// The incoming value is discarded and _displayLoop is never changed. Only the
				// change notification is raised.
				OnPropertyChanged("DisplayLoop");
			}
		}
		private void CheckBoxLoop_Click(object sender, RoutedEventArgs e)
		{
			// -1 and "-1" are passed as arguments here. The loop calculation has to run before the
			// battery calculation, because the battery step scans the loop results.
			ObjModelLoopCalc.Calculate(AllDevices.LoopChoosen, AllDevices.LoopChoosenOut, -1, "-1");							// calculate loops - recalculate cross section and length as CheckBoxLoop_Click

			ObjModelBattCalc.Calculate();																						// scan Loops - check Backlight

			DisplayCalcResults(AllDevices.LoopChoosen, AllDevices.LoopChoosenOut);
		}
		public double LeftArrowOpacity
		{
			get
			{ return ObjViewModelBattery.leftArrowOpacity; }
			set
			{ ObjViewModelBattery.leftArrowOpacity = value; OnPropertyChanged("LeftArrowOpacity"); }
		}
		public double RightArrowOpacity
		{
			get
			{ return ObjViewModelBattery.rightArrowOpacity; }
			set
			{ ObjViewModelBattery.rightArrowOpacity = value; OnPropertyChanged("RightArrowOpacity"); }
		}

		public string[] DisplayCountersSumForLoop
		{
			get
			{ return ObjViewModelBattery.displayCountersSumForLoop; }
			set
			{ ObjViewModelBattery.displayCountersSumForLoop = value; OnPropertyChanged("DisplayCountersSumForLoop"); }
		}

		public string[] DisplayPeripheryCounter
		{
			get
			{ return ObjViewModelBattery._displayPeripheryCounter; }
			set
			{
				{
					// Copies only the first Peripheries.Number entries, so value must hold at least that many
					// items. Later columns keep their old values.
					for (int i = 0; i < (int)ModelPeriphery.Peripheries.Number; i++)								//all but last Periphery column, AKKU, Battery
					{
						ObjViewModelBattery._displayPeripheryCounter[i] = value[i].Replace(OTHER_DECIMAL_SEPARATOR_STR, OS_DECIMAL_SEPARATOR_STR);
					}

					OnPropertyChanged("DisplayPeripheryCounter");
				}
			}
		}

		public bool ExplicitMimicTooltipVisibility																// enable open drop calc func
		{
			get
			{ return ObjViewModelLoopCalc._explicitMimicTooltipVisibility; }
			set
			{ ObjViewModelLoopCalc._explicitMimicTooltipVisibility = value; OnPropertyChanged("ExplicitMimicTooltipVisibility"); }
		}
		public bool ExplicitWEATooltipVisibility																// enable open drop wea func
		{
			get
			{ return ObjViewModelLoopCalc._explicitWEATooltipVisibility; }
			set
			{ ObjViewModelLoopCalc._explicitWEATooltipVisibility = value; OnPropertyChanged("ExplicitWEATooltipVisibility"); }
		}
		public bool ExplicitDPWEATooltipVisibility																// enable open drop device per wea
		{
			get
			{ return ObjViewModelLoopCalc._explicitDPWEATooltipVisibility; }
			set
			{ ObjViewModelLoopCalc._explicitDPWEATooltipVisibility = value; OnPropertyChanged("ExplicitDPWEATooltipVisibility"); }
		}
		public bool[] ExplicitPerTooltipVisibility																// enable tooltip in PeriDataGridTxbCurrent txb
		{
			get
			{ return ObjViewModelBattery._explicitPerTooltipVisibility; }
			set
			{ ObjViewModelBattery._explicitPerTooltipVisibility = value; OnPropertyChanged("ExplicitPerTooltipVisibility"); }
		}
		public bool[] ExplicitBatTooltipVisibility																// enable tooltip in BatteryDataGridTxb
		{
			get
			{ return ObjViewModelBattery._explicitBatTooltipVisibility; }
			set
			{ ObjViewModelBattery._explicitBatTooltipVisibility = value; OnPropertyChanged("ExplicitBatTooltipVisibility"); }
		}
		public bool ExplicitAccumTypeTooltipVisibility															// enable tooltip in AccumTypeCmb
		{
			get
			{ return ObjViewModelBattery._explicitAccumTypeTooltipVisibility; }
			set
			{ ObjViewModelBattery._explicitAccumTypeTooltipVisibility = value; OnPropertyChanged("ExplicitAccumTypeTooltipVisibility"); }
		}
		public bool[][] ExplicitDevPerWEAVisibility																// enable counters per WEAs
		{
			get
			{ return ObjViewModelBattery._visibilityDevPerWEA; }
			set
			{ ObjViewModelBattery._visibilityDevPerWEA = value; OnPropertyChanged("ExplicitDevPerWEAVisibility"); }
		}

		private void MainWin_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// In a wide window every loop is visible at once, so both arrows are dimmed and the
			// view is reset to offset 0.
			if (this.ActualWidth > MAINWIN_MINWIDTH_SWAP_ARROWFUNC)
			{
				
				
				LeftScrollArrow.Opacity = 0.25;
				RightScrollArrow.Opacity = 0.25;								
				ScrollViewerLoops.ScrollToHorizontalOffset(0);
				ScrollLoopsPage = -1;						
				MakeArrowsTooltips(ScrollLoopsPage);
				
				
			}
			else
			{
				// Integer division comes first, so loops 0–3 give 0 and loops 4–7 give 1 times
				// SCROLL_PAGE_LOOPS; loop 8 gives 2. The page number is then 1-based. For example,
				// lastRealLoopBtn 5 gives page 2.
				double H_offset = lastRealLoopBtn / 4 * SCROLL_PAGE_LOOPS;
				ScrollLoopsPage = ((int)H_offset / SCROLL_PAGE_LOOPS) + 1;						//move to page needed											
				MakeArrowsTooltips(ScrollLoopsPage);

				if (ScrollViewerLoops.HorizontalOffset < SCROLL_PAGE_LOOPS && ScrollLoopsPage == 1)
				{
					LeftScrollArrow.Opacity = 0.25;
					RightScrollArrow.Opacity = 1;
				}
				else if (ScrollLoopsPage == 2)
				{
					LeftScrollArrow.Opacity = 1;
					RightScrollArrow.Opacity = 1;
				}
				else
				{
					LeftScrollArrow.Opacity = 1;
					RightScrollArrow.Opacity = 0.25;
				}
			}
		}

		private bool IsValidFileName(string fName)
		{
			// determine whether the string contains at least one character.
			if (String.IsNullOrEmpty(fName))
			{ return false; }

			// determine whether the string is made up of whitespace characters. To do this, pass the string to the overload of the String.Trim method that takes no parameters and determine whether the returned string is equal to String.Empty.
			if (String.IsNullOrWhiteSpace(fName))
			{ return false; }

			// determine whether the string includes disallowed characters.For example, define an array of characters that contains each disallowed character, call the String.IndexOfAny method to determine whether the string includes any of the disallowed characters, and determine whether the Char.IsLetter(Char) method returns true for each character in the string.
			if (fName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
			{ return false; }

			// determine whether a file or directory exists with the same name as the string in a specified directory. To do this, pass the directory path and the string to the String.Concat method to create a path string, and then call the File.Exists(String) or Directory.Exists(String) method.
			if (File.Exists(Path.Combine(fName)))
			{ return false; }

			return true;
		}
		private void SaveConf_MouseUp(object sender, MouseButtonEventArgs e)
		{
			canCloseHamenu = true;																				// by Click 
			closeHamenu();																						// close drop down

			// The timestamp is yyyyMMdd_HHmmss local time. DateTime.Now is read six times, so the
			// parts can straddle a second boundary.
			string dtStr_full = string.Format("{0}{1}{2}_{3}{4}{5}", System.DateTime.Now.Year.ToString("D4"), System.DateTime.Now.Month.ToString("D2"), System.DateTime.Now.Day.ToString("D2"), System.DateTime.Now.Hour.ToString("D2"), System.DateTime.Now.Minute.ToString("D2"), System.DateTime.Now.Second.ToString("D2"));

			string defaultFileName = LblPanel.Content.ToString() + "_" + dtStr_full + ".json";

			// Any invalid file-name character, for example from the panel label, is replaced with
			// "_".
			string validFilename = String.Join("_", defaultFileName.Split(Path.GetInvalidFileNameChars()));

			if (!IsValidFileName(validFilename))
			{ MessageBox.Show(Application.Current.Resources["io_InvalidFileName"].ToString() + "\n\n" + validFilename, Application.Current.Resources["cap_Error"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error); return; }

			Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();											// Configure save file dialog box
			{
				dlg.FileName = validFilename;							// Default file name
				dlg.DefaultExt = ".json";																					// Default file extension
				dlg.Filter = Application.Current.Resources["io_Userinputs"].ToString() + "|*.json";// Filter files by extension
			}

			//----------------------------------Show save file dialog box----------------------------------
			bool? result = dlg.ShowDialog();																							// Process save file dialog box results
			// A null result, with no choice made, is not treated as cancel. Only an explicit false
			// returns.
			if (result == false)
			{ return; }
			//---------------------------------------------------------------------------------------------

			var versionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
			
			var userData = new UserData																					// create object for serialize
			{
				Title = versionInfo.ProductName.ToString(),
				Version = _displayProjVersion,																			// aka _displayProjVersion - csv compatibility
				Panel = LblPanel.Content.ToString(),

				Det = new string[8][],																					// Devices
				Mod = new string[8][],
				Acc = new string[8][],
				Snd = new string[8][],

				TT = new string[8],																						// other inputs
				CS = new string[8],
				Rc = new string[8],
				LL = new string[8],
				
				Per = new string[8],																					// Periphery

				Bat = new string[8],																					// Battery
				CapAh = "",
				MaxWEA = "",
				MaxDPW = "",
				DPW = new string[8][],        
			};

			// serialize into object
			userData.Det = DisplayDetectorCounter;
			userData.Mod = DisplayModuleCounter;
			userData.Acc = DisplayAccessoryCounter;
			userData.Snd = DisplaySounderCounter;

			userData.TT = DisplayToneType;
			userData.CS = DisplayCrossSecInput;
			userData.Rc = DisplayRc;
			userData.LL = DisplayLoopLenInput;

			userData.Per = DisplayPeripheryCounter;

			userData.Bat = DisplayInputsBattery;
			userData.CapAh = DisplayAccumCapacity;
			userData.MaxWEA = DisplayMaxWEA;
			userData.MaxDPW = DisplayMaxDevPerWEA;
			userData.DPW = DisplayDevPerWEACounter;

			JsonConfigFile obj = new JsonConfigFile();
			obj.Save(dlg.FileName, userData);

			// Success is judged only by the file existing. An earlier file with the same name
			// would also pass this check.
			if (File.Exists(dlg.FileName))																		// save success
			{ MessageBox.Show(Application.Current.Resources["io_FileSaved"].ToString() + "\n\n" + dlg.FileName, Application.Current.Resources["cap_Message"].ToString(), MessageBoxButton.OK, MessageBoxImage.Information); }
		}
		
		private void ColorUpCellsDev(string[][] jaggArr, ref SolidColorBrush[][] frgArr, ref SolidColorBrush[][] bkgArr, int inpNr)
		{
			for (int i = 0; i < jaggArr.Length; i++)
			{
				for (int j = 0; j < jaggArr[i].Length; j++)
				{
					// A cell counts as filled when its text is anything other than "0"; an empty
					// string still highlights it. Cells are only ever coloured, never reset here,
					// so callers must reset colours first.
					if (jaggArr[i][j] != "0")
					{
						frgArr[i][j] = colorFrgActTxtb;					
						bkgArr[i][j] = colorBkgActTxtb;					
					}
				}
				
				if (inpNr == 0)
				{
					// Index 9 of the detector counters, and index 1 for accessories below, is
					// subtracted from the total, so that column is left out of the loop count.
					AllDevices.CountDetectors[i] = SumarizeDevices(AllDevices.CounterDetectors, i) - AllDevices.CounterDetectors[i, 9];
					ObjViewModelLoopCalc.displayDetectorsCount[i] = AllDevices.CountDetectors[i].ToString();
				}
				else if (inpNr == 1)
				{
					AllDevices.CountModules[i] = SumarizeDevices(AllDevices.CounterModules, i);
					ObjViewModelLoopCalc.displayModulesCount[i] = AllDevices.CountModules[i].ToString();
				}
				else if (inpNr == 2)
				{			
					AllDevices.CountAccessories[i] = SumarizeDevices(AllDevices.CounterAccessories, i) - AllDevices.CounterAccessories[i, 1];
					ObjViewModelLoopCalc.displayAccessoriesCount[i] = AllDevices.CountAccessories[i].ToString();
				}
				else if (inpNr == 3)
				{				
					AllDevices.CountSounders[i] = SumarizeDevices(AllDevices.CounterSounders, i);
					ObjViewModelLoopCalc.displaySoundersCount[i] = AllDevices.CountSounders[i].ToString();
				}
			}
		}
		private void ColorUpCellsTT(string[] arrTT, ref FontWeight[] fw)
		{
			for (int i = 0; i < fw.Length; i++)
			{
				// Tone type 27 is shown in bold and every other value in light weight. arrTT must
				// be at least as long as fw.
				if (arrTT[i] == ((int)ModelSounder.ToneTypes.Pulses).ToString())
				{ fw[i] = fontWeightThick; }
				else
				{ fw[i] = fontWeightLight; }
			}
		}
		private void ColorUpCellsCsRc(string[] arrCS, string[] arrRc, ref SolidColorBrush[][] frgArr, ref SolidColorBrush[][] bkgArr)
		{
			for (int i = 0; i < frgArr.Length; i++)
			{
				// The else means the Rc cell is highlighted only when no cross-section is entered.
				// If both are entered, only the cross-section cell is coloured.
				if (arrCS[i] != ZERO_INT_FORMAT && arrCS[i] != ZERO_DOUBLE_FORMAT && arrCS[i] != ZERO_CROSS_FORMAT)
				{
					frgArr[i][0] = colorFrgActTxtb;
					bkgArr[i][0] = colorBkgActTxtb;
				}
				else if (arrRc[i] != ZERO_INT_FORMAT && arrRc[i] != ZERO_DOUBLE_FORMAT)
				{
					frgArr[i][1] = colorFrgActTxtb;
					bkgArr[i][1] = colorBkgActTxtb;
				}
			}
		}
		private void ColorUpCellsLL(string[] arr, ref SolidColorBrush[][] frgArr, ref SolidColorBrush[][] bkgArr)
		{
			for (int i = 0; i < frgArr.Length; i++)
			{
				for (int j = 0; j < frgArr[i].Length; j++)
				{
					if ((j == 0) && (arr[i] != ZERO_INT_FORMAT))
					{
						frgArr[i][j] = colorFrgActTxtb;
						bkgArr[i][j] = colorBkgActTxtb;
					}
				}
			}
		}
		private void ColorUpCellsPer(string[] arr, ref SolidColorBrush[] frgArr, ref SolidColorBrush[] bkgArr)
		{
			for (int i = 0; i < arr.Length; i++)
			{
				// The fire relay and redundant network entries are never highlighted, whatever they contain.
				if (arr[i] != ZERO_INT_FORMAT && arr[i] != ZERO_DOUBLE_FORMAT && arr[i] != ZERO_CROSS_FORMAT && i != (int)ModelPeriphery.Peripheries.Fire_Relay && i != (int)ModelPeriphery.Peripheries.Redundant_Network)
				{
					frgArr[i] = colorFrgActTxtb;
					bkgArr[i] = colorBkgActTxtb;
				}
			}
		}
		private void ColorUpCellsBat(string[] arr, ref SolidColorBrush[] frgArr, ref SolidColorBrush[] bkgArr)
		{
			for (int i = 0; i < arr.Length; i++)
			{
				// Index 1 is never coloured. It drives the displayed real backlight instead, which
				// shows "0" when it equals input 0.
				if (i == 1)
				{
					if (AllDevices.InputsBattery[0] == AllDevices.InputsBattery[1])										// hide diff of backlight values
					{ ObjViewModelBattery._displayRealBacklight = "0"; }
					else
					{ ObjViewModelBattery._displayRealBacklight = AllDevices.InputsBattery[1].ToString(); }
				}
				else if (arr[i] != ZERO_INT_FORMAT && arr[i] != ZERO_DOUBLE_FORMAT && arr[i] != ZERO_CROSS_FORMAT)
				{
					frgArr[i] = colorFrgActTxtb;
					bkgArr[i] = colorBkgActTxtb;
				}
			}
		}
		private void ColorUpCellsDPW(string[][] jaggArr, ref SolidColorBrush[][] frgArr, ref SolidColorBrush[][] bkgArr)
		{
			for (int i = 0; i < jaggArr.Length; i++)
			{
				for (int j = 0; j < jaggArr[i].Length; j++)
				{
					if (jaggArr[i][j] != "0")
					{
						frgArr[i][j] = colorFrgActTxtb;					
						bkgArr[i][j] = colorBkgActTxtb;					
					}

					// A device-per-WEA cell is visible only where the matching WEA counter is
					// positive. jaggArr and CounterWEA must share dimensions.
					ObjViewModelBattery._visibilityDevPerWEA[i][j] = AllDevices.CounterWEA[i, j] > 0;			// as ExplicitDevPerWEAVisibility
				}
				AllDevices.CountDevPerWEA[i] = SumarizeDevices_WEA(AllDevices.CounterWEA, AllDevices.CounterDevPerWEA, i);
			}
			// Assigning through the property raises PropertyChanged, so the view picks up the
			// changes made in place.
			ExplicitDevPerWEAVisibility = ObjViewModelBattery._visibilityDevPerWEA;
		}

		private string[] EmptyToZero(string[] arr, int length0)
		{
			int commonLength = Math.Min(arr.Length, length0);

			string[] outArr = new string[length0];

			for (int i = 0; i < commonLength; i++)
			{
				// A null entry throws here. Only empty strings become "0"; anything else gets its
				// decimal separator normalised to the OS separator.
				if (arr[i].Length == 0)
				{
					outArr[i] = "0";
				}
				else
				{
					outArr[i] = arr[i].Replace(OTHER_DECIMAL_SEPARATOR_STR, OS_DECIMAL_SEPARATOR_STR);
				}
			}

			// Pads the slots beyond the input with "0". When arr is longer than length0, only its
			// first length0 elements are copied and nothing is padded. Example: arr of 3, length0
			// 5 gives [a, b, c, "0", "0"].
			for (int i = commonLength; i < length0; i++)
			{
				outArr[i] = "0";
			}
			return outArr;
		}
		private string[][] EmptyToZero(string[][] arr, int length0)
		{
			// Always allocates 8 rows, whatever arr.Length is. Rows that arr does not supply stay
			// null, so callers must not index past arr.Length.
			string[][] outArr = new string[8][];

			for (int dims = 0; dims < arr.Length; dims++)														// go through arr dimensions, jagg array supported
			{
				int commonLength = Math.Min(arr[dims].Length, length0);
				outArr[dims] = new string[length0];

				for (int i = 0; i < commonLength; i++)
				{
					if (arr[dims][i].Length == 0)
					{
						outArr[dims][i] = "0";
					}
					else
					{
						outArr[dims][i] = arr[dims][i].Replace(OTHER_DECIMAL_SEPARATOR_STR, OS_DECIMAL_SEPARATOR_STR);
					}
				}

				// The same padding, applied per row. A row longer than length0 is cut to length0.
				// Rows beyond the 8 slots of outArr would throw IndexOutOfRange, so arr must have
				// at most 8 rows.
				for (int i = commonLength; i < length0; i++)
				{
					outArr[dims][i] = "0";
				}
			}
			return outArr;
		}
	}
}
