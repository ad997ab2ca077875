/*
 * Declares the serializable reply shapes for the garage's saved-car calls. The add, update and
 * delete replies carry no fields. A saved-car record bundles body, paint, wheel, tuning and brake
 * settings with nested paint lists and a brake part description. GarageRequestsMaker constrains
 * its type parameters to these classes, and CarBuilder reads the saved-car record field by field
 * to rebuild a car.
 */
using System;
using System.Collections.Generic;
using UI.Garage;
using UnityEngine;

namespace Garage
{
    public partial class GarageApiAnswers
    {
        /// <summary>
        /// Marker interface that places the garage replies under ServerAPI's answer type; it adds
        /// no members.
        /// </summary>
        public interface IGarageApiAnswer : ServerAPI.IApiAnswer { }

        [Serializable]
        public class AddUCarAnswer : IGarageApiAnswer
        {

        }

        [Serializable]
        public class UpdateUCarAnswer : IGarageApiAnswer
        {

        }

        /// <summary>
        /// kuzov_id and tuning_id are plain ids beside the nested kuzov and tuning_aerodynamics
        /// objects. CarBuilder treats the tuning object as active only when tuning_id is positive
        /// and equals its id.
        /// </summary>
        [Serializable]
        public class GetUCarsAnswer : IGarageApiAnswer
        {


			public int id;
			public int kuzov_id;
			public CarsButtonsPanel.CarKuzov kuzov;
			public float toneGlass;
			public float razval;
			public float offset_front;
			public float offset_rear;
			public float suspension;
			public string material;
			public string color;
			public string texture;
			public int wheel_id;
			public int wheel_diam;
			public List<WheelPaint> wheel_paints;
			public apiDisk.CarDisk wheel;
			public int tuning_id;
			public TuningsButtonsPanel.TuningAerodynamics tuning_aerodynamics;
			public int brake_id;
			public List<BrakePaint> brake_paints;
			public TuningBrakes tuning_brakes;
		}

		[Serializable]
		public class WheelPaint
		{
			public int id;
			public int ucar_id;
			public string part;
			public string color;
			public string mode;
		}

		[Serializable]
		public class BrakePaint
		{
			public int id;
			public string part;
			public string color;
			public string mode;
		}

		[Serializable]
		public class TuningBrakes
		{
			public int id;
			public int topic_id;
			public int brand_id;
			public string brand_name;
			public string artikul;
			public string title;
			public string description;
			public string bundle;
			public string bundleAndr;

			public ulong udate;

			public List<TuningsButtonsPanel.Kuzov> kuzovs;

			public JsonImage image;

			/// <summary>
			/// Android reads bundleAndr; every other platform value, editor ones included, reads
			/// bundle.
			/// </summary>
			public string GetBundle()
			{
				switch (Application.platform)
				{
					case RuntimePlatform.Android:
						return bundleAndr;
					default:
						return bundle;
				}
			}
		}

		[Serializable]
        public class DeleteUCarAnswer : IGarageApiAnswer
        {

        }
    }
}
