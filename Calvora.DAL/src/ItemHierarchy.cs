namespace Calvora.DAL.Entities
{
    /// <summary>
    /// A plain class, not an NorleTroEntity, so it has no BeforeTrackAsync hook.
    /// </summary>
    public class ItemHierarchy
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string NameFR { get; set; }
        public string NameEN { get; set; }
        public long? ParentGroup { get; set; }
        public string ParentType { get; set; }
        public int HLevel { get; set; }
        public string HPath { get; set; }
        public string ItemType { get; set; }
        public long? ParentModelId { get; set; }
        public int FileType { get; set; }
    }
}
