/*
 * A short-lived effect that, once initialised, fades its alpha to zero, grows, drifts under
 * gravity and drag, and destroys itself when pLifeTime runs out. Init is public, so it can be
 * called again to restart the effect.
 */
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
        // Lays the object flat by 90 degrees about x, then spins it a random amount about its own
        // axis.
        transform.rotation = Quaternion.Euler(new Vector3(90, 0, 0));
        pRanRot = Random.Range(0, 360);
        transform.Rotate(new Vector3(0, 0, pRanRot), Space.Self);
        pMaxTime = pLifeTime;
        if (pIsLit)
        {
            // Starts from the ambient colour; Update later overwrites only its alpha.
            renderer.material.SetColor("_Color", NewDayScript.gAmbient);
        }
    }

    void Update()
    {
        float vFrame = Time.deltaTime;
        pTimer -= vFrame;
        if (pTimer <= 0)
        {
            Die();
        }
        else
        {
            // colour fade
            Color vColour = renderer.material.GetColor("_Color");
            // Alpha falls linearly: with pLifeTime 2, 0.5 seconds left gives alpha 0.25.
            vColour.a = pTimer / pMaxTime;
            renderer.material.SetColor("_Color", vColour);
            // scale
            Vector3 vScale = transform.localScale;
            float vGrow = vFrame * pGrowthRate;
            vScale += new Vector3(vGrow, vGrow, vGrow);
            transform.localScale = vScale;
            // move
            Vector3 vPos = transform.position;
            vPos += pSpeed * vFrame;
            // Gravity is applied after the move, so it first affects the next frame's step.
            pSpeed -= new Vector3(0, pGravity * vFrame, 0);
            // Drag is applied pDrag times, giving a decay of (1-vFrame)^pDrag. For example, at
            // vFrame=0.02 with pDrag 3 the speed keeps about 94% per frame.
            for (int i = 0; i < pDrag; i++)
            {
                pSpeed *= (1 - vFrame);
            }
            transform.position = vPos;
        }
    }

    private void Die()
    {
        Destroy(gameObject);
    }


}
