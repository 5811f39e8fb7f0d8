using System.Runtime.Serialization;
using System.Threading.Tasks;
using Calvora.Common;
using Calvora.EvtaVel.Components;
using Calvora.EvtaVel.Data.Schedule;
using Calvora.EvtaVel.Files;

namespace Calvora.EvtaVel.Data.Directory
{
    /// <summary>
    /// A template directory component: shows a directory, optionally narrowed to a building or a
    /// location and filtered on a schedule. It supplies its own data.
    /// </summary>
    [ComponentType(TemplateComponentTypes.Directory)]
    public class DirectoryComponent : TemplateComponentConfiguration
    {
        public static bool ValidateType(string compType) => System.Enum.TryParse(compType, out TemplateComponentTypes type) && type == TemplateComponentTypes.Directory;

        public DirectoryComponent()
        {
            ComponentType = TemplateComponentTypes.Directory;
        }

        public long? DirectoryId { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Parent, nameof(DirectoryId))]
        public Directory Directory { get; set; }

        public long? DirectoryBuildingId { get; set; }

        public long? DirectoryLocationId { get; set; }

        [RelatedEntity(RelationType.Parent, nameof(DirectoryLocationId))]
        public DirectoryLocation DirectoryLocation { get; set; }

        public long? ScheduleId { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Parent, nameof(ScheduleId))]
        public Data.Schedule.Schedule Schedule { get; set; }

        public ScheduleLengthType? ScheduleLengthType { get; set; }

        public int? ScheduleCustomNumberDays { get; set; }

        public bool? FilterBasedOnSchedule { get; set; }

        public override bool UseData => true;

        /// <summary>
        /// The same fields, in the same order, as the DirectoryData that GetDataAsync builds, so the
        /// component's key finds its data.
        /// </summary>
        public override string UniqueIdentifier => $"Directory_{DirectoryId ?? 0}_{DirectoryLocation?.Id ?? 0}_{(Schedule as DirectorySchedule)?.Id ?? 0}_{(int)(ScheduleLengthType ?? Data.Schedule.ScheduleLengthType.CURRENT_DAY)}_{ScheduleCustomNumberDays ?? 1}_{FilterBasedOnSchedule ?? false}_False_";

        public override Task<IDatasourceData> GetDataAsync(IFilenameProvider filenameProvider)
        {
            return Task.FromResult<IDatasourceData>(
                new DirectoryData(Directory, Schedule as DirectorySchedule,
                    ScheduleLengthType ?? Data.Schedule.ScheduleLengthType.CURRENT_DAY,
                    ScheduleCustomNumberDays ?? 1,
                    FilterBasedOnSchedule ?? false,
                    DirectoryLocation));
        }
    }
}
