// The host's code standing in for the engine's scene files: the hooks where each job's panels join scene 1.
using UnityEngine;

public static partial class GameScenes
{
    /// <summary>
    /// Partial method declarations. The job files provide their bodies, and a partial method
    /// without a body is removed together with its calls.
    /// </summary>
    static partial void CarsJobUi(Transform canvas, RootContainer rc);
    static partial void RimsJobUi(Transform canvas, RootContainer rc);
    static partial void PaintJobUi(Transform canvas, RootContainer rc);
    static partial void BrakesJobUi(Transform canvas, RootContainer rc);
    static partial void InteriorJobUi(Transform canvas, RootContainer rc);
    static partial void AccountJobUi(Transform canvas, RootContainer rc);
    static partial void ToolsJobUi(Transform canvas, RootContainer rc);
    static partial void MainScreenJobUi(Transform canvas, RootContainer rc);

    /// <summary>
    /// Call order matters: AccountJobUi creates Purchaser, "Garage" and "OptionPanel", which
    /// MainScreenJobUi looks up afterwards.
    /// </summary>
    static void JobsUi(Transform canvas, RootContainer rc)
    {
        CarsJobUi(canvas, rc);
        RimsJobUi(canvas, rc);
        PaintJobUi(canvas, rc);
        BrakesJobUi(canvas, rc);
        InteriorJobUi(canvas, rc);
        AccountJobUi(canvas, rc);
        ToolsJobUi(canvas, rc);
        MainScreenJobUi(canvas, rc);
    }
}
