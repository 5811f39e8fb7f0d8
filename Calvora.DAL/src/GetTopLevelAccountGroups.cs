/*
 * Plain two-field data shape without tracking logic; both fields are nullable and can hold null.
 */
using Calvora.Common;
using System.ComponentModel.DataAnnotations.Schema;

namespace Calvora.DAL.Entities
{
    public class GetTopLevelAccountGroups
    {
        public long? Id_GroupAccounts { get; set; }
        public int? Level_1_Parent_GroupAccountId { get; set; }
    }

}
