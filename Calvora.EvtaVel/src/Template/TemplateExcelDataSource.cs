/*
 * Excel-backed template data source that adds a range name, a sheet, two corner cells and a
 * transpose flag to TemplateDataSource.
 */
using System.ComponentModel.DataAnnotations;

namespace Calvora.EvtaVel.Template
{
	public class TemplateExcelDataSource : TemplateDataSource
	{
		/// <summary>
		/// Read-only alias of the inherited SourceFileId with no storage of its own.
		/// </summary>
		[Obsolete]
		public long FromExcelFileId
		{
			get
			{
				return SourceFileId;
			}
		}

		[StringLength(100)]
		public string ExcelRangeName { get; set; }

		[StringLength(100)]
		public string ExcelRangeSheet { get; set; }

		[StringLength(7)]
		public string ExcelRangePoint1 { get; set; }

		[StringLength(7)]
		public string ExcelRangePoint2 { get; set; }

		public bool TransposeData { get; set; }
	}
}
