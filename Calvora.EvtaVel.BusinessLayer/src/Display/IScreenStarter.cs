/*
 * Starts display instances from a display definition, together with the definition provider, file
 * store, logger and HTTP client they use. It can look an instance up by display id or list all of
 * them. It also exposes an HEVC switch, notification text, key input and asynchronous disposal.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Display
{
    public interface IScreenStarter
    {
        IScreenInstance Start(Calvora.EvtaVel.Display.DisplayDefinition display, Calvora.EvtaVel.Iplayer.IDefinitionProvider definitionProvider, Calvora.ServerFileStore.IFileStoreManager fileStoreManager, Calvora.Common.Logging.ICalvoraLogger calvoraLogger, HttpClient httpClient, bool sendProofOfPlay);
        IScreenInstance Get(long displayId);
        IEnumerable<IScreenInstance> Displays { get; }
        bool AllowHEVC { get; set; }
        Task DisposeAsync();
        void UpdateNotificationText(string text);
        Task SendKeyAsync(char key, bool sendKeyDown = true, bool sendKeyPress = true, bool sendKeyUp = true);
    }
}
