using UnityEngine;

namespace Grid
{
    /// <summary>
    /// The floor grid under the car. While the wheels spin, instalDisksScena2 sets currentSpeed and
    /// the grid slides back that many units a second, wrapping every cell, so the car seems to drive.
    /// </summary>
    public class Grid : MonoBehaviour
    {
        public float currentSpeed;
        public float cellSize = 1f;
        private float startZ;

        void Start()
        {
            startZ = transform.localPosition.z;
        }

        void Update()
        {
            Vector3 position = transform.localPosition;
            position.z = startZ - Mathf.Repeat(startZ - position.z + currentSpeed * Time.deltaTime, cellSize);
            transform.localPosition = position;
        }
    }
}
