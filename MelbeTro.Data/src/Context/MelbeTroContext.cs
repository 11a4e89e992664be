/*
 * Defines the Entity Framework context for the MelbeTro database. It stamps a sync date on
 * entities on every save, and it builds the model from global conventions plus each
 * EntityTypeConfiguration class found by reflection. It also gives callers one shared transaction
 * per context: BeginTransaction opens the transaction or reuses the open one, and Commit and
 * Rollback end whichever transaction is current.
 */
using MelbeTro.Domain.Entities;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Data.Entity.Core.EntityClient;
using System.Data.Entity.ModelConfiguration;
using System.Data.Entity.ModelConfiguration.Configuration;
using System.Linq;
using System.Reflection;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.ComponentModel.DataAnnotations;

namespace MelbeTro.Data.Context
{
    public class MelbeTroContext : DbContext
    {
        public MelbeTroContext()
            : base("name=BancoDadosMelbeTro")
        {
            // Navigation properties are not filled in on access, so related data must be loaded
            // with Include or loaded explicitly.
            base.Configuration.LazyLoadingEnabled = false;
        }


        public override int SaveChanges()
        {
            // Every tracked EntidadeSincro gets local time written to data_sincro, whatever its
            // entry state.
            foreach (var entry in this.ChangeTracker.Entries().Where(x => x.Entity is EntidadeSincro))
            {
                ((EntidadeSincro)entry.Entity).data_sincro = DateTime.Now;
            }
            return base.SaveChanges();
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            //remove um comportamento automático do EF que pluraliza o 
            //nome das tabelas mapeadas pata o banco de dados
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();

            // With both cascade-delete conventions removed, deleting a parent row does not remove
            // its dependents, so those rows must be deleted first.
            modelBuilder.Conventions.Remove<OneToManyCascadeDeleteConvention>();

            modelBuilder.Conventions.Remove<ManyToManyCascadeDeleteConvention>();

            // These conventions make every string varchar(255) by default; the explicit limits in
            // the config classes take precedence over them.
            modelBuilder.Properties<string>().Configure(el => el.HasColumnType("varchar"));

            modelBuilder.Properties<string>().Configure(el => el.HasMaxLength(255));

            // Picks types in this assembly whose direct base type is EntityTypeConfiguration<T>,
            // so it finds each config class without listing it here.
            var configs = Assembly.GetExecutingAssembly()
                          .GetTypes()
                         .Where(type => !String.IsNullOrEmpty(type.Namespace))
                         .Where(type => type.BaseType != null && type.BaseType.IsGenericType
                                    && type.BaseType.GetGenericTypeDefinition() == typeof(EntityTypeConfiguration<>));

            foreach (var config in configs)
            {
                // dynamic lets Configurations.Add bind to its generic overload at run time,
                // because T is not known at compile time.
                dynamic dyncon = Activator.CreateInstance(config);
                modelBuilder.Configurations.Add(dyncon);
            }


            base.OnModelCreating(modelBuilder);

        }

        /// <summary>
        /// A second call on the same context returns the open transaction instead of starting a
        /// nested one.
        /// </summary>
        public DbContextTransaction BeginTransaction()
        {
            if (this.Database.CurrentTransaction == null)
            {
                return this.Database.BeginTransaction();
            }
            else
            {
                return this.Database.CurrentTransaction;
            }
        }

        public void Commit()
        {
            // BeginTransaction must be called first; with no open transaction, CurrentTransaction
            // is null.
            this.Database.CurrentTransaction.Commit();
        }


        public void Rollback()
        {
            this.Database.CurrentTransaction.Rollback();
        }
    }
}
