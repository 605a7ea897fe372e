/*
 * Stamps every added entity with a new Guid key and creation time, and every modified entity with
 * a modification time, before saving through Entity Framework.
 */
namespace TCM
{
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Linq;

    public class TCMContext : DbContext
    {
        /// <summary>
        /// The "name=" form requires a connection string called TCMContext in the application
        /// config.
        /// </summary>
        public TCMContext()
            : base("name=TCMContext")
        {
        }
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
        }
        public override int SaveChanges()
        {
            var addedEntities = ChangeTracker.Entries().Where(e => e.State == EntityState.Added);
            foreach (var entity in addedEntities)
            {
                var current = entity;
                // The key property name comes from the entity's ToString text: "TCM.ORDERBASE"
                // becomes "ORDERBASE", then "ORDERID".
                string typeName = entity.Entity.ToString().Replace("TCM.", string.Empty);
                typeName = typeName.Replace("BASE", "ID");
                current.Property(typeName).CurrentValue = Guid.NewGuid();
                // Uses local time, not UTC.
                current.Property("CREATEDON").CurrentValue = DateTime.Now;
            }
            var modifiedEntities = ChangeTracker.Entries().Where(e => e.State == EntityState.Modified);
            foreach (var entity in modifiedEntities)
            {
                var current = entity;
                current.Property("MODIFIEDON").CurrentValue = DateTime.Now;
            }
            // The stamps must be set before the base save so they are written.
            return base.SaveChanges();
        }
    }
}
