/*
 * Sets up EF migrations for MelbeTroContext: schema changes apply automatically even when they
 * drop data, migration commands may run up to 900 seconds, and seeding adds nothing.
 */
using MelbeTro.Data.Context;


namespace MelbeTro.Data.Migrations
{
    using System.Data.Entity.Migrations;

    internal sealed class Configuration : DbMigrationsConfiguration<MelbeTroContext>
    {
        public Configuration()
        {
            AutomaticMigrationsEnabled = true;
            AutomaticMigrationDataLossAllowed = true;            
            CommandTimeout = 900;
        }        

        protected override void Seed(MelbeTroContext context)
        {
           
        }
    }
}
