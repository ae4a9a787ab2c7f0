/*
 * Quits the application when called, but only while InterfaceManager's MainMenu check passes.
 */
using UnityEngine;

namespace LostInBardo
{
	public class ExitApplication : MonoBehaviour
	{
		public void ExitApp()
		{
			if (InterfaceManager.Instance.MainMenu)
			{
                Application.Quit();
			}
		}
	}
}
