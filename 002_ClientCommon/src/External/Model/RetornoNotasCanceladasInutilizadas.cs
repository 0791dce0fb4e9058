using System.Collections.Generic;

namespace Client.Common.External.Model
{
    /// <summary>
    /// DE-PARA
    /// https://ncfe.sefaz.rs.gov.br/ta_Layout_Obten_Numero/index.jsp
    /// </summary>
    public class RetornoNotasCanceladasInutilizadasRange
    {
        /// <summary>
        /// Código do Status da Nota Fiscal, que pode ser: 
        /// 1 - Autorizada,
        /// 2 - Cancelada,
        /// 3 - Denegada,
        /// 4 - Inutilizada
        /// </summary>
        public string cod_status { get; set; }
        /// <summary>
        /// Descrição do Status da Nota Fiscal, que pode ser: 
        /// Autorizada,
        /// Cancelada,
        /// Denegada,
        /// Inutilizada
        /// </summary>
        public string descr_status { get; set; }
        /// <summary>
        /// Número da Nota Fiscal Eletrônica 
        /// </summary>
        public long numeroNF { get; set; }
        /// <summary>
        /// Número da Série da Nota Fiscal Eletrônica 
        /// </summary>
        public string serieNF { get; set; }
    }
    /// <summary>
    /// DE-PARA
    /// https://ncfe.sefaz.rs.gov.br/ta_Layout_Obten_Numero/index.jsp
    /// </summary>
    public class RetornoNotasCanceladasInutilizadas
    {
        /// <summary>
        /// Cod_Status:
        /// 4 - Inutilizadas
        /// 2 - Canceladas
        /// </summary>
        public IList<RetornoNotasCanceladasInutilizadasRange> RetornoNotas { get; set; }
        /// <summary>
        /// E5 - Erro que pode ser devido a má formação do JSON ou valores configurados indevidamente
        /// E6 - Erro de modelo inválido
        /// E7 - Erro de série inválida
        /// E8 - CNPJ inválido, diferente de 14 digítos ou contendo máscara
        /// E9 - Erro de formato de datas inválido
        /// E24 - Acesso não autorizado – CNPJ de consulta diferente da consultante
        /// E25 - Não existem notas para serem retornadas
        /// E20 - Erro interno
        /// </summary>
        public string Status { get; set; }
        /// <summary>
        /// Status em extenso.
        /// </summary>
        public string Status_Descricao { get; set; }
    }
}
