using Calvora.DAL.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Operations;
using Microsoft.EntityFrameworkCore.Migrations.Operations.Builders;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace Calvora.DAL.Sqlite.Migrations
{
    public partial class Initial : Migration
	{
		/// <inheritdoc />
		protected override void BuildTargetModel(ModelBuilder modelBuilder)
			=> new IxraNixSqliteModelSnapshot().BuildTargetModel(modelBuilder);

		private sealed partial class TableConstraints
		{
			internal void ConfigureTransportMessageCollectionDisplayGroupCollections(CreateTableBuilder<TransportMessageCollectionDisplayGroupCollectionColumns> table)
			{
				table.PrimaryKey("PK_TransportMessageCollectionDisplayGroupCollections", x => new { x.TransportMessageCollectionId, x.TransportMessageDisplayGroupCollectionId });
				table.ForeignKey(
					name: "FK_TransportMessageCollectionDisplayGroupCollections_TransportMessageCollections",
					column: x => x.TransportMessageCollectionId,
					principalTable: "TransportMessageCollections",
					principalColumn: "Id",
					onDelete: ReferentialAction.Cascade);
				table.ForeignKey(
					name: "FK_TransportMessageCollectionDisplayGroupCollections_TransportMessageDisplayGroupCollections",
					column: x => x.TransportMessageDisplayGroupCollectionId,
					principalTable: "TransportMessageDisplayGroupCollections",
					principalColumn: "Id",
					onDelete: ReferentialAction.Restrict);
			}

			internal void ConfigureTransportMessageDisplayGroupCollectionDataProviders(CreateTableBuilder<TransportMessageDisplayGroupCollectionDataProviderColumns> table)
			{
				table.PrimaryKey("PK_TransportMessageDisplayGroupCollectionDataProviders", x => new { x.TransportMessageDisplayGroupCollectionId, x.DataProviderId });
				table.ForeignKey(
					name: "FK_TransportMessageDisplayGroupCollectionDataProviders_DataProviders",
					column: x => x.DataProviderId,
					principalTable: "DataProviders",
					principalColumn: "Id",
					onDelete: ReferentialAction.Cascade);
				table.ForeignKey(
					name: "FK_TransportMessageDisplayGroupCollectionDataProviders_TransportMessageDisplayGroupCollections",
					column: x => x.TransportMessageDisplayGroupCollectionId,
					principalTable: "TransportMessageDisplayGroupCollections",
					principalColumn: "Id",
					onDelete: ReferentialAction.Restrict);
			}

			internal void ConfigureDirectoryEntriesFontFamilies(CreateTableBuilder<DirectoryEntriesFontFamilyColumns> table)
			{
				table.PrimaryKey("PK_DirectoryEntriesFontFamilies", x => new { x.DirectoryEntryId, x.FontFamilyId });
				table.ForeignKey(
					name: "FK_DirectoryEntriesFontFamilies_DirectoryEntries",
					column: x => x.DirectoryEntryId,
					principalTable: "DirectoryEntries",
					principalColumn: "Id",
					onDelete: ReferentialAction.Cascade);
				table.ForeignKey(
					name: "FK_DirectoryEntriesFontFamilies_FontFamilies",
					column: x => x.FontFamilyId,
					principalTable: "FontFamilies",
					principalColumn: "Id",
					onDelete: ReferentialAction.Restrict);
			}

			internal void ConfigureModelFiles(CreateTableBuilder<ModelFileColumns> table)
			{
				table.PrimaryKey("PK_ModelFiles", x => x.Id);
				table.UniqueConstraint("AK_ModelFiles", x => new { x.ModelId, x.fileId });
				table.ForeignKey(
					name: "FK_ModelFiles_Models",
					column: x => x.ModelId,
					principalTable: "Models",
					principalColumn: "Id",
					onDelete: ReferentialAction.Cascade);
				table.ForeignKey(
					name: "FK_ModelFiles_files",
					column: x => x.fileId,
					principalTable: "files",
					principalColumn: "Id",
					onDelete: ReferentialAction.Cascade);
			}
		}

		private sealed class TransportMessageCollectionDisplayGroupCollectionColumns
		{
			public OperationBuilder<AddColumnOperation> TransportMessageCollectionId { get; set; }
			public OperationBuilder<AddColumnOperation> TransportMessageDisplayGroupCollectionId { get; set; }
		}

		private sealed class TransportMessageDisplayGroupCollectionDataProviderColumns
		{
			public OperationBuilder<AddColumnOperation> TransportMessageDisplayGroupCollectionId { get; set; }
			public OperationBuilder<AddColumnOperation> DataProviderId { get; set; }
		}

		private sealed class DirectoryEntriesFontFamilyColumns
		{
			public OperationBuilder<AddColumnOperation> DirectoryEntryId { get; set; }
			public OperationBuilder<AddColumnOperation> FontFamilyId { get; set; }
		}

		private sealed class ModelFileColumns
		{
			public OperationBuilder<AddColumnOperation> Id { get; set; }
			public OperationBuilder<AddColumnOperation> ModelId { get; set; }
			public OperationBuilder<AddColumnOperation> fileId { get; set; }
		}
	}
}
