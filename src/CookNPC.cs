/*
 * Declares an interactive item subclass that adds no behaviour of its own.
 */
using UnityEngine;

namespace LostInBardo
{
	public class CookNPC : ItemInteractive
	{
		public CookNPC()
		{

		}
	}
}
