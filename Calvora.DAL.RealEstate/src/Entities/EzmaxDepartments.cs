/*
 * Maps a department row: a long Id, a code, a byte active flag, two name fields and an optional
 * integer GroupId.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Calvora.DAL.RealEstate.Entities
{
    public class EzmaxDepartments
    {
         
        public long Id { get; set; }
        public string DepartmentCode { get; set; }
        public byte Active { get; set; }
        public string DepartmentName1 { get; set; }
        public string DepartmentName2 { get; set; }
        public int? GroupId { get; set; }
    }
}
