/*
 * Marks one car part found by CarObject with its ModType and caches the part's Animator and
 * MeshRenderer. Init does its work only once however often it is called, and Start tags the object
 * CarMod.
 */
using UnityEngine;

namespace Assets.Scripts.Pelvavik.Car
{
    public class CarModification : MonoBehaviour
    {
        public CarObject.ModType Type = CarObject.ModType.Unknown;
        public CarObject MyCar;
        public MeshRenderer Renderer;
        public Animator Animator;

        private bool inited;

        public void Init()
        {
            if (inited)
                return;

            Animator = GetComponent<Animator>();
            Renderer = GetComponent<MeshRenderer>();

            inited = true;
        }

        void Start()
        {
            Init();
            transform.tag = "CarMod";
        }
    }
}
