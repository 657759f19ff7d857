/*
 * Builds MigraDoc table reports and returns PDFs as Base64 text. PrepareTableAndColumns creates a
 * document with two named styles, one A2 section and a table whose column widths are shares of the
 * printable width, topped by a shaded header row. AddRow then appends data rows to the last table
 * of the last section, so it needs a document built that way first. SaveAsBase64 renders the
 * finished document, while ConvertPdfToBase64 encodes a PDF already on disk.
 */
using MigraDoc.DocumentObjectModel;
using MigraDoc.DocumentObjectModel.Tables;
using MigraDoc.Rendering;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalroVia.Helpers
{
    /// <summary>
    /// Width is a relative weight, not a length: each column gets its share of the sum of all
    /// weights.
    /// </summary>
    public class PdfTableColumn
    {
        public string Name { get; set; }
        public float Width { get; set; }
        public PdfTableColumn(string name, float width)
        {
            this.Name = name;
            this.Width = width;
        }
    }
    public static class PDFHelper
    {
        public static string SaveAsBase64(this Document document)
        {
            using (var memoryStream = new System.IO.MemoryStream())
            {
                var pdfRenderer = new PdfDocumentRenderer();
                pdfRenderer.Document = document;
                pdfRenderer.RenderDocument();
                // The false argument leaves the memory stream open so its bytes can still be read
                // inside the using block.
                pdfRenderer.PdfDocument.Save(memoryStream, false);
                // Get the RAW data of the DocMemStream
                Byte[] bytes = memoryStream.ToArray();
                return Convert.ToBase64String(bytes);
            }
        }

        public static Document PrepareTableAndColumns(List<PdfTableColumn> columnList, double fontSize = 7)
        {
            Document document = new Document();
            var rowStyle = document.Styles.AddStyle("rowStyle", "Normal");
            rowStyle.Font.Name = "Times New Roman";
            rowStyle.Font.Size = fontSize;
            rowStyle.ParagraphFormat.PageBreakBefore = false;
            var headerStyle = document.Styles.AddStyle("headerStyle", "Normal");
            headerStyle.Font.Name = "Times New Roman";
            headerStyle.Font.Size = fontSize;
            headerStyle.Font.Bold = false;
            headerStyle.ParagraphFormat.PageBreakBefore = false;

            Section section = document.AddSection();
            // PageFormat A2 is set, then height 59.4 cm and width 42 cm are given explicitly;
            // plain numbers for the margins are points.
            section.PageSetup = document.DefaultPageSetup.Clone();
            section.PageSetup.PageFormat = PageFormat.A2;
            section.PageSetup.PageHeight = Unit.FromCentimeter(59.4);
            section.PageSetup.PageWidth = Unit.FromCentimeter(42);
            section.PageSetup.BottomMargin = 35;
            section.PageSetup.TopMargin = 35;
            section.PageSetup.LeftMargin = 12;
            section.PageSetup.RightMargin = 12;

            Table table = section.AddTable();
            table.Borders.Width = 0.25;

            // In landscape the page height serves as width. Example: 42 cm is about 1190.55 pt,
            // less 24 pt of margins gives 1166.55 pt; weights 1, 2, 1 give 291.64 pt per unit, so
            // columns of about 291.6, 583.3 and 291.6 pt.
            Unit pageWidth = section.PageSetup.Orientation == MigraDoc.DocumentObjectModel.Orientation.Landscape ? section.PageSetup.PageHeight : section.PageSetup.PageWidth;
            Unit endWidth = pageWidth - section.PageSetup.LeftMargin - section.PageSetup.RightMargin;
            Unit columnWidth = endWidth / columnList.Sum(x => x.Width);

            foreach (var item in columnList)
            {
                Column column = table.AddColumn(columnWidth * item.Width);
                column.Format.Alignment = ParagraphAlignment.Left;
            }
            var row = table.AddRow();
            // HeadingFormat makes MigraDoc repeat this row at the top of every page the table
            // spans.
            row.HeadingFormat = true;
            row.Shading.Color = new Color(190, 190, 190);
            row.Style = "headerStyle";
            row.Height = Unit.FromPoint(10);

            foreach (var column in columnList)
            {
                Paragraph paragraph1 = row.Cells[columnList.IndexOf(column)].AddParagraph(column.Name);
                row.Cells[columnList.IndexOf(column)].VerticalAlignment = VerticalAlignment.Center;
            }
            return document;
        }

        public static void AddRow(this Document document, object[] cellValues, bool isOddRow)
        {
            Section section = document.LastSection;
            Table table = section.LastTable;
            // Values fill cells by position, so there should be no more values than the table has
            // columns.
            Row row = table.AddRow();
            row.Style = "rowStyle";
            row.Height = Unit.FromPoint(10);

            for (int i = 0; i < cellValues.Length; i++)
            {
                // dynamic lets the ToString overloads below be picked at run time by the value's
                // real type.
                dynamic value = cellValues[i];
                string text = "";
                if (value != null)
                {
                    if (UtilityExtentions.IsFloatingType(value))
                    {
                        // Keeps two to eight decimals: 3.5 gives 3.50 and 1.123456789 gives
                        // 1.12345679, with the current culture's decimal separator.
                        text = value.ToString("0.00######");
                    }
                    else if (UtilityExtentions.IsDateTimeType(value))
                    {
                        text = value.ToShortDateString();
                    }
                    else
                    {
                        text = value.ToString();
                    }
                    Paragraph paragraph1 = row.Cells[i].AddParagraph(text.ConvertToTurkish());
                    row.Cells[i].VerticalAlignment = VerticalAlignment.Center;
                }
                else
                {
                    // A null value gives an empty cell that skips ConvertToTurkish and vertical
                    // centering.
                    row.Cells[i].AddParagraph(text);
                }
            }
            // Odd rows get a light gray, paler than the header's 190 gray, to stripe the table.
            if (isOddRow)
            {
                row.Shading.Color = new Color(239, 239, 239);
            }
        }

        public static string ConvertPdfToBase64(string pdfFilePath)
        {
            // The whole file is read into memory; a missing or unreadable path throws from
            // File.ReadAllBytes.
            byte[] pdfBytes = System.IO.File.ReadAllBytes(pdfFilePath);
            return Convert.ToBase64String(pdfBytes);
        }
    }
}
