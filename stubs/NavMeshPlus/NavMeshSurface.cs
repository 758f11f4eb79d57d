// Stand-in for NavMeshPlus (not the package's code): building the surface is an operation that is done
// on the next frame; agents move straight, so no mesh is kept.
using UnityEngine;

namespace NavMeshPlus.Components
{
    public class NavMeshSurface : Behaviour
    {
        public AsyncOperation BuildNavMeshAsync() => Engine.Schedule(null);
    }
}

namespace NavMeshPlus.Extensions
{
    /// <summary>The game imports this namespace; nothing in it is called.</summary>
    internal static class Unused { }
}
