/*
 * Plain stand-in for the SAT device (CF-e-SAT), which can't be had: a native library exporting the
 * functions SatDeviceDriver looks up, answering in the SAT reply format
 * (numeroSessao|EEEEE|...|mensagem|cod|mensagemSEFAZ|...) computed from its inputs. A sale's CF-e is
 * the sale XML it was sent, completed with the device's fields, a 44-digit key and the totals; a
 * cancellation needs the last sale's key. The device state (activation, counter, last sale, AC
 * binding, network, block) is kept in sat-estado.txt beside the library; replies are kept by
 * session for ConsultarNumeroSessao. It signs nothing: it holds no device key.
 * Built by build.sh: gcc -shared -fPIC -o libsat.so.4.6.1 sat.c
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define NUMERO_SERIE "900000001"
#define TAMANHO 512

/* ----- text buffer ----- */

typedef struct { char *p; size_t n, cap; } Texto;

static void anexa_n(Texto *t, const char *s, size_t n)
{
    if (t->n + n + 1 > t->cap) {
        t->cap = (t->n + n + 1) * 2;
        t->p = realloc(t->p, t->cap);
    }
    memcpy(t->p + t->n, s, n);
    t->n += n;
    t->p[t->n] = '\0';
}

static void anexa(Texto *t, const char *s) { anexa_n(t, s, strlen(s)); }

static void anexaf(Texto *t, const char *formato, ...)
{
    char linha[2048];
    va_list args;
    va_start(args, formato);
    vsnprintf(linha, sizeof linha, formato, args);
    va_end(args);
    anexa(t, linha);
}

static char *base64(const char *s)
{
    static const char tabela[] = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";
    size_t n = strlen(s), i, j = 0;
    char *saida = malloc((n + 2) / 3 * 4 + 1);
    for (i = 0; i < n; i += 3) {
        unsigned v = (unsigned char)s[i] << 16 | (i + 1 < n ? (unsigned char)s[i + 1] << 8 : 0) | (i + 2 < n ? (unsigned char)s[i + 2] : 0);
        saida[j++] = tabela[v >> 18 & 63];
        saida[j++] = tabela[v >> 12 & 63];
        saida[j++] = i + 1 < n ? tabela[v >> 6 & 63] : '=';
        saida[j++] = i + 2 < n ? tabela[v & 63] : '=';
    }
    saida[j] = '\0';
    return saida;
}

/* ----- XML by text: the first <tag>value</tag> from a point ----- */

static const char *valor(const char *xml, const char *tag, char *saida, size_t max)
{
    char abre[64], fecha[64];
    snprintf(abre, sizeof abre, "<%s>", tag);
    snprintf(fecha, sizeof fecha, "</%s>", tag);
    const char *inicio = xml ? strstr(xml, abre) : NULL, *fim;
    saida[0] = '\0';
    if (!inicio || !(fim = strstr(inicio, fecha)))
        return NULL;
    inicio += strlen(abre);
    size_t n = (size_t)(fim - inicio) < max - 1 ? (size_t)(fim - inicio) : max - 1;
    memcpy(saida, inicio, n);
    saida[n] = '\0';
    return fim + strlen(fecha);
}

static double decimal(const char *xml, const char *tag)
{
    char v[64];
    return valor(xml, tag, v, sizeof v) ? strtod(v, NULL) : 0;
}

/* ----- device state, kept in a file beside the library ----- */

static struct {
    char codigo[TAMANHO], cnpj[TAMANHO], cuf[TAMANHO], ultimo_cfe[TAMANHO], ultima_chave[TAMANHO], ultimo_valor[TAMANHO],
        ultimo_cpfcnpj[TAMANHO], data_ultima[TAMANHO], ativacao[TAMANHO], bloqueado[TAMANHO], vinculo_cnpj[TAMANHO],
        vinculo_assinatura[TAMANHO], tipo_lan[TAMANHO], lan_ip[TAMANHO], lan_mask[TAMANHO], lan_gw[TAMANHO],
        lan_dns1[TAMANHO], lan_dns2[TAMANHO];
} estado;

static const struct { const char *nome; char *campo; } campos[] = {
    {"codigo", estado.codigo}, {"cnpj", estado.cnpj}, {"cuf", estado.cuf}, {"ultimo_cfe", estado.ultimo_cfe},
    {"ultima_chave", estado.ultima_chave}, {"ultimo_valor", estado.ultimo_valor}, {"ultimo_cpfcnpj", estado.ultimo_cpfcnpj},
    {"data_ultima", estado.data_ultima}, {"ativacao", estado.ativacao}, {"bloqueado", estado.bloqueado},
    {"vinculo_cnpj", estado.vinculo_cnpj}, {"vinculo_assinatura", estado.vinculo_assinatura}, {"tipo_lan", estado.tipo_lan},
    {"lan_ip", estado.lan_ip}, {"lan_mask", estado.lan_mask}, {"lan_gw", estado.lan_gw}, {"lan_dns1", estado.lan_dns1},
    {"lan_dns2", estado.lan_dns2},
};
#define CAMPOS (sizeof campos / sizeof campos[0])

static const char *arquivo_estado(void)
{
    static char caminho[4096];
    Dl_info info;
    if (!caminho[0] && dladdr((void *)arquivo_estado, &info) && info.dli_fname) {
        snprintf(caminho, sizeof caminho, "%s", info.dli_fname);
        char *barra = strrchr(caminho, '/');
        snprintf(barra ? barra + 1 : caminho, sizeof caminho - (barra ? (size_t)(barra + 1 - caminho) : 0), "sat-estado.txt");
    }
    return caminho;
}

static void carrega(void)
{
    memset(&estado, 0, sizeof estado);
    FILE *f = fopen(arquivo_estado(), "r");
    char linha[TAMANHO + 64];
    while (f && fgets(linha, sizeof linha, f)) {
        char *igual = strchr(linha, '=');
        if (!igual)
            continue;
        *igual = '\0';
        igual[strcspn(igual + 1, "\n") + 1] = '\0';
        for (size_t i = 0; i < CAMPOS; i++)
            if (!strcmp(linha, campos[i].nome))
                snprintf(campos[i].campo, TAMANHO, "%s", igual + 1);
    }
    if (f)
        fclose(f);
}

static void grava(void)
{
    FILE *f = fopen(arquivo_estado(), "w");
    for (size_t i = 0; f && i < CAMPOS; i++)
        fprintf(f, "%s=%s\n", campos[i].nome, campos[i].campo);
    if (f)
        fclose(f);
}

/* ----- replies: kept by session, with a log of the commands ----- */

static struct { int sessao; char *resposta; } sessoes[32];
static int proxima_sessao;
static char *ultima_fiscal;
static Texto log_sat;

static void agora(char *saida, size_t max, const char *formato)
{
    time_t t = time(NULL);
    strftime(saida, max, formato, localtime(&t));
}

static const char *responde(const char *funcao, int sessao, Texto *t, int fiscal)
{
    char hora[32];
    agora(hora, sizeof hora, "%Y%m%d%H%M%S");
    char codigo[8] = "";
    const char *barra = strchr(t->p, '|');
    if (barra)
        snprintf(codigo, sizeof codigo, "%.5s", barra + 1);
    anexaf(&log_sat, "%s|%s|%d|%s\n", hora, funcao, sessao, codigo);

    int i = proxima_sessao++ % 32;
    free(sessoes[i].resposta);
    sessoes[i].sessao = sessao;
    sessoes[i].resposta = t->p;
    if (fiscal) {
        free(ultima_fiscal);
        ultima_fiscal = strdup(t->p);
    }
    return t->p;
}

static const char *simples(const char *funcao, int sessao, const char *eeeee, const char *mensagem)
{
    Texto t = {0};
    anexaf(&t, "%d|%s|%s|||", sessao, eeeee, mensagem);
    return responde(funcao, sessao, &t, 0);
}

/* The activation code given at activation (or the last exchange); a device never activated takes any. */
static int codigo_invalido(const char *codigo)
{
    carrega();
    return estado.codigo[0] && (!codigo || strcmp(codigo, estado.codigo));
}

/* ----- the CF-e: the sale (or cancellation) XML with the device's part ----- */

static int digito(const char *chave43)
{
    int soma = 0, peso = 2;
    for (int i = (int)strlen(chave43) - 1; i >= 0; i--) {
        soma += (chave43[i] - '0') * peso;
        peso = peso == 9 ? 2 : peso + 1;
    }
    int dv = 11 - soma % 11;
    return dv >= 10 ? 0 : dv;
}

typedef struct { char chave[64], data[16], hora[16], valor[32], cpfcnpj[32], qrcode[1024]; long numero; } Cfe;

static void insere_em(Texto *t, size_t pos, const char *texto)
{
    Texto novo = {0};
    anexa_n(&novo, t->p, pos);
    anexa(&novo, texto);
    anexa(&novo, t->p + pos);
    free(t->p);
    *t = novo;
}

/* Replaces the first occurrence of marca with texto; 0 when marca is absent. */
static int substitui(Texto *t, const char *marca, const char *texto)
{
    char *em = strstr(t->p, marca);
    if (!em)
        return 0;
    size_t pos = (size_t)(em - t->p);
    memmove(em, em + strlen(marca), strlen(em + strlen(marca)) + 1);
    t->n -= strlen(marca);
    insere_em(t, pos, texto);
    return 1;
}

/* The AC's XML as this library reads it: empty elements as <tag/>, no xmlns:xsi/xsd declarations. */
static void normaliza(Texto *t)
{
    while (substitui(t, " />", "/>"))
        ;
    for (char *em; (em = strstr(t->p, " xmlns:xs"));) {
        char *aspas = strchr(em, '"'), *fecha = aspas ? strchr(aspas + 1, '"') : NULL;
        if (!fecha)
            break;
        memmove(em, fecha + 1, strlen(fecha + 1) + 1);
        t->n = strlen(t->p);
    }
}

static int insere_antes(Texto *t, const char *marca, const char *texto)
{
    char junto[4096];
    snprintf(junto, sizeof junto, "%s%s", texto, marca);
    return substitui(t, marca, junto);
}

static char *monta_cfe(const char *dados, int sessao, long numero, const char *valor_cancelado, Cfe *cfe)
{
    char cnpj[32], dest[32], linha[2048];
    Texto xml = {0};
    anexa(&xml, dados);
    normaliza(&xml);
    const char *destino = strstr(xml.p, "<dest>");
    valor(strstr(xml.p, "<emit>"), "CNPJ", cnpj, sizeof cnpj);
    dest[0] = '\0';
    if (destino && !valor(destino, "CPF", dest, sizeof dest))
        valor(destino, "CNPJ", dest, sizeof dest);

    const char *cuf = estado.cuf[0] ? estado.cuf : "35";
    agora(cfe->data, sizeof cfe->data, "%Y%m%d");
    agora(cfe->hora, sizeof cfe->hora, "%H%M%S");
    cfe->numero = numero;
    char chave43[48];
    snprintf(chave43, sizeof chave43, "%.2s%.4s%.14s59%s%06ld%06d", cuf, cfe->data + 2, cnpj, NUMERO_SERIE, numero % 1000000, sessao % 1000000);
    snprintf(cfe->chave, sizeof cfe->chave, "%s%d", chave43, digito(chave43));
    snprintf(cfe->cpfcnpj, sizeof cfe->cpfcnpj, "%s", dest);

    /* totals: each item's qCom x vUnCom, less vDesc, plus vOutro */
    double produtos = 0, descontos = 0, outros = 0;
    char *det, *fim;
    for (size_t pos = 0; (det = strstr(xml.p + pos, "<prod>")) && (fim = strstr(det, "</prod>"));) {
        char item[4096], *apos = strstr(det, "</vUnCom>");
        snprintf(item, sizeof item, "%.*s", (int)(fim - det), det);
        double vprod = decimal(item, "qCom") * decimal(item, "vUnCom"), vdesc = decimal(item, "vDesc"), voutro = decimal(item, "vOutro");
        produtos += vprod;
        descontos += vdesc;
        outros += voutro;
        size_t pos_fim = (size_t)(fim - xml.p);
        if (!strstr(item, "<vProd>") && apos && apos < fim) {
            snprintf(linha, sizeof linha, "<vProd>%.2f</vProd>", vprod);
            insere_em(&xml, (size_t)(apos - xml.p) + strlen("</vUnCom>"), linha);
            pos_fim += strlen(linha);
        }
        snprintf(linha, sizeof linha, "<vItem>%.2f</vItem>", vprod - vdesc + voutro);
        insere_em(&xml, pos_fim, linha);
        pos = pos_fim + strlen(linha) + strlen("</prod>");
    }
    double total = valor_cancelado ? strtod(valor_cancelado, NULL)
                                   : produtos - descontos + outros - decimal(xml.p, "vDescSubtot") + decimal(xml.p, "vAcresSubtot");
    snprintf(cfe->valor, sizeof cfe->valor, "%.2f", total);

    /* the QR-code field carries its data in base64, unsigned */
    snprintf(linha, sizeof linha, "%s|%s%s|%s|%s|", cfe->chave, cfe->data, cfe->hora, cfe->valor, dest);
    char *qr = base64(linha);
    snprintf(cfe->qrcode, sizeof cfe->qrcode, "%s", qr);
    free(qr);

    /* infCFe attributes, ide's device fields, totals, change */
    snprintf(linha, sizeof linha, "<infCFe Id=\"CFe%s\" versao=\"0.08\" versaoSB=\"010000\"", cfe->chave);
    substitui(&xml, "<infCFe", linha);
    snprintf(linha, sizeof linha, "<ide><cUF>%.2s</cUF><cNF>%06d</cNF><mod>59</mod><nserieSAT>%s</nserieSAT><nCFe>%06ld</nCFe><dEmi>%s</dEmi><hEmi>%s</hEmi><cDV>%c</cDV><tpAmb>2</tpAmb>",
             cuf, sessao % 1000000, NUMERO_SERIE, numero % 1000000, cfe->data, cfe->hora, cfe->chave[43]);
    substitui(&xml, "<ide>", linha);
    snprintf(linha, sizeof linha, "<assinaturaQRCODE>%s</assinaturaQRCODE>", cfe->qrcode);
    insere_antes(&xml, strstr(xml.p, "<numeroCaixa>") ? "<numeroCaixa>" : "</ide>", linha);

    if (valor_cancelado)
        snprintf(linha, sizeof linha, "<total><vCFe>%s</vCFe>", cfe->valor);
    else
        snprintf(linha, sizeof linha, "<total><ICMSTot><vICMS>0.00</vICMS><vProd>%.2f</vProd><vDesc>%.2f</vDesc><vPIS>0.00</vPIS><vCOFINS>0.00</vCOFINS><vPISST>0.00</vPISST><vCOFINSST>0.00</vCOFINSST><vOutro>%.2f</vOutro></ICMSTot><vCFe>%s</vCFe>",
                 produtos, descontos, outros, cfe->valor);
    if (!substitui(&xml, "<total/>", strcat(linha, "</total>"))) {
        linha[strlen(linha) - strlen("</total>")] = '\0';
        substitui(&xml, "<total>", linha);
    }
    double pago = 0;
    for (const char *mp = strstr(xml.p, "<vMP>"); mp; mp = strstr(mp + 1, "<vMP>"))
        pago += decimal(mp, "vMP");
    if (strstr(xml.p, "</pgto>")) {
        snprintf(linha, sizeof linha, "<vTroco>%.2f</vTroco>", pago > total ? pago - total : 0);
        insere_antes(&xml, "</pgto>", linha);
    }
    return xml.p;
}

/* ----- exported functions, as SatDeviceDriver looks them up ----- */

static const char *termina(Texto *entrada, const char *resposta)
{
    free(entrada->p);
    return resposta;
}

static const char *sem_prefixo(const char *chave) { return strncmp(chave, "CFe", 3) ? chave : chave + 3; }

const char *EnviarDadosVenda(int numeroSessao, const char *codigoAtivacao, const char *dados)
{
    Texto t = {0}, venda = {0};
    anexa(&venda, dados ? dados : "");
    normaliza(&venda);
    const char *dadosVenda = venda.p;
    char emit_cnpj[32] = "", sh[32] = "", assinatura[TAMANHO] = "", vinculo[64];
    if (codigo_invalido(codigoAtivacao)) {
        anexaf(&t, "%d|06001|0000|Código de ativação inválido.|||", numeroSessao);
        return termina(&venda, responde("EnviarDadosVenda", numeroSessao, &t, 1));
    }
    if (!strcmp(estado.bloqueado, "1")) {
        anexaf(&t, "%d|06006|0000|SAT bloqueado pelo contribuinte.|||", numeroSessao);
        return termina(&venda, responde("EnviarDadosVenda", numeroSessao, &t, 1));
    }
    if (!dadosVenda || !strstr(dadosVenda, "<infCFe") || !strstr(dadosVenda, "<emit>")) {
        anexaf(&t, "%d|06010|0000|Erro de validação do conteúdo.||Rejeição: dados de venda sem infCFe ou emit|", numeroSessao);
        return termina(&venda, responde("EnviarDadosVenda", numeroSessao, &t, 1));
    }
    valor(strstr(dadosVenda, "<emit>"), "CNPJ", emit_cnpj, sizeof emit_cnpj);
    valor(strstr(dadosVenda, "<ide>"), "CNPJ", sh, sizeof sh);
    valor(dadosVenda, "signAC", assinatura, sizeof assinatura);
    snprintf(vinculo, sizeof vinculo, "%s%s", sh, emit_cnpj);
    if (estado.cnpj[0] && strcmp(estado.cnpj, emit_cnpj)) {
        anexaf(&t, "%d|06010|0000|Erro de validação do conteúdo.||Rejeição: CNPJ do emitente %s difere do CNPJ %s do SAT|", numeroSessao, emit_cnpj, estado.cnpj);
        return termina(&venda, responde("EnviarDadosVenda", numeroSessao, &t, 1));
    }
    if (estado.vinculo_cnpj[0] && (strcmp(estado.vinculo_cnpj, vinculo) || strcmp(estado.vinculo_assinatura, assinatura))) {
        anexaf(&t, "%d|06004|0000|Vinculação do AC não confere.|||", numeroSessao);
        return termina(&venda, responde("EnviarDadosVenda", numeroSessao, &t, 1));
    }

    Cfe cfe;
    char *xml = monta_cfe(dadosVenda, numeroSessao, atol(estado.ultimo_cfe) + 1, NULL, &cfe);
    char *b64 = base64(xml);
    snprintf(estado.ultimo_cfe, TAMANHO, "%ld", cfe.numero);
    snprintf(estado.ultima_chave, TAMANHO, "CFe%s", cfe.chave);
    snprintf(estado.ultimo_valor, TAMANHO, "%s", cfe.valor);
    snprintf(estado.ultimo_cpfcnpj, TAMANHO, "%s", cfe.cpfcnpj);
    snprintf(estado.data_ultima, TAMANHO, "%s%s", cfe.data, cfe.hora);
    grava();
    anexaf(&t, "%d|06000|0000|Emitido com sucesso + conteúdo notas.|||", numeroSessao);
    anexa(&t, b64);
    anexaf(&t, "|%s%s|CFe%s|%s|%s|%s", cfe.data, cfe.hora, cfe.chave, cfe.valor, cfe.cpfcnpj, cfe.qrcode);
    free(xml);
    free(b64);
    return termina(&venda, responde("EnviarDadosVenda", numeroSessao, &t, 1));
}

const char *CancelarUltimaVenda(int numeroSessao, const char *codigoAtivacao, const char *chave, const char *dadosCancelamento)
{
    Texto t = {0};
    if (codigo_invalido(codigoAtivacao)) {
        anexaf(&t, "%d|07001|0000|Código de ativação inválido.|||", numeroSessao);
        return responde("CancelarUltimaVenda", numeroSessao, &t, 1);
    }
    if (!estado.ultima_chave[0] || !chave || strcmp(sem_prefixo(chave), sem_prefixo(estado.ultima_chave)) || !dadosCancelamento || !strstr(dadosCancelamento, "<infCFe")) {
        anexaf(&t, "%d|07007|0000|Erro de validação do conteúdo.||Rejeição: a chave %s não é a da última venda (%s)|", numeroSessao,
               chave ? chave : "", estado.ultima_chave);
        return responde("CancelarUltimaVenda", numeroSessao, &t, 1);
    }

    /* the cancellation carries the cancelled sale's issuer and consumer */
    char emit[64], dest[64];
    snprintf(emit, sizeof emit, "<emit><CNPJ>%.14s</CNPJ></emit>", sem_prefixo(estado.ultima_chave) + 6);
    snprintf(dest, sizeof dest, strlen(estado.ultimo_cpfcnpj) == 11 ? "<dest><CPF>%s</CPF></dest>" : "<dest><CNPJ>%s</CNPJ></dest>", estado.ultimo_cpfcnpj);
    Texto entrada = {0};
    anexa(&entrada, dadosCancelamento);
    normaliza(&entrada);
    substitui(&entrada, "<emit/>", emit);
    if (estado.ultimo_cpfcnpj[0])
        substitui(&entrada, "<dest/>", dest);
    Cfe cfe;
    char *xml = monta_cfe(entrada.p, numeroSessao, atol(estado.ultimo_cfe) + 1, estado.ultimo_valor, &cfe);
    free(entrada.p);
    char *b64 = base64(xml);
    snprintf(estado.ultimo_cfe, TAMANHO, "%ld", cfe.numero);
    estado.ultima_chave[0] = '\0';
    snprintf(estado.data_ultima, TAMANHO, "%s%s", cfe.data, cfe.hora);
    grava();
    anexaf(&t, "%d|07000|0000|Cupom cancelado com sucesso + conteúdo CF-e-SAT cancelado.|||", numeroSessao);
    anexa(&t, b64);
    anexaf(&t, "|%s%s|CFe%s|%s|%s|%s", cfe.data, cfe.hora, cfe.chave, cfe.valor, estado.ultimo_cpfcnpj, cfe.qrcode);
    free(xml);
    free(b64);
    return responde("CancelarUltimaVenda", numeroSessao, &t, 1);
}

const char *TesteFimAFim(int numeroSessao, const char *codigoAtivacao, const char *dados)
{
    Texto t = {0}, venda = {0};
    anexa(&venda, dados ? dados : "");
    normaliza(&venda);
    const char *dadosVenda = venda.p;
    if (codigo_invalido(codigoAtivacao)) {
        anexaf(&t, "%d|09001|Código de ativação inválido.|||", numeroSessao);
        return termina(&venda, responde("TesteFimAFim", numeroSessao, &t, 0));
    }
    if (!dadosVenda || !strstr(dadosVenda, "<infCFe") || !strstr(dadosVenda, "<emit>")) {
        anexaf(&t, "%d|09099|Erro desconhecido.||Rejeição: dados de venda sem infCFe ou emit|", numeroSessao);
        return termina(&venda, responde("TesteFimAFim", numeroSessao, &t, 0));
    }
    Cfe cfe;
    char *xml = monta_cfe(dadosVenda, numeroSessao, atol(estado.ultimo_cfe) + 1, NULL, &cfe);
    char *b64 = base64(xml);
    anexaf(&t, "%d|09000|Emitido com sucesso|||", numeroSessao);
    anexa(&t, b64);
    anexaf(&t, "|%s%s|%06ld|CFe%s", cfe.data, cfe.hora, cfe.numero, cfe.chave);
    free(xml);
    free(b64);
    return termina(&venda, responde("TesteFimAFim", numeroSessao, &t, 0));
}

const char *ConsultarSAT(int numeroSessao)
{
    return simples("ConsultarSAT", numeroSessao, "08000", "SAT em operação");
}

const char *ConsultarStatusOperacional(int numeroSessao, const char *codigoAtivacao)
{
    if (codigo_invalido(codigoAtivacao))
        return simples("ConsultarStatusOperacional", numeroSessao, "10001", "Código de ativação inválido.");
    char hora[32], vencimento[32];
    agora(hora, sizeof hora, "%Y%m%d%H%M%S");
    const char *emissao = estado.ativacao[0] ? estado.ativacao : hora;
    int ano = 0;
    sscanf(emissao, "%4d", &ano);
    snprintf(vencimento, sizeof vencimento, "%04d%.4s", ano + 5, emissao + 4); /* five years from activation */
    Texto t = {0};
    anexaf(&t, "%d|10000|Resposta com Sucesso.|||%s|%s|%s|00:00:00:00:00:00|%s|%s|%s|%s|CONECTADO|ALTO|2 GB|%ld KB|%s|01.00.00|00.08|%s|%s|%s|%s|%s|%.8s|%s|%s",
           numeroSessao, NUMERO_SERIE, estado.tipo_lan[0] ? estado.tipo_lan : "DHCP", estado.lan_ip, estado.lan_mask, estado.lan_gw,
           estado.lan_dns1, estado.lan_dns2, atol(estado.ultimo_cfe) * 4, hora, estado.ultima_chave, estado.ultima_chave,
           estado.ultima_chave, estado.data_ultima, hora, estado.ativacao[0] ? estado.ativacao : hora, vencimento,
           !strcmp(estado.bloqueado, "1") ? "2" : "0");
    return responde("ConsultarStatusOperacional", numeroSessao, &t, 0);
}

const char *ConsultarNumeroSessao(int numeroSessao, const char *codigoAtivacao, int cNumeroDeSessao)
{
    if (codigo_invalido(codigoAtivacao))
        return simples("ConsultarNumeroSessao", numeroSessao, "11001", "Código de ativação inválido.");
    for (int i = 0; i < 32; i++)
        if (sessoes[i].resposta && sessoes[i].sessao == cNumeroDeSessao)
            return sessoes[i].resposta;
    return simples("ConsultarNumeroSessao", numeroSessao, "11003", "Sessão não existe.");
}

const char *ConsultarUltimaSessaoFiscal(int numeroSessao, const char *codigoAtivacao)
{
    if (codigo_invalido(codigoAtivacao))
        return simples("ConsultarUltimaSessaoFiscal", numeroSessao, "11001", "Código de ativação inválido.");
    return ultima_fiscal ? ultima_fiscal : simples("ConsultarUltimaSessaoFiscal", numeroSessao, "11003", "Sessão não existe.");
}

const char *AtivarSAT(int numeroSessao, int subComando, const char *codigoDeAtivacao, const char *CNPJ, int cUF)
{
    carrega();
    snprintf(estado.codigo, TAMANHO, "%s", codigoDeAtivacao ? codigoDeAtivacao : "");
    snprintf(estado.cnpj, TAMANHO, "%s", CNPJ ? CNPJ : "");
    snprintf(estado.cuf, TAMANHO, "%02d", cUF);
    agora(estado.ativacao, TAMANHO, "%Y%m%d%H%M%S");
    grava();
    (void)subComando;
    return simples("AtivarSAT", numeroSessao, "04000", "Ativado corretamente");
}

const char *ComunicarCertificadoICPBRASIL(int numeroSessao, const char *codigoAtivacao, const char *certificado)
{
    if (codigo_invalido(codigoAtivacao))
        return simples("ComunicarCertificadoICPBRASIL", numeroSessao, "05001", "Código de ativação inválido.");
    return simples("ComunicarCertificadoICPBRASIL", numeroSessao, certificado && *certificado ? "05000" : "05099",
                   certificado && *certificado ? "Certificado transmitido com sucesso" : "Erro desconhecido: certificado vazio");
}

const char *ConfigurarInterfaceDeRede(int numeroSessao, const char *codigoAtivacao, const char *dadosConfiguracao)
{
    if (codigo_invalido(codigoAtivacao))
        return simples("ConfigurarInterfaceDeRede", numeroSessao, "12001", "Código de ativação inválido.");
    valor(dadosConfiguracao, "tipoLan", estado.tipo_lan, TAMANHO);
    valor(dadosConfiguracao, "lanIP", estado.lan_ip, TAMANHO);
    valor(dadosConfiguracao, "lanMask", estado.lan_mask, TAMANHO);
    valor(dadosConfiguracao, "lanGW", estado.lan_gw, TAMANHO);
    valor(dadosConfiguracao, "lanDNS1", estado.lan_dns1, TAMANHO);
    valor(dadosConfiguracao, "lanDNS2", estado.lan_dns2, TAMANHO);
    grava();
    return simples("ConfigurarInterfaceDeRede", numeroSessao, "12000", "Rede Configurada com Sucesso");
}

const char *AssociarAssinatura(int numeroSessao, const char *codigoAtivacao, const char *CNPJvalue, const char *assinaturaCNPJs)
{
    if (codigo_invalido(codigoAtivacao))
        return simples("AssociarAssinatura", numeroSessao, "13001", "Código de ativação inválido.");
    snprintf(estado.vinculo_cnpj, TAMANHO, "%s", CNPJvalue ? CNPJvalue : "");
    snprintf(estado.vinculo_assinatura, TAMANHO, "%s", assinaturaCNPJs ? assinaturaCNPJs : "");
    grava();
    return simples("AssociarAssinatura", numeroSessao, "13000", "Assinatura do AC Registrada");
}

const char *AtualizarSoftwareSAT(int numeroSessao, const char *codigoAtivacao)
{
    if (codigo_invalido(codigoAtivacao))
        return simples("AtualizarSoftwareSAT", numeroSessao, "14001", "Código de ativação inválido.");
    return simples("AtualizarSoftwareSAT", numeroSessao, "14000", "Software Atualizado com Sucesso");
}

const char *ExtrairLogs(int numeroSessao, const char *codigoAtivacao)
{
    if (codigo_invalido(codigoAtivacao))
        return simples("ExtrairLogs", numeroSessao, "15001", "Código de ativação inválido.");
    char *b64 = base64(log_sat.p ? log_sat.p : "");
    Texto t = {0};
    anexaf(&t, "%d|15000|Transferência completa|||", numeroSessao);
    anexa(&t, b64);
    free(b64);
    return responde("ExtrairLogs", numeroSessao, &t, 0);
}

static const char *bloqueia(const char *funcao, int numeroSessao, const char *codigoAtivacao, const char *valor_bloqueio, const char *eeeee,
                            const char *mensagem)
{
    if (codigo_invalido(codigoAtivacao))
        return simples(funcao, numeroSessao, !strcmp(valor_bloqueio, "1") ? "16001" : "17001", "Código de ativação inválido.");
    snprintf(estado.bloqueado, TAMANHO, "%s", valor_bloqueio);
    grava();
    return simples(funcao, numeroSessao, eeeee, mensagem);
}

const char *BloquearSAT(int numeroSessao, const char *codigoAtivacao)
{
    return bloqueia("BloquearSAT", numeroSessao, codigoAtivacao, "1", "16000", "Equipamento SAT bloqueado com sucesso.");
}

const char *DesbloquearSAT(int numeroSessao, const char *codigoAtivacao)
{
    return bloqueia("DesbloquearSAT", numeroSessao, codigoAtivacao, "0", "17000", "Equipamento SAT desbloqueado com sucesso.");
}

const char *TrocarCodigoDeAtivacao(int numeroSessao, const char *codigoAtivacao, int opcao, const char *novoCodigo, const char *confNovoCodigo)
{
    if (opcao == 1 && codigo_invalido(codigoAtivacao))
        return simples("TrocarCodigoDeAtivacao", numeroSessao, "18001", "Código de ativação inválido.");
    if (!novoCodigo || !confNovoCodigo || strcmp(novoCodigo, confNovoCodigo) || strlen(novoCodigo) < 8)
        return simples("TrocarCodigoDeAtivacao", numeroSessao, "18002", "Novo código de ativação e confirmação não conferem.");
    snprintf(estado.codigo, TAMANHO, "%s", novoCodigo);
    grava();
    return simples("TrocarCodigoDeAtivacao", numeroSessao, "18000", "Código de ativação alterado com sucesso.");
}
