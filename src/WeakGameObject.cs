using System;
using System.Linq;
using UnityEngine;

namespace LostInBardo
{
    /// <summary>
    /// A reference to a scene object by its name, for scenario steps: they are assets and cannot
    /// point at scene objects, so the object is looked up when it is asked for.
    /// </summary>
    [Serializable]
    public struct WeakGameObject
    {
        public string Name;

        /// <summary>
        /// True when no object is named.
        /// </summary>
        public bool IsNull
        {
            get { return string.IsNullOrEmpty(Name); }
        }

        /// <summary>
        /// The first scene object with that name, inactive ones too so that a step can switch an
        /// object on; null when there is none. Prefabs and assets belong to no scene and are
        /// skipped.
        /// </summary>
        public GameObject GameObject
        {
            get
            {
                var name = Name;
                return Resources.FindObjectsOfTypeAll<GameObject>().FirstOrDefault(obj => obj.name == name && !string.IsNullOrEmpty(obj.scene.name));
            }
        }
    }
}
