namespace Calvora.EvtaVel.Template
{
	/// <summary>
	/// Specifikt mallen. T.ex: Immo, Nyheter, Meteorologiska data
	/// </summary>
	public enum DataType
	{
		/// <summary>
		/// Templates that doesn't use component data
		/// </summary>
		NoData = 0,
		/// <summary>
		/// No member is 1; values 2 to 5 match TemplateTypes, but later ones differ, e.g. 7 and 8.
		/// </summary>
		Immo = 2,
		Message = 3,
		ExternalData = 4,
		Meteo = 5,
		DirectoryTenants = 6,

		/// <summary>
		/// (Deprecated) Schema för fastighet
		/// </summary>
		BuildingSchedule = 7,

		/// <summary>
		/// Meteo data
		/// </summary>
		Weather = 8,

		Menu = 11,
		Directory = 12,
		Schedule = 13,


		MotionDetection = 201,
		TextToSpeech = 202,
        Transport = 203
    }
}
