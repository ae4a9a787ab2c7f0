/*
 * Changes the ProCamera2D follow targets when a timeline event starts: it adds, removes, replaces,
 * or restores a saved set. Every change is passed the event's Duration as its transition time.
 * With _save set, the targets as they were before the action are cloned and queued in a static
 * collection shared by all instances. A later Restore event takes the oldest saved set out of that
 * collection and re-adds its transforms, influences and offsets.
 */
using System.Collections.Generic;
using System.Linq;
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;

namespace LostInBardo {
    public class CameraTargetControl : EventAction {
	
        public enum Action {
            Add,
            Remove,
            Replace,
            Restore
        }
	
        /// <summary>
        /// This is a Queue, so Restore brings back the oldest saved snapshot first (first in, first
        /// out), not the most recent one.
        /// </summary>
        static Queue<CameraTarget[]> TargetsStack = new Queue<CameraTarget[]>();
	
        [System.Serializable]
        public struct Target {
            public WeakGameObject Actor;
            public Vector2 Influence;
        }
	
        [SerializeField]
        Action _action;

        [SerializeField]
        bool _save = false;
        [SerializeField]
        List<Target> _targets = new List<Target>();
	
	
        protected override void OnStart(float startTime) {
            var proCam = ProCamera2D.Instance;
		
            CameraTarget[] currentTargets = null;
            // The snapshot is taken before the switch runs, so it holds the targets that existed
            // before this event's change.
            if(_save) {
                currentTargets = proCam.CameraTargets.Select(x => x.Clone()).ToArray();
            }
			
            switch(_action) {
                case Action.Add:
                    foreach(var target in _targets) {
                        proCam.AddCameraTarget(target.Actor.GameObject.transform, target.Influence.x, target.Influence.y, Duration);
                    }
                    break;
			
                case Action.Remove:
                    foreach(var target in _targets) {
                        proCam.RemoveCameraTarget(target.Actor.GameObject.transform, Duration);
                    }
                    break;
			
                case Action.Replace:
                    // Replace clears every current target, then adds the configured ones. An empty
                    // _targets list leaves the camera with no targets.
                    proCam.RemoveAllCameraTargets(Duration);
			
                    foreach(var target in _targets) {
                        proCam.AddCameraTarget(target.Actor.GameObject.transform, target.Influence.x, target.Influence.y, Duration);
                    }
                    break;

                case Action.Restore:
                    // Targets are cleared even when there is nothing to restore, so a Restore with
                    // an empty queue leaves the camera without targets and only logs an error.
                    proCam.RemoveAllCameraTargets(Duration);
                    if(TargetsStack.Count > 0) {
                        var cameraTarget = TargetsStack.Dequeue();
				
                        foreach(var target in cameraTarget) {
                            proCam.AddCameraTarget(target.TargetTransform, target.TargetInfluenceH, target.TargetInfluenceV, Duration, target.TargetOffset);
                        }
                    } else {
                        Debug.LogError("CameraTargetControl: лишний вызов Restore - восстанавливать не чего!");
                    }
                    break;
            }
		
            // The snapshot is queued after the action. A Restore with _save set therefore takes
            // the old set out and then queues the pre-restore targets at the back of the queue.
            if(currentTargets != null) {
                TargetsStack.Enqueue(currentTargets);
            }
        }
    }
}
