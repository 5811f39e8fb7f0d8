/*
 * Maps each entity class of SyneRioDataContext to SQL Server: table and column names, varchar
 * lengths, datetime column types, database defaults, keys, indexes and relationships with their
 * delete rules. EF Core runs OnModelCreating while building the model, which it caches per context
 * type by default, and every query, insert, update and generated migration follows that model.
 * Most reference tables (offices, firms, members, municipalities, regions, sub-regions, listings)
 * use a caller-supplied string code as primary key and keep an identity int Id as an alternate
 * key; child rows point at those codes. Whether several integer Ids are generated by the database
 * depends on the _AllowAutoGenerated field read during that build.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;

namespace Calvora.DAL.RealEstate.Entities;

public partial class SyneRioDataContext : DbContext
{
    /// <summary>
    /// Each modelBuilder.Entity block adds to one model that EF Core finalizes after this method
    /// returns, so the order of the blocks does not matter and a relationship may name an entity
    /// configured further down. Calls on the same property add up, and a later call on the same
    /// facet replaces an earlier one. Properties not mentioned at all are still mapped by
    /// convention: column name equal to the property name and SQL type taken from the CLR type.
    /// </summary>
    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // Offices: the string Code is the primary key that members, listings and group links refer
        // to, while Id is a database identity that is unique but not used by the relationships
        // configured here.
        modelBuilder.Entity<Bureaux>(entity =>
        {
            // With Code as primary key, every relationship that targets Bureaux without a
            // HasPrincipalKey joins on Code; that is why Membres.BurCode,
            // Inscriptions.BureauInscripteur1 and GroupesBureaux.BureauId are all varchar(100),
            // the same width as this key, so any office code fits in them.
            entity.HasKey(e => e.Code);

            // UseIdentityColumn makes SQL Server assign Id on insert even though Id is not the
            // key; EF Core leaves it out of the INSERT while it holds the CLR default and reads
            // the generated value back, so a new office has its Id only after SaveChanges.
            entity.Property(e => e.Id).UseIdentityColumn();
            // As an alternate key, Id gets a unique constraint, and EF Core treats its value as
            // read-only once the row is saved: changing Id on a tracked, saved office makes
            // SaveChanges throw. The index declared after it covers the same column.
            entity.HasAlternateKey(e => e.Id);
            entity.HasIndex(e => e.Id);

            entity.ToTable("bureaux");

            // ValueGeneratedNever means the caller must set Code before adding an office; EF Core
            // expects no value from the database. An office with a null Code cannot be tracked,
            // and two offices with the same Code clash on the primary key, in the context or in
            // the database.
            entity.Property(e => e.Code)
                .HasColumnName("CODE")
                .HasMaxLength(100)
                .IsUnicode(false)
                .ValueGeneratedNever();
            // Properties configured only by column name, such as Actif, Poste1 or TemplateId, keep
            // the SQL type EF Core derives from their CLR type and their nullability from it as
            // well.
            entity.Property(e => e.Actif).HasColumnName("ACTIF");
            // HasMaxLength together with IsUnicode(false) maps to varchar(n) on SQL Server: text
            // is stored in the column's single-byte code page rather than as Unicode. EF Core does
            // not check lengths before saving, so an eleven-character Bureau value is sent as is
            // and the database rejects the save with a truncation error.
            entity.Property(e => e.Bureau)
                .HasColumnName("BUREAU")
                .HasMaxLength(10)
                .IsUnicode(false);
            entity.Property(e => e.CodePostal)
                .HasColumnName("CODE_POSTAL")
                .HasMaxLength(20)
                .IsUnicode(false);
            entity.Property(e => e.Courriel)
                .HasColumnName("COURRIEL")
                .HasMaxLength(150)
                .IsUnicode(false);
            // HasColumnType("datetime") replaces EF Core's default datetime2. datetime rounds to
            // steps of .000, .003 and .007 seconds, so a time ending in .005 seconds reads back
            // ending in .007, and DateTime.MinValue lies outside its range, so a non-nullable date
            // left unset fails on save. The same holds for every datetime column in this model.
            entity.Property(e => e.DateCreate)
                .HasColumnName("DATE_CREATE")
                .HasColumnType("datetime");
            entity.Property(e => e.DateModifEnr)
                .HasColumnName("DATE_MODIF_ENR")
                .HasColumnType("datetime");
            entity.Property(e => e.DateUpdate)
                .HasColumnName("DATE_UPDATE")
                .HasColumnType("datetime");
            entity.Property(e => e.DirecteurCode)
                .HasColumnName("DIRECTEUR_CODE")
                .HasMaxLength(10)
                .IsUnicode(false);
            // FirmeCode is varchar(50), the same width as Firmes.Code, which it references through
            // the relationship configured below.
            entity.Property(e => e.FirmeCode)
                .HasColumnName("FIRME_CODE")
                .HasMaxLength(50)
                .IsUnicode(false);
            entity.Property(e => e.Municipalite)
                .HasColumnName("MUNICIPALITE")
                .HasMaxLength(50)
                .IsUnicode(false);
            entity.Property(e => e.NoCivique)
                .HasColumnName("NO_CIVIQUE")
                .HasMaxLength(10)
                .IsUnicode(false);
            entity.Property(e => e.NomLegal)
                .HasColumnName("NOM_LEGAL")
                .HasMaxLength(100)
                .IsUnicode(false);
            entity.Property(e => e.NomRue)
                .HasColumnName("NOM_RUE")
                .HasMaxLength(120)
                .IsUnicode(false);
            entity.Property(e => e.NonMls).HasColumnName("NON_MLS");
            entity.Property(e => e.Pays)
                .HasColumnName("PAYS")
                .HasMaxLength(50)
                .IsUnicode(false);
            entity.Property(e => e.Poste1).HasColumnName("POSTE_1");
            entity.Property(e => e.Poste2).HasColumnName("POSTE_2");
            entity.Property(e => e.ProviderId).HasColumnName("providerId");
            entity.Property(e => e.Province)
                .HasColumnName("PROVINCE")
                .HasMaxLength(30)
                .IsUnicode(false);
            entity.Property(e => e.SiteWeb)
                .HasColumnName("SITE_WEB")
                .HasMaxLength(150)
                .IsUnicode(false);
            entity.Property(e => e.Telephone1)
                .HasColumnName("TELEPHONE_1")
                .HasMaxLength(20)
                .IsUnicode(false);
            entity.Property(e => e.Telephone2)
                .HasColumnName("TELEPHONE_2")
                .HasMaxLength(20)
                .IsUnicode(false);
            entity.Property(e => e.TelephoneFax)
                .HasColumnName("TELEPHONE_FAX")
                .HasMaxLength(20)
                .IsUnicode(false);
            entity.Property(e => e.TemplateId).HasColumnName("TEMPLATE_ID");

            // Each office points to its firm through FirmeCode, joined to Firmes' primary key
            // Code, under the constraint name FK_bureaux_firmes_CODE. No OnDelete is given, so
            // convention decides: cascade if FirmeCode is required, otherwise ClientSetNull, where
            // the database takes no action and EF Core only clears FirmeCode on offices it is
            // tracking when their firm is deleted.
            entity.HasOne(d => d.FirmeCodeNavigation).WithMany(p => p.Bureaux)
                .HasForeignKey(d => d.FirmeCode)
                .HasConstraintName("FK_bureaux_firmes_CODE");

            // Offices also belong to a provider through ProviderId; with no constraint name or
            // delete rule given, EF Core uses its default constraint name and the same
            // convention-based delete rule as the firm link.
            entity.HasOne(d => d.Provider).WithMany(p => p.Bureaux)
                .HasForeignKey(d => d.ProviderId);
        });

        // Provider-specific characteristic labels, each tied to one global characteristic and
        // referenced by the listing links in caracteristiques_inscription.
        modelBuilder.Entity<CaracteristiquesDictionnaireProvider>(entity =>
        {
            entity.ToTable("caracteristiques_dictionnaire_provider");

            // Id is the primary key by convention because of its name; ValueGeneratedNever
            // switches off the identity an int key would otherwise get, so every row must be
            // inserted with its Id already set, and a second row with an Id already present fails
            // on the key.
            entity.Property(e => e.Id)
                .HasColumnType("int")
                .HasColumnName("ID")
                .ValueGeneratedNever();
            entity.Property(e => e.CaracteristiqueGlobaleId)
                .HasColumnType("int")
                .HasColumnName("CARACTERISTIQUE_GLOBALE_ID");
            entity.Property(e => e.DateCreate)
                .HasColumnName("DATE_CREATE")
                .HasColumnType("datetime");
            entity.Property(e => e.DescriptionAnglaise)
                .HasColumnName("DESCRIPTION_ANGLAISE")
                .HasMaxLength(100)
                .IsUnicode(false);
            entity.Property(e => e.DescriptionFrancaise)
                .HasColumnName("DESCRIPTION_FRANCAISE")
                .HasMaxLength(100)
                .IsUnicode(false);

            // Each dictionary row points at one global characteristic through
            // CaracteristiqueGlobaleId. With no OnDelete, a non-nullable int foreign key makes
            // this relationship required, and convention then cascades deleting a global
            // characteristic to its dictionary rows.
            entity.HasOne(d => d.CaracteristiqueGlobaleNavigation).WithMany(p => p.CaracteristiquesDictionnaireProviders)
                .HasForeignKey(k => k.CaracteristiqueGlobaleId);
        });

        modelBuilder.Entity<CaracteristiquesGlobales>(entity =>
        {
            entity.ToTable("caracteristiques_globales");

            // As in the dictionary table, ids here are set by the caller rather than the database.
            // Column names in this table are lower case, unlike the upper-case names of
            // caracteristiques_dictionnaire_provider.
            entity.Property(e => e.Id)
                .HasColumnType("int")
                .HasColumnName("id")
                .ValueGeneratedNever();
            entity.Property(e => e.DescriptionAnglaise)
                .HasColumnName("description_anglaise")
                .HasMaxLength(100)
                .IsUnicode(false);
            entity.Property(e => e.DescriptionFrancaise)
                .HasColumnName("description_francaise")
                .HasMaxLength(100)
                .IsUnicode(false);
        });

        modelBuilder.Entity<CaracteristiquesInscription>(entity =>
        {
            // The pair (NoInscription, CaracteristiqueId) is the key, so a listing can carry a
            // given characteristic once: adding the same pair a second time is refused by the
            // change tracker in one context and by the primary key across contexts.
            entity.HasKey(e => new { e.NoInscription, e.CaracteristiqueId });

            entity.ToTable("caracteristiques_inscription");

            // varchar(100), matching Inscriptions.NoInscription, so every listing number fits.
            entity.Property(e => e.NoInscription)
                .HasColumnName("NO_INSCRIPTION")
                .HasMaxLength(100)
                .IsUnicode(false);
            entity.Property(e => e.CaracteristiqueId)
                .HasColumnType("int")
                .HasColumnName("CARACTERISTIQUE_ID");

            // Joins to Inscriptions' primary key NoInscription. Because NoInscription is part of
            // this table's key it can never be null, so the relationship is required and
            // convention cascades: deleting a listing deletes its characteristic rows.
            entity.HasOne(d => d.NoInscriptionNavigation).WithMany(p => p.Caracteristique)
                .HasForeignKey(d => d.NoInscription);

            // The characteristic side targets CaracteristiquesDictionnaireProvider.Id, not the
            // global table. It is also required, being part of the key, so deleting a dictionary
            // entry cascades to every listing link that uses it; together with the listing
            // relationship this makes the table a many-to-many join.
            entity.HasOne(d => d.CaracteristiquesDictionnaireProviderNavigation).WithMany(p => p.CaracteristiquesInscriptionNavigation)
                .HasForeignKey(d => d.CaracteristiqueId);
        });

        // No ToTable or HasColumnName calls, so the table name and column names come from EF
        // Core's conventions; only lengths, Unicode and requiredness are set.
        modelBuilder.Entity<ClientContactAddresses>(entity =>
        {
            // When _AllowAutoGenerated is false, Id must be set by the caller and is sent in the
            // INSERT as given, so rows with ids known in advance can be written unchanged; when
            // true nothing is added and an integer Id stays a database identity by convention. The
            // flag is read while the model is built, and that cached model then serves later
            // context instances.
            if (!_AllowAutoGenerated) entity.Property(e => e.Id).ValueGeneratedNever();

            entity.Property(e => e.City)
                .HasMaxLength(20)
                .IsUnicode(false);
            // IsRequired makes ContactId NOT NULL, so an address saved with a null ContactId is
            // rejected by the database.
            entity.Property(e => e.ContactId)
                .IsRequired()
                .HasMaxLength(50)
                .IsUnicode(false);
            entity.Property(e => e.Country)
                .HasMaxLength(50)
                .IsUnicode(false);
            // CountryCode holds at most two characters; a three-letter code fails at the database
            // when saved.
            entity.Property(e => e.CountryCode)
                .HasMaxLength(2)
                .IsUnicode(false);
            entity.Property(e => e.Line1)
                .HasMaxLength(100)
                .IsUnicode(false);
            entity.Property(e => e.Line2)
                .HasMaxLength(100)
                .IsUnicode(false);
            entity.Property(e => e.Line3)
                .HasMaxLength(100)
                .IsUnicode(false);
            entity.Property(e => e.Line4)
                .HasMaxLength(100)
                .IsUnicode(false);
            entity.Property(e => e.PostalCode)
                .HasMaxLength(15)
                .IsUnicode(false);
            entity.Property(e => e.Province)
                .HasMaxLength(50)
                .IsUnicode(false);
            entity.Property(e => e.ProvinceCode)
                .HasMaxLength(20)
                .IsUnicode(false);
        });

        modelBuilder.Entity<Dataproviders>(entity =>
        {
            // Data sources, referenced by offices, firms, members, groups, listings and update
            // runs through their ProviderId.
            entity.ToTable("dataproviders");

            // Naming Id without further options leaves it fully to convention: primary key, and
            // database-generated if it is an integer.
            entity.Property(e => e.Id);
            entity.Property(e => e.Active).HasColumnName("active");
            // HasDefaultValueSql sets the column default used when an INSERT leaves the column
            // out. EF Core leaves it out whenever the property holds its CLR default, so if this
            // property is a non-nullable int, a provider created with 0 is stored as 40; with a
            // nullable type, only null triggers the default.
            entity.Property(e => e.ListingPhotosDifferenceThresholdPercentage).HasDefaultValueSql("((40))");
            entity.Property(e => e.ListingsDifferenceThresholdPercentage).HasDefaultValueSql("((10))");
            entity.Property(e => e.MainProvider)
                .HasMaxLength(255)
                .IsUnicode(false);
            // Same rule: an unset MaximumDaysBetweenUpdates is stored as 2, and the listings
            // threshold above as 10.
            entity.Property(e => e.MaximumDaysBetweenUpdates).HasDefaultValueSql("((2))");
            // Name is NOT NULL, at most 255 characters; a provider without a name cannot be saved.
            entity.Property(e => e.Name)
                .IsRequired()
                .HasColumnName("name")
                .HasMaxLength(255)
                .IsUnicode(false);
            entity.Property(e => e.Prefix)
                .HasColumnName("prefix")
                .HasMaxLength(50)
                .IsUnicode(false);
            // The default 0 equals an int's CLR default, so for a non-nullable Priority the stored
            // value is 0 whether or not EF Core sends it.
            entity.Property(e => e.Priority).HasDefaultValueSql("((0))");
            // If ValidateThresholds is a non-nullable bool, false is its CLR default and is not
            // sent, so the database stores 1 and the provider reads back as true; only a nullable
            // type lets false be inserted.
            entity.Property(e => e.ValidateThresholds).HasDefaultValueSql("((1))");
        });

        modelBuilder.Entity<EzmaxDepartments>(entity =>
        {
            entity.ToTable("ezmaxDepartments");

            // Department ids follow the same _AllowAutoGenerated switch: caller-supplied when it
            // is false, database-generated by convention when it is true.
            if (!_AllowAutoGenerated) entity.Property(e => e.Id).ValueGeneratedNever();

            // DepartmentCode and DepartmentName1 are NOT NULL; DepartmentName2 may be left null.
            entity.Property(e => e.DepartmentCode)
                .IsRequired()
                .HasMaxLength(20)
                .IsUnicode(false);
            entity.Property(e => e.DepartmentName1)
                .IsRequired()
                .HasMaxLength(50)
                .IsUnicode(false);
            entity.Property(e => e.DepartmentName2)
                .HasMaxLength(50)
                .IsUnicode(false);
        });

        modelBuilder.Entity<Firmes>(entity =>
        {
            // Firms follow the office pattern: the caller-supplied string Code is the primary key
            // that Bureaux.FirmeCode and GroupesFirmes.FirmeId point to, both varchar(50) like
            // this key, and Id is a database identity kept unique as an alternate key.
            entity.HasKey(e => e.Code);

            entity.Property(e => e.Id).UseIdentityColumn();
            entity.HasAlternateKey(e => e.Id);
            entity.HasIndex(e => e.Id);

            entity.ToTable("firmes");

            // ValueGeneratedNever: each firm must be added with its Code set, and a repeated Code
            // fails on the primary key.
            entity.Property(e => e.Code)
                .HasColumnName("CODE")
                .HasMaxLength(50)
                .IsUnicode(false)
                .ValueGeneratedNever();
            entity.Property(e => e.BanniereCode)
                .HasColumnName("BANNIERE_CODE")
                .HasMaxLength(10)
                .IsUnicode(false);
            entity.Property(e => e.CourtierCode)
                .HasColumnName("COURTIER_CODE")
                .HasMaxLength(10)
                .IsUnicode(false);
            entity.Property(e => e.DateCreate)
                .HasColumnName("DATE_CREATE")
                .HasColumnType("datetime");
            entity.Property(e => e.DateModifEnr)
                .HasColumnName("DATE_MODIF_ENR")
                .HasColumnType("datetime");
            entity.Property(e => e.DateUpdate)
                .HasColumnName("DATE_UPDATE")
                .HasColumnType("datetime");
            entity.Property(e => e.FirmePrincipale)
                .HasColumnName("FIRME_PRINCIPALE")
                .HasMaxLength(20)
                .IsUnicode(false);
            entity.Property(e => e.LonewolfLastApicall)
                .HasColumnName("LonewolfLastAPICall")
                .HasColumnType("datetime");
            entity.Property(e => e.NoCertificat)
                .HasColumnName("NO_CERTIFICAT")
                .HasMaxLength(10)
                .IsUnicode(false);
            entity.Property(e => e.NomLegal)
                .HasColumnName("NOM_LEGAL")
                .HasMaxLength(100)
                .IsUnicode(false);
            entity.Property(e => e.ProviderAccountIdxId).HasColumnName("providerAccountIdxId");
            entity.Property(e => e.ProviderId).HasColumnName("providerId");
            entity.Property(e => e.TypeCertificat)
                .HasColumnName("TYPE_CERTIFICAT")
                .HasMaxLength(10)
                .IsUnicode(false);

            // Firms belong to a provider through ProviderId, with delete behavior chosen by
            // convention from whether ProviderId can be null.
            entity.HasOne(d => d.Provider).WithMany(p => p.Firmes)
                .HasForeignKey(d => d.ProviderId);
        });

        modelBuilder.Entity<FirmThirdPartyApicall>(entity =>
        {
            // One row per firm code, set by the caller since ValueGeneratedNever applies. FirmCode
            // is varchar(20) while Firmes.Code allows 50, so a firm whose code is longer than 20
            // characters cannot have a row here.
            entity.HasKey(e => e.FirmCode);

            entity.ToTable("FirmThirdPartyAPICall");

            entity.Property(e => e.FirmCode)
                .HasColumnName("FIRM_CODE")
                .HasMaxLength(20)
                .IsUnicode(false)
                .ValueGeneratedNever();
            entity.Property(e => e.LonewolfLastApicall)
                .HasColumnName("LonewolfLastAPICall")
                .HasColumnType("datetime");
        });

        modelBuilder.Entity<GenresProprietes>(entity =>
        {
            // Property kinds are keyed by the GENRE_PROPRIETE text itself, supplied by the caller.
            // Inscriptions.GenrePropriete uses the same varchar(30), so any value a listing holds
            // fits this key column.
            entity.HasKey(e => e.GenrePropriete);

            entity.ToTable("genres_proprietes");

            entity.Property(e => e.GenrePropriete)
                .HasColumnName("GENRE_PROPRIETE")
                .HasMaxLength(30)
                .IsUnicode(false)
                .ValueGeneratedNever();
            // CategoriePropriete is NOT NULL here; a property kind cannot be saved without its
            // category.
            entity.Property(e => e.CategoriePropriete)
                .IsRequired()
                .HasColumnName("CATEGORIE_PROPRIETE")
                .HasMaxLength(30)
                .IsUnicode(false);
            entity.Property(e => e.DateCreate)
                .HasColumnName("DATE_CREATE")
                .HasColumnType("datetime");
            entity.Property(e => e.DateModifEnr)
                .HasColumnName("DATE_MODIF_ENR")
                .HasColumnType("datetime");
            entity.Property(e => e.DateUpdate)
                .HasColumnName("DATE_UPDATE")
                .HasColumnType("datetime");
            // Abbreviated descriptions are limited to 15 characters and full descriptions to 200,
            // per language.
            entity.Property(e => e.DescriptionAbregeeAnglaise)
                .HasColumnName("DESCRIPTION_ABREGEE_ANGLAISE")
                .HasMaxLength(15)
                .IsUnicode(false);
            entity.Property(e => e.DescriptionAbregeeFrancaise)
                .HasColumnName("DESCRIPTION_ABREGEE_FRANCAISE")
                .HasMaxLength(15)
                .IsUnicode(false);
            entity.Property(e => e.DescriptionAnglaise)
                .HasColumnName("DESCRIPTION_ANGLAISE")
                .HasMaxLength(200)
                .IsUnicode(false);
            entity.Property(e => e.DescriptionFrancaise)
                .HasColumnName("DESCRIPTION_FRANCAISE")
                .HasMaxLength(200)
                .IsUnicode(false);
        });

        modelBuilder.Entity<Groupes>(entity =>
        {
            entity.ToTable("groupes");

            // HasColumnType fixes Id as int whatever the flag says; the conditional call below
            // then only decides whether the database generates it.
            entity.Property(e => e.Id)
                .HasColumnType("int");
            if (!_AllowAutoGenerated) entity.Property(e => e.Id).ValueGeneratedNever();

            entity.Property(e => e.Description)
                .HasMaxLength(255)
                .IsUnicode(false);
            entity.Property(e => e.LastUpdated)
                .HasColumnName("lastUpdated")
                .HasColumnType("datetime");
            entity.Property(e => e.Name)
                .IsRequired()
                .HasMaxLength(255)
                .IsUnicode(false);
            entity.Property(e => e.NonMls).HasColumnName("NON_MLS");
            entity.Property(e => e.OfficeEmailAddress)
                .HasMaxLength(255)
                .IsUnicode(false);
            entity.Property(e => e.OtherEmailAddress)
                .HasColumnName("otherEmailAddress")
                .HasMaxLength(255)
                .IsUnicode(false);
            entity.Property(e => e.Phone)
                .HasMaxLength(255)
                .IsUnicode(false);
            entity.Property(e => e.ProviderId).HasColumnName("providerId");

            // A group belongs to a provider and, through SellerId, to a seller under the
            // constraint name FK_groupes_Sellers; both delete rules come from convention,
            // depending on whether ProviderId and SellerId can be null.
            entity.HasOne(d => d.Provider).WithMany(p => p.Groupes)
                .HasForeignKey(d => d.ProviderId);

            entity.HasOne(d => d.Seller).WithMany(p => p.Groupes)
                .HasForeignKey(d => d.SellerId)
                .HasConstraintName("FK_groupes_Sellers");
        });

        modelBuilder.Entity<GroupesBureaux>(entity =>
        {
            // Links between groups and offices. Id is this table's own key and, with no
            // ValueGeneratedNever, is an identity by convention regardless of _AllowAutoGenerated.
            entity.ToTable("groupes_bureaux");

            entity.Property(e => e.Id)
                .HasColumnType("int");
            // BureauId stores an office Code, not the office's identity Id, hence varchar(100)
            // like Bureaux.Code.
            entity.Property(e => e.BureauId)
                .HasColumnName("bureauId")
                .HasMaxLength(100)
                .IsUnicode(false);
            entity.Property(e => e.GroupeId)
                .HasColumnType("int")
                .HasColumnName("groupeId");

            // Because the key is the row Id and not the (GroupeId, BureauId) pair, the same group
            // and office can be linked by more than one row; code that counts or removes links
            // should allow for that.
            entity.HasOne(d => d.Bureau).WithMany(p => p.GroupesBureaux)
                .HasForeignKey(d => d.BureauId);

            entity.HasOne(d => d.Groupe).WithMany(p => p.GroupesBureaux)
                .HasForeignKey(d => d.GroupeId);
        });

        modelBuilder.Entity<GroupesFirmes>(entity =>
        {
            // Same shape as groupes_bureaux, for firms: FirmeId holds a firm Code, varchar(50)
            // like Firmes.Code, and Id is an identity by convention.
            entity.ToTable("groupes_firmes");

            entity.Property(e => e.Id)
                .HasColumnType("int");
            entity.Property(e => e.FirmeId)
                .HasColumnName("firmeId")
                .HasMaxLength(50)
                .IsUnicode(false);
            entity.Property(e => e.GroupeId)
                .HasColumnType("int")
                .HasColumnName("groupeId");

            // Both links follow convention for deletes: cascade where the foreign key cannot be
            // null, ClientSetNull where it can.
            entity.HasOne(d => d.Firme).WithMany(p => p.GroupesFirmes)
                .HasForeignKey(d => d.FirmeId);

            entity.HasOne(d => d.Groupe).WithMany(p => p.GroupesFirmes)
                .HasForeignKey(d => d.GroupeId);
        });

        modelBuilder.Entity<GroupesIdx>(entity =>
        {
            entity.ToTable("groupes_IDX");

            // Id is mapped to the lower-case column id and, with no generation setting, is an
            // identity by convention.
            entity.Property(e => e.Id)
                .HasColumnType("int")
                .HasColumnName("id");
            entity.Property(e => e.GroupeId)
                .HasColumnType("int")
                .HasColumnName("groupeId");
            entity.Property(e => e.ProviderAccountIdxId).HasColumnName("providerAccountIdxId");

            // ClientSetNull leaves the database constraint without an action, so deleting a group
            // that still has groupes_IDX rows fails in the database unless those rows are loaded;
            // for loaded rows EF Core sets GroupeId to null before deleting the group, which works
            // only if GroupeId is nullable.
            entity.HasOne(d => d.Groupe).WithMany(p => p.GroupesIdx)
                .HasForeignKey(d => d.GroupeId)
                .OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_groupe_IDX_groupes");
        });

        modelBuilder.Entity<GroupesMembres>(entity =>
        {
            entity.ToTable("groupes_membres");

            // Membership rows between groups and members, each with its own identity Id.
            entity.Property(e => e.Id)
                .HasColumnType("int");
            entity.Property(e => e.GroupeId)
                .HasColumnType("int")
                .HasColumnName("groupeId");
            // MembreId holds a member Code, varchar(100) like Membres.Code.
            entity.Property(e => e.MembreId)
                .HasColumnName("membreId")
                .HasMaxLength(100)
                .IsUnicode(false);

            entity.HasOne(d => d.Groupe).WithMany(p => p.GroupesMembres)
                .HasForeignKey(d => d.GroupeId);

            // Cascade: deleting a member also deletes its memberships, in the database and among
            // tracked entities; the group side follows convention.
            entity.HasOne(d => d.Membre).WithMany(p => p.GroupesMembres)
                .HasForeignKey(d => d.MembreId)
                .OnDelete(DeleteBehavior.Cascade);
        });

        modelBuilder.Entity<ImmoClientCodes>(entity =>
        {
            if (!_AllowAutoGenerated) entity.Property(e => e.Id).ValueGeneratedNever();

            // ClientCode and Name are NOT NULL; ClientToken and FirmCode may be null.
            entity.Property(e => e.ClientCode)
                .IsRequired()
                .HasMaxLength(20)
                .IsUnicode(false);
            entity.Property(e => e.ClientToken)
                .HasColumnName("clientToken")
                .HasMaxLength(50)
                .IsUnicode(false);
            // When EF Core leaves DateCreate out of the INSERT, which happens while the property
            // holds its CLR default, the database fills it with getdate(), the server's local
            // time; a value set in code is stored instead.
            entity.Property(e => e.DateCreate)
                .HasDefaultValueSql("(getdate())")
                .HasColumnName("DATE_CREATE")
                .HasColumnType("datetime");
            entity.Property(e => e.FirmCode)
                .HasColumnName("firmCode")
                .HasMaxLength(50)
                .IsUnicode(false);
            entity.Property(e => e.Name)
                .IsRequired()
                .HasMaxLength(80)
                .IsUnicode(false);
        });

        modelBuilder.Entity<ImmoLogs>(entity =>
        {
            // The log timestamp uses datetime, so the rounding and range limits described for the
            // office dates apply here too.
            entity.Property(e => e.Date).HasColumnType("datetime");
            if (!_AllowAutoGenerated) entity.Property(e => e.Id).ValueGeneratedNever();

            // No length is given, so Exception and Message map to varchar(max) and can hold text
            // of any size.
            entity.Property(e => e.Exception).IsUnicode(false);
            // Identifier columns such as FirmId, InscriptionId, MemberId and OfficeId are plain
            // varchar(255) text, with no relationship to the firm, listing, member or office
            // tables in this block.
            entity.Property(e => e.FirmId)
                .HasMaxLength(255)
                .IsUnicode(false);
            entity.Property(e => e.InscriptionId)
                .HasMaxLength(255)
                .IsUnicode(false);
            entity.Property(e => e.Level)
                .HasMaxLength(255)
                .IsUnicode(false);
            entity.Property(e => e.Logger)
                .HasMaxLength(255)
                .IsUnicode(false);
            entity.Property(e => e.MemberId)
                .HasMaxLength(255)
                .IsUnicode(false);
            entity.Property(e => e.Message).IsUnicode(false);
            entity.Property(e => e.OfficeId)
                .HasMaxLength(255)
                .IsUnicode(false);
            entity.Property(e => e.Thread)
                .HasMaxLength(255)
                .IsUnicode(false);

            // Each log row points to an update run through UpdateId; Cascade means deleting an
            // Updates row deletes its log rows in the database as well as tracked ones.
            entity.HasOne(d => d.Update).WithMany(p => p.ImmoLogs)
                .HasForeignKey(d => d.UpdateId)
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_ImmoLogs_Updates_UpdateId");
        });

        modelBuilder.Entity<Inscriptions>(entity =>
        {
            // Listings are keyed by their caller-supplied number NoInscription, which photos,
            // media, remarks and characteristic links all reference with varchar(100) columns of
            // the same width.
            entity.HasKey(e => e.NoInscription);

            // As with offices, Id is an identity assigned by the database on insert and kept
            // unique as an alternate key; it is read back only after SaveChanges.
            entity.Property(e => e.Id).UseIdentityColumn();
            entity.HasAlternateKey(e => e.Id);
            entity.HasIndex(e => e.Id);

            entity.ToTable("inscriptions");

            // An index on DateUpdate lets queries that filter or sort listings by update date seek
            // instead of scanning the table.
            entity.HasIndex(e => e.DateUpdate);

            // Both this index and the primary key keep each listing number unique; the index
            // exists in the schema under the name no_ins.
            entity.HasIndex(e => e.NoInscription)
                .HasDatabaseName("no_ins")
                .IsUnique();

            entity.Property(e => e.NoInscription)
                .HasColumnName("NO_INSCRIPTION")
                .HasMaxLength(100)
                .IsUnicode(false)
                .ValueGeneratedNever();
            // ACTIF defaults to 1 in the database; if Actif is a non-nullable bool, a listing
            // saved with false is not sent that value and reads back as active.
            entity.Property(e => e.Actif)
                .HasDefaultValueSql("((1))")
                .HasColumnName("ACTIF");
            entity.Property(e => e.AdresseProprietaire1)
                .HasColumnName("ADRESSE_PROPRIETAIRE_1")
                .HasMaxLength(80)
                .IsUnicode(false);
            entity.Property(e => e.AdresseProprietaire2)
                .HasColumnName("ADRESSE_PROPRIETAIRE_2")
                .HasMaxLength(80)
                .IsUnicode(false);
            entity.Property(e => e.Age)
                .HasColumnName("AGE")
                .HasMaxLength(50)
                .IsUnicode(false);
            entity.Property(e => e.Agent1TypeDivulInteret)
                .HasColumnName("AGENT1_TYPE_DIVUL_INTERET")
                .HasMaxLength(10)
                .IsUnicode(false);
            entity.Property(e => e.Agent2TypeDivulInteret)
                .HasColumnName("AGENT2_TYPE_DIVUL_INTERET")
                .HasMaxLength(10)
                .IsUnicode(false);
            entity.Property(e => e.Agent3TypeDivulInteret)
                .HasColumnName("AGENT3_TYPE_DIVUL_INTERET")
                .HasMaxLength(10)
                .IsUnicode(false);
            entity.Property(e => e.Agent4TypeDivulInteret)
                .HasColumnName("AGENT4_TYPE_DIVUL_INTERET")
                .HasMaxLength(10)
                .IsUnicode(false);
            // Only the first agent and office slots take part in relationships: AgentInscripteur1
            // and BureauInscripteur1 are varchar(100), the width of the member and office Code
            // keys they reference, while slots 2 to 4 are plain varchar(50) columns with no
            // navigation.
            entity.Property(e => e.AgentInscripteur1)
                .HasColumnName("AGENT_INSCRIPTEUR_1")
                .HasMaxLength(100)
                .IsUnicode(false);
            entity.Property(e => e.AgentInscripteur2)
                .HasColumnName("AGENT_INSCRIPTEUR_2")
                .HasMaxLength(50)
                .IsUnicode(false);
            entity.Property(e => e.AgentInscripteur3)
                .HasColumnName("AGENT_INSCRIPTEUR_3")
                .HasMaxLength(50)
                .IsUnicode(false);
            entity.Property(e => e.AgentInscripteur4)
                .HasColumnName("AGENT_INSCRIPTEUR_4")
                .HasMaxLength(50)
                .IsUnicode(false);
            entity.Property(e => e.AireAuSol).HasColumnName("AIRE_AU_SOL");
            entity.Property(e => e.AireHabitable).HasColumnName("AIRE_HABITABLE");
            entity.Property(e => e.AncienNoInscription)
                .HasColumnName("ANCIEN_NO_INSCRIPTION")
                .HasMaxLength(50)
                .IsUnicode(false);
            entity.Property(e => e.AncienPrix).HasColumnName("ANCIEN_PRIX");
            entity.Property(e => e.AncienPrixLocation).HasColumnName("ANCIEN_PRIX_LOCATION");
            entity.Property(e => e.AnneeCertificatLocalisation).HasColumnName("ANNEE_CERTIFICAT_LOCALISATION");
            entity.Property(e => e.AnneeConstruction)
                .HasColumnName("ANNEE_CONSTRUCTION")
                .HasMaxLength(50)
                .IsUnicode(false);
            entity.Property(e => e.AnneeEvaluation)
                .HasColumnName("ANNEE_EVALUATION")
                .HasMaxLength(50)
                .IsUnicode(false);
            entity.Property(e => e.AnneeMoisEcheanceBail)
                .HasColumnName("ANNEE_MOIS_ECHEANCE_BAIL")
                .HasMaxLength(6)
                .IsUnicode(false);
            entity.Property(e => e.AnneePlanArpentage).HasColumnName("ANNEE_PLAN_ARPENTAGE");
            entity.Property(e => e.Appartement)
                .HasColumnName("APPARTEMENT")
                .HasMaxLength(100)
                .IsUnicode(false);
            entity.Property(e => e.AutresRevenusBrut).HasColumnName("AUTRES_REVENUS_BRUT");
            entity.Property(e => e.BureauInscripteur1)
                .HasColumnName("BUREAU_INSCRIPTEUR_1")
                .HasMaxLength(100)
                .IsUnicode(false);
            entity.Property(e => e.BureauInscripteur2)
                .HasColumnName("BUREAU_INSCRIPTEUR_2")
                .HasMaxLength(50)
                .IsUnicode(false);
            entity.Property(e => e.BureauInscripteur3)
                .HasColumnName("BUREAU_INSCRIPTEUR_3")
                .HasMaxLength(50)
                .IsUnicode(false);
            entity.Property(e => e.BureauInscripteur4)
                .HasColumnName("BUREAU_INSCRIPTEUR_4")
                .HasMaxLength(50)
                .IsUnicode(false);
            entity.Property(e => e.BureauInscriteur4)
                .HasColumnName("BUREAU_INSCRITEUR_4")
                .HasMaxLength(50)
                .IsUnicode(false);
            entity.Property(e => e.Cadastre)
                .HasColumnName("CADASTRE")
                .HasMaxLength(40)
                .IsUnicode(false);
            entity.Property(e => e.CategoriePropriete)
                .HasColumnName("CATEGORIE_PROPRIETE")
                .HasMaxLength(10)
                .IsUnicode(false);
            entity.Property(e => e.ChampInutilise1)
                .HasColumnName("CHAMP_INUTILISE_1")
                .HasMaxLength(10)
                .IsUnicode(false);
            entity.Property(e => e.ChampInutilise2)
                .HasColumnName("CHAMP_INUTILISE_2")
                .HasMaxLength(10)
                .IsUnicode(false);
            entity.Property(e => e.Clef)
                .HasColumnName("CLEF")
                .HasMaxLength(10)
                .IsUnicode(false);
            entity.Property(e => e.CodeAnneeConstruction)
                .HasColumnName("CODE_ANNEE_CONSTRUCTION")
                .HasMaxLength(10)
                .IsUnicode(false);
            entity.Property(e => e.CodeDeclarationVendeur)
                .HasColumnName("CODE_DECLARATION_VENDEUR")
                .HasMaxLength(10)
                .IsUnicode(false);
            entity.Property(e => e.CodeLangueInscription)
                .HasColumnName("CODE_LANGUE_INSCRIPTION")
                .HasMaxLength(10)
                .IsUnicode(false);
            entity.Property(e => e.CodeNbUnitesTotal)
                .HasColumnName("CODE_NB_UNITES_TOTAL")
                .HasMaxLength(10)
                .IsUnicode(false);
            entity.Property(e => e.CodePostal)
                .HasColumnName("CODE_POSTAL")
                .HasMaxLength(30)
                .IsUnicode(false);
            entity.Property(e => e.CodeRendezVous)
                .HasColumnName("CODE_RENDEZ_VOUS")
                .HasMaxLength(10)
                .IsUnicode(false);
            entity.Property(e => e.CodeStatut)
                .HasColumnName("CODE_STATUT")
                .HasMaxLength(10)
                .IsUnicode(false);
            entity.Property(e => e.CrcPhoto)
                .HasColumnName("CRC_PHOTO")
                .HasMaxLength(255)
                .IsUnicode(false);
            // All listing dates use datetime, so an unset non-nullable DateTime among them fails
            // on save and times are rounded to about three milliseconds.
            entity.Property(e => e.DateActeVente)
                .HasColumnName("DATE_ACTE_VENTE")
                .HasColumnType("datetime");
            entity.Property(e => e.DateChangementPrix)
                .HasColumnName("DATE_CHANGEMENT_PRIX")
                .HasColumnType("datetime");
            entity.Property(e => e.DateCreate)
                .HasColumnName("DATE_CREATE")
                .HasColumnType("datetime");
            entity.Property(e => e.DateExpiration)
                .HasColumnName("DATE_EXPIRATION")
                .HasColumnType("datetime");
            entity.Property(e => e.DateFinBail)
                .HasColumnName("DATE_FIN_BAIL")
                .HasColumnType("datetime");
            entity.Property(e => e.DateInscription)
                .HasColumnName("DATE_INSCRIPTION")
                .HasColumnType("datetime");
            entity.Property(e => e.DateModif)
                .HasColumnName("DATE_MODIF")
                .HasColumnType("datetime");
            entity.Property(e => e.DateModifEnr)
                .HasColumnName("DATE_MODIF_ENR")
                .HasColumnType("datetime");
            entity.Property(e => e.DateOccupation)
                .HasColumnName("DATE_OCCUPATION")
                .HasColumnType("datetime");
            entity.Property(e => e.DatePromesseAchatCond)
                .HasColumnName("DATE_PROMESSE_ACHAT_COND")
                .HasColumnType("datetime");
            entity.Property(e => e.DateUpdate)
                .HasColumnName("DATE_UPDATE")
                .HasColumnType("datetime");
            entity.Property(e => e.DateVente)
                .HasColumnName("DATE_VENTE")
                .HasColumnType("datetime");
            entity.Property(e => e.DelaiActeVenteAnglais)
                .HasColumnName("DELAI_ACTE_VENTE_ANGLAIS")
                .HasMaxLength(15)
                .IsUnicode(false);
            entity.Property(e => e.DelaiActeVenteFrancais)
                .HasColumnName("DELAI_ACTE_VENTE_FRANCAIS")
                .HasMaxLength(15)
                .IsUnicode(false);
            entity.Property(e => e.DelaiOccupationAnglais)
                .HasColumnName("DELAI_OCCUPATION_ANGLAIS")
                .HasMaxLength(15)
                .IsUnicode(false);
            entity.Property(e => e.DelaiOccupationFrancais)
                .HasColumnName("DELAI_OCCUPATION_FRANCAIS")
                .HasMaxLength(15)
                .IsUnicode(false);
            entity.Property(e => e.DepensesTotExploitation).HasColumnName("DEPENSES_TOT_EXPLOITATION");
            entity.Property(e => e.DescGenreEntr)
                .HasColumnName("DESC_GENRE_ENTR")
                .HasMaxLength(40)
                .IsUnicode(false);
            entity.Property(e => e.DescriptionEau)
                .HasColumnName("DESCRIPTION_EAU")
                .HasMaxLength(255)
                .IsUnicode(false);
            entity.Property(e => e.DescriptionTerrain)
                .HasColumnName("DESCRIPTION_TERRAIN")
                .HasMaxLength(255)
                .IsUnicode(false);
            entity.Property(e => e.DevisePrixDemande)
                .HasColumnName("DEVISE_PRIX_DEMANDE")
                .HasMaxLength(10)
                .IsUnicode(false);
            entity.Property(e => e.DevisePrixLocationDemande)
                .HasColumnName("DEVISE_PRIX_LOCATION_DEMANDE")
                .HasMaxLength(10)
                .IsUnicode(false);
            entity.Property(e => e.DimensionBatiment)
                .HasColumnName("DIMENSION_BATIMENT")
                .HasMaxLength(50)
                .IsUnicode(false);
            entity.Property(e => e.DimensionTerrain)
                .HasColumnName("DIMENSION_TERRAIN")
                .HasMaxLength(50)
                .IsUnicode(false);
            entity.Property(e => e.DirectionRue)
                .HasColumnName("DIRECTION_RUE")
                .HasMaxLength(255)
                .IsUnicode(false);
            entity.Property(e => e.DisplayAddress).HasColumnName("DISPLAY_ADDRESS");
            entity.Property(e => e.Egout)
                .HasColumnName("EGOUT")
                .HasMaxLength(255)
                .IsUnicode(false);
            entity.Property(e => e.EnOperDepuis)
                .HasColumnName("EN_OPER_DEPUIS")
                .HasMaxLength(6)
                .IsUnicode(false);
            entity.Property(e => e.EvaluationMunicipale).HasColumnName("EVALUATION_MUNICIPALE");
            entity.Property(e => e.EvaluationMunicipaleBatiment).HasColumnName("EVALUATION_MUNICIPALE_BATIMENT");
            entity.Property(e => e.EvaluationMunicipaleTerrain).HasColumnName("EVALUATION_MUNICIPALE_TERRAIN");
            // Inclusions and exclusions hold up to 1000 characters per language; longer text fails
            // at the database.
            entity.Property(e => e.ExclusAnglais)
                .HasColumnName("EXCLUS_ANGLAIS")
                .HasMaxLength(1000)
                .IsUnicode(false);
            entity.Property(e => e.ExclusFrancais)
                .HasColumnName("EXCLUS_FRANCAIS")
                .HasMaxLength(1000)
                .IsUnicode(false);
            entity.Property(e => e.FacadeBatiment).HasColumnName("FACADE_BATIMENT");
            entity.Property(e => e.FacadePlanEau).HasColumnName("FACADE_PLAN_EAU");
            entity.Property(e => e.FacadeTerrain).HasColumnName("FACADE_TERRAIN");
            entity.Property(e => e.FireplaceFuel)
                .HasColumnName("FIREPLACE_FUEL")
                .HasMaxLength(50)
                .IsUnicode(false);
            entity.Property(e => e.FireplaceTotal)
                .HasColumnName("FIREPLACE_TOTAL")
                .HasMaxLength(50)
                .IsUnicode(false);
            entity.Property(e => e.FireplaceType)
                .HasColumnName("FIREPLACE_TYPE")
                .HasMaxLength(50)
                .IsUnicode(false);
            entity.Property(e => e.Fondation)
                .HasColumnName("FONDATION")
                .HasMaxLength(255)
                .IsUnicode(false);
            entity.Property(e => e.FrequencePrixLocation)
                .HasColumnName("FREQUENCE_PRIX_LOCATION")
                .HasMaxLength(10)
                .IsUnicode(false);
            entity.Property(e => e.Garage).HasColumnName("GARAGE");
            entity.Property(e => e.GenreBail)
                .HasColumnName("GENRE_BAIL")
                .HasMaxLength(10)
                .IsUnicode(false);
            entity.Property(e => e.GenrePropriete)
                .HasColumnName("GENRE_PROPRIETE")
                .HasMaxLength(30)
                .IsUnicode(false);
            entity.Property(e => e.GenreRetribution)
                .HasColumnName("GENRE_RETRIBUTION")
                .HasMaxLength(10)
                .IsUnicode(false);
            entity.Property(e => e.InclusAnglais)
                .HasColumnName("INCLUS_ANGLAIS")
                .HasMaxLength(1000)
                .IsUnicode(false);
            entity.Property(e => e.InclusFrancais)
                .HasColumnName("INCLUS_FRANCAIS")
                .HasMaxLength(1000)
                .IsUnicode(false);
            // The IND_ columns are varchar(1): each holds a single character, and a two-character
            // value fails at the database.
            entity.Property(e => e.IndAdresseSurInternet)
                .HasColumnName("IND_ADRESSE_SUR_INTERNET")
                .HasMaxLength(1)
                .IsUnicode(false);
            entity.Property(e => e.IndCertificatLocalisation)
                .HasColumnName("IND_CERTIFICAT_LOCALISATION")
                .HasMaxLength(1)
                .IsUnicode(false);
            entity.Property(e => e.IndClauseRestrictive)
                .HasColumnName("IND_CLAUSE_RESTRICTIVE")
                .HasMaxLength(1)
                .IsUnicode(false);
            entity.Property(e => e.IndEchangePossible)
                .HasColumnName("IND_ECHANGE_POSSIBLE")
                .HasMaxLength(1)
                .IsUnicode(false);
            entity.Property(e => e.IndFranchise)
                .HasColumnName("IND_FRANCHISE")
                .HasMaxLength(1)
                .IsUnicode(false);
            entity.Property(e => e.IndInternet)
                .HasColumnName("IND_INTERNET")
                .HasMaxLength(1)
                .IsUnicode(false);
            entity.Property(e => e.IndIrregulierBatiment)
                .HasColumnName("IND_IRREGULIER_BATIMENT")
                .HasMaxLength(1)
                .IsUnicode(false);
            entity.Property(e => e.IndIrregulierTerrain)
                .HasColumnName("IND_IRREGULIER_TERRAIN")
                .HasMaxLength(1)
                .IsUnicode(false);
            entity.Property(e => e.IndOptRenouvBail)
                .HasColumnName("IND_OPT_RENOUV_BAIL")
                .HasMaxLength(1)
                .IsUnicode(false);
            entity.Property(e => e.IndPlanArpentage)
                .HasColumnName("IND_PLAN_ARPENTAGE")
                .HasMaxLength(1)
                .IsUnicode(false);
            entity.Property(e => e.IndPromesseAchatCond)
                .HasColumnName("IND_PROMESSE_ACHAT_COND")
                .HasMaxLength(1)
                .IsUnicode(false);
            entity.Property(e => e.IndRepriseFinance)
                .HasColumnName("IND_REPRISE_FINANCE")
                .HasMaxLength(1)
                .IsUnicode(false);
            entity.Property(e => e.IndTaxesPrixDemande)
                .HasColumnName("IND_TAXES_PRIX_DEMANDE")
                .HasMaxLength(1)
                .IsUnicode(false);
            entity.Property(e => e.IndTaxesPrixLocationDemande)
                .HasColumnName("IND_TAXES_PRIX_LOCATION_DEMANDE")
                .HasMaxLength(1)
                .IsUnicode(false);
            entity.Property(e => e.IndTitrePropriete)
                .HasColumnName("IND_TITRE_PROPRIETE")
                .HasMaxLength(1)
                .IsUnicode(false);
            entity.Property(e => e.IndVenteSansGarentieLegale)
                .HasColumnName("IND_VENTE_SANS_GARENTIE_LEGALE")
                .HasMaxLength(1)
                .IsUnicode(false);
            entity.Property(e => e.InfoRendezVous)
                .HasColumnName("INFO_RENDEZ_VOUS")
                .HasMaxLength(50)
                .IsUnicode(false);
            // Coordinates are stored as text of up to 50 characters, so ordering or range filters
            // on them in a query compare strings, not numbers: "9.5" sorts after "45.2".
            entity.Property(e => e.Latitude)
                .HasColumnName("LATITUDE")
                .HasMaxLength(50)
                .IsUnicode(false);
            entity.Property(e => e.Longitude)
                .HasColumnName("LONGITUDE")
                .HasMaxLength(50)
                .IsUnicode(false);
            entity.Property(e => e.Matricule)
                .HasColumnName("MATRICULE")
                .HasMaxLength(24)
                .IsUnicode(false);
            entity.Property(e => e.MlsId)
                .HasColumnName("MLS_ID")
                .HasMaxLength(50)
                .IsUnicode(false);
            entity.Property(e => e.MlsName)
                .HasColumnName("MLS_NAME")
                .HasMaxLength(120)
                .IsUnicode(false);
            // MunCode, varchar(20) like Municipalites.Code, is the foreign key to the listing's
            // municipality configured below.
            entity.Property(e => e.MunCode)
                .HasColumnName("MUN_CODE")
                .HasMaxLength(20)
                .IsUnicode(false);
            entity.Property(e => e.NbChambres).HasColumnName("NB_CHAMBRES");
            entity.Property(e => e.NbChambresHorsSol).HasColumnName("NB_CHAMBRES_HORS_SOL");
            entity.Property(e => e.NbChambresSousSol).HasColumnName("NB_CHAMBRES_SOUS_SOL");
            entity.Property(e => e.NbChauffeEauLoue).HasColumnName("NB_CHAUFFE_EAU_LOUE");
            entity.Property(e => e.NbChauffeEauTotal).HasColumnName("NB_CHAUFFE_EAU_TOTAL");
            // NbEtage is a varchar(10) column NB_ETAGE, while NbEtages maps to a separate column
            // NB_ETAGES with the type its CLR type implies; writing one does not change the other.
            entity.Property(e => e.NbEtage)
                .HasColumnName("NB_ETAGE")
                .HasMaxLength(10)
                .IsUnicode(false);
            entity.Property(e => e.NbEtages).HasColumnName("NB_ETAGES");
            entity.Property(e => e.NbPieces).HasColumnName("NB_PIECES");
            entity.Property(e => e.NbSallesBains).HasColumnName("NB_SALLES_BAINS");
            entity.Property(e => e.NbSallesEau).HasColumnName("NB_SALLES_EAU");
            entity.Property(e => e.NbUnitesTotal).HasColumnName("NB_UNITES_TOTAL");
            entity.Property(e => e.Niveau)
                .HasColumnName("NIVEAU")
                .HasMaxLength(10)
                .IsUnicode(false);
            entity.Property(e => e.NoCasier)
                .HasColumnName("NO_CASIER")
                .HasMaxLength(10)
                .IsUnicode(false);
            entity.Property(e => e.NoCiviqueDebut)
                .HasColumnName("NO_CIVIQUE_DEBUT")
                .HasMaxLength(20)
                .IsUnicode(false);
            entity.Property(e => e.NoCiviqueFin)
                .HasColumnName("NO_CIVIQUE_FIN")
                .HasMaxLength(20)
                .IsUnicode(false);
            entity.Property(e => e.NoContratCourtage)
                .HasColumnName("NO_CONTRAT_COURTAGE")
                .HasMaxLength(15)
                .IsUnicode(false);
            entity.Property(e => e.NoStationnement)
                .HasColumnName("NO_STATIONNEMENT")
                .HasMaxLength(10)
                .IsUnicode(false);
            entity.Property(e => e.NomDuParc)
                .HasColumnName("NOM_DU_PARC")
                .HasMaxLength(30)
                .IsUnicode(false);
            entity.Property(e => e.NomFichierPhoto)
                .HasColumnName("NOM_FICHIER_PHOTO")
                .HasMaxLength(255)
                .IsUnicode(false);
            entity.Property(e => e.NomPlanEau)
                .HasColumnName("NOM_PLAN_EAU")
                .HasMaxLength(50)
                .IsUnicode(false);
            entity.Property(e => e.NomProprietaire1)
                .HasColumnName("NOM_PROPRIETAIRE_1")
                .HasMaxLength(60)
                .IsUnicode(false);
            entity.Property(e => e.NomProprietaire2)
                .HasColumnName("NOM_PROPRIETAIRE_2")
                .HasMaxLength(60)
                .IsUnicode(false);
            entity.Property(e => e.NomRueComplet)
                .HasColumnName("NOM_RUE_COMPLET")
                .HasMaxLength(100)
                .IsUnicode(false);
            entity.Property(e => e.NonMls).HasColumnName("NON_MLS");
            entity.Property(e => e.NoteTaxe)
                .HasColumnName("NOTE_TAXE")
                .HasMaxLength(40)
                .IsUnicode(false);
            entity.Property(e => e.OpenHouseDate)
                .HasColumnName("OPEN_HOUSE_DATE")
                .HasColumnType("datetime");
            entity.Property(e => e.OpenHouseDebut)
                .HasColumnName("OPEN_HOUSE_DEBUT")
                .HasMaxLength(50)
                .IsUnicode(false);
            // OpenHouseEnd has no HasColumnName, so its column is named OpenHouseEnd, unlike the
            // upper-case names around it; OpenHouseDebut and OpenHouseFin are text, while
            // OpenHouseDate and OpenHouseEnd are datetime.
            entity.Property(e => e.OpenHouseEnd)
                .HasColumnType("datetime");
            entity.Property(e => e.OpenHouseFin)
                .HasColumnName("OPEN_HOUSE_FIN")
                .HasMaxLength(50)
                .IsUnicode(false);
            entity.Property(e => e.PerteVacancesMauvCreances).HasColumnName("PERTE_VACANCES_MAUV_CREANCES");
            entity.Property(e => e.PoolFeatures)
                .HasColumnName("POOL_FEATURES")
                .HasMaxLength(200)
                .IsUnicode(false);
            entity.Property(e => e.PoolType)
                .HasColumnName("POOL_TYPE")
                .HasMaxLength(50)
                .IsUnicode(false);
            entity.Property(e => e.PosteTel2Proprietaire1).HasColumnName("POSTE_TEL2_PROPRIETAIRE_1");
            entity.Property(e => e.PosteTel2Proprietaire2).HasColumnName("POSTE_TEL2_PROPRIETAIRE_2");
            entity.Property(e => e.PourcQuotePart).HasColumnName("POURC_QUOTE_PART");
            entity.Property(e => e.PresDe)
                .HasColumnName("PRES_DE")
                .HasMaxLength(60)
                .IsUnicode(false);
            // Price and revenue columns have no HasColumnType, so their SQL type follows the CLR
            // type; if that is decimal, EF Core's SQL Server default is decimal(18,2) and further
            // fractional digits are rounded when stored.
            entity.Property(e => e.PrixDemande).HasColumnName("PRIX_DEMANDE");
            entity.Property(e => e.PrixLocationDemande).HasColumnName("PRIX_LOCATION_DEMANDE");
            entity.Property(e => e.ProfondeurBatiment).HasColumnName("PROFONDEUR_BATIMENT");
            entity.Property(e => e.ProfondeurTerrain).HasColumnName("PROFONDEUR_TERRAIN");
            entity.Property(e => e.ProviderId).HasColumnName("providerId");
            entity.Property(e => e.QrCode).HasColumnName("QR_CODE");
            entity.Property(e => e.QuartrCode)
                .HasColumnName("QUARTR_CODE")
                .HasMaxLength(10)
                .IsUnicode(false);
            entity.Property(e => e.RaisonSociale)
                .HasColumnName("RAISON_SOCIALE")
                .HasMaxLength(40)
                .IsUnicode(false);
            entity.Property(e => e.RetributionVendeur)
                .HasColumnName("RETRIBUTION_VENDEUR")
                .HasMaxLength(30)
                .IsUnicode(false);
            entity.Property(e => e.RevExt1)
                .HasColumnName("REV_EXT_1")
                .HasMaxLength(100)
                .IsUnicode(false);
            entity.Property(e => e.RevExt2)
                .HasColumnName("REV_EXT_2")
                .HasMaxLength(100)
                .IsUnicode(false);
            entity.Property(e => e.RevExt3)
                .HasColumnName("REV_EXT_3")
                .HasMaxLength(100)
                .IsUnicode(false);
            entity.Property(e => e.RevInt1)
                .HasColumnName("REV_INT_1")
                .HasMaxLength(100)
                .IsUnicode(false);
            entity.Property(e => e.RevInt2)
                .HasColumnName("REV_INT_2")
                .HasMaxLength(100)
                .IsUnicode(false);
            entity.Property(e => e.RevInt3)
                .HasColumnName("REV_INT_3")
                .HasMaxLength(100)
                .IsUnicode(false);
            entity.Property(e => e.RevenusAnNetAvantServDette).HasColumnName("REVENUS_AN_NET_AVANT_SERV_DETTE");
            entity.Property(e => e.RevenusAnPotentiels).HasColumnName("REVENUS_AN_POTENTIELS");
            entity.Property(e => e.RevenusLocationAnPotentiels).HasColumnName("REVENUS_LOCATION_AN_POTENTIELS");
            entity.Property(e => e.SecteurCode).HasColumnName("SECTEUR_CODE");
            entity.Property(e => e.ServiceDette).HasColumnName("SERVICE_DETTE");
            entity.Property(e => e.Services)
                .HasColumnName("SERVICES")
                .HasMaxLength(255)
                .IsUnicode(false);
            // SousRegionCode, varchar(30) like SousRegions.Code, is the foreign key to the
            // sub-region configured below.
            entity.Property(e => e.SousRegionCode)
                .HasColumnName("SOUS_REGION_CODE")
                .HasMaxLength(30)
                .IsUnicode(false);
            entity.Property(e => e.StateId)
                .HasColumnName("STATE_ID")
                .HasMaxLength(10)
                .IsUnicode(false);
            entity.Property(e => e.StationnementExt)
                .HasColumnName("STATIONNEMENT_EXT")
                .HasMaxLength(10)
                .IsUnicode(false);
            entity.Property(e => e.SubFolder)
                .HasColumnName("SUB_FOLDER")
                .HasMaxLength(100)
                .IsUnicode(false);
            entity.Property(e => e.SuperficieTerrain).HasColumnName("SUPERFICIE_TERRAIN");
            entity.Property(e => e.Tel1Proprietaire1)
                .HasColumnName("TEL1_PROPRIETAIRE_1")
                .HasMaxLength(20)
                .IsUnicode(false);
            entity.Property(e => e.Tel1Proprietaire2)
                .HasColumnName("TEL1_PROPRIETAIRE_2")
                .HasMaxLength(20)
                .IsUnicode(false);
            entity.Property(e => e.Tel2Proprietaire1)
                .HasColumnName("TEL2_PROPRIETAIRE_1")
                .HasMaxLength(20)
                .IsUnicode(false);
            entity.Property(e => e.Tel2Proprietaire2)
                .HasColumnName("TEL2_PROPRIETAIRE_2")
                .HasMaxLength(20)
                .IsUnicode(false);
            entity.Property(e => e.TelRendezVous)
                .HasColumnName("TEL_RENDEZ_VOUS")
                .HasMaxLength(20)
                .IsUnicode(false);
            entity.Property(e => e.TypeBail)
                .HasColumnName("TYPE_BAIL")
                .HasMaxLength(10)
                .IsUnicode(false);
            entity.Property(e => e.TypeBatiment)
                .HasColumnName("TYPE_BATIMENT")
                .HasMaxLength(10)
                .IsUnicode(false);
            entity.Property(e => e.TypeChauffage)
                .HasColumnName("TYPE_CHAUFFAGE")
                .HasMaxLength(255)
                .IsUnicode(false);
            entity.Property(e => e.TypeCopropriete)
                .HasColumnName("TYPE_COPROPRIETE")
                .HasMaxLength(10)
                .IsUnicode(false);
            entity.Property(e => e.TypePlanEau)
                .HasColumnName("TYPE_PLAN_EAU")
                .HasMaxLength(50)
                .IsUnicode(false);
            entity.Property(e => e.TypeRue)
                .HasColumnName("TYPE_RUE")
                .HasMaxLength(50)
                .IsUnicode(false);
            entity.Property(e => e.UmAireAuSol)
                .HasColumnName("UM_AIRE_AU_SOL")
                .HasMaxLength(10)
                .IsUnicode(false);
            entity.Property(e => e.UmAireHabitable)
                .HasColumnName("UM_AIRE_HABITABLE")
                .HasMaxLength(10)
                .IsUnicode(false);
            entity.Property(e => e.UmDimensionBatiment)
                .HasColumnName("UM_DIMENSION_BATIMENT")
                .HasMaxLength(10)
                .IsUnicode(false);
            entity.Property(e => e.UmDimensionTerrain)
                .HasColumnName("UM_DIMENSION_TERRAIN")
                .HasMaxLength(10)
                .IsUnicode(false);
            entity.Property(e => e.UmPrixDemande)
                .HasColumnName("UM_PRIX_DEMANDE")
                .HasMaxLength(10)
                .IsUnicode(false);
            entity.Property(e => e.UmPrixLocationDemande)
                .HasColumnName("UM_PRIX_LOCATION_DEMANDE")
                .HasMaxLength(10)
                .IsUnicode(false);
            entity.Property(e => e.UmSuperficieTerrain)
                .HasColumnName("UM_SUPERFICIE_TERRAIN")
                .HasMaxLength(10)
                .IsUnicode(false);
            entity.Property(e => e.UrlDescDetaillee)
                .HasColumnName("URL_DESC_DETAILLEE")
                .HasMaxLength(180)
                .IsUnicode(false);
            entity.Property(e => e.UrlVisiteVirtuelleAnglais)
                .HasColumnName("URL_VISITE_VIRTUELLE_ANGLAIS")
                .HasMaxLength(150)
                .IsUnicode(false);
            entity.Property(e => e.UrlVisiteVirtuelleFrancais)
                .HasColumnName("URL_VISITE_VIRTUELLE_FRANCAIS")
                .HasMaxLength(150)
                .IsUnicode(false);
            entity.Property(e => e.Vedette).HasColumnName("VEDETTE");
            entity.Property(e => e.Zonage)
                .HasColumnName("ZONAGE")
                .HasMaxLength(255)
                .IsUnicode(false);

            // The listing's first agent, joined on Membres.Code under
            // FK_inscriptions_membres_Agent1; the delete rule comes from convention: cascade if
            // AgentInscripteur1 is required, ClientSetNull if it can be null.
            entity.HasOne(d => d.AgentInscripteur1Navigation).WithMany(p => p.Inscriptions)
                .HasForeignKey(d => d.AgentInscripteur1)
                .HasConstraintName("FK_inscriptions_membres_Agent1");

            // The first listing office, joined on Bureaux.Code under
            // FK_inscriptions_bureaux_Office1, with the same convention-based delete rule.
            entity.HasOne(d => d.BureauInscripteur1Navigation).WithMany(p => p.Inscriptions)
                .HasForeignKey(d => d.BureauInscripteur1)
                .HasConstraintName("FK_inscriptions_bureaux_Office1");

            entity.HasOne(d => d.Provider).WithMany(p => p.Inscriptions)
                .HasForeignKey(d => d.ProviderId);

            // SetNull: deleting a municipality makes the database set MUN_CODE to null on its
            // listings instead of deleting them, and tracked listings are updated the same way;
            // MunCode must be able to hold null for this.
            entity.HasOne(d => d.Municipalite).WithMany(p => p.Inscriptions)
                .HasForeignKey(d => d.MunCode)
                .OnDelete(DeleteBehavior.SetNull);

            // The same SetNull rule for sub-regions: listings keep existing with SOUS_REGION_CODE
            // cleared when their sub-region is deleted, including when that deletion comes from a
            // region cascade.
            entity.HasOne(d => d.SousRegion).WithMany(e => e.Inscriptions)
                .HasForeignKey(f => f.SousRegionCode)
                .OnDelete(DeleteBehavior.SetNull);
        });

        modelBuilder.Entity<IusersImmoGroups>(entity =>
        {
            entity.ToTable("iusers_ImmoGroups");

            // The link row's Id follows the _AllowAutoGenerated switch like the other
            // flag-dependent keys.
            if (!_AllowAutoGenerated) entity.Property(e => e.Id).ValueGeneratedNever();

            entity.Property(e => e.GroupeId)
                .HasColumnType("int")
                .HasColumnName("groupeId");
            entity.Property(e => e.IuserId).HasColumnName("iuserId");

            // ClientSetNull: deleting a group with links here fails in the database unless the
            // links are loaded, in which case EF Core sets their GroupeId to null, which needs
            // GroupeId to be nullable.
            entity.HasOne(d => d.Groupe).WithMany(p => p.IusersImmoGroups)
                .HasForeignKey(d => d.GroupeId)
                .OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_iusers_ImmoGroups_groupes_Id");
        });

        modelBuilder.Entity<ListingMedia>(entity =>
        {
            // Media rows are keyed by listing number and sequence, so sequences restart per
            // listing: two different listings can each have Seq 1, but one listing cannot have two
            // Seq 1 rows.
            entity.HasKey(e => new { e.NoInscription, e.Seq });

            entity.Property(e => e.NoInscription)
                .HasColumnName("NO_INSCRIPTION")
                .HasMaxLength(100)
                .IsUnicode(false);
            entity.Property(e => e.Seq).HasColumnName("SEQ");
            entity.Property(e => e.DateCreate)
                .HasColumnName("DATE_CREATE")
                .HasColumnType("datetime");
            entity.Property(e => e.DateUpdate)
                .HasColumnName("DATE_UPDATE")
                .HasColumnType("datetime");
            // Id is not the primary key, so convention gives it no generation and this explicit
            // choice decides it: a database identity when _AllowAutoGenerated is true, a
            // caller-supplied value when false. Either way it is an alternate key and must be
            // unique across all media rows.
            if (!_AllowAutoGenerated)
                entity.Property(e => e.Id).ValueGeneratedNever();
            else
                entity.Property(e => e.Id).UseIdentityColumn();
            entity.HasAlternateKey(e => e.Id);
            entity.HasIndex(e => e.Id);
            // No HasColumnName, so the column is named Url; URLs longer than 500 characters fail
            // at the database.
            entity.Property(e => e.Url)
                .HasMaxLength(500)
                .IsUnicode(false);

            // NoInscription is part of the key and so cannot be null; the relationship is required
            // and convention cascades deleting a listing to its media rows.
            entity.HasOne(d => d.NoInscriptionNavigation).WithMany(p => p.ListingMedia)
                .HasForeignKey(d => d.NoInscription)
                .HasConstraintName("FK_ListingMedia_Inscriptions");
        });

        modelBuilder.Entity<MembrePresence>(entity =>
        {
            if (!_AllowAutoGenerated) entity.Property(e => e.Id).ValueGeneratedNever();

            // ChangedDate defaults to getdate() when EF Core leaves it out of the INSERT, that is
            // while the property holds its CLR default.
            entity.Property(e => e.ChangedDate)
                .HasDefaultValueSql("(getdate())")
                .HasColumnType("datetime");
            entity.Property(e => e.MembreCode)
                .IsRequired()
                .HasColumnName("Membre_CODE")
                .HasMaxLength(100)
                .IsUnicode(false);
            entity.Property(e => e.Pstatus).HasColumnName("PSTATUS");

            // One-to-one: HasForeignKey<MembrePresence> makes the presence row the dependent
            // holding MembreCode, and EF Core puts a unique index on that column, so a member has
            // at most one presence row; Cascade deletes it with its member.
            entity.HasOne(m => m.Membre)
                .WithOne(m => m.MembrePresence)
                .HasForeignKey<MembrePresence>(m => m.MembreCode)
                .OnDelete(DeleteBehavior.Cascade);
        });

        modelBuilder.Entity<Membres>(entity =>
        {
            // Members use the caller-supplied string Code as primary key, referenced by listings,
            // group memberships and presence rows, with an identity Id kept unique as an alternate
            // key.
            entity.HasKey(e => e.Code);

            entity.ToTable("membres");

            entity.Property(e => e.Id).UseIdentityColumn();
            entity.HasAlternateKey(e => e.Id);
            entity.HasIndex(e => e.Id);

            entity.Property(e => e.Code)
                .HasColumnName("CODE")
                .HasMaxLength(100)
                .IsUnicode(false)
                .ValueGeneratedNever();
            // ACTIF defaults to 1, so a non-nullable bool Actif left false on insert reads back as
            // true.
            entity.Property(e => e.Actif)
                .HasDefaultValueSql("((1))")
                .HasColumnName("ACTIF");
            entity.Property(e => e.BurCode)
                .HasColumnName("BUR_CODE")
                .HasMaxLength(100)
                .IsUnicode(false);
            // CodeLangue is a single character; a longer value fails at the database.
            entity.Property(e => e.CodeLangue)
                .HasColumnName("CODE_LANGUE")
                .HasMaxLength(1)
                .IsUnicode(false);
            entity.Property(e => e.Courriel)
                .HasColumnName("COURRIEL")
                .HasMaxLength(150)
                .IsUnicode(false);
            entity.Property(e => e.CrcPhoto)
                .HasColumnName("CRC_PHOTO")
                .HasMaxLength(255)
                .IsUnicode(false);
            entity.Property(e => e.DateCreate)
                .HasColumnName("DATE_CREATE")
                .HasColumnType("datetime");
            entity.Property(e => e.DateModifEnr)
                .HasColumnName("DATE_MODIF_ENR")
                .HasColumnType("datetime");
            entity.Property(e => e.DateModification)
                .HasColumnName("DATE_MODIFICATION")
                .HasColumnType("datetime");
            entity.Property(e => e.DateUpdate)
                .HasColumnName("DATE_UPDATE")
                .HasColumnType("datetime");
            entity.Property(e => e.Garde).HasColumnName("GARDE");
            entity.Property(e => e.GroupeId).HasColumnName("GROUPE_ID");
            entity.Property(e => e.NoCertificat)
                .HasColumnName("NO_CERTIFICAT")
                .HasMaxLength(15)
                .IsUnicode(false);
            entity.Property(e => e.Nom)
                .HasColumnName("NOM")
                .HasMaxLength(40)
                .IsUnicode(false);
            entity.Property(e => e.NomFichierPhoto)
                .HasColumnName("NOM_FICHIER_PHOTO")
                .HasMaxLength(255)
                .IsUnicode(false);
            entity.Property(e => e.NonMls).HasColumnName("NON_MLS");
            entity.Property(e => e.PhotoUrl)
                .HasColumnName("PHOTO_URL")
                .HasMaxLength(255)
                .IsUnicode(false);
            entity.Property(e => e.Prenom)
                .HasColumnName("PRENOM")
                .HasMaxLength(40)
                .IsUnicode(false);
            entity.Property(e => e.Presence).HasColumnName("PRESENCE");
            entity.Property(e => e.ProviderId).HasColumnName("providerId");
            entity.Property(e => e.Sexe)
                .HasColumnName("SEXE")
                .HasMaxLength(10)
                .IsUnicode(false);
            entity.Property(e => e.SiteWeb)
                .HasColumnName("SITE_WEB")
                .HasMaxLength(150)
                .IsUnicode(false);
            entity.Property(e => e.SubFolder)
                .HasColumnName("SUB_FOLDER")
                .HasMaxLength(100)
                .IsUnicode(false);
            entity.Property(e => e.Telephone1)
                .HasColumnName("TELEPHONE_1")
                .HasMaxLength(20)
                .IsUnicode(false);
            entity.Property(e => e.Telephone2)
                .HasColumnName("TELEPHONE_2")
                .HasMaxLength(50)
                .IsUnicode(false);
            entity.Property(e => e.TelephoneFax)
                .HasColumnName("TELEPHONE_FAX")
                .HasMaxLength(50)
                .IsUnicode(false);
            entity.Property(e => e.ThirdPartyId)
                .HasColumnName("ThirdPartyID")
                .HasMaxLength(40)
                .IsUnicode(false);
            entity.Property(e => e.TitreProfessionnel)
                .HasColumnName("TITRE_PROFESSIONNEL")
                .HasMaxLength(50)
                .IsUnicode(false);
            entity.Property(e => e.Twitter)
                .HasMaxLength(200)
                .IsUnicode(false);
            entity.Property(e => e.TypeCertificat)
                .HasColumnName("TYPE_CERTIFICAT")
                .HasMaxLength(50)
                .IsUnicode(false);
            entity.Property(e => e.Vedette).HasColumnName("VEDETTE");

            // Each member belongs to an office through BurCode, joined on Bureaux.Code under
            // FK_membres_bureaux_CODE; the delete rule comes from convention.
            entity.HasOne(d => d.BurCodeNavigation).WithMany(p => p.Membres)
                .HasForeignKey(d => d.BurCode)
                .HasConstraintName("FK_membres_bureaux_CODE");

            // Members also belong to a provider through ProviderId.
            entity.HasOne(d => d.Provider).WithMany(p => p.Membres)
                .HasForeignKey(d => d.ProviderId);
        });

        modelBuilder.Entity<Municipalites>(entity =>
        {
            // Municipalities are keyed by their caller-supplied varchar(20) Code, which
            // Inscriptions.MunCode references, with an identity Id as alternate key.
            entity.HasKey(e => e.Code);

            entity.ToTable("municipalites");

            entity.Property(e => e.Id).UseIdentityColumn();
            entity.HasAlternateKey(e => e.Id);
            entity.HasIndex(e => e.Id);

            entity.Property(e => e.Code)
                .HasColumnName("CODE")
                .HasMaxLength(20)
                .IsUnicode(false)
                .ValueGeneratedNever();
            entity.Property(e => e.DateCreate)
                .HasColumnName("DATE_CREATE")
                .HasColumnType("datetime");
            entity.Property(e => e.DateModifEnr)
                .HasColumnName("DATE_MODIF_ENR")
                .HasColumnType("datetime");
            entity.Property(e => e.DateUpdate)
                .HasColumnName("DATE_UPDATE")
                .HasColumnType("datetime");
            entity.Property(e => e.Description)
                .HasColumnName("DESCRIPTION")
                .HasMaxLength(120)
                .IsUnicode(false);
            entity.Property(e => e.RegionCode)
                .HasColumnName("REGION_CODE")
                .HasMaxLength(30)
                .IsUnicode(false);

            // SetNull: deleting a region leaves its municipalities in place with REGION_CODE
            // cleared. Tracing a region R: its sub-regions are deleted by their cascade, listings
            // in those sub-regions get SOUS_REGION_CODE set to null, and R's municipalities get
            // REGION_CODE set to null; no listing is deleted.
            entity.HasOne(d => d.Region).WithMany(e => e.Municipalites)
                .HasForeignKey(d => d.RegionCode)
                .OnDelete(DeleteBehavior.SetNull);
        });

        modelBuilder.Entity<Photos>(entity =>
        {
            // Photos share the media keying: listing number plus a sequence that restarts for each
            // listing.
            entity.HasKey(e => new { e.NoInscription, e.Seq });

            entity.ToTable("photos");

            // A non-unique index on the photo file name lets lookups by file name seek; the same
            // name may appear on several rows.
            entity.HasIndex(e => e.NomFichierPhoto);

            entity.Property(e => e.NoInscription)
                .HasColumnName("NO_INSCRIPTION")
                .HasMaxLength(100)
                .IsUnicode(false);
            entity.Property(e => e.Seq).HasColumnName("SEQ");
            entity.Property(e => e.CodeDescriptionPhoto)
                .HasColumnName("CODE_DESCRIPTION_PHOTO")
                .HasMaxLength(50)
                .IsUnicode(false);
            entity.Property(e => e.DateCreate)
                .HasColumnName("DATE_CREATE")
                .HasColumnType("datetime");
            entity.Property(e => e.DateModifEnr)
                .HasColumnName("DATE_MODIF_ENR")
                .HasColumnType("datetime");
            entity.Property(e => e.DateModification)
                .HasColumnName("DATE_MODIFICATION")
                .HasColumnType("datetime");
            entity.Property(e => e.DateUpdate)
                .HasColumnName("DATE_UPDATE")
                .HasColumnType("datetime");
            entity.Property(e => e.DescriptionAnglaise)
                .HasColumnName("DESCRIPTION_ANGLAISE")
                .HasMaxLength(100)
                .IsUnicode(false);
            entity.Property(e => e.DescriptionFrancaise)
                .HasColumnName("DESCRIPTION_FRANCAISE")
                .HasMaxLength(100)
                .IsUnicode(false);
            // As for media rows, Id is not the key, so this choice decides its generation:
            // identity when _AllowAutoGenerated is true, caller-supplied when false, unique in
            // both cases as an alternate key.
            if (!_AllowAutoGenerated)
                entity.Property(e => e.Id).ValueGeneratedNever();
            else
                entity.Property(e => e.Id).UseIdentityColumn();
            entity.HasAlternateKey(e => e.Id);
            entity.HasIndex(e => e.Id);
            entity.Property(e => e.NoVersion)
                .HasColumnName("NO_VERSION")
                .HasMaxLength(255)
                .IsUnicode(false);
            entity.Property(e => e.NomFichierPhoto)
                .HasColumnName("NOM_FICHIER_PHOTO")
                .HasMaxLength(255)
                .IsUnicode(false);
            entity.Property(e => e.PhotoUrl)
                .HasColumnName("PHOTO_URL")
                .HasMaxLength(255)
                .IsUnicode(false);
            entity.Property(e => e.SubFolder)
                .HasColumnName("SUB_FOLDER")
                .HasMaxLength(255)
                .IsUnicode(false);

            // Required through the key, so deleting a listing cascades to its photos.
            entity.HasOne(d => d.NoInscriptionNavigation).WithMany(p => p.Photos)
                .HasForeignKey(d => d.NoInscription);
        });

        modelBuilder.Entity<PlayersGroupes>(entity =>
        {
            // Links between players and groups; PlayerId is a plain int column here, and only the
            // group side is a configured relationship.
            entity.ToTable("players_groupes");

            entity.Property(e => e.GroupeId)
                .HasColumnType("int")
                .HasColumnName("groupeId");
            entity.Property(e => e.LastUpdated)
                .HasColumnType("datetime")
                .HasColumnName("lastUpdated");
            entity.Property(e => e.PlayerId)
                .HasColumnType("int")
                .HasColumnName("playerId");

            entity.HasOne(d => d.Groupe).WithMany(p => p.PlayersGroupes)
                .HasForeignKey(d => d.GroupeId);
        });

        modelBuilder.Entity<PresenceLog>(entity =>
        {
            entity.ToTable("presence_log");

            // The log row's Id follows the _AllowAutoGenerated switch.
            if (!_AllowAutoGenerated) entity.Property(e => e.Id).ValueGeneratedNever();

            // MemberCode holds at most 50 characters while Membres.Code allows 100, so a member
            // with a longer code cannot be written to this log.
            entity.Property(e => e.MemberCode)
                .IsRequired()
                .HasColumnName("MEMBER_CODE")
                .HasMaxLength(50)
                .IsUnicode(false);
            entity.Property(e => e.Status).HasColumnName("STATUS");
            entity.Property(e => e.Timestamp)
                .HasColumnName("TIMESTAMP")
                .HasColumnType("datetime");
        });

        modelBuilder.Entity<ProviderAccount>(entity =>
        {
            // Maps Id to the lower-case column id; whether it is generated again follows
            // _AllowAutoGenerated.
            entity.Property(e => e.Id).HasColumnName("id");
            if (!_AllowAutoGenerated) entity.Property(e => e.Id).ValueGeneratedNever();

            entity.Property(e => e.AccountName)
                .HasMaxLength(100)
                .IsUnicode(false);
            // IsIdx maps to the column isIDX with the type its CLR type implies.
            entity.Property(e => e.IsIdx).HasColumnName("isIDX");
            entity.Property(e => e.LoginUrl)
                .HasMaxLength(255)
                .IsUnicode(false);
            entity.Property(e => e.Password)
                .HasMaxLength(100)
                .IsUnicode(false);
            entity.Property(e => e.Provider)
                .HasMaxLength(50)
                .IsUnicode(false);
            entity.Property(e => e.Username)
                .HasMaxLength(100)
                .IsUnicode(false);
        });

        modelBuilder.Entity<Regions>(entity =>
        {
            // Regions are keyed by their caller-supplied varchar(30) Code, which municipalities
            // and sub-regions reference with columns of the same width; Id is an identity
            // alternate key.
            entity.HasKey(e => e.Code);

            entity.ToTable("regions");

            entity.Property(e => e.Id).UseIdentityColumn();
            entity.HasAlternateKey(e => e.Id);
            entity.HasIndex(e => e.Id);

            entity.Property(e => e.Code)
                .HasColumnName("CODE")
                .HasMaxLength(30)
                .IsUnicode(false)
                .ValueGeneratedNever();
            entity.Property(e => e.DateCreate)
                .HasColumnName("DATE_CREATE")
                .HasColumnType("datetime");
            entity.Property(e => e.DateModifEnr)
                .HasColumnName("DATE_MODIF_ENR")
                .HasColumnType("datetime");
            entity.Property(e => e.DateUpdate)
                .HasColumnName("DATE_UPDATE")
                .HasColumnType("datetime");
            entity.Property(e => e.DescriptionAnglaise)
                .HasColumnName("DESCRIPTION_ANGLAISE")
                .HasMaxLength(100)
                .IsUnicode(false);
            entity.Property(e => e.DescriptionEtendue)
                .HasColumnName("DESCRIPTION_ETENDUE")
                .HasMaxLength(100)
                .IsUnicode(false);
            entity.Property(e => e.DescriptionFrancaise)
                .HasColumnName("DESCRIPTION_FRANCAISE")
                .HasMaxLength(100)
                .IsUnicode(false);
        });

        modelBuilder.Entity<Remarques>(entity =>
        {
            // A remark is identified by listing, remark number, language and display order, so the
            // same remark number at the same position may exist once for each CodeLangue value,
            // and no two rows may share all four.
            entity.HasKey(e => new { e.NoInscription, e.NoRemarque, e.CodeLangue, e.OrdreAffichage });

            entity.ToTable("remarques");

            // The index named ind covers the key columns except CodeLangue, so queries filtering
            // on listing, remark number and display order without naming a language can seek on
            // it.
            entity.HasIndex(e => new { e.NoInscription, e.NoRemarque, e.OrdreAffichage })
                .HasDatabaseName("ind");

            entity.Property(e => e.NoInscription)
                .HasColumnName("NO_INSCRIPTION")
                .HasMaxLength(100)
                .IsUnicode(false);
            entity.Property(e => e.NoRemarque).HasColumnName("NO_REMARQUE");
            entity.Property(e => e.CodeLangue)
                .HasColumnName("CODE_LANGUE")
                .HasMaxLength(10)
                .IsUnicode(false);
            entity.Property(e => e.OrdreAffichage).HasColumnName("ORDRE_AFFICHAGE");
            entity.Property(e => e.DateCreate)
                .HasColumnName("DATE_CREATE")
                .HasColumnType("datetime");
            entity.Property(e => e.DateModifEnr)
                .HasColumnName("DATE_MODIF_ENR")
                .HasColumnType("datetime");
            entity.Property(e => e.DateUpdate)
                .HasColumnName("DATE_UPDATE")
                .HasColumnType("datetime");
            entity.Property(e => e.IndInternet)
                .HasColumnName("IND_INTERNET")
                .HasMaxLength(1)
                .IsUnicode(false);
            entity.Property(e => e.IndSia)
                .HasColumnName("IND_SIA")
                .HasMaxLength(1)
                .IsUnicode(false);
            // Remark text is limited to 2000 characters.
            entity.Property(e => e.Texte)
                .HasColumnName("TEXTE")
                .HasMaxLength(2000)
                .IsUnicode(false);

            // No HasForeignKey is given, so EF Core picks the foreign key by convention from the
            // property names; Cascade means deleting a listing deletes its remarks in the database
            // and among tracked entities.
            entity.HasOne(d => d.Listing)
                .WithMany(e => e.Remarques)
                .OnDelete(DeleteBehavior.Cascade);
        });

        modelBuilder.Entity<Sellers>(entity =>
        {
            // Seller ids follow the _AllowAutoGenerated switch; Name is NOT NULL, up to 255
            // characters.
            if (!_AllowAutoGenerated) entity.Property(e => e.Id).ValueGeneratedNever();

            entity.Property(e => e.Name)
                .IsRequired()
                .HasMaxLength(255)
                .IsUnicode(false);
        });

        modelBuilder.Entity<SousRegions>(entity =>
        {
            // Sub-regions are keyed by their caller-supplied varchar(30) Code, referenced by
            // Inscriptions.SousRegionCode, with an identity Id as alternate key.
            entity.HasKey(e => e.Code);

            entity.ToTable("sous_regions");

            entity.Property(e => e.Id).UseIdentityColumn();
            entity.HasAlternateKey(e => e.Id);
            entity.HasIndex(e => e.Id);

            entity.Property(e => e.Code)
                .HasColumnName("CODE")
                .HasMaxLength(30)
                .IsUnicode(false)
                .ValueGeneratedNever();
            entity.Property(e => e.DateCreate)
                .HasColumnName("DATE_CREATE")
                .HasColumnType("datetime");
            entity.Property(e => e.DateMdifEnr)
                .HasColumnName("DATE_MDIF_ENR")
                .HasColumnType("datetime");
            entity.Property(e => e.DateUpdate)
                .HasColumnName("DATE_UPDATE")
                .HasColumnType("datetime");
            entity.Property(e => e.DescriptionAnglaise)
                .HasColumnName("DESCRIPTION_ANGLAISE")
                .HasMaxLength(100)
                .IsUnicode(false);
            entity.Property(e => e.DescriptionFrancaise)
                .HasColumnName("DESCRIPTION_FRANCAISE")
                .HasMaxLength(100)
                .IsUnicode(false);
            // RegionCode is NOT NULL, so every sub-region must name an existing region when saved.
            entity.Property(e => e.RegionCode)
                .IsRequired()
                .HasColumnName("REGION_CODE")
                .HasMaxLength(30)
                .IsUnicode(false);

            // Cascade: deleting a region deletes its sub-regions, which in turn clears
            // SOUS_REGION_CODE on listings in them through the SetNull rule on listings.
            entity.HasOne(e => e.Region)
                .WithMany(d => d.SousRegions)
                .HasForeignKey(f => f.RegionCode)
                .OnDelete(DeleteBehavior.Cascade);
        });

        modelBuilder.Entity<Updates>(entity =>
        {
            // Update runs are keyed by IdUpdate rather than a property named Id, so HasKey is
            // required for EF Core to find the key; an integer key still becomes an identity by
            // convention unless the flag below turns that off.
            entity.HasKey(e => e.IdUpdate);

            if (!_AllowAutoGenerated) entity.Property(e => e.IdUpdate).ValueGeneratedNever();

            entity.ToTable("updates");

            // HasColumnName only renames the key column; it does not change whether the value is
            // generated.
            entity.Property(e => e.IdUpdate).HasColumnName("idUpdate");
            entity.Property(e => e.CommandKey)
                .HasMaxLength(255)
                .IsUnicode(false);
            entity.Property(e => e.DataProvider)
                .IsRequired()
                .HasColumnName("dataProvider")
                .HasMaxLength(255)
                .IsUnicode(false);
            entity.Property(e => e.DateReelle)
                .HasColumnName("dateReelle")
                .HasColumnType("datetime");
            entity.Property(e => e.DateUpdate)
                .HasColumnName("dateUpdate")
                .HasColumnType("datetime");
            entity.Property(e => e.FirmsUpdated).HasColumnName("firmsUpdated");
            entity.Property(e => e.InscriptionsUpdated).HasColumnName("inscriptionsUpdated");
            entity.Property(e => e.MembersUpdated).HasColumnName("membersUpdated");
            // Message has no length, so it maps to varchar(max).
            entity.Property(e => e.Message).IsUnicode(false);
            entity.Property(e => e.NomFichier)
                .HasColumnName("nomFichier")
                .HasMaxLength(500)
                .IsUnicode(false);
            entity.Property(e => e.OfficesUpdated).HasColumnName("officesUpdated");
            entity.Property(e => e.PhotosUpdated).HasColumnName("photosUpdated");
            // If ProviderId is a non-nullable int, an update saved with 0 gets provider 1 from the
            // database default, and the provider with that id must then exist for the foreign key
            // to accept the row.
            entity.Property(e => e.ProviderId)
                .HasDefaultValueSql("((1))");
            // Same rule for Status: a value left at its CLR default is stored as 10.
            entity.Property(e => e.Status)
                .HasDefaultValueSql("((10))");
            entity.Property(e => e.TimestampDateRelle)
                .HasColumnName("timestampDateRelle")
                .HasColumnType("datetime");
            entity.Property(e => e.TotalFirms).HasColumnName("totalFirms");
            entity.Property(e => e.TotalInscriptions).HasColumnName("totalInscriptions");
            entity.Property(e => e.TotalMembers).HasColumnName("totalMembers");
            entity.Property(e => e.TotalOffices).HasColumnName("totalOffices");
            entity.Property(e => e.TotalPhotos).HasColumnName("totalPhotos");

            // ClientSetNull: deleting a provider that still has update runs fails at the database
            // unless those runs are loaded, in which case EF Core clears their ProviderId, which
            // requires ProviderId to be nullable.
            entity.HasOne(d => d.Provider).WithMany(p => p.Updates)
                .HasForeignKey(d => d.ProviderId)
                .OnDelete(DeleteBehavior.ClientSetNull)
                .HasConstraintName("FK_Updates_dataproviders_ProviderId");
        });

        modelBuilder.Entity<ValeursFixes>(entity =>
        {
            // A fixed value is unique within its domain only: the same Valeur, up to 10
            // characters, may appear under different Domaine values, but not twice in one domain.
            entity.HasKey(e => new { e.Domaine, e.Valeur });

            entity.ToTable("valeurs_fixes");

            entity.Property(e => e.Domaine)
                .HasColumnName("DOMAINE")
                .HasMaxLength(70)
                .IsUnicode(false);
            entity.Property(e => e.Valeur)
                .HasColumnName("VALEUR")
                .HasMaxLength(10)
                .IsUnicode(false);
            entity.Property(e => e.DateCreate)
                .HasColumnName("DATE_CREATE")
                .HasColumnType("datetime");
            entity.Property(e => e.DateModifEnr)
                .HasColumnName("DATE_MODIF_ENR")
                .HasColumnType("datetime");
            entity.Property(e => e.DateUpdate)
                .HasColumnName("DATE_UPDATE")
                .HasColumnType("datetime");
            entity.Property(e => e.Description)
                .HasColumnName("DESCRIPTION")
                .HasMaxLength(150)
                .IsUnicode(false);
            entity.Property(e => e.DescriptionAbregeeAnglaise)
                .HasColumnName("DESCRIPTION_ABREGEE_ANGLAISE")
                .HasMaxLength(15)
                .IsUnicode(false);
            entity.Property(e => e.DescriptionAbregeeFrancaise)
                .HasColumnName("DESCRIPTION_ABREGEE_FRANCAISE")
                .HasMaxLength(15)
                .IsUnicode(false);
            entity.Property(e => e.DescriptionFrancaise)
                .HasColumnName("DESCRIPTION_FRANCAISE")
                .HasMaxLength(150)
                .IsUnicode(false);
        });

        modelBuilder.Entity<BridgeStatus>(entity =>
        {
            entity.ToTable("BridgeStatus");

            // Id maps to the column id and, as the conventional key, is an identity if it is an
            // integer.
            entity.Property(e => e.Id).HasColumnName("id");
            entity.Property(e => e.CurrentProvider)
                .HasColumnName("currentProvider")
                .HasMaxLength(255)
                .IsUnicode(false);
            entity.Property(e => e.LastUpdate)
                .HasColumnName("lastUpdate")
                .HasColumnType("datetime");
            entity.Property(e => e.ProcessStartDate)
                .HasColumnName("processStartDate")
                .HasColumnType("datetime");
            entity.Property(e => e.Progress).HasColumnName("progress");
            entity.Property(e => e.Status).HasColumnName("status");
            // The note and working file name hold up to 500 characters each.
            entity.Property(e => e.StatusAdditionalNote)
                .HasColumnName("statusAdditionalNote")
                .HasMaxLength(500)
                .IsUnicode(false);
            entity.Property(e => e.WorkingFile)
                .HasColumnName("workingFile")
                .HasMaxLength(500)
                .IsUnicode(false);
        });

        modelBuilder.Entity<GetNumberOfInscriptions>(entity =>
        {
            // Keyless: EF Core never tracks these results and SaveChanges cannot insert, update or
            // delete them, so instances exist only as the output of a query.
            entity.HasNoKey();

            // Code maps to the lower-case column code, varchar(100); ValueGeneratedNever only
            // marks it as not produced by the database.
            entity.Property(e => e.Code)
                .HasColumnName("code")
                .HasMaxLength(100)
                .IsUnicode(false)
                .ValueGeneratedNever();
        });
    }
}
