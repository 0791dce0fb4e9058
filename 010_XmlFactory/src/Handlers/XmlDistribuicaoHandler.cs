using MidaZa.Domain.Interfaces.SefazXml;
using MidaZa.Domain.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace XmlFactory.Handlers
{
    /// <summary>
    /// Converte a resposta de uma consulta de distribuição em XML de distribuição.
    /// </summary>
    public class XmlDistribuicaoHandler : IXmlDistribuicaoHandler
    {
        /// <summary>
        /// Built once per process on first use of the type; a duplicate status makes the type
        /// initializer throw, so every later use fails with TypeInitializationException.
        /// </summary>
        private static readonly IDictionary<StatusNota, Type> _strategiesMap = InitializeStrategiesMap();

        /// <summary>
        /// Inicializa o mapa de build strategy fazendo uma varredura no assembly e realizando o casting com base nos
        /// atributos declarados.
        /// </summary>
        /// <returns>Dicionário contendo os tipos que implementam a interface IXmlDistribuicaoBuilder e o status da nota.</returns>
        private static IDictionary<StatusNota, Type> InitializeStrategiesMap()
        {
            IDictionary<StatusNota, Type> map = new Dictionary<StatusNota, Type>();

            // Abstract classes are not filtered out, so marking one with the attribute only fails
            // later, when Activator.CreateInstance runs.
            foreach (var type in Assembly.GetExecutingAssembly().GetTypes().Where(t =>
            typeof(IXmlDistribuicaoBuilder).IsAssignableFrom(t) &&
            !t.IsInterface))
            {
                foreach (StatusNotaStrategyIdAttribute attribute in type.GetCustomAttributes<StatusNotaStrategyIdAttribute>())
                {
                    if (attribute is object)
                    {
                        // A status may map to only one builder; a second one is rejected instead
                        // of silently replacing the first.
                        if (map.ContainsKey(attribute.Value))
                        {
                            throw new InvalidOperationException(string.Format("{0} can not define more than one builder to {1}", nameof(IXmlDistribuicaoBuilder), attribute.Value));
                        }

                        map.Add(attribute.Value, type);
                    }
                }
            }

            return map;
        }

        /// <summary>
        /// Converte o contexto e gera o XML de distribuição.
        /// </summary>
        /// <param name="context">Contexto da resposta da SEFAZ.</param>
        /// <param name="xmlDistribuicao">Retorna o xml de distruibuição em caso de sucesso.</param>
        /// <returns>Um valor que determina o sucesso da solicitação.</returns>
        public bool TryBuildXmlDistribuicao(IXmlDistribuicaoBuilderContext context, out string xmlDistribuicao)
        {
            // The out value stays null when no builder is registered for the status.
            xmlDistribuicao = null;
            bool success = _strategiesMap.TryGetValue(context.StatusNota, out Type type);

            if (success)
            {
                // Each call creates a fresh builder, which needs a public parameterless
                // constructor; builders keep no state between calls.
                var builder = (IXmlDistribuicaoBuilder)Activator.CreateInstance(type);
                xmlDistribuicao = builder.BuildXmlDistribuicao(context);
            }

            return success;
        }
    }
}
