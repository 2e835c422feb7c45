/*
 * Lets a user scatter, erase, save and reload decoration objects (the pDetails prefabs) under this
 * object from an on-screen menu toggled with U. OnGUI draws the menu and, while the left button is
 * held outside it, calls PlaceDetail or DeleteDetail according to pState, which the menu buttons
 * set. Each placed object is named by its prefab index. SaveToString writes that index with
 * position, whole-degree angles and scale into one PlayerPrefs string, and BuildFromString and
 * HugelyThin read it back after clearing every DetailScript object. pOldPos is shared by placing
 * and erasing to space out actions during a drag.
 */
using UnityEngine;
using System.Globalization;

public class DetailPlacer : MonoBehaviour {

    /// <summary>
    /// Suffix of the PlayerPrefs key, so several layouts can be kept apart.
    /// </summary>
    public string pSaveName;
    /// <summary>
    /// Minimum distance in world units between successive placements while dragging.
    /// </summary>
    public float pMinDrag = 5f;
    public bool pCalculate;

    /// <summary>
    /// Menu mode: "Off" hides the menu and "On" shows it, while "Place :: name" and "Erase" pick
    /// what a held click does; OnGUI tests only the prefixes.
    /// </summary>
    private string pState;
    /// <summary>
    /// Index into pDetails of the prefab that PlaceDetail spawns.
    /// </summary>
    private int pPrefab;
    private Camera pCam;
    /// <summary>
    /// Last hit point acted on; OnGUI moves it far away on release so the first point of the next
    /// drag always passes the distance test.
    /// </summary>
    private Vector3 pOldPos;
    public GameObject[] pDetails;
    /// <summary>
    /// Screen area of the menu, rebuilt each OnGUI pass and used to ignore clicks over it; the box
    /// drawn at the start of a pass uses the size from the previous pass.
    /// </summary>
    private Rect pMenuRect;

    void Start() {
        // The first camera in Camera.allCameras is used for every mouse ray cast.
        pCam = Camera.allCameras[0];
        pState = "Off";
        pPrefab = 0;
    }

    /// <summary>
    /// Toggling pCalculate in the inspector reloads the saved layout in the editor, and it resets
    /// itself so the load runs once per toggle. A state chosen in play is kept.
    /// </summary>
    void OnDrawGizmosSelected() {
        pCam = Camera.allCameras[0];
        if (pState == null) {
            pState = "nowt";
        }
        if (pCalculate) {
            BuildFromString();
            pCalculate = false;
        }
    }

    void Update() {
        if (Input.GetKeyUp(KeyCode.T)) {
            pState = "Off";
        }
        else if (Input.GetKeyUp(KeyCode.Y)) {
            pState = "Off";
        }
        else if (Input.GetKeyUp(KeyCode.U)) {
            if (pState == "Off") {
                pState = "On";
            }
            else {
                pState = "Off";
            }
        }
        else if (Input.GetKeyUp(KeyCode.I)) {
            pState = "Off";
        }
    }

    void OnGUI() {
        if (GameScript.gMultiPlayer || pState == "Off") {
            return;
        }
        GUI.Box(pMenuRect, string.Empty);
        GUI.skin = FrontMenuScript.gGuiSkin;
        // Each row sits 30 pixels below the last, and pMenuRect grows with every row so it ends up
        // covering the whole menu.
        Rect buttonRect = new Rect(10, 10, 90, 20);
        GUI.Label(buttonRect, "[U] Off");
        pMenuRect = buttonRect;
        buttonRect.y += 30;
        pMenuRect.yMax += 30;
        for (int i = 0; i < pDetails.Length; i++) {
            // Returning after a click ends this pass, so a click on a button never also places or
            // erases in the world.
            if (GUI.Button(buttonRect, pDetails[i].name)) {
                pState = "Place :: " + pDetails[i].name;
                pPrefab = i;
                return;
            }
            buttonRect.y += 30;
            pMenuRect.yMax += 30;
        }
        if (GUI.Button(buttonRect, "Erase")) {
            pState = "Erase";
            return;
        }
        buttonRect.y += 30;
        pMenuRect.yMax += 30;
        // Rebuilds from the saved layout with about half of its records, see HugelyThin.
        if (GUI.Button(buttonRect, "Thin")) {
            HugelyThin();
            return;
        }
        buttonRect.y += 30;
        pMenuRect.yMax += 30;
        if (GUI.Button(buttonRect, "Wipe")) {
            DeleteAll();
            return;
        }
        buttonRect.y += 30;
        pMenuRect.yMax += 30;
        if (GUI.Button(buttonRect, "Save")) {
            SaveToString();
            return;
        }
        buttonRect.y += 30;
        pMenuRect.yMax += 30;
        if (GUI.Button(buttonRect, "Load")) {
            BuildFromString();
            return;
        }
        buttonRect.y += 30;
        pMenuRect.yMax += 30;
        // OnGUI rects have their origin at the top left, while Input.mousePosition has it at the
        // bottom left, so the mouse's y is flipped for this test.
        if (pMenuRect.Contains(new Vector3(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 0))) {
            return;
        }
        // Holding the button repeats the action every GUI pass; pMinDrag and the 1-unit test in
        // DeleteDetail keep it from acting again on the same spot.
        if (Input.GetKey(KeyCode.Mouse0)) {
            if (pState.StartsWith("Place")) {
                PlaceDetail();
            }
            else if (pState.StartsWith("Erase")) {
                DeleteDetail();
            }
        }
        else {
            pOldPos = new Vector3(0, 0, -1000000);
        }
    }

    void PlaceDetail() {
        // A cast with no distance limit; a miss leaves crash.collider null and nothing is placed.
        Ray ray = pCam.ScreenPointToRay(Input.mousePosition);
        RaycastHit crash;
        Physics.Raycast(ray, out crash);
        if (crash.collider == null) {
            return;
        }
        Vector3 pos = crash.point;
        // Example: with pMinDrag 5, a hit 3 units from the last placement is skipped, while one 6
        // units away is placed and becomes the new reference.
        if ((pos - pOldPos).magnitude <= pMinDrag) {
            return;
        }
        pOldPos = pos;
        GameObject go;
        float ranScale;
        // Random.Range with ints gives a yaw from 0 to 359 degrees.
        Quaternion ranRot = Quaternion.Euler(new Vector3(0f, Random.Range(0, 360), 0));
        go = Instantiate(pDetails[pPrefab], pos, ranRot) as GameObject;
        // The name is the prefab index as text, which SaveToString writes and BuildFromString
        // parses back with int.Parse.
        go.name = string.Empty + pPrefab;
        // random scale
        ranScale = 1 + Random.Range(0f, 1f);
        go.transform.localScale *= ranScale;
        go.transform.parent = transform;
    }

    void DeleteDetail() {
        // == delete the closest
        float hitDist = 100f;
        Ray ray = pCam.ScreenPointToRay(Input.mousePosition);
        RaycastHit crash;
        Physics.Raycast(ray, out crash);
        if (crash.collider == null) {
            return;
        }
        Vector3 pos = crash.point;
        if ((pos - pOldPos).magnitude <= 1f) {
            return;
        }
        pOldPos = pos;
        DetailScript closest = null;
        // Searches every DetailScript in the scene, not only children of this placer.
        DetailScript[] ds = (DetailScript[])GameObject.FindObjectsOfType(typeof(DetailScript));
        foreach (DetailScript d in ds) {
            Vector3 diff = d.transform.position - pos;
            // Height is ignored, so the comparison is on the horizontal plane only.
            diff.y = 0;
            if (diff.magnitude < hitDist) {
                hitDist = diff.magnitude;
                closest = d;
            }
        }
        if (closest != null) {
            Destroy(closest.gameObject);
        }
    }

    void SaveToString() {
        DetailScript[] ds = (DetailScript[])GameObject.FindObjectsOfType(typeof(DetailScript));
        string data = string.Empty;
        // en-US formatting gives floats a dot, so the commas and semicolons of the format stay
        // unambiguous.
        var ci = new CultureInfo("en-US");
        for (int i = 0; i < ds.Length; i++) {
            GameObject go = ds[i].gameObject;
            Vector3 pos = GameScript.GetOffsetPos(go.transform.position, new Vector3(0, 0, 0));
            Vector3 ang = go.transform.rotation.eulerAngles;
            Vector3 scale = go.transform.localScale;
            // One record per object, name;x,y,z;ax,ay,az;sx,sy,sz: with angles truncated to whole
            // degrees and every record ending in a colon.
            data += go.name + ";" + pos.x.ToString(ci) + "," + pos.y.ToString(ci) + "," + pos.z.ToString(ci) + ";"
              + ((int)ang.x).ToString() + "," + ((int)ang.y).ToString() + "," + ((int)ang.z).ToString() + ";"
              + scale.x.ToString(ci) + "," + scale.y.ToString(ci) + "," + scale.z.ToString(ci) + ":";
        }
        Debug.Log("saving");
        PlayerPrefs.SetString("LifDetails_" + pSaveName, data);
    }

    void DeleteAll() {
        DetailScript.KillDetails();
    }

    void BuildFromString() {
        if (!PlayerPrefs.HasKey("LifDetails_" + pSaveName)) {
            Debug.Log("No Data found");
            return;
        }
        string data = PlayerPrefs.GetString("LifDetails_" + pSaveName);
        // The old layout is cleared only after saved data has been found and read.
        DeleteAll();
        string[] records = data.Split(':');
        // The closing colon leaves an empty last element after Split, which is skipped;
        // "0;...:1;...:" gives three parts and two records.
        for (int i = 0; i < records.Length - 1; i++) {
            string[] nums = records[i].Split(';');
            int ind = int.Parse(nums[0]);
            // Records whose index is beyond the current pDetails are skipped.
            if (pDetails.Length > ind) {
                GameObject prefab = pDetails[ind];
                Vector3 pos = GameScript.GetOffsetPos(VecFromString(nums[1]), new Vector3(0, 0, 0));
                Vector3 scale = VecFromString(nums[3]);
                Vector3 ang = VecFromString(nums[2]);
                RaycastHit crash;
                // Drops the saved position onto whatever collider lies below, casting from 100
                // units above over 2000 units; with no hit the stored position is used as is.
                Physics.Raycast(pos + new Vector3(0, 100, 0), new Vector3(0, -1, 0), out crash, 2000);
                if (crash.collider != null) {
                    pos = crash.point;
                }
                GameObject go = Instantiate(prefab, pos, Quaternion.Euler(ang)) as GameObject;
                go.name = string.Empty + ind;
                // The saved scale replaces the prefab scale, which restores the random scale given
                // by PlaceDetail.
                go.transform.localScale = scale;
                go.transform.parent = transform;
            }
        }
    }

    void HugelyThin() {
        if (!PlayerPrefs.HasKey("LifDetails_" + pSaveName)) {
            Debug.Log("No Data found");
            return;
        }
        DeleteAll();
        string data = PlayerPrefs.GetString("LifDetails_" + pSaveName);
        string[] records = data.Split(':');
        for (int i = 0; i < records.Length - 1; i++) {
            // Only odd-indexed records are rebuilt, so about half the objects come back while the
            // saved data stays as it was. Each one gets a fresh random factor over the prefab
            // scale, and positions are not dropped onto the ground.
            if ((i % 2) > 0) {
                string[] nums = records[i].Split(';');
                int ind = int.Parse(nums[0]);
                if (pDetails.Length > ind) {
                    GameObject prefab = pDetails[ind];
                    Vector3 pos = GameScript.GetOffsetPos(VecFromString(nums[1]), new Vector3(0, 0, 0));
                    Vector3 ang = VecFromString(nums[2]);
                    GameObject go = Instantiate(prefab, pos, Quaternion.Euler(ang)) as GameObject;
                    go.name = string.Empty + ind;
                    float ranScale = 1 + Random.Range(0f, 1f);
                    go.transform.localScale *= ranScale;
                    go.transform.parent = transform;
                }
            }
        }
    }

    /// <summary>
    /// Returns the transform of the first collider hit along the ray from nPos in direction nDown,
    /// or null on a miss.
    /// </summary>
    Transform GetParent(Vector3 nPos, Vector3 nDown) {
        Transform parent = null;
        Ray ray = new Ray(nPos, nDown);
        RaycastHit crash;
        Physics.Raycast(ray, out crash);
        if (crash.collider != null) {
            parent = crash.transform;
        }
        return parent;
    }

    Vector3 VecFromString(string nString) {
        // Expects "x,y,z" in en-US format; any other number of parts yields the zero vector, and a
        // part that is not a number makes float.Parse throw.
        string[] parts = nString.Split(',');
        var ci = new CultureInfo("en-US");
        Vector3 vec = new Vector3(0, 0, 0);
        if (parts.Length == 3) {
            vec.x = float.Parse(parts[0], ci);
            vec.y = float.Parse(parts[1], ci);
            vec.z = float.Parse(parts[2], ci);
        }
        return vec;
    }

}
