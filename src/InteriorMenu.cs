/*
 * Menu panel that shows the interior button only when the installed body or tuning carries a valid
 * salon. On enable it passes the salon in force to the interior panel, and a tuning's salon takes
 * precedence over the body's.
 */
using UnityEngine;

public class InteriorMenu : Panel
{
	public GameObject InteriorButton;

	#region Tunings and Kuzov
	public void TuningInstalled(TuningsButtonsPanel.TuningAerodynamics tuningAerodynamics)
	{
		var hasSalon = tuningAerodynamics != null && tuningAerodynamics.Salon != null && tuningAerodynamics.Salon.IsValid ();
		InteriorButton.SetActive (hasSalon);

		if (tuningAerodynamics != null) {
			
			Debug.Log(JsonUtility.ToJson(tuningAerodynamics));

			var interior = tuningAerodynamics.interior;

			// With interior true the tint slider stays usable and is set to 0. With false it is
			// locked at 1.
			var sli = RootContainer.RC.carContainer.sliderTonirovo4ka;

			if (sli != null) {
				sli.interactable = interior;	
				sli.value = interior ? 0 : 1;	
			}

		}

	}

	public void KuzovInstalled (CarsButtonsPanel.CarKuzov kuzov)
	{
		var hasSalon = kuzov != null && kuzov.Salon != null && kuzov.Salon.IsValid ();
		InteriorButton.SetActive (hasSalon);
	}

	#endregion

	protected override void Enable ()
	{
		base.Enable ();
		SetupInterior ();
	}

	void SetupInterior()
	{
		var logic = RootContainer.RC.logic;

		// With no body installed there is nothing to show, so the panel keeps whatever it had.
		if (logic.currentKuzov == null) {
			return;
		}


		var salon = logic.currentKuzov.Salon;

		// Any current tuning replaces the body's salon, even when that tuning's Salon is null,
		// which the interior panel treats as no salon.
		if (logic.CurrentTuningAerodynamics != null) 
		{
			salon = logic.CurrentTuningAerodynamics.Salon;
		}

		SetupInterior (salon);
	}

	void SetupInterior(SalonData salon)
	{
		RootContainer.RC.interiorPanel.SetupInterior (salon);
	}

	public void InteriorInstalled (InteriorObject interior)
	{
	}

	public void EnableCustom(bool custom)
	{
		// The panel is toggled only once some salon has finished installing.
		if (RootContainer.RC.interiorPanel.interiorRoot.installedSalon != null) {

			RootContainer.RC.interiorPanel.Show (custom);
		}
	}

}
