/*
 * Defines the primary and foreign keys of four join tables that link rows of
 * TransportMessageCollections to data providers, language codes, other collections and models.
 * Each Configure method receives a CreateTableBuilder typed by one of the nested column classes.
 * Its lambdas pick properties of that class, and those properties resolve to the columns of the
 * table being built. Each table gets a composite primary key over its two columns, so any pairing
 * can be stored only once.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Operations;
using Microsoft.EntityFrameworkCore.Migrations.Operations.Builders;

#nullable disable

namespace Calvora.DAL.Sqlite.Migrations
{
    /// <inheritdoc />
    public partial class Initial : Migration
    {
        /// <summary>
        /// A data provider can be linked to a given collection only once. Deleting a collection
        /// removes its links through the cascade. Deleting a data provider that any collection
        /// still references is refused (Restrict), so its links must be removed first.
        /// </summary>
        private static void ConfigureTransportMessageCollectionDataProviders(CreateTableBuilder<TransportMessageCollectionDataProviderColumns> table)
        {
            table.PrimaryKey("PK_TransportMessageCollectionDataProviders", x => new { x.TransportMessageCollectionId, x.DataProviderId });
            table.ForeignKey(
                name: "FK_TransportMessageCollectionDataProviders_DataProviders",
                column: x => x.DataProviderId,
                principalTable: "DataProviders",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
            table.ForeignKey(
                name: "FK_TransportMessageCollectionDataProviders_TransportMessageCollections",
                column: x => x.TransportMessageCollectionId,
                principalTable: "TransportMessageCollections",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
        }

        /// <summary>
        /// LanguageCode has no foreign key, so the database accepts any code value. Only the
        /// collection side cascades on delete.
        /// </summary>
        private static void ConfigureTransportMessageCollectionLanguages(CreateTableBuilder<TransportMessageCollectionLanguageColumns> table)
        {
            table.PrimaryKey("PK_TransportMessageCollectionLanguages", x => new { x.TransportMessageCollectionId, x.LanguageCode });
            table.ForeignKey(
                name: "FK_TransportMessageCollectionLanguages_TransportMessageCollections",
                column: x => x.TransportMessageCollectionId,
                principalTable: "TransportMessageCollections",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
        }

        /// <summary>
        /// Both columns reference TransportMessageCollections, so one collection can include
        /// another as a library. For example, if collection 1 includes collection 2, the row is (1,
        /// 2). Deleting collection 1 cascades and drops that row. Deleting collection 2 is refused
        /// while the row exists, because the child key uses Restrict.
        /// </summary>
        private static void ConfigureTransportMessageCollectionLibraries(CreateTableBuilder<TransportMessageCollectionLibraryColumns> table)
        {
            table.PrimaryKey("PK_TransportMessageCollectionLibraries", x => new { x.TransportMessageCollectionId, x.TransportMessageCollectionLibraryId });
            table.ForeignKey(
                name: "FK_TransportMessageCollectionDisplayGroupCollections_TransportMessageCollections_Child",
                column: x => x.TransportMessageCollectionLibraryId,
                principalTable: "TransportMessageCollections",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
            table.ForeignKey(
                name: "FK_TransportMessageCollectionDisplayGroupCollections_TransportMessageCollections_Parent",
                column: x => x.TransportMessageCollectionId,
                principalTable: "TransportMessageCollections",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
        }

        /// <summary>
        /// Both keys cascade, so deleting either the model or the collection removes the link row
        /// without blocking the delete.
        /// </summary>
        private static void ConfigureTransportMessageCollectionPreviewModels(CreateTableBuilder<TransportMessageCollectionPreviewModelColumns> table)
        {
            table.PrimaryKey("PK_TransportMessageCollectionPreviewModels", x => new { x.TransportMessageCollectionId, x.ModelId });
            table.ForeignKey(
                name: "FK_TransportMessageCollectionPreviewTemplates_Models",
                column: x => x.ModelId,
                principalTable: "Models",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
            table.ForeignKey(
                name: "FK_TransportMessageCollectionPreviewTemplates_TransportMessageCollections",
                column: x => x.TransportMessageCollectionId,
                principalTable: "TransportMessageCollections",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
        }

        /// <summary>
        /// The nested classes only describe column shapes for the generic builder. Their property
        /// names must match the columns the table is created with, because the key lambdas above
        /// refer to them by name.
        /// </summary>
        private sealed class TransportMessageCollectionDataProviderColumns
        {
            public OperationBuilder<AddColumnOperation> TransportMessageCollectionId { get; set; }
            public OperationBuilder<AddColumnOperation> DataProviderId { get; set; }
        }

        private sealed class TransportMessageCollectionLanguageColumns
        {
            public OperationBuilder<AddColumnOperation> TransportMessageCollectionId { get; set; }
            public OperationBuilder<AddColumnOperation> LanguageCode { get; set; }
        }

        private sealed class TransportMessageCollectionLibraryColumns
        {
            public OperationBuilder<AddColumnOperation> TransportMessageCollectionId { get; set; }
            public OperationBuilder<AddColumnOperation> TransportMessageCollectionLibraryId { get; set; }
        }

        private sealed class TransportMessageCollectionPreviewModelColumns
        {
            public OperationBuilder<AddColumnOperation> TransportMessageCollectionId { get; set; }
            public OperationBuilder<AddColumnOperation> ModelId { get; set; }
        }
    }
}
