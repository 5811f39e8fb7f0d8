/*
 * Represents a group of file versions keyed by a Guid, with dates, conversion progress, status and
 * storage fields. Before tracking it reconciles its incoming version list against the stored one.
 * The Files set is left out of data contract serialization.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Calvora.Common;
using Microsoft.EntityFrameworkCore;
using System.Runtime.Serialization;

namespace Calvora.DAL.Entities;

public class FileGroup: NorleTroEntity, INorleTroEntityWithDates
{
    public FileGroup()
    {
        this.FileGroupsVersions = new HashSet<FileGroupVersion>();
        this.Files = new HashSet<File>();
    }

        public Guid Guid { get; set; }

        [ModificationDate]
        public DateTimeOffset LastUpdate { get; set; }

        [CreationDate]
        public DateTimeOffset CreationDate { get; set; }

        public Nullable<decimal> ConversionProgress { get; set; }

        public byte Status { get; set; }

        public Nullable<byte> StorageInstanceId { get; set; }

        public ICollection<FileGroupVersion> FileGroupsVersions { get; set; }

        [IgnoreDataMember]
        public ICollection<File> Files { get; set; }
        /// <summary>
        /// Compares version Ids of the incoming group and the stored one. For example, with stored
        /// versions 1 and 2 and incoming versions 2 and a new 3, version 1 is marked Deleted,
        /// version 2 is set Modified on its EF Core entry, and version 3 is marked Added.
        /// </summary>
        public override async Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes)
        {
            var fromDb = await context.FileGroups.Include(g=>g.FileGroupsVersions).FirstOrDefaultAsync(m => m.Id == this.Id).ConfigureAwait(false);

            if (fromDb != null)
            {
                // Stored versions that the incoming set no longer has are queued as deletions
                // before the group itself is queued, and missingFromDb records them.
                var missingFromDb = new List<FileGroupVersion>();
                foreach (var group in fromDb.FileGroupsVersions.Where(db => !this.FileGroupsVersions.Any(i => i.Id == db.Id)))
                {
                    group.EntityState = Calvora.Common.EntityState.Deleted;
                    changes.Add(group);
                    missingFromDb.Add(group);
                }

                context.Detach(this);

                this.Id = fromDb.Id;
                this.EntityState = Calvora.Common.EntityState.Modified;
                changes.Add(this);

                // Versions the caller has already marked Deleted are skipped, so they are neither
                // added nor updated.
                var fileGroupsVersions = this.FileGroupsVersions.Where(f => f.EntityState != Calvora.Common.EntityState.Deleted).ToList();
                foreach (var fileGroupVersion in fileGroupsVersions)
                {
                    if (!fromDb.FileGroupsVersions.Any(db => db.Id == fileGroupVersion.Id))
                    {
                        fileGroupVersion.EntityState = Calvora.Common.EntityState.Added;
                        changes.Add(fileGroupVersion);
                    }
                    else
                    {
                        if (!missingFromDb.Contains(fileGroupVersion))
                        {
                            // Existing versions are updated by setting the EF Core entry state
                            // directly rather than by being appended to changes.
                            context.Entry(fileGroupVersion).State = Microsoft.EntityFrameworkCore.EntityState.Modified;
                        }
                    }
                }
            }
            else
            {
                // When no stored group has this Id, the group and every one of its versions are
                // queued as new.
                this.EntityState = Calvora.Common.EntityState.Added;
                changes.Add(this);
                foreach (var fileGroupVersion in this.FileGroupsVersions)
                {
                    fileGroupVersion.EntityState = Calvora.Common.EntityState.Added;
                    changes.Add(fileGroupVersion);
                }
            }
        }
}
