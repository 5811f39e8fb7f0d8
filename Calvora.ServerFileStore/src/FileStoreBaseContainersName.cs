namespace Calvora.ServerFileStore;

/// <summary>
/// Contains the names the base containers
/// </summary>
public static class FileStoreBaseContainersName
{
	/// <summary>
	/// Base container with the name "Data"
	/// </summary>
	public static readonly string Data = "Data";
	/// <summary>
	/// Base container with the name "Temp"
	/// </summary>
	public static readonly string Temp = "Temp";
	/// <summary>
	/// Base container with the name "WebContent"
	/// </summary>
	public static readonly string WebContent = "WebContent";
	/// <summary>
	/// Base container with the name "TemplateIcons"
	/// </summary>
	public static readonly string TemplateIcons = "TemplateIcons";
	/// <summary>
	/// Base container with the name "Screenshots"
	/// </summary>
	public static readonly string Screenshots = "Screenshots";
	/// <summary>
	/// Base container with the name "Fonts"
	/// </summary>
	public static readonly string Fonts = "Fonts";
	/// <summary>
	/// Base container with the name "LogFiles"
	/// </summary>
	public static readonly string LogFiles = "LogFiles";
}
