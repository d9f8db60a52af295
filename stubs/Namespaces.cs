// Stands in for the DoozyUI and Unity.Jobs namespaces, which the game imports but does not use.
namespace DoozyUI
{
    internal class DoozyUIStandIn
    {
    }
}

namespace Unity.Jobs
{
    internal class JobsStandIn
    {
    }
}
