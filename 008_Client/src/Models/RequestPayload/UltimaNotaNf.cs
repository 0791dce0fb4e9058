/*
 * Request payload holding only a CNPJ and a series, implementing ICustomDataClient. GetCnpj and
 * GetSerie return those fields and GetNumeroNota returns 0; every other interface method declared
 * here throws NotSupportedException. Code that accepts any ICustomDataClient can therefore use
 * only those three getters with this type.
 */
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.RequestPayload;

namespace Client.Models.RequestPayload;

public class UltimaNotaNf : DadosBase, Interfaces.ICustomDataClient
{
    public string Cnpj { get; set; }
    /// <summary>
    /// The series stays a string; GetSerieInteger throws instead of parsing it.
    /// </summary>
    public string Serie { get; set; }

    public string GetChave()
    {
        throw new NotSupportedException();
    }

    public string GetCnpj()
    {
        return Cnpj;
    }

    public bool GetControleRetornoPdv()
    {
        throw new NotSupportedException();
    }

    public string GetDestaqueConsumidor()
    {
        throw new NotSupportedException();
    }

    public string GetEmail()
    {
        throw new NotSupportedException();
    }

    public long GetNumeroNota()
    {
        return 0;
    }

    public string GetSerie()
    {
        return Serie;
    }

    public int GetSerieInteger()
    {
        throw new NotSupportedException();
    }

    public TipoEmissao GetTipoEmissao()
    {
        throw new NotSupportedException();
    }

    public bool GetTipoEmissaoContingencia()
    {
        throw new NotSupportedException();
    }

    public void RemoveContingenciaPayload()
    {
        throw new NotSupportedException();
    }

    public void SetEmail(string emailNovo)
    {
        throw new NotSupportedException();
    }
}
