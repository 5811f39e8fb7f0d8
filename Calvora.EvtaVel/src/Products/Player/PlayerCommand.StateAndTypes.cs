namespace Calvora.EvtaVel.Products.Player
{
	/// <summary>
	/// Scheduled is 0, so an unset state reads as Scheduled; OnGoing, Done and Executing take 1 to
	/// 3 by position, so inserting a member renumbers them.
	/// </summary>
	public enum PlayerCommandState
	{
		/// <summary>Kommandot är schemalagt för exekvering eller på väg att exekveras.</summary>
		Scheduled = 0,
		/// <summary>Kommandot är just nu på väg att exekveras</summary>
		OnGoing,
		/// <summary>Kommandot är exekverat</summary>
		Done,
		/// <summary>Kommandot är inte längre schemalagt utan exekveras just nu.</summary>
		Executing,
		/// <summary>Workflow körd som jobb. Internt i konsolprojektet.</summary>
		[System.Obsolete]
		Running = 99,
	}

	/// <summary>
	/// Each command's text equals its constant name; changing the text changes the value every
	/// comparison uses.
	/// </summary>
	public static class PlayerCommandsTypes
	{
		public const string ForceUpdate = "ForceUpdate";
		public const string RestartPlayerSoftware = "RestartPlayerSoftware";
		public const string OpenDisplay = "OpenDisplay";
		public const string CloseDisplay = "CloseDisplay";
		public const string GetLogFile = "GetLogFile";
		public const string UpdateFirmware = "UpdateFirmware";
		public const string GetPlayerInfo = "GetPlayerInfo";
	}
}
