// Plain stand-in for the FastReport report engine, which is not served: the report parameters.
using System.Collections.Generic;
using System.Linq;

namespace FastReport.Data
{
    public class Parameter
    {
        public Parameter(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public object Value { get; set; }
    }

    public class ParameterCollection : List<Parameter>
    {
        public Parameter FindByName(string name) => this.FirstOrDefault(p => p.Name == name);
    }
}
