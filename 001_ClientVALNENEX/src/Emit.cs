/*
 * Maps dbo.emit, the widest entity here, with an identity key, name and address text, tax and
 * regime fields, integer counters, nullable byte flags, key pair text and a logo image. The
 * constructor seeds the byte flags. The unmapped Tipo_Filial_Descricao turns Lx_Tipo_Filial into a
 * name through the nested TipoFilialEmissor enum, so only the values 1, 2 and 3 get a name.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace Client.VALNENEX
{
    [Table("emit", Schema = "dbo")]
    public class Emit
    {
        /// <summary>
        /// A new instance starts with Indica_Usuario_Autenticacao at 1, and Indica_Emissor and
        /// Central_Contingencia are set to 0 explicitly. When EF Core loads a row through this
        /// parameterless constructor, it sets the stored values afterwards, replacing these
        /// defaults.
        /// </summary>
        public Emit()
        {
            Indica_Usuario_Autenticacao = 1;
            // Starts as Retaguarda so Tipo_Filial_Descricao has a name for new rows.
            Lx_Tipo_Filial = (byte)TipoFilialEmissor.Retaguarda;
            Indica_Emissor = 0;
            Central_Contingencia = 0;
        }

        [Column("AssCFe", Order = 30)]
        public int? AssCFe { get; set; }

        [Column("Central_Contingencia", Order = 26)]
        public byte Central_Contingencia { get; set; }

        [Column("CEP", Order = 13)]
        [MaxLength(8)]
        public string CEP { get; set; }

        [Column("CFe", Order = 29)]
        public int CFe { get; set; }

        [Column("ChaveAcessoValidador", Order = 35)]
        [MaxLength(50)]
        public string ChaveAcessoValidador { get; set; }

        [Column("CNPJ", Order = 1)]
        [MaxLength(14)]
        public string CNPJ { get; set; }

        /// <summary>
        /// Precision(1) allows one digit, so a value with more digits does not fit the mapped
        /// column.
        /// </summary>
        [Column("cRegTrib", Order = 16)]
        [Precision(1)]
        public decimal? cRegTrib { get; set; }

        [Column("cRegTribISSQN", Order = 17)]
        [Precision(1)]
        public decimal? cRegTribISSQN { get; set; }

        [Column("dadosEmissor", Order = 4)]
        [MaxLength(99999999)]
        public string dadosEmissor { get; set; }

        /// <summary>
        /// Nullable, and nothing in this class updates it, so it changes only when callers set it.
        /// </summary>
        [Column("dataAlteracao", Order = 25)]
        public DateTime? dataAlteracao { get; set; }

        [Column("Estado_Utiliza_CFe_SAT", Order = 33)]
        public int? Estado_Utiliza_CFe_SAT { get; set; }

        [Column("Id_emissorPrincipal", Order = 19)]
        public int? Id_emissorPrincipal { get; set; }

        /// <summary>
        /// The database assigns this on insert, so it stays 0 on a new instance until the row is
        /// saved.
        /// </summary>
        [Key]
        [Column("Id_emit", Order = 0)]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id_emit { get; set; }

        [Column("IE", Order = 14)]
        [MaxLength(14)]
        public string IE { get; set; }

        [Column("IM", Order = 15)]
        [MaxLength(15)]
        public string IM { get; set; }

        [Column("Indica_Emissor", Order = 7)]
        public byte Indica_Emissor { get; set; }

        [Column("Indica_Usuario_Autenticacao", Order = 5)]
        public byte Indica_Usuario_Autenticacao { get; set; }

        [Column("indRatISSQN", Order = 18)]
        [MaxLength(1)]
        public string indRatISSQN { get; set; }

        [Column("InfoUltimaAtualizacao", Order = 38)]
        [MaxLength(500)]
        public string InfoUltimaAtualizacao { get; set; }

        [Column("Logo_Imagem", Order = 27)]
        public byte[] Logo_Imagem { get; set; }

        [Column("Lx_Tipo_Filial", Order = 6)]
        public byte Lx_Tipo_Filial { get; set; }

        /// <summary>
        /// The int counters NFCe, CFe, NFe and NFe_Entrada are non-nullable and start at 0 on a new
        /// instance.
        /// </summary>
        [Column("NFCe", Order = 28)]
        public int NFCe { get; set; }

        [Column("NFe", Order = 31)]
        public int NFe { get; set; }

        [Column("NFe_Entrada", Order = 32)]
        public int NFe_Entrada { get; set; }

        [Column("nro", Order = 9)]
        [MaxLength(60)]
        public string nro { get; set; }

        /// <summary>
        /// These nullable byte flags, and the ones below, keep an unset null apart from an explicit
        /// 0.
        /// </summary>
        [Column("Permite_CFe_SAT", Order = 23)]
        public byte? Permite_CFe_SAT { get; set; }

        [Column("Permite_Contingencia", Order = 22)]
        public byte? Permite_Contingencia { get; set; }

        [Column("PrivateKey", Order = 36)]
        [MaxLength(1000)]
        public string PrivateKey { get; set; }

        [Column("PublicKey", Order = 37)]
        [MaxLength(1000)]
        public string PublicKey { get; set; }

        [Column("UF", Order = 20)]
        [MaxLength(2)]
        public string UF { get; set; }

        [Column("Utiliza_Integrador_Sefaz", Order = 34)]
        public byte? Utiliza_Integrador_Sefaz { get; set; }

        [Column("UtilizaNovaRegraNT", Order = 24)]
        public byte? UtilizaNovaRegraNT { get; set; }

        [Column("ValidadeCertificado", Order = 21)]
        public DateTime? ValidadeCertificado { get; set; }

        [Column("xBairro", Order = 11)]
        [MaxLength(60)]
        public string xBairro { get; set; }

        [Column("xCpl", Order = 10)]
        [MaxLength(60)]
        public string xCpl { get; set; }

        [Column("xFant", Order = 2)]
        [MaxLength(60)]
        public string xFant { get; set; }

        [Column("xLgr", Order = 8)]
        [MaxLength(60)]
        public string xLgr { get; set; }

        [Column("xMun", Order = 12)]
        [MaxLength(60)]
        public string xMun { get; set; }

        [Column("xNome", Order = 3)]
        [MaxLength(80)]
        public string xNome { get; set; }

        /// <summary>
        /// Not stored. Enum.GetName looks up the byte among the TipoFilialEmissor values, so 2
        /// yields "Loja" and any value with no member, such as 0, yields null.
        /// </summary>
        [NotMapped]
        public string Tipo_Filial_Descricao
        {
            get { return Enum.GetName(typeof(TipoFilialEmissor), Lx_Tipo_Filial); }
        }

        /// <summary>
        /// Lx_Tipo_Filial holds these values as a byte, so a member with a value above 255 could
        /// not round-trip through the column.
        /// </summary>
        public enum TipoFilialEmissor
        {
            Retaguarda = 1,
            Loja = 2,
            eCommerce = 3
        }
    }
}
