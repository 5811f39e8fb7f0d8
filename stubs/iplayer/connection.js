/* Stand-in for the web player's connection script (iplayer/connection.js): the local adapter that
   hands the player the definition and data iclient serves as the scripts /definition/{displayId}
   (_localAdapter_playerDefinition) and /data/{displayId} (_localAdapter_playerData). */
var _iplayerConnection = {
    getDefinition: function () {
        return typeof _localAdapter_playerDefinition === 'undefined' ? null : _localAdapter_playerDefinition;
    },
    getData: function () {
        return typeof _localAdapter_playerData === 'undefined' ? null : _localAdapter_playerData;
    }
};
