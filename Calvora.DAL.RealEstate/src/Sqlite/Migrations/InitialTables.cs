/*
 * Creates most of the migration's SQLite tables and then its secondary indexes through two static
 * helpers that Up calls, CreateRemainingTables first and CreateIndexes last. The helpers share no
 * state; each only adds create operations to the MigrationBuilder it is handed, and EF Core runs
 * them when the migration is applied. Tables are listed so that each one comes after every table
 * its foreign keys name. CreateIndexes must follow the creation of every table it touches,
 * including ListingMedia, photos and remarques, which Up creates between the two calls.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Calvora.DAL.RealEstate.Sqlite.Migrations
{
    /// <summary>
    /// The tables and indexes of the target model (Initial.Designer.cs) that no other piece of this
    /// migration creates; Down already drops them.
    /// </summary>
    public partial class Initial : Migration
    {
        /// <summary>
        /// Adds the table operations in dependency order. The tables from BridgeStatus through
        /// Sellers declare no foreign keys, and each later table points only at tables added above
        /// it: caracteristiques_dictionnaire_provider after caracteristiques_globales, bureaux
        /// after firmes and dataproviders, and inscriptions after bureaux, membres, municipalites
        /// and sous_regions. Up calls this before it creates caracteristiques_inscription,
        /// ListingMedia, photos and remarques, whose foreign keys name inscriptions or
        /// caracteristiques_dictionnaire_provider.
        /// </summary>
        private static void CreateRemainingTables(MigrationBuilder migrationBuilder)
        {
            // The Sqlite:Autoincrement annotation makes id an AUTOINCREMENT key. SQLite then gives
            // a new row a value larger than any id the table has ever held, so the id of a deleted
            // last row is never reused. progress is nullable while status is required, so a row
            // can be inserted with a status and no progress value.
            migrationBuilder.CreateTable(
                name: "BridgeStatus",
                columns: table => new
                {
                    id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    currentProvider = table.Column<string>(type: "TEXT", unicode: false, maxLength: 255, nullable: true),
                    lastUpdate = table.Column<DateTime>(type: "datetime", nullable: false),
                    processStartDate = table.Column<DateTime>(type: "datetime", nullable: false),
                    progress = table.Column<byte>(type: "INTEGER", nullable: true),
                    status = table.Column<byte>(type: "INTEGER", nullable: false),
                    statusAdditionalNote = table.Column<string>(type: "TEXT", unicode: false, maxLength: 500, nullable: true),
                    workingFile = table.Column<string>(type: "TEXT", unicode: false, maxLength: 500, nullable: true)
                },
                constraints: table =>
                {
                    // id is the only key column and its declared type is exactly INTEGER, so it
                    // serves as the table's rowid.
                    table.PrimaryKey("PK_BridgeStatus", x => x.id);
                });

            // The key column is declared int, not INTEGER, so SQLite does not make it an alias of
            // the rowid. No value is generated for it, and every insert has to supply its own id.
            // The int type still gives the column integer affinity, so numeric text such as '12'
            // is stored as the integer 12.
            migrationBuilder.CreateTable(
                name: "caracteristiques_globales",
                columns: table => new
                {
                    id = table.Column<long>(type: "int", nullable: false),
                    description_anglaise = table.Column<string>(type: "TEXT", unicode: false, maxLength: 100, nullable: true),
                    description_francaise = table.Column<string>(type: "TEXT", unicode: false, maxLength: 100, nullable: true)
                },
                constraints: table =>
                {
                    // A primary key on a column that is not a rowid alias is enforced through an
                    // automatic unique index, so an insert with an id already present is rejected.
                    table.PrimaryKey("PK_caracteristiques_globales", x => x.id);
                });

            // ContactId is the only required column besides Id. Nothing ties it to another table
            // or makes it unique, so several address rows can carry the same ContactId, and a
            // ContactId that matches nothing is accepted.
            migrationBuilder.CreateTable(
                name: "ClientContactAddresses",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false),
                    City = table.Column<string>(type: "TEXT", unicode: false, maxLength: 20, nullable: true),
                    ContactId = table.Column<string>(type: "TEXT", unicode: false, maxLength: 50, nullable: false),
                    Country = table.Column<string>(type: "TEXT", unicode: false, maxLength: 50, nullable: true),
                    CountryCode = table.Column<string>(type: "TEXT", unicode: false, maxLength: 2, nullable: true),
                    Line1 = table.Column<string>(type: "TEXT", unicode: false, maxLength: 100, nullable: true),
                    Line2 = table.Column<string>(type: "TEXT", unicode: false, maxLength: 100, nullable: true),
                    Line3 = table.Column<string>(type: "TEXT", unicode: false, maxLength: 100, nullable: true),
                    Line4 = table.Column<string>(type: "TEXT", unicode: false, maxLength: 100, nullable: true),
                    PostalCode = table.Column<string>(type: "TEXT", unicode: false, maxLength: 15, nullable: true),
                    Province = table.Column<string>(type: "TEXT", unicode: false, maxLength: 50, nullable: true),
                    ProvinceCode = table.Column<string>(type: "TEXT", unicode: false, maxLength: 20, nullable: true)
                },
                constraints: table =>
                {
                    // Id is declared INTEGER and is the sole key column, so it is the rowid alias.
                    // An insert that leaves it out receives one more than the largest Id present,
                    // and once the highest row is deleted that value can be handed out again.
                    table.PrimaryKey("PK_ClientContactAddresses", x => x.Id);
                });

            // The defaultValueSql expressions fill the tuning columns when an INSERT omits them.
            // For example, a row inserted with only name and active gets
            // ListingPhotosDifferenceThresholdPercentage 40, ListingsDifferenceThresholdPercentage
            // 10, MaximumDaysBetweenUpdates 2, Priority 0 and ValidateThresholds 1, plus an
            // AUTOINCREMENT Id. Both active and name are required and have no default, so an
            // insert missing either of them fails.
            migrationBuilder.CreateTable(
                name: "dataproviders",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    active = table.Column<int>(type: "INTEGER", nullable: false),
                    AgentPicture = table.Column<bool>(type: "INTEGER", nullable: true),
                    ListingPhotosDifferenceThresholdPercentage = table.Column<int>(type: "INTEGER", nullable: false, defaultValueSql: "((40))"),
                    ListingsDifferenceThresholdPercentage = table.Column<int>(type: "INTEGER", nullable: false, defaultValueSql: "((10))"),
                    MainProvider = table.Column<string>(type: "TEXT", unicode: false, maxLength: 255, nullable: true),
                    MaximumDaysBetweenUpdates = table.Column<int>(type: "INTEGER", nullable: false, defaultValueSql: "((2))"),
                    name = table.Column<string>(type: "TEXT", unicode: false, maxLength: 255, nullable: false),
                    prefix = table.Column<string>(type: "TEXT", unicode: false, maxLength: 50, nullable: true),
                    Priority = table.Column<byte>(type: "INTEGER", nullable: false, defaultValueSql: "((0))"),
                    ValidateThresholds = table.Column<byte>(type: "INTEGER", nullable: false, defaultValueSql: "((1))")
                },
                constraints: table =>
                {
                    // Id is the principal column for the providerId foreign keys of firmes,
                    // groupes, bureaux, membres and inscriptions, and for updates.ProviderId. None
                    // of these has a delete rule, so when foreign key enforcement is on, a
                    // provider that any of those rows still names cannot be deleted.
                    table.PrimaryKey("PK_dataproviders", x => x.Id);
                });

            // Id has no autoincrement annotation, so it is a plain rowid alias. DepartmentCode and
            // DepartmentName1 are required but have no unique constraint, so two rows may share a
            // code. GroupId is nullable and has no foreign key, so any integer or null is
            // accepted.
            migrationBuilder.CreateTable(
                name: "ezmaxDepartments",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false),
                    Active = table.Column<byte>(type: "INTEGER", nullable: false),
                    DepartmentCode = table.Column<string>(type: "TEXT", unicode: false, maxLength: 20, nullable: false),
                    DepartmentName1 = table.Column<string>(type: "TEXT", unicode: false, maxLength: 50, nullable: false),
                    DepartmentName2 = table.Column<string>(type: "TEXT", unicode: false, maxLength: 50, nullable: true),
                    GroupId = table.Column<int>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ezmaxDepartments", x => x.Id);
                });

            // FIRM_CODE is both the whole key and plain text under SQLite's default binary
            // collation, so codes that differ only in letter case, such as 'AB1' and 'ab1', make
            // two separate rows. No foreign key links FIRM_CODE to firmes. LonewolfLastAPICall is
            // required, so every row must carry a timestamp.
            migrationBuilder.CreateTable(
                name: "FirmThirdPartyAPICall",
                columns: table => new
                {
                    FIRM_CODE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 20, nullable: false),
                    LonewolfLastAPICall = table.Column<DateTime>(type: "datetime", nullable: false)
                },
                constraints: table =>
                {
                    // A text primary key is not a rowid alias. SQLite keeps a separate unique
                    // index for it and a hidden rowid for each row.
                    table.PrimaryKey("PK_FirmThirdPartyAPICall", x => x.FIRM_CODE);
                });

            // Keyed on the GENRE_PROPRIETE text, with CATEGORIE_PROPRIETE also required. The
            // GENRE_PROPRIETE column of inscriptions has no foreign key to this table, so listing
            // values are not checked against it, and deleting a row here never affects listings.
            migrationBuilder.CreateTable(
                name: "genres_proprietes",
                columns: table => new
                {
                    GENRE_PROPRIETE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 30, nullable: false),
                    CATEGORIE_PROPRIETE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 30, nullable: false),
                    DATE_CREATE = table.Column<DateTime>(type: "datetime", nullable: true),
                    DATE_MODIF_ENR = table.Column<DateTime>(type: "datetime", nullable: true),
                    DATE_UPDATE = table.Column<DateTime>(type: "datetime", nullable: true),
                    DESCRIPTION_ABREGEE_ANGLAISE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 15, nullable: true),
                    DESCRIPTION_ABREGEE_FRANCAISE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 15, nullable: true),
                    DESCRIPTION_ANGLAISE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 200, nullable: true),
                    DESCRIPTION_FRANCAISE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 200, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_genres_proprietes", x => x.GENRE_PROPRIETE);
                });

            // The constraints callback is empty, so the table has no primary key. SQLite
            // identifies rows only by its hidden rowid, identical rows can be inserted any number
            // of times, and code may be null; only numInscriptions is required.
            migrationBuilder.CreateTable(
                name: "GetNumberOfInscriptions",
                columns: table => new
                {
                    code = table.Column<string>(type: "TEXT", unicode: false, maxLength: 100, nullable: true),
                    numInscriptions = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                });

            // ClientCode, Name, MaxNbPhotos and ProviderId are required. ProviderId has no foreign
            // key to dataproviders, so a value that matches no provider is accepted, and rows here
            // never block deleting a provider. MaxNbPhotos is a byte on the .NET side, but the
            // INTEGER column itself stores any integer.
            migrationBuilder.CreateTable(
                name: "ImmoClientCodes",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false),
                    Active = table.Column<byte>(type: "INTEGER", nullable: true),
                    ClientCode = table.Column<string>(type: "TEXT", unicode: false, maxLength: 20, nullable: false),
                    clientToken = table.Column<string>(type: "TEXT", unicode: false, maxLength: 50, nullable: true),
                    DATE_CREATE = table.Column<DateTime>(type: "datetime", nullable: false, defaultValueSql: "(getdate())"),
                    firmCode = table.Column<string>(type: "TEXT", unicode: false, maxLength: 50, nullable: true),
                    GetTransactions = table.Column<byte>(type: "INTEGER", nullable: true),
                    MaxNbPhotos = table.Column<byte>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", unicode: false, maxLength: 80, nullable: false),
                    ProviderId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ImmoClientCodes", x => x.Id);
                });

            // MEMBER_CODE is required but has no foreign key to membres. Rows here therefore stay
            // when a member is deleted, unlike MembrePresence, whose rows are removed with the
            // member. TIMESTAMP is required and STATUS is optional.
            migrationBuilder.CreateTable(
                name: "presence_log",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false),
                    MEMBER_CODE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 50, nullable: false),
                    STATUS = table.Column<int>(type: "INTEGER", nullable: true),
                    TIMESTAMP = table.Column<DateTime>(type: "datetime", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_presence_log", x => x.Id);
                });

            // Only id is required. Active and isIDX are nullable booleans, which EF Core stores as
            // 0 or 1 in INTEGER columns, so each can be true, false or null. The integer columns
            // named providerAccountIdxId in firmes and groupes_IDX have no foreign key to this
            // table.
            migrationBuilder.CreateTable(
                name: "ProviderAccount",
                columns: table => new
                {
                    id = table.Column<int>(type: "INTEGER", nullable: false),
                    AccountName = table.Column<string>(type: "TEXT", unicode: false, maxLength: 100, nullable: true),
                    Active = table.Column<bool>(type: "INTEGER", nullable: true),
                    isIDX = table.Column<bool>(type: "INTEGER", nullable: true),
                    LoginUrl = table.Column<string>(type: "TEXT", unicode: false, maxLength: 255, nullable: true),
                    Password = table.Column<string>(type: "TEXT", unicode: false, maxLength: 100, nullable: true),
                    Provider = table.Column<string>(type: "TEXT", unicode: false, maxLength: 50, nullable: true),
                    Username = table.Column<string>(type: "TEXT", unicode: false, maxLength: 100, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ProviderAccount", x => x.id);
                });

            // Keyed by the text CODE, with Id as a separate required integer. municipalites and
            // sous_regions both reference CODE, but with different delete rules: removing a region
            // sets REGION_CODE to null in its municipalities and deletes its sub-regions outright.
            migrationBuilder.CreateTable(
                name: "regions",
                columns: table => new
                {
                    CODE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 30, nullable: false),
                    DATE_CREATE = table.Column<DateTime>(type: "datetime", nullable: true),
                    DATE_MODIF_ENR = table.Column<DateTime>(type: "datetime", nullable: true),
                    DATE_UPDATE = table.Column<DateTime>(type: "datetime", nullable: true),
                    DESCRIPTION_ANGLAISE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 100, nullable: true),
                    DESCRIPTION_ETENDUE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 100, nullable: true),
                    DESCRIPTION_FRANCAISE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 100, nullable: true),
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // CODE is the column the foreign keys match against. Under binary collation a
                    // referencing value must match its letter case exactly.
                    table.PrimaryKey("PK_regions", x => x.CODE);
                    // Id is not the primary key, so it is not a rowid alias and gets no value of
                    // its own. Each insert must supply an Id that no other region has, or the
                    // unique constraint rejects the row.
                    table.UniqueConstraint("AK_regions_Id", x => x.Id);
                });

            // Both columns are required. groupes.SellerId points at Id without a delete rule, so
            // while foreign keys are enforced, a seller still named by a group cannot be deleted.
            migrationBuilder.CreateTable(
                name: "Sellers",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", unicode: false, maxLength: 255, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Sellers", x => x.Id);
                });

            // Like the key of caracteristiques_globales, ID is declared int, so SQLite does not
            // generate it and every insert supplies it. CARACTERISTIQUE_GLOBALE_ID uses the same
            // declared type, so it has the same integer affinity as the key it references.
            migrationBuilder.CreateTable(
                name: "caracteristiques_dictionnaire_provider",
                columns: table => new
                {
                    ID = table.Column<long>(type: "int", nullable: false),
                    CARACTERISTIQUE_GLOBALE_ID = table.Column<long>(type: "int", nullable: true),
                    DATE_CREATE = table.Column<DateTime>(type: "datetime", nullable: true),
                    DESCRIPTION_ANGLAISE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 100, nullable: true),
                    DESCRIPTION_FRANCAISE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 100, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_caracteristiques_dictionnaire_provider", x => x.ID);
                    // This foreign key has no delete rule, so a global feature that any dictionary
                    // row still maps to cannot be deleted. A row whose CARACTERISTIQUE_GLOBALE_ID
                    // is null is not checked at all. Deleting a dictionary row instead cascades
                    // into caracteristiques_inscription and removes that feature's links to
                    // listings.
                    table.ForeignKey(
                        name: "FK_caracteristiques_dictionnaire_provider_caracteristiques_globales_CARACTERISTIQUE_GLOBALE_ID",
                        column: x => x.CARACTERISTIQUE_GLOBALE_ID,
                        principalTable: "caracteristiques_globales",
                        principalColumn: "id");
                });

            // Keyed by the text CODE. Offices in bureaux and link rows in groupes_firmes refer to
            // it, neither with a delete rule, so a firm that still has an office or a group link
            // cannot be deleted. providerId is optional.
            migrationBuilder.CreateTable(
                name: "firmes",
                columns: table => new
                {
                    CODE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 50, nullable: false),
                    providerId = table.Column<long>(type: "INTEGER", nullable: true),
                    BANNIERE_CODE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 10, nullable: true),
                    COURTIER_CODE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 10, nullable: true),
                    DATE_CREATE = table.Column<DateTime>(type: "datetime", nullable: true),
                    DATE_MODIF_ENR = table.Column<DateTime>(type: "datetime", nullable: true),
                    DATE_UPDATE = table.Column<DateTime>(type: "datetime", nullable: true),
                    Email = table.Column<string>(type: "TEXT", maxLength: 150, nullable: true),
                    FIRME_PRINCIPALE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 20, nullable: true),
                    Id = table.Column<long>(type: "INTEGER", nullable: false),
                    LonewolfLastAPICall = table.Column<DateTime>(type: "datetime", nullable: true),
                    NO_CERTIFICAT = table.Column<string>(type: "TEXT", unicode: false, maxLength: 10, nullable: true),
                    NOM_LEGAL = table.Column<string>(type: "TEXT", unicode: false, maxLength: 100, nullable: true),
                    PhoneNumber = table.Column<string>(type: "TEXT", maxLength: 15, nullable: true),
                    providerAccountIdxId = table.Column<int>(type: "INTEGER", nullable: true),
                    TYPE_CERTIFICAT = table.Column<string>(type: "TEXT", unicode: false, maxLength: 10, nullable: true),
                    WebSite = table.Column<string>(type: "TEXT", maxLength: 150, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_firmes", x => x.CODE);
                    // Id is required and unique but is not the key, so the caller chooses its
                    // value.
                    table.UniqueConstraint("AK_firmes_Id", x => x.Id);
                    // A null providerId skips this check; a non-null value must match the Id of an
                    // existing dataproviders row.
                    table.ForeignKey(
                        name: "FK_firmes_dataproviders_providerId",
                        column: x => x.providerId,
                        principalTable: "dataproviders",
                        principalColumn: "Id");
                });

            // An insert that omits ProviderId gets 1, and one that omits Status gets 10, through
            // the defaultValueSql expressions. With foreign key enforcement on, the default
            // ProviderId of 1 only works when a dataproviders row with Id 1 exists. dataProvider,
            // dateUpdate and timestampDateRelle are required and have no default.
            migrationBuilder.CreateTable(
                name: "updates",
                columns: table => new
                {
                    idUpdate = table.Column<int>(type: "INTEGER", nullable: false),
                    ProviderId = table.Column<long>(type: "INTEGER", nullable: false, defaultValueSql: "((1))"),
                    CommandKey = table.Column<string>(type: "TEXT", unicode: false, maxLength: 255, nullable: true),
                    dataProvider = table.Column<string>(type: "TEXT", unicode: false, maxLength: 255, nullable: false),
                    dateReelle = table.Column<DateTime>(type: "datetime", nullable: true),
                    dateUpdate = table.Column<DateTime>(type: "datetime", nullable: false),
                    firmsUpdated = table.Column<int>(type: "INTEGER", nullable: true),
                    inscriptionsUpdated = table.Column<int>(type: "INTEGER", nullable: true),
                    membersUpdated = table.Column<int>(type: "INTEGER", nullable: true),
                    Message = table.Column<string>(type: "TEXT", unicode: false, nullable: true),
                    nomFichier = table.Column<string>(type: "TEXT", unicode: false, maxLength: 500, nullable: true),
                    officesUpdated = table.Column<int>(type: "INTEGER", nullable: true),
                    photosUpdated = table.Column<int>(type: "INTEGER", nullable: true),
                    Status = table.Column<byte>(type: "INTEGER", nullable: false, defaultValueSql: "((10))"),
                    timestampDateRelle = table.Column<DateTime>(type: "datetime", nullable: false),
                    totalFirms = table.Column<int>(type: "INTEGER", nullable: true),
                    totalInscriptions = table.Column<int>(type: "INTEGER", nullable: true),
                    totalMembers = table.Column<int>(type: "INTEGER", nullable: true),
                    totalOffices = table.Column<int>(type: "INTEGER", nullable: true),
                    totalPhotos = table.Column<int>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    // idUpdate is an INTEGER key without the autoincrement annotation, so it is
                    // the rowid alias. An insert without it gets one more than the current highest
                    // value, and that number can reappear after the highest row is deleted, which
                    // would give the new update the number of an earlier one.
                    table.PrimaryKey("PK_updates", x => x.idUpdate);
                    // No delete rule: while enforcement is on, a provider that still has update
                    // rows cannot be deleted.
                    table.ForeignKey(
                        name: "FK_Updates_dataproviders_ProviderId",
                        column: x => x.ProviderId,
                        principalTable: "dataproviders",
                        principalColumn: "Id");
                });

            // Keyed by CODE, with an optional REGION_CODE and a required, caller-supplied unique
            // Id. Listings refer to CODE through inscriptions.MUN_CODE under a set-null rule.
            migrationBuilder.CreateTable(
                name: "municipalites",
                columns: table => new
                {
                    CODE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 20, nullable: false),
                    REGION_CODE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 20, nullable: true),
                    DATE_CREATE = table.Column<DateTime>(type: "datetime", nullable: true),
                    DATE_MODIF_ENR = table.Column<DateTime>(type: "datetime", nullable: true),
                    DATE_UPDATE = table.Column<DateTime>(type: "datetime", nullable: true),
                    DESCRIPTION = table.Column<string>(type: "TEXT", unicode: false, maxLength: 120, nullable: true),
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_municipalites", x => x.CODE);
                    table.UniqueConstraint("AK_municipalites_Id", x => x.Id);
                    // Deleting a region leaves its municipalities in place with REGION_CODE set to
                    // null. For example, removing region 'R1' turns every municipality with
                    // REGION_CODE 'R1' into one with no region, and the listings in those
                    // municipalities keep their MUN_CODE.
                    table.ForeignKey(
                        name: "FK_municipalites_regions_REGION_CODE",
                        column: x => x.REGION_CODE,
                        principalTable: "regions",
                        principalColumn: "CODE",
                        onDelete: ReferentialAction.SetNull);
                });

            // REGION_CODE is required here, unlike in municipalites, so when foreign keys are
            // enforced a sub-region always belongs to an existing region.
            migrationBuilder.CreateTable(
                name: "sous_regions",
                columns: table => new
                {
                    CODE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 30, nullable: false),
                    REGION_CODE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 30, nullable: false),
                    DATE_CREATE = table.Column<DateTime>(type: "datetime", nullable: true),
                    DATE_MDIF_ENR = table.Column<DateTime>(type: "datetime", nullable: true),
                    DATE_UPDATE = table.Column<DateTime>(type: "datetime", nullable: true),
                    DESCRIPTION_ANGLAISE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 100, nullable: true),
                    DESCRIPTION_FRANCAISE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 100, nullable: true),
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_sous_regions", x => x.CODE);
                    table.UniqueConstraint("AK_sous_regions_Id", x => x.Id);
                    // Deleting a region deletes its sub-regions, and each of those deletes then
                    // sets SOUS_REGION_CODE to null on every listing in that sub-region through
                    // the set-null rule on inscriptions. One region delete can therefore change
                    // rows in regions, sous_regions, municipalites and inscriptions.
                    table.ForeignKey(
                        name: "FK_sous_regions_regions_REGION_CODE",
                        column: x => x.REGION_CODE,
                        principalTable: "regions",
                        principalColumn: "CODE",
                        onDelete: ReferentialAction.Cascade);
                });

            // Id is declared int, not INTEGER, so it is neither a rowid alias nor generated. Every
            // insert names its own Id, and the primary key's automatic unique index rejects a
            // repeat. Name and Type are required. Six link tables point at Id: groupes_firmes,
            // groupes_bureaux, groupes_membres and players_groupes delete their rows along with
            // the group, while groupes_IDX and iusers_ImmoGroups have no delete rule, so a group
            // that still has rows in either of those cannot be deleted.
            migrationBuilder.CreateTable(
                name: "groupes",
                columns: table => new
                {
                    Id = table.Column<long>(type: "int", nullable: false),
                    providerId = table.Column<long>(type: "INTEGER", nullable: true),
                    SellerId = table.Column<int>(type: "INTEGER", nullable: true),
                    Description = table.Column<string>(type: "TEXT", unicode: false, maxLength: 255, nullable: true),
                    lastUpdated = table.Column<DateTime>(type: "datetime", nullable: true),
                    Name = table.Column<string>(type: "TEXT", unicode: false, maxLength: 255, nullable: false),
                    NON_MLS = table.Column<int>(type: "INTEGER", nullable: true),
                    OfficeEmailAddress = table.Column<string>(type: "TEXT", unicode: false, maxLength: 255, nullable: true),
                    otherEmailAddress = table.Column<string>(type: "TEXT", unicode: false, maxLength: 255, nullable: true),
                    Phone = table.Column<string>(type: "TEXT", unicode: false, maxLength: 255, nullable: true),
                    SendEmailToAgent = table.Column<bool>(type: "INTEGER", nullable: true),
                    SendEmailToOffice = table.Column<bool>(type: "INTEGER", nullable: true),
                    SendEmailToOther = table.Column<bool>(type: "INTEGER", nullable: true),
                    Type = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_groupes", x => x.Id);
                    // A null SellerId skips this check, and the missing delete rule means a seller
                    // stays undeletable while any group names it.
                    table.ForeignKey(
                        name: "FK_groupes_Sellers",
                        column: x => x.SellerId,
                        principalTable: "Sellers",
                        principalColumn: "Id");
                    // providerId is optional as well. When set, it must match a provider, and that
                    // provider cannot then be deleted.
                    table.ForeignKey(
                        name: "FK_groupes_dataproviders_providerId",
                        column: x => x.providerId,
                        principalTable: "dataproviders",
                        principalColumn: "Id");
                });

            // Keyed by the text CODE, with a required, caller-supplied unique Id. Members in
            // membres (BUR_CODE), listings in inscriptions (BUREAU_INSCRIPTEUR_1) and link rows in
            // groupes_bureaux all reference CODE without a delete rule, so an office still used by
            // any of them cannot be deleted.
            migrationBuilder.CreateTable(
                name: "bureaux",
                columns: table => new
                {
                    CODE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 100, nullable: false),
                    FIRME_CODE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 50, nullable: true),
                    providerId = table.Column<long>(type: "INTEGER", nullable: true),
                    ACTIF = table.Column<int>(type: "INTEGER", nullable: true),
                    BUREAU = table.Column<string>(type: "TEXT", unicode: false, maxLength: 10, nullable: true),
                    CODE_POSTAL = table.Column<string>(type: "TEXT", unicode: false, maxLength: 20, nullable: true),
                    COURRIEL = table.Column<string>(type: "TEXT", unicode: false, maxLength: 150, nullable: true),
                    DATE_CREATE = table.Column<DateTime>(type: "datetime", nullable: true),
                    DATE_MODIF_ENR = table.Column<DateTime>(type: "datetime", nullable: true),
                    DATE_UPDATE = table.Column<DateTime>(type: "datetime", nullable: true),
                    DIRECTEUR_CODE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 10, nullable: true),
                    Id = table.Column<long>(type: "INTEGER", nullable: false),
                    MUNICIPALITE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 50, nullable: true),
                    NO_CIVIQUE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 10, nullable: true),
                    NOM_LEGAL = table.Column<string>(type: "TEXT", unicode: false, maxLength: 100, nullable: true),
                    NOM_RUE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 120, nullable: true),
                    NON_MLS = table.Column<int>(type: "INTEGER", nullable: true),
                    PAYS = table.Column<string>(type: "TEXT", unicode: false, maxLength: 50, nullable: true),
                    POSTE_1 = table.Column<int>(type: "INTEGER", nullable: true),
                    POSTE_2 = table.Column<int>(type: "INTEGER", nullable: true),
                    PROVINCE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 30, nullable: true),
                    SITE_WEB = table.Column<string>(type: "TEXT", unicode: false, maxLength: 150, nullable: true),
                    TELEPHONE_1 = table.Column<string>(type: "TEXT", unicode: false, maxLength: 20, nullable: true),
                    TELEPHONE_2 = table.Column<string>(type: "TEXT", unicode: false, maxLength: 20, nullable: true),
                    TELEPHONE_FAX = table.Column<string>(type: "TEXT", unicode: false, maxLength: 20, nullable: true),
                    TEMPLATE_ID = table.Column<int>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_bureaux", x => x.CODE);
                    table.UniqueConstraint("AK_bureaux_Id", x => x.Id);
                    table.ForeignKey(
                        name: "FK_bureaux_dataproviders_providerId",
                        column: x => x.providerId,
                        principalTable: "dataproviders",
                        principalColumn: "Id");
                    // FIRME_CODE is optional. When set, it must match a firmes CODE exactly,
                    // including letter case, because both columns use binary collation.
                    table.ForeignKey(
                        name: "FK_bureaux_firmes_CODE",
                        column: x => x.FIRME_CODE,
                        principalTable: "firmes",
                        principalColumn: "CODE");
                });

            // Each log row is optionally tied to one updates row through UpdateId. FirmId,
            // InscriptionId, MemberId and OfficeId are plain text with no foreign keys, so they
            // may name rows that no longer exist. Message and Exception have no maxLength.
            migrationBuilder.CreateTable(
                name: "ImmoLogs",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false),
                    UpdateId = table.Column<int>(type: "INTEGER", nullable: true),
                    Date = table.Column<DateTime>(type: "datetime", nullable: true),
                    Exception = table.Column<string>(type: "TEXT", unicode: false, nullable: true),
                    FirmId = table.Column<string>(type: "TEXT", unicode: false, maxLength: 255, nullable: true),
                    InscriptionId = table.Column<string>(type: "TEXT", unicode: false, maxLength: 255, nullable: true),
                    Level = table.Column<string>(type: "TEXT", unicode: false, maxLength: 255, nullable: true),
                    Logger = table.Column<string>(type: "TEXT", unicode: false, maxLength: 255, nullable: true),
                    MemberId = table.Column<string>(type: "TEXT", unicode: false, maxLength: 255, nullable: true),
                    Message = table.Column<string>(type: "TEXT", unicode: false, nullable: true),
                    OfficeId = table.Column<string>(type: "TEXT", unicode: false, maxLength: 255, nullable: true),
                    Thread = table.Column<string>(type: "TEXT", unicode: false, maxLength: 255, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ImmoLogs", x => x.Id);
                    // Deleting an update deletes its log rows, while logs with a null UpdateId are
                    // tied to no update and remain. For example, removing update 7 removes every
                    // ImmoLogs row whose UpdateId is 7.
                    table.ForeignKey(
                        name: "FK_ImmoLogs_Updates_UpdateId",
                        column: x => x.UpdateId,
                        principalTable: "updates",
                        principalColumn: "idUpdate",
                        onDelete: ReferentialAction.Cascade);
                });

            // Each row links a group to a firm and has its own AUTOINCREMENT Id. No unique
            // constraint covers groupeId and firmeId together, so the same pair can be stored more
            // than once, and firmeId may be null.
            migrationBuilder.CreateTable(
                name: "groupes_firmes",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    firmeId = table.Column<string>(type: "TEXT", unicode: false, maxLength: 50, nullable: true),
                    groupeId = table.Column<long>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_groupes_firmes", x => x.Id);
                    // There is no delete rule on the firm side, so a firm still linked to any
                    // group cannot be deleted until its links are removed.
                    table.ForeignKey(
                        name: "FK_groupes_firmes_firmes_firmeId",
                        column: x => x.firmeId,
                        principalTable: "firmes",
                        principalColumn: "CODE");
                    // Deleting a group removes its firm links with it.
                    table.ForeignKey(
                        name: "FK_groupes_firmes_groupes_groupeId",
                        column: x => x.groupeId,
                        principalTable: "groupes",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // groupeId and providerAccountIdxId are both required, but only groupeId has a foreign
            // key, so providerAccountIdxId accepts any integer.
            migrationBuilder.CreateTable(
                name: "groupes_IDX",
                columns: table => new
                {
                    id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    groupeId = table.Column<long>(type: "int", nullable: false),
                    providerAccountIdxId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_groupes_IDX", x => x.id);
                    // Unlike most of the group link tables, this key has no delete rule, so a
                    // group can only be deleted after its groupes_IDX rows are gone.
                    table.ForeignKey(
                        name: "FK_groupe_IDX_groupes",
                        column: x => x.groupeId,
                        principalTable: "groupes",
                        principalColumn: "Id");
                });

            // Id is an INTEGER rowid alias without autoincrement. iuserId is required and has no
            // foreign key, so its value is accepted as given.
            migrationBuilder.CreateTable(
                name: "iusers_ImmoGroups",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false),
                    groupeId = table.Column<long>(type: "int", nullable: false),
                    iuserId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_iusers_ImmoGroups", x => x.Id);
                    // No delete rule: rows here must be removed before their group can be deleted.
                    table.ForeignKey(
                        name: "FK_iusers_ImmoGroups_groupes_Id",
                        column: x => x.groupeId,
                        principalTable: "groupes",
                        principalColumn: "Id");
                });

            // lastUpdated is required and has no default, so each insert has to give it. playerId
            // has no foreign key.
            migrationBuilder.CreateTable(
                name: "players_groupes",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    groupeId = table.Column<long>(type: "int", nullable: false),
                    lastUpdated = table.Column<DateTime>(type: "datetime", nullable: false),
                    playerId = table.Column<long>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_players_groupes", x => x.Id);
                    // Deleting a group removes its player rows.
                    table.ForeignKey(
                        name: "FK_players_groupes_groupes_groupeId",
                        column: x => x.groupeId,
                        principalTable: "groupes",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Has the same shape as groupes_firmes: an AUTOINCREMENT Id, a required groupeId, and
            // a nullable bureauId holding an office CODE, with nothing stopping a repeated pair.
            migrationBuilder.CreateTable(
                name: "groupes_bureaux",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    bureauId = table.Column<string>(type: "TEXT", unicode: false, maxLength: 100, nullable: true),
                    groupeId = table.Column<long>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_groupes_bureaux", x => x.Id);
                    // With no delete rule on the office side, an office linked to any group cannot
                    // be deleted until the link is removed, while deletes on the group side
                    // cascade.
                    table.ForeignKey(
                        name: "FK_groupes_bureaux_bureaux_bureauId",
                        column: x => x.bureauId,
                        principalTable: "bureaux",
                        principalColumn: "CODE");
                    table.ForeignKey(
                        name: "FK_groupes_bureaux_groupes_groupeId",
                        column: x => x.groupeId,
                        principalTable: "groupes",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Keyed by the text CODE, with a required, caller-supplied unique Id, and ACTIF
            // defaults to 1 when an insert omits it. Three tables point at CODE. groupes_membres
            // and MembrePresence delete their rows along with the member, but
            // inscriptions.AGENT_INSCRIPTEUR_1 has no delete rule, so a member still listed as the
            // first agent of a listing cannot be deleted.
            migrationBuilder.CreateTable(
                name: "membres",
                columns: table => new
                {
                    CODE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 100, nullable: false),
                    BUR_CODE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 100, nullable: true),
                    providerId = table.Column<long>(type: "INTEGER", nullable: true),
                    ACTIF = table.Column<int>(type: "INTEGER", nullable: true, defaultValueSql: "((1))"),
                    AlwaysShow = table.Column<byte>(type: "INTEGER", nullable: true),
                    BirthDate = table.Column<DateTime>(type: "date", nullable: true),
                    CODE_LANGUE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 1, nullable: true),
                    COURRIEL = table.Column<string>(type: "TEXT", unicode: false, maxLength: 150, nullable: true),
                    CRC_PHOTO = table.Column<string>(type: "TEXT", unicode: false, maxLength: 255, nullable: true),
                    DATE_CREATE = table.Column<DateTime>(type: "datetime", nullable: true),
                    DATE_MODIF_ENR = table.Column<DateTime>(type: "datetime", nullable: true),
                    DATE_MODIFICATION = table.Column<DateTime>(type: "datetime", nullable: true),
                    DATE_UPDATE = table.Column<DateTime>(type: "datetime", nullable: true),
                    DescriptionEn = table.Column<string>(type: "TEXT", nullable: true),
                    DescriptionFr = table.Column<string>(type: "TEXT", nullable: true),
                    GARDE = table.Column<int>(type: "INTEGER", nullable: true),
                    GROUPE_ID = table.Column<int>(type: "INTEGER", nullable: true),
                    HireDate = table.Column<DateTime>(type: "date", nullable: true),
                    Id = table.Column<long>(type: "INTEGER", nullable: false),
                    Instagram = table.Column<string>(type: "TEXT", maxLength: 30, nullable: true),
                    NO_CERTIFICAT = table.Column<string>(type: "TEXT", unicode: false, maxLength: 15, nullable: true),
                    NOM = table.Column<string>(type: "TEXT", unicode: false, maxLength: 40, nullable: true),
                    NOM_FICHIER_PHOTO = table.Column<string>(type: "TEXT", unicode: false, maxLength: 255, nullable: true),
                    NON_MLS = table.Column<int>(type: "INTEGER", nullable: true),
                    PhotoOverride = table.Column<byte>(type: "INTEGER", nullable: true),
                    PHOTO_URL = table.Column<string>(type: "TEXT", unicode: false, maxLength: 255, nullable: true),
                    PRENOM = table.Column<string>(type: "TEXT", unicode: false, maxLength: 40, nullable: true),
                    PRESENCE = table.Column<int>(type: "INTEGER", nullable: true),
                    ProviderCode = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    SEXE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 10, nullable: true),
                    SITE_WEB = table.Column<string>(type: "TEXT", unicode: false, maxLength: 150, nullable: true),
                    SUB_FOLDER = table.Column<string>(type: "TEXT", unicode: false, maxLength: 100, nullable: true),
                    TELEPHONE_1 = table.Column<string>(type: "TEXT", unicode: false, maxLength: 20, nullable: true),
                    TELEPHONE_2 = table.Column<string>(type: "TEXT", unicode: false, maxLength: 50, nullable: true),
                    TELEPHONE_FAX = table.Column<string>(type: "TEXT", unicode: false, maxLength: 50, nullable: true),
                    ThirdPartyID = table.Column<string>(type: "TEXT", unicode: false, maxLength: 40, nullable: true),
                    TITRE_PROFESSIONNEL = table.Column<string>(type: "TEXT", unicode: false, maxLength: 50, nullable: true),
                    Twitter = table.Column<string>(type: "TEXT", unicode: false, maxLength: 200, nullable: true),
                    TYPE_CERTIFICAT = table.Column<string>(type: "TEXT", unicode: false, maxLength: 50, nullable: true),
                    VEDETTE = table.Column<int>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_membres", x => x.CODE);
                    table.UniqueConstraint("AK_membres_Id", x => x.Id);
                    // A member may have no office. A non-null BUR_CODE must be an existing bureaux
                    // CODE, and that office then cannot be deleted while this row refers to it.
                    table.ForeignKey(
                        name: "FK_membres_bureaux_CODE",
                        column: x => x.BUR_CODE,
                        principalTable: "bureaux",
                        principalColumn: "CODE");
                    table.ForeignKey(
                        name: "FK_membres_dataproviders_providerId",
                        column: x => x.providerId,
                        principalTable: "dataproviders",
                        principalColumn: "Id");
                });

            // membreId is nullable and stores a member CODE rather than the member's integer Id.
            migrationBuilder.CreateTable(
                name: "groupes_membres",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    groupeId = table.Column<long>(type: "int", nullable: false),
                    membreId = table.Column<string>(type: "TEXT", unicode: false, maxLength: 100, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_groupes_membres", x => x.Id);
                    table.ForeignKey(
                        name: "FK_groupes_membres_groupes_groupeId",
                        column: x => x.groupeId,
                        principalTable: "groupes",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Both sides cascade, so deleting either a group or a member removes the
                    // matching link rows, and this table never blocks either delete.
                    table.ForeignKey(
                        name: "FK_groupes_membres_membres_membreId",
                        column: x => x.membreId,
                        principalTable: "membres",
                        principalColumn: "CODE",
                        onDelete: ReferentialAction.Cascade);
                });

            // ListingMedia, photos, remarques and caracteristiques_inscription all reference this
            // table through NO_INSCRIPTION with cascade rules, so deleting a listing also removes
            // its media, photos, remarks and feature links. Only the first agent column and the
            // first office column carry foreign keys; AGENT_INSCRIPTEUR_2 to 4 and the other
            // office columns are unchecked text. ACTIF defaults to 1 when an insert leaves it out.
            migrationBuilder.CreateTable(
                name: "inscriptions",
                columns: table => new
                {
                    NO_INSCRIPTION = table.Column<string>(type: "TEXT", unicode: false, maxLength: 100, nullable: false),
                    AGENT_INSCRIPTEUR_1 = table.Column<string>(type: "TEXT", unicode: false, maxLength: 100, nullable: true),
                    BUREAU_INSCRIPTEUR_1 = table.Column<string>(type: "TEXT", unicode: false, maxLength: 100, nullable: true),
                    MUN_CODE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 20, nullable: true),
                    providerId = table.Column<long>(type: "INTEGER", nullable: true),
                    SOUS_REGION_CODE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 30, nullable: true),
                    ACTIF = table.Column<int>(type: "INTEGER", nullable: true, defaultValueSql: "((1))"),
                    ADRESSE_PROPRIETAIRE_1 = table.Column<string>(type: "TEXT", unicode: false, maxLength: 80, nullable: true),
                    ADRESSE_PROPRIETAIRE_2 = table.Column<string>(type: "TEXT", unicode: false, maxLength: 80, nullable: true),
                    AGE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 50, nullable: true),
                    AGENT1_TYPE_DIVUL_INTERET = table.Column<string>(type: "TEXT", unicode: false, maxLength: 10, nullable: true),
                    AGENT2_TYPE_DIVUL_INTERET = table.Column<string>(type: "TEXT", unicode: false, maxLength: 10, nullable: true),
                    AGENT3_TYPE_DIVUL_INTERET = table.Column<string>(type: "TEXT", unicode: false, maxLength: 10, nullable: true),
                    AGENT4_TYPE_DIVUL_INTERET = table.Column<string>(type: "TEXT", unicode: false, maxLength: 10, nullable: true),
                    AGENT_INSCRIPTEUR_2 = table.Column<string>(type: "TEXT", unicode: false, maxLength: 50, nullable: true),
                    AGENT_INSCRIPTEUR_3 = table.Column<string>(type: "TEXT", unicode: false, maxLength: 50, nullable: true),
                    AGENT_INSCRIPTEUR_4 = table.Column<string>(type: "TEXT", unicode: false, maxLength: 50, nullable: true),
                    AIRE_AU_SOL = table.Column<double>(type: "REAL", nullable: true),
                    AIRE_HABITABLE = table.Column<double>(type: "REAL", nullable: true),
                    ANCIEN_NO_INSCRIPTION = table.Column<string>(type: "TEXT", unicode: false, maxLength: 50, nullable: true),
                    ANCIEN_PRIX = table.Column<double>(type: "REAL", nullable: true),
                    ANCIEN_PRIX_LOCATION = table.Column<double>(type: "REAL", nullable: true),
                    ANNEE_CERTIFICAT_LOCALISATION = table.Column<int>(type: "INTEGER", nullable: true),
                    ANNEE_CONSTRUCTION = table.Column<string>(type: "TEXT", unicode: false, maxLength: 50, nullable: true),
                    ANNEE_EVALUATION = table.Column<string>(type: "TEXT", unicode: false, maxLength: 50, nullable: true),
                    ANNEE_MOIS_ECHEANCE_BAIL = table.Column<string>(type: "TEXT", unicode: false, maxLength: 6, nullable: true),
                    ANNEE_PLAN_ARPENTAGE = table.Column<int>(type: "INTEGER", nullable: true),
                    APPARTEMENT = table.Column<string>(type: "TEXT", unicode: false, maxLength: 100, nullable: true),
                    AUTRES_REVENUS_BRUT = table.Column<int>(type: "INTEGER", nullable: true),
                    BUREAU_INSCRIPTEUR_2 = table.Column<string>(type: "TEXT", unicode: false, maxLength: 50, nullable: true),
                    BUREAU_INSCRIPTEUR_3 = table.Column<string>(type: "TEXT", unicode: false, maxLength: 50, nullable: true),
                    BUREAU_INSCRIPTEUR_4 = table.Column<string>(type: "TEXT", unicode: false, maxLength: 50, nullable: true),
                    BUREAU_INSCRITEUR_4 = table.Column<string>(type: "TEXT", unicode: false, maxLength: 50, nullable: true),
                    CADASTRE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 40, nullable: true),
                    CATEGORIE_PROPRIETE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 10, nullable: true),
                    CHAMP_INUTILISE_1 = table.Column<string>(type: "TEXT", unicode: false, maxLength: 10, nullable: true),
                    CHAMP_INUTILISE_2 = table.Column<string>(type: "TEXT", unicode: false, maxLength: 10, nullable: true),
                    CLEF = table.Column<string>(type: "TEXT", unicode: false, maxLength: 10, nullable: true),
                    CODE_ANNEE_CONSTRUCTION = table.Column<string>(type: "TEXT", unicode: false, maxLength: 10, nullable: true),
                    CODE_DECLARATION_VENDEUR = table.Column<string>(type: "TEXT", unicode: false, maxLength: 10, nullable: true),
                    CODE_LANGUE_INSCRIPTION = table.Column<string>(type: "TEXT", unicode: false, maxLength: 10, nullable: true),
                    CODE_NB_UNITES_TOTAL = table.Column<string>(type: "TEXT", unicode: false, maxLength: 10, nullable: true),
                    CODE_POSTAL = table.Column<string>(type: "TEXT", unicode: false, maxLength: 30, nullable: true),
                    CODE_RENDEZ_VOUS = table.Column<string>(type: "TEXT", unicode: false, maxLength: 10, nullable: true),
                    CODE_STATUT = table.Column<string>(type: "TEXT", unicode: false, maxLength: 10, nullable: true),
                    CRC_PHOTO = table.Column<string>(type: "TEXT", unicode: false, maxLength: 255, nullable: true),
                    DATE_ACTE_VENTE = table.Column<DateTime>(type: "datetime", nullable: true),
                    DATE_CHANGEMENT_PRIX = table.Column<DateTime>(type: "datetime", nullable: true),
                    DATE_CREATE = table.Column<DateTime>(type: "datetime", nullable: true),
                    DATE_EXPIRATION = table.Column<DateTime>(type: "datetime", nullable: true),
                    DATE_FIN_BAIL = table.Column<DateTime>(type: "datetime", nullable: true),
                    DATE_INSCRIPTION = table.Column<DateTime>(type: "datetime", nullable: true),
                    DATE_MODIF = table.Column<DateTime>(type: "datetime", nullable: true),
                    DATE_MODIF_ENR = table.Column<DateTime>(type: "datetime", nullable: true),
                    DATE_OCCUPATION = table.Column<DateTime>(type: "datetime", nullable: true),
                    DATE_PROMESSE_ACHAT_COND = table.Column<DateTime>(type: "datetime", nullable: true),
                    DATE_UPDATE = table.Column<DateTime>(type: "datetime", nullable: true),
                    DATE_VENTE = table.Column<DateTime>(type: "datetime", nullable: true),
                    DELAI_ACTE_VENTE_ANGLAIS = table.Column<string>(type: "TEXT", unicode: false, maxLength: 15, nullable: true),
                    DELAI_ACTE_VENTE_FRANCAIS = table.Column<string>(type: "TEXT", unicode: false, maxLength: 15, nullable: true),
                    DELAI_OCCUPATION_ANGLAIS = table.Column<string>(type: "TEXT", unicode: false, maxLength: 15, nullable: true),
                    DELAI_OCCUPATION_FRANCAIS = table.Column<string>(type: "TEXT", unicode: false, maxLength: 15, nullable: true),
                    DEPENSES_TOT_EXPLOITATION = table.Column<int>(type: "INTEGER", nullable: true),
                    DESC_GENRE_ENTR = table.Column<string>(type: "TEXT", unicode: false, maxLength: 40, nullable: true),
                    DESCRIPTION_EAU = table.Column<string>(type: "TEXT", unicode: false, maxLength: 255, nullable: true),
                    DESCRIPTION_TERRAIN = table.Column<string>(type: "TEXT", unicode: false, maxLength: 255, nullable: true),
                    DEVISE_PRIX_DEMANDE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 10, nullable: true),
                    DEVISE_PRIX_LOCATION_DEMANDE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 10, nullable: true),
                    DIMENSION_BATIMENT = table.Column<string>(type: "TEXT", unicode: false, maxLength: 50, nullable: true),
                    DIMENSION_TERRAIN = table.Column<string>(type: "TEXT", unicode: false, maxLength: 50, nullable: true),
                    DIRECTION_RUE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 255, nullable: true),
                    DISPLAY_ADDRESS = table.Column<bool>(type: "INTEGER", nullable: true),
                    EGOUT = table.Column<string>(type: "TEXT", unicode: false, maxLength: 255, nullable: true),
                    EN_OPER_DEPUIS = table.Column<string>(type: "TEXT", unicode: false, maxLength: 6, nullable: true),
                    EVALUATION_MUNICIPALE = table.Column<double>(type: "REAL", nullable: true),
                    EVALUATION_MUNICIPALE_BATIMENT = table.Column<int>(type: "INTEGER", nullable: true),
                    EVALUATION_MUNICIPALE_TERRAIN = table.Column<int>(type: "INTEGER", nullable: true),
                    EXCLUS_ANGLAIS = table.Column<string>(type: "TEXT", unicode: false, maxLength: 1000, nullable: true),
                    EXCLUS_FRANCAIS = table.Column<string>(type: "TEXT", unicode: false, maxLength: 1000, nullable: true),
                    FACADE_BATIMENT = table.Column<double>(type: "REAL", nullable: true),
                    FACADE_PLAN_EAU = table.Column<double>(type: "REAL", nullable: true),
                    FACADE_TERRAIN = table.Column<double>(type: "REAL", nullable: true),
                    FIREPLACE_FUEL = table.Column<string>(type: "TEXT", unicode: false, maxLength: 50, nullable: true),
                    FIREPLACE_TOTAL = table.Column<string>(type: "TEXT", unicode: false, maxLength: 50, nullable: true),
                    FIREPLACE_TYPE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 50, nullable: true),
                    FONDATION = table.Column<string>(type: "TEXT", unicode: false, maxLength: 255, nullable: true),
                    FREQUENCE_PRIX_LOCATION = table.Column<string>(type: "TEXT", unicode: false, maxLength: 10, nullable: true),
                    GARAGE = table.Column<int>(type: "INTEGER", nullable: true),
                    GENRE_BAIL = table.Column<string>(type: "TEXT", unicode: false, maxLength: 10, nullable: true),
                    GENRE_PROPRIETE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 30, nullable: true),
                    GENRE_RETRIBUTION = table.Column<string>(type: "TEXT", unicode: false, maxLength: 10, nullable: true),
                    Id = table.Column<long>(type: "INTEGER", nullable: false),
                    INCLUS_ANGLAIS = table.Column<string>(type: "TEXT", unicode: false, maxLength: 1000, nullable: true),
                    INCLUS_FRANCAIS = table.Column<string>(type: "TEXT", unicode: false, maxLength: 1000, nullable: true),
                    IND_ADRESSE_SUR_INTERNET = table.Column<string>(type: "TEXT", unicode: false, maxLength: 1, nullable: true),
                    IND_CERTIFICAT_LOCALISATION = table.Column<string>(type: "TEXT", unicode: false, maxLength: 1, nullable: true),
                    IND_CLAUSE_RESTRICTIVE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 1, nullable: true),
                    IND_ECHANGE_POSSIBLE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 1, nullable: true),
                    IND_FRANCHISE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 1, nullable: true),
                    IND_INTERNET = table.Column<string>(type: "TEXT", unicode: false, maxLength: 1, nullable: true),
                    IND_IRREGULIER_BATIMENT = table.Column<string>(type: "TEXT", unicode: false, maxLength: 1, nullable: true),
                    IND_IRREGULIER_TERRAIN = table.Column<string>(type: "TEXT", unicode: false, maxLength: 1, nullable: true),
                    IND_OPT_RENOUV_BAIL = table.Column<string>(type: "TEXT", unicode: false, maxLength: 1, nullable: true),
                    IND_PLAN_ARPENTAGE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 1, nullable: true),
                    IND_PROMESSE_ACHAT_COND = table.Column<string>(type: "TEXT", unicode: false, maxLength: 1, nullable: true),
                    IND_REPRISE_FINANCE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 1, nullable: true),
                    IND_TAXES_PRIX_DEMANDE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 1, nullable: true),
                    IND_TAXES_PRIX_LOCATION_DEMANDE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 1, nullable: true),
                    IND_TITRE_PROPRIETE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 1, nullable: true),
                    IND_VENTE_SANS_GARENTIE_LEGALE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 1, nullable: true),
                    INFO_RENDEZ_VOUS = table.Column<string>(type: "TEXT", unicode: false, maxLength: 50, nullable: true),
                    LATITUDE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 50, nullable: true),
                    LONGITUDE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 50, nullable: true),
                    MATRICULE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 24, nullable: true),
                    MLS_ID = table.Column<string>(type: "TEXT", unicode: false, maxLength: 50, nullable: true),
                    MLS_NAME = table.Column<string>(type: "TEXT", unicode: false, maxLength: 120, nullable: true),
                    NB_CHAMBRES = table.Column<int>(type: "INTEGER", nullable: true),
                    NB_CHAMBRES_HORS_SOL = table.Column<int>(type: "INTEGER", nullable: true),
                    NB_CHAMBRES_SOUS_SOL = table.Column<int>(type: "INTEGER", nullable: true),
                    NB_CHAUFFE_EAU_LOUE = table.Column<int>(type: "INTEGER", nullable: true),
                    NB_CHAUFFE_EAU_TOTAL = table.Column<int>(type: "INTEGER", nullable: true),
                    NB_ETAGE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 10, nullable: true),
                    NB_ETAGES = table.Column<int>(type: "INTEGER", nullable: true),
                    NB_PIECES = table.Column<int>(type: "INTEGER", nullable: true),
                    NB_SALLES_BAINS = table.Column<double>(type: "REAL", nullable: true),
                    NB_SALLES_EAU = table.Column<int>(type: "INTEGER", nullable: true),
                    NB_UNITES_TOTAL = table.Column<int>(type: "INTEGER", nullable: true),
                    NIVEAU = table.Column<string>(type: "TEXT", unicode: false, maxLength: 10, nullable: true),
                    NO_CASIER = table.Column<string>(type: "TEXT", unicode: false, maxLength: 10, nullable: true),
                    NO_CIVIQUE_DEBUT = table.Column<string>(type: "TEXT", unicode: false, maxLength: 20, nullable: true),
                    NO_CIVIQUE_FIN = table.Column<string>(type: "TEXT", unicode: false, maxLength: 20, nullable: true),
                    NO_CONTRAT_COURTAGE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 15, nullable: true),
                    NO_STATIONNEMENT = table.Column<string>(type: "TEXT", unicode: false, maxLength: 10, nullable: true),
                    NOM_DU_PARC = table.Column<string>(type: "TEXT", unicode: false, maxLength: 30, nullable: true),
                    NOM_FICHIER_PHOTO = table.Column<string>(type: "TEXT", unicode: false, maxLength: 255, nullable: true),
                    NOM_PLAN_EAU = table.Column<string>(type: "TEXT", unicode: false, maxLength: 50, nullable: true),
                    NOM_PROPRIETAIRE_1 = table.Column<string>(type: "TEXT", unicode: false, maxLength: 60, nullable: true),
                    NOM_PROPRIETAIRE_2 = table.Column<string>(type: "TEXT", unicode: false, maxLength: 60, nullable: true),
                    NOM_RUE_COMPLET = table.Column<string>(type: "TEXT", unicode: false, maxLength: 100, nullable: true),
                    NON_MLS = table.Column<int>(type: "INTEGER", nullable: true),
                    NOTE_TAXE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 40, nullable: true),
                    OPEN_HOUSE_DATE = table.Column<DateTime>(type: "datetime", nullable: true),
                    OPEN_HOUSE_DEBUT = table.Column<string>(type: "TEXT", unicode: false, maxLength: 50, nullable: true),
                    OpenHouseEnd = table.Column<DateTime>(type: "datetime", nullable: true),
                    OPEN_HOUSE_FIN = table.Column<string>(type: "TEXT", unicode: false, maxLength: 50, nullable: true),
                    PERTE_VACANCES_MAUV_CREANCES = table.Column<int>(type: "INTEGER", nullable: true),
                    POOL_FEATURES = table.Column<string>(type: "TEXT", unicode: false, maxLength: 200, nullable: true),
                    POOL_TYPE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 50, nullable: true),
                    POSTE_TEL2_PROPRIETAIRE_1 = table.Column<int>(type: "INTEGER", nullable: true),
                    POSTE_TEL2_PROPRIETAIRE_2 = table.Column<int>(type: "INTEGER", nullable: true),
                    POURC_QUOTE_PART = table.Column<int>(type: "INTEGER", nullable: true),
                    PRES_DE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 60, nullable: true),
                    PRIX_DEMANDE = table.Column<double>(type: "REAL", nullable: true),
                    PRIX_LOCATION_DEMANDE = table.Column<double>(type: "REAL", nullable: true),
                    PROFONDEUR_BATIMENT = table.Column<double>(type: "REAL", nullable: true),
                    PROFONDEUR_TERRAIN = table.Column<double>(type: "REAL", nullable: true),
                    QR_CODE = table.Column<bool>(type: "INTEGER", nullable: true),
                    QUARTR_CODE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 10, nullable: true),
                    RAISON_SOCIALE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 40, nullable: true),
                    RETRIBUTION_VENDEUR = table.Column<string>(type: "TEXT", unicode: false, maxLength: 30, nullable: true),
                    REV_EXT_1 = table.Column<string>(type: "TEXT", unicode: false, maxLength: 100, nullable: true),
                    REV_EXT_2 = table.Column<string>(type: "TEXT", unicode: false, maxLength: 100, nullable: true),
                    REV_EXT_3 = table.Column<string>(type: "TEXT", unicode: false, maxLength: 100, nullable: true),
                    REV_INT_1 = table.Column<string>(type: "TEXT", unicode: false, maxLength: 100, nullable: true),
                    REV_INT_2 = table.Column<string>(type: "TEXT", unicode: false, maxLength: 100, nullable: true),
                    REV_INT_3 = table.Column<string>(type: "TEXT", unicode: false, maxLength: 100, nullable: true),
                    REVENUS_AN_NET_AVANT_SERV_DETTE = table.Column<int>(type: "INTEGER", nullable: true),
                    REVENUS_AN_POTENTIELS = table.Column<int>(type: "INTEGER", nullable: true),
                    REVENUS_LOCATION_AN_POTENTIELS = table.Column<int>(type: "INTEGER", nullable: true),
                    SECTEUR_CODE = table.Column<int>(type: "INTEGER", nullable: true),
                    SERVICE_DETTE = table.Column<int>(type: "INTEGER", nullable: true),
                    SERVICES = table.Column<string>(type: "TEXT", unicode: false, maxLength: 255, nullable: true),
                    STATE_ID = table.Column<string>(type: "TEXT", unicode: false, maxLength: 10, nullable: true),
                    STATIONNEMENT_EXT = table.Column<string>(type: "TEXT", unicode: false, maxLength: 10, nullable: true),
                    SUB_FOLDER = table.Column<string>(type: "TEXT", unicode: false, maxLength: 100, nullable: true),
                    SUPERFICIE_TERRAIN = table.Column<double>(type: "REAL", nullable: true),
                    TEL1_PROPRIETAIRE_1 = table.Column<string>(type: "TEXT", unicode: false, maxLength: 20, nullable: true),
                    TEL1_PROPRIETAIRE_2 = table.Column<string>(type: "TEXT", unicode: false, maxLength: 20, nullable: true),
                    TEL2_PROPRIETAIRE_1 = table.Column<string>(type: "TEXT", unicode: false, maxLength: 20, nullable: true),
                    TEL2_PROPRIETAIRE_2 = table.Column<string>(type: "TEXT", unicode: false, maxLength: 20, nullable: true),
                    TEL_RENDEZ_VOUS = table.Column<string>(type: "TEXT", unicode: false, maxLength: 20, nullable: true),
                    TYPE_BAIL = table.Column<string>(type: "TEXT", unicode: false, maxLength: 10, nullable: true),
                    TYPE_BATIMENT = table.Column<string>(type: "TEXT", unicode: false, maxLength: 10, nullable: true),
                    TYPE_CHAUFFAGE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 255, nullable: true),
                    TYPE_COPROPRIETE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 10, nullable: true),
                    TYPE_PLAN_EAU = table.Column<string>(type: "TEXT", unicode: false, maxLength: 50, nullable: true),
                    TYPE_RUE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 50, nullable: true),
                    UM_AIRE_AU_SOL = table.Column<string>(type: "TEXT", unicode: false, maxLength: 10, nullable: true),
                    UM_AIRE_HABITABLE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 10, nullable: true),
                    UM_DIMENSION_BATIMENT = table.Column<string>(type: "TEXT", unicode: false, maxLength: 10, nullable: true),
                    UM_DIMENSION_TERRAIN = table.Column<string>(type: "TEXT", unicode: false, maxLength: 10, nullable: true),
                    UM_PRIX_DEMANDE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 10, nullable: true),
                    UM_PRIX_LOCATION_DEMANDE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 10, nullable: true),
                    UM_SUPERFICIE_TERRAIN = table.Column<string>(type: "TEXT", unicode: false, maxLength: 10, nullable: true),
                    URL_DESC_DETAILLEE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 180, nullable: true),
                    URL_VISITE_VIRTUELLE_ANGLAIS = table.Column<string>(type: "TEXT", unicode: false, maxLength: 150, nullable: true),
                    URL_VISITE_VIRTUELLE_FRANCAIS = table.Column<string>(type: "TEXT", unicode: false, maxLength: 150, nullable: true),
                    VEDETTE = table.Column<int>(type: "INTEGER", nullable: true),
                    ZONAGE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 255, nullable: true)
                },
                constraints: table =>
                {
                    // NO_INSCRIPTION uses the default binary collation, so listing numbers that
                    // differ only in letter case are distinct keys, unlike the NOCASE key of
                    // valeurs_fixes.
                    table.PrimaryKey("PK_inscriptions", x => x.NO_INSCRIPTION);
                    // As a column outside the key, Id gets no rowid value. The caller must supply
                    // it and keep it unique across listings.
                    table.UniqueConstraint("AK_inscriptions_Id", x => x.Id);
                    // No delete rule, so an office that is still the first office of any listing
                    // cannot be deleted while enforcement is on.
                    table.ForeignKey(
                        name: "FK_inscriptions_bureaux_Office1",
                        column: x => x.BUREAU_INSCRIPTEUR_1,
                        principalTable: "bureaux",
                        principalColumn: "CODE");
                    table.ForeignKey(
                        name: "FK_inscriptions_dataproviders_providerId",
                        column: x => x.providerId,
                        principalTable: "dataproviders",
                        principalColumn: "Id");
                    // The same holds for agents: a member named in AGENT_INSCRIPTEUR_1 cannot be
                    // deleted until no listing names it there.
                    table.ForeignKey(
                        name: "FK_inscriptions_membres_Agent1",
                        column: x => x.AGENT_INSCRIPTEUR_1,
                        principalTable: "membres",
                        principalColumn: "CODE");
                    // Deleting a municipality keeps its listings and sets their MUN_CODE to null.
                    table.ForeignKey(
                        name: "FK_inscriptions_municipalites_MUN_CODE",
                        column: x => x.MUN_CODE,
                        principalTable: "municipalites",
                        principalColumn: "CODE",
                        onDelete: ReferentialAction.SetNull);
                    // Deleting a sub-region, whether directly or through the cascade from its
                    // region, clears SOUS_REGION_CODE on its listings rather than removing the
                    // listings.
                    table.ForeignKey(
                        name: "FK_inscriptions_sous_regions_SOUS_REGION_CODE",
                        column: x => x.SOUS_REGION_CODE,
                        principalTable: "sous_regions",
                        principalColumn: "CODE",
                        onDelete: ReferentialAction.SetNull);
                });

            // Membre_CODE is required, and CreateIndexes later puts a unique index on it, so each
            // member has at most one row here. PSTATUS is required as well.
            migrationBuilder.CreateTable(
                name: "MembrePresence",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false),
                    Membre_CODE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 100, nullable: false),
                    ChangedDate = table.Column<DateTime>(type: "datetime", nullable: false, defaultValueSql: "(getdate())"),
                    PSTATUS = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_MembrePresence", x => x.Id);
                    // Deleting a member deletes that member's presence row.
                    table.ForeignKey(
                        name: "FK_MembrePresence_membres_Membre_CODE",
                        column: x => x.Membre_CODE,
                        principalTable: "membres",
                        principalColumn: "CODE",
                        onDelete: ReferentialAction.Cascade);
                });
        }

        /// <summary>
        /// Adds only secondary indexes, all non-unique except two. Up calls it after every table
        /// exists, because several of these indexes sit on ListingMedia, photos and remarques,
        /// which Up creates just before. Each foreign key column in the schema either gets an index
        /// here or leads its table's primary key, so when SQLite checks or carries out a delete
        /// rule on a parent row it can find the child rows by index instead of scanning the child
        /// table.
        /// </summary>
        private static void CreateIndexes(MigrationBuilder migrationBuilder)
        {
            // Deleting a firm makes SQLite look for bureaux rows with that FIRME_CODE, and this
            // index answers that lookup.
            migrationBuilder.CreateIndex(
                name: "IX_bureaux_FIRME_CODE",
                table: "bureaux",
                column: "FIRME_CODE");

            // A plain index on Id. The uniqueness of Id comes from the AK_bureaux_Id constraint,
            // not from this index, and the same holds for the other Id indexes below.
            migrationBuilder.CreateIndex(
                name: "IX_bureaux_Id",
                table: "bureaux",
                column: "Id");

            // Each providerId index in this method lets SQLite check quickly, when a provider is
            // deleted, whether rows still refer to it. There is one for each table whose provider
            // column has a foreign key.
            migrationBuilder.CreateIndex(
                name: "IX_bureaux_providerId",
                table: "bureaux",
                column: "providerId");

            // Lets the delete check on caracteristiques_globales find mapped dictionary rows by
            // index.
            migrationBuilder.CreateIndex(
                name: "IX_caracteristiques_dictionnaire_provider_CARACTERISTIQUE_GLOBALE_ID",
                table: "caracteristiques_dictionnaire_provider",
                column: "CARACTERISTIQUE_GLOBALE_ID");

            // The key of caracteristiques_inscription starts with NO_INSCRIPTION, so a lookup by
            // feature alone needs this separate index. The cascade from the dictionary table uses
            // that lookup.
            migrationBuilder.CreateIndex(
                name: "IX_caracteristiques_inscription_CARACTERISTIQUE_ID",
                table: "caracteristiques_inscription",
                column: "CARACTERISTIQUE_ID");

            migrationBuilder.CreateIndex(
                name: "IX_firmes_Id",
                table: "firmes",
                column: "Id");

            migrationBuilder.CreateIndex(
                name: "IX_firmes_providerId",
                table: "firmes",
                column: "providerId");

            migrationBuilder.CreateIndex(
                name: "IX_groupes_providerId",
                table: "groupes",
                column: "providerId");

            migrationBuilder.CreateIndex(
                name: "IX_groupes_SellerId",
                table: "groupes",
                column: "SellerId");

            // Each link table gets one index per foreign key column. The groupeId indexes serve
            // the cascades and delete checks coming from groupes, and the others serve those
            // coming from bureaux, firmes and membres.
            migrationBuilder.CreateIndex(
                name: "IX_groupes_bureaux_bureauId",
                table: "groupes_bureaux",
                column: "bureauId");

            migrationBuilder.CreateIndex(
                name: "IX_groupes_bureaux_groupeId",
                table: "groupes_bureaux",
                column: "groupeId");

            migrationBuilder.CreateIndex(
                name: "IX_groupes_firmes_firmeId",
                table: "groupes_firmes",
                column: "firmeId");

            migrationBuilder.CreateIndex(
                name: "IX_groupes_firmes_groupeId",
                table: "groupes_firmes",
                column: "groupeId");

            // Serves the delete check that stops a group from being deleted while groupes_IDX rows
            // still name it.
            migrationBuilder.CreateIndex(
                name: "IX_groupes_IDX_groupeId",
                table: "groupes_IDX",
                column: "groupeId");

            migrationBuilder.CreateIndex(
                name: "IX_groupes_membres_groupeId",
                table: "groupes_membres",
                column: "groupeId");

            migrationBuilder.CreateIndex(
                name: "IX_groupes_membres_membreId",
                table: "groupes_membres",
                column: "membreId");

            // Serves the cascade from updates, which has to find every log row with the deleted
            // idUpdate.
            migrationBuilder.CreateIndex(
                name: "IX_ImmoLogs_UpdateId",
                table: "ImmoLogs",
                column: "UpdateId");

            // This index and the next serve the delete checks that membres and bureaux run against
            // the first-agent and first-office columns.
            migrationBuilder.CreateIndex(
                name: "IX_inscriptions_AGENT_INSCRIPTEUR_1",
                table: "inscriptions",
                column: "AGENT_INSCRIPTEUR_1");

            migrationBuilder.CreateIndex(
                name: "IX_inscriptions_BUREAU_INSCRIPTEUR_1",
                table: "inscriptions",
                column: "BUREAU_INSCRIPTEUR_1");

            // DATE_UPDATE has no foreign key. This index lets queries that filter or sort listings
            // by that column use an index, and rows with a null DATE_UPDATE are indexed as well.
            migrationBuilder.CreateIndex(
                name: "IX_inscriptions_DATE_UPDATE",
                table: "inscriptions",
                column: "DATE_UPDATE");

            migrationBuilder.CreateIndex(
                name: "IX_inscriptions_Id",
                table: "inscriptions",
                column: "Id");

            // Both MUN_CODE and SOUS_REGION_CODE have set-null rules, so SQLite must find every
            // listing in a deleted municipality or sub-region; this index and the SOUS_REGION_CODE
            // one give it that lookup.
            migrationBuilder.CreateIndex(
                name: "IX_inscriptions_MUN_CODE",
                table: "inscriptions",
                column: "MUN_CODE");

            migrationBuilder.CreateIndex(
                name: "IX_inscriptions_providerId",
                table: "inscriptions",
                column: "providerId");

            migrationBuilder.CreateIndex(
                name: "IX_inscriptions_SOUS_REGION_CODE",
                table: "inscriptions",
                column: "SOUS_REGION_CODE");

            // Unique over NO_INSCRIPTION with binary comparison, so 'ab1' and 'AB1' can both be
            // stored while a second 'AB1' is rejected.
            migrationBuilder.CreateIndex(
                name: "no_ins",
                table: "inscriptions",
                column: "NO_INSCRIPTION",
                unique: true);

            // Serves the delete check from groupes, since iusers_ImmoGroups has no delete rule and
            // each group delete must confirm that no row here names it.
            migrationBuilder.CreateIndex(
                name: "IX_iusers_ImmoGroups_groupeId",
                table: "iusers_ImmoGroups",
                column: "groupeId");

            // ListingMedia is created by CreateListingMedia earlier in Up, so this call fails if
            // Up ever runs CreateIndexes before that table exists.
            migrationBuilder.CreateIndex(
                name: "IX_ListingMedia_Id",
                table: "ListingMedia",
                column: "Id");

            // Apart from no_ins, this is the only unique index here. A second MembrePresence row
            // for the same Membre_CODE is rejected, so a member's presence is changed by updating
            // the existing row rather than adding one.
            migrationBuilder.CreateIndex(
                name: "IX_MembrePresence_Membre_CODE",
                table: "MembrePresence",
                column: "Membre_CODE",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_membres_BUR_CODE",
                table: "membres",
                column: "BUR_CODE");

            migrationBuilder.CreateIndex(
                name: "IX_membres_Id",
                table: "membres",
                column: "Id");

            migrationBuilder.CreateIndex(
                name: "IX_membres_providerId",
                table: "membres",
                column: "providerId");

            migrationBuilder.CreateIndex(
                name: "IX_municipalites_Id",
                table: "municipalites",
                column: "Id");

            // This index and IX_sous_regions_REGION_CODE serve the two rules run when a region is
            // deleted: the set-null on municipalites and the cascade on sous_regions.
            migrationBuilder.CreateIndex(
                name: "IX_municipalites_REGION_CODE",
                table: "municipalites",
                column: "REGION_CODE");

            // Like the other Id indexes, this one is non-unique; AK_photos_Id keeps photo Ids
            // unique.
            migrationBuilder.CreateIndex(
                name: "IX_photos_Id",
                table: "photos",
                column: "Id");

            // Non-unique, so several photos may share one file name, and rows with a null
            // NOM_FICHIER_PHOTO are allowed.
            migrationBuilder.CreateIndex(
                name: "IX_photos_NOM_FICHIER_PHOTO",
                table: "photos",
                column: "NOM_FICHIER_PHOTO");

            migrationBuilder.CreateIndex(
                name: "IX_players_groupes_groupeId",
                table: "players_groupes",
                column: "groupeId");

            migrationBuilder.CreateIndex(
                name: "IX_regions_Id",
                table: "regions",
                column: "Id");

            // Non-unique, over three of the four remarques key columns, leaving out CODE_LANGUE.
            // Rows for different languages can share a listing, remark number and display
            // position, for example listing 'L1', remark 1, position 0 under two language codes,
            // and this index returns both together.
            migrationBuilder.CreateIndex(
                name: "ind",
                table: "remarques",
                columns: new[] { "NO_INSCRIPTION", "NO_REMARQUE", "ORDRE_AFFICHAGE" });

            migrationBuilder.CreateIndex(
                name: "IX_sous_regions_Id",
                table: "sous_regions",
                column: "Id");

            migrationBuilder.CreateIndex(
                name: "IX_sous_regions_REGION_CODE",
                table: "sous_regions",
                column: "REGION_CODE");

            // Serves the delete check from dataproviders for updates rows, which point at provider
            // 1 whenever an insert leaves ProviderId out.
            migrationBuilder.CreateIndex(
                name: "IX_updates_ProviderId",
                table: "updates",
                column: "ProviderId");
        }
    }
}
