using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Calvora.DAL.RealEstate.Entities;

namespace Calvora.DAL.RealEstate.Migrations
{
    public partial class Initial : Migration
    {
        /// <summary>
        /// This method describes the model as it stands once this step is applied. EF compares
        /// later model changes against it by table, column, index and constraint name, so an edit
        /// here changes what the next diff emits, not the database itself. The order of properties
        /// inside each entity has no effect on that comparison.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // A limit of 128 is SQL Server's maximum identifier length. Index, key and constraint
            // names that EF builds by convention are shortened to fit it, so very long table or
            // column names yield cut names.
            modelBuilder
                .HasAnnotation("ProductVersion", "2.1.4-rtm-31024")
                .HasAnnotation("Relational:MaxIdentifierLength", 128)
                .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

            // Offices are keyed by the string Code, and Id is an identity alternate key. EF does
            // not let a tracked entity change any key value, primary or alternate. Changing an
            // office code therefore means deleting the row and inserting a new one, and each table
            // that points at the old code follows its own delete rule.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Bureaux", b =>
                {
                    // Code is the primary key, so the column is NOT NULL without IsRequired.
                    // Inscriptions.BureauInscripteur1, Membres.BurCode and GroupesBureaux.BureauId
                    // reference it with the same varchar(100). SQL Server rejects a foreign key
                    // whose column length differs from the key it points at, so a length change
                    // here must be made on those columns too.
                    b.Property<string>("Code")
                        .HasColumnName("CODE")
                        .HasMaxLength(100)
                        .IsUnicode(false);

                    b.Property<int?>("Actif")
                        .HasColumnName("ACTIF");

                    b.Property<string>("Bureau")
                        .HasColumnName("BUREAU")
                        .HasMaxLength(10)
                        .IsUnicode(false);

                    b.Property<string>("CodePostal")
                        .HasColumnName("CODE_POSTAL")
                        .HasMaxLength(20)
                        .IsUnicode(false);

                    b.Property<string>("Courriel")
                        .HasColumnName("COURRIEL")
                        .HasMaxLength(150)
                        .IsUnicode(false);

                    // SQL Server datetime covers 1753-01-01 to 9999-12-31 and rounds to steps of
                    // about 3 ms. For example, 12:00:00.001 reads back as 12:00:00.000. An unset
                    // DateTime (year 1) cannot be written to a non-null datetime column.
                    b.Property<DateTime?>("DateCreate")
                        .HasColumnName("DATE_CREATE")
                        .HasColumnType("datetime");

                    b.Property<DateTime?>("DateModifEnr")
                        .HasColumnName("DATE_MODIF_ENR")
                        .HasColumnType("datetime");

                    b.Property<DateTime?>("DateUpdate")
                        .HasColumnName("DATE_UPDATE")
                        .HasColumnType("datetime");

                    b.Property<string>("DirecteurCode")
                        .HasColumnName("DIRECTEUR_CODE")
                        .HasMaxLength(10)
                        .IsUnicode(false);

                    b.Property<string>("FirmeCode")
                        .HasColumnName("FIRME_CODE")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    // Id is not the primary key but an IDENTITY alternate key. The database
                    // assigns it on insert, keeps it unique, and other tables may reference it.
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

                    b.Property<int?>("Poste1")
                        .HasColumnName("POSTE_1");

                    b.Property<int?>("Poste2")
                        .HasColumnName("POSTE_2");

                    // No OnDelete is set on this optional foreign key, so the database takes no
                    // action on delete. Deleting a data provider that offices still reference is
                    // refused. The exception is offices that EF is tracking in the same context:
                    // EF sets their ProviderId to null before the delete is sent.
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

                    b.Property<int?>("TemplateId")
                        .HasColumnName("TEMPLATE_ID");

                    b.HasKey("Code");

                    // The alternate key adds a unique constraint on Id and makes it a possible
                    // target for foreign keys.
                    b.HasAlternateKey("Id");

                    // EF creates an index for each foreign key column by convention. This one
                    // serves joins from offices to firms.
                    b.HasIndex("FirmeCode");

                    // This is a separate index on Id, beside its alternate key.
                    b.HasIndex("Id");

                    b.HasIndex("ProviderId");

                    // Entity and table names differ, so raw SQL must use the table names given in
                    // the ToTable calls.
                    b.ToTable("bureaux");
                });

            // Id carries no ValueGeneratedOnAdd, so the database does not number these rows. The
            // caller supplies each Id, and a repeat fails on the primary key.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.CaracteristiquesDictionnaireProvider", b =>
                {
                    b.Property<int>("Id")
                        .HasColumnName("ID")
                        .HasColumnType("int");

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

                    // This index serves joins to the global feature list.
                    b.HasIndex("CaracteristiqueGlobaleId");

                    b.ToTable("caracteristiques_dictionnaire_provider");
                });

            // Ids here are also supplied by the caller, not generated. Column names are lower case
            // in this table, unlike the upper-case columns elsewhere.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.CaracteristiquesGlobales", b =>
                {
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

            // This table links listings to provider dictionary features.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.CaracteristiquesInscription", b =>
                {
                    b.Property<string>("NoInscription")
                        .HasColumnName("NO_INSCRIPTION")
                        .HasMaxLength(100)
                        .IsUnicode(false);

                    b.Property<int>("CaracteristiqueId")
                        .HasColumnName("CARACTERISTIQUE_ID")
                        .HasColumnType("int");

                    // Each feature can be attached to a listing at most once; attaching it a
                    // second time fails on the composite key.
                    b.HasKey("NoInscription", "CaracteristiqueId");

                    // This index serves lookups of listings by feature.
                    b.HasIndex("CaracteristiqueId");

                    b.ToTable("caracteristiques_inscription");
                });

            // Column names here equal the property names, since no HasColumnName is given.
            // ContactId is required text with no relationship, so the database checks it against
            // nothing.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.ClientContactAddresses", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<string>("City")
                        .HasMaxLength(20)
                        .IsUnicode(false);

                    b.Property<string>("ContactId")
                        .IsRequired()
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    b.Property<string>("Country")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    // CountryCode holds two characters at most.
                    b.Property<string>("CountryCode")
                        .HasMaxLength(2)
                        .IsUnicode(false);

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

            // Id sets no value generation, so it is not an IDENTITY column and every insert must
            // carry an explicit, unused Id. Updates.ProviderId falls back to 1, which makes the
            // row with Id 1 the one runs attach to when no provider is set.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Dataproviders", b =>
                {
                    b.Property<long>("Id");

                    // Active is a non-null int with no default, so a provider saved without a
                    // value gets 0.
                    b.Property<int>("Active")
                        .HasColumnName("active");

                    b.Property<bool?>("AgentPicture");

                    // ValueGeneratedOnAdd together with default SQL makes EF leave this column out
                    // of the INSERT whenever the CLR value equals the type default. Here that
                    // default is 0, so a new provider saved with 0 gets 40 from the database. A
                    // threshold of 0 can only be set by an update after the row exists. Keep the
                    // "((40))" text as written: the differ compares default SQL as plain strings,
                    // so rewriting it as "40" alone would emit an ALTER.
                    b.Property<int>("ListingPhotosDifferenceThresholdPercentage")
                        .ValueGeneratedOnAdd()
                        .HasDefaultValueSql("((40))");

                    // This is the same omit-on-default rule: a 0 on insert is stored as 10.
                    b.Property<int>("ListingsDifferenceThresholdPercentage")
                        .ValueGeneratedOnAdd()
                        .HasDefaultValueSql("((10))");

                    b.Property<string>("MainProvider")
                        .HasMaxLength(255)
                        .IsUnicode(false);

                    // A 0 on insert is stored as 2. Only a later update can set 0.
                    b.Property<int>("MaximumDaysBetweenUpdates")
                        .ValueGeneratedOnAdd()
                        .HasDefaultValueSql("((2))");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnName("name")
                        .HasMaxLength(255)
                        .IsUnicode(false);

                    b.Property<string>("Prefix")
                        .HasColumnName("prefix")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    // The default equals the CLR default, so omitting the value and writing 0 both
                    // store 0.
                    b.Property<byte>("Priority")
                        .ValueGeneratedOnAdd()
                        .HasDefaultValueSql("((0))");

                    // On insert a value of 0 matches the byte default, so EF omits it and the
                    // database stores 1. To keep thresholds off for a new provider, write 0 in a
                    // later update; a value of 1 and an omitted value give the same row.
                    b.Property<byte>("ValidateThresholds")
                        .ValueGeneratedOnAdd()
                        .HasDefaultValueSql("((1))");

                    b.HasKey("Id");

                    b.ToTable("dataproviders");
                });

            // Departments are numbered by the database. DepartmentCode and DepartmentName1 are
            // required.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.EzmaxDepartments", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    // Active is a non-null byte with no default, so an unset value is written as
                    // 0.
                    b.Property<byte>("Active");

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

                    // GroupId has no relationship configured.
                    b.Property<int?>("GroupId");

                    b.HasKey("Id");

                    b.ToTable("ezmaxDepartments");
                });

            // Firms are keyed by Code varchar(50). Bureaux.FirmeCode and GroupesFirmes.FirmeId
            // reference it with the same length, and a firm that offices still point at cannot be
            // deleted.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Firmes", b =>
                {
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

                    // Email has no IsUnicode(false), so it is nvarchar(150), unlike the varchar
                    // columns around it.
                    b.Property<string>("Email")
                        .HasMaxLength(150);

                    b.Property<string>("FirmePrincipale")
                        .HasColumnName("FIRME_PRINCIPALE")
                        .HasMaxLength(20)
                        .IsUnicode(false);

                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    // The column name differs from the property name in casing. Raw SQL must use
                    // the column name.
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

                    // PhoneNumber is nvarchar(15).
                    b.Property<string>("PhoneNumber")
                        .HasMaxLength(15);

                    // ProviderAccountIdxId has no relationship configured, so any int value is
                    // accepted.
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

                    // Id is an identity alternate key for firms.
                    b.HasAlternateKey("Id");

                    // This is a separate index on Id, beside its alternate key.
                    b.HasIndex("Id");

                    b.HasIndex("ProviderId");

                    b.ToTable("firmes");
                });

            // There is one row per FirmCode. The code has no foreign key, so nothing ties it to an
            // existing firm.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.FirmThirdPartyApicall", b =>
                {
                    b.Property<string>("FirmCode")
                        .HasColumnName("FIRM_CODE")
                        .HasMaxLength(20)
                        .IsUnicode(false);

                    // The column is non-null with no default, so a new row needs a real date here.
                    b.Property<DateTime>("LonewolfLastApicall")
                        .HasColumnName("LonewolfLastAPICall")
                        .HasColumnType("datetime");

                    b.HasKey("FirmCode");

                    b.ToTable("FirmThirdPartyAPICall");
                });

            // Property kinds are keyed by GenrePropriete. Inscriptions.GenrePropriete has the same
            // length but no foreign key, so listings are not checked against this table.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.GenresProprietes", b =>
                {
                    b.Property<string>("GenrePropriete")
                        .HasColumnName("GENRE_PROPRIETE")
                        .HasMaxLength(30)
                        .IsUnicode(false);

                    // CategoriePropriete is required, so each kind row must carry a category.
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

            // Groups follow mixed delete rules. Deleting a group removes its GroupesBureaux,
            // GroupesFirmes, GroupesMembres and PlayersGroupes rows by cascade. GroupesIdx and
            // IusersImmoGroups set no delete rule, so their rows for the group must be removed
            // first, or the database rejects the group delete.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Groupes", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    b.Property<string>("Description")
                        .HasMaxLength(255)
                        .IsUnicode(false);

                    b.Property<DateTime?>("LastUpdated")
                        .HasColumnName("lastUpdated")
                        .HasColumnType("datetime");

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

                    // SellerId is an optional link to Sellers through the named constraint
                    // FK_groupes_Sellers. A seller still used by a group cannot be deleted.
                    b.Property<int?>("SellerId");

                    b.Property<bool?>("SendEmailToAgent");

                    b.Property<bool?>("SendEmailToOffice");

                    b.Property<bool?>("SendEmailToOther");

                    // Type is required with no default, so a group saved without one gets 0.
                    b.Property<int>("Type");

                    b.HasKey("Id");

                    b.HasIndex("ProviderId");

                    // This index serves joins from groups to sellers.
                    b.HasIndex("SellerId");

                    b.ToTable("groupes");
                });

            // This table links groups and offices through a surrogate Id. Nothing here prevents
            // the same group and office pair from being stored twice.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.GroupesBureaux", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    // BureauId is nullable and references Bureaux.Code, the string key, not
                    // Bureaux.Id.
                    b.Property<string>("BureauId")
                        .HasColumnName("bureauId")
                        .HasMaxLength(100)
                        .IsUnicode(false);

                    b.Property<int>("GroupeId")
                        .HasColumnName("groupeId")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    // This index serves lookups of groups by office.
                    b.HasIndex("BureauId");

                    b.HasIndex("GroupeId");

                    b.ToTable("groupes_bureaux");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.GroupesFirmes", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    // FirmeId references Firmes.Code and may be null.
                    b.Property<string>("FirmeId")
                        .HasColumnName("firmeId")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    b.Property<int>("GroupeId")
                        .HasColumnName("groupeId")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    // This index serves lookups of groups by firm.
                    b.HasIndex("FirmeId");

                    b.HasIndex("GroupeId");

                    b.ToTable("groupes_firmes");
                });

            // Both foreign keys are required, and neither sets a delete rule. A group or provider
            // account that still has rows here cannot be deleted.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.GroupesIdx", b =>
                {
                    b.Property<int>("Id")
                        .HasColumnName("id")
                        .ValueGeneratedOnAdd()
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<int>("GroupeId")
                        .HasColumnName("groupeId")
                        .HasColumnType("int");

                    // ProviderAccountIdxId references ProviderAccount.Id.
                    b.Property<int>("ProviderAccountIdxId")
                        .HasColumnName("providerAccountIdxId");

                    b.HasKey("Id");

                    b.HasIndex("GroupeId");

                    // This index serves lookups by provider account.
                    b.HasIndex("ProviderAccountIdxId");

                    b.ToTable("groupes_IDX");
                });

            // MembreId references Membres.Code. Deleting either the member or the group removes
            // the link row.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.GroupesMembres", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    b.Property<int>("GroupeId")
                        .HasColumnName("groupeId")
                        .HasColumnType("int");

                    b.Property<string>("MembreId")
                        .HasColumnName("membreId")
                        .HasMaxLength(100)
                        .IsUnicode(false);

                    b.HasKey("Id");

                    b.HasIndex("GroupeId");

                    // This index serves lookups of groups by member.
                    b.HasIndex("MembreId");

                    b.ToTable("groupes_membres");
                });

            // ClientCode and Name are required; ClientCode holds at most 20 characters.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.ImmoClientCodes", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    // Active and GetTransactions are nullable bytes, and null is stored as given.
                    b.Property<byte?>("Active");

                    b.Property<string>("ClientCode")
                        .IsRequired()
                        .HasMaxLength(20)
                        .IsUnicode(false);

                    b.Property<string>("ClientToken")
                        .HasColumnName("clientToken")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    // The default is getdate(). A DateCreate left at DateTime's default is omitted
                    // from the INSERT and the server clock fills it in, while any other value is
                    // written as given.
                    b.Property<DateTime>("DateCreate")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("DATE_CREATE")
                        .HasColumnType("datetime")
                        .HasDefaultValueSql("(getdate())");

                    b.Property<string>("FirmCode")
                        .HasColumnName("firmCode")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    b.Property<byte?>("GetTransactions");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(80)
                        .IsUnicode(false);

                    // ProviderId is required but carries no foreign key, so the value is not
                    // checked against dataproviders.
                    b.Property<long>("ProviderId");

                    b.HasKey("Id");

                    b.ToTable("ImmoClientCodes");
                });

            // NO foreign key ties FirmId, MemberId, OfficeId or InscriptionId to their tables, so
            // log rows keep whatever codes were written.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.ImmoLogs", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<DateTime?>("Date")
                        .HasColumnType("datetime");

                    // Exception and Message have no length limit, so they are varchar(max).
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

                    // UpdateId is nullable, so a log line may exist without a run.
                    b.Property<int?>("UpdateId");

                    b.HasKey("Id");

                    // This index serves lookups of log lines by run.
                    b.HasIndex("UpdateId");

                    b.ToTable("ImmoLogs");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Inscriptions", b =>
                {
                    b.Property<string>("NoInscription")
                        .HasColumnName("NO_INSCRIPTION")
                        .HasMaxLength(100)
                        .IsUnicode(false);

                    // The CLR default for int? is null, so a new listing saved with Actif null is
                    // inserted without the column and gets 1. A listing can only hold null here if
                    // a later update sets it. The values 0 and 1 are written as given.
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

                    // AgentInscripteur1 is varchar(100) to match Membres.Code, which it
                    // references. The other three agent columns are varchar(50) and are not
                    // foreign keys.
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

                    // At most six characters fit here.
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

                    b.Property<int?>("AutresRevenusBrut")
                        .HasColumnName("AUTRES_REVENUS_BRUT");

                    // BureauInscripteur1 references Bureaux.Code with the same length.
                    // BureauInscripteur2 to 4 are unchecked text.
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

                    b.Property<bool?>("DisplayAddress")
                        .HasColumnName("DISPLAY_ADDRESS");

                    b.Property<string>("Egout")
                        .HasColumnName("EGOUT")
                        .HasMaxLength(255)
                        .IsUnicode(false);

                    // At most six characters fit here as well.
                    b.Property<string>("EnOperDepuis")
                        .HasColumnName("EN_OPER_DEPUIS")
                        .HasMaxLength(6)
                        .IsUnicode(false);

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

                    b.Property<string>("GenrePropriete")
                        .HasColumnName("GENRE_PROPRIETE")
                        .HasMaxLength(30)
                        .IsUnicode(false);

                    b.Property<string>("GenreRetribution")
                        .HasColumnName("GENRE_RETRIBUTION")
                        .HasMaxLength(10)
                        .IsUnicode(false);

                    // Id is an identity alternate key, unique across listings and assigned by the
                    // database.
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

                    // Ind columns hold exactly one character. A longer string is refused by the
                    // database.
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

                    // Latitude and Longitude are stored as text, so the database checks neither
                    // numeric form nor range.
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

                    // MunCode is varchar(20), matching Municipalites.Code. It becomes null when
                    // that municipality is deleted.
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

                    // A double maps to SQL Server float, so fractional counts such as 1.5 are
                    // accepted here. NbSallesEau is an int and takes whole numbers only.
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

                    // OpenHouseDate and OpenHouseEnd are datetime, while the start and end times
                    // beside them are stored as text.
                    b.Property<DateTime?>("OpenHouseDate")
                        .HasColumnName("OPEN_HOUSE_DATE")
                        .HasColumnType("datetime");

                    b.Property<string>("OpenHouseDebut")
                        .HasColumnName("OPEN_HOUSE_DEBUT")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    b.Property<DateTime?>("OpenHouseEnd")
                        .HasColumnType("datetime");

                    b.Property<string>("OpenHouseFin")
                        .HasColumnName("OPEN_HOUSE_FIN")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    b.Property<int?>("PerteVacancesMauvCreances")
                        .HasColumnName("PERTE_VACANCES_MAUV_CREANCES");

                    // Photo is an image column. A query that loads whole Inscriptions entities
                    // reads these bytes too, unless it projects the needed columns.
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

                    // Prices map to float, SQL Server's 8-byte binary floating point type.
                    b.Property<double?>("PrixDemande")
                        .HasColumnName("PRIX_DEMANDE");

                    b.Property<double?>("PrixLocationDemande")
                        .HasColumnName("PRIX_LOCATION_DEMANDE");

                    b.Property<double?>("ProfondeurBatiment")
                        .HasColumnName("PROFONDEUR_BATIMENT");

                    b.Property<double?>("ProfondeurTerrain")
                        .HasColumnName("PROFONDEUR_TERRAIN");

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

                    // SousRegionCode is varchar(30), matching SousRegions.Code. It becomes null
                    // when the sub-region is deleted, including through a region delete.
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

                    // The key is the listing number as text, and each child table joins on it with
                    // the same varchar(100).
                    b.HasKey("NoInscription");

                    // Id is an identity alternate key for listings.
                    b.HasAlternateKey("Id");

                    // This index serves lookups by first listing agent.
                    b.HasIndex("AgentInscripteur1");

                    // This index serves lookups by first listing office.
                    b.HasIndex("BureauInscripteur1");

                    // This index serves queries on DateUpdate, such as listings changed since a
                    // given time.
                    b.HasIndex("DateUpdate");

                    // This is a separate index on Id, beside its alternate key.
                    b.HasIndex("Id");

                    // This index serves listing lookups by municipality.
                    b.HasIndex("MunCode");

                    // This is a unique index on the primary key column itself, and HasName fixes
                    // its name as "no_ins". The name must stay as the database has it, or the next
                    // diff drops the index and creates it again.
                    b.HasIndex("NoInscription")
                        .IsUnique()
                        .HasName("no_ins");

                    // This index serves joins to the data provider.
                    b.HasIndex("ProviderId");

                    // This index serves lookups by sub-region.
                    b.HasIndex("SousRegionCode");

                    b.ToTable("inscriptions");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.IusersImmoGroups", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<int>("GroupeId")
                        .HasColumnName("groupeId")
                        .HasColumnType("int");

                    // IuserId has no relationship configured and is not checked by the database.
                    b.Property<int>("IuserId")
                        .HasColumnName("iuserId");

                    b.HasKey("Id");

                    // This index serves lookups by group.
                    b.HasIndex("GroupeId");

                    b.ToTable("iusers_ImmoGroups");
                });

            // Media rows are keyed by listing and sequence, and Url holds up to 500 characters.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.ListingMedia", b =>
                {
                    b.Property<string>("NoInscription")
                        .HasColumnName("NO_INSCRIPTION")
                        .HasMaxLength(100)
                        .IsUnicode(false);

                    b.Property<int>("Seq")
                        .HasColumnName("SEQ");

                    // DateCreate and DateUpdate are non-null with no default, so both must be set
                    // before saving. A DateTime left at its default lies before 1753, and the
                    // insert fails.
                    b.Property<DateTime>("DateCreate")
                        .HasColumnName("DATE_CREATE")
                        .HasColumnType("datetime");

                    b.Property<DateTime>("DateUpdate")
                        .HasColumnName("DATE_UPDATE")
                        .HasColumnType("datetime");

                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    // MediaType is a byte, 0 to 255, with no default.
                    b.Property<byte>("MediaType");

                    b.Property<string>("Url")
                        .HasMaxLength(500)
                        .IsUnicode(false);

                    // Seq has no value generation, so the code supplies it. Two media rows for one
                    // listing with the same Seq collide on the key, while Id is assigned by the
                    // database.
                    b.HasKey("NoInscription", "Seq");

                    // Id is an identity alternate key for media rows.
                    b.HasAlternateKey("Id");

                    // This is a separate index on Id, beside its alternate key.
                    b.HasIndex("Id");

                    b.ToTable("ListingMedia");
                });

            // This table holds the current presence state per member, kept one-to-one with
            // membres.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.MembrePresence", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    // ChangedDate works the same way: left unset, it takes the server time on
                    // insert. Later updates do not refresh it on their own.
                    b.Property<DateTime>("ChangedDate")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("datetime")
                        .HasDefaultValueSql("(getdate())");

                    // MembreCode is required, varchar(100) to match Membres.Code.
                    b.Property<string>("MembreCode")
                        .IsRequired()
                        .HasColumnName("Membre_CODE")
                        .HasMaxLength(100)
                        .IsUnicode(false);

                    // Pstatus is required with no default, so an unset value is written as 0.
                    b.Property<int>("Pstatus")
                        .HasColumnName("PSTATUS");

                    b.HasKey("Id");

                    // The unique index on MembreCode backs the one-to-one link. Inserting a second
                    // presence row for the same member fails, so an existing row must be updated
                    // instead.
                    b.HasIndex("MembreCode")
                        .IsUnique();

                    b.ToTable("MembrePresence");
                });

            // Members are keyed by Code, with Id as identity alternate key. A code cannot be
            // changed in place, and a member still referenced as a listing's first agent cannot be
            // deleted.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Membres", b =>
                {
                    b.Property<string>("Code")
                        .HasColumnName("CODE")
                        .HasMaxLength(100)
                        .IsUnicode(false);

                    // Actif behaves as on listings: null on insert becomes 1, while 0 is kept.
                    b.Property<int?>("Actif")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("ACTIF")
                        .HasDefaultValueSql("((1))");

                    // AlwaysShow and PhotoOverride are nullable bytes with no default.
                    b.Property<byte?>("AlwaysShow");

                    // BirthDate and HireDate use the date type, so any time of day is dropped on
                    // save.
                    b.Property<DateTime?>("BirthDate")
                        .HasColumnType("date");

                    b.Property<string>("BurCode")
                        .HasColumnName("BUR_CODE")
                        .HasMaxLength(100)
                        .IsUnicode(false);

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

                    // There is no max length and no IsUnicode(false), so DescriptionEn and
                    // DescriptionFr are nvarchar(max).
                    b.Property<string>("DescriptionEn");

                    b.Property<string>("DescriptionFr");

                    b.Property<int?>("Garde")
                        .HasColumnName("GARDE");

                    // GroupeId on members has no relationship configured.
                    b.Property<int?>("GroupeId")
                        .HasColumnName("GROUPE_ID");

                    b.Property<DateTime?>("HireDate")
                        .HasColumnType("date");

                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    // Instagram is nvarchar(30).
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

                    b.Property<int?>("Presence")
                        .HasColumnName("PRESENCE");

                    // ProviderCode is nvarchar(255), and its column name equals the property name.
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

                    // ThirdPartyId is varchar(40), and its column name differs in casing from the
                    // property.
                    b.Property<string>("ThirdPartyId")
                        .HasColumnName("ThirdPartyID")
                        .HasMaxLength(40)
                        .IsUnicode(false);

                    b.Property<string>("TitreProfessionnel")
                        .HasColumnName("TITRE_PROFESSIONNEL")
                        .HasMaxLength(50)
                        .IsUnicode(false);

                    // Twitter is varchar(200).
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

                    // Id is an identity alternate key for members.
                    b.HasAlternateKey("Id");

                    // This index serves joins from members to their office.
                    b.HasIndex("BurCode");

                    // This is a separate index on Id, beside its alternate key.
                    b.HasIndex("Id");

                    b.HasIndex("ProviderId");

                    b.ToTable("membres");
                });

            // Municipalities are keyed by Code varchar(20), and Id is an identity alternate key.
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

                    // RegionCode references Regions.Code and is cleared when that region is
                    // deleted.
                    b.Property<string>("RegionCode")
                        .HasColumnName("REGION_CODE")
                        .HasMaxLength(20)
                        .IsUnicode(false);

                    b.HasKey("Code");

                    // Id is an identity alternate key for municipalities.
                    b.HasAlternateKey("Id");

                    // This is a separate index on Id, beside its alternate key.
                    b.HasIndex("Id");

                    // This index serves joins from municipalities to their region.
                    b.HasIndex("RegionCode");

                    b.ToTable("municipalites");
                });

            // Photos are keyed by listing and sequence. Id is an identity alternate key.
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

                    // As with listing media, Seq is supplied by the caller and must be unique
                    // within one NO_INSCRIPTION.
                    b.HasKey("NoInscription", "Seq");

                    // Id is an identity alternate key for photo rows.
                    b.HasAlternateKey("Id");

                    // This is a separate index on Id, beside its alternate key.
                    b.HasIndex("Id");

                    // This index serves lookups of photo rows by file name. It is not unique.
                    b.HasIndex("NomFichierPhoto");

                    b.ToTable("photos");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.PlayersGroupes", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<int>("GroupeId")
                        .HasColumnName("groupeId")
                        .HasColumnType("int");

                    b.Property<DateTime>("LastUpdated")
                        .HasColumnName("lastUpdated")
                        .HasColumnType("datetime");

                    // PlayerId has no relationship configured. LastUpdated is required with no
                    // default, so it must be set before saving.
                    b.Property<int>("PlayerId")
                        .HasColumnName("playerId")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    // This index serves lookups by group.
                    b.HasIndex("GroupeId");

                    b.ToTable("players_groupes");
                });

            // MemberCode has no foreign key, so log rows are kept whatever happens to the member
            // and are never checked against membres. Timestamp must be set before saving.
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

                    // Status may be null. Nothing in this table restricts its values.
                    b.Property<int?>("Status")
                        .HasColumnName("STATUS");

                    b.Property<DateTime>("Timestamp")
                        .HasColumnName("TIMESTAMP")
                        .HasColumnType("datetime");

                    b.HasKey("Id");

                    b.ToTable("presence_log");
                });

            // The key column is named "id". The database assigns it as identity.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.ProviderAccount", b =>
                {
                    b.Property<int>("Id")
                        .HasColumnName("id")
                        .ValueGeneratedOnAdd()
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<string>("AccountName")
                        .HasMaxLength(100)
                        .IsUnicode(false);

                    // Active and IsIdx are nullable booleans, so each allows a third, unset state.
                    b.Property<bool?>("Active");

                    // The property IsIdx maps to the column "isIDX".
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

            // Regions are keyed by Code varchar(30). SousRegions.RegionCode references them with
            // the same length, and Municipalites.RegionCode references them too.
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

                    // Id is an identity alternate key for regions.
                    b.HasAlternateKey("Id");

                    // This is a separate index on Id, beside its alternate key.
                    b.HasIndex("Id");

                    b.ToTable("regions");
                });

            // Remark text holds up to 2000 characters per row.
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

                    // OrdreAffichage is part of the key, so every remark row needs a display
                    // order.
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

                    // These flags are single characters.
                    b.Property<string>("IndInternet")
                        .HasColumnName("IND_INTERNET")
                        .HasMaxLength(1)
                        .IsUnicode(false);

                    b.Property<string>("IndSia")
                        .HasColumnName("IND_SIA")
                        .HasMaxLength(1)
                        .IsUnicode(false);

                    b.Property<string>("Texte")
                        .HasColumnName("TEXTE")
                        .HasMaxLength(2000)
                        .IsUnicode(false);

                    // A remark row is identified by listing, remark number, language and display
                    // order together. CodeLangue and OrdreAffichage are part of the key, so
                    // neither can be null, and saving the same four values twice fails.
                    b.HasKey("NoInscription", "NoRemarque", "CodeLangue", "OrdreAffichage");

                    // The "ind" index leaves CodeLangue out of the key columns. It serves lookups
                    // of one remark across all its language rows in display order. It is not
                    // unique, since the same three values repeat once per language.
                    b.HasIndex("NoInscription", "NoRemarque", "OrdreAffichage")
                        .HasName("ind");

                    b.ToTable("remarques");
                });

            // Sellers are numbered by the database. Name is required, up to 255 characters.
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

            // Sub-regions are keyed by Code. Their RegionCode must name an existing region.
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

                    // RegionCode is required, so a sub-region always belongs to a region and is
                    // deleted with it.
                    b.Property<string>("RegionCode")
                        .IsRequired()
                        .HasColumnName("REGION_CODE")
                        .HasMaxLength(30)
                        .IsUnicode(false);

                    b.HasKey("Code");

                    // Id is an identity alternate key for sub-regions.
                    b.HasAlternateKey("Id");

                    // This is a separate index on Id, beside its alternate key.
                    b.HasIndex("Id");

                    // This index serves joins from sub-regions to their region.
                    b.HasIndex("RegionCode");

                    b.ToTable("sous_regions");
                });

            // There is one row per import run. Its log lines point back through ImmoLogs.UpdateId,
            // which is an int matching IdUpdate.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Updates", b =>
                {
                    b.Property<int>("IdUpdate")
                        .HasColumnName("idUpdate")
                        .ValueGeneratedOnAdd()
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<string>("CommandKey")
                        .HasMaxLength(255)
                        .IsUnicode(false);

                    b.Property<string>("DataProvider")
                        .IsRequired()
                        .HasColumnName("dataProvider")
                        .HasMaxLength(255)
                        .IsUnicode(false);

                    // DateReelle may be null, while TimestampDateRelle may not.
                    b.Property<DateTime?>("DateReelle")
                        .HasColumnName("dateReelle")
                        .HasColumnType("datetime");

                    // DateUpdate and TimestampDateRelle are required with no default. Each run row
                    // must set them to a date within the datetime range.
                    b.Property<DateTime>("DateUpdate")
                        .HasColumnName("dateUpdate")
                        .HasColumnType("datetime");

                    // The run counters are nullable, so a run may record none of them.
                    b.Property<int?>("FirmsUpdated")
                        .HasColumnName("firmsUpdated");

                    b.Property<int?>("InscriptionsUpdated")
                        .HasColumnName("inscriptionsUpdated");

                    b.Property<int?>("MembersUpdated")
                        .HasColumnName("membersUpdated");

                    b.Property<string>("Message")
                        .IsUnicode(false);

                    // NomFichier holds up to 500 characters.
                    b.Property<string>("NomFichier")
                        .HasColumnName("nomFichier")
                        .HasMaxLength(500)
                        .IsUnicode(false);

                    b.Property<int?>("OfficesUpdated")
                        .HasColumnName("officesUpdated");

                    b.Property<int?>("PhotosUpdated")
                        .HasColumnName("photosUpdated");

                    // ProviderId defaults to 1 and is a required foreign key to dataproviders. A
                    // new run left at 0, the CLR default, is therefore stored with provider 1, and
                    // that insert passes only if a dataproviders row with Id 1 exists. A data
                    // provider that still has update runs cannot be deleted, because this
                    // relationship sets no delete rule and the database refuses the delete.
                    b.Property<long>("ProviderId")
                        .ValueGeneratedOnAdd()
                        .HasDefaultValueSql("((1))");

                    // Status defaults to 10. A new run saved with 0 is stored as 10, and 0 can
                    // only be set afterwards by an update.
                    b.Property<byte>("Status")
                        .ValueGeneratedOnAdd()
                        .HasDefaultValueSql("((10))");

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

                    // This index serves joins from runs to their data provider.
                    b.HasIndex("ProviderId");

                    b.ToTable("updates");
                });

            // Fixed values are keyed by domain and value together. The same value may recur in
            // different domains, but only once per domain.
            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.ValeursFixes", b =>
                {
                    b.Property<string>("Domaine")
                        .HasColumnName("DOMAINE")
                        .HasMaxLength(70)
                        .IsUnicode(false);

                    // Valeur is part of the key and holds at most ten characters.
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

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Bureaux", b =>
                {
                    // HasConstraintName pins a name that EF would otherwise derive from the table
                    // and column names. The next diff matches constraints by this name, so
                    // renaming either side here drops and recreates the constraint.
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Firmes", "FirmeCodeNavigation")
                        .WithMany("Bureaux")
                        .HasForeignKey("FirmeCode")
                        .HasConstraintName("FK_bureaux_firmes_CODE");

                    b.HasOne("Calvora.DAL.RealEstate.Entities.Dataproviders", "Provider")
                        .WithMany("Bureaux")
                        .HasForeignKey("ProviderId");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.CaracteristiquesDictionnaireProvider", b =>
                {
                    b.HasOne("Calvora.DAL.RealEstate.Entities.CaracteristiquesGlobales", "CaracteristiqueGlobaleNavigation")
                        .WithMany("CaracteristiquesDictionnaireProviders")
                        .HasForeignKey("CaracteristiqueGlobaleId");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.CaracteristiquesInscription", b =>
                {
                    // CaracteristiqueId points at the provider dictionary, not at
                    // caracteristiques_globales. Deleting a dictionary entry removes every
                    // listing's link to it.
                    b.HasOne("Calvora.DAL.RealEstate.Entities.CaracteristiquesDictionnaireProvider", "CaracteristiquesDictionnaireProviderNavigation")
                        .WithMany("CaracteristiquesInscriptionNavigation")
                        .HasForeignKey("CaracteristiqueId")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Deleting a listing removes its feature links.
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Inscriptions", "NoInscriptionNavigation")
                        .WithMany("Caracteristique")
                        .HasForeignKey("NoInscription")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Firmes", b =>
                {
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Dataproviders", "Provider")
                        .WithMany("Firmes")
                        .HasForeignKey("ProviderId");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Groupes", b =>
                {
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Dataproviders", "Provider")
                        .WithMany("Groupes")
                        .HasForeignKey("ProviderId");

                    // This constraint name is fixed explicitly. Renaming it makes the next diff
                    // drop and recreate the constraint.
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Sellers", "Seller")
                        .WithMany("Groupes")
                        .HasForeignKey("SellerId")
                        .HasConstraintName("FK_groupes_Sellers");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.GroupesBureaux", b =>
                {
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Bureaux", "Bureau")
                        .WithMany("GroupesBureaux")
                        .HasForeignKey("BureauId");

                    // The group side cascades, but the office side sets no delete rule. Deleting
                    // an office still linked to a group is therefore refused.
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Groupes", "Groupe")
                        .WithMany("GroupesBureaux")
                        .HasForeignKey("GroupeId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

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

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.GroupesIdx", b =>
                {
                    // A required foreign key with no OnDelete call here has EF's ClientSetNull
                    // behaviour. The database constraint takes no action, so deleting a group that
                    // still has rows in groupes_IDX fails. The same holds for deleting the
                    // referenced ProviderAccount.
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Groupes", "Groupe")
                        .WithMany("GroupesIdx")
                        .HasForeignKey("GroupeId")
                        .HasConstraintName("FK_groupe_IDX_groupes");

                    // This constraint name is fixed as written. The next diff matches on it, so it
                    // must equal the name in the database.
                    b.HasOne("Calvora.DAL.RealEstate.Entities.ProviderAccount", "ProviderAccountIdx")
                        .WithMany("GroupesIdx")
                        .HasForeignKey("ProviderAccountIdxId")
                        .HasConstraintName("FK_groupe_IDX_groupe_IDX");
                });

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

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.ImmoLogs", b =>
                {
                    // Deleting an update run deletes its log rows. Logs written with a null
                    // UpdateId are not tied to any run and stay.
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Updates", "Update")
                        .WithMany("ImmoLogs")
                        .HasForeignKey("UpdateId")
                        .HasConstraintName("FK_ImmoLogs_Updates_UpdateId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Inscriptions", b =>
                {
                    // Only the first listing agent is a foreign key. A member who is still
                    // AgentInscripteur1 on a listing cannot be deleted, because no delete rule is
                    // set. AgentInscripteur2 to 4 are plain text, and the database checks them
                    // against nothing.
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Membres", "AgentInscripteur1Navigation")
                        .WithMany("Inscriptions")
                        .HasForeignKey("AgentInscripteur1")
                        .HasConstraintName("FK_inscriptions_membres_Agent1");

                    b.HasOne("Calvora.DAL.RealEstate.Entities.Bureaux", "BureauInscripteur1Navigation")
                        .WithMany("Inscriptions")
                        .HasForeignKey("BureauInscripteur1")
                        .HasConstraintName("FK_inscriptions_bureaux_Office1");

                    // Deleting a municipality nulls MunCode on its listings instead of removing
                    // them. The column is varchar(20) to match Municipalites.Code.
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
                    // This is a required group link with no delete rule. Remove these rows before
                    // deleting the group.
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Groupes", "Groupe")
                        .WithMany("IusersImmoGroups")
                        .HasForeignKey("GroupeId")
                        .HasConstraintName("FK_iusers_ImmoGroups_groupes_Id");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.ListingMedia", b =>
                {
                    // ListingMedia rows go with their listing on delete, through the named
                    // constraint.
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Inscriptions", "NoInscriptionNavigation")
                        .WithMany("ListingMedia")
                        .HasForeignKey("NoInscription")
                        .HasConstraintName("FK_ListingMedia_Inscriptions")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.MembrePresence", b =>
                {
                    // This is one-to-one between a member and its presence row. WithOne needs the
                    // dependent type named in HasForeignKey, so the foreign key is spelled out by
                    // entity name. Deleting the member deletes its presence row.
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Membres", "Membre")
                        .WithOne("MembrePresence")
                        .HasForeignKey("Calvora.DAL.RealEstate.Entities.MembrePresence", "MembreCode")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Membres", b =>
                {
                    // Deleting an office that members still point at through BurCode is refused by
                    // the database. Offices referenced by listings through BureauInscripteur1 are
                    // blocked the same way.
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Bureaux", "BurCodeNavigation")
                        .WithMany("Membres")
                        .HasForeignKey("BurCode")
                        .HasConstraintName("FK_membres_bureaux_CODE");

                    b.HasOne("Calvora.DAL.RealEstate.Entities.Dataproviders", "Provider")
                        .WithMany("Membres")
                        .HasForeignKey("ProviderId");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Municipalites", b =>
                {
                    // When a region is deleted, its municipalities remain and get RegionCode set
                    // to null.
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Regions", "Region")
                        .WithMany("Municipalites")
                        .HasForeignKey("RegionCode")
                        .OnDelete(DeleteBehavior.SetNull);
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Photos", b =>
                {
                    // Photos, media, remarks and feature links all cascade from the listing.
                    // Deleting one Inscriptions row removes every photos, ListingMedia, remarques
                    // and caracteristiques_inscription row that carries its NO_INSCRIPTION.
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Inscriptions", "NoInscriptionNavigation")
                        .WithMany("Photos")
                        .HasForeignKey("NoInscription")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.PlayersGroupes", b =>
                {
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Groupes", "Groupe")
                        .WithMany("PlayersGroupes")
                        .HasForeignKey("GroupeId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Remarques", b =>
                {
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Inscriptions", "Listing")
                        .WithMany("Remarques")
                        .HasForeignKey("NoInscription")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.SousRegions", b =>
                {
                    // Deleting a region deletes its sub-regions. Each sub-region deleted this way
                    // in turn nulls SousRegionCode on its listings. Municipalities of the region
                    // only lose their RegionCode.
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Regions", "Region")
                        .WithMany("SousRegions")
                        .HasForeignKey("RegionCode")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Updates", b =>
                {
                    // This is a required link with no delete rule, so a provider cannot be deleted
                    // while runs reference it.
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Dataproviders", "Provider")
                        .WithMany("Updates")
                        .HasForeignKey("ProviderId")
                        .HasConstraintName("FK_Updates_dataproviders_ProviderId");
                });
#pragma warning restore 612, 618
        }
    }
}
