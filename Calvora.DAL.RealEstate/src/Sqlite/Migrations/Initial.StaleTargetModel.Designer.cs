using Calvora.DAL.RealEstate.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Calvora.DAL.RealEstate.Sqlite.Migrations
{
    [DbContext(typeof(SyneRioDataContextSqlite))]
    [Migration("20250925234930_Initial")]
    partial class Initial
    {
        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder.HasAnnotation("ProductVersion", "9.0.9");

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.CaracteristiqueInscription", b =>
                {
                    b.Property<string>("NO_INSCRIPTION")
                        .HasMaxLength(20)
                        .HasColumnType("nvarchar(20)");

                    b.Property<int>("CARACTERISTIQUE_ID")
                        .HasColumnType("INTEGER");

                    b.HasKey("NO_INSCRIPTION", "CARACTERISTIQUE_ID");

                    b.HasIndex("CARACTERISTIQUE_ID");

                    b.ToTable("caracteristiques_inscription", (string)null);
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.ValeurHorsValidation", b =>
                {
                    b.Property<string>("DOMAINE")
                        .HasMaxLength(60)
                        .HasColumnType("nvarchar(60)")
                        .HasColumnName("DOMAINE");

                    b.Property<string>("VALEUR")
                        .HasMaxLength(60)
                        .HasColumnType("nvarchar(60)")
                        .HasColumnName("VALEUR");

                    b.HasKey("DOMAINE", "VALEUR");

                    b.ToTable("valeurs_fixes", (string)null);
                });

            modelBuilder.Entity("Calvora.DAL.RealEstate.Entities.CaracteristiqueInscription", b =>
                {
                    b.HasOne("Calvora.DAL.RealEstate.Entities.CaracteristiqueDictionnaireProvider", "Caracteristique")
                        .WithMany("CaracteristiquesInscription")
                        .HasForeignKey("CARACTERISTIQUE_ID")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("Calvora.DAL.RealEstate.Entities.InscriptionEntity", "Inscription")
                        .WithMany("Caracteristiques")
                        .HasForeignKey("NO_INSCRIPTION")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Caracteristique");

                    b.Navigation("Inscription");
                });
#pragma warning restore 612, 618
        }
    }
}
