/*
 * Result of a PIN check, built through one of three constructors.
 */
namespace Calvora.EvtaVel.Products.Player
{
	public class PlayerActivationPinResult
	{
		public PlayerActivationPinResult(bool valid)
		{
			IsValid = valid;
		}

		public PlayerActivationPinResult(bool valid, string reason)
		{
			IsValid = valid;
			Reason = reason;
		}

		public PlayerActivationPinResult(bool valid, long playerId)
		{
			IsValid = valid;
			PlayerId = playerId;
		}

		public long PlayerId { get; }

		public bool IsValid { get; }

		/// <summary>
		/// Keeps the text "invalid pin" unless the reason constructor or a later set replaces it,
		/// even on a valid result; PlayerId stays 0 unless the player-id constructor is used.
		/// </summary>
		public string Reason { get; set; } = "invalid pin";
	}
}
