/*
 * Pairs an old and a current data source key with clip ids, a DataSource and a clip; only visible
 * inside its assembly.
 */
using System.Collections.Generic;
using Calvora.EvtaVel.Iplayer.ModelDefinition;


namespace Calvora.EvtaVel.Iplayer.ModelData
{
    class UpdateDataSourceInfo
    {
        // Properties

        public string OldDataSourceKey { get; set; }

        public string DataSourceKey { get; set; }

        public List<string> ClipIdList { get; set; }

        public DataSource DataSource { get; set; }

        public IplayerClip Clip { get; set; }

        public string ClipId { get; set; }
    }
}
