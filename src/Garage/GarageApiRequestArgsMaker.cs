/*
 * Builds the form-field dictionaries sent with the garage's saved-car requests. The add and update
 * fields come from the live scene (sliders, car painter, disk painter parts) and from JSON
 * snapshots of the chosen body, disk and brakes kept in PlayerPrefs. So the scene references must
 * be assigned and those snapshots written before a call. Every builder starts with the AccessToken
 * from PlayerPrefs and returns null when it is missing. Nested lists are flattened into keys such
 * as wheel_paints[0][part].
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Tools;
using UI.Garage;
using UnityEngine;

namespace Garage
{
    public class GarageApiRequestArgsMaker : Singleton<GarageApiRequestArgsMaker>
    {
		public CarContainer CarContainer;
		public instalDisksScena2 InstalDisksScena2;
		public apiDisk apiDisk;
		public CarPainter CarPainter;
		public DiskPainterController DiskPainterController;
		public LogicHandler LogicHandler;

		public GarageApiRequestArgsMaker()
		{
			// Maps each disk paint mode to its text form. Only the values are used, as the list of
			// material names accepted as a mode.
			DiskPaintModeStringsMatching = new Dictionary<DiskPaintMode, string>
			{
				{ DiskPaintMode.Unknown,"Unknown"},
				{ DiskPaintMode.Chrome,"Chrome"},
				{ DiskPaintMode.Glossy,"Glossy"},
				{ DiskPaintMode.Matte,"Matte"},
			};
		}

		readonly Dictionary<DiskPaintMode, string> DiskPaintModeStringsMatching;


        /// <summary>
        /// Reuses the full add-car field set and appends the id of the record to update. A null
        /// from the add builder passes straight through.
        /// </summary>
        public Dictionary<string, string> MakeArgsForUpdateUCar(int updatableCarId)
        {
            Dictionary<string, string> args = MakeArgsForAddUCar();

            if (args == null)
                return null;

            args.Add("ucar_id", updatableCarId.ToString());

            return args;
        }

        public Dictionary<string, string> MakeArgsForAddUCar()
        {

			

            Dictionary<string, string> args = new Dictionary<string, string>();

            // Any exception in this block is logged and turns the whole result into null rather
            // than a partial dictionary.
            try
            {
                string myToken = PlayerPrefs.GetString("AccessToken", string.Empty);
                if (string.IsNullOrEmpty(myToken))
                {
                    Debug.LogError("No token");
                    return null;
                }
                args.Add("token", myToken);

				float toneGlass = CarContainer.sliderTonirovo4ka.value;
				// InvariantCulture keeps '.' as the decimal separator, so 0.5 is sent as "0.5"
				// even under a locale that writes "0,5".
				args.Add("toneGlass", toneGlass.ToString(CultureInfo.InvariantCulture));

				float suspension = CarContainer.posadkaSlider.value;
				args.Add("suspension", suspension.ToString(CultureInfo.InvariantCulture));

				float offsetFront = InstalDisksScena2.viletDiskFront.value;
				args.Add("offset_front", offsetFront.ToString(CultureInfo.InvariantCulture));

				float offsetBack = InstalDisksScena2.viletDiskBack.value;
				args.Add("offset_rear", offsetBack.ToString(CultureInfo.InvariantCulture));

				float razvalValue = InstalDisksScena2.razval.value;
				args.Add("razval", razvalValue.ToString(CultureInfo.InvariantCulture));

				// Without a readable body snapshot, the later kuzov.isTuning read fails and the
				// catch returns null.
				CarsButtonsPanel.CarKuzov kuzov = JsonUtility.FromJson<CarsButtonsPanel.CarKuzov>(PlayerPrefs.GetString("saveCarJson"));

				apiDisk.CarDisk disk = JsonUtility.FromJson<apiDisk.CarDisk>(PlayerPrefs.GetString("saveDiskJson"));
				if (disk != null)
				{
					int discId = 0;
					// A disk snapshot with id 0 falls back to the body's OEM wheel id. For
					// example, disk.id 0 with OEM_wheel_id 57 sends wheel_id 57, while 0 from both
					// returns null.
					if (disk.id != 0)
                    {
						discId = disk.id;
                    }
					else
					{
						Debug.Log("Try get OEM wheel ID...");
						if(kuzov != null && kuzov.OEMWheel != null)
                        {
							discId = kuzov.OEMWheel.OEM_wheel_id;
						}
					}

					if(discId == 0)
                    {
						Debug.LogError("No discId");
						return null;
                    }

			

					args.Add("wheel_id", discId.ToString());

					args.Add("wheel_diam", scaleDiskAction.GetCurrentDiam().ToString());

                }
				else
				{
					// With no disk snapshot, both wheel fields are sent as -1.
					args.Add("wheel_id", "-1");
					args.Add("wheel_diam", "-1");
				}

				// A plain body sends the scene's current car id and tuning_id 0. A tuning body
				// sends the id and tuningId stored in its snapshot, which CarBuilder.BuildCar
				// writes when it rebuilds a tuning package.
				if (!kuzov.isTuning)
				{
					args.Add("kuzov_id", CarContainer.GetCurrentCarId().ToString());
					args.Add("tuning_id", "0");
				}
                else
				{
					args.Add("kuzov_id", kuzov.id.ToString());
					args.Add("tuning_id", kuzov.tuningId.ToString());
				}

				// The paint mode enum goes out as its integer value; CarBuilder.BuildOther reads
				// it back with int.TryParse.
				args.Add("material", ((int)CarPainter.currentPaintMode).ToString());

				// ToHtmlStringRGB gives six hex digits with no '#' and no alpha, for example
				// "FF0000" for red. Readers prepend '#' before parsing.
				string carBodyColorString = ColorUtility.ToHtmlStringRGB(CarPainter.lastColor);
				args.Add("color", carBodyColorString);

				// "none" marks an untextured body. CarBuilder treats it, and "0", as no texture,
				// and otherwise matches the name against its loaded textures.
				string carTexture = "none";
				if (CarPainter.savedTexture != null)
				{
					carTexture = CarPainter.savedTexture.name;
				}
				args.Add("texture", carTexture);

                // Only the first disk painter's parts are sent. Parts with no entries are skipped
                // and iter counts only parts actually written, so indexes stay contiguous from 0.
                if (DiskPainterController.Painters != null && DiskPainterController.Painters.Count != 0)
                {
                    DiskPainter diskPainter = DiskPainterController.Painters[0];

					int iter = 0;

					foreach (var item in diskPainter.MyParts)
					{
						if (item.Value.Count == 0)
							continue;

						string paintPart = item.Key.ToString();
						// Each part reports the colour and material name of its first entry only.
						string paintColor = ColorUtility.ToHtmlStringRGB(item.Value[0].GetActualColor());

						string paintMode =item.Value[0].MyMaterial.name;

						args.Add("wheel_paints[" + iter + "][part]", paintPart);
						args.Add("wheel_paints[" + iter + "][color]", paintColor);

						// A material name not found among the mode strings is sent as "Unknown".
						// CarBuilder.PaintDisk leaves the part's mode unchanged for that value.
						bool found = false;

						foreach (var modeString in DiskPaintModeStringsMatching.Values)
						{
							if (paintMode.Equals(modeString))
							{
								found = true;
								break;
							}
						}

						if (found)
							args.Add("wheel_paints[" + iter + "][mode]", paintMode);
                        else
							args.Add("wheel_paints[" + iter + "][mode]", DiskPaintModeStringsMatching[DiskPaintMode.Unknown]);




						iter++;
					}
                }


				// Brake fields are sent only when a Brakes snapshot exists. Its id becomes
				// brake_id, and each BrakesPainter colour entry becomes one brake_paints[i] group
				// with part key, hex colour and material.
				if (PlayerPrefs.HasKey("Brakes"))
				{
					GarageApiAnswers.TuningBrakes brakes = JsonUtility.FromJson<GarageApiAnswers.TuningBrakes>(PlayerPrefs.GetString("Brakes"));

					args.Add("brake_id", brakes.id.ToString());

					int iter = 0;

					var brakesColors = BrakesPainter.GetColors();

					foreach (var item in brakesColors)
					{
						args.Add("brake_paints[" + iter + "][part]", item.key.ToString());

						string paintColor = ColorUtility.ToHtmlStringRGB(item.color);
						args.Add("brake_paints[" + iter + "][color]", paintColor);

						args.Add("brake_paints[" + iter + "][mode]", item.material.ToString());


						iter++;
					}

				}

			}
			catch (Exception ex)
            {
                Debug.Log("Error while make Args! " + ex);

                return null;
            }

            return args;
        }

        /// <summary>
        /// Listing saved cars needs only the token.
        /// </summary>
        public Dictionary<string, string> MakeArgsForGetUCars()
        {
            Dictionary<string, string> args = new Dictionary<string, string>();

            string myToken = PlayerPrefs.GetString("AccessToken", string.Empty);
            if (string.IsNullOrEmpty(myToken))
            {
                Debug.LogError("No token");
                return null;
            }
            args.Add("token", myToken);

            return args;
        }

        /// <summary>
        /// Sends the token and the id of the record to remove; returns null when the token is
        /// missing.
        /// </summary>
        public Dictionary<string, string> MakeArgsForDeleteUCar(int removableCarId)
        {
            Dictionary<string, string> args = new Dictionary<string, string>();

            string myToken = PlayerPrefs.GetString("AccessToken", string.Empty);
            if (string.IsNullOrEmpty(myToken))
            {
                Debug.LogError("No token");
                return null;
            }
            args.Add("token", myToken);
            args.Add("ucar_id", removableCarId.ToString());

            return args;
        }
    }
}
