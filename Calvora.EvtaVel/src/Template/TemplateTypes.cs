/*
 * Numbers template kinds from 1. No member has 0 or 10, so the values jump from STATIC_TEMPLATE at
 * 9 to MENU at 11.
 */
namespace Calvora.EvtaVel.Template
{
	public enum TemplateTypes
	{
		MASTER_TEMPLATE = 1,
		IMMO = 2,
		MESSAGE = 3,
		EXTERNAL_DATA = 4,
		METEO = 5,
		BUILDING_DIRECTORY = 6,
		FULL_SCREEN_MESSAGE = 7,
		BUILDING_SCHEDULE = 8,
		STATIC_TEMPLATE = 9,

		MENU = 11,
		DIRECTORY = 12,
		SCHEDULE = 13,
        TRANSPORT = 14,

		PARKING = 15,

        FACEBOOK = 16,
	}
}
