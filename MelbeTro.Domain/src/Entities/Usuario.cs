/*
 * Represents a user account with e-mail, password, name, dates, role flags, avatar and an optional
 * supervisor id, plus navigation collections to related records. The public constructor runs every
 * setter. Only the e-mail, password and name setters run Guard checks; the others store whatever
 * they receive. The password, avatar, change-password hash, support and SAC flags, and Gmail
 * avatar carry no [DataMember], so data-contract serialization leaves them out. The admin, PDV,
 * support and SAC flags default to false when not passed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
	[DataContract]
	public class Usuario : EntidadeSincro
	{
		#region Propriedades

		[DataMember]
		public long usu_id { get; set; }

		[DataMember]
		public Email usu_email { get; private set; }

		public string usu_senha { get; private set; }

		[DataMember]
		public string usu_nome { get; private set; }

		[DataMember]
		public DateTime usu_datainclusao { get; private set; }
		
		[DataMember]
		public DateTime usu_ultimologin { get; private set; }

		[DataMember]
		public bool usu_ativo { get; private set; }

		[DataMember]
		public bool usu_admin { get; private set; }

		[DataMember]
		public bool usu_usuariopdv { get; private set; }

		public byte[] usu_avatar { get; private set; }

		/// <summary>
		/// Set by the constructor or SetUsu_HashAlteraSenha with no check, so null is stored as
		/// given.
		/// </summary>
		public string usu_hashalterasenha { get; private set; }

		public bool usu_suporte { get; private set; }

		public bool usu_sac { get; private set; }

		public string usu_avatar_gmail { get; private set; }

		/// <summary>
		/// Not a constructor argument and not assigned by any Set method here, so it stays null on
		/// a newly constructed user.
		/// </summary>
		[DataMember]
		public long? usu_supervisor { get; private set; }
		
		[DataMember]
		public string codigo_integracao { get; set; }

		#endregion		

		#region Propriedades de Navegacao

		public Usuario Supervisor { get; set; }
		public virtual ICollection<Local> Locais { get; set; }
		public virtual ICollection<Local> LocaisCatalago { get; set; }
		public virtual ICollection<Mensagem> MensagensEnviadas { get; set; }
		public virtual ICollection<Mensagem> MensagensRecebidas { get; set; }
		public virtual ICollection<Compromisso> Compromissos { get; set; }
		public virtual ICollection<PedidoHistorico> PedidosHistoricos { get; set; }
		public virtual ICollection<OrdemCompra> OrdensCompras { get; set; }
		public virtual ICollection<OrcamentoOrdemCompra> OrcamentosOrdensCompras { get; set; }
		public virtual ICollection<GrupoUsuario> GrupoUsuario { get; set; }
		public virtual ICollection<OcorrenciaCheque> OcorrenciasCheques { get; set; }
		public virtual ICollection<GrupoEmpresarial> GruposEmpresariais { get; set; }
		public virtual ICollection<GrupoEmpresarialEmpresa> GruposEmpresariaisEmpresas { get; set; }
		public virtual ICollection<UsuarioAcesso> UsuariosAcessos { get; set; }
		public virtual ICollection<Pdv> Pdvs { get; set; }
		public virtual ICollection<InutilizacaoNfe> InutilizacoesNFe { get; set; }
		public virtual ICollection<ControleCaixa> ControleCaixa { get; set; }
		public virtual ICollection<HistoricoConciliacaoCartao> HistoricosConciliacaoCartao { get; set; }
		public virtual ICollection<ContaCorrente> ContasCorrentes { get; set; }
		public virtual ICollection<TokenApi> TokenApi { get; set; }
		public virtual ICollection<ItemMenuFavorito> ItemMenuFavorito { get; set; }
		public virtual ICollection<BoletoOcorrencia> BoletoOcorrencia { get; set; }
		public virtual ICollection<MovimentoContaCorrente> MovimentoContaCorrente { get; set; }
		public virtual ICollection<InventarioItemContagem> InventarioItemContagem { get; set; }
		public virtual ICollection<ContratoServicoHistorico> ContratoServicoHistorico { get; set; }
		public virtual ICollection<ContratoServicoReajuste> ContratoServicoReajuste { get; set; }
		public virtual ICollection<FaturaContrato> FaturaContrato { get; set; }
		public virtual ICollection<ClienteRestricao> ClienteRestricao { get; set; }
		public virtual ICollection<ClienteRestricao> ClienteRestricaoBaixa { get; set; }

		#endregion

		#region Construtores

		/// <summary>
		/// Leaves all fields at their defaults, bypassing the e-mail, password and name checks.
		/// </summary>
		protected Usuario() { }

		/// <summary>
		/// The e-mail, password and name checks run before any other field is stored. Both dates
		/// are taken as given, with no comparison between them.
		/// </summary>
		public Usuario(Email emailUsuario, string senhaUsuario, string nomeUsuario, DateTime dataInclusao, bool ativo, byte[] avatar, string hashAlteraSenha, DateTime ultimoLogin,
					   bool admin = false, bool usuarioPdv = false, bool usuarioSuporte = false, bool usuarioSac = false)
		{
			SetUsu_Email(emailUsuario);
			SetUsu_Senha(senhaUsuario);
			SetUsu_Nome(nomeUsuario);
			SetUsu_DataInclusao(dataInclusao);
			SetUsu_Ativo(ativo);
			SetUsu_Avatar(avatar);
			SetUsu_HashAlteraSenha(hashAlteraSenha);
			SetUsu_UltimoLogin(ultimoLogin);
			SetUsu_Admin(admin);
			SetUsu_UsuarioPdv(usuarioPdv);
			SetUsu_UsuarioSuporte(usuarioSuporte);
			SetUsu_UsuarioSac(usuarioSac);
		}

		#endregion

		#region Métodos Set

		public void SetUsu_Admin(bool admin)
		{
			this.usu_admin = admin;
		}

		public void SetUsu_Senha(string senhaUsuario)
		{
			// Only null or blank is checked; the string is stored exactly as received.
			Guard.ParaNullOuEmBranco(senhaUsuario, "A senha deve ser informado!");

			this.usu_senha = senhaUsuario;
		}

		/// <summary>
		/// emailUsuario must not be null, because its Endereco property is read to run the blank
		/// check. A null argument fails at that read before Guard is reached.
		/// </summary>
		public void SetUsu_Email(Email emailUsuario)
		{
			Guard.ParaNullOuEmBranco(emailUsuario.Endereco, "O E-mail deve ser informado!");
			
			this.usu_email = emailUsuario;
		}

		public void SetUsu_Nome(string nomeUsuario)
		{
			Guard.ParaNullOuEmBranco(nomeUsuario, "O usuário deve ser informado!");

			this.usu_nome = nomeUsuario;
		}

		public void SetUsu_DataInclusao(DateTime dataInclusao)
		{		
			this.usu_datainclusao = dataInclusao;
		}

		public void SetUsu_Ativo(bool ativo)
		{		
			this.usu_ativo = ativo;
		}

		/// <summary>
		/// Stores the array reference itself, so later changes to the caller's array show through
		/// usu_avatar.
		/// </summary>
		public void SetUsu_Avatar(byte[] avatar)
		{
			this.usu_avatar = avatar;
		}

		public void SetUsu_HashAlteraSenha(string hash)
		{
			this.usu_hashalterasenha = hash;
		}

		public void SetUsu_UltimoLogin(DateTime ultimoLogin)
		{		
			this.usu_ultimologin = ultimoLogin;
		}

		public void SetUsu_UsuarioPdv(bool usuarioPdv)
		{	
			this.usu_usuariopdv = usuarioPdv;
		}

		public void SetUsu_UsuarioSuporte(bool usuarioSuporte)
		{
			this.usu_suporte = usuarioSuporte;
		}

		public void SetUsu_UsuarioSac(bool usuarioSac)
		{
			this.usu_sac = usuarioSac;
		}

		#endregion

	}
}
