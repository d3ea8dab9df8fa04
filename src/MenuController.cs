/*
 * Runs the main menu buttons. Each button plays its clip, waits for the clip's length with a
 * coroutine, then either loads the game scene or quits.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuController : MonoBehaviour
{
    private AudioSource audioSource;

    [SerializeField]
    private AudioClip newgameclip;

    [SerializeField]
    private AudioClip quitclip;

    void Start()
    {
        Application.targetFrameRate = 144;

        audioSource = GetComponent<AudioSource>();
    
    }

    public void ChangeScene()
    {
        PlaySoundAndWait(newgameclip, () =>
        {
            SceneManager.LoadScene("MainScene");
            // Resets timer, speed and over on the persistent GameManager, so the run starts from
            // zero and the spawn loops, which stop once over is true, can run.
            GameManager.Instance.StartGame();
        });
    }

    public void QuitGame()
    {
        PlaySoundAndWait(quitclip, () =>
        {
            Application.Quit();
        });
    }

    public void PlaySoundAndWait(AudioClip clip, System.Action callback)
    {
        audioSource.PlayOneShot(clip);
        float clipLength = clip.length;
        StartCoroutine(WaitForClipToEnd(clipLength, callback));
    }

    private System.Collections.IEnumerator WaitForClipToEnd(float clipLength, System.Action callback)
    {
        yield return new WaitForSeconds(clipLength);
        callback.Invoke();
    }

}
