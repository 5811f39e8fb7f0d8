using System;
using Calvora.DAL.RealEstate.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Microsoft.Extensions.DependencyInjection;

#nullable disable

namespace Calvora.DAL.RealEstate.Sqlite.Migrations
{
    public partial class Initial : Migration
    {
        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder.HasAnnotation("ProductVersion", "8.0.20");

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.BridgeStatus", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasColumnName("id");

                    b.Property<string>("CurrentProvider")
                        .HasMaxLength(255)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("currentProvider");

                    b.Property<DateTime>("LastUpdate")
                        .HasColumnType("datetime")
                        .HasColumnName("lastUpdate");

                    b.Property<DateTime>("ProcessStartDate")
                        .HasColumnType("datetime")
                        .HasColumnName("processStartDate");

                    b.Property<byte?>("Progress")
                        .HasColumnType("INTEGER")
                        .HasColumnName("progress");

                    b.Property<byte>("Status")
                        .HasColumnType("INTEGER")
                        .HasColumnName("status");

                    b.Property<string>("StatusAdditionalNote")
                        .HasMaxLength(500)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("statusAdditionalNote");

                    b.Property<string>("WorkingFile")
                        .HasMaxLength(500)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("workingFile");

                    b.HasKey("Id");

                    b.ToTable("BridgeStatus", (string)null);
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Bureaux", b =>
                {
                    b.Property<string>("Code")
                        .HasMaxLength(100)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("CODE");

                    b.Property<int?>("Actif")
                        .HasColumnType("INTEGER")
                        .HasColumnName("ACTIF");

                    b.Property<string>("Bureau")
                        .HasMaxLength(10)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("BUREAU");

                    b.Property<string>("CodePostal")
                        .HasMaxLength(20)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("CODE_POSTAL");

                    b.Property<string>("Courriel")
                        .HasMaxLength(150)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("COURRIEL");

                    b.Property<DateTime?>("DateCreate")
                        .HasColumnType("datetime")
                        .HasColumnName("DATE_CREATE");

                    b.Property<DateTime?>("DateModifEnr")
                        .HasColumnType("datetime")
                        .HasColumnName("DATE_MODIF_ENR");

                    b.Property<DateTime?>("DateUpdate")
                        .HasColumnType("datetime")
                        .HasColumnName("DATE_UPDATE");

                    b.Property<string>("DirecteurCode")
                        .HasMaxLength(10)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("DIRECTEUR_CODE");

                    b.Property<string>("FirmeCode")
                        .HasMaxLength(50)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("FIRME_CODE");

                    b.Property<long>("Id")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("SqlServer:IdentityIncrement", 1)
                        .HasAnnotation("SqlServer:IdentitySeed", 1L)
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<string>("Municipalite")
                        .HasMaxLength(50)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("MUNICIPALITE");

                    b.Property<string>("NoCivique")
                        .HasMaxLength(10)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("NO_CIVIQUE");

                    b.Property<string>("NomLegal")
                        .HasMaxLength(100)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("NOM_LEGAL");

                    b.Property<string>("NomRue")
                        .HasMaxLength(120)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("NOM_RUE");

                    b.Property<int?>("NonMls")
                        .HasColumnType("INTEGER")
                        .HasColumnName("NON_MLS");

                    b.Property<string>("Pays")
                        .HasMaxLength(50)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("PAYS");

                    b.Property<int?>("Poste1")
                        .HasColumnType("INTEGER")
                        .HasColumnName("POSTE_1");

                    b.Property<int?>("Poste2")
                        .HasColumnType("INTEGER")
                        .HasColumnName("POSTE_2");

                    b.Property<long?>("ProviderId")
                        .HasColumnType("INTEGER")
                        .HasColumnName("providerId");

                    b.Property<string>("Province")
                        .HasMaxLength(30)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("PROVINCE");

                    b.Property<string>("SiteWeb")
                        .HasMaxLength(150)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("SITE_WEB");

                    b.Property<string>("Telephone1")
                        .HasMaxLength(20)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("TELEPHONE_1");

                    b.Property<string>("Telephone2")
                        .HasMaxLength(20)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("TELEPHONE_2");

                    b.Property<string>("TelephoneFax")
                        .HasMaxLength(20)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("TELEPHONE_FAX");

                    b.Property<int?>("TemplateId")
                        .HasColumnType("INTEGER")
                        .HasColumnName("TEMPLATE_ID");

                    b.HasKey("Code");

                    b.HasAlternateKey("Id");

                    b.HasIndex("FirmeCode");

                    b.HasIndex("Id");

                    b.HasIndex("ProviderId");

                    b.ToTable("bureaux", (string)null);
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.CaracteristiquesDictionnaireProvider", b =>
                {
                    b.Property<long>("Id")
                        .HasColumnType("int")
                        .HasColumnName("ID");

                    b.Property<long?>("CaracteristiqueGlobaleId")
                        .HasColumnType("int")
                        .HasColumnName("CARACTERISTIQUE_GLOBALE_ID");

                    b.Property<DateTime?>("DateCreate")
                        .HasColumnType("datetime")
                        .HasColumnName("DATE_CREATE");

                    b.Property<string>("DescriptionAnglaise")
                        .HasMaxLength(100)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("DESCRIPTION_ANGLAISE");

                    b.Property<string>("DescriptionFrancaise")
                        .HasMaxLength(100)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("DESCRIPTION_FRANCAISE");

                    b.HasKey("Id");

                    b.HasIndex("CaracteristiqueGlobaleId");

                    b.ToTable("caracteristiques_dictionnaire_provider", (string)null);
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.CaracteristiquesGlobales", b =>
                {
                    b.Property<long>("Id")
                        .HasColumnType("int")
                        .HasColumnName("id");

                    b.Property<string>("DescriptionAnglaise")
                        .HasMaxLength(100)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("description_anglaise");

                    b.Property<string>("DescriptionFrancaise")
                        .HasMaxLength(100)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("description_francaise");

                    b.HasKey("Id");

                    b.ToTable("caracteristiques_globales", (string)null);
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.CaracteristiquesInscription", b =>
                {
                    b.Property<string>("NoInscription")
                        .HasMaxLength(100)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("NO_INSCRIPTION");

                    b.Property<long>("CaracteristiqueId")
                        .HasColumnType("int")
                        .HasColumnName("CARACTERISTIQUE_ID");

                    b.HasKey("NoInscription", "CaracteristiqueId");

                    b.HasIndex("CaracteristiqueId");

                    b.ToTable("caracteristiques_inscription", (string)null);
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.ClientContactAddresses", b =>
                {
                    b.Property<long>("Id")
                        .HasColumnType("INTEGER");

                    b.Property<string>("City")
                        .HasMaxLength(20)
                        .IsUnicode(false)
                        .HasColumnType("TEXT");

                    b.Property<string>("ContactId")
                        .IsRequired()
                        .HasMaxLength(50)
                        .IsUnicode(false)
                        .HasColumnType("TEXT");

                    b.Property<string>("Country")
                        .HasMaxLength(50)
                        .IsUnicode(false)
                        .HasColumnType("TEXT");

                    b.Property<string>("CountryCode")
                        .HasMaxLength(2)
                        .IsUnicode(false)
                        .HasColumnType("TEXT");

                    b.Property<string>("Line1")
                        .HasMaxLength(100)
                        .IsUnicode(false)
                        .HasColumnType("TEXT");

                    b.Property<string>("Line2")
                        .HasMaxLength(100)
                        .IsUnicode(false)
                        .HasColumnType("TEXT");

                    b.Property<string>("Line3")
                        .HasMaxLength(100)
                        .IsUnicode(false)
                        .HasColumnType("TEXT");

                    b.Property<string>("Line4")
                        .HasMaxLength(100)
                        .IsUnicode(false)
                        .HasColumnType("TEXT");

                    b.Property<string>("PostalCode")
                        .HasMaxLength(15)
                        .IsUnicode(false)
                        .HasColumnType("TEXT");

                    b.Property<string>("Province")
                        .HasMaxLength(50)
                        .IsUnicode(false)
                        .HasColumnType("TEXT");

                    b.Property<string>("ProvinceCode")
                        .HasMaxLength(20)
                        .IsUnicode(false)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("ClientContactAddresses");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Dataproviders", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("Active")
                        .HasColumnType("INTEGER")
                        .HasColumnName("active");

                    b.Property<bool?>("AgentPicture")
                        .HasColumnType("INTEGER");

                    b.Property<int>("ListingPhotosDifferenceThresholdPercentage")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasDefaultValueSql("((40))");

                    b.Property<int>("ListingsDifferenceThresholdPercentage")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasDefaultValueSql("((10))");

                    b.Property<string>("MainProvider")
                        .HasMaxLength(255)
                        .IsUnicode(false)
                        .HasColumnType("TEXT");

                    b.Property<int>("MaximumDaysBetweenUpdates")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasDefaultValueSql("((2))");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(255)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("name");

                    b.Property<string>("Prefix")
                        .HasMaxLength(50)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("prefix");

                    b.Property<byte>("Priority")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasDefaultValueSql("((0))");

                    b.Property<byte>("ValidateThresholds")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasDefaultValueSql("((1))");

                    b.HasKey("Id");

                    b.ToTable("dataproviders", (string)null);
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.EzmaxDepartments", b =>
                {
                    b.Property<long>("Id")
                        .HasColumnType("INTEGER");

                    b.Property<byte>("Active")
                        .HasColumnType("INTEGER");

                    b.Property<string>("DepartmentCode")
                        .IsRequired()
                        .HasMaxLength(20)
                        .IsUnicode(false)
                        .HasColumnType("TEXT");

                    b.Property<string>("DepartmentName1")
                        .IsRequired()
                        .HasMaxLength(50)
                        .IsUnicode(false)
                        .HasColumnType("TEXT");

                    b.Property<string>("DepartmentName2")
                        .HasMaxLength(50)
                        .IsUnicode(false)
                        .HasColumnType("TEXT");

                    b.Property<int?>("GroupId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("ezmaxDepartments", (string)null);
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.FirmThirdPartyApicall", b =>
                {
                    b.Property<string>("FirmCode")
                        .HasMaxLength(20)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("FIRM_CODE");

                    b.Property<DateTime>("LonewolfLastApicall")
                        .HasColumnType("datetime")
                        .HasColumnName("LonewolfLastAPICall");

                    b.HasKey("FirmCode");

                    b.ToTable("FirmThirdPartyAPICall", (string)null);
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Firmes", b =>
                {
                    b.Property<string>("Code")
                        .HasMaxLength(50)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("CODE");

                    b.Property<string>("BanniereCode")
                        .HasMaxLength(10)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("BANNIERE_CODE");

                    b.Property<string>("CourtierCode")
                        .HasMaxLength(10)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("COURTIER_CODE");

                    b.Property<DateTime?>("DateCreate")
                        .HasColumnType("datetime")
                        .HasColumnName("DATE_CREATE");

                    b.Property<DateTime?>("DateModifEnr")
                        .HasColumnType("datetime")
                        .HasColumnName("DATE_MODIF_ENR");

                    b.Property<DateTime?>("DateUpdate")
                        .HasColumnType("datetime")
                        .HasColumnName("DATE_UPDATE");

                    b.Property<string>("Email")
                        .HasMaxLength(150)
                        .HasColumnType("TEXT");

                    b.Property<string>("FirmePrincipale")
                        .HasMaxLength(20)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("FIRME_PRINCIPALE");

                    b.Property<long>("Id")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("SqlServer:IdentityIncrement", 1)
                        .HasAnnotation("SqlServer:IdentitySeed", 1L)
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<DateTime?>("LonewolfLastApicall")
                        .HasColumnType("datetime")
                        .HasColumnName("LonewolfLastAPICall");

                    b.Property<string>("NoCertificat")
                        .HasMaxLength(10)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("NO_CERTIFICAT");

                    b.Property<string>("NomLegal")
                        .HasMaxLength(100)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("NOM_LEGAL");

                    b.Property<string>("PhoneNumber")
                        .HasMaxLength(15)
                        .HasColumnType("TEXT");

                    b.Property<int?>("ProviderAccountIdxId")
                        .HasColumnType("INTEGER")
                        .HasColumnName("providerAccountIdxId");

                    b.Property<long?>("ProviderId")
                        .HasColumnType("INTEGER")
                        .HasColumnName("providerId");

                    b.Property<string>("TypeCertificat")
                        .HasMaxLength(10)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("TYPE_CERTIFICAT");

                    b.Property<string>("WebSite")
                        .HasMaxLength(150)
                        .HasColumnType("TEXT");

                    b.HasKey("Code");

                    b.HasAlternateKey("Id");

                    b.HasIndex("Id");

                    b.HasIndex("ProviderId");

                    b.ToTable("firmes", (string)null);
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.GenresProprietes", b =>
                {
                    b.Property<string>("GenrePropriete")
                        .HasMaxLength(30)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("GENRE_PROPRIETE");

                    b.Property<string>("CategoriePropriete")
                        .IsRequired()
                        .HasMaxLength(30)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("CATEGORIE_PROPRIETE");

                    b.Property<DateTime?>("DateCreate")
                        .HasColumnType("datetime")
                        .HasColumnName("DATE_CREATE");

                    b.Property<DateTime?>("DateModifEnr")
                        .HasColumnType("datetime")
                        .HasColumnName("DATE_MODIF_ENR");

                    b.Property<DateTime?>("DateUpdate")
                        .HasColumnType("datetime")
                        .HasColumnName("DATE_UPDATE");

                    b.Property<string>("DescriptionAbregeeAnglaise")
                        .HasMaxLength(15)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("DESCRIPTION_ABREGEE_ANGLAISE");

                    b.Property<string>("DescriptionAbregeeFrancaise")
                        .HasMaxLength(15)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("DESCRIPTION_ABREGEE_FRANCAISE");

                    b.Property<string>("DescriptionAnglaise")
                        .HasMaxLength(200)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("DESCRIPTION_ANGLAISE");

                    b.Property<string>("DescriptionFrancaise")
                        .HasMaxLength(200)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("DESCRIPTION_FRANCAISE");

                    b.HasKey("GenrePropriete");

                    b.ToTable("genres_proprietes", (string)null);
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.GetNumberOfInscriptions", b =>
                {
                    b.Property<string>("Code")
                        .HasMaxLength(100)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("code");

                    b.Property<int>("numInscriptions")
                        .HasColumnType("INTEGER");

                    b.ToTable("GetNumberOfInscriptions");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Groupes", b =>
                {
                    b.Property<long>("Id")
                        .HasColumnType("int");

                    b.Property<string>("Description")
                        .HasMaxLength(255)
                        .IsUnicode(false)
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("LastUpdated")
                        .HasColumnType("datetime")
                        .HasColumnName("lastUpdated");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(255)
                        .IsUnicode(false)
                        .HasColumnType("TEXT");

                    b.Property<int?>("NonMls")
                        .HasColumnType("INTEGER")
                        .HasColumnName("NON_MLS");

                    b.Property<string>("OfficeEmailAddress")
                        .HasMaxLength(255)
                        .IsUnicode(false)
                        .HasColumnType("TEXT");

                    b.Property<string>("OtherEmailAddress")
                        .HasMaxLength(255)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("otherEmailAddress");

                    b.Property<string>("Phone")
                        .HasMaxLength(255)
                        .IsUnicode(false)
                        .HasColumnType("TEXT");

                    b.Property<long?>("ProviderId")
                        .HasColumnType("INTEGER")
                        .HasColumnName("providerId");

                    b.Property<int?>("SellerId")
                        .HasColumnType("INTEGER");

                    b.Property<bool?>("SendEmailToAgent")
                        .HasColumnType("INTEGER");

                    b.Property<bool?>("SendEmailToOffice")
                        .HasColumnType("INTEGER");

                    b.Property<bool?>("SendEmailToOther")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Type")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("ProviderId");

                    b.HasIndex("SellerId");

                    b.ToTable("groupes", (string)null);
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.GroupesBureaux", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("BureauId")
                        .HasMaxLength(100)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("bureauId");

                    b.Property<long>("GroupeId")
                        .HasColumnType("int")
                        .HasColumnName("groupeId");

                    b.HasKey("Id");

                    b.HasIndex("BureauId");

                    b.HasIndex("GroupeId");

                    b.ToTable("groupes_bureaux", (string)null);
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.GroupesFirmes", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("FirmeId")
                        .HasMaxLength(50)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("firmeId");

                    b.Property<long>("GroupeId")
                        .HasColumnType("int")
                        .HasColumnName("groupeId");

                    b.HasKey("Id");

                    b.HasIndex("FirmeId");

                    b.HasIndex("GroupeId");

                    b.ToTable("groupes_firmes", (string)null);
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.GroupesIdx", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasColumnName("id");

                    b.Property<long>("GroupeId")
                        .HasColumnType("int")
                        .HasColumnName("groupeId");

                    b.Property<int>("ProviderAccountIdxId")
                        .HasColumnType("INTEGER")
                        .HasColumnName("providerAccountIdxId");

                    b.HasKey("Id");

                    b.HasIndex("GroupeId");

                    b.ToTable("groupes_IDX", (string)null);
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.GroupesMembres", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("GroupeId")
                        .HasColumnType("int")
                        .HasColumnName("groupeId");

                    b.Property<string>("MembreId")
                        .HasMaxLength(100)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("membreId");

                    b.HasKey("Id");

                    b.HasIndex("GroupeId");

                    b.HasIndex("MembreId");

                    b.ToTable("groupes_membres", (string)null);
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.ImmoClientCodes", b =>
                {
                    b.Property<long>("Id")
                        .HasColumnType("INTEGER");

                    b.Property<byte?>("Active")
                        .HasColumnType("INTEGER");

                    b.Property<string>("ClientCode")
                        .IsRequired()
                        .HasMaxLength(20)
                        .IsUnicode(false)
                        .HasColumnType("TEXT");

                    b.Property<string>("ClientToken")
                        .HasMaxLength(50)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("clientToken");

                    b.Property<DateTime>("DateCreate")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("datetime")
                        .HasDefaultValueSql("(getdate())")
                        .HasColumnName("DATE_CREATE");

                    b.Property<string>("FirmCode")
                        .HasMaxLength(50)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("firmCode");

                    b.Property<byte?>("GetTransactions")
                        .HasColumnType("INTEGER");

                    b.Property<byte>("MaxNbPhotos")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(80)
                        .IsUnicode(false)
                        .HasColumnType("TEXT");

                    b.Property<long>("ProviderId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("ImmoClientCodes");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.ImmoLogs", b =>
                {
                    b.Property<long>("Id")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime?>("Date")
                        .HasColumnType("datetime");

                    b.Property<string>("Exception")
                        .IsUnicode(false)
                        .HasColumnType("TEXT");

                    b.Property<string>("FirmId")
                        .HasMaxLength(255)
                        .IsUnicode(false)
                        .HasColumnType("TEXT");

                    b.Property<string>("InscriptionId")
                        .HasMaxLength(255)
                        .IsUnicode(false)
                        .HasColumnType("TEXT");

                    b.Property<string>("Level")
                        .HasMaxLength(255)
                        .IsUnicode(false)
                        .HasColumnType("TEXT");

                    b.Property<string>("Logger")
                        .HasMaxLength(255)
                        .IsUnicode(false)
                        .HasColumnType("TEXT");

                    b.Property<string>("MemberId")
                        .HasMaxLength(255)
                        .IsUnicode(false)
                        .HasColumnType("TEXT");

                    b.Property<string>("Message")
                        .IsUnicode(false)
                        .HasColumnType("TEXT");

                    b.Property<string>("OfficeId")
                        .HasMaxLength(255)
                        .IsUnicode(false)
                        .HasColumnType("TEXT");

                    b.Property<string>("Thread")
                        .HasMaxLength(255)
                        .IsUnicode(false)
                        .HasColumnType("TEXT");

                    b.Property<int?>("UpdateId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("UpdateId");

                    b.ToTable("ImmoLogs");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Inscriptions", b =>
                {
                    b.Property<string>("NoInscription")
                        .HasMaxLength(100)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("NO_INSCRIPTION");

                    b.Property<int?>("Actif")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasDefaultValueSql("((1))")
                        .HasColumnName("ACTIF");

                    b.Property<string>("AdresseProprietaire1")
                        .HasMaxLength(80)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("ADRESSE_PROPRIETAIRE_1");

                    b.Property<string>("AdresseProprietaire2")
                        .HasMaxLength(80)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("ADRESSE_PROPRIETAIRE_2");

                    b.Property<string>("Age")
                        .HasMaxLength(50)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("AGE");

                    b.Property<string>("Agent1TypeDivulInteret")
                        .HasMaxLength(10)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("AGENT1_TYPE_DIVUL_INTERET");

                    b.Property<string>("Agent2TypeDivulInteret")
                        .HasMaxLength(10)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("AGENT2_TYPE_DIVUL_INTERET");

                    b.Property<string>("Agent3TypeDivulInteret")
                        .HasMaxLength(10)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("AGENT3_TYPE_DIVUL_INTERET");

                    b.Property<string>("Agent4TypeDivulInteret")
                        .HasMaxLength(10)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("AGENT4_TYPE_DIVUL_INTERET");

                    b.Property<string>("AgentInscripteur1")
                        .HasMaxLength(100)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("AGENT_INSCRIPTEUR_1");

                    b.Property<string>("AgentInscripteur2")
                        .HasMaxLength(50)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("AGENT_INSCRIPTEUR_2");

                    b.Property<string>("AgentInscripteur3")
                        .HasMaxLength(50)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("AGENT_INSCRIPTEUR_3");

                    b.Property<string>("AgentInscripteur4")
                        .HasMaxLength(50)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("AGENT_INSCRIPTEUR_4");

                    b.Property<double?>("AireAuSol")
                        .HasColumnType("REAL")
                        .HasColumnName("AIRE_AU_SOL");

                    b.Property<double?>("AireHabitable")
                        .HasColumnType("REAL")
                        .HasColumnName("AIRE_HABITABLE");

                    b.Property<string>("AncienNoInscription")
                        .HasMaxLength(50)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("ANCIEN_NO_INSCRIPTION");

                    b.Property<double?>("AncienPrix")
                        .HasColumnType("REAL")
                        .HasColumnName("ANCIEN_PRIX");

                    b.Property<double?>("AncienPrixLocation")
                        .HasColumnType("REAL")
                        .HasColumnName("ANCIEN_PRIX_LOCATION");

                    b.Property<int?>("AnneeCertificatLocalisation")
                        .HasColumnType("INTEGER")
                        .HasColumnName("ANNEE_CERTIFICAT_LOCALISATION");

                    b.Property<string>("AnneeConstruction")
                        .HasMaxLength(50)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("ANNEE_CONSTRUCTION");

                    b.Property<string>("AnneeEvaluation")
                        .HasMaxLength(50)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("ANNEE_EVALUATION");

                    b.Property<string>("AnneeMoisEcheanceBail")
                        .HasMaxLength(6)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("ANNEE_MOIS_ECHEANCE_BAIL");

                    b.Property<int?>("AnneePlanArpentage")
                        .HasColumnType("INTEGER")
                        .HasColumnName("ANNEE_PLAN_ARPENTAGE");

                    b.Property<string>("Appartement")
                        .HasMaxLength(100)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("APPARTEMENT");

                    b.Property<int?>("AutresRevenusBrut")
                        .HasColumnType("INTEGER")
                        .HasColumnName("AUTRES_REVENUS_BRUT");

                    b.Property<string>("BureauInscripteur1")
                        .HasMaxLength(100)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("BUREAU_INSCRIPTEUR_1");

                    b.Property<string>("BureauInscripteur2")
                        .HasMaxLength(50)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("BUREAU_INSCRIPTEUR_2");

                    b.Property<string>("BureauInscripteur3")
                        .HasMaxLength(50)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("BUREAU_INSCRIPTEUR_3");

                    b.Property<string>("BureauInscripteur4")
                        .HasMaxLength(50)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("BUREAU_INSCRIPTEUR_4");

                    b.Property<string>("BureauInscriteur4")
                        .HasMaxLength(50)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("BUREAU_INSCRITEUR_4");

                    b.Property<string>("Cadastre")
                        .HasMaxLength(40)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("CADASTRE");

                    b.Property<string>("CategoriePropriete")
                        .HasMaxLength(10)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("CATEGORIE_PROPRIETE");

                    b.Property<string>("ChampInutilise1")
                        .HasMaxLength(10)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("CHAMP_INUTILISE_1");

                    b.Property<string>("ChampInutilise2")
                        .HasMaxLength(10)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("CHAMP_INUTILISE_2");

                    b.Property<string>("Clef")
                        .HasMaxLength(10)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("CLEF");

                    b.Property<string>("CodeAnneeConstruction")
                        .HasMaxLength(10)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("CODE_ANNEE_CONSTRUCTION");

                    b.Property<string>("CodeDeclarationVendeur")
                        .HasMaxLength(10)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("CODE_DECLARATION_VENDEUR");

                    b.Property<string>("CodeLangueInscription")
                        .HasMaxLength(10)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("CODE_LANGUE_INSCRIPTION");

                    b.Property<string>("CodeNbUnitesTotal")
                        .HasMaxLength(10)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("CODE_NB_UNITES_TOTAL");

                    b.Property<string>("CodePostal")
                        .HasMaxLength(30)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("CODE_POSTAL");

                    b.Property<string>("CodeRendezVous")
                        .HasMaxLength(10)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("CODE_RENDEZ_VOUS");

                    b.Property<string>("CodeStatut")
                        .HasMaxLength(10)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("CODE_STATUT");

                    b.Property<string>("CrcPhoto")
                        .HasMaxLength(255)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("CRC_PHOTO");

                    b.Property<DateTime?>("DateActeVente")
                        .HasColumnType("datetime")
                        .HasColumnName("DATE_ACTE_VENTE");

                    b.Property<DateTime?>("DateChangementPrix")
                        .HasColumnType("datetime")
                        .HasColumnName("DATE_CHANGEMENT_PRIX");

                    b.Property<DateTime?>("DateCreate")
                        .HasColumnType("datetime")
                        .HasColumnName("DATE_CREATE");

                    b.Property<DateTime?>("DateExpiration")
                        .HasColumnType("datetime")
                        .HasColumnName("DATE_EXPIRATION");

                    b.Property<DateTime?>("DateFinBail")
                        .HasColumnType("datetime")
                        .HasColumnName("DATE_FIN_BAIL");

                    b.Property<DateTime?>("DateInscription")
                        .HasColumnType("datetime")
                        .HasColumnName("DATE_INSCRIPTION");

                    b.Property<DateTime?>("DateModif")
                        .HasColumnType("datetime")
                        .HasColumnName("DATE_MODIF");

                    b.Property<DateTime?>("DateModifEnr")
                        .HasColumnType("datetime")
                        .HasColumnName("DATE_MODIF_ENR");

                    b.Property<DateTime?>("DateOccupation")
                        .HasColumnType("datetime")
                        .HasColumnName("DATE_OCCUPATION");

                    b.Property<DateTime?>("DatePromesseAchatCond")
                        .HasColumnType("datetime")
                        .HasColumnName("DATE_PROMESSE_ACHAT_COND");

                    b.Property<DateTime?>("DateUpdate")
                        .HasColumnType("datetime")
                        .HasColumnName("DATE_UPDATE");

                    b.Property<DateTime?>("DateVente")
                        .HasColumnType("datetime")
                        .HasColumnName("DATE_VENTE");

                    b.Property<string>("DelaiActeVenteAnglais")
                        .HasMaxLength(15)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("DELAI_ACTE_VENTE_ANGLAIS");

                    b.Property<string>("DelaiActeVenteFrancais")
                        .HasMaxLength(15)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("DELAI_ACTE_VENTE_FRANCAIS");

                    b.Property<string>("DelaiOccupationAnglais")
                        .HasMaxLength(15)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("DELAI_OCCUPATION_ANGLAIS");

                    b.Property<string>("DelaiOccupationFrancais")
                        .HasMaxLength(15)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("DELAI_OCCUPATION_FRANCAIS");

                    b.Property<int?>("DepensesTotExploitation")
                        .HasColumnType("INTEGER")
                        .HasColumnName("DEPENSES_TOT_EXPLOITATION");

                    b.Property<string>("DescGenreEntr")
                        .HasMaxLength(40)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("DESC_GENRE_ENTR");

                    b.Property<string>("DescriptionEau")
                        .HasMaxLength(255)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("DESCRIPTION_EAU");

                    b.Property<string>("DescriptionTerrain")
                        .HasMaxLength(255)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("DESCRIPTION_TERRAIN");

                    b.Property<string>("DevisePrixDemande")
                        .HasMaxLength(10)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("DEVISE_PRIX_DEMANDE");

                    b.Property<string>("DevisePrixLocationDemande")
                        .HasMaxLength(10)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("DEVISE_PRIX_LOCATION_DEMANDE");

                    b.Property<string>("DimensionBatiment")
                        .HasMaxLength(50)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("DIMENSION_BATIMENT");

                    b.Property<string>("DimensionTerrain")
                        .HasMaxLength(50)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("DIMENSION_TERRAIN");

                    b.Property<string>("DirectionRue")
                        .HasMaxLength(255)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("DIRECTION_RUE");

                    b.Property<bool?>("DisplayAddress")
                        .HasColumnType("INTEGER")
                        .HasColumnName("DISPLAY_ADDRESS");

                    b.Property<string>("Egout")
                        .HasMaxLength(255)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("EGOUT");

                    b.Property<string>("EnOperDepuis")
                        .HasMaxLength(6)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("EN_OPER_DEPUIS");

                    b.Property<double?>("EvaluationMunicipale")
                        .HasColumnType("REAL")
                        .HasColumnName("EVALUATION_MUNICIPALE");

                    b.Property<int?>("EvaluationMunicipaleBatiment")
                        .HasColumnType("INTEGER")
                        .HasColumnName("EVALUATION_MUNICIPALE_BATIMENT");

                    b.Property<int?>("EvaluationMunicipaleTerrain")
                        .HasColumnType("INTEGER")
                        .HasColumnName("EVALUATION_MUNICIPALE_TERRAIN");

                    b.Property<string>("ExclusAnglais")
                        .HasMaxLength(1000)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("EXCLUS_ANGLAIS");

                    b.Property<string>("ExclusFrancais")
                        .HasMaxLength(1000)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("EXCLUS_FRANCAIS");

                    b.Property<double?>("FacadeBatiment")
                        .HasColumnType("REAL")
                        .HasColumnName("FACADE_BATIMENT");

                    b.Property<double?>("FacadePlanEau")
                        .HasColumnType("REAL")
                        .HasColumnName("FACADE_PLAN_EAU");

                    b.Property<double?>("FacadeTerrain")
                        .HasColumnType("REAL")
                        .HasColumnName("FACADE_TERRAIN");

                    b.Property<string>("FireplaceFuel")
                        .HasMaxLength(50)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("FIREPLACE_FUEL");

                    b.Property<string>("FireplaceTotal")
                        .HasMaxLength(50)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("FIREPLACE_TOTAL");

                    b.Property<string>("FireplaceType")
                        .HasMaxLength(50)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("FIREPLACE_TYPE");

                    b.Property<string>("Fondation")
                        .HasMaxLength(255)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("FONDATION");

                    b.Property<string>("FrequencePrixLocation")
                        .HasMaxLength(10)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("FREQUENCE_PRIX_LOCATION");

                    b.Property<int?>("Garage")
                        .HasColumnType("INTEGER")
                        .HasColumnName("GARAGE");

                    b.Property<string>("GenreBail")
                        .HasMaxLength(10)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("GENRE_BAIL");

                    b.Property<string>("GenrePropriete")
                        .HasMaxLength(30)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("GENRE_PROPRIETE");

                    b.Property<string>("GenreRetribution")
                        .HasMaxLength(10)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("GENRE_RETRIBUTION");

                    b.Property<long>("Id")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("SqlServer:IdentityIncrement", 1)
                        .HasAnnotation("SqlServer:IdentitySeed", 1L)
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<string>("InclusAnglais")
                        .HasMaxLength(1000)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("INCLUS_ANGLAIS");

                    b.Property<string>("InclusFrancais")
                        .HasMaxLength(1000)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("INCLUS_FRANCAIS");

                    b.Property<string>("IndAdresseSurInternet")
                        .HasMaxLength(1)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("IND_ADRESSE_SUR_INTERNET");

                    b.Property<string>("IndCertificatLocalisation")
                        .HasMaxLength(1)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("IND_CERTIFICAT_LOCALISATION");

                    b.Property<string>("IndClauseRestrictive")
                        .HasMaxLength(1)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("IND_CLAUSE_RESTRICTIVE");

                    b.Property<string>("IndEchangePossible")
                        .HasMaxLength(1)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("IND_ECHANGE_POSSIBLE");

                    b.Property<string>("IndFranchise")
                        .HasMaxLength(1)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("IND_FRANCHISE");

                    b.Property<string>("IndInternet")
                        .HasMaxLength(1)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("IND_INTERNET");

                    b.Property<string>("IndIrregulierBatiment")
                        .HasMaxLength(1)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("IND_IRREGULIER_BATIMENT");

                    b.Property<string>("IndIrregulierTerrain")
                        .HasMaxLength(1)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("IND_IRREGULIER_TERRAIN");

                    b.Property<string>("IndOptRenouvBail")
                        .HasMaxLength(1)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("IND_OPT_RENOUV_BAIL");

                    b.Property<string>("IndPlanArpentage")
                        .HasMaxLength(1)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("IND_PLAN_ARPENTAGE");

                    b.Property<string>("IndPromesseAchatCond")
                        .HasMaxLength(1)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("IND_PROMESSE_ACHAT_COND");

                    b.Property<string>("IndRepriseFinance")
                        .HasMaxLength(1)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("IND_REPRISE_FINANCE");

                    b.Property<string>("IndTaxesPrixDemande")
                        .HasMaxLength(1)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("IND_TAXES_PRIX_DEMANDE");

                    b.Property<string>("IndTaxesPrixLocationDemande")
                        .HasMaxLength(1)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("IND_TAXES_PRIX_LOCATION_DEMANDE");

                    b.Property<string>("IndTitrePropriete")
                        .HasMaxLength(1)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("IND_TITRE_PROPRIETE");

                    b.Property<string>("IndVenteSansGarentieLegale")
                        .HasMaxLength(1)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("IND_VENTE_SANS_GARENTIE_LEGALE");

                    b.Property<string>("InfoRendezVous")
                        .HasMaxLength(50)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("INFO_RENDEZ_VOUS");

                    b.Property<string>("Latitude")
                        .HasMaxLength(50)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("LATITUDE");

                    b.Property<string>("Longitude")
                        .HasMaxLength(50)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("LONGITUDE");

                    b.Property<string>("Matricule")
                        .HasMaxLength(24)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("MATRICULE");

                    b.Property<string>("MlsId")
                        .HasMaxLength(50)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("MLS_ID");

                    b.Property<string>("MlsName")
                        .HasMaxLength(120)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("MLS_NAME");

                    b.Property<string>("MunCode")
                        .HasMaxLength(20)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("MUN_CODE");

                    b.Property<int?>("NbChambres")
                        .HasColumnType("INTEGER")
                        .HasColumnName("NB_CHAMBRES");

                    b.Property<int?>("NbChambresHorsSol")
                        .HasColumnType("INTEGER")
                        .HasColumnName("NB_CHAMBRES_HORS_SOL");

                    b.Property<int?>("NbChambresSousSol")
                        .HasColumnType("INTEGER")
                        .HasColumnName("NB_CHAMBRES_SOUS_SOL");

                    b.Property<int?>("NbChauffeEauLoue")
                        .HasColumnType("INTEGER")
                        .HasColumnName("NB_CHAUFFE_EAU_LOUE");

                    b.Property<int?>("NbChauffeEauTotal")
                        .HasColumnType("INTEGER")
                        .HasColumnName("NB_CHAUFFE_EAU_TOTAL");

                    b.Property<string>("NbEtage")
                        .HasMaxLength(10)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("NB_ETAGE");

                    b.Property<int?>("NbEtages")
                        .HasColumnType("INTEGER")
                        .HasColumnName("NB_ETAGES");

                    b.Property<int?>("NbPieces")
                        .HasColumnType("INTEGER")
                        .HasColumnName("NB_PIECES");

                    b.Property<double?>("NbSallesBains")
                        .HasColumnType("REAL")
                        .HasColumnName("NB_SALLES_BAINS");

                    b.Property<int?>("NbSallesEau")
                        .HasColumnType("INTEGER")
                        .HasColumnName("NB_SALLES_EAU");

                    b.Property<int?>("NbUnitesTotal")
                        .HasColumnType("INTEGER")
                        .HasColumnName("NB_UNITES_TOTAL");

                    b.Property<string>("Niveau")
                        .HasMaxLength(10)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("NIVEAU");

                    b.Property<string>("NoCasier")
                        .HasMaxLength(10)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("NO_CASIER");

                    b.Property<string>("NoCiviqueDebut")
                        .HasMaxLength(20)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("NO_CIVIQUE_DEBUT");

                    b.Property<string>("NoCiviqueFin")
                        .HasMaxLength(20)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("NO_CIVIQUE_FIN");

                    b.Property<string>("NoContratCourtage")
                        .HasMaxLength(15)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("NO_CONTRAT_COURTAGE");

                    b.Property<string>("NoStationnement")
                        .HasMaxLength(10)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("NO_STATIONNEMENT");

                    b.Property<string>("NomDuParc")
                        .HasMaxLength(30)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("NOM_DU_PARC");

                    b.Property<string>("NomFichierPhoto")
                        .HasMaxLength(255)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("NOM_FICHIER_PHOTO");

                    b.Property<string>("NomPlanEau")
                        .HasMaxLength(50)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("NOM_PLAN_EAU");

                    b.Property<string>("NomProprietaire1")
                        .HasMaxLength(60)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("NOM_PROPRIETAIRE_1");

                    b.Property<string>("NomProprietaire2")
                        .HasMaxLength(60)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("NOM_PROPRIETAIRE_2");

                    b.Property<string>("NomRueComplet")
                        .HasMaxLength(100)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("NOM_RUE_COMPLET");

                    b.Property<int?>("NonMls")
                        .HasColumnType("INTEGER")
                        .HasColumnName("NON_MLS");

                    b.Property<string>("NoteTaxe")
                        .HasMaxLength(40)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("NOTE_TAXE");

                    b.Property<DateTime?>("OpenHouseDate")
                        .HasColumnType("datetime")
                        .HasColumnName("OPEN_HOUSE_DATE");

                    b.Property<string>("OpenHouseDebut")
                        .HasMaxLength(50)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("OPEN_HOUSE_DEBUT");

                    b.Property<DateTime?>("OpenHouseEnd")
                        .HasColumnType("datetime");

                    b.Property<string>("OpenHouseFin")
                        .HasMaxLength(50)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("OPEN_HOUSE_FIN");

                    b.Property<int?>("PerteVacancesMauvCreances")
                        .HasColumnType("INTEGER")
                        .HasColumnName("PERTE_VACANCES_MAUV_CREANCES");

                    b.Property<string>("PoolFeatures")
                        .HasMaxLength(200)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("POOL_FEATURES");

                    b.Property<string>("PoolType")
                        .HasMaxLength(50)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("POOL_TYPE");

                    b.Property<int?>("PosteTel2Proprietaire1")
                        .HasColumnType("INTEGER")
                        .HasColumnName("POSTE_TEL2_PROPRIETAIRE_1");

                    b.Property<int?>("PosteTel2Proprietaire2")
                        .HasColumnType("INTEGER")
                        .HasColumnName("POSTE_TEL2_PROPRIETAIRE_2");

                    b.Property<int?>("PourcQuotePart")
                        .HasColumnType("INTEGER")
                        .HasColumnName("POURC_QUOTE_PART");

                    b.Property<string>("PresDe")
                        .HasMaxLength(60)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("PRES_DE");

                    b.Property<double?>("PrixDemande")
                        .HasColumnType("REAL")
                        .HasColumnName("PRIX_DEMANDE");

                    b.Property<double?>("PrixLocationDemande")
                        .HasColumnType("REAL")
                        .HasColumnName("PRIX_LOCATION_DEMANDE");

                    b.Property<double?>("ProfondeurBatiment")
                        .HasColumnType("REAL")
                        .HasColumnName("PROFONDEUR_BATIMENT");

                    b.Property<double?>("ProfondeurTerrain")
                        .HasColumnType("REAL")
                        .HasColumnName("PROFONDEUR_TERRAIN");

                    b.Property<long?>("ProviderId")
                        .HasColumnType("INTEGER")
                        .HasColumnName("providerId");

                    b.Property<bool?>("QrCode")
                        .HasColumnType("INTEGER")
                        .HasColumnName("QR_CODE");

                    b.Property<string>("QuartrCode")
                        .HasMaxLength(10)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("QUARTR_CODE");

                    b.Property<string>("RaisonSociale")
                        .HasMaxLength(40)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("RAISON_SOCIALE");

                    b.Property<string>("RetributionVendeur")
                        .HasMaxLength(30)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("RETRIBUTION_VENDEUR");

                    b.Property<string>("RevExt1")
                        .HasMaxLength(100)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("REV_EXT_1");

                    b.Property<string>("RevExt2")
                        .HasMaxLength(100)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("REV_EXT_2");

                    b.Property<string>("RevExt3")
                        .HasMaxLength(100)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("REV_EXT_3");

                    b.Property<string>("RevInt1")
                        .HasMaxLength(100)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("REV_INT_1");

                    b.Property<string>("RevInt2")
                        .HasMaxLength(100)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("REV_INT_2");

                    b.Property<string>("RevInt3")
                        .HasMaxLength(100)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("REV_INT_3");

                    b.Property<int?>("RevenusAnNetAvantServDette")
                        .HasColumnType("INTEGER")
                        .HasColumnName("REVENUS_AN_NET_AVANT_SERV_DETTE");

                    b.Property<int?>("RevenusAnPotentiels")
                        .HasColumnType("INTEGER")
                        .HasColumnName("REVENUS_AN_POTENTIELS");

                    b.Property<int?>("RevenusLocationAnPotentiels")
                        .HasColumnType("INTEGER")
                        .HasColumnName("REVENUS_LOCATION_AN_POTENTIELS");

                    b.Property<int?>("SecteurCode")
                        .HasColumnType("INTEGER")
                        .HasColumnName("SECTEUR_CODE");

                    b.Property<int?>("ServiceDette")
                        .HasColumnType("INTEGER")
                        .HasColumnName("SERVICE_DETTE");

                    b.Property<string>("Services")
                        .HasMaxLength(255)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("SERVICES");

                    b.Property<string>("SousRegionCode")
                        .HasMaxLength(30)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("SOUS_REGION_CODE");

                    b.Property<string>("StateId")
                        .HasMaxLength(10)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("STATE_ID");

                    b.Property<string>("StationnementExt")
                        .HasMaxLength(10)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("STATIONNEMENT_EXT");

                    b.Property<string>("SubFolder")
                        .HasMaxLength(100)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("SUB_FOLDER");

                    b.Property<double?>("SuperficieTerrain")
                        .HasColumnType("REAL")
                        .HasColumnName("SUPERFICIE_TERRAIN");

                    b.Property<string>("Tel1Proprietaire1")
                        .HasMaxLength(20)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("TEL1_PROPRIETAIRE_1");

                    b.Property<string>("Tel1Proprietaire2")
                        .HasMaxLength(20)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("TEL1_PROPRIETAIRE_2");

                    b.Property<string>("Tel2Proprietaire1")
                        .HasMaxLength(20)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("TEL2_PROPRIETAIRE_1");

                    b.Property<string>("Tel2Proprietaire2")
                        .HasMaxLength(20)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("TEL2_PROPRIETAIRE_2");

                    b.Property<string>("TelRendezVous")
                        .HasMaxLength(20)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("TEL_RENDEZ_VOUS");

                    b.Property<string>("TypeBail")
                        .HasMaxLength(10)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("TYPE_BAIL");

                    b.Property<string>("TypeBatiment")
                        .HasMaxLength(10)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("TYPE_BATIMENT");

                    b.Property<string>("TypeChauffage")
                        .HasMaxLength(255)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("TYPE_CHAUFFAGE");

                    b.Property<string>("TypeCopropriete")
                        .HasMaxLength(10)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("TYPE_COPROPRIETE");

                    b.Property<string>("TypePlanEau")
                        .HasMaxLength(50)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("TYPE_PLAN_EAU");

                    b.Property<string>("TypeRue")
                        .HasMaxLength(50)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("TYPE_RUE");

                    b.Property<string>("UmAireAuSol")
                        .HasMaxLength(10)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("UM_AIRE_AU_SOL");

                    b.Property<string>("UmAireHabitable")
                        .HasMaxLength(10)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("UM_AIRE_HABITABLE");

                    b.Property<string>("UmDimensionBatiment")
                        .HasMaxLength(10)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("UM_DIMENSION_BATIMENT");

                    b.Property<string>("UmDimensionTerrain")
                        .HasMaxLength(10)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("UM_DIMENSION_TERRAIN");

                    b.Property<string>("UmPrixDemande")
                        .HasMaxLength(10)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("UM_PRIX_DEMANDE");

                    b.Property<string>("UmPrixLocationDemande")
                        .HasMaxLength(10)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("UM_PRIX_LOCATION_DEMANDE");

                    b.Property<string>("UmSuperficieTerrain")
                        .HasMaxLength(10)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("UM_SUPERFICIE_TERRAIN");

                    b.Property<string>("UrlDescDetaillee")
                        .HasMaxLength(180)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("URL_DESC_DETAILLEE");

                    b.Property<string>("UrlVisiteVirtuelleAnglais")
                        .HasMaxLength(150)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("URL_VISITE_VIRTUELLE_ANGLAIS");

                    b.Property<string>("UrlVisiteVirtuelleFrancais")
                        .HasMaxLength(150)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("URL_VISITE_VIRTUELLE_FRANCAIS");

                    b.Property<int?>("Vedette")
                        .HasColumnType("INTEGER")
                        .HasColumnName("VEDETTE");

                    b.Property<string>("Zonage")
                        .HasMaxLength(255)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("ZONAGE");

                    b.HasKey("NoInscription");

                    b.HasAlternateKey("Id");

                    b.HasIndex("AgentInscripteur1");

                    b.HasIndex("BureauInscripteur1");

                    b.HasIndex("DateUpdate");

                    b.HasIndex("Id");

                    b.HasIndex("MunCode");

                    b.HasIndex("NoInscription")
                        .IsUnique()
                        .HasDatabaseName("no_ins");

                    b.HasIndex("ProviderId");

                    b.HasIndex("SousRegionCode");

                    b.ToTable("inscriptions", (string)null);
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.IusersImmoGroups", b =>
                {
                    b.Property<int>("Id")
                        .HasColumnType("INTEGER");

                    b.Property<long>("GroupeId")
                        .HasColumnType("int")
                        .HasColumnName("groupeId");

                    b.Property<int>("IuserId")
                        .HasColumnType("INTEGER")
                        .HasColumnName("iuserId");

                    b.HasKey("Id");

                    b.HasIndex("GroupeId");

                    b.ToTable("iusers_ImmoGroups", (string)null);
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.ListingMedia", b =>
                {
                    b.Property<string>("NoInscription")
                        .HasMaxLength(100)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("NO_INSCRIPTION");

                    b.Property<int>("Seq")
                        .HasColumnType("INTEGER")
                        .HasColumnName("SEQ");

                    b.Property<DateTime>("DateCreate")
                        .HasColumnType("datetime")
                        .HasColumnName("DATE_CREATE");

                    b.Property<DateTime>("DateUpdate")
                        .HasColumnType("datetime")
                        .HasColumnName("DATE_UPDATE");

                    b.Property<long>("Id")
                        .HasColumnType("INTEGER");

                    b.Property<byte>("MediaType")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Url")
                        .HasMaxLength(500)
                        .IsUnicode(false)
                        .HasColumnType("TEXT");

                    b.HasKey("NoInscription", "Seq");

                    b.HasAlternateKey("Id");

                    b.HasIndex("Id");

                    b.ToTable("ListingMedia");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.MembrePresence", b =>
                {
                    b.Property<int>("Id")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("ChangedDate")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("datetime")
                        .HasDefaultValueSql("(getdate())");

                    b.Property<string>("MembreCode")
                        .IsRequired()
                        .HasMaxLength(100)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("Membre_CODE");

                    b.Property<int>("Pstatus")
                        .HasColumnType("INTEGER")
                        .HasColumnName("PSTATUS");

                    b.HasKey("Id");

                    b.HasIndex("MembreCode")
                        .IsUnique();

                    b.ToTable("MembrePresence");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Membres", b =>
                {
                    b.Property<string>("Code")
                        .HasMaxLength(100)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("CODE");

                    b.Property<int?>("Actif")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasDefaultValueSql("((1))")
                        .HasColumnName("ACTIF");

                    b.Property<byte?>("AlwaysShow")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime?>("BirthDate")
                        .HasColumnType("date");

                    b.Property<string>("BurCode")
                        .HasMaxLength(100)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("BUR_CODE");

                    b.Property<string>("CodeLangue")
                        .HasMaxLength(1)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("CODE_LANGUE");

                    b.Property<string>("Courriel")
                        .HasMaxLength(150)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("COURRIEL");

                    b.Property<string>("CrcPhoto")
                        .HasMaxLength(255)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("CRC_PHOTO");

                    b.Property<DateTime?>("DateCreate")
                        .HasColumnType("datetime")
                        .HasColumnName("DATE_CREATE");

                    b.Property<DateTime?>("DateModifEnr")
                        .HasColumnType("datetime")
                        .HasColumnName("DATE_MODIF_ENR");

                    b.Property<DateTime?>("DateModification")
                        .HasColumnType("datetime")
                        .HasColumnName("DATE_MODIFICATION");

                    b.Property<DateTime?>("DateUpdate")
                        .HasColumnType("datetime")
                        .HasColumnName("DATE_UPDATE");

                    b.Property<string>("DescriptionEn")
                        .HasColumnType("TEXT");

                    b.Property<string>("DescriptionFr")
                        .HasColumnType("TEXT");

                    b.Property<int?>("Garde")
                        .HasColumnType("INTEGER")
                        .HasColumnName("GARDE");

                    b.Property<int?>("GroupeId")
                        .HasColumnType("INTEGER")
                        .HasColumnName("GROUPE_ID");

                    b.Property<DateTime?>("HireDate")
                        .HasColumnType("date");

                    b.Property<long>("Id")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("SqlServer:IdentityIncrement", 1)
                        .HasAnnotation("SqlServer:IdentitySeed", 1L)
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<string>("Instagram")
                        .HasMaxLength(30)
                        .HasColumnType("TEXT");

                    b.Property<string>("NoCertificat")
                        .HasMaxLength(15)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("NO_CERTIFICAT");

                    b.Property<string>("Nom")
                        .HasMaxLength(40)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("NOM");

                    b.Property<string>("NomFichierPhoto")
                        .HasMaxLength(255)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("NOM_FICHIER_PHOTO");

                    b.Property<int?>("NonMls")
                        .HasColumnType("INTEGER")
                        .HasColumnName("NON_MLS");

                    b.Property<byte?>("PhotoOverride")
                        .HasColumnType("INTEGER");

                    b.Property<string>("PhotoUrl")
                        .HasMaxLength(255)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("PHOTO_URL");

                    b.Property<string>("Prenom")
                        .HasMaxLength(40)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("PRENOM");

                    b.Property<int?>("Presence")
                        .HasColumnType("INTEGER")
                        .HasColumnName("PRESENCE");

                    b.Property<string>("ProviderCode")
                        .HasMaxLength(255)
                        .HasColumnType("TEXT");

                    b.Property<long?>("ProviderId")
                        .HasColumnType("INTEGER")
                        .HasColumnName("providerId");

                    b.Property<string>("Sexe")
                        .HasMaxLength(10)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("SEXE");

                    b.Property<string>("SiteWeb")
                        .HasMaxLength(150)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("SITE_WEB");

                    b.Property<string>("SubFolder")
                        .HasMaxLength(100)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("SUB_FOLDER");

                    b.Property<string>("Telephone1")
                        .HasMaxLength(20)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("TELEPHONE_1");

                    b.Property<string>("Telephone2")
                        .HasMaxLength(50)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("TELEPHONE_2");

                    b.Property<string>("TelephoneFax")
                        .HasMaxLength(50)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("TELEPHONE_FAX");

                    b.Property<string>("ThirdPartyId")
                        .HasMaxLength(40)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("ThirdPartyID");

                    b.Property<string>("TitreProfessionnel")
                        .HasMaxLength(50)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("TITRE_PROFESSIONNEL");

                    b.Property<string>("Twitter")
                        .HasMaxLength(200)
                        .IsUnicode(false)
                        .HasColumnType("TEXT");

                    b.Property<string>("TypeCertificat")
                        .HasMaxLength(50)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("TYPE_CERTIFICAT");

                    b.Property<int?>("Vedette")
                        .HasColumnType("INTEGER")
                        .HasColumnName("VEDETTE");

                    b.HasKey("Code");

                    b.HasAlternateKey("Id");

                    b.HasIndex("BurCode");

                    b.HasIndex("Id");

                    b.HasIndex("ProviderId");

                    b.ToTable("membres", (string)null);
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Municipalites", b =>
                {
                    b.Property<string>("Code")
                        .HasMaxLength(20)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("CODE");

                    b.Property<DateTime?>("DateCreate")
                        .HasColumnType("datetime")
                        .HasColumnName("DATE_CREATE");

                    b.Property<DateTime?>("DateModifEnr")
                        .HasColumnType("datetime")
                        .HasColumnName("DATE_MODIF_ENR");

                    b.Property<DateTime?>("DateUpdate")
                        .HasColumnType("datetime")
                        .HasColumnName("DATE_UPDATE");

                    b.Property<string>("Description")
                        .HasMaxLength(120)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("DESCRIPTION");

                    b.Property<long>("Id")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("SqlServer:IdentityIncrement", 1)
                        .HasAnnotation("SqlServer:IdentitySeed", 1L)
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<string>("RegionCode")
                        .HasMaxLength(20)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("REGION_CODE");

                    b.HasKey("Code");

                    b.HasAlternateKey("Id");

                    b.HasIndex("Id");

                    b.HasIndex("RegionCode");

                    b.ToTable("municipalites", (string)null);
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Photos", b =>
                {
                    b.Property<string>("NoInscription")
                        .HasMaxLength(100)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("NO_INSCRIPTION");

                    b.Property<int>("Seq")
                        .HasColumnType("INTEGER")
                        .HasColumnName("SEQ");

                    b.Property<string>("CodeDescriptionPhoto")
                        .HasMaxLength(50)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("CODE_DESCRIPTION_PHOTO");

                    b.Property<DateTime?>("DateCreate")
                        .HasColumnType("datetime")
                        .HasColumnName("DATE_CREATE");

                    b.Property<DateTime?>("DateModifEnr")
                        .HasColumnType("datetime")
                        .HasColumnName("DATE_MODIF_ENR");

                    b.Property<DateTime?>("DateModification")
                        .HasColumnType("datetime")
                        .HasColumnName("DATE_MODIFICATION");

                    b.Property<DateTime?>("DateUpdate")
                        .HasColumnType("datetime")
                        .HasColumnName("DATE_UPDATE");

                    b.Property<string>("DescriptionAnglaise")
                        .HasMaxLength(100)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("DESCRIPTION_ANGLAISE");

                    b.Property<string>("DescriptionFrancaise")
                        .HasMaxLength(100)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("DESCRIPTION_FRANCAISE");

                    b.Property<long>("Id")
                        .HasColumnType("INTEGER");

                    b.Property<string>("NoVersion")
                        .HasMaxLength(255)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("NO_VERSION");

                    b.Property<string>("NomFichierPhoto")
                        .HasMaxLength(255)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("NOM_FICHIER_PHOTO");

                    b.Property<string>("PhotoUrl")
                        .HasMaxLength(255)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("PHOTO_URL");

                    b.Property<string>("SubFolder")
                        .HasMaxLength(255)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("SUB_FOLDER");

                    b.HasKey("NoInscription", "Seq");

                    b.HasAlternateKey("Id");

                    b.HasIndex("Id");

                    b.HasIndex("NomFichierPhoto");

                    b.ToTable("photos", (string)null);
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.PlayersGroupes", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("GroupeId")
                        .HasColumnType("int")
                        .HasColumnName("groupeId");

                    b.Property<DateTime>("LastUpdated")
                        .HasColumnType("datetime")
                        .HasColumnName("lastUpdated");

                    b.Property<long>("PlayerId")
                        .HasColumnType("int")
                        .HasColumnName("playerId");

                    b.HasKey("Id");

                    b.HasIndex("GroupeId");

                    b.ToTable("players_groupes", (string)null);
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.PresenceLog", b =>
                {
                    b.Property<int>("Id")
                        .HasColumnType("INTEGER");

                    b.Property<string>("MemberCode")
                        .IsRequired()
                        .HasMaxLength(50)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("MEMBER_CODE");

                    b.Property<int?>("Status")
                        .HasColumnType("INTEGER")
                        .HasColumnName("STATUS");

                    b.Property<DateTime>("Timestamp")
                        .HasColumnType("datetime")
                        .HasColumnName("TIMESTAMP");

                    b.HasKey("Id");

                    b.ToTable("presence_log", (string)null);
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.ProviderAccount", b =>
                {
                    b.Property<int>("Id")
                        .HasColumnType("INTEGER")
                        .HasColumnName("id");

                    b.Property<string>("AccountName")
                        .HasMaxLength(100)
                        .IsUnicode(false)
                        .HasColumnType("TEXT");

                    b.Property<bool?>("Active")
                        .HasColumnType("INTEGER");

                    b.Property<bool?>("IsIdx")
                        .HasColumnType("INTEGER")
                        .HasColumnName("isIDX");

                    b.Property<string>("LoginUrl")
                        .HasMaxLength(255)
                        .IsUnicode(false)
                        .HasColumnType("TEXT");

                    b.Property<string>("Password")
                        .HasMaxLength(100)
                        .IsUnicode(false)
                        .HasColumnType("TEXT");

                    b.Property<string>("Provider")
                        .HasMaxLength(50)
                        .IsUnicode(false)
                        .HasColumnType("TEXT");

                    b.Property<string>("Username")
                        .HasMaxLength(100)
                        .IsUnicode(false)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("ProviderAccount");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Regions", b =>
                {
                    b.Property<string>("Code")
                        .HasMaxLength(30)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("CODE");

                    b.Property<DateTime?>("DateCreate")
                        .HasColumnType("datetime")
                        .HasColumnName("DATE_CREATE");

                    b.Property<DateTime?>("DateModifEnr")
                        .HasColumnType("datetime")
                        .HasColumnName("DATE_MODIF_ENR");

                    b.Property<DateTime?>("DateUpdate")
                        .HasColumnType("datetime")
                        .HasColumnName("DATE_UPDATE");

                    b.Property<string>("DescriptionAnglaise")
                        .HasMaxLength(100)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("DESCRIPTION_ANGLAISE");

                    b.Property<string>("DescriptionEtendue")
                        .HasMaxLength(100)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("DESCRIPTION_ETENDUE");

                    b.Property<string>("DescriptionFrancaise")
                        .HasMaxLength(100)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("DESCRIPTION_FRANCAISE");

                    b.Property<long>("Id")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("SqlServer:IdentityIncrement", 1)
                        .HasAnnotation("SqlServer:IdentitySeed", 1L)
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.HasKey("Code");

                    b.HasAlternateKey("Id");

                    b.HasIndex("Id");

                    b.ToTable("regions", (string)null);
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Remarques", b =>
                {
                    b.Property<string>("NoInscription")
                        .HasMaxLength(100)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("NO_INSCRIPTION");

                    b.Property<int>("NoRemarque")
                        .HasColumnType("INTEGER")
                        .HasColumnName("NO_REMARQUE");

                    b.Property<string>("CodeLangue")
                        .HasMaxLength(10)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("CODE_LANGUE");

                    b.Property<int>("OrdreAffichage")
                        .HasColumnType("INTEGER")
                        .HasColumnName("ORDRE_AFFICHAGE");

                    b.Property<DateTime?>("DateCreate")
                        .HasColumnType("datetime")
                        .HasColumnName("DATE_CREATE");

                    b.Property<DateTime?>("DateModifEnr")
                        .HasColumnType("datetime")
                        .HasColumnName("DATE_MODIF_ENR");

                    b.Property<DateTime?>("DateUpdate")
                        .HasColumnType("datetime")
                        .HasColumnName("DATE_UPDATE");

                    b.Property<string>("IndInternet")
                        .HasMaxLength(1)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("IND_INTERNET");

                    b.Property<string>("IndSia")
                        .HasMaxLength(1)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("IND_SIA");

                    b.Property<string>("Texte")
                        .HasMaxLength(2000)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("TEXTE");

                    b.HasKey("NoInscription", "NoRemarque", "CodeLangue", "OrdreAffichage");

                    b.HasIndex("NoInscription", "NoRemarque", "OrdreAffichage")
                        .HasDatabaseName("ind");

                    b.ToTable("remarques", (string)null);
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Sellers", b =>
                {
                    b.Property<int>("Id")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(255)
                        .IsUnicode(false)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("Sellers");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.SousRegions", b =>
                {
                    b.Property<string>("Code")
                        .HasMaxLength(30)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("CODE");

                    b.Property<DateTime?>("DateCreate")
                        .HasColumnType("datetime")
                        .HasColumnName("DATE_CREATE");

                    b.Property<DateTime?>("DateMdifEnr")
                        .HasColumnType("datetime")
                        .HasColumnName("DATE_MDIF_ENR");

                    b.Property<DateTime?>("DateUpdate")
                        .HasColumnType("datetime")
                        .HasColumnName("DATE_UPDATE");

                    b.Property<string>("DescriptionAnglaise")
                        .HasMaxLength(100)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("DESCRIPTION_ANGLAISE");

                    b.Property<string>("DescriptionFrancaise")
                        .HasMaxLength(100)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("DESCRIPTION_FRANCAISE");

                    b.Property<long>("Id")
                        .HasColumnType("INTEGER")
                        .HasAnnotation("SqlServer:IdentityIncrement", 1)
                        .HasAnnotation("SqlServer:IdentitySeed", 1L)
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<string>("RegionCode")
                        .IsRequired()
                        .HasMaxLength(30)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("REGION_CODE");

                    b.HasKey("Code");

                    b.HasAlternateKey("Id");

                    b.HasIndex("Id");

                    b.HasIndex("RegionCode");

                    b.ToTable("sous_regions", (string)null);
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Updates", b =>
                {
                    b.Property<int>("IdUpdate")
                        .HasColumnType("INTEGER")
                        .HasColumnName("idUpdate");

                    b.Property<string>("CommandKey")
                        .HasMaxLength(255)
                        .IsUnicode(false)
                        .HasColumnType("TEXT");

                    b.Property<string>("DataProvider")
                        .IsRequired()
                        .HasMaxLength(255)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("dataProvider");

                    b.Property<DateTime?>("DateReelle")
                        .HasColumnType("datetime")
                        .HasColumnName("dateReelle");

                    b.Property<DateTime>("DateUpdate")
                        .HasColumnType("datetime")
                        .HasColumnName("dateUpdate");

                    b.Property<int?>("FirmsUpdated")
                        .HasColumnType("INTEGER")
                        .HasColumnName("firmsUpdated");

                    b.Property<int?>("InscriptionsUpdated")
                        .HasColumnType("INTEGER")
                        .HasColumnName("inscriptionsUpdated");

                    b.Property<int?>("MembersUpdated")
                        .HasColumnType("INTEGER")
                        .HasColumnName("membersUpdated");

                    b.Property<string>("Message")
                        .IsUnicode(false)
                        .HasColumnType("TEXT");

                    b.Property<string>("NomFichier")
                        .HasMaxLength(500)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("nomFichier");

                    b.Property<int?>("OfficesUpdated")
                        .HasColumnType("INTEGER")
                        .HasColumnName("officesUpdated");

                    b.Property<int?>("PhotosUpdated")
                        .HasColumnType("INTEGER")
                        .HasColumnName("photosUpdated");

                    b.Property<long>("ProviderId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasDefaultValueSql("((1))");

                    b.Property<byte>("Status")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasDefaultValueSql("((10))");

                    b.Property<DateTime>("TimestampDateRelle")
                        .HasColumnType("datetime")
                        .HasColumnName("timestampDateRelle");

                    b.Property<int?>("TotalFirms")
                        .HasColumnType("INTEGER")
                        .HasColumnName("totalFirms");

                    b.Property<int?>("TotalInscriptions")
                        .HasColumnType("INTEGER")
                        .HasColumnName("totalInscriptions");

                    b.Property<int?>("TotalMembers")
                        .HasColumnType("INTEGER")
                        .HasColumnName("totalMembers");

                    b.Property<int?>("TotalOffices")
                        .HasColumnType("INTEGER")
                        .HasColumnName("totalOffices");

                    b.Property<int?>("TotalPhotos")
                        .HasColumnType("INTEGER")
                        .HasColumnName("totalPhotos");

                    b.HasKey("IdUpdate");

                    b.HasIndex("ProviderId");

                    b.ToTable("updates", (string)null);
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.ValeursFixes", b =>
                {
                    b.Property<string>("Domaine")
                        .HasMaxLength(70)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("DOMAINE");

                    b.Property<string>("Valeur")
                        .HasMaxLength(10)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("VALEUR");

                    b.Property<DateTime?>("DateCreate")
                        .HasColumnType("datetime")
                        .HasColumnName("DATE_CREATE");

                    b.Property<DateTime?>("DateModifEnr")
                        .HasColumnType("datetime")
                        .HasColumnName("DATE_MODIF_ENR");

                    b.Property<DateTime?>("DateUpdate")
                        .HasColumnType("datetime")
                        .HasColumnName("DATE_UPDATE");

                    b.Property<string>("Description")
                        .HasMaxLength(150)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("DESCRIPTION");

                    b.Property<string>("DescriptionAbregeeAnglaise")
                        .HasMaxLength(15)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("DESCRIPTION_ABREGEE_ANGLAISE");

                    b.Property<string>("DescriptionAbregeeFrancaise")
                        .HasMaxLength(15)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("DESCRIPTION_ABREGEE_FRANCAISE");

                    b.Property<string>("DescriptionFrancaise")
                        .HasMaxLength(150)
                        .IsUnicode(false)
                        .HasColumnType("TEXT")
                        .HasColumnName("DESCRIPTION_FRANCAISE");

                    b.HasKey("Domaine", "Valeur");

                    b.ToTable("valeurs_fixes", (string)null);
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Bureaux", b =>
                {
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Firmes", "FirmeCodeNavigation")
                        .WithMany("Bureaux")
                        .HasForeignKey("FirmeCode")
                        .HasConstraintName("FK_bureaux_firmes_CODE");

                    b.HasOne("Calvora.DAL.RealEstate.Entities.Dataproviders", "Provider")
                        .WithMany("Bureaux")
                        .HasForeignKey("ProviderId");

                    b.Navigation("FirmeCodeNavigation");

                    b.Navigation("Provider");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.CaracteristiquesDictionnaireProvider", b =>
                {
                    b.HasOne("Calvora.DAL.RealEstate.Entities.CaracteristiquesGlobales", "CaracteristiqueGlobaleNavigation")
                        .WithMany("CaracteristiquesDictionnaireProviders")
                        .HasForeignKey("CaracteristiqueGlobaleId");

                    b.Navigation("CaracteristiqueGlobaleNavigation");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.CaracteristiquesInscription", b =>
                {
                    b.HasOne("Calvora.DAL.RealEstate.Entities.CaracteristiquesDictionnaireProvider", "CaracteristiquesDictionnaireProviderNavigation")
                        .WithMany("CaracteristiquesInscriptionNavigation")
                        .HasForeignKey("CaracteristiqueId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("Calvora.DAL.RealEstate.Entities.Inscriptions", "NoInscriptionNavigation")
                        .WithMany("Caracteristique")
                        .HasForeignKey("NoInscription")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("CaracteristiquesDictionnaireProviderNavigation");

                    b.Navigation("NoInscriptionNavigation");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Firmes", b =>
                {
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Dataproviders", "Provider")
                        .WithMany("Firmes")
                        .HasForeignKey("ProviderId");

                    b.Navigation("Provider");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Groupes", b =>
                {
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Dataproviders", "Provider")
                        .WithMany("Groupes")
                        .HasForeignKey("ProviderId");

                    b.HasOne("Calvora.DAL.RealEstate.Entities.Sellers", "Seller")
                        .WithMany("Groupes")
                        .HasForeignKey("SellerId")
                        .HasConstraintName("FK_groupes_Sellers");

                    b.Navigation("Provider");

                    b.Navigation("Seller");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.GroupesBureaux", b =>
                {
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Bureaux", "Bureau")
                        .WithMany("GroupesBureaux")
                        .HasForeignKey("BureauId");

                    b.HasOne("Calvora.DAL.RealEstate.Entities.Groupes", "Groupe")
                        .WithMany("GroupesBureaux")
                        .HasForeignKey("GroupeId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Bureau");

                    b.Navigation("Groupe");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.GroupesFirmes", b =>
                {
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Firmes", "Firme")
                        .WithMany("GroupesFirmes")
                        .HasForeignKey("FirmeId");

                    b.HasOne("Calvora.DAL.RealEstate.Entities.Groupes", "Groupe")
                        .WithMany("GroupesFirmes")
                        .HasForeignKey("GroupeId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Firme");

                    b.Navigation("Groupe");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.GroupesIdx", b =>
                {
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Groupes", "Groupe")
                        .WithMany("GroupesIdx")
                        .HasForeignKey("GroupeId")
                        .IsRequired()
                        .HasConstraintName("FK_groupe_IDX_groupes");

                    b.Navigation("Groupe");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.GroupesMembres", b =>
                {
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Groupes", "Groupe")
                        .WithMany("GroupesMembres")
                        .HasForeignKey("GroupeId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("Calvora.DAL.RealEstate.Entities.Membres", "Membre")
                        .WithMany("GroupesMembres")
                        .HasForeignKey("MembreId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.Navigation("Groupe");

                    b.Navigation("Membre");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.ImmoLogs", b =>
                {
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Updates", "Update")
                        .WithMany("ImmoLogs")
                        .HasForeignKey("UpdateId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_ImmoLogs_Updates_UpdateId");

                    b.Navigation("Update");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Inscriptions", b =>
                {
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Membres", "AgentInscripteur1Navigation")
                        .WithMany("Inscriptions")
                        .HasForeignKey("AgentInscripteur1")
                        .HasConstraintName("FK_inscriptions_membres_Agent1");

                    b.HasOne("Calvora.DAL.RealEstate.Entities.Bureaux", "BureauInscripteur1Navigation")
                        .WithMany("Inscriptions")
                        .HasForeignKey("BureauInscripteur1")
                        .HasConstraintName("FK_inscriptions_bureaux_Office1");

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

                    b.Navigation("AgentInscripteur1Navigation");

                    b.Navigation("BureauInscripteur1Navigation");

                    b.Navigation("Municipalite");

                    b.Navigation("Provider");

                    b.Navigation("SousRegion");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.IusersImmoGroups", b =>
                {
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Groupes", "Groupe")
                        .WithMany("IusersImmoGroups")
                        .HasForeignKey("GroupeId")
                        .IsRequired()
                        .HasConstraintName("FK_iusers_ImmoGroups_groupes_Id");

                    b.Navigation("Groupe");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.ListingMedia", b =>
                {
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Inscriptions", "NoInscriptionNavigation")
                        .WithMany("ListingMedia")
                        .HasForeignKey("NoInscription")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_ListingMedia_Inscriptions");

                    b.Navigation("NoInscriptionNavigation");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.MembrePresence", b =>
                {
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Membres", "Membre")
                        .WithOne("MembrePresence")
                        .HasForeignKey("Calvora.DAL.RealEstate.Entities.MembrePresence", "MembreCode")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Membre");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Membres", b =>
                {
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Bureaux", "BurCodeNavigation")
                        .WithMany("Membres")
                        .HasForeignKey("BurCode")
                        .HasConstraintName("FK_membres_bureaux_CODE");

                    b.HasOne("Calvora.DAL.RealEstate.Entities.Dataproviders", "Provider")
                        .WithMany("Membres")
                        .HasForeignKey("ProviderId");

                    b.Navigation("BurCodeNavigation");

                    b.Navigation("Provider");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Municipalites", b =>
                {
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Regions", "Region")
                        .WithMany("Municipalites")
                        .HasForeignKey("RegionCode")
                        .OnDelete(DeleteBehavior.SetNull);

                    b.Navigation("Region");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Photos", b =>
                {
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Inscriptions", "NoInscriptionNavigation")
                        .WithMany("Photos")
                        .HasForeignKey("NoInscription")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("NoInscriptionNavigation");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.PlayersGroupes", b =>
                {
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Groupes", "Groupe")
                        .WithMany("PlayersGroupes")
                        .HasForeignKey("GroupeId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Groupe");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Remarques", b =>
                {
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Inscriptions", "Listing")
                        .WithMany("Remarques")
                        .HasForeignKey("NoInscription")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Listing");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.SousRegions", b =>
                {
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Regions", "Region")
                        .WithMany("SousRegions")
                        .HasForeignKey("RegionCode")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Region");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Updates", b =>
                {
                    b.HasOne("Calvora.DAL.RealEstate.Entities.Dataproviders", "Provider")
                        .WithMany("Updates")
                        .HasForeignKey("ProviderId")
                        .IsRequired()
                        .HasConstraintName("FK_Updates_dataproviders_ProviderId");

                    b.Navigation("Provider");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Bureaux", b =>
                {
                    b.Navigation("GroupesBureaux");

                    b.Navigation("Inscriptions");

                    b.Navigation("Membres");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.CaracteristiquesDictionnaireProvider", b =>
                {
                    b.Navigation("CaracteristiquesInscriptionNavigation");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.CaracteristiquesGlobales", b =>
                {
                    b.Navigation("CaracteristiquesDictionnaireProviders");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Dataproviders", b =>
                {
                    b.Navigation("Bureaux");

                    b.Navigation("Firmes");

                    b.Navigation("Groupes");

                    b.Navigation("Inscriptions");

                    b.Navigation("Membres");

                    b.Navigation("Updates");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Firmes", b =>
                {
                    b.Navigation("Bureaux");

                    b.Navigation("GroupesFirmes");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Groupes", b =>
                {
                    b.Navigation("GroupesBureaux");

                    b.Navigation("GroupesFirmes");

                    b.Navigation("GroupesIdx");

                    b.Navigation("GroupesMembres");

                    b.Navigation("IusersImmoGroups");

                    b.Navigation("PlayersGroupes");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Inscriptions", b =>
                {
                    b.Navigation("Caracteristique");

                    b.Navigation("ListingMedia");

                    b.Navigation("Photos");

                    b.Navigation("Remarques");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Membres", b =>
                {
                    b.Navigation("GroupesMembres");

                    b.Navigation("Inscriptions");

                    b.Navigation("MembrePresence");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Municipalites", b =>
                {
                    b.Navigation("Inscriptions");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Regions", b =>
                {
                    b.Navigation("Municipalites");

                    b.Navigation("SousRegions");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Sellers", b =>
                {
                    b.Navigation("Groupes");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.SousRegions", b =>
                {
                    b.Navigation("Inscriptions");
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.Updates", b =>
                {
                    b.Navigation("ImmoLogs");
                });
#pragma warning restore 612, 618
        }
    }
}
