/*
 * Creates a customer advance record for the invoice found by its access key, unless an advance
 * already exists for that invoice. It loads the invoice, checks for an advance by the invoice's
 * ntf_id, then resolves the customer and reads the invoice's payment entry. It builds a dynamic
 * object from these and hands it to AntecipacaoClienteFornecedorAppService.IncluirAntecipacao.
 * Each repository gets its own new BancoDados instance. The method returns false only when no
 * invoice matches the key.
 */
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using System.Dynamic;
using System.Linq;

namespace MelbeTro.PDV.Desktop.AppServices{
	public partial class NotaFiscalAppService {

		public bool gerarAntecipacao(string chaveNfe) {
			RepositorioBase<NotaFiscal> notaFiscaRepositorio = new RepositorioBase<NotaFiscal>(new BancoDados());
			NotaFiscal notaFiscal = notaFiscaRepositorio.Buscar(nf => nf.ntf_chavenfe == chaveNfe);
			bool retorno = true;

			if (notaFiscal != null) {


				RepositorioBase<AntecipacaoClienteFornecedor> antecipacaoRepositorio = new RepositorioBase<AntecipacaoClienteFornecedor>(new BancoDados());
				AntecipacaoClienteFornecedor antecipacao = antecipacaoRepositorio.Buscar(acf => acf.ntf_id == notaFiscal.ntf_id);

				RepositorioBase<Pdv> pdvRepositorio = new RepositorioBase<Pdv>(new BancoDados());

				// When an advance already exists for this invoice, nothing is written and the
				// method still returns true, so repeated calls with the same key add nothing.
				if (antecipacao == null) {

					// First() throws if there is no Pdv row; the first row supplies the advance's
					// loc_id and ctc_id.
					Pdv PDV = pdvRepositorio.ListarTodos().First();

					RepositorioBase<Empresa> empresaRepositorio = new RepositorioBase<Empresa>(new BancoDados());
					RepositorioBase<Cliente> clienteRepositorio = new RepositorioBase<Cliente>(new BancoDados());

					Cliente cliente = null;

					if (notaFiscal.ClienteId.HasValue) {

						cliente = clienteRepositorio.BuscarPorId(notaFiscal.ClienteId);

						// Falls back to the recipient document when the stored ClienteId matches
						// no customer.
						if (cliente == null && notaFiscal.ntf_cnpjcpfdest != null) {
							// An 11-character document is matched against pef_cpf; any other
							// length is matched against pej_cnpj.
							if (notaFiscal.ntf_cnpjcpfdest.Length == 11) {
								cliente = clienteRepositorio.Buscar(cli => cli.pef_cpf == notaFiscal.ntf_cnpjcpfdest);
							} else {
								cliente = clienteRepositorio.Buscar(cli => cli.pej_cnpj == notaFiscal.ntf_cnpjcpfdest);
							}
						}

					} else if (notaFiscal.ntf_cnpjcpfdest != null) {
						if (notaFiscal.ntf_cnpjcpfdest.Length == 11) {
							cliente = clienteRepositorio.Buscar(cli => cli.pef_cpf == notaFiscal.ntf_cnpjcpfdest);
						} else {
							cliente = clienteRepositorio.Buscar(cli => cli.pej_cnpj == notaFiscal.ntf_cnpjcpfdest);
						}
					}


					RepositorioBase<NotaFiscalFormaPgto> notaFiscalFormaPgtoRepositorio = new RepositorioBase<NotaFiscalFormaPgto>(new BancoDados());
					NotaFiscalFormaPgto nff = notaFiscalFormaPgtoRepositorio.Buscar(nfp => nfp.NotaFiscalId == notaFiscal.Id);

					dynamic ant = new ExpandoObject();

					ant.loc_id = PDV.loc_id;
					ant.acf_valor = notaFiscal.ntf_valortotal;
					// nff is null when the invoice has no payment row, which leaves cpg_id and
					// fpg_id null.
					ant.cpg_id = nff?.cpg_id;
					ant.fpg_id = nff?.fpg_id;
					ant.acf_datalancamento = notaFiscal.ntf_dataemissao;
					ant.acf_nomepresenteado = null;
					ant.acf_observacao = null;
					ant.acf_entradasaida = 2;
					ant.ctc_id = PDV.ctc_id;
					ant.ctg_id = null;
					// pes_id stays null when no customer was resolved.
					ant.pes_id = cliente?.pes_id;
					ant.ntf_id = notaFiscal.ntf_id;
					ant.enviarNew = true;



					AntecipacaoClienteFornecedorAppService antAppService = new AntecipacaoClienteFornecedorAppService();
					antAppService.IncluirAntecipacao(Program.CodigoEmpresa, ant);
					retorno = true;
				}
			} else {
				retorno = false;
			}

			return retorno;
		}
	}
}
