/*
 * Handles fiscal series records for a location: listing with an optional text filter, creating,
 * editing, deleting, looking up by document model and emitter, and supplying active series to a
 * sync download. Listing and model lookup first swap a distribution-centre location for the
 * company's location that shares its CNPJ number and is not a distribution centre, so series are
 * read from that location. Incluir works through the context held by the instance, while every
 * other method opens its own MelbeTroContext.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Collections.Generic;
using System.Linq;
using Local = MelbeTro.Domain.Entities.Local;
using EmitenteDocumento = MelbeTro.Domain.Enuns.EmitenteDocumento;
using SerieFiscal = MelbeTro.Domain.Entities.SerieFiscal;

namespace MelbeTro.Application
{
  public class SerieFiscalAppService : EntidadeDownloadAppService, ISerieFiscalAppService
  {
    #region Private Fields

    /// <summary>
    /// Context used only by Incluir. It is set once in the constructor.
    /// </summary>
    private MelbeTroContext _contexto;

    #endregion Private Fields

    #region Public Constructors

    public SerieFiscalAppService(MelbeTroContext contexto = null)
    {
      // With no context passed in, the service creates its own, so _contexto is never null.
      _contexto = contexto != null ? contexto : new MelbeTroContext();
    }

    #endregion Public Constructors

    #region Public Methods

    public System.Linq.IQueryable<MelbeTro.Domain.DTO.SerieFiscalDTO> ListarTodas(long codigoEmpresa, long codigoLocal, string filtro = null)
    {
      RepositoryBase<Local> rl = new RepositoryBase<Local>(new MelbeTroContext());
      // Example: if location 7 is a distribution centre with CNPJ number X, the query runs for the
      // company's location that has X and is not a distribution centre, say 3.
      if(rl.BuscarPorId(codigoLocal).loc_centrodistribuicao)
      {
        string cnpj = rl.BuscarPorId(codigoLocal).loc_cnpj.Numero;
        var loc = rl.Buscar(c => c.emp_id == codigoEmpresa && c.loc_cnpj.Numero.Equals(cnpj) && !c.loc_centrodistribuicao);
        codigoLocal = loc.loc_id;
      }
      RepositoryBase<SerieFiscalDTO> cSharpServicoRepository = new RepositoryBase<SerieFiscalDTO>(new MelbeTroContext());
      var lstParametros = new List<object>();
      // codigoLocal is a long and goes straight into the SQL text. The filter text is passed only
      // through the {0} placeholder.
      var comandoSql = "SELECT seriefiscal.ser_id, modelodocfiscal.mdf_id, modelodocfiscal.mdf_descricao, seriefiscal.ser_serie, seriefiscal.ser_numero, seriefiscal.ser_ultimonumemitido, seriefiscal.ser_emitentedocumento, seriefiscal.ser_ativo FROM seriefiscal LEFT JOIN modelodocfiscal ON(seriefiscal.mdf_id = modelodocfiscal.mdf_id) WHERE seriefiscal.loc_id = " + codigoLocal;
      if (!string.IsNullOrEmpty(filtro))
      {
        // The surrounding % wildcards make ilike match the filter anywhere in the value, ignoring
        // case. The one parameter fills all three {0} slots.
        lstParametros.Add("%" + filtro + "%");
        comandoSql += " AND (seriefiscal.ser_serie ilike {0} OR modelodocfiscal.mdf_descricao ilike {0}  OR modelodocfiscal.mdf_id ilike {0} )";
      }
      return cSharpServicoRepository.ComandoSql(comandoSql, lstParametros);
    }

    public SerieFiscal Incluir(long codigoLocal, MelbeTro.Domain.DTO.API.SerieFiscal serie)
    {
      try
      {
        SerieFiscalRepository serieRepository = new SerieFiscalRepository(_contexto);
        // The new series starts active. The emitter key from the DTO is cast to the
        // EmitenteDocumento enum.
        SerieFiscal novaSerieFiscal = new SerieFiscal(serie.mdf_id, codigoLocal, serie.ser_serie, serie.ser_ultimonumemitido, (EmitenteDocumento)serie.ser_emitentedocumento.key, serie.ser_numero, true, 0);
        serieRepository.Inserir(novaSerieFiscal);
        serieRepository.Salvar();
        return novaSerieFiscal;
      }
      catch (Exception erro)
      {
        // Any failure becomes an ArgumentException whose message holds the original exception's
        // text, not an inner exception.
        throw new ArgumentException("Erro so Incluir Série Fiscal " + erro);
      }
    }

    public SerieFiscal Editar(long codigoLocal, MelbeTro.Domain.DTO.API.SerieFiscal serie)
    {
      SerieFiscalRepository serieRepository = new SerieFiscalRepository(new MelbeTroContext());
      // The series is found by the DTO's ser_id. Its location comes from codigoLocal, and every
      // listed field, including ser_ativo, is overwritten from the DTO.
      SerieFiscal serieFiscal = serieRepository.BuscarPorId(serie.ser_id);
      serieFiscal.SetLoc_Id(codigoLocal);
      serieFiscal.SetMdf_Id(serie.mdf_id);
      serieFiscal.SetSer_Serie(serie.ser_serie);
      serieFiscal.SetSer_UltimoNumEmitido(serie.ser_ultimonumemitido);
      serieFiscal.SetSer_EmitenteDocumento(serie.ser_emitentedocumento.key);
      serieFiscal.SetSer_NumeroSerie(serie.ser_numero);
      serieFiscal.SetSer_Ativo(serie.ser_ativo);
      serieRepository.Editar(serieFiscal);
      serieRepository.Commit();
      return serieFiscal;
    }

    public bool Excluir(long idSerie)
    {
      SerieFiscalRepository serieRepository = new SerieFiscalRepository(new MelbeTroContext());
      SerieFiscal serieFiscal = serieRepository.BuscarPorId(idSerie);
      serieRepository.Deletar(serieFiscal);
      serieRepository.Commit();
      // Returns true whenever the delete commits. Failures surface only as exceptions.
      return true;
    }

    public System.Linq.IQueryable<MelbeTro.Domain.Entities.SerieFiscal> ListarPorModelo(long codigoEmpresa, long codigoLocal, string codigoModeloDocFiscal, EmitenteDocumento EmitenteDocumento)
    {
      RepositoryBase<Local> rl = new RepositoryBase<Local>(new MelbeTroContext());
      if (rl.BuscarPorId(codigoLocal).loc_centrodistribuicao)
      {
        string cnpj = rl.BuscarPorId(codigoLocal).loc_cnpj.Numero;
        var loc = rl.Buscar(c => c.emp_id == codigoEmpresa && c.loc_cnpj.Numero.Equals(cnpj) && !c.loc_centrodistribuicao);
        codigoLocal = loc.loc_id;
      }
      SerieFiscalRepository serieRepository = new SerieFiscalRepository(new MelbeTroContext());
      // codigoModeloDocFiscal may hold several comma-separated codes. Example: "A, B" builds "...
      // mdf_id IN ({0},{1})" with the trimmed parameters "A" and "B".
      String[] arrModeloFiscal = codigoModeloDocFiscal.Split(',');
      if (arrModeloFiscal.Count() > 1)
      {
        var lstParametros = new List<object>();
        var comandoSql = "SELECT * FROM SerieFiscal WHERE loc_id = " + codigoLocal + " AND ser_emitentedocumento = " + (int)EmitenteDocumento + " AND mdf_id IN (";
        foreach (String item in arrModeloFiscal)
        {
          comandoSql += "{" + lstParametros.Count + "},";
          lstParametros.Add(item.Trim());
        }
        // Drops the trailing comma left by the loop and closes the IN list.
        comandoSql = comandoSql.Substring(0, comandoSql.Length - 1) + ")";
        return serieRepository.ComandoSql(comandoSql, lstParametros);
      }
      else
      {
        // A single code is compared as given, without trimming.
        return serieRepository.Consultar(s => s.loc_id == codigoLocal && s.mdf_id == codigoModeloDocFiscal && s.ser_emitentedocumento == (int)EmitenteDocumento);
      }
    }

    public override MelbeTro.Domain.DTO.PdvSincro.RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
    {
      MelbeTro.Domain.DTO.PdvSincro.RetornoSincroDTO retornoSincroDTO = new MelbeTro.Domain.DTO.PdvSincro.RetornoSincroDTO();
      SerieFiscalRepository cSharpServicoRepository = new SerieFiscalRepository(new MelbeTroContext());
      // Without a sync date, all active series of the company are returned. With one, only those
      // whose data_sincro is strictly later are returned.
      if (dataSincro == null)
      {
        retornoSincroDTO.dados = cSharpServicoRepository.Consultar((MelbeTro.Domain.Entities.SerieFiscal f) => f.Local.emp_id == codigoEmpresa && f.ser_ativo == true);
      }
      else
      {
        retornoSincroDTO.dados = cSharpServicoRepository.Consultar((MelbeTro.Domain.Entities.SerieFiscal f) => f.Local.emp_id == codigoEmpresa && f.ser_ativo == true && f.data_sincro > dataSincro);
      }
      retornoSincroDTO.total = 1;
      return retornoSincroDTO;
    }

    public MelbeTro.Domain.Entities.SerieFiscal RetornaSerieFiscal(long codigoLocal, long codigoSerieFiscal)
    {
      // Both keys must match, so a series belonging to another location is not returned.
      return new SerieFiscalRepository(new MelbeTroContext()).Buscar(sf => sf.loc_id == codigoLocal && sf.ser_id == codigoSerieFiscal);
    }

    #endregion Public Methods
  }
}
