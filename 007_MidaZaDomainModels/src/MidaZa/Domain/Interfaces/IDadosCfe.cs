namespace MidaZa.Domain.Interfaces
{
    /// <summary>
    /// What the CF-e handlers read from and set on a CF-e request.
    /// </summary>
    public interface IDadosCfe
    {
        bool UsingIntegracao { get; }

        string VersaoLayout { get; }

        string GetProtocolo();

        void SetCnpjSoftwareHouse(string cnpjSoftwareHouse);

        void SetSignAC(string signACCfe);

        void SetVersaoLayoutCfe(string versaoLayoutCfe);
    }
}
