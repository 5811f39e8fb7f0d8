/*
 * Generic envelope for a list of DataType items together with paging and summary data. The data
 * and paging members stay null when absent, while summary starts as a new object.
 */
using System.Collections.Generic;

namespace Calvora.EvtaVel.Data.Facebook
{
    public class FacebookResponse<DataType>
    {
        public List<DataType> data
        {
            get;
            set;
        }

        public Paging paging
        {
            get;
            set;
        }
        public Summary summary
        {
            get;
            set;
        } = new();
    }
}
