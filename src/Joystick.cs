/*
 * Adds visuals to the ETCJoystick on the same object. A pressed thumb and a direction arrow appear
 * while the stick moves and hide when it stops. The arrow turns to point from the thumb's start
 * position toward its current one.
 */
using UnityEngine;

public class Joystick : MonoBehaviour {
	
	ETCJoystick moveStick;
	Transform directionPic;
	GameObject thumb_pressed;
	Vector2 thumbStartPos;

	// Use this for initialization
	void Awake () {
		moveStick = GetComponent<ETCJoystick>();
		directionPic = transform.Find ("jiantou");
		thumb_pressed = transform.Find ("Thumb/Thumb_pressed").gameObject;
		directionPic.gameObject.SetActive (false);
		thumb_pressed.SetActive (false);
	}

	void Start()
	{
		thumbStartPos = thumb_pressed.transform.position;
		moveStick.onMoveStart.AddListener (OnMoveStart);
		moveStick.onMove.AddListener (OnMove);
		moveStick.onMoveEnd.AddListener (OnMoveEnd);
	}

	void OnMoveEnd()
	{
		directionPic.gameObject.SetActive (false);
		thumb_pressed.SetActive (false);
	}
	void OnMove(Vector2 arg0)
	{
		float xx = thumb_pressed.transform.position.x - thumbStartPos.x;
		float yy = thumb_pressed.transform.position.y - thumbStartPos.y;
		// Converts radians to degrees (57.29578 per radian); a thumb moved straight right gives 0
		// and straight up gives 90.
		float jiaodu = 57.29578f * Mathf.Atan2 (yy, xx);
		directionPic.transform.eulerAngles = new Vector3 (0, 0, jiaodu);
	}
	void OnMoveStart()
	{
		directionPic.gameObject.SetActive (true);
		thumb_pressed.SetActive (true);
	}
}
