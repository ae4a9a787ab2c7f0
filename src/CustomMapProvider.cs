/*
 * Replaces the current PolyNav2D map with a hand-built one each time this component is enabled, in
 * the editor as well as in play mode.
 */
using PolyNav2D;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class CustomMapProvider : MonoBehaviour {
	void OnEnable () {
		// Just an example of calling SetCustomMap to create a custom navigation map.

		Vector2[] mapPoly = new Vector2[] {
			new Vector2(-10, -10),
			new Vector2(10, -10),
			new Vector2(10, 10),
			new Vector2(-10, 10)
		};
		Polygon navArea = new Polygon (mapPoly);

		List<Polygon> holes = new List<Polygon> ();
		Vector2[] hole = new Vector2[] {
			new Vector2 (-5, -5),
			new Vector2 (-5, 5),
			new Vector2 (5, 5),
			new Vector2 (5, -5)
		};
		Polygon holePoly = new Polygon (hole);
		holes.Add (holePoly);

		// The map is a 20×20 square with a 10×10 square hole at its centre; the hole's corners are
		// listed in the opposite winding from the outer square.
		PolyMap customMap = new PolyMap (navArea, holes.ToArray ());

		PolyNav2D.PolyNav2D.current.SetCustomMap (customMap);
	}
}
