/*
 * Loads a saved JSON configuration into the main window, recalculates every loop, exports the
 * current results to PDF or Excel, and exposes bound properties that wrap fields of the battery
 * view model. On load, the file's panel name picks the panel and calls Init. The file's string
 * grids are then copied into the Display* properties, parsed into the numeric arrays of
 * AllDevices, and coloured. Finally each of the 8 loops is recalculated, with the battery
 * calculation run after each loop. Both export handlers close the menu, ask for a target file, and
 * pass the panel name from getPanelName and the BOSEC flag to the exporter. The property setters
 * write through to the view model objects and raise OnPropertyChanged so bindings refresh.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using System.IO;
using Microsoft.Win32;

using LoopCalc.Models;
using LoopCalc.ViewModels;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.Rendering;
using Newtonsoft.Json;
using static LoopCalc.Models.GlobalVariables;

namespace LoopCalc
{
    /// <summary>
    /// Logika interakcji dla klasy MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        private void LoadConf_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // canCloseHamenu is set to true just before closeHamenu is called, the same pair of
            // steps the export handlers take before showing their dialogs.
            canCloseHamenu = true;
            closeHamenu();
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.DefaultExt = ".json";
            // The filter pairs the description text from the resources with the pattern *.json, so
            // the dialog lists only .json files.
            openFileDialog.Filter = Application.Current.Resources["io_Userinputs"].ToString() + "|*.json";

            bool? result = openFileDialog.ShowDialog();

            // ShowDialog returns a nullable bool, and only true (the user confirmed a file) goes
            // on. Cancelling leaves all current inputs and results untouched.
            if (result == true)
            {
                // These labels are read from the application resources on every load, so the panel
                // match depends on what the resource dictionary holds at that moment.
                string lbl_IRIS8 = Application.Current.Resources["lbl_IRIS8"].ToString();
                string lbl_IRIS4 = Application.Current.Resources["lbl_IRIS4"].ToString();
                string lbl_SIMPO = Application.Current.Resources["lbl_SIMPO"].ToString();
                string lbl_BOSEC = Application.Current.Resources["lbl_BOSEC"].ToString();

                JsonConfigFile myJsonConfigFile = new();
                UserData userData = myJsonConfigFile.Load(openFileDialog.FileName);

                // panel stays null when Load returns no data, so an unreadable file ends in the
                // same invalid-file message as an unknown panel name.
                string panel = null;
                if (userData != null)
                {
                    panel = userData.Panel;
                }

                if (panel != null)
                {
                    // IndexOf matches a substring, so the stored name only has to contain the
                    // label. For example, a stored name made of the IRIS8 label plus a BOSEC
                    // suffix still matches here. IRIS8 is tested before IRIS4, so if one label
                    // contained the other, the earlier test would win. The BOSEC test below uses
                    // the literal text "BOSEC", not the resource label.
                    if (panel.IndexOf(lbl_IRIS8) > -1)
                    {
                        if (panel.IndexOf("BOSEC") > -1)
                        {
                            // The checkbox, ModelHardware.BOSEC_variant, the bosec field and the
                            // Bosec property are all set to true before Init(true, 0) runs. The
                            // cast of IsChecked cannot fail because the box was set one line
                            // earlier.
                            ChbBOSEC.IsChecked = true;
                            ModelHardware.BOSEC_variant = (bool)ChbBOSEC.IsChecked;
                            bosec = ModelHardware.BOSEC_variant;
                            Bosec = bosec;
                            Init(true, 0);
                            // BOSEC_variant is true at this point, so the panel label becomes
                            // tagPanel followed by the checkbox text in parentheses.
                            tagBOSEC = ModelHardware.BOSEC_variant ? " (" + ChbBOSEC.Content.ToString() + ")" : "";
                            LblPanel.Content = tagPanel + tagBOSEC;
                        }
                        else
                        {
                            Init(false, 0);
                        }
                    }
                    else if (panel.IndexOf(lbl_IRIS4) > -1)
                    {
                        // The second argument of Init is the panel index: 0, 1 and 2 here match
                        // the order that getPanelName uses to turn AllDevices.PanelType back into
                        // a label.
                        Init(false, 1);
                    }
                    else if (panel.IndexOf(lbl_SIMPO) > -1)
                    {
                        Init(false, 2);
                    }
                    else
                    {
                        // Returning here, before any grid is touched, leaves the previous inputs
                        // in place, and Init is never called for a rejected file.
                        MessageBox.Show(Application.Current.Resources["io_InvalidFile"].ToString(), Application.Current.Resources["cap_Error"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                }
                else
                {
                    MessageBox.Show(Application.Current.Resources["io_InvalidFile"].ToString(), Application.Current.Resources["cap_Error"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Each grid is passed to EmptyToZero with a size taken from the current arrays
                // before they are reassigned. For the two-dimensional grids this is the length of
                // the first row; for the flat arrays it is the array length.
                DisplayDetectorCounter = EmptyToZero(userData.Det, DisplayDetectorCounter[0].Length);
                DisplayModuleCounter = EmptyToZero(userData.Mod, DisplayModuleCounter[0].Length);
                DisplayAccessoryCounter = EmptyToZero(userData.Acc, DisplayAccessoryCounter[0].Length);
                DisplaySounderCounter = EmptyToZero(userData.Snd, DisplaySounderCounter[0].Length);
                DisplayToneType = EmptyToZero(userData.TT, DisplayToneType.Length);
                DisplayCrossSecInput = EmptyToZero(userData.CS, DisplayCrossSecInput.Length);
                DisplayRc = EmptyToZero(userData.Rc, DisplayRc.Length);
                DisplayLoopLenInput = EmptyToZero(userData.LL, DisplayLoopLenInput.Length);
                DisplayPeripheryCounter = EmptyToZero(userData.Per, DisplayPeripheryCounter.Length);
                DisplayInputsBattery = EmptyToZero(userData.Bat, DisplayInputsBattery.Length);

                // Only the decimal separator in the capacity is normalised to the OS separator.
                // When the key is missing (null), the current capacity is kept.
                if (userData.CapAh != null) { DisplayAccumCapacity = userData.CapAh.Replace(OTHER_DECIMAL_SEPARATOR_STR, OS_DECIMAL_SEPARATOR_STR); }
                // An empty MaxWEA or MaxDPW string becomes ZERO_INT_FORMAT. A missing key (null)
                // keeps the value already shown.
                if (userData.MaxWEA != null) { DisplayMaxWEA = (userData.MaxWEA.Length == 0) ? ZERO_INT_FORMAT : userData.MaxWEA; }
                if (userData.MaxDPW != null) { DisplayMaxDevPerWEA = (userData.MaxDPW.Length == 0) ? ZERO_INT_FORMAT : userData.MaxDPW; }
                // A file without the DPW key keeps the devices-per-WEA grid already on screen, and
                // that grid is still parsed below.
                if (userData.DPW != null) { DisplayDevPerWEACounter = EmptyToZero(userData.DPW, DisplayDevPerWEACounter[0].Length); }

                // Get Inputs

                for (int i = 0; i < DisplayDetectorCounter.Length; i++)
                    for (int j = 0; j < DisplayDetectorCounter[i].Length; j++)
                        if (ObjViewModelLoopCalc.displayDetectorCounter[i][j] == "")
                        {
                            // An empty cell counts as 0 and "0" is written back into the view
                            // model, so the grid shows what the model holds. Any other text goes
                            // through int.Parse, so it must already be an integer.
                            AllDevices.CounterDetectors[i, j] = 0;
                            ObjViewModelLoopCalc.displayDetectorCounter[i][j] = "0";
                        }
                        else
                        {
                            AllDevices.CounterDetectors[i, j] = int.Parse(ObjViewModelLoopCalc.displayDetectorCounter[i][j]);
                        }

                // This grid must be parsed before the module loop, which adds CounterDevPerWEA
                // into module columns 18 and 19.
                for (int i = 0; i < DisplayDevPerWEACounter.Length; i++)
                    for (int j = 0; j < DisplayDevPerWEACounter[i].Length; j++)
                        if (ObjViewModelBattery._displayDevPerWEACounter[i][j] == "")
                        {
                            AllDevices.CounterDevPerWEA[i, j] = 0;
                            ObjViewModelBattery._displayDevPerWEACounter[i][j] = "0";
                        }
                        else
                        {
                            AllDevices.CounterDevPerWEA[i, j] = int.Parse(ObjViewModelBattery._displayDevPerWEACounter[i][j]);
                        }

                for (int i = 0; i < DisplayModuleCounter.Length; i++)
                {
                    for (int j = 0; j < DisplayModuleCounter[i].Length; j++)
                    {
                        // The same empty-to-zero rule as the detectors applies to every module
                        // column, including the two special columns handled below.
                        if (ObjViewModelLoopCalc.displayModuleCounter[i][j] == "")
                        {
                            AllDevices.CounterModules[i, j] = 0;
                            ObjViewModelLoopCalc.displayModuleCounter[i][j] = "0";
                        }
                        else
                        {
                            AllDevices.CounterModules[i, j] = int.Parse(ObjViewModelLoopCalc.displayModuleCounter[i][j]);
                        }

                        // Columns InputsNum.mpsu (18) and 19 also feed CounterWEA at j - 18. The module
                        // count for these columns then has that loop's CounterDevPerWEA value
                        // added, so the devices-per-WEA loop must run before this one.
                        if (j == (int)InputsNum.mpsu || j == 19) // special row
                        {
                            if (ObjViewModelLoopCalc.displayModuleCounter[i][j] == "")
                            {
                                // The column is shifted down by InputsNum.mpsu: column 18 fills
                                // CounterWEA[i, 0] and column 19 fills CounterWEA[i, 1].
                                AllDevices.CounterWEA[i, j - (int)InputsNum.mpsu] = 0;
                                ObjViewModelLoopCalc.displayModuleCounter[i][j] = "0";
                            }
                            else
                            {
                                AllDevices.CounterWEA[i, j - (int)InputsNum.mpsu] = int.Parse(ObjViewModelLoopCalc.displayModuleCounter[i][j]);
                            }

                            // Example: a typed 2 in column 18 with CounterDevPerWEA[i, 0] = 5
                            // gives CounterModules[i, 18] = 7, while CounterWEA[i, 0] keeps the
                            // typed 2.
                            AllDevices.CounterModules[i, j] += AllDevices.CounterDevPerWEA[i, j - (int)InputsNum.mpsu];
                        }
                    }
                }

                // The total over all loops is only correct here, after every CounterWEA entry has
                // been filled by the module loop above.
                AllDevices.CountAllWEA = SumarizeDevices_AllLoops(AllDevices.CounterWEA);

                for (int i = 0; i < DisplayAccessoryCounter.Length; i++)
                    for (int j = 0; j < DisplayAccessoryCounter[i].Length; j++)
                        if (ObjViewModelLoopCalc.displayAccessoryCounter[i][j] == "")
                        {
                            AllDevices.CounterAccessories[i, j] = 0;
                            ObjViewModelLoopCalc.displayAccessoryCounter[i][j] = "0";
                        }
                        else
                        {
                            AllDevices.CounterAccessories[i, j] = int.Parse(ObjViewModelLoopCalc.displayAccessoryCounter[i][j]);
                        }

                // There is one tone type per loop. It has to be parsed before the sounder loop,
                // which uses it to decide which column of each pair receives the count.
                for (int i = 0; i < DisplayToneType.Length; i++)
                    if (ObjViewModelLoopCalc.displayToneType[i] == "")
                    {
                        AllDevices.ToneType[i] = 0;
                        ObjViewModelLoopCalc.displayToneType[i] = "0";
                    }
                    else if (ObjViewModelLoopCalc.displayToneType[i] == "")
                    {
                        AllDevices.ToneType[i] = 0;
                        ObjViewModelLoopCalc.displayToneType[i] = "0";
                    }
                    else
                    {
                        AllDevices.ToneType[i] = int.Parse(ObjViewModelLoopCalc.displayToneType[i]);
                    }

                for (int i = 0; i < DisplaySounderCounter.Length; i++)
                {
                    // counter walks the displayed sounder cells, while j walks the 44 columns of
                    // CounterSounders. The first 24 columns form 12 pairs, each fed by one display
                    // cell, so display cells 0 to 11 cover columns 0 to 23.
                    int counter = 0;
                    for (int j = 0; j < 24; j += 2)
                        if (AllDevices.ToneType[i] == (int)ModelSounder.ToneTypes.Pulses)
                        {
                            if (ObjViewModelLoopCalc.displaySounderCounter[i][counter] == "")
                            {
                                AllDevices.CounterSounders[i, j] = 0;
                                ObjViewModelLoopCalc.displaySounderCounter[i][counter] = "0";
                            }
                            else
                            {
                                AllDevices.CounterSounders[i, j] = int.Parse(ObjViewModelLoopCalc.displaySounderCounter[i][counter]);
                            }
                            counter++;

                            AllDevices.CounterSounders[i, j + 1] = 0;
                        }
                        else
                        {
                            AllDevices.CounterSounders[i, j] = 0;
                            if (ObjViewModelLoopCalc.displaySounderCounter[i][counter] == "")
                            {
                                AllDevices.CounterSounders[i, j + 1] = 0;
                                ObjViewModelLoopCalc.displaySounderCounter[i][counter] = "0";
                            }
                            else
                            {
                                AllDevices.CounterSounders[i, j + 1] = int.Parse(ObjViewModelLoopCalc.displaySounderCounter[i][counter]);
                            }
                            counter++;
                        }

                    // The remaining 20 columns map one-to-one onto display cells 12 to 31, so each
                    // loop's display row needs at least 32 cells.
                    for (int j = 24; j < 44; j++)
                    {
                        if (ObjViewModelLoopCalc.displaySounderCounter[i][counter] == "")
                        {
                            AllDevices.CounterSounders[i, j] = 0;
                            ObjViewModelLoopCalc.displaySounderCounter[i][counter] = "0";
                        }
                        else
                        {
                            AllDevices.CounterSounders[i, j] = int.Parse(ObjViewModelLoopCalc.displaySounderCounter[i][counter]);
                        }
                        counter++;
                    }
                }

                for (int i = 0; i < DisplayCrossSecInput.Length; i++)
                    if (ObjViewModelLoopCalc.displayCrossSecInput[i] == "")
                    {
                        AllDevices.CrossSecInput[i] = 0;
                        // The placeholder is built with the OS decimal separator, for example 0.00
                        // or 0,00, so that double.Parse under the current culture reads it back as
                        // 0.
                        ObjViewModelLoopCalc.displayCrossSecInput[i] = "0" + OS_DECIMAL_SEPARATOR_STR + "00";
                    }
                    else
                    {
                        // double.Parse uses the current culture, which is why loaded decimal
                        // strings are normalised to OS_DECIMAL_SEPARATOR_STR before they reach the
                        // grid.
                        AllDevices.CrossSecInput[i] = double.Parse(ObjViewModelLoopCalc.displayCrossSecInput[i]);
                    }

                for (int i = 0; i < DisplayRc.Length; i++)
                    if (ObjViewModelLoopCalc.displayRc[i] == "")
                    {
                        AllDevices.RcInput[i] = 0;
                        ObjViewModelLoopCalc.displayRc[i] = "0";
                    }
                    else
                    {
                        // Rc values are parsed as double, unlike loop lengths, which must be
                        // integers.
                        AllDevices.RcInput[i] = double.Parse(ObjViewModelLoopCalc.displayRc[i]);
                    }

                for (int i = 0; i < DisplayLoopLenInput.Length; i++)
                    if (ObjViewModelLoopCalc.displayLoopLenInput[i] == "")
                    {
                        AllDevices.LoopLenInput[i] = 0;
                        ObjViewModelLoopCalc.displayLoopLenInput[i] = "0";
                    }
                    else
                    {
                        AllDevices.LoopLenInput[i] = int.Parse(ObjViewModelLoopCalc.displayLoopLenInput[i]);
                    }

                // Periphery cells 0 to 7 hold values parsed as doubles into AmpersPer. Cells 8 to
                // 10 hold counts (see the next loop). The bounds 8 and 3 are fixed, so the
                // periphery array needs at least 11 entries whatever its declared length.
                for (int i = 0; i < 8; i++)
                    if (ObjViewModelBattery._displayPeripheryCounter[i] == "")
                    {
                        AllDevices.AmpersPer[i] = 0;
                        ObjViewModelBattery._displayPeripheryCounter[i] = "0";
                    }
                    else
                    {
                        AllDevices.AmpersPer[i] = double.Parse(ObjViewModelBattery._displayPeripheryCounter[i]);
                    }

                for (int i = 0; i < 3; i++)
                    if (ObjViewModelBattery._displayPeripheryCounter[8 + i] == "")
                    {
                        AllDevices.CounterPer[i] = 0;
                        ObjViewModelBattery._displayPeripheryCounter[8 + i] = "0";
                    }
                    else if (int.TryParse(ObjViewModelBattery._displayPeripheryCounter[8 + i], out int count))
                    {
                        // A relay type's name (ViewBattFull CbRelays) is no count: the count stays, as there.
                        AllDevices.CounterPer[i] = count;
                    }

                // Battery inputs are parsed as doubles; the DisplayInputsBattery setter has
                // already normalised their separators.
                for (int i = 0; i < DisplayInputsBattery.Length; i++)
                    if (ObjViewModelBattery.displayInputsBattery[i] == "")
                    {
                        AllDevices.InputsBattery[i] = 0;
                        ObjViewModelBattery.displayInputsBattery[i] = "0";
                    }
                    else
                    {
                        AllDevices.InputsBattery[i] = double.Parse(ObjViewModelBattery.displayInputsBattery[i]);
                    }

                // Empty maxima count as 0 and are shown as "0". Other text must parse as an
                // integer.
                if (ObjViewModelBattery._displayMaxWEA == "")
                {
                    AllDevices.MaxWEA = 0;
                    ObjViewModelBattery._displayMaxWEA = "0";
                }
                else
                {
                    AllDevices.MaxWEA = int.Parse(ObjViewModelBattery._displayMaxWEA);
                }

                if (ObjViewModelBattery._displayMaxDevPerWEA == "")
                {
                    AllDevices.MaxDevPerWEA = 0;
                    ObjViewModelBattery._displayMaxDevPerWEA = "0";
                }
                else
                {
                    AllDevices.MaxDevPerWEA = int.Parse(ObjViewModelBattery._displayMaxDevPerWEA);
                }

                // Detectors
                ColorUpCellsDev(DisplayDetectorCounter,
                        ref ObjViewModelLoopCalc.foregroundColorDet, ref ObjViewModelLoopCalc.backgroundColorDet, 0);

                // Modules
                ColorUpCellsDev(DisplayModuleCounter,
                        ref ObjViewModelLoopCalc.foregroundColorMod, ref ObjViewModelLoopCalc.backgroundColorMod, 1);

                // Accessories
                ColorUpCellsDev(DisplayAccessoryCounter,
                        ref ObjViewModelLoopCalc.foregroundColorAcc, ref ObjViewModelLoopCalc.backgroundColorAcc, 2);

                // Sounders
                ColorUpCellsDev(DisplaySounderCounter,
                        ref ObjViewModelLoopCalc.foregroundColorSnd, ref ObjViewModelLoopCalc.backgroundColorSnd, 3);

                // Tone type
                ColorUpCellsTT(DisplayToneType, ref ObjViewModelLoopCalc.fontWeightTT);

                // Cross-section
                ColorUpCellsCsRc(DisplayCrossSecInput, DisplayRc,
                        ref ObjViewModelLoopCalc.foregroundColorCS, ref ObjViewModelLoopCalc.backgroundColorCS);

                // Loop length
                ColorUpCellsLL(DisplayLoopLenInput, ref ObjViewModelLoopCalc.foregroundColorLL, ref ObjViewModelLoopCalc.backgroundColorLL);

                // Perpheries
                ColorUpCellsPer(DisplayPeripheryCounter,
                        ref ObjViewModelBattery.foregroundColorPer, ref ObjViewModelBattery.backgroundColorPer);

                // Battery
                ColorUpCellsBat(DisplayInputsBattery,
                        ref ObjViewModelBattery.foregroundColorBat, ref ObjViewModelBattery.backgroundColorBat);

                // Devices per WEA
                ColorUpCellsDPW(DisplayDevPerWEACounter, ref ObjViewModelBattery._foreColorDevPerWEA, ref ObjViewModelBattery._backColorDevPerWEA);


                // This pass runs per loop, once all grids are parsed and coloured. It sums the
                // four per-loop totals, shows the sum, and paints the label with the error colour
                // once the sum reaches ModelHardware.DevNumb. The test is >=, so a total equal to
                // the limit is already flagged.
                for (int i = 0; i < 8; i++)
                {
                    AllDevices.CountAllDevices[i] = AllDevices.CountDetectors[i] + AllDevices.CountModules[i] + AllDevices.CountAccessories[i] + AllDevices.CountSounders[i];
                    ObjViewModelLoopCalc.displayAllDevicesCount[i] = AllDevices.CountAllDevices[i].ToString();

                    if (AllDevices.CountAllDevices[i] >= ModelHardware.DevNumb)
                        colorFrgAllDevicesLbl[i] = colorFrgError;
                    else
                        colorFrgAllDevicesLbl[i] = colorFrgActBtn;
                    // An empty property name tells WPF bindings that every property of this object
                    // may have changed, so all bound values are re-read.
                    OnPropertyChanged("");

                    // A positive cross-section sets this loop's calculation starter to "0" and
                    // resets _displayInputNr. Zero or a negative value sets the starter to "1".
                    // The starter is then passed to Calculate.
                    if (AllDevices.CrossSecInput[i] > 0)
                    {
                        ObjViewModelLoopCalc._displayInputNr = "0";
                        ObjViewModelLoopCalc._displayCsRcCalcStarter[i] = "0";
                    }
                    else
                    {
                        ObjViewModelLoopCalc._displayCsRcCalcStarter[i] = "1";
                    }

                    // Each loop is calculated alone (first and last index both i), its results are
                    // shown, and then the battery calculation runs and the results are shown
                    // again. The battery calculation therefore runs 8 times, and only the last run
                    // sees all loops recalculated.
                    ObjModelLoopCalc.Calculate(i, i, -1, ObjViewModelLoopCalc._displayCsRcCalcStarter[i]);
                    DisplayCalcResults(i, i);
                    ObjModelBattCalc.Calculate();
                    DisplayCalcResults(i, i);
                    OnPropertyChanged("");
                }

                // Assigning through the property after the loop raises one change notification for
                // the whole starter array.
                DisplayCsRcCalcStarter = ObjViewModelLoopCalc._displayCsRcCalcStarter;

            }// result
        }// method

        /// <summary>
        /// The getter returns the live array, so writes made through it, like those in the load
        /// method, bypass the separator change and the notification.
        /// </summary>
        public string[] DisplayInputsBattery
        {
            get { return ObjViewModelBattery.displayInputsBattery; }
            set
            {
                // Only the first three entries are copied, with separators normalised, into the
                // existing array, whose reference is kept. value must therefore hold at least
                // three elements.
                for (int i = 0; i < 3; i++)
                {
                    ObjViewModelBattery.displayInputsBattery[i] = value[i].Replace(OTHER_DECIMAL_SEPARATOR_STR, OS_DECIMAL_SEPARATOR_STR);
                }
                OnPropertyChanged("DisplayInputsBattery");
            }
        }
        public string DisplayMaxWEA { get { return ObjViewModelBattery._displayMaxWEA; } set { ObjViewModelBattery._displayMaxWEA = value; OnPropertyChanged("DisplayMaxWEA"); } }
        public string DisplayMaxDevPerWEA { get { return ObjViewModelBattery._displayMaxDevPerWEA; } set { ObjViewModelBattery._displayMaxDevPerWEA = value; OnPropertyChanged("DisplayMaxDevPerWEA"); } }
        /// <summary>
        /// Unlike DisplayInputsBattery, this setter replaces the whole array reference.
        /// </summary>
        public string[][] DisplayDevPerWEACounter { get { return ObjViewModelBattery._displayDevPerWEACounter; } set { ObjViewModelBattery._displayDevPerWEACounter = value; OnPropertyChanged("DisplayDevPerWEACounter"); } }

        /// <summary>
        /// Maps a panel index to its resource label, in the same order as the Init calls in the
        /// load method: 0 is IRIS8, 1 is IRIS4, 2 is SIMPO. Any other index gives an empty string.
        /// </summary>
        private string getPanelName(int panIndex)
        {
            string temp = "";
            switch (panIndex)
            {
                case 0:
                    {
                        temp = Application.Current.Resources["lbl_IRIS8"].ToString();
                        break;
                    }
                case 1:
                    {
                        temp = Application.Current.Resources["lbl_IRIS4"].ToString();
                        break;
                    }
                case 2:
                    {
                        temp = Application.Current.Resources["lbl_SIMPO"].ToString();
                        break;
                    }
            }
            return temp;
        }

        /// <summary>
        /// Asks for a target file, builds the report with A4 pages, CMYK colour and fixed margins,
        /// renders it, saves it, and then tries to open it. Dialog, render and save errors are
        /// shown by their message in the outer catch.
        /// </summary>
        private void ExportPDF_MouseUp(object sender, MouseButtonEventArgs e)
        {
            canCloseHamenu = true;
            closeHamenu();

            try
            {
                SaveFileDialog saveFileDialog = new() { FileName = "LBCproject", DefaultExt = ".pdf", Filter = "PDF file|*.pdf" };
                if (saveFileDialog.ShowDialog() == false)
                {
                    return;
                }

                // The report receives the chosen file name without its folder or extension, the
                // panel label for AllDevices.PanelType, and the BOSEC flag.
                ExportPDF pdf = new(Path.GetFileNameWithoutExtension(saveFileDialog.FileName), this.getPanelName(AllDevices.PanelType), ModelHardware.BOSEC_variant);
                pdf.PdfDoc.DefaultPageSetup.PageFormat = PageFormat.A4;
                pdf.PdfDoc.UseCmykColor = true;
                pdf.PdfDoc.DefaultPageSetup.LeftMargin = "2cm";
                pdf.PdfDoc.DefaultPageSetup.RightMargin = "1cm";
                pdf.PdfDoc.DefaultPageSetup.TopMargin = "2cm";
                pdf.PdfDoc.DefaultPageSetup.BottomMargin = "2cm";

                // The true argument selects Unicode text encoding in the MigraDoc renderer. The
                // document setup must be complete before RenderDocument runs.
                PdfDocumentRenderer pdfRenderer = new(true) { Document = pdf.PdfDoc };
                pdfRenderer.RenderDocument();
                pdfRenderer.Save(saveFileDialog.FileName);

                try
                {
                    // UseShellExecute lets the shell open the PDF with the associated viewer. If
                    // that fails, the user is shown the saved path instead of an error.
                    Process.Start(new ProcessStartInfo(saveFileDialog.FileName) { UseShellExecute = true });
                }
                catch
                {
                    MessageBox.Show(Application.Current.Resources["io_FileSaved"].ToString() + "\n\n" + saveFileDialog.FileName, Application.Current.Resources["lbl_Title"].ToString());
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Application.Current.Resources["lbl_Title"].ToString());
            }
        }

        /// <summary>
        /// Asks for a target file and hands its full path, the panel label and the BOSEC flag to
        /// ExportExcel. The saved message follows once the constructor returns. Errors are shown by
        /// their message.
        /// </summary>
        private void ExportXLS_MouseUp(object sender, MouseButtonEventArgs e)
        {
            canCloseHamenu = true;
            closeHamenu();

            try
            {
                SaveFileDialog saveFileDialog = new() { FileName = "LBCproject", DefaultExt = ".xlsx", Filter = "Excel file|*.xlsx" };
                if (saveFileDialog.ShowDialog() == false)
                {
                    return;
                }

                // Unlike the PDF export, which passes only a bare file name, this passes the full
                // path.
                ExportExcel xlsx = new(Path.GetFullPath(saveFileDialog.FileName), this.getPanelName(AllDevices.PanelType), ModelHardware.BOSEC_variant);

                try
                {
                    MessageBox.Show(Application.Current.Resources["io_FileSaved"].ToString() + "\n\n" + saveFileDialog.FileName, Application.Current.Resources["lbl_Title"].ToString());
                }
                catch
                {
                    MessageBox.Show(Application.Current.Resources["io_FileSaved"].ToString() + "\n\n" + saveFileDialog.FileName, Application.Current.Resources["lbl_Title"].ToString());
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Application.Current.Resources["lbl_Title"].ToString());
            }
        }


        public string DisplayRealBacklight
        {
            get { return ObjViewModelBattery._displayRealBacklight; }
            set
            {
                // Normalises the decimal separator on every assignment, like the other decimal
                // inputs, so later parsing with the OS culture works.
                ObjViewModelBattery._displayRealBacklight = value.Replace(OTHER_DECIMAL_SEPARATOR_STR, OS_DECIMAL_SEPARATOR_STR);
                OnPropertyChanged("DisplayRealBacklight");
            }
        }


        public SolidColorBrush[] DisplayLoopCalcError { get { return ObjViewModelBattery._displayLoopCalcError; } set { ObjViewModelBattery._displayLoopCalcError = value; OnPropertyChanged("DisplayLoopCalcError"); } }

        /// <summary>
        /// Reading this property changes state. It copies the 8 flags into
        /// AllDevices.LoopControllers, then fills each group of four downward. Within loops 0 to 3
        /// and within loops 4 to 7, once a higher loop is ticked, every lower loop in the same
        /// group is ticked in both arrays.
        /// </summary>
        public bool[] DisplayLoopControllers
        {
            get
            {
                int i;
                bool tick = false;
                for (i = 0; i < 8; i++)
                {
                    AllDevices.LoopControllers[i] = ObjViewModelBattery.displayLoopControllers[i];
                }
                // Example: only loop 2 ticked gives loops 0, 1 and 2 ticked. Only loop 6 ticked
                // gives loops 4, 5 and 6 ticked. Loops 0 to 3 stay as they were, because tick is
                // reset for the second group.
                for (i = 3; i >= 0; i--)
                {
                    if (AllDevices.LoopControllers[i])
                    {
                        tick = true;
                    }
                    if (tick && i > -1)
                    {
                        AllDevices.LoopControllers[i] = true;
                        ObjViewModelBattery.displayLoopControllers[i] = true;
                    }
                }
                for (i = 7, tick = false; i >= 4; i--)
                {
                    if (AllDevices.LoopControllers[i])
                    {
                        tick = true;
                    }
                    if (tick && i > 3)
                    {
                        AllDevices.LoopControllers[i] = true;
                        ObjViewModelBattery.displayLoopControllers[i] = true;
                    }
                }

                return ObjViewModelBattery.displayLoopControllers;
            }
            // The setter stores the array as given and notifies. The downward fill is applied the
            // next time the getter runs.
            set { ObjViewModelBattery.displayLoopControllers = value; OnPropertyChanged("DisplayLoopControllers"); }
        }

        public string DisplayProjVersion
        {
            get
            {
                return this._displayProjVersion;
            }
            set
            {
                OnPropertyChanged("DisplayProjVersion");
            }
        }
    }
}
