/*
 * Contract that reads a StatusNota from a parsed response XML document.
 */
using System.Xml.Linq;
using MidaZa.Domain.Models;

namespace MidaZa.Domain.Interfaces.SefazXml
{
    public interface IStatusNotaHandler
    {
        StatusNota GetStatusNota(XDocument xmlSefazResponse);
    }
}
