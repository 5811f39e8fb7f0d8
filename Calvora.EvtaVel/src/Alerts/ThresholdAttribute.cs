using System;

namespace Calvora.EvtaVel.Alerts
{
    /// <summary>
    /// Read from AlertCode members. Unit defaults to None and the three Supports flags default to
    /// true, so a bare Threshold enables everything.
    /// </summary>
    public class ThresholdAttribute : Attribute
    {
		/// <summary>
		/// Threshold aceita subcodes
		/// </summary>
		public bool HasSubCodes { get; set; }
		/// <summary>
		/// Limiar é um valor decimal exemplo: voltagem
		/// </summary>
		public bool IsDecimal { get; set; }
		/// <summary>
		/// Valores podem ser negativos
		/// </summary>
		public bool CanBeNegative { get; set; }
		public ThresholdUnit Unit { get; set; }
		/// <summary>
		/// Definir se o limiar suporta valores de mínimo e máximo críticos
		/// </summary>
		public bool SupportsThresholds { get; set; } = true;
		/// <summary>
		/// Suporta valor
		/// </summary>
		public bool SupportsValue { get; set; } = true;
		/// <summary>
		/// Suporta duração
		/// </summary>
		public bool SupportsDuration { get; set; } = true;
    }
}
