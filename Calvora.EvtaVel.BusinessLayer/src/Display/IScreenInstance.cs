/*
 * Represents one display bound to a display id and a player id. It opens asynchronously and can
 * take a new definition, package updates, licence status, notification text and key input. It can
 * also be closed or restarted.
 */
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Display
{
    public interface IScreenInstance
    {
        Task OpenAsync();
        Task UpdateDefinitionAsync(Calvora.EvtaVel.Display.DisplayDefinition displayDefinition);
        void Close();
        void Restart();
        long DisplayId { get; }
        bool SendProofOfPlay { get; }
        long PlayerId { get; }
        bool ShouldDisplay { get; set; }
        Task SendPackageUpdateAsync(Calvora.EvtaVel.Iplayer.Update.IplayerUpdate update);
        void UpdateLicence(Calvora.EvtaVel.Products.LicenceStatus status);
        void UpdateNotificationText(string text);
        Task SendKeyAsync(char key, bool keyDown = true, bool keyPress = true, bool keyUp = true);
    }
}
