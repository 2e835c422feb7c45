using UnityEngine;

/// <summary>
/// Flying editor camera. Arrows move forward and back, W and S move up and down, Q and Z pitch, and
/// Space hands over to pDeleteme.
/// </summary>
public class FreeCameraScript : GoodyScript
{
    public GameObject pDeleteme;

    protected override void Steer()
    {
        Vector3 nNewD = new Vector3(0f, 0f, 0f);
        bool kUp = Input.GetKey(KeyCode.Q);
        bool kDown = Input.GetKey(KeyCode.Z);
        if (gTurnLeft)
        {
            nNewD.y = -1 * 90;
        }
        else if (gTurnRight)
        {
            nNewD.y = 1 * 90;
        }
        if (kUp)
        {
            nNewD.x = -90;
        }
        else if (kDown)
        {
            nNewD.x = 90;
        }
        // Turns run at 90 degrees per second, scaled by gFrame.
        gRot += nNewD * gFrame;
        transform.rotation = Quaternion.Euler(gRot);
    }

    void OnGUI()
    {
        GUI.Label(new Rect(0,Screen.height-80,Screen.width,80), "menu items above to edit\n arrows and wasd to move\n q and z to tilt\nspace to enter walk mode\nsave function not working");
    }

    protected override void Move()
    {
        Vector3 nNewV = new Vector3(0f, 0f, 0f);
        bool kW = Input.GetKey(KeyCode.UpArrow);
        bool kS = Input.GetKey(KeyCode.DownArrow);
        bool kA = Input.GetKey(KeyCode.W);
        bool kD = Input.GetKey(KeyCode.S);
        // Speed is 15 units per second, or 30 while Right Control is held.
        int speed = 15;
        if (Input.GetKey(KeyCode.RightControl))
        {
            speed *= 2;
        }
        if (kW)
        {
            nNewV += pTrans.forward * speed;
        }
        else if (kS)
        {
            nNewV -= pTrans.forward * speed;
        }
        if (kA)
        {
            nNewV += pTrans.up * speed;
        }
        else if (kD)
        {
            nNewV -= pTrans.up * speed;
        }
        if (gRight)
        {
            nNewV += pTrans.right * speed;
        }
        else if (gLeft)
        {
            nNewV -= pTrans.right * speed;
        }
        transform.position += nNewV * gFrame;
        if (Input.GetKey(KeyCode.Space))
        {
            // Activates pDeleteme at the camera position and destroys this camera object.
            pDeleteme.active = true;
            pDeleteme.transform.position = transform.position;
            Destroy(gameObject);
        }
    }

    protected override void CamFollow()
    {
        gCam.position = transform.position;
        gCam.rotation = transform.rotation;
    }


}
