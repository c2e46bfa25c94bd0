// Stand-in for the host framework (DD.SysDev): only what the GetModbusTCPChannels service and the example call.
using ArchitectureLayer.Services;
using ParametersManager.Modules;
using System.Collections.Generic;

namespace DD.SysDev.Architecture
{
    public interface IDeviceBrick
    {
        ParametersManagerModule ParametersManager { get; }
    }

    public class DeviceBrick : IDeviceBrick, IServiceOwner
    {
        public DeviceBrick(Kernel kernel, ParametersManagerModule parametersManager)
        {
            this.Kernel = kernel;
            this.ParametersManager = parametersManager;
        }

        public Kernel Kernel { get; }

        public ParametersManagerModule ParametersManager { get; }
    }

    public class Kernel
    {
        public Kernel(string domainId)
        {
            this.DomainId = domainId;
            this.ElementsProvider = new ElementsProvider();
        }

        public string DomainId { get; }

        public ElementsProvider ElementsProvider { get; }
    }

    public class ElementsProvider : Dictionary<string, object>
    {
        public T GetElement<T>(string id) where T : class
        {
            object element;
            return this.TryGetValue(id, out element) ? element as T : null;
        }
    }
}
