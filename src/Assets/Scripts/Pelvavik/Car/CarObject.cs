/*
 * Finds the parts of a car model by name and groups them by kind. A static table maps name
 * fragments to a ModType, and several fragments can share one type. InitMods does its work once
 * per instance: it attaches a CarModification to every child whose name contains a fragment, then
 * stores the parts in MyMods and, by type, in ModLists. It then turns the spoiler, hood, doors and
 * all-animation controls on RootContainer.RC on or off, depending on whether this car has such
 * parts.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Pelvavik.Car
{
    public class CarObject : MonoBehaviour
    {
        public enum ModType
        {
            Toyka,
            SpoilerAnimation,
            HoodAnimation,
            DoorsAnimation,
            CoverAnimation,
            Interior,
            ToneGlass,
            CPaint,
            AllAnims,
            Unknown
        }

        /// <summary>
        /// Keys are matched as case-sensitive substrings of transform names, so a child named
        /// Body_c_paint_01 is typed CPaint.
        /// </summary>
        public static Dictionary<string, ModType> ModTypes;

        private bool modsInited;
        public List<CarModification> MyMods = new List<CarModification>();
        public Dictionary<ModType, List<CarModification>> ModLists = new Dictionary<ModType, List<CarModification>>();
        public AssetBundle bundle;

        static CarObject()
        {
            ModTypes = new Dictionary<string, ModType>() {
                                                             { "toyka" , ModType.Toyka },
                                                             { "SPOILER_ANIMATION" , ModType.SpoilerAnimation },
                                                             { "SpoilerPivot" , ModType.SpoilerAnimation },
                                                             { "interior" , ModType.Interior },
                                                             { "tone-glass" , ModType.ToneGlass },
                                                             { "c-paint", ModType.CPaint },
                                                             { "c_paint", ModType.CPaint },
                                                             { "HoodPivot",  ModType.HoodAnimation },
                                                             { "DoorsPivot", ModType.DoorsAnimation},
                                                             { "CasePivot", ModType.CoverAnimation },
                                                             { "CoverPivot", ModType.CoverAnimation },
                                                             { "AllPivot", ModType.AllAnims }
                                                         };
        }

        void Start()
        {
            InitMods();
        }

        public void InitMods()
        {
            // Both Start and CarContainer.InstallCar call this method. Without the guard, a second
            // call would add a second CarModification to every matched part.
            if (modsInited)
                return;

            List<CarModification> mods = new List<CarModification>();

            foreach (KeyValuePair<string, ModType> entry in ModTypes)
            {
                string fragment = entry.Key;
                ModType mType = entry.Value;

                // Passing true includes inactive children and, as GetComponentsInChildren does,
                // this object itself. The list is fetched again for every fragment.
                Transform[] transforms = GetComponentsInChildren<Transform>(true);

                foreach (Transform tr in transforms)
                {
                    // A name containing two fragments, such as one holding both SpoilerPivot and
                    // AllPivot, gets one component per fragment, each with its own type.
                    if (tr.name.Contains(fragment))
                    {
                        CarModification mod = tr.gameObject.AddComponent<CarModification>();
                        mod.Type = mType;
                        mod.Init();
                        mods.Add(mod);

                        // ModLists only has keys for types that were found, so readers must check
                        // ContainsKey before indexing.
                        if (ModLists.ContainsKey(mType))
                        {
                            ModLists[mType].Add(mod);
                        }
                        else
                        {
                            ModLists[mType] = new List<CarModification>();
                            ModLists[mType].Add(mod);
                        }
                    }
                }
            }


            bool hasSpoilerAnimations = false;
            bool hasDoorsAnimations = false;
            bool hasHoodAnimations = false;
            bool hasAllAnimations = false;

            // Only the four animation kinds that have a control are flagged; parts of any other
            // type leave the flags as they are.
            foreach  (CarModification mod in mods)
            {
                if (mod.Type == ModType.SpoilerAnimation)
                {
                    hasSpoilerAnimations = true;
                }
                else if (mod.Type == ModType.HoodAnimation)
                {
                    hasHoodAnimations = true;
                }
                else if (mod.Type == ModType.DoorsAnimation)
                {
                    hasDoorsAnimations = true;
                }
                else if (mod.Type == ModType.AllAnims)
                {
                    hasAllAnimations = true;
                }
            }

            MyMods = mods;

            // A flag stays false when no part of that type was found, so the matching control is
            // disabled for this car.
            RootContainer.RC.spoilerControl.SetEnabled(hasSpoilerAnimations);
            RootContainer.RC.hoodControl.SetEnabled(hasHoodAnimations);
            RootContainer.RC.doorsControl.SetEnabled(hasDoorsAnimations);
            RootContainer.RC.allControl.SetEnabled(hasAllAnimations);

            modsInited = true;
        }

        
    }
}
