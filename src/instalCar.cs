/*
 * Shows one car prefab from the car array at a time, indexed by a static carIndex shared by every
 * instance. Awake spawns the current car. nextCarInst and backCarInst spawn the neighbouring car,
 * then find the previous clone by its "carN(Clone)" name and destroy it.
 */
using UnityEngine;
using Assets.Scripts.Pelvavik.UI;

public class instalCar : MonoBehaviour {
    public GameObject[] car;
    public static int carIndex = 0;
	void Awake () {
        // The prefab itself is renamed so its clone is called "carN(Clone)", the name the Find
        // calls depend on.
        car[carIndex].name = "car" + carIndex;
        GameObject.Instantiate(car[carIndex]);
	}

    public void nextCarInst()
    {
        // The guard lets carIndex reach at most 25, so the array needs at least 26 entries.
        if(carIndex <= 24)
        {
            carIndex++;
            car[carIndex].name = "car" + carIndex;
            GameObject.Instantiate(car[carIndex]);
            // For example, stepping from 3 to 4 spawns "car4(Clone)" and then destroys
            // "car3(Clone)".
            if (GameObject.Find("car" + (carIndex-1) + "(Clone)") != null)
            {
                GameObject carClone = GameObject.Find("car" + (carIndex - 1) + "(Clone)");
                Destroy(carClone);
            }
        }
    }

    public void backCarInst()
    {
        if (carIndex >= 1)
        {
            carIndex--;
            car[carIndex].name = "car" + carIndex;
            GameObject.Instantiate(car[carIndex]);
            if (GameObject.Find("car" + (carIndex + 1) + "(Clone)") != null)
            {
                GameObject carClone = GameObject.Find("car" + (carIndex + 1) + "(Clone)");
                Destroy(carClone);
            }
        }
    }
}
