/*
 * Hosts the battery periphery inputs: decimal current fields, integer counters, a relay combo box
 * and a redundant-network check box. On load it binds to the owning MainWindow and blocks
 * drag-and-drop copying out of its text boxes. The focus handlers decode each box's Tag into
 * sInpIndx and arrIndx, which the key handlers use. They also swap background colours and keep
 * parentWindow.TabsTextPrev[8] as the last accepted text for reverting invalid input. The combo
 * and check box handlers write counter values and rerun the loop and battery calculations in the
 * same order as the key handlers.
 */
using LoopCalc.Models;
using System;
using System.Windows;
using System.Windows.Controls;

namespace LoopCalc.Views
{
    public partial class ViewBattPeriphery : UserControl
    {
        /// <summary>
        /// Resolved in Loaded; it stays null before the control is loaded, which
        /// CbRelays_SelectionChanged guards against.
        /// </summary>
        private MainWindow parentWindow;
        /// <summary>
        /// These hold the focused box's Tag and its two parsed parts; they are shared with the key
        /// handlers and refreshed on every GotFocus.
        /// </summary>
        private string param, sInpIndx, sArrayIndx;
        private int arrIndx;

        public ViewBattPeriphery()
        {
            InitializeComponent();
            Loaded += (s, e) =>
            {
                // The owning window is only available once the control is loaded into the visual
                // tree, not in the constructor.
                parentWindow = Window.GetWindow(this) as MainWindow;
                // Without a MainWindow host the handlers cannot work, so the error is shown and
                // the hosting window is closed.
                if (parentWindow == null)
                {
                    MessageBox.Show(Application.Current.Resources["msg_RefError"].ToString(), Application.Current.Resources["cap_FatalError"].ToString(),
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                    Window.GetWindow(this).Close();

                    return;
                }

                foreach (TextBox textBox in MainWindow.FindVisualChildren<TextBox>(this))
                    DataObject.AddCopyingHandler(textBox, (tb, asd) => { if (asd.IsDragDrop) asd.CancelCommand(); });
            };
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            param = (sender as TextBox).Tag.ToString();
            // The Tag splits into an input-group index and an array index; arrIndx selects the
            // slot in every per-field array.
            MainWindow.ParseCommandParam(param, ref sInpIndx, ref sArrayIndx);
            arrIndx = Int32.Parse(sArrayIndx);

            // Boxes already showing the active colour keep it; others get the focus highlight.
            if ((sender as TextBox).Background != MainWindow.colorBkgActTxtb)
            {
                MainWindow.ObjViewModelBattery.backgroundColorPer[arrIndx] = MainWindow.colorBkgOnFocus;
                parentWindow.BackgroundColorPer = MainWindow.ObjViewModelBattery.backgroundColorPer;
            }

            String sNumber = (sender as TextBox).Text;

            if (ModelHardware.IsValidDouble(sNumber))
            {
                // A zero value is cleared so typing starts from an empty box.
                if (Double.Parse(sNumber) == 0)
                    (sender as TextBox).Clear();

                // The text from before any clearing is stored as the revert value.
                parentWindow.TabsTextPrev[8] = sNumber;
            }
            else
            {
                (sender as TextBox).Text = parentWindow.TabsTextPrev[8];
            }

            MainWindow.ObjViewModelBattery._displayPeripheryCounter[arrIndx] = (sender as TextBox).Text;
            parentWindow.DisplayPeripheryCounter = MainWindow.ObjViewModelBattery._displayPeripheryCounter;
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if ((sender as TextBox).Background != MainWindow.colorBkgActTxtb)
            {
                MainWindow.ObjViewModelBattery.backgroundColorPer[arrIndx] = MainWindow.colorBkgPassTxtb;
                parentWindow.BackgroundColorPer = MainWindow.ObjViewModelBattery.backgroundColorPer;
            }

            // Leaving a box empty or invalid restores the last accepted text.
            if ((sender as TextBox).Text.Length == 0)
            {
                (sender as TextBox).Text = parentWindow.TabsTextPrev[8];
            }
            else
            {
                String sNumber = (sender as TextBox).Text;

                if (ModelHardware.IsValidDouble(sNumber))
                    parentWindow.TabsTextPrev[8] = sNumber;
                else
                    (sender as TextBox).Text = parentWindow.TabsTextPrev[8];
            }

            MainWindow.ObjViewModelBattery._displayPeripheryCounter[arrIndx] = (sender as TextBox).Text;
            parentWindow.DisplayPeripheryCounter = MainWindow.ObjViewModelBattery._displayPeripheryCounter;
        }

        private void CbRelays_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (parentWindow is not null)
            {
                if (CbRelays.SelectedItem as ComboBoxItem is not null)
                {
                    // The combo box's Tag is the array index. Counter slots start at 8, hence the
                    // offset into CounterPer.
                    MainWindow.ObjViewModelBattery._displayPeripheryCounter[int.Parse((sender as ComboBox).Tag.ToString())] = (CbRelays.SelectedItem as ComboBoxItem).Content.ToString();
                    parentWindow.DisplayPeripheryCounter = MainWindow.ObjViewModelBattery._displayPeripheryCounter;
                    // Non-numeric selections update only the display, leaving the model counter
                    // unchanged.
                    if (Int32.TryParse(MainWindow.ObjViewModelBattery._displayPeripheryCounter[Int32.Parse((sender as ComboBox).Tag.ToString())], out int i))
                        MainWindow.AllDevices.CounterPer[Int32.Parse((sender as ComboBox).Tag.ToString()) - 8] = i;

                    parentWindow.ObjModelLoopCalc.Calculate(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut);
                    parentWindow.DisplayCalcResults(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut);

                    parentWindow.ObjModelBattCalc.Calculate();
                    parentWindow.DisplayCalcResults(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut);
                }
            }
       }
        private void ChbRedundantNet_Click(object sender, RoutedEventArgs e)
        {
            // The click stores the currently displayed counter for this Tag in the model and then
            // recalculates.
            if(Int32.TryParse(MainWindow.ObjViewModelBattery._displayPeripheryCounter[Int32.Parse((sender as CheckBox).Tag.ToString())], out int i))
                MainWindow.AllDevices.CounterPer[Int32.Parse((sender as CheckBox).Tag.ToString()) - 8] = i;

            parentWindow.ObjModelLoopCalc.Calculate(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut);
            parentWindow.DisplayCalcResults(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut);

            parentWindow.ObjModelBattCalc.Calculate();
            parentWindow.DisplayCalcResults(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut);
        }
    }
}
