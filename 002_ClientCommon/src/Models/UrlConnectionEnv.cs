/*
 * Environment choice, production as 1 and homologation as 2, with Portuguese display labels from
 * DataAnnotations Display attributes. The English aliases carry no attribute of their own.
 */
using System.ComponentModel.DataAnnotations;

namespace Client.Common.Models
{
    public enum UrlConnectionEnv
    {
        [Display(Name = "Produção")]
        Producao = 1,
        [Display(Name = "Homologação")]
        Homologacao = 2,
        Production = Producao,
        Homolog = Homologacao,
        Homologation = Homologacao
    }
}
