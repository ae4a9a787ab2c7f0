/*
 * Base for components that turn their own state into a SaveValues and apply one back on load.
 */
using UnityEngine;
using LostInBardo;

namespace LostInBardo {
    public abstract class Saveable : MonoBehaviour {
        public abstract SaveValues OnSave();
        public abstract void OnLoad(SaveValues values);
    }
}
