/*
 * Runs one baby creature. NewBaby builds it from a network hashtable and registers it in gBabies,
 * which Reset must create first. Each frame Update splits on ownership. The owner (or single
 * player) steers toward a target, handles water, sends its state about once a second and runs
 * hunger and childhood timers. Other clients ease the baby toward the last state they received.
 * Rear, Die and Orphan end its life through Remove, which takes it out of gBabies and destroys the
 * object.
 */
using UnityEngine;
using System.Collections;

public class BabyScript : MonoBehaviour 
{
    /// <summary>
    /// Registry of live babies used by Find and AnyoneInRange; null until Reset runs, and entries
    /// leave it through Hide.
    /// </summary>
    public static ArrayList gBabies;

    public int pID;
    public int pMumID;
    public int pDadID;
    public PlayerScript pMum;
    public bool pJump;
    public bool pSwim;
    public bool pHitFloor;
    public GameObject[] pMaleBits;
    public string pSpecies;
    public string pName;
    public string pBabyType;
    public float pHunger;
    public Vector3 pPos;
    public Vector3 pTarRot;
    public Vector3 pRot;
    public Vector3 pTarPos;
    public Vector3 pMom;
    private float pWalkBoneSpeed;
    private float pRunBoneSpeed;
    private float pRadius;
    private float pRunSpeed;
    private float pWalkSpeed;

    // Metabolism
    private float pDigestion;
    private float pAwake;
    private float pChildhood;
    
    // States
    private bool pRun;
    private bool pWalk;
    private bool pTurn;

    private Transform pMod;
    private Animation pAnim;
    private CharacterController pController;

    private bool pBonesHalfWay;
    private bool pRisky;
    private string pState;

    // Multiplayer syncing
    private float pMUSTime;
    private float pFullTime;

    private float pFrame;
    private float pThinkTimer;

    /// <summary>
    /// In single player the player whose id equals pID becomes pMum, which Think follows for babies
    /// the local player does not own.
    /// </summary>
    void Start()
    {
        if(!GameScript.gMultiPlayer)
        {
            pMum = PlayerScript.Find(pID);
        }

        Instantiate(GameScript.gSmoke, pPos, Quaternion.identity);
        pJump = false;
        pFullTime = 1f;
        pMUSTime = pFullTime;

        // Babies are drawn at half their prefab size, matching the halved radius and speeds in
        // GetSpeciesData.
        transform.localScale *= 0.5f;
        pController = (CharacterController)GetComponent("CharacterController");
        pMod = transform.FindChild("model");
        pAnim = pMod.gameObject.GetComponent("Animation") as Animation;
        GetSpeciesData();
        foreach(GameObject vBit in pMaleBits)
        {
            vBit.active = false;
        }
    }

    private void GetSpeciesData()
    {
        // Radius, run speed and walk speed are half the adult values from the species tables;
        // childhood lasts 20 × 60 = 1200 seconds.
        int vNum            = GameScript.GetSpeciesNum(pSpecies);
        pRadius             = GameScript.gSizes[vNum] / 2f;
        pRunSpeed           = GameScript.gRunSpeeds[vNum] / 2f;
        pWalkSpeed          = GameScript.gWalkSpeeds[vNum] / 2f;
        pWalkBoneSpeed      = GameScript.gWalkBoneSpeeds[vNum];
        pRunBoneSpeed       = GameScript.gRunBoneSpeeds[vNum];
        pDigestion          = GameScript.gDigestions[vNum];
        pBabyType           = GameScript.gBabyTypes[vNum];
        pChildhood          = 20f * 60f;
    }

    void Update()
    {
        pFrame = Time.deltaTime;
        pMUSTime -= pFrame;
        
        // Start each frame from the logical position, so the controller move in Steer begins from
        // pPos and EdgeOfTheWorld can read the result back from transform.position.
        transform.position = pPos;

        // Owner branch: the local player owns this baby, or the game is single player. While the
        // state is "love", steering stops until Nozzle finishes its cycle.
        if(pID == GameScript.gID || !GameScript.gMultiPlayer)
        { // MY BABY
            if(pState != "love")
            {
                pThinkTimer -= pFrame;
                Steer();
            }
            DoWater();

            // Uploads are skipped while the baby is being rescued from a risky spot, and pMUSTime
            // limits them to once per pFullTime seconds.
            if(GameScript.gMultiPlayer && !pRisky && pMUSTime <= 0)
            {
                PrepareSubmit();
            }

            DoMetabolism();
        }
        else
        {
            if(pState != "love")
            {
                MUSteer();
            }
        }
        EdgeOfTheWorld();

        pMod.transform.rotation = Quaternion.Euler(pRot);
        pMod.Rotate(new Vector3(-90,0,0),Space.Self);

        BoneStuff();
    }

    /// <summary>
    /// Writes the frame's movement back to pPos, wrapped by RepeatPos. An airborne baby over a
    /// risky spot is lifted to y = 800 with a downward momentum of 800 so it falls back onto the
    /// world.
    /// </summary>
    public void EdgeOfTheWorld()
    {
        pRisky = false;
        if(!pHitFloor)
        {
            pRisky = GameScript.IsRisky(pPos);
        }
        pPos = GameScript.RepeatPos(transform.position);
        if(pRisky)
        {
            pMom.y = -800;
            pPos.y = 800;
        }
        transform.position = pPos;
    }

    /// <summary>
    /// Hunger falls by pDigestion per second and childhood by one per second. Rearing is tested
    /// first, so if both reach zero on the same frame the baby is reared rather than dying; from
    /// the 200 set by BeLoved with a digestion of 2, hunger lasts 100 seconds.
    /// </summary>
    private void DoMetabolism()
    {
        pHunger -= pFrame * pDigestion;
        pChildhood -= pFrame;

        if(pChildhood <= 0)
        {
            Rear();
        }
        else if(pHunger <= 0)
        {
            Die();
        }
    }

    private void Steer()
    {
        // Per-frame damping factor: at 60 fps it is about 1 − 4/60 ≈ 0.93. It is clamped at zero
        // so a long frame stops the baby instead of reversing it.
        float vFricPower = 1f - (pFrame * 4f);
        if(vFricPower < 0)
        {
            vFricPower = 0;
        }

        // Steering only works on the ground or in water. In the air only gravity acts, adding 100
        // units per second of downward speed.
        if(pHitFloor || pSwim)
        {
            if(pThinkTimer <= 0)
            {
                Think();
            }

            Vector3 vDir            = pTarPos - pPos;
            vDir.y = 0;
            float vDis              = vDir.magnitude;

            // A small constant downward push keeps the controller against the floor so isGrounded
            // stays true while walking.
            pMom.y = -3f;
            pWalk = pRun = false;
            // The baby moves only while its target is more than five radii away. If the distance
            // is less than one second of run speed it walks, otherwise it runs. Either way
            // momentum closes a pFrame fraction of the gap to the goal velocity each frame.
            if(vDis > pRadius * 5f)
            {
                Vector3 vGoal = new Vector3(0,0,0);
                if(pRunSpeed > vDis)
                {
                    vDir.Normalize();
                    vGoal           = vDir * pWalkSpeed;   
                    pWalk = true;
                }
                else
                {
                    pRun = true;
                    vDir.Normalize();
                    vGoal           = vDir * pRunSpeed;   
                }

                pMom.z += (vGoal.z - pMom.z) * pFrame;
                pMom.x += (vGoal.x - pMom.x) * pFrame;
                // Heading in degrees from the horizontal momentum, with +z as 0 and +x as 90.
                pTarRot.y = Mathf.Atan2(pMom.x,pMom.z) * Mathf.Rad2Deg;
            }
            else
            {
                pMom.z *= vFricPower;
                pMom.x *= vFricPower;

                float vMag = new Vector3(pMom.x,0f,pMom.z).magnitude;

                pWalk = vMag > 0.1f;
            }

            // Rotation snaps straight to the target heading when it is more than a degree off;
            // pTurn keeps the walk animation playing while it happens.
            if(Mathf.Abs(pRot.y - pTarRot.y) > 1)
            {
                pRot.y = pTarRot.y;
                pTurn = true;
            }
            else
            {
                pTurn = false;
            }
            
        }
        else
        {
            pMom.y -= (pFrame * 100f);
        }

        Vector3 vAmount = pMom * pFrame;
        pController.Move(vAmount);
        
        pHitFloor = pController.isGrounded;

        // The intended horizontal step minus the step the controller actually took. If collisions
        // blocked more than half of it, a random nearby target is chosen.
        Vector3 vVisual = vAmount - (transform.position - pPos);
        vVisual.y = 0;

        // Try some random steering
        if(vVisual.magnitude > vAmount.magnitude / 2f)
        {
            // Try randomly
            RandomMove();
        }
    }

    /// <summary>
    /// Called once a second, or sooner after RandomMove. It targets the local player's position for
    /// the local player's own baby and otherwise pMum's position. A target within five radii is
    /// replaced by the baby's own position, so Steer lets it stop.
    /// </summary>
    private void Think()
    {
        if(pID == GameScript.gID)
        {
            pTarPos = GoodyScript.gPos;
        }
        else
        {
            pTarPos = pMum.pPos;
        }

        if((pTarPos - pPos).magnitude < pRadius * 5f)
        {
            pTarPos = pPos;
        }
        pThinkTimer = 1f;
    }
    private void RandomMove()
    {
        float vSpread = 20f;
        // A random target up to 20 units away on each horizontal axis.
        pTarPos = pPos + new Vector3(Random.Range(-vSpread,vSpread),0f,Random.Range(-vSpread,vSpread));
        pThinkTimer = 1f;
    }

    /// <summary>
    /// Remote babies move toward the last received position and heading. GetOffsetPos keeps the
    /// target on the near side of the wrapped world, and heading differences are folded into
    /// −180..180.
    /// </summary>
    private void MUSteer()
    {
        pMUSTime -= pFrame;
        pPos = GameScript.RepeatPos(pPos);
        pTarPos = GameScript.GetOffsetPos(pTarPos,pPos);

        Vector3 vMove   = pTarPos - pPos;
        Vector3 vRot    = pTarRot - pRot;
        // Turn the short way when the heading crosses +/-180 degrees.
        if(vRot.y > 180)
        {
            vRot.y -= 360;
        }
        else if(vRot.y < -180)
        {
            vRot.y += 360;
        }

        // Three steps of the same gap × pFrame move the baby 3 × pFrame of the remaining distance;
        // at 60 fps that is 5% per frame, so it approaches smoothly.
        for(int i = 0; i < 3; i++)
        {
            pPos += vMove * pFrame;
            pRot += vRot * pFrame;
        }

        vMove.y = 0;

        if(pState == "love")
        {
            Nozzle();
        }
        else
        {
            float vSpeedMag = vMove.magnitude;

            // The gap to the received position stands in for speed when choosing run, walk and
            // turn animations.
            pRun = vSpeedMag > pWalkSpeed / 3f;
            pTurn = vRot.magnitude > 0.1;
            pWalk = vSpeedMag > 0.1f;
            BoneStuff();
        }

        transform.position = pPos;
    }

    /// <summary>
    /// At or below sea level the baby is moved up to the surface through the controller, loses
    /// vertical momentum and is marked as swimming, which lets Steer work in water.
    /// </summary>
    private void DoWater()
    {
        pSwim = false;
        float vDepth = pPos.y - SeaScript.gLevel;
        if(vDepth <= 0)
        {
            pPos = transform.position;
            TryMoveTo(new Vector3(pPos.x,SeaScript.gLevel,pPos.z));
            pPos = transform.position;
            pMom.y = 0;
            pSwim = true;
        }
    }

    /// <summary>
    /// Picks one animation by priority: love, swim, airborne jump, run, walk or turn, then idle.
    /// Any activity resets pAwake to 3 seconds, so the baby idles that long before switching to
    /// rest.
    /// </summary>
    private void BoneStuff()
    {
        if(pState == "love")
        {
            Nozzle();
            pAwake = 3f;
        }
        else if(pSwim)
        {
            if(pWalk)
            {
                DoBones("swim", pWalkBoneSpeed);
            }
            else
            {
                DoBones("swim", pWalkBoneSpeed / 4f);
            }
            pAwake = 3f;
        }
        else if(!pHitFloor)
        {
            DoBones("jump", 0.1f);
            pAwake = 3f;
        }
        else if(pRun)
        {
            DoBones("run", pRunBoneSpeed);
            pAwake = 3f;
        }
        else if(pTurn || pWalk)
        {
            DoBones("walk", pWalkBoneSpeed);
            pAwake = 3f;
        }
        else
        {
            if (pAwake > 0)
            {
                pAwake -= pFrame;
                DoBones("idle", 0.01f);
            }
            else
            {
                DoBones("rest", 0.01f);
            }
        }
    }

    

    /// <summary>
    /// Sets the clip speed and cross-fades to it. It returns 1 when the clip passes its end,
    /// wrapping normalizedTime back by one to loop it. It returns 2 once on passing the halfway
    /// point and 0 otherwise. pBonesHalfWay is shared by all clips.
    /// </summary>
    protected virtual int DoBones(string nWhat, float nSpeed)
    {
        pAnim[nWhat].speed = nSpeed;
        pAnim.CrossFade(nWhat);
        if (pAnim[nWhat].normalizedTime > 1)
        {
            pAnim[nWhat].normalizedTime -= 1;
            pBonesHalfWay = false;
            return 1;
        }
        else if (pAnim[nWhat].normalizedTime > 0.5f && !pBonesHalfWay)
        {
            pBonesHalfWay = true;
            return 2;
        }
        return 0;
    }

    /// <summary>
    /// A feed from player nID. When the local player is a parent they score 1 and are told who fed
    /// the baby; the feeder's name is empty if that player cannot be found. Any feed refills hunger
    /// to 200 and starts the love animation.
    /// </summary>
    public void BeLoved(int nID)
    {
        if(pMumID == GameScript.gID || pDadID == GameScript.gID)
        {
            GoodyScript.AddScore(1);
            string vWho = string.Empty;
            if(nID == GameScript.gID)
            {
                vWho = "You";
            }
            else
            {
                PlayerScript vPlayer = PlayerScript.Find(nID);
                if(vPlayer != null)
                {
                    vWho = vPlayer.pName;
                }
            }
            GoodyScript.Feedback(vWho + " fed and nozzled your " + pBabyType + ".");
        }
        else if(nID == GameScript.gID)
        {
            GoodyScript.Feedback("How kind");
        }

        pHunger = 200f;
        pState = "love";
    }

    /// <summary>
    /// Applies a state hashtable with the keys PrepareSubmit writes. The received position and
    /// rotation become targets that MUSteer eases toward rather than being set directly. Rotation
    /// parts go through string concatenation, so values that are not strings are accepted.
    /// </summary>
    public void NewStuff(Hashtable nData)
    {
        pTarPos = MUSScript.StringToVector3((string)nData["px"],(string)nData["py"],(string)nData["pz"]);
        pTarRot = MUSScript.StringToVector3(string.Empty + nData["rx"],string.Empty + nData["ry"],string.Empty + nData["rz"]);
        pSpecies = (string)nData["species"];
        pBabyType = GameScript.gBabyTypes[GameScript.GetSpeciesNum(pSpecies)];
        pHitFloor = (bool)nData["hitfloor"];
        pHunger = MUSScript.StringToFloat((string)nData["hunger"]);
        pChildhood = MUSScript.StringToFloat((string)nData["childhood"]);
        pSwim = (bool)nData["swim"];
        pID = (int)nData["baby"];
        pMumID = (int)nData["mum"];
        pDadID = (int)nData["dad"];
        pName = (string)nData["name"];
        // Receiving fresh state restarts the sync timer.
        pMUSTime = pFullTime;
    }

    public void Orphan(int nID)
    {
        // The local player adopts the baby only in multiplayer, as one of its parents, with the
        // same species, no current baby and no pregnancy; otherwise it dies. Setting pID to the
        // local id makes Update treat it as owned from then on.
        if(GameScript.gMultiPlayer && (GameScript.gID == pMumID || GameScript.gID == pDadID) && (GoodyScript.gSpecies == pSpecies && GoodyScript.gBaby == null && GoodyScript.gPregnancy.pFloat == 0))
        {
            Hashtable vData = new Hashtable();
            vData.Add("recipient",pID);
            MUSScript.SubmitAdopt(vData);
            pID = GameScript.gID;
            GoodyScript.gBaby = this;
            GoodyScript.Feedback(pName + "'s " + pBabyType + " is yours to care for!");
            // The name is replaced only after the message has used the previous carer's name.
            pName = GameScript.gName;
        }
        else
        {
            Die();
        }
    }
    public void Adopt()
    {

    }

    public void Rear()
    {
        // The player caring for this baby scores 100 and a parent who is not caring for it scores
        // 50. In multiplayer the rearing is broadcast before the object is removed.
        if(GoodyScript.gBaby == this)
        {
            GoodyScript.Feedback("You succesffully reared your " + pBabyType + ".");
            GoodyScript.AddScore(100);
        }
        else if(pMumID == GameScript.gID || pDadID == GameScript.gID)
        {
            GoodyScript.Feedback("Your " + pBabyType + " has been successfully reared.");
            GoodyScript.AddScore(50);
        }
        if(GameScript.gMultiPlayer)
        {
            Hashtable vData = new Hashtable();
            vData.Add("mumid",pMumID);
            vData.Add("dadid",pDadID);
            vData.Add("recipient",pID);
            MUSScript.SubmitRearBaby(vData);
        }
        Remove();
    }

    public void MURear()
    {
        GoodyScript.Feedback(pName + " has successfully reared their " + pBabyType);
        Remove();
    }

    public void Die()
    {
        if(pMumID == GameScript.gID || pDadID == GameScript.gID)
        {
            GoodyScript.Feedback("Your " + pBabyType + " is dead.");
        }
        Remove();
    }

    /// <summary>
    /// Unregisters the baby before destroying it, so Find and AnyoneInRange never return a
    /// destroyed object.
    /// </summary>
    public void Remove()
    {
        Hide();
        Instantiate(GameScript.gSmoke,pPos,Quaternion.identity);
        Destroy(gameObject);
    }

    public void Nozzle()
    {
        // Ends the love state once the slow love clip completes a full cycle.
        if(DoBones("love", 0.2f) == 1)
        {
            pState = "awake";
        }
    }

    /// <summary>
    /// Only the mother or father on this client is told about the birth, and each scores 30.
    /// </summary>
    public void AnnounceBaby()
    {
        if(pMumID == GameScript.gID)
        {
            GoodyScript.Feedback("You have just given birth to a " + pBabyType + ".");
            GoodyScript.AddScore(30);
        }
        else if (pDadID == GameScript.gID)
        {
            GoodyScript.Feedback("You are the father of " + pName + "'s " + pBabyType + ".");
            GoodyScript.AddScore(30);
        }
    }

    private void Hide()
    {
        // The −1 check makes a second removal harmless.
        int vIn = gBabies.IndexOf(this);
        
        if(vIn != -1)
        {
            gBabies.RemoveAt(vIn);
        }
    }

    private void PrepareSubmit()
    {
        Hashtable vData = new Hashtable();
        // Position and rotation are stored under keys starting with "p" and "r". NewStuff and
        // NewBaby read them back as px, py, pz and rx, ry, rz.
        vData = MUSScript.VecToHash(vData,pPos,"p");
        vData = MUSScript.VecToHash(vData,pRot,"r");
        vData.Add("name",pName);
        vData.Add("swim",pSwim);
        vData.Add("hitfloor",pHitFloor);
        vData.Add("species",pSpecies);
        vData.Add("hunger",MUSScript.FloatToString(pHunger));
        vData.Add("childhood",MUSScript.FloatToString(pChildhood));
        vData.Add("mum",pMumID);
        vData.Add("dad",pDadID);
        vData.Add("baby",pID);

        pMUSTime = pFullTime;
        MUSScript.SubmitBaby(vData);
    }

    /// <summary>
    /// Builds a baby from a state hashtable. The species picks the prefab, and pPos is set to the
    /// sent position before NewStuff, so the baby starts where its target lies. It is then
    /// registered and announced.
    /// </summary>
    public static BabyScript NewBaby(Hashtable nData)
    {
        string vSpecies             = (string)nData["species"];
        int vNum                    = GameScript.GetSpeciesNum(vSpecies);
        Vector3 vPos                = MUSScript.StringToVector3((string)nData["px"],(string)nData["py"],(string)nData["pz"]);
        GameObject vBaby            = (GameObject)Instantiate(GameScript.gBabies[vNum],vPos,Quaternion.identity);
        BabyScript vScript          = (BabyScript)vBaby.GetComponent("BabyScript");
        vScript.pPos                = vPos;
        vScript.NewStuff(nData);
        gBabies.Add(vScript);
        vScript.AnnounceBaby();
        return vScript;
    }

    /// <summary>
    /// Linear search that returns the first baby with this id, or null.
    /// </summary>
    public static BabyScript Find(int nID)
    {
        foreach(BabyScript vBaby in gBabies)
        {
            if(vBaby.pID == nID)
            {
                return vBaby;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first baby of the local player's species within twice the local player's radius
    /// that the local player is facing, using a threshold of 0.7; null if there is none.
    /// </summary>
    public static BabyScript AnyoneInRange()
    {
        foreach(BabyScript vBaby in gBabies)
        {
            if(vBaby.pSpecies == GoodyScript.gSpecies &&
               GoodyScript.IsCloser(vBaby.pPos,GoodyScript.GetRadius()*2) &&
               GoodyScript.IsFacing(vBaby.pPos,0.7f))
            {
                return vBaby;
            }
        }
        return null;
    }

    /// <summary>
    /// Moves through the controller by the whole offset, so collisions can stop it short, and
    /// stores the wrapped result in pPos.
    /// </summary>
    public void TryMoveTo(Vector3 nTarget)
    {
        Vector3 vDir    = nTarget - transform.position;
        pController.Move(vDir);

        pPos = GameScript.RepeatPos(transform.position);
    }

    /// <summary>
    /// Teleports without collision checks.
    /// </summary>
    public void ForceMoveTo(Vector3 nTarget)
    {
        transform.position = pPos = GameScript.RepeatPos(nTarget);
    }

    public static void Reset()
    {
        gBabies = new ArrayList();
    }
}
