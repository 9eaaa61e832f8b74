/*
 * Drives a two-wheeled physics car from touch input and tracks distance score, a countdown that
 * ends the run, and end-of-run XP. Start turns saved upgrade levels into speed, brake and
 * air-control values and applies the menu's colors and meshes. FixedUpdate turns touches into one
 * motor shared by both wheel joints, or into body torque while airborne. Update advances score,
 * deadline and HUD. Death records high score and XP and saves; DoubleXP adds the same XP again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CarController : MonoBehaviour
{
	// -- Movements -- //
	public float maxFwdSpeed = -5000;
	public float maxBwdSpeed = 2000;
	public float acceleration = 500;
	public float airControl = 4;
	/// <summary>
	/// Extra motor speed change per second while input opposes the current spin.
	/// </summary>
	float brakeForce = 1.01f;
    
    WheelJoint2D[] wheelJoints;
    JointMotor2D motor;
    
    public Transform centerOfMass;
	public Transform rearWheel, frontWheel;

	// -- Score System -- //
	float middleScreen;
	public Text scoreDisplay;
	int score;
	/// <summary>
	/// Time.time at which the run ends unless the score rises again.
	/// </summary>
	float deathTime = 15;

	// -- Dying Conditions -- //
	public static bool isDead = false;
	public Text finalScore;
	int currentSpeed;
	/// <summary>
	/// Seconds with the rear wheel off the ground, turned into XP at death.
	/// </summary>
	float airTime;
	public Text deathDisplay;
	public GameObject deathUI;
	public GameObject[] cameras;
	int currentCamera = 0;

	// -- Custom -- //
	public Renderer body;
	public LayerMask raycastMask;
	int xp;
	bool hasWatchedAd;
	/// <summary>
	/// Direction from the previous FixedUpdate, used to spot the start of a press.
	/// </summary>
	float lastDirection;
	public Renderer[] elements;

	private static Dictionary<string, int> cameraLookup;

	void Start ()
	{
		isDead = false;
		GetComponent<Rigidbody2D>().centerOfMass = centerOfMass.transform.localPosition;
		wheelJoints = gameObject.GetComponents<WheelJoint2D>();
		motor = wheelJoints[0].motor;
		middleScreen = Screen.width / 2;

		deathTime = Time.time + 15;

		// Upgrade levels map linearly over 0 to 10; level 5 gives -5000 forward, 2000 backward,
		// brake 5000 and air control 11.
		maxFwdSpeed = -Mathf.Lerp(3000, 7000, SaveLoad.upgrades[0] * 1f/10);
		maxBwdSpeed = Mathf.Lerp(1000, 3000, SaveLoad.upgrades[0] * 1f/10);
		brakeForce = Mathf.Lerp(0, 10000, SaveLoad.upgrades[1] * 1f/10);
		airControl = Mathf.Lerp(2, 20, SaveLoad.upgrades[2] * 1f/10);
		InitializeCustom();
	}
    
	void FixedUpdate ()
	{
		float direction = 0;
		if(Input.touchCount == 1) 
		{
			// A single touch on the left half gives direction 1, which brakes and then reverses; the
			// right half gives -1, which drives forward. Two or more touches count as none.
			if(Input.touches[0].position.x < middleScreen) direction = 1;
			else direction = -1;
		}
		if(isDead) direction = 0;

		// Ground normal x times 90 approximates the slope; rear friction is cos^4 of it times 0.5,
		// so 0.5 on flat ground and 0.125 at 45 degrees.
		float groundAngle = Physics2D.Raycast(transform.position, Vector2.down, 10, raycastMask).normal.x * 90;
		rearWheel.GetComponent<CircleCollider2D>().sharedMaterial.friction = Mathf.Pow(Mathf.Cos(Mathf.Deg2Rad * groundAngle), 4) * 0.5f;

		// Casts along the car's own down from just above the rear wheel; no hit within 0.2 counts
		// as airborne, where input becomes torque and drive is cut.
		RaycastHit2D ground = Physics2D.Raycast(rearWheel.position - transform.rotation * Vector2.up * 0.4f, transform.rotation * Vector2.down, 10, raycastMask);
		if(!ground.collider || ground.distance > 0.2f)
		{
			GetComponent<Rigidbody2D>().AddTorque(-direction * airControl);
			direction = 0;
			airTime += Time.fixedDeltaTime;
		}
        
		// On a fresh press the motor starts from the rear wheel's current spin instead of its last
		// stored speed.
		if(lastDirection == 0 && direction != 0)
			motor.motorSpeed = rearWheel.GetComponent<Rigidbody2D>().angularVelocity;
		// With no input both motors are switched off so the wheels roll freely.
		if(direction != 0) motor.motorSpeed = Mathf.Clamp(motor.motorSpeed + direction * acceleration * Time.fixedDeltaTime, maxFwdSpeed, maxBwdSpeed);
		else
		{
			wheelJoints[0].useMotor = false;
			wheelJoints[1].useMotor = false;
		}
		if(direction < 0 && motor.motorSpeed > 0) motor.motorSpeed -= brakeForce * Time.fixedDeltaTime;
		if(direction > 0 && motor.motorSpeed < 0) motor.motorSpeed += brakeForce * Time.fixedDeltaTime;

		if(direction != 0)
		{
			// JointMotor2D is a struct, so the edited copy must be assigned back to both joints.
			wheelJoints[0].motor = motor;
			wheelJoints[1].motor = motor;
		}

		lastDirection = direction;
	}

	void Update ()
	{
		if(isDead && Input.GetKeyDown(KeyCode.Escape)) GameObject.Find("Manager").GetComponent<GameManager>().Garage();

		// Fires once the rounded-up seconds left drop below 1, that is once deathTime has passed.
		if(!isDead && Mathf.CeilToInt(deathTime - Time.time) < 1)
			Death();

		// Score is the farthest whole x reached; each new best pushes the deadline 15 seconds out.
		if(score < Mathf.RoundToInt(transform.position.x) && !isDead)
		{
			score = Mathf.RoundToInt(transform.position.x);
			deathTime = Time.time + 15;
		}
		// Units per second times 3.6 read as km/h when one unit is taken as a meter.
		currentSpeed = Mathf.RoundToInt(GetComponent<Rigidbody2D>().velocity.magnitude * 3.6f);
		scoreDisplay.text = score + " m\n" + currentSpeed + " km/h";
		// Countdown shows only in the last 5 seconds.
		if(!isDead && deathTime < Time.time + 5) deathDisplay.text = Mathf.CeilToInt(deathTime - Time.time).ToString();
		else deathDisplay.text = string.Empty;

		// The ad button stays usable only while an ad is ready and none has been watched.
		if(isDead && !hasWatchedAd) GameObject.Find("Ads").GetComponent<Button>().interactable = AdsManager.adReady;
	}

	public void SwitchCamera() // UI button
	{
		if(isDead) return;
        
		currentCamera++;
		if(currentCamera >= cameras.Length) currentCamera = 0;
        
		for(int i = 0; i < cameras.Length; i++) cameras[i].GetComponent<Camera>().enabled = i == currentCamera;
	}
    
	public void ResetCamera()
	{
		// -1 makes SwitchCamera's increment land on camera 0.
		currentCamera = -1;
		SwitchCamera();
	}

	public void Death()
	{
		// Runs before isDead is set, because SwitchCamera ignores calls once dead.
		ResetCamera();
		cameras[0].GetComponent<CameraController>().Blur(true);
		deathUI.SetActive(true);
		TestHighScore();
		CalculateScore();
		isDead = true;
		SaveLoad.Save();
	}

	private void TestHighScore()
	{
		// High score slot is the loaded level index minus 2.
		int i = Application.loadedLevel - 2;
		int highScore = SaveLoad.highScores[i];
		if(score > highScore)
		{
			SaveLoad.highScores[i] = score;
		}
	}

	private void CalculateScore()
	{
		// XP is distance times a map multiplier (0 for unlisted maps), plus 5 per airborne second,
		// plus 0.75 per coin; 400 m on Rock_Mountain, 4 s and 8 coins give 200 + 20 + 6 = 226.
		xp = 0;
		string finalScoreText = string.Empty;
		float multiplier = 0f;
		switch(Application.loadedLevelName)
		{
			case "Grassy_Hills":
				multiplier = 0.075f;
				break;
			case "Rock_Mountain":
				multiplier = 0.5f;
				break;
			case "Toundra":
				multiplier = 0.3f;
				break;
			case "Moon":
				multiplier = 0.6f;
				break;
		}
		xp = Mathf.RoundToInt(score * multiplier);
		finalScoreText = "Score :\n   " + score + "m (" + xp + " XP)\n";
		xp += Mathf.RoundToInt(airTime * 5);
		// Air time is shown rounded to tenths of a second.
		finalScoreText += "+ " + Mathf.RoundToInt(airTime * 10) * 1f/10 + "s (" + Mathf.RoundToInt(airTime * 5) + " XP)\n";
		xp += Mathf.RoundToInt(GameManager.newCoins * 0.75f);
		finalScoreText += "+ " + GameManager.newCoins + " coins (" + Mathf.RoundToInt(GameManager.newCoins * 0.75f) + " XP)\n= " + xp + " XP";
		finalScore.text = finalScoreText;

		SaveLoad.xp += xp;
	}

	public void DoubleXP()
	{
		hasWatchedAd = true;
     	// The run's xp is added to the saved total a second time, so it counts twice.
     	finalScore.text += " x2\n= " + xp * 2 + " XP";
		GameObject.Find("Ads").GetComponent<Button>().interactable = false;
		SaveLoad.xp += xp;
		SaveLoad.Save();
	}

	void InitializeCustom()
	{
		Color color;
		Mesh mesh;
		// Indexes 2 and 3 recolor and remesh the first four objects tagged Tire and Rim; every
		// other index changes its own element.
		for(int i = 0; i < elements.Length; i++)
		{
			color = MenuManager.currentColor[i];
			mesh = MenuManager.currentMesh[i];
			if(i == 2)
			{
				GameObject[] tires = GameObject.FindGameObjectsWithTag("Tire");
				for(int j = 0; j < 4; j++)
				{
					tires[j].GetComponent<Renderer>().material.color = color;
					tires[j].GetComponent<MeshFilter>().mesh = mesh;
				}
			}
			else if(i == 3)
			{
				GameObject[] rims = GameObject.FindGameObjectsWithTag("Rim");
				for(int j = 0; j < 4; j++)
				{
					rims[j].GetComponent<Renderer>().material.color = color;
					rims[j].GetComponent<MeshFilter>().mesh = mesh;
				}
			}
			else
			{
				elements[i].material.color = color;
				elements[i].GetComponent<MeshFilter>().mesh = mesh;
			}
		}
	}

}
