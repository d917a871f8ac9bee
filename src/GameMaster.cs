/*
 * Holds the state of one level in a Unity scene. Start sets the truck, animal and time budgets
 * from the loaded scene index, loads four truck prefabs from Resources and finds two spawn points
 * by tag. Update counts the timer down each frame and sets isGameOver or isLevelCompleted from the
 * timer, healthPower, tTrucks and totalAnimals, all public so other code can change them. The
 * spawn methods place a prefab at a spawn point, the sound methods re-check the "Sound" preference
 * before playing a clip, and Blood shows an effect object for 0.7 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class GameMaster : MonoBehaviour
{
	public int totalTrucks;
	public int totalAnimals;
    public GameObject blood;
    public GameObject truck1Position1;
    public GameObject truck1Position2;
    public GameObject truck2Position1;
    public GameObject truck2Position2;

    public GameObject spawnPoint1;
    public GameObject spawnPoint2;


    public float totalTime; // total level time
    public int totalTimeInt;
    public int tTrucks;


    public bool isGameOver;
    public bool isLevelCompleted;

    
    /// <summary>
    /// Start sets this to 360; Update treats a value below 5 as a loss and requires above 2 for
    /// completion.
    /// </summary>
    public int healthPower;// based on total 1-360

    public AudioClip playerImpactSound;
    public AudioClip enemyDeathSound;
    public AudioClip playerDeathSound;
    public AudioClip elephantSound;
    public AudioClip rhinoSound;
    public AudioClip hippoSound;	
    
   

    void Start()
    {
        // A stored "Sound" value of 1 means muted and disables the AudioSource; any other value,
        // including 0 when the key was never set, enables it.
        if (PlayerPrefs.GetInt("Sound") == 1)
        {
            gameObject.GetComponent<AudioSource>().enabled = false;
        }
        else
        {
            gameObject.GetComponent<AudioSource>().enabled = true;
        }

        healthPower = 360;
        isGameOver = false;
        isLevelCompleted = false;

        // Only scene indices 1 to 4 set the budgets; any other index keeps the values set in the
        // Inspector.
        if(Application.loadedLevel == 1)
        {
            totalTrucks = 2;
			totalTime = 20f;
            totalAnimals = 2;
        }
        else if (Application.loadedLevel == 2)
        {
            totalTrucks = 3;
            totalTime = 30f;
            totalAnimals = 4;
        }
        else if (Application.loadedLevel == 3)
        {
            totalTrucks = 4;
            totalTime = 40f;
            totalAnimals = 5;
        }
        else if (Application.loadedLevel == 4)
        {
            totalTrucks = 6;
            totalTime = 50f;
            totalAnimals = 6;
        }



        // tTrucks is the working count, so totalTrucks keeps the level's starting value.
        tTrucks = totalTrucks;

        truck1Position1 = Resources.Load("Truck1Position1") as GameObject;
        truck1Position2 = Resources.Load("Truck1Position2") as GameObject;
        truck2Position1 = Resources.Load("Truck2Position1") as GameObject;
        truck2Position2 = Resources.Load("Truck2Position2") as GameObject;
        spawnPoint1 = GameObject.FindGameObjectWithTag("TruckSpawnPoint1");
        spawnPoint2 = GameObject.FindGameObjectWithTag("TruckSpawnPoint2");
        GSSdk.Instance.HideBanner();



    }


    void Update()
    {
        // At 60 fps about 0.0167 is taken off per frame; totalTimeInt is the rounded value, so
        // 19.6 seconds left shows as 20.
        totalTime = totalTime - Time.deltaTime;
        totalTimeInt = (int)Mathf.Round(totalTime);
        // Timeout is checked first, then low health, then completion, so at most one flag is set
        // per frame; neither flag is ever cleared here.
        if (totalTime < 0)
        {
            totalTime = 0;
            // Completion needs totalAnimals below 0, so a value of -1 or more at timeout always
            // ends the game.
            if (tTrucks > 0 || totalAnimals > -1)
            {
                isGameOver = true;
            }
        }else if(healthPower < 5 && totalAnimals > -1)
        {
            isGameOver = true;
        }
        else if (tTrucks == 0 && totalAnimals < 0 && healthPower > 2)
        {
            isLevelCompleted = true;
        }

       
    }

    /// <summary>
    /// Position1 variants spawn at spawnPoint1 and Position2 variants at spawnPoint2, using that
    /// point's rotation.
    /// </summary>
    public void SpawnTruck1Position1()
    {
        Instantiate(truck1Position1,spawnPoint1.transform.position,spawnPoint1.transform.rotation);
    }

    public void SpawnTruck1Position2()
    {
        Instantiate(truck1Position2, spawnPoint2.transform.position, spawnPoint2.transform.rotation);
    }

    public void SpawnTruck2Position1()
    {
        Instantiate(truck2Position1, spawnPoint1.transform.position, spawnPoint1.transform.rotation);
    }

    public void SpawnTruck2Position2()
    {
        Instantiate(truck2Position2, spawnPoint2.transform.position, spawnPoint2.transform.rotation);
    }

    /// <summary>
    /// Each sound method reads the preference again, so a mute change during the level applies on
    /// the next call; when muted nothing plays.
    /// </summary>
    public void EnemyDeathSound()
    {
        if (PlayerPrefs.GetInt("Sound") == 1)
        {
            gameObject.GetComponent<AudioSource>().enabled = false;
        }
        else
        {
            gameObject.GetComponent<AudioSource>().enabled = true;
            audio.PlayOneShot(enemyDeathSound);
        }
    }

    public void PlayerImpactSound()
    {


        if (PlayerPrefs.GetInt("Sound") == 1)
        {
            gameObject.GetComponent<AudioSource>().enabled = false;
        }
        else
        {
            gameObject.GetComponent<AudioSource>().enabled = true;
            audio.PlayOneShot(playerImpactSound);
        }
    }

    public void PlayerDeathSound()
    {
        if (PlayerPrefs.GetInt("Sound") == 1)
        {
            gameObject.GetComponent<AudioSource>().enabled = false;
        }
        else
        {
            gameObject.GetComponent<AudioSource>().enabled = true;
            audio.PlayOneShot(playerDeathSound);
        }
    }

    public void ElephantSound()
    {
        if (PlayerPrefs.GetInt("Sound") == 1)
        {
            gameObject.GetComponent<AudioSource>().enabled = false;
        }
        else
        {
            gameObject.GetComponent<AudioSource>().enabled = true;
            audio.PlayOneShot(elephantSound);
        }
    }

    public void RhinoSound()
    {
        if (PlayerPrefs.GetInt("Sound") == 1)
        {
            gameObject.GetComponent<AudioSource>().enabled = false;
        }
        else
        {
            gameObject.GetComponent<AudioSource>().enabled = true;
            audio.PlayOneShot(rhinoSound);
        }
    }

    public void HippoSound()
    {

        if (PlayerPrefs.GetInt("Sound") == 1)
        {
            gameObject.GetComponent<AudioSource>().enabled = false;
        }
        else
        {
            gameObject.GetComponent<AudioSource>().enabled = true;
            audio.PlayOneShot(hippoSound);
        }
    }


    public void Blood()
    {
        blood.SetActive(true);

        StartCoroutine(Wait());
    }

    /// <summary>
    /// Each Blood call starts its own coroutine, so after calls 0.3 seconds apart the first one
    /// hides the effect 0.4 seconds after the second call.
    /// </summary>
    IEnumerator Wait()
    {
        yield return new WaitForSeconds(0.7f);
        blood.SetActive(false);
    }
}
