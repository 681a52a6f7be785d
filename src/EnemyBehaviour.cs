/*
 * Moves a spawned enemy over a world whose gravity points at the origin, chasing its target
 * player. Update grows it in, speeds it up and tints it by energy. FixedUpdate steps it forward,
 * snaps it to the ground, realigns its up axis and yaws it toward the target. Touching a player
 * costs that player this enemy's energy and destroys the enemy, and a player below zero sets
 * Main's state to 2, which stops both updates.
 */
using UnityEngine;

public class EnemyBehaviour : MonoBehaviour {

    private Vector3 gravityDirection;
    private float speed = 0;
	/// <summary>
	/// Main's laser drains this and destroys the enemy at or below zero. It is also the damage
	/// dealt on contact and sets the tint: 1 is pure green, 0 pure red.
	/// </summary>
	public float energy = 1.0f;

	public PlayerBehaviour target;
	public float speedMul = 11.0f;
	public float turnMul = 3.0f;
	public float fasterMul = 2.0f;

	void OnTriggerEnter(Collider other)
	{
		foreach(PlayerBehaviour player in Main.instance.players)
		{
			if (player.collider == other)
			{
				player.energy -= energy;
				ParticleEmitter boom = Object.Instantiate (Main.instance.pe_kill) as ParticleEmitter;
				boom.gameObject.SetActiveRecursively(true);
				boom.transform.position = this.transform.position + this.transform.up*0.5f;
				Destroy(this.gameObject);

                // Only energy strictly below zero ends the game, so a player left at exactly zero
                // plays on.
                if (player.energy < 0)
                {
                    Main.instance.state = 2;
                }
            }
		}
	}
	
	void Start () {
        // Update adds 0.5 per second until x reaches 1, so the enemy grows in over about two
        // seconds.
        this.transform.localScale = Vector3.one * 0.0001f;

        this.GetComponentInChildren<Animation>()["walk"].speed = 2.0f + Random.value * 1.25f;
    }
	
	void Update () {

        if (Main.instance.state == 2)
            return;

        // Enemies speed up with age: after 10 seconds speedMul is 16 instead of 11.
        speedMul += Time.deltaTime * 0.5f;

        if (this.transform.localScale.x < 1)
            this.transform.localScale += Vector3.one * 0.5f * Time.deltaTime;

        Material mat = this.GetComponentInChildren<Renderer>().materials[2];
        Color col = new Color(1.0f - energy, energy, 0.0f);
        mat.color = col;

        if (this.target == null)
        {
            return;
        }
    }	
	
	void FixedUpdate () {

        if (Main.instance.state == 2)
            return;

        speed = Time.deltaTime * speedMul;

        if (speed <= 0.008f && speed >= -0.008f)
            speed = 0;

        this.transform.Translate(this.transform.forward * speed, Space.World);

        gravityDirection = -this.transform.position.normalized;

        RaycastHit hit;
        // The ray starts 2 units above and runs toward the origin for up to 50 units, skipping the
        // Enemy layer so enemies never land on each other.
        if (Physics.Raycast(this.transform.position + this.transform.up * 2.0f,
            gravityDirection, out hit, 50f, ~(1 << LayerMask.NameToLayer("Enemy"))))
        {
            this.transform.position = hit.point;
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
                // Vector3.Angle is in degrees. For a 10° tilt with a 0.02 s step, tt = 0.8 * (10 -
                // 0.063) / 10 ≈ 0.795, so the rotation moves about 20% of the way. Below
                // π·deltaTime degrees, tt ≤ 0 and the rotation snaps fully.
                float tt = 0.8f * (fAngle - Mathf.PI*Time.deltaTime) / fAngle;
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

        // Two cross products project the direction to the target onto the plane under the enemy,
        // so the turn is a pure yaw about its up axis.
        Vector3 dirToTarget = (this.target.transform.position - this.transform.position).normalized;
        Vector3 sideDir = Vector3.Cross(this.transform.up, dirToTarget).normalized;
        Vector3 localGroundDir = Vector3.Cross(sideDir, this.transform.up).normalized;
        Quaternion turnToTarget = Helpers.shortestArcQuat(this.transform.forward, localGroundDir);
        this.transform.rotation = turnToTarget * this.transform.rotation;  
    }
}
