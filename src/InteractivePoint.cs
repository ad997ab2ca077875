/*
 * Each frame this object aims at Obj and then turns half a turn, so its forward axis points
 * straight away from Obj.
 */
using UnityEngine;

public class InteractivePoint : MonoBehaviour
{
    public GameObject Obj;

    private void Update()
    {
        transform.LookAt(Obj.transform);
        // Rotate works in local space by default, so this spins the aimed object about its own Y
        // axis and leaves its back (-Z) toward Obj.
        transform.Rotate(0, 180, 0);
    }

    private void LookAt(Transform who, Transform where)
    {
        Transform[] childs = new Transform[who.childCount];
        int j = 0;
        while (who.childCount > 0)
        {
            Transform child = who.GetChild(0);
            childs[j++] = child;
            child.parent = null;
            LookAt(child, where);
        }

        //Сам поворот GO
        who.LookAt(where);

        //Сноб родительские GO
        for (int i = 0; i < childs.Length; i++)
        {
            childs[i].parent = who;
        }
    }

}
