// Stand-in for the host framework (ArchitectureLayer): only what the GetModbusTCPChannels service and the example call.
using DD.SysDev.Architecture;

namespace ArchitectureLayer.Services
{
    public interface IServiceOwner
    {
        Kernel Kernel { get; }
    }

    public abstract class SynchronousService
    {
        protected Kernel kernel;

        protected SynchronousService(string serviceId, IServiceOwner serviceOwner)
        {
            this.kernel = serviceOwner.Kernel;
        }

        public object[] Execute(params object[] arguments)
        {
            return this.DoExecute(arguments);
        }

        protected abstract object[] DoExecute(params object[] arguments);
    }
}
