/*
 * Settable registration settings for an issuer: email addresses, template, logo bytes, site
 * address, branch type, validator key and several flags.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Config
{
    [ExcludeFromCodeCoverage]
    public class Cadastro
    {
        /// <summary>
        /// These nullable flags let "not set" be told apart from false. Inativo and IndicaPrincipal
        /// are plain bools that default to false.
        /// </summary>
        public bool? AlertaRejeicao { get; set; }
        public string ChaveAcessoValidador { get; set; }
        public string CNPJMatriz { get; set; }
        public DateTime? DataGetEmissores { get; set; }
        public string EmailCC { get; set; }
        public string EmailXmlStatusFinal { get; set; }
        public bool Inativo { get; set; }
        public bool? IndicaNovoAgendamento { get; set; }
        public bool IndicaPrincipal { get; set; }
        public byte[] Logo { get; set; }
        public string MotivoInativacao { get; set; }
        public string TemplateEmail { get; set; }
        public int TipoFilial { get; set; }
        public string URLSite { get; set; }
    }
}
