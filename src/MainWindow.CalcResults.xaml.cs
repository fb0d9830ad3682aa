/*
 * Turns the per-loop calculation results into colours, texts and warnings for a WPF window, and
 * supplies small static helpers for parsing and counting. DisplayCalcResults reads
 * ModelLoopCalc.CalcResults and the AllDevices arrays for one loop. It writes colours and strings
 * into arrays held by the loop-calc and battery view models, then assigns those arrays back
 * through window properties whose setters raise OnPropertyChanged so bound controls re-read them.
 * It ends by calling DisplayCalcResultsBatt. The static helpers split parameter strings into
 * numeric fields, sum device-count arrays laid out with eight loops, map sounder indices, and
 * check typed numbers for extra separators or leading zeros.
 */
#nullable enable
using LoopCalc.Models;
using LoopCalc.ViewModels;
using Microsoft.Win32;
using NPOI.SS.UserModel;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Resources;

namespace LoopCalc
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged    // Implements INotifyPropertyChanged to permit the initialization of ListViews.
    {
        /// <summary>
        /// loopIns indexes the per-loop result, count and colour arrays, while loopOuts indexes the
        /// segment arrays (D1, D2, S1, S2). The method only reads results, so the calculation for
        /// the loop must already have filled ModelLoopCalc.CalcResults and the AllDevices values.
        /// The block guarded by both indices being below 8 updates colours and counts; the
        /// consumption texts after it are written on every call.
        /// </summary>
        public void DisplayCalcResults(int loopIns, int loopOuts)
        {
            // Change font colors for ConsumptionLbl to indicate error, display warning and clear consumption value for current Ins/Outs
            if (loopIns < 8 && loopOuts < 8)
            {
                // Resetting to the normal label colour before the switch matters. The
                // ERROR_SIDES_AB_EXCEEDS_LOOPLEN and ERROR_ALL_CS_ABOVE_MAX cases break without
                // setting a colour, so without this reset they would keep a red colour left by an
                // earlier result.
                colorFrgConsumption[loopIns] = colorFrgConsumptionLbl;
                // The array is changed in place and then assigned back through the property so
                // that the binding is told to refresh; changing the element alone raises no
                // notification.
                ForegroundConsumptionLbl = colorFrgConsumption;

                switch (ModelLoopCalc.CalcResults[loopIns])
                {
                    case ModelHardware.AllCalcResults.ERROR_NO_DEVICES:
                        colorFrgConsumption[loopIns] = colorFrgConsumptionLbl;
                        ForegroundConsumptionLbl = colorFrgConsumption;
                        break;

                    case ModelHardware.AllCalcResults.ERROR_OVERLOAD:
                        // Each ShowMessageBoxes slot belongs to one warning: 0 overload, 1 high
                        // resistance, 2 RI, 3 MIMIC, 4 too many high-res devices, 5 WEA limit, 6
                        // devices per WEA. A slot is cleared before its box is shown, so repeated
                        // recalculations do not reopen the same warning. Nothing in this method
                        // sets a slot back to true.
                        if (ShowMessageBoxes[0])
                        {
                            ShowMessageBoxes[0] = false;
                            MessageBox.Show(Application.Current.Resources["msg_Overload"].ToString(),
                                Application.Current.Resources["cap_Warning"].ToString(), MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        colorFrgConsumption[loopIns] = colorFrgError;
                        ForegroundConsumptionLbl = colorFrgConsumption;
                        break;

                    case ModelHardware.AllCalcResults.ERROR_HIGH_RESISTANCE:
                        if (ShowMessageBoxes[1])
                        {
                            ShowMessageBoxes[1] = false;
                            // The high-resistance warning joins the short message and its
                            // description with a blank line between them.
                            MessageBox.Show(Application.Current.Resources["msg_HighRes"].ToString() + "\n\n" 
                                + Application.Current.Resources["msg_HighRes_descr"].ToString(),
                                Application.Current.Resources["cap_Warning"].ToString(), MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        colorFrgConsumption[loopIns] = colorFrgError;
                        ForegroundConsumptionLbl = colorFrgConsumption;
                        break;

                    case ModelHardware.AllCalcResults.ERROR_RI_EXCEEDS_DETECTORS:
                        if (ShowMessageBoxes[2])
                        {
                            ShowMessageBoxes[2] = false;
                            MessageBox.Show(Application.Current.Resources["msg_RIexceeds"].ToString(),
                                Application.Current.Resources["cap_Warning"].ToString(), MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        colorFrgConsumption[loopIns] = colorFrgError;
                        ForegroundConsumptionLbl = colorFrgConsumption;
                        break;

                    case ModelHardware.AllCalcResults.ERROR_MIMIC_EXCEEDS_DEVICES:
                        if (ShowMessageBoxes[3])
                        {
                            ShowMessageBoxes[3] = false;
                            MessageBox.Show(Application.Current.Resources["msg_MIMICexceeds"].ToString(),
                                Application.Current.Resources["cap_Warning"].ToString(), MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        colorFrgConsumption[loopIns] = colorFrgError;
                        ForegroundConsumptionLbl = colorFrgConsumption;
                        break;

                    case ModelHardware.AllCalcResults.ERROR_DEVICES_TOO_MANY_HIGH_RES:
                        if (ShowMessageBoxes[4])
                        {
                            ShowMessageBoxes[4] = false;
                            MessageBox.Show(Application.Current.Resources["msg_ManyDev_HighRes"].ToString(),
                                Application.Current.Resources["cap_Warning"].ToString(), MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        colorFrgConsumption[loopIns] = colorFrgError;
                        ForegroundConsumptionLbl = colorFrgConsumption;
                        break;

                    case ModelHardware.AllCalcResults.ERROR_WEA_EXCEEDS_LIMIT:
                        if (ShowMessageBoxes[5])
                        {
                            ShowMessageBoxes[5] = false;
                            MessageBox.Show(Application.Current.Resources["msg_WEAexceeds"].ToString(),
                                Application.Current.Resources["cap_Warning"].ToString(), MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        colorFrgConsumption[loopIns] = colorFrgError;
                        ForegroundConsumptionLbl = colorFrgConsumption;
                        break;

                    case ModelHardware.AllCalcResults.ERROR_DEV_PER_WEA_EXCEEDS_LIMIT:
                        if (ShowMessageBoxes[6])
                        {
                            ShowMessageBoxes[6] = false;
                            MessageBox.Show(Application.Current.Resources["msg_DevPerWEAexceeds"].ToString(),
                                Application.Current.Resources["cap_Warning"].ToString(), MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        colorFrgConsumption[loopIns] = colorFrgError;
                        ForegroundConsumptionLbl = colorFrgConsumption;
                        break;

                    // These two cases leave the label in the normal colour set above.
                    // ERROR_ALL_CS_ABOVE_MAX is shown instead on the loop length box further down.
                    case ModelHardware.AllCalcResults.ERROR_SIDES_AB_EXCEEDS_LOOPLEN:   // not required
                        break;

                    case ModelHardware.AllCalcResults.ERROR_ALL_CS_ABOVE_MAX:
                        break;

                    // ERROR_ALL_CS_BELOW_MIN falls through to default and is treated like no error
                    // here; like ABOVE_MAX, it is marked on the loop length box.
                    case ModelHardware.AllCalcResults.ERROR_ALL_CS_BELOW_MIN:           // not required
                    default:                                                         // No error occurred.
                        colorFrgConsumption[loopIns] = colorFrgConsumptionLbl;
                        ForegroundConsumptionLbl = colorFrgConsumption;
                        break;
                }
                // Change font colors for ConsumptionLblTotalPan/ConsumptionLblTotalExt to indicate error, display warning and clear consumption value for the pan/ext loop
                if (loopIns < 4)                // panel loops indexed 0-3!
                {
                    // Starts from the normal colour so the total returns to normal once no panel
                    // loop is overloaded any more.
                    _colorFrgConsumptionTotalPan = colorFrgConsumptionLbl;
                    for (int i = 0; i < 4; i++)                  // only for panel loops (0-3)!
                    {
                        if (ModelLoopCalc.CalcResults[i] == ModelHardware.AllCalcResults.ERROR_OVERLOAD)
                        {
                            _colorFrgConsumptionTotalPan = colorFrgError;
                            break;
                        }
                    }
                    ForegroundConsumptionLblTotalPan = _colorFrgConsumptionTotalPan;
                }
                else                            // ext loops indexed 4-7!
				{
                    _colorFrgConsumptionTotalExt = colorFrgConsumptionLbl;
                    for (int i = 4; i < 8; i++)                  // only for extender loops (4-7)!
                    {
                        if (ModelLoopCalc.CalcResults[i] == ModelHardware.AllCalcResults.ERROR_OVERLOAD)
                        {
                            _colorFrgConsumptionTotalExt = colorFrgError;
                            break;
                        }
                    }
                    ForegroundConsumptionLblTotalExt = _colorFrgConsumptionTotalExt;
                }
                // Fill red background (error) of tab headers in battery section.
                ObjViewModelBattery._displayLoopCalcError[loopIns] = (ModelLoopCalc.CalcResults[loopIns] == ModelHardware.AllCalcResults.NO_ERROR) ? Brushes.Transparent : Brushes.Red;
                DisplayLoopCalcError = ObjViewModelBattery._displayLoopCalcError;

                // Change font and background colors of Loop Length txtbox
                if ((AllDevices.LoopLenInput[loopIns] == 0) || (ModelLoopCalc.CalcResults[loopIns] != ModelHardware.AllCalcResults.NO_ERROR))
                {
                    if (ModelLoopCalc.CalcResults[loopIns] == ModelHardware.AllCalcResults.ERROR_ALL_CS_ABOVE_MAX || ModelLoopCalc.CalcResults[loopIns] == ModelHardware.AllCalcResults.ERROR_ALL_CS_BELOW_MIN)
                    {
                        ObjViewModelLoopCalc.foregroundColorLL[loopIns][0] = colorFrgError;
                        ObjViewModelLoopCalc.backgroundColorLL[loopIns][0] = colorBkgError;
                    }
                    else if (AllDevices.LoopLenInput[loopIns] >= ModelHardware.Min_LoopLen_Value[loopIns] && AllDevices.LoopLenInput[loopIns] <= ModelHardware.MAX_LOOPLEN_VALUE)
                    {
                        ObjViewModelLoopCalc.foregroundColorLL[loopIns][0] = colorFrgActTxtb;
                        ObjViewModelLoopCalc.backgroundColorLL[loopIns][0] = colorBkgActTxtb;
                    }
                    else                            // whenever error exists, which interferes with cs calculation, entry field turns yellow
                    {
                        // Only the background changes here, so the foreground keeps whatever
                        // colour an earlier call gave it.
                        ObjViewModelLoopCalc.backgroundColorLL[loopIns][0] = colorBkgOnFocus;
                    }
                }
                else if (AllDevices.LoopLenInput[loopIns] >= ModelHardware.Min_LoopLen_Value[loopIns] && AllDevices.LoopLenInput[loopIns] <= ModelHardware.MAX_LOOPLEN_VALUE)
                {
                    ObjViewModelLoopCalc.foregroundColorLL[loopIns][0] = colorFrgActTxtb;
                    ObjViewModelLoopCalc.backgroundColorLL[loopIns][0] = colorBkgActTxtb;
                }
                else 
                {
                    ObjViewModelLoopCalc.backgroundColorLL[loopIns][0] = colorBkgOnFocus;
                }
                // Both colour arrays are reassigned after every branch, because a branch may have
                // changed only one of them.
                ForegroundColorLL = ObjViewModelLoopCalc.foregroundColorLL;
                BackgroundColorLL = ObjViewModelLoopCalc.backgroundColorLL;

                // Change font and background colors of CS and/or Rc txtbox
                if (ObjViewModelLoopCalc._displayCsRcCalcStarter[loopIns] == 0.ToString())                  // calculation started with crossSec
                {
                    // The validity test reads the display string, while the range test below reads
                    // the parsed AllDevices.CrossSecInput value, so both must describe the same
                    // input.
                    if (ModelHardware.IsValidDouble(ObjViewModelLoopCalc.displayCrossSecInput[loopIns]) && (ModelLoopCalc.CalcResults[loopIns] == ModelHardware.AllCalcResults.NO_ERROR))             // valid double and no error
                    {
                        // The range is inclusive: 0.05 and 2.5 give active colours, while for
                        // example 3.0 falls to the else branch.
                        if (AllDevices.CrossSecInput[loopIns] >= 0.05 && AllDevices.CrossSecInput[loopIns] <= 2.5) // value is within possible range!
                        {
                            ObjViewModelLoopCalc.foregroundColorCS[loopIns][0] = colorFrgActTxtb;
                            ObjViewModelLoopCalc.backgroundColorCS[loopIns][0] = colorBkgActTxtb;
                            if (ObjViewModelLoopCalc._displayCsRcOnFocus[loopIns] == 1)
                            {        
                                ObjViewModelLoopCalc.backgroundColorCS[loopIns][1] = colorBkgOnFocus;
                            }
                            else
                            {
                                ObjViewModelLoopCalc.foregroundColorCS[loopIns][1] = colorFrgPassTxtb;
                                ObjViewModelLoopCalc.backgroundColorCS[loopIns][1] = colorBkgPassTxtb;
                            }
                        }
                        else                        // value invalid or OnFocus!
                        {
                            // For a valid cross-section outside the range, only slot [0] changes;
                            // the Rc box keeps the colours it had.
                            if (ObjViewModelLoopCalc._displayCsRcOnFocus[loopIns] == 0)
                            {
                                ObjViewModelLoopCalc.backgroundColorCS[loopIns][0] = colorBkgOnFocus;
                            }
                            else            
                            {   // OnFocus = 1
                                ObjViewModelLoopCalc.foregroundColorCS[loopIns][0] = colorFrgPassTxtb;
                                ObjViewModelLoopCalc.backgroundColorCS[loopIns][0] = colorBkgPassTxtb;
                            }
                        }
                    }
                    else                            // cs invalid or OnFocus or CalcResult error!
                    {
                        // Reached when the cross-section text is not a valid double or the result
                        // is any error.
                        if (ObjViewModelLoopCalc._displayCsRcOnFocus[loopIns] == 0)
                        {
                            ObjViewModelLoopCalc.backgroundColorCS[loopIns][0] = colorBkgOnFocus;
                        }
                        else
                        {                               // OnFocus = 1
                            // Either branch gives slot 0 the passive colours, so the
                            // ERROR_NO_DEVICES test does not change the outcome.
                            if (ModelLoopCalc.CalcResults[loopIns] == ModelHardware.AllCalcResults.ERROR_NO_DEVICES)    
                            {
                                ObjViewModelLoopCalc.foregroundColorCS[loopIns][0] = colorFrgPassTxtb;
                                ObjViewModelLoopCalc.backgroundColorCS[loopIns][0] = colorBkgPassTxtb;
                            }
							else
							{						// no device or line too long yields in cs invalid!
								ObjViewModelLoopCalc.foregroundColorCS[loopIns][0] = colorFrgPassTxtb;
								ObjViewModelLoopCalc.backgroundColorCS[loopIns][0] = colorBkgPassTxtb;
							}
                        }
                    }
                }
                else if (ObjViewModelLoopCalc._displayCsRcCalcStarter[loopIns] == 1.ToString())         // calculation started with Rc
                {
                    // For Rc the result must be NO_ERROR first; only then are the text validity
                    // and the 13 to 850 range (inclusive) checked.
                    if (ModelLoopCalc.CalcResults[loopIns] == ModelHardware.AllCalcResults.NO_ERROR)             // valid double and no error
                    {
                        if (ModelHardware.IsValidDouble(ObjViewModelLoopCalc.displayRc[loopIns]))                      // Rc valid
                        {
                            if (AllDevices.RcInput[loopIns] >= 13d && AllDevices.RcInput[loopIns] <= 850d)    // value is within possible range!
                            {
                                // A valid Rc in range makes the Rc box active, and the
                                // cross-section box shows the computed value in passive colours
                                // unless it has focus.
                                ObjViewModelLoopCalc.foregroundColorCS[loopIns][1] = colorFrgActTxtb;
                                ObjViewModelLoopCalc.backgroundColorCS[loopIns][1] = colorBkgActTxtb;
                                if (ObjViewModelLoopCalc._displayCsRcOnFocus[loopIns] == 0)
                                {
                                    ObjViewModelLoopCalc.backgroundColorCS[loopIns][0] = colorBkgOnFocus;
                                }
                                else
                                {                   
                                    ObjViewModelLoopCalc.foregroundColorCS[loopIns][0] = colorFrgPassTxtb;
                                    ObjViewModelLoopCalc.backgroundColorCS[loopIns][0] = colorBkgPassTxtb;
                                }
                            }
                            else                    // Rc valid but out of bounds OR onFocus!
                            {
                                // An Rc outside the range changes only slot [1]; slot [0] keeps
                                // its earlier colours.
                                if (ObjViewModelLoopCalc._displayCsRcOnFocus[loopIns] == 1)
                                {
                                    ObjViewModelLoopCalc.backgroundColorCS[loopIns][1] = colorBkgOnFocus;
                                }
                                else
                                {
                                    ObjViewModelLoopCalc.foregroundColorCS[loopIns][1] = colorFrgPassTxtb;
                                    ObjViewModelLoopCalc.backgroundColorCS[loopIns][1] = colorBkgPassTxtb;
                                }
                            }
                        }
                        else                        // whenever rc invalid, which interferes with cs calculation, entry field stays on focus as it is
                        {
                            if (ObjViewModelLoopCalc._displayCsRcOnFocus[loopIns] == 1)
                            {
                                ObjViewModelLoopCalc.backgroundColorCS[loopIns][1] = colorBkgOnFocus;
                            }
                            else
                            {
                                ObjViewModelLoopCalc.foregroundColorCS[loopIns][1] = colorFrgPassTxtb;
                                ObjViewModelLoopCalc.backgroundColorCS[loopIns][1] = colorBkgPassTxtb;
                            }
                        }
                    }
                    else                        // rc invalid and error occured!
                    {
                        // On any error, the Rc box gets the focus background if it has focus.
                        // Otherwise only ERROR_NO_DEVICES resets it to passive colours; other
                        // errors leave slot [1] as the previous call set it.
                        if (ObjViewModelLoopCalc._displayCsRcOnFocus[loopIns] == 1)
                        {
                            ObjViewModelLoopCalc.backgroundColorCS[loopIns][1] = colorBkgOnFocus;
                        }
                        else
                        {
                            if (ModelLoopCalc.CalcResults[loopIns] == ModelHardware.AllCalcResults.ERROR_NO_DEVICES)
                            {
                                ObjViewModelLoopCalc.foregroundColorCS[loopIns][1] = colorFrgPassTxtb;
                                ObjViewModelLoopCalc.backgroundColorCS[loopIns][1] = colorBkgPassTxtb;
                            }
                        }
                    }
                }
                else                            // nothing entered
                {
                    // All four colours are first set to passive so that no stale error colour is
                    // left. Then only the slot named by _displayCsRcOnFocus gets the focus
                    // background; a value other than 0 or 1 leaves both slots passive.
                    ObjViewModelLoopCalc.foregroundColorCS[loopIns][0] = colorFrgPassTxtb;
                    ObjViewModelLoopCalc.backgroundColorCS[loopIns][0] = colorBkgPassTxtb;
                    ObjViewModelLoopCalc.foregroundColorCS[loopIns][1] = colorFrgPassTxtb;
                    ObjViewModelLoopCalc.backgroundColorCS[loopIns][1] = colorBkgPassTxtb;

                    if (ObjViewModelLoopCalc._displayCsRcOnFocus[loopIns] == 0)
                    {
                        ObjViewModelLoopCalc.backgroundColorCS[loopIns][0] = colorBkgOnFocus;
                    }
                    else if (ObjViewModelLoopCalc._displayCsRcOnFocus[loopIns] == 1)
                    {
                        ObjViewModelLoopCalc.backgroundColorCS[loopIns][1] = colorBkgOnFocus;
                    }
                }
                // Reassigned once after all the branches above, so a single notification covers
                // whichever slots were changed.
                ForegroundColorCS = ObjViewModelLoopCalc.foregroundColorCS;
                BackgroundColorCS = ObjViewModelLoopCalc.backgroundColorCS;

                // Display fixed UI elements
                ObjViewModelLoopCalc.displayDetectorsCount[loopIns] = AllDevices.CountDetectors[loopIns].ToString();
                DisplayDetectorsCount = ObjViewModelLoopCalc.displayDetectorsCount;
                ObjViewModelLoopCalc.displayModulesCount[loopIns] = AllDevices.CountModules[loopIns].ToString();
                DisplayModulesCount = ObjViewModelLoopCalc.displayModulesCount;
                ObjViewModelLoopCalc.displaySoundersCount[loopIns] = AllDevices.CountSounders[loopIns].ToString();
                DisplaySoundersCount = ObjViewModelLoopCalc.displaySoundersCount;
                ObjViewModelLoopCalc.displayLoopLenD1[loopOuts] = AllDevices.LoopLenD1[loopOuts].ToString();
                DisplayLoopLenD1 = ObjViewModelLoopCalc.displayLoopLenD1;
                ObjViewModelLoopCalc.displayLoopLenD2[loopOuts] = AllDevices.LoopLenD2[loopOuts].ToString();
                DisplayLoopLenD2 = ObjViewModelLoopCalc.displayLoopLenD2;
                ObjViewModelLoopCalc.displayLoopLenS1[loopOuts] = AllDevices.LoopLenS1[loopOuts].ToString();
                DisplayLoopLenS1 = ObjViewModelLoopCalc.displayLoopLenS1;
                ObjViewModelLoopCalc.displayLoopLenS2[loopOuts] = AllDevices.LoopLenS2[loopOuts].ToString();
                DisplayLoopLenS2 = ObjViewModelLoopCalc.displayLoopLenS2;
                ObjViewModelLoopCalc.displayCrossSecD1[loopOuts] = AllDevices.CrossSecD1[loopOuts].ToString();
                DisplayCrossSecD1 = ObjViewModelLoopCalc.displayCrossSecD1;
                ObjViewModelLoopCalc.displayCrossSecD2[loopOuts] = AllDevices.CrossSecD2[loopOuts].ToString();
                DisplayCrossSecD2 = ObjViewModelLoopCalc.displayCrossSecD2;
                ObjViewModelLoopCalc.displayCrossSecS1[loopOuts] = AllDevices.CrossSecS1[loopOuts].ToString();
                DisplayCrossSecS1 = ObjViewModelLoopCalc.displayCrossSecS1;
                ObjViewModelLoopCalc.displayCrossSecS2[loopOuts] = AllDevices.CrossSecS2[loopOuts].ToString();
                DisplayCrossSecS2 = ObjViewModelLoopCalc.displayCrossSecS2;
            }

            // Outside the guard, so these texts are written for any loopIns the caller passes.
            ObjViewModelLoopCalc.displayConsumptionLoop[loopIns] = AllDevices.Consumption[loopIns].ToString();
            DisplayConsumptionLoop = ObjViewModelLoopCalc.displayConsumptionLoop;
            ObjViewModelLoopCalc._displayConsumptionTotalPan = AllDevices.ConsumptionTotalPan.ToString();
            DisplayConsumptionTotalPan = ObjViewModelLoopCalc._displayConsumptionTotalPan;

            // When extender loops 4 to 7 all count zero devices, the extender total shows
            // ZERO_DOUBLE_FORMAT instead of ConsumptionTotalExt.ToString(). The panel total has no
            // such check.
            if (AllDevices.CountAllDevices[7] == 0 && AllDevices.CountAllDevices[6] == 0 && AllDevices.CountAllDevices[5] == 0 && AllDevices.CountAllDevices[4] == 0)
            {
                ObjViewModelLoopCalc._displayConsumptionTotalExt = ZERO_DOUBLE_FORMAT;
            }
            else
            {
                ObjViewModelLoopCalc._displayConsumptionTotalExt = AllDevices.ConsumptionTotalExt.ToString();
            }

            DisplayConsumptionTotalExt = ObjViewModelLoopCalc._displayConsumptionTotalExt;

            // The unchanged loop length array is reassigned only so that its binding refreshes
            // after the colour changes above.
            DisplayLoopLenInput = ObjViewModelLoopCalc.displayLoopLenInput;
            // The battery display is updated last, after every loop value above has been written.
            DisplayCalcResultsBatt();
        }

        /// <summary>
        /// Every wrapper property below works the same way: the getter returns the view-model
        /// field, and the setter stores the value and raises OnPropertyChanged with the property's
        /// own name. Assigning the same array back is therefore enough to refresh a binding.
        /// </summary>
        public string[] DisplayAllDevicesCount
        {
            get { return ObjViewModelLoopCalc.displayAllDevicesCount; }
            set
            {
                ObjViewModelLoopCalc.displayAllDevicesCount = value;
                OnPropertyChanged("DisplayAllDevicesCount");
            }
        }

        public string DisplayMaxNumberDevices
        {
            get { return ObjViewModelLoopCalc.displayMaxNumberDevices; }
            set
            {
                ObjViewModelLoopCalc.displayMaxNumberDevices = value;
                OnPropertyChanged("DisplayMaxNumberDevices");
            }
        }

        public string[] DisplayDetectorsCount
        {
            get { return ObjViewModelLoopCalc.displayDetectorsCount; }
            set
            {
                ObjViewModelLoopCalc.displayDetectorsCount = value;
                OnPropertyChanged("DisplayDetectorsCount");
            }
        }

        /// <summary>
        /// A null value is ignored, but the notification is still raised, so bindings re-read the
        /// array already stored.
        /// </summary>
        public string[][] DisplayDetectorCounter
        {
            get { return ObjViewModelLoopCalc.displayDetectorCounter; }
            set
            {
                if (value != null)
                {
                    ObjViewModelLoopCalc.displayDetectorCounter = value;
                }
                OnPropertyChanged("DisplayDetectorCounter");
            }
        }

        public string[] DisplayModulesCount
        {
            get { return ObjViewModelLoopCalc.displayModulesCount; }
            set
            {
                ObjViewModelLoopCalc.displayModulesCount = value;
                OnPropertyChanged("DisplayModulesCount");
            }
        }

        /// <summary>
        /// Same null guard as DisplayDetectorCounter: the stored array is kept, and the change is
        /// still announced.
        /// </summary>
        public string[][] DisplayModuleCounter
        {
            get { return ObjViewModelLoopCalc.displayModuleCounter; }
            set
            {
                if (value != null)
                {
                    ObjViewModelLoopCalc.displayModuleCounter = value;
                }
                OnPropertyChanged("DisplayModuleCounter");
            }
        }

        public string[] DisplayAccessoriesCount
        {
            get { return ObjViewModelLoopCalc.displayAccessoriesCount; }
            set
            {
                ObjViewModelLoopCalc.displayAccessoriesCount = value;
                OnPropertyChanged("DisplayAccessoriesCount");
            }
        }

        /// <summary>
        /// Same null guard: a null value keeps the old array but still triggers a refresh.
        /// </summary>
        public string[][] DisplayAccessoryCounter
        {
            get { return ObjViewModelLoopCalc.displayAccessoryCounter; }
            set
            {
                if (value != null)
                {
                    ObjViewModelLoopCalc.displayAccessoryCounter = value;
                }
                OnPropertyChanged("DisplayAccessoryCounter");
            }
        }

        public string[] DisplaySoundersCount
        {
            get { return ObjViewModelLoopCalc.displaySoundersCount; }
            set
            {
                ObjViewModelLoopCalc.displaySoundersCount = value;
                OnPropertyChanged("DisplaySoundersCount");
            }
        }

        /// <summary>
        /// Same null guard as the other counter arrays.
        /// </summary>
        public string[][] DisplaySounderCounter
        {
            get { return ObjViewModelLoopCalc.displaySounderCounter; }
            set
            {
                if (value != null)
                {
                    ObjViewModelLoopCalc.displaySounderCounter = value;
                }
                OnPropertyChanged("DisplaySounderCounter");
            }
        }

        public string[] DisplayToneType
        {
            get { return ObjViewModelLoopCalc.displayToneType; }
            set
            {
                ObjViewModelLoopCalc.displayToneType = value;
                OnPropertyChanged("DisplayToneType");
            }
        }

        public SolidColorBrush[][] ForegroundColorDet
        {
            get { return ObjViewModelLoopCalc.foregroundColorDet; }
            set
            {
                ObjViewModelLoopCalc.foregroundColorDet = value;
                OnPropertyChanged("ForegroundColorDet");
            }
        }

        public SolidColorBrush[][] ForegroundColorMod
        {
            get { return ObjViewModelLoopCalc.foregroundColorMod; }
            set
            {
                ObjViewModelLoopCalc.foregroundColorMod = value;
                OnPropertyChanged("ForegroundColorMod");
            }
        }

        public SolidColorBrush[][] ForegroundColorAcc
        {
            get { return ObjViewModelLoopCalc.foregroundColorAcc; }
            set
            {
                ObjViewModelLoopCalc.foregroundColorAcc = value;
                OnPropertyChanged("ForegroundColorAcc");
            }
        }

        public SolidColorBrush[][] ForegroundColorSnd
        {
            get { return ObjViewModelLoopCalc.foregroundColorSnd; }
            set
            {
                ObjViewModelLoopCalc.foregroundColorSnd = value;
                OnPropertyChanged("ForegroundColorSnd");
            }
        }

        /// <summary>
        /// Unlike most properties here, this one and ForegroundColorBat wrap fields of the battery
        /// view model, not the loop-calc view model.
        /// </summary>
        public System.Windows.Media.SolidColorBrush[] ForegroundColorPer
        {
            get { return ObjViewModelBattery.foregroundColorPer; }
            set
            {
                ObjViewModelBattery.foregroundColorPer = value;
                OnPropertyChanged("ForegroundColorPer");
            }
        }

        public System.Windows.Media.SolidColorBrush[] ForegroundColorBat
        {
            get { return ObjViewModelBattery.foregroundColorBat; }
            set
            {
                ObjViewModelBattery.foregroundColorBat = value;
                OnPropertyChanged("ForegroundColorBat");
            }
        }

        /// <summary>
        /// These two jagged arrays for devices per WEA also live in the battery view model and are
        /// exposed without a null guard.
        /// </summary>
        public SolidColorBrush[][] ForeColorDevPerWEA
        {
            get { return ObjViewModelBattery._foreColorDevPerWEA; }
            set
            {
                ObjViewModelBattery._foreColorDevPerWEA = value;
                OnPropertyChanged("ForeColorDevPerWEA");
            }
        }

        public SolidColorBrush[][] BackColorDevPerWEA
        {
            get { return ObjViewModelBattery._backColorDevPerWEA; }
            set
            {
                ObjViewModelBattery._backColorDevPerWEA = value;
                OnPropertyChanged("BackColorDevPerWEA");
            }
        }

        /// <summary>
        /// Null is ignored here as in the counter properties; the other colour properties accept
        /// null.
        /// </summary>
        public SolidColorBrush[][] BackgroundColorDet
        {
            get { return ObjViewModelLoopCalc.backgroundColorDet; }
            set
            {
                if (value != null)
                {
                    ObjViewModelLoopCalc.backgroundColorDet = value;
                }
                OnPropertyChanged("BackgroundColorDet");
            }
        }

        /// <summary>
        /// Splits pIn into up to three fields. Each character in ModelHardware.NumbersDecSymb is
        /// appended to the current field, and every other character moves to the next field. The
        /// outputs are not cleared first, so the caller's values stay as a prefix. Everything after
        /// the second separator goes into p3. If digits are in NumbersDecSymb and '_' is not,
        /// "1_2_3_4" gives "1", "2", "34", and "1__2" gives "1", "", "2".
        /// </summary>
        public static void ParseCommandParam(in string pIn, ref string p1, ref string p2, ref string p3)
        {
            var parsIndx = 0;

            for (int i = 0; i < pIn.Length; i++)
            {
                if (ModelHardware.NumbersDecSymb.Contains(pIn[i]))
                {
                    if (parsIndx == 0)
                    {
                        p1 += pIn[i];
                    }
                    else if (parsIndx == 1)
                    {
                        p2 += pIn[i];
                    }
                    else
                    {
                        p3 += pIn[i];
                    }
                }
                else
                {
                    parsIndx++;
                }
            }
        }

        /// <summary>
        /// The two-field form clears both outputs first and drops every character after the second
        /// separator. For example, "12_5_7" gives "12" and "5".
        /// </summary>
        public static void ParseCommandParam(in string pIn, ref string p1, ref string p2)
        {
            var parsIndx = 0;
            p1 = "";
            p2 = "";

            for (int i = 0; i < pIn.Length; i++)
            {
                if (ModelHardware.NumbersDecSymb.Contains(pIn[i]))
                {
                    if (parsIndx == 0)
                    {
                        p1 += pIn[i];
                    }
                    else if (parsIndx == 1)
                    {
                        p2 += pIn[i];
                    }
                }
                else
                {
                    parsIndx++;
                }
            }
        }

        /// <summary>
        /// The full form clears all three outputs and drops characters after the third separator.
        /// For example, "1_2_3_4" gives "1", "2", "3".
        /// </summary>
        public static void ParseCommandParamFull(in string pIn, ref string p1, ref string p2, ref string p3)
        {
            var parsIndx = 0;
            p1 = "";
            p2 = "";
            p3 = "";

            for (int i = 0; i < pIn.Length; i++)
            {
                if (ModelHardware.NumbersDecSymb.Contains(pIn[i]))
                {
                    if (parsIndx == 0)
                    {
                        p1 += pIn[i];
                    }
                    else if (parsIndx == 1)
                    {
                        p2 += pIn[i];
                    }
                    else if (parsIndx == 2)
                    {
                        p3 += pIn[i];
                    }
                }
                else
                {
                    parsIndx++;
                }
            }
        }

        /// <summary>
        /// arrayDPW.Length / 8 is its column count when it has 8 loop rows. For each device type
        /// whose arrayWEA count on loopNr is above zero, the matching arrayDPW count is added. For
        /// example, a WEA row {0, 2, 1} with a DPW row {5, 3, 4} gives 3 + 4 = 7. arrayWEA needs at
        /// least as many columns as arrayDPW.
        /// </summary>
        public static int SumarizeDevices_WEA(int[,] arrayWEA, int[,] arrayDPW, int loopNr)
        {
            int devNr = 0;

            for (int i = 0; i < arrayDPW.Length / 8; i++)     // indexer: device type
            {
                if (arrayWEA[loopNr, i] > 0)
                {
                    devNr += arrayDPW[loopNr, i];
                }
            }
            return devNr;
        }

        /// <summary>
        /// Sums every cell of an array laid out as 8 loop rows by Length / 8 device-type columns.
        /// An array with a different row count would be indexed incorrectly.
        /// </summary>
        public static int SumarizeDevices_AllLoops(int[,] array)
        {
            int temp = 0;

            for (int i = 0; i < (array.Length / 8); i++)    // Indexer > device type
            {
                for (int j = 0; j < 8; j++)                  // Indexer > Loop Nr
                {
                    temp = temp + array[j,i];
                }
            }
            return temp;
        }

        /// <summary>
        /// Sums row loopNr across all device-type columns, again taking the column count as Length
        /// / 8.
        /// </summary>
        public static int SumarizeDevices(int[,] array, int loopNr)
        {
            int temp = 0;

            for (int j = 0; j < (array.Length / 8); j++)  // j = device type index
            {
                temp += array[loopNr, j];
            }
            return temp;
        }

        /// <summary>
        /// Sums array[j, col] for j from 0 to Length / 8 − 1, using j as the first index. For an
        /// 8×8 array this is column col across all eight rows.
        /// </summary>
        public static int SumarizeDevices(int[,] array, int col, int loopNr)
        {
            int temp = 0;

            for (int j = 0; j < (array.Length / 8); j++)  // j = device type index
            {
                temp += array[j, col];
            }
            return temp;
        }

        /// <summary>
        /// Sums array[regime, j, col] over j. Length / 16 equals the middle size for a shape of
        /// 2×n×8; for example, a 2×10×8 array has Length 160 and 10 device types.
        /// </summary>
        public static int SumarizeDevices(int[,,] array, int regime, int col, int loopNr)  
        {
            int temp = 0;

            for (int j = 0; j < (array.Length / 16); j++)  // j = device type index
            {
                temp += array[regime, j, col];
            }
            return temp;
        }
		
        /// <summary>
        /// Indices 0 to 23 map in pairs to 0 to 11 (indx / 2, so 7 gives 3), and 24 to 43 map one
        /// by one to 12 to 31 (indx − 12, so 30 gives 18). Any other value, negatives included,
        /// returns -1 after an error message box.
        /// </summary>
        public static int SounderDisplayIndx(int indx)
        {
            int returnVal = -1;    // preset with out of band value (indicating error!)

            switch (indx)
            {
                case int val when (val == 0 || val == 1):
                    returnVal = 0;
                    break;
                case int val when (val == 2 || val == 3):
                    returnVal = 1;
                    break;
                case int val when (val == 4 || val == 5):
                    returnVal = 2;
                    break;
                case int val when (val == 6 || val == 7):
                    returnVal = 3;
                    break;
                case int val when (val == 8 || val == 9):
                    returnVal = 4;
                    break;
                case int val when (val == 10 || val == 11):
                    returnVal = 5;
                    break;
                case int val when (val == 12 || val == 13):
                    returnVal = 6;
                    break;
                case int val when (val == 14 || val == 15):
                    returnVal = 7;
                    break;
                case int val when (val == 16 || val == 17):
                    returnVal = 8;
                    break;
                case int val when (val == 18 || val == 19):
                    returnVal = 9;
                    break;
                case int val when (val == 20 || val == 21):
                    returnVal = 10;
                    break;
                case int val when (val == 22 || val == 23):
                    returnVal = 11;
                    break;
                case 24:
                    returnVal = 12;
                    break;
                case 25:
                    returnVal = 13;
                    break;
                case 26:
                    returnVal = 14;
                    break;
                case 27:
                    returnVal = 15;
                    break;
                case 28:
                    returnVal = 16;
                    break;
                case 29:
                    returnVal = 17;
                    break;
                case 30:
                    returnVal = 18;
                    break;
                case 31:
                    returnVal = 19;
                    break;
                case 32:
                    returnVal = 20;
                    break;
                case 33:
                    returnVal = 21;
                    break;
                case 34:
                    returnVal = 22;
                    break;
                case 35:
                    returnVal = 23;
                    break;
                case 36:
                    returnVal = 24;
                    break;
                case 37:
                    returnVal = 25;
                    break;
                case 38:
                    returnVal = 26;
                    break;
                case 39:
                    returnVal = 27;
                    break;
                case 40:
                    returnVal = 28;
                    break;
                case 41:
                    returnVal = 29;
                    break;
                case 42:
                    returnVal = 30;
                    break;
                case 43:
                    returnVal = 31;
                    break;
            }
            if (returnVal < 0)    // -1 indicates error!
            {
                MessageBox.Show(Application.Current.Resources["msg_InvalidIndex"].ToString(),
                                                    Application.Current.Resources["cap_Error"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return returnVal;
        }

        /// <summary>
        /// ValidateOperand runs first, and the result is then read from
        /// ModelLoopCalc.CalcResults[loopNr]. The method returns true only when that equals
        /// NO_ERROR.
        /// </summary>
        public static bool ValidateValues(int loopNr, string sInpIndx, string sArrayIndx, string sValue)
        {
            ModelHardware.ValidateOperand(loopNr, sValue);

            if (ModelLoopCalc.CalcResults[loopNr] != ModelHardware.AllCalcResults.NO_ERROR)         // if error, than Detector window stays open
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Both the OS separator and the other separator count toward the same total. An empty
        /// string returns false. For example, "1.2,3" with limit 1 has two separators and returns
        /// true, while "1.5" returns false.
        /// </summary>
        public static bool TooManySeparators(string s, int limit)
        {
            if (s.Length == 0)
            {
                return false;
            }
            int c = 0;

            // Falls mehr als ein Punkt bzw. Komma in der Eingabe erkannt wird, wird TRUE zurückgegeben!
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == OS_DECIMAL_SEPARATOR_CH || s[i] == OTHER_DECIMAL_SEPARATOR_CH)
                {
                    c++;
                }
            }
            return c > limit;
        }

        /// <summary>
        /// Only the first two characters are checked. "05" and "00" return true, while "0.5",
        /// "0,5", "0" and "10" return false; strings shorter than two characters are never flagged.
        /// </summary>
        public static bool RedundantZeros(string s)
        {
            if (s.Length < 2)
            {
                return false;
            }

            // Eingabe darf nur mit einer Null beginnen, falls weitere Stelle ein Punkt/Komma ist, sonst TRUE!
            if (s[0] == '0' && ((s[1] != OTHER_DECIMAL_SEPARATOR_CH) && (s[1] != OS_DECIMAL_SEPARATOR_CH)))
            {
                return true;
            }
            return false;
        }

        private static void LogExceptionInformation(Exception ex)
        {
        }
	}
}
