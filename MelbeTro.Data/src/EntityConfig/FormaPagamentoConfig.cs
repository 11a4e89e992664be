/*
 * Maps FormaPagamento to public.formapagamento. It sets the required and optional columns and
 * links FormaPagamento many-to-many with CondicoesPagamentos through a join table that holds only
 * the two keys.
 */
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class FormaPagamentoConfig : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<FormaPagamento>
    {
        
        public FormaPagamentoConfig()
            : base()
        {
            
                            this.ToTable("formapagamento", "public");
                            
                this.HasKey(f => f.fpg_id);
                            
                // emp_id must always have a value, while loc_id may be null.
                this.Property(f => f.emp_id)
                                .IsRequired();
                        
                            this.Property(f => f.loc_id)
                                .IsOptional();
                        
                            // Precision 7 with scale 4 keeps four decimal places, so the largest
                            // value is 999.9999.
                            this.Property(f => f.fpg_descontopadrao)
                                .IsOptional()
                                .HasPrecision(7, 4);
                        
                            this.Property(f => f.fpg_imprimecarne)
                                .IsRequired();
                        
                            this.Property(f => f.fpg_descricao)
                                .IsRequired()
                                .HasMaxLength(50);
                        
                            // The join table formapgto_condicaopgto holds fpg_id as the left key
                            // for this side and cpg_id as the right key for the other side. EF
                            // inserts or deletes its rows when either collection changes and is
                            // saved. Swapping left and right would point each column at the wrong
                            // table.
                            this.HasMany(f => f.CondicoesPagamentos)
                    .WithMany(c => c.FormasPagamentos).Map(ul =>
                        {
                            ul.MapLeftKey("fpg_id");
                                ul.MapRightKey("cpg_id");
                            ul.ToTable("formapgto_condicaopgto", "public");
                        }
                    );
                    
        }
    }
}
