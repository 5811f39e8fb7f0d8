/*
 * Builds workbooks in memory with ClosedXML and saves them to a MemoryStream. ExcelFileParser then
 * reads them in one of two ways. GetExcelDataTableForDataSource takes a TemplateExcelDataSource
 * that names a defined name, an Excel table, or a sheet with two corner cells. The static
 * ParseExcelBookBySpecs takes per-sheet range specs and returns XML. The stream is rewound before
 * every parse, because SaveAs and any earlier parse leave it at the end. Together the tests pin
 * down header handling, cell values returned as strings, names for blank and repeated headers, and
 * transposition.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using Calvora.Common.DataHandler.Excel;
using Calvora.EvtaVel.Template;
using ClosedXML.Excel;
using Xunit;

namespace Program.Tests.Excel
{
    public class ExcelFileParserTests
    {
        [Fact]
        public void Reads_named_range_and_table_from_workbook()
        {
            // The program registers the code pages the column name cleaning needs at start.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            var stream = new MemoryStream();
            using (var workbook = new XLWorkbook())
            {
                var sheet = workbook.AddWorksheet("Data");
                sheet.Cell("A1").Value = "Item";
                sheet.Cell("B1").Value = "Price";
                sheet.Cell("A2").Value = "Tea";
                sheet.Cell("B2").Value = 1.5;
                sheet.Cell("A3").Value = "Cake";
                sheet.Cell("B3").Value = 2;
                // The defined name covers the header row and two data rows, so the parsed table
                // should have two rows.
                workbook.DefinedNames.Add("Prices", sheet.Range("A1:B3"));
                sheet.Cell("D1").Value = "Name";
                sheet.Cell("E1").Value = "Born";
                sheet.Cell("D2").Value = "Ann";
                sheet.Cell("E2").Value = new DateTime(2020, 1, 2);
                // A separate Excel table over D1:E2: one header row and one data row.
                sheet.Range("D1:E2").CreateTable("People");
                workbook.SaveAs(stream);
            }
            var parser = new ExcelFileParser();

            // SaveAs leaves the position at the end of the stream, so it is rewound before each
            // parse.
            stream.Position = 0;
            var prices = parser.GetExcelDataTableForDataSource(new TemplateExcelDataSource { ExcelRangeName = "Prices" }, stream).Tables[0];
            stream.Position = 0;
            // The table was created as "People", so this lookup is expected to find it regardless
            // of case.
            var people = parser.GetExcelDataTableForDataSource(new TemplateExcelDataSource { ExcelRangeName = "people" }, stream).Tables[0];

            // The DataTable takes its name from the requested range.
            Assert.Equal("Prices", prices.TableName);
            Assert.Equal(new[] { "Item", "Price" }, new[] { prices.Columns[0].ColumnName, prices.Columns[1].ColumnName });
            Assert.Equal(2, prices.Rows.Count);
            // Numbers come back as text, for example 1.5 as "1.5" and the whole number 2 as "2".
            Assert.Equal(new object[] { "Tea", "1.5" }, prices.Rows[0].ItemArray);
            Assert.Equal(new object[] { "Cake", "2" }, prices.Rows[1].ItemArray);
            // A date cell is returned as an ISO 8601 string with its time part.
            Assert.Equal(new object[] { "Ann", "2020-01-02T00:00:00" }, people.Rows[0].ItemArray);
        }

        [Fact]
        public void Blank_header_keeps_the_columns_right_of_it_and_headers_alike_once_cleaned_parse()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            var stream = new MemoryStream();
            using (var workbook = new XLWorkbook())
            {
                var sheet = workbook.AddWorksheet("Data");
                sheet.Cell("B1").Value = "Item";
                sheet.Cell("D1").Value = "Prix";
                // E1 differs from D1 only in its accented letter; after cleaning both read "Prix".
                sheet.Cell("E1").Value = "Pr\u00edx";
                sheet.Cell("F1").Value = "item";
                sheet.Cell("B2").Value = "Tea";
                sheet.Cell("C2").Value = "hot";
                sheet.Cell("D2").Value = 2;
                sheet.Cell("E2").Value = 3;
                sheet.Cell("F2").Value = "cup";
                workbook.SaveAs(stream);
            }
            stream.Position = 0;

            // Columns B through F give five columns and a single data row.
            var table = new ExcelFileParser().GetExcelDataTableForDataSource(new TemplateExcelDataSource { ExcelRangeSheet = "Data", ExcelRangePoint1 = "B1", ExcelRangePoint2 = "F2" }, stream).Tables[0];

            // The blank header is named by the table; names that only differ in case stay as they are.
            Assert.Equal(new[] { "Item", "Column1", "Prix", "Prix_4", "item" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            // The value under the blank header is kept in its own column, so no data shifts left.
            Assert.Equal(new object[] { "Tea", "hot", "2", "3", "cup" }, table.Rows[0].ItemArray);
        }

        [Fact]
        public void Book_with_two_specs_parses_to_one_xml_document()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            var stream = new MemoryStream();
            using (var workbook = new XLWorkbook())
            {
                var drinks = workbook.AddWorksheet("Drinks");
                drinks.Cell("A1").Value = "Item";
                drinks.Cell("A2").Value = "Tea";
                var cakes = workbook.AddWorksheet("Cakes");
                cakes.Cell("A1").Value = "Item";
                cakes.Cell("A2").Value = "Scone";
                workbook.SaveAs(stream);
            }
            stream.Position = 0;

            // Each spec reads A1:A2 of one sheet: header Item and one value.
            var xml = ExcelFileParser.ParseExcelBookBySpecs(stream, new[] { "Drinks", "Cakes" }.Select(s => new ParsingSpecs { SheetName = s, Range = new ParsingRange("A1", "A2") }).ToList());
            var root = System.Xml.Linq.XDocument.Parse(xml).Root;

            Assert.Equal("workbook", root.Name.LocalName);
            // The root has one child per spec, in the order given, each with an Item element
            // holding that sheet's value.
            Assert.Equal(new[] { "Tea", "Scone" }, root.Elements().Select(e => e.Element("Item").Value));
        }

        [Fact]
        public void Repeated_headers_and_repeated_first_column_values_when_transposed_parse()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            var stream = new MemoryStream();
            using (var workbook = new XLWorkbook())
            {
                var sheet = workbook.AddWorksheet("Data");
                sheet.Cell("A1").Value = "Stop";
                sheet.Cell("B1").Value = "Time";
                sheet.Cell("C1").Value = "Time";
                sheet.Cell("A2").Value = "Mill";
                sheet.Cell("B2").Value = "10:00";
                sheet.Cell("C2").Value = "11:00";
                sheet.Cell("A3").Value = "Mill";
                sheet.Cell("B3").Value = "12:00";
                sheet.Cell("C3").Value = "13:00";
                workbook.SaveAs(stream);
            }
            var source = new TemplateExcelDataSource { ExcelRangeSheet = "Data", ExcelRangePoint1 = "A1", ExcelRangePoint2 = "C3" };

            stream.Position = 0;
            var table = new ExcelFileParser().GetExcelDataTableForDataSource(source, stream).Tables[0];
            // The same source is reused with transposition turned on, and the stream is rewound
            // for the second parse.
            source.TransposeData = true;
            stream.Position = 0;
            var transposed = new ExcelFileParser().GetExcelDataTableForDataSource(source, stream).Tables[0];

            // The repeated "Time" is the third column of the range, so it becomes "Time_3". In the
            // same way, the second "Prix" earlier became "Prix_4" as the fourth column of B:F.
            Assert.Equal(new[] { "Stop", "Time", "Time_3" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(new object[] { "Mill", "10:00", "11:00" }, table.Rows[0].ItemArray);
            // After transposing, the first column (Stop, Mill, Mill) supplies the headers, and the
            // second Mill, in third position, becomes "Mill_3".
            Assert.Equal(new[] { "Stop", "Mill", "Mill_3" }, transposed.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            // The row built from the old third column starts with "Time_3", so repeated names are
            // already renamed before the data is transposed.
            Assert.Equal(new object[] { "Time_3", "11:00", "13:00" }, transposed.Rows[1].ItemArray);
        }
    }
}
