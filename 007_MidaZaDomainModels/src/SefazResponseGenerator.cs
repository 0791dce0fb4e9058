/*
 * Builds Sefaz-style XML reply documents. Each method fills a fixed string.Format template with
 * the environment and state as integer codes, the schema version, the verAplic constant and the
 * current UTC time converted for the state by ToBrasilStateStandardTime. It then parses the result
 * with XDocumentHelper. The templates cover event batch replies for cancellation, authorization
 * batch replies with a given or unknown-error status, and inutilizacao replies.
 * GetSpecificStatusXmlResponseAgendamento chooses between the inutilizacao and cancellation forms
 * by SefazAction, and both of its paths use the unknown-error status.
 */
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Helpers;
using System;
using System.Security;
using System.Xml.Linq;

namespace MidaZa.Domain.Models
{
	public static class SefazResponseGenerator
	{
		/// <summary>
		/// Written into the verAplic element of every template, including the inner infEvento of
		/// the cancellation reply.
		/// </summary>
		private const string verAplic = "fiscal-flow-evo-generator";

		/// <summary>
		/// The outer status is fixed at 128 with its fixed text, while the inner infEvento carries
		/// the unknown-error code and description. schemaVersion, environment and state each fill
		/// two placeholders, one outer and one inner.
		/// </summary>
		private static XDocument XmlResponseCancelamento(string chNfe, SefazEnvironment environment, UfCode uf, string schemaVersion)
		{
			var standardTimeForUf = DateTimeExtensions.ToBrasilStateStandardTime(DateTimeOffset.UtcNow, uf);
			// Any literal brace added to this template must be doubled as {{ or }}, or
			// string.Format throws FormatException. The placeholders run from {0} to {11} and
			// match the argument order.
			var xmlResponse = string.Format(@"<retEnvEvento versao='{0}' xmlns='http://www.portalfiscal.inf.br/nfe'>
									<idLote>000001469089792</idLote>
									<tpAmb>{1}</tpAmb>
									<verAplic>{2}</verAplic>
									<cOrgao>{3}</cOrgao>
									<cStat>128</cStat>
									<xMotivo>Lote de Evento Processado</xMotivo>
									<retEvento versao='{4}'>
										<infEvento>
											<tpAmb>{5}</tpAmb>
											<verAplic>{6}</verAplic>
											<cOrgao>{7}</cOrgao>
											<cStat>{8}</cStat>
											<xMotivo>{9}</xMotivo>
											<chNFe>{10}</chNFe>
											<tpEvento>110111</tpEvento>
											<nSeqEvento>1</nSeqEvento>
											<dhRegEvento>{11}</dhRegEvento>
										</infEvento>
									</retEvento>
								</retEnvEvento>", schemaVersion, (int)environment, verAplic, (int)uf, schemaVersion, (int)environment, verAplic, (int)uf, CommonConsts.UnknowErrorStatusCode, CommonConsts.UnknowErrorDescrStatus, chNfe, standardTimeForUf.ToStandardFormat());

			return XDocumentHelper.Parse(xmlResponse);
		}

		/// <summary>
		/// Reply for an authorization batch with the caller's code and description. The description
		/// goes through SecurityElement.Escape, so "A &amp; B" becomes "A &amp;amp; B" and the
		/// document still parses.
		/// </summary>
		public static XDocument GetSpecificStatusXmlResponse(
			string codStatus,
			string descrStatus,
			SefazEnvironment environment,
			UfCode uf,
			string schemaVersion
		)
		{
			// The time is read once per call from DateTimeOffset.UtcNow and shifted for the state,
			// so dhRecbto marks when the reply was generated.
			var standardTimeForUf = DateTimeExtensions.ToBrasilStateStandardTime(DateTimeOffset.UtcNow, uf);
			var xmlResponse = string.Format(@"
                <retEnviNFe versao='{0}' xmlns='http://www.portalfiscal.inf.br/nfe' xmlns:ns0='http://www.w3.org/2000/09/xmldsig#'>
	                <tpAmb>{1}</tpAmb>
	                <verAplic>{2}</verAplic>
	                <cStat>{3}</cStat>
	                <xMotivo>{4}</xMotivo>
	                <cUF>{5}</cUF>
	                <dhRecbto>{6}</dhRecbto>
                </retEnviNFe>", schemaVersion, (int)environment, verAplic, codStatus, SecurityElement.Escape(descrStatus), (int)uf, standardTimeForUf.ToStandardFormat());

			return XDocumentHelper.Parse(xmlResponse);
		}

		public static XDocument GetSpecificStatusXmlResponseAgendamento(
			string cnpj,
			string chNfe,
			SefazEnvironment environment,
			UfCode uf,
			string schemaVersion,
			SefazAction sefazAction)
		{
			// Inutilizacao uses cnpj and ignores chNfe. Every other action, not only cancellation,
			// gets the cancellation reply, which uses chNfe and ignores cnpj.
			if (sefazAction == SefazAction.Inutilizacao)
			{
				return GetXmlResponseInutilizacao(cnpj, CommonConsts.UnknowErrorStatusCode, CommonConsts.UnknowErrorDescrStatus, environment, uf, schemaVersion);
			}
			else
			{
				return XmlResponseCancelamento(chNfe, environment, uf, schemaVersion);
			}
		}

		/// <summary>
		/// Same retEnviNFe shape as GetSpecificStatusXmlResponse, but the code and description come
		/// from the unknown-error constants.
		/// </summary>
		public static XDocument GetUnknowStatusXmlResponse(
			SefazEnvironment environment,
			UfCode uf,
			string schemaVersion
		)
		{
			var standardTimeForUf = DateTimeExtensions.ToBrasilStateStandardTime(DateTimeOffset.UtcNow, uf);

			var xmlResponse = string.Format(@"
                <retEnviNFe versao='{0}' xmlns='http://www.portalfiscal.inf.br/nfe' xmlns:ns0='http://www.w3.org/2000/09/xmldsig#'>
	                <tpAmb>{1}</tpAmb>
	                <verAplic>{2}</verAplic>
	                <cStat>{3}</cStat>
	                <xMotivo>{4}</xMotivo>
	                <cUF>{5}</cUF>
	                <dhRecbto>{6}</dhRecbto>
                </retEnviNFe>", schemaVersion, (int)environment, verAplic, CommonConsts.UnknowErrorStatusCode, CommonConsts.UnknowErrorDescrStatus, (int)uf, standardTimeForUf.ToStandardFormat());

			return XDocumentHelper.Parse(xmlResponse);
		}

		public static XDocument GetXmlResponseInutilizacao(
			string cnpj,
			string codStatus,
			string descrStatus,
			SefazEnvironment environment,
			UfCode uf,
			string schemaVersion
		)
		{
			// A null, empty or whitespace code replaces both fields, including a description the
			// caller passed. For example, codStatus " " with descrStatus "x" yields the
			// unknown-error code and its constant description.
			if (string.IsNullOrWhiteSpace(codStatus))
			{
				codStatus = CommonConsts.UnknowErrorStatusCode;
				descrStatus = CommonConsts.UnknowErrorDescrStatus;
			}
			var standardTimeForUf = DateTimeExtensions.ToBrasilStateStandardTime(DateTimeOffset.UtcNow, uf);
			// The mod element is fixed in the template, so every inutilizacao reply reports the
			// same model value.
			var xmlResponse = string.Format(@"<retInutNFe versao='{0}' xmlns='http://www.portalfiscal.inf.br/nfe'>
	                                 <infInut>
		                                 <tpAmb>{1}</tpAmb>
		                                 <verAplic>{2}</verAplic>
		                                 <cStat>{3}</cStat>
		                                 <xMotivo>{4}</xMotivo>
		                                 <cUF>{5}</cUF>
		                                 <CNPJ>{6}</CNPJ>
		                                 <mod>65</mod>
		                                 <dhRecbto>{7}</dhRecbto>
	                                 </infInut>
                                 </retInutNFe>",
					schemaVersion,
					(int)environment,
					verAplic,
					codStatus,
					SecurityElement.Escape(descrStatus),
					(int)uf,
					cnpj,
					standardTimeForUf.ToStandardFormat());

			return XDocumentHelper.Parse(xmlResponse);
		}
	}
}
