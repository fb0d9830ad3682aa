/*
 * Validates each keystroke in the battery periphery text boxes and pushes accepted values into the
 * shared device model. TextBox_PreviewKeyDown clears a box that still shows its zero placeholder,
 * so typing replaces it. TextBox_KeyUp then normalises the decimal separator, reverts malformed
 * text to parentWindow.TabsTextPrev[8], and clamps the value to the field's maximum. It stores the
 * value in AmpersPer or CounterPer and reruns the loop and battery calculations. Both handlers
 * rely on arrIndx and sInpIndx, which TextBox_GotFocus sets for the focused box.
 */
using LoopCalc.Models;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LoopCalc.Views
{
    public partial class ViewBattPeriphery : UserControl
    {
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Indices 0–7 are decimal current fields and use the double placeholder; indices from
            // 8 up are integer counters and use the integer placeholder.
            if (arrIndx <= 7 && (sender as TextBox).Text == MainWindow.ZERO_DOUBLE_FORMAT ||
                arrIndx > 7 && (sender as TextBox).Text == MainWindow.ZERO_INT_FORMAT)
            {
                // Tab and Shift are excluded, so moving focus through the boxes does not wipe the
                // placeholder.
                if (e.Key != Key.Tab && e.Key != Key.LeftShift && e.Key != Key.RightShift)
                    (sender as TextBox).Clear();
            }
        }

        private void TextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // The caret position is captured first because the Text assignments below reset it.
            int icarPos = (sender as TextBox).CaretIndex;

            String sBattPeriph = "";

            if ((sender as TextBox).Text.Length == 0)
            {
                (sender as TextBox).Text = "";
                sBattPeriph = (sender as TextBox).Text;
            }
            else
                sBattPeriph = (sender as TextBox).Text.Replace(MainWindow.OTHER_DECIMAL_SEPARATOR_STR, MainWindow.OS_DECIMAL_SEPARATOR_STR);

            int inpIndx = int.Parse(sInpIndx);

            // Decimal fields get an allowance of 1 separator and integer fields 0. If the check
            // fails, the box reverts to the last accepted text and the caret moves to the end.
            if (MainWindow.TooManySeparators(sBattPeriph, arrIndx <= 7 ? 1 : 0))
            {
                (sender as TextBox).Text = parentWindow.TabsTextPrev[8];
                sBattPeriph = (sender as TextBox).Text;
                (sender as TextBox).CaretIndex = (sender as TextBox).Text.Length;
                (sender as TextBox).ScrollToEnd();
            }

            // Text flagged as having redundant zeros is reformatted through Double.Parse, so "007"
            // becomes "7". Unparsable text falls back to the last accepted value.
            if (MainWindow.RedundantZeros(sBattPeriph))
            {
                if (ModelHardware.IsValidDouble(sBattPeriph))
                    (sender as TextBox).Text = Double.Parse(sBattPeriph).ToString();
                else
                    (sender as TextBox).Text = parentWindow.TabsTextPrev[8];
                
                sBattPeriph = (sender as TextBox).Text;
            }

            // An invalid number from a disallowed key stops processing. The display array is
            // republished unchanged so the binding shows the stored value.
            if (!ModelHardware.IsAllowedKey(e) && !ModelHardware.IsValidDouble(sBattPeriph))
            {
                parentWindow.DisplayPeripheryCounter = MainWindow.ObjViewModelBattery._displayPeripheryCounter;
                    return;
            }

            // Any edit re-arms all message boxes and marks the battery result as not computed
            // (-1).
            for (int i = 0; i < parentWindow.ShowMessageBoxes.Length; i++)
            {
                parentWindow.ShowMessageBoxes[i] = true;
                ModelHardware.CalcResultBatt = -1;
            }

            double dDispBattPeriph = 0;

            if (!MainWindow.ValidateValues(MainWindow.AllDevices.LoopChoosen, sInpIndx, sArrayIndx, sBattPeriph))
            {
                if (sBattPeriph.Length > 0)
                {
                    // A lone separator is expanded to "0" plus the separator. The caret moves one
                    // place right to stay after the inserted zero.
                    if (sBattPeriph.Length == 1 && sBattPeriph == MainWindow.OS_DECIMAL_SEPARATOR_STR)
                    {
                        (sender as TextBox).Text = "0" + MainWindow.OS_DECIMAL_SEPARATOR_STR;
                        icarPos += 1;
                    }
                    else
                        (sender as TextBox).Text = parentWindow.TabsTextPrev[8];
                }

                sBattPeriph = (sender as TextBox).Text;
            }

            // An emptied box zeroes the model value, while the text stays empty until focus
            // leaves.
            if (sBattPeriph.Length == 0)
            {
                if (arrIndx <= 7)
                    MainWindow.AllDevices.AmpersPer[arrIndx] = 0;
                else
                    MainWindow.AllDevices.CounterPer[arrIndx - 8] = 0;

                dDispBattPeriph = 0;
            }
            else if (ModelHardware.IsValidDouble(sBattPeriph))
                dDispBattPeriph = Double.Parse(sBattPeriph);

            // Model updates and recalculation happen only for input group 8.
            if (inpIndx == 8)
            {
                // Values above the field's maximum are replaced by the maximum and flag that
                // field's tooltip. For example, with a maximum of 100 and input 150, the value
                // stored and displayed is 100.
                if (dDispBattPeriph > MainWindow.AllDevices.PERIPHERY_MINIMAXES[arrIndx, (int)Define_Constants_LoopCalc.MINI_MAXI_Indexes.MAXI])
                {
                    sBattPeriph = MainWindow.AllDevices.PERIPHERY_MINIMAXES[arrIndx, (int)Define_Constants_LoopCalc.MINI_MAXI_Indexes.MAXI].ToString();
                    dDispBattPeriph = MainWindow.AllDevices.PERIPHERY_MINIMAXES[arrIndx, (int)Define_Constants_LoopCalc.MINI_MAXI_Indexes.MAXI];

                    MainWindow.ObjViewModelBattery._explicitPerTooltipVisibility[arrIndx] = true;
                }
                else
                    MainWindow.ObjViewModelBattery._explicitPerTooltipVisibility[arrIndx] = false;

                parentWindow.ExplicitPerTooltipVisibility = MainWindow.ObjViewModelBattery._explicitPerTooltipVisibility;
                // The flag is cleared after being handed to the parent window, so each keystroke
                // re-evaluates it from scratch.
                MainWindow.ObjViewModelBattery._explicitPerTooltipVisibility[arrIndx] = false;

                MainWindow.ObjViewModelBattery._displayPeripheryCounter[arrIndx] = sBattPeriph;
                parentWindow.DisplayPeripheryCounter = MainWindow.ObjViewModelBattery._displayPeripheryCounter;

                // Counter fields are cast to int, dropping any fractional part.
                if (arrIndx <= 7)
                    MainWindow.AllDevices.AmpersPer[arrIndx] = dDispBattPeriph;
                else
                    MainWindow.AllDevices.CounterPer[arrIndx - 8] = (int)dDispBattPeriph;

                // Loop results are computed and shown before the battery calculation runs, then
                // shown again with the battery results.
                parentWindow.ObjModelLoopCalc.Calculate(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut);
                parentWindow.DisplayCalcResults(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut);

                parentWindow.ObjModelBattCalc.Calculate();
                parentWindow.DisplayCalcResults(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut);

                // A zero loop result switches this field to the active text and background
                // colours.
                if ((int)ModelLoopCalc.CalcResults[MainWindow.AllDevices.LoopChoosen] == 0)
                {
                    MainWindow.ObjViewModelBattery.foregroundColorPer[arrIndx] = MainWindow.colorFrgActTxtb;
                    MainWindow.ObjViewModelBattery.backgroundColorPer[arrIndx] = MainWindow.colorBkgActTxtb;

                    parentWindow.ForegroundColorPer = MainWindow.ObjViewModelBattery.foregroundColorPer;
                    parentWindow.BackgroundColorPer = MainWindow.ObjViewModelBattery.backgroundColorPer;
                }

                // The accepted text becomes the fallback for later reverts; an empty box records
                // the zero placeholder instead.
                parentWindow.TabsTextPrev[8] = sBattPeriph.Length > 0 ? sBattPeriph : arrIndx <= 7 ?
                                                     MainWindow.ZERO_DOUBLE_FORMAT : MainWindow.ZERO_INT_FORMAT;

                (sender as TextBox).CaretIndex = icarPos;
            }
        }
    }
}
