using MelbeTro.Domain.Entities.SPED.SpedFiscal.Bloco0;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Application.EfdIcmsIpi
{
    public class MontaRegistro0150AppService
    {
        public static List<Registro0150> MontaRegistro0150(List<Registro0150> listaRegistro0150, dynamic nota, string codigoParticipante)
        {
            if (listaRegistro0150.Where(n => n.CodPart == codigoParticipante).ToList().Count == 0)
            {
                Registro0150 registro0150 = new Registro0150
                {
                    CodPart = codigoParticipante, //COD_PART
                    Nome = nota.ntf_nomedest,  //NOME
                    CodPais = nota.ntf_bacenpaisdest.ToString() //COD_PAIS
                };
                if (nota.ntf_cnpjcpfdest != null && nota.ntf_cnpjcpfdest.Length == 11)
                    registro0150.Cpf = nota.ntf_cnpjcpfdest;
                else
                    registro0150.Cnpj = nota.ntf_cnpjcpfdest;
                registro0150.Ie = nota.ntf_iedest.NumeroInscricaoEstadual;
                registro0150.CodMun = nota.ntf_codigoibgemundest.ToString();
                registro0150.Suframa = "";
                registro0150.End = nota.ntf_logradourodest; //END
                registro0150.Num = nota.ntf_numeroenderecodest;  //NUM
                registro0150.Compl = nota.ntf_complementodest; //COMPL
                registro0150.Bairro = nota.ntf_bairrodest; //BAIRRO
                listaRegistro0150.Add(registro0150);
            }
            return listaRegistro0150;
        }
    }
}
