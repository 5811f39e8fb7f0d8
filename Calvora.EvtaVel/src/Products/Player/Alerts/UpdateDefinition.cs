/*
 * Describes a system update with its categories, publish and install dates, title and state, and
 * maps category identifiers to UpdateCategory values.
 */
using System;
using System.Collections.Generic;

namespace Calvora.EvtaVel.Products.Player.Alerts
{
    public class UpdateDefinition
    {
        public List<UpdateCategory> Categories { get; set; } = new List<UpdateCategory>();

        public DateTime? DatePublished { get; set; }
        public DateTimeOffset? InstallDate { get; set; }

        public string Title { get; set; }

        public UpdateState UpdateState { get; set; }

        /// <summary>
        /// Lowercases the input before matching, so case does not matter. Besides the fixed
        /// identifiers, the words driver and quality map to Drivers and Updates, and any other text
        /// returns null. A null argument throws NullReferenceException from the ToLower call
        /// instead of returning null.
        /// </summary>
        public static UpdateCategory? ParseUpdateCategory(string updateCategory)
        {
            switch (updateCategory.ToLower())
            {
                case "5c9376ab-8ce6-464a-b136-22113dd69801":return UpdateCategory.Applications;
                case "e6cf1350-c01b-414d-a61f-263d14d133b4":return UpdateCategory.CriticalUpdates;
                case "e0789628-ce08-4437-be74-2495b842f43b": return UpdateCategory.DefinitionUpdates;
                case "ebfc1fc5-71a4-4f7b-9aca-3b9a503104a0":case "driver": return UpdateCategory.Drivers;
                case "b54e7d24-7add-428f-8b75-90a396fa584f": return UpdateCategory.FeaturePacks;
                case "0fa1201d-4330-4fa8-8ae9-b877473b6441":return UpdateCategory.SecurityUpdates;
                case "68c5b0a3-d1a6-4553-ae49-01d3a7827828": return UpdateCategory.ServicePacks;
                case "b4832bd8-e735-4761-8daf-37f882276dab":return UpdateCategory.Tools;
                case "28bc880e-0592-4cbf-8f95-c79b17911d5f":return UpdateCategory.UpdateRollups;
                case "cd5ffd1e-e932-4e3a-bf74-18bf0b1bbd83":case "quality": return UpdateCategory.Updates;
                default:return null;
            }
        }

    }

}
