/*
 * Builds the NF-e pieces that the rest of this partial service sends or stores, and saves
 * authorized XML in a Mongo repository. GetInfNFeSupl fills the supplementary info block with the
 * QR code and, for service version 4.00, the lookup URL. The two event builders produce a
 * correction-letter event (type 110110) and a cancellation event (type 110111) with the same
 * envelope, picking CPF or CNPJ by the document's length. GetParcelas maps installments into the
 * billing block. The two SalvarXmlNfe overloads pass the XML through NFeHelper.Zip before
 * inserting it: one first rebuilds an nfeProc using the protocol returned by a live query, and the
 * other rejects a key that is already stored.
 */
using System;
using System.Linq;
using System.Web;
using System.Xml.Serialization;
using System.Collections.Generic;
using Newtonsoft.Json;
using MelbeTro.Domain.DTO.NFe;

using MelbeTro.Data.Repositories;
using MelbeTro.Data.Context;

using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Services;
using MelbeTro.Domain.Services.NFe;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Entities.NFe;
using System.IO.Compression;
using NFe = MelbeTro.Domain.Entities.NFe;
using MelbeTro.Helpers;
using MelbeTro.Agents.NFe;
using MelbeTro.Agents.NFe.Retorno;

namespace MelbeTro.Application
{
	public partial class NfeAppService : INfeAppService
	{

		#region Classes referentes a NFe
		protected MelbeTro.Domain.Entities.NFe.infNFeSupl GetInfNFeSupl(LocalConfigNFe configNFe, ConfiguracaoServico cnfServico, MelbeTro.Domain.Entities.NFe.NFe _nfe)
		{
			MelbeTro.Domain.Entities.NFe.infNFeSupl _infNFeSupl = new MelbeTro.Domain.Entities.NFe.infNFeSupl();
			// The QR code is computed from the new, still empty supplementary block and the note,
			// using QR code version 3, with the two null arguments left unset.
			_infNFeSupl._qrCode = MelbeTro.Domain.Entities.NFe.Servicos.InformacoesSuplementares.ExtinfNFeSupl.ObterUrlQrCode(_infNFeSupl, _nfe, MelbeTro.Domain.Enuns.VersaoQrCode.QrCodeVersao3, null, null, cnfServico);

			// Only when the service version is ve400 is urlChave filled; for any other version it
			// keeps its default value.
			if (_versaoServico == MelbeTro.Domain.Enuns.VersaoServico.ve400)
				_infNFeSupl.urlChave = MelbeTro.Domain.Entities.NFe.Servicos.InformacoesSuplementares.ExtinfNFeSupl.ObterUrl(_infNFeSupl, cnfServico.tpAmb, cnfServico.cUF, MelbeTro.Domain.Enuns.TipoUrlConsultaPublica.UrlQrCode, MelbeTro.Domain.Enuns.VersaoServico.ve400, MelbeTro.Domain.Enuns.VersaoQrCode.QrCodeVersao2);

			return (_infNFeSupl);
		}

		/// <summary>
		/// The version string from the configured event reception version is used both inside
		/// detEvento and on the outer event. The correction text is carried as given, so its length
		/// limits are not checked here.
		/// </summary>
		protected MelbeTro.Domain.Entities.NFe.Servicos.Evento.evento GeraObjetoEventoCceNfe(ConfiguracaoServico _cFgServico, int sequenciaEvento, string chaveNFe, string correcao, string cpfcnpj, DateTime dataHoraEvento)
		{
			// Versão
			string versaoVenvento = Auxiliar.VersaoServicoParaString(MelbeTro.Domain.Enuns.ServicoNFe.RecepcaoEventoCartaCorrecao, new Nullable<VersaoServico>(_cFgServico.VersaoRecepcaoEvento));

			// Detalhes do evento
			MelbeTro.Domain.Entities.NFe.Servicos.Evento.detEvento detEvento = new MelbeTro.Domain.Entities.NFe.Servicos.Evento.detEvento()
			{
				versao = versaoVenvento,
				xCorrecao = correcao //mínimo 15 caracteres, máximo 1000
			};

			// The zzz part of the timestamp format appends the UTC offset, for example -03:00, so
			// the local time is sent with its offset rather than converted. The sequence number is
			// taken as given and is not checked here.
			MelbeTro.Domain.Entities.NFe.Servicos.Evento.infEventoEnv _infEvento = new MelbeTro.Domain.Entities.NFe.Servicos.Evento.infEventoEnv()
			{
				cOrgao = _cFgServico.cUF,
				tpAmb = _cFgServico.tpAmb,
				chNFe = chaveNFe,
				dhEvento = dataHoraEvento.ToString("yyyy-MM-ddTHH:mm:sszzz"),
				tpEvento = 110110,
				nSeqEvento = sequenciaEvento,		//evento de cce
				verEvento = versaoVenvento,
				detEvento = detEvento
			};
			//conforme manual versão 5 anexo II pág. 15
			if (cpfcnpj.Length == 11)
			{
				// An 11-character document goes to CPF, and any other length, such as a 14-digit
				// CNPJ, goes to CNPJ. A null cpfcnpj throws at the Length check.
				_infEvento.CPF = cpfcnpj;
			}
			else
			{
				_infEvento.CNPJ = cpfcnpj;
			}

			return new MelbeTro.Domain.Entities.NFe.Servicos.Evento.evento() { versao = versaoVenvento, infEvento = _infEvento };
		}

		/// <summary>
		/// This is built like the correction letter, with detEvento carrying the authorization
		/// protocol and the justification instead of correction text.
		/// </summary>
		protected MelbeTro.Domain.Entities.NFe.Servicos.Evento.evento GeraObjetoEventoCancelamentoNfe(ConfiguracaoServico _cFgServico, int sequenciaEvento, string protocoloAutorizacao, string chaveNFe, string justificativa, string cpfcnpj, DateTime dataHoraEvento)
		{
			// Versão
			string versaoVenvento = Auxiliar.VersaoServicoParaString(MelbeTro.Domain.Enuns.ServicoNFe.RecepcaoEventoCartaCorrecao, new Nullable<VersaoServico>(_cFgServico.VersaoRecepcaoEvento));

			// Detalhes do evento
			MelbeTro.Domain.Entities.NFe.Servicos.Evento.detEvento detEvento = new MelbeTro.Domain.Entities.NFe.Servicos.Evento.detEvento()
			{
				nProt = protocoloAutorizacao,
				versao = versaoVenvento,
				xJust = justificativa
			};

			MelbeTro.Domain.Entities.NFe.Servicos.Evento.infEventoEnv _infEvento = new MelbeTro.Domain.Entities.NFe.Servicos.Evento.infEventoEnv()
			{
				cOrgao = _cFgServico.cUF,
				tpAmb = _cFgServico.tpAmb,
				chNFe = chaveNFe,
				dhEvento = dataHoraEvento.ToString("yyyy-MM-ddTHH:mm:sszzz"),
				tpEvento = 110111,
				nSeqEvento = sequenciaEvento,
				verEvento = versaoVenvento,
				detEvento = detEvento
			};
			//conforme manual versão 5 anexo II pág. 15
			if (cpfcnpj.Length == 11)
			{
				_infEvento.CPF = cpfcnpj;
			}
			else
			{
				_infEvento.CNPJ = cpfcnpj;
			}

			return new MelbeTro.Domain.Entities.NFe.Servicos.Evento.evento() { versao = versaoVenvento, infEvento = _infEvento };
		}

		/// <summary>
		/// Only the parcelas of the first entry in the dynamic list are read, and any later entries
		/// are ignored. An empty list returns a cobr with an empty fat and an empty dup list, not
		/// null.
		/// </summary>
		protected MelbeTro.Domain.Entities.NFe.Informacoes.Cobranca.cobr GetParcelas(string numeroNF, dynamic listaParcelas, decimal valorOriginal, decimal? valorDesconto)
		{
			List<MelbeTro.Domain.Entities.NFe.Informacoes.Cobranca.dup> parcelas = new List<MelbeTro.Domain.Entities.NFe.Informacoes.Cobranca.dup>();
			MelbeTro.Domain.Entities.NFe.Informacoes.Cobranca.fat fatura = new MelbeTro.Domain.Entities.NFe.Informacoes.Cobranca.fat();
			MelbeTro.Domain.Entities.NFe.Informacoes.Cobranca.cobr resultado = new MelbeTro.Domain.Entities.NFe.Informacoes.Cobranca.cobr();
			resultado.fat = new MelbeTro.Domain.Entities.NFe.Informacoes.Cobranca.fat();
			resultado.dup = new List<Domain.Entities.NFe.Informacoes.Cobranca.dup>();

			if (listaParcelas.Count != 0)
			{
				foreach (var parcela in listaParcelas[0].parcelas)
				{
					// The due date is converted to local time before only its date part is
					// formatted. A value treated as UTC midnight can therefore land on the
					// previous day in a zone behind UTC.
					DateTime dataVencimento = parcela.prc_datavencimento;
					dataVencimento = dataVencimento.ToLocalTime();
					// D3 pads the installment number to three digits, so installment 7 becomes
					// "007".
					MelbeTro.Domain.Entities.NFe.Informacoes.Cobranca.dup parcelaNF = new MelbeTro.Domain.Entities.NFe.Informacoes.Cobranca.dup()
					{
						dVenc = dataVencimento.ToString("yyyy-MM-dd"),
						nDup = ((int)parcela.prc_numeroparcela).ToString("D3"),
						vDup = parcela.prc_valor
					};
					parcelas.Add(parcelaNF);
				}

				fatura.nFat = numeroNF;
				fatura.vDesc = valorDesconto;
				// The net value is set only when a discount exists: an original of 100 with a
				// discount of 10 gives 90. With no discount, both vDesc and vLiq stay null.
				fatura.vLiq = valorDesconto != null ? valorOriginal - (decimal)valorDesconto : (decimal?)null;
				fatura.vOrig = valorOriginal;
				resultado.fat = fatura;
				resultado.dup = parcelas;
			}

			return resultado;
		}

		#endregion

		#region Consulta e gravação de XML da NF-e

		/// <summary>
		/// Método para consultar eventos da Nfe/Nfce
		/// </summary>
		/// <param name="localId"></param>
		/// <param name="chaveNfe"></param>
		/// <returns></returns>
		public RetornoNfeConsultaProtocolo ConsultaEventosNfe(long localId, string chaveNfe)
		{
			// The configuration is built for model 55.
			ServicosNFe servicosNfe = new ServicosNFe(ConfiguracaoServicoNFe(localId, 55, false));
			return servicosNfe.NfeConsultaProtocolo(chaveNfe);
		}

		/// <summary>
		/// Null or empty XML, XML that does not parse, or a query that returns no protNFe all end
		/// the method silently. Unlike the DTO overload, this one does not check for an existing
		/// record before inserting.
		/// </summary>
		public void SalvarXmlNfe(long localId, string chaveNfe, string xmlNotaFiscal)
		{
			if (!string.IsNullOrEmpty(xmlNotaFiscal))
			{
				var servicosNfe = new ServicosNFe(ConfiguracaoServicoNFe(localId, 55, false));
				var nfe = FuncoesXml.XmlStringParaClasse<NFe.nfeProc>(xmlNotaFiscal);
				if (nfe != null)
				{
					var consulta = servicosNfe.NfeConsultaProtocolo(chaveNfe);
					if (consulta.Retorno.protNFe == null)
						return;

					// The note body comes from the supplied XML, while the protocol and version
					// come from the fresh query. This joins the note and its authorization into
					// one distribution document.
					var nfeProc = new NFe.nfeProc()
					{
						NFe = nfe.NFe,
						protNFe = consulta.Retorno.protNFe,
						versao = consulta.Retorno.versao
					};

					var xmlDist = FuncoesXml.ClasseParaXmlString<NFe.nfeProc>(nfeProc);

					var nfeMongo = new MongoDbRepository<XmlNfe>();

					var xmlNfe = new XmlNfe();
					// The stored key is taken from the returned protocol, not from the chaveNfe
					// argument.
					xmlNfe.chaveNfe = nfeProc.protNFe.infProt.chNFe;
					xmlNfe.xmlDistribuicao = NFeHelper.Zip(xmlDist);

					nfeMongo.Incluir(xmlNfe);

				}

			}
		}

		#endregion

		#region Gravação de XML da NF-e

		/// <summary>
		/// Método para salvar XML de uma NF-e ou NFC-e no MongoDB do Gestor web
		/// </summary>
		/// <param name="dadosXml"></param>
		public void SalvarXmlNfe(IncluirXmlNfeDTO dadosXml)
		{
			// A null DTO is ignored without error.
			if (dadosXml != null)
			{
				//Inclui o XML da NF-e/NFC-e no Mongo da empresa
				MongoDbRepository<XmlNfe> _nfeMongo = new MongoDbRepository<XmlNfe>();

				//Verifica se o XML já foi incluído anteriormente
				XmlNfe _xmlNfeAnt = _nfeMongo.BuscarPor(x => x.chaveNfe == dadosXml.chaveNfe).DefaultIfEmpty(null).FirstOrDefault();

				// DefaultIfEmpty(null) followed by FirstOrDefault yields null when no record has
				// this key, which is the only case that inserts.
				if (_xmlNfeAnt == null)
				{
					//Cria o objeto XML
					XmlNfe _xmlNfe = new XmlNfe();
					_xmlNfe.chaveNfe = dadosXml.chaveNfe;
					_xmlNfe.xmlDistribuicao = NFeHelper.Zip(dadosXml.xmlDistribuicaoNfe);

					//Gravar XML no Mongo
					_nfeMongo.Incluir(_xmlNfe);
				}
				else
				{
					// A second save for the same access key fails with this exception, and the
					// first stored record is kept.
					throw new Exception("XML de NF-e/NFC-e com chave de acesso " + dadosXml.chaveNfe + " já existe na base de dados do Gestor web!");
				}
			}
		}


		#endregion
	}
}
