/*
 * Maps each client error or status number to a Portuguese message held in a System.ComponentModel
 * Description attribute, which can be read back by reflection from the member's field. Where a
 * message holds {0} or {1}, it is a composite-format string that needs one argument per slot
 * before it is shown. Numbers fall into bands with wide gaps: low codes, a 1000 and 2000 band that
 * echoes some low codes, a 3000 to 5000 band, and a closing block of alias names that add no
 * numbers. A number in a gap, such as 57, still casts to this type but has no name and no
 * description.
 */
using System.ComponentModel;

namespace Client.Common.Models
{
    /// <summary>
    /// No base type is given, so the values are int, and every member has an explicit number.
    /// Members can therefore be reordered freely, but changing a number changes which member a
    /// stored or received int maps to.
    /// </summary>
    public enum CodigosErro
    {
        /// <summary>
        /// 0 is also default(CodigosErro), so a field or variable never assigned reads as
        /// ErroInexperado rather than as a missing code.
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
        /// One-slot message: formatting it with "timeout" gives "...está indisponível. timeout",
        /// and formatting it with no argument at all makes string.Format throw FormatException.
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
        /// The slot sits inside the sentence, so the argument must be the ID alone; the words
        /// around it are fixed.
        /// </summary>
        [Description("O Integrador não conseguiu se comunicar com a Sefaz. Para recuperar os dados da transação utilize o ID {0}.")]
        IntegradorSemComunicacaoSefaz = 10,
        [Description("O ID referência {0} informado não existe!")]
        IdReferenciaClientNaoInformado = 11,
        [Description("O valor de pagamento informado não bate com o valor recebido pela Sefaz.")]
        ValorInformadoNaoBateComValidador = 12,
        /// <summary>
        /// The slot takes the names of the missing parameters, for example "Chave, Série da Nota",
        /// joined by the caller.
        /// </summary>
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
        /// This is the only code here with two slots, so it needs two arguments. ("15", "22") gives
        /// "...para o ID 15. O registro gerado é o ID 22.", while passing one argument makes
        /// string.Format throw FormatException on {1}.
        /// </summary>
        [Description("Já foi gerado uma validação de pagamento para o ID {0}. O registro gerado é o ID {1}.")]
        ValidacaoPagamentoJaGeradoParaEnviarPagamento = 18,
        [Description("Não é permitida a utilização do Integrador via rede")]
        MFEViaRede = 19,
        /// <summary>
        /// The two literals are joined with +, which the compiler folds into one constant string,
        /// as attribute arguments must be constants.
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
        /// Numbering jumps from 22 to 34 here; 23 to 31 are declared further down, and 32 and 33
        /// have no member.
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
        /// <summary>
        /// 61 follows 49 with nothing between, so 50 to 60 cast to unnamed values; 62 to 64 are
        /// likewise empty.
        /// </summary>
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
        /// <summary>
        /// 224 and 225 come after 88 with no members between them.
        /// </summary>
        [Description("Rejeição: A faixa inicial é maior que a faixa final")]
        FaixaInutilizacao = 224,
        [Description("Rejeição: Falha no schema Xml {0}")]
        FalhaSchema = 225,
        /// <summary>
        /// 704 carries a slot, while 2704 below has the same opening words and none, so the two are
        /// not interchangeable when a formatted detail is passed.
        /// </summary>
        [Description("Data/hora de emissão atrasada {0}")]
        DataEmissaoAtrasadaOld = 704,
        /// <summary>
        /// The descriptions mark 1000 and 2000 as codes for unit tests only.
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
        /// 1015 has the same text as 15 apart from capitals, yet the numbers differ, so
        /// NotaIncluidaParaContingencia == CodStatusNotaIncluidaParaContingencia is false. 1034 and
        /// 34 differ only in their final words.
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
        DataEmissaoAtrasada = 2704,
        /// <summary>
        /// Codes 23 to 31 and from 98 up were added for the callers; codes below 100 also go to the local
        /// status table (see the status-table load).
        /// </summary>
        [Description("O serviço da Nuvem está indisponível.")]
        MidIndisponivel = 23,
        /// <summary>
        /// Erro024 and Erro031 are real members with their own numbers, unlike the Erro005-style
        /// names in the alias block, which only point at other codes.
        /// </summary>
        [Description("Não foi possível concluir a operação. {0}")]
        Erro024 = 24,
        [Description("Serviço da Sefaz indisponível.")]
        SefazIndisponivel = 25,
        [Description("Serviço da Sefaz indisponível: tempo de resposta esgotado.")]
        SefazIndisponivelTempo = 26,
        [Description("Serviço da Sefaz indisponível: falha no schema.")]
        SefazIndisponivelSchema = 27,
        [Description("Certificado A1 do emissor não encontrado.")]
        CertificadoA1Ausente = 28,
        [Description("Nota em duplicidade na Nuvem.")]
        RetornoMIDDuplicidade = 29,
        [Description("Consulta à Sefaz repetida em intervalo curto. Aguarde para consultar novamente.")]
        RedundanciaConsultaSefaz = 30,
        [Description("Existem notas anteriores pendentes de envio. {0}")]
        Erro031 = 31,
        /// <summary>
        /// 98 and 99 sit between the band ending at 31 and ERROR at 100, which starts an unbroken
        /// run of members up to 142.
        /// </summary>
        [Description("Erro desconhecido.")]
        Desconhecido = 98,
        [Description("Tipo de emissão não permitido. {0}")]
        Retorno99 = 99,
        /// <summary>
        /// The whole message is the argument: formatting with "Sem papel" yields just "Sem papel",
        /// and with an empty string the message is empty. 142 below works the same way.
        /// </summary>
        [Description("{0}")]
        ERROR = 100,
        [Description("Exceção no processamento. {0}")]
        Exception = 101,
        [Description("Erro interno no processamento. {0}")]
        ExceptionInterno = 102,
        [Description("Erro interno da API. {0}")]
        ErroInternoApi = 103,
        [Description("Erro interno. {0}")]
        ERRO_INTERNO = 104,
        [Description("Exceção no processamento do Client. {0}")]
        EXCECAO_WORKER_CLIENT = 105,
        [Description("Erro não mapeado. {0}")]
        ErroNaoMapeado = 106,
        [Description("Erro: {0}")]
        ErroGenerico = 107,
        [Description("Erro ao obter o retorno. {0}")]
        ErroRetorno = 108,
        [Description("Falha no envio para a Sefaz. {0}")]
        FALHAENVIOSEFAZ = 109,
        [Description("Falha na emissão: a nota ficou sem retorno e está em tratamento pelo Client.")]
        FalhaEmissaoRetorno = 110,
        [Description("Falha na validação do schema do Xml.")]
        FalhaValidacaoSchema = 111,
        [Description("Erro no processamento do Xml da NFC-e. {0}")]
        GERACAO_XML_ERRO_PROCESSAMENTO_XMLNFCE = 112,
        [Description("Erro na geração do Xml. Campo inválido: {0}")]
        ERRO_GERACAO_XML = 113,
        [Description("Data de emissão retroativa além do prazo permitido: {0}")]
        ERRO_DATA_RETROATIVA_INVALIDA = 114,
        [Description("Tamanho inválido: {0}")]
        ERRO_TAMANHO_INVALIDO = 115,
        [Description("Sem comunicação com a Nuvem: URL de comunicação não cadastrada.")]
        ERRO_NUVEM_OFFLINE = 116,
        [Description("Dados de autenticação não encontrados. Verifique o usuário e a senha da Nuvem.")]
        ERRO_NUVEM_SEM_TOKEN = 117,
        [Description("Dados de autenticação não encontrados.")]
        XMOTIVO_NAO_ENCONTRADO = 118,
        [Description("Propriedade inválida: {0}")]
        XPropInvalid = 119,
        [Description("Xml inválido.")]
        XMLInvalido = 120,
        [Description("Xml fora do schema: atributo Id da infNFe não encontrado.")]
        XMLSCHEMAERRADO = 121,
        [Description("Xml com informações faltando.")]
        XMLFALTANDOINF = 122,
        [Description("Data de emissão da NFC-e retroativa: {0}")]
        XMLNFCeDataRetroativa = 123,
        [Description("Erro ao carregar o emissor. {0}")]
        XML047_ErrorReading = 124,
        [Description("Data/hora de emissão inválida. {0}")]
        XML049_DataHoraInvalida = 125,
        [Description("Data de emissão do Xml fora do prazo permitido.")]
        XmlNFZOutDated = 126,
        [Description("Campo inválido para a inutilização: {0}")]
        InutilizacaoNf_Erro_CampoInvalido = 127,
        [Description("Campo inválido: {0}")]
        ErroCSTLivrosFiscais = 128,
        [Description("CF-e não identificado ou já cancelado.")]
        CFeNaoIdentificadoOuEstaCancelada = 129,
        [Description("O cancelamento de CF-e deve informar o número do caixa.")]
        CFesDevemUtilizarNCXCancelamento = 130,
        [Description("Código de envio não listado. {0}")]
        CodigoDeEnviosConsultaNaoListado = 131,
        [Description("Não foi possível inutilizar a nota. {0}")]
        NotaInutilizada = 132,
        [Description("Existem notas pendentes de autorização.")]
        NotaPendenteAutorizacao = 133,
        [Description("SAT não ativado. {0}")]
        SatNaoAtivado = 134,
        [Description("Não há emissor para o envio. {0}")]
        SemEmissorParaEnviar = 135,
        [Description("O CNPJ {0} não está cadastrado no Client.")]
        CNPJemissorNaoCadastrado = 136,
        [Description("Nota emitida em contingência. Consulte pela chave original.")]
        ContingenciaPlusChaveOriginal = 137,
        [Description("Usuário migrado para outra versão do Client.")]
        USUARIOMIGRADOVERSAO = 138,
        [Description("Erro na comunicação com a Nuvem. {0}")]
        WEB = 139,
        [Description("Entrada inválida.")]
        EntradaInvalida = 140,
        [Description("Dados de autenticação não definidos no banco de dados.")]
        DataBase_Erro_DefinicaoDataBase = 141,
        [Description("{0}")]
        DataBase_Erro_SatNaoConfigurado = 142,
        /// <summary>
        /// Older codes that name their own status: 3000s give X, 4000s Y and 5000s Z, followed by the
        /// last three digits (3001 is X001). Erros.RetornaCodErro reads them that way.
        /// </summary>
        [Description("Dados da requisição não informados.")]
        X001 = 3001,
        /// <summary>
        /// This has the same text as code 2 but a different number, so a check for XmlNaoInformado
        /// does not match X002. 3011 repeats the text of 4, and 3999 repeats that of 66, in the
        /// same way.
        /// </summary>
        [Description("Xml não informado ou com formato inválido.")]
        X002 = 3002,
        /// <summary>
        /// Unlike code 3, this one takes an argument placed right after the word Emissor.
        /// </summary>
        [Description("Emissor {0} não está cadastrado no Client.")]
        X003 = 3003,
        [Description("Url de Comunicação não cadastrada no Client.")]
        X011 = 3011,
        [Description("Dados de autenticação não cadastrados no Client.")]
        X012 = 3012,
        [Description("Carregar novo Cnpj")]
        X999 = 3999,
        /// <summary>
        /// 4003 repeats the text of 22, and 5022 below repeats that of 48; each pair stays two
        /// distinct values.
        /// </summary>
        [Description("Usuário ou senha incorretos.")]
        Y003 = 4003,
        [Description("Falha ao obter configurações")]
        Z022 = 5022,
        /// <summary>
        /// Other names callers use for codes above; each takes the code and the description of the
        /// name it points at.
        /// </summary>
        Retorno5 = ErroComunicacaoMid,
        /// <summary>
        /// Retorno5 and Erro005 are both 5. ToString on 5 may return any of ErroComunicacaoMid,
        /// Retorno5 or Erro005, since with several names on one value the runtime does not fix
        /// which one it picks.
        /// </summary>
        Erro005 = ErroComunicacaoMid,
        Rejection7 = ChavedaNFNaoInformada,
        MSG_IntegradorNaoRetornouRequisicao = SemRetornoDoIntegrador,
        Erro020 = ProcessoIncompleto,
        UsuarioSenhaInvalido = UsuarioSenhaInvalidos,
        DataBase_Erro_UsuarioSenhaInvalida = UsuarioSenhaInvalidos,
        DataBase_Erro_EmitNaoCadastrado = EmissorNaoExiste,
        SemUrlAutenticacao = UrlComunicacaoNaoExiste,
        MSG_NaoHaConfiguracaoComunicacao = UrlComunicacaoNaoExiste,
        DataBase_Erro_URL = UrlComunicacaoNaoExiste,
        Erro039 = CancelamentoAgendado,
        AgendamentoInut = InutilizacaoAgendada,
        Sucesso = ConsultaSucesso,
        /// <summary>
        /// Erro042, NotNFe42 and NenhumRetornoSAT all equal 42, so a switch cannot give them
        /// separate case labels; the compiler rejects the duplicate cases.
        /// </summary>
        Erro042 = ErroComunicacaoSat,
        NotNFe42 = ErroComunicacaoSat,
        NenhumRetornoSAT = ErroComunicacaoSat,
        MensagemSAT = CaixaNaoInformado,
        Defined = ProtocoloNaoInformado,
        AguardeNotaEmProcessamento = NotaEmProcessamento,
        Erro049 = TipoProdutoInvalido,
        Erro061 = InformacaoInvalida,
        /// <summary>
        /// Three names share 1002, and the three lines from TpAmbDiferenteEmissorWS on likewise
        /// give three names to 1049.
        /// </summary>
        Emissor_Erro_Inativo = CodStatusEmissorInativo,
        InativoAuto = CodStatusEmissorInativo,
        InativacaoDesenvolvedor = CodStatusEmissorInativo,
        Emissor_Erro_Produto_NaoEncontrado = ProdutoNaoVinculado,
        Emissor_Erro_Produto_Inativo = ProdutoInativo,
        TpAmbDiferenteEmissorWS = CodStatusAmbienteInvalido,
        ERRO_SISTEMA_CONFIGURADO_AMBIENTE = CodStatusAmbienteInvalido,
        InutilizacaoNf_Erro_AmbienteInvalido = CodStatusAmbienteInvalido,
        /// <summary>
        /// This alias resolves to 4003, while UsuarioSenhaInvalido and
        /// DataBase_Erro_UsuarioSenhaInvalida resolve to 22. USUARIOSENHAINVALIDO ==
        /// UsuarioSenhaInvalido is therefore false, even though both texts read the same.
        /// </summary>
        USUARIOSENHAINVALIDO = Y003
    }
}
