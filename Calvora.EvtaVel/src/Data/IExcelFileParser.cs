using Calvora.EvtaVel.Template;
using System.Data;

namespace Calvora.EvtaVel.Data
{
    /// <summary>
    /// Reads the range or table a template's Excel data source names from a workbook stream.
    /// </summary>
    public interface IExcelFileParser
    {
        DataSet? GetExcelDataTableForDataSource(TemplateExcelDataSource dataSource, System.IO.Stream stream);
    }
}
