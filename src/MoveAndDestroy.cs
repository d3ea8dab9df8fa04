/*
 * Scrolls scenery left at velocidade units per second, not scaled by game speed. It is destroyed
 * once it is a full screen width past the left edge.
 */
using UnityEngine;

public class MoveAndDestroy : MonoBehaviour
{
    public float velocidade = -1f; 

    void Update()
    {
        transform.position += new Vector3(-velocidade * Time.deltaTime, 0, 0);

        if (SaiuDaTela())
        {
            Destroy(gameObject);
        }
    }

    bool SaiuDaTela()
    {
        return Camera.main.WorldToViewportPoint(transform.position).x < -1f;
    }
}
