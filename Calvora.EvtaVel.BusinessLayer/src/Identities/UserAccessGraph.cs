/*
 * Root node of a user's access graph, together with the licence features and preferences attached
 * to that user. The node has no parent and takes the username as its name, -1 as its identifier
 * and EvvavioUser as its type. Apart from the base graph behaviour, the class only holds settable
 * properties with no logic.
 */
using Calvora.Common;
using Calvora.Common.Hierarchy;

using Calvora.EvtaVel.Alerts;

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;


namespace Calvora.EvtaVel.BusinessLayer.Identities
{
    /// <summary>
    /// Classe de definição da arvore de acessos de um usuário
    /// </summary>
    public class UserAccessGraph : AccessGraph
    {
        /// <summary>
        /// Construtor
        /// </summary>
        /// <param name="username">Nome de usuário</param>
        public UserAccessGraph(string username) : base(null, username, -1, false, typeof(EvvavioUser)){ }
        /// <summary>
        /// Nome do usuário
        /// </summary>
        public string Username
        {
            // Name is the username passed to the base constructor, and there is no setter.
            get => Name;
        }

        /// <summary>
        /// Se o usuário pode acessar relatórios
        /// </summary>
        public bool LicenceCanUseReporting
        {
            // This and the other licence flags start false and are never computed here; they hold
            // whatever the caller assigns.
            get;
            set;
        }

        /// <summary>
        /// Se o usuário tem permissão para acessar wayfinding
        /// </summary>
        public bool LicenceCanUseWayfinding
        {
            get;
            set;
        }

        public bool LicenceCanUseAuditLog
        {
            get;
            set;
        }

        public bool LicenceCanUseTemplateEdition
        {
            get;
            set;
        }

        public bool LicenceCanUseTemplateInDisplayDelete
        {
            get;
            set;
        }

        public bool LicenceCanUseTemplateInDisplayAdd
        {
            get;
            set;
        }

        public bool LicenceCanUseTemplateInDisplayEdit
        {
            get;
            set;
        }

        public bool LicenceCanUseEmergencyMessage
        {
            get;
            set;
        }

        public bool LicenceCanUseAPI
        {
            get;
            set;
        }

        public bool LicenceCanDistributionModule
        {
            get;
            set;
        }

        public bool LicenceCanUseMenuRealEstate
        {
            get;
            set;
        }

        public bool LicenceCanUseTemplateEditorActions
        {
            get;
            set;
        }

        public bool LicenceCanUseContactSales
        {
            get;
            set;
        }

        public bool LicenceCanUseDataSourceManagement
        {
            get;
            set;
        }

        public bool LicenceCanUseExternalData
        {
            get;
            set;
        }

        /// <summary>
        /// Null when no expiry has been assigned.
        /// </summary>
        public DateTimeOffset? ExpirationDate
        {
            get;
            set;
        }

        /// <summary>
        /// The explicit false initialiser matches the default of the two filter flags that follow.
        /// </summary>
        public bool PlaylistClipsOpenedByDefault
        {
            get;
            set;
        } = false;

        public bool PlaylistFilterExpiredClipsByDefault
        {
            get;
            set;
        }

        public bool PlaylistFilterDisabledClipsByDefault
        {
            get;
            set;
        }

        /// <summary>
        /// Free-form string; no format is checked here.
        /// </summary>
        public string Timezone { get; set; }

        /// <summary>
        /// Null until assigned, since the constructor does not create the list.
        /// </summary>
        public List<AlertCode> ValidAlertCodes { get; set; }

        public bool EnableNotifications { get; set; }
    }
}
