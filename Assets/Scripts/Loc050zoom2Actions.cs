/*
 * Runs a puzzle of three dials that the player turns by dragging with the mouse. DoAwake wraps
 * each roll control in its own pivot object placed at the roll's position, so turning the pivot
 * turns the roll about that point. Update grabs a pivot on mouse press from a raycast and spins it
 * toward the cursor while the button is held. On release it snaps the roll to the nearest
 * 30-degree step, checks for a solution and saves. The saved state is the world z angle of each
 * roll, keyed AngleRoll1 to AngleRoll3 in the shared Hashtable.
 */
using ObteRia;
using System.Collections;
using UnityEngine;
public class Loc050zoom2Actions : MGActions 
{
	BaseMasterInterfaceControl _roll1;
    BaseMasterInterfaceControl _roll2;
    BaseMasterInterfaceControl _roll3;
    /// <summary>
    /// The twelve angles a roll snaps to on release, -150 to 180 in steps of 30, filled by DoAwake.
    /// </summary>
    float [] _anglArr = new float[12];

    /// <summary>
    /// Pivot parents for the three rolls; while dragging, the pivot is rotated rather than the roll
    /// itself.
    /// </summary>
    GameObject _lookObj1;
    GameObject _lookObj2;
    GameObject _lookObj3;
    
    /// <summary>
    /// The pivot being dragged, or null when no roll is held; it is set on mouse press and cleared
    /// on release.
    /// </summary>
    GameObject _curRollAngle;
    Hashtable _saved;

    /// <summary>
    /// True from a grab until the first drag frame, when the roll's own world rotation is restored
    /// once.
    /// </summary>
    bool fistTake = true;

    bool myDebug = true;
    
	protected override void DoAwake () 
	{
        timeBeforeLocationSolved = 1.0f;
        _roll1 = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Roll1");
        _roll2 = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Roll2");
        _roll3 = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Roll3");

        int k = 0;
        // i takes the values -150, -120, ... 180, exactly twelve of them, so k ends at 12 and
        // fills the array without running past it.
        for (int i = -150; i <= 180; i+= 30)
        {
            _anglArr[k] = i;
            k++;
        }

        // Reuses an anchor child if the hierarchy already has one; otherwise a new one is created
        // and parented below.
        Transform childTr = gameObject.transform.FindChild("LookAtAnchor1");
        if (childTr != null)
        {
            _lookObj1 = childTr.gameObject;
        }
        else
        {
            _lookObj1 = new GameObject("LookAtAnchor1");
        }

        _lookObj1.transform.parent = gameObject.transform;
        // Places the pivot at the roll's local position before the roll is reparented into it, so
        // the roll turns about that point.
        _lookObj1.transform.localPosition = _roll1.gameObject.transform.localPosition;
        _roll1.gameObject.transform.parent = _lookObj1.transform;
        // Sets the start orientation: roll1 is set in world space to -60, while roll2 and roll3
        // below get local angles 60 and 120.
        _roll1.transform.eulerAngles = new Vector3(0,0,-60);


        childTr = gameObject.transform.FindChild("LookAtAnchor2");
        if (childTr != null)
        {
            _lookObj2 = childTr.gameObject;
        }
        else
        {
            _lookObj2 = new GameObject("LookAtAnchor2");
        }
        _lookObj2.transform.parent = gameObject.transform;
        _lookObj2.transform.localPosition = _roll2.transform.localPosition;
        _roll2.transform.parent = _lookObj2.transform;
        _roll2.transform.localEulerAngles = new Vector3(0, 0, 60);


        childTr = gameObject.transform.FindChild("LookAtAnchor3");
        if (childTr != null)
        {
            _lookObj3 = childTr.gameObject;
        }
        else
        {
            _lookObj3 = new GameObject("LookAtAnchor3");
        }
        _lookObj3.transform.parent = gameObject.transform;
        _lookObj3.transform.localPosition = _roll3.transform.localPosition;
        _roll3.transform.parent = _lookObj3.transform;
        _roll3.transform.localEulerAngles = new Vector3(0, 0, 120);
	}

    /// <summary>
    /// Returns the entry of _anglArr nearest to curAngle on the circle, using DeltaAngle so
    /// wrap-around counts. For example, 200 is 10 from -150 and 20 from 180, so -150 is returned.
    /// On a tie the earlier entry wins because the test is strict, so 15 gives 0, not 30.
    /// </summary>
    public float GetAngle(float curAngle)
    {
        // A DeltaAngle magnitude is at most 180, and with 30-degree steps the nearest entry is
        // within 15, so a match is always found.
        float min = 180;
        float minAngle = 0;
        foreach(float item in _anglArr)
        {
            float d = Mathf.Abs(Mathf.DeltaAngle(item, curAngle));
            if (d < min)
            {
                minAngle = item;
                min = d;
            }
        }
        return minAngle;
    }
    
    void Update()
    {
        if (windowControl.iState == WindowState.Show)
        {
            // The cursor position is converted into this object's local space; only x and y are
            // used below.
            Vector2 look = Cur.worldPos;
            look = transform.InverseTransformPoint(look); ;

            if (_curRollAngle != null)
            {
                // After DoAwake the roll is the pivot's first child; its world rotation is
                // captured before the pivot turns.
                Transform childTr = _curRollAngle.transform.GetChild(0);
                Vector3 ang2 = childTr.eulerAngles;
                // Aims the pivot at the cursor point at the pivot's own depth, then keeps only the
                // negated z angle, so the pivot turns only about z.
                _curRollAngle.transform.LookAt(new Vector3(look.x, look.y, _curRollAngle.transform.localPosition.z), Vector3.forward);
                _curRollAngle.transform.eulerAngles = new Vector3(0.0f, 0.0f, -_curRollAngle.transform.eulerAngles.z);
                // On the first frame after a grab, the roll is put back to the rotation it had
                // before the pivot turned, so it does not jump. From then on it turns with the
                // pivot and keeps that offset.
                if (fistTake)
                {
                    childTr.eulerAngles = ang2;
                    fistTake = false;
                }
                
            } 
           
            // Release is handled before a new press, so a drag ends, snaps, is checked and saved
            // before another roll can be grabbed.
            if (Input.GetMouseButtonUp(0))
            {
                if (_curRollAngle != null)
                {
                    Transform childTr2 = _curRollAngle.transform.GetChild(0);
                    // Snaps the roll's world z to the nearest 30-degree step; for example, 47
                    // becomes 60.
                    float ang = GetAngle(childTr2.eulerAngles.z);
                    childTr2.eulerAngles = new Vector3(0.0f, 0.0f, ang);
                    if (Stat.isDebug && myDebug)
                    {
                        Debug.Log("child.eulerAngles =" + ang);
                    }

                    _curRollAngle = null;
                    CheckSolve();
                    SaveToConfig();
                }
            }

		    if (Input.GetMouseButtonDown(0))
            {
                // A press is ignored while a roll is already held.
                if (_curRollAngle == null)
                {
					
					Ray ray = Scr.cam.ScreenPointToRay(Input.mousePosition);
					
					RaycastHit[] hits = Physics.RaycastAll(ray);
					var listRaycast = new System.Collections.Generic.List<RaycastHit>(hits.Length);
					listRaycast.AddRange(hits);
					
					if(listRaycast.Count>0)
					{
                        fistTake = true;
						// Only the last hit in the RaycastAll result is considered. Its object
						// name picks the pivot, and any other name leaves nothing held.
						var path = listRaycast[listRaycast.Count-1].transform.gameObject.name;
                        if (Stat.isDebug && myDebug)
                        {
                            Debug.Log("Под курсором мыши =" + path);
                        }
						if(path == "roll1")
						{
                            if (Stat.isDebug && myDebug)
                            {
                                Debug.Log("Есть такой Chip");
                            }
                            _curRollAngle = _lookObj1;
						}
	
						if(path == "roll2")
						{
                            if (Stat.isDebug && myDebug)
                            {
                                Debug.Log("Есть такой Chip");
                            }
                            _curRollAngle = _lookObj2;
						}
						
						if(path == "roll3")
						{
                            if (Stat.isDebug && myDebug)
                            {
                                Debug.Log("Есть такой Chip");
                            }
                            _curRollAngle = _lookObj3;
						}
					}
                }
            }
        }
    }

	/// <summary>
	/// Restores angles only when a saved table is given; _saved keeps that reference for later
	/// saves.
	/// </summary>
	protected override void DoSetFromConfig (Hashtable miniGameSaved)
	{
        if (miniGameSaved != null)
        {
            _saved = miniGameSaved;
            GetSavedPos();
        }
    }
	
	protected override void DoSaveToConfig (Hashtable miniGameSaved)
	{
        // Writes the current angles into _saved, the table kept from DoSetFromConfig.
        SetSavedPos();
        miniGameSaved = _saved;
    }

    /// <summary>
    /// Each key is optional, and a missing key leaves that roll at its DoAwake angle. Values are
    /// applied as world z angles and must be stored as float for the unboxing cast.
    /// </summary>
    void GetSavedPos()
    {
        if (_saved.Contains("AngleRoll1") == true)
        {
            _roll1.transform.eulerAngles = new Vector3(0, 0, (float)_saved["AngleRoll1"]);
        }

        if (_saved.Contains("AngleRoll2") == true)
        {
            _roll2.transform.eulerAngles = new Vector3(0, 0, (float)_saved["AngleRoll2"]);
        }

        if (_saved.Contains("AngleRoll3") == true)
        {
            _roll3.transform.eulerAngles = new Vector3(0, 0, (float)_saved["AngleRoll3"]);
        }
    }

    /// <summary>
    /// Seeds each key with -1 when it is absent, then passes the roll's current world z to AddEx
    /// under that key.
    /// </summary>
    void SetSavedPos()
    {
        if (!_saved.Contains("AngleRoll1"))
        {
            _saved.Add("AngleRoll1", -1);
        }
        _saved.AddEx<float>("AngleRoll1", _roll1.transform.eulerAngles.z);

        if (!_saved.Contains("AngleRoll2"))
        {
            _saved.Add("AngleRoll2", -1);
        }
        _saved.AddEx<float>("AngleRoll2", _roll2.transform.eulerAngles.z);

        if (!_saved.Contains("AngleRoll3"))
        {
            _saved.Add("AngleRoll3", -1);
        }
        _saved.AddEx<float>("AngleRoll3", _roll3.transform.eulerAngles.z);
    }

    /// <summary>
    /// A roll counts as solved when its world z lies between 0 and 1 inclusive, and a roll snapped
    /// to 0 falls in that range. stat carries the result from one roll to the next, so any roll out
    /// of range makes the result false.
    /// </summary>
    protected override bool DoCheckSolve()
	{
        bool stat = false;
        Vector3 eulAn = _roll1.gameObject.transform.eulerAngles;
        if (eulAn.z >= 0 && eulAn.z <= 1)
        {
            stat = true;
        }
        else
        {
            stat = false;
        }

        eulAn = _roll2.gameObject.transform.eulerAngles;
        if (eulAn.z >= 0 && eulAn.z <= 1 && stat == true)
        {
            stat = true;
        }
        else
        {
            stat = false;
        }

        eulAn = _roll3.gameObject.transform.eulerAngles;
        if (eulAn.z >= 0 && eulAn.z <= 1 && stat == true)
        {
            stat = true;
        }
        else
        {
            stat = false;
        }

        if (stat)
        {
            if (Stat.isDebug && myDebug)
            {
                Debug.Log("Решено!");
            }
        }
        else
        {
            if (Stat.isDebug && myDebug)
            {
                Debug.Log("НЕ Решено!");
            }
        }
		return stat;
	}
}
