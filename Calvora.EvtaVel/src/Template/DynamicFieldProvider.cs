namespace Calvora.EvtaVel.Template
{
	/// <summary>
	/// Values 3 and 9 are skipped, so numbers do not follow declaration order.
	/// </summary>
	public enum DynamicFieldType
	{
		/// <summary>
		/// Standard single or multiline text
		/// </summary>
		Text = 0,

		/// <summary>
		/// Any image file
		/// </summary>
		Image = 1,

		/// <summary>
		/// Number with integer or decimals
		/// </summary>
		Number = 2,

		/// <summary>
		/// True/False value
		/// </summary>
		Checkbox = 4,

		/// <summary>
		/// Html that can defined in CK editor
		/// </summary>
		Html = 5,

		/// <summary>
		/// Date and time
		/// </summary>
		Date = 6,

		/// <summary>
		/// Pick color with HTML5
		/// </summary>
		ColorPicker = 7,

		/// <summary>
		/// Single line selection from dynamic pre defined values
		/// </summary>
		ValueList = 8,

		/// <summary>
		/// Video file upload (not used)
		/// </summary>
		Video = 10,

		/// <summary>
		/// Pick new Data Source
		/// </summary>
		ExternalData = 11,

		/// <summary>
		/// PDF file upload
		/// </summary>
		Pdf = 12,

		/// <summary>
		/// Single line text only
		/// </summary>
		SingleLineText = 13,
		FacebookButton = 14,

        /// <summary>
        /// Generic value set by stream or player
        /// </summary>
        Hidden = 15,
        HiddenTextbox = 16,

        /// <summary>
        /// Select from a list of values based on the choosen Data Source
        /// </summary>
        SelectList = 17,

        /// <summary>
        /// Choice of one of the pages of the signed-in Facebook account
        /// </summary>
        FacebookPage = 18
	}

	/// <summary>
	/// Only some field types have a string; FONT_SIZE has no DynamicFieldType member, and Hidden,
	/// HiddenTextbox, SelectList and FacebookButton have no string.
	/// </summary>
	public static class DynamicFieldTypeStrings
	{
		public const string TEXT = "text";
		public const string NUMBER = "number";
		public const string IMAGE = "image";
		/// <summary>
		/// VIDEO is kept here while the Video field type is described as not used.
		/// </summary>
		public const string VIDEO = "video";
		public const string CHECKBOX = "checkbox";
		public const string HTML = "html";
		public const string DATE = "date";
		public const string COLORPICKER = "colorpicker";
		public const string VALUELIST = "valuelist";
		public const string FONT_SIZE = "fontsize";
		public const string EXTERNAL_DATA = "externaldata";
		public const string PDF = "pdf";
		public const string SINGLELINETEXT = "singlelinetext";
	}
}
