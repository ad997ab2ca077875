/*
 * On Start, activates every object in EnabledOnStart and then deactivates every object in
 * DisabledOnStart.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Tools
{
    public class OnStartActiveControl : MonoBehaviour
    {
        public List<GameObject> EnabledOnStart;
        public List<GameObject> DisabledOnStart;

        private void Start()
        {
            foreach (var go in EnabledOnStart)
            {
                go.SetActive(true);
            }

            // This loop runs second, so an object listed in both ends inactive.
            foreach (var go in DisabledOnStart)
            {
                go.SetActive(false);
            }
        }
    }
}
