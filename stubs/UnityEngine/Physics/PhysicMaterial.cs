// Stand-in for UnityEngine.PhysicMaterial (Unity engine): plain, keeps its values (compared by reference, e.g. by footstep surfaces).
namespace UnityEngine
{
    public class PhysicMaterial : Object
    {
    }
}
