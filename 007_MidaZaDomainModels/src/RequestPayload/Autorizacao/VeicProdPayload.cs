/*
 * Lists the vehicle's identification, engine, weight, color, model, fuel and restriction data.
 * Codes such as cCorDENATRAN, cMod, tpVeic and tpRest are ints, while the chassis, years, weights
 * and power stay strings.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

/// <summary>
/// New vehicle sold as an item.
/// </summary>
[ExcludeFromCodeCoverage]
public class VeicProdPayload
{
    public string anoFab { get; set; }
    public string anoMod { get; set; }
    public string cCor { get; set; }
    /// <summary>
    /// Every int in this class reads 0 when the payload omits it, while the string fields stay null
    /// instead.
    /// </summary>
    public int cCorDENATRAN { get; set; }
    public string chassi { get; set; }
    public string cilin { get; set; }
    public int cMod { get; set; }
    public string CMT { get; set; }
    public int condVeic { get; set; }
    public string dist { get; set; }
    public int espVeic { get; set; }
    public int lota { get; set; }
    public string nMotor { get; set; }
    public string nSerie { get; set; }
    public string pesoB { get; set; }
    public string pesoL { get; set; }
    public string pot { get; set; }
    public string tpComb { get; set; }
    public int tpOp { get; set; }
    public string tpPint { get; set; }
    public int tpRest { get; set; }
    public int tpVeic { get; set; }
    public string VIN { get; set; }
    public string xCor { get; set; }
}
