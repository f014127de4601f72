/*
 * On Awake, calls Prealloc and then loads the scene at build index 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Preload : MonoBehaviour
{
    private void Prealloc(int sizeInMB)
    {
        var _ = new byte[sizeInMB * 1024 * 1024];
    }

    private void Awake()
    {
        Prealloc(8192);
        SceneManager.LoadScene(1);
    }
}
