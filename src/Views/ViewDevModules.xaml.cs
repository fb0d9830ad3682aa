/*
 * Drives the editing of module, accessory and device-per-WEA counts for the selected loop: each
 * count box carries a tag that is split into an input index (1 modules, 2 accessories, 9 DWEA) and
 * an array index. GotFocus parses that tag into shared fields and highlights the box, and
 * PreviewKeyDown raises a flag. KeyUp then calls CalcModules, which validates the text, trims it
 * against the MIMIC, WEA, DWEA and loop-capacity limits, and writes counters and totals into the
 * shared device model. It then pushes colors and display strings to the main window and reruns the
 * loop and battery calculations. The index fields are set only in GotFocus, so LostFocus, KeyUp
 * and CalcModules depend on GotFocus having run for the same box first.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LoopCalc.Models;

namespace LoopCalc.Views
{
    /// <summary>
    /// <para>Interakční logika pro pohledové okno ViewDevModules.xaml.</para>
    /// <para>Grafické okno pro práci s parametry připojených periferních modulů a příslušenství.</para>
    /// </summary>
    public partial class ViewDevModules : UserControl
    {
        /// <summary>
        /// Výchozí výška řádku uživatelského prostředí.
        /// </summary>
        private const int DEFAULT_ROW_HEIGHT = 50;

        /// <summary>
        /// Přímý odkaz na hlavní okno aplikace - řeší problém pozdější inicializace (instance nemusí být bezprostředně po vytvoření
        /// instance nějakého zdroje v aplikaci k dispozici; zavádí se v Loaded)
        /// </summary>
        private MainWindow parentWindow;

        /// <summary>
        /// Pomocný parametr pro uchopení indexů pole v přiřazovacím událostním objektu každé Tb v zobrazení
        /// </summary>
        private string param;

        /// <summary>
        /// Index vstupu (typově řetězec)
        /// </summary>
		private string sInpIndx;

        /// <summary>
        /// Index pole (typově řetězec)
        /// </summary>
		private string sArrayIndx;

        /// <summary>
        /// Index vstupu (typově číslo)
        /// </summary>
        private int inpIndx;

        /// <summary>
        /// Index pole (typově číslo)
        /// </summary>
        private int arrIndx;

        /// <summary>
        /// Příznak pro pozdější ošetření editace snímané Tb
        /// </summary>
        private bool previewPassed = false;

        /// <summary>
        /// Konstruktor
        /// </summary>
        public ViewDevModules()
        {
            // Inicializace komponent
            InitializeComponent();

            // Definice události Loaded pro okno
            Loaded += (s, e) =>
            {
                // Získej odkaz na hlavní okno aplikace
                parentWindow = Window.GetWindow(this) as MainWindow;
                // Ošetření nezdaru - v případě výskytu situace, kdy odkaz na hlavní okno aplikace se nezavede (=null), zpráva o chybovém stavu a konec programu
                if (parentWindow is null)
                {
                    // Without the main window every handler below would fail on parentWindow, so
                    // the view reports the failure using texts from the application resources.
                    MessageBox.Show(Application.Current.Resources["msg_RefError"].ToString(), Application.Current.Resources["cap_FatalError"].ToString(),
                          MessageBoxButton.OK, MessageBoxImage.Error);
                    // Closes whatever window hosts this control and ends the handler before the
                    // copy handlers are attached.
                    Window.GetWindow(this).Close();
                    // Stops here so that no drag-copy handlers are registered on a view whose
                    // parent reference is missing.
                    return;
                }

                // Zakázat kopírování tažením (drag&drop) ve všech příslušných Tb pro snadnější editaci
                foreach (TextBox child in MainWindow.FindVisualChildren<TextBox>(this))
                    DataObject.AddCopyingHandler(child, (tb, @as) => { if (@as.IsDragDrop) @as.CancelCommand(); });
            };
        }

        #region DataGrids, editable cells
        /// <summary>
        /// Runs before any edit of a count box. It decodes the box's Tag into the string and
        /// integer index fields that the other handlers reuse, sets the focus color for boxes that
        /// are not already showing a value, and records the current text so CalcModules can restore
        /// it when input is rejected.
        /// </summary>
        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // The Tag must be set on every box that uses this handler; a missing Tag throws here.
            param = (sender as TextBox).Tag.ToString();
            // Fills sInpIndx and sArrayIndx from the tag text; both must hold integers, or
            // int.Parse below throws.
            MainWindow.ParseCommandParam(in param, ref sInpIndx, ref sArrayIndx);
            inpIndx = int.Parse(sInpIndx);
            arrIndx = int.Parse(sArrayIndx);

            // A box that already has the active background keeps it, and only boxes in the passive
            // state switch to the focus color.
            if ((sender as TextBox).Background != MainWindow.colorBkgActTxtb)
            {
                // Input index 1 addresses the module color arrays, 2 the accessory arrays and 9
                // the DWEA arrays of the battery view model; any other index changes no color.
                if (inpIndx == 1)
                {
                    // Colors are stored per loop, with LoopChoosen as the first index and the
                    // box's array index as the second.
                    MainWindow.ObjViewModelLoopCalc.backgroundColorMod[MainWindow.AllDevices.LoopChoosen][arrIndx] = MainWindow.colorBkgOnFocus;
                    // The changed view-model array is handed to the main window's property, the
                    // same two-step pattern used after every color or text change in this view.
                    parentWindow.BackgroundColorMod = MainWindow.ObjViewModelLoopCalc.backgroundColorMod;
                }
                else if (inpIndx == 2)
                {
                    MainWindow.ObjViewModelLoopCalc.backgroundColorAcc[MainWindow.AllDevices.LoopChoosen][arrIndx] = MainWindow.colorBkgOnFocus;
                    parentWindow.BackgroundColorAcc = MainWindow.ObjViewModelLoopCalc.backgroundColorAcc;
                }
                else if (inpIndx == 9)
                {
                    // DWEA colors live in the battery view model rather than the loop view model,
                    // and so use different arrays than modules and accessories.
                    MainWindow.ObjViewModelBattery._backColorDevPerWEA[MainWindow.AllDevices.LoopChoosen][arrIndx] = MainWindow.colorBkgOnFocus;
                    parentWindow.BackColorDevPerWEA = MainWindow.ObjViewModelBattery._backColorDevPerWEA;
                }
            }

            // Pokud se uživatel přesune do jiného Tb (přes Tab) a nezmění obsah, tento je uložen do příslušné proměnné (kvůli ošetření chyby)
            if (inpIndx == 1 || inpIndx == 9)
                parentWindow.TabsTextPrev[1] = (sender as TextBox).Text;      // Index 1 - Modules
            else if (inpIndx == 2)
                parentWindow.TabsTextPrev[2] = (sender as TextBox).Text;      // Index 2 - Accessories
        }

        /// <summary>
        /// Returns the box to the passive color when it leaves focus, unless it shows the active
        /// color. It relies on the indexes that GotFocus stored for this same box.
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Boxes that hold a nonzero value keep the active color set by CalcModules; only boxes
            // still in the passive or focus state are recolored.
            if ((sender as TextBox).Background != MainWindow.colorBkgActTxtb)
            {
                if (inpIndx == 1)
                {
                    MainWindow.ObjViewModelLoopCalc.backgroundColorMod[MainWindow.AllDevices.LoopChoosen][arrIndx] = MainWindow.colorBkgPassTxtb;
                    parentWindow.BackgroundColorMod = MainWindow.ObjViewModelLoopCalc.backgroundColorMod;
                }
                else if (inpIndx == 2)
                {
                    MainWindow.ObjViewModelLoopCalc.backgroundColorAcc[MainWindow.AllDevices.LoopChoosen][arrIndx] = MainWindow.colorBkgPassTxtb;
                    parentWindow.BackgroundColorAcc = MainWindow.ObjViewModelLoopCalc.backgroundColorAcc;
                }
                else if (inpIndx == 9)
                {
                    // A DWEA field whose stored count is zero goes back to the error background
                    // rather than the passive one, matching how CalcModules colors a zero DWEA
                    // entry.
                    if (MainWindow.AllDevices.CounterDevPerWEA[MainWindow.AllDevices.LoopChoosen, arrIndx] == 0)
                        MainWindow.ObjViewModelBattery._backColorDevPerWEA[MainWindow.AllDevices.LoopChoosen][arrIndx] = MainWindow.colorBkgError;
                    else
                        MainWindow.ObjViewModelBattery._backColorDevPerWEA[MainWindow.AllDevices.LoopChoosen][arrIndx] = MainWindow.colorBkgPassTxtb;
                    parentWindow.BackColorDevPerWEA = MainWindow.ObjViewModelBattery._backColorDevPerWEA;
                }
            }
        }
        #endregion

        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The zero is cleared when it is the box's only text, except for Tab, Shift and the
            // left and right arrows, which KeyUp skips.
            if ((sender as TextBox).Text == MainWindow.ZERO_INT_FORMAT && e.Key != Key.Tab && e.Key != Key.LeftShift && e.Key != Key.RightShift && e.Key != Key.Left && e.Key != Key.Right)
                (sender as TextBox).Clear();

            // CalcModules accepts the text only while this flag is true and resets it on every
            // pass, so a KeyUp that was not preceded by a PreviewKeyDown since the last
            // calculation restores the previous text. The flag is shared by all boxes in this
            // view.
            previewPassed = true;
        }

        /// <summary>
        /// Výpočty pro moduly, příslušenství a další uzly
        /// </summary>
        /// <param name="sender">Editovaný TextBox</param>
        /// <param name="parentWindow">Hlavní okno aplikace</param>
        private void CalcModules(object sender, MainWindow parentWindow)
        {
            // Pokud chybí index vstupu, skonči
            if (sInpIndx.Length == 0)
                return;

            // Works on a copy of the text so the empty case below can substitute the zero string
            // without re-reading the box.
            string tbContent = (sender as TextBox).Text;
            double countValue;

            // Ošetření pro prázdný textblock nebo pouze s mezerou - zaveď nulu
            if (tbContent.Length == 0 || tbContent == " ")
            {
                (sender as TextBox).Text = MainWindow.ZERO_INT_FORMAT;
                // The zero string then parses to 0 below, so clearing a box removes the item's
                // previous count from the loop totals.
                tbContent = MainWindow.ZERO_INT_FORMAT;
            }
            else if (!MainWindow.ValidateValues(MainWindow.AllDevices.LoopChoosen, sInpIndx, sArrayIndx, tbContent) ||
                MainWindow.TooManySeparators(tbContent, 0) || !previewPassed)
            {
                // Rejected input restores the text saved in GotFocus or by the last accepted edit.
                // Modules and DWEA share slot 1 of TabsTextPrev, while accessories use slot 2.
                if (inpIndx == 1)
                {
                    (sender as TextBox).Text = parentWindow.TabsTextPrev[1];
                    // The display array is kept equal to the restored text, so the bound view
                    // shows no trace of the rejected input.
                    MainWindow.ObjViewModelLoopCalc.displayModuleCounter[MainWindow.AllDevices.LoopChoosen][arrIndx] = (sender as TextBox).Text;
                    parentWindow.DisplayModuleCounter = MainWindow.ObjViewModelLoopCalc.displayModuleCounter;
                }
                else if (inpIndx == 2)
                {
                    (sender as TextBox).Text = parentWindow.TabsTextPrev[2];
                    MainWindow.ObjViewModelLoopCalc.displayAccessoryCounter[MainWindow.AllDevices.LoopChoosen][arrIndx] = (sender as TextBox).Text;
                    parentWindow.DisplayAccessoryCounter = MainWindow.ObjViewModelLoopCalc.displayAccessoryCounter;
                }
                else if (inpIndx == 9)
                {
                    (sender as TextBox).Text = parentWindow.TabsTextPrev[1];
                    MainWindow.ObjViewModelBattery._displayDevPerWEACounter[MainWindow.AllDevices.LoopChoosen][arrIndx] = (sender as TextBox).Text;
                    parentWindow.DisplayDevPerWEACounter = MainWindow.ObjViewModelBattery._displayDevPerWEACounter;
                }

                // Nastav posuv v TextBoxu do krajní pravé pozice (nebo v případě výpočtu - nastane situace, kdy posuv je o jednu pozici vlevo, protože jsou
                // skryté plné hodnoty)
                (sender as TextBox).CaretIndex = (sender as TextBox).Text.Length;
                (sender as TextBox).ScrollToEnd();
                // Resets the flag so the next KeyUp also needs a fresh PreviewKeyDown before it is
                // accepted.
                previewPassed = false;
                return;
            }

            // Clears the flag on the accepted path as well, for the same reason as in the rejected
            // branch.
            previewPassed = false;
            // Both decimal separators are accepted: the alternative one is swapped for the system
            // one before parsing. Later int casts truncate toward zero, so 2.7 is stored as 2.
            countValue = double.Parse(tbContent.Replace(MainWindow.OTHER_DECIMAL_SEPARATOR_STR, MainWindow.OS_DECIMAL_SEPARATOR_STR));

            // Odečti předchozí hodnotu položky od součtu okruhu (u WEA modulů se nuluje i počet WEA)
            if (inpIndx == 1)                                                    // Modules
            {
                // Removes this item's old count from the loop total before the new value is
                // checked and applied, so the capacity checks below see only the other items.
                MainWindow.AllDevices.CountModules[MainWindow.AllDevices.LoopChoosen] -=
                    MainWindow.AllDevices.CounterModules[MainWindow.AllDevices.LoopChoosen, arrIndx];
                // Clamps the total at zero so a counter that is larger than the total cannot leave
                // a negative sum.
                if (MainWindow.AllDevices.CountModules[MainWindow.AllDevices.LoopChoosen] < 0)
                    MainWindow.AllDevices.CountModules[MainWindow.AllDevices.LoopChoosen] = 0;

                // Module indexes 18 and 19 are the WEA modules, and they map to index 0 and 1 of
                // CounterWEA and CounterDevPerWEA (arrIndx - 18).
                if (arrIndx == 18 || arrIndx == 19)
                {
                    // Subtracting the value from itself sets this loop's WEA count to zero before
                    // the new value is applied; the WEA total over all loops is summed again
                    // without it, so the MaxWEA room below counts only the other WEA.
                    MainWindow.AllDevices.CounterWEA[MainWindow.AllDevices.LoopChoosen, arrIndx - 18] -=
                        MainWindow.AllDevices.CounterWEA[MainWindow.AllDevices.LoopChoosen, arrIndx - 18];
                    // Guards against a negative WEA counter, in the same way as the loop totals
                    // are guarded.
                    if (MainWindow.AllDevices.CounterWEA[MainWindow.AllDevices.LoopChoosen, arrIndx - 18] < 0)
                        MainWindow.AllDevices.CounterWEA[MainWindow.AllDevices.LoopChoosen, arrIndx - 18] = 0;
                    // Recomputes the WEA total over all loops with this loop's entry at zero; the
                    // WEA limit checks below rely on this total.
                    MainWindow.AllDevices.CountAllWEA = MainWindow.SumarizeDevices_AllLoops(MainWindow.AllDevices.CounterWEA);
                }
            }
            else if (inpIndx == 2)                                               // Accessories
            {
                // Removes the old accessory count from the loop total before the new value is
                // checked, in the same way as for modules.
                MainWindow.AllDevices.CountAccessories[MainWindow.AllDevices.LoopChoosen] -=
                    MainWindow.AllDevices.CounterAccessories[MainWindow.AllDevices.LoopChoosen, arrIndx];
                if (MainWindow.AllDevices.CountAccessories[MainWindow.AllDevices.LoopChoosen] < 0)
                    MainWindow.AllDevices.CountAccessories[MainWindow.AllDevices.LoopChoosen] = 0;
            }
            else if (inpIndx == 9)                                               // DWEA (Device Per WEA)
            {
                // Removes the old DWEA count from the loop's DWEA total before the new value is
                // applied.
                MainWindow.AllDevices.CountDevPerWEA[MainWindow.AllDevices.LoopChoosen] -=
                    MainWindow.AllDevices.CounterDevPerWEA[MainWindow.AllDevices.LoopChoosen, arrIndx];
                if (MainWindow.AllDevices.CountDevPerWEA[MainWindow.AllDevices.LoopChoosen] < 0)
                    MainWindow.AllDevices.CountDevPerWEA[MainWindow.AllDevices.LoopChoosen] = 0;
            }

            if ((sender as TextBox).Text.Length > 0)
            {
                // U MIMIC modulů omez jejich součet přes všechny okruhy (max. 20, u typu panelu 2 max. 5), u DWEA omez počet
                // podle počtu WEA a volné kapacity okruhu; při překročení ořízni
                #region Explicit
                if (inpIndx == 1)
                {
                    // Module indexes 20 and 21 are the two MIMIC types, and their combined count
                    // over all loops is capped.
                    if (arrIndx == 20 || arrIndx == 21)                         // Indexy MIMIC modulů
                    {
                        // Zjisti součet MIMIC modulů ze všech okruhů (u aktuálního okruhu jen druhého typu)
                        int countOMModules = 0;
                        // Sums the MIMIC counts that are not being edited: both types for every
                        // other loop, and only the other type for the current loop, because the
                        // edited value replaces its own entry.
                        for (int iLoop = 0; iLoop < (int)ModelHardware.Loops.Number; iLoop++)
                        {
                            if (iLoop == MainWindow.AllDevices.LoopChoosen)
                            {
                                // When editing type 20 only type 21 of this loop is counted, and
                                // the reverse when editing type 21.
                                if (arrIndx == 20)
                                    countOMModules += MainWindow.AllDevices.CounterModules[iLoop, 21];
                                else if (arrIndx == 21)
                                    countOMModules += MainWindow.AllDevices.CounterModules[iLoop, 20];
                            }
                            else
                                countOMModules += MainWindow.AllDevices.CounterModules[iLoop, 20]
                                    + MainWindow.AllDevices.CounterModules[iLoop, 21];
                        }

                        // Panel types 0 and 1 share a cap of 20, and panel type 2 has a cap of 5.
                        // Example: with panel type 2, three MIMIC modules elsewhere and 4 entered,
                        // 3 + 4 = 7 > 5, so the value becomes 5 - 3 = 2.
                        if (MainWindow.AllDevices.PanelType == 0 && countOMModules + (int)countValue > 20)
                        {
                            // The trimmed value is written back to the box and the tooltip flag is
                            // raised so the user sees why the number changed.
                            countValue = 20 - countOMModules;
                            (sender as TextBox).Text = countValue.ToString();
                            MainWindow.ObjViewModelLoopCalc._explicitMimicTooltipVisibility = true;
                        }
                        else if (MainWindow.AllDevices.PanelType == 1 && countOMModules + (int)countValue > 20)
                        {
                            countValue = 20 - countOMModules;
                            (sender as TextBox).Text = countValue.ToString();
                            MainWindow.ObjViewModelLoopCalc._explicitMimicTooltipVisibility = true;
                        }
                        else if (MainWindow.AllDevices.PanelType == 2 && countOMModules + (int)countValue > 5)
                        {
                            // Same trimming against the smaller cap of panel type 2.
                            countValue = 5 - countOMModules;
                            (sender as TextBox).Text = countValue.ToString();
                            MainWindow.ObjViewModelLoopCalc._explicitMimicTooltipVisibility = true;
                        }
                    }
                }
                else if (inpIndx == 9)
                {
                    // Pokud je DWEA uzlů více než počet přidružených WEA krát maximum na WEA nebo než volná kapacita okruhu, ořízni
                    if ((int)countValue > MainWindow.AllDevices.CounterWEA[MainWindow.AllDevices.LoopChoosen, arrIndx] * MainWindow.AllDevices.MaxDevPerWEA
                            || (int)countValue > ModelHardware.DevNumb - MainWindow.AllDevices.CountAllDevices[MainWindow.AllDevices.LoopChoosen])
                    {
                        // Trims to the smaller of two bounds: WEA count × MaxDevPerWEA, and the
                        // room left in the loop after all devices and this WEA's own units.
                        // Example: with 2 WEA, MaxDevPerWEA 4 and 5 free slots, the bound is
                        // min(8, 5 - 2) = 3.
                        countValue = System.Math.Min(MainWindow.AllDevices.CounterWEA[MainWindow.AllDevices.LoopChoosen, arrIndx]
                            * MainWindow.AllDevices.MaxDevPerWEA, ModelHardware.DevNumb - MainWindow.AllDevices.CountAllDevices[MainWindow.AllDevices.LoopChoosen]
                            - MainWindow.AllDevices.CounterWEA[MainWindow.AllDevices.LoopChoosen, arrIndx]);
                        MainWindow.ObjViewModelLoopCalc._explicitDPWEATooltipVisibility = true;
                    }

                    (sender as TextBox).Text = countValue.ToString();
                }
                #endregion

                // The tooltip flags are copied to the window and then cleared in the view model,
                // so a warning shown for this edit is hidden again on the next edit that does not
                // trim.
                parentWindow.ExplicitMimicTooltipVisibility = MainWindow.ObjViewModelLoopCalc._explicitMimicTooltipVisibility;
                MainWindow.ObjViewModelLoopCalc._explicitMimicTooltipVisibility = false;
                parentWindow.ExplicitDPWEATooltipVisibility = MainWindow.ObjViewModelLoopCalc._explicitDPWEATooltipVisibility;
                MainWindow.ObjViewModelLoopCalc._explicitDPWEATooltipVisibility = false;

                // Stays zero for input indexes other than 1, 2 and 9, so the capacity check below
                // only trims those three kinds of input.
                int deviceCount = 0;

                // Když je konkrétní hodnota mimo rozsah - ošetření (Modules, Accessories)
                if (inpIndx == 1 || inpIndx == 2)
                {
                    // For WEA modules the value is capped first against the WEA limit, before the
                    // loop capacity check.
                    if (arrIndx == 18 || arrIndx == 19)
                    {
                        #region Explicit
                        // Pokud je počet WEA větší než maximum, ořízni
                        if ((int)countValue > MainWindow.AllDevices.MaxWEA)
                        {
                            (sender as TextBox).Text = (MainWindow.AllDevices.MaxWEA - (MainWindow.AllDevices.CountAllWEA
                                - MainWindow.AllDevices.CounterWEA[MainWindow.AllDevices.LoopChoosen, arrIndx - 18])).ToString();
                            // CounterWEA for this loop was zeroed above, so CountAllWEA holds only
                            // the other loops. Example: MaxWEA 10 with 6 WEA elsewhere gives 10 -
                            // (6 - 0) = 4. This branch runs only when the entry alone exceeds
                            // MaxWEA; the combined overflow is handled after storing.
                            countValue = MainWindow.AllDevices.MaxWEA - (MainWindow.AllDevices.CountAllWEA - MainWindow.AllDevices.CounterWEA[MainWindow.AllDevices.LoopChoosen, arrIndx - 18]);
                        }
                        #endregion
                    }

                    // Projects the loop total with the new value: CountModules and
                    // CountAccessories no longer contain this item's old count, so adding
                    // countValue gives the total as it would be after the edit.
                    deviceCount = (int)countValue + MainWindow.AllDevices.CountDetectors[MainWindow.AllDevices.LoopChoosen] + MainWindow.AllDevices.CountModules[MainWindow.AllDevices.LoopChoosen]
                        + MainWindow.AllDevices.CountAccessories[MainWindow.AllDevices.LoopChoosen] + MainWindow.AllDevices.CountSounders[MainWindow.AllDevices.LoopChoosen];

                    // The WEA module counter also holds its DWEA units, and those were subtracted
                    // from CountModules at the start, so they are added back to the projection.
                    if (arrIndx == 18 || arrIndx == 19)
                        deviceCount += MainWindow.AllDevices.CounterDevPerWEA[MainWindow.AllDevices.LoopChoosen, arrIndx - 18];
                }
                else if (inpIndx == 9)      // DWEA (Device Per WEA)
                {
                    // A DWEA entry is projected together with its WEA modules, which sit in the
                    // same per-WEA slot.
                    deviceCount = (int)countValue + MainWindow.AllDevices.CounterWEA[MainWindow.AllDevices.LoopChoosen, arrIndx] + MainWindow.AllDevices.CountDetectors[MainWindow.AllDevices.LoopChoosen]
                        + MainWindow.AllDevices.CountModules[MainWindow.AllDevices.LoopChoosen] + MainWindow.AllDevices.CountAccessories[MainWindow.AllDevices.LoopChoosen]
                        + MainWindow.AllDevices.CountSounders[MainWindow.AllDevices.LoopChoosen];
                }

                // When the projected loop total exceeds DevNumb, the entry is cut to the remaining
                // room.
                if (deviceCount > ModelHardware.DevNumb)                // Když je překročena celková suma
                {
                    // Accessory index 1 is left untouched here; it is also excluded from
                    // CountAccessories by the sum further below.
                    if (inpIndx == 2 && arrIndx == 1)
                    {
                        (sender as TextBox).Text = countValue.ToString();
                    }
                    else
                    {
                        if (inpIndx == 1)
                        {
                            // WEA modules are not trimmed here. For other modules the room is
                            // DevNumb minus the old loop total without this field's old value.
                            // Example: with a limit of 100, a loop total of 95 and an old value of
                            // 3, the field becomes 100 - (95 - 3) = 8.
                            if (arrIndx != 18 && arrIndx != 19)
                                (sender as TextBox).Text = (ModelHardware.DevNumb - (MainWindow.AllDevices.CountAllDevices[MainWindow.AllDevices.LoopChoosen]
                                    - MainWindow.AllDevices.CounterModules[MainWindow.AllDevices.LoopChoosen, arrIndx])).ToString();
                        }
                        else if (inpIndx == 2)
                            (sender as TextBox).Text = (ModelHardware.DevNumb - (MainWindow.AllDevices.CountAllDevices[MainWindow.AllDevices.LoopChoosen]
                                - MainWindow.AllDevices.CounterAccessories[MainWindow.AllDevices.LoopChoosen, arrIndx])).ToString();
                        else if (inpIndx == 9)
                            (sender as TextBox).Text = System.Math.Min(MainWindow.AllDevices.CounterWEA[MainWindow.AllDevices.LoopChoosen, arrIndx]
                                * MainWindow.AllDevices.MaxDevPerWEA, ModelHardware.DevNumb - MainWindow.AllDevices.CountAllDevices[MainWindow.AllDevices.LoopChoosen]
                                - MainWindow.AllDevices.CounterWEA[MainWindow.AllDevices.LoopChoosen, arrIndx]).ToString();

                        // Re-parses the trimmed text so countValue matches what the box now shows.
                        countValue = double.Parse((sender as TextBox).Text.Replace(MainWindow.OTHER_DECIMAL_SEPARATOR_STR, MainWindow.OS_DECIMAL_SEPARATOR_STR));
                    }
                }
                else
                    (sender as TextBox).Text = countValue.ToString();
            }

            // Výpočet modulů + DWEA
            if (inpIndx == 1)
            {
                // Stores the plain entered count first; for WEA modules the DWEA units are added
                // on top a few lines below.
                MainWindow.AllDevices.CounterModules[MainWindow.AllDevices.LoopChoosen, arrIndx] = (int)countValue;
                if (arrIndx == 18 || arrIndx == 19)        // Pokud se jedná o WEA modul
                {
                    // Keeps the WEA counter equal to the entered WEA count (without DWEA units)
                    // and refreshes the total over all loops.
                    MainWindow.AllDevices.CounterWEA[MainWindow.AllDevices.LoopChoosen, arrIndx - 18] = (int)countValue;
                    MainWindow.AllDevices.CountAllWEA = MainWindow.SumarizeDevices_AllLoops(MainWindow.AllDevices.CounterWEA);

                    // Pokud je počet WEA modulů vynulován, je automaticky vynulován i počet DWEA
                    if (MainWindow.AllDevices.CounterWEA[MainWindow.AllDevices.LoopChoosen, arrIndx - 18] == 0)
                        MainWindow.AllDevices.CounterDevPerWEA[MainWindow.AllDevices.LoopChoosen, arrIndx - 18] = 0;

                    // U WEA modulu přičti k počtu modulů i počet DWEA uzlů
                    MainWindow.AllDevices.CounterModules[MainWindow.AllDevices.LoopChoosen, arrIndx] += MainWindow.AllDevices.CounterDevPerWEA[MainWindow.AllDevices.LoopChoosen, arrIndx - 18];

                    // The loop's module total now includes the WEA module together with its DWEA
                    // units.
                    MainWindow.AllDevices.CountModules[MainWindow.AllDevices.LoopChoosen] = MainWindow.SumarizeDevices(MainWindow.AllDevices.CounterModules, MainWindow.AllDevices.LoopChoosen);
                    // After storing, the total over all loops can still exceed MaxWEA, for example
                    // when the entry itself was under MaxWEA but other loops already use part of
                    // the room. The entry is then cut to the remainder and every counter derived
                    // from it is rewritten.
                    if (MainWindow.AllDevices.CountAllWEA > MainWindow.AllDevices.MaxWEA)                   // Když je překročena celková suma
                    {
                        MainWindow.ObjViewModelLoopCalc._explicitWEATooltipVisibility = true;
                        (sender as TextBox).Text = (MainWindow.AllDevices.MaxWEA - (MainWindow.AllDevices.CountAllWEA
                            - MainWindow.AllDevices.CounterWEA[MainWindow.AllDevices.LoopChoosen, arrIndx - 18])).ToString();

                        countValue = double.Parse((sender as TextBox).Text.Replace(MainWindow.OTHER_DECIMAL_SEPARATOR_STR, MainWindow.OS_DECIMAL_SEPARATOR_STR));
                        // Rebuilds the WEA module counter from the trimmed count plus its DWEA
                        // units, in the same order as the first pass.
                        MainWindow.AllDevices.CounterModules[MainWindow.AllDevices.LoopChoosen, arrIndx] = (int)countValue +
                            MainWindow.AllDevices.CounterDevPerWEA[MainWindow.AllDevices.LoopChoosen, arrIndx - 18];
                        MainWindow.AllDevices.CountModules[MainWindow.AllDevices.LoopChoosen] = MainWindow.SumarizeDevices(MainWindow.AllDevices.CounterModules, MainWindow.AllDevices.LoopChoosen);

                        // The WEA counter and the all-loop total are written last, so the
                        // remainder above was computed from the total that still contained this
                        // loop's untrimmed value.
                        MainWindow.AllDevices.CounterWEA[MainWindow.AllDevices.LoopChoosen, arrIndx - 18] = (int)countValue;
                        MainWindow.AllDevices.CountAllWEA = MainWindow.SumarizeDevices_AllLoops(MainWindow.AllDevices.CounterWEA);
                    }

                    // Nastav barvy DWEA pole podle toho, zda je počet DWEA nulový
                    if (MainWindow.AllDevices.CounterDevPerWEA[MainWindow.AllDevices.LoopChoosen, arrIndx - 18] == 0)
                    {
                        // A WEA without DWEA units shows its DWEA field with the error background,
                        // and a nonzero DWEA count shows the active colors.
                        MainWindow.ObjViewModelBattery._foreColorDevPerWEA[MainWindow.AllDevices.LoopChoosen][arrIndx - 18] = MainWindow.colorFrgPassTxtb;
                        MainWindow.ObjViewModelBattery._backColorDevPerWEA[MainWindow.AllDevices.LoopChoosen][arrIndx - 18] = MainWindow.colorBkgError;
                    }
                    else
                    {
                        MainWindow.ObjViewModelBattery._foreColorDevPerWEA[MainWindow.AllDevices.LoopChoosen][arrIndx - 18] = MainWindow.colorFrgActTxtb;
                        MainWindow.ObjViewModelBattery._backColorDevPerWEA[MainWindow.AllDevices.LoopChoosen][arrIndx - 18] = MainWindow.colorBkgActTxtb;
                    }
                    // Pushes the DWEA colors to the window in the same step as the WEA edit,
                    // because zeroing the WEA count can also have zeroed the DWEA count.
                    parentWindow.ForeColorDevPerWEA = MainWindow.ObjViewModelBattery._foreColorDevPerWEA;
                    parentWindow.BackColorDevPerWEA = MainWindow.ObjViewModelBattery._backColorDevPerWEA;

                    // The DWEA display text is refreshed from the counter, which may have been
                    // reset to zero above.
                    MainWindow.ObjViewModelBattery._displayDevPerWEACounter[MainWindow.AllDevices.LoopChoosen][arrIndx - 18]
                        = MainWindow.AllDevices.CounterDevPerWEA[MainWindow.AllDevices.LoopChoosen, arrIndx - 18].ToString();
                    parentWindow.DisplayDevPerWEACounter = MainWindow.ObjViewModelBattery._displayDevPerWEACounter;
                    // Recomputes the loop's DWEA total from the WEA and DWEA counters after the
                    // WEA change.
                    MainWindow.AllDevices.CountDevPerWEA[MainWindow.AllDevices.LoopChoosen] = MainWindow.SumarizeDevices_WEA(MainWindow.AllDevices.CounterWEA, MainWindow.AllDevices.CounterDevPerWEA, MainWindow.AllDevices.LoopChoosen);
                    // When CountAllWEA is zero both sides are zero and the label keeps the normal
                    // color; otherwise the test reduces to the DWEA total exceeding MaxDevPerWEA.
                    if (MainWindow.AllDevices.CountAllWEA * MainWindow.AllDevices.CountDevPerWEA[MainWindow.AllDevices.LoopChoosen] > MainWindow.AllDevices.CountAllWEA * MainWindow.AllDevices.MaxDevPerWEA)
                        parentWindow.colorFrgAllDevicesLbl[MainWindow.AllDevices.LoopChoosen] = MainWindow.colorFrgError;
                    else
                        parentWindow.colorFrgAllDevicesLbl[MainWindow.AllDevices.LoopChoosen] = parentWindow.colorFrgActBtn;
                    parentWindow.ForegroundAllDevicesLbl = parentWindow.colorFrgAllDevicesLbl;

                    // The label color is set again from the WEA limit, and once more from the loop
                    // capacity near the end of this method, which is then pushed to the window.
                    if (MainWindow.AllDevices.CountAllWEA > MainWindow.AllDevices.MaxWEA)
                        parentWindow.colorFrgAllDevicesLbl[MainWindow.AllDevices.LoopChoosen] = MainWindow.colorFrgError;
                    else
                        parentWindow.colorFrgAllDevicesLbl[MainWindow.AllDevices.LoopChoosen] = parentWindow.colorFrgActBtn;

                    // Zviditelni DWEA pole, jsou-li zadány WEA moduly
                    MainWindow.ObjViewModelBattery._visibilityDevPerWEA[MainWindow.AllDevices.LoopChoosen][arrIndx - 18] =
                        MainWindow.AllDevices.CounterWEA[MainWindow.AllDevices.LoopChoosen, arrIndx - 18] > 0;
                    // The DWEA field of a WEA slot is shown only while that slot has at least one
                    // WEA module.
                    parentWindow.ExplicitDevPerWEAVisibility = MainWindow.ObjViewModelBattery._visibilityDevPerWEA;
                }

                // For WEA modules the displayed value is the WEA count alone, while CounterModules
                // also holds the DWEA units.
                MainWindow.ObjViewModelLoopCalc.displayModuleCounter[MainWindow.AllDevices.LoopChoosen][arrIndx] = countValue.ToString();
                parentWindow.DisplayModuleCounter = MainWindow.ObjViewModelLoopCalc.displayModuleCounter;
                // Recomputes the module total for all module types, since this step runs after the
                // WEA branch.
                MainWindow.AllDevices.CountModules[MainWindow.AllDevices.LoopChoosen] = MainWindow.SumarizeDevices(MainWindow.AllDevices.CounterModules, MainWindow.AllDevices.LoopChoosen);
                // A zero module entry gets the passive foreground with the focus background,
                // because the box still has focus; a nonzero entry switches to the active colors.
                if ((sender as TextBox).Text == MainWindow.ZERO_INT_FORMAT)
                {
                    MainWindow.ObjViewModelLoopCalc.foregroundColorMod[MainWindow.AllDevices.LoopChoosen][arrIndx] = MainWindow.colorFrgPassTxtb;
                    MainWindow.ObjViewModelLoopCalc.backgroundColorMod[MainWindow.AllDevices.LoopChoosen][arrIndx] = MainWindow.colorBkgOnFocus;
                }
                else
                {
                    MainWindow.ObjViewModelLoopCalc.foregroundColorMod[MainWindow.AllDevices.LoopChoosen][arrIndx] = MainWindow.colorFrgActTxtb;
                    MainWindow.ObjViewModelLoopCalc.backgroundColorMod[MainWindow.AllDevices.LoopChoosen][arrIndx] = MainWindow.colorBkgActTxtb;
                }
                parentWindow.ForegroundColorMod = MainWindow.ObjViewModelLoopCalc.foregroundColorMod;
                parentWindow.BackgroundColorMod = MainWindow.ObjViewModelLoopCalc.backgroundColorMod;
                // Stores the accepted text as the value to restore if the next input to a module
                // box is rejected.
                parentWindow.TabsTextPrev[1] = (sender as TextBox).Text;        // Modules
            }

            // Ať explicit indikující proměnná je vždy false, jinde se nemusí vizuálně
            // indikovat explicitní nesoulad (mimic, wea atp.)
            parentWindow.ExplicitWEATooltipVisibility = MainWindow.ObjViewModelLoopCalc._explicitWEATooltipVisibility;
            MainWindow.ObjViewModelLoopCalc._explicitWEATooltipVisibility = false;

            // Výpočet DWEA
            if (inpIndx == 9)
            {
                // The WEA module counter at arrIndx + 18 includes its DWEA units, so the old DWEA
                // count is removed, the new one stored and then added back, keeping that counter
                // equal to WEA plus DWEA.
                MainWindow.AllDevices.CounterModules[MainWindow.AllDevices.LoopChoosen, arrIndx + 18] -=
                    MainWindow.AllDevices.CounterDevPerWEA[MainWindow.AllDevices.LoopChoosen, arrIndx];
                MainWindow.AllDevices.CounterDevPerWEA[MainWindow.AllDevices.LoopChoosen, arrIndx] = (int)countValue;
                MainWindow.AllDevices.CounterModules[MainWindow.AllDevices.LoopChoosen, arrIndx + 18] +=
                    MainWindow.AllDevices.CounterDevPerWEA[MainWindow.AllDevices.LoopChoosen, arrIndx];
                // Refreshes the module total because the WEA module counter changed with the DWEA
                // count.
                MainWindow.AllDevices.CountModules[MainWindow.AllDevices.LoopChoosen] = MainWindow.SumarizeDevices(MainWindow.AllDevices.CounterModules, MainWindow.AllDevices.LoopChoosen);

                MainWindow.ObjViewModelBattery._displayDevPerWEACounter[MainWindow.AllDevices.LoopChoosen][arrIndx] = countValue.ToString();
                parentWindow.DisplayDevPerWEACounter = MainWindow.ObjViewModelBattery._displayDevPerWEACounter;
                MainWindow.AllDevices.CountDevPerWEA[MainWindow.AllDevices.LoopChoosen] = MainWindow.SumarizeDevices_WEA(MainWindow.AllDevices.CounterWEA, MainWindow.AllDevices.CounterDevPerWEA, MainWindow.AllDevices.LoopChoosen);
                // The loop's DWEA total is compared with the per-WEA maximum to choose the label
                // color.
                if (MainWindow.AllDevices.CountDevPerWEA[MainWindow.AllDevices.LoopChoosen] > MainWindow.AllDevices.MaxDevPerWEA)
                    parentWindow.colorFrgAllDevicesLbl[MainWindow.AllDevices.LoopChoosen] = MainWindow.colorFrgError;
                else
                    parentWindow.colorFrgAllDevicesLbl[MainWindow.AllDevices.LoopChoosen] = parentWindow.colorFrgActBtn;
                parentWindow.ForegroundAllDevicesLbl = parentWindow.colorFrgAllDevicesLbl;

                // Nastav barvy DWEA pole podle toho, zda je zadaná hodnota nulová
                if ((sender as TextBox).Text == MainWindow.ZERO_INT_FORMAT)
                {
                    MainWindow.ObjViewModelBattery._foreColorDevPerWEA[MainWindow.AllDevices.LoopChoosen][arrIndx] = MainWindow.colorFrgPassTxtb;
                    MainWindow.ObjViewModelBattery._backColorDevPerWEA[MainWindow.AllDevices.LoopChoosen][arrIndx] = MainWindow.colorBkgError;
                }
                else
                {
                    MainWindow.ObjViewModelBattery._foreColorDevPerWEA[MainWindow.AllDevices.LoopChoosen][arrIndx] = MainWindow.colorFrgActTxtb;
                    MainWindow.ObjViewModelBattery._backColorDevPerWEA[MainWindow.AllDevices.LoopChoosen][arrIndx] = MainWindow.colorBkgActTxtb;
                }
                parentWindow.ForeColorDevPerWEA = MainWindow.ObjViewModelBattery._foreColorDevPerWEA;
                parentWindow.BackColorDevPerWEA = MainWindow.ObjViewModelBattery._backColorDevPerWEA;

                parentWindow.TabsTextPrev[1] = (sender as TextBox).Text;        // Modules
            }

            // Výpočet příslušenství
            if (inpIndx == 2)
            {
                // The accessory counter is overwritten with the new count; its old value was
                // already removed from CountAccessories at the start.
                MainWindow.AllDevices.CounterAccessories[MainWindow.AllDevices.LoopChoosen, arrIndx] = (int)countValue;         // Musí záležet na indexu arrIndx, jelikož jinak i Sounder by se započetl!
                MainWindow.ObjViewModelLoopCalc.displayAccessoryCounter[MainWindow.AllDevices.LoopChoosen][arrIndx] = countValue.ToString();
                parentWindow.DisplayAccessoryCounter = MainWindow.ObjViewModelLoopCalc.displayAccessoryCounter;
                // The total is the sum returned for the loop minus index 1, so that accessory
                // never adds to the loop's device count.
                MainWindow.AllDevices.CountAccessories[MainWindow.AllDevices.LoopChoosen] = MainWindow.SumarizeDevices(MainWindow.AllDevices.CounterAccessories, MainWindow.AllDevices.LoopChoosen)
                    - MainWindow.AllDevices.CounterAccessories[MainWindow.AllDevices.LoopChoosen, 1];
                // Unlike modules, a zero accessory entry returns to the passive background rather
                // than the focus background.
                if ((sender as TextBox).Text == MainWindow.ZERO_INT_FORMAT)
                {
                    MainWindow.ObjViewModelLoopCalc.foregroundColorAcc[MainWindow.AllDevices.LoopChoosen][arrIndx] = MainWindow.colorFrgPassTxtb;
                    MainWindow.ObjViewModelLoopCalc.backgroundColorAcc[MainWindow.AllDevices.LoopChoosen][arrIndx] = MainWindow.colorBkgPassTxtb;
                }
                else
                {
                    MainWindow.ObjViewModelLoopCalc.foregroundColorAcc[MainWindow.AllDevices.LoopChoosen][arrIndx] = MainWindow.colorFrgActTxtb;
                    MainWindow.ObjViewModelLoopCalc.backgroundColorAcc[MainWindow.AllDevices.LoopChoosen][arrIndx] = MainWindow.colorBkgActTxtb;
                }
                parentWindow.ForegroundColorAcc = MainWindow.ObjViewModelLoopCalc.foregroundColorAcc;
                parentWindow.BackgroundColorAcc = MainWindow.ObjViewModelLoopCalc.backgroundColorAcc;
                parentWindow.TabsTextPrev[2] = (sender as TextBox).Text;        // Accessories
            }

            // Rebuilds the loop total from the four category totals after all counters have been
            // updated; it is the CountAllDevices value used by the trimming checks on the next
            // edit.
            MainWindow.AllDevices.CountAllDevices[MainWindow.AllDevices.LoopChoosen] = MainWindow.AllDevices.CountDetectors[MainWindow.AllDevices.LoopChoosen] + MainWindow.AllDevices.CountModules[MainWindow.AllDevices.LoopChoosen]
                + MainWindow.AllDevices.CountAccessories[MainWindow.AllDevices.LoopChoosen] + MainWindow.AllDevices.CountSounders[MainWindow.AllDevices.LoopChoosen];
            // Reaching DevNumb exactly already marks the total label with the error color.
            if (MainWindow.AllDevices.CountAllDevices[MainWindow.AllDevices.LoopChoosen] >= ModelHardware.DevNumb)
                parentWindow.colorFrgAllDevicesLbl[MainWindow.AllDevices.LoopChoosen] = MainWindow.colorFrgError;
            else
                parentWindow.colorFrgAllDevicesLbl[MainWindow.AllDevices.LoopChoosen] = parentWindow.colorFrgActBtn;
            parentWindow.ForegroundAllDevicesLbl = parentWindow.colorFrgAllDevicesLbl;
            MainWindow.ObjViewModelLoopCalc.displayAllDevicesCount[MainWindow.AllDevices.LoopChoosen] = MainWindow.AllDevices.CountAllDevices[MainWindow.AllDevices.LoopChoosen].ToString();
            parentWindow.DisplayAllDevicesCount = MainWindow.ObjViewModelLoopCalc.displayAllDevicesCount;

            // Reruns the loop calculation for the edited input kind and shows its results before
            // the battery calculation.
            parentWindow.ObjModelLoopCalc.Calculate(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut, inpIndx, parentWindow.DisplayCsRcCalcStarter[MainWindow.AllDevices.LoopChoosenOut]);
            parentWindow.DisplayCalcResults(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut);

            // Přepočítej výpočet baterií
            parentWindow.ObjModelBattCalc.Calculate();
            // Shows the results again so the display also reflects the battery calculation that
            // just ran.
            parentWindow.DisplayCalcResults(MainWindow.AllDevices.LoopChoosen, MainWindow.AllDevices.LoopChoosenOut);

            // Nastav posuv v TextBoxu do krajní pravé pozice (nebo v případě výpočtu - nastane situace, kdy posuv je o jednu pozici vlevo, protože jsou
            // skryté plné hodnoty)
            (sender as TextBox).CaretIndex = (sender as TextBox).Text.Length;
            (sender as TextBox).ScrollToEnd();
        }

        /// <summary>
        /// Key release is where editing is turned into counts; navigation keys are skipped so
        /// moving through boxes changes nothing, matching the keys that PreviewKeyDown leaves
        /// uncleared.
        /// </summary>
        private void TextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Při stisku šipek, Tab nebo Shift nic nepočítej
            if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Tab || e.Key == Key.LeftShift
                || e.Key == Key.RightShift)
                return;

            // Sets every message-box flag of the main window back to true before recalculating.
            // The battery result is set to -1 on each pass, so it is reset whenever the array has
            // at least one entry.
            for (int iMessageBox = 0; iMessageBox < parentWindow.ShowMessageBoxes.Length; iMessageBox++)
            {
                parentWindow.ShowMessageBoxes[iMessageBox] = true;
                ModelHardware.CalcResultBatt = -1;
            }

            // Ošetření pro prázdný textblock - zaveď nulu
            if ((sender as TextBox).Text.Length == 0)
                (sender as TextBox).Text = MainWindow.ZERO_INT_FORMAT;

            // Passes the main window explicitly. CalcModules reads the indexes that GotFocus
            // stored and the flag that PreviewKeyDown set.
            CalcModules(sender, parentWindow);
        }
    }
}
