using UnityEngine;

public class DropScript : MonoBehaviour
{
    public float pGravity;
    public float pLifeTime;  // life before death
    public float pGrowthRate;  // expansion rate
    private float pRanRot;
    public bool pIsLit;
    public Vector3 pSpeed;
    public int pDrag;
    private float pTimer = 5f;
    private float pMaxTime = 5f;
    public float pStartSize = 1f;

    void Start()
    {
        Init();
    }

    public void Init()
    {
        pTimer = pLifeTime;
        transform.localScale = new Vector3(1, 1, 1) * pStartSize;
        transform.rotation = Quaternion.Euler(new Vector3(90, 0, 0));
        pRanRot = Random.Range(0, 360);
        transform.Rotate(new Vector3(0, 0, pRanRot), Space.Self);
        pMaxTime = pLifeTime;
        if (pIsLit)
        {
            renderer.material.SetColor("_Color", NewDayScript.gAmbient);
        }
    }

    void Update()
    {
        float f = Time.deltaTime;
        pTimer -= f;
        if (pTimer <= 0)
        {
            Die();
        }
        else
        {
            // colour fade
            Color c = renderer.material.GetColor("_Color");
            // Alpha fades linearly from 1 to 0 over pMaxTime.
            c.a = pTimer / pMaxTime;
            renderer.material.SetColor("_Color", c);
            // scale
            Vector3 v = transform.localScale;
            float g = f * pGrowthRate;
            v += new Vector3(g, g, g);
            transform.localScale = v;
            // move
            Vector3 a = transform.position;
            a += pSpeed * f;
            pSpeed -= new Vector3(0, pGravity * f, 0);
            // Drag is applied pDrag times, giving a decay of (1-f)^pDrag. For example, at f=0.02
            // with pDrag 3 the speed keeps about 94% per frame.
            for (int r = 0; r < pDrag; r++)
            {
                pSpeed *= (1 - f);
            }
            transform.position = a;
        }
    }

    private void Die()
    {
        Destroy(gameObject);
    }


}
