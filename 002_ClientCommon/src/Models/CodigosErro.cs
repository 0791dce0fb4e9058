using System.ComponentModel;

namespace Client.Common.Models
{
    /// <summary>
    /// Error codes returned to callers, each with its user message in a Description attribute. The
    /// numeric values are not contiguous, so never renumber or reuse a value: callers and stored
    /// records may depend on the number, not the name.
    /// </summary>
    public enum CodigosErro
    {
        /// <summary>
        /// Zero is also the default of an uninitialised CodigosErro, so an unset field reads as
        /// this code.
        /// </summary>
        [Description("Erro Inexperado")]
        ErroInexperado = 0,
        [Description("Não foi possível deserializar o conteúdo do json. Verifique o content-type da sua requisição.")]
        DadosJsonNulo = 1,
        [Description("Xml não informado ou com formato inválido.")]
        XmlNaoInformado = 2,
        [Description("Emissor não está cadastrado no Client.")]
        EmissorNaoExiste = 3,
        [Description("Url de Comunicação não cadastrada no Client.")]
        UrlComunicacaoNaoExiste = 4,
        /// <summary>
        /// Messages containing {0} or {1} are format templates; the caller must supply that many
        /// arguments to string.Format or the placeholder shows through or a FormatException is
        /// raised.
        /// </summary>
        [Description("O serviço de emissão do Cupom Fiscal Eletrônico está indisponível. {0}")]
        ErroComunicacaoMid = 5,
        [Description("Nota não encontrada no Client.")]
        NotaNaoEncontradaClient = 6,
        [Description("Chave não informada.")]
        ChavedaNFNaoInformada = 7,
        [Description("Não existem dados para a autorização na Nuvem.")]
        DadosAutorizacaoNaoExistem = 8,
        [Description("O Integrador não gerou uma resposta para a requisição. Tente novamente ou mais tarde. {0}")]
        SemRetornoDoIntegrador = 9,
        /// <summary>
        /// The {0} placeholder carries the identifier the user needs to recover the transaction, so
        /// it must not be left empty.
        /// </summary>
        [Description("O Integrador não conseguiu se comunicar com a Sefaz. Para recuperar os dados da transação utilize o ID {0}.")]
        IntegradorSemComunicacaoSefaz = 10,
        [Description("O ID referência {0} informado não existe!")]
        IdReferenciaClientNaoInformado = 11,
        [Description("O valor de pagamento informado não bate com o valor recebido pela Sefaz.")]
        ValorInformadoNaoBateComValidador = 12,
        [Description("Não foram informados os seguintes parametros obrigatórios: {0}")]
        ParametrosNaoInformados = 13,
        [Description("A chave acesso validador não foi cadastrada na Nuvem para esse Cnpj.")]
        ChaveAcessoValidadorNaoInformado = 14,
        [Description("Nota incluída para contingência no Client.")]
        NotaIncluidaParaContingencia = 15,
        [Description("O Cnpj informado nos dados da venda não confere com o Cnpj das etapas anteriores. Cnpj {0}.")]
        CnpjDiferenteDasEtapasIniciais = 16,
        [Description("A etapa da requisição não é uma etapa de pagamento de cartão.")]
        EtapaRequisicaoNaoEhPagamento = 17,
        /// <summary>
        /// Two placeholders: {0} is the requested ID and {1} the ID of the record already
        /// generated.
        /// </summary>
        [Description("Já foi gerado uma validação de pagamento para o ID {0}. O registro gerado é o ID {1}.")]
        ValidacaoPagamentoJaGeradoParaEnviarPagamento = 18,
        [Description("Não é permitida a utilização do Integrador via rede")]
        MFEViaRede = 19,
        /// <summary>
        /// Split literals are joined at compile time into one Description string.
        /// </summary>
        [Description("Nota em processo incompleto. Houve uma falha de comunicação e o Client não conseguiu obter retorno " +
            "para esta nota. Aguarde que esta nota será automaticamente cancelada ou o número inutilizado.")]
        ProcessoIncompleto = 20,
        [Description("Nota em processo incompleto. Aguarde que esta nota será automaticamente cancelada " +
            "ou o número inutilizado.")]
        NotaEmProcessoIncompleto = 21,
        [Description("Usuário ou senha incorretos.")]
        UsuarioSenhaInvalidos = 22,
        /// <summary>
        /// Values 23 to 33 are unused, so this code jumps from 22 to 34.
        /// </summary>
        [Description("Nota aguardando envio de contingência para a Nuvem.")]
        NotaAguardandoEnvioContingencia = 34,
        [Description("Client sem comunicação, ative o modo OffLine através do Pdv.")]
        SemAcessoAInternetOffLineDesabilitado = 35,
        [Description("Client está inativo, verifique as configurações do Client no Portal!")]
        ClientInativo = 36,
        [Description("Nota já foi enviada ao Sat.")]
        NotajaEnviadaSat = 37,
        [Description("Opção Inexistente para Sat.")]
        OpcaoInexistenteSat = 38,
        [Description("Cancelamento Agendado.")]
        CancelamentoAgendado = 39,
        [Description("Inutilizacao Agendada.")]
        InutilizacaoAgendada = 40,
        [Description("Consulta realizada com Sucesso.")]
        ConsultaSucesso = 41,
        [Description("Erro de Comunicação com o Sat. {0}")]
        ErroComunicacaoSat = 42,
        [Description("Número de Caixa não informado")]
        CaixaNaoInformado = 43,
        [Description("Protocolo não informado")]
        ProtocoloNaoInformado = 44,
        [Description("Não foi encontrada nota de Autorização")]
        FaltaNotaAutorizacao = 45,
        [Description("Protocolo inexistente {0}")]
        ProtocoloInexistente = 46,
        [Description("Nota em Processamento em outra Thread. {0}")]
        NotaEmProcessamento = 47,
        [Description("Falha ao obter configurações")]
        SettingsFailure = 48,
        [Description("Tipo de Produto Inválido")]
        TipoProdutoInvalido = 49,
        [Description("Informação inválida. {0}")]
        InformacaoInvalida = 61,
        [Description("Uf não permite Notas de Serviço.")]
        NaoPermiteServico = 65,
        [Description("Carregar novo Cnpj")]
        CarregarNovoCnpj = 66,
        [Description("Opção de API inválida. {0}")]
        OpcaoInvalida = 67,
        [Description("Xml gerado com sucesso")]
        XmlGeradoComSucesso = 68,
        [Description("Erro ao gerar o Xml {0}")]
        XmlNaoGerado = 69,
        [Description("Certificado não Cadastrado para emissão em contingência")]
        CertificadoNaoCadastrado = 70,
        [Description("Contingência não Permitida {0}")]
        ContingenciaNaoPermitida = 71,
        [Description("Xml integrado com sucesso")]
        ProcessamentoOK = 72,
        [Description("Houve erro na integração do Xml. {0}")]
        ProcessamentoFalha = 73,
        [Description("Não é possível cancelar esta nota no momento. {0}")]
        NaoePossivelCancelar = 88,
        [Description("Rejeição: A faixa inicial é maior que a faixa final")]
        FaixaInutilizacao = 224,
        [Description("Rejeição: Falha no schema Xml {0}")]
        FalhaSchema = 225,
        [Description("Data/hora de emissão atrasada {0}")]
        DataEmissaoAtrasadaOld = 704,
        /// <summary>
        /// Values 1000 and 2000 are reserved for unit tests.
        /// </summary>
        [Description("Apenas para teste unitário 1000")]
        CodStatusTesteUnitario1000 = 1000,
        [Description("O CNPJ está inativo para emissão")]
        CodStatusEmissorInativo = 1002,
        [Description("Nota já Autorizada.")]
        CodStatusNotaJaAutorizada = 1009,
        [Description("O produto não está vinculado para este CNPJ.")]
        ProdutoNaoVinculado = 1010,
        [Description("O produto vinculado a este CNPJ está inativo.")]
        ProdutoInativo = 1011,
        /// <summary>
        /// Several codes come in pairs, the second being the first plus 1000 or 2000 (15 and 1015,
        /// 225 and 2225, 704 and 2704); keep the two members of a pair distinct when adding codes.
        /// </summary>
        [Description("Nota Incluída para Contingência.")]
        CodStatusNotaIncluidaParaContingencia = 1015,
        [Description("O processo de autorização não conseguiu obter retorno. Faça uma consulta da nota para decidir a ação a ser tomada.")]
        CodStatusProcessoIncompleto = 1020,
        [Description("Nota aguardando envio de contingência para o Fiscal Flow.")]
        CodStatusNotaAguardandoEnvioContingencia = 1034,
        [Description("Não existe CSC vinculado ao emissor. Verifique a situação junto à SEFAZ")]
        CodStatusTokenInvalido = 1037,
        [Description("Tipo de Ambiente informado difere do ambiente cadastrado no Terceiro.")]
        CodStatusAmbienteInvalido = 1049,
        [Description("Dados payload inválidos {0}")]
        DadosPayloadInvalidos = 1061,
        [Description("Apenas para teste unitário 2000")]
        CodStatusTesteUnitario2000 = 2000,
        [Description("Rejeição: Falha no Schema XML do lote de NFe")]
        CodStatusFalhaSchema = 2225,
        [Description("Data/hora de emissão atrasada")]
        DataEmissaoAtrasada = 2704
    }
}
