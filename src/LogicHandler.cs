/*
 * Records the installed car body and aerodynamic tuning, tells the interior menu, then refreshes
 * car elevation. Installing an interior fires the optional callback, then hides the car and shows
 * the interior panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class LogicHandler : MonoBehaviour
{

    public CarsButtonsPanel.CarKuzov currentKuzov { get; protected set; }

	public TuningsButtonsPanel.TuningAerodynamics CurrentTuningAerodynamics { get; protected set; }

    public UnityEngine.Events.UnityAction _InteriorInstalled;

    public InteriorObject currentInterior
    {
        get
        {
            // Read through the shared container on each access and not kept here.
            return RootContainer.RC.interiorPanel.interiorRoot.interiorObject;
        }
    }

    public void CarKuzovInstalled( CarsButtonsPanel.CarKuzov kuzov )
    {        
        currentKuzov = kuzov;
		// A non-null body clears any previously installed aerodynamic tuning.
		if(kuzov != null){
			CurrentTuningAerodynamics = null;
		}
		RootContainer.RC.interiorMenu.KuzovInstalled( kuzov );
        scaleDiskAction.UpdateCarElevation();
    }

	public void TuningInstalled( TuningsButtonsPanel.TuningAerodynamics tuningAerodynamics )
	{        
		CurrentTuningAerodynamics = tuningAerodynamics;
		
		// Reads kuzovs[0], so the tuning needs at least one entry in kuzovs.
		Debug.Log("TuningInstalled id=" + tuningAerodynamics.id + " kuzov id=" + tuningAerodynamics.kuzovs[0].kuzov_id);
		RootContainer.RC.interiorMenu.TuningInstalled( tuningAerodynamics );
		Debug.Log("UpdateCarElevation TuningInstalled");
		scaleDiskAction.UpdateCarElevation();
	}


    public void InteriorInstalled( InteriorObject interior )
    {
        // The callback fires on every call, even when interior is null.
        if( _InteriorInstalled != null )
        {
            _InteriorInstalled();
        }

        // A null interior leaves the car and panels unchanged.
        if( interior != null )
        {
            RootContainer.RC.carContainer.EnableCar( false );

            RootContainer.RC.interiorMenu.InteriorInstalled( interior );
            
            RootContainer.RC.interiorPanel.gameObject.SetActive( true );
            RootContainer.RC.interiorPanel.InteriorInstalled( interior );
        }
    }
}
