/*
 * Entity Framework context exposing Areas rows, using the connection configured as
 * ConnectionString.
 */
using System.Data.Entity;

namespace LBSQQGetAreas
{
    public class LBSQQGetAreasContext : DbContext
    {
        public LBSQQGetAreasContext()
            : base("ConnectionString")
        {
        }

        public DbSet<Areas> Areases { get; set; }
    }
}
