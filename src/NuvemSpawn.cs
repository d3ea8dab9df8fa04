/*
 * Spawns a cloud every spawnTime seconds at a random point with x from 12 to 14 and y from 3 to 5.
 * It attaches MoveAndDestroy so the cloud drifts left at vel and is removed off screen, and the
 * loop never stops, even after game over.
 */
using UnityEngine;
using System.Collections;

public class NuvemSpawn : MonoBehaviour
{
    public GameObject spawnObject; 
    public float minX = 12f;
    public float maxX = 14f; 
    public float minY = 3f; 
    public float maxY = 5f; 
    public float vel = 2f;
    public float spawnTime = 2f;

    void Start()
    {
        StartCoroutine(SpawnCloud());
    }

    IEnumerator SpawnCloud()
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
