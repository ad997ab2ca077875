using UnityEngine;
using Assets.Scripts.Pelvavik.UI;

public class instalCar : MonoBehaviour {
    public GameObject[] car;
    public static int i = 0;
	void Awake () {
        car[i].name = "car" + i;
        GameObject.Instantiate(car[i]);
	}

    public void nextCarInst()
    {
        if(i <= 24)
        {
            i++;
            car[i].name = "car" + i;
            GameObject.Instantiate(car[i]);
            if (GameObject.Find("car" + (i-1) + "(Clone)") != null)
            {
                GameObject carClone = GameObject.Find("car" + (i - 1) + "(Clone)");
                Destroy(carClone);
            }
        }
    }

    public void backCarInst()
    {
        if (i >= 1)
        {
            i--;
            car[i].name = "car" + i;
            GameObject.Instantiate(car[i]);
            if (GameObject.Find("car" + (i + 1) + "(Clone)") != null)
            {
                GameObject carClone = GameObject.Find("car" + (i + 1) + "(Clone)");
                Destroy(carClone);
            }
        }
    }
}
