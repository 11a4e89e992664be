/*
 * Builds a Registro0100 by copying members of a dynamic source object onto the record's fields,
 * replacing some nulls with empty strings.
 */
using MelbeTro.Domain.Entities.SPED.SpedFiscal.Bloco0;
using System;

namespace MelbeTro.Application.EfdIcmsIpi
{
    public class MontaRegistro0100AppService
    {
        /// <summary>
        /// Members are resolved at run time, so a missing member throws RuntimeBinderException, as
        /// does reading a nested value such as con_cpf.Numero when its parent is null.
        /// </summary>
        public static Registro0100 MontaRegistro0100(dynamic dadosContador)
        {
            Registro0100 reg0100 = new Registro0100();

            reg0100.Nome = dadosContador.con_nome;
            reg0100.Cpf = dadosContador.con_cpf.Numero;
            reg0100.Crc = dadosContador.con_numerocrc == null ? "" : dadosContador.con_numerocrc;
            reg0100.Cnpj = dadosContador.con_cnpjescritorio.Numero;
            reg0100.Cep = dadosContador.con_cep.CodigoCep;
            reg0100.End = dadosContador.con_logradouro;
            reg0100.Num = dadosContador.con_numerologradouro;
            reg0100.Compl = dadosContador.con_complemento;
            reg0100.Bairro = dadosContador.con_bairro;
            // Removes spaces, so "11 3333 4444" becomes "1133334444".
            reg0100.Fone = dadosContador.con_telefone == null ? "" : dadosContador.con_telefone.Replace(" ", "");
            reg0100.Fax = "";
            // Only Endereco is checked for null, so a null con_email still throws.
            reg0100.Email = dadosContador.con_email.Endereco == null ? "" : dadosContador.con_email.Endereco;
            reg0100.CodMun = dadosContador.con_ibge.ToString();

            return reg0100;
        }
    }
}
