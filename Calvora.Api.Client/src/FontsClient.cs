/*
 * Follows font data from a family to its members and then to a font file's bytes. Family and
 * member reads return model objects. The file read returns a FileResponse, whose Dispose closes
 * the stream and releases the response, so callers should wrap it in using.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Calvora.Common.Fonts;

namespace Calvora.Api.Client
{
    public interface IFontsClient
    {
        Task<FontFamily> GetFontFamilyAsync(long id, CancellationToken cancellationToken = default);
        Task<List<FontFamilyMember>> GetFontFamilyMembersAsync(long id, CancellationToken cancellationToken = default);
        Task<FontFamilyMember> GetFontFamilyMemberAsync(long id, CancellationToken cancellationToken = default);
        Task<FileResponse> GetFontFileContentAsync(long id, CancellationToken cancellationToken = default);
    }

    public class FontsClient : ApiClientBase, IFontsClient
    {
        public FontsClient(string baseUrl, HttpClient httpClient) : base(baseUrl, httpClient) { }

        public Task<FontFamily> GetFontFamilyAsync(long id, CancellationToken cancellationToken = default) => Get<FontFamily>($"api/fontfamilies/{id}", cancellationToken);
        /// <summary>
        /// The id is the family id, while the member lookup that follows takes a member id.
        /// </summary>
        public Task<List<FontFamilyMember>> GetFontFamilyMembersAsync(long id, CancellationToken cancellationToken = default) => Get<List<FontFamilyMember>>($"api/fontfamilies/{id}/members", cancellationToken);
        public Task<FontFamilyMember> GetFontFamilyMemberAsync(long id, CancellationToken cancellationToken = default) => Get<FontFamilyMember>($"api/fontfamilymembers/{id}", cancellationToken);
        /// <summary>
        /// The id names a font file under the fontfiles route; it is not a family member id.
        /// </summary>
        public Task<FileResponse> GetFontFileContentAsync(long id, CancellationToken cancellationToken = default) => Get<FileResponse>($"api/fontfiles/{id}/content", cancellationToken);
    }
}
