/*
 * Moves each wall left at the shared game speed and turns upper-lane walls upright and dark. When
 * the ball hits any wall, it ends the game and freezes every wall, switching on gravity so they
 * fall.
 */
using UnityEngine;

public class MoveWall : MonoBehaviour
{
    public float velocidade = -10f; 
    private SpriteRenderer spriteRenderer;
    private Rigidbody2D rb;
    private bool pararMovimento;

    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        rb = GetComponent<Rigidbody2D>();
        if (rb != null)
        {
            rb.gravityScale = 0f; 
        }
        GameManager.Instance.overCanva.SetActive(false);
    }

    void Update()
    {
        if (!pararMovimento)
        {
            transform.position += new Vector3(velocidade * Time.deltaTime * GameManager.Instance.speed, 0, 0);
        }

        // Walls are spawned upside down, so those above the centre line are turned upright and
        // tinted dark at 70% alpha.
        if (transform.position.y > 0)
        {
            spriteRenderer.color = new Color(0, 0, 0, 0.7f); 
            transform.rotation = Quaternion.Euler(0, 0, 0);
        }

        if (LeftScreen())
        {
            Destroy(gameObject);
        }
    }

    bool LeftScreen()
    {
        return Camera.main.WorldToViewportPoint(transform.position).x < -0.1;
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.tag == "Ball")
        {
            GameManager.Instance.over = true;
            GameManager.Instance.GameOver();
            PararMovimentoParedes();
        }
    }

    void PararMovimentoParedes()
    {
        pararMovimento = true;
        MoveWall[] paredes = FindObjectsOfType<MoveWall>();
        // Setting velocidade to zero stops the other walls even though their pararMovimento stays
        // false. A gravityScale of 2 then drops them.
        foreach (MoveWall parede in paredes)
        {
            parede.velocidade = 0f;

             if (parede.rb != null)
            {
                parede.rb.gravityScale = 2; 
            }
        }

    }
}
