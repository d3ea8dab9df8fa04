/*
 * While the game is running, this places a pickup at x = 11 on the upper or lower lane every 5 to
 * 10 seconds by default. It skips a slot when that spot already overlaps a collider on wallLayer.
 */
using UnityEngine;
using System.Collections;

public class ArrowSpawner : MonoBehaviour
{
    public GameObject arrowPrefab;
    public float spawnTimeMin = 5f;
    public float spawnTimeMax = 10f;
    public LayerMask wallLayer;
    public float checkRadius = 0.5f;

    void Start()
    {
        StartCoroutine(SpawnArrows());
    }

    IEnumerator SpawnArrows()
    {
        // Once over is set, the loop ends, and this coroutine starts again only when Start runs
        // again.
        while (!GameManager.Instance.over)
        {
            float spawnY = Random.Range(0, 2) == 0 ? -1.1f : 1.1f;
            Vector3 spawnPosition = new Vector3(11, spawnY, 0);

            bool hasWall = Physics2D.OverlapCircle(spawnPosition, checkRadius, wallLayer);

            if (!hasWall)
            {
                GameObject newArrow = Instantiate(arrowPrefab, spawnPosition, Quaternion.identity);
                newArrow.AddComponent<Arrow>();
            }

            float spawnDelay = Random.Range(spawnTimeMin, spawnTimeMax);
            yield return new WaitForSeconds(spawnDelay);
        }
    }
}
