namespace Client.Common.External
{
    /// <summary>
    /// The tag reads of UtilTransformadores called on the XML text.
    /// </summary>
    public static class UtilTransformadoresExtensions
    {
        public static string GetConteudoTag(this string xml, string tag) => UtilTransformadores.GetConteudoTag(xml, tag);

        public static string GetConteudoAtributo(this string xml, string atributo) => UtilTransformadores.GetConteudoAtributo(xml, atributo);

        public static string GetConteudoAtributoRecursivo(this string xml, string atributo) => UtilTransformadores.GetConteudoAtributoRecursivo(xml, atributo);
    }
}
