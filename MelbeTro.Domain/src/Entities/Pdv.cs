/*
 * Holds the registration record of a point-of-sale terminal: the local, user, fiscal series and
 * account it is tied to, the machine's hardware and network details, and running counters for
 * pre-sales, conditional sales, orders, quotes, pdv_nroultimadav and the last receipt. The public
 * constructor passes every argument through the matching Set method, so the same rules apply at
 * creation and on later updates. Guard calls appear only for the local id, the user id and the
 * registration string. Most scalar properties have private setters, so outside code changes them
 * through these Set methods.
 */
namespace MelbeTro.Domain.Entities
{
    using System;
    using MelbeTro.Helpers;
    using System.Collections.Generic;

    public class Pdv : EntidadeSincro
    {
        /// <summary>
        /// The key is the one scalar property with a public setter and no Set method, so whatever
        /// stores or loads the entity assigns it directly; the public constructor leaves it at 0.
        /// </summary>
        public long pdv_id { get; set; }

        public long loc_id { get; private set; }

        public long usu_id { get; private set; }

        public Nullable<long> ser_id { get; private set; }

        public int pdv_configuracao { get; private set; }

        public Nullable<int> pdv_numerocaixa { get; private set; }

        public string pdv_registro { get; private set; }

        /// <summary>
        /// Assigned only in the public constructor, from DateTime.Now, so it holds the machine's
        /// local clock time at creation; no Set method changes it afterwards.
        /// </summary>
        public DateTime pdv_dataregistro { get; private set; }

        public bool pdv_ativado { get; private set; }

        public string pdv_nomecomputador { get; private set; }

        public string pdv_ipredelocal { get; private set; }

        public string pdv_cpu { get; private set; }

        public int pdv_ram { get; private set; }

        public int pdv_disco { get; private set; }

        public string pdv_resolucaotela { get; private set; }

        public string pdv_sistemaoperacional { get; private set; }

        public int pdv_nroprevenda { get; private set; }

        public int pdv_nrocondicional { get; private set; }

        public int pdv_nropedido { get; private set; }

        public int pdv_nroorcamento { get; private set; }

        public Nullable<long> ctc_id { get; private set; }

        /// <summary>
        /// Nullable in type, but SetPdv_NroUltimaDav takes a plain long, so this class's methods
        /// can never store null here; it stays null only on an instance from the protected
        /// constructor that was never set.
        /// </summary>
        public Nullable<long> pdv_nroultimadav { get; private set; }

        public string pdv_versaoatualpdv { get; private set; }

        public Nullable<long> pdv_nroultimorecibo { get; private set; }

        public Nullable<int> pdv_tipo { get; private set; }

        /// <summary>
        /// Neither the constructor nor any Set method here assigns ser_idnfe, so on a newly
        /// constructed Pdv it is null.
        /// </summary>
        public Nullable<long> ser_idnfe { get; private set; }

        /// <summary>
        /// Navigation properties are virtual and publicly settable, and the constructor does not
        /// fill them, so on a new instance they are null until assigned.
        /// </summary>
        public virtual Local Local { get; set; }

        public virtual Usuario Usuario { get; set; }

        public virtual SerieFiscal SerieFiscal { get; set; }

        public virtual SerieFiscal SerieFiscalNfe { get; set; }

        public virtual ICollection<TefConfig> TefConfig { get; set; }

        public virtual ICollection<ContaCorrente> ContasCorrente { get; set; }

        public virtual ICollection<ControleCaixa> ControleCaixa { get; set; }

        public virtual ICollection<NotaFiscal> NotaFiscal { get; set; }

        /// <summary>
        /// Runs none of the Set methods, so an instance made this way skips the id and registration
        /// checks and keeps every property at its default; only derived types or reflection can
        /// call it.
        /// </summary>
        protected Pdv() { }

        /// <summary>
        /// Optional counters default to 0. nroUltimoRecibo and tipoPdv also default to 0 rather
        /// than null, so omitting them stores 0 in nullable properties. numeroCaixa defaults to
        /// null. Example: calling with only the fourteen required arguments leaves
        /// pdv_nroultimorecibo at 0 and pdv_numerocaixa at null.
        /// </summary>
        public Pdv(long localId, long usuarioId, long? serieFiscalId, long? contaCorrenteId, string registro, int configuracao, bool ativado,
                    string nomeComputador,  string ipRedeLocal, string cpu, int memoriaRam, int disco, string resolucaoTela, string sistemaOperacional,
                    int? numeroCaixa = null, int nroPreVenda = 0, int nroCondicional = 0, int nroPedido = 0, int nroOrcamento = 0, 
                    long nroUltimaDav = 0, string versaoAtualPdv = "", long? nroUltimoRecibo = 0, int? tipoPdv = 0)
        {
            // If any Set call throws, construction stops and no instance is returned. The local id
            // is checked first, then the registration and the user id, so a partly filled Pdv is
            // never handed to the caller.
            SetLoc_Id(localId);
            SetSer_Id(serieFiscalId);
            SetPdv_Registro(registro);
            SetPdv_Ativado(ativado);
            // Stamped here rather than passed in, using local time, not UTC.
            pdv_dataregistro = DateTime.Now;
            SetUsu_Id(usuarioId);
            SetPdv_Configuracao(configuracao);
            SetPdv_NumeroCaixa(numeroCaixa);
            SetPdv_NomeComputador(nomeComputador);
            SetPdv_IpRedeLocal(ipRedeLocal);
            SetPdv_Cpu(cpu);
            SetPdv_Ram(memoriaRam);
            SetPdv_Disco(disco);
            SetPdv_ResolucaoTela(resolucaoTela);
            SetPdv_SistemaOperacional(sistemaOperacional);
            SetPdv_NroCondicional(nroCondicional);
            SetPdv_NroOrcamento(nroOrcamento);
            SetPdv_NroPedido(nroPedido);
            SetPdv_NroPreVenda(nroPreVenda);
            // nroUltimaDav is applied here, so pdv_nroultimadav holds the given counter
            // after construction.
            SetPdv_NroUltimaDav(nroUltimaDav);
            SetCtc_Id(contaCorrenteId);
            SetPdv_NroUltimoRecibo(nroUltimoRecibo);
            SetPdv_VersaoAtualPdv(versaoAtualPdv);
            SetPdv_TipoPdv(tipoPdv);          
        }

        /// <summary>
        /// Stores the value as given, with no range or ordering check. Working out the next number
        /// is left to the caller: for example, it reads 41 and passes 42.
        /// </summary>
        public void SetPdv_NroUltimaDav(long nroUltimaDav)
        {
            pdv_nroultimadav = nroUltimaDav;
        }

        /// <summary>
        /// Like the other counter setters, this accepts any int, including zero or a negative
        /// value.
        /// </summary>
        public void SetPdv_NroPreVenda(int nroPreVenda)
        {
            pdv_nroprevenda = nroPreVenda;
        }

        public void SetPdv_NroCondicional(int nroCondicional)
        {
            pdv_nrocondicional = nroCondicional;
        }

        public void SetPdv_NroPedido(int nroPedido)
        {
            pdv_nropedido = nroPedido;
        }

        public void SetPdv_NroOrcamento(int nroOrcamento)
        {
            pdv_nroorcamento = nroOrcamento;
        }

        /// <summary>
        /// The id goes to Guard.ParaIdValido with its message before the assignment, so if that
        /// call throws, loc_id keeps its previous value.
        /// </summary>
        public void SetLoc_Id(long idLocal)
        {
            Guard.ParaIdValido(idLocal, "O código do local não foi informado!");
            loc_id = idLocal;
        }

        /// <summary>
        /// Accepts null, which leaves the terminal with no fiscal series.
        /// </summary>
        public void SetSer_Id(long? idSerie)
        {
            ser_id = idSerie; 
        }

        /// <summary>
        /// Uses the Guard variant that takes a field label instead of a full message; if it throws,
        /// pdv_registro is unchanged.
        /// </summary>
        public void SetPdv_Registro(string registro)
        {
            Guard.ParaNullOuEmBrancoMensagemPadrao(registro, "Número de Registro do PDV");
            pdv_registro = registro;
        }

        /// <summary>
        /// Same pattern as SetLoc_Id: the assignment runs only if the Guard call returns normally.
        /// </summary>
        public void SetUsu_Id(long idUsuario)
        {
            Guard.ParaIdValido(idUsuario, "O código do usuário não foi informado!");
            usu_id = idUsuario;
        }

        public void SetPdv_Configuracao(int configuracao)
        {
            pdv_configuracao = configuracao;
        }

        public void SetPdv_NumeroCaixa(int? numeroCaixa)
        {
            pdv_numerocaixa = numeroCaixa;
        }

        public void SetPdv_Ativado(bool ativado)
        {
            pdv_ativado = ativado;
        }

        /// <summary>
        /// This and the other machine-description setters store raw values with no format check, so
        /// an IP or screen-resolution string is kept exactly as supplied, including null.
        /// </summary>
        public void SetPdv_NomeComputador(string nomeComputador)
        {
            pdv_nomecomputador = nomeComputador;
        }

        public void SetPdv_IpRedeLocal(string ipRedeLocal)
        {
            pdv_ipredelocal = ipRedeLocal;
        }

        public void SetPdv_Cpu(string cpu)
        {
            pdv_cpu = cpu;
        }

        public void SetPdv_Ram(int ram)
        {
            pdv_ram = ram;
        }

        public void SetPdv_Disco(int disco)
        {
            pdv_disco = disco;
        }

        public void SetPdv_ResolucaoTela(string resolucaoTela)
        {
            pdv_resolucaotela = resolucaoTela;
        }

        public void SetPdv_SistemaOperacional(string sistemaOperacional)
        {
            pdv_sistemaoperacional = sistemaOperacional;
        }

        public void SetCtc_Id(long? contaCorrenteId)
        {
            ctc_id = contaCorrenteId;
        }

        public void SetPdv_VersaoAtualPdv(string versaoAtualPdv)
        {
            pdv_versaoatualpdv = versaoAtualPdv;
        }

        /// <summary>
        /// Takes a nullable value, unlike SetPdv_NroUltimaDav, so the last receipt number can be
        /// cleared to null.
        /// </summary>
        public void SetPdv_NroUltimoRecibo(long? nroUltimoRecibo)
        {
            pdv_nroultimorecibo = nroUltimoRecibo;
        }

        public void SetPdv_TipoPdv(int? tipoPdv)
        {
            pdv_tipo = tipoPdv;
        }
    }
}
