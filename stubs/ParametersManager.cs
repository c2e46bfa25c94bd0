// Stand-in for the host framework (ParametersManager): only what the GetModbusTCPChannels service and the example call.
// The host fills these with the device's values.
using ParametersManager.Models;
using ParametersManager.Parameters;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using System.Collections.Generic;

namespace ParametersManager.Modules
{
    public class ParametersManagerModule : Dictionary<string, Model>
    {
        public Model GetModel(string name)
        {
            return this[name];
        }
    }
}

namespace ParametersManager.Models
{
    public class Model : Dictionary<string, IConfiguration>
    {
        public IConfiguration GetConfiguration(string name)
        {
            IConfiguration configuration;
            return this.TryGetValue(name, out configuration) ? configuration : null;
        }
    }
}

namespace ParametersManager.Valorizations.Configurations
{
    public interface IConfiguration
    {
        Parameter GetParameter(string name);
    }

    public class Configuration : Dictionary<string, Parameter>, IConfiguration
    {
        public Parameter GetParameter(string name)
        {
            return this[name];
        }
    }
}

namespace ParametersManager.Parameters
{
    public class Parameter : Dictionary<string, IAttribute>
    {
        public IAttribute GetAttribute(string name)
        {
            IAttribute attribute;
            return this.TryGetValue(name, out attribute) ? attribute : null;
        }
    }
}

namespace ParametersManager.Valorizations.Attributes
{
    public interface IAttribute
    {
        string AsString();
    }

    public class StringAttribute : IAttribute
    {
        private readonly string value;

        public StringAttribute(string value)
        {
            this.value = value;
        }

        public string AsString()
        {
            return this.value;
        }
    }
}
