/*
 * Runs the game and holds the shared state read by players and enemies: 0 title, 1 playing, 2 game
 * over. While playing, Update draws a curved laser between the two players, damages enemies it
 * crosses with less damage as the players spread apart, and spawns enemies on a shrinking random
 * timer under an "Aliens" object. OnGUI draws the screens, score and health bars, and its "*"
 * button swaps between the side-by-side and stacked split-screen layouts through UpdateMode.
 * Restart resets score, energy and spawning, and clears all enemies.
 */
using UnityEngine;
using System.Collections.Generic;

public class Main : MonoBehaviour {

	public int points = 0;
	public float maxEnergy = 50.0f;

	public EnemyBehaviour enemy;
	public int lineVertexCount = 20;
	public float maxDistance = 10.0f;
	private LineRenderer lineRenderer;
	public PlayerBehaviour[] players;

	private int spawnCount = 0;
	
	public Camera cam1, cam2;

	public Texture grayTexture;
	public Texture healthTexture, healthBackTexture, titleTexture;

	public ParticleEmitter pe_die, pe_kill;

	public GUISkin myGUI;
	private GUIStyle guistyle;

	public int state = 0;

	void OnGUI() {

		// The gray overlay covers the title and game-over screens but not play.
		if (state != 1)
		{
			Rect rect = new Rect(0,0,Screen.width,Screen.height);
			GUI.DrawTexture(rect, grayTexture, ScaleMode.StretchToFill, true);
		}


		if (state == 0)
		{
			Rect titleRect = new Rect(Screen.width/2 - 200, Screen.height/4 - 50, 400, 100);
			GUI.DrawTexture(titleRect, titleTexture);

			Rect descriptionRect = new Rect(Screen.width/2 - 78, Screen.height/2 + 10, 200, 20);

			GUI.Label(descriptionRect, "Click me for another layout!");

			Rect titleSubRect = new Rect(Screen.width/2 - 200, Screen.height-170, 400, 110);

			string subtext = "Two astronauts, one laser - together you will free this moon from it's evil inhabitants! Get as many points as possible by controlling Player A with WASD and Player B with the cursor keys. Your double-ended laser is your only weapon - always keep care of your companion. May your mission be a success!" +
				"\n\nPS: Never forget - green is bad and orange is good!";
			GUI.Label(titleSubRect, subtext);
			
			Rect button = new Rect(Screen.width/2 - 60, Screen.height - 50,120, 40);

			if (GUI.Button(button, "START"))
			{
				state = 1;
			}
		}
		else if (state == 2)
		{
			string name1 = "A";
			string name2 = "B";
			// The survivor is whichever player still has energy. Player B is treated as fallen
			// unless A's energy is below zero.
			if (players[0].energy < 0)
			{
				name1 = "B";
				name2 = "A";
			}

			Rect title = new Rect(Screen.width/2 - 150, 30, 300, 180);
			GUI.Label(title, "Player " + name1 + " survived - thanks to his partner, Player " + name2 + "! Together you scored " + points + " green alien blood points. We hope you are proud of yourself, and that your next slaughtering be even more successful!");
			
			Rect button = new Rect(Screen.width/2 - 60, Screen.height - 50,120, 40);
			if (GUI.Button(button, "TRY AGAIN!"))
			{
				// Restart runs before play resumes. It restores both energies, re-shows the fallen
				// player's renderers and removes the old enemies.
				Restart();
				state = 1;
			}
		}

		Rect changeMode = new Rect(Screen.width/2 - 10, Screen.height/2-10, 20, 20);
		if (GUI.Button(changeMode, "*"))
		{
			guiMode = 1 - guiMode;
			UpdateMode();
		}

		if (state != 0)
		{
			Rect scoreLabel = new Rect(Screen.width/2 - 200, Screen.height/2 - 60, 400, 30);

			GUI.Label(scoreLabel, "Score: " + points, guistyle);
		}

		// Without a health texture the bars are skipped entirely.
		if (healthTexture == null)
			return;

		if (state != 2)
		{
			// Negative energy is clamped to zero so a bar never gets negative width. With energy
			// 25 of 50, the bar is 50 of 100 pixels in mode 0.
			float pct1 = players[0].energy / maxEnergy;
			float pct2 = players[1].energy / maxEnergy;
			if (pct1 < 0) pct1 = 0;
			if (pct2 < 0) pct2 = 0;

			if (guiMode == 0)
			{
				float barWidth = 100;

				Rect labelA = new Rect(Screen.width/4 - barWidth / 2 - 38, 20, 40, 20);
				GUI.Label(labelA, "A", guistyle);

				Rect labelB = new Rect(3*Screen.width/4 - barWidth / 2 - 38, 20, 40, 20);
				GUI.Label(labelB, "B", guistyle);

				Rect rectA = new Rect(Screen.width/4 - barWidth / 2 - 4, 16, barWidth + 8, 28);
				GUI.DrawTexture(rectA, healthBackTexture);	

				Rect rectB = new Rect(3*Screen.width/4 - barWidth / 2 - 4, 16, barWidth + 8, 28);
				GUI.DrawTexture(rectB, healthBackTexture);
				
				Rect rect1 = new Rect(Screen.width/4 - barWidth /2, 20, pct1 * barWidth, 20);
				GUI.DrawTexture(rect1, healthTexture);
			
				Rect rect2 = new Rect(3*Screen.width/4 - barWidth /2, 20, pct2 * barWidth, 20);
				GUI.DrawTexture(rect2, healthTexture);
			}
			else if (guiMode == 1)
			{
				float barWidth = 200;
				Rect labelA = new Rect(Screen.width/2 - barWidth / 2 - 38, 20, 40, 20);
				GUI.Label(labelA, "A", guistyle);
				
				Rect labelB = new Rect(Screen.width/2 - barWidth / 2 - 38, Screen.height/2+20, 40, 20);
				GUI.Label(labelB, "B", guistyle);
				
				Rect rectA = new Rect(Screen.width/2 - barWidth / 2 - 4, 16, barWidth + 8, 28);
				GUI.DrawTexture(rectA, healthBackTexture);	
				
				Rect rectB = new Rect(Screen.width/2 - barWidth / 2 - 4, Screen.height/2+20-4, barWidth + 8, 28);
				GUI.DrawTexture(rectB, healthBackTexture);
				
				Rect rect1 = new Rect(Screen.width/2 - barWidth /2, 20, pct1 * barWidth, 20);
				GUI.DrawTexture(rect1, healthTexture);
				
				Rect rect2 = new Rect(Screen.width/2 - barWidth /2, Screen.height/2+20, pct2 * barWidth, 20);
				GUI.DrawTexture(rect2, healthTexture);
			}

		}

	}
	
	private void UpdateMode()
	{
		if (guiMode == 0)
		{
			// Viewport rects are normalized. Mode 0 puts cam1 on the left half and cam2 on the
			// right; mode 1 puts cam1 on top and cam2 below.
			cam1.rect = new Rect(0, 0, 0.5f, 1);
			cam2.rect = new Rect(0.5f, 0, 0.5f, 1);
		}
		else if (guiMode == 1)
		{
			cam1.rect = new Rect(0, 0.5f, 1, 0.5f);
			cam2.rect = new Rect(0, 0, 1, 0.5f);
		}
	}

	public Material lineMaterial;
    
	public int guiMode = 0;

	void Awake () 
	{
		// Only the first Main to wake becomes instance, and every other script reads shared values
		// through it.
		if (instance == null)
		{
			instance = this;
		}
		// The scene's enemy and particle objects are hidden. Clones are made from them with
		// Instantiate, and each clone is re-enabled where it is made.
		UpdateMode();
		// The prefab-like scene objects are hidden. Clones are made from them with Instantiate,
		// and each clone is re-enabled where it is made.
		enemy.gameObject.SetActiveRecursively(false);
		pe_die.gameObject.SetActiveRecursively(false);
		pe_kill.gameObject.SetActiveRecursively(false);

	}

	private void Restart()
	{
		points = 0;
		spawnCount = 0;
		players[0].energy = maxEnergy;
		players[1].energy = maxEnergy;

		// The first enemy of a round spawns two seconds after Restart.
		timer = 2;
		if (GameObject.Find("Aliens"))
		{
			// All enemies are parented under "Aliens", so destroying it removes every one of them.
			Destroy(GameObject.Find("Aliens"));
		}

		foreach (PlayerBehaviour pl in players)
		{
			Renderer[] renderers = pl.GetComponentsInChildren<Renderer>();
			foreach (Renderer ren in renderers)
			{
				ren.enabled = true;
			}
		}
	}
		
	void Start () 
	{
		guistyle = new GUIStyle();
		guistyle.font = myGUI.font;
		guistyle.alignment = TextAnchor.MiddleCenter;
		guistyle.normal.textColor = Color.white;
		guistyle.wordWrap = true;
		lineRenderer = gameObject.AddComponent<LineRenderer>();

		lineRenderer.material = instance.lineMaterial;
		lineRenderer.SetWidth(0.15f, 0.15f);
		lineRenderer.SetVertexCount(instance.lineVertexCount);
		lineRenderer.enabled = true;

		Restart();

	}
	public static Main instance;

	float timer = 2.0f;

	void Update () 
	{
		if (Input.GetKeyDown(KeyCode.Escape))
			Application.Quit();

		// On game over the laser is hidden and combat and spawning stop.
		if (state == 2)
		{
			lineRenderer.enabled = false;
			return;
		}
		if (state != 1)
			return;

		Vector3 diff = players[1].transform.position - players[0].transform.position;
		float dist = diff.magnitude;

		if (dist < maxDistance)
		{
			lineRenderer.enabled = true;
			// The beam fades as the players spread apart: at 5 of 10 units, alpha is 0.5. At
			// maxDistance or more it is hidden and deals no damage.
			lineMaterial.SetColor("_TintColor", new Color(1.0f, 0.25f, 0.0f, 1.0f-diff.magnitude/instance.maxDistance));
		}
		else
			lineRenderer.enabled = false;

		Vector3 from = players[0].transform.position + players[0].transform.up*0.5f;
		Vector3 to = players[1].transform.position + players[1].transform.up*0.5f;
		Vector3 last = from;

		// Tracks enemies already hit this frame, so one crossed by several segments is damaged
		// once.
		List<EnemyBehaviour> murdered = new List<EnemyBehaviour>();

		for (int i=0; i<lineVertexCount; i++)
		{
			float timeline = (float)i / (lineVertexCount-1);
			// Vector3.Slerp blends direction and length, so the beam arcs around the world's
			// center instead of cutting through it.
			Vector3 pos = Vector3.Slerp(from, to, timeline);

			lineRenderer.SetPosition(i, pos);

			if (dist < maxDistance)
			{
				RaycastHit hit;
				// Each ray covers one segment, from the previous vertex to this one, against the
				// Enemy layer only. At i = 0 the segment has zero length.
				if (Physics.Raycast (last, pos-last, out hit, (last-pos).magnitude, 1 << LayerMask.NameToLayer("Enemy")))
				{
					// The hit collider must belong to a rigidbody, since hit.rigidbody is null
					// otherwise.
					EnemyBehaviour eb = hit.rigidbody.GetComponent<EnemyBehaviour>();
					if (eb != null && !murdered.Contains(eb))
					{
						// At 5 of 10 units with a 0.02 s frame, this gives 0.5 · 0.02 · 12.5 =
						// 0.125 damage and 12 points, so an enemy with energy 1 dies in 8 frames.
						float e = (1.0f - dist / maxDistance) * Time.deltaTime * 12.5f;
						eb.energy -= e;
						points += (int)(e*100.0f);

						murdered.Add(eb);

						if (eb.energy <= 0.0f)
						{
							ParticleEmitter boom = Object.Instantiate (pe_die) as ParticleEmitter;
							boom.gameObject.SetActiveRecursively(true);
							boom.transform.position = eb.transform.position + eb.transform.up*0.5f;
							Destroy(eb.gameObject);
						}
					}
				}
			}

			last = pos;
		}

		timer -= Time.deltaTime;
		if (timer > 0) 
			return;

		// The next gap is random between 1 and 3 seconds, minus 0.02 per earlier spawn, with a
		// floor of 0.1. Adding to timer rather than setting it carries over any overshoot.
		timer += Random.value * 2.0f + 1.0f - spawnCount * 0.02f;
		if (timer < 0.1f)
			timer = 0.1f;
		spawnCount++;

		if (enemy != null)
		{
			GameObject parent = GameObject.Find("Aliens");
			if (parent == null)
			{
				parent = new GameObject();
				parent.name = "Aliens";
			}

			EnemyBehaviour en = Object.Instantiate (enemy) as EnemyBehaviour;
			en.gameObject.SetActiveRecursively(true);
			en.target = players[Random.Range(0, players.Length)];
			en.transform.position = en.target.transform.position;
			en.transform.rotation = en.target.transform.rotation;
			// Rotating 180° around the origin moves the new enemy to the point opposite its target
			// on the world.
			en.transform.RotateAround(Vector3.zero, en.target.transform.right, 180);
			en.transform.parent = parent.transform;
		}
	}
}
