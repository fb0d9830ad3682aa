/*
 * Builds a PDF-ready MigraDoc document that reports per-loop device counts, consumption, loop
 * lengths and battery capacity for one panel. The constructor calls CreateDocument, which runs
 * DefineStyles, CreatePage and FillContent in that order. CreatePage lays out one section with a
 * header, footer, title and three empty tables, and FillContent then adds every row. FillContent
 * reads shared state from MainWindow.AllDevices, MainWindow.ObjViewModelLoopCalc,
 * MainWindow.ObjViewModelBattery and ModelLoopCalc.PrevCalcResults. Every visible label is looked
 * up by key in the application's resource dictionary. When the constructor returns, the finished
 * document is in the public PdfDoc field.
 */
using System;
using System.Diagnostics;
using System.Drawing.Text;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Documents;
using LoopCalc.ViewModels;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;
using PdfSharpCore.Utils;
using ParagraphAlignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment;
using VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment;
using TextBlock = System.Windows.Controls.TextBlock;
using Table = MigraDocCore.DocumentObjectModel.Tables.Table;
using Image = MigraDocCore.DocumentObjectModel.Shapes.Image;

namespace LoopCalc.Models
{

    /// <summary>
    /// Each instance builds exactly one document, inside its constructor. The table fields only
    /// carry references from CreatePage to FillContent while that build runs.
    /// </summary>
    public class ExportPDF
    {
        /// <summary>
        /// Assigned in CreateDocument before any other step runs, because every later method writes
        /// styles, sections and tables into this object.
        /// </summary>
        public Document PdfDoc;

        // tables

        private Table? tableHead;
        /// <summary>
        /// Label/value table with a 4 cm column and a 12 cm column. CreatePage creates it and
        /// FillContent fills it with the project fields, so FillContent depends on CreatePage
        /// having run first.
        /// </summary>
        private Table? tableDescr;
        /// <summary>
        /// Main grid of six 3 cm columns, 18 cm in total. It holds the loop summary, consumption,
        /// battery figures, per-loop device lists and the overall totals, all added by FillContent.
        /// </summary>
        private Table? table;

        /// <summary>
        /// Scratch string reused inside FillContent, first for the calculation result text and then
        /// for resource keys ending in "_descr". It carries nothing from one row to the next that
        /// is needed.
        /// </summary>
        private string descr = "";
        /// <summary>
        /// TableBorder colours the lines of the main grid. TableGray shades caption cells, and
        /// CaptionGreen colours the body title in CreatePage.
        /// </summary>
        private static readonly Color TableBorder = new(81, 125, 192);
        private static readonly Color TableBlue = new(235, 240, 249);

        private static readonly Color TableGray = new(242, 242, 242);
        private static readonly Color CaptionGreen = new(0, 255, 0);

        // Construct class
        public ExportPDF(string fileName, string panelName, bool bosec)
        {
            // All of the work happens here. If any step throws, for example on a missing resource
            // key, the exception leaves the constructor and no instance is produced.
            CreateDocument(fileName, panelName, bosec);
        }

        /// <summary>
        /// The call order is required. The "Table" style must exist before CreatePage assigns it,
        /// and CreatePage must create tableDescr and table before FillContent adds rows through the
        /// null-forgiving operator.
        /// </summary>
        private void CreateDocument(string fileName, string panelName, bool bosec)
        {
            // Create a new MigraDoc document
            PdfDoc = new Document();

            // properties
            PdfDoc.Info.Title = Application.Current!.Resources["pdf_InfoTitle"]!.ToString();
            // Title and subject come from resource keys. A missing key makes the indexer return
            // null, and the following ToString call then throws despite the ! operator, which only
            // silences compiler warnings.
            PdfDoc.Info.Subject = Application.Current!.Resources["pdf_InfoSubject"]!.ToString();
            // The author is the CompanyName stored in the entry assembly's file version
            // information. It is null when the assembly sets no company attribute.
            PdfDoc.Info.Author = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly()!.Location).CompanyName;

            DefineStyles();

            CreatePage();

            // fileName and panelName are printed as given. bosec only changes how the panel row in
            // the main grid is split.
            FillContent(fileName, panelName, bosec);
        }

        /// <summary>
        /// Returns fontDesired when an installed family has exactly that name, otherwise
        /// fontReserved. Matching is exact string equality on the family name. For example, ("Arial
        /// Black", "Arial") returns "Arial Black" when that font is installed and "Arial" when it
        /// is not. CreatePage compares the result with the desired name to choose its spacing.
        /// </summary>
        private string installedFont(string fontDesired, string fontReserved)
        {
            // Starting with the fallback means that an empty font collection, or one with no
            // match, returns fontReserved unchanged.
            var name = fontReserved;

            using InstalledFontCollection installedFonts = new();
            // The using declaration disposes the collection when the method returns. The first
            // match ends the search, so a duplicate family name has no effect.
            foreach (var font in installedFonts.Families)
            {
                if (font.Name != fontDesired)
                    continue;

                name = fontDesired;
                break;
            }

            return name;
        }

        /// <summary>
        /// Sets up the named styles that other code refers to by string. The "Table" style is
        /// applied to every table in CreatePage, and the header, footer and "Reference" styles get
        /// tab stops. Styles made with AddStyle inherit from "Normal", so the Verdana font carries
        /// into them unless they override it.
        /// </summary>
        private void DefineStyles()
        {
            // default font name and style
            PdfDoc.Styles["Normal"].Font.Name = "Verdana";

            // define header-footer style
            PdfDoc.Styles["Header"].ParagraphFormat.AddTabStop("16cm", TabAlignment.Right);
            // The footer paragraph built in CreatePage moves its page counter right with tabs, so
            // changing these stops moves the counter.
            PdfDoc.Styles["Footer"].ParagraphFormat.AddTabStop("8cm", TabAlignment.Center);

            // define table style
            var style = PdfDoc.Styles.AddStyle("Table", "Normal");
            // Gives all table text 8-point type. Each table picks this up through its Style
            // property, not through individual cells.
            style.Font.Size = 8;

            // define reference style
            var reference = PdfDoc.Styles.AddStyle("Reference", "Normal");
            // Puts 5 mm above and below each paragraph and adds a right-aligned tab at 16 cm for
            // trailing text.
            reference.ParagraphFormat.SpaceBefore = "5mm";
            reference.ParagraphFormat.SpaceAfter = "5mm";
            reference.ParagraphFormat.TabStops.AddTabStop("16cm", TabAlignment.Right);
        }

        /// <summary>
        /// Returns an image source for a resource embedded in this assembly under the name
        /// "&lt;assembly name&gt;.Images.&lt;ImgName&gt;". The stream comes from a delegate, so it
        /// is opened only when the image data is read, not in this method. A wrong name makes
        /// GetManifestResourceStream return null, and that only shows up at the later read.
        /// </summary>
        protected MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes.ImageSource.IImageSource GetEmbeddedImage(string ImgName)
        {
            var assembly = Assembly.GetExecutingAssembly();

            // ImageSourceImpl is a static, process-wide setting. The ??= operator installs the
            // ImageSharp implementation only when none is set yet, so an implementation assigned
            // elsewhere stays in place.
            MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes.ImageSource.ImageSourceImpl ??= new ImageSharpImageSource<SixLabors.ImageSharp.PixelFormats.Rgba32>();

            return MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes.ImageSource.FromStream("",
                () =>
                    assembly.GetManifestResourceStream(assembly.GetName().Name + ".Images." + ImgName), 75);
        }

        /// <summary>
        /// Creates the single section with a logo/title header table, a footer with date and page
        /// counter, a centred title, and the three tables that FillContent fills. The tables appear
        /// in the document in the order they are added here, however late their rows are added.
        /// </summary>
        private void CreatePage()
        {

            var section = PdfDoc.AddSection();
            // Only the top margin is set here. All other page settings keep MigraDoc defaults.
            section.PageSetup.TopMargin = "1cm";

            // Create the table for card labels header
            tableHead = section.AddTable();
            // tableHead holds this header table for now. It is reassigned to the details table
            // further down, so after CreatePage it points at that second table.
            tableHead.Style = "Table";
            tableHead.Borders.Visible = true;
            tableHead.Borders.Width = 0.25;
            tableHead.Rows.LeftIndent = 0;
            tableHead.Format.Borders.DistanceFromTop = 0;
            tableHead.Borders.DistanceFromTop = 0;

            string nameFont = "Arial Black";
            // Falls back to Arial when Arial Black is not installed. The check below compares this
            // result with nameFont to pick column widths and offsets that suit the font actually
            // used.
            var logoFont = installedFont(nameFont,"Arial");
            

            // The three columns are 3.6 + 8.5 + 6 = 18.1 cm wide. The fallback branch below
            // resizes the first two columns.
            var column = tableHead.AddColumn("3.6cm");
            column.Format.Alignment = ParagraphAlignment.Left;

            column = tableHead.AddColumn("8.5cm");
            column.Format.Alignment = ParagraphAlignment.Left;

            column = tableHead.AddColumn("6cm");
            column.Format.Alignment = ParagraphAlignment.Left;

            //Row for image insert
            var row = tableHead.AddRow();
            // The table enables borders, but this row hides them, so the header row prints without
            // grid lines.
            row.Borders.Visible = false;
            // Inserting first column with fixed width 3.6 cm
            row.Cells[0].AddParagraph("TORTABEX");
            // The first cell's text uses the chosen logo font at 20 pt, bold, black and left
            // aligned.
            row.Cells[0].Format.Font.Name = logoFont;
            row.Cells[0].Format.Font.Size = 20;
            row.Cells[0].Format.Font.Bold = true;
            row.Cells[0].Format.Borders.DistanceFromTop = 0;
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[0].Format.Font.Color = Colors.Black;


            // Inserting third column with fixed width 6 cm
            row.Cells[2].AddParagraph(Application.Current!.Resources["lbl_Title"]!.ToString()!);
            // The right cell shows the lbl_Title resource at 9 pt, aligned to the right edge of
            // its 6 cm column.
            row.Cells[2].Format.Font.Size = 9;
            row.Cells[2].Format.Alignment = ParagraphAlignment.Right;

                // The middle cell gets no text, so its DistanceFromTop only adds vertical offset
                // within the row. With Arial Black the offsets are 6.5 and 12. With the Arial
                // fallback the first column shrinks to 3.2 cm and the middle one widens to 9 cm
                // (3.2 + 9 + 6 = 18.2 cm), and the offsets drop to 3.4 and 9. Setting Column.Width
                // through a cell resizes the whole column.
                if (logoFont == nameFont)
                {
                    row.Cells[1].Format.Borders.DistanceFromTop = 6.5;
                    row.Cells[2].Format.Borders.DistanceFromTop = 12;
                }
                else
                {
                    row.Cells[0].Column.Width = "3.2cm";
                    row.Cells[1].Format.Borders.DistanceFromTop = 3.4;
                    row.Cells[1].Column.Width = "9cm";
                    row.Cells[2].Format.Borders.DistanceFromTop = 9;
                }

            //Create footer for page numbers
            var paragraph = section.Footers.Primary.AddParagraph();
            // The date field is filled in by the renderer, so it shows when the PDF is rendered,
            // not when this object was built.
            paragraph.AddDateField("HH꞉mm - dd MMMM yyyy");
            paragraph.Format.Font.Size = 9;
            paragraph.Format.Alignment = ParagraphAlignment.Left;
            // Seven tabs followed by 15 spaces push the page counter toward the right side of the
            // footer.
            paragraph.AddTab();
            paragraph.AddTab();
            paragraph.AddTab();
            paragraph.AddTab();
            paragraph.AddTab();
            paragraph.AddTab();
            paragraph.AddTab();
            paragraph.AddSpace(15);
            // The page field and the page-count field are resolved at render time and give text
            // such as "2/5".
            paragraph.AddPageField();
            paragraph.AddText("/");
            paragraph.AddNumPagesField();


            // The body title reuses the resource behind the document Title property. It is green,
            // bold, 15 pt and centred, with 1 cm of space above and a 1 pt dark grey bottom
            // border.
            paragraph = section.AddParagraph();
            paragraph.AddText(Application.Current!.Resources["pdf_InfoTitle"]!.ToString()!);
            paragraph.Format.Font.Size = 15;
            paragraph.Format.Font.Bold = true;
            paragraph.Format.Font.Color = CaptionGreen;
            paragraph.Format.Alignment = ParagraphAlignment.Center;
            paragraph.Format.SpaceBefore = "1cm";
            paragraph.Format.Borders.Bottom = new MigraDocCore.DocumentObjectModel.Border { Width = "1pt", Color = Colors.DarkGray };


            // Create the table for Panel and Project details
            tableHead = section.AddTable();
            // Second table held in tableHead: two 4 cm columns, hidden borders and 3 pt of space
            // before.
            tableHead.Style = "Table";
            tableHead.Borders.Visible = false;
            tableHead.Borders.Width = 0.25;
            tableHead.Rows.LeftIndent = 0;
            tableHead.Format.SpaceBefore = 3d;

            // dummy column
            column = tableHead.AddColumn("4cm");
            column.Format.Alignment = ParagraphAlignment.Left;
            // dummy column
            column = tableHead.AddColumn("4cm");
            column.Format.Alignment = ParagraphAlignment.Left;


            //Create the table for project details

            tableDescr = section.AddTable();
            // Project details table. Its table-level borders are hidden, so only the cell bottom
            // borders turned on in FillContent are printed.
            tableDescr.Style = "Table";
            tableDescr.Borders.Visible = false;
            tableDescr.Borders.Width = 0.25;
            tableDescr.Rows.LeftIndent = 0;
            tableDescr.Format.SpaceBefore = 3d;

            column = tableDescr.AddColumn("4cm");
            column.Format.Alignment = ParagraphAlignment.Left;
            column = tableDescr.AddColumn("12cm");
            column.Format.Alignment = ParagraphAlignment.Left;


            //Create the table for  details
            table = section.AddTable();
            // Border colour TableBorder, with 0.25 pt inner lines and 0.5 pt outer left and right
            // edges. The six centred 3 cm columns make 18 cm. Every MergeRight in FillContent
            // counts against these six columns, so MergeRight = 5 spans the full width and
            // MergeRight = 2 spans half.
            table.Style = "Table";
            table.Borders.Color = TableBorder;
            table.Borders.Width = 0.25;
            table.Borders.Left.Width = 0.5;
            table.Borders.Right.Width = 0.5;
            table.Rows.LeftIndent = 0;

            column = table.AddColumn("3cm");
            column.Format.Alignment = ParagraphAlignment.Center;
            column = table.AddColumn("3cm");
            column.Format.Alignment = ParagraphAlignment.Center;
            column = table.AddColumn("3cm");
            column.Format.Alignment = ParagraphAlignment.Center;
            column = table.AddColumn("3cm");
            column.Format.Alignment = ParagraphAlignment.Center;
            column = table.AddColumn("3cm");
            column.Format.Alignment = ParagraphAlignment.Center;
            column = table.AddColumn("3cm");
            column.Format.Alignment = ParagraphAlignment.Center;

        }

        /// <summary>
        /// Replaces every "%d" in inVal with num and copies all other characters unchanged. For
        /// example, ("Loop %d", "3") gives "Loop 3". A '%' before any other character, or at the
        /// very end, is kept, so "50%" stays "50%" and "%%d" becomes "%" followed by num. An empty
        /// inVal returns an empty string.
        /// </summary>
        private string SubstituteWithNumber(string inVal, string num)
        {
            string outVal = "";

            for (int i = 0; i < inVal.Length; i++)
            {
                // The bound i < Length - 1 makes sure inVal[i + 1] exists. A '%' in the final
                // position falls through to the plain copy.
                if (inVal[i] == '%' && i < inVal.Length - 1)
                {
                    if (inVal[i + 1] == 'd')
                    {
                        outVal += num;
                        // Skips the 'd' so that it is not copied after the inserted number.
                        i++;
                    }
                    else
                        outVal += inVal[i].ToString();
                }
                else
                    outVal += inVal[i].ToString();
            }

            return outVal;
        }

        /// <summary>
        /// Fills tableDescr and the main grid from shared state only. Device counts, consumption,
        /// lengths and battery values come from MainWindow.AllDevices, display modes from
        /// ObjViewModelLoopCalc, and per-loop results from ModelLoopCalc.PrevCalcResults. The grid
        /// gets, in order: the loop summary, consumption and battery hours, the capacity
        /// calculation, one block per loop listing its devices, and a totals block. A null shared
        /// object or a missing resource key throws an exception.
        /// </summary>
        private void FillContent(string fileName, string panelName, bool bosec)
        {
            // Rows with hidden borders act as vertical spacers between the label rows of the
            // details table.
            var row = tableDescr!.AddRow();
            row.Borders.Visible = false;

            row = tableDescr.AddRow();
            row.Cells[0].AddParagraph(Application.Current!.Resources["pdf_ProjectName"]!.ToString()!);
            row.Cells[0].Format.Font.Bold = true;
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            // The project-name cell shows fileName exactly as passed, with no trimming or path
            // handling.
            row.Cells[1].AddParagraph(fileName);

            row = tableDescr.AddRow();
            row.Borders.Visible = false;

            row = tableDescr.AddRow();
            row.Cells[0].AddParagraph(Application.Current!.Resources["pdf_PanelName"]!.ToString()!);
            row.Cells[0].Format.Font.Bold = true;
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[1].AddParagraph(panelName);

            row = tableDescr.AddRow();
            row.Borders.Visible = false;

            row = tableDescr.AddRow();
            row.Cells[0].AddParagraph(Application.Current!.Resources["pdf_PanelSiteLoc"]!.ToString()!);
            row.Cells[0].Format.Font.Bold = true;
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            // No text goes into this cell. Its visible bottom border leaves an underlined blank
            // field, and the company, reporter and notes rows below use the same pattern.
            row.Cells[1].Borders.Bottom.Visible = true;

            row = tableDescr.AddRow();
            row.Borders.Visible = false;

            row = tableDescr.AddRow();
            row.Cells[0].AddParagraph(Application.Current!.Resources["pdf_CompanyName"]!.ToString()!);
            row.Cells[0].Format.Font.Bold = true;
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[1].Borders.Bottom.Visible = true;

            row = tableDescr.AddRow();
            row.Borders.Visible = false;

            row = tableDescr.AddRow();
            row.Cells[0].AddParagraph(Application.Current!.Resources["pdf_Reporter"]!.ToString()!);
            row.Cells[0].Format.Font.Bold = true;
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[1].Borders.Bottom.Visible = true;


            row = tableDescr.AddRow();
            row.Borders.Visible = false;


            row = tableDescr.AddRow();
            row.Cells[0].AddParagraph(Application.Current!.Resources["pdf_Notes"]!.ToString()!);
            row.Cells[0].Format.Font.Bold = true;
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[1].Borders.Bottom.Visible = true;


            row = tableDescr.AddRow();
            row.Borders.Visible = false;


            // Header

            row = table!.AddRow();
            // Caption row: MergeRight = 5 joins cells 0–5 into one shaded cell across the full
            // width, with 5 pt padding above and below.
            row.Cells[0].AddParagraph(Application.Current!.Resources["pdf_PanelConf"]!.ToString()!);
            row.Cells[0].Format.Font.Bold = true;
            row.Cells[0].Shading.Color = TableGray;
            row.Cells[0].Format.Alignment = ParagraphAlignment.Center;
            row.Cells[0].MergeRight = 5;
            row.TopPadding = 5;
            row.BottomPadding = 5;

            row = table.AddRow();
            // Column headings for the loop summary. Cell 5 gets a second paragraph with the class
            // A text when _displayClassNr is "0" and the class B text when it is "1". Any other
            // value leaves only the length heading.
            row.Format.Font.Bold = true;
            row.Cells[0].AddParagraph(Application.Current!.Resources["cap_Loop"]!.ToString()! + " №");
            row.Cells[1].AddParagraph(Application.Current!.Resources["pdf_TotalDev"]!.ToString()!);
            row.Cells[2].AddParagraph(Application.Current!.Resources["pdf_Consumption"]!.ToString()! + " [mA]");
            row.Cells[3].AddParagraph(Application.Current!.Resources["full_CS"]!.ToString()!);
            row.Cells[4].AddParagraph(Application.Current!.Resources["full_Rc"]!.ToString()!);
            row.Cells[5].AddParagraph(Application.Current!.Resources["full_LL"]!.ToString()!);
            // Negative indents of 2 mm on each side give the heading text 4 mm more width than the
            // 3 cm column.
            row.Cells[5].Format.LeftIndent = "-2.0mm";
            row.Cells[5].Format.RightIndent = "-2.0mm";
            if (MainWindow.ObjViewModelLoopCalc!._displayClassNr == "0")
            {
                row.Cells[5].AddParagraph(Application.Current!.Resources["pdf_ClassA"]!.ToString()!);
                row.Cells[5].Format.Alignment = ParagraphAlignment.Center;
            }
            else if (MainWindow.ObjViewModelLoopCalc._displayClassNr == "1")
            {
                row.Cells[5].AddParagraph(Application.Current!.Resources["pdf_ClassB"]!.ToString()!);
                row.Cells[5].Format.Alignment = ParagraphAlignment.Center;
            }
            // All six headings are vertically centred so that one-line and two-line cells line up.
            row.BottomPadding = 1;
            row.Cells[5].VerticalAlignment = VerticalAlignment.Center;
            row.Cells[4].VerticalAlignment = VerticalAlignment.Center;
            row.Cells[3].VerticalAlignment = VerticalAlignment.Center;
            row.Cells[2].VerticalAlignment = VerticalAlignment.Center;
            row.Cells[1].VerticalAlignment = VerticalAlignment.Center;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Center;

            row = table.AddRow();
            // Panel row. With bosec, the panel name spans cells 0–2 right aligned, and the
            // lbl_BOSEC text spans cells 3–5 in bold italic. Without bosec, the name spans all six
            // cells centred.
            row.Cells[0].AddParagraph(panelName);
            row.Cells[0].Format.Font.Bold = true;
            row.Cells[0].MergeRight = (bosec) ? 2 : 5;
            row.Cells[0].Format.Alignment = (bosec) ? ParagraphAlignment.Right : ParagraphAlignment.Center; ;
            row.Cells[0].Shading.Color = TableGray;
            row.Cells[0].Borders.Left.Visible = true;
            row.Cells[0].Borders.Right.Visible = false;
            if (bosec)
            {
                var para = row.Cells[3].AddParagraph(Application.Current!.Resources["lbl_BOSEC"]!.ToString()!);
                row.Cells[3].Format.Font.Bold = true;
                row.Cells[3].Format.Font.Italic = true;
                row.Cells[3].MergeRight = 2;
                para.Format.Alignment = ParagraphAlignment.Left;
                row.Cells[3].Shading.Color = TableGray;
            }            
            // These border settings run in both cases. Without bosec, cells 3 and 5 are covered by
            // the merge from cell 0.
            row.Cells[3].Borders.Left.Visible = false;
            row.Cells[5].Borders.Right.Visible = true;
            row.Borders.Visible = false;

            // Number of loops shown: PanelType 0 gives 8, 1 gives 4 and 2 gives 2, and any other
            // value keeps the default of 8. The same lim bounds the device configuration loop
            // below and sets the number in the totals caption.
            int lim = 8;

            if (MainWindow.AllDevices.PanelType == 0)
                lim = 8;
            else if (MainWindow.AllDevices.PanelType == 1)
                lim = 4;
            else if (MainWindow.AllDevices.PanelType == 2)
                lim = 2;

            // Set when a loop's last calculation result counts as an error: loops 1–4 set redPanel
            // and loops 5–8 set redExtender. They turn the panel total, the extender total and the
            // overall consumption red.
            bool redPanel = false;
            bool redExtender = false;
                
            // i is the 1-based loop number, so every per-loop array is read at index i - 1.
            for (var i = 1; i <= lim; i++)
            {

                // An extender caption row is inserted before loop 5, which only happens when lim
                // is 8.
                if (i == 5)
                {
                    row = table.AddRow();
                    row.Cells[0].AddParagraph(Application.Current!.Resources["per_Extender"]!.ToString()!);
                    row.Cells[0].Format.Font.Bold = true;
                    row.Cells[0].MergeRight = 5;
                    row.Cells[0].Shading.Color = TableGray;
                }

                row = table.AddRow();

                row.Cells[0].AddParagraph(Application.Current!.Resources["cap_Loop"]!.ToString()! + " " + i);
                // Consumption is printed without decimals, so for example 12.6 prints as "13".
                row.Cells[2].AddParagraph($"{MainWindow.AllDevices.Consumption[i - 1]:0}");

                // A loop with no devices gets "\" in cells 1 and 3–5 and keeps only its number and
                // consumption. Otherwise, which cells are filled depends on _displayInputNr; a
                // value other than "0", "1" or "2" leaves cells 3–5 empty.
                if (MainWindow.AllDevices.CountAllDevices[i - 1] > 0)
                {
                    row.Cells[1].AddParagraph(MainWindow.AllDevices.CountAllDevices[i - 1].ToString());

                    // Mode "0": cell 3 shows CrossSecInput and cell 4 shows "\". Cell 5 shows
                    // LoopLenD1 or LoopLenD2, picked by _displayClassNr, when that value is
                    // positive, and "\" otherwise. A cross-section of zero or less puts "\" in
                    // cells 3–5.
                    if (MainWindow.ObjViewModelLoopCalc!._displayInputNr == "0")
                    {
                        if (MainWindow.AllDevices.CrossSecInput[i - 1] > 0)
                        {
                            row.Cells[3].AddParagraph(MainWindow.AllDevices.CrossSecInput[i - 1].ToString());
                            row.Cells[4].AddParagraph("\\");

                            if (MainWindow.ObjViewModelLoopCalc._displayClassNr == "0" && MainWindow.AllDevices.LoopLenD1[i - 1] > 0)
                            {
                                row.Cells[5].AddParagraph(MainWindow.AllDevices.LoopLenD1[i - 1].ToString());

                            }
                            else if (MainWindow.ObjViewModelLoopCalc._displayClassNr == "1" && MainWindow.AllDevices.LoopLenD2[i - 1] > 0)
                            {
                                row.Cells[5].AddParagraph(MainWindow.AllDevices.LoopLenD2[i - 1].ToString());

                            }
                            else
                            {
                                row.Cells[5].AddParagraph("\\");
                            }
                        }
                        else
                        {
                            row.Cells[3].AddParagraph("\\");
                            row.Cells[4].AddParagraph("\\");
                            row.Cells[5].AddParagraph("\\");
                        }
                    }
                    else if (MainWindow.ObjViewModelLoopCalc._displayInputNr == "1")
                    {
                        // Mode "1" follows the same scheme as mode "0", with RcInput in cell 4 and
                        // "\" in cell 3.
                        if (MainWindow.AllDevices.RcInput[i - 1] > 0)
                        {
                            row.Cells[4].AddParagraph(MainWindow.AllDevices.RcInput[i - 1].ToString());
                            row.Cells[3].AddParagraph("\\");

                            if (MainWindow.ObjViewModelLoopCalc._displayClassNr == "0" && MainWindow.AllDevices.LoopLenD1[i - 1] > 0)
                            {
                                row.Cells[5].AddParagraph(MainWindow.AllDevices.LoopLenD1[i - 1].ToString());
                            }
                            else if (MainWindow.ObjViewModelLoopCalc._displayClassNr == "1" && MainWindow.AllDevices.LoopLenD2[i - 1] > 0)
                            {
                                row.Cells[5].AddParagraph(MainWindow.AllDevices.LoopLenD2[i - 1].ToString());
                            }
                            else
                            {
                                row.Cells[5].AddParagraph("\\");
                            }
                        }
                        else
                        {
                            row.Cells[4].AddParagraph("\\");
                            row.Cells[3].AddParagraph("\\");
                            row.Cells[5].AddParagraph("\\");
                        }
                    }
                    else if (MainWindow.ObjViewModelLoopCalc._displayInputNr == "2")
                    {
                        // Mode "2": cell 4 always shows "\". Cell 5 shows LoopLenInput, and cell 3
                        // shows CrossSecD1 whatever _displayClassNr is. A length of zero or less
                        // puts "\" in both cells, and a CrossSecD1 of zero or less puts "\" in
                        // cell 3.
                        row.Cells[4].AddParagraph("\\");

                        if (MainWindow.AllDevices.LoopLenInput[i - 1] > 0)
                        {
                            row.Cells[5].AddParagraph(MainWindow.AllDevices.LoopLenInput[i - 1].ToString());


                            if (MainWindow.AllDevices.CrossSecD1[i - 1] > 0)
                            {
                                row.Cells[3].AddParagraph(MainWindow.AllDevices.CrossSecD1[i - 1].ToString());

                            }
                            else
                            {
                                row.Cells[3].AddParagraph("\\");
                            }
                        }
                        else
                        {
                            row.Cells[3].AddParagraph("\\");
                            row.Cells[5].AddParagraph("\\");
                        }
                    }
                }
                else
                {
                    row.Cells[1].AddParagraph("\\");
                    row.Cells[3].AddParagraph("\\");
                    row.Cells[4].AddParagraph("\\");
                    row.Cells[5].AddParagraph("\\");
                }


                // NO_ERROR and ERROR_NO_DEVICES both keep the row black. Any other result turns
                // the whole row red and flags the panel half (loops 1–4) or the extender half
                // (loops 5–8).
                if (ModelLoopCalc.PrevCalcResults[i - 1] == ModelHardware.AllCalcResults.NO_ERROR || ModelLoopCalc.PrevCalcResults[i - 1] == ModelHardware.AllCalcResults.ERROR_NO_DEVICES)
                {
                    row.Format.Font.Color = Colors.Black;
                }
                else
                {
                    row.Format.Font.Color = Colors.Red;
                    if (i <= 4)
                        redPanel = true;
                    else if (i > 4 && i <= 8)
                        redExtender = true;
                }
            }

            // Spacer row before the block of consumption totals and battery hours.
            row = table.AddRow();
            row.Borders.Visible = false;


            row = table.AddRow();
            // Two captions side by side: panel consumption over cells 0–2 and required hours over
            // cells 3–5.
            row.Cells[0].AddParagraph(Application.Current!.Resources["pdf_PanelsConsum"]!.ToString()!);
            row.Cells[0].Format.Font.Bold = true;
            row.Cells[0].Format.Alignment = ParagraphAlignment.Center;
            row.Cells[0].MergeRight = 2;
            row.Cells[0].Shading.Color = TableGray;

            row.Cells[3].AddParagraph(Application.Current!.Resources["pdf_ReqHours"]!.ToString()!);
            row.Cells[3].Format.Font.Bold = true;
            row.Cells[3].Format.Alignment = ParagraphAlignment.Center;
            row.Cells[3].MergeRight = 2;
            row.Cells[3].Shading.Color = TableGray;

            row = table.AddRow();
            row.Borders.Visible = true;
            // Panel consumption total. The label spans cells 0–1 right aligned, and the value in
            // cell 2 has two decimals, so 0.4567 prints as "0.46 A". The borders between label and
            // value are hidden so the two read as one field.
            row.Cells[0].AddParagraph(Application.Current!.Resources["lbl_ConsumptionTotalPan"]!.ToString()!);
            row.Cells[0].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[0].MergeRight = 1;
            row.Cells[0].Borders.Right.Visible = false;
            row.Cells[1].Borders.Right.Visible = false;
            row.Cells[2].AddParagraph($"{MainWindow.AllDevices.ConsumptionTotalPan:0.00} A");
            row.Cells[2].Format.Font.Bold = true;
            row.Cells[2].Format.Alignment = ParagraphAlignment.Center;
            row.Cells[2].Borders.Left.Visible = false;
            if (redPanel)
            {
                row.Cells[2].Format.Font.Color = Colors.Red;
            }


            // The three battery labels are set at 7 pt with their bottom borders hidden, so each
            // label visually joins the value cell in the next row.
            row.Cells[3].AddParagraph(Application.Current!.Resources["bat_DutyTime"]!.ToString()!);
            row.Cells[3].Format.Font.Size = 7;
            row.Cells[3].Format.Alignment = ParagraphAlignment.Center;
            row.Cells[3].Borders.Bottom.Visible = false;
            row.Cells[4].AddParagraph(Application.Current!.Resources["bat_FireTime"]!.ToString()!);
            row.Cells[4].Format.Font.Size = 7;
            row.Cells[4].Format.Alignment = ParagraphAlignment.Center;
            row.Cells[4].Borders.Bottom.Visible = false;
            row.Cells[5].AddParagraph(Application.Current!.Resources["pdf_BattCapacity"]!.ToString()!);
            row.Cells[5].Format.Font.Size = 7;
            row.Cells[5].Format.Alignment = ParagraphAlignment.Center;
            row.Cells[5].Borders.Bottom.Visible = false;

            // Without an extender (PanelType other than 0) there is no second total, so cells 0–2
            // merge down into the next row and are vertically centred.
            if (MainWindow.AllDevices.PanelType != 0)
            {
                row.Cells[0].MergeDown = 1;
                row.Cells[1].MergeDown = 1;
                row.Cells[2].MergeDown = 1;

                row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
                row.Cells[1].VerticalAlignment = VerticalAlignment.Center;
                row.Cells[2].VerticalAlignment = VerticalAlignment.Center;
            }

            row = table.AddRow();
            row.Cells[0].MergeRight = 1;
            row.Cells[0].Borders.Right.Visible = false;
            row.Cells[1].Borders.Right.Visible = false;
            row.Cells[2].Borders.Left.Visible = false;


            // Only PanelType 0 prints the extender total. It is parsed from the view model's
            // display string with double.Parse, which uses the current culture and throws a
            // FormatException on non-numeric text.
            if (MainWindow.AllDevices.PanelType == 0)
            {
                row.Cells[0].AddParagraph(Application.Current!.Resources["lbl_ConsumptionTotalExt"]!.ToString()!);
                row.Cells[0].Format.Alignment = ParagraphAlignment.Right;

                row.Cells[2].AddParagraph($"{double.Parse(MainWindow.ObjViewModelLoopCalc!._displayConsumptionTotalExt):0.00} A");
                row.Cells[2].Format.Font.Bold = true;
                row.Cells[2].Format.Alignment = ParagraphAlignment.Center;
                if (redExtender)
                {
                    row.Cells[2].Format.Font.Color = Colors.Red;
                }

            }

            // InputsBattery[0] and InputsBattery[2] are printed as hours and OneBattCapacity as
            // Ah, using default ToString formatting, in the cells under their labels.
            row.Cells[3].AddParagraph(MainWindow.AllDevices.InputsBattery[0] + " h");  //dutyTime,
            row.Cells[3].Format.Font.Bold = true;
            row.Cells[3].Format.Alignment = ParagraphAlignment.Center;

            row.Cells[4].AddParagraph(MainWindow.AllDevices.InputsBattery[2] + " h"); //fireTime
            row.Cells[4].Format.Font.Bold = true;
            row.Cells[4].Format.Alignment = ParagraphAlignment.Center;

            row.Cells[5].AddParagraph(MainWindow.AllDevices.OneBattCapacity + " Ah");  //capacity
            row.Cells[5].Format.Font.Bold = true;
            row.Cells[5].Format.Alignment = ParagraphAlignment.Center;

            row = table.AddRow();
            row.Borders.Visible = false;

            // Capacity block, whose width follows PanelType. Type 0 uses all six columns, with the
            // panel in cells 0–2 and the extender in cells 3–5. Type 1 uses cells 0–2 and hides
            // the borders of cells 3–5. Type 2 uses only cell 0 and hides the borders of cells
            // 1–5. The three rows after this one repeat the same hiding so the block keeps one
            // width.
            row = table.AddRow();
            row.Cells[0].AddParagraph(Application.Current!.Resources["pdf_CapacityCalc"]!.ToString()!);
            row.Cells[0].Format.Font.Bold = true;
            row.Cells[0].Format.Alignment = ParagraphAlignment.Center;
            row.Cells[0].Shading.Color = TableGray;

            if (MainWindow.AllDevices.PanelType == 0)
            {
                row.Cells[0].MergeRight = 5;
            }
            else if (MainWindow.AllDevices.PanelType == 1)
            {
                row.Cells[0].MergeRight = 2;
                for (int i = 3; i <= 5; i++)
                {
                    row.Cells[i].Borders.Visible = false;
                }
            }
            else if (MainWindow.AllDevices.PanelType == 2)
            {
                for (int i = 1; i <= 5; i++)
                {
                    row.Cells[i].Borders.Visible = false;
                }
            }

            row = table.AddRow();
            row.Cells[0].Format.Font.Bold = true;
            row.Cells[0].Format.Alignment = ParagraphAlignment.Center;

            // The panel caption includes the panel name in parentheses and spans cells 0–2, except
            // for PanelType 2, where only cell 0 is shown.
            if (MainWindow.AllDevices.PanelType != 2)
            {
                row.Cells[0].AddParagraph(Application.Current!.Resources["per_Panel"]!.ToString()! + $" ({panelName})");
                row.Cells[0].MergeRight = 2;
            }
            else
            {
                row.Cells[0].AddParagraph(Application.Current!.Resources["per_Panel"]!.ToString()!);
            }

            // The extender caption appears only for PanelType 0, matching the two-half layout
            // chosen above.
            if (MainWindow.AllDevices.PanelType == 0)
            {
                row.Cells[3].AddParagraph(Application.Current!.Resources["per_Extender"]!.ToString()!);
                row.Cells[3].Format.Font.Bold = true;
                row.Cells[3].Format.Alignment = ParagraphAlignment.Center;
                row.Cells[3].MergeRight = 2;
            }

            if (MainWindow.AllDevices.PanelType == 1)
            {
                for (int i = 3; i <= 5; i++)
                {
                    row.Cells[i].Borders.Visible = false;
                }
            }
            else if (MainWindow.AllDevices.PanelType == 2)
            {
                for (int i = 1; i <= 5; i++)
                {
                    row.Cells[i].Borders.Visible = false;
                }
            }


            row = table.AddRow();
            row.Cells[0].AddParagraph(Application.Current!.Resources["pdf_CalcCapacity"]!.ToString()!);
            row.Cells[0].Format.Alignment = ParagraphAlignment.Center;
            row.Cells[0].Borders.Bottom.Visible = false;
         
            // Module and accumulator headings appear for PanelType 0 and 1. PanelType 2 shows only
            // the capacity column.
            if (MainWindow.AllDevices.PanelType != 2)
            {
                row.Cells[1].AddParagraph(Application.Current!.Resources["bat_Modules"]!.ToString()!);
                row.Cells[1].Format.Alignment = ParagraphAlignment.Center;
                row.Cells[1].Format.SpaceBefore = "1.3mm";
                row.Cells[1].Borders.Bottom.Visible = false;

                row.Cells[2].AddParagraph(Application.Current!.Resources["bat_PS72Accums"]!.ToString()!);
                row.Cells[2].Format.Alignment = ParagraphAlignment.Center;
                row.Cells[2].Borders.Bottom.Visible = false;

            }

            // For PanelType 0, cells 3–5 repeat the three panel headings for the extender half.
            if (MainWindow.AllDevices.PanelType == 0)
            {
                row.Cells[3].AddParagraph(Application.Current!.Resources["pdf_CalcCapacity"]!.ToString()!);
                row.Cells[3].Format.Alignment = ParagraphAlignment.Center;
                row.Cells[3].Borders.Bottom.Visible = false;

                row.Cells[4].AddParagraph(Application.Current!.Resources["bat_Modules"]!.ToString()!);
                row.Cells[4].Format.Alignment = ParagraphAlignment.Center;
                row.Cells[4].Format.SpaceBefore = "1.3mm";
                row.Cells[4].Borders.Bottom.Visible = false;

                row.Cells[5].AddParagraph(Application.Current!.Resources["bat_PS72Accums"]!.ToString()!);
                row.Cells[5].Format.Alignment = ParagraphAlignment.Center;
                row.Cells[5].Borders.Bottom.Visible = false;
            }

            if (MainWindow.AllDevices.PanelType == 1)
            {
                for (int i = 3; i <= 5; i++)
                {
                    row.Cells[i].Borders.Visible = false;
                }
            }
            else if (MainWindow.AllDevices.PanelType == 2)
            {
                for (int i = 1; i <= 5; i++)
                {
                    row.Cells[i].Borders.Visible = false;
                }
            }


            row = table.AddRow();
            // The panel capacity, BattCapacityCalc[0], is always printed in Ah. The module and
            // accumulator counts at index 0 follow for PanelType 0 and 1.
            row.Cells[0].AddParagraph(MainWindow.AllDevices.BattCapacityCalc[0].ToString() + " Ah");
            row.Cells[0].Format.Font.Bold = true;
            row.Cells[0].Format.Alignment = ParagraphAlignment.Center;

            if (MainWindow.AllDevices.PanelType != 2)
            {
                row.Cells[1].AddParagraph(MainWindow.AllDevices.BattModulesCalc[0].ToString());
                row.Cells[1].Format.Font.Bold = true;
                row.Cells[1].Format.Alignment = ParagraphAlignment.Center;
                row.Cells[2].AddParagraph(MainWindow.AllDevices.BattAccumPS72Calc[0].ToString());
                row.Cells[2].Format.Font.Bold = true;
                row.Cells[2].Format.Alignment = ParagraphAlignment.Center;

            }

            if (MainWindow.AllDevices.PanelType == 0)
            {
                // The extender capacity comes from the display array
                // ObjViewModelBattery.displayCalcCapacity[1]. The extender's module and
                // accumulator counts come from index 1 of the AllDevices arrays.
                row.Cells[3].AddParagraph(MainWindow.ObjViewModelBattery.displayCalcCapacity[1] + " Ah");
                row.Cells[3].Format.Font.Bold = true;
                row.Cells[3].Format.Alignment = ParagraphAlignment.Center;

                row.Cells[4].AddParagraph(MainWindow.AllDevices.BattModulesCalc[1].ToString());
                row.Cells[4].Format.Font.Bold = true;
                row.Cells[4].Format.Alignment = ParagraphAlignment.Center;

                row.Cells[5].AddParagraph(MainWindow.AllDevices.BattAccumPS72Calc[1].ToString());
                row.Cells[5].Format.Font.Bold = true;
                row.Cells[5].Format.Alignment = ParagraphAlignment.Center;
            }

            if (MainWindow.AllDevices.PanelType == 1)
            {
                for (int i = 3; i <= 5; i++)
                {
                    row.Cells[i].Borders.Visible = false;
                }
            }
            else if (MainWindow.AllDevices.PanelType == 2)
            {
                for (int i = 1; i <= 5; i++)
                {
                    row.Cells[i].Borders.Visible = false;
                }
            }


            // Device configuration
            int[] types = new int[80];
            // types, declared just above, sums each device type over all listed loops in fixed
            // slots: detectors 0–9, modules 10–31, accessories 32–35 and sounders 36–79, since 10
            // + 22 + 4 + 44 = 80. totalLength, consumSum and devicesInLoopSum collect the per-loop
            // figures for the final totals row.
            int totalLength = 0;
            int typeIndex = 0;
            double consumSum = 0;
            int devicesInLoopSum = 0;
            for (int i = 1; i <= lim; i++)
            {
                // typeIndex restarts at 0 for each loop. It advances once per type, including
                // types with a zero count, so each slot always maps to the same type.
                typeIndex = 0;

                // A loop with zero devices and a zero CounterAccessories[i - 1, 1] gets no block
                // and adds nothing to types or to the sums.
                if (MainWindow.AllDevices.CountAllDevices[i - 1] == 0
                    && MainWindow.AllDevices.CounterAccessories[i - 1, 1] == 0
                )
                    continue;

                row = table.AddRow();
                row.Borders.Visible = false;

                row = table.AddRow();
                // The caption is pdf_LoopConfiguration with "%d" replaced by the loop number, so
                // loop 3 puts "3" where "%d" stands.
                row.Cells[0].AddParagraph(SubstituteWithNumber(Application.Current!.Resources["pdf_LoopConfiguration"]!.ToString()!, i.ToString()));
                row.Cells[0].Format.Font.Bold = true;
                row.Cells[0].Format.Alignment = ParagraphAlignment.Center;
                row.Cells[0].MergeRight = 5;
                row.Cells[0].Shading.Color = TableGray;

                row = table.AddRow();
                row.Cells[0].AddParagraph(Application.Current!.Resources["pdf_LoopDetails"]!.ToString()!);
                row.Cells[0].Format.Font.Bold = true;
                row.Cells[0].MergeRight = 2;
                row.Cells[0].Format.Alignment = ParagraphAlignment.Center;

                row.Cells[3].AddParagraph(Application.Current!.Resources["pdf_TotalQty"]!.ToString()!);
                row.Cells[3].Format.Font.Bold = true;
                row.Cells[3].Format.Alignment = ParagraphAlignment.Center;

                row.Cells[4].AddParagraph(Application.Current!.Resources["pdf_TotalConsum"]!.ToString()! + " [mA]");
                row.Cells[4].Format.Font.Bold = true;
                row.Cells[4].Format.LeftIndent = "-2.0mm";
                row.Cells[4].Format.RightIndent = "-2.0mm";
                row.Cells[4].Format.Alignment = ParagraphAlignment.Center;

                row.Cells[5].AddParagraph(Application.Current!.Resources["cap_LoopLength"]!.ToString()! + " [m]");
                row.Cells[5].Format.Font.Bold = true;
                row.Cells[5].Format.LeftIndent = "-2.0mm";
                row.Cells[5].Format.RightIndent = "-2.0mm";
                row.Cells[5].Format.Alignment = ParagraphAlignment.Center;

                if (MainWindow.ObjViewModelLoopCalc!._displayClassNr == "0")
                {
                    row.Cells[5].AddParagraph(Application.Current!.Resources["pdf_ClassA"]!.ToString()!);
                    row.Cells[5].Format.Alignment = ParagraphAlignment.Center;
                }
                else if (MainWindow.ObjViewModelLoopCalc._displayClassNr == "1")
                {
                    row.Cells[5].AddParagraph(Application.Current!.Resources["pdf_ClassB"]!.ToString()!);
                    row.Cells[5].Format.Alignment = ParagraphAlignment.Center;
                }


                row = table.AddRow();
                // Summary row: "Loop i - " followed by the result text. Results counted as good
                // use the key at AllCalcResults_Strings[0]. Other results index that array by the
                // enum's numeric value, so the array order must follow the enum.
                var para = row.Cells[0].AddParagraph(Application.Current!.Resources["cap_Loop"]!.ToString()! + " " + i + " - ");
                if (ModelLoopCalc.PrevCalcResults[i - 1] == ModelHardware.AllCalcResults.NO_ERROR || ModelLoopCalc.PrevCalcResults[i - 1] == ModelHardware.AllCalcResults.ERROR_NO_DEVICES)
                {
                    descr = Application.Current!.Resources[MainWindow.AllDevices.AllCalcResults_Strings[0]]!.ToString()!;
                }
                else
                {
                    descr = Application.Current!.Resources[MainWindow.AllDevices.AllCalcResults_Strings[(int)ModelLoopCalc.PrevCalcResults[i - 1]]]!.ToString()!;
                }


                // Formatting is chosen by comparing the resolved text with the index-0 text. Equal
                // text is printed black and not bold; any other text is printed red and bold.
                if (descr == Application.Current!.Resources[MainWindow.AllDevices.AllCalcResults_Strings[0]]!.ToString()!)
                {
                    para.AddFormattedText(descr, TextFormat.NotBold);
                    para.Format.Font.Color = Colors.Black;
                }
                else
                {
                    para.AddFormattedText(descr, TextFormat.Bold);
                    para.Format.Font.Color = Colors.Red;
                }


                row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
                row.Cells[0].Borders.Right.Visible = false;
                row.Cells[1].MergeRight = 1;

                // Count shown for the loop: CountAllDevices minus CountDevPerWEA, plus
                // CounterDetectors[i - 1, 9] and CounterAccessories[i - 1, 1]. For example, 20 − 4
                // + 1 + 2 = 19. The same value is added to devicesInLoopSum.
                int devLoop = MainWindow.AllDevices.CountAllDevices[i - 1] - MainWindow.AllDevices.CountDevPerWEA[i - 1]
                    + MainWindow.AllDevices.CounterDetectors[i - 1, 9] + MainWindow.AllDevices.CounterAccessories[i - 1, 1];

                row.Cells[3].AddParagraph(devLoop.ToString());
                row.Cells[3].Format.Alignment = ParagraphAlignment.Right;
                devicesInLoopSum += devLoop;

                row.Cells[4].AddParagraph($"{MainWindow.AllDevices.Consumption[i - 1]:0}");
                row.Cells[4].Format.Alignment = ParagraphAlignment.Right;
                consumSum += MainWindow.AllDevices.Consumption[i - 1];
                if (ModelLoopCalc.PrevCalcResults[i - 1] != ModelHardware.AllCalcResults.NO_ERROR && ModelLoopCalc.PrevCalcResults[i - 1] != ModelHardware.AllCalcResults.ERROR_NO_DEVICES)
                {
                    row.Cells[4].Format.Font.Color = Colors.Red;
                }
                row.Cells[5].Format.Alignment = ParagraphAlignment.Right;
                // A 2 pt bottom border separates the loop's summary row from its device rows.
                row.Borders.Bottom.Width = 2;

                // In loop-length input mode the length entered by the user is shown and summed. In
                // the other modes the computed length for the chosen class is used. A zero or
                // missing length prints "0" and adds nothing to totalLength.
                if (MainWindow.ObjViewModelLoopCalc!._displayInputNr == "2")
                {
                    if (MainWindow.AllDevices.LoopLenInput[i - 1] > 0)
                    {
                        row.Cells[5].AddParagraph(MainWindow.AllDevices.LoopLenInput[i - 1].ToString());
                        totalLength += MainWindow.AllDevices.LoopLenInput[i - 1];
                    }
                    else
                        row.Cells[5].AddParagraph("0");

                }
                else if (MainWindow.ObjViewModelLoopCalc!._displayClassNr == "0" && MainWindow.AllDevices.LoopLenD1[i - 1] > 0)
                {
                    row.Cells[5].AddParagraph(MainWindow.AllDevices.LoopLenD1[i - 1].ToString());
                    totalLength += MainWindow.AllDevices.LoopLenD1[i - 1];
                }
                else if (MainWindow.ObjViewModelLoopCalc!._displayClassNr == "1" && MainWindow.AllDevices.LoopLenD2[i - 1] > 0)
                {
                    row.Cells[5].AddParagraph(MainWindow.AllDevices.LoopLenD2[i - 1].ToString());
                    totalLength += MainWindow.AllDevices.LoopLenD2[i - 1];
                }
                else
                {
                    row.Cells[5].AddParagraph("0");
                }

                // One row per detector type with a nonzero count. The name comes from the resource
                // key in ArrayDetectors[n, 0] and the description from that key plus "_descr". The
                // slot is added to types before the zero check, so slot positions stay aligned.
                for (int n = 0; n < 10; n++)
                {

                    types[typeIndex++] += MainWindow.AllDevices.CounterDetectors[i - 1, n];

                    if (MainWindow.AllDevices.CounterDetectors[i - 1, n] == 0)
                        continue;

                    row = table.AddRow();
                    row.Cells[0].AddParagraph(Application.Current!.Resources[MainWindow.AllDevices.ArrayDetectors[n, 0]]!.ToString()!);
                    row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
                    descr = MainWindow.AllDevices.ArrayDetectors[n, 0] + "_descr";

                    row.Cells[1].AddParagraph(Application.Current!.Resources[descr]!.ToString()!);
                    row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                    row.Cells[1].MergeRight = 1;

                    row.Cells[3].AddParagraph(MainWindow.AllDevices.CounterDetectors[i - 1, n].ToString());
                    row.Cells[3].Format.Alignment = ParagraphAlignment.Right;
                }


                // A blank row separates the detectors from the next group, but only when detectors
                // exist and some module, accessory or sounder follows them.
                if (MainWindow.AllDevices.CountDetectors[i - 1] > 0)
                {
                    if (MainWindow.AllDevices.CountModules[i - 1] > 0
                        || MainWindow.AllDevices.CountAccessories[i - 1] > 0
                        || MainWindow.AllDevices.CountSounders[i - 1] > 0)
                    {
                        row = table.AddRow();
                        row.Cells[1].MergeRight = 1;
                    }
                }




                // There are 22 module slots. At n = 18 and n = 19 the count comes from CounterWEA
                // columns 0 and 1 instead of CounterModules, both in types and in the printed
                // count; for example, n = 19 reads CounterWEA[i - 1, 1].
                for (int n = 0; n < 22; n++)
                {
                    if (n == 18 || n == 19)
                    {
                        types[typeIndex++] += MainWindow.AllDevices.CounterWEA[i - 1, n - 18];
                    }
                    else
                    {
                        types[typeIndex++] += MainWindow.AllDevices.CounterModules[i - 1, n];
                    }

                    if (MainWindow.AllDevices.CounterModules[i - 1, n] == 0)
                        continue;



                    row = table.AddRow();
                    row.Cells[0].AddParagraph(Application.Current!.Resources[MainWindow.AllDevices.ArrayModules[n, 0]]!.ToString()!);
                    row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
                    row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
                    descr = MainWindow.AllDevices.ArrayModules[n, 0] + "_descr";

                    row.Cells[1].AddParagraph(Application.Current!.Resources[descr]!.ToString()!);
                    row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                    row.Cells[1].MergeRight = 1;

                    if (n == 18 || n == 19)
                    {
                        row.Cells[3].AddParagraph(MainWindow.AllDevices.CounterWEA[i - 1, n - 18].ToString());
                    }
                    else
                    {
                        row.Cells[3].AddParagraph(MainWindow.AllDevices.CounterModules[i - 1, n].ToString());
                    }

                    row.Cells[3].Format.Alignment = ParagraphAlignment.Right;
                }

                // Four accessory slots, printed the same way as the detectors, with their counts
                // also summed into types.
                for (int n = 0; n < 4; n++)  //n - aksessuari
                {
                    types[typeIndex++] += MainWindow.AllDevices.CounterAccessories[i - 1, n];

                    if (MainWindow.AllDevices.CounterAccessories[i - 1, n] == 0)
                        continue;

                    row = table.AddRow();
                    row.Cells[0].AddParagraph(Application.Current!.Resources[MainWindow.AllDevices.ArrayAccessories[n, 0]]!.ToString()!);
                    row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
                    descr = MainWindow.AllDevices.ArrayAccessories[n, 0] + "_descr";

                    row.Cells[1].AddParagraph(Application.Current!.Resources[descr]!.ToString()!);
                    row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                    row.Cells[1].MergeRight = 1;

                    row.Cells[3].AddParagraph(MainWindow.AllDevices.CounterAccessories[i - 1, n].ToString());
                    row.Cells[3].Format.Alignment = ParagraphAlignment.Right;
                }

                // Blank row before the sounders when modules or accessories come before them.
                if (MainWindow.AllDevices.CountModules[i - 1] > 0
                    || MainWindow.AllDevices.CountAccessories[i - 1] > 0)
                {
                    if (MainWindow.AllDevices.CountSounders[i - 1] > 0)
                    {
                        row = table.AddRow();
                        row.Cells[1].MergeRight = 1;
                    }
                }





                // 44 sounder slots. Types whose ArraySounders[n, 1] is "LOW" get the snd_LowVolume
                // text appended after " - ".
                for (int n = 0; n < 44; n++)
                {
                    types[typeIndex++] += MainWindow.AllDevices.CounterSounders[i - 1, n];

                    if (MainWindow.AllDevices.CounterSounders[i - 1, n] == 0)
                        continue;

                    row = table.AddRow();
                    row.Cells[0].AddParagraph(Application.Current!.Resources[MainWindow.AllDevices.ArraySounders[n, 0]]!.ToString()!);
                    row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
                    descr = MainWindow.AllDevices.ArraySounders[n, 0] + "_descr";

                    if (MainWindow.AllDevices.ArraySounders[n, 1] == "LOW")
                    {
                        row.Cells[1].AddParagraph(Application.Current!.Resources[descr]!.ToString()! + " - " + Application.Current!.Resources["snd_LowVolume"]!.ToString()!);
                    }
                    else
                    {
                        row.Cells[1].AddParagraph(Application.Current!.Resources[descr]!.ToString()!);
                    }
                    row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                    row.Cells[1].MergeRight = 1;

                    row.Cells[3].AddParagraph(MainWindow.AllDevices.CounterSounders[i - 1, n].ToString());
                    row.Cells[3].Format.Alignment = ParagraphAlignment.Right;
                }


            }


            // Spacer row, then the totals block covering every loop that got a block above.
            row = table.AddRow();
            row.Borders.Visible = false;

            row = table.AddRow();
            // The caption number is lim + 1, so eight shown loops give 9, placed where "%d"
            // appears in pdf_TotalConfiguration.
            row.Cells[0].AddParagraph(SubstituteWithNumber(Application.Current!.Resources["pdf_TotalConfiguration"]!.ToString()!, (lim + 1).ToString()));
            row.Cells[0].Format.Font.Bold = true;
            row.Cells[0].Format.Alignment = ParagraphAlignment.Center;
            row.Cells[0].MergeRight = 5;
            row.Cells[0].Shading.Color = TableGray;


            row = table.AddRow();
            row.Cells[0].AddParagraph(Application.Current!.Resources["pdf_AllLoops"]!.ToString()!);
            row.Cells[0].Format.Font.Bold = true;
            row.Cells[0].MergeRight = 2;
            row.Cells[0].Format.Alignment = ParagraphAlignment.Center;

            row.Cells[3].AddParagraph(Application.Current!.Resources["pdf_TotalQty"]!.ToString()!);
            row.Cells[3].Format.Font.Bold = true;
            row.Cells[3].Format.Alignment = ParagraphAlignment.Center;

            row.Cells[4].AddParagraph(Application.Current!.Resources["pdf_TotalConsum"]!.ToString()! + " [mA]");
            row.Cells[4].Format.Font.Bold = true;
            row.Cells[4].Format.LeftIndent = "-2.0mm";
            row.Cells[4].Format.RightIndent = "-2.0mm";
            row.Cells[4].Format.Alignment = ParagraphAlignment.Center;

            row.Cells[5].AddParagraph(Application.Current!.Resources["pdf_TotalLen"]!.ToString()!);
            row.Cells[5].Format.Font.Bold = true;
            row.Cells[5].Format.LeftIndent = "-2.0mm";
            row.Cells[5].Format.RightIndent = "-2.0mm";
            row.Cells[5].Format.Alignment = ParagraphAlignment.Center;

            if (MainWindow.ObjViewModelLoopCalc!._displayClassNr == "0")
            {
                row.Cells[5].AddParagraph(Application.Current!.Resources["pdf_ClassA"]!.ToString()!);
                row.Cells[5].Format.Alignment = ParagraphAlignment.Center;
            }
            else if (MainWindow.ObjViewModelLoopCalc._displayClassNr == "1")
            {
                row.Cells[5].AddParagraph(Application.Current!.Resources["pdf_ClassB"]!.ToString()!);
                row.Cells[5].Format.Alignment = ParagraphAlignment.Center;
            }

            row = table.AddRow();
            row.Cells[1].MergeRight = 1;

            // Sums collected in the loop above, so loops skipped there are not included. The
            // consumption is printed without decimals and turns red if either half was flagged
            // earlier.
            row.Cells[3].AddParagraph(devicesInLoopSum.ToString());
            row.Cells[3].Format.Alignment = ParagraphAlignment.Right;

            row.Cells[4].AddParagraph($"{consumSum:0}");
            row.Cells[4].Format.Alignment = ParagraphAlignment.Right;
            if (redPanel || redExtender)
            {
                row.Cells[4].Format.Font.Color = Colors.Red;
            }

            row.Cells[5].AddParagraph(totalLength.ToString());
            row.Cells[5].Format.Alignment = ParagraphAlignment.Right;
            row.Borders.Bottom.Width = 2;

            // Rebuilds the index within each group from the flat slot index. typeIndex counts up with
            // i and drops back to 0 at each group start, 0, 10, 32 and 36. For example, slot 12
            // becomes module 2 and slot 33 becomes accessory 1.
            typeIndex = 0;
            for (int i = 0; i < types.Length; i++)
            {
                typeIndex++;
                if (i == 0 || i == 10 || i == 32 || i == 36)
                {
                    typeIndex = 0;
                }

                // A type whose total across all listed loops is zero gets no row.
                if (types[i] == 0)
                    continue;

                row = table.AddRow();
                // The slot range selects the source array: below 10 is detectors, below 32
                // modules, below 36 accessories and the rest sounders. Slots 28 and 29 hold
                // CounterWEA sums but take their labels from ArrayModules entries 18 and 19.
                if (i < 10)
                {
                    row.Cells[0].AddParagraph(Application.Current!.Resources[MainWindow.AllDevices.ArrayDetectors[typeIndex, 0]]!.ToString()!);
                    descr = MainWindow.AllDevices.ArrayDetectors[typeIndex, 0] + "_descr";

                    row.Cells[1].AddParagraph(Application.Current!.Resources[descr]!.ToString()!);
                }
                else if (i < 32)
                {
                    row.Cells[0].AddParagraph(Application.Current!.Resources[MainWindow.AllDevices.ArrayModules[typeIndex, 0]]!.ToString()!);
                    descr = MainWindow.AllDevices.ArrayModules[typeIndex, 0] + "_descr";

                    row.Cells[1].AddParagraph(Application.Current!.Resources[descr]!.ToString()!);
                }
                else if (i < 36)
                {
                    row.Cells[0].AddParagraph(Application.Current!.Resources[MainWindow.AllDevices.ArrayAccessories[typeIndex, 0]]!.ToString()!);
                    descr = MainWindow.AllDevices.ArrayAccessories[typeIndex, 0] + "_descr";

                    row.Cells[1].AddParagraph(Application.Current!.Resources[descr]!.ToString()!);
                }
                else if (i < 80)
                {
                    row.Cells[0].AddParagraph(Application.Current!.Resources[MainWindow.AllDevices.ArraySounders[typeIndex, 0]]!.ToString()!);
                    descr = MainWindow.AllDevices.ArraySounders[typeIndex, 0] + "_descr";

                    if (MainWindow.AllDevices.ArraySounders[typeIndex, 1] == "LOW")
                    {
                        row.Cells[1].AddParagraph(Application.Current!.Resources[descr]!.ToString()! + " - " + Application.Current!.Resources["snd_LowVolume"]!.ToString()!);
                    }
                    else
                    {
                        row.Cells[1].AddParagraph(Application.Current!.Resources[descr]!.ToString()!);
                    }
                }

                row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
                row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                row.Cells[1].MergeRight = 1;

                // Prints the combined count for the type across all listed loops, right aligned
                // under the total-quantity heading.
                row.Cells[3].AddParagraph(types[i].ToString());
                row.Cells[3].Format.Alignment = ParagraphAlignment.Right;

            }
        }

        /// <summary>
        /// Returns true only for a non-blank name that contains no character from
        /// Path.GetInvalidFileNameChars and does not name an existing file. Path.Combine with one
        /// argument returns it unchanged, so a relative name is checked against the current working
        /// directory. For example, "report.pdf" passes unless that file already exists there, and
        /// "a/b.pdf" fails on the '/' character.
        /// </summary>
        private bool IsValidFileName(string fName)
        {
            return !string.IsNullOrEmpty(fName)
                   && !string.IsNullOrWhiteSpace(fName)
                   && fName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                   && !File.Exists(Path.Combine(fName));
        }
    }
}
