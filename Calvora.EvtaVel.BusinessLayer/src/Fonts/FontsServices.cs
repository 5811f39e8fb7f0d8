/*
 * Serves font data for the business layer. It reads font families, members, styles, weights and
 * stretches through the EF context, and saves or deletes them through repositories after
 * base-class access checks. Uploaded font files go to the fonts file store, named by their SHA-256
 * hash. Group queries merge families owned along the group's path with families shared through
 * special permission rows. The display and player methods walk templates, playlists, directories,
 * messages and urgent messages, once the entities crawler has loaded them, to collect linked font
 * family IDs. A migration method parses stored HTML and template XML and inserts any missing font
 * link rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using AutoMapper;
using Calvora.Common;
using Calvora.Common.Fonts;
using Calvora.Common.DataHandler;
using Calvora.DAL;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.BusinessLayer.Templates;
using Calvora.EvtaVel.BusinessLayer.Util;
using Calvora.EvtaVel.Components;
using Calvora.EvtaVel.Data.Directory;
using Calvora.EvtaVel.Data.Messages;
using Calvora.EvtaVel.Data.Schedule;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Playlist;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Products.Player;
using Microsoft.EntityFrameworkCore;
using Microsoft.AspNetCore.Authorization;
using Calvora.EvtaVel.Template;
using Calvora.ServerFileStore;
using Calvora.EvtaVel.BusinessLayer.Directory;

namespace Calvora.EvtaVel.BusinessLayer.Fonts;

/// <summary>
/// Uses the context, mapper, hierarchy services, file store manager and repository provider held by
/// the base services, which the constructor passes up.
/// </summary>
public class FontsServices:EvvavioBaseServices
{
    /// <summary>
    /// Optional crawler that fills a display's related entities; the display and player font
    /// methods call it directly, so those need an instance supplied at construction.
    /// </summary>
    private EntitiesCrawler entitiesCrawler;
    /// <summary>
    /// Optional reader of a font's name and style from a stream; SaveFontFileContentAsync throws
    /// InvalidOperationException when it is null and saveInfo is true.
    /// </summary>
    private readonly IFontFileInfoProvider fontFileInfoProvider;

    /// <summary>
    /// Passes the shared dependencies to the base class and keeps the crawler and font info
    /// provider, both of which may be left null.
    /// </summary>
    public FontsServices(DAL.Entities.IxraNix context, IAuthorizationService authorizationService,
        IFileStoreManager fileStoreManager,
        IRepositoryProvider repositoryProvider, 
        IMapper mapper,
        HierarchyServices hierarchyServices = null, EntitiesCrawler entitiesCrawler = null, IFontFileInfoProvider fontFileInfoProvider = null) 
        : base(context, authorizationService, mapper,hierarchyServices,fileStoreManager,repositoryProvider)
    {
        this.entitiesCrawler = entitiesCrawler;
        this.fontFileInfoProvider = fontFileInfoProvider;
    }
    /// <summary>
    /// Returns font families visible to a group. includeInherited adds inheritable families from
    /// the group's path, inheritedOnly keeps only inheritable ones, and includeShared adds families
    /// granted through read permission rows.
    /// </summary>
    public async Task<List<FontFamily>> GetAllFontsForGroupAsync(long accountGroupId, bool includeInherited = false,bool includeMembers=false,bool inheritedOnly=false,bool includeShared = true,bool validateAccess = true)
    {
        // The read check on the group runs only when validation is requested and the call is not
        // inherited-only; the template font lookup passes validateAccess false to skip it.
        if (!inheritedOnly && validateAccess)
        {
            //only validate access if not inherited only
            await CheckAccessToAccountGroup(accountGroupId, Operations.Read).ConfigureAwait(false);
        }
        // The recursive method does no access checks of its own, so internal callers reach it
        // without the check above.
        return await _GetAllFontsForGroupRecursiveAsync(accountGroupId, includeInherited,includeMembers,inheritedOnly,includeShared).ConfigureAwait(false);
    }
    internal  async Task<List<FontFamily>> _GetAllFontsForGroupRecursiveAsync(long accountGroupId,bool includeInherited, bool includeMembers=false,bool inheritedOnly = false,bool includeShared = true)
    {
        // Starts from the IDs of families owned by the group, or of inheritable families along its
        // path when inheritance is requested.
        var fontsIds = await GetFontFamiliesIdsForGroupAsync(accountGroupId,includeInherited,inheritedOnly).ConfigureAwait(false);

        // The flat hierarchy IDs feed the permission filter below, which accepts grants on those
        // groups only when they cover all descendants.
        var groups= await _hierarchyServices.GetFlatHierarchyForGroupAsync(accountGroupId).ConfigureAwait(false);
        var listOfIds = groups.Select(a => a.Id).ToList();

        if (includeShared)
        {
            //adding other permissions that could be related with other or
            var otherFonts = await _context.GroupObjectSpecialPermissions
                .Where(s => s.ObjectType == (int)ObjectPermissionsObjectType.FONTFAMILY) //font objects
                .Where(s => s.CanRead == 1 && (s.GroupAccountId == accountGroupId || (listOfIds.Contains(s.GroupAccountId) && s.AllDescendants == 1))) //this group can read this object
                .Select(f => f.ObjectId) //we get the customerFonts Id
                .ToListAsync().ConfigureAwait(false);
            // AddRange can add IDs already in the list when a family is both owned and shared.
            fontsIds.AddRange(otherFonts);
        }

        
        // Distinct drops those repeats before one query loads all families; members are always
        // loaded here because true is passed, whatever includeMembers holds.
        return await _GetFontFamiliesAsync(fontsIds.Distinct().ToList(),true).ConfigureAwait(false);
    }
    public async Task<List<FontFamily>> GetAllFontsForPlayerAsync(long playerId, bool includeMembers)
    {
        // Checks read on a stub player carrying only its ID before any hierarchy lookup.
        await CheckAccessToEntityAsync(new PlayerDefinition { Id = playerId }, Operations.Read).ConfigureAwait(false);
        return await _GetAllFontsForPlayerAsync(playerId, includeMembers).ConfigureAwait(false);
    }

    

    internal async Task<List<FontFamily>> _GetAllFontsForPlayerAsync(long playerId, bool includeMembers)
    {
        // Resolves the player's account group and asks for its fonts with inheritance and shared
        // fonts on; the group read check runs again inside GetAllFontsForGroupAsync.
        var accountGroup = await HierarchyUtils.GetAccountGroupForPlayerAsync(_context, _mapper, playerId).ConfigureAwait(false);
        return await GetAllFontsForGroupAsync(accountGroup.Id, true, includeMembers, false).ConfigureAwait(false);
    }
    public async Task<List<FontFamily>> GetAllFonts(bool includeMembers)
    {
        // Loads every family row with no access check, then issues one further query per family to
        // map it, so the cost grows with the number of families.
        var fonts = await _context.FontFamilies.AsNoTracking().ToListAsync().ConfigureAwait(false);
        List<FontFamily> fontFamilies = new List<FontFamily>();
        foreach (Calvora.DAL.Entities.FontFamily f in fonts)
        {
            fontFamilies.Add(await _GetFontFamilyAsync(f.Id, includeMembers).ConfigureAwait(false));
        }
        return fontFamilies;
    }
    public async Task<FontFamily> GetFontFamilyAsync(long fontFamilyId, bool includeMembers=false)
    {
        // The access check works on a stub holding only the ID; the family itself is loaded
        // afterwards.
        await CheckAccessToEntityAsync(new FontFamily { Id = fontFamilyId }, Operations.Read).ConfigureAwait(false);
        return await _GetFontFamilyAsync(fontFamilyId, includeMembers).ConfigureAwait(false);
    }
    public async Task<FontFamilyMember> GetFontFamilyMemberAsync(long id, bool includeMembers = false)
    {
        await CheckAccessToEntityAsync(new FontFamilyMember { Id = id }, Operations.Read).ConfigureAwait(false);
        // includeMembers is not used; a member is always loaded with its file, stretch, style and
        // weight.
        return await _GetFontFamilyMember(id).ConfigureAwait(false);
    }
    public async Task<List<FontFamilyMember>> GetFontFamilyMembersAsync(long fontFamilyId)
    {
        // Access is checked once on the parent family, not on each member.
        await CheckAccessToEntityAsync(new FontFamily { Id = fontFamilyId }, Operations.Read).ConfigureAwait(false);
        return await _GetFontFamilyMembers(fontFamilyId).ConfigureAwait(false);
    }
    public async Task<StreamWithType> GetFontFileContentAsync(long fileId)
    {
        // Returns the stream and content type of a stored font file, or null when the row or the
        // stored file is missing; no access check runs on this path.
        return await _GetFontFileContentAsync(fileId).ConfigureAwait(false);
    }

    public async Task<SaveResult> SaveFontFamilyAsync(FontFamily fontFamily, IEnumerable<IBaseEntity> resourcesToDelete = null)
    {
        // Needs create-or-update rights on the family and delete rights on each resource listed
        // for removal before the repository persists both together.
        await CheckAccessToEntityAsync(fontFamily, Operations.CreateOrUpdate).ConfigureAwait(false);
        await CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete, false).ConfigureAwait(false);

        return await _repositoryProvider.GetRepository(typeof(FontFamily)).PersistAsync(fontFamily, resourcesToDelete).ConfigureAwait(false);
    }
    public async Task<SaveResult> SaveFontFamilyMemberAsync(FontFamilyMember member, IEnumerable<IBaseEntity> resourcesToDelete = null)
    {
        await CheckAccessToEntityAsync(member, Operations.CreateOrUpdate).ConfigureAwait(false);
        await CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete, false).ConfigureAwait(false);

        return await _repositoryProvider.GetRepository(typeof(FontFamilyMember)).PersistAsync(member, resourcesToDelete).ConfigureAwait(false);
    }

    public async Task<List<FontStyle>> GetAllFontStylesAsync()
    {
        // Loads the whole style table and maps each row; weights and stretches below follow the
        // same pattern.
        return (await _context.FontStyles.ToListAsync().ConfigureAwait(false)).Select(f => _mapper.Map<FontStyle>(f)).ToList();
        
    }

    public async Task<DeleteResult> DeleteFontFamilyAsync(long fontFamilyId)
    {
        // The same ID-only stub serves both the delete check and the repository delete.
        var font = new FontFamily { Id = fontFamilyId };
        await CheckAccessToEntityAsync(font, Operations.Delete).ConfigureAwait(false);
        return await _repositoryProvider.GetRepository(typeof(FontFamily)).DeleteAsync(font).ConfigureAwait(false);
    }

    public async Task<List<FontWeight>> GetAllFontWeightsAsync()
    {
        return (await _context.FontWeights.ToListAsync().ConfigureAwait(false)).Select(f => _mapper.Map<FontWeight>(f)).ToList();
        
    }

    public async Task<List<FontStretch>> GetAllFontStretchsAsync()
    {
        return (await _context.FontStretchs.ToListAsync().ConfigureAwait(false)).Select(f => _mapper.Map<FontStretch>(f)).ToList();
    }

    /// <summary>
    /// Get Reference to  a Font File
    /// used to render the file through the server, without having to download it to the client
    /// </summary>
    /// <param name="fontFileId"></param>        
    /// <returns>FileStore File</returns>
    public async Task<IFileStoreFile> GetFontFileReferenceAsync(long fontFileId)
    {
        // This overload reads the font file row first, so an unknown ID returns null instead of a
        // reference.
        await CheckAccessToEntityAsync(new FontFile { Id = fontFileId }, Operations.Read).ConfigureAwait(false);
        return await _GetFontFileReferenceAsync(fontFileId).ConfigureAwait(false);            
    }
    /// <summary>
    /// Get Reference to  a Font File
    /// used to render the file through the server, without having to download it to the client
    /// </summary>
    /// <param name="fontFile"></param>        
    /// <returns>FileStore File</returns>
    public async Task<IFileStoreFile> GetFontFileReferenceAsync(FontFile fontFile)
    {
        // This overload uses the FileHash already set on the passed entity without reading the row
        // again.
        await CheckAccessToEntityAsync(fontFile, Operations.Read).ConfigureAwait(false);
        return await _GetFontFileReferenceAsync(fontFile).ConfigureAwait(false);
    }

    internal async Task<IFileStoreFile> _GetFontFileReferenceAsync(long fontFileId)
    {
        // Returns null when no font file row has this ID, so callers must handle a missing
        // reference.
        var file = await _GetFontFileAsync(fontFileId).ConfigureAwait(false);
        if (file!=null)
        {
            return await _GetFontFileReferenceAsync(file).ConfigureAwait(false);
        }
        else
        {
            return null;
        }       

    }
    private async Task<IFileStoreFile> _GetFontFileReferenceAsync(FontFile file)
    {
        // Stored files are named by content hash, the same name SaveFontFileContentAsync uploads
        // under, so rows with identical bytes resolve to one stored file.
        var container = await _fileStoreManager.GetContainerByName(FileStoreBaseContainersName.Fonts).ConfigureAwait(false);
        if (container==null)
        {
            // A missing fonts container is a configuration error and throws rather than returning
            // null.
            throw new InvalidOperationException("No fonts file store is configured for this instance");
        }
        return await container.GetFileAsync(file.FileHash, true).ConfigureAwait(false);
    }

    /// <summary>
    /// Buffers the upload, optionally reads font metadata, hashes the bytes, uploads them to every
    /// available fonts container and, when saveInfo is true, persists a FontFile row. With saveInfo
    /// false the returned FontFile and SaveResult are both null and only the stored file is set.
    /// </summary>
    public async Task<(FontFile fontFile, IFileStoreFile serverFile, SaveResult saveResult)> SaveFontFileContentAsync(Stream stream, string filename = null, bool saveInfo = true)
    {
        FontFileInfo fontInfo = null;
        using MemoryStream memStream = new MemoryStream();

        // The input is copied whole into memory so it can be read several times: once for font
        // info, once for hashing and once per container upload.
        await stream.CopyToAsync(memStream).ConfigureAwait(false);

        //reset stream
        memStream.Position = 0;

        // Metadata is read before hashing, so a missing provider fails before any upload happens.
        if (saveInfo)
        {
            if (fontFileInfoProvider == null)
            {
                throw new InvalidOperationException("No FontFileInfoProvider is configured for this instance");
            }

            //we will need to use a copy of the stream. 
            //we cannot hold this stream open too much time..
            try
            {
                using (MemoryStream memStreamFontInfo = new MemoryStream())
                {
                    // The provider gets its own copy, leaving the hashing buffer untouched by
                    // whatever it does to its stream.
                    await memStream.CopyToAsync(memStreamFontInfo).ConfigureAwait(false);
                    memStreamFontInfo.Position = 0;
                    fontInfo = fontFileInfoProvider.GetFontFileInfo(memStreamFontInfo);
                }
            }
            catch (ArgumentException)
            {
                throw;
            }    
            // Rewinds because the copy above left the buffer at its end.
            memStream.Position = 0;
        }

        using var sha = SHA256.Create();
        // ComputeHash reads from the current position to the end, so without the rewind the hash
        // would cover zero bytes.
        var hash = sha.ComputeHash(memStream);
        // BitConverter gives uppercase hex pairs joined by dashes, such as 0A-1B; removing the
        // dashes turns the 32-byte digest into a 64-character name.
        var hashString = BitConverter.ToString(hash).Replace("-", string.Empty);
        memStream.Position = 0;

        string contentType = null;
        // The type comes from the filename's extension; with no filename the hash string, which
        // has no dot, gives an empty extension. The success flag is ignored and contentType keeps
        // whatever the out parameter receives.
        _fileStoreManager.TryGetContentType(Path.GetExtension(filename ?? hashString), out contentType);

        //now let's look for a server to store it.
        //we will try to use the first one
        var containers = (await _fileStoreManager.GetContainerInstancesByName(FileStoreBaseContainersName.Fonts).ConfigureAwait(false)).Where(i => i.Status == FileStoreContainerStatus.Available);
        IFileStoreFile storedFile = null;
        Exception lastException = null;
        // Only containers whose status is Available are tried, and each gets a copy, not just the
        // first; a failure is recorded and the loop moves on.
        foreach (var container in containers)
        {
            try
            {
                // Rewinds before each upload since the previous one read to the end.
                memStream.Position = 0;
                var file = await container.UploadStreamAsync(memStream, hashString, contentType).ConfigureAwait(false);
                // The first successful upload is the file returned; later successes are stored but
                // not kept here.
                if (storedFile == null)
                {
                    storedFile = file;
                }
            }
            catch (Exception ex)
            {
                //save error and go to the next one
                lastException = ex;
            }
        }
        // Fails only when no container accepted the file; with no available containers at all,
        // lastException is null.
        if (storedFile == null)
        {
            throw new InvalidOperationException("Failed to save file to any storage instance", lastException);
        }
        FontFile fontFile = null;
        SaveResult saveResult = null;

        if (saveInfo)
        {
            // Example: 'Arial.TTF' lowers to '.ttf' and gives 'truetype'; '.woff' or a missing
            // filename leaves the type as an empty string.
            var extension = Path.GetExtension(filename)?.ToLower();
            string type = "";
            switch (extension)
            {
                case ".ttf":
                    type = "truetype";
                    break;
                case ".otf":
                    type = "opentype";
                    break;
            }
            // Name and style come from the provider result read before the upload; the file hash
            // links the row to the stored file.
            fontFile = new FontFile { FileHash = hashString, FileFontFamily = fontInfo.Name, FileType = type, FileStyle = fontInfo.Style, FileName = filename };
            saveResult = await _repositoryProvider.GetRepository(typeof(FontFile)).PersistAsync(fontFile).ConfigureAwait(false);
        }
        return (fontFile, storedFile,saveResult);
    }

    internal async Task<FontFile> _GetFontFileAsync(long fileId) {
        // Reads without change tracking and maps the row, or returns null when none matches.
        var file = await _context.FontFiles.AsNoTracking().FirstOrDefaultAsync(f=>f.Id == fileId).ConfigureAwait(false);

        if (file != null)
        {
            return _mapper.Map<FontFile>(file);
        }
        return null;
    }

    internal async Task<StreamWithType> _GetFontFileContentAsync(long fileId)
    {
        var file = await _GetFontFileAsync(fileId).ConfigureAwait(false);
        if (file != null)
        {
            // Same container lookup as the reference method; a missing container throws.
            var container = await _fileStoreManager.GetContainerByName(FileStoreBaseContainersName.Fonts).ConfigureAwait(false);
            if (container == null)
            {
                throw new InvalidOperationException("No fonts file store is configured for this instance");
            }
            var serverFile = await container.GetFileAsync(file.FileHash, true).ConfigureAwait(false);
            if (serverFile != null)
            {
                // The server's content type is only the starting value; the lookup by the stored
                // file's extension then writes into the same variable through the out parameter.
                string contentType = serverFile.ContentType;
                _fileStoreManager.TryGetContentType(file.FileExtension, out contentType); //we want to prevent css and others being out of the tree..
                return new StreamWithType { ContentType = contentType, Stream = await serverFile.GetStreamAsync().ConfigureAwait(false) };
            }
        }
        return null;
    }

    private async Task<List<long>> GetFontFamiliesIdsForGroupAsync(long accountGroupId,bool includeInherited = false, bool inheritedOnly = false)
    {
        List<long> accountGroupsIds;
        if (includeInherited)
        {
            //parent may have included their fonts so
            List<AccountGroup>  accountGroups = await HierarchyUtils.GetPathToAccountGroupAsync(_context, _mapper, accountGroupId).ConfigureAwait(false);
            // The path groups are the candidates whose inheritable families can flow down.
            accountGroupsIds = accountGroups.Select(g => g.Id).ToList();
        }
        else
        {
            // Without inheritance only the group's own families are candidates.
            accountGroupsIds = new List<long> { accountGroupId };
        }
        // Example: path [1, 5, 9], request for 9. A family in group 5 with Inheritable 0 is
        // dropped, one with Inheritable 1 is kept, and a family owned by 9 with Inheritable 0 is
        // kept unless inheritedOnly is true.
        return await _context.FontFamilies.Where(f => f.GroupAccountId.HasValue && accountGroupsIds.Contains(f.GroupAccountId.Value) && (!inheritedOnly || f.Inheritable==1) && ( f.GroupAccountId == accountGroupId || f.Inheritable == 1)).Select(f=>f.Id).ToListAsync().ConfigureAwait(false);
    }

    internal async Task<FontFamily> _GetFontFamilyAsync(long fontFamilyId, bool includeMembers=false)
    {
        // Untracked query; members and their file, stretch, style and weight load only on request.
        // Each ThenInclude branch restarts with Include of the members collection because one
        // chain follows only one path.
        IQueryable<DAL.Entities.FontFamily> query = _context.FontFamilies.AsNoTracking().AsQueryable();
        if (includeMembers)
        {
            query = query.Include(f => f.FontFamilyMembers)                
                .ThenInclude(m => m.FontFile)
                .Include(f => f.FontFamilyMembers)
                .ThenInclude(m=>m.FontStretch)
                .Include(f => f.FontFamilyMembers)
                .ThenInclude(m=>m.FontStyle)
                .Include(f => f.FontFamilyMembers)
                .ThenInclude(m=>m.FontWeight);
        }
        
        var family = await query.FirstOrDefaultAsync(f=>f.Id==fontFamilyId).ConfigureAwait(false);

        return _mapper.Map<FontFamily>(family);        
        
    }

    internal async Task<List<FontFamily>> _GetFontFamiliesAsync(List<long> fontFamiliesIds, bool includeMembers = false)
    {
        // Contains on the ID list becomes an IN filter, so all families load in one query; an
        // empty list gives an empty result.
        var query = _context.FontFamilies.Where(f => fontFamiliesIds.Contains(f.Id)).AsQueryable();

        if (includeMembers)
        {
            query = query.Include(f => f.FontFamilyMembers)
                .ThenInclude(m => m.FontFile)
                .Include(f => f.FontFamilyMembers)
                .ThenInclude(m => m.FontStretch)
                .Include(f => f.FontFamilyMembers)
                .ThenInclude(m => m.FontStyle)
                .Include(f => f.FontFamilyMembers)
                .ThenInclude(m => m.FontWeight);
        }

        var fonts = await query.ToListAsync().ConfigureAwait(false);

        // Mapping runs in memory after the query, one model per family row.
        return fonts.Select(f => _mapper.Map<FontFamily>(f)).ToList();

    }

    internal async Task<FontFamilyMember> _GetFontFamilyMember(long id)
    {
        // Loads one member by ID with its file and descriptor lookups.
        var member = await _context.FontFamilyMembers
            .Include(m => m.FontFile)
            .Include(m => m.FontStretch)
            .Include(m => m.FontStyle)
            .Include(m => m.FontWeight)
            
            .FirstOrDefaultAsync(f => f.Id == id).ConfigureAwait(false);

        return _mapper.Map<FontFamilyMember>(member);
    }

    internal async Task<List<FontFamilyMember>> _GetFontFamilyMembers(long fontFamilyId)
    {
        // Loads all members of one family in a single query with the same related data as the
        // single-member read.
        var members = await _context.FontFamilyMembers
            .Include(m => m.FontFile)
            .Include(m => m.FontStretch)
            .Include(m => m.FontStyle)
            .Include(m => m.FontWeight)            
            .Where(f => f.FontFamilyId == fontFamilyId).ToListAsync().ConfigureAwait(false);

        var membersModel = new List<FontFamilyMember>();
        foreach (DAL.Entities.FontFamilyMember member in members)
        {
            membersModel.Add(_mapper.Map<FontFamilyMember>(member));
        }
        return membersModel;
    }
    //Methods to compute what are the fonts needed for each screen element (to download).
    public async Task<List<FontFamily>> GetAllFontForPlayerAsync(long playerId)
    {
        // Checks read on the player, then gathers fonts from each of its displays.
        await CheckAccessToEntityAsync(new Products.Player.PlayerDefinition() { Id = playerId},
        Operations.Read).ConfigureAwait(false);

        // The related repository returns the player's displays; the as cast leaves null when the
        // result has another type.
        IEnumerable<DisplayDefinition> displays = await _repositoryProvider.GetRepositoryRelated(typeof(Products.Player.PlayerDefinition), 
           typeof(List<DisplayDefinition>))
            .GetAsync(playerId).ConfigureAwait(false) as IEnumerable<DisplayDefinition>;
        List<FontFamily> fontFamilies = new  List<FontFamily>();
        foreach (var display in displays)
        {
            // Related entities must be loaded first, since GetAllFontForDisplayAsync reads
            // templates, playlists, directories and messages through navigation properties.
            await entitiesCrawler.LoadRelatedEntitiesAsync(display, _repositoryProvider).ConfigureAwait(false);
            // Union drops families already collected from earlier displays, relying on FontFamily
            // equality to spot repeats.
            fontFamilies = fontFamilies.Union(await GetAllFontForDisplayAsync(display).ConfigureAwait(false)).ToList();
        }
        return fontFamilies;
        
    }
    public async Task<List<FontFamily>> GetAllFontForDisplayIdAsync(long displayId)
    {
        // Checks read on the display, loads it with its related data, then collects its fonts.
        await CheckAccessToEntityAsync(new DisplayDefinition { Id = displayId },
        Operations.Read).ConfigureAwait(false);

        DisplayDefinition display = await _repositoryProvider.GetRepository(typeof(DisplayDefinition)).GetAsync(displayId).ConfigureAwait(false) as DisplayDefinition;

        await  entitiesCrawler.LoadRelatedEntitiesAsync(display, _repositoryProvider).ConfigureAwait(false);
        return await GetAllFontForDisplayAsync(display).ConfigureAwait(false);
        
    }

    /// <summary>
    /// Gathers font family IDs from urgent messages, template links, directory components and every
    /// playlist reachable from the links, then loads each family with members. Union after every
    /// step keeps the ID list free of repeats.
    /// </summary>
    public async Task<List<FontFamily>> GetAllFontForDisplayAsync(DisplayDefinition display)
    {
        
        //We need to find all templates used in a display, playlists included!        
        List<long> fonts = new List<long>();
        foreach ( UrgentMessageConfig message in display.UrgentMessage)
        {
            // Urgent messages add both their own font links and the links of their template.
            fonts = fonts.Union(message.UrgentMessageConfigFontFamilies.Select(f=>f.FontFamilyId)).ToList();
            fonts = fonts.Union(message.Template.TemplateFontFamilies.Select(f => f.FontFamilyId)).ToList();
        }
        foreach (DisplayTemplateLink templateLink in display.TemplateLinks)
        {
            // Each template link adds its own font links and its template's links.
            fonts = fonts.Union(templateLink.DisplayTemplateLinkFontFamilies.Select(f=>f.FontFamilyId)).ToList();            
            fonts = fonts.Union(templateLink.Template.TemplateFontFamilies.Select(f => f.FontFamilyId)).ToList();

            foreach (TemplateComponentConfiguration component in templateLink.Components)
            {
                //see directories first.
                if (component is DirectoryComponent)
                {
                    // Directory components add the font links of every entry in their directory.
                    foreach (DirectoryEntry entry in (component as DirectoryComponent).Directory.Entries)
                    {
                        fonts = fonts.Union(entry.DirectoryEntryFontFamilies.Select(f => f.FontFamilyId)).ToList();
                    }
                }
            }

            // Breadth-first walk: the queue starts with the link's playlists and grows when a clip
            // nests another playlist.
            Queue<PlaylistDefinition> playlists = new Queue<PlaylistDefinition>(templateLink.Playlists.Select(p=>p.Playlist));

            //loop thought all playlists related with the template
            while (playlists.Count > 0)
            {
                var playlist = playlists.Dequeue();
                //Add fonts on each clip, with some exceptions on directory/schedules
                foreach (var clip in playlist.Clips)
                {
                    // Every clip adds its own font links, and its template's links when it has a
                    // template.
                    fonts = fonts.Union(clip.ClipFontFamilies.Select(f => f.FontFamilyId)).ToList();
                    //add template fonts (not directory/schedule clip specific)
                    fonts = clip.Template != null ? 
                        fonts.Union(clip.Template.TemplateFontFamilies.Select(f => f.FontFamilyId)).ToList() :
                        fonts;


                    // Directory clips add the font links of their directory's entries.
                    if (clip is DirectoryClip) {
                        foreach (var entry in (clip as DirectoryClip).Directory.Entries)
                        {
                            fonts = fonts.Union(entry.DirectoryEntryFontFamilies.Select(f => f.FontFamilyId)).ToList();
                        }
                        //we currently do not support dynamic scheduling for directories.
                        continue;
                    }else if (clip is ScheduleClip)
                    {
                        // A schedule clip adds entry fonts only when its schedule is a directory
                        // schedule.
                        ScheduleClip schClip = clip as ScheduleClip;
                        if (schClip.Schedule is DirectorySchedule)
                        {
                            foreach(var entry in (schClip.Schedule as DirectorySchedule).Directory.Entries)
                            {
                                fonts = fonts.Union(entry.DirectoryEntryFontFamilies.Select(f => f.FontFamilyId)).ToList();
                            }
                        }
                        continue;
                    }
                    else if (clip is MessageClip)
                    {
                        //message fonts
                        foreach (MessageItem item in (clip as MessageClip).MessageCollection.Messages)
                        {
                            // Each message item in the clip's collection adds its own font links.
                            fonts = fonts.Union(item.MessageItemFontFamilies.Select(f => f.FontFamilyId)).ToList();
                        }

                        continue;
                    }
                    else if (clip is PlaylistClip)
                    {
                        //we will explode recursively for now.
                        playlists.Enqueue((clip as PlaylistClip).PlaylistClipPlaylist);
                    }


                }
            }          
        }
        List<FontFamily> fontFamilies = new List<FontFamily>();
        foreach (var fontId in fonts)
        {
            // One query per ID, each loading the family with its members.
            fontFamilies.Add(await _GetFontFamilyAsync(fontId, true).ConfigureAwait(false));
        }
        return fontFamilies;
    }

    /// <summary>
    /// Returns a list of font families id used by HTML widget and auto message for a specific Group Account
    /// </summary>
    /// <param name="htmlList"></param>
    /// <param name="groupAccountId"></param>
    /// <returns></returns>
    public async Task<List<long>> GetElementFontFamilyIdsFromHtmlAsync(List<string> htmlList, long groupAccountId)
    {
        // Every family visible to the group, inherited ones included, forms the candidate set;
        // each HTML string is scanned against it and the IDs are merged without repeats.
        var fonts = new List<long>();

        var fontFamilies = await GetAllFontsForGroupAsync(groupAccountId, true).ConfigureAwait(false);
        List<FontFamily> fontsFamilies = fontFamilies.ToList();  
        fonts = new List<long>();
        
        // Null or empty strings are skipped before parsing.
        foreach (var html in htmlList.Where(h => !String.IsNullOrEmpty(h)))
        {
            fonts = fonts.Union(await FontUtils.GetFontsFromHtmlStringAsync(html, fontsFamilies).ConfigureAwait(false)).ToList();
        }

        return fonts;
    }
    
    /// <summary>
    /// Returns IDs of families used by the template's definition and intro XML. It needs a
    /// definition and a way to find the account group: an explicit groupAccountId, the template's
    /// DataGroupId, or its Id to look the stored template up. Otherwise it returns an empty list.
    /// </summary>
    public async Task<List<long>> GetTemplateFontFamilyIdsByTheDefinitionAsync(Template.TemplateDefinition template, TemplatesServices templatesServices, long groupAccountId=0)
    {
        var fonts = new List<long>();        

        if (template != null && (groupAccountId > 0 || template.DataGroupId > 0 || template.Id>0) && template.Definition!=null )
        {
            // Example: groupAccountId 0 with DataGroupId 12 resolves the group through data group
            // 12; with DataGroupId 0 and Id 40 the stored template 40 supplies the data group.
            if (groupAccountId <= 0)
            {
                //We need to fin the account group based on the template datagroupId, if no group id is provided

                
                long? dataGroupId;
                if (template.DataGroupId > 0)
                {
                    dataGroupId = template.DataGroupId;
                }
                else
                {
                    //get template
                    dataGroupId = (await templatesServices.GetTemplateAsync(template.Id, true).ConfigureAwait(false))?.DataGroupId;
                }
                // The stored template may be missing or have no data group; an empty list is
                // returned then.
                if (!dataGroupId.HasValue)
                {
                    return fonts;
                }
                var dataGroup = await _hierarchyServices.GetDataGroupById(dataGroupId.Value).ConfigureAwait(false);
                var group = await HierarchyUtils.GetAccountGroupForDataGroupAsync(_context, _mapper, dataGroup).ConfigureAwait(false);
                // The resolved group replaces the zero argument for the font lookup below.
                groupAccountId = group.Id;
            }
            //get all fonts from account group
            var fontFamilies = await GetAllFontsForGroupAsync(groupAccountId, true,false,false,true,false).ConfigureAwait(false);
            // With no candidate families nothing can match, so the XML is not parsed.
            if (fontFamilies.Count() == 0)
            {
                return fonts;
            }
            //call all fonts function
            //these calls can be alittle bit slow.

            

            fonts = await FontUtils.GetFontsFromTemplateXml(template.Definition, new List<FontFamily>(fontFamilies)).ConfigureAwait(false);
            if (template.IntroDefinition != null)
            {
               // Intro fonts are merged with the definition's fonts without repeats.
               fonts = fonts.Union(await FontUtils.GetFontsFromTemplateXml(template.IntroDefinition, new List<FontFamily>(fontFamilies)).ConfigureAwait(false)).ToList();
            }
        }
        return fonts;
    }
    /// <summary>
    /// This methods is used after the font migration, to IT data migration, and we can expand.
    /// </summary>
    /// <returns></returns>
    public async Task CreateFontLinkForAllOldElementAsync(TemplatesServices templateServices, DirectoryServices directoryServices)
    {

        //IT 1.0 only Id, GroupId and Definition is used!
        //get group

        var errors = new List<Tuple<string,Exception>>();
        //load all fonts, on this specific order (they are sorted on a structure way, 
        var groups = await _context.GroupAccounts.Select(g => g.Id).ToListAsync().ConfigureAwait(false);
        // Builds fonts per account group once, then for each kind of element parses its HTML or
        // template XML and inserts link rows for families not yet linked. Each element is saved on
        // its own; a failure is recorded under a label and the loop continues, and all failures
        // are thrown together at the end.
        Dictionary<long, List<FontFamily>> fontFamiliesOnGroup = new Dictionary<long, List<FontFamily>>();
        foreach (var groupId in groups)
        {
            // The guard keeps one cache entry per group ID; inherited and shared fonts are
            // included, with access checks on.
            if (!fontFamiliesOnGroup.ContainsKey(groupId))
            {
                fontFamiliesOnGroup.Add(groupId, await GetAllFontsForGroupAsync(groupId, true,false,false,true,true).ConfigureAwait(false));
            }
        }
        //directories
        var directories = await _context.Directories.Select(d => new Tuple<long, long?>(d.Id, d.GroupAccountId)).ToListAsync().ConfigureAwait(false);
        foreach (var directory in directories)
        {
            try
            {
                // Directories without a group, or whose group has no candidate fonts, are skipped.
                if (!directory.Item2.HasValue || (fontFamiliesOnGroup[directory.Item2.Value]).Count == 0)
                {
                    continue;
                }
                List<FontFamily> fontFamilies = fontFamiliesOnGroup[directory.Item2.Value];
                var directoryEntries = await directoryServices.GetDirectoryEntriesAsync(directory.Item1).ConfigureAwait(false);
                foreach (var entry in directoryEntries)
                {

                    var entryModel = (entry as BaseEntity);
                    System.Type type = entryModel.GetType();
                    // Entry models are read by reflection: a missing DescriptionEn or Description
                    // property, or a null value, gives null and that text is skipped.
                    var description = type.GetProperty("DescriptionEn")?.GetValue(entryModel)?.ToString();
                    List<long> fonts = new List<long>();
                    if (description != null)
                    {
                        fonts = (await FontUtils.GetFontsFromHtmlStringAsync(description, fontFamilies).ConfigureAwait(false)).ToList();
                    }
                    description = type.GetProperty("Description")?.GetValue(entryModel)?.ToString();
                    if (description != null)
                    {
                        fonts = fonts.Union(await FontUtils.GetFontsFromHtmlStringAsync(description, fontFamilies).ConfigureAwait(false)).ToList();
                    }

                    //we need to save directory entry fonts now.
                    var fontsAlreadyAdded = await _context.DirectoryEntriesFontFamilies.Where(u => u.DirectoryEntryId == entryModel.Id).Select(u => u.FontFamilyId).ToListAsync().ConfigureAwait(false);
                    // Existing links were read just before, so only fonts not yet linked to this
                    // entry are added.
                    foreach (var font in fonts)
                    {
                        if (!fontsAlreadyAdded.Contains(font))
                        {
                            _context.DirectoryEntriesFontFamilies.Add(new DAL.Entities.DirectoryEntriesFontFamilies
                            {
                                EntityState = Calvora.Common.EntityState.Added,
                                DirectoryEntryId = entryModel.Id,
                                FontFamilyId = font
                            });
                        }
                    }

                    // Saving per entry keeps earlier entries stored if a later one throws.
                    _ = await _context.SaveChangesAsync().ConfigureAwait(false);

                }
            }
            catch (Exception ex)
            {
                errors.Add(new Tuple<string, Exception>("directory " + directory.Item1.ToString(), ex));
            }
        }

        //message collections
        var messageItems = await _context.MessageItem
            .Include(m => m.MessageCollection)
            .Include(m => m.MessageInputValues)
            .ThenInclude(m => m.InputField)
            .Where(m => m.MessageCollection.AccountGroupId != null && m.MessageInputValues != null && m.MessageInputValues.Count > 0).ToListAsync().ConfigureAwait(false);
        // Only message items whose collection has a group and which have input values were loaded.
        foreach (DAL.Entities.MessageItem messageItem in messageItems)
        {
            try
            {
                // Items whose group is missing from the cache are skipped.
                if (!fontFamiliesOnGroup.ContainsKey((long)messageItem.MessageCollection.AccountGroupId))
                {
                    continue;
                }
                //list of fonts
                var fonts = await _context.MessageItemFontFamilies.Where(u => u.MessageItemId == messageItem.Id).Select(u => u.FontFamilyId).ToListAsync().ConfigureAwait(false);
                List<FontFamily> fontFamilies = fontFamiliesOnGroup[(long)messageItem.MessageCollection.AccountGroupId];

                List<long> newFonts = new List<long>();
                foreach (var item in messageItem.MessageInputValues)
                {
                    // Only HTML-type fields with both a value and a field definition are parsed.
                    if (item.InputValue != null && item.InputField != null && item.InputField.FieldType == (byte)DynamicFieldType.Html) //html field
                    {
                        newFonts = newFonts.Union(await FontUtils.GetFontsFromHtmlStringAsync(item.InputValue, fontFamilies).ConfigureAwait(false)).ToList();
                    }
                }

                //Check new fonts
                foreach (var fontFam in newFonts)
                {
                    if (!fonts.Contains(fontFam))
                    {
                        _context.MessageItemFontFamilies.Add(new DAL.Entities.MessageItemFontFamilies
                        {
                            EntityState = Calvora.Common.EntityState.Added,
                            MessageItemId = messageItem.Id,
                            FontFamilyId = fontFam
                        });
                    }
                }
                _ = await _context.SaveChangesAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                errors.Add(new Tuple<string, Exception>("messageItem " + messageItem.Id.ToString(), ex));
            }
        }
        //player components, display templates (links)
        //any new player should use this method, not the todiectory strings
        var displayLinks = await _context.PlayerDisplayTemplates
            .Include(d => d.Display)
            .ThenInclude(d => d.Player)
            .ThenInclude(p => p.Site)
            .Include(d => d.Display)
            .ThenInclude(d => d.Scenario)
            .Include(d => d.PlayerDisplayModelDynamicInputValues)
            .ThenInclude(d => d.InputField)
            .Where(d => d.PlayerDisplayModelDynamicInputValues != null && d.PlayerDisplayModelDynamicInputValues.Count > 0).ToListAsync().ConfigureAwait(false);
        foreach (DAL.Entities.PlayerDisplayTemplate displayLink in displayLinks)
        {
            try
            {
                //if player has, group account is on the player/display, if not we need to search
                long? groupAccountId = displayLink.Display.Player?.Site?.GroupAccountId;
                // When the display has no player site group, the group comes from the scenario's
                // data group instead.
                if (groupAccountId == null && displayLink.Display.Scenario != null && displayLink.Display.Scenario.DataGroupId != null)
                {
                    //get datagroup
                    var group = await HierarchyUtils.GetAccountGroupForDataGroupAsync(_context, _mapper,(await _hierarchyServices.GetDataGroupById(displayLink.Display.Scenario.DataGroupId).ConfigureAwait(false))).ConfigureAwait(false);
                    groupAccountId = group.Id;
                }
                // Links with no resolvable group, or a group outside the cache, are skipped.
                if (groupAccountId == null || !fontFamiliesOnGroup.ContainsKey((long)groupAccountId))
                {
                    continue;
                }
                var fonts = await _context.PlayerDisplayTemplatesFontFamilies.Where(u => u.PlayerDisplayTemplateId == displayLink.Id).Select(u => u.FontFamilyId).ToListAsync().ConfigureAwait(false);
                List<FontFamily> fontFamilies = fontFamiliesOnGroup[(long)groupAccountId];
                List<long> newFonts = new List<long>();
                foreach (var item in displayLink.PlayerDisplayModelDynamicInputValues)
                {
                    if (item.InputValue != null && item.InputField != null && item.InputField.FieldType == (byte)DynamicFieldType.Html) //html field
                    {
                        newFonts = newFonts.Union(await FontUtils.GetFontsFromHtmlStringAsync(item.InputValue, fontFamilies).ConfigureAwait(false)).ToList();
                    }
                }

                //Check new fonts
                foreach (var fontFam in newFonts)
                {
                    if (!fonts.Contains(fontFam))
                    {
                        _context.PlayerDisplayTemplatesFontFamilies.Add(new DAL.Entities.PlayerDisplayTemplatesFontFamilies
                        {
                            EntityState = Calvora.Common.EntityState.Added,
                            PlayerDisplayTemplateId = displayLink.Id,
                            FontFamilyId = fontFam
                        });
                    }
                }
                _ = await _context.SaveChangesAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                errors.Add(new Tuple<string, Exception>("displayLink " + displayLink.Id.ToString(), ex));
            }
        }

        //templates (IT 1.0 only definition, groupId and Id is useful here, nothing else)
        List<DAL.Entities.Template> templates = await _context.Templates.ToListAsync().ConfigureAwait(false);
        // Each template goes through the same definition parser used elsewhere, with
        // groupAccountId left at 0 so the group comes from the data group or the stored template.
        foreach (DAL.Entities.Template template in templates)
        {
            try
            {
                var fonts = await _context.TemplatesFontFamilies.Where(u => u.TemplateId == template.Id).Select(u => u.FontFamilyId).ToListAsync().ConfigureAwait(false);
                //new fonts!
                var newFonts = await GetTemplateFontFamilyIdsByTheDefinitionAsync(new Template.TemplateDefinition
                {
                    Id = template.Id,
                    DataGroupId = template.DataGroupId.GetValueOrDefault(),
                    Definition = template.Definition,
                    IntroDefinition = template.IntroDefinition

                }, templateServices).ConfigureAwait(false);

                foreach (var font in newFonts)
                {
                    if (!fonts.Contains(font))
                    {
                        _context.TemplatesFontFamilies.Add(new DAL.Entities.TemplatesFontFamilies
                        {
                            EntityState = Calvora.Common.EntityState.Added,
                            TemplateId = template.Id,
                            FontFamilyId = font
                        });
                    }
                }

                // Saved per template so a failure in one leaves the others' links stored.
                _ = await _context.SaveChangesAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                errors.Add(new Tuple<string, Exception>("template " + template.Id.ToString(), ex));
            }
        }


        //playlist elements
        List<DAL.Entities.PlaylistElement> clips = await _context.PlaylistElements
            .Include(c => c.Playlist)
            .Include(p => p.ClipDynamicInputValues)
            .ThenInclude(d => d.InputField)
            .Where(c => c.ClipDynamicInputValues != null && c.ClipDynamicInputValues.Count > 0).ToListAsync().ConfigureAwait(false);
        foreach (DAL.Entities.PlaylistElement clip in clips)
        {
            try
            {
                long? groupAccountId = null;
                // Clips take their group only from the playlist's data group; a playlist without
                // one is skipped.
                if (clip.Playlist.DataGroupId != null)
                {
                    //get datagroup
                    var group = await HierarchyUtils.GetAccountGroupForDataGroupAsync(_context, _mapper, await _hierarchyServices.GetDataGroupById((long)clip.Playlist.DataGroupId).ConfigureAwait(false)).ConfigureAwait(false);
                    groupAccountId = group.Id;
                }
                if (groupAccountId==null || !fontFamiliesOnGroup.ContainsKey((long)groupAccountId))
                {
                    continue;
                }

                var fonts = await _context.PlaylistElementsFontFamilies.Where(u => u.PlaylistElementId == clip.Id).Select(u => u.FontFamilyId).ToListAsync().ConfigureAwait(false);

                List<FontFamily> fontFamilies = fontFamiliesOnGroup[(long)groupAccountId];
                List <long> newFonts = new List<long>();
                foreach (var item in clip.ClipDynamicInputValues)
                {
                    if (item.InputValue != null && item.InputField != null && item.InputField.FieldType == (byte)DynamicFieldType.Html) //html field
                    {
                        newFonts = newFonts.Union(await FontUtils.GetFontsFromHtmlStringAsync(item.InputValue, fontFamilies).ConfigureAwait(false)).ToList();
                    }
                }

                //Check new fonts
                foreach (var fontFam in newFonts)
                {
                    if (!fonts.Contains(fontFam))
                    {
                        _context.PlaylistElementsFontFamilies.Add(new DAL.Entities.PlaylistElementsFontFamilies
                        {
                            EntityState = Calvora.Common.EntityState.Added,
                            PlaylistElementId = clip.Id,
                            FontFamilyId = fontFam
                        });
                    }
                }
                _ = await _context.SaveChangesAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                errors.Add(new Tuple<string, Exception>("clip " + clip.Id.ToString(), ex));
            }
        }

        //includes urgent messages.
        var urgentMessages = await _context.PlayerUrgentMessageConfigs
            .Include(u => u.Display)
            .ThenInclude(d => d.Player)
            .ThenInclude(p => p.Site)
            .Include(u => u.Display)
            .ThenInclude(d => d.Scenario)
            .Include(u => u.PlayerUrgentMessageConfigInputValues)
            .ThenInclude(u => u.InputValueField)
            .Where(u => u.PlayerUrgentMessageConfigInputValues != null && u.PlayerUrgentMessageConfigInputValues.Count > 0).ToListAsync().ConfigureAwait(false);
        foreach (DAL.Entities.PlayerUrgentMessageConfig urgentMessage in urgentMessages) {
            try {
                //if player has, group account is on the player/display, if not we need to search
                long? groupAccountId = urgentMessage.Display.Player?.Site?.GroupAccountId;
                // Same fallback as for display links: the scenario's data group supplies the group
                // when the player site has none.
                if (groupAccountId == null && urgentMessage.Display.Scenario != null && urgentMessage.Display.Scenario.DataGroupId != null)
                {
                    //get datagroup
                    var group = await HierarchyUtils.GetAccountGroupForDataGroupAsync(_context, _mapper, await _hierarchyServices.GetDataGroupById(urgentMessage.Display.Scenario.DataGroupId).ConfigureAwait(false)).ConfigureAwait(false);
                    groupAccountId = group.Id;
                }
                if (groupAccountId == null || !fontFamiliesOnGroup.ContainsKey((long)groupAccountId))
                {
                    continue;
                }

                var fonts = await _context.PlayerUrgentMessageConfigsFontFamilies.Where(u => u.PlayerUrgentMessageConfigId == urgentMessage.Id).Select(u => u.FontFamilyId).ToListAsync().ConfigureAwait(false);

                List<FontFamily> fontFamilies = fontFamiliesOnGroup[(long)groupAccountId];
                List<long> newFonts = new List<long>();
                foreach (var item in urgentMessage.PlayerUrgentMessageConfigInputValues)
                {
                    if (item.InputValue != null && item.InputValueField != null && item.InputValueField.FieldType == (byte)DynamicFieldType.Html) //html field
                    {
                        newFonts = newFonts.Union(await FontUtils.GetFontsFromHtmlStringAsync(item.InputValue, fontFamilies).ConfigureAwait(false)).ToList();
                    }
                }
                //Check new fonts
                foreach (var fontFam in newFonts)
                {
                    if (!fonts.Contains(fontFam))
                    {
                        _context.PlayerUrgentMessageConfigsFontFamilies.Add(new DAL.Entities.PlayerUrgentMessageConfigsFontFamilies
                        {
                            EntityState = Calvora.Common.EntityState.Added,
                            PlayerUrgentMessageConfigId = urgentMessage.Id,
                            FontFamilyId = fontFam
                        });
                    }
                }
                _ = await _context.SaveChangesAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                errors.Add(new Tuple<string, Exception>("urgentMessage " + urgentMessage.Id.ToString(), ex));
            }
        }
        // Errors surface only after every element kind has been processed.
        if (errors.Count > 0)
        {
            // Each recorded failure becomes an InvalidOperationException whose message names the
            // element kind and ID and whose inner exception is the original error.
            throw new AggregateException("Font link migration failed for some items", errors.Select(e => new InvalidOperationException(e.Item1, e.Item2)));
        }
    }
}
