/*
 * Builds the XElement groups of an NF-e or NFC-e request from the shared `_payload`,
 * `_dataEmissor` and `_configurationXml` fields: emitter, delivery, pickup, export, ide,
 * additional info, intermediary, technical responsible, referenced notes, payments and avulsa.
 * Most methods fill a model object and pass it to `_transform.SerializeEntity`.
 * `GenerateInfAdicTag` and the two container methods build `XElement`s directly in
 * `CommonConsts.NameSpaceSchemaNFCe`. Optional groups return null when their source data is absent
 * or the product is not NF-e, so callers must accept null. `GenerateNFrefTag` and
 * `GeneratePgtoTag` always return an element, which may be empty. `GenerateInfAdicTag` also writes
 * back into `_payload`, so the order of calls can matter.
 */
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Interfaces.SefazXml;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using XmlFactory.Models.Autorizacao;
namespace XmlFactory.Handlers
{
    public sealed partial class XmlSefazElementFactory : XmlSefazElementFactoryBase
    {
        /// <summary>
        /// Builds the emitter group from the issuer's registration data, which applies to every
        /// note. The payload can only affect the CRT value and whether IM and CNAE are included.
        /// </summary>
        public XElement GenerateEmitTag()
        {
            emit emit = new emit
            {
                CNPJ = _dataEmissor.Pessoa.CNPJCPF,
                xNome = _dataEmissor.Pessoa.RazaoSocialNome.Trim()
            };
            // Missing area code or phone becomes an empty string, so `fone` is their plain
            // concatenation and is empty when both are null.
            string codigoArea = _dataEmissor.Pessoa.Contato.CodigoArea ?? "";
            string telefone = _dataEmissor.Pessoa.Contato.Telefone ?? "";
            // A blank complement becomes null rather than an empty string. `DescMunicipio` is the
            // only address part read with a null check; the other parts are trimmed directly, so
            // they must be non-null.
            emit.enderEmit = new enderEmit
            {
                xLgr = _dataEmissor.Pessoa.Endereco.Logradouro.Trim(),
                nro = _dataEmissor.Pessoa.Endereco.Numero.Trim(),
                xCpl = (string.IsNullOrWhiteSpace(_dataEmissor.Pessoa.Endereco.Complemento) ? null : _dataEmissor.Pessoa.Endereco.Complemento.Trim()),
                xBairro = _dataEmissor.Pessoa.Endereco.Bairro.Trim(),
                cMun = Convert.ToInt32(_dataEmissor.Pessoa.Endereco.CodigoIBGEMunicipio),
                xMun = _dataEmissor.Pessoa.Endereco.DescMunicipio?.Trim(),
                UF = _dataEmissor.Pessoa.Endereco.UF.Trim(),
                CEP = _dataEmissor.Pessoa.Endereco.Cep,
                cPais = 1058,
                xPais = "BRASIL",
                fone = codigoArea + telefone
            };
            emit.IE = _dataEmissor.Pessoa.InscricaoEstadual;
            // IM and CNAE are added only when at least one item carries a service list code other
            // than empty or "0", and the issuer has a non-blank municipal registration. If either
            // test fails, both fields stay unset.
            if (_payload.ItemNFCeList.Where((IItemNFCe item) => !string.IsNullOrEmpty(item.cListServ) && item.cListServ != "0").Any() && !string.IsNullOrWhiteSpace(_dataEmissor.Pessoa.InscricaoMunicipal))
            {
                emit.IM = _dataEmissor.Pessoa.InscricaoMunicipal.Trim();
                // CNAE is left-padded to seven digits, so "123456" becomes "0123456". A null CNAE
                // stays null.
                emit.CNAE = _dataEmissor.Pessoa.CNAE?.PadLeft(7, '0');
            }
            // The issuer's regime is the default. A payload CRT overrides it only when the text
            // parses as a byte: "3" gives 3, while "abc" or "300" falls back to the issuer's
            // value.
            emit.CRT = (byte)_dataEmissor.Pessoa.CodigoRegimeTributario;
            if (!string.IsNullOrEmpty(_payload.CRT))
            {
                byte result;
                if (!byte.TryParse(_payload.CRT, out result))
                {
                    emit.CRT = (byte)_dataEmissor.Pessoa.CodigoRegimeTributario;
                }
                else
                {
                    emit.CRT = result;
                }
            }
            return _transform.SerializeEntity(emit);
        }

        /// <summary>
        /// Returns null when no delivery street is given. It also returns null when the delivery
        /// street equals the issuer's street, compared case-insensitively but without trimming. In
        /// that case no separate delivery place is emitted.
        /// </summary>
        public XElement GenerateEntregaTag()
        {
            string logradouroEmissor = _dataEmissor.Pessoa.Endereco.Logradouro.ToLower();
            if (string.IsNullOrWhiteSpace(_payload.xLgrEntrega) || logradouroEmissor.Equals(_payload.xLgrEntrega.ToLower()))
            {
                return null;
            }
            Entrega entrega = new Entrega
            {
                Cnpj = _payload.CNPJEntrega,
                Cpf = _payload.CPFEntrega,
                Nome = _payload.xNome,
                Logradouro = _transform.FormataValor(_payload.xLgrEntrega),
                Numero = _payload.nroEntrega,
                Complemento = _transform.FormataValor(_payload.xCplEntrega),
                Bairro = _transform.FormataValor(_payload.xBairroEntrega),
                Municipio = _transform.FormataValor(_payload.xMunEntrega)
            };
            // A missing or non-positive municipality code is written as the text "0".
            entrega.CodigoMunicipio = _payload.cMunEntrega > 0 ? _payload.cMunEntrega.Value.ToString() : "0";
            entrega.Uf = _payload.xUFEntrega;
            entrega.Cep = _payload.CEPEntrega;
            entrega.CodigoPais = _payload.cPaisEntrega;
            entrega.Pais = _payload.xPaisEntrega;
            entrega.Fone = _payload.foneEntrega;
            entrega.Email = _payload.EmailEntrega;
            entrega.IE = _payload.IEEntrega;
            return _transform.SerializeEntity(entrega);
        }

        /// <summary>
        /// Export data is emitted only for NF-e and only when the payload carries an `exporta`
        /// object.
        /// </summary>
        public XElement GenerateExportaTag()
        {
            if (_payload.IdProduto != TipoProduto.NFe.ToIntValue())
            {
                return null;
            }
            if (_payload.exporta == null)
            {
                return null;
            }
            exporta obj = new exporta
            {
                UFSaidaPais = _payload.exporta.UFSaidaPais,
                xLocExporta = _payload.exporta.xLocExporta,
                xLocDespacho = (_payload.exporta.xLocDespacho.IsNullOrEmpty() ? null : _payload.exporta.xLocDespacho)
            };
            return _transform.SerializeEntity(obj);
        }

        /// <summary>
        /// `keyNF` must be at least 44 characters long. `cNF` is the 8 characters at index 35 to
        /// 42, and `cDV` is the single character at index 43, which `Convert.ToByte` must be able
        /// to parse as a number.
        /// </summary>
        public XElement GenerateIdeTag(string keyNF, SefazEnvironment enviromentType)
        {
            string cNF = keyNF.Substring(35, 8);
            string cDV = keyNF.Substring(43, 1);
            int? cMunFGIBS = null;
            string tpNFDebito = null;
            string tpNFCredito = null;
            GCompraGov gCompraGov = null;
            gPagAntecipado gPagAntecipado = null;
            // The IBS municipality, debit and credit note types and the purchase groups are filled
            // only when `UtilizaNT2025_002` is set; otherwise they stay null. Note types are
            // padded to two characters, so "1" becomes "01".
            if (_configurationXml.UtilizaNT2025_002)
            {
                cMunFGIBS = _payload.cMunFGIBS;
                tpNFDebito = _payload.TpNFDebito?.PadLeft(2, '0');
                tpNFCredito = _payload.TpNFCredito?.PadLeft(2, '0');
                gCompraGov = GetDetgCompraGov();
                gPagAntecipado = GetDetgPagAntecipado();
            }
            string tipoDocumento = ((_payload.IdProduto == TipoProduto.NFe.ToIntValue()) ? "NF-e" : "NFC-e");
            ide ide = new ide
            {
                cUF = (byte)(UfCode)Enum.Parse(typeof(UfCode), _dataEmissor.Pessoa.Endereco.UF),
                cNF = cNF,
                mod = Convert.ToByte((_payload.IdProduto == TipoProduto.NFe.ToIntValue()) ? CommonConsts.ModeloNFe : CommonConsts.ModeloNFCe),
                natOp = _payload.natOp.Trim(),
                nNF = _payload.nNF,
                serie = _payload.serie,
                dhEmi = _payload.dhEmi,
                dhSaiEnt = (((_payload.IdProduto == TipoProduto.NFe.ToIntValue()) && !string.IsNullOrWhiteSpace(_payload.dhSaiEnt)) ? _payload.dhSaiEnt : null),
                tpNF = (_payload.tpNF ?? TpNFSaida),
                idDest = ((_payload.IdProduto == TipoProduto.NFe.ToIntValue() && _payload.idDest != 0) ? Convert.ToByte(_payload.idDest) : Convert.ToByte(1)),
                cMunFG = _dataEmissor.Pessoa.Endereco.CodigoIBGEMunicipio,
                cMunFGIBS = cMunFGIBS,
                tpImp = _payload.tpImp,
                tpEmis = _payload.tpEmis,
                cDV = Convert.ToByte(cDV),
                tpAmb = Convert.ToByte(enviromentType),
                TpNFCredito = tpNFCredito,
                TpNFDebito = tpNFDebito,
                GCompraGov = gCompraGov,
                gPagAntecipado = gPagAntecipado,
                finNFe = _payload.finNFe,
                indFinal = 1,
                indPres = _payload.IndPres,
                procEmi = 0,
                verProc = $"{tipoDocumento} {_appBuildVersion}"
            };
            // The expected delivery date needs all three conditions: NF-e, a non-blank value, and
            // the `UtilizaNT2025_002_v1_30` flag.
            if (_payload.IdProduto == TipoProduto.NFe.ToIntValue() && !string.IsNullOrWhiteSpace(_payload.dPrevEntrega) && _configurationXml.UtilizaNT2025_002_v1_30)
            {
                ide.dPrevEntrega = _payload.dPrevEntrega;
            }
            if (_payload.indIntermed.HasValue)
            {
                ide.indIntermed = _payload.indIntermed.Value.ToString();
            }
            // `verProc` is cut to 20 characters. The prefix "NFC-e " uses 6 of them, so only the
            // first 14 characters of `_appBuildVersion` survive.
            ide.verProc = ((ide.verProc.Length > 20) ? ide.verProc.Substring(0, 20) : ide.verProc);
            ide.dhCont = _transform.FormataValor(_payload.dhCont);
            ide.xJust = _transform.FormataValor(_payload.xJust)?.Trim();
            return _transform.SerializeEntity(ide);
        }

        /// <summary>
        /// Returns null whenever `infCpl` is blank, even if fisco text, observations or process
        /// references exist. Child elements appear in the order they are added below.
        /// </summary>
        public XElement GenerateInfAdicTag()
        {
            if (string.IsNullOrWhiteSpace(_payload.infCpl))
            {
                return null;
            }
            string infCpl = _payload.infCpl.Trim();
            // Side effect: the trimmed, accent-free text is stored back into `_payload.infCpl`, so
            // later readers of the payload see the cleaned value.
            _payload.infCpl = infCpl.RemoveAccents();
            XElement infAdic = new XElement(CommonConsts.NameSpaceSchemaNFCe + "infAdic");
            if (!string.IsNullOrWhiteSpace(_payload.infAdFisco))
            {
                infAdic.Add(new XElement(CommonConsts.NameSpaceSchemaNFCe + "infAdFisco", _payload.infAdFisco.Trim()));
            }
            infAdic.Add(new XElement(CommonConsts.NameSpaceSchemaNFCe + "infCpl", _payload.infCpl.Trim()));
            int contador = 0;
            // The counter is incremented before the check, so at most 10 `obsCont` entries are
            // written. With 12 items, items 11 and 12 are dropped.
            foreach (ObsContPayload item in _payload.ObsContList.EmptyIfNull())
            {
                contador++;
                if (contador > 10)
                {
                    break;
                }
                XElement content = new XElement(CommonConsts.NameSpaceSchemaNFCe + "obsCont", new XAttribute("xCampo", item.XCampo), new XElement(CommonConsts.NameSpaceSchemaNFCe + "xTexto", item.XTexto));
                infAdic.Add(content);
            }
            // The counter is reset so `obsFisco` gets its own limit of 10, separate from the
            // `obsCont` count.
            contador = 0;
            foreach (ObsFiscoPayload obsFisco in _payload.ObsFiscoList.EmptyIfNull())
            {
                contador++;
                if (contador > 10)
                {
                    break;
                }
                XElement obsFiscoElement = new XElement(CommonConsts.NameSpaceSchemaNFCe + "obsFisco", new XAttribute("xCampo", obsFisco.XCampo), new XElement(CommonConsts.NameSpaceSchemaNFCe + "xTexto", obsFisco.XTexto));
                infAdic.Add(obsFiscoElement);
            }
            // Process references are capped at 100 with the same count-then-check pattern.
            contador = 0;
            foreach (ProcRefPayload procRefPayload in _payload.ProcRefList.EmptyIfNull())
            {
                contador++;
                if (contador > 100)
                {
                    break;
                }
                ProcRef procRef = new ProcRef
                {
                    nProc = procRefPayload.NProc,
                    indProc = procRefPayload.IndProc
                };
                // `tpAto` is set only when `UtilizaNT2021_004` is on, padded to two characters. A
                // null `TpAto` stays null.
                if (_configurationXml.UtilizaNT2021_004)
                {
                    procRef.tpAto = procRefPayload.TpAto?.PadLeft(2, '0');
                }
                XElement procRefElement = _transform.SerializeEntity(procRef);
                infAdic.Add(procRefElement);
            }
            return infAdic;
        }

        public XElement GenerateinfIntermedTag()
        {
            if (_payload.infIntermed == null)
            {
                return null;
            }
            // Returns null when both the CNPJ and the intermediary's registration id are blank. A
            // present but empty `infIntermed` object therefore produces no group.
            if (string.IsNullOrWhiteSpace(_payload.infIntermed.CNPJ) && string.IsNullOrWhiteSpace(_payload.infIntermed.idCadIntTran))
            {
                return null;
            }
            infIntermed infIntermed = new infIntermed
            {
                CNPJ = (string.IsNullOrWhiteSpace(_payload.infIntermed.CNPJ) ? null : _payload.infIntermed.CNPJ.Trim()),
                idCadIntTran = (string.IsNullOrWhiteSpace(_payload.infIntermed.idCadIntTran) ? null : _payload.infIntermed.idCadIntTran.Trim())
            };
            return _transform.SerializeEntity(infIntermed);
        }

        /// <summary>
        /// Returns null when there is no solution or no technical responsible. The CSRT fields are
        /// added only when a CSRT exists for the given UF.
        /// </summary>
        public XElement GenerateInfRespTec(SolucaoCacheValue solucao, string chaveNota, string siglaUF)
        {
            if (solucao?.ResponsavelTecnico == null)
            {
                return null;
            }
            InfRespTec infRespTec = new InfRespTec
            {
                Cnpj = solucao.ResponsavelTecnico.CnpjCpf,
                Contato = solucao.ResponsavelTecnico.Contato,
                Email = solucao.ResponsavelTecnico.Email,
                Fone = solucao.ResponsavelTecnico.Fone
            };
            ICollection<DadosCsrt> csrtList = solucao.CsrtList;
            // Only the first CSRT entry whose `Uf` equals `siglaUF` is used, compared by ordinary
            // string equality.
            DadosCsrt dadosCsrt = ((csrtList != null) ? csrtList.FirstOrDefault((DadosCsrt x) => x.Uf == siglaUF) : null);
            if (!string.IsNullOrEmpty(dadosCsrt?.Csrt))
            {
                infRespTec.HashCsrt = GenerateHashCsrt(dadosCsrt.Csrt, chaveNota);
                // The CSRT id is left-padded to two characters, so "1" becomes "01".
                infRespTec.IdCsrt = dadosCsrt.IdSefaz?.PadLeft(2, '0');
            }
            return _transform.SerializeEntity(infRespTec);
        }

        /// <summary>
        /// Always returns the container element. It is empty for non-NF-e products, and `NFrefList`
        /// is read only for NF-e, where it must be non-null.
        /// </summary>
        public XElement GenerateNFrefTag()
        {
            XElement xElement = new XElement(CommonConsts.NameSpaceSchemaNFCe + "NFrefsss");
            if (_payload.IdProduto != TipoProduto.NFe.ToIntValue())
            {
                return xElement;
            }
            foreach (NFrefPayload nFref in _payload.NFrefList)
            {
                XElement content = CreateNFrefElement(nFref);
                // Entries for which `CreateNFrefElement` returns null are skipped, so the
                // container may end up empty.
                if (content != null)
                {
                    xElement.Add(content);
                }
            }
            return xElement;
        }

        /// <summary>
        /// Returns a `pgto` element that is empty when the payment list is null or has no items.
        /// </summary>
        public XElement GeneratePgtoTag()
        {
            XElement xElement = new XElement(CommonConsts.NameSpaceSchemaNFCe + "pgto");
            foreach (PagNFCePayload item in _payload.PagNFCeList.EmptyIfNull())
            {
                // The payment code is padded to two digits (3 becomes "03"), the value is
                // formatted with 2 decimals, and the card administrator code is padded to three
                // characters ("1" becomes "001").
                MeioPagamento meioPagamento = new MeioPagamento
                {
                    CodigoMP = item.TPag.ToString().PadLeft(2, '0'),
                    ValorMP = _transform.FormataValor(item.VPag, 2),
                    CodigoAdmC = item.CAdmC?.PadLeft(3, '0')
                };
                XElement content = _transform.SerializeEntity(meioPagamento);
                xElement.Add(content);
            }
            return xElement;
        }

        /// <summary>
        /// Unlike delivery, pickup is not compared with the issuer's address: any non-blank pickup
        /// street produces the group.
        /// </summary>
        public XElement GenerateRetiradaTag()
        {
            if (string.IsNullOrWhiteSpace(_payload.xLgrRetirada))
            {
                return null;
            }
            Retirada retirada = new Retirada
            {
                Cnpj = _payload.CNPJRetirada,
                Cpf = _payload.CPFRetirada,
                Nome = _payload.xNomeRetirada,
                Logradouro = _transform.FormataValor(_payload.xLgrRetirada),
                Numero = _payload.nroRetirada,
                Complemento = _transform.FormataValor(_payload.xCplRetirada),
                Bairro = _transform.FormataValor(_payload.xBairroRetirada),
                Municipio = _transform.FormataValor(_payload.xMunRetirada)
            };
            // A missing or non-positive pickup municipality code becomes the number 0.
            retirada.CodigoMunicipio = _payload.cMunRetirada > 0 ? Convert.ToInt32(_payload.cMunRetirada) : 0;
            retirada.Uf = _payload.xUFRetirada;
            retirada.Cep = _payload.CEPRetirada;
            retirada.CodigoPais = _payload.cPaisRetirada;
            retirada.Pais = _payload.xPaisRetirada;
            retirada.Fone = _payload.foneRetirada;
            retirada.Email = _payload.EmailRetirada;
            retirada.IE = _payload.IERetirada;
            return _transform.SerializeEntity(retirada);
        }

        public XElement GenerateTagAvulsa()
        {
            // Emitted only for NF-e that carry an `avulsa` object.
            if (_payload.IdProduto != TipoProduto.NFe.ToIntValue() || _payload.avulsa == null)
            {
                return null;
            }
            avulsa avulsa = new avulsa
            {
                Cnpj = _payload.avulsa.CNPJ,
                OrgaoEmitente = _payload.avulsa.xOrgao,
                Matricula = _payload.avulsa.matr,
                Agente = _payload.avulsa.xAgente
            };
            // The phone is reduced to digits by `SomenteNumeros`, and it becomes null when nothing
            // remains after that.
            avulsa.Fone = (SomenteNumeros(_payload.avulsa.fone).IsNullOrEmpty() ? null : SomenteNumeros(_payload.avulsa.fone));
            avulsa.Uf = _payload.avulsa.UF;
            avulsa.NumeroDocumentoArreecadacaoReceita = (_payload.avulsa.nDAR.IsNullOrEmpty() ? null : _payload.avulsa.nDAR);
            DateTime? dEmi = _payload.avulsa.dEmi;
            // Dates are written as year-month-day text, for example 2024-03-05. A null date leaves
            // the field null.
            avulsa.DataEmissao = dEmi?.ToString("yyyy-MM-dd");
            avulsa.ValorDocumentoArreecadacaoReceita = _transform.FormataValor(_payload.avulsa.vDAR, 2);
            avulsa.ReparticaoFiscalEmitente = _payload.avulsa.repEmi;
            DateTime? dPag = _payload.avulsa.dPag;
            avulsa.DataPagamento = dPag?.ToString("yyyy-MM-dd");
            return _transform.SerializeEntity(avulsa);
        }
    }
}
