/*
 * Describes the full relational schema of the data context named in the DbContext attribute for
 * Entity Framework Core migrations: each entity's columns, keys, indexes and table, then the
 * foreign-key relationships between them. When a new migration is added, EF compares this
 * description with the current model, and the difference becomes that migration's steps.
 * BuildModel makes two passes over one ModelBuilder. The first pass declares each entity's scalar
 * properties, keys, indexes and table name. The second pass reopens the entities to wire
 * relationships, which can resolve only once both ends and their keys exist. Entities are named by
 * full type name as strings rather than by CLR type, so this description does not read the entity
 * classes' members.
 */
using System;
using Calvora.DAL.RealEstate.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Storage.Internal;

namespace Calvora.DAL.RealEstate.Migrations
{
    [DbContext(typeof(SyneRioDataContext))]
    partial class SyneRioDataContextModelSnapshot : ModelSnapshot
    {
        /// <summary>
        /// EF Core's migrations machinery calls this, not application code; it replays the schema
        /// into the builder it receives. Each Entity call with a name already seen extends the same
        /// entity type instead of creating a new one. That is what lets the relationship blocks
        /// near the end add foreign keys to entities declared earlier without repeating their
        /// properties.
        /// </summary>
        protected override void BuildModel(ModelBuilder modelBuilder)
        {
            // These model-wide annotations apply to every entity below. MaxIdentifierLength 128 is
            // SQL Server's limit for identifiers, so names EF derives for keys, indexes and
            // constraints are shortened to fit. The IdentityColumn strategy makes integer
            // properties marked ValueGeneratedOnAdd become IDENTITY columns, so the database
            // assigns their values and EF reads them back after SaveChanges. ProductVersion
            // records which EF tooling wrote this description.
            modelBuilder
                .HasAnnotation("ProductVersion", "2.1.4-rtm-31024")
                .HasAnnotation("Relational:MaxIdentifierLength", 128)
                .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

            // Bureaux rows are identified by the string Code, while the numeric Id is a separate
            // database-assigned unique value. Almost every column name is set through
            // HasColumnName, so renaming a property here while keeping its HasColumnName leaves
            // the database column unchanged.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Bureaux", b =>
                {
                    // Code becomes the primary key further down, so it is required even though it
                    // is a string, and IsUnicode(false) with length 100 makes it varchar(100). The
                    // columns that refer to it are Membres.BurCode, GroupesBureaux.BureauId and
                    // Inscriptions.BureauInscripteur1, and each is also varchar(100). SQL Server
                    // requires both sides of a foreign key to match in type and length, so a width
                    // change here has to be made on all of them.
                    b.Property<string>("Code")
                        .HasColumnName("CODE")
                        .HasMaxLength(100)
                        .IsUnicode(false);

                    // Actif is int? rather than bool, so the column is a nullable int. Nothing in
                    // this mapping restricts it to 0 and 1, and NULL is accepted.
                    b.Property<int?>("Actif")
                        .HasColumnName("ACTIF");

                    // With IsUnicode(false) a string maps to varchar, not nvarchar, so only
                    // characters of the column's code page are kept. HasMaxLength caps the column,
                    // and EF Core does not shorten longer values: a string over the limit makes
                    // SQL Server reject the insert or update.
                    b.Property<string>("Bureau")
                        .HasColumnName("BUREAU")
                        .HasMaxLength(10)
                        .IsUnicode(false);

                    // CodePostal holds up to 20 characters here, but the column of the same name
                    // in Inscriptions allows 30, so a value copied from there may exceed this
                    // width.
                    b.Property<string>("CodePostal")
                        .HasColumnName("CODE_POSTAL")
                        .HasMaxLength(20)
                        .IsUnicode(false);

                    b.Property<string>("Courriel")
                        .HasColumnName("COURRIEL")
                        .HasMaxLength(150)
                        .IsUnicode(false);

                    // HasColumnType("datetime") maps to SQL Server's datetime instead of EF's
                    // default datetime2. Values therefore keep about 3 ms of precision and must
                    // fall on or after 1753-01-01. Being DateTime?, the column also accepts NULL.
                    b.Property<DateTime?>("DateCreate")
                        .HasColumnName("DATE_CREATE")
                        .HasColumnType("datetime");

                    // DateCreate, DateModifEnr and DateUpdate recur with this same nullable
                    // datetime mapping on most code-keyed tables below. None of them has a
                    // database default here, so the values are whatever the code that saves the
                    // row sets, or NULL.
                    b.Property<DateTime?>("DateModifEnr")
                        .HasColumnName("DATE_MODIF_ENR")
                        .HasColumnType("datetime");

                    b.Property<DateTime?>("DateUpdate")
                        .HasColumnName("DATE_UPDATE")
                        .HasColumnType("datetime");

                    // DirecteurCode is a plain column that no relationship below uses, so the
                    // database does not check its value against any other table.
                    b.Property<string>("DirecteurCode")
                        .HasColumnName("DIRECTEUR_CODE")
                        .HasMaxLength(10)
                        .IsUnicode(false);

                    // FirmeCode is the foreign key to Firmes.Code that the relationship pass sets
                    // up. It is varchar(50) to match that key, and because it is nullable, a
                    // Bureaux row can exist without a firm.
                    b.Property<string>("FirmeCode")
                        .HasColumnName("FIRME_CODE")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    // Id has no HasColumnName, so its column is simply named Id.
                    // ValueGeneratedOnAdd with the model's IdentityColumn strategy makes it an
                    // IDENTITY column even though it is not the primary key. The alternate key
                    // below then makes it unique.
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<string>("Municipalite")
                        .HasColumnName("MUNICIPALITE")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    b.Property<string>("NoCivique")
                        .HasColumnName("NO_CIVIQUE")
                        .HasMaxLength(10)
                        .IsUnicode(false);

                    b.Property<string>("NomLegal")
                        .HasColumnName("NOM_LEGAL")
                        .HasMaxLength(100)
                        .IsUnicode(false);

                    b.Property<string>("NomRue")
                        .HasColumnName("NOM_RUE")
                        .HasMaxLength(120)
                        .IsUnicode(false);

                    b.Property<int?>("NonMls")
                        .HasColumnName("NON_MLS");

                    b.Property<string>("Pays")
                        .HasColumnName("PAYS")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    // Poste1 and Poste2 are stored as int, so a value such as "007" is saved as 7
                    // and any leading zeros are lost.
                    b.Property<int?>("Poste1")
                        .HasColumnName("POSTE_1");

                    b.Property<int?>("Poste2")
                        .HasColumnName("POSTE_2");

                    // The column is named providerId, in a different case style from its
                    // neighbours. It is the optional foreign key to Dataproviders.Id and is typed
                    // long? to match that key's long. It is indexed below.
                    b.Property<long?>("ProviderId")
                        .HasColumnName("providerId");

                    b.Property<string>("Province")
                        .HasColumnName("PROVINCE")
                        .HasMaxLength(30)
                        .IsUnicode(false);

                    b.Property<string>("SiteWeb")
                        .HasColumnName("SITE_WEB")
                        .HasMaxLength(150)
                        .IsUnicode(false);

                    b.Property<string>("Telephone1")
                        .HasColumnName("TELEPHONE_1")
                        .HasMaxLength(20)
                        .IsUnicode(false);

                    b.Property<string>("Telephone2")
                        .HasColumnName("TELEPHONE_2")
                        .HasMaxLength(20)
                        .IsUnicode(false);

                    b.Property<string>("TelephoneFax")
                        .HasColumnName("TELEPHONE_FAX")
                        .HasMaxLength(20)
                        .IsUnicode(false);

                    // TemplateId is a nullable int that no relationship in this model refers to,
                    // so the database accepts any integer in it.
                    b.Property<int?>("TemplateId")
                        .HasColumnName("TEMPLATE_ID");

                    // Making the string Code the primary key means a second row with the same Code
                    // fails with a key violation. Unless another clustered index exists, SQL
                    // Server also uses the primary key as the table's clustered index.
                    b.HasKey("Code");

                    // HasAlternateKey("Id") adds a unique constraint on Id, so a duplicate Id is
                    // rejected just as a duplicate Code is. Id can also serve as the principal end
                    // of a foreign key. EF treats alternate-key values as fixed once saved and
                    // will not let a tracked entity change its Id.
                    b.HasAlternateKey("Id");

                    // This index on the foreign-key column FirmeCode serves joins and filters from
                    // firms to their offices. It also serves the constraint check SQL Server runs
                    // when a Firmes row is deleted.
                    b.HasIndex("FirmeCode");

                    // This is a separate, non-unique index on Id, in addition to the unique index
                    // the alternate key already creates on the same column.
                    b.HasIndex("Id");

                    // This index supports the optional ProviderId foreign key to Dataproviders.
                    b.HasIndex("ProviderId");

                    // ToTable is what ties the entity name Bureaux to the lower-case table
                    // bureaux. Without it, EF would use its own naming convention for the table.
                    b.ToTable("bureaux");
                });

            // Each CaracteristiquesDictionnaireProvider row carries a pair of descriptions and an
            // optional link to one CaracteristiquesGlobales row. CaracteristiquesInscription rows
            // point at these rows by Id, not at the global entries.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.CaracteristiquesDictionnaireProvider", b =>
                {
                    // Id has neither ValueGeneratedOnAdd nor the identity annotation, so EF
                    // generates no value and the column is not IDENTITY. Every insert must
                    // therefore carry an explicit Id, and reusing an existing one violates the
                    // primary key.
                    b.Property<int>("Id")
                        .HasColumnName("ID")
                        .HasColumnType("int");

                    // CaracteristiqueGlobaleId is an optional int foreign key to
                    // CaracteristiquesGlobales.Id, matching that key's type. NULL leaves the row
                    // unlinked, and the index below backs the lookup from a global entry to its
                    // provider entries.
                    b.Property<int?>("CaracteristiqueGlobaleId")
                        .HasColumnName("CARACTERISTIQUE_GLOBALE_ID")
                        .HasColumnType("int");

                    b.Property<DateTime?>("DateCreate")
                        .HasColumnName("DATE_CREATE")
                        .HasColumnType("datetime");

                    b.Property<string>("DescriptionAnglaise")
                        .HasColumnName("DESCRIPTION_ANGLAISE")
                        .HasMaxLength(100)
                        .IsUnicode(false);

                    b.Property<string>("DescriptionFrancaise")
                        .HasColumnName("DESCRIPTION_FRANCAISE")
                        .HasMaxLength(100)
                        .IsUnicode(false);

                    b.HasKey("Id");

                    // This index lets the database find every provider entry tied to one global
                    // entry without reading the whole table. It also serves the constraint check
                    // when a global entry is deleted.
                    b.HasIndex("CaracteristiqueGlobaleId");

                    b.ToTable("caracteristiques_dictionnaire_provider");
                });

            // Column names in this table are lower case, unlike the upper-case names of the
            // neighbouring tables, because each HasColumnName here spells them that way.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.CaracteristiquesGlobales", b =>
                {
                    // Like CaracteristiquesDictionnaireProvider.Id, this Id is not
                    // database-assigned, so rows must be inserted with their Id already set. The
                    // dictionary table's foreign key refers to these values.
                    b.Property<int>("Id")
                        .HasColumnName("id")
                        .HasColumnType("int");

                    b.Property<string>("DescriptionAnglaise")
                        .HasColumnName("description_anglaise")
                        .HasMaxLength(100)
                        .IsUnicode(false);

                    b.Property<string>("DescriptionFrancaise")
                        .HasColumnName("description_francaise")
                        .HasMaxLength(100)
                        .IsUnicode(false);

                    b.HasKey("Id");

                    b.ToTable("caracteristiques_globales");
                });

            // This join table pairs one Inscriptions row with one
            // CaracteristiquesDictionnaireProvider row. Both relationships cascade, so a pairing
            // row disappears when either side is deleted.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.CaracteristiquesInscription", b =>
                {
                    // NoInscription is varchar(100) to match the Inscriptions key it references.
                    // As part of the primary key it is required, even though the string property
                    // itself is not marked IsRequired.
                    b.Property<string>("NoInscription")
                        .HasColumnName("NO_INSCRIPTION")
                        .HasMaxLength(100)
                        .IsUnicode(false);

                    // CaracteristiqueId refers to CaracteristiquesDictionnaireProvider.Id, so an
                    // Inscriptions row is tied to a provider-specific entry. It reaches a global
                    // entry only through that entry's own optional link.
                    b.Property<int>("CaracteristiqueId")
                        .HasColumnName("CARACTERISTIQUE_ID")
                        .HasColumnType("int");

                    // The composite key (NoInscription, CaracteristiqueId) allows each pair only
                    // once, so adding the same characteristic twice to one row fails. The key's
                    // index leads with NoInscription, so lookups by NoInscription use it directly.
                    b.HasKey("NoInscription", "CaracteristiqueId");

                    // CaracteristiqueId is the second key column, so the key's index cannot serve
                    // searches on it alone. This index covers those searches, including the
                    // cascade from a deleted dictionary entry.
                    b.HasIndex("CaracteristiqueId");

                    b.ToTable("caracteristiques_inscription");
                });

            // ClientContactAddresses has no HasColumnName calls, so each column takes its
            // property's name, and no relationship below refers to it. ContactId ties a row to a
            // contact only by value, and the database does not check that the value exists
            // anywhere.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.ClientContactAddresses", b =>
                {
                    // Id is a long IDENTITY key that the database assigns on insert and EF reads
                    // back after SaveChanges.
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    // City is capped at 20 characters, shorter than any other address part in this
                    // table, and a longer value is rejected by the database rather than shortened.
                    b.Property<string>("City")
                        .HasMaxLength(20)
                        .IsUnicode(false);

                    // IsRequired makes ContactId NOT NULL, so an address without a ContactId
                    // cannot be saved. It is varchar(50).
                    b.Property<string>("ContactId")
                        .IsRequired()
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    b.Property<string>("Country")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    // CountryCode holds at most two characters. A three-character code is rejected
                    // at save time.
                    b.Property<string>("CountryCode")
                        .HasMaxLength(2)
                        .IsUnicode(false);

                    // Line1 to Line4 are each nullable varchar(100), so an address may use any
                    // subset of the four lines.
                    b.Property<string>("Line1")
                        .HasMaxLength(100)
                        .IsUnicode(false);

                    b.Property<string>("Line2")
                        .HasMaxLength(100)
                        .IsUnicode(false);

                    b.Property<string>("Line3")
                        .HasMaxLength(100)
                        .IsUnicode(false);

                    b.Property<string>("Line4")
                        .HasMaxLength(100)
                        .IsUnicode(false);

                    b.Property<string>("PostalCode")
                        .HasMaxLength(15)
                        .IsUnicode(false);

                    b.Property<string>("Province")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    b.Property<string>("ProvinceCode")
                        .HasMaxLength(20)
                        .IsUnicode(false);

                    b.HasKey("Id");

                    b.ToTable("ClientContactAddresses");
                });

            // Several integer columns below have database defaults and are marked
            // ValueGeneratedOnAdd. On insert, EF leaves such a column out of the INSERT when its
            // property still holds the CLR default, and the database default is stored instead. A
            // later update sends whatever value the property holds.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Dataproviders", b =>
                {
                    // Id is neither generated nor IDENTITY, so each provider row is inserted with
                    // an Id chosen by the caller. The ProviderId columns of Bureaux, Firmes,
                    // Groupes, Inscriptions, Membres and Updates hold these values.
                    b.Property<long>("Id");

                    // Active is a non-nullable int with no default, so a provider saved without
                    // setting it stores 0.
                    b.Property<int>("Active")
                        .HasColumnName("active");

                    // AgentPicture is bool?, so it maps to a nullable bit, and NULL is a third
                    // state distinct from false.
                    b.Property<bool?>("AgentPicture");

                    // Worked example: inserting a provider whose
                    // ListingPhotosDifferenceThresholdPercentage is 0 sends no value for the
                    // column, so the row stores 40, while a provider set to 25 stores 25. An
                    // explicit 0 therefore cannot be saved on insert, only by a later update.
                    b.Property<int>("ListingPhotosDifferenceThresholdPercentage")
                        .ValueGeneratedOnAdd()
                        .HasDefaultValueSql("((40))");

                    // The same rule applies with default 10: a property left at 0 on insert is
                    // stored as 10, and any other value is stored as given.
                    b.Property<int>("ListingsDifferenceThresholdPercentage")
                        .ValueGeneratedOnAdd()
                        .HasDefaultValueSql("((10))");

                    b.Property<string>("MainProvider")
                        .HasMaxLength(255)
                        .IsUnicode(false);

                    // With default 2, a new provider whose MaximumDaysBetweenUpdates is 0 is
                    // stored with 2.
                    b.Property<int>("MaximumDaysBetweenUpdates")
                        .ValueGeneratedOnAdd()
                        .HasDefaultValueSql("((2))");

                    // Name is NOT NULL and at most 255 characters, so a provider without a name
                    // cannot be saved.
                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnName("name")
                        .HasMaxLength(255)
                        .IsUnicode(false);

                    b.Property<string>("Prefix")
                        .HasColumnName("prefix")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    // Priority is a byte, stored as tinyint with range 0 to 255. Its default is 0,
                    // so leaving it unset and setting it to 0 give the same stored value.
                    b.Property<byte>("Priority")
                        .ValueGeneratedOnAdd()
                        .HasDefaultValueSql("((0))");

                    // ValidateThresholds is a byte with default 1. A row inserted with 0 ends up
                    // holding 1, and holding 0 takes a second, update, save.
                    b.Property<byte>("ValidateThresholds")
                        .ValueGeneratedOnAdd()
                        .HasDefaultValueSql("((1))");

                    b.HasKey("Id");

                    b.ToTable("dataproviders");
                });

            // This table has a long IDENTITY key and no relationships. GroupId is a plain nullable
            // int, so the database does not check it against Groupes.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.EzmaxDepartments", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    // Active is a non-nullable byte with no default, so a row saved without
                    // setting it stores 0.
                    b.Property<byte>("Active");

                    // DepartmentCode and DepartmentName1 are required, while DepartmentName2 is
                    // optional, so a row needs at least a code and one name.
                    b.Property<string>("DepartmentCode")
                        .IsRequired()
                        .HasMaxLength(20)
                        .IsUnicode(false);

                    b.Property<string>("DepartmentName1")
                        .IsRequired()
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    b.Property<string>("DepartmentName2")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    b.Property<int?>("GroupId");

                    b.HasKey("Id");

                    b.ToTable("ezmaxDepartments");
                });

            // Firmes follows the same pattern as Bureaux: it is keyed by the string Code and has a
            // database-assigned numeric Id as a unique alternate key. Bureaux.FirmeCode and
            // GroupesFirmes.FirmeId refer to Code.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Firmes", b =>
                {
                    // Code is varchar(50), and the columns that refer to it use the same width,
                    // which SQL Server requires for the foreign keys.
                    b.Property<string>("Code")
                        .HasColumnName("CODE")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    b.Property<string>("BanniereCode")
                        .HasColumnName("BANNIERE_CODE")
                        .HasMaxLength(10)
                        .IsUnicode(false);

                    b.Property<string>("CourtierCode")
                        .HasColumnName("COURTIER_CODE")
                        .HasMaxLength(10)
                        .IsUnicode(false);

                    b.Property<DateTime?>("DateCreate")
                        .HasColumnName("DATE_CREATE")
                        .HasColumnType("datetime");

                    b.Property<DateTime?>("DateModifEnr")
                        .HasColumnName("DATE_MODIF_ENR")
                        .HasColumnType("datetime");

                    b.Property<DateTime?>("DateUpdate")
                        .HasColumnName("DATE_UPDATE")
                        .HasColumnType("datetime");

                    // Email, PhoneNumber and WebSite lack IsUnicode(false), so they map to
                    // nvarchar and keep any Unicode character. They also have no HasColumnName, so
                    // their columns take the property names.
                    b.Property<string>("Email")
                        .HasMaxLength(150);

                    b.Property<string>("FirmePrincipale")
                        .HasColumnName("FIRME_PRINCIPALE")
                        .HasMaxLength(20)
                        .IsUnicode(false);

                    // Id is an IDENTITY column, made unique by the alternate key below, while Code
                    // stays the primary key that other tables reference.
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    // The property and its column are spelled differently, so HasColumnName maps
                    // them explicitly. FirmThirdPartyApicall has a non-nullable column with the
                    // same name keyed per firm code.
                    b.Property<DateTime?>("LonewolfLastApicall")
                        .HasColumnName("LonewolfLastAPICall")
                        .HasColumnType("datetime");

                    b.Property<string>("NoCertificat")
                        .HasColumnName("NO_CERTIFICAT")
                        .HasMaxLength(10)
                        .IsUnicode(false);

                    b.Property<string>("NomLegal")
                        .HasColumnName("NOM_LEGAL")
                        .HasMaxLength(100)
                        .IsUnicode(false);

                    b.Property<string>("PhoneNumber")
                        .HasMaxLength(15);

                    // ProviderAccountIdxId is a nullable int with no relationship here, unlike
                    // GroupesIdx.ProviderAccountIdxId, which is tied to ProviderAccount.Id.
                    b.Property<int?>("ProviderAccountIdxId")
                        .HasColumnName("providerAccountIdxId");

                    b.Property<long?>("ProviderId")
                        .HasColumnName("providerId");

                    b.Property<string>("TypeCertificat")
                        .HasColumnName("TYPE_CERTIFICAT")
                        .HasMaxLength(10)
                        .IsUnicode(false);

                    b.Property<string>("WebSite")
                        .HasMaxLength(150);

                    b.HasKey("Code");

                    // The unique alternate key on Id means EF refuses to change a saved firm's Id,
                    // and the database rejects a duplicate.
                    b.HasAlternateKey("Id");

                    b.HasIndex("Id");

                    // This index backs the optional ProviderId foreign key to Dataproviders.
                    b.HasIndex("ProviderId");

                    b.ToTable("firmes");
                });

            // FirmThirdPartyApicall is keyed by FirmCode varchar(20) and has no relationship to
            // Firmes. Firmes.Code allows 50 characters, so a firm code longer than 20 cannot be
            // stored here.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.FirmThirdPartyApicall", b =>
                {
                    b.Property<string>("FirmCode")
                        .HasColumnName("FIRM_CODE")
                        .HasMaxLength(20)
                        .IsUnicode(false);

                    // The column is a non-nullable datetime, so every row must carry a value. A
                    // value left at default(DateTime), year 1, is outside datetime's range, and
                    // SQL Server rejects it.
                    b.Property<DateTime>("LonewolfLastApicall")
                        .HasColumnName("LonewolfLastAPICall")
                        .HasColumnType("datetime");

                    b.HasKey("FirmCode");

                    b.ToTable("FirmThirdPartyAPICall");
                });

            // This table is keyed by GenrePropriete varchar(30). Inscriptions has a GenrePropriete
            // column of the same width, but no foreign key joins them, so the database does not
            // check that value.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.GenresProprietes", b =>
                {
                    b.Property<string>("GenrePropriete")
                        .HasColumnName("GENRE_PROPRIETE")
                        .HasMaxLength(30)
                        .IsUnicode(false);

                    // CategoriePropriete is required here and allows 30 characters, while
                    // Inscriptions.CategoriePropriete allows only 10.
                    b.Property<string>("CategoriePropriete")
                        .IsRequired()
                        .HasColumnName("CATEGORIE_PROPRIETE")
                        .HasMaxLength(30)
                        .IsUnicode(false);

                    b.Property<DateTime?>("DateCreate")
                        .HasColumnName("DATE_CREATE")
                        .HasColumnType("datetime");

                    b.Property<DateTime?>("DateModifEnr")
                        .HasColumnName("DATE_MODIF_ENR")
                        .HasColumnType("datetime");

                    b.Property<DateTime?>("DateUpdate")
                        .HasColumnName("DATE_UPDATE")
                        .HasColumnType("datetime");

                    // The short descriptions are capped at 15 characters and the full descriptions
                    // below at 200, in each of the two languages.
                    b.Property<string>("DescriptionAbregeeAnglaise")
                        .HasColumnName("DESCRIPTION_ABREGEE_ANGLAISE")
                        .HasMaxLength(15)
                        .IsUnicode(false);

                    b.Property<string>("DescriptionAbregeeFrancaise")
                        .HasColumnName("DESCRIPTION_ABREGEE_FRANCAISE")
                        .HasMaxLength(15)
                        .IsUnicode(false);

                    b.Property<string>("DescriptionAnglaise")
                        .HasColumnName("DESCRIPTION_ANGLAISE")
                        .HasMaxLength(200)
                        .IsUnicode(false);

                    b.Property<string>("DescriptionFrancaise")
                        .HasColumnName("DESCRIPTION_FRANCAISE")
                        .HasMaxLength(200)
                        .IsUnicode(false);

                    b.HasKey("GenrePropriete");

                    b.ToTable("genres_proprietes");
                });

            // Groupes has an int key assigned on insert, an optional Provider and an optional
            // Seller. GroupesBureaux, GroupesFirmes, GroupesIdx, GroupesMembres, IusersImmoGroups
            // and PlayersGroupes all point at it. Deleting a group cascades to GroupesBureaux,
            // GroupesFirmes, GroupesMembres and PlayersGroupes.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Groupes", b =>
                {
                    // ValueGeneratedOnAdd tells EF that the database supplies Id on insert, so EF
                    // sends no value for it and reads the new Id back after SaveChanges.
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    b.Property<string>("Description")
                        .HasMaxLength(255)
                        .IsUnicode(false);

                    // LastUpdated is mapped to the lower-case column lastUpdated and is a nullable
                    // datetime with no default.
                    b.Property<DateTime?>("LastUpdated")
                        .HasColumnName("lastUpdated")
                        .HasColumnType("datetime");

                    // Name is required and up to 255 characters, so a group without a name cannot
                    // be saved.
                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(255)
                        .IsUnicode(false);

                    b.Property<int?>("NonMls")
                        .HasColumnName("NON_MLS");

                    b.Property<string>("OfficeEmailAddress")
                        .HasMaxLength(255)
                        .IsUnicode(false);

                    b.Property<string>("OtherEmailAddress")
                        .HasColumnName("otherEmailAddress")
                        .HasMaxLength(255)
                        .IsUnicode(false);

                    b.Property<string>("Phone")
                        .HasMaxLength(255)
                        .IsUnicode(false);

                    b.Property<long?>("ProviderId")
                        .HasColumnName("providerId");

                    // SellerId is the optional foreign key to Sellers.Id. Its constraint name,
                    // FK_groupes_Sellers, is set in the relationship pass.
                    b.Property<int?>("SellerId");

                    // SendEmailToAgent, SendEmailToOffice and SendEmailToOther are nullable bits,
                    // so each can be true, false or unset.
                    b.Property<bool?>("SendEmailToAgent");

                    b.Property<bool?>("SendEmailToOffice");

                    b.Property<bool?>("SendEmailToOther");

                    // Type is a non-nullable int with no default, so an unset value is stored as
                    // 0.
                    b.Property<int>("Type");

                    b.HasKey("Id");

                    // This index backs the ProviderId foreign key, and the next one backs
                    // SellerId.
                    b.HasIndex("ProviderId");

                    b.HasIndex("SellerId");

                    b.ToTable("groupes");
                });

            // GroupesBureaux links Groupes to Bureaux through its own Id, not a composite key.
            // Nothing in this mapping stops the same group and office pair from appearing in more
            // than one row.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.GroupesBureaux", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    // BureauId holds a Bureaux.Code value (varchar(100)), not Bureaux.Id. It is
                    // nullable, so a row may name a group with no office.
                    b.Property<string>("BureauId")
                        .HasColumnName("bureauId")
                        .HasMaxLength(100)
                        .IsUnicode(false);

                    // GroupeId is a required int referring to Groupes.Id. Deleting the group
                    // deletes this row through the cascade set below.
                    b.Property<int>("GroupeId")
                        .HasColumnName("groupeId")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    b.HasIndex("BureauId");

                    b.HasIndex("GroupeId");

                    b.ToTable("groupes_bureaux");
                });

            // GroupesFirmes follows the GroupesBureaux pattern for firms. The same group and firm
            // pair may repeat, and deleting a group cascades here.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.GroupesFirmes", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    // FirmeId holds a Firmes.Code value, which is varchar(50) to match that key.
                    b.Property<string>("FirmeId")
                        .HasColumnName("firmeId")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    b.Property<int>("GroupeId")
                        .HasColumnName("groupeId")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    b.HasIndex("FirmeId");

                    b.HasIndex("GroupeId");

                    b.ToTable("groupes_firmes");
                });

            // GroupesIdx uses the lower-case column id for its IDENTITY key. Both of its foreign
            // keys are required ints with explicit constraint names set in the relationship pass.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.GroupesIdx", b =>
                {
                    b.Property<int>("Id")
                        .HasColumnName("id")
                        .ValueGeneratedOnAdd()
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<int>("GroupeId")
                        .HasColumnName("groupeId")
                        .HasColumnType("int");

                    // ProviderAccountIdxId is a required int referring to ProviderAccount.Id, so
                    // each row must name an existing account.
                    b.Property<int>("ProviderAccountIdxId")
                        .HasColumnName("providerAccountIdxId");

                    b.HasKey("Id");

                    b.HasIndex("GroupeId");

                    b.HasIndex("ProviderAccountIdxId");

                    b.ToTable("groupes_IDX");
                });

            // GroupesMembres pairs a group with a member. Both relationships cascade, so deleting
            // either the group or the member removes the pairing rows.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.GroupesMembres", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    b.Property<int>("GroupeId")
                        .HasColumnName("groupeId")
                        .HasColumnType("int");

                    // MembreId holds a Membres.Code value, varchar(100), matching that key.
                    b.Property<string>("MembreId")
                        .HasColumnName("membreId")
                        .HasMaxLength(100)
                        .IsUnicode(false);

                    b.HasKey("Id");

                    b.HasIndex("GroupeId");

                    b.HasIndex("MembreId");

                    b.ToTable("groupes_membres");
                });

            // This table has a long IDENTITY key and no relationships in this model. Its FirmCode
            // and ProviderId columns are stored by value without database checks.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.ImmoClientCodes", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<byte?>("Active");

                    b.Property<string>("ClientCode")
                        .IsRequired()
                        .HasMaxLength(20)
                        .IsUnicode(false);

                    b.Property<string>("ClientToken")
                        .HasColumnName("clientToken")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    // DateCreate is non-nullable and has the default getdate(). A row inserted
                    // with DateCreate left at default(DateTime) gets the database server's current
                    // local time, while a value set explicitly is kept.
                    b.Property<DateTime>("DateCreate")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("DATE_CREATE")
                        .HasColumnType("datetime")
                        .HasDefaultValueSql("(getdate())");

                    b.Property<string>("FirmCode")
                        .HasColumnName("firmCode")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    // Active and GetTransactions are nullable bytes, so NULL, 0 and other values
                    // up to 255 are all distinct.
                    b.Property<byte?>("GetTransactions");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(80)
                        .IsUnicode(false);

                    // ProviderId is a required long with no default and no relationship here, so
                    // an unset value is stored as 0. The database does not check that value
                    // against Dataproviders.
                    b.Property<long>("ProviderId");

                    b.HasKey("Id");

                    b.ToTable("ImmoClientCodes");
                });

            // Log rows each have a long IDENTITY key. Exception and Message have no maximum
            // length, so they map to varchar(max), while the other text fields are capped at 255.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.ImmoLogs", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    // Date is a nullable datetime with no default, so a log row saved without a
                    // date stores NULL.
                    b.Property<DateTime?>("Date")
                        .HasColumnType("datetime");

                    b.Property<string>("Exception")
                        .IsUnicode(false);

                    b.Property<string>("FirmId")
                        .HasMaxLength(255)
                        .IsUnicode(false);

                    b.Property<string>("InscriptionId")
                        .HasMaxLength(255)
                        .IsUnicode(false);

                    b.Property<string>("Level")
                        .HasMaxLength(255)
                        .IsUnicode(false);

                    b.Property<string>("Logger")
                        .HasMaxLength(255)
                        .IsUnicode(false);

                    b.Property<string>("MemberId")
                        .HasMaxLength(255)
                        .IsUnicode(false);

                    b.Property<string>("Message")
                        .IsUnicode(false);

                    b.Property<string>("OfficeId")
                        .HasMaxLength(255)
                        .IsUnicode(false);

                    b.Property<string>("Thread")
                        .HasMaxLength(255)
                        .IsUnicode(false);

                    // UpdateId is the optional foreign key to Updates.IdUpdate. Deleting an
                    // Updates row deletes the log rows that point at it, and rows with NULL
                    // UpdateId belong to no update.
                    b.Property<int?>("UpdateId");

                    b.HasKey("Id");

                    b.HasIndex("UpdateId");

                    b.ToTable("ImmoLogs");
                });

            // Inscriptions is keyed by the string NoInscription and has a database-assigned Id as
            // its unique alternate key. It refers to Membres, Bureaux, Municipalites,
            // Dataproviders and SousRegions. CaracteristiquesInscription, ListingMedia, Photos and
            // Remarques rows depend on it and are deleted with it.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Inscriptions", b =>
                {
                    // The key is varchar(100). Every table that refers to it uses the same width,
                    // which the foreign keys require.
                    b.Property<string>("NoInscription")
                        .HasColumnName("NO_INSCRIPTION")
                        .HasMaxLength(100)
                        .IsUnicode(false);

                    // Actif is int? with database default 1 and ValueGeneratedOnAdd, so EF omits
                    // it from the INSERT while it is null. A new row inserted with Actif null
                    // therefore stores 1, and NULL can be written only by a later update.
                    b.Property<int?>("Actif")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("ACTIF")
                        .HasDefaultValueSql("((1))");

                    b.Property<string>("AdresseProprietaire1")
                        .HasColumnName("ADRESSE_PROPRIETAIRE_1")
                        .HasMaxLength(80)
                        .IsUnicode(false);

                    b.Property<string>("AdresseProprietaire2")
                        .HasColumnName("ADRESSE_PROPRIETAIRE_2")
                        .HasMaxLength(80)
                        .IsUnicode(false);

                    b.Property<string>("Age")
                        .HasColumnName("AGE")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    b.Property<string>("Agent1TypeDivulInteret")
                        .HasColumnName("AGENT1_TYPE_DIVUL_INTERET")
                        .HasMaxLength(10)
                        .IsUnicode(false);

                    b.Property<string>("Agent2TypeDivulInteret")
                        .HasColumnName("AGENT2_TYPE_DIVUL_INTERET")
                        .HasMaxLength(10)
                        .IsUnicode(false);

                    b.Property<string>("Agent3TypeDivulInteret")
                        .HasColumnName("AGENT3_TYPE_DIVUL_INTERET")
                        .HasMaxLength(10)
                        .IsUnicode(false);

                    b.Property<string>("Agent4TypeDivulInteret")
                        .HasColumnName("AGENT4_TYPE_DIVUL_INTERET")
                        .HasMaxLength(10)
                        .IsUnicode(false);

                    // AgentInscripteur1 is varchar(100) to match Membres.Code, since it is the
                    // foreign key to that table. AgentInscripteur2 to 4 are varchar(50) with no
                    // relationship, so the database checks only the first one.
                    b.Property<string>("AgentInscripteur1")
                        .HasColumnName("AGENT_INSCRIPTEUR_1")
                        .HasMaxLength(100)
                        .IsUnicode(false);

                    b.Property<string>("AgentInscripteur2")
                        .HasColumnName("AGENT_INSCRIPTEUR_2")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    b.Property<string>("AgentInscripteur3")
                        .HasColumnName("AGENT_INSCRIPTEUR_3")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    b.Property<string>("AgentInscripteur4")
                        .HasColumnName("AGENT_INSCRIPTEUR_4")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    // Each double? maps to SQL Server float, which stores binary approximations.
                    // For example, 0.1 + 0.2 reads back as 0.30000000000000004, so exact equality
                    // tests on these columns can fail.
                    b.Property<double?>("AireAuSol")
                        .HasColumnName("AIRE_AU_SOL");

                    b.Property<double?>("AireHabitable")
                        .HasColumnName("AIRE_HABITABLE");

                    b.Property<string>("AncienNoInscription")
                        .HasColumnName("ANCIEN_NO_INSCRIPTION")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    b.Property<double?>("AncienPrix")
                        .HasColumnName("ANCIEN_PRIX");

                    b.Property<double?>("AncienPrixLocation")
                        .HasColumnName("ANCIEN_PRIX_LOCATION");

                    b.Property<int?>("AnneeCertificatLocalisation")
                        .HasColumnName("ANNEE_CERTIFICAT_LOCALISATION");

                    b.Property<string>("AnneeConstruction")
                        .HasColumnName("ANNEE_CONSTRUCTION")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    b.Property<string>("AnneeEvaluation")
                        .HasColumnName("ANNEE_EVALUATION")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    // AnneeMoisEcheanceBail holds at most six characters, so a longer value is
                    // rejected at save time.
                    b.Property<string>("AnneeMoisEcheanceBail")
                        .HasColumnName("ANNEE_MOIS_ECHEANCE_BAIL")
                        .HasMaxLength(6)
                        .IsUnicode(false);

                    b.Property<int?>("AnneePlanArpentage")
                        .HasColumnName("ANNEE_PLAN_ARPENTAGE");

                    b.Property<string>("Appartement")
                        .HasColumnName("APPARTEMENT")
                        .HasMaxLength(100)
                        .IsUnicode(false);

                    // AutresRevenusBrut is int?, so only whole numbers are stored, and a
                    // fractional value must be rounded by the caller before it is assigned.
                    b.Property<int?>("AutresRevenusBrut")
                        .HasColumnName("AUTRES_REVENUS_BRUT");

                    // BureauInscripteur1 is varchar(100) to match Bureaux.Code, since it is the
                    // foreign key to that table. The other three office columns are varchar(50)
                    // and are not linked.
                    b.Property<string>("BureauInscripteur1")
                        .HasColumnName("BUREAU_INSCRIPTEUR_1")
                        .HasMaxLength(100)
                        .IsUnicode(false);

                    b.Property<string>("BureauInscripteur2")
                        .HasColumnName("BUREAU_INSCRIPTEUR_2")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    b.Property<string>("BureauInscripteur3")
                        .HasColumnName("BUREAU_INSCRIPTEUR_3")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    b.Property<string>("BureauInscripteur4")
                        .HasColumnName("BUREAU_INSCRIPTEUR_4")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    b.Property<string>("BureauInscriteur4")
                        .HasColumnName("BUREAU_INSCRITEUR_4")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    b.Property<string>("Cadastre")
                        .HasColumnName("CADASTRE")
                        .HasMaxLength(40)
                        .IsUnicode(false);

                    // CategoriePropriete is limited to 10 characters here, although the
                    // GenresProprietes table stores the same-named column with 30.
                    b.Property<string>("CategoriePropriete")
                        .HasColumnName("CATEGORIE_PROPRIETE")
                        .HasMaxLength(10)
                        .IsUnicode(false);

                    b.Property<string>("ChampInutilise1")
                        .HasColumnName("CHAMP_INUTILISE_1")
                        .HasMaxLength(10)
                        .IsUnicode(false);

                    b.Property<string>("ChampInutilise2")
                        .HasColumnName("CHAMP_INUTILISE_2")
                        .HasMaxLength(10)
                        .IsUnicode(false);

                    b.Property<string>("Clef")
                        .HasColumnName("CLEF")
                        .HasMaxLength(10)
                        .IsUnicode(false);

                    b.Property<string>("CodeAnneeConstruction")
                        .HasColumnName("CODE_ANNEE_CONSTRUCTION")
                        .HasMaxLength(10)
                        .IsUnicode(false);

                    b.Property<string>("CodeDeclarationVendeur")
                        .HasColumnName("CODE_DECLARATION_VENDEUR")
                        .HasMaxLength(10)
                        .IsUnicode(false);

                    b.Property<string>("CodeLangueInscription")
                        .HasColumnName("CODE_LANGUE_INSCRIPTION")
                        .HasMaxLength(10)
                        .IsUnicode(false);

                    b.Property<string>("CodeNbUnitesTotal")
                        .HasColumnName("CODE_NB_UNITES_TOTAL")
                        .HasMaxLength(10)
                        .IsUnicode(false);

                    b.Property<string>("CodePostal")
                        .HasColumnName("CODE_POSTAL")
                        .HasMaxLength(30)
                        .IsUnicode(false);

                    b.Property<string>("CodeRendezVous")
                        .HasColumnName("CODE_RENDEZ_VOUS")
                        .HasMaxLength(10)
                        .IsUnicode(false);

                    b.Property<string>("CodeStatut")
                        .HasColumnName("CODE_STATUT")
                        .HasMaxLength(10)
                        .IsUnicode(false);

                    b.Property<string>("CrcPhoto")
                        .HasColumnName("CRC_PHOTO")
                        .HasMaxLength(255)
                        .IsUnicode(false);

                    // The date columns of this table all map to nullable datetime. Each therefore
                    // accepts NULL and values from 1753 on, with about 3 ms precision.
                    b.Property<DateTime?>("DateActeVente")
                        .HasColumnName("DATE_ACTE_VENTE")
                        .HasColumnType("datetime");

                    b.Property<DateTime?>("DateChangementPrix")
                        .HasColumnName("DATE_CHANGEMENT_PRIX")
                        .HasColumnType("datetime");

                    b.Property<DateTime?>("DateCreate")
                        .HasColumnName("DATE_CREATE")
                        .HasColumnType("datetime");

                    b.Property<DateTime?>("DateExpiration")
                        .HasColumnName("DATE_EXPIRATION")
                        .HasColumnType("datetime");

                    b.Property<DateTime?>("DateFinBail")
                        .HasColumnName("DATE_FIN_BAIL")
                        .HasColumnType("datetime");

                    b.Property<DateTime?>("DateInscription")
                        .HasColumnName("DATE_INSCRIPTION")
                        .HasColumnType("datetime");

                    b.Property<DateTime?>("DateModif")
                        .HasColumnName("DATE_MODIF")
                        .HasColumnType("datetime");

                    b.Property<DateTime?>("DateModifEnr")
                        .HasColumnName("DATE_MODIF_ENR")
                        .HasColumnType("datetime");

                    b.Property<DateTime?>("DateOccupation")
                        .HasColumnName("DATE_OCCUPATION")
                        .HasColumnType("datetime");

                    b.Property<DateTime?>("DatePromesseAchatCond")
                        .HasColumnName("DATE_PROMESSE_ACHAT_COND")
                        .HasColumnType("datetime");

                    b.Property<DateTime?>("DateUpdate")
                        .HasColumnName("DATE_UPDATE")
                        .HasColumnType("datetime");

                    b.Property<DateTime?>("DateVente")
                        .HasColumnName("DATE_VENTE")
                        .HasColumnType("datetime");

                    b.Property<string>("DelaiActeVenteAnglais")
                        .HasColumnName("DELAI_ACTE_VENTE_ANGLAIS")
                        .HasMaxLength(15)
                        .IsUnicode(false);

                    b.Property<string>("DelaiActeVenteFrancais")
                        .HasColumnName("DELAI_ACTE_VENTE_FRANCAIS")
                        .HasMaxLength(15)
                        .IsUnicode(false);

                    b.Property<string>("DelaiOccupationAnglais")
                        .HasColumnName("DELAI_OCCUPATION_ANGLAIS")
                        .HasMaxLength(15)
                        .IsUnicode(false);

                    b.Property<string>("DelaiOccupationFrancais")
                        .HasColumnName("DELAI_OCCUPATION_FRANCAIS")
                        .HasMaxLength(15)
                        .IsUnicode(false);

                    b.Property<int?>("DepensesTotExploitation")
                        .HasColumnName("DEPENSES_TOT_EXPLOITATION");

                    b.Property<string>("DescGenreEntr")
                        .HasColumnName("DESC_GENRE_ENTR")
                        .HasMaxLength(40)
                        .IsUnicode(false);

                    b.Property<string>("DescriptionEau")
                        .HasColumnName("DESCRIPTION_EAU")
                        .HasMaxLength(255)
                        .IsUnicode(false);

                    b.Property<string>("DescriptionTerrain")
                        .HasColumnName("DESCRIPTION_TERRAIN")
                        .HasMaxLength(255)
                        .IsUnicode(false);

                    b.Property<string>("DevisePrixDemande")
                        .HasColumnName("DEVISE_PRIX_DEMANDE")
                        .HasMaxLength(10)
                        .IsUnicode(false);

                    b.Property<string>("DevisePrixLocationDemande")
                        .HasColumnName("DEVISE_PRIX_LOCATION_DEMANDE")
                        .HasMaxLength(10)
                        .IsUnicode(false);

                    b.Property<string>("DimensionBatiment")
                        .HasColumnName("DIMENSION_BATIMENT")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    b.Property<string>("DimensionTerrain")
                        .HasColumnName("DIMENSION_TERRAIN")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    b.Property<string>("DirectionRue")
                        .HasColumnName("DIRECTION_RUE")
                        .HasMaxLength(255)
                        .IsUnicode(false);

                    // DisplayAddress is bool?, so the bit column can be true, false or NULL.
                    b.Property<bool?>("DisplayAddress")
                        .HasColumnName("DISPLAY_ADDRESS");

                    b.Property<string>("Egout")
                        .HasColumnName("EGOUT")
                        .HasMaxLength(255)
                        .IsUnicode(false);

                    b.Property<string>("EnOperDepuis")
                        .HasColumnName("EN_OPER_DEPUIS")
                        .HasMaxLength(6)
                        .IsUnicode(false);

                    // EvaluationMunicipale is a float, while its building and land parts below are
                    // ints. A total read back need not equal the sum of the parts.
                    b.Property<double?>("EvaluationMunicipale")
                        .HasColumnName("EVALUATION_MUNICIPALE");

                    b.Property<int?>("EvaluationMunicipaleBatiment")
                        .HasColumnName("EVALUATION_MUNICIPALE_BATIMENT");

                    b.Property<int?>("EvaluationMunicipaleTerrain")
                        .HasColumnName("EVALUATION_MUNICIPALE_TERRAIN");

                    b.Property<string>("ExclusAnglais")
                        .HasColumnName("EXCLUS_ANGLAIS")
                        .HasMaxLength(1000)
                        .IsUnicode(false);

                    b.Property<string>("ExclusFrancais")
                        .HasColumnName("EXCLUS_FRANCAIS")
                        .HasMaxLength(1000)
                        .IsUnicode(false);

                    b.Property<double?>("FacadeBatiment")
                        .HasColumnName("FACADE_BATIMENT");

                    b.Property<double?>("FacadePlanEau")
                        .HasColumnName("FACADE_PLAN_EAU");

                    b.Property<double?>("FacadeTerrain")
                        .HasColumnName("FACADE_TERRAIN");

                    b.Property<string>("FireplaceFuel")
                        .HasColumnName("FIREPLACE_FUEL")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    b.Property<string>("FireplaceTotal")
                        .HasColumnName("FIREPLACE_TOTAL")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    b.Property<string>("FireplaceType")
                        .HasColumnName("FIREPLACE_TYPE")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    b.Property<string>("Fondation")
                        .HasColumnName("FONDATION")
                        .HasMaxLength(255)
                        .IsUnicode(false);

                    b.Property<string>("FrequencePrixLocation")
                        .HasColumnName("FREQUENCE_PRIX_LOCATION")
                        .HasMaxLength(10)
                        .IsUnicode(false);

                    b.Property<int?>("Garage")
                        .HasColumnName("GARAGE");

                    b.Property<string>("GenreBail")
                        .HasColumnName("GENRE_BAIL")
                        .HasMaxLength(10)
                        .IsUnicode(false);

                    // GenrePropriete uses the same width as the GenresProprietes key, but no
                    // relationship links the two, so the database accepts values absent from that
                    // table.
                    b.Property<string>("GenrePropriete")
                        .HasColumnName("GENRE_PROPRIETE")
                        .HasMaxLength(30)
                        .IsUnicode(false);

                    b.Property<string>("GenreRetribution")
                        .HasColumnName("GENRE_RETRIBUTION")
                        .HasMaxLength(10)
                        .IsUnicode(false);

                    // Id is an IDENTITY column made unique by the alternate key. The primary key
                    // and every foreign key that points at this table use NoInscription.
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<string>("InclusAnglais")
                        .HasColumnName("INCLUS_ANGLAIS")
                        .HasMaxLength(1000)
                        .IsUnicode(false);

                    b.Property<string>("InclusFrancais")
                        .HasColumnName("INCLUS_FRANCAIS")
                        .HasMaxLength(1000)
                        .IsUnicode(false);

                    // The Ind columns are varchar(1), so each holds exactly one character or NULL,
                    // and a two-character value fails at save time.
                    b.Property<string>("IndAdresseSurInternet")
                        .HasColumnName("IND_ADRESSE_SUR_INTERNET")
                        .HasMaxLength(1)
                        .IsUnicode(false);

                    b.Property<string>("IndCertificatLocalisation")
                        .HasColumnName("IND_CERTIFICAT_LOCALISATION")
                        .HasMaxLength(1)
                        .IsUnicode(false);

                    b.Property<string>("IndClauseRestrictive")
                        .HasColumnName("IND_CLAUSE_RESTRICTIVE")
                        .HasMaxLength(1)
                        .IsUnicode(false);

                    b.Property<string>("IndEchangePossible")
                        .HasColumnName("IND_ECHANGE_POSSIBLE")
                        .HasMaxLength(1)
                        .IsUnicode(false);

                    b.Property<string>("IndFranchise")
                        .HasColumnName("IND_FRANCHISE")
                        .HasMaxLength(1)
                        .IsUnicode(false);

                    b.Property<string>("IndInternet")
                        .HasColumnName("IND_INTERNET")
                        .HasMaxLength(1)
                        .IsUnicode(false);

                    b.Property<string>("IndIrregulierBatiment")
                        .HasColumnName("IND_IRREGULIER_BATIMENT")
                        .HasMaxLength(1)
                        .IsUnicode(false);

                    b.Property<string>("IndIrregulierTerrain")
                        .HasColumnName("IND_IRREGULIER_TERRAIN")
                        .HasMaxLength(1)
                        .IsUnicode(false);

                    b.Property<string>("IndOptRenouvBail")
                        .HasColumnName("IND_OPT_RENOUV_BAIL")
                        .HasMaxLength(1)
                        .IsUnicode(false);

                    b.Property<string>("IndPlanArpentage")
                        .HasColumnName("IND_PLAN_ARPENTAGE")
                        .HasMaxLength(1)
                        .IsUnicode(false);

                    b.Property<string>("IndPromesseAchatCond")
                        .HasColumnName("IND_PROMESSE_ACHAT_COND")
                        .HasMaxLength(1)
                        .IsUnicode(false);

                    b.Property<string>("IndRepriseFinance")
                        .HasColumnName("IND_REPRISE_FINANCE")
                        .HasMaxLength(1)
                        .IsUnicode(false);

                    b.Property<string>("IndTaxesPrixDemande")
                        .HasColumnName("IND_TAXES_PRIX_DEMANDE")
                        .HasMaxLength(1)
                        .IsUnicode(false);

                    b.Property<string>("IndTaxesPrixLocationDemande")
                        .HasColumnName("IND_TAXES_PRIX_LOCATION_DEMANDE")
                        .HasMaxLength(1)
                        .IsUnicode(false);

                    b.Property<string>("IndTitrePropriete")
                        .HasColumnName("IND_TITRE_PROPRIETE")
                        .HasMaxLength(1)
                        .IsUnicode(false);

                    b.Property<string>("IndVenteSansGarentieLegale")
                        .HasColumnName("IND_VENTE_SANS_GARENTIE_LEGALE")
                        .HasMaxLength(1)
                        .IsUnicode(false);

                    b.Property<string>("InfoRendezVous")
                        .HasColumnName("INFO_RENDEZ_VOUS")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    // Latitude and Longitude are stored as text of up to 50 characters, so numeric
                    // filtering or sorting needs a conversion.
                    b.Property<string>("Latitude")
                        .HasColumnName("LATITUDE")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    b.Property<string>("Longitude")
                        .HasColumnName("LONGITUDE")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    b.Property<string>("Matricule")
                        .HasColumnName("MATRICULE")
                        .HasMaxLength(24)
                        .IsUnicode(false);

                    b.Property<string>("MlsId")
                        .HasColumnName("MLS_ID")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    b.Property<string>("MlsName")
                        .HasColumnName("MLS_NAME")
                        .HasMaxLength(120)
                        .IsUnicode(false);

                    // MunCode is the optional foreign key to Municipalites.Code, varchar(20) to
                    // match that key. Deleting the municipality sets it to NULL in the database.
                    b.Property<string>("MunCode")
                        .HasColumnName("MUN_CODE")
                        .HasMaxLength(20)
                        .IsUnicode(false);

                    b.Property<int?>("NbChambres")
                        .HasColumnName("NB_CHAMBRES");

                    b.Property<int?>("NbChambresHorsSol")
                        .HasColumnName("NB_CHAMBRES_HORS_SOL");

                    b.Property<int?>("NbChambresSousSol")
                        .HasColumnName("NB_CHAMBRES_SOUS_SOL");

                    b.Property<int?>("NbChauffeEauLoue")
                        .HasColumnName("NB_CHAUFFE_EAU_LOUE");

                    b.Property<int?>("NbChauffeEauTotal")
                        .HasColumnName("NB_CHAUFFE_EAU_TOTAL");

                    b.Property<string>("NbEtage")
                        .HasColumnName("NB_ETAGE")
                        .HasMaxLength(10)
                        .IsUnicode(false);

                    b.Property<int?>("NbEtages")
                        .HasColumnName("NB_ETAGES");

                    b.Property<int?>("NbPieces")
                        .HasColumnName("NB_PIECES");

                    // NbSallesBains is a double?, unlike the other counts around it, so fractional
                    // values such as 1.5 can be stored.
                    b.Property<double?>("NbSallesBains")
                        .HasColumnName("NB_SALLES_BAINS");

                    b.Property<int?>("NbSallesEau")
                        .HasColumnName("NB_SALLES_EAU");

                    b.Property<int?>("NbUnitesTotal")
                        .HasColumnName("NB_UNITES_TOTAL");

                    b.Property<string>("Niveau")
                        .HasColumnName("NIVEAU")
                        .HasMaxLength(10)
                        .IsUnicode(false);

                    b.Property<string>("NoCasier")
                        .HasColumnName("NO_CASIER")
                        .HasMaxLength(10)
                        .IsUnicode(false);

                    b.Property<string>("NoCiviqueDebut")
                        .HasColumnName("NO_CIVIQUE_DEBUT")
                        .HasMaxLength(20)
                        .IsUnicode(false);

                    b.Property<string>("NoCiviqueFin")
                        .HasColumnName("NO_CIVIQUE_FIN")
                        .HasMaxLength(20)
                        .IsUnicode(false);

                    b.Property<string>("NoContratCourtage")
                        .HasColumnName("NO_CONTRAT_COURTAGE")
                        .HasMaxLength(15)
                        .IsUnicode(false);

                    b.Property<string>("NoStationnement")
                        .HasColumnName("NO_STATIONNEMENT")
                        .HasMaxLength(10)
                        .IsUnicode(false);

                    b.Property<string>("NomDuParc")
                        .HasColumnName("NOM_DU_PARC")
                        .HasMaxLength(30)
                        .IsUnicode(false);

                    b.Property<string>("NomFichierPhoto")
                        .HasColumnName("NOM_FICHIER_PHOTO")
                        .HasMaxLength(255)
                        .IsUnicode(false);

                    b.Property<string>("NomPlanEau")
                        .HasColumnName("NOM_PLAN_EAU")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    b.Property<string>("NomProprietaire1")
                        .HasColumnName("NOM_PROPRIETAIRE_1")
                        .HasMaxLength(60)
                        .IsUnicode(false);

                    b.Property<string>("NomProprietaire2")
                        .HasColumnName("NOM_PROPRIETAIRE_2")
                        .HasMaxLength(60)
                        .IsUnicode(false);

                    b.Property<string>("NomRueComplet")
                        .HasColumnName("NOM_RUE_COMPLET")
                        .HasMaxLength(100)
                        .IsUnicode(false);

                    b.Property<int?>("NonMls")
                        .HasColumnName("NON_MLS");

                    b.Property<string>("NoteTaxe")
                        .HasColumnName("NOTE_TAXE")
                        .HasMaxLength(40)
                        .IsUnicode(false);

                    b.Property<DateTime?>("OpenHouseDate")
                        .HasColumnName("OPEN_HOUSE_DATE")
                        .HasColumnType("datetime");

                    b.Property<string>("OpenHouseDebut")
                        .HasColumnName("OPEN_HOUSE_DEBUT")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    // OpenHouseEnd has no HasColumnName, so its column is named OpenHouseEnd,
                    // unlike the upper-case names around it.
                    b.Property<DateTime?>("OpenHouseEnd")
                        .HasColumnType("datetime");

                    b.Property<string>("OpenHouseFin")
                        .HasColumnName("OPEN_HOUSE_FIN")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    b.Property<int?>("PerteVacancesMauvCreances")
                        .HasColumnName("PERTE_VACANCES_MAUV_CREANCES");

                    // Photo maps to SQL Server's image type, which holds binary data. As an
                    // ordinary mapped property it is read with every query that loads whole
                    // Inscriptions entities.
                    b.Property<byte[]>("Photo")
                        .HasColumnName("PHOTO")
                        .HasColumnType("image");

                    b.Property<string>("PoolFeatures")
                        .HasColumnName("POOL_FEATURES")
                        .HasMaxLength(200)
                        .IsUnicode(false);

                    b.Property<string>("PoolType")
                        .HasColumnName("POOL_TYPE")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    b.Property<int?>("PosteTel2Proprietaire1")
                        .HasColumnName("POSTE_TEL2_PROPRIETAIRE_1");

                    b.Property<int?>("PosteTel2Proprietaire2")
                        .HasColumnName("POSTE_TEL2_PROPRIETAIRE_2");

                    b.Property<int?>("PourcQuotePart")
                        .HasColumnName("POURC_QUOTE_PART");

                    b.Property<string>("PresDe")
                        .HasColumnName("PRES_DE")
                        .HasMaxLength(60)
                        .IsUnicode(false);

                    b.Property<double?>("PrixDemande")
                        .HasColumnName("PRIX_DEMANDE");

                    b.Property<double?>("PrixLocationDemande")
                        .HasColumnName("PRIX_LOCATION_DEMANDE");

                    b.Property<double?>("ProfondeurBatiment")
                        .HasColumnName("PROFONDEUR_BATIMENT");

                    b.Property<double?>("ProfondeurTerrain")
                        .HasColumnName("PROFONDEUR_TERRAIN");

                    // ProviderId is the optional foreign key to Dataproviders.Id, long? to match
                    // that key, and indexed below.
                    b.Property<long?>("ProviderId")
                        .HasColumnName("providerId");

                    b.Property<bool?>("QrCode")
                        .HasColumnName("QR_CODE");

                    b.Property<string>("QuartrCode")
                        .HasColumnName("QUARTR_CODE")
                        .HasMaxLength(10)
                        .IsUnicode(false);

                    b.Property<string>("RaisonSociale")
                        .HasColumnName("RAISON_SOCIALE")
                        .HasMaxLength(40)
                        .IsUnicode(false);

                    b.Property<string>("RetributionVendeur")
                        .HasColumnName("RETRIBUTION_VENDEUR")
                        .HasMaxLength(30)
                        .IsUnicode(false);

                    b.Property<string>("RevExt1")
                        .HasColumnName("REV_EXT_1")
                        .HasMaxLength(100)
                        .IsUnicode(false);

                    b.Property<string>("RevExt2")
                        .HasColumnName("REV_EXT_2")
                        .HasMaxLength(100)
                        .IsUnicode(false);

                    b.Property<string>("RevExt3")
                        .HasColumnName("REV_EXT_3")
                        .HasMaxLength(100)
                        .IsUnicode(false);

                    b.Property<string>("RevInt1")
                        .HasColumnName("REV_INT_1")
                        .HasMaxLength(100)
                        .IsUnicode(false);

                    b.Property<string>("RevInt2")
                        .HasColumnName("REV_INT_2")
                        .HasMaxLength(100)
                        .IsUnicode(false);

                    b.Property<string>("RevInt3")
                        .HasColumnName("REV_INT_3")
                        .HasMaxLength(100)
                        .IsUnicode(false);

                    b.Property<int?>("RevenusAnNetAvantServDette")
                        .HasColumnName("REVENUS_AN_NET_AVANT_SERV_DETTE");

                    b.Property<int?>("RevenusAnPotentiels")
                        .HasColumnName("REVENUS_AN_POTENTIELS");

                    b.Property<int?>("RevenusLocationAnPotentiels")
                        .HasColumnName("REVENUS_LOCATION_AN_POTENTIELS");

                    b.Property<int?>("SecteurCode")
                        .HasColumnName("SECTEUR_CODE");

                    b.Property<int?>("ServiceDette")
                        .HasColumnName("SERVICE_DETTE");

                    b.Property<string>("Services")
                        .HasColumnName("SERVICES")
                        .HasMaxLength(255)
                        .IsUnicode(false);

                    // SousRegionCode is the optional foreign key to SousRegions.Code, varchar(30)
                    // to match that key. Deleting the sous-région sets it to NULL in the database.
                    b.Property<string>("SousRegionCode")
                        .HasColumnName("SOUS_REGION_CODE")
                        .HasMaxLength(30)
                        .IsUnicode(false);

                    b.Property<string>("StateId")
                        .HasColumnName("STATE_ID")
                        .HasMaxLength(10)
                        .IsUnicode(false);

                    b.Property<string>("StationnementExt")
                        .HasColumnName("STATIONNEMENT_EXT")
                        .HasMaxLength(10)
                        .IsUnicode(false);

                    b.Property<string>("SubFolder")
                        .HasColumnName("SUB_FOLDER")
                        .HasMaxLength(100)
                        .IsUnicode(false);

                    b.Property<double?>("SuperficieTerrain")
                        .HasColumnName("SUPERFICIE_TERRAIN");

                    b.Property<string>("Tel1Proprietaire1")
                        .HasColumnName("TEL1_PROPRIETAIRE_1")
                        .HasMaxLength(20)
                        .IsUnicode(false);

                    b.Property<string>("Tel1Proprietaire2")
                        .HasColumnName("TEL1_PROPRIETAIRE_2")
                        .HasMaxLength(20)
                        .IsUnicode(false);

                    b.Property<string>("Tel2Proprietaire1")
                        .HasColumnName("TEL2_PROPRIETAIRE_1")
                        .HasMaxLength(20)
                        .IsUnicode(false);

                    b.Property<string>("Tel2Proprietaire2")
                        .HasColumnName("TEL2_PROPRIETAIRE_2")
                        .HasMaxLength(20)
                        .IsUnicode(false);

                    b.Property<string>("TelRendezVous")
                        .HasColumnName("TEL_RENDEZ_VOUS")
                        .HasMaxLength(20)
                        .IsUnicode(false);

                    b.Property<string>("TypeBail")
                        .HasColumnName("TYPE_BAIL")
                        .HasMaxLength(10)
                        .IsUnicode(false);

                    b.Property<string>("TypeBatiment")
                        .HasColumnName("TYPE_BATIMENT")
                        .HasMaxLength(10)
                        .IsUnicode(false);

                    b.Property<string>("TypeChauffage")
                        .HasColumnName("TYPE_CHAUFFAGE")
                        .HasMaxLength(255)
                        .IsUnicode(false);

                    b.Property<string>("TypeCopropriete")
                        .HasColumnName("TYPE_COPROPRIETE")
                        .HasMaxLength(10)
                        .IsUnicode(false);

                    b.Property<string>("TypePlanEau")
                        .HasColumnName("TYPE_PLAN_EAU")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    b.Property<string>("TypeRue")
                        .HasColumnName("TYPE_RUE")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    b.Property<string>("UmAireAuSol")
                        .HasColumnName("UM_AIRE_AU_SOL")
                        .HasMaxLength(10)
                        .IsUnicode(false);

                    b.Property<string>("UmAireHabitable")
                        .HasColumnName("UM_AIRE_HABITABLE")
                        .HasMaxLength(10)
                        .IsUnicode(false);

                    b.Property<string>("UmDimensionBatiment")
                        .HasColumnName("UM_DIMENSION_BATIMENT")
                        .HasMaxLength(10)
                        .IsUnicode(false);

                    b.Property<string>("UmDimensionTerrain")
                        .HasColumnName("UM_DIMENSION_TERRAIN")
                        .HasMaxLength(10)
                        .IsUnicode(false);

                    b.Property<string>("UmPrixDemande")
                        .HasColumnName("UM_PRIX_DEMANDE")
                        .HasMaxLength(10)
                        .IsUnicode(false);

                    b.Property<string>("UmPrixLocationDemande")
                        .HasColumnName("UM_PRIX_LOCATION_DEMANDE")
                        .HasMaxLength(10)
                        .IsUnicode(false);

                    b.Property<string>("UmSuperficieTerrain")
                        .HasColumnName("UM_SUPERFICIE_TERRAIN")
                        .HasMaxLength(10)
                        .IsUnicode(false);

                    b.Property<string>("UrlDescDetaillee")
                        .HasColumnName("URL_DESC_DETAILLEE")
                        .HasMaxLength(180)
                        .IsUnicode(false);

                    b.Property<string>("UrlVisiteVirtuelleAnglais")
                        .HasColumnName("URL_VISITE_VIRTUELLE_ANGLAIS")
                        .HasMaxLength(150)
                        .IsUnicode(false);

                    b.Property<string>("UrlVisiteVirtuelleFrancais")
                        .HasColumnName("URL_VISITE_VIRTUELLE_FRANCAIS")
                        .HasMaxLength(150)
                        .IsUnicode(false);

                    b.Property<int?>("Vedette")
                        .HasColumnName("VEDETTE");

                    b.Property<string>("Zonage")
                        .HasColumnName("ZONAGE")
                        .HasMaxLength(255)
                        .IsUnicode(false);

                    // NoInscription is the primary key, so each value may appear on only one row.
                    b.HasKey("NoInscription");

                    b.HasAlternateKey("Id");

                    // The indexes below cover the foreign-key columns AgentInscripteur1,
                    // BureauInscripteur1, MunCode, ProviderId and SousRegionCode. They also cover
                    // DateUpdate and Id, so filtering or ordering by any of these avoids reading
                    // the whole table.
                    b.HasIndex("AgentInscripteur1");

                    b.HasIndex("BureauInscripteur1");

                    b.HasIndex("DateUpdate");

                    b.HasIndex("Id");

                    b.HasIndex("MunCode");

                    // This unique index, named no_ins, is a separate database object over the same
                    // column as the primary key. Both reject a duplicate NoInscription.
                    b.HasIndex("NoInscription")
                        .IsUnique()
                        .HasName("no_ins");

                    b.HasIndex("ProviderId");

                    b.HasIndex("SousRegionCode");

                    b.ToTable("inscriptions");
                });

            // IusersImmoGroups has an int IDENTITY key and a required GroupeId linked to Groupes.
            // IuserId is a plain int that the database does not check.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.IusersImmoGroups", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<int>("GroupeId")
                        .HasColumnName("groupeId")
                        .HasColumnType("int");

                    b.Property<int>("IuserId")
                        .HasColumnName("iuserId");

                    b.HasKey("Id");

                    b.HasIndex("GroupeId");

                    b.ToTable("iusers_ImmoGroups");
                });

            // ListingMedia is keyed by (NoInscription, Seq), so each Seq can be used once per
            // Inscriptions row. Its database-assigned Id is an additional unique alternate key.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.ListingMedia", b =>
                {
                    b.Property<string>("NoInscription")
                        .HasColumnName("NO_INSCRIPTION")
                        .HasMaxLength(100)
                        .IsUnicode(false);

                    b.Property<int>("Seq")
                        .HasColumnName("SEQ");

                    // DateCreate and DateUpdate are non-nullable datetime with no default, so both
                    // must be set before saving. A value left at year 1 is rejected by SQL Server.
                    b.Property<DateTime>("DateCreate")
                        .HasColumnName("DATE_CREATE")
                        .HasColumnType("datetime");

                    b.Property<DateTime>("DateUpdate")
                        .HasColumnName("DATE_UPDATE")
                        .HasColumnType("datetime");

                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    // MediaType is a non-nullable byte, so an unset value is stored as 0 and the
                    // range is 0 to 255.
                    b.Property<byte>("MediaType");

                    // Url is varchar(500), so a longer address is rejected.
                    b.Property<string>("Url")
                        .HasMaxLength(500)
                        .IsUnicode(false);

                    b.HasKey("NoInscription", "Seq");

                    b.HasAlternateKey("Id");

                    b.HasIndex("Id");

                    b.ToTable("ListingMedia");
                });

            // MembrePresence has an int IDENTITY key and a one-to-one link to Membres through
            // MembreCode. The unique index on MembreCode allows at most one presence row per
            // member.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.MembrePresence", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    // ChangedDate defaults to getdate(). A row inserted with the property at
                    // default(DateTime) gets the server's current time, and an explicit value is
                    // kept.
                    b.Property<DateTime>("ChangedDate")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("datetime")
                        .HasDefaultValueSql("(getdate())");

                    // MembreCode is required and mapped to Membre_CODE. It is varchar(100) to
                    // match Membres.Code, which it references.
                    b.Property<string>("MembreCode")
                        .IsRequired()
                        .HasColumnName("Membre_CODE")
                        .HasMaxLength(100)
                        .IsUnicode(false);

                    // Pstatus is a non-nullable int with no default, so an unset value is stored
                    // as 0.
                    b.Property<int>("Pstatus")
                        .HasColumnName("PSTATUS");

                    b.HasKey("Id");

                    // Making this index unique turns the one-to-one into a database rule: a second
                    // presence row for the same MembreCode violates the index.
                    b.HasIndex("MembreCode")
                        .IsUnique();

                    b.ToTable("MembrePresence");
                });

            // Membres is keyed by the string Code and has a database-assigned Id as its unique
            // alternate key. It refers to Bureaux through BurCode and to Dataproviders through
            // ProviderId. Deleting a member cascades to GroupesMembres and MembrePresence, and
            // Inscriptions.AgentInscripteur1 holds its Code.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Membres", b =>
                {
                    b.Property<string>("Code")
                        .HasColumnName("CODE")
                        .HasMaxLength(100)
                        .IsUnicode(false);

                    // Actif follows the same rule as Inscriptions.Actif: a null value on insert is
                    // omitted from the INSERT, so the row stores 1.
                    b.Property<int?>("Actif")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("ACTIF")
                        .HasDefaultValueSql("((1))");

                    b.Property<byte?>("AlwaysShow");

                    // BirthDate maps to date, so only the day is kept; for example, a value of
                    // 1990-05-04 13:20 is stored as 1990-05-04.
                    b.Property<DateTime?>("BirthDate")
                        .HasColumnType("date");

                    b.Property<string>("BurCode")
                        .HasColumnName("BUR_CODE")
                        .HasMaxLength(100)
                        .IsUnicode(false);

                    // CodeLangue is one character here, while Remarques uses a ten-character
                    // CodeLangue.
                    b.Property<string>("CodeLangue")
                        .HasColumnName("CODE_LANGUE")
                        .HasMaxLength(1)
                        .IsUnicode(false);

                    b.Property<string>("Courriel")
                        .HasColumnName("COURRIEL")
                        .HasMaxLength(150)
                        .IsUnicode(false);

                    b.Property<string>("CrcPhoto")
                        .HasColumnName("CRC_PHOTO")
                        .HasMaxLength(255)
                        .IsUnicode(false);

                    b.Property<DateTime?>("DateCreate")
                        .HasColumnName("DATE_CREATE")
                        .HasColumnType("datetime");

                    b.Property<DateTime?>("DateModifEnr")
                        .HasColumnName("DATE_MODIF_ENR")
                        .HasColumnType("datetime");

                    b.Property<DateTime?>("DateModification")
                        .HasColumnName("DATE_MODIFICATION")
                        .HasColumnType("datetime");

                    b.Property<DateTime?>("DateUpdate")
                        .HasColumnName("DATE_UPDATE")
                        .HasColumnType("datetime");

                    // DescriptionEn and DescriptionFr have no length limit and no
                    // IsUnicode(false), so they map to nvarchar(max).
                    b.Property<string>("DescriptionEn");

                    b.Property<string>("DescriptionFr");

                    b.Property<int?>("Garde")
                        .HasColumnName("GARDE");

                    b.Property<int?>("GroupeId")
                        .HasColumnName("GROUPE_ID");

                    b.Property<DateTime?>("HireDate")
                        .HasColumnType("date");

                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    // Instagram is nvarchar(30), while Twitter further down is varchar(200). The
                    // two accept different lengths and character sets.
                    b.Property<string>("Instagram")
                        .HasMaxLength(30);

                    b.Property<string>("NoCertificat")
                        .HasColumnName("NO_CERTIFICAT")
                        .HasMaxLength(15)
                        .IsUnicode(false);

                    b.Property<string>("Nom")
                        .HasColumnName("NOM")
                        .HasMaxLength(40)
                        .IsUnicode(false);

                    b.Property<string>("NomFichierPhoto")
                        .HasColumnName("NOM_FICHIER_PHOTO")
                        .HasMaxLength(255)
                        .IsUnicode(false);

                    b.Property<int?>("NonMls")
                        .HasColumnName("NON_MLS");

                    // Photo maps to the image type and, as a mapped property, is read with every
                    // full Membres entity that is loaded.
                    b.Property<byte[]>("Photo")
                        .HasColumnName("PHOTO")
                        .HasColumnType("image");

                    b.Property<byte?>("PhotoOverride");

                    b.Property<string>("PhotoUrl")
                        .HasColumnName("PHOTO_URL")
                        .HasMaxLength(255)
                        .IsUnicode(false);

                    b.Property<string>("Prenom")
                        .HasColumnName("PRENOM")
                        .HasMaxLength(40)
                        .IsUnicode(false);

                    // Presence is a column on this table, separate from MembrePresence.Pstatus.
                    // The database keeps no link between the two values.
                    b.Property<int?>("Presence")
                        .HasColumnName("PRESENCE");

                    // ProviderCode is nvarchar(255), since IsUnicode(false) is not applied.
                    b.Property<string>("ProviderCode")
                        .HasMaxLength(255);

                    b.Property<long?>("ProviderId")
                        .HasColumnName("providerId");

                    b.Property<string>("Sexe")
                        .HasColumnName("SEXE")
                        .HasMaxLength(10)
                        .IsUnicode(false);

                    b.Property<string>("SiteWeb")
                        .HasColumnName("SITE_WEB")
                        .HasMaxLength(150)
                        .IsUnicode(false);

                    b.Property<string>("SubFolder")
                        .HasColumnName("SUB_FOLDER")
                        .HasMaxLength(100)
                        .IsUnicode(false);

                    b.Property<string>("Telephone1")
                        .HasColumnName("TELEPHONE_1")
                        .HasMaxLength(20)
                        .IsUnicode(false);

                    b.Property<string>("Telephone2")
                        .HasColumnName("TELEPHONE_2")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    b.Property<string>("TelephoneFax")
                        .HasColumnName("TELEPHONE_FAX")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    // ThirdPartyId is mapped to the column ThirdPartyID and is varchar(40).
                    b.Property<string>("ThirdPartyId")
                        .HasColumnName("ThirdPartyID")
                        .HasMaxLength(40)
                        .IsUnicode(false);

                    b.Property<string>("TitreProfessionnel")
                        .HasColumnName("TITRE_PROFESSIONNEL")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    b.Property<string>("Twitter")
                        .HasMaxLength(200)
                        .IsUnicode(false);

                    b.Property<string>("TypeCertificat")
                        .HasColumnName("TYPE_CERTIFICAT")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    b.Property<int?>("Vedette")
                        .HasColumnName("VEDETTE");

                    b.HasKey("Code");

                    b.HasAlternateKey("Id");

                    b.HasIndex("BurCode");

                    b.HasIndex("Id");

                    b.HasIndex("ProviderId");

                    b.ToTable("membres");
                });

            // Municipalites is keyed by Code varchar(20) and has an IDENTITY Id as its alternate
            // key. Its optional RegionCode refers to Regions.Code, and deleting that region sets
            // RegionCode to NULL here.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Municipalites", b =>
                {
                    b.Property<string>("Code")
                        .HasColumnName("CODE")
                        .HasMaxLength(20)
                        .IsUnicode(false);

                    b.Property<DateTime?>("DateCreate")
                        .HasColumnName("DATE_CREATE")
                        .HasColumnType("datetime");

                    b.Property<DateTime?>("DateModifEnr")
                        .HasColumnName("DATE_MODIF_ENR")
                        .HasColumnType("datetime");

                    b.Property<DateTime?>("DateUpdate")
                        .HasColumnName("DATE_UPDATE")
                        .HasColumnType("datetime");

                    b.Property<string>("Description")
                        .HasColumnName("DESCRIPTION")
                        .HasMaxLength(120)
                        .IsUnicode(false);

                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    // RegionCode is varchar(30) to match Regions.Code, and indexed below for the
                    // relationship.
                    b.Property<string>("RegionCode")
                        .HasColumnName("REGION_CODE")
                        .HasMaxLength(30)
                        .IsUnicode(false);

                    b.HasKey("Code");

                    b.HasAlternateKey("Id");

                    b.HasIndex("Id");

                    b.HasIndex("RegionCode");

                    b.ToTable("municipalites");
                });

            // Photos is keyed by (NoInscription, Seq) like ListingMedia, and its rows are deleted
            // with their Inscriptions row.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Photos", b =>
                {
                    b.Property<string>("NoInscription")
                        .HasColumnName("NO_INSCRIPTION")
                        .HasMaxLength(100)
                        .IsUnicode(false);

                    b.Property<int>("Seq")
                        .HasColumnName("SEQ");

                    b.Property<string>("CodeDescriptionPhoto")
                        .HasColumnName("CODE_DESCRIPTION_PHOTO")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    b.Property<DateTime?>("DateCreate")
                        .HasColumnName("DATE_CREATE")
                        .HasColumnType("datetime");

                    b.Property<DateTime?>("DateModifEnr")
                        .HasColumnName("DATE_MODIF_ENR")
                        .HasColumnType("datetime");

                    b.Property<DateTime?>("DateModification")
                        .HasColumnName("DATE_MODIFICATION")
                        .HasColumnType("datetime");

                    b.Property<DateTime?>("DateUpdate")
                        .HasColumnName("DATE_UPDATE")
                        .HasColumnType("datetime");

                    b.Property<string>("DescriptionAnglaise")
                        .HasColumnName("DESCRIPTION_ANGLAISE")
                        .HasMaxLength(100)
                        .IsUnicode(false);

                    b.Property<string>("DescriptionFrancaise")
                        .HasColumnName("DESCRIPTION_FRANCAISE")
                        .HasMaxLength(100)
                        .IsUnicode(false);

                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<string>("NoVersion")
                        .HasColumnName("NO_VERSION")
                        .HasMaxLength(255)
                        .IsUnicode(false);

                    b.Property<string>("NomFichierPhoto")
                        .HasColumnName("NOM_FICHIER_PHOTO")
                        .HasMaxLength(255)
                        .IsUnicode(false);

                    b.Property<string>("PhotoUrl")
                        .HasColumnName("PHOTO_URL")
                        .HasMaxLength(255)
                        .IsUnicode(false);

                    b.Property<string>("SubFolder")
                        .HasColumnName("SUB_FOLDER")
                        .HasMaxLength(255)
                        .IsUnicode(false);

                    b.HasKey("NoInscription", "Seq");

                    b.HasAlternateKey("Id");

                    b.HasIndex("Id");

                    // This index on NomFichierPhoto lets photo rows be found by file name. It is
                    // not unique, so the same file name may appear on several rows.
                    b.HasIndex("NomFichierPhoto");

                    b.ToTable("photos");
                });

            // PlayersGroupes has an int IDENTITY key and a required GroupeId that cascades from
            // Groupes. PlayerId is a plain int that the database does not check.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.PlayersGroupes", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<int>("GroupeId")
                        .HasColumnName("groupeId")
                        .HasColumnType("int");

                    // LastUpdated is a non-nullable datetime with no default, so it must be set
                    // before saving.
                    b.Property<DateTime>("LastUpdated")
                        .HasColumnName("lastUpdated")
                        .HasColumnType("datetime");

                    b.Property<int>("PlayerId")
                        .HasColumnName("playerId")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    b.HasIndex("GroupeId");

                    b.ToTable("players_groupes");
                });

            // PresenceLog has no relationships. MemberCode is a required varchar(50), while
            // Membres.Code is varchar(100), so a member code longer than 50 characters cannot be
            // stored here.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.PresenceLog", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<string>("MemberCode")
                        .IsRequired()
                        .HasColumnName("MEMBER_CODE")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    b.Property<int?>("Status")
                        .HasColumnName("STATUS");

                    // Timestamp is an ordinary datetime column, not SQL Server rowversion, because
                    // the property is DateTime with column type datetime. EF does not use it for
                    // concurrency checks.
                    b.Property<DateTime>("Timestamp")
                        .HasColumnName("TIMESTAMP")
                        .HasColumnType("datetime");

                    b.HasKey("Id");

                    b.ToTable("presence_log");
                });

            // ProviderAccount has an int IDENTITY key in the lower-case column id, and
            // GroupesIdx.ProviderAccountIdxId refers to it.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.ProviderAccount", b =>
                {
                    b.Property<int>("Id")
                        .HasColumnName("id")
                        .ValueGeneratedOnAdd()
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<string>("AccountName")
                        .HasMaxLength(100)
                        .IsUnicode(false);

                    // Active and IsIdx are nullable bits, so each can be true, false or NULL.
                    b.Property<bool?>("Active");

                    b.Property<bool?>("IsIdx")
                        .HasColumnName("isIDX");

                    b.Property<string>("LoginUrl")
                        .HasMaxLength(255)
                        .IsUnicode(false);

                    b.Property<string>("Password")
                        .HasMaxLength(100)
                        .IsUnicode(false);

                    b.Property<string>("Provider")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    b.Property<string>("Username")
                        .HasMaxLength(100)
                        .IsUnicode(false);

                    b.HasKey("Id");

                    b.ToTable("ProviderAccount");
                });

            // Regions is keyed by Code varchar(30) and has an IDENTITY Id as its alternate key.
            // Deleting a region sets RegionCode to NULL in its Municipalites rows and deletes its
            // SousRegions rows. The database then sets SousRegionCode to NULL in the Inscriptions
            // rows of those sous-régions.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Regions", b =>
                {
                    b.Property<string>("Code")
                        .HasColumnName("CODE")
                        .HasMaxLength(30)
                        .IsUnicode(false);

                    b.Property<DateTime?>("DateCreate")
                        .HasColumnName("DATE_CREATE")
                        .HasColumnType("datetime");

                    b.Property<DateTime?>("DateModifEnr")
                        .HasColumnName("DATE_MODIF_ENR")
                        .HasColumnType("datetime");

                    b.Property<DateTime?>("DateUpdate")
                        .HasColumnName("DATE_UPDATE")
                        .HasColumnType("datetime");

                    b.Property<string>("DescriptionAnglaise")
                        .HasColumnName("DESCRIPTION_ANGLAISE")
                        .HasMaxLength(60)
                        .IsUnicode(false);

                    b.Property<string>("DescriptionEtendue")
                        .HasColumnName("DESCRIPTION_ETENDUE")
                        .HasMaxLength(60)
                        .IsUnicode(false);

                    b.Property<string>("DescriptionFrancaise")
                        .HasColumnName("DESCRIPTION_FRANCAISE")
                        .HasMaxLength(60)
                        .IsUnicode(false);

                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.HasKey("Code");

                    b.HasAlternateKey("Id");

                    b.HasIndex("Id");

                    b.ToTable("regions");
                });

            // Remarques rows hang off Inscriptions through NoInscription, use a four-part key, and
            // are deleted with their Inscriptions row.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Remarques", b =>
                {
                    b.Property<string>("NoInscription")
                        .HasColumnName("NO_INSCRIPTION")
                        .HasMaxLength(100)
                        .IsUnicode(false);

                    b.Property<int>("NoRemarque")
                        .HasColumnName("NO_REMARQUE");

                    b.Property<string>("CodeLangue")
                        .HasColumnName("CODE_LANGUE")
                        .HasMaxLength(10)
                        .IsUnicode(false);

                    b.Property<int>("OrdreAffichage")
                        .HasColumnName("ORDRE_AFFICHAGE");

                    b.Property<DateTime?>("DateCreate")
                        .HasColumnName("DATE_CREATE")
                        .HasColumnType("datetime");

                    b.Property<DateTime?>("DateModifEnr")
                        .HasColumnName("DATE_MODIF_ENR")
                        .HasColumnType("datetime");

                    b.Property<DateTime?>("DateUpdate")
                        .HasColumnName("DATE_UPDATE")
                        .HasColumnType("datetime");

                    b.Property<string>("IndInternet")
                        .HasColumnName("IND_INTERNET")
                        .HasMaxLength(1)
                        .IsUnicode(false);

                    b.Property<string>("IndSia")
                        .HasColumnName("IND_SIA")
                        .HasMaxLength(1)
                        .IsUnicode(false);

                    // Texte holds up to 2000 characters in varchar, so a longer text is rejected
                    // at save time.
                    b.Property<string>("Texte")
                        .HasColumnName("TEXTE")
                        .HasMaxLength(2000)
                        .IsUnicode(false);

                    // The four-part key lets one NoInscription and NoRemarque exist once per
                    // CodeLangue and OrdreAffichage. For example, (N1, 1, L1, 1) and (N1, 1, L2,
                    // 1) can coexist, but a second (N1, 1, L1, 1) fails.
                    b.HasKey("NoInscription", "NoRemarque", "CodeLangue", "OrdreAffichage");

                    // The index named ind covers three key columns but leaves out CodeLangue. It
                    // is not unique and serves lookups that do not name a language.
                    b.HasIndex("NoInscription", "NoRemarque", "OrdreAffichage")
                        .HasName("ind");

                    b.ToTable("remarques");
                });

            // Sellers has an int IDENTITY key and a required Name, and Groupes.SellerId refers to
            // its Id.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Sellers", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(255)
                        .IsUnicode(false);

                    b.HasKey("Id");

                    b.ToTable("Sellers");
                });

            // SousRegions is keyed by Code varchar(30) and has an IDENTITY Id as its alternate
            // key. Inscriptions.SousRegionCode refers to Code.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.SousRegions", b =>
                {
                    b.Property<string>("Code")
                        .HasColumnName("CODE")
                        .HasMaxLength(30)
                        .IsUnicode(false);

                    b.Property<DateTime?>("DateCreate")
                        .HasColumnName("DATE_CREATE")
                        .HasColumnType("datetime");

                    b.Property<DateTime?>("DateMdifEnr")
                        .HasColumnName("DATE_MDIF_ENR")
                        .HasColumnType("datetime");

                    b.Property<DateTime?>("DateUpdate")
                        .HasColumnName("DATE_UPDATE")
                        .HasColumnType("datetime");

                    b.Property<string>("DescriptionAnglaise")
                        .HasColumnName("DESCRIPTION_ANGLAISE")
                        .HasMaxLength(60)
                        .IsUnicode(false);

                    b.Property<string>("DescriptionFrancaise")
                        .HasColumnName("DESCRIPTION_FRANCAISE")
                        .HasMaxLength(60)
                        .IsUnicode(false);

                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    // RegionCode is required, so every sous-région must name an existing region.
                    // Deleting that region deletes the sous-région through the cascade below.
                    b.Property<string>("RegionCode")
                        .IsRequired()
                        .HasColumnName("REGION_CODE")
                        .HasMaxLength(30)
                        .IsUnicode(false);

                    b.HasKey("Code");

                    b.HasAlternateKey("Id");

                    b.HasIndex("Id");

                    b.HasIndex("RegionCode");

                    b.ToTable("sous_regions");
                });

            // Updates has an int IDENTITY key in the column idUpdate. It holds a total and an
            // updated count for each kind of record, and ImmoLogs rows may point at it.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Updates", b =>
                {
                    b.Property<int>("IdUpdate")
                        .HasColumnName("idUpdate")
                        .ValueGeneratedOnAdd()
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<string>("CommandKey")
                        .HasMaxLength(255)
                        .IsUnicode(false);

                    // DataProvider is a required string stored next to the numeric ProviderId
                    // foreign key. The database does not keep the two consistent.
                    b.Property<string>("DataProvider")
                        .IsRequired()
                        .HasColumnName("dataProvider")
                        .HasMaxLength(255)
                        .IsUnicode(false);

                    b.Property<DateTime?>("DateReelle")
                        .HasColumnName("dateReelle")
                        .HasColumnType("datetime");

                    b.Property<DateTime>("DateUpdate")
                        .HasColumnName("dateUpdate")
                        .HasColumnType("datetime");

                    // The counters are int?, so NULL (never set) is distinct from 0 (set to zero).
                    b.Property<int?>("FirmsUpdated")
                        .HasColumnName("firmsUpdated");

                    b.Property<int?>("InscriptionsUpdated")
                        .HasColumnName("inscriptionsUpdated");

                    b.Property<int?>("MembersUpdated")
                        .HasColumnName("membersUpdated");

                    b.Property<string>("Message")
                        .IsUnicode(false);

                    b.Property<string>("NomFichier")
                        .HasColumnName("nomFichier")
                        .HasMaxLength(500)
                        .IsUnicode(false);

                    b.Property<int?>("OfficesUpdated")
                        .HasColumnName("officesUpdated");

                    b.Property<int?>("PhotosUpdated")
                        .HasColumnName("photosUpdated");

                    // ProviderId is a long with default 1 and is also a required foreign key to
                    // Dataproviders. An update inserted with ProviderId 0 stores 1, so a
                    // Dataproviders row with Id 1 must exist, or the foreign key rejects the
                    // insert.
                    b.Property<long>("ProviderId")
                        .ValueGeneratedOnAdd()
                        .HasDefaultValueSql("((1))");

                    // Status is a byte with default 10, so an update inserted with Status 0 stores
                    // 10.
                    b.Property<byte>("Status")
                        .ValueGeneratedOnAdd()
                        .HasDefaultValueSql("((10))");

                    // TimestampDateRelle is a non-nullable datetime with no default, so it must be
                    // set, and a value left at year 1 is rejected by SQL Server.
                    b.Property<DateTime>("TimestampDateRelle")
                        .HasColumnName("timestampDateRelle")
                        .HasColumnType("datetime");

                    b.Property<int?>("TotalFirms")
                        .HasColumnName("totalFirms");

                    b.Property<int?>("TotalInscriptions")
                        .HasColumnName("totalInscriptions");

                    b.Property<int?>("TotalMembers")
                        .HasColumnName("totalMembers");

                    b.Property<int?>("TotalOffices")
                        .HasColumnName("totalOffices");

                    b.Property<int?>("TotalPhotos")
                        .HasColumnName("totalPhotos");

                    b.HasKey("IdUpdate");

                    // This index backs the ProviderId foreign key used to find a provider's
                    // updates.
                    b.HasIndex("ProviderId");

                    b.ToTable("updates");
                });

            // ValeursFixes is keyed by (Domaine, Valeur), so a Valeur must be unique within its
            // Domaine, while the same Valeur may occur under different domains. No foreign key in
            // this model refers to it.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.ValeursFixes", b =>
                {
                    b.Property<string>("Domaine")
                        .HasColumnName("DOMAINE")
                        .HasMaxLength(70)
                        .IsUnicode(false);

                    b.Property<string>("Valeur")
                        .HasColumnName("VALEUR")
                        .HasMaxLength(10)
                        .IsUnicode(false);

                    b.Property<DateTime?>("DateCreate")
                        .HasColumnName("DATE_CREATE")
                        .HasColumnType("datetime");

                    b.Property<DateTime?>("DateModifEnr")
                        .HasColumnName("DATE_MODIF_ENR")
                        .HasColumnType("datetime");

                    b.Property<DateTime?>("DateUpdate")
                        .HasColumnName("DATE_UPDATE")
                        .HasColumnType("datetime");

                    b.Property<string>("Description")
                        .HasColumnName("DESCRIPTION")
                        .HasMaxLength(150)
                        .IsUnicode(false);

                    b.Property<string>("DescriptionAbregeeAnglaise")
                        .HasColumnName("DESCRIPTION_ABREGEE_ANGLAISE")
                        .HasMaxLength(15)
                        .IsUnicode(false);

                    b.Property<string>("DescriptionAbregeeFrancaise")
                        .HasColumnName("DESCRIPTION_ABREGEE_FRANCAISE")
                        .HasMaxLength(15)
                        .IsUnicode(false);

                    b.Property<string>("DescriptionFrancaise")
                        .HasColumnName("DESCRIPTION_FRANCAISE")
                        .HasMaxLength(150)
                        .IsUnicode(false);

                    b.HasKey("Domaine", "Valeur");

                    b.ToTable("valeurs_fixes");
                });

            // From here on, each block reopens an entity declared above to add only its
            // relationships. For Bureaux, FirmeCode refers to the primary key of Firmes, because
            // no principal key is named, and the navigations are FirmeCodeNavigation and
            // Firmes.Bureaux.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Bureaux", b =>
                {
                    // HasConstraintName fixes the database name of this foreign key. Without it,
                    // EF would derive a name from the tables and columns, and renaming one of them
                    // would rename the constraint.
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Firmes", "FirmeCodeNavigation")
                        .WithMany("Bureaux")
                        .HasForeignKey("FirmeCode")
                        .HasConstraintName("FK_bureaux_firmes_CODE");

                    // No OnDelete is given, so EF's ClientSetNull applies and the database does
                    // not cascade. When a provider is deleted, EF sets ProviderId to NULL in the
                    // tracked Bureaux rows first; Bureaux rows that are not loaded make the
                    // database reject the delete.
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Dataproviders", "Provider")
                        .WithMany("Bureaux")
                        .HasForeignKey("ProviderId");
                });

            // This optional link also uses ClientSetNull, so deleting a global entry requires its
            // dictionary entries to be loaded, letting EF null their links, or the database
            // refuses the delete.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.CaracteristiquesDictionnaireProvider", b =>
                {
                    b.HasOne("Calvora.DAL.RealEstate.Entities.CaracteristiquesGlobales", "CaracteristiqueGlobaleNavigation")
                        .WithMany("CaracteristiquesDictionnaireProviders")
                        .HasForeignKey("CaracteristiqueGlobaleId");
                });

            // Both foreign keys of the join table cascade, so its rows are removed when either the
            // dictionary entry or the Inscriptions row they pair is deleted.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.CaracteristiquesInscription", b =>
                {
                    b.HasOne("Calvora.DAL.RealEstate.Entities.CaracteristiquesDictionnaireProvider", "CaracteristiquesDictionnaireProviderNavigation")
                        .WithMany("CaracteristiquesInscriptionNavigation")
                        .HasForeignKey("CaracteristiqueId")
                        .OnDelete(DeleteBehavior.Cascade);

                    // The inverse navigation on Inscriptions is named Caracteristique and holds
                    // the join rows, not the dictionary entries themselves.
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Inscriptions", "NoInscriptionNavigation")
                        .WithMany("Caracteristique")
                        .HasForeignKey("NoInscription")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // Firmes refers to Dataproviders through an optional ProviderId without cascade, so
            // the same ClientSetNull rule as for Bureaux applies.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Firmes", b =>
                {
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Dataproviders", "Provider")
                        .WithMany("Firmes")
                        .HasForeignKey("ProviderId");
                });

            // Both Groupes links are optional and do not cascade. Deleting a provider or a seller
            // leaves the groups in place, with their foreign keys set to NULL for tracked groups.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Groupes", b =>
                {
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Dataproviders", "Provider")
                        .WithMany("Groupes")
                        .HasForeignKey("ProviderId");

                    b.HasOne("Calvora.DAL.RealEstate.Entities.Sellers", "Seller")
                        .WithMany("Groupes")
                        .HasForeignKey("SellerId")
                        .HasConstraintName("FK_groupes_Sellers");
                });

            // BureauId is optional and has no cascade, so deleting an office with linked
            // GroupesBureaux rows needs those rows tracked for EF to null them. GroupeId cascades
            // from Groupes.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.GroupesBureaux", b =>
                {
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Bureaux", "Bureau")
                        .WithMany("GroupesBureaux")
                        .HasForeignKey("BureauId");

                    b.HasOne("Calvora.DAL.RealEstate.Entities.Groupes", "Groupe")
                        .WithMany("GroupesBureaux")
                        .HasForeignKey("GroupeId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // The same pattern applies to firms: FirmeId is optional without cascade, and GroupeId
            // cascades from Groupes.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.GroupesFirmes", b =>
                {
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Firmes", "Firme")
                        .WithMany("GroupesFirmes")
                        .HasForeignKey("FirmeId");

                    b.HasOne("Calvora.DAL.RealEstate.Entities.Groupes", "Groupe")
                        .WithMany("GroupesFirmes")
                        .HasForeignKey("GroupeId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // Both foreign keys are required and neither cascades. The database therefore refuses
            // to delete a group or a provider account while GroupesIdx rows still refer to it.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.GroupesIdx", b =>
                {
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Groupes", "Groupe")
                        .WithMany("GroupesIdx")
                        .HasForeignKey("GroupeId")
                        .HasConstraintName("FK_groupe_IDX_groupes");

                    b.HasOne("Calvora.DAL.RealEstate.Entities.ProviderAccount", "ProviderAccountIdx")
                        .WithMany("GroupesIdx")
                        .HasForeignKey("ProviderAccountIdxId")
                        .HasConstraintName("FK_groupe_IDX_groupe_IDX");
                });

            // Both relationships cascade, so a GroupesMembres row is removed when its group or its
            // member is deleted.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.GroupesMembres", b =>
                {
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Groupes", "Groupe")
                        .WithMany("GroupesMembres")
                        .HasForeignKey("GroupeId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("Calvora.DAL.RealEstate.Entities.Membres", "Membre")
                        .WithMany("GroupesMembres")
                        .HasForeignKey("MembreId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // This optional foreign key cascades: deleting an Updates row deletes the ImmoLogs
            // rows whose UpdateId matches it.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.ImmoLogs", b =>
                {
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Updates", "Update")
                        .WithMany("ImmoLogs")
                        .HasForeignKey("UpdateId")
                        .HasConstraintName("FK_ImmoLogs_Updates_UpdateId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // The agent and office links of Inscriptions do not cascade. MunCode and
            // SousRegionCode use SetNull, so deleting a municipality or sous-région keeps the
            // Inscriptions rows and clears those columns.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Inscriptions", b =>
                {
                    // The inverse navigation Membres.Inscriptions collects only rows whose
                    // AgentInscripteur1 matches the member's Code. AgentInscripteur2 to 4 are not
                    // part of it.
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Membres", "AgentInscripteur1Navigation")
                        .WithMany("Inscriptions")
                        .HasForeignKey("AgentInscripteur1")
                        .HasConstraintName("FK_inscriptions_membres_Agent1");

                    // Bureaux.Inscriptions likewise collects only rows whose BureauInscripteur1
                    // matches the office's Code.
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Bureaux", "BureauInscripteur1Navigation")
                        .WithMany("Inscriptions")
                        .HasForeignKey("BureauInscripteur1")
                        .HasConstraintName("FK_inscriptions_bureaux_Office1");

                    // With SetNull, the database itself sets MunCode to NULL when the municipality
                    // is deleted, whether or not those Inscriptions rows are loaded, and EF does
                    // the same for tracked ones.
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Municipalites", "Municipalite")
                        .WithMany("Inscriptions")
                        .HasForeignKey("MunCode")
                        .OnDelete(DeleteBehavior.SetNull);

                    b.HasOne("Calvora.DAL.RealEstate.Entities.Dataproviders", "Provider")
                        .WithMany("Inscriptions")
                        .HasForeignKey("ProviderId");

                    b.HasOne("Calvora.DAL.RealEstate.Entities.SousRegions", "SousRegion")
                        .WithMany("Inscriptions")
                        .HasForeignKey("SousRegionCode")
                        .OnDelete(DeleteBehavior.SetNull);
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.IusersImmoGroups", b =>
                {
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Groupes", "Groupe")
                        .WithMany("IusersImmoGroups")
                        .HasForeignKey("GroupeId")
                        .HasConstraintName("FK_iusers_ImmoGroups_groupes_Id");
                });

            // Deleting an Inscriptions row deletes its ListingMedia rows through the
            // FK_ListingMedia_Inscriptions constraint.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.ListingMedia", b =>
                {
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Inscriptions", "NoInscriptionNavigation")
                        .WithMany("ListingMedia")
                        .HasForeignKey("NoInscription")
                        .HasConstraintName("FK_ListingMedia_Inscriptions")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // In a one-to-one, either side could hold the key, so HasForeignKey names
            // MembrePresence as the dependent that carries MembreCode. The cascade means deleting
            // a member also deletes its presence row.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.MembrePresence", b =>
                {
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Membres", "Membre")
                        .WithOne("MembrePresence")
                        .HasForeignKey("Calvora.DAL.RealEstate.Entities.MembrePresence", "MembreCode")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // BurCode refers to Bureaux.Code and does not cascade, so deleting an office leaves
            // its members in place. For tracked members EF sets BurCode to NULL.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Membres", b =>
                {
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Bureaux", "BurCodeNavigation")
                        .WithMany("Membres")
                        .HasForeignKey("BurCode")
                        .HasConstraintName("FK_membres_bureaux_CODE");

                    b.HasOne("Calvora.DAL.RealEstate.Entities.Dataproviders", "Provider")
                        .WithMany("Membres")
                        .HasForeignKey("ProviderId");
                });

            // Deleting a region clears RegionCode in its Municipalites rows in the database
            // instead of deleting them.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Municipalites", b =>
                {
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Regions", "Region")
                        .WithMany("Municipalites")
                        .HasForeignKey("RegionCode")
                        .OnDelete(DeleteBehavior.SetNull);
                });

            // Deleting an Inscriptions row deletes all of its Photos rows.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Photos", b =>
                {
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Inscriptions", "NoInscriptionNavigation")
                        .WithMany("Photos")
                        .HasForeignKey("NoInscription")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // Deleting a group deletes its PlayersGroupes rows.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.PlayersGroupes", b =>
                {
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Groupes", "Groupe")
                        .WithMany("PlayersGroupes")
                        .HasForeignKey("GroupeId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // The navigation from Remarques to its Inscriptions row is named Listing. Deleting
            // that row deletes its Remarques.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Remarques", b =>
                {
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Inscriptions", "Listing")
                        .WithMany("Remarques")
                        .HasForeignKey("NoInscription")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // Because this link cascades while Inscriptions.SousRegionCode uses SetNull, deleting
            // a region removes its sous-régions and clears SousRegionCode on their Inscriptions
            // rows.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.SousRegions", b =>
                {
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Regions", "Region")
                        .WithMany("SousRegions")
                        .HasForeignKey("RegionCode")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // ProviderId is required and does not cascade, so the database refuses to delete a
            // Dataproviders row while Updates rows still refer to it.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Updates", b =>
                {
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Dataproviders", "Provider")
                        .WithMany("Updates")
                        .HasForeignKey("ProviderId")
                        .HasConstraintName("FK_Updates_dataproviders_ProviderId");
                });
#pragma warning restore 612, 618
        }
    }
}
