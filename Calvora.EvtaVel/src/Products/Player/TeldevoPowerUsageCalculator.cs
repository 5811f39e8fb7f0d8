/*
 * Estimates power use for one statistics event as a per-event base rate multiplied by ratio and by
 * hours. A ratio of exactly zero returns 0 before the switch, and an event type with no case keeps
 * a rate of 0.
 */
namespace Calvora.EvtaVel.Products.Player
{
	/// <summary>
	/// Calculates power usage for <see cref="StatisticsEvent"/>
	/// </summary>
	public static class TeldevoPowerUsageCalculator
	{
		public static double CalculatePowerUsage(StatisticsEvent eventType, double totalHours, double ratio = 1)
		{
			double result = 0;

			if (ratio == 0)
				return result;
			switch (eventType)
			{
				case StatisticsEvent.Runtime:
					result = 1.1;
					break;
				case StatisticsEvent.Sleep:
					result = 0.2;
					break;
				case StatisticsEvent.Tts:
					// For TTS the ratio both picks a step rate and multiplies it: ratio 0.75
					// selects 0.5, so 2 hours give 0.5 × 0.75 × 2 = 0.75.
					if (ratio <= 0.5)
						result = 0.07;
					else if (ratio <= 0.6)
						result = 0.11;
					else if (ratio <= 0.7)
						result = 0.22;
					else if (ratio <= 0.8)
						result = 0.5;
					else if (ratio <= 0.9)
						result = 1.3;
					else
						result = 2;
					break;
				case StatisticsEvent.BrightnessChange:
					// This rate is already linear in ratio before the final multiply, so ratio 1
					// for 1 hour gives 0.0587925 + 0.119768 = 0.1785605.
					result = 0.0587925 * ratio + 0.119768;
					break;
				case StatisticsEvent.HttpRequest:
					result = 0.23;
					break;
				case StatisticsEvent.RenderSvg:
					result = 0.16;
					break;
				case StatisticsEvent.DisplayRender:
					result = 0.2;
					break;
				case StatisticsEvent.ReadGtfsFile:
					result = 0.2;
					break;
			}

			return result * ratio * totalHours;
		}
	}
}
