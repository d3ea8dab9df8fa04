/*
 * Controls the player's ball, which jumps between the top and bottom lanes on each Space press or
 * left click, flipping its tint and spin direction. Its spin is scaled by the shared game speed.
 * Hitting a wall stops input and spin and drops the ball under gravity, and touching an Up-tagged
 * object plays a sound.
 */
using UnityEngine;

public class ball : MonoBehaviour
{
    public float rotation_velocity = 100f;
    private float rotation_side;
    public float minPos = -0.6688f;
    public float maxPos = 0.6688f;

    [SerializeField]
    private AudioClip changesideclip;

    [SerializeField]
    private AudioClip changeTime;

    [SerializeField]
    private AudioClip dieclip;

    /// <summary>
    /// True while the ball is on the top lane, meaning the next press moves it to minPos.
    /// </summary>
    private bool invert = true;
    private bool died;
    private Rigidbody2D rb;
    private SpriteRenderer spriteRenderer;
    private AudioSource audioSource;

    void Start()
    {
        Application.targetFrameRate = 144;
        spriteRenderer = GetComponent<SpriteRenderer>();

        // Starts on the top lane with negative spin, matching invert being true.
        transform.position = new Vector3(transform.position.x, maxPos, transform.position.z);
        rotation_side = -rotation_velocity;
        died = false;

        rb = GetComponent<Rigidbody2D>();
        audioSource = GetComponent<AudioSource>();

        if (rb != null)
        {
            rb.gravityScale = 0;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!died)
        {
            if (Input.GetKeyDown(KeyCode.Space) || Input.GetMouseButtonDown(0))
            {
                if (invert == true)
                {
                    transform.position = new Vector3(transform.position.x, minPos, transform.position.z);
                    spriteRenderer.color = new Color(255, 255, 255, 0.7f);
                    rotation_side = rotation_velocity;

                    PlaySound(changesideclip);
                }
                else
                {
                    transform.position = new Vector3(transform.position.x, maxPos, transform.position.z);
                    spriteRenderer.color = new Color(0, 0, 0, 0.7f);
                    rotation_side = -rotation_velocity;

                    PlaySound(changesideclip);
                }

                invert = invert ? false : true;
            }

            // For example, a rotation_velocity of 100 at a multiplier of 1.5 turns the ball 150
            // degrees per second.
            transform.Rotate(0, 0, rotation_side * Time.deltaTime * GameManager.Instance.speed);
        }

    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.tag == "Wall")
        {
            // Setting died blocks all further input and rotation in Update, and a gravityScale of
            // 2 lets the ball fall.
            died = true;
            rotation_side = 0;
            PlaySound(dieclip);

            if (rb != null)
            {
                rb.gravityScale = 2;
            }
        }

        if (collision.gameObject.tag == "Up")
        {
            PlaySound(changeTime);
        }
    }

    /// <summary>
    /// Up objects play the same sound whether they are solid colliders or triggers.
    /// </summary>
    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Up")
        {
            PlaySound(changeTime);
        }
    }

    public void PlaySound(AudioClip clip)
    {
        audioSource.PlayOneShot(clip);
    }
}
