using System;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Tabela de restaurante
    /// </summary>
    public class Restaurante
    {
        // **(res-> RESTAURANTE)**

        /// <summary>
        /// res_id -> Código de identificação do restaurante [Chave primária]
        /// </summary>
        [DataMember]
        public Int64 res_id { get; set; }

        /// <summary>
        /// pes_id -> Código de identificação da pessoa [Referência da tabela Pessoa]
        /// </summary>
        [DataMember]
        public Int64 pes_id { get; private set; }

        /// <summary>
        /// res_notaavaliacao -> Nota avaliação (variavél)
        /// </summary>
        [DataMember]
        public int res_notaavaliacao { get; private set; }

        /// <summary>
        /// res_tipo -> Tipo do restaurante
        /// </summary>
        [DataMember]
        public int res_tipo { get; private set; }

        /// <summary>
        /// res_ativo -> Chave de ativo e inativo, para saber se esta funcionando
        /// </summary>
        [DataMember]
        public bool res_ativo { get; private set; }

        /// <summary>
        /// res_cafemanha -> Café da manhã
        /// </summary>
        [DataMember]
        public bool res_cafemanha { get; private set; }

        /// <summary>
        /// res_almoco -> Almoço
        /// </summary>
        [DataMember]
        public bool res_almoco { get; private set; }
        
        /// <summary>
        /// res_janta -> Jantar
        /// </summary>
        [DataMember]
        public bool res_janta { get; private set; }

        /// <summary>
        /// res_datainclusao -> Data de inclusão do restaurante
        /// </summary>
        [DataMember]
        public DateTime res_datainclusao { get; private set; }

        /// <summary>
        /// res_dataalteracao -> Data de alteração do restaurante
        /// </summary>
        [DataMember]
        public DateTime res_dataalteracao { get; private set; }

        /// <summary>
        /// res_preco_buffetlivre -> Preço livre do buffet
        /// </summary>
        [DataMember]
        public decimal res_preco_buffetlivre { get; private set; }

        /// <summary>
        /// res_preco_kg -> Preço do kg
        /// </summary>
        [DataMember]
        public decimal res_preco_kg { get; private set; }
        
        // **(pessoa -> PESSOA)**

        /// <summary>
        /// pessoa -> Dados das Pessoas de restaurante
        /// </summary>
        public virtual Pessoa pessoa { get; set; }

        #region Construtor

        protected Restaurante()
        {
            /* Construtor padrão usado pelo Entity Framework */
        }

        /// <summary>
        /// Construtor para SELECT
        /// </summary>
        public Restaurante(Int64 codigoRestaurante, Int64 codigoPessoa, int notaAvaliacao, Enuns.TipoRestaurante restauranteTipo,
            bool ativo, bool cafemanha, bool almoco, bool janta, DateTime dataInclusaoRestaurante, DateTime dataAlteracaoRestaurante,
            decimal precoBuffetLivre, decimal precoKg)
        {
            SetRes_id(codigoRestaurante);
            SetPes_id(codigoPessoa);
            SetNotaAvaliacao(notaAvaliacao);
            // The restaurant type enum is stored as its int value.
            SetTipo((int)restauranteTipo);
            SetAtivo(ativo);
            SetCafe(cafemanha);
            SetAlmoco(almoco);
            SetJanta(janta);
            SetInclusao(dataInclusaoRestaurante);
            SetAlteracao(dataAlteracaoRestaurante);
            SetPrecoBuffet(precoBuffetLivre);
            SetPrecoKg(precoKg);
        }
        #endregion

        #region Métodos

        /// <summary>
        /// None of these setters checks its input, so any id, grade, price or date is stored as
        /// given.
        /// </summary>
        public void SetRes_id(Int64 codigoRestaurante)
        {
            res_id = codigoRestaurante;
        }

        public void SetPes_id(Int64 codigoPessoa)
        {
            pes_id = codigoPessoa;
        }

        public void SetNotaAvaliacao(int notaAvaliacao)
        {
            res_notaavaliacao = notaAvaliacao;
        }

        public void SetTipo(int restauranteTipo)
        {
            res_tipo = restauranteTipo;
        }

        public void SetAtivo(bool ativo)
        {
            res_ativo = ativo;
        }

        public void SetCafe(bool cafemanha)
        {
            res_cafemanha = cafemanha;
        }

        public void SetAlmoco(bool almoco)
        {
            res_almoco = almoco;
        }

        public void SetJanta(bool janta)
        {
            res_janta = janta;
        }

        public void SetInclusao(DateTime dataInclusaoRestaurante)
        {
            res_datainclusao = dataInclusaoRestaurante;
        }

        /// <summary>
        /// The change date is not compared with the inclusion date, so it can be earlier than
        /// res_datainclusao.
        /// </summary>
        public void SetAlteracao(DateTime dataAlteracaoRestaurante)
        {
            res_dataalteracao = dataAlteracaoRestaurante;
        }

        public void SetPrecoBuffet(decimal precoBuffetLivre)
        {
            res_preco_buffetlivre = precoBuffetLivre;
        }

        public void SetPrecoKg(decimal precoKg)
        {
            res_preco_kg = precoKg;
        }
        #endregion
    }
}
