/*
 * Placed in a scene, this loads build index 0 when no object named LevelManager exists, then
 * destroys its own GameObject either way.
 */
namespace LostInBardo
{
    using UnityEngine;
    using UnityEngine.SceneManagement;

    using Object = UnityEngine.Object;
 
    public class StartFromLoadingScene : MonoBehaviour
    {
        private void Start()
        {
            if (GameObject.Find("LevelManager") == null)
            {
                SceneManager.LoadScene(0);
            }

            Destroy(gameObject);
        }
    }
}
