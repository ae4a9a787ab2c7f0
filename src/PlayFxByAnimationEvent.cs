/*
 * Spawns one of three particle prefabs at its matching locator when startFx, startFx2 or startFx3
 * is called, for example from an animation event. Each copy takes the prefab's own local rotation
 * as its world rotation and is then parented to the locator, so it moves with it afterwards. The
 * three methods differ only in which prefab and locator pair they use.
 */
using UnityEngine;

namespace LostInBardo
{
    public class PlayFxbyAnimationEvent : MonoBehaviour
    {
        public ParticleSystem partsysPrefab = null;
        public GameObject _Fxlocator = null;
        public ParticleSystem partsysPrefab2 = null;
        public GameObject _Fxlocator2 = null;
        public ParticleSystem partsysPrefab3 = null;
        public GameObject _Fxlocator3 = null;
       

        public void startFx()
        {
            // The Euler angles are read from the prefab's local rotation, so the spawned copy is
            // turned the same way the prefab itself is.
            Vector3 rot = new Vector3(
                partsysPrefab.transform.localRotation.eulerAngles.x,
                partsysPrefab.transform.localRotation.eulerAngles.y,
                partsysPrefab.transform.localRotation.eulerAngles.z);

            ParticleSystem partsys = (ParticleSystem)Instantiate(partsysPrefab, _Fxlocator.transform.position, Quaternion.Euler(rot));
            // SetParent keeps the world position and rotation given by Instantiate and only makes
            // the copy follow the locator from then on.
            partsys.transform.SetParent(_Fxlocator.transform);// set parent - in the case of a skinned mesh
        }

        public void startFx2()
        {
            Vector3 rot = new Vector3(
            partsysPrefab2.transform.localRotation.eulerAngles.x,
            partsysPrefab2.transform.localRotation.eulerAngles.y,
            partsysPrefab2.transform.localRotation.eulerAngles.z);

            ParticleSystem partsys = (ParticleSystem)Instantiate(partsysPrefab2, _Fxlocator2.transform.position, Quaternion.Euler(rot));
            partsys.transform.SetParent(_Fxlocator2.transform);// set parent - in the case of a skinned mesh
        }

        public void startFx3()
        {
            Vector3 rot = new Vector3(
                partsysPrefab3.transform.localRotation.eulerAngles.x,
                partsysPrefab3.transform.localRotation.eulerAngles.y,
                partsysPrefab3.transform.localRotation.eulerAngles.z);

            ParticleSystem partsys = (ParticleSystem)Instantiate(partsysPrefab3, _Fxlocator3.transform.position, Quaternion.Euler(rot));
            partsys.transform.SetParent(_Fxlocator3.transform);
        }
    }
}
