/*
 * Moves one player over the origin-centered world, using its own named input axes so two players
 * can share a keyboard. FixedUpdate reads input only in state 1, walks and turns, snaps to the
 * ground, realigns up with the radial direction, and pulls toward the origin only when no ground
 * is found. Update hides the player once energy goes negative, and Main's Restart shows it again.
 */
using UnityEngine;

public class PlayerBehaviour : MonoBehaviour {
	
	private Vector3 gravityDirection;

	/// <summary>
	/// Main's Restart overwrites this with maxEnergy. Main treats a negative value as this player
	/// having fallen.
	/// </summary>
	public float energy = 20;
	public string verticalAxis = "Vertical";
	public string horizontalAxis = "Horizontal";

	public float speedMul = 2.0f;
	public float turnMul = 2.0f;
	public float fasterMul = 2.0f;

	// Use this for initialization
	void Start () {
		
		animatedMe = this.GetComponentInChildren<Animation>();
		if (animatedMe != null)
		{
			animatedMe["walk"].speed = speedMul * 0.2f;
			animatedMe["idle"].speed = 1.0f;
		}
		
	}

	void Update ()
	{
		if (energy < 0)
		{
			Renderer[] renderers = GetComponentsInChildren<Renderer>();
			foreach (Renderer ren in renderers)
			{
				ren.enabled = false;
			}
		}
	}

	Animation animatedMe;
	
	void FixedUpdate () {
		float moveX = 0;
		float moveY = 0;

		if (Main.instance.state == 1)
		{
			moveX = Input.GetAxis(verticalAxis) * Time.deltaTime * speedMul;
			moveY = Input.GetAxis(horizontalAxis) * Time.deltaTime;
		}

		// A step under 0.008 units counts as standing still and plays idle.
		if (moveX <= 0.008f && moveX >= -0.008f)
		{
			if (animatedMe != null)
				animatedMe.CrossFade("idle", 0.1f);
		}
		else
		{
			this.transform.Translate(this.transform.forward * moveX, Space.World);
			if (animatedMe != null)
				animatedMe.CrossFade("walk", 0.1f);
		}
		
		if (Mathf.Abs(moveY) > 0.002f)
		{
			// At full input with a 0.02 s step, the player turns 0.02 · 2 · 100 = 4° per step.
			this.transform.Rotate(0, moveY * turnMul * 100.0f, 0);
		}
	
		
		
		gravityDirection = -this.transform.position.normalized;
		
		bool fell = false;
		
		RaycastHit hit;
		// This ray has no range limit or layer mask. On a hit the player is placed on the ground
		// and its velocity is cleared.
		if (Physics.Raycast(this.transform.position + this.transform.up * 2.0f,
			gravityDirection, out hit))
		{
			fell = true;
			this.transform.position = hit.point;
			rigidbody.velocity = Vector3.zero;
		}
		
		Quaternion forwardQuat = this.transform.rotation;
		
		Vector3 currentUp = this.transform.up;
        Vector3 surfaceUp = -gravityDirection;
        if (currentUp != surfaceUp)
        {
            float fAngle = Vector3.Angle( currentUp, surfaceUp );
            if (fAngle > 0.001f)
            {
                Quaternion diffQuat = Helpers.shortestArcQuat( currentUp, surfaceUp );
                // The factor 0.1 realigns faster than the enemy's 0.8. For a 10° tilt, tt ≈ 0.099,
                // so about 90% of the turn happens in one step.
                float tt = 0.1f * (fAngle - Mathf.PI*Time.deltaTime) / fAngle;
                if (tt > 0)
                {
                    this.transform.rotation = Quaternion.Slerp(forwardQuat, diffQuat * forwardQuat, 1-tt);
                }
                else
                {
                    this.transform.rotation = diffQuat * forwardQuat;
                }
            }
        }
		
		if (!fell)
		{
			// The pull toward the origin applies only when the ground ray found nothing.
			rigidbody.AddForce(gravityDirection * 100.0f * Time.fixedDeltaTime);
		}
	}
}
