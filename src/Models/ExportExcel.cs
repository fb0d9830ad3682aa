/*
 * Builds a single-sheet .xlsx report with NPOI from the calculation state held in static
 * MainWindow members, and writes it to the given path as soon as an ExportExcel is constructed.
 * CreateDocument creates the workbook, a dictionary of named cell styles and the title block. It
 * then passes one shared row counter by reference to four section writers in a fixed order: the
 * bill of materials, the per-loop configuration table, the consumption and battery-hours table,
 * and the calculated capacity table. Each writer starts at the row it is given and leaves the
 * counter on its last written row. The order also matters for data: FillDevices sets the loop
 * count that FillPanelConf iterates over, and FillPanelConf raises the error flags that
 * FillPanelConsum uses to colour totals red.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.IO;
using Newtonsoft.Json.Linq;
using System.Reflection;
using System.Diagnostics;
using NPOI.XSSF.UserModel;
using NPOI.SS.UserModel;
using System.Drawing;
using NPOI.HSSF.UserModel;
using System.Windows.Controls;
using NPOI.SS.Util;
using NPOI;
using HorizontalAlignment = NPOI.SS.UserModel.HorizontalAlignment;
using VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment;

namespace LoopCalc.Models
{
    /// <summary>
    /// Each instance produces one file, because all work runs from the constructor. The error flags
    /// and the loop count are instance fields that start at their initial values for every new
    /// object, and nothing in this class resets them after they are set.
    /// </summary>
    public class ExportExcel
    {
        /// <summary>
        /// Estimated characters per printed line in the model column (column C). FillDevices makes
        /// the panel row taller when the panel name is longer than this. Example: a 30-character
        /// name needs Math.Ceiling(30 / 14) = 3 lines, so the row height becomes 3 × 280 = 840
        /// (NPOI row heights are in 1/20 of a point).
        /// </summary>
        private const int NAME_SYMB_COUNT = 14;
        /// <summary>
        /// Estimated characters per line in the description area, which spans the merged columns D
        /// to F. Each bill-of-materials row whose description is longer gets 280 height units per
        /// estimated line. Example: a 120-character description gives Math.Ceiling(120 / 55) = 3
        /// lines and a height of 840.
        /// </summary>
        private const int ONE_ROW_SYMB_COUNT = 55;
        /// <summary>
        /// Set by FillPanelConf when any of loops 1 to 4 has a calculation result other than
        /// NO_ERROR or ERROR_NO_DEVICES. FillPanelConsum then shows the panel consumption total in
        /// the red error style, so the flag must be written before it is read.
        /// </summary>
        private bool panelError = false;
        /// <summary>
        /// Counterpart of panelError for loops 5 to 8, which exist only when num_loops is 8. It
        /// switches the extender consumption total to red.
        /// </summary>
        private bool extError = false;

        /// <summary>
        /// Loop count for the panel type, assigned in FillDevices (8, 4 or 2) and used later by
        /// FillPanelConf as the number of loop rows. For a panel type other than 0, 1 or 2, it
        /// keeps the 8 assigned at the start of that block.
        /// </summary>
        private int num_loops;
        /// <summary>
        /// Scratch values shared by the bill-of-materials loops: the resource key formed from a
        /// device key plus "_descr", and the localized description looked up with it. The length of
        /// that description drives the row-height estimate.
        /// </summary>
        private string descrParam = "";
        private string descr = "";

        /// <summary>
        /// Creating the object builds the workbook and writes it straight away. Exceptions from
        /// resource lookups, number parsing or file I/O propagate out of the constructor. The
        /// MainWindow calculation state must already be filled, because every section reads it
        /// directly.
        /// </summary>
        public ExportExcel(string fileName, string panelName, bool bosec) 
        {
            CreateDocument(fileName, panelName, bosec);
        }

        /// <summary>
        /// Writes a row of two text cells, two numeric cells and two formulas on the same row:
        /// column E multiplies C by D, and column F subtracts E from C. NPOI row indexes are
        /// zero-based while A1 references are one-based, hence rowid + 1. Example: rowid 6 produces
        /// the formulas C7*D7 and C7-E7.
        /// </summary>
        private static void GenerateRow(ISheet sheet1, int rowid, string firstName, string lastName, double salaryAmount, double taxRate)
        {
            IRow row11 = sheet1.CreateRow(rowid);
            row11.CreateCell(0).SetCellValue(firstName);
            row11.CreateCell(1).SetCellValue(lastName);
            row11.CreateCell(2).SetCellValue(salaryAmount);
            row11.CreateCell(3).SetCellValue(taxRate);

            row11.CreateCell(4).SetCellFormula(string.Format("C{0}*D{0}", rowid + 1));
            row11.CreateCell(5).SetCellFormula(string.Format("C{0}-E{0}", rowid + 1));
        }

        /// <summary>
        /// Builds every cell style the sheet uses. Each key spells out the font weight and size
        /// (bold or norm plus points) and the border (thin, med, none, or single sides such as
        /// left, right, bottom, bottomleft, bottomright). Some keys add graybkg for a grey fill or
        /// an err_ prefix for red text. Each style gets its own font object because a style refers
        /// to a workbook font rather than holding a copy. Dictionary.Add throws on a duplicate key,
        /// and callers index the dictionary directly, so an unknown name throws
        /// KeyNotFoundException.
        /// </summary>
        private static Dictionary<string, ICellStyle> CreateStyles(IWorkbook wb)
        {
            var styles = new Dictionary<string, ICellStyle>();

            IFont font12;
            var style = wb.CreateCellStyle();
            style.BorderBottom = BorderStyle.Thin;
            style.BottomBorderColor = IndexedColors.Black.Index;
            style.BorderLeft = BorderStyle.Thin;
            style.LeftBorderColor = IndexedColors.Black.Index;
            style.BorderRight = BorderStyle.Thin;
            style.RightBorderColor = IndexedColors.Black.Index;
            style.BorderTop = BorderStyle.Thin;
            style.TopBorderColor = IndexedColors.Black.Index;
            // Centred, wrapping text lets long headings break inside the cell instead of spilling
            // into the next column.
            style.Alignment = HorizontalAlignment.Center;
            style.VerticalAlignment = VerticalAlignment.Center;
            style.WrapText = true;

            font12 = wb.CreateFont();
            font12.IsBold = true;
            font12.FontHeightInPoints = 13;
            style.SetFont(font12);
            // Thin full border with bold 13 pt text, used for the bill-of-materials title merged
            // across columns B to G.
            styles.Add("bold13_thin", style);

            style = wb.CreateCellStyle();
            style.BorderBottom = BorderStyle.None;
            style.BorderLeft = BorderStyle.None;
            style.BorderRight = BorderStyle.None;
            style.BorderTop = BorderStyle.None;
            style.Alignment = HorizontalAlignment.Center;
            style.VerticalAlignment = VerticalAlignment.Center;
            style.WrapText = true;
            font12 = wb.CreateFont();
            font12.IsBold = true;
            font12.FontHeightInPoints = 13;
            style.SetFont(font12);
            // Borderless bold 13 pt, used for the loop-table title. That title gets its medium
            // outline from RegionUtil on the merged range instead.
            styles.Add("bold13_none", style);

            style = wb.CreateCellStyle();
            style.BorderBottom = BorderStyle.None;
            style.BorderLeft = BorderStyle.None;
            style.BorderRight = BorderStyle.None;
            style.BorderTop = BorderStyle.None;
            style.Alignment = HorizontalAlignment.Center;
            style.VerticalAlignment = VerticalAlignment.Center;
            style.WrapText = true;
            font12 = wb.CreateFont();
            font12.IsBold = false;
            font12.FontHeightInPoints = 13;
            style.SetFont(font12);
            // Borderless normal 13 pt, used for the consumption labels in FillPanelConsum.
            styles.Add("norm13_none", style);

            style = wb.CreateCellStyle();
            style.BorderBottom = BorderStyle.Thin;
            style.BottomBorderColor = IndexedColors.Black.Index;
            style.BorderLeft = BorderStyle.Thin;
            style.LeftBorderColor = IndexedColors.Black.Index;
            style.BorderRight = BorderStyle.Thin;
            style.RightBorderColor = IndexedColors.Black.Index;
            style.BorderTop = BorderStyle.Thin;
            style.TopBorderColor = IndexedColors.Black.Index;
            style.VerticalAlignment = VerticalAlignment.Center;
            style.WrapText = true;

            font12 = wb.CreateFont();
            font12.IsBold = true;
            font12.FontHeightInPoints = 11;
            style.SetFont(font12);
            // Unlike most styles here, bold11_thin and norm11_thin set no horizontal alignment, so
            // their text keeps the default alignment. They are used for the category, model and
            // description cells of the bill of materials.
            styles.Add("bold11_thin", style);

            style = wb.CreateCellStyle();
            style.BorderBottom = BorderStyle.Thin;
            style.BottomBorderColor = IndexedColors.Black.Index;
            style.BorderLeft = BorderStyle.Thin;
            style.LeftBorderColor = IndexedColors.Black.Index;
            style.BorderRight = BorderStyle.Thin;
            style.RightBorderColor = IndexedColors.Black.Index;
            style.BorderTop = BorderStyle.Thin;
            style.TopBorderColor = IndexedColors.Black.Index;
            style.VerticalAlignment = VerticalAlignment.Center;
            style.WrapText = true;

            font12 = wb.CreateFont();
            font12.IsBold = false;
            font12.FontHeightInPoints = 11;
            style.SetFont(font12);
            styles.Add("norm11_thin", style);

            style = wb.CreateCellStyle();
            style.BorderBottom = BorderStyle.Thin;
            style.BottomBorderColor = IndexedColors.Black.Index;
            style.BorderLeft = BorderStyle.Thin;
            style.LeftBorderColor = IndexedColors.Black.Index;
            style.BorderRight = BorderStyle.Thin;
            style.RightBorderColor = IndexedColors.Black.Index;
            style.BorderTop = BorderStyle.Thin;
            style.TopBorderColor = IndexedColors.Black.Index;
            style.Alignment = HorizontalAlignment.Center;
            style.VerticalAlignment = VerticalAlignment.Center;
            style.WrapText = true;

            font12 = wb.CreateFont();
            font12.IsBold = false;
            font12.FontHeightInPoints = 11;
            style.SetFont(font12);
            // Centred variant of norm11_thin, used for the quantity column G.
            styles.Add("norm11_thin_center", style);

            style = wb.CreateCellStyle();
            style.BorderBottom = BorderStyle.Medium;
            style.BottomBorderColor = IndexedColors.Black.Index;
            style.BorderLeft = BorderStyle.Medium;
            style.LeftBorderColor = IndexedColors.Black.Index;
            style.BorderRight = BorderStyle.Medium;
            style.RightBorderColor = IndexedColors.Black.Index;
            style.BorderTop = BorderStyle.Medium;
            style.TopBorderColor = IndexedColors.Black.Index;
            style.Alignment = HorizontalAlignment.Right;
            style.VerticalAlignment = VerticalAlignment.Center;
            style.WrapText = true;

            font12 = wb.CreateFont();
            font12.IsBold = false;
            font12.FontHeightInPoints = 11;
            style.SetFont(font12);
            // Right-aligned with a medium border: the value half (columns D to G) of the
            // project-name and date rows.
            styles.Add("norm11_med_right", style);

            style = wb.CreateCellStyle();
            style.BorderBottom = BorderStyle.Medium;
            style.BottomBorderColor = IndexedColors.Black.Index;
            style.BorderLeft = BorderStyle.Medium;
            style.LeftBorderColor = IndexedColors.Black.Index;
            style.BorderRight = BorderStyle.Medium;
            style.RightBorderColor = IndexedColors.Black.Index;
            style.BorderTop = BorderStyle.Medium;
            style.TopBorderColor = IndexedColors.Black.Index;
            style.VerticalAlignment = VerticalAlignment.Center;
            style.WrapText = true;

            font12 = wb.CreateFont();
            font12.IsBold = true;
            font12.FontHeightInPoints = 11;
            style.SetFont(font12);
            // Bold 11 pt with a medium border: the label half (columns B and C) of the
            // project-name and date rows.
            styles.Add("bold11_med", style);


            // style for tables
            style = wb.CreateCellStyle();
            style.BorderBottom = BorderStyle.Thin;
            style.BottomBorderColor = IndexedColors.Black.Index;
            style.BorderLeft = BorderStyle.Thin;
            style.LeftBorderColor = IndexedColors.Black.Index;
            style.BorderRight = BorderStyle.Thin;
            style.RightBorderColor = IndexedColors.Black.Index;
            style.BorderTop = BorderStyle.Thin;
            style.TopBorderColor = IndexedColors.Black.Index;
            style.Alignment = HorizontalAlignment.Center;
            style.VerticalAlignment = VerticalAlignment.Center;
            // A fill colour shows only together with a fill pattern. SolidForeground paints the
            // cell in FillForegroundColor, which gives the grey background of the
            // bill-of-materials column headings.
            style.FillForegroundColor = IndexedColors.Grey25Percent.Index;
            style.FillPattern = FillPattern.SolidForeground;
            style.WrapText = true;

            font12 = wb.CreateFont();
            font12.IsBold = true;
            font12.FontHeightInPoints = 11;
            style.SetFont(font12);
            styles.Add("bold11_thin_graybkg", style);

            style = wb.CreateCellStyle();
            style.BorderBottom = BorderStyle.None;
            style.BorderLeft = BorderStyle.None;
            style.BorderRight = BorderStyle.None;
            style.BorderTop = BorderStyle.None;
            style.Alignment = HorizontalAlignment.Center;
            style.VerticalAlignment = VerticalAlignment.Center;
            style.WrapText = true;

            font12 = wb.CreateFont();
            font12.IsBold = true;
            font12.FontHeightInPoints = 11;
            style.SetFont(font12);
            // Borderless bold 11 pt, used for the inner column headings of the loop table.
            styles.Add("bold11_none", style);

            style = wb.CreateCellStyle();
            style.BorderBottom = BorderStyle.None;
            style.BorderLeft = BorderStyle.Medium;
            style.BorderRight = BorderStyle.None;
            style.BorderTop = BorderStyle.None;
            style.Alignment = HorizontalAlignment.Center;
            style.VerticalAlignment = VerticalAlignment.Center;
            style.WrapText = true;

            font12 = wb.CreateFont();
            font12.IsBold = true;
            font12.FontHeightInPoints = 11;
            style.SetFont(font12);
            // The single-side styles that follow each draw only part of a medium outline. The
            // table writers put a left style on the first column of a block, a right style on the
            // last column and a bottom style on the last row. The adjacent cells then form one
            // closed box around the table.
            styles.Add("bold11_left", style);

            style = wb.CreateCellStyle();
            style.BorderBottom = BorderStyle.None;
            style.BorderLeft = BorderStyle.None;
            style.BorderRight = BorderStyle.Medium;
            style.BorderTop = BorderStyle.None;
            style.Alignment = HorizontalAlignment.Center;
            style.VerticalAlignment = VerticalAlignment.Center;
            style.WrapText = true;

            font12 = wb.CreateFont();
            font12.IsBold = true;
            font12.FontHeightInPoints = 11;
            style.SetFont(font12);
            styles.Add("bold11_right", style);

            style = wb.CreateCellStyle();
            style.BorderBottom = BorderStyle.None;
            style.BorderLeft = BorderStyle.None;
            style.BorderRight = BorderStyle.None;
            style.BorderTop = BorderStyle.None;
            style.Alignment = HorizontalAlignment.Center;
            style.VerticalAlignment = VerticalAlignment.Center;
            style.FillForegroundColor = IndexedColors.Grey25Percent.Index;
            style.FillPattern = FillPattern.SolidForeground;
            style.WrapText = true;

            font12 = wb.CreateFont();
            font12.IsBold = true;
            font12.FontHeightInPoints = 12;
            style.SetFont(font12);
            // Grey caption band without borders, used for the panel and extender rows of the loop
            // table. Their left and right medium edges are added by RegionUtil on the merged range
            // B to G.
            styles.Add("bold12_none_graybkg", style);

            style = wb.CreateCellStyle();
            style.BorderBottom = BorderStyle.Medium;
            style.BorderLeft = BorderStyle.Medium;
            style.BorderRight = BorderStyle.Medium;
            style.BorderTop = BorderStyle.Medium;
            style.Alignment = HorizontalAlignment.Center;
            style.VerticalAlignment = VerticalAlignment.Center;
            style.FillForegroundColor = IndexedColors.Grey25Percent.Index;
            style.FillPattern = FillPattern.SolidForeground;
            style.WrapText = true;

            font12 = wb.CreateFont();
            font12.IsBold = true;
            font12.FontHeightInPoints = 12;
            style.SetFont(font12);
            // Grey bold 12 pt with a medium box: the titles of the consumption and capacity
            // tables.
            styles.Add("bold12_med_graybkg", style);

            style = wb.CreateCellStyle();
            style.BorderBottom = BorderStyle.Medium;
            style.BorderLeft = BorderStyle.Medium;
            style.BorderRight = BorderStyle.Medium;
            style.BorderTop = BorderStyle.Medium;
            style.Alignment = HorizontalAlignment.Center;
            style.VerticalAlignment = VerticalAlignment.Center;
            style.WrapText = true;

            font12 = wb.CreateFont();
            font12.IsBold = true;
            font12.FontHeightInPoints = 12;
            style.SetFont(font12);
            // White counterpart of the title style, used for the panel and extender captions of
            // the capacity table.
            styles.Add("bold12_med", style);

            style = wb.CreateCellStyle();
            style.BorderBottom = BorderStyle.None;
            style.BorderLeft = BorderStyle.None;
            style.BorderRight = BorderStyle.None;
            style.BorderTop = BorderStyle.None;
            style.Alignment = HorizontalAlignment.Center;
            style.VerticalAlignment = VerticalAlignment.Center;
            style.WrapText = true;

            font12 = wb.CreateFont();
            font12.IsBold = false;
            font12.FontHeightInPoints = 11;
            style.SetFont(font12);
            // Borderless normal 11 pt: the plain inner cells of loop rows other than the last one.
            styles.Add("norm11_none", style);

            style = wb.CreateCellStyle();
            style.BorderBottom = BorderStyle.None;
            style.BorderLeft = BorderStyle.Medium;
            style.BorderRight = BorderStyle.None;
            style.BorderTop = BorderStyle.None;
            style.Alignment = HorizontalAlignment.Center;
            style.VerticalAlignment = VerticalAlignment.Center;
            style.WrapText = true;

            font12 = wb.CreateFont();
            font12.IsBold = false;
            font12.FontHeightInPoints = 11;
            style.SetFont(font12);
            styles.Add("norm11_left", style);

            style = wb.CreateCellStyle();
            style.BorderBottom = BorderStyle.None;
            style.BorderLeft = BorderStyle.None;
            style.BorderRight = BorderStyle.Medium;
            style.BorderTop = BorderStyle.None;
            style.Alignment = HorizontalAlignment.Center;
            style.VerticalAlignment = VerticalAlignment.Center;
            style.WrapText = true;

            font12 = wb.CreateFont();
            font12.IsBold = false;
            font12.FontHeightInPoints = 11;
            style.SetFont(font12);
            styles.Add("norm11_right", style);

            // + line on the bottom
            style = wb.CreateCellStyle();
            style.BorderBottom = BorderStyle.Medium;
            style.BorderLeft = BorderStyle.Medium;
            style.BorderRight = BorderStyle.None;
            style.BorderTop = BorderStyle.None;
            style.Alignment = HorizontalAlignment.Center;
            style.VerticalAlignment = VerticalAlignment.Center;
            style.WrapText = true;

            font12 = wb.CreateFont();
            font12.IsBold = false;
            font12.FontHeightInPoints = 11;
            style.SetFont(font12);
            // Bottom variants close the outline on the last loop row, or on the value row of the
            // consumption and capacity tables.
            styles.Add("norm11_bottomleft", style);

            style = wb.CreateCellStyle();
            style.BorderBottom = BorderStyle.Medium;
            style.BorderLeft = BorderStyle.None;
            style.BorderRight = BorderStyle.Medium;
            style.BorderTop = BorderStyle.None;
            style.Alignment = HorizontalAlignment.Center;
            style.VerticalAlignment = VerticalAlignment.Center;
            style.WrapText = true;

            font12 = wb.CreateFont();
            font12.IsBold = false;
            font12.FontHeightInPoints = 11;
            style.SetFont(font12);
            styles.Add("norm11_bottomright", style);

            style = wb.CreateCellStyle();
            style.BorderBottom = BorderStyle.Medium;
            style.BorderLeft = BorderStyle.None;
            style.BorderRight = BorderStyle.None;
            style.BorderTop = BorderStyle.None;
            style.Alignment = HorizontalAlignment.Center;
            style.VerticalAlignment = VerticalAlignment.Center;
            style.WrapText = true;

            font12 = wb.CreateFont();
            font12.IsBold = false;
            font12.FontHeightInPoints = 11;
            style.SetFont(font12);
            styles.Add("norm11_bottom", style);

            style = wb.CreateCellStyle();
            style.BorderBottom = BorderStyle.Medium;
            style.BorderLeft = BorderStyle.Medium;
            style.BorderRight = BorderStyle.None;
            style.BorderTop = BorderStyle.None;
            style.Alignment = HorizontalAlignment.Center;
            style.VerticalAlignment = VerticalAlignment.Center;
            style.WrapText = true;

            font12 = wb.CreateFont();
            font12.IsBold = true;
            font12.FontHeightInPoints = 13;
            style.SetFont(font12);
            // Bold 13 pt bottom-edge styles show the results (battery hours and capacities) on the
            // closing row of a block.
            styles.Add("bold13_bottomleft", style);

            style = wb.CreateCellStyle();
            style.BorderBottom = BorderStyle.Medium;
            style.BorderLeft = BorderStyle.None;
            style.BorderRight = BorderStyle.Medium;
            style.BorderTop = BorderStyle.None;
            style.Alignment = HorizontalAlignment.Center;
            style.VerticalAlignment = VerticalAlignment.Center;
            style.WrapText = true;

            font12 = wb.CreateFont();
            font12.IsBold = true;
            font12.FontHeightInPoints = 13;
            style.SetFont(font12);
            styles.Add("bold13_bottomright", style);

            style = wb.CreateCellStyle();
            style.BorderBottom = BorderStyle.Medium;
            style.BorderLeft = BorderStyle.None;
            style.BorderRight = BorderStyle.None;
            style.BorderTop = BorderStyle.None;
            style.Alignment = HorizontalAlignment.Center;
            style.VerticalAlignment = VerticalAlignment.Center;
            style.WrapText = true;

            font12 = wb.CreateFont();
            font12.IsBold = true;
            font12.FontHeightInPoints = 13;
            style.SetFont(font12);
            styles.Add("bold13_bottom", style);

            style = wb.CreateCellStyle();
            style.BorderBottom = BorderStyle.None;
            style.BorderLeft = BorderStyle.Medium;
            style.BorderRight = BorderStyle.None;
            style.BorderTop = BorderStyle.None;
            style.Alignment = HorizontalAlignment.Center;
            style.VerticalAlignment = VerticalAlignment.Center;
            style.WrapText = true;

            font12 = wb.CreateFont();
            font12.IsBold = false;
            font12.FontHeightInPoints = 11;
            font12.Color = IndexedColors.Red.Index;
            style.SetFont(font12);
            // Each err_ style repeats the borders of the normal style with the same suffix and
            // only turns the font red. Swapping a cell to its error style therefore keeps the
            // table outline intact.
            styles.Add("err_norm11_left", style);

            style = wb.CreateCellStyle();
            style.BorderBottom = BorderStyle.Medium;
            style.BorderLeft = BorderStyle.Medium;
            style.BorderRight = BorderStyle.None;
            style.BorderTop = BorderStyle.None;
            style.Alignment = HorizontalAlignment.Center;
            style.VerticalAlignment = VerticalAlignment.Center;
            style.WrapText = true;

            font12 = wb.CreateFont();
            font12.IsBold = false;
            font12.FontHeightInPoints = 11;
            font12.Color = IndexedColors.Red.Index;
            style.SetFont(font12);
            styles.Add("err_norm11_bottomleft", style);

            style = wb.CreateCellStyle();
            style.BorderBottom = BorderStyle.None;
            style.BorderLeft = BorderStyle.None;
            style.BorderRight = BorderStyle.None;
            style.BorderTop = BorderStyle.None;
            style.Alignment = HorizontalAlignment.Center;
            style.VerticalAlignment = VerticalAlignment.Center;
            style.WrapText = true;

            font12 = wb.CreateFont();
            font12.IsBold = false;
            font12.FontHeightInPoints = 11;
            font12.Color = IndexedColors.Red.Index;
            style.SetFont(font12);
            styles.Add("err_norm11_none", style);

            style = wb.CreateCellStyle();
            style.BorderBottom = BorderStyle.Medium;
            style.BorderLeft = BorderStyle.None;
            style.BorderRight = BorderStyle.None;
            style.BorderTop = BorderStyle.None;
            style.Alignment = HorizontalAlignment.Center;
            style.VerticalAlignment = VerticalAlignment.Center;
            style.WrapText = true;

            font12 = wb.CreateFont();
            font12.IsBold = false;
            font12.FontHeightInPoints = 11;
            font12.Color = IndexedColors.Red.Index;
            style.SetFont(font12);
            styles.Add("err_norm11_bottom", style);

            style = wb.CreateCellStyle();
            style.BorderBottom = BorderStyle.None;
            style.BorderLeft = BorderStyle.None;
            style.BorderRight = BorderStyle.Medium;
            style.BorderTop = BorderStyle.None;
            style.Alignment = HorizontalAlignment.Center;
            style.VerticalAlignment = VerticalAlignment.Center;
            style.WrapText = true;

            font12 = wb.CreateFont();
            font12.IsBold = false;
            font12.FontHeightInPoints = 11;
            font12.Color = IndexedColors.Red.Index;
            style.SetFont(font12);
            styles.Add("err_norm11_right", style);

            style = wb.CreateCellStyle();
            style.BorderBottom = BorderStyle.Medium;
            style.BorderLeft = BorderStyle.None;
            style.BorderRight = BorderStyle.Medium;
            style.BorderTop = BorderStyle.None;
            style.Alignment = HorizontalAlignment.Center;
            style.VerticalAlignment = VerticalAlignment.Center;
            style.WrapText = true;

            font12 = wb.CreateFont();
            font12.IsBold = false;
            font12.FontHeightInPoints = 11;
            font12.Color = IndexedColors.Red.Index;
            style.SetFont(font12);
            styles.Add("err_norm11_bottomright", style);

            style = wb.CreateCellStyle();
            style.BorderBottom = BorderStyle.Medium;
            style.BorderLeft = BorderStyle.None;
            style.BorderRight = BorderStyle.None;
            style.BorderTop = BorderStyle.None;
            style.Alignment = HorizontalAlignment.Center;
            style.VerticalAlignment = VerticalAlignment.Center;
            style.WrapText = true;

            font12 = wb.CreateFont();
            font12.IsBold = true;
            font12.FontHeightInPoints = 13;
            font12.Color = IndexedColors.Red.Index;
            style.SetFont(font12);
            // Red bold total, which FillPanelConsum uses in place of bold13_bottom when panelError
            // or extError is set.
            styles.Add("err_bold13_bottom", style);

            return styles;
        }

        /// <summary>
        /// Writes the bill-of-materials body starting at rowCnt. It writes the panel, then the loop
        /// controllers with the number of loops in use. It then writes one row per device model
        /// whose count summed over the panel's loops is non-zero, grouped as detectors, modules
        /// with accessories, and sounders. Row, cell and range are passed by reference and end up
        /// pointing at the last objects created here. On return, rowCnt holds the index of the last
        /// row written. The method also sets num_loops for FillPanelConf.
        /// </summary>
        private void FillDevices(string panelName, ISheet sheet, ref IRow row, ref int rowCnt, ref ICell cell, ref CellRangeAddress cra, Dictionary<string, ICellStyle> styles)
        {
            // -------------------------------------------------------------------------
            // Фаат Панели
            // -------------------------------------------------------------------------

            row = sheet.CreateRow(rowCnt);
            // Caption row layout: the caption sits in column B, the empty description area D to F
            // is merged and outlined, and an empty styled cell in G keeps the border of the
            // quantity column continuous.
            cell = row.CreateCell(1);
            cell.CellStyle = styles["bold11_thin"];
            // Application.Current.Resources returns null for an unknown key. ToString therefore
            // throws here, and at every lookup below, if the key is missing from the loaded
            // dictionaries.
            cell.SetCellValue(Application.Current.Resources["xls_FirePanel"].ToString());
            cra = new CellRangeAddress(rowCnt, rowCnt, 3, 5);
            // Borders are drawn on every cell of the range before it is merged. This gives the
            // merged block a full outline rather than only the edges of its first cell.
            RegionUtil.SetBorderTop((int)BorderStyle.Thin, cra, sheet);
            RegionUtil.SetBorderLeft((int)BorderStyle.Thin, cra, sheet);
            RegionUtil.SetBorderRight((int)BorderStyle.Thin, cra, sheet);
            RegionUtil.SetBorderBottom((int)BorderStyle.Thin, cra, sheet);
            // The merged region keeps the content of its top-left cell, so any description written
            // in column D stays visible across D to F.
            sheet.AddMergedRegion(cra);
            cell = row.CreateCell(6);
            cell.CellStyle = styles["norm11_thin"];

            rowCnt += 1;
            row = sheet.CreateRow(rowCnt);

            cell = row.CreateCell(1);
            cell.CellStyle = styles["bold11_thin"];
            cell = row.CreateCell(2);
            cell.CellStyle = styles["norm11_thin"];
            // The model column of the panel row holds the panel name passed in by the caller.
            cell.SetCellValue(panelName);

            // Names of up to 14 characters keep the default row height.
            if (panelName.Length > NAME_SYMB_COUNT)
            {
                double rows = Math.Ceiling((double)panelName.Length / (double)NAME_SYMB_COUNT);
                row.Height = (short)(rows * 280);
            }

            cell = row.CreateCell(3);
            cell.CellStyle = styles["norm11_thin"];
            // PanelType values 0, 1 and 2 each select their own description resource. Any other
            // value leaves the description cell empty, while the quantity 1 is still written.
            if (MainWindow.AllDevices.PanelType == 0)
            {
                cell.SetCellValue(Application.Current.Resources["xls_Panel_IRIS8_descr"].ToString());
            }
            else if (MainWindow.AllDevices.PanelType == 1)
            {
                cell.SetCellValue(Application.Current.Resources["xls_Panel_IRIS4_descr"].ToString());
            }
            else if (MainWindow.AllDevices.PanelType == 2)
            {
                cell.SetCellValue(Application.Current.Resources["xls_Panel_SIMPO_descr"].ToString());
            }
            cra = new CellRangeAddress(rowCnt, rowCnt, 3, 5);
            RegionUtil.SetBorderTop((int)BorderStyle.Thin, cra, sheet);
            RegionUtil.SetBorderLeft((int)BorderStyle.Thin, cra, sheet);
            RegionUtil.SetBorderRight((int)BorderStyle.Thin, cra, sheet);
            RegionUtil.SetBorderBottom((int)BorderStyle.Thin, cra, sheet);
            sheet.AddMergedRegion(cra);

            cell = row.CreateCell(6);
            cell.CellStyle = styles["norm11_thin_center"];
            // Written as a number, unlike the device quantities below, which are written as text.
            cell.SetCellValue(1.0);

            // -------------------------------------------------------------------------
            // Контроллеры петель
            // -------------------------------------------------------------------------
            rowCnt += 1;
            row = sheet.CreateRow(rowCnt);

            cell = row.CreateCell(1);
            cell.CellStyle = styles["bold11_thin"];
            cell.SetCellValue(Application.Current.Resources["xls_LoopCtrls"].ToString());
            cra = new CellRangeAddress(rowCnt, rowCnt, 3, 5);
            RegionUtil.SetBorderTop((int)BorderStyle.Thin, cra, sheet);
            RegionUtil.SetBorderLeft((int)BorderStyle.Thin, cra, sheet);
            RegionUtil.SetBorderRight((int)BorderStyle.Thin, cra, sheet);
            RegionUtil.SetBorderBottom((int)BorderStyle.Thin, cra, sheet);
            sheet.AddMergedRegion(cra);

            cell = row.CreateCell(6);
            cell.CellStyle = styles["norm11_thin"];

            rowCnt += 1;
            row = sheet.CreateRow(rowCnt);

            cell = row.CreateCell(1);
            cell.CellStyle = styles["bold11_thin"];
            cell = row.CreateCell(2);
            cell.CellStyle = styles["norm11_thin"];
            cell.SetCellValue(Application.Current.Resources["xls_LoopExp"].ToString());
            cell = row.CreateCell(3);
            cell.CellStyle = styles["norm11_thin"];
            cell.SetCellValue(Application.Current.Resources["xls_LoopCtrls_descr"].ToString());
            cra = new CellRangeAddress(rowCnt, rowCnt, 3, 5);
            RegionUtil.SetBorderTop((int)BorderStyle.Thin, cra, sheet);
            RegionUtil.SetBorderLeft((int)BorderStyle.Thin, cra, sheet);
            RegionUtil.SetBorderRight((int)BorderStyle.Thin, cra, sheet);
            RegionUtil.SetBorderBottom((int)BorderStyle.Thin, cra, sheet);
            sheet.AddMergedRegion(cra);

            // Loops per panel type: 8 for type 0, 4 for type 1 and 2 for type 2. num_active_loops
            // starts at -1, and that is the value the quantity cell shows for any other type.
            num_loops = 8;
            int num_active_loops = -1;
            if (MainWindow.AllDevices.PanelType == 0)
            {
                num_loops = 8;
                num_active_loops = num_loops;
                // For type 0, trailing empty loops are removed in two groups of four: from loop 8
                // down to 5, and separately from loop 4 down to 1. Each scan stops at the first
                // loop that has devices. Example: per-loop sums 2, 4, 0, 0, 0, 0, 0, 0. Loops 8 to
                // 5 are empty (−4), loops 4 and 3 are empty (−2), and loop 2 stops the scan,
                // giving 8 − 6 = 2. An empty loop that lies below a used loop in its group still
                // counts.
                for (int i = num_loops - 1; i > 3; i--)
                {
                    // displayCountersSumForLoop holds text. int.Parse throws FormatException if an
                    // entry is not a whole number, which aborts the whole export before anything
                    // is saved.
                    if (int.Parse(MainWindow.ObjViewModelBattery.displayCountersSumForLoop[i]) > 0)
                    {
                        break;
                    }
                    else
                    {
                        num_active_loops -= 1;
                    }
                }
                for (int i = 3; i >= 0; i--)
                {
                    if (int.Parse(MainWindow.ObjViewModelBattery.displayCountersSumForLoop[i]) > 0)
                    {
                        break;
                    }
                    else
                    {
                        num_active_loops -= 1;
                    }
                }
            }
            else if (MainWindow.AllDevices.PanelType == 1)
            { 
                num_loops = 4;
                num_active_loops = num_loops;
                // Types 1 and 2 scan a single group from the highest loop down. Example: with 4
                // loops and sums 3, 0, 1, 0, only loop 4 is dropped, giving 3.
                for (int i = num_loops - 1; i >= 0; i--)
                {
                    if (int.Parse(MainWindow.ObjViewModelBattery.displayCountersSumForLoop[i]) > 0)
                    {
                        break;
                    }
                    else
                    {
                        num_active_loops -= 1;
                    }
                }
            }
            else if (MainWindow.AllDevices.PanelType == 2)
            {
                num_loops = 2;
                num_active_loops = num_loops;
                for (int i = num_loops - 1; i >= 0; i--)
                {
                    if (int.Parse(MainWindow.ObjViewModelBattery.displayCountersSumForLoop[i]) > 0)
                    {
                        break;
                    }
                    else
                    {
                        num_active_loops -= 1;
                    }
                }
            }

            // The quantity in the loop-controller row is the number of loops in use, not the
            // panel's total loop count.
            cell = row.CreateCell(6);
            cell.CellStyle = styles["norm11_thin_center"];
            cell.SetCellValue(num_active_loops);

            // -----------------------------------------------------------
            // Устройства
            // -----------------------------------------------------------

            int[] count_dev = new int[80];
            int ind_global = 0;
            // row_devhdr holds the blank row reserved for a group caption. It is created only just
            // before the first counted row of a group, so a group with no counted models leaves no
            // caption row behind. The three flags let each group reserve at most one caption row.
            IRow row_devhdr = null;
            bool devhdr = false;
            bool modhdr = false;
            bool sndhdr = false;
            // Detector entries whose key equals this value are skipped and never appear in the
            // list, whatever their counts.
            string FRI_FRL_str = "det_FRI_FRL";

            // Датчики
            for (int j = 0; j < 10; j++)
            {
                if (!MainWindow.AllDevices.ArrayDetectors[j, 0].Equals(FRI_FRL_str))
                {
                    // Sums column j of CounterDetectors over loop indexes 0 to num_loops − 1, so
                    // counters for loops beyond the panel's loop count are not included.
                    for (int i = 1; i <= num_loops; i++)
                    {
                        count_dev[ind_global] += MainWindow.AllDevices.CounterDetectors[i - 1, j];
                    }

                    if (count_dev[ind_global] != 0)
                    {
                        if (!devhdr)
                        {
                            devhdr = true;
                            // The caption row is reserved first, and the model's own row is
                            // created directly below it.
                            rowCnt += 1;
                            row = sheet.CreateRow(rowCnt);
                            row_devhdr = row;
                        }

                        rowCnt += 1;
                        row = sheet.CreateRow(rowCnt);

                        cell = row.CreateCell(1);
                        cell.CellStyle = styles["bold11_thin"];
                        cell = row.CreateCell(2);
                        cell.CellStyle = styles["norm11_thin"];
                        // Column 0 of the device table holds a resource key. The model name is
                        // looked up with that key, and the description with the key plus "_descr".
                        cell.SetCellValue(Application.Current.Resources[MainWindow.AllDevices.ArrayDetectors[j, 0]].ToString());
                        // имя модуля
                        cell = row.CreateCell(3);
                        cell.CellStyle = styles["norm11_thin"];

                        descrParam = MainWindow.AllDevices.ArrayDetectors[j, 0] + "_descr";
                        descr = Application.Current.Resources[descrParam].ToString();

                        cell.SetCellValue(descr);
                        cra = new CellRangeAddress(rowCnt, rowCnt, 3, 5);
                        RegionUtil.SetBorderTop((int)BorderStyle.Thin, cra, sheet);
                        RegionUtil.SetBorderLeft((int)BorderStyle.Thin, cra, sheet);
                        RegionUtil.SetBorderRight((int)BorderStyle.Thin, cra, sheet);
                        RegionUtil.SetBorderBottom((int)BorderStyle.Thin, cra, sheet);
                        sheet.AddMergedRegion(cra);

                        if (descr.Length > ONE_ROW_SYMB_COUNT)
                        {
                            // Example: a 60-character description gives Math.Ceiling(60 / 55) = 2
                            // lines and a row height of 560.
                            double rows = Math.Ceiling((double)descr.Length / (double)ONE_ROW_SYMB_COUNT);
                            row.Height = (short)(rows * 280);
                        }

                        // кол-во модулей
                        cell = row.CreateCell(6);
                        cell.CellStyle = styles["norm11_thin_center"];
                        // The quantity is stored as text, so Excel treats the cell as a string
                        // rather than a number.
                        cell.SetCellValue(count_dev[ind_global].ToString());

                        ind_global += 1;
                    }
                }
            }

            // удаляем заголовок "Датчики", если нет датчиков
            if (row_devhdr != null)
            {  
                // If the reserved caption row is still the last row, it is removed and rowCnt
                // steps back by one, so the next group starts directly after the last item.
                // Otherwise the reserved row receives the group caption, the merged description
                // area and an empty quantity cell.
                if (row_devhdr.RowNum == rowCnt)
                {
                    sheet.RemoveRow(row_devhdr);
                    rowCnt -= 1;
                }
                else
                {
                    cell = row_devhdr.CreateCell(1);
                    cell.CellStyle = styles["bold11_thin"];
                    cell.SetCellValue(Application.Current.Resources["cap_DevDet"].ToString());
                    cra = new CellRangeAddress(row_devhdr.RowNum, row_devhdr.RowNum, 3, 5);
                    RegionUtil.SetBorderTop((int)BorderStyle.Thin, cra, sheet);
                    RegionUtil.SetBorderLeft((int)BorderStyle.Thin, cra, sheet);
                    RegionUtil.SetBorderRight((int)BorderStyle.Thin, cra, sheet);
                    RegionUtil.SetBorderBottom((int)BorderStyle.Thin, cra, sheet);
                    sheet.AddMergedRegion(cra);
                    cell = row_devhdr.CreateCell(6);
                    cell.CellStyle = styles["norm11_thin"];
                }

                // Cleared so the check after the next group sees only that group's caption row.
                row_devhdr = null;
            }

            // Модули
            for (int j = 0; j < 22; j++)
            {
                // Module indexes 18 and 19 take their counts from CounterWEA columns 0 and 1. All
                // other indexes use CounterModules column j.
                for (int i = 1; i <= num_loops; i++)
                {
                    if (j == 18 || j == 19)
                    {
                        count_dev[ind_global] += MainWindow.AllDevices.CounterWEA[i - 1, j - 18];
                    }
                    else
                    {
                        count_dev[ind_global] += MainWindow.AllDevices.CounterModules[i - 1, j];
                    }
                }

                if (count_dev[ind_global] != 0)
                {
                    if (!modhdr)
                    {
                        modhdr = true;
                        rowCnt += 1;
                        row = sheet.CreateRow(rowCnt);
                        row_devhdr = row;
                    }

                    rowCnt += 1;
                    row = sheet.CreateRow(rowCnt);

                    cell = row.CreateCell(1);
                    cell.CellStyle = styles["bold11_thin"];
                    cell = row.CreateCell(2);
                    cell.CellStyle = styles["norm11_thin"];
                    // Like the detectors, ArrayModules column 0 supplies the resource key for both
                    // the model name and its "_descr" description.
                    cell.SetCellValue(Application.Current.Resources[MainWindow.AllDevices.ArrayModules[j, 0]].ToString());
                    // имя модуля
                    cell = row.CreateCell(3);
                    cell.CellStyle = styles["norm11_thin"];

                    descrParam = MainWindow.AllDevices.ArrayModules[j, 0] + "_descr";
                    descr = Application.Current.Resources[descrParam].ToString();
                    cell.SetCellValue(descr);
                    cra = new CellRangeAddress(rowCnt, rowCnt, 3, 5);
                    RegionUtil.SetBorderTop((int)BorderStyle.Thin, cra, sheet);
                    RegionUtil.SetBorderLeft((int)BorderStyle.Thin, cra, sheet);
                    RegionUtil.SetBorderRight((int)BorderStyle.Thin, cra, sheet);
                    RegionUtil.SetBorderBottom((int)BorderStyle.Thin, cra, sheet);
                    sheet.AddMergedRegion(cra);

                    if (descr.Length > ONE_ROW_SYMB_COUNT)
                    {
                        double rows = Math.Ceiling((double)descr.Length / (double)ONE_ROW_SYMB_COUNT);
                        row.Height = (short)(rows * 280);
                    }

                    // кол-во модулей
                    cell = row.CreateCell(6);
                    cell.CellStyle = styles["norm11_thin_center"];
                    cell.SetCellValue(count_dev[ind_global].ToString());

                    ind_global += 1;
                }
            }

            // Аксессуары
            for (int k = 0; k < 4; k++)
            {
                // Accessories never reserve a caption of their own. Their rows are written after
                // the module rows and before the module caption is completed. They therefore
                // appear under the modules caption when at least one module was counted, and with
                // no caption otherwise.
                for (int i = 1; i <= num_loops; i++)
                {
                    count_dev[ind_global] += MainWindow.AllDevices.CounterAccessories[i - 1, k];
                }
                // Accessory rows use the same shared slot and ind_global scheme as the other
                // groups. A zero total writes no row.
                if (count_dev[ind_global] != 0)
                {
                    rowCnt += 1;
                    row = sheet.CreateRow(rowCnt);

                    cell = row.CreateCell(1);
                    cell.CellStyle = styles["bold11_thin"];
                    cell = row.CreateCell(2);
                    cell.CellStyle = styles["norm11_thin"];
                    cell.SetCellValue(Application.Current.Resources[MainWindow.AllDevices.ArrayAccessories[k, 0]].ToString());

                    cell = row.CreateCell(3);
                    cell.CellStyle = styles["norm11_thin"];
                    descrParam = MainWindow.AllDevices.ArrayAccessories[k, 0] + "_descr";
                    descr = Application.Current.Resources[descrParam].ToString();

                    cell.SetCellValue(descr);
                    cra = new CellRangeAddress(rowCnt, rowCnt, 3, 5);
                    RegionUtil.SetBorderTop((int)BorderStyle.Thin, cra, sheet);
                    RegionUtil.SetBorderLeft((int)BorderStyle.Thin, cra, sheet);
                    RegionUtil.SetBorderRight((int)BorderStyle.Thin, cra, sheet);
                    RegionUtil.SetBorderBottom((int)BorderStyle.Thin, cra, sheet);
                    sheet.AddMergedRegion(cra);

                    if (descr.Length > ONE_ROW_SYMB_COUNT)
                    {
                        double rows = Math.Ceiling((double)descr.Length / (double)ONE_ROW_SYMB_COUNT);
                        row.Height = (short)(rows * 280);
                    }

                    cell = row.CreateCell(6);
                    cell.CellStyle = styles["norm11_thin_center"];
                    cell.SetCellValue(count_dev[ind_global].ToString());

                    ind_global += 1;
                }
            }

            // удаляем заголовок "Модули", если нет модулей
            if (row_devhdr != null)
            {
                if (row_devhdr.RowNum == rowCnt)
                {
                    sheet.RemoveRow(row_devhdr);
                    rowCnt -= 1;
                }
                else
                {
                    cell = row_devhdr.CreateCell(1);
                    cell.CellStyle = styles["bold11_thin"];
                    cell.SetCellValue(Application.Current.Resources["cap_DevMod"].ToString());
                    cra = new CellRangeAddress(row_devhdr.RowNum, row_devhdr.RowNum, 3, 5);
                    RegionUtil.SetBorderTop((int)BorderStyle.Thin, cra, sheet);
                    RegionUtil.SetBorderLeft((int)BorderStyle.Thin, cra, sheet);
                    RegionUtil.SetBorderRight((int)BorderStyle.Thin, cra, sheet);
                    RegionUtil.SetBorderBottom((int)BorderStyle.Thin, cra, sheet);
                    sheet.AddMergedRegion(cra);
                    cell = row_devhdr.CreateCell(6);
                    cell.CellStyle = styles["norm11_thin"];
                }

                row_devhdr = null;
            }

            // Сирены и тд
            for (int j = 0; j < 44; j++)
            {
                for (int i = 1; i <= num_loops; i++)
                {
                    count_dev[ind_global] += MainWindow.AllDevices.CounterSounders[i - 1, j];
                }
                if (count_dev[ind_global] != 0)
                {
                    if (!sndhdr)
                    {
                        sndhdr = true;
                        rowCnt += 1;
                        row = sheet.CreateRow(rowCnt);
                        row_devhdr = row;
                    }

                    rowCnt += 1;
                    row = sheet.CreateRow(rowCnt);

                    cell = row.CreateCell(1);
                    cell.CellStyle = styles["bold11_thin"];
                    cell = row.CreateCell(2);
                    cell.CellStyle = styles["norm11_thin"];
                    cell.SetCellValue(Application.Current.Resources[MainWindow.AllDevices.ArraySounders[j, 0]].ToString());
                    // имя модуля
                    cell = row.CreateCell(3);
                    cell.CellStyle = styles["norm11_thin"];

                    descrParam = MainWindow.AllDevices.ArraySounders[j, 0] + "_descr";
                    // Entries whose second column is "LOW" get the low-volume text appended after
                    // " - ". That suffix also counts toward the row-height estimate.
                    if (MainWindow.AllDevices.ArraySounders[j, 1] == "LOW")
                    {
                        descr = Application.Current.Resources[descrParam].ToString() + " - " + Application.Current.Resources["snd_LowVolume"].ToString();
                    }
                    else
                    {
                        descr = Application.Current.Resources[descrParam].ToString();
                    }

                    cell.SetCellValue(descr);
                    cra = new CellRangeAddress(rowCnt, rowCnt, 3, 5);
                    RegionUtil.SetBorderTop((int)BorderStyle.Thin, cra, sheet);
                    RegionUtil.SetBorderLeft((int)BorderStyle.Thin, cra, sheet);
                    RegionUtil.SetBorderRight((int)BorderStyle.Thin, cra, sheet);
                    RegionUtil.SetBorderBottom((int)BorderStyle.Thin, cra, sheet);
                    sheet.AddMergedRegion(cra);

                    if (descr.Length > ONE_ROW_SYMB_COUNT)
                    {
                        double rows = Math.Ceiling((double)descr.Length / (double)ONE_ROW_SYMB_COUNT);
                        row.Height = (short)(rows * 280);
                    }

                    // кол-во модулей
                    cell = row.CreateCell(6);
                    cell.CellStyle = styles["norm11_thin_center"];
                    cell.SetCellValue(count_dev[ind_global].ToString());

                    ind_global += 1;
                }
            }

            // удаляем заголовок "Оповещатели", если нет оповещателей
            if (row_devhdr != null)
            {
                if (row_devhdr.RowNum == rowCnt)
                {
                    sheet.RemoveRow(row_devhdr);
                    rowCnt -= 1;
                }
                else
                {
                    cell = row_devhdr.CreateCell(1);
                    cell.CellStyle = styles["bold11_thin"];
                    cell.SetCellValue(Application.Current.Resources["cap_DevSnd"].ToString());
                    cra = new CellRangeAddress(row_devhdr.RowNum, row_devhdr.RowNum, 3, 5);
                    RegionUtil.SetBorderTop((int)BorderStyle.Thin, cra, sheet);
                    RegionUtil.SetBorderLeft((int)BorderStyle.Thin, cra, sheet);
                    RegionUtil.SetBorderRight((int)BorderStyle.Thin, cra, sheet);
                    RegionUtil.SetBorderBottom((int)BorderStyle.Thin, cra, sheet);
                    sheet.AddMergedRegion(cra);
                    cell = row_devhdr.CreateCell(6);
                    cell.CellStyle = styles["norm11_thin"];
                }

                row_devhdr = null;
            }
        }

        /// <summary>
        /// Writes the per-loop table: a title, a heading row, a caption with the panel name, and
        /// then one row per loop up to num_loops. Each loop row holds the device count, the
        /// consumption and the input-dependent columns. Missing or non-applicable values are shown
        /// as a backslash, and the last loop row uses bottom styles to close the medium outline. A
        /// loop whose previous calculation result is an error other than "no devices" is repainted
        /// red. It also raises panelError or extError for FillPanelConsum.
        /// </summary>
        private void FillPanelConf(string panelName, bool bosec, ISheet sheet, ref IRow row, ref int rowCnt, ref ICell cell, ref CellRangeAddress cra, Dictionary<string, ICellStyle> styles)
        {
            // -------------------------------------------------
            // Таблица №1 Конфигурация панели
            // --------------------------------------------------
            // заголовок
            row = sheet.CreateRow(rowCnt);
            cell = row.CreateCell(1);
            cell.SetCellValue(Application.Current.Resources["pdf_PanelConf"].ToString());
            cell.CellStyle = styles["bold13_none"];
            // The title spans columns B to G with a medium box, matching the width of the loop
            // rows below.
            cra = new CellRangeAddress(rowCnt, rowCnt, 1, 6);
            RegionUtil.SetBorderTop((int)BorderStyle.Medium, cra, sheet);
            RegionUtil.SetBorderLeft((int)BorderStyle.Medium, cra, sheet);
            RegionUtil.SetBorderRight((int)BorderStyle.Medium, cra, sheet);
            RegionUtil.SetBorderBottom((int)BorderStyle.Medium, cra, sheet);
            sheet.AddMergedRegion(cra);

            rowCnt += 1;
            row = sheet.CreateRow(rowCnt);

            cell = row.CreateCell(1);
            cell.SetCellValue(Application.Current.Resources["cap_Loop"].ToString() + " №");
            cell.CellStyle = styles["bold11_left"];
            cell = row.CreateCell(2);
            cell.SetCellValue(Application.Current.Resources["pdf_TotalDev"].ToString());
            cell.CellStyle = styles["bold11_none"];
            cell = row.CreateCell(3);
            cell.SetCellValue(Application.Current.Resources["pdf_Consumption"].ToString());
            cell.CellStyle = styles["bold11_none"];
            cell = row.CreateCell(4);
            cell.SetCellValue(Application.Current.Resources["full_CS"].ToString());
            cell.CellStyle = styles["bold11_none"];
            cell = row.CreateCell(5);
            cell.SetCellValue(Application.Current.Resources["full_Rc"].ToString());
            cell.CellStyle = styles["bold11_none"];
            cell = row.CreateCell(6);
            // _displayClassNr "0" or "1" chooses the class label shown under the loop-length
            // heading. Any other value leaves that heading cell empty, though it is still styled.
            if (MainWindow.ObjViewModelLoopCalc._displayClassNr == "0")
            {
                cell.SetCellValue(Application.Current.Resources["full_LL"].ToString() + "\n" + Application.Current.Resources["pdf_ClassA"].ToString());
            }
            else if (MainWindow.ObjViewModelLoopCalc._displayClassNr == "1")
            {
                cell.SetCellValue(Application.Current.Resources["full_LL"].ToString() + "\n" + Application.Current.Resources["pdf_ClassB"].ToString());
            }
            cell.CellStyle = styles["bold11_right"];
            // 600 height units (1/20 point each) leave room for the two-line heading in column G.
            row.Height = 600;

            // Widths are in 1/256 of a character width and apply to the whole sheet, including the
            // bill of materials written earlier.
            sheet.SetColumnWidth(1, 5000);
            sheet.SetColumnWidth(2, 4000);
            sheet.SetColumnWidth(3, 4000);
            sheet.SetColumnWidth(4, 4000);
            sheet.SetColumnWidth(5, 4150);
            sheet.SetColumnWidth(6, 4500);

            string panelName_BOSEC = panelName;
            // When bosec is set, the caption shows the panel name followed by the localized label
            // for that option.
            if (bosec)
            {
                panelName_BOSEC = panelName_BOSEC + " " + Application.Current.Resources["lbl_BOSEC"].ToString();
            }

            rowCnt += 1;
            row = sheet.CreateRow(rowCnt);
            cell = row.CreateCell(1);
            cell.CellStyle = styles["bold12_none_graybkg"];
            cell.SetCellValue(panelName_BOSEC);
            // Top and bottom borders are cleared so the caption joins the heading above and the
            // loop rows below inside one outline.
            cra = new CellRangeAddress(rowCnt, rowCnt, 1, 6);
            RegionUtil.SetBorderTop((int)BorderStyle.None, cra, sheet);
            RegionUtil.SetBorderLeft((int)BorderStyle.Medium, cra, sheet);
            RegionUtil.SetBorderRight((int)BorderStyle.Medium, cra, sheet);
            RegionUtil.SetBorderBottom((int)BorderStyle.None, cra, sheet);
            sheet.AddMergedRegion(cra);

            for (int i = 1; i <= num_loops; i++)
            {
                // A second caption row for the extender is inserted before loop 5. Only panels
                // with 8 loops reach this branch.
                if (i == 5)
                {
                    rowCnt += 1;
                    row = sheet.CreateRow(rowCnt);
                    cell = row.CreateCell(1);
                    cell.CellStyle = styles["bold12_none_graybkg"];
                    cell.SetCellValue(Application.Current.Resources["per_Extender"].ToString());
                    cra = new CellRangeAddress(rowCnt, rowCnt, 1, 6);
                    RegionUtil.SetBorderTop((int)BorderStyle.None, cra, sheet);
                    RegionUtil.SetBorderLeft((int)BorderStyle.Medium, cra, sheet);
                    RegionUtil.SetBorderRight((int)BorderStyle.Medium, cra, sheet);
                    RegionUtil.SetBorderBottom((int)BorderStyle.None, cra, sheet);
                    sheet.AddMergedRegion(cra);
                }

                rowCnt += 1;
                row = sheet.CreateRow(rowCnt);

                cell = row.CreateCell(1);
                // The loop label is the localized word followed by the 1-based loop number, for
                // example "<word> 3" for index 2.
                cell.SetCellValue(Application.Current.Resources["cap_Loop"].ToString() + " " + i);
                if (i == num_loops)
                {
                    cell.CellStyle = styles["norm11_bottomleft"];
                }
                else
                {
                    cell.CellStyle = styles["norm11_left"];
                }
                cell = row.CreateCell(3);
                // Column D always shows the loop's consumption. Format "0" rounds it to a whole
                // number, so 123.6 appears as "124", and the cell holds text.
                cell.SetCellValue(string.Format("{0:0}", MainWindow.AllDevices.Consumption[i - 1]));
                if (i == num_loops)
                {
                    cell.CellStyle = styles["norm11_bottom"];
                }
                else
                {
                    cell.CellStyle = styles["norm11_none"];
                }

                // Only loops with at least one device get values. Otherwise columns C, E, F and G
                // all show a backslash.
                if (MainWindow.AllDevices.CountAllDevices[i - 1] > 0)
                {
                    cell = row.CreateCell(2);
                    cell.SetCellValue(MainWindow.AllDevices.CountAllDevices[i - 1].ToString());
                    if (i == num_loops)
                    {
                        cell.CellStyle = styles["norm11_bottom"];
                    }
                    else
                    {
                        cell.CellStyle = styles["norm11_none"];
                    }

                    // _displayInputNr tells which quantity the user entered. "0" means a
                    // cross-section, shown in column E. "1" means the RcInput value, shown in
                    // column F. "2" means a loop length, handled further below. The other input
                    // column shows a backslash. Column G shows the computed length for the chosen
                    // class: LoopLenD1 for class "0" and LoopLenD2 for class "1".
                    if (MainWindow.ObjViewModelLoopCalc._displayInputNr == "0")
                    {
                        // A zero or negative entered cross-section is treated as no input, and
                        // columns E, F and G all show a backslash.
                        if (MainWindow.AllDevices.CrossSecInput[i - 1] > 0)
                        {
                            cell = row.CreateCell(4);
                            cell.SetCellValue(MainWindow.AllDevices.CrossSecInput[i - 1].ToString());
                            if (i == num_loops)
                            {
                                cell.CellStyle = styles["norm11_bottom"];
                            }
                            else
                            {
                                cell.CellStyle = styles["norm11_none"];
                            }

                            cell = row.CreateCell(5);
                            cell.SetCellValue("\\");
                            if (i == num_loops)
                            {
                                cell.CellStyle = styles["norm11_bottom"];
                            }
                            else
                            {
                                cell.CellStyle = styles["norm11_none"];
                            }

                            // Column G shows a computed length only when it is positive. A class
                            // value other than "0" or "1", or a non-positive length, gives a
                            // backslash.
                            if (MainWindow.ObjViewModelLoopCalc._displayClassNr == "0" && MainWindow.AllDevices.LoopLenD1[i - 1] > 0)
                            {
                                cell = row.CreateCell(6);
                                cell.SetCellValue(MainWindow.AllDevices.LoopLenD1[i - 1].ToString());
                            }
                            else if (MainWindow.ObjViewModelLoopCalc._displayClassNr == "1" && MainWindow.AllDevices.LoopLenD2[i - 1] > 0)
                            {
                                cell = row.CreateCell(6);
                                cell.SetCellValue(MainWindow.AllDevices.LoopLenD2[i - 1].ToString());
                            }
                            else
                            {
                                cell = row.CreateCell(6);
                                cell.SetCellValue("\\");
                            }

                            if (i == num_loops)
                            {
                                cell.CellStyle = styles["norm11_bottomright"];
                            }
                            else
                            {
                                cell.CellStyle = styles["norm11_right"];
                            }
                        }
                        else
                        {
                            cell = row.CreateCell(4);
                            cell.SetCellValue("\\");
                            if (i == num_loops)
                            {
                                cell.CellStyle = styles["norm11_bottom"];
                            }
                            else
                            {
                                cell.CellStyle = styles["norm11_none"];
                            }

                            cell = row.CreateCell(5);
                            cell.SetCellValue("\\");
                            if (i == num_loops)
                            {
                                cell.CellStyle = styles["norm11_bottom"];
                            }
                            else
                            {
                                cell.CellStyle = styles["norm11_none"];
                            }

                            cell = row.CreateCell(6);
                            cell.SetCellValue("\\");
                            if (i == num_loops)
                            {
                                cell.CellStyle = styles["norm11_bottomright"];
                            }
                            else
                            {
                                cell.CellStyle = styles["norm11_right"];
                            }
                        }
                    }
                    else if (MainWindow.ObjViewModelLoopCalc._displayInputNr == "1")
                    {
                        // Same handling for the RcInput value: a positive entry fills column F,
                        // and otherwise E, F and G show backslashes.
                        if (MainWindow.AllDevices.RcInput[i - 1] > 0)
                        {
                            cell = row.CreateCell(5);
                            cell.SetCellValue(MainWindow.AllDevices.RcInput[i - 1].ToString());
                            if (i == num_loops)
                            {
                                cell.CellStyle = styles["norm11_bottom"];
                            }
                            else
                            {
                                cell.CellStyle = styles["norm11_none"];
                            }

                            cell = row.CreateCell(4);
                            cell.SetCellValue("\\");
                            if (i == num_loops)
                            {
                                cell.CellStyle = styles["norm11_bottom"];
                            }
                            else
                            {
                                cell.CellStyle = styles["norm11_none"];
                            }

                            if (MainWindow.ObjViewModelLoopCalc._displayClassNr == "0" && MainWindow.AllDevices.LoopLenD1[i - 1] > 0)
                            {
                                cell = row.CreateCell(6);
                                cell.SetCellValue(MainWindow.AllDevices.LoopLenD1[i - 1].ToString());
                            }
                            else if (MainWindow.ObjViewModelLoopCalc._displayClassNr == "1" && MainWindow.AllDevices.LoopLenD2[i - 1] > 0)
                            {
                                cell = row.CreateCell(6);
                                cell.SetCellValue(MainWindow.AllDevices.LoopLenD2[i - 1].ToString());
                            }
                            else
                            {
                                cell = row.CreateCell(6);
                                cell.SetCellValue("\\");
                            }

                            if (i == num_loops)
                            {
                                cell.CellStyle = styles["norm11_bottomright"];
                            }
                            else
                            {
                                cell.CellStyle = styles["norm11_right"];
                            }
                        }
                        else
                        {
                            cell = row.CreateCell(5);
                            cell.SetCellValue("\\");
                            if (i == num_loops)
                            {
                                cell.CellStyle = styles["norm11_bottom"];
                            }
                            else
                            {
                                cell.CellStyle = styles["norm11_none"];
                            }

                            cell = row.CreateCell(4);
                            cell.SetCellValue("\\");
                            if (i == num_loops)
                            {
                                cell.CellStyle = styles["norm11_bottom"];
                            }
                            else
                            {
                                cell.CellStyle = styles["norm11_none"];
                            }

                            cell = row.CreateCell(6);
                            cell.SetCellValue("\\");
                            if (i == num_loops)
                            {
                                cell.CellStyle = styles["norm11_bottomright"];
                            }
                            else
                            {
                                cell.CellStyle = styles["norm11_right"];
                            }
                        }
                    }
                    else if (MainWindow.ObjViewModelLoopCalc._displayInputNr == "2")
                    {
                        // In length mode, column E starts as a backslash and is replaced below
                        // when a computed cross-section exists.
                        cell = row.CreateCell(4);
                        cell.SetCellValue("\\");
                        if (i == num_loops)
                        {
                            cell.CellStyle = styles["norm11_bottom"];
                        }
                        else
                        {
                            cell.CellStyle = styles["norm11_none"];
                        }

                        cell = row.CreateCell(5);
                        cell.SetCellValue("\\");
                        if (i == num_loops)
                        {
                            cell.CellStyle = styles["norm11_bottom"];
                        }
                        else
                        {
                            cell.CellStyle = styles["norm11_none"];
                        }

                        // With a positive entered length, column G shows that length, and column E
                        // shows the computed cross-section CrossSecD1 if it is positive. Column F
                        // stays a backslash.
                        if (MainWindow.AllDevices.LoopLenInput[i - 1] > 0)
                        {
                            cell = row.CreateCell(6);
                            cell.SetCellValue(MainWindow.AllDevices.LoopLenInput[i - 1].ToString());
                            if (i == num_loops)
                            {
                                cell.CellStyle = styles["norm11_bottomright"];
                            }
                            else
                            {
                                cell.CellStyle = styles["norm11_right"];
                            }

                            if (MainWindow.AllDevices.CrossSecD1[i - 1] > 0)
                            {
                                // CreateCell on column 4 replaces the placeholder cell created
                                // above. The new cell has no style, which is why the style is set
                                // again afterwards.
                                cell = row.CreateCell(4);
                                cell.SetCellValue(MainWindow.AllDevices.CrossSecD1[i - 1].ToString());
                            }
                            else
                            {
                                cell = row.CreateCell(4);
                                cell.SetCellValue("\\");
                            }

                            if (i == num_loops)
                            {
                                cell.CellStyle = styles["norm11_bottom"];
                            }
                            else
                            {
                                cell.CellStyle = styles["norm11_none"];
                            }
                        }
                        else
                        {
                            cell = row.CreateCell(4);
                            cell.SetCellValue("\\");
                            if (i == num_loops)
                            {
                                cell.CellStyle = styles["norm11_bottom"];
                            }
                            else
                            {
                                cell.CellStyle = styles["norm11_none"];
                            }

                            cell = row.CreateCell(5);
                            cell.SetCellValue("\\");
                            if (i == num_loops)
                            {
                                cell.CellStyle = styles["norm11_bottom"];
                            }
                            else
                            {
                                cell.CellStyle = styles["norm11_none"];
                            }

                            cell = row.CreateCell(6);
                            cell.SetCellValue("\\");
                            if (i == num_loops)
                            {
                                cell.CellStyle = styles["norm11_bottomright"];
                            }
                            else
                            {
                                cell.CellStyle = styles["norm11_right"];
                            }
                        }
                    }
                }
                else
                {
                    // A loop without devices still gets every column from C to G, so the outline
                    // and the error repaint below have cells to work on.
                    cell = row.CreateCell(2);
                    cell.SetCellValue("\\");
                    if (i == num_loops)
                    {
                        cell.CellStyle = styles["norm11_bottom"];
                    }
                    else
                    {
                        cell.CellStyle = styles["norm11_none"];
                    }

                    cell = row.CreateCell(4);
                    cell.SetCellValue("\\");
                    if (i == num_loops)
                    {
                        cell.CellStyle = styles["norm11_bottom"];
                    }
                    else
                    {
                        cell.CellStyle = styles["norm11_none"];
                    }

                    cell = row.CreateCell(5);
                    cell.SetCellValue("\\");
                    if (i == num_loops)
                    {
                        cell.CellStyle = styles["norm11_bottom"];
                    }
                    else
                    {
                        cell.CellStyle = styles["norm11_none"];
                    }

                    cell = row.CreateCell(6);
                    cell.SetCellValue("\\");

                    if (i == num_loops)
                    {
                        cell.CellStyle = styles["norm11_bottomright"];
                    }
                    else
                    {
                        cell.CellStyle = styles["norm11_right"];
                    }
                }

                // Any result other than NO_ERROR or ERROR_NO_DEVICES marks the whole loop row in
                // red.
                if (ModelLoopCalc.PrevCalcResults[i - 1] != ModelHardware.AllCalcResults.NO_ERROR && ModelLoopCalc.PrevCalcResults[i - 1] != ModelHardware.AllCalcResults.ERROR_NO_DEVICES)
                {
                    for (int k = 1; k <= 6; k++)
                    {
                        // Builds an A1 reference for columns "B" to "G" (65 is "A", plus k) on the
                        // 1-based row number, then reads the column index back from it, which
                        // equals k. Example: k = 3 on row index 12 gives "D13" and Col 3.
                        var cellReference = new CellReference(Convert.ToChar(65 + k).ToString() + (row.RowNum + 1));
                        cell = row.GetCell(cellReference.Col);
                        // Rows before the last use the side and plain error styles. The last row
                        // uses the bottom variants so a red row still closes the outline.
                        if (i < num_loops)
                        {
                            if (k == 1) { cell.CellStyle = styles["err_norm11_left"]; }
                            else if (k == 6) { cell.CellStyle = styles["err_norm11_right"]; }
                            else { cell.CellStyle = styles["err_norm11_none"]; }
                        }
                        else
                        {
                            if (k == 1) { cell.CellStyle = styles["err_norm11_bottomleft"]; }
                            else if (k == 6) { cell.CellStyle = styles["err_norm11_bottomright"]; }
                            else { cell.CellStyle = styles["err_norm11_bottom"]; }
                        }
                    }
                    // Loops 1 to 4 count as the panel's and loops 5 to 8 as the extender's. Once
                    // set, a flag stays set for the rest of this export.
                    if (i <= 4)
                    {
                        panelError = true;
                    }
                    else if (i > 4 && i <= 8)
                    {
                        extError = true;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the consumption table. The left block holds the total panel current and, for
        /// panel type 0 only, the extender current. The right block holds the two battery times and
        /// the battery capacity. Each total is formatted to two decimals and uses the red style
        /// when FillPanelConf set the matching error flag.
        /// </summary>
        private void FillPanelConsum(string panelName, ISheet sheet, ref IRow row, ref int rowCnt, ref ICell cell, ref CellRangeAddress cra, Dictionary<string, ICellStyle> styles)
        {
            // -------------------------------------------------
            // Таблица №4 Потребление панелей
            // --------------------------------------------------
            // заголовок
            row = sheet.CreateRow(rowCnt);
            cell = row.CreateCell(1);
            cell.SetCellValue(Application.Current.Resources["pdf_PanelsConsum"].ToString());
            cell.CellStyle = styles["bold12_med_graybkg"];
            // The title row is split into two grey blocks, B to D and E to G, which sit over the
            // current totals and the battery values respectively.
            cra = new CellRangeAddress(rowCnt, rowCnt, 1, 3);
            RegionUtil.SetBorderTop((int)BorderStyle.Medium, cra, sheet);
            RegionUtil.SetBorderLeft((int)BorderStyle.Medium, cra, sheet);
            RegionUtil.SetBorderRight((int)BorderStyle.Medium, cra, sheet);
            RegionUtil.SetBorderBottom((int)BorderStyle.Medium, cra, sheet);
            sheet.AddMergedRegion(cra);
            cell = row.CreateCell(4);
            cell.SetCellValue(Application.Current.Resources["pdf_ReqHours"].ToString());
            cell.CellStyle = styles["bold12_med_graybkg"];
            cra = new CellRangeAddress(rowCnt, rowCnt, 4, 6);
            RegionUtil.SetBorderTop((int)BorderStyle.Medium, cra, sheet);
            RegionUtil.SetBorderLeft((int)BorderStyle.Medium, cra, sheet);
            RegionUtil.SetBorderRight((int)BorderStyle.Medium, cra, sheet);
            RegionUtil.SetBorderBottom((int)BorderStyle.Medium, cra, sheet);
            sheet.AddMergedRegion(cra);

            rowCnt += 1;
            row = sheet.CreateRow(rowCnt);
            // 500 height units make the first data row taller than the default for the 13 pt
            // labels.
            row.Height = 500;

            cell = row.CreateCell(1);
            cell.SetCellValue(Application.Current.Resources["lbl_ConsumptionTotalPan"].ToString());
            cell.CellStyle = styles["norm13_none"];
            cell = row.CreateCell(3);
            // The total is formatted with two decimals in the current culture and suffixed " A".
            // For example, 1.5 becomes "1.50 A", with the decimal separator following the culture;
            // the cell holds text.
            cell.SetCellValue((string.Format("{0:0.00}", MainWindow.AllDevices.ConsumptionTotalPan) + " A"));
            if (panelError)
            {
                cell.CellStyle = styles["err_bold13_bottom"];
            }
            else
            {
                cell.CellStyle = styles["bold13_bottom"];
            }
            cell = row.CreateCell(4);
            cell.SetCellValue(Application.Current.Resources["bat_DutyTime"].ToString());
            cell.CellStyle = styles["norm11_left"];
            cell = row.CreateCell(5);
            cell.SetCellValue(Application.Current.Resources["bat_FireTime"].ToString());
            cell.CellStyle = styles["norm11_none"];
            cell = row.CreateCell(6);
            cell.SetCellValue(Application.Current.Resources["pdf_BattCapacity"].ToString());
            cell.CellStyle = styles["norm11_right"];

            rowCnt += 1;
            row = sheet.CreateRow(rowCnt);

            // Without an extender line (types other than 0), the panel label (B to C) and its
            // value (D) are each merged down over both rows to fill the block. Type 0 keeps them
            // on the first row and uses the second row for the extender.
            if (MainWindow.AllDevices.PanelType != 0)
            {
                cra = new CellRangeAddress(rowCnt - 1, rowCnt, 1, 2);
                RegionUtil.SetBorderTop((int)BorderStyle.Medium, cra, sheet);
                RegionUtil.SetBorderLeft((int)BorderStyle.Medium, cra, sheet);
                RegionUtil.SetBorderRight((int)BorderStyle.None, cra, sheet);
                RegionUtil.SetBorderBottom((int)BorderStyle.Medium, cra, sheet);
                sheet.AddMergedRegion(cra);
                cra = new CellRangeAddress(rowCnt - 1, rowCnt, 3, 3);
                RegionUtil.SetBorderTop((int)BorderStyle.Medium, cra, sheet);
                RegionUtil.SetBorderLeft((int)BorderStyle.None, cra, sheet);
                RegionUtil.SetBorderRight((int)BorderStyle.Medium, cra, sheet);
                RegionUtil.SetBorderBottom((int)BorderStyle.Medium, cra, sheet);
                sheet.AddMergedRegion(cra);
            } 
            else
            {
                cra = new CellRangeAddress(rowCnt - 1, rowCnt - 1, 1, 2);
                RegionUtil.SetBorderTop((int)BorderStyle.Medium, cra, sheet);
                RegionUtil.SetBorderLeft((int)BorderStyle.Medium, cra, sheet);
                RegionUtil.SetBorderRight((int)BorderStyle.None, cra, sheet);
                RegionUtil.SetBorderBottom((int)BorderStyle.Medium, cra, sheet);
                sheet.AddMergedRegion(cra);
            }

            if (MainWindow.AllDevices.PanelType == 0)
            {
                cell = row.CreateCell(1);
                cell.SetCellValue(Application.Current.Resources["lbl_ConsumptionTotalExt"].ToString());
                cell.CellStyle = styles["norm13_none"];
                cra = new CellRangeAddress(rowCnt, rowCnt, 1, 2);
                RegionUtil.SetBorderTop((int)BorderStyle.Medium, cra, sheet);
                RegionUtil.SetBorderLeft((int)BorderStyle.Medium, cra, sheet);
                RegionUtil.SetBorderRight((int)BorderStyle.None, cra, sheet);
                RegionUtil.SetBorderBottom((int)BorderStyle.Medium, cra, sheet);
                sheet.AddMergedRegion(cra);
                cell = row.CreateCell(3);
                // The extender total comes from the view model as text and is parsed with
                // double.Parse in the current culture. A string that does not parse throws
                // FormatException.
                cell.SetCellValue((string.Format("{0:0.00}", double.Parse(MainWindow.ObjViewModelLoopCalc._displayConsumptionTotalExt)) + " A"));
                if (extError)
                {
                    cell.CellStyle = styles["err_bold13_bottom"];
                }
                else
                {
                    cell.CellStyle = styles["bold13_bottom"];
                }
            }

            cell = row.CreateCell(4);
            // InputsBattery[0] and InputsBattery[2] supply the two times shown under the labels
            // above. The bottom-left, bottom and bottom-right styles close the outline of the
            // right-hand block.
            cell.SetCellValue(MainWindow.AllDevices.InputsBattery[0] + " h");
            cell.CellStyle = styles["bold13_bottomleft"];
            cell = row.CreateCell(5);
            cell.SetCellValue(MainWindow.AllDevices.InputsBattery[2] + " h");
            cell.CellStyle = styles["bold13_bottom"];
            cell = row.CreateCell(6);
            cell.SetCellValue(MainWindow.AllDevices.OneBattCapacity + " Ah");
            cell.CellStyle = styles["bold13_bottomright"];
        }

        /// <summary>
        /// Writes the calculated capacity table: a title, captions for the panel and (type 0 only)
        /// the extender, a label row and a value row. For panel type 2 only the capacity is shown,
        /// and the panel block's rows are merged across B to D. Other types also show the module
        /// and accumulator counts. Panel values come from index 0 of the AllDevices arrays and
        /// extender values from index 1, except the extender capacity, which comes from the battery
        /// view model's display text.
        /// </summary>
        private void FillCapacities(string panelName, ISheet sheet, ref IRow row, ref int rowCnt, ref ICell cell, ref CellRangeAddress cra, Dictionary<string, ICellStyle> styles)
        {
            // -------------------------------------------------
            // Таблица №6 Расчётная ёмкость
            // --------------------------------------------------
            row = sheet.CreateRow(rowCnt);
            cell = row.CreateCell(1);
            cell.SetCellValue(Application.Current.Resources["pdf_CapacityCalc"].ToString());
            cell.CellStyle = styles["bold12_med_graybkg"];
            // Type 0 has two side-by-side blocks, so the title spans B to G. Other types have only
            // the panel block, so the title spans B to D.
            if (MainWindow.AllDevices.PanelType == 0)
            {
                cra = new CellRangeAddress(rowCnt, rowCnt, 1, 6);
                RegionUtil.SetBorderTop((int)BorderStyle.Medium, cra, sheet);
                RegionUtil.SetBorderLeft((int)BorderStyle.Medium, cra, sheet);
                RegionUtil.SetBorderRight((int)BorderStyle.Medium, cra, sheet);
                RegionUtil.SetBorderBottom((int)BorderStyle.Medium, cra, sheet);
                sheet.AddMergedRegion(cra);
            }
            else
            {
                cra = new CellRangeAddress(rowCnt, rowCnt, 1, 3);
                RegionUtil.SetBorderTop((int)BorderStyle.Medium, cra, sheet);
                RegionUtil.SetBorderLeft((int)BorderStyle.Medium, cra, sheet);
                RegionUtil.SetBorderRight((int)BorderStyle.Medium, cra, sheet);
                RegionUtil.SetBorderBottom((int)BorderStyle.Medium, cra, sheet);
                sheet.AddMergedRegion(cra);
            }

            rowCnt += 1;
            row = sheet.CreateRow(rowCnt);
            cell = row.CreateCell(1);
            // The panel caption repeats the panel name in parentheses after the localized word.
            cell.SetCellValue(Application.Current.Resources["per_Panel"].ToString() + " (" + panelName + ")");
            cell.CellStyle = styles["bold12_med"];
            cra = new CellRangeAddress(rowCnt, rowCnt, 1, 3);
            RegionUtil.SetBorderTop((int)BorderStyle.Medium, cra, sheet);
            RegionUtil.SetBorderLeft((int)BorderStyle.Medium, cra, sheet);
            RegionUtil.SetBorderRight((int)BorderStyle.Medium, cra, sheet);
            RegionUtil.SetBorderBottom((int)BorderStyle.Medium, cra, sheet);
            sheet.AddMergedRegion(cra);
            if (MainWindow.AllDevices.PanelType == 0)
            { 
                cell = row.CreateCell(4);
                cell.SetCellValue(Application.Current.Resources["per_Extender"].ToString());
                cell.CellStyle = styles["bold12_med"];
                cra = new CellRangeAddress(rowCnt, rowCnt, 4, 6);
                RegionUtil.SetBorderTop((int)BorderStyle.Medium, cra, sheet);
                RegionUtil.SetBorderLeft((int)BorderStyle.Medium, cra, sheet);
                RegionUtil.SetBorderRight((int)BorderStyle.Medium, cra, sheet);
                RegionUtil.SetBorderBottom((int)BorderStyle.Medium, cra, sheet);
                sheet.AddMergedRegion(cra);
            }

            rowCnt += 1;
            row = sheet.CreateRow(rowCnt);
            // 700 height units leave room for wrapped labels in the narrow capacity columns.
            row.Height = 700;

            cell = row.CreateCell(1);
            cell.SetCellValue(Application.Current.Resources["pdf_CalcCapacity"].ToString());
            cell.CellStyle = styles["norm11_bottomleft"];

            // Types 0 and 1 show three labels in B, C and D. For type 2 the single label is merged
            // across B to D and outlined as one cell.
            if (MainWindow.AllDevices.PanelType != 2)
            {
                cell = row.CreateCell(2);
                cell.SetCellValue(Application.Current.Resources["bat_Modules"].ToString());
                cell.CellStyle = styles["norm11_bottom"];
                cell = row.CreateCell(3);
                cell.SetCellValue(Application.Current.Resources["bat_PS72Accums"].ToString());
                cell.CellStyle = styles["norm11_bottomright"];
            }
            else
            { 
                cra = new CellRangeAddress(rowCnt, rowCnt, 1, 3);
                RegionUtil.SetBorderTop((int)BorderStyle.Medium, cra, sheet);
                RegionUtil.SetBorderLeft((int)BorderStyle.Medium, cra, sheet);
                RegionUtil.SetBorderRight((int)BorderStyle.Medium, cra, sheet);
                RegionUtil.SetBorderBottom((int)BorderStyle.Medium, cra, sheet);
                sheet.AddMergedRegion(cra);
            }

            if (MainWindow.AllDevices.PanelType == 0)
            {
                cell = row.CreateCell(4);
                cell.SetCellValue(Application.Current.Resources["pdf_CalcCapacity"].ToString());
                cell.CellStyle = styles["norm11_bottomleft"];
                cell = row.CreateCell(5);
                cell.SetCellValue(Application.Current.Resources["bat_Modules"].ToString());
                cell.CellStyle = styles["norm11_bottom"];
                cell = row.CreateCell(6);
                cell.SetCellValue(Application.Current.Resources["bat_PS72Accums"].ToString());
                cell.CellStyle = styles["norm11_bottomright"];
            }

            rowCnt += 1;
            row = sheet.CreateRow(rowCnt);

            cell = row.CreateCell(1);
            // BattCapacityCalc[0] is concatenated with " Ah", so the value is stored as text in
            // its default string form.
            cell.SetCellValue(MainWindow.AllDevices.BattCapacityCalc[0] + " Ah");
            cell.CellStyle = styles["bold13_bottomleft"];

            if (MainWindow.AllDevices.PanelType != 2)
            {
                cell = row.CreateCell(2);
                cell.SetCellValue(MainWindow.AllDevices.BattModulesCalc[0].ToString());
                cell.CellStyle = styles["bold13_bottom"];
                cell = row.CreateCell(3);
                cell.SetCellValue(MainWindow.AllDevices.BattAccumPS72Calc[0].ToString());
                cell.CellStyle = styles["bold13_bottomright"];
            }
            else
            { 
                cra = new CellRangeAddress(rowCnt, rowCnt, 1, 3);
                RegionUtil.SetBorderTop((int)BorderStyle.Medium, cra, sheet);
                RegionUtil.SetBorderLeft((int)BorderStyle.Medium, cra, sheet);
                RegionUtil.SetBorderRight((int)BorderStyle.Medium, cra, sheet);
                RegionUtil.SetBorderBottom((int)BorderStyle.Medium, cra, sheet);
                sheet.AddMergedRegion(cra);
            }

            if (MainWindow.AllDevices.PanelType == 0)
            {
                cell = row.CreateCell(4);
                // The extender capacity is read from the view model's display strings, while the
                // module and accumulator counts come from AllDevices index 1.
                cell.SetCellValue(MainWindow.ObjViewModelBattery.displayCalcCapacity[1] + " Ah");
                cell.CellStyle = styles["bold13_bottomleft"];
                cell = row.CreateCell(5);
                cell.SetCellValue(MainWindow.AllDevices.BattModulesCalc[1].ToString());
                cell.CellStyle = styles["bold13_bottom"];
                cell = row.CreateCell(6);
                cell.SetCellValue(MainWindow.AllDevices.BattAccumPS72Calc[1].ToString());
                cell.CellStyle = styles["bold13_bottomright"];
            }
        }

        /// <summary>
        /// Assembles and saves the workbook: document properties, styles, the title block in rows 1
        /// to 5, and then the four sections in order. Nothing touches the disk until the final
        /// File.Create, so an exception at any earlier step leaves no file behind and does not
        /// overwrite an existing one.
        /// </summary>
        private void CreateDocument(string fileName, string panelName, bool bosec)
        {
            // XSSFWorkbook produces the Office Open XML (.xlsx) format, whatever extension
            // fileName has.
            XSSFWorkbook workbook = new XSSFWorkbook();

            NPOI.POIXMLProperties xmlProps = workbook.GetProperties();
            NPOI.CoreProperties coreProps = xmlProps.CoreProperties;

            // The author property is filled from the company name in the running executable's
            // version information.
            coreProps.Creator = System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetEntryAssembly().Location).CompanyName;
            coreProps.Title = Application.Current.Resources["pdf_InfoTitle"].ToString();
            coreProps.Subject = Application.Current.Resources["pdf_InfoSubject"].ToString();

            Dictionary<string, ICellStyle> styles = CreateStyles(workbook);

            // The sheet is named after the file name without its extension, made a valid sheet
            // name (at most 31 characters, no [ ] : * ? / \); the whole name is written in the
            // project-name cell.
            ISheet sheet = workbook.CreateSheet(WorkbookUtil.CreateSafeSheetName(Path.GetFileNameWithoutExtension(fileName)));
            // Column A stays empty as a margin, since all content starts in column B. Widths are
            // given in 1/256 of a character width.
            sheet.SetColumnWidth(0, 768);

            // Row 0 is left blank. Rows 1 and 2 each hold a label merged over B to C and a value
            // merged over D to G, both with medium boxes.
            IRow row = sheet.CreateRow(1);

            // таблица 1
            ICell cell = row.CreateCell(1);
            cell.CellStyle = styles["bold11_med"];
            cell.SetCellValue(Application.Current.Resources["xls_ProjectName"].ToString());

            CellRangeAddress cra = new CellRangeAddress(row.RowNum, row.RowNum, 1, 2);
            RegionUtil.SetBorderTop((int)BorderStyle.Medium, cra, sheet);
            RegionUtil.SetBorderLeft((int)BorderStyle.Medium, cra, sheet);
            RegionUtil.SetBorderRight((int)BorderStyle.Medium, cra, sheet);
            RegionUtil.SetBorderBottom((int)BorderStyle.Medium, cra, sheet);
            sheet.AddMergedRegion(cra);

            cell = row.CreateCell(3);
            cell.CellStyle = styles["norm11_med_right"];
            // The project name shown is the file name without directory or extension.
            cell.SetCellValue(Path.GetFileNameWithoutExtension(fileName));
            cra = new CellRangeAddress(row.RowNum, row.RowNum, 3, 6);
            RegionUtil.SetBorderTop((int)BorderStyle.Medium, cra, sheet);
            RegionUtil.SetBorderLeft((int)BorderStyle.Medium, cra, sheet);
            RegionUtil.SetBorderRight((int)BorderStyle.Medium, cra, sheet);
            RegionUtil.SetBorderBottom((int)BorderStyle.Medium, cra, sheet);
            sheet.AddMergedRegion(cra);

            // таблица 2
            row = sheet.CreateRow(2);
            cell = row.CreateCell(1);
            cell.SetCellValue(Application.Current.Resources["xls_BOMdate"].ToString());
            cell.CellStyle = styles["bold11_med"];
            cra = new CellRangeAddress(row.RowNum, row.RowNum, 1, 2);
            RegionUtil.SetBorderTop((int)BorderStyle.Medium, cra, sheet);
            RegionUtil.SetBorderLeft((int)BorderStyle.Medium, cra, sheet);
            RegionUtil.SetBorderRight((int)BorderStyle.Medium, cra, sheet);
            RegionUtil.SetBorderBottom((int)BorderStyle.Medium, cra, sheet);
            sheet.AddMergedRegion(cra);

            cell = row.CreateCell(3);
            cell.CellStyle = styles["norm11_med_right"];
            // In a custom date format "." is a literal, so the date always reads day.month.year
            // with dots, whatever the culture.
            cell.SetCellValue(DateTime.Now.ToString("dd.MM.yyyy"));
            cra = new CellRangeAddress(row.RowNum, row.RowNum, 3, 6);
            RegionUtil.SetBorderTop((int)BorderStyle.Medium, cra, sheet);
            RegionUtil.SetBorderLeft((int)BorderStyle.Medium, cra, sheet);
            RegionUtil.SetBorderRight((int)BorderStyle.Medium, cra, sheet);
            RegionUtil.SetBorderBottom((int)BorderStyle.Medium, cra, sheet);
            sheet.AddMergedRegion(cra);

            // заголовок "Спецификация"
            row = sheet.CreateRow(4);
            cell = row.CreateCell(1);
            cell.SetCellValue(Application.Current.Resources["xls_BOM"].ToString());
            cell.CellStyle = styles["bold13_thin"];
            // The bill-of-materials title spans the full table width, B to G, in row 4, leaving
            // row 3 blank.
            cra = new CellRangeAddress(4, 4, 1, 6);
            RegionUtil.SetBorderTop((int)BorderStyle.Thin, cra, sheet);
            RegionUtil.SetBorderLeft((int)BorderStyle.Thin, cra, sheet);
            RegionUtil.SetBorderRight((int)BorderStyle.Thin, cra, sheet);
            RegionUtil.SetBorderBottom((int)BorderStyle.Thin, cra, sheet);
            sheet.AddMergedRegion(cra);

            // гловок таблицы "Спецификация"
            row = sheet.CreateRow(5);
            cell = row.CreateCell(1);
            cell.SetCellValue(Application.Current.Resources["xls_Category"].ToString());
            cell.CellStyle = styles["bold11_thin_graybkg"];
            cell = row.CreateCell(2);
            cell.SetCellValue(Application.Current.Resources["xls_Model"].ToString());
            cell.CellStyle = styles["bold11_thin_graybkg"];
            cell = row.CreateCell(3);
            cell.SetCellValue(Application.Current.Resources["xls_Description"].ToString());
            cell.CellStyle = styles["bold11_thin_graybkg"];
            // The description heading is merged over D to F to match the merged description area
            // of every item row.
            cra = new CellRangeAddress(5, 5, 3, 5);
            RegionUtil.SetBorderTop((int)BorderStyle.Thin, cra, sheet);
            RegionUtil.SetBorderLeft((int)BorderStyle.Thin, cra, sheet);
            RegionUtil.SetBorderRight((int)BorderStyle.Thin, cra, sheet);
            RegionUtil.SetBorderBottom((int)BorderStyle.Thin, cra, sheet);
            sheet.AddMergedRegion(cra);
            cell = row.CreateCell(6);
            cell.SetCellValue(Application.Current.Resources["xls_Quantity"].ToString());
            cell.CellStyle = styles["bold11_thin_graybkg"];

            cell.CellStyle = styles["bold11_thin_graybkg"];

            // Item rows start right below the heading row 5. Each section writer leaves rowCnt on
            // its last row, so each += 2 leaves one blank row between sections. Example: if the
            // bill of materials ends on row 20, the loop table starts on row 22.
            int rowCnt = 6;
            FillDevices(panelName, sheet, ref row, ref rowCnt, ref cell, ref cra, styles);

            // ---------------------------------------------------------------------
            rowCnt += 2;
            // Must run after FillDevices, which sets num_loops, and before FillPanelConsum, which
            // reads the error flags set here.
            FillPanelConf(panelName, bosec, sheet, ref row, ref rowCnt, ref cell, ref cra, styles);

            // ---------------------------------------------------------------------
            rowCnt += 2;
            FillPanelConsum(panelName, sheet, ref row, ref rowCnt, ref cell, ref cra, styles);

            // ---------------------------------------------------------------------
            rowCnt += 2;
            FillCapacities(panelName, sheet, ref row, ref rowCnt, ref cell, ref cra, styles);

            // File.Create overwrites an existing file. The stream is closed even if Write fails.
            using (FileStream fileStream = File.Create(fileName))
                workbook.Write(fileStream, false);
        }

        /// <summary>
        /// Accepts a name only if it is not blank and contains none of the characters
        /// Path.GetInvalidFileNameChars reports. It also requires that no file with that name
        /// already exists; a relative name is checked against the current directory. Path
        /// separators are among the invalid file-name characters, so a name that includes a
        /// directory is rejected.
        /// </summary>
        private bool IsValidFileName(string fName)
        {
            if (string.IsNullOrEmpty(fName)) return false;
            if (string.IsNullOrWhiteSpace(fName)) return false;
            if (fName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) return false;
            if (File.Exists(Path.Combine(fName))) return false;
            return true;
        }
    }
}
