/*
 * Spawns a star every spawnTime seconds at a random x from 12 to 14 and a y between the minY and
 * maxY values. It attaches MoveAndDestroy so the star drifts left at vel and is removed off
 * screen, ignoring game speed and game over.
 */
using System.Collections;
using UnityEngine;

public class StarSpawner : MonoBehaviour
{
    public GameObject spawnObject;
    public float minX = 12f;
    public float maxX = 14f;
    public float minY = -3f;
    public float maxY = -5f;
    public float vel = 2f;
    public float spawnTime = 2f;

    void Start()
    {
        StartCoroutine(SpawnStars());
    }

    IEnumerator SpawnStars()
    {
        while (true)
        {
            SpawnObjeto();
            yield return new WaitForSeconds(spawnTime);
        }
    }

    void SpawnObjeto()
    {
        float randomX = Random.Range(minX, maxX);
        float randomY = Random.Range(minY, maxY); 

        GameObject obj = Instantiate(spawnObject, new Vector2(randomX, randomY), Quaternion.identity);
        obj.AddComponent<MoveAndDestroy>();
        obj.GetComponent<MoveAndDestroy>().velocidade = vel;
    }
}
