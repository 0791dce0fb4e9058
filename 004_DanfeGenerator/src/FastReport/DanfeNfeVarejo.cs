using FastReport.Data;

namespace FastReport
{
    /// <summary>
    /// The 80 mm NFC-e layout of <see cref="DanfeNfce"/> with the IBS/CBS totals of the tax reform
    /// (DataIbsCbs, under the note's totals) and their parameters.
    /// </summary>
    public class DanfeNfeVarejo : DanfeNfce
    {
        public DataBand DataIbsCbs;

        public DanfeNfeVarejo()
        {
            foreach (var name in new[] { "p_valorBaseIbsCbs", "p_valorCbs", "p_valorIbsUf", "p_valorIbsMun" })
            {
                Parameters.Add(new Parameter(name));
            }

            DataIbsCbs = new DataBand { Name = "DataIbsCbs", Parent = DivisaoIII };
            new TextObject { Top = 0, Text = "Base de cálculo IBS/CBS R$ [p_valorBaseIbsCbs]", Parent = DataIbsCbs };
            new TextObject { Top = 1, Text = "Valor IBS UF R$ [p_valorIbsUf]", Parent = DataIbsCbs };
            new TextObject { Top = 2, Text = "Valor IBS Mun. R$ [p_valorIbsMun]", Parent = DataIbsCbs };
            new TextObject { Top = 3, Text = "Valor CBS R$ [p_valorCbs]", Parent = DataIbsCbs };
        }
    }
}
