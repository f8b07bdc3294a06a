/*
 * Creates a custom-supplies SQLite file in a fresh temporary folder and writes one graphic through
 * the first context. It then opens the same path with a second manager and expects that row still
 * there, so opening an existing file must keep its contents and not rebuild the schema.
 */
using System;
using System.IO;
using System.Linq;
using IQToolkit;
using TalbeRia.Infrastructure;
using TalbeRia.Infrastructure.DataAccess;
using TalbeRia.Infrastructure.DataAccess.DTO;
using Xunit;

namespace TalbeRia.Tests.Infrastructure
{
    public class ServicesTests
    {
        [Fact]
        public void TheCustomSuppliesDatabaseIsCreatedWithItsSchemaOnceAndThenOpenedAsItIs()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                var path = Path.Combine(folder, "CustomSupplies.db");
                var created = new CustomSuppliesSQLiteManager(new TestLogger(), path).GetContext();
                Assert.True(File.Exists(path));
                Assert.Equal(1, created.SupplyGraphics.Insert(new SupplyGraphicDTO(CustomSuppliesDB.IndexStart, new byte[] { 1 })));

                var opened = new CustomSuppliesSQLiteManager(new TestLogger(), path).GetContext();
                Assert.Equal(CustomSuppliesDB.IndexStart, opened.SupplyGraphics.ToArray().Single().Id);
            }
            finally
            {
                // Deleting recursively removes the database file with the folder, even when an
                // assertion failed.
                Directory.Delete(folder, true);
            }
        }
    }
}
