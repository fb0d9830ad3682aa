using System;
using System.Linq;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LoopCalc.Models;

namespace LoopCalc.Views {
  public partial class ViewBattFull : UserControl {

    /// <summary>
    /// Set in the Loaded handler, not the constructor, because the control has no window until it
    /// is loaded. Handlers that run before Loaded must check it for null.
    /// </summary>
    MainWindow parentWindow;
    private string param;
    private string sInpIndx;
    private string sArrayIndx;
    private int inpIndx;
    private int arrIndx;
    /// <summary>
    /// Resizes the parts of the numeric box in code. The XAML sets only the outer size of the
    /// IntegerUpDown.
    /// </summary>
    public ViewBattFull() {
			InitializeComponent();
      numberBox.PART_NumericTextBox.Width = 40;
      numberBox.PART_NumericTextBox.FontSize = 12;
      numberBox.PART_Label.FontSize = 12;

      // Everything that needs the host window runs here, once the visual tree is attached.
      Loaded += (s, e) => {
        parentWindow = Window.GetWindow(this) as MainWindow;
        // Fatal error: MainWindow reference not found!
        if(parentWindow == null) {
          // This view cannot work without a MainWindow host. It shows an error and closes its
          // window instead of running with a null parent.
          MessageBox.Show(Application.Current.Resources["msg_RefError"].ToString(),
              Application.Current.Resources["cap_FatalError"].ToString(),
              MessageBoxButton.OK, MessageBoxImage.Error);
          Window.GetWindow(this).Close();
          return;
        }

        // Display initial accum capacity
        numberBox.NudValue = double.Parse(parentWindow.DisplayAccumCapacity);

        // Prevent copy and drag-n-drop content in all textboxes
        foreach(var tb in MainWindow.FindVisualChildren<TextBox>(this))
          DataObject.AddCopyingHandler(tb, (tb, @as) => {
            // Only copies started by drag-and-drop are cancelled. Ordinary clipboard copies go
            // through.
            if(@as.IsDragDrop) {
              @as.CancelCommand();
            }
          });
      };
    }

    /// <summary>
    /// Handler with an empty body.
    /// </summary>
    private void RadioDev_Click(object sender, RoutedEventArgs e) {

    }

    /// <summary>
    /// Fires during InitializeComponent, before parentWindow is set. The null check skips that
    /// first pass.
    /// </summary>
    private void CbRelays_SelectionChanged(object sender, SelectionChangedEventArgs e) {
      if(parentWindow != null && 
        (ComboBoxItem)CbRelays.SelectedItem != null) {
        // The ComboBox Tag is the periphery index, "8" in the XAML. The selected item's text is
        // stored as the display value for that slot.
        MainWindow.ObjViewModelBattery._displayPeripheryCounter[int.Parse((sender as ComboBox).Tag.ToString())] = ((ComboBoxItem)CbRelays.SelectedItem).Content.ToString();
        parentWindow.DisplayPeripheryCounter = MainWindow.ObjViewModelBattery._displayPeripheryCounter;
        int counter;
        // The item text is written to CounterPer only when it parses as an integer. Otherwise the
        // model count keeps its old value and only the display text changes.
        if(int.TryParse(MainWindow.ObjViewModelBattery._displayPeripheryCounter[int.Parse((sender as ComboBox).Tag.ToString())], out counter))
          MainWindow.AllDevices.CounterPer[int.Parse((sender as ComboBox).Tag.ToString()) - 8] = counter;
        // Calculate loopA
        parentWindow.ObjModelLoopCalc.Calculate(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut);
        // Display calculation results loopA   
        parentWindow.DisplayCalcResults(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut);
        // Calculate battery and update results
        parentWindow.ObjModelBattCalc.Calculate();
        // Results are displayed twice, once after the loop calculation and again after the battery
        // calculation. The battery step depends on the loop results, so this order must be kept.
        parentWindow.DisplayCalcResults(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut);
      }
    }

    // When clicking checkbox to Backlight power supply
    private void ChbBacklight_Click(object sender, RoutedEventArgs e) {
      // With backlight checked, InputsBattery at the Tag index (1 in the XAML) is capped at
      // BATTERY_MIN_DEF_MAXES[1,1] and at the supply current InputsBattery[0]. Example: a cap of
      // 100 and a supply of 80 gives 80. Unchecked, it simply equals the supply current.
      if(ChbBacklight.IsChecked.Value) {
        MainWindow.AllDevices.InputsBattery[int.Parse((sender as CheckBox).Tag.ToString())] =
                          Math.Min(ModelHardware.BATTERY_MIN_DEF_MAXES[1, 1], MainWindow.AllDevices.InputsBattery[0]);
      }
      else
        MainWindow.AllDevices.InputsBattery[int.Parse((sender as CheckBox).Tag.ToString())] = MainWindow.AllDevices.InputsBattery[0];
      // Reads index 1 no matter what the Tag is. This matches the Tag only while the checkbox Tag
      // stays "1".
      MainWindow.ObjViewModelBattery.displayInputsBattery[(1)] = MainWindow.AllDevices.InputsBattery[1].ToString();
      parentWindow.DisplayInputsBattery = MainWindow.ObjViewModelBattery.displayInputsBattery;
      // Calculate loopA
      parentWindow.ObjModelLoopCalc.Calculate(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut);
      // Display calculation results loopA   
      parentWindow.DisplayCalcResults(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut);
      // Calculate battery and update results
      parentWindow.ObjModelBattCalc.Calculate();
      // Same loop-then-battery recalculation and double display as the relay handler.
      parentWindow.DisplayCalcResults(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut);
    }

    // When clicking checkbox to Redundant Net on Power Tab
    private void ChbRedundantNet_Click(object sender, RoutedEventArgs e) {
      // The checkbox handler indexes by its Tag ("10"): the display array by the Tag, CounterPer by
      // the Tag minus 8.
      int counter;
      if(int.TryParse(MainWindow.ObjViewModelBattery._displayPeripheryCounter[int.Parse((sender as CheckBox).Tag.ToString())], out counter))
        MainWindow.AllDevices.CounterPer[int.Parse((sender as CheckBox).Tag.ToString()) - 8] = counter;
      // Calculate loopA
      parentWindow.ObjModelLoopCalc.Calculate(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut);
      // Display calculation results loopA   
      parentWindow.DisplayCalcResults(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut);
      // Calculate battery and update results
      parentWindow.ObjModelBattCalc.Calculate();
      parentWindow.DisplayCalcResults(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut);
    }

    #region TextBox events

    // Clear empty input fields on focus to make it editable
    private void TextBox_GotFocus(object sender, RoutedEventArgs e) {
      // Tag holds "input-group array-index", for example "8 3". Both numbers are cached in fields
      // so that LostFocus, PreviewKeyDown and KeyUp can reuse them for this box.
      param = (sender as TextBox).Tag.ToString();
      MainWindow.ParseCommandParam(in param, ref sInpIndx, ref sArrayIndx);
      inpIndx = int.Parse(sInpIndx);
      arrIndx = int.Parse(sArrayIndx);

      // Peripheries inputs
      if(inpIndx == 8) {
        // Boxes already shown as active keep their color. Only the other boxes get the focus
        // highlight.
        if((sender as TextBox).Background != MainWindow.colorBkgActTxtb) {
          MainWindow.ObjViewModelBattery.backgroundColorPer[arrIndx] = MainWindow.colorBkgOnFocus;
          parentWindow.BackgroundColorPer = MainWindow.ObjViewModelBattery.backgroundColorPer;
        }

        // A stored zero is cleared so the user can type straight away. The raw text is remembered
        // in TabsTextPrev[8] and used as the fallback for invalid edits in this group.
        string input = (sender as TextBox).Text;
        // Valid input is parsed the end of editing
        if(ModelHardware.IsValidDouble(input)) {
          if(double.Parse(input) == 0)
            (sender as TextBox).Clear();
          parentWindow.TabsTextPrev[8] = input;
        }
        else 
          (sender as TextBox).Text = parentWindow.TabsTextPrev[8];
        // Passed all above, store input value to model array
        MainWindow.ObjViewModelBattery._displayPeripheryCounter[arrIndx] = (sender as TextBox).Text;
        parentWindow.DisplayPeripheryCounter = MainWindow.ObjViewModelBattery._displayPeripheryCounter;
      }
      else if(inpIndx == 7) {
        // Change color on any of Battery inputs (current arrray) - not NumericBox
        if((sender as TextBox).Background != MainWindow.colorBkgActTxtb) {
          MainWindow.ObjViewModelBattery.backgroundColorBat[arrIndx] = MainWindow.colorBkgOnFocus;
          parentWindow.BackgroundColorBat = MainWindow.ObjViewModelBattery.backgroundColorBat;
        }

        // Battery inputs share the fallback slot TabsTextPrev[7] with groups 10 and 11.
        string input = (sender as TextBox).Text;
        if(ModelHardware.IsValidDouble(input)) {
          if(double.Parse(input) == 0)
            (sender as TextBox).Clear();
          parentWindow.TabsTextPrev[7] = input;
        }
        else
          // Invalid input -> reset to previous
          (sender as TextBox).Text = parentWindow.TabsTextPrev[7];
        // Store input value to model array
        MainWindow.ObjViewModelBattery.displayInputsBattery[arrIndx] = (sender as TextBox).Text;
        parentWindow.DisplayInputsBattery = MainWindow.ObjViewModelBattery.displayInputsBattery;
      }
      else if(inpIndx == 10) {
        // The WEA limits also use TabsTextPrev[7] as their fallback.
        string input = (sender as TextBox).Text;
        if(ModelHardware.IsValidDouble(input)) {
          if(double.Parse(input) == 0)
            (sender as TextBox).Clear();
          parentWindow.TabsTextPrev[7] = input;
        }
        else
          // Invalid input -> reset to previous
          (sender as TextBox).Text = parentWindow.TabsTextPrev[7];
        // Set default in display content for cleared and uninitialized fields
        if(arrIndx == 0) {
          MainWindow.ObjViewModelBattery._displayMaxWEA = (sender as TextBox).Text;
          parentWindow.DisplayMaxWEA = MainWindow.ObjViewModelBattery._displayMaxWEA;
        }
        else if(arrIndx == 1) {
          MainWindow.ObjViewModelBattery._displayMaxDevPerWEA = (sender as TextBox).Text;
          parentWindow.DisplayMaxDevPerWEA = MainWindow.ObjViewModelBattery._displayMaxDevPerWEA;
        }
        // Show warning if some changing values and the number of WEA in loop is not zero
        if(ModelHardware.IsValidInt((sender as TextBox).Text) &&
          ((arrIndx == 0 && MainWindow.AllDevices.MaxWEA == int.Parse((sender as TextBox).Text)) ||
            (arrIndx == 1 && MainWindow.AllDevices.MaxDevPerWEA == int.Parse((sender as TextBox).Text))) &&
              MainWindow.AllDevices.CountAllWEA > 0)
          MessageBox.Show(Application.Current.Resources["msg_WEAchanging"].ToString(),
              Application.Current.Resources["cap_Warning"].ToString(),
              MessageBoxButton.OK, MessageBoxImage.Warning);
      }

      // Battery accumulator by combo box
      else if(inpIndx == 11) {
        // The box holds a whole number; its text is the rollback text while it is edited.
        parentWindow.TabsTextPrev[7] = (sender as TextBox).Text;
        numberBox.NudValue = int.Parse((sender as TextBox).Text);
        numberBox.BackgroundColorNud = MainWindow.colorBkgOnFocus;
      }
    }

    // Clean/reset empty input fields on focus lost
    private void TextBox_LostFocus(object sender, RoutedEventArgs e) {
      // Peripheries inputs
      if(inpIndx == 8) {
        // Change color on any of Peripheries inputs - not NumericBox
        if((sender as TextBox).Background != MainWindow.colorBkgActTxtb) {
          MainWindow.ObjViewModelBattery.backgroundColorPer[arrIndx] = MainWindow.colorBkgPassTxtb;
          parentWindow.BackgroundColorPer = MainWindow.ObjViewModelBattery.backgroundColorPer;
        }
        // Empty input -> set to previous value
        if((sender as TextBox).Text.Length == 0)
          (sender as TextBox).Text = parentWindow.TabsTextPrev[8];
        else {
          string input = (sender as TextBox).Text;
          // Target of any digit -> save as new zero inputted
          if(ModelHardware.IsValidDouble(input))
            parentWindow.TabsTextPrev[8] = input;
          else
            // Invalid input -> reset to previous
            (sender as TextBox).Text = parentWindow.TabsTextPrev[8];
        }
        // Passed all above, store input value to model array
        MainWindow.ObjViewModelBattery._displayPeripheryCounter[arrIndx] = (sender as TextBox).Text;
        parentWindow.DisplayPeripheryCounter = MainWindow.ObjViewModelBattery._displayPeripheryCounter;
        // Calculate no changes -> update display results only
        MainWindow.ObjViewModelBattery.displayLoopChoosen = MainWindow.AllDevices.LoopChoosen.ToString();
        parentWindow.DisplayLoopChoosen = MainWindow.ObjViewModelBattery.displayLoopChoosen;
      }
      else if(inpIndx == 7) {
        // Change color on any of Battery inputs - not NumericBox
        if((sender as TextBox).Background != MainWindow.colorBkgActTxtb) {
          MainWindow.ObjViewModelBattery.backgroundColorBat[arrIndx] = MainWindow.colorBkgPassTxtb;
          parentWindow.BackgroundColorBat = MainWindow.ObjViewModelBattery.backgroundColorBat;
        }
        // Empty input -> set to previous value
        if((sender as TextBox).Text.Length == 0)
          (sender as TextBox).Text = parentWindow.TabsTextPrev[7];
        else {
          string input = (sender as TextBox).Text;
          // Target of any digit -> save as new zero inputted
          if(ModelHardware.IsValidDouble(input))
            parentWindow.TabsTextPrev[7] = input;
          else
            // Invalid input -> reset to previous
            (sender as TextBox).Text = parentWindow.TabsTextPrev[7];
        }
        // Passed all above, store input value to model array
        MainWindow.ObjViewModelBattery.displayInputsBattery[arrIndx] = (sender as TextBox).Text;
        parentWindow.DisplayInputsBattery = MainWindow.ObjViewModelBattery.displayInputsBattery;
      }
      // MaxWEA & MaxDevPerWEA to display in default value
      else if(inpIndx == 10 && ModelHardware.IsValidInt((sender as TextBox).Text)) {
          if(arrIndx == 0) {
            MainWindow.ObjViewModelBattery._displayMaxWEA = (sender as TextBox).Text;
            parentWindow.DisplayMaxWEA = MainWindow.ObjViewModelBattery._displayMaxWEA;
          }
          else if(arrIndx == 1) {
            MainWindow.ObjViewModelBattery._displayMaxDevPerWEA = (sender as TextBox).Text;
            parentWindow.DisplayMaxDevPerWEA = MainWindow.ObjViewModelBattery._displayMaxDevPerWEA;
          }
      }
      // Battery accumulator by combo box
      else if(inpIndx == 11) {
        // Change color
        if((sender as TextBox).Background != MainWindow.colorBkgActTxtb)
          numberBox.BackgroundColorNud = MainWindow.colorBkgPassTxtb;
        // Empty input -> set to previous value
        if((sender as TextBox).Text.Length == 0)
          (sender as TextBox).Text = parentWindow.TabsTextPrev[7];
        else {
          string input = (sender as TextBox).Text;
          // Target only integers -> save as new zero inputted
          if(ModelHardware.IsValidDouble(input))
            parentWindow.TabsTextPrev[7] = input;
          else
            // Invalid input -> reset to previous
            (sender as TextBox).Text = parentWindow.TabsTextPrev[7];
        }
        // A restored text is the capacity's own whole number, kept when the box took the focus.
        numberBox.NudValue = int.Parse((sender as TextBox).Text);
      }
    }

    // Clear input fields with zero value on any keyboard button
    private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e) {
      // Pressing a key, other than Tab or Shift, in a field that shows exactly the formatted zero
      // clears it, so typing replaces the zero. Indexes up to 7 and group 7 use the double zero
      // format. Indexes above 7 use the integer format.
      if(((arrIndx <= 7 || inpIndx == 7) && ((sender as TextBox).Text == MainWindow.ZERO_DOUBLE_FORMAT) ||
          (arrIndx > 7 && (sender as TextBox).Text == MainWindow.ZERO_INT_FORMAT)) &&
            e.Key != Key.Tab && e.Key != Key.LeftShift && e.Key != Key.RightShift)
        (sender as TextBox).Clear();
    }

    // Input array save
    private void TextBox_KeyUp(object sender, KeyEventArgs e) {
      // To keep right position of input caret
      int input_caret_index = (sender as TextBox).CaretIndex;
      string input = "";
      // Setting the text to "" here only normalises an already empty field.
      if((sender as TextBox).Text.Length == 0) {
        (sender as TextBox).Text = "";
        input = (sender as TextBox).Text;
      }
      else
        input = (sender as TextBox).Text.Replace(MainWindow.OTHER_DECIMAL_SEPARATOR_STR, MainWindow.OS_DECIMAL_SEPARATOR_STR);

      // Check if more than one decimal separators in input
      if(MainWindow.TooManySeparators(input, arrIndx <= 7 ? 1 : 0)) {
        // Display first valid value from input
        (sender as TextBox).Text = inpIndx == 8 ? parentWindow.TabsTextPrev[8] : parentWindow.TabsTextPrev[7];
        input = (sender as TextBox).Text;
        (sender as TextBox).CaretIndex = (sender as TextBox).Text.Length;
        (sender as TextBox).ScrollToEnd();
      }
      // Check if input is/contain redundant zeros or if starts with multiple zeros -> display value from input
      if(MainWindow.RedundantZeros(input)) {
        // Leading or redundant zeros are normalised through double formatting. Example: "007.50"
        // becomes "7.5".
        if(ModelHardware.IsValidDouble(input))
          (sender as TextBox).Text = double.Parse(input).ToString();
        else
          (sender as TextBox).Text = inpIndx == 8 ? parentWindow.TabsTextPrev[8] : parentWindow.TabsTextPrev[7];
        input = (sender as TextBox).Text;
      }

      // Restrict to allowed keys, except empty input
      if(!ModelHardware.IsAllowedKey(e) && !ModelHardware.IsValidDouble(input)) {
        parentWindow.DisplayPeripheryCounter = MainWindow.ObjViewModelBattery._displayPeripheryCounter;
        parentWindow.DisplayInputsBattery = MainWindow.ObjViewModelBattery.displayInputsBattery;
        parentWindow.DisplayRealBacklight = MainWindow.ObjViewModelBattery._displayRealBacklight;
        return;
      }

      double input_value;
      // Every edit re-enables all message boxes and resets the battery result to -1, so the next
      // calculation reports again.
      for(int i = 0; i < parentWindow.ShowMessageBoxes.Length; i++) {
        parentWindow.ShowMessageBoxes[i] = true;
        ModelHardware.CalcResultBatt = -1;
      }

      input_value = 0;
      // On a rejected value, a lone separator becomes "0" plus the separator and the caret moves
      // one place right. Any other rejected text reverts to the group's last valid value.
      if(!MainWindow.ValidateValues(MainWindow.AllDevices.LoopChoosen, sInpIndx, sArrayIndx, input)) {
        if(input.Length > 0) {
          if(input.Length == 1 && input == MainWindow.OS_DECIMAL_SEPARATOR_STR) {
            (sender as TextBox).Text = "0" + MainWindow.OS_DECIMAL_SEPARATOR_STR;
            input_caret_index++;
          }
          else 
            (sender as TextBox).Text = inpIndx == 8 ? parentWindow.TabsTextPrev[8] : parentWindow.TabsTextPrev[7];
        }
        else
          (sender as TextBox).Text = "";
        input = (sender as TextBox).Text;
      }

      // Check input field for empty string
      if(input.Length == 0) {
        // An empty field counts as zero in the model. The display keeps the empty text.
        if(inpIndx == 8) {
          // Peripheries amper
          if(arrIndx <= 7) {
            MainWindow.AllDevices.AmpersPer[arrIndx] = 0;
            input_value = 0;
          }
          // Peripheries counter
          else {
            MainWindow.AllDevices.CounterPer[arrIndx - 8] = 0;
            input_value = 0;
          }
        }
        else if(inpIndx == 7) {
          // Battery inputs
          MainWindow.AllDevices.InputsBattery[arrIndx] = 0;
          input_value = 0;
        }
      }
      // Set input value to double variable
      else if(ModelHardware.IsValidDouble(input) == true)
        input_value = double.Parse(input);

      /// Different actions on different tabs
      // Real device number array of WEA and DevPerWEA
      if(inpIndx == 10 && input_value > 0) {
        int new_max_WEA = MainWindow.AllDevices.MaxWEA;
        int new_max_Devper = MainWindow.AllDevices.MaxDevPerWEA;
        if(arrIndx == 0)
          new_max_WEA = Convert.ToInt32(input_value);
        else if(arrIndx == 1)
          new_max_Devper = Convert.ToInt32(input_value);
        // Restrict max devices per loop to 250
        if(new_max_WEA * new_max_Devper > ModelHardware.DevNumb) {
          MessageBox.Show(Application.Current.Resources["msg_WEAexceedsMaxLoopDev"].ToString(),
              Application.Current.Resources["cap_Error"].ToString(),
              MessageBoxButton.OK, MessageBoxImage.Error);
          (sender as TextBox).Text = parentWindow.TabsTextPrev[7];
          return;
        }
        // Passed all above, store input value to model array
        if(arrIndx == 0) { 
          MainWindow.AllDevices.MaxWEA = Convert.ToInt32(input_value); 
          MainWindow.ObjViewModelBattery._displayMaxWEA = MainWindow.AllDevices.MaxWEA.ToString(); 
          parentWindow.DisplayMaxWEA = MainWindow.ObjViewModelBattery._displayMaxWEA;
        }
        else if(arrIndx == 1) { 
          MainWindow.AllDevices.MaxDevPerWEA = Convert.ToInt32(input_value); 
          MainWindow.ObjViewModelBattery._displayMaxDevPerWEA = MainWindow.AllDevices.MaxDevPerWEA.ToString(); 
          parentWindow.DisplayMaxDevPerWEA = MainWindow.ObjViewModelBattery._displayMaxDevPerWEA;
        }
        // Reset all calculated WEA counters
        MainWindow.AllDevices.CountAllWEA = 0;
        // Changing either limit clears the WEA and per-WEA counters on all 8 loops, both halves,
        // at module columns 18 and 19. Each loop's totals and small-loop results are then
        // recalculated.
        for(int i = 0; i < 8; i++) {
          MainWindow.AllDevices.CountDevPerWEA[i] = 0;
          for(int j = 0; j < 2; j++) {
            MainWindow.AllDevices.CounterWEA[i, j] = 0;
            MainWindow.AllDevices.CounterDevPerWEA[i, j] = 0;
            MainWindow.ObjViewModelBattery._displayDevPerWEACounter[i][j] = MainWindow.AllDevices.CounterDevPerWEA[i, j].ToString();
            MainWindow.ObjViewModelBattery._visibilityDevPerWEA[i][j] = false;
            MainWindow.ObjViewModelLoopCalc.foregroundColorMod[i][(int)InputsNum.mpsu + j] = MainWindow.colorFrgPassTxtb;
            MainWindow.ObjViewModelLoopCalc.backgroundColorMod[i][(int)InputsNum.mpsu + j] = MainWindow.colorBkgPassTxtb;
            // Initialize WEA counters - subtract calculated number of modules
            MainWindow.AllDevices.CounterModules[i, (int)InputsNum.mpsu + j] = MainWindow.AllDevices.CounterModules[i, (int)InputsNum.mpsu + j] - MainWindow.AllDevices.CounterModules[i, (int)InputsNum.mpsu + j];
            // Sum of module devices by LOOP A and B
            MainWindow.AllDevices.CountModules[i] = MainWindow.SumarizeDevices(MainWindow.AllDevices.CounterModules, i);
            MainWindow.ObjViewModelLoopCalc.displayModuleCounter[i][(int)InputsNum.mpsu + j] = MainWindow.AllDevices.CounterModules[i, (int)InputsNum.mpsu + j].ToString();
          }
          // Sum of devices by combining counters
          MainWindow.AllDevices.CountAllDevices[i] =
              MainWindow.AllDevices.CountDetectors[i] + MainWindow.AllDevices.CountModules[i] +
              MainWindow.AllDevices.CountAccessories[i] + MainWindow.AllDevices.CountSounders[i];
          // If over 250 -> display red color
          if(MainWindow.AllDevices.CountAllDevices[i] >= ModelHardware.DevNumb)
            parentWindow.colorFrgAllDevicesLbl[i] = MainWindow.colorFrgError;
          else
            parentWindow.colorFrgAllDevicesLbl[i] = parentWindow.colorFrgActBtn;
          parentWindow.ForegroundAllDevicesLbl = parentWindow.colorFrgAllDevicesLbl;

          MainWindow.ObjViewModelLoopCalc.displayAllDevicesCount[i] = MainWindow.AllDevices.CountAllDevices[i].ToString();
          parentWindow.DisplayAllDevicesCount = MainWindow.ObjViewModelLoopCalc.displayAllDevicesCount;

          // Calculate small loops
          parentWindow.ObjModelLoopCalc.Calculate(i, i, 1, parentWindow.DisplayCsRcCalcStarter[i]);
          // Display calculation results smallA   
          parentWindow.DisplayCalcResults(i, i);
          // Calculate battery and update results
          parentWindow.ObjModelBattCalc.Calculate();
          parentWindow.DisplayCalcResults(i, i);
        }
        // Set in GUI WEA and DevPerWEA display content to calculated
        parentWindow.DisplayModuleCounter = MainWindow.ObjViewModelLoopCalc.displayModuleCounter;
        parentWindow.DisplayDevPerWEACounter = MainWindow.ObjViewModelBattery._displayDevPerWEACounter;
        parentWindow.ExplicitDevPerWEAVisibility = MainWindow.ObjViewModelBattery._visibilityDevPerWEA;
        parentWindow.ForegroundColorMod = MainWindow.ObjViewModelLoopCalc.foregroundColorMod;
        parentWindow.BackgroundColorMod = MainWindow.ObjViewModelLoopCalc.backgroundColorMod;
        // Switch off explicit reason messages
        parentWindow.ExplicitWEATooltipVisibility = MainWindow.ObjViewModelLoopCalc._explicitWEATooltipVisibility;
        // Both tooltip visibilities are taken from the WEA flag.
        parentWindow.ExplicitDPWEATooltipVisibility = MainWindow.ObjViewModelLoopCalc._explicitWEATooltipVisibility;

        // Parsed valid input to local variable at end of editing
        if(input.Length > 0)
          parentWindow.TabsTextPrev[7] = input;
        else
          parentWindow.TabsTextPrev[7] = MainWindow.ZERO_INT_FORMAT;
        return;
      }

      else {
        // Check if input is over max (Peripheries)
        if(inpIndx == 8) {
          // A value over its PERIPHERY_MINIMAXES limit is replaced by the limit, and the tooltip
          // shows once. The flag is then cleared so it does not stick for the next edit.
          if(input_value > MainWindow.AllDevices.PERIPHERY_MINIMAXES[arrIndx, 1]) {
            input = MainWindow.AllDevices.PERIPHERY_MINIMAXES[arrIndx, 1].ToString();
            input_value = MainWindow.AllDevices.PERIPHERY_MINIMAXES[arrIndx, 1];
            MainWindow.ObjViewModelBattery._explicitPerTooltipVisibility[arrIndx] = true;
          }
          else
            MainWindow.ObjViewModelBattery._explicitPerTooltipVisibility[arrIndx] = false;
          parentWindow.ExplicitPerTooltipVisibility = MainWindow.ObjViewModelBattery._explicitPerTooltipVisibility;
          // Switch off explicit maximum message
          MainWindow.ObjViewModelBattery._explicitPerTooltipVisibility[arrIndx] = false;

          // Passed all above, store input value to model array
          MainWindow.ObjViewModelBattery._displayPeripheryCounter[arrIndx] = input;
          parentWindow.DisplayPeripheryCounter = MainWindow.ObjViewModelBattery._displayPeripheryCounter;
          // Indexes 0 to 7 are currents. Higher indexes are counts stored at arrIndx - 8, and the
          // fraction is cut off by the cast.
          if(arrIndx <= 7)
            MainWindow.AllDevices.AmpersPer[arrIndx] = input_value;
          else
            MainWindow.AllDevices.CounterPer[arrIndx - 8] = (int)input_value;
          // Calculate loopA
          parentWindow.ObjModelLoopCalc.Calculate(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut);
          // Display calculation results loopA   
          parentWindow.DisplayCalcResults(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut);
          // Calculate battery and update results
          parentWindow.ObjModelBattCalc.Calculate();
          parentWindow.DisplayCalcResults(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut);
          // Reset field to default color on Power tab
          if((int)ModelLoopCalc.CalcResults[MainWindow.AllDevices.LoopChoosen] == 0) {
            MainWindow.ObjViewModelBattery.foregroundColorPer[arrIndx] = MainWindow.colorFrgActTxtb;
            MainWindow.ObjViewModelBattery.backgroundColorPer[arrIndx] = MainWindow.colorBkgActTxtb;
            parentWindow.ForegroundColorPer = MainWindow.ObjViewModelBattery.foregroundColorPer;
            parentWindow.BackgroundColorPer = MainWindow.ObjViewModelBattery.backgroundColorPer;
          }
          // Parsed valid input to local variable at end of editing
          if(input.Length > 0)
            parentWindow.TabsTextPrev[8] = input;
          else
            parentWindow.TabsTextPrev[8] = arrIndx <= 7 ? MainWindow.ZERO_DOUBLE_FORMAT : MainWindow.ZERO_INT_FORMAT;
        }
        // Real current
        else if(inpIndx == 7) {
          MainWindow.ObjViewModelBattery.displayInputsBattery[arrIndx] = input;
          // Max Current value of external power supply
          if(arrIndx == 0) {
            // Saved manually accumulated value may be greater, check for it
            double battery_max = Math.Max(MainWindow.AllDevices.InputsBattery[arrIndx], 
              ModelHardware.BATTERY_MIN_DEF_MAXES[0, 2]);     // max BATTERY_MIN_DEF_MAXES
            if(input_value > battery_max) {
              input = battery_max.ToString();
              input_value = double.Parse(input);
              // Explicit warning message
              MainWindow.ObjViewModelBattery._explicitBatTooltipVisibility[arrIndx] = true;
            }
            MainWindow.AllDevices.InputsBattery[arrIndx] = input_value;
            // Storing NUD may not be bigger than this value
            MainWindow.ObjViewModelBattery.displayInputsBattery[arrIndx] = input;
            // Recalculate accumulator if Backlight is included
            if(ChbBacklight.IsChecked.Value) {
              MainWindow.AllDevices.InputsBattery[1] = 
                          Math.Min(ModelHardware.BATTERY_MIN_DEF_MAXES[1, 1], MainWindow.AllDevices.InputsBattery[0]);
            }
            else
              MainWindow.AllDevices.InputsBattery[1] = MainWindow.AllDevices.InputsBattery[0];
            // Display adjusted
            MainWindow.ObjViewModelBattery.displayInputsBattery[(1)] = MainWindow.AllDevices.InputsBattery[1].ToString();
          }
          // Backlight current
          else if(arrIndx == 1) {
            // Raise to the minimum value
            if(input_value < ModelHardware.BATTERY_MIN_DEF_MAXES[1, 0]) {
              input = ModelHardware.BATTERY_MIN_DEF_MAXES[1, 0].ToString();
              input_value = double.Parse(input);
              // Explicit warning message
              MainWindow.ObjViewModelBattery._explicitBatTooltipVisibility[arrIndx] = true;
            }
            // Check if saved manually accumulated value is greater
            else {
              double backlight_max = Math.Max(MainWindow.AllDevices.InputsBattery[arrIndx],
                      ModelHardware.BATTERY_MIN_DEF_MAXES[1, 2]);     // max BATTERY_MIN_DEF_MAXES
              if(input_value > backlight_max) {
                input = backlight_max.ToString();
                input_value = double.Parse(input);
                // Explicit warning message
                MainWindow.ObjViewModelBattery._explicitBatTooltipVisibility[arrIndx] = true;
              }
            }
            // Real accumulator current
            MainWindow.AllDevices.InputsBattery[arrIndx] = input_value;
            // Set to adjusted value real current got backlight
            MainWindow.ObjViewModelBattery._displayRealBacklight = input;
            // Storing NUD may not be bigger than this value
            MainWindow.ObjViewModelBattery.displayInputsBattery[arrIndx] = input;
            // Recalculate power supply accordingly
            if(MainWindow.AllDevices.InputsBattery[0] < MainWindow.AllDevices.InputsBattery[1]) {
              MainWindow.AllDevices.InputsBattery[0] = MainWindow.AllDevices.InputsBattery[1];
              // Explicit warning message
              MainWindow.ObjViewModelBattery._explicitBatTooltipVisibility[0] = true;
            }
            MainWindow.ObjViewModelBattery.displayInputsBattery[0] = MainWindow.AllDevices.InputsBattery[0].ToString();
          }
          // Real current
          else {
            // Other battery indexes are capped by the larger of the stored value and
            // BATTERY_MIN_DEF_MAXES[2,2].
            double real_battery_max = Math.Max(MainWindow.AllDevices.InputsBattery[arrIndx],
              ModelHardware.BATTERY_MIN_DEF_MAXES[2, 2]);     // max BATTERY_MIN_DEF_MAXES
            if(input_value > real_battery_max) {
              input = real_battery_max.ToString();
              input_value = double.Parse(input);
              // Explicit warning message
              MainWindow.ObjViewModelBattery._explicitBatTooltipVisibility[arrIndx] = true;
            }
            // Storing NUD may not be bigger than this value
            MainWindow.AllDevices.InputsBattery[arrIndx] = input_value;
            // Display adjusted
            MainWindow.ObjViewModelBattery.displayInputsBattery[arrIndx] = input;
          }
          // Reset explicit message
          parentWindow.ExplicitBatTooltipVisibility = MainWindow.ObjViewModelBattery._explicitBatTooltipVisibility;
          // The warning flags are pushed once and then cleared, including the supply flag at 0
          // that the backlight branch may have set.
          MainWindow.ObjViewModelBattery._explicitBatTooltipVisibility[arrIndx] = false;
          MainWindow.ObjViewModelBattery._explicitBatTooltipVisibility[0] = false;

          parentWindow.DisplayInputsBattery = MainWindow.ObjViewModelBattery.displayInputsBattery;
          (sender as TextBox).CaretIndex = input_caret_index;
          // Adjusted to Real current in backlight on display
          parentWindow.DisplayRealBacklight = MainWindow.ObjViewModelBattery._displayRealBacklight;

          // Calculate loopA
          parentWindow.ObjModelLoopCalc.Calculate(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut);
          // Display calculation results loopA   
          parentWindow.DisplayCalcResults(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut);
          // Calculate battery and update results
          parentWindow.ObjModelBattCalc.Calculate();
          parentWindow.DisplayCalcResults(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut);
          // Reset color of text boxes
          if((int)ModelLoopCalc.CalcResults[MainWindow.AllDevices.LoopChoosen] == 0) {
            MainWindow.ObjViewModelBattery.foregroundColorBat[arrIndx] = MainWindow.colorFrgActTxtb;
            MainWindow.ObjViewModelBattery.backgroundColorBat[arrIndx] = MainWindow.colorBkgActTxtb;
            parentWindow.ForegroundColorBat = MainWindow.ObjViewModelBattery.foregroundColorBat;
            parentWindow.BackgroundColorBat = MainWindow.ObjViewModelBattery.backgroundColorBat;
          }
          // Parsed valid input to local variable at end of editing
          if(input.Length > 0)
            parentWindow.TabsTextPrev[7] = input;
          else
            parentWindow.TabsTextPrev[7] = MainWindow.ZERO_DOUBLE_FORMAT;
        }
        // Battery accumulator by combo box
        else if(inpIndx == 11) {
          // Set before leave to empty input to default value
          string input_acc = input;
          // Empty text becomes the box's initial value. A lone "-" becomes 0. Trailing signs are
          // also accepted by the parse.
          if(string.IsNullOrEmpty(input_acc))
            input_acc = numberBox.initialValue.ToString(numberBox.valueFormat);
          // Check if value is negative number
          numberBox.Value = input_acc == "-" ? 0 : int.Parse(input_acc, NumberStyles.AllowLeadingSign | NumberStyles.AllowTrailingSign);
        }
      }
      (sender as TextBox).CaretIndex = input_caret_index;
    }

    #endregion
    #region Battery accumulator combo box event

    // Battery accumulator capacity by numeric combo box
    private void NumberBox_ValueChanged(object sender, RoutedPropertyChangedEventArgs<int> e) {
      // Reset indicator to valid value and default color
      numberBox.ValueInBounds = numberBox.Value >= numberBox.Minimum && numberBox.Value <= numberBox.Maximum;
      // Out-of-range values are colored as errors and do not trigger a recalculation. The tooltip
      // is shown and then its flag is cleared.
      numberBox.BackgroundColorNud =  numberBox.ValueInBounds == true ? 
        MainWindow.colorBkgActTxtb : MainWindow.colorBkgError;
      // To avoid exception when always during initialization
      if(parentWindow != null) {
        // Show it later only if any modifications made
        if(numberBox.ValueInBounds == true) {
          MainWindow.ObjViewModelBattery._explicitAccumTypeTooltipVisibility = false;
          // Calculate loopA
          parentWindow.ObjModelLoopCalc.Calculate(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut);
          // Display calculation results loopA
          parentWindow.DisplayCalcResults(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut);
          // Calculate battery and update results
          parentWindow.ObjModelBattCalc.Calculate();
          parentWindow.DisplayCalcResults(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut);
        }
        else
          MainWindow.ObjViewModelBattery._explicitAccumTypeTooltipVisibility = true;
        parentWindow.ExplicitAccumTypeTooltipVisibility = MainWindow.ObjViewModelBattery._explicitAccumTypeTooltipVisibility;
        // Switch off explicit minimum message
        MainWindow.ObjViewModelBattery._explicitAccumTypeTooltipVisibility = false;
      }
    }

    #endregion
  }
}
