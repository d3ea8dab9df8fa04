/*
 * Holds the persistent game state: a speed multiplier that movers scale by, the elapsed-time
 * score, and the game-over flag. Update raises the multiplier and score while the game runs, and
 * GameOver shows the end overlay two seconds after setting the flag. Menu and Restart each play a
 * clip, wait for its length, then change scene; Restart first resets timer, speed and flag.
 * StartGame does the same reset without loading a scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using TMPro;
using System.Threading.Tasks;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance { get; private set; }
    public float speed = 1f;
    public TextMeshProUGUI score;
    public GameObject overCanva;
    public float timer;
    public float endTime;
    public bool over;

    private AudioSource audioSource;

    [SerializeField]
    private AudioClip newgameclip;

    [SerializeField]
    private AudioClip endgameclip;

    [SerializeField]
    private AudioClip quitclip;

    [SerializeField]
    private AudioClip backgroundclip;
    private void Awake()
    {
        Application.targetFrameRate = 144;

        audioSource = GetComponent<AudioSource>();

        PlaySound(backgroundclip);

        // The first instance survives scene loads, and any later copy is destroyed so one object
        // keeps the state.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }

        overCanva.SetActive(false);
        timer = 0f;
    }

    public void Menu()
    {
        PlaySoundAndWait(quitclip, () =>
        {
            SceneManager.LoadScene("MainMenu");
            overCanva.SetActive(false);
            score.enabled = false;
        });
    }
    public void Restart()
    {
        PlaySoundAndWait(newgameclip, () =>
        {
            overCanva.SetActive(false);
            timer = 0f;
            speed = 1f;
            over = false;

            score.enabled = true;

            SceneManager.LoadScene("MainScene");

        });
    }

    public void StartGame()
    {
        overCanva.SetActive(false);
        timer = 0f;
        speed = 1f;
        over = false;

        score.enabled = true;
    }


    /// <summary>
    /// Sets over at once, so the score and the spawn loops stop. After two seconds it shows the end
    /// overlay and plays the end clip.
    /// </summary>
    public async void GameOver()
    {
        over = true;
        await WaitForSecondsAsync(2f);
        overCanva.SetActive(true);

        PlaySound(endgameclip);
    }

    private async Task WaitForSecondsAsync(float delay)
    {
        await Task.Delay(System.TimeSpan.FromSeconds(delay));
    }

    void Update()
    {
        if (!over)
        {   
            timer += Time.deltaTime;
            // The score shows whole seconds survived, so 7.9 s shows 7.
            score.text = Mathf.FloorToInt(timer).ToString();
            // The multiplier rises by 0.05 per second, so after 20 seconds of play it is 2.0 and
            // every scaled movement runs twice as fast.
            speed += 0.05f * Time.deltaTime; 
        } else {
            endTime = timer;
        }

        print(over);
    }

    public void PlaySoundAndWait(AudioClip clip, System.Action callback)
    {
        audioSource.PlayOneShot(clip);
        float clipLength = clip.length;
        StartCoroutine(WaitForClipToEnd(clipLength, callback));
    }

    private IEnumerator WaitForClipToEnd(float clipLength, System.Action callback)
    {
        yield return new WaitForSeconds(clipLength);
        callback.Invoke();
    }

    public void PlaySound(AudioClip clip)
    {
        audioSource.PlayOneShot(clip);
    }
}
