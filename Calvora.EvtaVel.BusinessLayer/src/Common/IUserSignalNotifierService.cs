/*
 * Sends payload signals to a top-level group or to super administrators, and tells one user to log
 * out.
 */
using Calvora.DAL.Entities;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Common
{
    public interface IUserSignalNotifierService
    {
        Task SendSignalAsync(long topLevelGroup, object payload);
        Task SendSignalToSuperAdminsAsync(object payload);
        Task SendSignalToUserToLogout(Iuser user);
    }
}
