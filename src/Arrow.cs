/*
 * Moves a pickup left at the shared game speed. When the ball enters it, the shared speed drops by
 * a random amount and the pickup is removed.
 */
using UnityEngine;

public class Arrow : MonoBehaviour
{
    public float speed = -10f;

    private SpriteRenderer spriteRenderer;
    private AudioSource audioSource;

    [SerializeField]
    private AudioClip changeTime;

    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        audioSource = GetComponent<AudioSource>();
    }

    void Update()
    {    
        // The negative default moves it left. At speed -10 and a multiplier of 1.5 it travels 15
        // units per second.
        transform.position += new Vector3(speed * Time.deltaTime * GameManager.Instance.speed, 0f, 0f);

        // A missed pickup is removed once a tenth of the screen past the left edge, as walls are.
        if (Camera.main.WorldToViewportPoint(transform.position).x < -0.1)
        {
            Destroy(gameObject);
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Ball")
        {
            // Lowers the multiplier that every mover reads, which slows the whole game.
            GameManager.Instance.speed -= Random.Range(0.01f, 0.2f);
            PlaySound(changeTime);
            Destroy(gameObject);
        }
    }

    public void PlaySound(AudioClip clip)
    {
        audioSource.PlayOneShot(clip);
    }
}
