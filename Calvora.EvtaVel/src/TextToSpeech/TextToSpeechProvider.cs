/*
 * Identifies the speech synthesis backend. Its values are 1 and 11, so 0 matches neither member.
 */
namespace Calvora.EvtaVel.TextToSpeech
{
	public enum TextToSpeechProvider
	{
		AzureSpeechService = 1,
		LocalTeldevoSpeechSynthesis = 11
	}
}
