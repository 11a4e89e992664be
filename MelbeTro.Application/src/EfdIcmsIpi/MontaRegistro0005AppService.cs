/*
 * Fills a Registro0005 from five dynamically typed source objects in one static call, taking
 * company, postal code, street, neighbourhood and location fields. Every member access is bound at
 * run time, so the compiler checks none of these field names.
 */
using System;
using System.Linq.Expressions;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Entities.SPED;
using MelbeTro.Domain.Entities.SPED.SpedFiscal;
using MelbeTro.Domain.Entities.SPED.SpedFiscal.Bloco0;
using System.Net.Http;
using System.Web;
using System.Web.UI;

namespace MelbeTro.Application.EfdIcmsIpi
{
    public class MontaRegistro0005AppService : EfdIcmsIpiAppService
    {
        public static Registro0005 MontaRegistro0005(dynamic dadosEmpresa, dynamic dadosCep, dynamic dadosLogradouro, dynamic dadosBairro, dynamic dadosLocal)
        {
            var registro0005 = new Registro0005();
            registro0005.Fantasia = dadosEmpresa.emp_nomefantasia;
            // The postal code comes from the nested CodigoCep member of cep_cep.
            registro0005.Cep = dadosCep.cep_cep.CodigoCep;
            registro0005.End = dadosLogradouro.log_logradouro;
            registro0005.Num = dadosLocal.loc_numeroestabelecimento;
            registro0005.Compl = dadosLocal.loc_complemento;
            registro0005.Bairro = dadosBairro.bai_nome;

            // Spaces are stripped, so "11 3333 4444" becomes "1133334444"; a null phone becomes an
            // empty string.
            if (dadosLocal.loc_telefone != null)
            {
                registro0005.Fone = dadosLocal.loc_telefone.Replace(" ", "");
            }
            else
            {
                registro0005.Fone = "";
            }

            registro0005.Fax = "";
            registro0005.Email = dadosLocal.loc_email.Endereco;

            return registro0005;
        }
    }
}
