/*
 * Places one disk and one toy at each of four anchor objects when the component starts. The front
 * anchors FL and FR take their disk from pDisk, and the back anchors BL and BR take theirs from
 * zDisk. Both arrays are indexed by the shared static Ndisk, and every anchor gets the same
 * toys[toyN] prefab.
 */
using UnityEngine;
using UnityEngine.UI;

public class instalDisks : MonoBehaviour
{
    /// <summary>
    /// Static, so every instance shares one index. It must be set before Start runs and must be
    /// valid for both pDisk and zDisk.
    /// </summary>
    public static int Ndisk=0;
    public GameObject[] pDisk;
    public GameObject[] zDisk;
    public GameObject[] toys;
    /// <summary>
    /// Fixed at 1, so toys needs at least two entries.
    /// </summary>
    private int toyN=1;
    public Text diamText; 
    public GameObject FL, FR, BL, BR;

    // Start is called before the first frame update
    void Start()
    {
        GameObject FLdisk = Instantiate (pDisk[Ndisk]);
        // Names carry the index; for example, Ndisk 2 gives diskFL2.
        FLdisk.name = "diskFL" + Ndisk;
        // The copy is parented first and then given the anchor's world position and rotation. This
        // leaves it at zero local offset, so it moves with the anchor afterwards.
        FLdisk.transform.parent = FL.transform;  
        FLdisk.transform.position = FL.transform.position;
        FLdisk.transform.rotation = FL.transform.rotation;

        GameObject FLtoy = Instantiate (toys[toyN]);
        FLtoy.name = "toyNFL" + toyN;
        FLtoy.transform.parent = FL.transform;
        FLtoy.transform.position = FL.transform.position;
        FLtoy.transform.rotation = FL.transform.rotation;

        GameObject FRdisk = Instantiate (pDisk[Ndisk]);
        FRdisk.name = "diskFR" + Ndisk;
        FRdisk.transform.parent = FR.transform;
        FRdisk.transform.position = FR.transform.position;
        FRdisk.transform.rotation = FR.transform.rotation;

        GameObject FRtoy = Instantiate (toys[toyN]);
        FRtoy.name = "toyNFR" + toyN;
        FRtoy.transform.parent = FR.transform;
        FRtoy.transform.position = FR.transform.position;
        FRtoy.transform.rotation = FR.transform.rotation;

        // The back anchors use zDisk at the same index the front anchors used in pDisk.
        GameObject BLdisk = Instantiate (zDisk[Ndisk]);
        BLdisk.name = "diskBL" + Ndisk;
        BLdisk.transform.parent = BL.transform;
        BLdisk.transform.position = BL.transform.position;
        BLdisk.transform.rotation = BL.transform.rotation;

        GameObject BLtoy = Instantiate (toys[toyN]);
        BLtoy.name = "toyNBL" + toyN;
        BLtoy.transform.parent = BL.transform;
        BLtoy.transform.position = BL.transform.position;
        BLtoy.transform.rotation = BL.transform.rotation;

        GameObject BRdisk = Instantiate (zDisk[Ndisk]);
        BRdisk.name = "diskBR" + Ndisk;
        BRdisk.transform.parent = BR.transform;
        BRdisk.transform.position = BR.transform.position;
        BRdisk.transform.rotation = BR.transform.rotation;

        // Toys use one prefab index, so all four corners get matching toys.
        GameObject BRtoy = Instantiate (toys[toyN]);
        BRtoy.name = "toyNBR" + toyN;
        BRtoy.transform.parent = BR.transform;
        BRtoy.transform.position = BR.transform.position;
        BRtoy.transform.rotation = BR.transform.rotation;
    }
}
