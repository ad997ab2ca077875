/*
 * Logs a line prefixed with the inspector-set SceneName when Luna1 or Luna2 is called; Luna2 also
 * logs the message it receives.
 */
using UnityEngine;

namespace Client
{
    public class Synchrophasotron : MonoBehaviour
    {
        public string SceneName = string.Empty;

        public void Luna1()
        {
            Debug.Log(SceneName + " Luna1");
        }

        public void Luna2(string msg)
        {
            Debug.Log(SceneName + " Luna2, msg: "+msg);
        }
    }
}
