using System.Collections.Generic;

namespace Client.Common.External.Model
{
    /// <summary>
    /// DE-PARA
    /// https://ncfe.sefaz.rs.gov.br/ta_Layout_Obten_Numero/index.jsp
    /// </summary>
    public class RetornoNotasRange
    {
        /// <summary>
        /// Código numérico do status da Nota Fiscal
        /// 1-Autorizada
        /// 2-Cancelada
        /// 3-Denegada
        /// 4-Inutilizada
        /// </summary>
        public string cod_status { get; set; }
        /// <summary>
        /// Autorizada
        /// Cancelada
        /// Denegada
        /// Inutilizada
        /// </summary>
        public string descr_status { get; set; }
        /// <summary>
        /// EVO: lxStatusNota
        /// 0-PendHomolog
        /// 1-Autorizada
        /// 2-Cancelada
        /// 3-Inutilizada
        /// 4-Denegada
        /// 5-Pendente
        /// 6-PendCancHomolog
        /// 7-PendInutilizacaoHomolog
        /// 8-ErroCancelamento
        /// 9-ErroInutilizacao
        /// 10-ErroEmissao
        /// 11-ErroInutilizacao
        /// 12-ErroCancelamento
        /// 13-EmCancelamento
        /// 14-LoteEnviado
        /// 15-Contingencia
        /// 16-PendCancContingencia
        /// 17-Aguardando autorização SEFAZ
        /// 18-Aguardando cancelamento
        /// 19-Erro tecnico/Lote nao processado
        /// </summary>
        public int lxStatusNota { get; set; }
        /// <summary>
        /// Número da NF
        /// </summary>
        public long numeroNF { get; set; }
        /// <summary>
        /// Série da NF
        /// </summary>
        public string serieNF { get; set; }
    }
    /// <summary>
    /// DE-PARA
    /// https://ncfe.sefaz.rs.gov.br/ta_Layout_Obten_Numero/index.jsp
    /// </summary>
    public class RetornoNotasRangeStatus
    {        
        /// <summary>
        /// Retorno da consulta com relação as notas utilizadas.
        /// </summary>
        public IList<RetornoNotasRange> RetornoNotasRangeJson { get; set; }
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
        /// E5 - Erro que pode ser devido a má formação do JSON ou valores configurados indevidamente
        /// E6 - Erro de modelo inválido
        /// E7 - Erro de série inválida
        /// E8 - CNPJ inválido, diferente de 14 digítos ou contendo máscara
        /// E9 - Erro de formato de datas inválido
        /// E24 - Acesso não autorizado – CNPJ de consulta diferente da consultante
        /// E25 - Não existem notas para serem retornadas
        /// E20 - Erro interno
        /// </summary>
        public string Status_Descricao { get; set; }
    }
}
