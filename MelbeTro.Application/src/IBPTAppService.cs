/*
 * Looks up tax rate rows for a product classification code in one of 27 per-state tables and turns
 * them into approximate tax amounts. Consultar checks its inputs, uses a switch to pick a
 * repository typed to the state's entity, queries by code and an optional exception number, and
 * converts the entity to IbptDTO by a JSON round trip. ListarDadosTabela does the same conversion
 * for a whole state table. retornaValorAproximadoTributos calls Consultar and applies the rates to
 * a base amount, turning any exception into an empty result. Each method builds its own serializer
 * and repositories, so no data is shared between calls.
 */
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities.IBPT;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Domain.Interfaces.Repositories;
using System.Web.Script.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Application
{
    /// <summary>
    /// The class holds no fields, so nothing set in one call is seen by the next. The list of
    /// states appears twice, once in Consultar and once in ListarDadosTabela. A state added to one
    /// switch but not the other would be found by one method and rejected as invalid by the other.
    /// </summary>
    public class IBPTAppService : IIBPTAppService
    {
        /// <summary>
        /// Returns the rate row for a classification code in one state, preferring the row with the
        /// matching exception number when one is given. Returns null when the code is not in that
        /// state's table. Throws on an empty code or state, on a code that does not parse as Int32,
        /// and on an unknown state.
        /// </summary>
        public IbptDTO Consultar(string ncmProduto, string uf, string extIpi)
        {
            // Checked before the state so an empty code is reported first even if the state is
            // also missing.
            if (string.IsNullOrEmpty(ncmProduto))
            {
                // The base Exception type is thrown, so callers can tell this case from the others
                // only by its message text. A null code also ends here, because IsNullOrEmpty
                // covers both null and "".
                throw new Exception("Você deve informar o NCM!");
            }

            // Only null and "" stop here. A value made of spaces, such as " ", passes this check
            // and is left unchanged by ToUpper. With a valid code it matches no case and ends at
            // the invalid-state exception instead.
            if (string.IsNullOrEmpty(uf))
            {
                throw new Exception("Você deve informar a UF!");
            }

            // A fresh serializer is built for each call. The same instance writes the entity and
            // reads it back as IbptDTO, so the raised limit below applies in both directions.
            var serializer = new JavaScriptSerializer();
            // Raised from the default because a whole state table is serialized in one piece; 128
            // is kept below Int32.MaxValue as headroom.
            serializer.MaxJsonLength = Int32.MaxValue - 128;

            // Every case below assigns json in each of its branches, and the default throws, so
            // this empty starting value never reaches Deserialize. The Int32 parse that follows
            // also accepts a leading sign or surrounding spaces. A code such as " 22021000"
            // therefore passes it and is then compared with its spaces intact, because the queries
            // use the raw string.
            var json = string.Empty;
            
            // The converted value is never used afterwards, but the conversion still throws
            // FormatException for a code that is not all digits, or OverflowException past Int32
            // range, so it acts as a format check before any query runs. The comparisons below
            // still use the original string, so leading zeros matter there.
            var ncmInt = Convert.ToInt32(ncmProduto);
            // Upper-casing lets "sp" and "SP" reach the same table. Each of the 27 federative
            // units has its own collection type, so the repository type is chosen per case.
            switch (uf.ToUpper())
            {
                // Upper-casing happens once in the switch expression, so an input of "ac" or "Ac"
                // lands in this case. The entity types differ per state, but each branch queries
                // the same two properties, codigo and ex.
                case "AC":
                    // C# switch sections share one declaration space, so each branch gives its
                    // repository a distinct name. Reusing repositorioAc in another case would not
                    // compile. A new repository object is created on every call.
                    MongoDbIbptRepository<IBPT_AC> repositorioAc = new MongoDbIbptRepository<IBPT_AC>();

                    // Both null and "" choose the code-only query below. Any other value, even
                    // spaces, takes the exact-match path first and falls back only on a miss.
                    if (!string.IsNullOrEmpty(extIpi))
                    {
                        // Each state branch below repeats this same pattern on its own entity
                        // type: an exact match on code and exception first, then the code alone.
                        // Any change to the lookup rule must be made in all branches to keep
                        // states consistent.
                        json = serializer.Serialize(repositorioAc.BuscarPor(i => i.codigo == ncmProduto && i.ex == extIpi).DefaultIfEmpty(null).FirstOrDefault());
                        // Fallback when no row matches both the code and the exception number:
                        // retry on the code alone. The check compares against the serialized text
                        // "null", because DefaultIfEmpty(null) plus FirstOrDefault yields a null
                        // object and JavaScriptSerializer renders that as the literal "null".
                        // Changing how the miss is represented would disable this retry in every
                        // state branch.
                        if (json == "null") json = serializer.Serialize(repositorioAc.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());
                    }
                    else
                        json = serializer.Serialize(repositorioAc.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());

                    // C# does not allow falling through to the next case, so each branch ends with
                    // break. At this point json holds either the first matching row as JSON or the
                    // text "null".
                    break;
                case "AL":
                    MongoDbIbptRepository<IBPT_AL> repositorioAl = new MongoDbIbptRepository<IBPT_AL>();

                    if (!string.IsNullOrEmpty(extIpi))
                    {
                        // Trace of the two-step lookup with code "22021000" and exception "01". If
                        // a row has both values, it is returned directly. If none does, the second
                        // query returns the first row for "22021000" whatever its exception. If no
                        // row has the code at all, json stays "null". At most two queries run per
                        // call.
                        json = serializer.Serialize(repositorioAl.BuscarPor(i => i.codigo == ncmProduto && i.ex == extIpi).DefaultIfEmpty(null).FirstOrDefault());
                        // On the fallback path the returned row may carry a different exception
                        // number from the one requested, or none. Nothing in the result marks that
                        // the retry happened.
                        if (json == "null") json = serializer.Serialize(repositorioAl.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());
                    }
                    else
                        json = serializer.Serialize(repositorioAl.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());

                    break;
                case "AM":
                    MongoDbIbptRepository<IBPT_AM> repositorioAm = new MongoDbIbptRepository<IBPT_AM>();

                    if (!string.IsNullOrEmpty(extIpi))
                    {
                        // When several rows share the same code, FirstOrDefault takes whichever
                        // comes first in the sequence BuscarPor yields. The code-only query
                        // therefore depends on that ordering to choose among them.
                        json = serializer.Serialize(repositorioAm.BuscarPor(i => i.codigo == ncmProduto && i.ex == extIpi).DefaultIfEmpty(null).FirstOrDefault());
                        if (json == "null") json = serializer.Serialize(repositorioAm.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());
                    }
                    else
                        json = serializer.Serialize(repositorioAm.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());

                    break;
                case "AP":
                    MongoDbIbptRepository<IBPT_AP> repositorioAp = new MongoDbIbptRepository<IBPT_AP>();

                    if (!string.IsNullOrEmpty(extIpi))
                    {
                        json = serializer.Serialize(repositorioAp.BuscarPor(i => i.codigo == ncmProduto && i.ex == extIpi).DefaultIfEmpty(null).FirstOrDefault());
                        if (json == "null") json = serializer.Serialize(repositorioAp.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());
                    }
                    else
                        json = serializer.Serialize(repositorioAp.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());

                    break;
                case "BA":
                    MongoDbIbptRepository<IBPT_BA> repositorioBa = new MongoDbIbptRepository<IBPT_BA>();

                    if (!string.IsNullOrEmpty(extIpi))
                    {
                        json = serializer.Serialize(repositorioBa.BuscarPor(i => i.codigo == ncmProduto && i.ex == extIpi).DefaultIfEmpty(null).FirstOrDefault());
                        if (json == "null") json = serializer.Serialize(repositorioBa.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());
                    }
                    else
                        json = serializer.Serialize(repositorioBa.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());

                    break;
                case "CE":
                    MongoDbIbptRepository<IBPT_CE> repositorioCe = new MongoDbIbptRepository<IBPT_CE>();

                    if (!string.IsNullOrEmpty(extIpi))
                    {
                        // Serializing a found row gives object text that starts with "{", so it
                        // can never equal the "null" sentinel. Only a miss produces exactly
                        // "null".
                        json = serializer.Serialize(repositorioCe.BuscarPor(i => i.codigo == ncmProduto && i.ex == extIpi).DefaultIfEmpty(null).FirstOrDefault());
                        if (json == "null") json = serializer.Serialize(repositorioCe.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());
                    }
                    else
                        json = serializer.Serialize(repositorioCe.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());

                    break;
                case "DF":
                    MongoDbIbptRepository<IBPT_DF> repositorioDf = new MongoDbIbptRepository<IBPT_DF>();

                    if (!string.IsNullOrEmpty(extIpi))
                    {
                        json = serializer.Serialize(repositorioDf.BuscarPor(i => i.codigo == ncmProduto && i.ex == extIpi).DefaultIfEmpty(null).FirstOrDefault());
                        if (json == "null") json = serializer.Serialize(repositorioDf.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());
                    }
                    else
                        json = serializer.Serialize(repositorioDf.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());

                    break;
                case "ES":
                    MongoDbIbptRepository<IBPT_ES> repositorioEs = new MongoDbIbptRepository<IBPT_ES>();

                    if (!string.IsNullOrEmpty(extIpi))
                    {
                        json = serializer.Serialize(repositorioEs.BuscarPor(i => i.codigo == ncmProduto && i.ex == extIpi).DefaultIfEmpty(null).FirstOrDefault());
                        if (json == "null") json = serializer.Serialize(repositorioEs.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());
                    }
                    else
                        json = serializer.Serialize(repositorioEs.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());

                    break;
                case "GO":
                    MongoDbIbptRepository<IBPT_GO> repositorioGo = new MongoDbIbptRepository<IBPT_GO>();

                    if (!string.IsNullOrEmpty(extIpi))
                    {
                        json = serializer.Serialize(repositorioGo.BuscarPor(i => i.codigo == ncmProduto && i.ex == extIpi).DefaultIfEmpty(null).FirstOrDefault());
                        if (json == "null") json = serializer.Serialize(repositorioGo.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());
                    }
                    else
                        json = serializer.Serialize(repositorioGo.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());

                    break;
                case "MA":
                    MongoDbIbptRepository<IBPT_MA> repositorioMa = new MongoDbIbptRepository<IBPT_MA>();

                    if (!string.IsNullOrEmpty(extIpi))
                    {
                        json = serializer.Serialize(repositorioMa.BuscarPor(i => i.codigo == ncmProduto && i.ex == extIpi).DefaultIfEmpty(null).FirstOrDefault());
                        if (json == "null") json = serializer.Serialize(repositorioMa.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());
                    }
                    else
                        json = serializer.Serialize(repositorioMa.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());

                    break;
                case "MG":
                    MongoDbIbptRepository<IBPT_MG> repositorioMg = new MongoDbIbptRepository<IBPT_MG>();

                    if (!string.IsNullOrEmpty(extIpi))
                    {
                        // The exact-match query joins both conditions with &&, so the code and the
                        // exception must each equal the inputs as strings. Values such as "01" and
                        // "1" count as different exceptions.
                        json = serializer.Serialize(repositorioMg.BuscarPor(i => i.codigo == ncmProduto && i.ex == extIpi).DefaultIfEmpty(null).FirstOrDefault());
                        if (json == "null") json = serializer.Serialize(repositorioMg.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());
                    }
                    else
                        json = serializer.Serialize(repositorioMg.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());

                    break;
                case "MS":
                    MongoDbIbptRepository<IBPT_MS> repositorioMs = new MongoDbIbptRepository<IBPT_MS>();

                    if (!string.IsNullOrEmpty(extIpi))
                    {
                        // When extIpi is given and matches a row, the code-only query never runs.
                        // A row with the requested exception is therefore preferred over any
                        // plain-code row that BuscarPor would list earlier.
                        json = serializer.Serialize(repositorioMs.BuscarPor(i => i.codigo == ncmProduto && i.ex == extIpi).DefaultIfEmpty(null).FirstOrDefault());
                        if (json == "null") json = serializer.Serialize(repositorioMs.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());
                    }
                    else
                        json = serializer.Serialize(repositorioMs.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());

                    break;
                case "MT":
                    MongoDbIbptRepository<IBPT_MT> repositorioMt = new MongoDbIbptRepository<IBPT_MT>();

                    if (!string.IsNullOrEmpty(extIpi))
                    {
                        json = serializer.Serialize(repositorioMt.BuscarPor(i => i.codigo == ncmProduto && i.ex == extIpi).DefaultIfEmpty(null).FirstOrDefault());
                        if (json == "null") json = serializer.Serialize(repositorioMt.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());
                    }
                    else
                        json = serializer.Serialize(repositorioMt.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());

                    break;
                case "PA":
                    MongoDbIbptRepository<IBPT_PA> repositorioPa = new MongoDbIbptRepository<IBPT_PA>();

                    if (!string.IsNullOrEmpty(extIpi))
                    {
                        json = serializer.Serialize(repositorioPa.BuscarPor(i => i.codigo == ncmProduto && i.ex == extIpi).DefaultIfEmpty(null).FirstOrDefault());
                        if (json == "null") json = serializer.Serialize(repositorioPa.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());
                    }
                    else
                        json = serializer.Serialize(repositorioPa.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());

                    break;
                case "PB":
                    MongoDbIbptRepository<IBPT_PB> repositorioPb = new MongoDbIbptRepository<IBPT_PB>();

                    if (!string.IsNullOrEmpty(extIpi))
                    {
                        json = serializer.Serialize(repositorioPb.BuscarPor(i => i.codigo == ncmProduto && i.ex == extIpi).DefaultIfEmpty(null).FirstOrDefault());
                        if (json == "null") json = serializer.Serialize(repositorioPb.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());
                    }
                    else
                        json = serializer.Serialize(repositorioPb.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());

                    break;
                case "PE":
                    MongoDbIbptRepository<IBPT_PE> repositorioPe = new MongoDbIbptRepository<IBPT_PE>();

                    if (!string.IsNullOrEmpty(extIpi))
                    {
                        json = serializer.Serialize(repositorioPe.BuscarPor(i => i.codigo == ncmProduto && i.ex == extIpi).DefaultIfEmpty(null).FirstOrDefault());
                        if (json == "null") json = serializer.Serialize(repositorioPe.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());
                    }
                    else
                        json = serializer.Serialize(repositorioPe.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());

                    break;
                case "PI":
                    MongoDbIbptRepository<IBPT_PI> repositorioPi = new MongoDbIbptRepository<IBPT_PI>();

                    if (!string.IsNullOrEmpty(extIpi))
                    {
                        json = serializer.Serialize(repositorioPi.BuscarPor(i => i.codigo == ncmProduto && i.ex == extIpi).DefaultIfEmpty(null).FirstOrDefault());
                        if (json == "null") json = serializer.Serialize(repositorioPi.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());
                    }
                    else
                        json = serializer.Serialize(repositorioPi.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());

                    break;
                case "PR":
                    MongoDbIbptRepository<IBPT_PR> repositorioPr = new MongoDbIbptRepository<IBPT_PR>();

                    if (!string.IsNullOrEmpty(extIpi))
                    {
                        json = serializer.Serialize(repositorioPr.BuscarPor(i => i.codigo == ncmProduto && i.ex == extIpi).DefaultIfEmpty(null).FirstOrDefault());
                        if (json == "null") json = serializer.Serialize(repositorioPr.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());
                    }
                    else
                        json = serializer.Serialize(repositorioPr.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());

                    break;
                case "RJ":
                    MongoDbIbptRepository<IBPT_RJ> repositorioRj = new MongoDbIbptRepository<IBPT_RJ>();

                    if (!string.IsNullOrEmpty(extIpi))
                    {
                        json = serializer.Serialize(repositorioRj.BuscarPor(i => i.codigo == ncmProduto && i.ex == extIpi).DefaultIfEmpty(null).FirstOrDefault());
                        if (json == "null") json = serializer.Serialize(repositorioRj.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());
                    }
                    else
                        json = serializer.Serialize(repositorioRj.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());

                    break;
                case "RN":
                    MongoDbIbptRepository<IBPT_RN> repositorioRn = new MongoDbIbptRepository<IBPT_RN>();

                    if (!string.IsNullOrEmpty(extIpi))
                    {
                        json = serializer.Serialize(repositorioRn.BuscarPor(i => i.codigo == ncmProduto && i.ex == extIpi).DefaultIfEmpty(null).FirstOrDefault());
                        if (json == "null") json = serializer.Serialize(repositorioRn.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());
                    }
                    else
                        json = serializer.Serialize(repositorioRn.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());

                    break;
                case "RO":
                    MongoDbIbptRepository<IBPT_RO> repositorioRo = new MongoDbIbptRepository<IBPT_RO>();

                    if (!string.IsNullOrEmpty(extIpi))
                    {
                        json = serializer.Serialize(repositorioRo.BuscarPor(i => i.codigo == ncmProduto && i.ex == extIpi).DefaultIfEmpty(null).FirstOrDefault());
                        if (json == "null") json = serializer.Serialize(repositorioRo.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());
                    }
                    else
                        json = serializer.Serialize(repositorioRo.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());

                    break;
                case "RR":
                    MongoDbIbptRepository<IBPT_RR> repositorioRr = new MongoDbIbptRepository<IBPT_RR>();

                    if (!string.IsNullOrEmpty(extIpi))
                    {
                        json = serializer.Serialize(repositorioRr.BuscarPor(i => i.codigo == ncmProduto && i.ex == extIpi).DefaultIfEmpty(null).FirstOrDefault());
                        if (json == "null") json = serializer.Serialize(repositorioRr.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());
                    }
                    else
                        json = serializer.Serialize(repositorioRr.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());

                    break;
                case "RS":
                    MongoDbIbptRepository<IBPT_RS> repositorioRs = new MongoDbIbptRepository<IBPT_RS>();

                    if (!string.IsNullOrEmpty(extIpi))
                    {
                        json = serializer.Serialize(repositorioRs.BuscarPor(i => i.codigo == ncmProduto && i.ex == extIpi).DefaultIfEmpty(null).FirstOrDefault());
                        if (json == "null") json = serializer.Serialize(repositorioRs.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());
                    }
                    else
                        json = serializer.Serialize(repositorioRs.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());

                    break;
                case "SC":
                    MongoDbIbptRepository<IBPT_SC> repositorioSc = new MongoDbIbptRepository<IBPT_SC>();

                    if (!string.IsNullOrEmpty(extIpi))
                    {
                        json = serializer.Serialize(repositorioSc.BuscarPor(i => i.codigo == ncmProduto && i.ex == extIpi).DefaultIfEmpty(null).FirstOrDefault());
                        if (json == "null") json = serializer.Serialize(repositorioSc.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());
                    }
                    else
                        json = serializer.Serialize(repositorioSc.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());

                    break;
                case "SE":
                    MongoDbIbptRepository<IBPT_SE> repositorioSe = new MongoDbIbptRepository<IBPT_SE>();

                    if (!string.IsNullOrEmpty(extIpi))
                    {
                        json = serializer.Serialize(repositorioSe.BuscarPor(i => i.codigo == ncmProduto && i.ex == extIpi).DefaultIfEmpty(null).FirstOrDefault());
                        if (json == "null") json = serializer.Serialize(repositorioSe.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());
                    }
                    else
                        json = serializer.Serialize(repositorioSe.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());

                    break;
                // Surrounding spaces are not trimmed before the switch. "SP " or " sp" matches no
                // label and throws the invalid-state exception.
                case "SP":
                    MongoDbIbptRepository<IBPT_SP> repositorioSp = new MongoDbIbptRepository<IBPT_SP>();

                    if (!string.IsNullOrEmpty(extIpi))
                    {
                        json = serializer.Serialize(repositorioSp.BuscarPor(i => i.codigo == ncmProduto && i.ex == extIpi).DefaultIfEmpty(null).FirstOrDefault());
                        if (json == "null") json = serializer.Serialize(repositorioSp.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());
                    }
                    else
                        json = serializer.Serialize(repositorioSp.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());

                    break;
                case "TO":
                    MongoDbIbptRepository<IBPT_TO> repositorioTo = new MongoDbIbptRepository<IBPT_TO>();

                    if (!string.IsNullOrEmpty(extIpi))
                    {
                        json = serializer.Serialize(repositorioTo.BuscarPor(i => i.codigo == ncmProduto && i.ex == extIpi).DefaultIfEmpty(null).FirstOrDefault());
                        if (json == "null") json = serializer.Serialize(repositorioTo.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());
                    }
                    else
                        json = serializer.Serialize(repositorioTo.BuscarPor(i => i.codigo == ncmProduto).DefaultIfEmpty(null).FirstOrDefault());

                    // After the switch, json holds either a serialized row or "null". The default
                    // path never gets this far.
                    break;
                // Any two-letter value outside the 27 cases, including a mistyped state, ends here
                // instead of returning null.
                default:
                    // Reached by any upper-cased value outside the 27 labels, such as "XX", " " or
                    // a three-letter text. ListarDadosTabela throws the same base type with the
                    // same message.
                    throw new Exception("A unidade federativa informada é inválida!");
            }

            // The state entity is turned into IbptDTO by serializing it to JSON and reading it
            // back, so only properties whose names match between the entity and the DTO survive.
            // When nothing was found, json holds "null" and the result is null rather than an
            // exception.

            return serializer.Deserialize<IbptDTO>(json);
        }

        /// <summary>
        /// Returns the full rate table for one state as IbptDTO entries, loading every document
        /// into memory twice: once as entities and once as JSON text. Unlike Consultar it does not
        /// check for an empty state, so a null state throws NullReferenceException at ToUpper.
        /// </summary>
        public List<IbptDTO> ListarDadosTabela(string uf)
        {
            // Built for each call, as in Consultar. The whole state table passes through one
            // Serialize and one Deserialize, so the raised limit applies to the text of the
            // complete list.
            var serializer = new JavaScriptSerializer();
            // Large tables can exceed the serializer's default length limit, so the ceiling is
            // lifted here as well.
            serializer.MaxJsonLength = Int32.MaxValue - 128;

            // Holds the JSON text of the whole table, not of one row. It is used only between the
            // two serializer calls of the chosen case.
            var json = string.Empty;

            // Typed as a DTO list, so callers receive the same shape whichever state entity type
            // produced the rows.
            List<IbptDTO> listaretorno = null;

            // Uses the same 27 labels as Consultar, upper-cased the same way, but with no empty
            // check first. An input of "" matches no label and reaches the default, which throws
            // the invalid-state message.
            switch (uf.ToUpper())
            {
                case "AC":
                    // RetornarTodos is materialized with ToList before serializing, so the full
                    // table is held as entities while its JSON text is built. No filtering or
                    // paging is applied to the rows.
                    var listaAc = new MongoDbIbptRepository<IBPT_AC>().RetornarTodos().ToList();
                    // Same round trip as in Consultar: fields without a matching DTO property are
                    // dropped. An empty table gives an empty list, not null.
                    json = serializer.Serialize(listaAc);
                    // Deserializing into List<IbptDTO> keeps the order of the JSON array. The
                    // result follows the order in which RetornarTodos returned the rows.
                    listaretorno = serializer.Deserialize<List<IbptDTO>>(json);
                    break;
                case "AL":
                    var listaAl = new MongoDbIbptRepository<IBPT_AL>().RetornarTodos().ToList();
                    json = serializer.Serialize(listaAl);
                    listaretorno = serializer.Deserialize<List<IbptDTO>>(json);
                    break;
                case "AM":
                    var listaAm = new MongoDbIbptRepository<IBPT_AM>().RetornarTodos().ToList();
                    json = serializer.Serialize(listaAm);
                    listaretorno = serializer.Deserialize<List<IbptDTO>>(json);
                    break;
                case "AP":
                    var listaAp = new MongoDbIbptRepository<IBPT_AP>().RetornarTodos().ToList();
                    json = serializer.Serialize(listaAp);
                    listaretorno = serializer.Deserialize<List<IbptDTO>>(json);
                    break;
                case "BA":
                    var listaBa = new MongoDbIbptRepository<IBPT_BA>().RetornarTodos().ToList();
                    json = serializer.Serialize(listaBa);
                    listaretorno = serializer.Deserialize<List<IbptDTO>>(json);
                    break;
                case "CE":
                    var listaCe = new MongoDbIbptRepository<IBPT_CE>().RetornarTodos().ToList();
                    json = serializer.Serialize(listaCe);
                    listaretorno = serializer.Deserialize<List<IbptDTO>>(json);
                    break;
                case "DF":
                    var listaDf = new MongoDbIbptRepository<IBPT_DF>().RetornarTodos().ToList();
                    json = serializer.Serialize(listaDf);
                    listaretorno = serializer.Deserialize<List<IbptDTO>>(json);
                    break;
                case "ES":
                    var listaEs = new MongoDbIbptRepository<IBPT_ES>().RetornarTodos().ToList();
                    json = serializer.Serialize(listaEs);
                    listaretorno = serializer.Deserialize<List<IbptDTO>>(json);
                    break;
                case "GO":
                    var listaGo = new MongoDbIbptRepository<IBPT_GO>().RetornarTodos().ToList();
                    json = serializer.Serialize(listaGo);
                    listaretorno = serializer.Deserialize<List<IbptDTO>>(json);
                    break;
                case "MA":
                    var listaMa = new MongoDbIbptRepository<IBPT_MA>().RetornarTodos().ToList();
                    json = serializer.Serialize(listaMa);
                    listaretorno = serializer.Deserialize<List<IbptDTO>>(json);
                    break;
                case "MG":
                    var listaMg = new MongoDbIbptRepository<IBPT_MG>().RetornarTodos().ToList();
                    json = serializer.Serialize(listaMg);
                    listaretorno = serializer.Deserialize<List<IbptDTO>>(json);
                    break;
                case "MS":
                    var listaMs = new MongoDbIbptRepository<IBPT_MS>().RetornarTodos().ToList();
                    json = serializer.Serialize(listaMs);
                    listaretorno = serializer.Deserialize<List<IbptDTO>>(json);
                    break;
                case "MT":
                    var listaMt = new MongoDbIbptRepository<IBPT_MT>().RetornarTodos().ToList();
                    json = serializer.Serialize(listaMt);
                    listaretorno = serializer.Deserialize<List<IbptDTO>>(json);
                    break;
                case "PA":
                    var listaPa = new MongoDbIbptRepository<IBPT_PA>().RetornarTodos().ToList();
                    json = serializer.Serialize(listaPa);
                    listaretorno = serializer.Deserialize<List<IbptDTO>>(json);
                    break;
                case "PB":
                    var listaPb = new MongoDbIbptRepository<IBPT_PB>().RetornarTodos().ToList();
                    json = serializer.Serialize(listaPb);
                    listaretorno = serializer.Deserialize<List<IbptDTO>>(json);
                    break;
                case "PE":
                    var listaPe = new MongoDbIbptRepository<IBPT_PE>().RetornarTodos().ToList();
                    json = serializer.Serialize(listaPe);
                    listaretorno = serializer.Deserialize<List<IbptDTO>>(json);
                    break;
                case "PI":
                    var listaPi = new MongoDbIbptRepository<IBPT_PI>().RetornarTodos().ToList();
                    json = serializer.Serialize(listaPi);
                    listaretorno = serializer.Deserialize<List<IbptDTO>>(json);
                    break;
                case "PR":
                    var listaPr = new MongoDbIbptRepository<IBPT_PR>().RetornarTodos().ToList();
                    json = serializer.Serialize(listaPr);
                    listaretorno = serializer.Deserialize<List<IbptDTO>>(json);
                    break;
                case "RJ":
                    var listaRj = new MongoDbIbptRepository<IBPT_RJ>().RetornarTodos().ToList();
                    json = serializer.Serialize(listaRj);
                    listaretorno = serializer.Deserialize<List<IbptDTO>>(json);
                    break;
                case "RN":
                    var listaRn = new MongoDbIbptRepository<IBPT_RN>().RetornarTodos().ToList();
                    json = serializer.Serialize(listaRn);
                    listaretorno = serializer.Deserialize<List<IbptDTO>>(json);
                    break;
                case "RO":
                    var listaRo = new MongoDbIbptRepository<IBPT_RO>().RetornarTodos().ToList();
                    json = serializer.Serialize(listaRo);
                    listaretorno = serializer.Deserialize<List<IbptDTO>>(json);
                    break;
                case "RR":
                    var listaRr = new MongoDbIbptRepository<IBPT_RR>().RetornarTodos().ToList();
                    json = serializer.Serialize(listaRr);
                    listaretorno = serializer.Deserialize<List<IbptDTO>>(json);
                    break;
                case "RS":
                    var listaRs = new MongoDbIbptRepository<IBPT_RS>().RetornarTodos().ToList();
                    json = serializer.Serialize(listaRs);
                    listaretorno = serializer.Deserialize<List<IbptDTO>>(json);
                    break;
                case "SC":
                    var listaSc = new MongoDbIbptRepository<IBPT_SC>().RetornarTodos().ToList();
                    json = serializer.Serialize(listaSc);
                    listaretorno = serializer.Deserialize<List<IbptDTO>>(json);
                    break;
                case "SE":
                    var listaSe = new MongoDbIbptRepository<IBPT_SE>().RetornarTodos().ToList();
                    json = serializer.Serialize(listaSe);
                    listaretorno = serializer.Deserialize<List<IbptDTO>>(json);
                    break;
                case "SP":
                    var listaSp = new MongoDbIbptRepository<IBPT_SP>().RetornarTodos().ToList();
                    json = serializer.Serialize(listaSp);
                    // For a large state table the text built here can be long. Serialize raises an
                    // exception if the text exceeds MaxJsonLength, and this method does not catch
                    // it.
                    listaretorno = serializer.Deserialize<List<IbptDTO>>(json);
                    break;
                case "TO":
                    var listaTo = new MongoDbIbptRepository<IBPT_TO>().RetornarTodos().ToList();
                    json = serializer.Serialize(listaTo);
                    listaretorno = serializer.Deserialize<List<IbptDTO>>(json);
                    break;
                // An unknown state throws, so listaretorno is never returned as null from a valid
                // case.
                default:
                    // Uses the same base Exception and message as Consultar, so a caller cannot
                    // tell by exception type which method rejected the state.
                    throw new Exception("A unidade federativa informada é inválida!");
            }

            // The returned list and its items are new objects created by Deserialize. Changing
            // them does not touch the stored rows.
            return listaretorno;
        }

        /// <summary>
        /// Computes approximate taxes on baseCalculo from the state's rates, which are percentages.
        /// Each part is rounded to two places on its own and the total is the sum of those rounded
        /// parts. Example: base 150.00 with national federal 13.45, state 18 and municipal 0 gives
        /// 20.18 + 27.00 + 0.00 = 47.18.
        /// </summary>
        public IbptValoresDTO retornaValorAproximadoTributos(string codigoNcm, string extIpi, decimal baseCalculo, string uf, int origemMercadoria = 0)
        {
            // The try covers both the lookup and the arithmetic. An overflow in the decimal
            // multiplications below would also end in the catch.
            try
            {
                // Validation failures from Consultar (empty code, bad state, non-numeric code) are
                // not rethrown; the catch below turns them into an empty result.
                var retornoIbpt = this.Consultar(codigoNcm, uf, extIpi);

                // Created before the null check so that both the found and the not-found paths
                // return an instance. Together with the catch, this means the method returns a
                // non-null DTO on every path.
                var retorno = new IbptValoresDTO();

                // When no rate row exists, the DTO is returned with its default values and no key,
                // just like an error.
                if (retornoIbpt != null)
                {
                    // Origin codes 1, 2, 6 and 7 take the imported federal rate; every other
                    // value, including the default 0, takes the national rate. Adding an origin
                    // code that should count as imported means extending this list, or it silently
                    // falls back to the national rate.
                    if (origemMercadoria == 1 || origemMercadoria == 2 || origemMercadoria == 6 || origemMercadoria == 7)
                    {
                        // Worked example for an imported origin: a base of 200.00 with
                        // importadosfederal 16.50 gives 200.00 * 16.50 / 100 = 33.00 before
                        // rounding. Origins 1, 2, 6 and 7 all produce this same value.
                        retorno.valorIbptFederal = ValorHelper.Arredondar((baseCalculo * retornoIbpt.importadosfederal) / 100, 2);
                    }
                    else
                    {
                        // With the same base, nacionalfederal 12.00 and origin 0, 3 or any other
                        // unlisted value, the result is 200.00 * 12.00 / 100 = 24.00.
                        retorno.valorIbptFederal = ValorHelper.Arredondar((baseCalculo * retornoIbpt.nacionalfederal) / 100, 2);
                    }

                    // The state and municipal parts each use one rate whatever the origin.
                    // origemMercadoria changes only the federal part.
                    retorno.valorIbptEstadual = ValorHelper.Arredondar((baseCalculo * retornoIbpt.estadual) / 100, 2);
                    // Every part is computed from the same unmodified baseCalculo. A municipal
                    // rate of 0 gives 0, and a negative base gives negative amounts in every part.
                    retorno.valorIbptMunicipal = ValorHelper.Arredondar((baseCalculo * retornoIbpt.municipal) / 100, 2);
                    // Rounding the sum again keeps the total at two places even when the parts are
                    // already rounded; it equals the sum of the printed parts, not the rounded
                    // product of the combined rate.
                    retorno.valorIbptTotal = ValorHelper.Arredondar(retorno.valorIbptEstadual + retorno.valorIbptFederal + retorno.valorIbptMunicipal, 2);
                    // The table key is copied only on success, so a missing key tells a caller
                    // that no rates were applied.
                    retorno.chaveIbpt = retornoIbpt.chave;
                }

                // Holds either the four computed values plus chaveIbpt, or the DTO's default
                // values when no rate row matched.
                return retorno;
            }
            catch (Exception ex)
            {
                // Every failure, including database errors, yields an empty DTO with zero values,
                // so callers cannot tell an error apart from a code with no rates.
                return new IbptValoresDTO();
            }
        }
    }
}
