/*
 * Reads, saves, copies and deletes templates and the records that hang off them: dynamic fields,
 * components, color themes and their entries, data sources and links, template folders (data
 * groups) and icon files. Most public methods first run the base class access check for the
 * operation they perform. They then go either through a repository looked up by entity type, or
 * straight to the EF Core context, where AutoMapper turns database rows into business models. The
 * underscore-prefixed helpers only query and map, so authorization lives in the public wrappers
 * that call them. Copying chains access checks, the base class copy steps, a template save and
 * post-copy patches. Icon upload runs SVG sanitising and image conversion, then stores the file in
 * the first file-store container that accepts it and writes the file name and storage instance
 * back onto the template row.
 */
using AutoMapper;
using CsvHelper;
using CsvHelper.Configuration;
using CsvHelper.Configuration.Attributes;
using Ical.Net;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.DAL;
using Calvora.EvtaVel.BusinessLayer;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.BusinessLayer.MediaConversion;
using Calvora.EvtaVel.BusinessLayer.Util;
using Calvora.EvtaVel.Template;
using Calvora.ServerFileStore;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using static System.Net.Mime.MediaTypeNames;

namespace Calvora.EvtaVel.BusinessLayer.Templates
{
	public class TemplatesServices : EvvavioBaseServices
	{
		/// <summary>
		/// Resolved lazily for IImageConverter during icon saving, and passed on to the base class
		/// post-copy patch step in CopyTemplateAsync.
		/// </summary>
		private readonly IServiceProvider serviceProvider;

		/// <summary>
		/// hierarchyServices and fileStoreManager default to null; the data-group lookups and the
		/// icon methods rely on the instances the base class keeps from these arguments, so those
		/// members need them supplied.
		/// </summary>
		public TemplatesServices(Calvora.DAL.Entities.IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper, IServiceProvider serviceProvider, HierarchyServices hierarchyServices = null, IFileStoreManager fileStoreManager = null)
			: base(context, authorizationService, mapper, hierarchyServices, fileStoreManager, repositoryProvider)
		{
			this.serviceProvider = serviceProvider;
		}

		public async Task<TemplateDefinition> GetTemplateAsync(long templateId, bool validateAccess = true)
		{
			// Callers that have already authorized the template can pass validateAccess false to
			// skip the read check; the repository fetch itself does no checking.
			if (validateAccess)
				await CheckAccessToEntityAsync(new TemplateDefinition { Id = templateId }, Operations.Read).ConfigureAwait(false);
			return await _repositoryProvider.GetRepository(typeof(TemplateDefinition)).GetAsync(templateId).ConfigureAwait(false) as TemplateDefinition;
		}

		public async Task<SaveResult> SaveTemplateAsync(TemplateDefinition template, IEnumerable<IBaseEntity> resourcesToDelete = null)
		{
			await CheckAccessToEntityAsync(template, Operations.CreateOrUpdate).ConfigureAwait(false);

			// Entities listed for removal are checked for Delete separately from the saved
			// template, because the repository persists and deletes them in the same call.
			await CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete).ConfigureAwait(false);

			var result = await _repositoryProvider.GetRepository(typeof(TemplateDefinition)).PersistAsync(template, resourcesToDelete);
			// Only an update that leaves the template flagged Deleted triggers this step; a new or
			// failed save, or an update of a live template, leaves its sub-templates alone.
			if(result.Result == SaveResultTypes.Updated && template.Deleted)
			{
				// AsTracking is required here so that the DataGroupId changes below are picked up
				// by SaveChangesAsync. For example, if parent 10 sits in group 5 when it is
				// soft-deleted, its children 11 and 12 are moved into group 5 as well.
				var childTemplates = await _context.Templates.Where(t=> t.ParentTemplateId == template.Id).AsTracking().ToListAsync().ConfigureAwait(false);
				if (childTemplates.Any())
				{
					foreach (var childTemplate in childTemplates)
						childTemplate.DataGroupId = template.DataGroupId;

					// Runs only when at least one child was found, so a template without
					// sub-templates costs no second save.
					await _context.SaveChangesAsync().ConfigureAwait(false);
				}
			}

            return result;
		}

		public async Task<SaveResult> SaveDynamicFieldAsync(DynamicFieldDefinition fieldDefinition, IEnumerable<IBaseEntity> resourcesToDelete = null)
		{
			await CheckAccessToEntityAsync(fieldDefinition, Operations.CreateOrUpdate).ConfigureAwait(false);

			await CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete).ConfigureAwait(false);

			return await _repositoryProvider.GetRepository(typeof(DynamicFieldDefinition)).PersistAsync(fieldDefinition, resourcesToDelete).ConfigureAwait(false);
		}

		public async Task<DynamicFieldDefinition> GetDynamicFieldAsync(long fieldId)
		{
			await CheckAccessToEntityAsync(new DynamicFieldDefinition { Id = fieldId }, Operations.Read).ConfigureAwait(false);

			return await _GetDynamicFieldAsync(fieldId).ConfigureAwait(false);
		}

		/// <summary>
		/// Loads the row with its select values eagerly, so the mapped definition carries its
		/// choice list; an unknown id returns null rather than throwing.
		/// </summary>
		internal async Task<DynamicFieldDefinition> _GetDynamicFieldAsync(long fieldId)
		{
			DynamicFieldDefinition dynamicField = null;
			var fieldFromDB = await _context.TemplateInputFields.Include(t => t.TemplateInputFieldSelectValues).FirstOrDefaultAsync(t => t.Id == fieldId).ConfigureAwait(false);
			if (fieldFromDB != null)
				dynamicField = _mapper.Map<DynamicFieldDefinition>(fieldFromDB);
			return dynamicField;
		}

		public async Task<List<TemplateDefinition>> GetTemplateSubTemplatesAsync(long templateId, bool validateAccess = true)
		{
			if (validateAccess)
				await CheckAccessToEntityAsync(new TemplateDefinition { Id = templateId }, Operations.Read).ConfigureAwait(false);

			// The query runs first and the rows are mapped in memory afterwards, with languages
			// included so each mapped sub-template has its translations. A template with no
			// children gives an empty list.
			return (await _context.Templates.Include(t => t.TemplateLanguages).Where(t => t.ParentTemplateId == templateId).ToListAsync().ConfigureAwait(false)).Select(t =>
			{
				return _mapper.Map<TemplateDefinition>(t);
			}).ToList();
		}

		public async Task<IEnumerable<DynamicFieldDefinition>> GetDynamicFieldForTemplateAsync(long templateId)
		{
			await CheckAccessToEntityAsync(new TemplateDefinition { Id = templateId }, Operations.Read).ConfigureAwait(false);

			// The related repository is chosen by the pair (owner type, list type) and returns the
			// owner's dynamic fields; the cast yields null if the repository returns another type.
			return await _repositoryProvider.GetRepositoryRelated(typeof(TemplateDefinition), typeof(List<DynamicFieldDefinition>)).GetAsync(templateId).ConfigureAwait(false) as IEnumerable<DynamicFieldDefinition>;
		}

		public async Task<TemplateComponent> GetTemplateComponentAsync(long componentId)
		{
			await CheckAccessToEntityAsync(new TemplateComponent { Id = componentId }, Operations.Read).ConfigureAwait(false);

			return await _repositoryProvider.GetRepository(typeof(TemplateComponent)).GetAsync(componentId).ConfigureAwait(false) as TemplateComponent;
		}

		public async Task<SaveResult> SaveTemplateComponentAsync(TemplateComponent templateComponent, IEnumerable<IBaseEntity> resourcesToDelete = null)
		{
			await CheckAccessToEntityAsync(templateComponent, Operations.CreateOrUpdate).ConfigureAwait(false);

			await CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete).ConfigureAwait(false);

			return await _repositoryProvider.GetRepository(typeof(TemplateComponent)).PersistAsync(templateComponent, resourcesToDelete).ConfigureAwait(false);
		}

		public async Task<List<TemplateDefinitionFile>> GetTemplateFilesAsync(long templateId, bool includeFile = true)
		{
			await CheckAccessToEntityAsync(new TemplateDefinition { Id = templateId }, Operations.Read).ConfigureAwait(false);

			return await _GetTemplateFilesAsync(templateId, includeFile).ConfigureAwait(false);
		}

		public async Task<List<TemplateDefinitionColorTheme>> GetTemplateColorThemesAsync(long templateId, bool includeTheme = true)
		{
			await CheckAccessToEntityAsync(new TemplateDefinition { Id = templateId }, Operations.Read).ConfigureAwait(false);

			return await _GetTemplateColorThemesAsync(templateId, includeTheme).ConfigureAwait(false);
		}

		public async Task<ColorTheme> GetColorThemeAsync(long colorThemeId, bool includeEntries = true)
		{
			await CheckAccessToEntityAsync(new ColorTheme { Id = colorThemeId }, Operations.Read).ConfigureAwait(false);

			return await _GetColorThemeAsync(colorThemeId, includeEntries).ConfigureAwait(false);
		}

		public async Task<SaveResult> SaveColorThemeAsync(ColorTheme colorTheme, IEnumerable<IBaseEntity> resourcesToDelete = null)
		{
			await CheckAccessToEntityAsync(colorTheme, Operations.CreateOrUpdate).ConfigureAwait(false);

			await CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete).ConfigureAwait(false);

			return await _repositoryProvider.GetRepository(typeof(ColorTheme)).PersistAsync(colorTheme, resourcesToDelete).ConfigureAwait(false);
		}

		public async Task<DeleteResult> DeleteColorThemeAsync(long colorThemeId)
		{
			// Delete is checked here, and GetColorThemeAsync then checks Read as well, so the
			// caller needs both rights on the theme.
			await CheckAccessToEntityAsync(new ColorTheme() { Id = colorThemeId }, Operations.Delete).ConfigureAwait(false);

			// The theme is loaded with its entries (includeEntries defaults to true) before
			// deletion, so the repository receives the full entity rather than an id-only stub.
			var colorThemeToDelete = await GetColorThemeAsync(colorThemeId).ConfigureAwait(false);

			return await _repositoryProvider.GetRepository(typeof(ColorTheme)).DeleteAsync(colorThemeToDelete).ConfigureAwait(false);
		}

		public async Task<DeleteResult> DeleteDataSourceAsync(long datasourceId)
		{
			await CheckAccessToEntityAsync(new TemplateDataSource() { Id = datasourceId }, Operations.Delete).ConfigureAwait(false);

			// As with color themes, this passes through a Read-checked load, so both Delete and
			// Read are required on the data source.
			var dataSourceToDelete = await GetDataSourceAsync(datasourceId).ConfigureAwait(false);

			return await _repositoryProvider.GetRepository(typeof(TemplateDataSource)).DeleteAsync(dataSourceToDelete).ConfigureAwait(false);
		}

		public async Task<List<ColorThemeEntry>> GetColorThemeEntriesAsync(long colorThemeId)
		{
			await CheckAccessToEntityAsync(new ColorTheme { Id = colorThemeId }, Operations.Read).ConfigureAwait(false);

			return await _GetColorThemeEntriesAsync(colorThemeId).ConfigureAwait(false);
		}

		public async Task<IEnumerable<TemplateComponent>> GetTemplateComponentsAsync(long templateId)
		{
			await CheckAccessToEntityAsync(new TemplateDefinition { Id = templateId }, Operations.Read).ConfigureAwait(false);

			return await _repositoryProvider.GetRepositoryRelated(typeof(TemplateDefinition), typeof(List<TemplateComponent>)).GetAsync(templateId).ConfigureAwait(false) as IEnumerable<TemplateComponent>;
		}

		public async Task<ColorThemeEntry> GetColorThemeEntryAsync(long entryId)
		{
			await CheckAccessToEntityAsync(new ColorThemeEntry { Id = entryId }, Operations.Read).ConfigureAwait(false);

			return await _GetColorThemeEntryAsync(entryId).ConfigureAwait(false);
		}

		public async Task<SaveResult> SaveColorThemeEntryAsync(ColorThemeEntry entry, IEnumerable<IBaseEntity> resourcesToDelete = null)
		{
			await CheckAccessToEntityAsync(entry, Operations.CreateOrUpdate).ConfigureAwait(false);

			await CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete).ConfigureAwait(false);

			return await _repositoryProvider.GetRepository(typeof(ColorThemeEntry)).PersistAsync(entry, resourcesToDelete).ConfigureAwait(false);
		}

		public async Task<TemplateDataSource> GetDataSourceAsync(long dataSourceId)
		{
			await CheckAccessToEntityAsync(new TemplateDataSource { Id = dataSourceId }, Operations.Read).ConfigureAwait(false);

			return await _repositoryProvider.GetRepository(typeof(TemplateDataSource)).GetAsync(dataSourceId).ConfigureAwait(false) as TemplateDataSource;
		}

		public async Task<SaveResult> SaveTemplateDataSourceAsync(TemplateDataSource dataSource, IEnumerable<IBaseEntity> resourcesToDelete = null)
		{
			await CheckAccessToEntityAsync(dataSource, Operations.CreateOrUpdate).ConfigureAwait(false);

			await CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete).ConfigureAwait(false);

			return await _repositoryProvider.GetRepository(typeof(TemplateDataSource)).PersistAsync(dataSource, resourcesToDelete).ConfigureAwait(false);
		}

		public async Task<SaveResult> SaveTemplateDataSourceLinkAsync(TemplateDataSourceLink dataSourceLink, IEnumerable<IBaseEntity> resourcesToDelete = null)
		{
			await CheckAccessToEntityAsync(dataSourceLink, Operations.CreateOrUpdate).ConfigureAwait(false);

			await CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete).ConfigureAwait(false);

			return await _repositoryProvider.GetRepository(typeof(TemplateDataSourceLink)).PersistAsync(dataSourceLink, resourcesToDelete).ConfigureAwait(false);
		}

		public async Task<List<TemplateDataSourceLink>> GetTemplateDataSourceLinksAsync(long templateId)
		{
			await CheckAccessToEntityAsync(new TemplateDefinition { Id = templateId }, Operations.Read).ConfigureAwait(false);

			return await _GetTemplateDataSourceLinksAsync(templateId).ConfigureAwait(false);
		}

		public async Task<TemplateDataSourceLink> GetDataSourceLinkAsync(long linkId)
		{
			await CheckAccessToEntityAsync(new TemplateDataSourceLink { Id = linkId }, Operations.Read).ConfigureAwait(false);

			return await _GetDataSourceLinkAsync(linkId).ConfigureAwait(false);
		}

		public async Task<Boolean> IsTemplateUsedInUseAsync(long templateId)
		{
			// True when the template exists and at least one of the thirteen referencing
			// collections (clips of each kind, urgent message configs, player display templates)
			// has any row. A missing template id gives false. The whole test is translated into
			// one database query.
			return await _context.Templates.AnyAsync(t => t.Id == templateId && (t.DirectoryClips.Any() ||t.ExternalDataClips.Any() || t.FacebookClips.Any() || t.ImmoClips.Any() || t.MessageClips.Any() || t.OutlookCalendarClips.Any() || t.ParkingClips.Any() || t.ScheduleClips.Any() || t.TemplateClips.Any() || t.TransportClips.Any() || t.WeatherClips.Any() || t.PlayerUrgentMessageConfigs.Any() || t.PlayerDisplayTemplates.Any())).ConfigureAwait(false);
		}


		public async Task<Boolean> IsTemplateUsedInUseInSeveralPlacesAsync(long templateId)
		{
			// Each collection is tested on its own: a template referenced once by a schedule clip
			// and once by a weather clip gives false, while two schedule clips give true.
			return await _context.Templates.AnyAsync(t => t.Id == templateId && (t.DirectoryClips.Count()>1 || t.ExternalDataClips.Count() > 1 || t.FacebookClips.Count() > 1 || t.ImmoClips.Count() > 1 || t.MessageClips.Count() > 1 || t.OutlookCalendarClips.Count() > 1 || t.ParkingClips.Count() > 1 || t.ScheduleClips.Count() > 1 || t.TemplateClips.Count() > 1 || t.TransportClips.Count() > 1 || t.WeatherClips.Count() > 1 || t.PlayerUrgentMessageConfigs.Count() > 1 || t.PlayerDisplayTemplates.Count() > 1)).ConfigureAwait(false);
		}


		public Task<List<DataGroup>> GetDataGroupsByAccountGroup(long accountGroupId)
		{
			// No access check is made here; the call is delegated with the type fixed to templates
			// so that only template folders are listed.
			return _hierarchyServices.GetDataGroupsByAccountGroup(accountGroupId, DataGroupType.templates);
		}

		public async Task<SaveResult> SaveDataGroupAsync(DataGroup group, IEnumerable<IBaseEntity> resourcesToDelete = null)
		{
			await CheckAccessToEntityAsync(group, Operations.CreateOrUpdate).ConfigureAwait(false);

			await CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete).ConfigureAwait(false);

			return await _repositoryProvider.GetRepository(typeof(DataGroup)).PersistAsync(group, resourcesToDelete).ConfigureAwait(false);
		}

		public async Task<DataGroup> GetDataGroup(long groupId)
		{
			// The group is fetched through the hierarchy services without an access check in this
			// method.
			var group = await _hierarchyServices.GetDataGroupById(groupId).ConfigureAwait(false);
			// Only template folders are returned; any other group type gives null.
			if (group.GroupType == DataGroupType.templates)
				return group;
			return null;
		}

		public async Task<IEnumerable<TemplateDefinition>> GetTemplatesInGroup(long groupId, bool validateAccess = true)
		{
			if (validateAccess)
				await CheckAccessToEntityAsync(new DataGroup { Id = groupId }, Operations.Read).ConfigureAwait(false);

			return await _repositoryProvider.GetRepositoryRelated(typeof(DataGroup), typeof(List<TemplateDefinition>)).GetAsync(groupId).ConfigureAwait(false) as IEnumerable<TemplateDefinition>;
		}

		public async Task<IEnumerable<DataGroup>> GetDataGroupsInDataGroupAsync(long groupId)
		{
			await CheckAccessToEntityAsync(new DataGroup { Id = groupId }, Operations.Read).ConfigureAwait(false);

			return await _repositoryProvider.GetRepositoryRelated(typeof(DataGroup), typeof(List<DataGroup>)).GetAsync(groupId).ConfigureAwait(false) as IEnumerable<DataGroup>;
		}

		internal async Task<List<TemplateDataSourceLink>> _GetTemplateDataSourceLinksAsync(long templateId)
		{
			// Rows are filtered by template in the database; any mapping that yields null is
			// dropped, so the list may be shorter than the row count.
			List<TemplateDataSourceLink> dataSoruceLinks = new List<TemplateDataSourceLink>();
			var templateLinksFromDB = await _context.TemplateDatasourceLink.Where(l => l.TemplateId == templateId).ToListAsync().ConfigureAwait(false);
			foreach (var link in templateLinksFromDB)
			{
				var mappedLink = _mapper.Map<TemplateDataSourceLink>(link);
				if (mappedLink != null)
					dataSoruceLinks.Add(mappedLink);
			}
			return dataSoruceLinks;
		}

		public async Task UploadTemplateIconAsync(long templateId, IFormFile remoteFile)
		{
			// The stored name is the template id plus the uploaded extension, so "logo.PNG" for
			// template 42 becomes "42.PNG". Each new upload for a template reuses the same base
			// name.
			var fileName = $"{templateId}{System.IO.Path.GetExtension(remoteFile.FileName)}";
			using var fileStream = remoteFile.OpenReadStream();
			// An ".svg" extension, in any case, goes through sanitising; the sanitised document is
			// written to a memory stream and rewound before it is handed on.
			if(string.Equals(System.IO.Path.GetExtension(remoteFile.FileName), ".svg", StringComparison.OrdinalIgnoreCase))
			{
				using (System.IO.MemoryStream fileMemoryStream = new System.IO.MemoryStream())
				{
					var sanitizedContent = SvgUtils.SanitizeSvg(fileStream);
					sanitizedContent.Save(fileMemoryStream);
					fileMemoryStream.Position = 0;
					// The access check for Update happens inside SaveTemplateIconAsync, so this
					// method does no authorization of its own.
					await SaveTemplateIconAsync(templateId, fileMemoryStream, fileName).ConfigureAwait(false);
				}
			}
			else
				await SaveTemplateIconAsync(templateId, fileStream, fileName).ConfigureAwait(false);
		}

		public async Task SaveTemplateIconAsync(long templateId, System.IO.Stream stream, string filename)
		{
			await CheckAccessToEntityAsync(new TemplateDefinition { Id = templateId }, Operations.Update).ConfigureAwait(false);
			using var memStream = new System.IO.MemoryStream();
			// The converter is resolved from the service provider at call time and writes a png,
			// with the given size and quality arguments, into memStream.
			await (serviceProvider.GetService(typeof(IImageConverter)) as IImageConverter).ConvertFileAsync(stream, memStream, "png", 400, 400, 100).ConfigureAwait(false);
			memStream.Seek(0, System.IO.SeekOrigin.Begin);

			// More than one container instance may be configured for the icon store; having none
			// at all is rejected before any work on the template row.
			var containers = await _fileStoreManager.GetContainerInstancesByName(FileStoreBaseContainersName.TemplateIcons).ConfigureAwait(false);
			if (!containers.Any())
				throw new InvalidOperationException("No webcontent file store is configured for this instance");

			// The return value is ignored; contentType is whatever TryGetContentType leaves in the
			// out parameter for this file name.
			_fileStoreManager.TryGetContentType(filename, out string contentType);

			byte? storageInstanceId = null;
			// Containers are tried in order; a failed upload is swallowed and the next one is
			// tried, and the first success records its storage instance id and stops the loop.
			foreach (var container in containers)
			{
				try
				{
					// The stream is rewound before every attempt, so a partial read by a failed
					// container does not shorten the next upload.
					stream.Position = 0;
					var uploadedFile = await container.UploadStreamAsync(stream, filename, contentType).ConfigureAwait(false);
					storageInstanceId = uploadedFile.StorageInstanceId;
					break;
				}
				catch (Exception)
				{
				}
			}

			// If every container failed, storageInstanceId is still null and the file name is
			// recorded without a storage instance.
			var templateToSave = await _context.Templates.AsTracking().FirstOrDefaultAsync(t=>t.Id == templateId).ConfigureAwait(false);

			templateToSave.IconFileName = filename;
			templateToSave.IconStorageInstanceId = storageInstanceId;
			// The flag is set on the tracked row before saving, so the save goes through the
			// context's handling for SkipBeforeTrack.
			templateToSave.SkipBeforeTrack = true;
			await _context.SaveChangesAsync().ConfigureAwait(false);
		}

		public async Task<System.IO.Stream> GetTemplateIconContentAsync(string filename, int instanceId)
		{
			// Any name containing a slash or backslash, or equal to "." or "..", is refused, so
			// "a/42.png" or "..\\x" cannot reach outside the icon container.
			if (string.IsNullOrEmpty(filename) || filename.IndexOfAny(new[] { '/', '\\' }) >= 0 || filename == "." || filename == "..")
				throw new ArgumentException("Invalid icon file name", nameof(filename));
			// instanceId picks the storage instance the icon was uploaded to, which
			// SaveTemplateIconAsync records as IconStorageInstanceId.
			var container = await _fileStoreManager.GetContainerByName(FileStoreBaseContainersName.TemplateIcons, instanceId);
			if (container == null)
				throw new InvalidOperationException("Required webcontent file store is not available for this instance");
			var file = await container.GetFileAsync(filename);
			return await file.GetStreamAsync();
		}

		public async Task<TemplateDefinition> CopyTemplateAsync(long templateId, long? targetFolderId = null)
		{
			// Loads the source template with the Read check; this instance is changed in place and
			// saved as the copy.
			var template = await GetTemplateAsync(templateId).ConfigureAwait(false);

			// By default the copy prefers to reference related entities rather than duplicate
			// them; that holds for copies within one account group.
			CopyOptions copyOptions = new CopyOptions
			{
				SourceEntity = template,
				PreferReference = true
			};

			// A target folder equal to the current one, or none at all, counts as a same-folder
			// copy.
			if (targetFolderId != null && targetFolderId.Value != template.DataGroupId)
			{

				var targetAccountGroup = await HierarchyUtils._GetAccountGroupForDataGroupAsync(_context, targetFolderId.Value).ConfigureAwait(false);
				var sourceAccountGroup = await HierarchyUtils._GetAccountGroupForDataGroupAsync(_context, template.DataGroupId).ConfigureAwait(false);
				// The account groups are compared only when the folder changes. A move to a folder
				// in another account group turns off referencing, so related entities are
				// duplicated into the target account group.
				if (targetAccountGroup.Id != sourceAccountGroup.Id)
				{
					copyOptions.PreferReference = false;
					copyOptions.TargetAccountGroupId = targetAccountGroup.Id;

					template.DataGroupId = targetFolderId.Value;

					// Registers the target folder in the copy options under its own id, so the
					// copy steps can map the folder to itself in the target account group.
					copyOptions.DataGroups.Add(targetFolderId.Value, (targetFolderId.Value, await _repositoryProvider.GetRepository(typeof(DataGroup)).GetAsync(targetFolderId.Value).ConfigureAwait(false), null));
				}

			}
			else
			{
				// Making targetFolderId non-null here lets the checks and assignment below use
				// .Value in every path.
				targetFolderId = template.DataGroupId;
			}

			// Same-folder copies get a "-copy" suffix, e.g. "Lobby" becomes "Lobby-copy". A
			// cross-account-group copy also matches here, because DataGroupId was already set to
			// the target folder above. A copy into another folder of the same account group keeps
			// its name.
			if (targetFolderId == template.DataGroupId)
				template.Name = $"{template.Name}-copy";

			await CheckAccessToEntityAsync(new TemplateDefinition { Id = templateId }, Operations.Read).ConfigureAwait(false);
			// Id 0 with the target folder asks whether a new template may be created in that
			// folder.
			await CheckAccessToEntityAsync(new TemplateDefinition { Id = 0, DataGroupId = targetFolderId.Value }, Operations.Create).ConfigureAwait(false);

			// Retrieval of all related entities must come before PrepareEntityForCopyAsync, which
			// works on what was collected in copyOptions.
			await RetrieveAllEntitiesForCopyAsync(copyOptions).ConfigureAwait(false);

			await PrepareEntityForCopyAsync(copyOptions).ConfigureAwait(false);

			template.DataGroupId = targetFolderId.Value;

			// Only a Failed result aborts; patches run after the copy has been saved.
			if ((await SaveTemplateAsync(template).ConfigureAwait(false)).Result == SaveResultTypes.Failed)
				throw new InvalidOperationException($"Failed to save template");

			// Post-copy patches run last, with the service provider passed in, and the saved
			// template instance is returned.
			await PatchesAfterCopyAsync(copyOptions, serviceProvider).ConfigureAwait(false);

			return template;
		}

		public async Task<DeleteResult> DeleteTemplateAsync(long templateId)
		{
			// An id-only stub is enough for both the Delete check and the repository delete.
			var templateToDelete = new TemplateDefinition { Id = templateId};

			await CheckAccessToEntityAsync(templateToDelete, Operations.Delete).ConfigureAwait(false);

			return await _repositoryProvider.GetRepository(typeof(TemplateDefinition)).DeleteAsync(templateToDelete).ConfigureAwait(false);
		}

		protected async override Task<DataGroupDeleteResult> ValidateDataGroupDeleteAsync(List<Int64> dataGroupsIds)
		{
			// Templates without a folder are skipped. A single template in any of the listed
			// groups blocks the whole deletion, and an empty id list returns OK.
			var templatesCount = await _context.Templates.Where(f => f.DataGroupId.HasValue && dataGroupsIds.Contains(f.DataGroupId.Value)).Select(f => f.Id).ToListAsync().ConfigureAwait(false);
			if (templatesCount.Any())
				return DataGroupDeleteResult.DATAGROUP_HAS_TEMPLATES;
			return DataGroupDeleteResult.OK;
		}

		internal async Task<TemplateDataSourceLink> _GetDataSourceLinkAsync(long linkId)
		{
			var linkFromDB = await _context.TemplateDatasourceLink.FirstOrDefaultAsync(l => l.Id == linkId).ConfigureAwait(false);
			if(linkFromDB != null)
				return _mapper.Map<TemplateDataSourceLink>(linkFromDB);

			return null;
		}

		internal async Task<List<ColorThemeEntry>> _GetColorThemeEntriesAsync(long colorThemeId)
		{
			List<ColorThemeEntry> entries = new List<ColorThemeEntry>();
			var colorThemeEntriesFromDB = await _context.ColorThemeEntries.Where(c => c.ColorThemeId == colorThemeId).ToListAsync().ConfigureAwait(false);
			foreach (var entry in colorThemeEntriesFromDB)
			{
				var mappedColorThemeEntry = _mapper.Map<ColorThemeEntry>(entry);
				if (mappedColorThemeEntry != null)
					entries.Add(mappedColorThemeEntry);
			}
			return entries;
		}

		internal async Task<ColorThemeEntry> _GetColorThemeEntryAsync(long entryId)
		{
			var colorThemeEntryFromDB = await _context.ColorThemeEntries.FirstOrDefaultAsync(c => c.Id == entryId).ConfigureAwait(false);
			if (colorThemeEntryFromDB != null)
				return _mapper.Map<ColorThemeEntry>(colorThemeEntryFromDB);
			return null;
		}

		internal async Task<ColorTheme> _GetColorThemeAsync(long colorThemeId, bool includeEntries = true)
		{
			// Typed as IQueryable so the optional Include can be added to the same query variable.
			var query = _context.ColorThemes as IQueryable<Calvora.DAL.Entities.ColorTheme>;
			// Without entries the theme is mapped from the bare row, which saves a join when only
			// the theme itself is needed.
			if (includeEntries)
				query = query.Include(t => t.ColorThemeEntries);

			var colorTheme = await query.FirstOrDefaultAsync(t => t.Id == colorThemeId).ConfigureAwait(false);
			if (colorTheme != null)
				return _mapper.Map<ColorTheme>(colorTheme);

			return null;
		}

		public async Task<List<TemplateDefinitionFile>> _GetTemplateFilesAsync(long templateId, bool includeFile = true)
		{
			var query = _context.TemplateFiles as IQueryable<Calvora.DAL.Entities.TemplateFile>;
			// includeFile false skips the joined file record, so mapped entries carry only the
			// link data.
			if (includeFile)
				query = query.Include(tf => tf.File);

			var templateFiles = new List<TemplateDefinitionFile>();
			var templateFilesFromDB = await query.Where(tf => tf.TemplateId == templateId).ToListAsync().ConfigureAwait(false);
			foreach (var tFile in templateFilesFromDB)
			{
				var mappedtFile = _mapper.Map<TemplateDefinitionFile>(tFile);
				if (mappedtFile != null)
					templateFiles.Add(mappedtFile);
			}

			return templateFiles;
		}

		public async Task<List<TemplateDefinitionColorTheme>> _GetTemplateColorThemesAsync(long templateId, bool includeTheme = true)
		{
			var query = _context.TemplateColorThemes as IQueryable<Calvora.DAL.Entities.TemplateColorTheme>;
			if (includeTheme)
				query = query.Include(tf => tf.ColorTheme).ThenInclude(ct => ct.ColorThemeEntries);

			var templateColorThemes = new List<TemplateDefinitionColorTheme>();
			var templateColorThemesFromDB = await query.Where(tf => tf.TemplateId == templateId).ToListAsync().ConfigureAwait(false);
			foreach (var tColorTheme in templateColorThemesFromDB)
			{
				var mappedtColorTheme = _mapper.Map<TemplateDefinitionColorTheme>(tColorTheme);
				if (mappedtColorTheme != null)
					templateColorThemes.Add(mappedtColorTheme);
			}

			return templateColorThemes;
		}

		public async Task<IEnumerable<TemplateDataSource>> GetDataSourceByGroupIdAsync(long accountGroupId, bool validateAccess = true)
		{
			if (validateAccess)
				await CheckAccessToEntityAsync(new AccountGroup { Id = accountGroupId }, Operations.Read).ConfigureAwait(false);

			// Data sources are listed per account group, so the Read check is made against the
			// account group rather than a folder.
			return await _repositoryProvider.GetRepositoryRelated(typeof(AccountGroup), typeof(List<TemplateDataSource>)).GetAsync(accountGroupId).ConfigureAwait(false) as IEnumerable<TemplateDataSource>;
		}

		public async Task<IEnumerable<ColorTheme>> GetColorThemesByDataGroupIdAsync(long dataGroupId, bool validateAccess = true)
		{
			if (validateAccess)
				await CheckAccessToEntityAsync(new DataGroup { Id = dataGroupId }, Operations.Read).ConfigureAwait(false);

			// Color themes are listed per folder; the Read check targets that data group and can
			// be skipped by callers that already checked it.
			return await _repositoryProvider.GetRepositoryRelated(typeof(DataGroup), typeof(List<ColorTheme>)).GetAsync(dataGroupId).ConfigureAwait(false) as IEnumerable<ColorTheme>;
		}
	}
}
