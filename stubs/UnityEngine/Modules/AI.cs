// Stand-in for UnityEngine.AI: the game imports the namespace but uses none of its members.
namespace UnityEngine.AI { public class NavMeshAgent : Behaviour { } }
