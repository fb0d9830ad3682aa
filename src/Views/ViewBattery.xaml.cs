/*
 * Runs the Battery tab, where TextBoxes edit the battery inputs (row bac), the two WEA limits (row
 * batControl) and the accumulator capacity (row accum), and the capacity is mirrored in the
 * numberBox up-down control. Each TextBox's Tag holds a row and a column. TextBox_GotFocus parses
 * them into the shared index fields, and TextBox_LostFocus and TextBox_KeyUp branch on those
 * fields, so a box must gain focus before its key and lost-focus events make sense. Typed text is
 * normalized and validated, and invalid text is rolled back to the battery entry of
 * parentWindow.TabsTextPrev, which every text handler reads and refreshes. Accepted values go to
 * the static MainWindow.AllDevices model and into the battery view model's display arrays, which
 * are then pushed to the window's properties, and the loop and battery calculations are run again.
 */
using LoopCalc.Models;
using NumericUpDown;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LoopCalc.Views
{
    /// <summary> Logika interakcie pre ViewBattery.xaml </summary>
    public partial class ViewBattery : UserControl
    {
        /// <summary>
        /// Set by the Loaded handler. Most handlers dereference it without a null check; only
        /// NumberBox_ValueChanged tests it for null.
        /// </summary>
        MainWindow parentWindow;    // okno, kde sa tento UserControl vykresľuje
        readonly private KeyConverter kc = new KeyConverter();  // keyConverter pre získavanie informácií o stlačených tlačidlách
        /// <summary>
        /// Raw Tag text of the focused TextBox, which MainWindow.ParseCommandParam splits into
        /// sInpIndx and sArrayIndx.
        /// </summary>
        string param;               // premenná na uchovanie pomocného reťazca Tag TextBoxu, v ktorom sa zadáva použitá hodnota
        /// <summary>
        /// The string forms are kept because MainWindow.ValidateValues in TextBox_KeyUp takes the
        /// row and column as strings.
        /// </summary>
        string sInpIndx;            // premenná na uchovanie indexu riadka, na ktorom sa zadáva použitá hodnota (ako reťazec)
        string sArrayIndx;          // premenná na uchovanie indexu stĺpca, na ktorom sa zadáva použitá hodnota (ako reťazec)
        /// <summary>
        /// Row selector compared with InputsNum values. It is written only in TextBox_GotFocus, so
        /// TextBox_LostFocus and TextBox_KeyUp act on the box that last gained focus.
        /// </summary>
        int inpIndx;                // premenná na uchovanie indexu riadka, na ktorom sa zadáva použitá hodnota (ako číslo)
        /// <summary>
        /// Column within the row: an InputsBattery index for bac and a MaxWeaPerDevEnum index for
        /// batControl.
        /// </summary>
        int arrIndx;                // premenná na uchovanie indexu stĺpca, na ktorom sa zadáva použitá hodnota (ako číslo)




        /// <summary> Konštruktor UserControlu otvoreného v karte Battery </summary>
        public ViewBattery() 
        {
            // Must run first, because numberBox and the template parts set below come from the
            // XAML loaded here.
            InitializeComponent();

            #region Nastavenia miesta IntegerUpDown controlu
            numberBox.PART_NumericTextBox.Width = 60;
            numberBox.PART_NumericTextBox.FontSize = 16;
            numberBox.PART_Label.FontSize = 15;
            // Rozdiel marginov a paddingov oproti UpDownControl tak, aby bol súmerný a aby textbox bol na mieste, kde je zamýšľané (aby sedel pod nadpisom groupboxu a držal zbytok pri ľavom okraji groupboxu)
            numberBox.PART_NumericTextBox.Margin = new Thickness(-5, 0, 0, 0);
            numberBox.PART_NumericTextBox.Padding = new Thickness(0, -3, 21, 0);
            #endregion

            // následný obsah konštruktora zapojí až po načítaní controlu,
            // pretože až potom je dostupný vlastník tohto controlu (okno),
            // ktorý je vzorom pre modely reprezentované v tomto controli
            this.Loaded += (s, e) =>
            {
                //vráti sa pomocou referencie do rodičovského okna
                parentWindow = Window.GetWindow(this) as MainWindow;

                // The result is null when the control has no window or when the host window is not
                // a MainWindow; in either case the tab cannot reach its models, so a fatal message
                // is shown.
                if (parentWindow == null)
                {
                    // The message and caption texts are looked up in the application resources by
                    // key.
                    MessageBox.Show(Application.Current.Resources["msg_RefError"].ToString(),
                                              Application.Current.Resources["cap_FatalError"].ToString(),
                                              MessageBoxButton.OK, MessageBoxImage.Error);
                    // Closes the hosting window and returns, so the capacity value and the
                    // drag-copy handlers are not set up.
                    Window.GetWindow(this).Close();
                    return;
                }

                // The window exposes the capacity as a string, and Double.Parse reads it in the
                // current culture's number format.
                numberBox.NudValue = Double.Parse(parentWindow.DisplayAccumCapacity);

                #region Funkcia bránia skopírovaniu textu pretiahnutím a následným pustením
                //zabráňi skopírovaniu textu pretiahnutím a následným pustením v TexBoxe
                foreach (var tb in MainWindow.FindVisualChildren<TextBox>(this))
                {
                    // Only TextBoxes present in the visual tree at load time get this handler.
                    DataObject.AddCopyingHandler(tb, (tb, @as) =>
                    {
                        // Only copies started by dragging are cancelled; a clipboard copy has
                        // IsDragDrop false and still goes through.
                        if (@as.IsDragDrop)
                        {
                            // A cancelled drag carries no text, so text cannot be dropped from one
                            // box into another without passing through the key-up validation.
                            @as.CancelCommand();
                        }
                    });
                }
                #endregion
            };
        }






        #region Zmena pozadia textboxu - no focus v GotFocus, lost focus v LostFocus    
        /// <summary>
        /// Runs before any typing in a box. It records which row and column the box edits for the
        /// other handlers, highlights the box, prepares its text for editing and sets the rollback
        /// text.
        /// </summary>
        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {   // metóda zabezpečuje nastavenie farby pozadia textBoxu, ak došlo k získaniu focusu na TextBoxe
            // Every TextBox wired to this handler needs a Tag; a null Tag throws here.
            param = (sender as TextBox).Tag.ToString();

            #region Check, ktorý riadok a ktorý stĺpec makroblokov bol použitý
            // Int32.Parse throws unless both Tag parts are plain integers.
            MainWindow.ParseCommandParam(param, ref sInpIndx, ref sArrayIndx);
            inpIndx = Int32.Parse(sInpIndx);
            arrIndx = Int32.Parse(sArrayIndx); 
            #endregion

            #region Nastavenie pozadia podľa miesta použitia textboxu - zelené sa ak je to veľkosť batérie
            // Only bac boxes change background here. A box already showing the active colour,
            // which TextBox_KeyUp sets after a passing calculation, keeps it instead of taking the
            // focus colour.
            if ((sender as TextBox).Background != MainWindow.colorBkgActTxtb && inpIndx == (int)InputsNum.bac)
            {
                // Only this column's entry changes; the whole array is then reassigned to the
                // window.
                MainWindow.ObjViewModelBattery.backgroundColorBat[arrIndx] = MainWindow.colorBkgOnFocus;
                parentWindow.BackgroundColorBat = MainWindow.ObjViewModelBattery.backgroundColorBat;
            } 
            #endregion


            // Read before any clearing, so the rollback text keeps the box's original value even
            // if the box is then emptied.
            string sValue = (sender as TextBox).Text;
            if (inpIndx == (int)InputsNum.accum)
            {   // The capacity box holds a whole number: it is neither cleared nor rolled back here,
                // and its own text becomes the rollback text, as in ViewBattFull.
                parentWindow.TabsTextPrev[(int)HardwareTab._battery] = sValue;
            }
            else if (ModelHardware.IsValidDouble(sValue))
            {   // sval je validný na prevod
                // A box holding zero is emptied so the first keystroke starts a new number, while
                // the rollback text on the next line still gets the zero text captured above.
                if (Double.Parse(sValue) == 0)
                {//pri nule sa TextBox vyprázdni, aby sa mohlo rovno písať
                    (sender as TextBox).Clear();
                }
                parentWindow.TabsTextPrev[(int)HardwareTab._battery] = sValue;
            }
            else
            {  //sval je nevalidný na prevod
                (sender as TextBox).Text = parentWindow.TabsTextPrev[(int)HardwareTab._battery];
            }

            #region Aktualizácia zobrazenej hodnoty v Input, MaxWEA a MaxDevPerWEA
            // The display array receives the text as it now stands, for example empty after a zero
            // was cleared, so the displayed value matches the box.
            if (inpIndx == (int)InputsNum.bac)
            {
                MainWindow.ObjViewModelBattery.displayInputsBattery[arrIndx] = (sender as TextBox).Text;
                parentWindow.DisplayInputsBattery = MainWindow.ObjViewModelBattery.displayInputsBattery;
            }
            else if (inpIndx == (int)InputsNum.batControl)
            {
                // The limit boxes only pass their text to the display strings here.
                if (arrIndx == (int)MaxWeaPerDevEnum.wea)
                {
                    // On focus the limit fields only pass their text to the displayed strings (a
                    // zero cleared above stays empty); the model is written once a value is typed.
                    MainWindow.ObjViewModelBattery._displayMaxWEA = (sender as TextBox).Text;
                    parentWindow.DisplayMaxWEA = MainWindow.ObjViewModelBattery._displayMaxWEA;
                }
                else if (arrIndx == (int)MaxWeaPerDevEnum.perwea)
                {
                    MainWindow.ObjViewModelBattery._displayMaxDevPerWEA = (sender as TextBox).Text;
                    parentWindow.DisplayMaxDevPerWEA = MainWindow.ObjViewModelBattery._displayMaxDevPerWEA;
                }

                // The warning appears only when the focused limit equals the value already in the
                // model and CountAllWEA is above zero, since accepting a new limit in
                // TextBox_KeyUp zeroes every WEA and per-WEA counter. For example, with MaxWEA 4,
                // a box showing 4 and two WEA counted, the warning is shown.
                if (ModelHardware.IsValidInt((sender as TextBox).Text) && ((arrIndx == (int)MaxWeaPerDevEnum.wea && MainWindow.AllDevices.MaxWEA == Int32.Parse((sender as TextBox).Text)) || (arrIndx == (int)MaxWeaPerDevEnum.perwea && MainWindow.AllDevices.MaxDevPerWEA == Int32.Parse((sender as TextBox).Text))) // MaxWEA uz nadobudla vyslednu hodnotu    
                    && MainWindow.AllDevices.CountAllWEA > 0) // nejake WEA existuju       
                {
                    MessageBox.Show(Application.Current.Resources["msg_WEAchanging"].ToString(),
                                              Application.Current.Resources["cap_Warning"].ToString(),
                                              MessageBoxButton.OK, MessageBoxImage.Warning);
                }

            }
            #endregion




            #region Prevzatie hodnoty Accum (v Capacity v dróhom stĺpci NUD)
            else if (inpIndx == (int)InputsNum.accum)
            {
                // Copies the box's whole-number text into the up-down control and gives it the
                // focus colour.
                numberBox.NudValue = Int32.Parse((sender as TextBox).Text);
                numberBox.BackgroundColorNud = MainWindow.colorBkgOnFocus;
            }
            #endregion
        }


        /// <summary>
        /// Puts the rollback text back into an empty or invalid box. For the limit and capacity
        /// rows it also writes the final value back, using the indices stored by the preceding
        /// TextBox_GotFocus.
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e) {
            #region Vstup
            if (inpIndx == (int)InputsNum.bac)
            {
                // Same colour rule as on focus: a box in the active colour keeps it, and any other
                // box goes from the focus colour to the passive colour.
                if ((sender as TextBox).Background != MainWindow.colorBkgActTxtb)
                {
                    MainWindow.ObjViewModelBattery.backgroundColorBat[arrIndx] = MainWindow.colorBkgPassTxtb;
                    parentWindow.BackgroundColorBat = MainWindow.ObjViewModelBattery.backgroundColorBat;
                }

                // An emptied box, such as a zero cleared on focus and never replaced, gets the
                // rollback text back instead of staying empty.
                if ((sender as TextBox).Text.Length == 0)
                {
                    (sender as TextBox).Text = parentWindow.TabsTextPrev[(int)HardwareTab._battery];
                }
                else
                {
                    string sValue = (sender as TextBox).Text;
                    if (ModelHardware.IsValidDouble(sValue))
                    {
                        parentWindow.TabsTextPrev[(int)HardwareTab._battery] = sValue;
                    }
                    else
                    { 
                        (sender as TextBox).Text = parentWindow.TabsTextPrev[(int)HardwareTab._battery];
                    }
                }

                #region Aktualizácia zobrazenej hodnoty
                // Pushed after any rollback, so the display array holds the box's final text.
                MainWindow.ObjViewModelBattery.displayInputsBattery[arrIndx] = (sender as TextBox).Text;
                parentWindow.DisplayInputsBattery = MainWindow.ObjViewModelBattery.displayInputsBattery;
                #endregion
            }
            #endregion

            #region Control
            else if (inpIndx == (int)InputsNum.batControl)
            {
                // Text that is not a valid integer leaves the model and the display as they are.
                // Valid text is stored again, and the display string is rebuilt from the stored
                // integer, so for example "07" is displayed as "7".
                if (ModelHardware.IsValidInt((sender as TextBox).Text))
                {
                    if (arrIndx == (int)MaxWeaPerDevEnum.wea)
                    {
                        MainWindow.AllDevices.MaxWEA = Convert.ToInt32((sender as TextBox).Text);
                        MainWindow.ObjViewModelBattery._displayMaxWEA = MainWindow.AllDevices.MaxWEA.ToString();
                        parentWindow.DisplayMaxWEA = MainWindow.ObjViewModelBattery._displayMaxWEA;
                    }
                    else if (arrIndx == (int)MaxWeaPerDevEnum.perwea)
                    {
                        MainWindow.AllDevices.MaxDevPerWEA = Convert.ToInt32((sender as TextBox).Text);
                        MainWindow.ObjViewModelBattery._displayMaxDevPerWEA = MainWindow.AllDevices.MaxDevPerWEA.ToString();
                        parentWindow.DisplayMaxDevPerWEA = MainWindow.ObjViewModelBattery._displayMaxDevPerWEA;
                    }
                }
            }
            #endregion

            #region Accum
            else if (inpIndx == (int)InputsNum.accum)
            {
                // The capacity's up-down control follows the same passive-colour rule as the bac
                // boxes.
                if ((sender as TextBox).Background != MainWindow.colorBkgActTxtb)
                {
                    numberBox.BackgroundColorNud = MainWindow.colorBkgPassTxtb;
                }

                // Same rollback as for the bac row: an empty box gets the rollback text, valid
                // text becomes the new rollback text, and invalid text is replaced by it.
                if ((sender as TextBox).Text.Length == 0)
                {
                    (sender as TextBox).Text = parentWindow.TabsTextPrev[(int)HardwareTab._battery];
                }
                else
                {
                    string sValue = (sender as TextBox).Text;
                    if (ModelHardware.IsValidDouble(sValue))
                    {   // sval je validný na prevod
                        parentWindow.TabsTextPrev[(int)HardwareTab._battery] = sValue;
                    }
                    else
                    {   // sval je nevalidný na prevod
                        (sender as TextBox).Text = parentWindow.TabsTextPrev[(int)HardwareTab._battery];
                    }
                }

                // The up-down control takes an int, so the final text is parsed as a whole number
                // and copied back into it.
                numberBox.NudValue = Int32.Parse((sender as TextBox).Text);
            }
            #endregion
        }
        #endregion




        #region Pomocné metódy
        /// <summary>
        /// Sets the backlight entry from the battery input according to the checkbox, refreshes the
        /// backlight display and runs the calculations again for the chosen loop.
        /// </summary>
        private void ChbBacklight_Click(object sender, RoutedEventArgs e) {  
            if (ChbBacklight.IsChecked.Value)
            {  
                // When checked, the entry named by the CheckBox Tag becomes the smaller of the
                // battery input and BATTERY_MIN_DEF_MAXES[1, 1]; when unchecked, it equals the
                // battery input. In both cases it ends up no larger than the battery input.
                // TextBox_KeyUp applies the same rule whenever the battery input changes.
                MainWindow.AllDevices.InputsBattery[Int32.Parse((sender as CheckBox).Tag.ToString())] = Math.Min(ModelHardware.BATTERY_MIN_DEF_MAXES[1, 1], MainWindow.AllDevices.InputsBattery[(int)InputsBattery.batIn]);
            }
            else
            {
                MainWindow.AllDevices.InputsBattery[Int32.Parse((sender as CheckBox).Tag.ToString())] = MainWindow.AllDevices.InputsBattery[(int)InputsBattery.batIn];
            }
            // The display string is rebuilt from the model value using double.ToString().
            MainWindow.ObjViewModelBattery.displayInputsBattery[(int)InputsBattery.batRealBackL] = MainWindow.AllDevices.InputsBattery[(int)InputsBattery.batRealBackL].ToString();
            parentWindow.DisplayInputsBattery = MainWindow.ObjViewModelBattery.displayInputsBattery;


            // Order matters: the loop calculation runs and its results are displayed, then the
            // battery calculation runs and the results are displayed again so they include its
            // output.
            parentWindow.ObjModelLoopCalc.Calculate(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut, -1, "-1");
            parentWindow.DisplayCalcResults(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut);
            parentWindow.ObjModelBattCalc.Calculate();
            parentWindow.DisplayCalcResults(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut);
        }
        #endregion




        #region V pivote: validácie textboxov pri zadávaní parametrov aj nastavenia tooltipov pri zle zadanej hodnote a tooltipov v labeloch
        /// <summary>
        /// PreviewKeyDown fires before the key's character reaches the box, so clearing a zero here
        /// lets the typed character replace it; pressing 5 on a box showing the zero text leaves
        /// "5". Tab and Shift are excluded so that moving focus with Tab or Shift+Tab keeps the
        /// zero.
        /// </summary>
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            Key key = e.Key;   // Získa klávesu, ktorá bola stlačená

            //ak je v textboxe nula a nestlačil sa Tab ani Shift, nula sa vymaže, aby sa mohlo rovno začať písať
            if ((sender as TextBox).Text == MainWindow.ZERO_DOUBLE_FORMAT && key != Key.Tab && key != Key.LeftShift && key != Key.RightShift)
            {
                (sender as TextBox).Clear();
            }
        }


        /// <summary> Event sa spustí vždy, keď sa pustí nejaké tlačidlo počas toho, keď je TextBox v karte Battery aktívny. Skontroluje zadané znaky a hodnotu, neplatný vstup vráti na predchádzajúci a platnú hodnotu zapíše do modelu.</summary>
        /// <param name="sender"><see cref="object"/></param>
        /// <param name="e"><see cref="KeyEventArgs"/></param>
        private void TextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Kept so the caret can be put back after the steps below replace Text, which moves
            // the caret to the start.
            int caretIndex = (sender as TextBox).CaretIndex;
            string sValue = "";


            #region Kvôli mazaniu hodnoty v 4.Maxes i v 3.Counters, aby bolo možné začať písať, kde sa predtým nachádzalo, upravuje sa textbox a uchováva sa hodnota
            //kvôli upravenej validačnej metóde
            if ((sender as TextBox).Text.Length == 0)
            {
                (sender as TextBox).Text = "";
                sValue = (sender as TextBox).Text;
            }
            #region V3.Counterch, 4.Maxoch, Loop guideline, Loop module limit, Battery control sa nahradia oddelovače desatinných čísel z kultúry v Readme podľa zvolených nastavení
            else
            {   // nahrieda sa desatinný oddeľovač z hocijakého na národný
                // Only the local copy is changed; the box keeps the typed separator until a later
                // step rewrites Text. For example, with a comma as the OS separator and a dot as
                // the other one, "1.5" is validated as "1,5".
                sValue = (sender as TextBox).Text.Replace(MainWindow.OTHER_DECIMAL_SEPARATOR_STR, MainWindow.OS_DECIMAL_SEPARATOR_STR);
            }
            #endregion
            #endregion


            #region Ak je viac oddeľovačov
            // Text with more than one separator, such as "1,2,3", cannot be a number, so the box
            // falls back to the rollback text with the caret at its end.
            if (MainWindow.TooManySeparators(sValue, 1))
            {   // keď je viac oddeľovačov ako jeden, vráti sa predchádzajúca hodnota
                (sender as TextBox).Text = parentWindow.TabsTextPrev[(int)HardwareTab._battery];
                sValue = (sender as TextBox).Text;
                (sender as TextBox).CaretIndex = (sender as TextBox).Text.Length;
                (sender as TextBox).ScrollToEnd();
            }
            #endregion


            #region Ak sa zadalo viac núl
            // When RedundantZeros reports the text, a value that both parses and validates is
            // rewritten with double.ToString(), so "007" becomes "7"; otherwise the rollback text
            // returns.
            if (MainWindow.RedundantZeros(sValue))
            {
                if (double.TryParse(sValue, out double num) && ModelHardware.IsValidDouble(sValue))
                {
                    (sender as TextBox).Text = num.ToString();
                }
                else
                {
                    (sender as TextBox).Text = parentWindow.TabsTextPrev[(int)HardwareTab._battery];
                }

                sValue = (sender as TextBox).Text;
            }
            #endregion


            #region Aktualizuje zobrazovanú hodnotu keď prebehne zakázaný kláves
            // A key outside IsAllowedKey, combined with text that is not a valid double, ends the
            // handler: the model is not touched and the stored display strings are pushed back to
            // the window.
            if (!(ModelHardware.IsAllowedKey(e) || ModelHardware.IsValidDouble(sValue)))
            {
                parentWindow.DisplayInputsBattery = MainWindow.ObjViewModelBattery.displayInputsBattery;
                parentWindow.DisplayRealBacklight = MainWindow.ObjViewModelBattery._displayRealBacklight;
                return;
            }
            #endregion




            #region Nastavenie hodnoty na aktuálne zadanú
            // Every message-box flag is set to true again and CalcResultBatt is reset to -1 before
            // the new value is handled.
            for (int i = 0; i < parentWindow.ShowMessageBoxes.Length; i++)
            {
                parentWindow.ShowMessageBoxes[i] = true;
                ModelHardware.CalcResultBatt = -1;
            }

            // Stays 0 for an empty box or for text that fails IsValidDouble, so the later branches
            // treat both as zero.
            double dValue = 0;

            //zvaliduje sa zadaný vstup
            if (!MainWindow.ValidateValues(MainWindow.AllDevices.LoopChoosen, sInpIndx, sArrayIndx, sValue))
            {
                // When ValidateValues rejects the text for this loop, row and column: a lone
                // decimal separator becomes "0" plus the separator with the caret moved past the
                // added zero (typing "," gives "0,"); any other non-empty text returns to the
                // rollback text; empty text stays empty.
                if (sValue.Length > 0)
                {
                    if (sValue.Length == 1 && sValue == MainWindow.OS_DECIMAL_SEPARATOR_STR)
                    {
                        (sender as TextBox).Text = "0" + MainWindow.OS_DECIMAL_SEPARATOR_STR;
                        caretIndex++;
                    }
                    else
                    {
                        (sender as TextBox).Text = parentWindow.TabsTextPrev[(int)HardwareTab._battery];
                    }
                }
                else
                {
                    (sender as TextBox).Text = "";
                }
                // Read again so that all later steps use what the box now shows.
                sValue = (sender as TextBox).Text;
            }


            //kvôli mazaniu a písaniu do prázdneho textboxu - nenastane, že by hodnota bola validná a zároveň prázdna
            if (sValue.Length == 0)
            {
                // An empty battery input is stored as 0 in the model at once while the box stays
                // empty for further typing; the limit and capacity rows are not zeroed here.
                if (inpIndx == (int)InputsNum.bac)
                    MainWindow.AllDevices.InputsBattery[arrIndx] = 0;
                dValue = 0;
            }
            else if (ModelHardware.IsValidDouble(sValue))
            {
                dValue = Double.Parse(sValue);
            }
            #endregion




            #region ak sa zadáva do MaxWea a MaxDevPerWea
            // The limit rows act only on a positive value. A zero or empty limit skips this block
            // and the bac and accum branches, reaching only the caret reset, with the model
            // unchanged.
            if (inpIndx == (int)InputsNum.batControl && dValue > 0)
            {   //vďaka validácii textboxov vieme, že hodnota je validná
                // Both limits are copied so the product can be tested with the new value before
                // anything is written.
                int tempMaxWEA = MainWindow.AllDevices.MaxWEA;
                int tempMaxDevPerWEA = MainWindow.AllDevices.MaxDevPerWEA;
                if (arrIndx == (int)MaxWeaPerDevEnum.wea)
                {
                    tempMaxWEA = Convert.ToInt32(dValue);  //zapisuje sa do iného invariantu
                }
                else if (arrIndx == (int)MaxWeaPerDevEnum.perwea)
                {
                    tempMaxDevPerWEA = Convert.ToInt32(dValue);
                }
                // The product of the two limits may not exceed DevNumb. For example, MaxWEA 10
                // with a typed per-WEA value of 30 gives 300, which is refused whenever DevNumb is
                // below 300. On refusal the rollback text returns and the model is left unchanged.
                if (tempMaxWEA * tempMaxDevPerWEA > ModelHardware.DevNumb)  //skontroluje sa pred zápisom, či by hodnota súčinu nebola prehnane veľká
                {
                    MessageBox.Show(Application.Current.Resources["msg_WEAexceedsMaxLoopDev"].ToString(),
                                              Application.Current.Resources["cap_Error"].ToString(),
                                              MessageBoxButton.OK, MessageBoxImage.Error);
                    (sender as TextBox).Text = parentWindow.TabsTextPrev[(int)HardwareTab._battery];
                    return;
                }


                if (arrIndx == (int)MaxWeaPerDevEnum.wea)
                {   //prepíše sa skutočná hodnota v danom stĺpci a aktualizuje sa zobrazovaná
                    MainWindow.AllDevices.MaxWEA = Convert.ToInt32(dValue);
                    MainWindow.ObjViewModelBattery._displayMaxWEA = MainWindow.AllDevices.MaxWEA.ToString();
                    parentWindow.DisplayMaxWEA = MainWindow.ObjViewModelBattery._displayMaxWEA;
                }
                else if (arrIndx == (int)MaxWeaPerDevEnum.perwea)
                {   //prepíše sa skutočná hodnota v danom stĺpci a aktualizuje sa zobrazovaná
                    MainWindow.AllDevices.MaxDevPerWEA = Convert.ToInt32(dValue);
                    MainWindow.ObjViewModelBattery._displayMaxDevPerWEA = MainWindow.AllDevices.MaxDevPerWEA.ToString();
                    parentWindow.DisplayMaxDevPerWEA = MainWindow.ObjViewModelBattery._displayMaxDevPerWEA;
                }


                #region Znuluje všetky počty WEA a DevPerWEA
                // Once a limit is written, all WEA and per-WEA counts are zeroed for all 8 loops
                // and both columns (l = 0 and 1), together with the module counters at columns
                // mpsu and mpsu + 1.
                MainWindow.AllDevices.CountAllWEA = 0;
                for (int j = 0; j < 8; j++)//upravuje sa pre všetky loopy
                {
                    MainWindow.AllDevices.CountDevPerWEA[j] = 0;
                    for (int l = 0; l < 2; l++)//upravuje sa pre tieto stĺpce
                    {
                        MainWindow.AllDevices.CounterWEA[j, l] = 0;//zaktualizovaná premenná v modeli
                        MainWindow.AllDevices.CounterDevPerWEA[j, l] = 0;//zaktualizovaná premenná v modeli
                        MainWindow.ObjViewModelBattery._displayDevPerWEACounter[j][l] = MainWindow.AllDevices.CounterDevPerWEA[j, l].ToString();                        //zaktualizovaná premenná vzobrazenie kvôli MVVM bindingu
                        MainWindow.ObjViewModelBattery._visibilityDevPerWEA[j][l] = false;//zaktualizovaná premenná vzobrazenie kvôli MVVM bindingu

                        // Column l of the WEA counters corresponds to module column mpsu + l,
                        // which gets the passive colours.
                        MainWindow.ObjViewModelLoopCalc.foregroundColorMod[j][(int)InputsNum.mpsu + l] = MainWindow.colorFrgPassTxtb; //zaktualizovaná premenná vzobrazenie kvôli MVVM bindingu      
                        MainWindow.ObjViewModelLoopCalc.backgroundColorMod[j][(int)InputsNum.mpsu + l] = MainWindow.colorBkgPassTxtb; //zaktualizovaná premenná vzobrazenie kvôli MVVM bindingu

                        // Subtracting the counter from itself sets it to 0.
                        MainWindow.AllDevices.CounterModules[j, (int)InputsNum.mpsu + l] -= MainWindow.AllDevices.CounterModules[j, (int)InputsNum.mpsu + l];    //zaktualizovaná premenná v modeli
                        // Recomputed inside the column loop, so after both columns CountModules[j]
                        // includes both zeroed counters.
                        MainWindow.AllDevices.CountModules[j] = MainWindow.SumarizeDevices(MainWindow.AllDevices.CounterModules, j);    //zaktualizovaná premenná v modeli
                        MainWindow.ObjViewModelLoopCalc.displayModuleCounter[j][(int)InputsNum.mpsu + l] = MainWindow.AllDevices.CounterModules[j, (int)InputsNum.mpsu + l].ToString();  //zaktualizovaná premenná vzobrazenie kvôli MVVM bindingu
                    } 

                    // The loop total is rebuilt from the four category counts. A total at or above
                    // DevNumb colours the loop's label with the error colour; any other total uses
                    // the active button colour.
                    MainWindow.AllDevices.CountAllDevices[j] = MainWindow.AllDevices.CountDetectors[j] + MainWindow.AllDevices.CountModules[j] + MainWindow.AllDevices.CountAccessories[j] + MainWindow.AllDevices.CountSounders[j];   //zaktualizovaná premenná v modeli
                    if (MainWindow.AllDevices.CountAllDevices[j] >= ModelHardware.DevNumb)
                    {
                        parentWindow.colorFrgAllDevicesLbl[j] = MainWindow.colorFrgError;
                    }
                    else
                    {
                        parentWindow.colorFrgAllDevicesLbl[j] = parentWindow.colorFrgActBtn;
                    }
                    parentWindow.ForegroundAllDevicesLbl = parentWindow.colorFrgAllDevicesLbl;
                    MainWindow.ObjViewModelLoopCalc.displayAllDevicesCount[j] = MainWindow.AllDevices.CountAllDevices[j].ToString();   //zaktualizovaná premenná vzobrazenie kvôli MVVM bindingu
                    parentWindow.DisplayAllDevicesCount = MainWindow.ObjViewModelLoopCalc.displayAllDevicesCount;


                    // Each loop j is recalculated with itself as both loop arguments, followed by
                    // the battery calculation, with the results displayed after each step.
                    parentWindow.ObjModelLoopCalc.Calculate(j, j, 1, parentWindow.DisplayCsRcCalcStarter[j]); //upraví pomer 
                    parentWindow.DisplayCalcResults(j, j);  //vstup do Result, combo box s výberom Result a príslušný Control (BattResult) a voltage drop
                    parentWindow.ObjModelBattCalc.Calculate(); //vstup do výpočtu kapacity batérie
                    parentWindow.DisplayCalcResults(j, j);
                }
                #endregion

                #region Aktualizácia zobrazovania všetkých zmenených hodnôt na formulári
                // After the loop, every display array changed above is pushed to the window once.
                parentWindow.DisplayModuleCounter = MainWindow.ObjViewModelLoopCalc.displayModuleCounter;   //zaktualizovaná premenná vzobrazenie kvôli MVVM bindingu
                parentWindow.DisplayDevPerWEACounter = MainWindow.ObjViewModelBattery._displayDevPerWEACounter;   //zaktualizovaná premenná vzobrazenie kvôli MVVM bindingu
                parentWindow.ExplicitDevPerWEAVisibility = MainWindow.ObjViewModelBattery._visibilityDevPerWEA;   //zaktualizovaná premenná vzobrazenie kvôli MVVM bindingu
                parentWindow.ForegroundColorMod = MainWindow.ObjViewModelLoopCalc.foregroundColorMod;   //zaktualizovaná premenná vzobrazenie kvôli MVVM bindingu
                parentWindow.BackgroundColorMod = MainWindow.ObjViewModelLoopCalc.backgroundColorMod;   //zaktualizovaná premenná vzobrazenie kvôli MVVM bindingu
                parentWindow.ExplicitWEATooltipVisibility = MainWindow.ObjViewModelLoopCalc._explicitWEATooltipVisibility;   //zaktualizovaná premenná vzobrazenie kvôli MVVM bindingu
                parentWindow.ExplicitDPWEATooltipVisibility = MainWindow.ObjViewModelLoopCalc._explicitWEATooltipVisibility;   //zaktualizovaná premenná vzobrazenie kvôli MVVM bindingu
                #endregion

                // The accepted text becomes the new rollback text.
                if (sValue.Length > 0)
                {
                    parentWindow.TabsTextPrev[(int)HardwareTab._battery] = sValue;
                }
                else
                {
                    parentWindow.TabsTextPrev[(int)HardwareTab._battery] = MainWindow.ZERO_INT_FORMAT;
                }

                // Returning here skips the bac and accum branches and the final caret restore.
                return;
            }
            #endregion


            #region Vstup
            #region Ak sa zadávajú hodnoty v Input-e
            // For battery inputs, each keystroke's value is clamped to its range, stored in the
            // model and followed by the calculation chain.
            if (inpIndx == (int)InputsNum.bac)
            {
                // The display first takes the raw text; the branches below overwrite it when the
                // value is clamped.
                MainWindow.ObjViewModelBattery.displayInputsBattery[arrIndx] = sValue;

                #region Battery In hodnota zadaná
                if (arrIndx == (int)InputsBattery.batIn)
                {
                    // The cap is the larger of the stored battery input and
                    // BATTERY_MIN_DEF_MAXES[0, 2]. A larger typed value is replaced by the cap's
                    // text, and that column's tooltip flag is raised.
                    double valueInRange = Math.Max(MainWindow.AllDevices.InputsBattery[arrIndx], ModelHardware.BATTERY_MIN_DEF_MAXES[0, 2]);
                    if (dValue > valueInRange)
                    {
                        sValue = valueInRange.ToString();
                        dValue = Double.Parse(sValue);
                        MainWindow.ObjViewModelBattery._explicitBatTooltipVisibility[arrIndx] = true;
                    }
                    MainWindow.AllDevices.InputsBattery[arrIndx] = dValue;
                    MainWindow.ObjViewModelBattery.displayInputsBattery[arrIndx] = sValue;

                    //ak je nastavený checkbox, v každom prípade sa zachovajú validné hodnoty medzi batériou a backlight
                    if (ChbBacklight.IsChecked.Value)
                    {

                        // Keeps the backlight in step with the new battery input, using the same
                        // checkbox rule as ChbBacklight_Click.
                        MainWindow.AllDevices.InputsBattery[(int)InputsBattery.batRealBackL] = Math.Min(ModelHardware.BATTERY_MIN_DEF_MAXES[1, 1], MainWindow.AllDevices.InputsBattery[(int)InputsBattery.batIn]);
                    }
                    else
                    {
                        MainWindow.AllDevices.InputsBattery[(int)InputsBattery.batRealBackL] = MainWindow.AllDevices.InputsBattery[(int)InputsBattery.batIn];
                    }
                    MainWindow.ObjViewModelBattery.displayInputsBattery[(int)InputsBattery.batRealBackL] = MainWindow.AllDevices.InputsBattery[(int)InputsBattery.batRealBackL].ToString();
                }
                #endregion
                #region Backlight hodnota zadaná
                else if (arrIndx == (int)InputsBattery.batRealBackL)
                {
                    // A value below BATTERY_MIN_DEF_MAXES[1, 0] is raised to that minimum.
                    // Otherwise the cap is the larger of the stored backlight and its table
                    // maximum. Either correction raises the tooltip flag.
                    if (dValue < ModelHardware.BATTERY_MIN_DEF_MAXES[1, 0])
                    {
                        sValue = ModelHardware.BATTERY_MIN_DEF_MAXES[1, 0].ToString();
                        dValue = Double.Parse(sValue);
                        MainWindow.ObjViewModelBattery._explicitBatTooltipVisibility[arrIndx] = true;

                    }
                    else
                    {
                        double valueInRange = Math.Max(MainWindow.AllDevices.InputsBattery[arrIndx], ModelHardware.BATTERY_MIN_DEF_MAXES[(int)InputsBattery.batRealBackL, (int)rangeDefMinMax.max]);
                        if (dValue > valueInRange)
                        {
                            sValue = valueInRange.ToString();
                            dValue = Double.Parse(sValue);
                            MainWindow.ObjViewModelBattery._explicitBatTooltipVisibility[arrIndx] = true;
                        }
                    }
                    MainWindow.AllDevices.InputsBattery[arrIndx] = dValue;
                    // _displayRealBacklight gets the same text for the separate
                    // DisplayRealBacklight property.
                    MainWindow.ObjViewModelBattery._displayRealBacklight = sValue;
                    MainWindow.ObjViewModelBattery.displayInputsBattery[arrIndx] = sValue;

                    //zaistí sa, aby bola voltáž v batérii vyššia než voltáž v backlight
                    if (MainWindow.AllDevices.InputsBattery[(int)InputsBattery.batIn] < MainWindow.AllDevices.InputsBattery[(int)InputsBattery.batRealBackL])
                    {
                        // Keeps the battery input at least equal to the backlight: a larger
                        // backlight lifts the battery input to the same value and raises the
                        // battery input's tooltip flag.
                        MainWindow.AllDevices.InputsBattery[(int)InputsBattery.batIn] = MainWindow.AllDevices.InputsBattery[(int)InputsBattery.batRealBackL];
                        MainWindow.ObjViewModelBattery._explicitBatTooltipVisibility[(int)InputsBattery.batIn] = true;
                    }
                    MainWindow.ObjViewModelBattery.displayInputsBattery[(int)InputsBattery.batIn] = MainWindow.AllDevices.InputsBattery[(int)InputsBattery.batIn].ToString();
                }
                #endregion 
                #region Krátky cyklus ak je zadaná doba
                else
                {
                    // The remaining columns take their cap from row 2 of the table, again never
                    // below the stored value.
                    double valueInRange = Math.Max(MainWindow.AllDevices.InputsBattery[arrIndx], ModelHardware.BATTERY_MIN_DEF_MAXES[2, (int)rangeDefMinMax.max]);
                    if (dValue > valueInRange)
                    {
                        sValue = valueInRange.ToString();
                        dValue = Double.Parse(sValue);
                        MainWindow.ObjViewModelBattery._explicitBatTooltipVisibility[arrIndx] = true;
                    }
                    MainWindow.AllDevices.InputsBattery[arrIndx] = dValue;
                    MainWindow.ObjViewModelBattery.displayInputsBattery[arrIndx] = sValue;
                }
                #endregion
                // The flags are pushed first and then cleared in the view model for this column
                // and for batIn, so a tooltip is requested only by the keystroke that clamped a
                // value.
                parentWindow.ExplicitBatTooltipVisibility = MainWindow.ObjViewModelBattery._explicitBatTooltipVisibility;
                MainWindow.ObjViewModelBattery._explicitBatTooltipVisibility[arrIndx] = false;
                MainWindow.ObjViewModelBattery._explicitBatTooltipVisibility[(int)InputsBattery.batIn] = false;

                parentWindow.DisplayInputsBattery = MainWindow.ObjViewModelBattery.displayInputsBattery;


                (sender as TextBox).CaretIndex = caretIndex;

                // Pushed after the caret restore together with the other display values, before
                // the calculations run.
                parentWindow.DisplayRealBacklight = MainWindow.ObjViewModelBattery._displayRealBacklight;

                // Same order as elsewhere: the loop calculation and its display, then the battery
                // calculation and a second display.
                parentWindow.ObjModelLoopCalc.Calculate(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut, -1, "-1");
                parentWindow.DisplayCalcResults(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut);
                parentWindow.ObjModelBattCalc.Calculate();
                parentWindow.DisplayCalcResults(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut);


                // Only a pass result for the chosen loop switches this column to the active
                // colours, which the focus handlers then leave unchanged; any other result leaves
                // the colours as they were.
                if ((int)ModelLoopCalc.CalcResults[MainWindow.AllDevices.LoopChoosen] == (int)LoopCalcResult.pass)
                {
                    MainWindow.ObjViewModelBattery.foregroundColorBat[arrIndx] = MainWindow.colorFrgActTxtb;
                    MainWindow.ObjViewModelBattery.backgroundColorBat[arrIndx] = MainWindow.colorBkgActTxtb;
                    parentWindow.ForegroundColorBat = MainWindow.ObjViewModelBattery.foregroundColorBat;
                    parentWindow.BackgroundColorBat = MainWindow.ObjViewModelBattery.backgroundColorBat;
                }

                // When the text is empty, ZERO_DOUBLE_FORMAT is stored as the rollback text, so a
                // later rollback shows the zero text and not an empty box.
                if (sValue.Length > 0)
                {
                    parentWindow.TabsTextPrev[(int)HardwareTab._battery] = sValue;
                }
                else
                {
                    parentWindow.TabsTextPrev[(int)HardwareTab._battery] = MainWindow.ZERO_DOUBLE_FORMAT;
                }
            }
            #endregion

            #region Ak sa v ovláčaní zadávala hodnota v Capacity
            else if (inpIndx == (int)InputsNum.accum)
            {
                string valueNudTxtbox = sValue;
                if (String.IsNullOrEmpty(valueNudTxtbox))
                {
                    // An empty box falls back to the control's initial value, formatted with its
                    // own value format.
                    valueNudTxtbox = numberBox.initialValue.ToString(numberBox.valueFormat);
                }
                // A lone "-" counts as 0. Otherwise a leading or trailing sign is accepted, so
                // "-5" and "5-" both give -5.
                numberBox.Value = valueNudTxtbox != "-" ? Int32.Parse(valueNudTxtbox, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowTrailingSign) : 0;


            }
            #endregion 
            #endregion


            (sender as TextBox).CaretIndex = caretIndex;
        }


        /// <summary>
        /// Marks the up-down control as in or out of its Minimum–Maximum range and recalculates
        /// only for values within it.
        /// </summary>
        private void NumberBox_ValueChanged(object sender, RoutedPropertyChangedEventArgs<int> e) {
            // Both ends are inclusive: with Minimum 1 and Maximum 100, 100 is in bounds and 101 is
            // not.
            numberBox.ValueInBounds = !(numberBox.Value < numberBox.Minimum || numberBox.Value > numberBox.Maximum);
            numberBox.BackgroundColorNud = numberBox.ValueInBounds ? MainWindow.colorBkgActTxtb : MainWindow.colorBkgError;

            // Before the window is known, only the background colour changes.
            if (parentWindow != null)
            {
                if (numberBox.ValueInBounds)
                {
                    MainWindow.ObjViewModelBattery._explicitAccumTypeTooltipVisibility = false;
                    parentWindow.ObjModelLoopCalc.Calculate(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut, -1, "-1");
                    parentWindow.DisplayCalcResults(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut);
                    parentWindow.ObjModelBattCalc.Calculate();
                    parentWindow.DisplayCalcResults(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut);
                }
                else
                {
                    // Out of range: no calculation runs and the tooltip flag is raised.
                    MainWindow.ObjViewModelBattery._explicitAccumTypeTooltipVisibility = true;
                }

                // Pushed and then reset, so the flag stays raised only until the next change,
                // which pushes false again when the value is in range.
                parentWindow.ExplicitAccumTypeTooltipVisibility = MainWindow.ObjViewModelBattery._explicitAccumTypeTooltipVisibility;
                MainWindow.ObjViewModelBattery._explicitAccumTypeTooltipVisibility = false;
            }
        }
        #endregion
    }
}
