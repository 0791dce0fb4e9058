/*
 * Mutable request model filled by JSON deserialization, holding no logic beyond a few getters. The
 * getters turn a blank key and CNPJ into null, give the number and series as long and string, and
 * cast the emission type from a byte. Items are held behind IItemNFCe, so each serializer needs
 * its own converter to read them. DadosCfe derives from this class, so any change here reaches
 * that request too.
 */
using MidaZa.Domain.Helpers;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Interfaces.Calculos;
using MidaZa.Domain.Interfaces.RequestPayload;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

/// <summary>
/// Document (NFC-e, and the NF-e and CF-e requests built on it) that the point of sale asks to be
/// authorized.
/// </summary>
[ExcludeFromCodeCoverage]
public class DadosNFCe : DadosBase, ICustomData, IDadosNFCeCalculator
{
    /// <summary>
    /// No property carries a JSON name attribute, so each binds under its own name unless
    /// serializer settings say otherwise. Renaming one changes the payload it accepts.
    /// </summary>
    public AgropecuarioPayload Agropecuario { get; set; }
    public List<AutXML> AutXMLList { get; set; }
    public Avulsa avulsa { get; set; }
    public string balsa_Transporta { get; set; }
    public string CEP { get; set; }
    public string CEPEntrega { get; set; }
    public string CEPRetirada { get; set; }
    public string chNFe { get; set; }
    /// <summary>
    /// Non-nullable numbers such as cMun, cPais, idDest, nNF and serie read 0 when missing from the
    /// payload. Only the nullable ones keep absence distinct from a real value.
    /// </summary>
    public int cMun { get; set; }
    public int? cMunEntrega { get; set; }
    public int? cMunFGIBS { get; set; }
    public int? cMunRetirada { get; set; }
    public string CNPJ { get; set; }
    public string CNPJ_Transporta { get; set; }
    public string CNPJEntrega { get; set; }
    public string CNPJRetirada { get; set; }
    public Compra compra { get; set; }
    public bool? Controle_Retorno_PDV { get; set; }
    public int cPais { get; set; }
    public string cPaisEntrega { get; set; }
    public string cPaisRetirada { get; set; }
    public string CPF_Transporta { get; set; }
    public string CPFEntrega { get; set; }
    public string CPFRetirada { get; set; }
    public string cRegTrib { get; set; }
    public string CRT { get; set; }
    public FaturaPayload DadosFat { get; set; }
    public RetTranspPayload DadosRetTransp { get; set; }
    public VeicTranspPayload DadosVeicTransp { get; set; }
    public string dCompet { get; set; }
    public string dhCont { get; set; }
    public string dhEmi { get; set; }
    public string dhSaiEnt { get; set; }
    public string dPrevEntrega { get; set; }
    public List<DuplicataPayload> DupList { get; set; }
    public string email { get; set; }
    public string EmailEntrega { get; set; }
    public string EmailRetirada { get; set; }
    public ExportaPayload exporta { get; set; }
    /// <summary>
    /// finNFe, IndPres, tipoemissao, tpEmis and tpImp are bytes, so the payload must send 0 to 255
    /// or deserialization fails.
    /// </summary>
    public byte finNFe { get; set; }
    public string fone { get; set; }
    public string foneEntrega { get; set; }
    public string foneRetirada { get; set; }
    public CompraGovPayload GCompraGov { get; set; }
    public PagAntecipadoPayload gPagAntecipado { get; set; }
    public TotalIbsCbs IBSCBSTot { get; set; }
    public string IDCONS { get; set; }
    public int idDest { get; set; }
    public string IE { get; set; }
    public string IE_Transporta { get; set; }
    public string IEEntrega { get; set; }
    public string IERetirada { get; set; }
    public string IM { get; set; }
    public string ImpDestConsumidor { get; set; }
    public string indIEDest { get; set; }
    public int? indIntermed { get; set; }
    public byte IndPres { get; set; }
    public string infAdFisco { get; set; }
    public string infCpl { get; set; }
    public InfIntermedPayload infIntermed { get; set; }
    public TotalIs ISTot { get; set; }
    public string JsonCompactado { get; set; }
    public string modFrete { get; set; }
    public string natOp { get; set; }
    public List<NFrefPayload> NFrefList { get; set; }
    public long nNF { get; set; }
    public string nro { get; set; }
    public string nroEntrega { get; set; }
    public string nroRetirada { get; set; }
    public List<ObsContPayload> ObsContList { get; set; }
    public List<ObsFiscoPayload> ObsFiscoList { get; set; }
    /// <summary>
    /// Lists such as PagNFCeList stay null, not empty, when missing, so readers must check for null
    /// before iterating.
    /// </summary>
    public List<PagNFCePayload> PagNFCeList { get; set; }
    public List<ProcRefPayload> ProcRefList { get; set; }
    public double? qBCMono { get; set; }
    public double? qBCMonoRet { get; set; }
    public double? qBCMonoReten { get; set; }
    public List<ReboquePayload> ReboqueList { get; set; }
    public RetencaoTributosPayload RetencaoTributos { get; set; }
    public int serie { get; set; }
    public byte tipoemissao { get; set; }
    public string TIPOIDCONS { get; set; }
    /// <summary>
    /// Only tpEmis feeds GetTipoEmissao; tipoemissao is a separate field that it never reads.
    /// </summary>
    public byte tpEmis { get; set; }
    public byte tpImp { get; set; }
    public byte? tpNF { get; set; }
    public string TpNFCredito { get; set; }
    public string TpNFDebito { get; set; }
    public string UF { get; set; }
    public string UF_Transporta { get; set; }
    public string vagao_Transporta { get; set; }
    /// <summary>
    /// Amounts are double?, so null means not sent, which is different from 0.0.
    /// </summary>
    public double? vBC { get; set; }
    public double? vBCServ { get; set; }
    public double? vBCST { get; set; }
    public double? vCOFINS { get; set; }
    public double? vCOFINSServ { get; set; }
    public double? vDeducao { get; set; }
    public double? vDesc { get; set; }
    public double? vDescCond { get; set; }
    public double? vDescIncond { get; set; }
    public string versao { get; set; }
    public double? vFCP { get; set; }
    public double? vFCPST { get; set; }
    public double? vFCPSTRet { get; set; }
    public double? vFCPUFDest { get; set; }
    public double? vFrete { get; set; }
    public double? vICMS { get; set; }
    public double? vICMSDeson { get; set; }
    public double? vICMSMono { get; set; }
    public double? vICMSMonoRet { get; set; }
    public double? vICMSMonoReten { get; set; }
    public double? vICMSUFDest { get; set; }
    public double? vICMSUFRemet { get; set; }
    public double? vIPI { get; set; }
    public double? vIPIDevol { get; set; }
    public double? vISS { get; set; }
    public double? vISSRet { get; set; }
    public double? vNF { get; set; }
    public double? VNFTot { get; set; }
    public List<VolPayload> VolList { get; set; }
    public double? vOutro { get; set; }
    public double? vOutroRet { get; set; }
    public double? vPIS { get; set; }
    public double? vPISServ { get; set; }
    public double? vProd { get; set; }
    public double? vSeg { get; set; }
    public double? vServ { get; set; }
    public double? vST { get; set; }
    public double? vTotTrib { get; set; }
    public double? vTroco { get; set; }
    public string xBairro { get; set; }
    public string xBairroEntrega { get; set; }
    public string xBairroRetirada { get; set; }
    public string xCpl { get; set; }
    public string xCplEntrega { get; set; }
    public string xCplRetirada { get; set; }
    public string xEnder_Transporta { get; set; }
    public string xJust { get; set; }
    public string xLgr { get; set; }
    public string xLgrEntrega { get; set; }
    public string xLgrRetirada { get; set; }
    public string xMun { get; set; }
    public string xMun_Transporta { get; set; }
    public string xMunEntrega { get; set; }
    public string xMunRetirada { get; set; }
    public string xNome { get; set; }
    public string xNome_Transporta { get; set; }
    public string xNomeRetirada { get; set; }
    public string xPais { get; set; }
    public string xPaisEntrega { get; set; }
    public string xPaisRetirada { get; set; }
    public string xUFEntrega { get; set; }
    public string xUFRetirada { get; set; }

    /// <summary>
    /// Both attributes are needed because the collection holds an interface that neither
    /// Newtonsoft.Json nor System.Text.Json can create on its own. Each serializer reads only its
    /// own attribute, so the two converters must be kept in step.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(ItemNFCeConverterHelper))]
    [System.Text.Json.Serialization.JsonConverter(typeof(ItemNFCeSystemTextConverterHelper))]
    public ICollection<IItemNFCe> ItemNFCeList { get; set; }

    /// <summary>
    /// The contingency key informed by the point of sale, if any.
    /// </summary>
    public string GetChave() => string.IsNullOrWhiteSpace(chNFe) ? null : chNFe;

    /// <summary>
    /// Same rule as GetChave, applied to CNPJ: '' or '   ' gives null, and '123' is returned as is.
    /// </summary>
    public string GetCnpj() => string.IsNullOrWhiteSpace(CNPJ) ? null : CNPJ;

    /// <summary>
    /// Unlike the two getters above, email is returned raw, so a blank string is passed on as
    /// blank.
    /// </summary>
    public string GetEmail() => email;

    /// <summary>
    /// A payload without nNF yields 0.
    /// </summary>
    public long GetNumeroNota() => nNF;

    /// <summary>
    /// serie is an int, so the series has no zero padding: 1 gives '1', and a missing serie gives
    /// '0'.
    /// </summary>
    public string GetSerie() => serie.ToString();

    /// <summary>
    /// The byte is cast without checking that it names a defined TipoEmissao member, so an
    /// out-of-range value passes through as an unnamed enum value.
    /// </summary>
    public TipoEmissao GetTipoEmissao() => (TipoEmissao)tpEmis;
}
