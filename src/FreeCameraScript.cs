/*
 * A fly-through camera controller that replaces GoodyScript's steering, movement and camera
 * follow. GoodyScript's turn flags and Q/Z change yaw and pitch, while the arrow keys, W/S and the
 * strafe flags move along the object's own axes. The camera copies this object's pose. Space
 * activates pDeleteme at this position and destroys this object.
 */
using UnityEngine;

public class FreeCameraScript : GoodyScript
{
    public GameObject pDeleteme;

    protected override void Steer()
    {
        Vector3 vTurn = new Vector3(0f, 0f, 0f);
        bool kUp = Input.GetKey(KeyCode.Q);
        bool kDown = Input.GetKey(KeyCode.Z);
        if (gTurnLeft)
        {
            // Turning runs at 90 degrees per unit of gFrame, accumulated into gRot, with Q and Z
            // pitching the same way.
            vTurn.y = -90;
        }
        else if (gTurnRight)
        {
            vTurn.y = 90;
        }
        if (kUp)
        {
            vTurn.x = -90;
        }
        else if (kDown)
        {
            vTurn.x = 90;
        }
        // gRot holds absolute Euler angles, so the rotation is rebuilt from them each call.
        gRot += vTurn * gFrame;
        transform.rotation = Quaternion.Euler(gRot);
    }

    void OnGUI()
    {
        GUI.Label(new Rect(0,Screen.height-80,Screen.width,80), "menu items above to edit\n arrows and wasd to move\n q and z to tilt\nspace to enter walk mode\nsave function not working");
    }

    protected override void Move()
    {
        Vector3 vMove = new Vector3(0f, 0f, 0f);
        bool kFwd = Input.GetKey(KeyCode.UpArrow);
        bool kBack = Input.GetKey(KeyCode.DownArrow);
        bool kUp = Input.GetKey(KeyCode.W);
        bool kDown = Input.GetKey(KeyCode.S);
        // 15 units per unit of gFrame, doubled while Right Control is held; each axis is added on
        // its own, so diagonal moves are faster.
        int speed = 15;
        if (Input.GetKey(KeyCode.RightControl))
        {
            speed *= 2;
        }
        if (kFwd)
        {
            vMove += pTrans.forward * speed;
        }
        else if (kBack)
        {
            vMove -= pTrans.forward * speed;
        }
        if (kUp)
        {
            vMove += pTrans.up * speed;
        }
        else if (kDown)
        {
            vMove -= pTrans.up * speed;
        }
        if (gRight)
        {
            vMove += pTrans.right * speed;
        }
        else if (gLeft)
        {
            vMove -= pTrans.right * speed;
        }
        transform.position += vMove * gFrame;
        if (Input.GetKey(KeyCode.Space))
        {
            pDeleteme.active = true;
            pDeleteme.transform.position = transform.position;
            // Once this object is destroyed, pDeleteme carries on from the same spot.
            Destroy(gameObject);
        }
    }

    protected override void CamFollow()
    {
        // The shared camera takes this object's exact position and rotation, with no offset or
        // smoothing.
        gCam.position = transform.position;
        gCam.rotation = transform.rotation;
    }


}
