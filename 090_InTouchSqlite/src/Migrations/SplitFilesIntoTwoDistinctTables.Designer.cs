using System;
using InTouch.Sqlite.Context;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace InTouch.Sqlite.Migrations
{
    [DbContext(typeof(InTouchContext))]
    [Migration("20220810215409_SplitFilesIntoTwoDistinctTables")]
    partial class SplitFilesIntoTwoDistinctTables
    {
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder.HasAnnotation("ProductVersion", "2.2.4-servicing-10062");

            modelBuilder.Entity("InTouch.Domain.Application", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Name");

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .IsUnique();

                    b.ToTable("Applications");
                });

            modelBuilder.Entity("InTouch.Domain.Channel", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Name");

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .IsUnique();

                    b.ToTable("Channels");
                });

            modelBuilder.Entity("InTouch.Domain.File", b =>
                {
                    b.Property<string>("Hash")
                        .ValueGeneratedOnAdd();

                    b.Property<Guid?>("ContextId");

                    b.Property<long>("Size");

                    b.Property<int>("StorageLocation");

                    b.HasKey("Hash");

                    b.ToTable("Files");
                });

            modelBuilder.Entity("InTouch.Domain.FileLink", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("DestinationPath");

                    b.Property<string>("Hash");

                    b.Property<int>("InstalledVersionId");

                    b.Property<string>("Name");

                    b.HasKey("Id");

                    b.HasIndex("Hash");

                    b.HasIndex("InstalledVersionId");

                    b.HasIndex("DestinationPath", "Name", "InstalledVersionId")
                        .IsUnique();

                    b.ToTable("FileLinks");
                });

            modelBuilder.Entity("InTouch.Domain.FileV2", b =>
                {
                    b.Property<string>("Hash");

                    b.Property<Guid>("ContextId");

                    b.Property<long>("Size");

                    b.HasKey("Hash", "ContextId");

                    b.ToTable("FilesV2");
                });

            modelBuilder.Entity("InTouch.Domain.FontLink", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Hash");

                    b.Property<int>("InstalledVersionId");

                    b.Property<string>("Name");

                    b.Property<string>("Version");

                    b.HasKey("Id");

                    b.HasIndex("Hash");

                    b.HasIndex("InstalledVersionId");

                    b.HasIndex("Name", "Version", "Hash", "InstalledVersionId")
                        .IsUnique();

                    b.ToTable("FontLinks");
                });

            modelBuilder.Entity("InTouch.Domain.FontLinkV2", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<Guid>("FileContextId");

                    b.Property<string>("FileHash");

                    b.Property<int>("InstalledVersionId");

                    b.Property<string>("Name");

                    b.Property<string>("Version");

                    b.HasKey("Id");

                    b.HasIndex("InstalledVersionId");

                    b.HasIndex("FileHash", "FileContextId");

                    b.HasIndex("Name", "Version", "FileHash", "FileContextId", "InstalledVersionId")
                        .IsUnique();

                    b.ToTable("FontLinksV2");
                });

            modelBuilder.Entity("InTouch.Domain.InstalledVersion", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<int>("ApplicationId");

                    b.Property<string>("CommercialVersion");

                    b.Property<DateTimeOffset>("Date");

                    b.Property<string>("Exe");

                    b.Property<string>("ExeArgs");

                    b.Property<string>("SalesForceProductVersion");

                    b.Property<int>("Status");

                    b.Property<string>("Type");

                    b.Property<string>("Version");

                    b.HasKey("Id");

                    b.HasIndex("ApplicationId", "Version")
                        .IsUnique();

                    b.ToTable("InstalledVersions");
                });

            modelBuilder.Entity("InTouch.Domain.OperationsLog", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("App");

                    b.Property<string>("Cache");

                    b.Property<string>("Channel");

                    b.Property<DateTimeOffset>("Date");

                    b.Property<string>("Guid");

                    b.Property<int>("Type");

                    b.Property<string>("Version");

                    b.HasKey("Id");

                    b.ToTable("OperationsLogs");
                });

            modelBuilder.Entity("InTouch.Domain.PreRequisiteLink", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Hash");

                    b.Property<int>("InstalledVersionId");

                    b.Property<string>("Name");

                    b.HasKey("Id");

                    b.HasIndex("Hash");

                    b.HasIndex("InstalledVersionId");

                    b.HasIndex("Name", "InstalledVersionId")
                        .IsUnique();

                    b.ToTable("PreRequisiteLinks");
                });

            modelBuilder.Entity("InTouch.Domain.PreRequisiteLog", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<DateTimeOffset>("Date");

                    b.Property<string>("FileHash");

                    b.Property<int>("InstalledVersionId");

                    b.Property<int>("Result");

                    b.HasKey("Id");

                    b.HasIndex("FileHash");

                    b.HasIndex("InstalledVersionId", "FileHash")
                        .IsUnique();

                    b.HasIndex("InstalledVersionId", "Result");

                    b.ToTable("PreRequisiteLogs");
                });

            modelBuilder.Entity("InTouch.Domain.Property", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<int>("InstalledVersionId");

                    b.Property<string>("Key");

                    b.Property<string>("Value");

                    b.HasKey("Id");

                    b.HasIndex("InstalledVersionId");

                    b.ToTable("Properties");
                });

            modelBuilder.Entity("InTouch.Domain.RelatedAppRequisite", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<int>("ApplicationId");

                    b.Property<int?>("InstalledVersionId");

                    b.Property<string>("MinVersion");

                    b.HasKey("Id");

                    b.HasIndex("ApplicationId");

                    b.HasIndex("InstalledVersionId");

                    b.ToTable("RelatedAppRequisites");
                });

            modelBuilder.Entity("InTouch.Domain.Resource", b =>
                {
                    b.Property<string>("Hash")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Content");

                    b.HasKey("Hash");

                    b.ToTable("Resources");
                });

            modelBuilder.Entity("InTouch.Domain.ResourceLink", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<int>("InstalledVersionId");

                    b.Property<string>("Name");

                    b.Property<string>("ResourceHash");

                    b.HasKey("Id");

                    b.HasIndex("ResourceHash");

                    b.HasIndex("InstalledVersionId", "Name")
                        .IsUnique();

                    b.ToTable("ResourceLinks");
                });

            modelBuilder.Entity("InTouch.Domain.Setting", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Key");

                    b.Property<string>("Value");

                    b.HasKey("Id");

                    b.HasIndex("Key")
                        .IsUnique();

                    b.ToTable("Settings");
                });

            modelBuilder.Entity("InTouch.Domain.Shortcut", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Args");

                    b.Property<string>("Description");

                    b.Property<int>("InstalledVersionId");

                    b.Property<string>("Name");

                    b.Property<string>("Path");

                    b.HasKey("Id");

                    b.HasIndex("InstalledVersionId", "Name", "Path")
                        .IsUnique();

                    b.ToTable("Shortcuts");
                });

            modelBuilder.Entity("InTouch.Domain.StagingRecord", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<int>("ApplicationId");

                    b.Property<int>("ChannelId");

                    b.Property<DateTimeOffset>("Date");

                    b.Property<int>("InstalledVersionId");

                    b.Property<int>("Status");

                    b.HasKey("Id");

                    b.HasIndex("ApplicationId");

                    b.HasIndex("ChannelId");

                    b.HasIndex("InstalledVersionId");

                    b.ToTable("StagingRecords");
                });

            modelBuilder.Entity("InTouch.Domain.FileLink", b =>
                {
                    b.HasOne("InTouch.Domain.File", "File")
                        .WithMany()
                        .HasForeignKey("Hash");

                    b.HasOne("InTouch.Domain.InstalledVersion")
                        .WithMany("Files")
                        .HasForeignKey("InstalledVersionId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("InTouch.Domain.FontLink", b =>
                {
                    b.HasOne("InTouch.Domain.File", "File")
                        .WithMany()
                        .HasForeignKey("Hash");

                    b.HasOne("InTouch.Domain.InstalledVersion")
                        .WithMany("Fonts")
                        .HasForeignKey("InstalledVersionId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("InTouch.Domain.FontLinkV2", b =>
                {
                    b.HasOne("InTouch.Domain.InstalledVersion", "InstalledVersion")
                        .WithMany("FontsV2")
                        .HasForeignKey("InstalledVersionId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("InTouch.Domain.FileV2", "File")
                        .WithMany()
                        .HasForeignKey("FileHash", "FileContextId");
                });

            modelBuilder.Entity("InTouch.Domain.InstalledVersion", b =>
                {
                    b.HasOne("InTouch.Domain.Application", "Application")
                        .WithMany("InstalledVersion")
                        .HasForeignKey("ApplicationId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("InTouch.Domain.PreRequisiteLink", b =>
                {
                    b.HasOne("InTouch.Domain.File", "File")
                        .WithMany()
                        .HasForeignKey("Hash");

                    b.HasOne("InTouch.Domain.InstalledVersion")
                        .WithMany("PreRequisites")
                        .HasForeignKey("InstalledVersionId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("InTouch.Domain.PreRequisiteLog", b =>
                {
                    b.HasOne("InTouch.Domain.File", "File")
                        .WithMany()
                        .HasForeignKey("FileHash");

                    b.HasOne("InTouch.Domain.InstalledVersion", "InstalledVersion")
                        .WithMany()
                        .HasForeignKey("InstalledVersionId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("InTouch.Domain.Property", b =>
                {
                    b.HasOne("InTouch.Domain.InstalledVersion")
                        .WithMany("Properties")
                        .HasForeignKey("InstalledVersionId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("InTouch.Domain.RelatedAppRequisite", b =>
                {
                    b.HasOne("InTouch.Domain.Application", "Application")
                        .WithMany()
                        .HasForeignKey("ApplicationId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("InTouch.Domain.InstalledVersion")
                        .WithMany("RelatedApps")
                        .HasForeignKey("InstalledVersionId");
                });

            modelBuilder.Entity("InTouch.Domain.ResourceLink", b =>
                {
                    b.HasOne("InTouch.Domain.InstalledVersion")
                        .WithMany("Resources")
                        .HasForeignKey("InstalledVersionId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("InTouch.Domain.Resource", "Resource")
                        .WithMany()
                        .HasForeignKey("ResourceHash");
                });

            modelBuilder.Entity("InTouch.Domain.Shortcut", b =>
                {
                    b.HasOne("InTouch.Domain.InstalledVersion")
                        .WithMany("Shortcuts")
                        .HasForeignKey("InstalledVersionId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("InTouch.Domain.StagingRecord", b =>
                {
                    b.HasOne("InTouch.Domain.Application", "Application")
                        .WithMany()
                        .HasForeignKey("ApplicationId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("InTouch.Domain.Channel", "Channel")
                        .WithMany()
                        .HasForeignKey("ChannelId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("InTouch.Domain.InstalledVersion", "InstalledVersion")
                        .WithMany()
                        .HasForeignKey("InstalledVersionId")
                        .OnDelete(DeleteBehavior.Cascade);
                });
#pragma warning restore 612, 618
        }
    }
}
