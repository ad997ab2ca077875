// Stand-in for the Standard Assets image effect: nothing is rendered, the game only switches it on and off.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class Antialiasing : MonoBehaviour { }
}
