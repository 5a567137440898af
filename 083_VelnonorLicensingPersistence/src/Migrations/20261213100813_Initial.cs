/*
 * Creates the licensing database's four tables on SQLite, and Down drops them again. No table
 * refers to another, so neither the creation order nor the drop order matters. Column types follow
 * SQLite's storage classes: integers and booleans as INTEGER; strings, Guids and DateTimes as
 * TEXT.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velnonor.Licensing.Persistence.Migrations
{
    /// <inheritdoc />
    public partial class Initial : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // TextData and Details hold the JSON text that NotificationConfig writes; SQLite's
            // autoincrement assigns Id.
            migrationBuilder.CreateTable(
                name: "Notifications",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    NotificationType = table.Column<int>(type: "INTEGER", nullable: false),
                    TextData = table.Column<string>(type: "TEXT", nullable: true),
                    Date = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Details = table.Column<string>(type: "TEXT", nullable: true),
                    Read = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Notifications", x => x.Id);
                });

            // The Guid key is stored as TEXT; LoginQuery holds the JSON that
            // SavedLoginSelectionConfig writes.
            migrationBuilder.CreateTable(
                name: "SavedLogins",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    LoginQuery = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SavedLogins", x => x.Id);
                });

            // Settings are keyed by their name, so each name can be stored only once; updates must
            // find a row by Name and either edit it or add a new one.
            migrationBuilder.CreateTable(
                name: "Setting",
                columns: table => new
                {
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    Value = table.Column<string>(type: "TEXT", nullable: true),
                    Type = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Setting", x => x.Name);
                });

            // Holds licence and product ids with a notification type and an expiration date; only
            // Id is keyed, and there is no other index.
            migrationBuilder.CreateTable(
                name: "ShownExpirations",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    NotificationType = table.Column<int>(type: "INTEGER", nullable: false),
                    LicenseId = table.Column<string>(type: "TEXT", nullable: true),
                    ProductId = table.Column<int>(type: "INTEGER", nullable: false),
                    ExpirationDate = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ShownExpirations", x => x.Id);
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "Notifications");

            migrationBuilder.DropTable(
                name: "SavedLogins");

            migrationBuilder.DropTable(
                name: "Setting");

            migrationBuilder.DropTable(
                name: "ShownExpirations");
        }
    }
}
