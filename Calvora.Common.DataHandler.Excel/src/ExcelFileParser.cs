using ClosedXML.Excel;
using Calvora.Common.Utils;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Template;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Calvora.Common.DataHandler.Excel {
  public class ExcelFileParser : IExcelFileParser
  {

    private static DataTable GetDataTableFromExcelRange(string dataTableName, string nameRange, string worksheet, string rangeAddress, Stream stream)
    {

      DataTable dt = new DataTable();

      // Without a data table name, the table takes the worksheet name.
      dt.TableName = dataTableName != null ? dataTableName : worksheet;

      using (var workbook = new XLWorkbook(stream))
      {
        IXLRange range;

        if (string.IsNullOrEmpty(nameRange))
        {
          if (string.IsNullOrEmpty(worksheet) || string.IsNullOrEmpty(rangeAddress))
          {
            throw new Exception("If no name range is provided, both the worksheet name and range address need to be provided");
          }

          range = workbook.Worksheet(worksheet).Range(rangeAddress);
        }
        else
        {
          // Lookup order is a workbook-scoped defined name, then a sheet-scoped name on any sheet,
          // then a table matched case-insensitively. Only the first area of a multi-area name is
          // read.
          range = (workbook.DefinedName(nameRange)?.Ranges.FirstOrDefault() ??
                    workbook.Worksheets.Where(w => w.DefinedNames.Contains(nameRange)).Select(w => w.DefinedName(nameRange)).FirstOrDefault()?.Ranges.FirstOrDefault()) ??
                    workbook.Table(nameRange, StringComparison.OrdinalIgnoreCase);

          if (range == null)
          {
            throw new Exception("The name range " + nameRange + " was not found in the workbook");
          }
        }

        // The column count runs up to the last used cell in the range's first row, and columns are
        // then read by position from 1 to that count.
        int cols = range.Row(1).LastCellUsed() is IXLCell lastHeader ? lastHeader.Address.ColumnNumber - range.RangeAddress.FirstAddress.ColumnNumber + 1 : 0;

        for (int i = 1; i <= cols; i++)
        {

          string columnName = "";

          var cell = range.Row(1).Cell(i);

          if (cell == null)
          {
            // A GUID keeps this header name unique among the columns.
            columnName = Guid.NewGuid().ToString();
          }
          else
          {
            columnName = cell.Value.ToString();
          }

          // A header already taken gets its position as suffix, so headers Time,Time become Time,Time_2.
          dt.Columns.Add(dt.Columns.Cast<DataColumn>().Any(c => string.Equals(c.ColumnName, columnName, StringComparison.Ordinal)) ? columnName + "_" + i : columnName);
        }

        // The first row is the header and is skipped. Only used rows are read, so blank rows
        // inside the range produce no data rows.
        foreach (var row in range.RowsUsed().Skip(1))
        {

          DataRow newRow = dt.NewRow();

          for (int i = 0; i < cols; i++)
          {
            var cell = row.Cell(i + 1);

            if (cell.DataType == XLDataType.DateTime)
            {
              // Dates are written in the sortable "s" form, yyyy-MM-ddTHH:mm:ss, so they don't
              // depend on the host culture.
              newRow[i] = ((DateTime)cell.Value).ToString("s", System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (cell.Value.IsBlank)
            {
              newRow[i] = "";
            }
            else
            {
              newRow[i] = cell.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
          }

          dt.Rows.Add(newRow);
        }

      }


      return dt;

    }



    public static DataSet GetExcelDataTableBySpecs(string filePath, ParsingSpecs specs)
    {
      // The path is normalised before it is checked. Paths starting with two backslashes are
      // rejected.
      filePath = Path.GetFullPath(filePath).TrimEnd(Path.DirectorySeparatorChar);

      //path validations
      if (!Path.IsPathRooted(filePath) || filePath.StartsWith("\\\\"))
      {
        throw new InvalidOperationException("Invalid path: " + filePath);
      }

      string fileName = Path.GetFileNameWithoutExtension(filePath);
      if (!Calvora.Common.Utils.IoUtils.IsValidFileName(fileName))
      {
        throw new InvalidOperationException("The filename contains invalid characters: " + fileName);
      }

      if (!File.Exists(filePath))
      {
        throw new Exception("File not found");
      }

      using FileStream? fileStream = File.OpenRead(filePath);

      DataSet? ds = CreateDataSetFromFile(specs, fileStream);

      if (ds != null)
      {
        return CreateExtraDataSet(ds);
      }
      return null;
    }

    public static string ParseExcelBookBySpecs(Stream stream, List<ParsingSpecs> allSpecs)
    {

      List<DataSet?> dataSets = new List<DataSet?>();

      foreach (var spec in allSpecs)
      {
        // Every spec reads from the same stream, in list order.
        dataSets.Add(CreateDataSetFromFile(spec, stream));
      }


      List<DataSet> extraDataSets = new List<DataSet>();

      if (dataSets != null)
      {
        foreach (var ds in dataSets)
        {
          extraDataSets.Add(CreateExtraDataSet(ds));
        }

        using (StringWriter stringWriter = new StringWriter())
        {
          DataSet book = new DataSet("workbook");
          foreach (var ds in extraDataSets)
          {
            foreach (DataTable dt in ds.Tables)
            {
              // Every table of every spec goes under one workbook root, and that one document is
              // returned. Tables of the same name share their rows.
              book.Merge(dt);
            }
          }
          book.WriteXml(stringWriter);
          return stringWriter.ToString();
        }

      }

      return "";
    }

    /// <summary>
    /// The first header stays, each input row's first value becomes a column, and each other input
    /// column becomes a row. For example, columns Name,Q1,Q2 with rows A,1,2 and B,3,4 become
    /// columns Name,A,B with rows Q1,1,3 and Q2,2,4. A repeated first-column value gets its column
    /// position as suffix, so A,A become A,A_3.
    /// </summary>
    private static DataTable GenerateTransposedTable(DataTable inputTable)
    {
      DataTable outputTable = new DataTable();
      outputTable.TableName = inputTable.TableName;

      // Add columns by looping rows

      // Header row's first column is same as in inputTable
      outputTable.Columns.Add(inputTable.Columns[0].ColumnName.ToString());

      // Header row's second column onwards, 'inputTable's first column taken
      foreach (DataRow inRow in inputTable.Rows)
      {
        string newColName = inRow[0].ToString();
        outputTable.Columns.Add(outputTable.Columns.Cast<DataColumn>().Any(c => string.Equals(c.ColumnName, newColName, StringComparison.Ordinal)) ? newColName + "_" + (outputTable.Columns.Count + 1) : newColName);
      }

      // Add rows by looping columns        
      for (int rCount = 1; rCount <= inputTable.Columns.Count - 1; rCount++)
      {
        DataRow newRow = outputTable.NewRow();

        // First column is inputTable's Header row's second column
        newRow[0] = inputTable.Columns[rCount].ColumnName.ToString();

        for (int cCount = 0; cCount <= inputTable.Rows.Count - 1; cCount++)
        {
          string colValue = inputTable.Rows[cCount][rCount].ToString();
          newRow[cCount + 1] = colValue;
        }
        outputTable.Rows.Add(newRow);
      }

      return outputTable;
    }

    private static DataSet? CreateDataSetFromFile(ParsingSpecs specs, Stream stream)
    {
      DataSet? ds = new DataSet()
      {
        DataSetName = "workbook"
      };
      // This address is only used when no range name is given, for example A1:D20.
      var rangeStr = specs.Range.StartCell + ":" + specs.Range.EndCell;

      var dt = GetDataTableFromExcelRange(specs.SpecsName, specs.RangeName, specs.SheetName, rangeStr, stream);
      if (specs.TransposeData)
        dt = GenerateTransposedTable(dt);

      ds.Tables.Add(dt);

      return ds;
    }

    /// <summary>
    /// Column names are changed on the input tables themselves. The output has only string columns,
    /// with the same row count and order.
    /// </summary>
    private static DataSet CreateExtraDataSet(DataSet? ds)
    {

      var newDataSet = new DataSet();

      newDataSet.DataSetName = ds.DataSetName;

      foreach (DataTable originalDataTable in ds.Tables)
      {

        DataTable safeDataTable = new DataTable();
        safeDataTable.TableName = originalDataTable.TableName;

        int index = 0;
        List<string> colNamesList = new List<string>();

        foreach (DataColumn originalColumn in originalDataTable.Columns)
        {
          index++;

          string cleanName = Calvora.Common.Utils.StringUtils.RemoveAccentCharactersFromString(originalColumn.ColumnName);
          cleanName = Calvora.Common.Utils.StringUtils.StripSpecialCharactersFromString(cleanName);

          // Empty names become col_ plus the 1-based position. Numeric names get a col_ prefix,
          // and a repeat falls back to the position, so headers 12,12 become col_12,col_2.
          string newName;
          if (string.IsNullOrEmpty(cleanName))
          {
            newName = "col_" + index.ToString();
          }
          else if (Calvora.Common.Utils.StringUtils.IsNumeric(cleanName))
          {
            var numericColumnName = "col_" + cleanName;
            if (colNamesList.Contains(numericColumnName))
            {
              newName = "col_" + index.ToString();
            }
            else
            {
              colNamesList.Add(numericColumnName);
              newName = numericColumnName;
            }
          }
          else
          {
            newName = cleanName;
          }
          while (originalDataTable.Columns.Cast<DataColumn>().Any(c => c != originalColumn && string.Equals(c.ColumnName, newName, StringComparison.Ordinal)))
          {
            newName = newName + "_" + index.ToString();
          }
          originalColumn.ColumnName = newName;
          safeDataTable.Columns.Add(new DataColumn(originalColumn.ColumnName));
        }

        // Rows are created first because they are then filled column by column.
        for (int i = 0; i < originalDataTable.Rows.Count; i++)
        {
          var row = safeDataTable.NewRow();
          safeDataTable.Rows.Add(row);
        }

        foreach (DataColumn column in originalDataTable.Columns)
        {
          var count = 0;
          foreach (DataRow oriRow in originalDataTable.Rows)
          {
            // Nulls in the input become 0 or "" before the value is copied.
            if (oriRow.IsNull(column.ColumnName))
            {
              if (CommonUtils.IsNumericType(column.DataType))
              {
                oriRow[column.ColumnName] = 0;
              }
              else
              {
                oriRow[column.ColumnName] = "";
              }
            }

            if (CommonUtils.IsNumericType(column.DataType) || StringUtils.IsNumeric(oriRow[column.ColumnName].ToString() ?? ""))
            {
              // Decimal commas become dots, so 3,5 is written as 3.5.
              safeDataTable.Rows[count][column.ColumnName] = oriRow[column.ColumnName].ToString().Replace(',', '.');
            }
            else
            {
              safeDataTable.Rows[count][column.ColumnName] = oriRow[column.ColumnName].ToString();
            }
            count++;
          }
        }
        newDataSet.Tables.Add(safeDataTable);
      }
      return newDataSet;
    }

    public DataSet? GetExcelDataTableForDataSource(TemplateExcelDataSource dataSource, Stream stream)
    {

      var ds = CreateDataSetFromFile(new ParsingSpecs
      {
        SheetName = dataSource.ExcelRangeSheet,
        RangeName = dataSource.ExcelRangeName,
        Range = new ParsingRange(dataSource.ExcelRangePoint1, dataSource.ExcelRangePoint2),
        SpecsName = string.IsNullOrEmpty(dataSource.ExcelRangeName) ? dataSource.ExcelRangeSheet : dataSource.ExcelRangeName,
        TransposeData = dataSource.TransposeData

      }, stream);

      if (ds != null)
      {
        return CreateExtraDataSet(ds);
      }
      return null;

    }
  }

  public class ParsingSpecs
  {

    //The sheet name from which we're gonna pull a range of cells.
    public string SheetName { get; set; }

    //The name of a defined range within the excel's book. Normally used instead of sheetname and range.
    public string RangeName { get; set; }

    //If no rangename is passed, we need to specify the position of the range of cells within the sheet. We create a range object to do it.
    public ParsingRange Range { get; set; }

    //The EvtaVel name of this spec. We need it to generate both the db entity and the piece of configuration whith the exact same name.
    public string SpecsName { get; set; }

    public bool TransposeData { get; set; }
  }


  public class ParsingRange
  {
    public string StartCell { get; set; }

    public string EndCell { get; set; }

    public ParsingRange(string startCell, string endCell)
    {

      this.StartCell = startCell;
      this.EndCell = endCell;

    }
  }
}
