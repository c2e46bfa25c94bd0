// Stand-in for the host framework: the service imports these namespaces but uses none of their types.
// A namespace exists in a referenced assembly only through a type, so each holds one empty internal class.
namespace ArchitectureLayer.Errors
{
    internal class Placeholder
    {
    }
}

namespace DD.SysDev.Errors
{
    internal class Placeholder
    {
    }
}

namespace ParametersManager.Plugins
{
    internal class Placeholder
    {
    }
}

namespace ParametersManager.Valorizations.Keys
{
    internal class Placeholder
    {
    }
}

namespace ParametersManager.Valorizations.Typing
{
    internal class Placeholder
    {
    }
}
