/* Stand-in for the web player's configuration script (iplayer/iplayerConfig.js): defines the global
   _iplayerConfig, which the start page iclient serves at /index/{displayId} then fills in (ApiConfig,
   EnableLog, DisplayId, PlayerId). */
var _iplayerConfig = {
    ApiConfig: {},
    EnableLog: false,
    DisplayId: null,
    PlayerId: null
};
