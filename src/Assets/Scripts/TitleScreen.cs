/*
 * Title menu actions: erase all saved PlayerPrefs progress, or load scene index 1.
 */
using UnityEngine;

public class TitleScreen : MonoBehaviour
{
    public void ClearSaveData()
    {
        PlayerPrefs.DeleteAll();
    }

    public void StartGame()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(1);
    }
}
