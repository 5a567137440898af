/*
 * Builds the installation database from nothing. Up first creates the tables that reference no
 * other table. Next comes InstalledVersions, which depends on Applications, and then every table
 * that hangs off an installed version and, for links, off Files or Resources; the indexes come
 * last, once all tables exist. Down drops dependents before the tables they point at. Deletes
 * cascade from applications, channels and installed versions, while Files and Resources rows are
 * shared by hash and never deleted through a link.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace InTouch.Sqlite.Migrations
{
    /// <summary>
    /// The schema a new database starts from: every table as it stood before the files were split
    /// into FilesV2 and FontLinksV2 (which SplitFilesIntoTwoDistinctTables then adds), with the
    /// case-insensitive names and the OperationsFailure table of the current model.
    /// </summary>
    public partial class Initial : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // An application row is the parent of its installed versions, its staging records and
            // the requisites naming it; deleting it removes all of those through the cascades
            // below.
            migrationBuilder.CreateTable(
                name: "Applications",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true, collation: "NOCASE")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Applications", x => x.Id);
                });

            // Channels are referenced only by staging records.
            migrationBuilder.CreateTable(
                name: "Channels",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true, collation: "NOCASE")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Channels", x => x.Id);
                });

            // Stored file contents are identified by their hash, the key that link tables point
            // at, so one row serves every link with that hash across versions. Size is a 64-bit
            // INTEGER, so files above 2 GB fit.
            migrationBuilder.CreateTable(
                name: "Files",
                columns: table => new
                {
                    Hash = table.Column<string>(type: "TEXT", nullable: false),
                    ContextId = table.Column<Guid>(type: "TEXT", nullable: true),
                    Size = table.Column<long>(type: "INTEGER", nullable: false),
                    StorageLocation = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The hash key is TEXT with SQLite's default binary collation, so hashes match
                    // only when their letter case is the same.
                    table.PrimaryKey("PK_Files", x => x.Hash);
                });

            // No foreign keys here: App, Version and Channel are plain text copies, so a log row
            // outlives the application, version or channel it names. Date is a number, like every
            // other Date column in this schema.
            migrationBuilder.CreateTable(
                name: "OperationsLogs",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Guid = table.Column<string>(type: "TEXT", nullable: true),
                    App = table.Column<string>(type: "TEXT", nullable: true),
                    Version = table.Column<string>(type: "TEXT", nullable: true),
                    Channel = table.Column<string>(type: "TEXT", nullable: true),
                    Type = table.Column<int>(type: "INTEGER", nullable: false),
                    Date = table.Column<long>(type: "INTEGER", nullable: false),
                    Cache = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_OperationsLogs", x => x.Id);
                });

            // Resource text is stored once per hash and shared by every ResourceLinks row holding
            // that hash.
            migrationBuilder.CreateTable(
                name: "Resources",
                columns: table => new
                {
                    Hash = table.Column<string>(type: "TEXT", nullable: false),
                    Content = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Resources", x => x.Hash);
                });

            // Rows are keyed by an integer Id but looked up by Key, which the unique index
            // IX_Settings_Key limits to one row per key.
            migrationBuilder.CreateTable(
                name: "Settings",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Key = table.Column<string>(type: "TEXT", nullable: true),
                    Value = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Settings", x => x.Id);
                });

            // ApplicationId is not nullable, so every installed version belongs to one
            // application, and the unique index on ApplicationId and Version allows each version
            // string once per application. Rows with a null Version escape that rule, because
            // SQLite treats NULLs in a unique index as distinct.
            migrationBuilder.CreateTable(
                name: "InstalledVersions",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ApplicationId = table.Column<int>(type: "INTEGER", nullable: false),
                    Version = table.Column<string>(type: "TEXT", nullable: true),
                    CommercialVersion = table.Column<string>(type: "TEXT", nullable: true),
                    SalesForceProductVersion = table.Column<string>(type: "TEXT", nullable: true),
                    Date = table.Column<long>(type: "INTEGER", nullable: false),
                    Exe = table.Column<string>(type: "TEXT", nullable: true),
                    ExeArgs = table.Column<string>(type: "TEXT", nullable: true),
                    Status = table.Column<int>(type: "INTEGER", nullable: false),
                    Type = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_InstalledVersions", x => x.Id);
                    // Deleting an application deletes its versions, and their own cascades then
                    // clear the links, properties, shortcuts, failures, logs and staging records
                    // under them.
                    table.ForeignKey(
                        name: "FK_InstalledVersions_Applications_ApplicationId",
                        column: x => x.ApplicationId,
                        principalTable: "Applications",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // One row places a stored file at a destination path and name for one installed
            // version.
            migrationBuilder.CreateTable(
                name: "FileLinks",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    DestinationPath = table.Column<string>(type: "TEXT", nullable: true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Hash = table.Column<string>(type: "TEXT", nullable: true),
                    InstalledVersionId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_FileLinks", x => x.Id);
                    // No onDelete is given, so the migration builder uses NO ACTION: while SQLite
                    // enforces foreign keys, a Files row cannot be deleted as long as a link still
                    // names its hash. Hash is nullable, and a null hash refers to no file.
                    table.ForeignKey(
                        name: "FK_FileLinks_Files_Hash",
                        column: x => x.Hash,
                        principalTable: "Files",
                        principalColumn: "Hash");
                    // Removing an installed version removes its file links.
                    table.ForeignKey(
                        name: "FK_FileLinks_InstalledVersions_InstalledVersionId",
                        column: x => x.InstalledVersionId,
                        principalTable: "InstalledVersions",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Font rows follow the pattern of the file links, with a font name and version in
            // place of a destination path.
            migrationBuilder.CreateTable(
                name: "FontLinks",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Version = table.Column<string>(type: "TEXT", nullable: true),
                    Hash = table.Column<string>(type: "TEXT", nullable: true),
                    InstalledVersionId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_FontLinks", x => x.Id);
                    // The same NO ACTION rule as FK_FileLinks_Files_Hash applies: the font's file
                    // stays while the link exists.
                    table.ForeignKey(
                        name: "FK_FontLinks_Files_Hash",
                        column: x => x.Hash,
                        principalTable: "Files",
                        principalColumn: "Hash");
                    table.ForeignKey(
                        name: "FK_FontLinks_InstalledVersions_InstalledVersionId",
                        column: x => x.InstalledVersionId,
                        principalTable: "InstalledVersions",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // A failure always names an installed version, because the column is not nullable, and
            // is removed with that version; Code and Parameters are free text.
            migrationBuilder.CreateTable(
                name: "OperationsFailure",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Date = table.Column<long>(type: "INTEGER", nullable: false),
                    Parameters = table.Column<string>(type: "TEXT", nullable: true),
                    Channel = table.Column<string>(type: "TEXT", nullable: true),
                    InstalledVersionId = table.Column<int>(type: "INTEGER", nullable: false),
                    Code = table.Column<string>(type: "TEXT", nullable: true),
                    Type = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_OperationsFailure", x => x.Id);
                    table.ForeignKey(
                        name: "FK_OperationsFailure_InstalledVersions_InstalledVersionId",
                        column: x => x.InstalledVersionId,
                        principalTable: "InstalledVersions",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Prerequisite files of a version, linked to Files by hash like the file and font
            // links.
            migrationBuilder.CreateTable(
                name: "PreRequisiteLinks",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Hash = table.Column<string>(type: "TEXT", nullable: true),
                    InstalledVersionId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PreRequisiteLinks", x => x.Id);
                    table.ForeignKey(
                        name: "FK_PreRequisiteLinks_Files_Hash",
                        column: x => x.Hash,
                        principalTable: "Files",
                        principalColumn: "Hash");
                    // A version's prerequisite links go with it.
                    table.ForeignKey(
                        name: "FK_PreRequisiteLinks_InstalledVersions_InstalledVersionId",
                        column: x => x.InstalledVersionId,
                        principalTable: "InstalledVersions",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Holds one result per version and prerequisite file; Result is an integer code with
            // no lookup table.
            migrationBuilder.CreateTable(
                name: "PreRequisiteLogs",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Date = table.Column<long>(type: "INTEGER", nullable: false),
                    FileHash = table.Column<string>(type: "TEXT", nullable: true),
                    InstalledVersionId = table.Column<int>(type: "INTEGER", nullable: false),
                    Result = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PreRequisiteLogs", x => x.Id);
                    // A log's file hash must name an existing Files row or be null, and that Files
                    // row stays while the log exists.
                    table.ForeignKey(
                        name: "FK_PreRequisiteLogs_Files_FileHash",
                        column: x => x.FileHash,
                        principalTable: "Files",
                        principalColumn: "Hash");
                    // A version's prerequisite logs go with it.
                    table.ForeignKey(
                        name: "FK_PreRequisiteLogs_InstalledVersions_InstalledVersionId",
                        column: x => x.InstalledVersionId,
                        principalTable: "InstalledVersions",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Free key/value pairs of an installed version; no index keeps keys unique, so a
            // version may hold the same key twice.
            migrationBuilder.CreateTable(
                name: "Properties",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    InstalledVersionId = table.Column<int>(type: "INTEGER", nullable: false),
                    Key = table.Column<string>(type: "TEXT", nullable: true),
                    Value = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Properties", x => x.Id);
                    // Properties are removed with their version.
                    table.ForeignKey(
                        name: "FK_Properties_InstalledVersions_InstalledVersionId",
                        column: x => x.InstalledVersionId,
                        principalTable: "InstalledVersions",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // ApplicationId names the required application, and MinVersion holds the bound as
            // text. InstalledVersionId is nullable, so a requisite row need not point at an
            // installed version.
            migrationBuilder.CreateTable(
                name: "RelatedAppRequisites",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ApplicationId = table.Column<int>(type: "INTEGER", nullable: false),
                    InstalledVersionId = table.Column<int>(type: "INTEGER", nullable: true),
                    MinVersion = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_RelatedAppRequisites", x => x.Id);
                    // Deleting an application removes every requisite that names it as required.
                    table.ForeignKey(
                        name: "FK_RelatedAppRequisites_Applications_ApplicationId",
                        column: x => x.ApplicationId,
                        principalTable: "Applications",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Unlike the other references to InstalledVersions, this one has no cascade:
                    // under NO ACTION, a version cannot be deleted while a requisite row still
                    // points at it.
                    table.ForeignKey(
                        name: "FK_RelatedAppRequisites_InstalledVersions_InstalledVersionId",
                        column: x => x.InstalledVersionId,
                        principalTable: "InstalledVersions",
                        principalColumn: "Id");
                });

            // Links a version's named resources to the shared Resources rows through ResourceHash.
            migrationBuilder.CreateTable(
                name: "ResourceLinks",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    InstalledVersionId = table.Column<int>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    ResourceHash = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ResourceLinks", x => x.Id);
                    // Resource links are removed with their version; the shared Resources rows
                    // stay.
                    table.ForeignKey(
                        name: "FK_ResourceLinks_InstalledVersions_InstalledVersionId",
                        column: x => x.InstalledVersionId,
                        principalTable: "InstalledVersions",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // NO ACTION again: a Resources row stays while any link holds its hash.
                    table.ForeignKey(
                        name: "FK_ResourceLinks_Resources_ResourceHash",
                        column: x => x.ResourceHash,
                        principalTable: "Resources",
                        principalColumn: "Hash");
                });

            // Shortcuts store their path and arguments as text for each installed version.
            migrationBuilder.CreateTable(
                name: "Shortcuts",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    InstalledVersionId = table.Column<int>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Path = table.Column<string>(type: "TEXT", nullable: true),
                    Args = table.Column<string>(type: "TEXT", nullable: true),
                    Description = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Shortcuts", x => x.Id);
                    // Shortcuts go with their version.
                    table.ForeignKey(
                        name: "FK_Shortcuts_InstalledVersions_InstalledVersionId",
                        column: x => x.InstalledVersionId,
                        principalTable: "InstalledVersions",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // A staging record ties an application, a channel and an installed version together;
            // all three references are non-nullable and cascade, so deleting any one of the three
            // removes the record.
            migrationBuilder.CreateTable(
                name: "StagingRecords",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ApplicationId = table.Column<int>(type: "INTEGER", nullable: false),
                    ChannelId = table.Column<int>(type: "INTEGER", nullable: false),
                    InstalledVersionId = table.Column<int>(type: "INTEGER", nullable: false),
                    Date = table.Column<long>(type: "INTEGER", nullable: false),
                    Status = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_StagingRecords", x => x.Id);
                    table.ForeignKey(
                        name: "FK_StagingRecords_Applications_ApplicationId",
                        column: x => x.ApplicationId,
                        principalTable: "Applications",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // A channel's staging records are removed with it, as no other table refers to
                    // Channels.
                    table.ForeignKey(
                        name: "FK_StagingRecords_Channels_ChannelId",
                        column: x => x.ChannelId,
                        principalTable: "Channels",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_StagingRecords_InstalledVersions_InstalledVersionId",
                        column: x => x.InstalledVersionId,
                        principalTable: "InstalledVersions",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // With NOCASE on Name, this unique index treats names that differ only in letter case
            // as the same name.
            migrationBuilder.CreateIndex(
                name: "IX_Applications_Name",
                table: "Applications",
                column: "Name",
                unique: true);

            // The same rule applies to channel names.
            migrationBuilder.CreateIndex(
                name: "IX_Channels_Name",
                table: "Channels",
                column: "Name",
                unique: true);

            // Allows one link per destination path and name within a version. DestinationPath
            // leads this index, so it cannot serve lookups by version, hence the separate
            // IX_FileLinks_InstalledVersionId.
            migrationBuilder.CreateIndex(
                name: "IX_FileLinks_DestinationPath_Name_InstalledVersionId",
                table: "FileLinks",
                columns: new[] { "DestinationPath", "Name", "InstalledVersionId" },
                unique: true);

            // Lets a hash be checked for remaining file links without a table scan, a check the NO
            // ACTION foreign key also makes on every Files delete.
            migrationBuilder.CreateIndex(
                name: "IX_FileLinks_Hash",
                table: "FileLinks",
                column: "Hash");

            migrationBuilder.CreateIndex(
                name: "IX_FileLinks_InstalledVersionId",
                table: "FileLinks",
                column: "InstalledVersionId");

            // Child-key index for FK_FontLinks_Files_Hash, needed because the unique index below
            // does not lead with Hash.
            migrationBuilder.CreateIndex(
                name: "IX_FontLinks_Hash",
                table: "FontLinks",
                column: "Hash");

            // The same holds for the version reference, whose cascade deletes use this index.
            migrationBuilder.CreateIndex(
                name: "IX_FontLinks_InstalledVersionId",
                table: "FontLinks",
                column: "InstalledVersionId");

            // The unique composite leads with Name, which is why Hash and InstalledVersionId get
            // their own indexes above.
            migrationBuilder.CreateIndex(
                name: "IX_FontLinks_Name_Version_Hash_InstalledVersionId",
                table: "FontLinks",
                columns: new[] { "Name", "Version", "Hash", "InstalledVersionId" },
                unique: true);

            // This index also serves every lookup by ApplicationId alone, its leading column, so
            // no separate index is made for that column.
            migrationBuilder.CreateIndex(
                name: "IX_InstalledVersions_ApplicationId_Version",
                table: "InstalledVersions",
                columns: new[] { "ApplicationId", "Version" },
                unique: true);

            // An index on the foreign key, so cascading deletes of a version find its failures
            // without scanning.
            migrationBuilder.CreateIndex(
                name: "IX_OperationsFailure_InstalledVersionId",
                table: "OperationsFailure",
                column: "InstalledVersionId");

            // Lets deletes and lookups in Files find prerequisite links by hash without scanning.
            migrationBuilder.CreateIndex(
                name: "IX_PreRequisiteLinks_Hash",
                table: "PreRequisiteLinks",
                column: "Hash");

            // Needed because the unique index below leads with Name, not InstalledVersionId.
            migrationBuilder.CreateIndex(
                name: "IX_PreRequisiteLinks_InstalledVersionId",
                table: "PreRequisiteLinks",
                column: "InstalledVersionId");

            // A prerequisite name appears once per version.
            migrationBuilder.CreateIndex(
                name: "IX_PreRequisiteLinks_Name_InstalledVersionId",
                table: "PreRequisiteLinks",
                columns: new[] { "Name", "InstalledVersionId" },
                unique: true);

            // FileHash is not the leading column of the unique index, so it gets its own index for
            // the Files foreign key.
            migrationBuilder.CreateIndex(
                name: "IX_PreRequisiteLogs_FileHash",
                table: "PreRequisiteLogs",
                column: "FileHash");

            // This unique index leads with InstalledVersionId, so it also covers lookups by
            // version, and no single-column version index is made.
            migrationBuilder.CreateIndex(
                name: "IX_PreRequisiteLogs_InstalledVersionId_FileHash",
                table: "PreRequisiteLogs",
                columns: new[] { "InstalledVersionId", "FileHash" },
                unique: true);

            // Serves queries for a version's logs with a given Result, for example all rows of one
            // version with one result code.
            migrationBuilder.CreateIndex(
                name: "IX_PreRequisiteLogs_InstalledVersionId_Result",
                table: "PreRequisiteLogs",
                columns: new[] { "InstalledVersionId", "Result" });

            // Lets a version's properties be found, and cascaded away, without a scan.
            migrationBuilder.CreateIndex(
                name: "IX_Properties_InstalledVersionId",
                table: "Properties",
                column: "InstalledVersionId");

            // Finds the requisites naming an application, for example when its cascade deletes
            // them.
            migrationBuilder.CreateIndex(
                name: "IX_RelatedAppRequisites_ApplicationId",
                table: "RelatedAppRequisites",
                column: "ApplicationId");

            // Finds requisites pointing at a version, which the NO ACTION check on each version
            // delete has to look up.
            migrationBuilder.CreateIndex(
                name: "IX_RelatedAppRequisites_InstalledVersionId",
                table: "RelatedAppRequisites",
                column: "InstalledVersionId");

            // A resource name appears once per version, and because InstalledVersionId leads, the
            // index also covers lookups by version alone.
            migrationBuilder.CreateIndex(
                name: "IX_ResourceLinks_InstalledVersionId_Name",
                table: "ResourceLinks",
                columns: new[] { "InstalledVersionId", "Name" },
                unique: true);

            // Child-key index for the Resources foreign key, which the unique index does not lead
            // with.
            migrationBuilder.CreateIndex(
                name: "IX_ResourceLinks_ResourceHash",
                table: "ResourceLinks",
                column: "ResourceHash");

            // Null keys escape this rule, as SQLite treats NULLs in a unique index as distinct.
            migrationBuilder.CreateIndex(
                name: "IX_Settings_Key",
                table: "Settings",
                column: "Key",
                unique: true);

            // The same name may appear with two paths, but a given name and path pair appears only
            // once per version.
            migrationBuilder.CreateIndex(
                name: "IX_Shortcuts_InstalledVersionId_Name_Path",
                table: "Shortcuts",
                columns: new[] { "InstalledVersionId", "Name", "Path" },
                unique: true);

            // Each staging record foreign key gets its own index, so the three cascades find
            // records without scanning.
            migrationBuilder.CreateIndex(
                name: "IX_StagingRecords_ApplicationId",
                table: "StagingRecords",
                column: "ApplicationId");

            migrationBuilder.CreateIndex(
                name: "IX_StagingRecords_ChannelId",
                table: "StagingRecords",
                column: "ChannelId");

            // With the ApplicationId and ChannelId indexes above, each of the three cascades has
            // an index to follow.
            migrationBuilder.CreateIndex(
                name: "IX_StagingRecords_InstalledVersionId",
                table: "StagingRecords",
                column: "InstalledVersionId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dependent tables are dropped first, so while SQLite enforces foreign keys no drop
            // removes a table that a remaining table still references.
            migrationBuilder.DropTable(
                name: "FileLinks");

            migrationBuilder.DropTable(
                name: "FontLinks");

            migrationBuilder.DropTable(
                name: "OperationsFailure");

            migrationBuilder.DropTable(
                name: "OperationsLogs");

            migrationBuilder.DropTable(
                name: "PreRequisiteLinks");

            migrationBuilder.DropTable(
                name: "PreRequisiteLogs");

            migrationBuilder.DropTable(
                name: "Properties");

            migrationBuilder.DropTable(
                name: "RelatedAppRequisites");

            migrationBuilder.DropTable(
                name: "ResourceLinks");

            migrationBuilder.DropTable(
                name: "Settings");

            migrationBuilder.DropTable(
                name: "Shortcuts");

            migrationBuilder.DropTable(
                name: "StagingRecords");


            // Files and Resources go only after every link and log that points at them.
            migrationBuilder.DropTable(
                name: "Files");

            migrationBuilder.DropTable(
                name: "Resources");

            // Channels follows StagingRecords, its only dependant.
            migrationBuilder.DropTable(
                name: "Channels");

            // Dropped only after every table that references it is gone.
            migrationBuilder.DropTable(
                name: "InstalledVersions");

            // Last, after InstalledVersions, RelatedAppRequisites and StagingRecords, the tables
            // pointing at it.
            migrationBuilder.DropTable(
                name: "Applications");
        }
    }
}
