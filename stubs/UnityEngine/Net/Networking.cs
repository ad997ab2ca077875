// Stand-in for the engine: UnityEngine.Networking. The game's scripts import the namespace but call none of it (WWW makes their requests).
namespace UnityEngine.Networking
{
    public class UnityWebRequest { }
}
