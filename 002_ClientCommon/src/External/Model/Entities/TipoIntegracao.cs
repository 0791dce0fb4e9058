namespace Client.Common.External.Model.Entities
{
    /// <summary>
    /// How notes go to SAP (configuracoes.TipoIntegracao, 1 by default): the two middleware modes
    /// send the whole list as JSON, every other mode only the XML.
    /// </summary>
    public enum TipoIntegracao
    {
        MiddlewareQvDireto = 2,
        MiddlewareQvProcs = 3
    }
}
