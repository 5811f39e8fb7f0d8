/* Stand-in for the web player (iplayer/iplayer.js): once the page and the definition and data scripts
   have loaded, it shows which display and player it plays and how many entries the definition and data
   hold, hides the loading screen, and counts the updates and licence changes iclient sends to #iplayer
   ("playerUpdate", "licenceUpdate"). */
(function () {
    var state = { updates: 0, lastUpdate: 0, licence: null };

    function count(value) {
        if (value === null || value === undefined) { return 0; }
        return typeof value === 'object' ? Object.keys(value).length : 1;
    }

    function render() {
        var player = document.getElementById('iplayer');
        player.innerText = 'Display ' + _iplayerConfig.DisplayId + ' of player ' + _iplayerConfig.PlayerId +
            ': definition ' + count(_iplayerConnection.getDefinition()) + ', data ' + count(_iplayerConnection.getData()) +
            ', updates ' + state.updates + ' (last #' + state.lastUpdate + ')' +
            (state.licence === null ? '' : ', licence ' + state.licence);
    }

    window.addEventListener('load', function () {
        var loading = document.getElementById('loadingVisual');
        if (loading) { loading.style.display = 'none'; }
        render();
        if (window.jQuery) {
            jQuery('#iplayer').on('playerUpdate', function (e, update, number) {
                state.updates++;
                state.lastUpdate = number;
                render();
            });
            jQuery('#iplayer').on('licenceUpdate', function (e, status) {
                state.licence = status;
                render();
            });
        }
    });
})();
