/*
 * Sends one email to several recipients, as HTML by default, with an optional sender display name
 * and CC and BCC lists.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Email
{
    public interface IEmailSender
    {
        Task SendEmailAsync(IEnumerable<string> to, string subject, string message, string fromDisplayName = "", bool isHtml = true, IEnumerable<string> cc = null, IEnumerable<string> bcc = null);
    }
}
