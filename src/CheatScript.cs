/*
 * Every five seconds compares the game clock's elapsed time with the machine clock's. If the game
 * clock ran more than 1.4 times faster, it opens a web page. Both reference times are reset after
 * each check.
 */
using UnityEngine; 

public class CheatScript : MonoBehaviour 
{
    private long pMachineTime;
    private float pLocalTime;

	void Start () 
    {
        pMachineTime = System.DateTime.Now.Ticks;
        pLocalTime = Time.time;
        InvokeRepeating("CheckCheat",5f,5f);
	}

    private void CheckCheat()
    {
        // Tick difference divided as long integers, giving whole milliseconds.
        float vMachineEla = (System.DateTime.Now.Ticks - pMachineTime)/System.TimeSpan.TicksPerMillisecond;
        float vLocalEla = (Time.time - pLocalTime) * 1000f;

        if(vLocalEla > vMachineEla * 1.4f)
        {
            Application.OpenURL("http://www.portal.example/games.php");
        }

        pLocalTime = Time.time;
        pMachineTime = System.DateTime.Now.Ticks;
    }
}
