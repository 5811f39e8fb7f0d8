/*
 * Tests EntitiesCrawler on a small entity graph. Agents point to an office and offices to a firm
 * through Parent RelatedEntity attributes, each naming its foreign-key property. A branch holds
 * agents as a Component list, and CrawlVisitor is an [Independent] subtype of agent. The stub
 * repositories build a new object on every GetAsync and count those reads. CrawlRepositoryProvider
 * serves whichever stub instances a test passes in, so passing none stands for a missing
 * repository. The tests check that each referenced id is read once and its instance shared, that
 * references are filled later from the cache, that list elements are swapped for cached instances,
 * and that null lists of blocked types are left alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Xunit;

namespace Program.Tests.DataHandler
{
    public class CrawlFirm : BaseEntity
    {
        public string Name { get; set; }
    }

    public class CrawlOffice : BaseEntity
    {
        public long FirmId { get; set; }
        [RelatedEntity(RelationType.Parent, "FirmId")]
        public CrawlFirm Firm { get; set; }
    }

    public class CrawlAgent : BaseEntity
    {
        public long OfficeId { get; set; }
        [RelatedEntity(RelationType.Parent, "OfficeId")]
        public CrawlOffice Office { get; set; }
    }

    [Independent]
    public class CrawlVisitor : CrawlAgent { }

    public class CrawlBranch : BaseEntity
    {
        [RelatedEntityList(RelationType.Component, "Id")]
        public List<CrawlAgent> Agents { get; set; } = new List<CrawlAgent>();
    }

    /// <summary>Hands out a fresh object on every read, as a database-backed repository would.</summary>
    public class CrawlRepository<T> : BaseRepository<T> where T : BaseEntity
    {
        private readonly Func<long, T> _load;
        /// <summary>
        /// Counts GetAsync calls, so the tests can show that the crawler does not fetch the same id
        /// twice.
        /// </summary>
        public int Reads;
        public CrawlRepository(Func<long, T> load) { _load = load; }

        public override Task<IBaseEntity> GetAsync(object identifier, CancellationToken cancellationToken = default)
        {
            Reads++;
            // The identifier is unboxed as long, which matches the long foreign keys on the test
            // entities.
            return Task.FromResult<IBaseEntity>(_load((long)identifier));
        }

        /// <summary>
        /// FetchAsync always yields null here and the two members below throw, so these stubs hand
        /// out entities only through GetAsync.
        /// </summary>
        public override Task<IBaseEntity> FetchAsync(object identifier, CancellationToken cancellationToken = default)
            => Task.FromResult<IBaseEntity>(null);

        public override Task<IEnumerable<IBaseEntity>> GetByListAsync(IEnumerable<object> identifiers, CancellationToken cancellationToken = default)
            => throw new NotSupportedException();

        public override Task<SaveResult> PersistAsync(IBaseEntity resource, IEnumerable<IBaseEntity> resourcesToDelete = null, bool saveChanges = true)
            => throw new NotSupportedException();
    }

    public class CrawlOfficeRepository : CrawlRepository<CrawlOffice>
    {
        /// <summary>
        /// Every office this stub builds has FirmId 7, so the crawl continues from an office to the
        /// firm repository.
        /// </summary>
        public CrawlOfficeRepository() : base(id => new CrawlOffice { Id = id, FirmId = 7 }) { }
    }

    public class CrawlFirmRepository : CrawlRepository<CrawlFirm>
    {
        /// <summary>
        /// The name is built from the id, so firm 7 comes back as "Firm 7", which the first test
        /// asserts.
        /// </summary>
        public CrawlFirmRepository() : base(id => new CrawlFirm { Id = id, Name = "Firm " + id }) { }
    }

    public class CrawlRepositoryProvider : AssembliesRepositoryProvider
    {
        private readonly object[] _repositories;

        public CrawlRepositoryProvider(params object[] repositories)
            : base(new List<Assembly> { typeof(CrawlRepositoryProvider).Assembly })
        {
            _repositories = repositories;
        }

        /// <summary>
        /// Returns the first supplied object that is an instance of the requested repository type,
        /// or null when none matches.
        /// </summary>
        protected override object Resolve(Type type) => _repositories.FirstOrDefault(type.IsInstanceOfType);
    }

    public class EntitiesCrawlerTests
    {
        [Fact]
        public async Task LoadRelatedEntities_FollowsRelatedEntityPropertiesAndSharesLoadedInstances()
        {
            var offices = new CrawlOfficeRepository();
            var firms = new CrawlFirmRepository();
            // Both agents refer to office 3, so the crawler meets the same reference twice.
            var agents = new[] { new CrawlAgent { Id = 1, OfficeId = 3 }, new CrawlAgent { Id = 2, OfficeId = 3 } };

            await new EntitiesCrawler().LoadRelatedEntitiesAsync(agents, new CrawlRepositoryProvider(offices, firms));

            Assert.Equal(3, agents[0].Office.Id);
            Assert.Equal("Firm 7", agents[0].Office.Firm.Name);
            // The shared instance, together with exactly one read from each repository, shows that
            // office 3 and firm 7 are each loaded once and reused through the crawler's cache.
            Assert.Same(agents[0].Office, agents[1].Office);
            Assert.Equal(1, offices.Reads);
            Assert.Equal(1, firms.Reads);
        }

        [Fact]
        public async Task LoadRelatedEntities_MissingRepositoryIgnored_FillsPropertyOnceEntityIsCached()
        {
            // The provider is empty, so no office repository resolves; with this flag set the
            // crawl still completes and leaves Office null.
            var crawler = new EntitiesCrawler { IgnoreMissingRepositories = true };
            var agent = new CrawlAgent { Id = 1, OfficeId = 3 };

            await crawler.LoadRelatedEntitiesAsync(agent, new CrawlRepositoryProvider());
            Assert.Null(agent.Office);

            var office = new CrawlOffice { Id = 3 };
            // Putting office 3 in the cache after the crawl is expected to fill agent.Office. So
            // the crawler keeps the unresolved reference and completes it once a matching entity
            // reaches its cache.
            crawler.AddToCache(office, false);
            Assert.Same(office, agent.Office);
        }

        [Fact]
        public async Task LoadRelatedEntities_ListElementOfIndependentType_IsSwappedForTheCachedInstance()
        {
            // As a link's update hands on its components while the crawl already holds them.
            var crawler = new EntitiesCrawler { IgnoreMissingRepositories = true, MaxGlobalRetries = 0 };
            var cached = new CrawlVisitor { Id = 5 };
            crawler.AddToCache(cached, false);
            // The list holds a different object with the same type and id as the cached one, and
            // the test expects the cached instance to replace it.
            var branch = new CrawlBranch { Id = 1, Agents = { new CrawlVisitor { Id = 5 } } };

            await crawler.LoadRelatedEntitiesAsync(branch, new CrawlRepositoryProvider());

            Assert.Same(cached, branch.Agents.Single());
        }

        [Fact]
        public async Task LoadRelatedEntities_NullListOfBlockedType_IsSkipped()
        {
            var branch = new CrawlBranch { Id = 1, Agents = null };

            // CrawlAgent is blocked and Agents is null; the test expects the crawl to finish
            // without touching the property.
            await new EntitiesCrawler { MaxGlobalRetries = 0 }.LoadRelatedEntitiesAsync(branch, new CrawlRepositoryProvider(), blockedTypes: new List<Type> { typeof(CrawlAgent) });

            Assert.Null(branch.Agents);
        }
    }
}
