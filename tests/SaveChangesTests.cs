/*
 * Defines a note entity and a context deriving from TCMContext, then uses an xUnit test against
 * SQLite to check what saving does. Saving should give each new note a distinct, non-empty key and
 * a creation stamp. A modification stamp should appear only on a note changed after it was
 * inserted. Reading back through a second context confirms the values reached the database.
 */
namespace TCM
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Data.Common;
    using System.Data.Entity;
    using System.Data.SQLite;
    using Xunit;

    public class NOTEBASE
    {
        [Key]
        public Guid NOTEID { get; set; }
        public string SUBJECT { get; set; }
        public DateTime CREATEDON { get; set; }
        public DateTime? MODIFIEDON { get; set; }
    }

    public class NoteContext : TCMContext
    {
        public DbSet<NOTEBASE> NOTEBASEs { get; set; }
    }

    public class SaveChangesTests
    {
        [Fact]
        public void SaveStoresKeysAndStamps()
        {
            // Registers SQLite so DbProviderFactories can resolve it by this invariant name.
            DbProviderFactories.RegisterFactory("System.Data.SQLite", SQLiteFactory.Instance);
            var first = new NOTEBASE();
            var second = new NOTEBASE();
            using (var context = new NoteContext())
            {
                // IF NOT EXISTS lets the test rerun against a database that already has the table.
                context.Database.ExecuteSqlCommand("CREATE TABLE IF NOT EXISTS NOTEBASEs (NOTEID guid PRIMARY KEY, SUBJECT text, CREATEDON datetime, MODIFIEDON datetime)");
                context.NOTEBASEs.Add(first);
                context.NOTEBASEs.Add(second);
                context.SaveChanges();
                Assert.NotEqual(Guid.Empty, first.NOTEID);
                Assert.NotEqual(first.NOTEID, second.NOTEID);
                // Only the first note is edited after insertion, so only it should receive
                // MODIFIEDON.
                first.SUBJECT = "changed";
                context.SaveChanges();
            }
            // A fresh context tracks nothing, so Find must load the rows from the database.
            using (var context = new NoteContext())
            {
                var changed = context.NOTEBASEs.Find(first.NOTEID);
                var unchanged = context.NOTEBASEs.Find(second.NOTEID);
                Assert.NotEqual(default(DateTime), unchanged.CREATEDON);
                Assert.NotNull(changed.MODIFIEDON);
                Assert.Null(unchanged.MODIFIEDON);
            }
        }
    }
}
