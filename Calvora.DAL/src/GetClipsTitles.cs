/*
 * Holds one Title string with its LanguageCode for the record identified by Id.
 */
using System.Diagnostics.CodeAnalysis;
namespace Calvora.DAL.Entities
{
    [ExcludeFromCodeCoverage]
    public class GetClipsTitles
    {
        public long Id { get; set; }
        public string LanguageCode { get; set; } = null!;
        public string Title { get; set; } = null!;
    }
}
