/*
 * Spawns walls at x = 11 on the upper or lower lane until the game is over. The wait between
 * spawns shrinks as the shared speed grows.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpawnWalls : MonoBehaviour
{
    public GameObject spawnObject;
    private float spawnY;
    public float vel = 5f;
    public float spawnTime = 0.7f;
    public static bool pararSpawn;
    private float min = 1.5f;
    private float max = 3f;

    void Start()
    {
        pararSpawn = false;
        StartCoroutine(SpawnWallsLoop());
    }
    void Update(){
        // At speed 1 the waits fall between 1 and 2.5 s, and at speed 2 between 0.5 and 1.25 s.
        // The minimum reaches its 0.2 floor at speed 5, and the maximum reaches its 0.8 floor at
        // about 3.1.
        min = Mathf.Clamp(1f / GameManager.Instance.speed, 0.2f, 2f);
        max = Mathf.Clamp(2.5f / GameManager.Instance.speed, 0.8f, 3f);  
    }

    IEnumerator SpawnWallsLoop()
    {
        while (!GameManager.Instance.over)
        {
            SpawnObjeto();
            float spawnDelay = Random.Range(min, max);
            yield return new WaitForSeconds(spawnDelay);
        }
    }

    void SpawnObjeto()
    {   
        int spawnX = 11;

        if (Random.Range(1, 3) == 1)
        {
            spawnY =  1.29f;
        } else {
            spawnY = -1.29f;
        }
        
        GameObject obj = Instantiate(spawnObject, new Vector3(spawnX, spawnY, 0), Quaternion.Euler(0, 0, -180));
        obj.AddComponent<MoveWall>();
        obj.GetComponent<MoveWall>().velocidade = vel;
    }

}
