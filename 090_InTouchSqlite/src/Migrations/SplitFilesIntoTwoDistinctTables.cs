/*
 * Adds the FilesV2 and FontLinksV2 tables alongside the existing Files and FontLinks and fills
 * them from those tables in the same step. Up creates the tables, their keys and indexes, then
 * copies rows with SQL; Down drops only the new tables. The old tables are left in place, so
 * rolling back loses no data they hold.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using System;

namespace InTouch.Sqlite.Migrations
{
    public partial class SplitFilesIntoTwoDistinctTables : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "FilesV2",
                columns: table => new
                {
                    Hash = table.Column<string>(nullable: false),
                    ContextId = table.Column<Guid>(nullable: false),
                    Size = table.Column<long>(nullable: false)
                },
                constraints: table =>
                {
                    // A file row is identified by the pair, so one Hash may appear once per
                    // ContextId.
                    table.PrimaryKey("PK_FilesV2", x => new { x.Hash, x.ContextId });
                });

            // Created after FilesV2 because its composite foreign key refers to that table.
            migrationBuilder.CreateTable(
                            name: "FontLinksV2",
                            columns: table => new
                            {
                                Id = table.Column<int>(nullable: false)
                                    .Annotation("Sqlite:Autoincrement", true),
                                Name = table.Column<string>(nullable: true),
                                InstalledVersionId = table.Column<int>(nullable: false),
                                Version = table.Column<string>(nullable: true),
                                FileContextId = table.Column<Guid>(nullable: false),
                                FileHash = table.Column<string>(nullable: true)
                            },
                            constraints: table =>
                            {
                                table.PrimaryKey("PK_FontLinksV2", x => x.Id);
                                // Deleting an installed version also deletes its font links here.
                                table.ForeignKey(
                                    name: "FK_FontLinksV2_InstalledVersions_InstalledVersionId",
                                    column: x => x.InstalledVersionId,
                                    principalTable: "InstalledVersions",
                                    principalColumn: "Id",
                                    onDelete: ReferentialAction.Cascade);
                                // Restrict blocks deleting a FilesV2 row while a font link still
                                // points at it.
                                table.ForeignKey(
                                    name: "FK_FontLinksV2_FilesV2_FileHash_FileContextId",
                                    columns: x => new { x.FileHash, x.FileContextId },
                                    principalTable: "FilesV2",
                                    principalColumns: new[] { "Hash", "ContextId" },
                                    onDelete: ReferentialAction.Restrict);
                            });


            migrationBuilder.CreateIndex(
                name: "IX_FontLinksV2_InstalledVersionId",
                table: "FontLinksV2",
                column: "InstalledVersionId");

            migrationBuilder.CreateIndex(
                name: "IX_FontLinksV2_FileHash_FileContextId",
                table: "FontLinksV2",
                columns: new[] { "FileHash", "FileContextId" });

            // A font link with the same name, version, file and installed version cannot be
            // inserted twice.
            migrationBuilder.CreateIndex(
                name: "IX_FontLinksV2_Name_Version_FileHash_FileContextId_InstalledVersionId",
                table: "FontLinksV2",
                columns: new[] { "Name", "Version", "FileHash", "FileContextId", "InstalledVersionId" },
                unique: true);

            // Only Files rows with StorageLocation 1 are copied, and only font links whose Hash
            // matches such a file. Files are inserted first so the font links' foreign key finds
            // its target. FontLinks Ids are kept as they are. The copy needs a non-null ContextId
            // on each copied file, since FilesV2.ContextId is NOT NULL.
            migrationBuilder.Sql(@"INSERT INTO FilesV2 (Hash,Size,ContextId)
                                    SELECT Hash,Size,ContextId FROM Files WHERE StorageLocation =1;

                                    INSERT INTO FontLinksV2 (Id,Name,InstalledVersionId,Version,FileHash, FileContextId)
                                    SELECT FL.Id,FL.Name,FL.InstalledVersionId,FL.Version, F.Hash, F.ContextId
                                    FROM FontLinks FL join Files F on FL.Hash = F.Hash AND F.StorageLocation = 1;");
        }

        /// <summary>
        /// FontLinksV2 is dropped first because it references FilesV2.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "FontLinksV2");

            migrationBuilder.DropTable(
                name: "FilesV2");
        }
    }
}
