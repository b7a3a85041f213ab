/*
 * Drives the player car in an endless run. FixedUpdate pushes the rigidbody forward up to a target
 * speed that slowly rises, turns keyboard, tilt or touch input into accDir, and steers the front
 * wheel colliders with it. A sharp reversal of steering switches on a stabilizer that tilts the
 * car toward plus or minus optimalAngle; Update later snaps it back to level and blocks a new lift
 * for snapDuration. Update also detects a loss when speed falls below 40% of the target after
 * three seconds and shows the end panel after endPanelDelay. reset restores the starting pose and
 * all of this state.
 */
using UnityEngine;

public class CarController : MonoBehaviour {

	public Transform Wheel_FR;
	public Transform Wheel_FL;
	public Transform Wheel_BR;
	public Transform Wheel_BL;
	
	public WheelCollider ww_FR;
	public WheelCollider ww_FL;
	public WheelCollider ww_BR;
	public WheelCollider ww_BL;

	private Transform[] wheels;
	
	public float tireSpeed = 10.0f;
	public float steeringMul = 2.0f;
	public float optimalAngle = 37.0f;
	public float stablizeFactor = 1.0f;
	public float liftDetectTime = 1.0f;
	public float liftOffSnap = 10.0f;
	public float liftAttemptValue = 1.0f;
	
	public bool stablizerOn = false;
	public float stabValue = 0;// must be public
	
	public float acceleration = 3;
	public float desiredSpeed = 10.0f;
	
	public float speedIncreaseTime = 0.001f;
	public float totalMaxSpeed = 30.0f;
	
	public string debugStuff = string.Empty;//must be public
	public float snapDuration = 2.0f;
	
	private float _finalSpeed = 0;
	
	private float accDir = 0;
	
	private Vector3 originalPosition;
	private Quaternion originalRotation;
	
	private float _directionVelPower = 0;
	
	public float _stabTargetAngle = 0;
	
	private float _liftOffTimer = 0;
	
	private float _runTime = 0;
	
	private bool _lose = false;
	public UIWidget endPanel;

	public AudioSource accidentSound;

	public float endPanelDelay = 2.0f;
	
	private float _speed = 0;
	
	/// <summary>
	/// Static, so the touch setting is shared by every instance; useTouchInput loads and saves it.
	/// </summary>
	private static bool _useTouchControls = false;

	private bool _finalLose = false;
	
	private ScoreHandler _scoreHandler;




	void Start(){

		// Reading the property loads the saved touch setting into _useTouchControls, or stores 0
		// when no key exists yet.
		bool useTouch = useTouchInput;

		_scoreHandler = transform.GetComponent<ScoreHandler>();
		
		this.originalPosition = this.transform.position;
		this.originalRotation = this.transform.rotation;
		
		this.wheels = new Transform[] { Wheel_FR,
			Wheel_FL,
			Wheel_BR,
			Wheel_BL};
		
		
		// reset moves the car back to the pose captured just above, so those assignments must run
		// first.
		this.reset();

		// handleTouchControls compares the pointer x with this half width to pick a steering side.
		halfScreen = Screen.width * 0.5f;
		touchTopCut = Screen.height - 90.0f;
		
	}
	
	void Update(){

		// Computed before the pause check so that it follows the current target; with a target of
		// 10, the car loses below 4.
		_loseSpeed = _finalSpeed * 0.4f;

		// Pausing sets timeScale to 1e-8 rather than 0, so this threshold treats that as paused
		// and skips all per-frame logic.
		if (Time.timeScale < 0.001f){
			return;
		}

		this.updateTires();
		
		if (stablizerOn){
			//jugde whether to turn off stablizer
			if (_liftOffTimer > 0){
				_liftOffTimer -= Time.deltaTime;
				if (_liftOffTimer <= 0){
					_liftOffTimer = 0;
				}
			}else{
				// The stabilizer turns off only after the lift timer has expired and the roll is
				// within liftOffSnap degrees of level; _snapTimer then holds off the next lift.
				if(Mathf.Abs(Mathf.DeltaAngle(transform.localEulerAngles.z, 0)) <= liftOffSnap){
					
					Debug.Log("snap");
					_snapTimer = snapDuration;
					_directionVelPower = 0;
					
					stablizerOn = false;
					rigidbody.angularVelocity = Vector3.zero;
					}
			}
			
		}else{
			//not stablizing let check weather we should jump
			if (_snapTimer > 0){
				_snapTimer -= Time.deltaTime;
			}else{
				// A lift needs the smoothed steering and the raw input to have opposite signs and
				// to differ by more than liftAttemptValue, a non-zero input, and a smoothed value
				// above 0.1 in size. Example: smoothed -1.5 and input 1 differ by 2.5, which is
				// more than 1, so the target becomes +optimalAngle.
				if ((Mathf.Sign(_directionVelPower) != Mathf.Sign(accDir)) 
				    && (Mathf.Abs(_directionVelPower - accDir) > liftAttemptValue) 
				    && accDir != 0
					&& Mathf.Abs(_directionVelPower)>0.1f)
				{
						if (accDir > 0){
							_stabTargetAngle = optimalAngle;
						}else{
							_stabTargetAngle = -optimalAngle;
			}
			
			stablizerOn = true;
			_liftOffTimer = liftDetectTime;
			
			_directionVelPower = 0;//reset the vel power on lift off
		}
			}
			
			
		}
		
		debugStuff = (_directionVelPower - accDir) + " | " + _directionVelPower;
		
		
		//lose logic
		_runTime += Time.deltaTime;
		// A loss needs more than three seconds since reset, speed under 40% of the target, and no
		// final loss yet; the panel delay counts down only while all three hold.
		if (_runTime > 3 && _speed < _loseSpeed && !_finalLose){
			_lose = true;

			_endPanelDelayTimer -= Time.deltaTime;

			// _finalLose is set once the panel is shown, which keeps this block from running
			// again.
			if (endPanel != null && _endPanelDelayTimer < 0){
				_finalLose = true;
				endPanel.gameObject.SetActive(true);
				endPanel.transform.GetComponent<EndPanel>().updateStuff();
				endPanel.transform.GetComponent<TweenAlpha>().PlayForward();
			}

			ww_FR.brakeTorque = 0;
			ww_FL.brakeTorque = 0;
			ww_BL.brakeTorque = 0;
			ww_BR.brakeTorque = 0;
		}

	}
	
	void FixedUpdate(){
		
		// Speed is sampled in the physics step and read by Update and by the speed property.
		_speed = this.rigidbody.velocity.magnitude;
		
		//gradually apply directional power change
		_directionVelPower = Mathf.Lerp(_directionVelPower, accDir, 0.3f * 60 * Time.deltaTime );

		if (this.stablizerOn){
			this.stablizeCar();
		}else{
			//snap the car to the ground
			this.snapCarToGround();
		}
		
		
		// The target speed grows by speedIncreaseTime per second up to totalMaxSpeed, and force is
		// added only while the actual speed is below it.
		if (!_lose){

			if (_finalSpeed < totalMaxSpeed){
				_finalSpeed += speedIncreaseTime * Time.deltaTime;
			}else{
				_finalSpeed = totalMaxSpeed;
			}
			
			if (this.rigidbody.velocity.magnitude < _finalSpeed ){
				this.rigidbody.AddRelativeForce(Vector3.forward * acceleration, ForceMode.Acceleration);
			}

		}else{
			ww_FR.brakeTorque = 50;
			ww_FL.brakeTorque = 50;
			ww_BL.brakeTorque = 50;
			ww_BR.brakeTorque = 50;
		}

		
		// Touch steering takes priority when enabled; otherwise the editor uses the Horizontal
		// axis and builds use device tilt.
		if (_useTouchControls){
			this.handleTouchControls();
		}else{
			
			if  (Application.isEditor){
				this.updateControls();
			}else{
				this.handleMobileControls();
			}
			
		}
		
		// accDir is applied directly as the front wheels' steering angle in degrees.
		this.ww_FR.steerAngle = accDir;
		this.ww_FL.steerAngle = accDir;
		
		//directional power increase
		_directionVelPower += (accDir - _directionVelPower) *0.1f;
		
	}

	void OnCollisionEnter(Collision collision){
		//draw "accident" planel
		if (collision.gameObject.layer == LayerMask.NameToLayer("cars")){
			// Every contact that is not on a wheel plays the sound and takes 0.1 through
			// addAction, so one collision with several contacts counts several times.
			foreach(ContactPoint cp in collision.contacts){
				if (cp.thisCollider is WheelCollider){
					//do nothing just tire collision
				}else{
					accidentSound.Play();
					_scoreHandler.addAction(-.1f);
				}
			}
		}
	}
	
	
	public void handleTouchControls(){
		
		float dir = 0;
		
		if (!_lose){
				if (Input.GetMouseButton(0)){
			
			Vector3 mp = Input.mousePosition;
			
			// disableTouch sets the input to zero, but accDir still eases toward zero instead of
			// dropping to it at once.
			if (!disableTouch){
					//when press hard the car steer more
					float steer = touchPower * steeringMul;
					// The right half of the screen steers positive and the left half negative,
					// with magnitude touchPower times steeringMul.
					dir =(mp.x > halfScreen)? steer : -steer;	
			}else{
					dir = 0;
			}
			
		}
		
		// Eases accDir toward dir by touchDamping per 1/60 s; with 0.2, a held touch reaches about
		// 89% of its target after ten such steps (1 - 0.8^10).
		accDir = Mathf.Lerp(accDir, dir, touchDamping * Time.deltaTime * 60);
		
		}else{
			accDir = 0;
		}
		
	}

	public float speed {
		get {
			return _speed;
		}
	}

	float touchDampRef = 0;
	float halfScreen = 0;
	float touchTopCut = 0;
	public bool disableTouch = false;
	public void stopTouchControls(){
		disableTouch = true;
	}
	public void enableTouchControls(){
		disableTouch = false;
	}

	public void toggleStablizer(){
		stablizerOn = !stablizerOn;
	}
	
	private void updateControls(){
		//if key a: l = -1 , if key d: 1
		accDir = Input.GetAxis("Horizontal") * steeringMul;
	}

	public float touchDamping = 0.2f;
	public float touchPower = 1.0f;
	
	private void handleMobileControls(){
		// Tilt x is scaled by three times steeringMul and eased 30% per physics step, with no time
		// factor.
		accDir = Mathf.Lerp(accDir, Input.acceleration.x * steeringMul * 3, 0.3f);
	}
	
	private void updateTires(){
		// Each wheel mesh turns by 2% of the world z velocity, in degrees, every frame.
		float speed = this.rigidbody.velocity.z * 0.02f;
		
		foreach(Transform wheel in wheels){
			wheel.RotateAround(wheel.forward, speed);
		}
	}
	
	public void reset(){
		this.transform.position = this.originalPosition;
		this.transform.rotation = this.originalRotation;
		// The car restarts moving along world z at desiredSpeed.
		this.rigidbody.velocity = new Vector3(0,0,desiredSpeed);
		
		stablizerOn = false;
		_liftOffTimer = 0;
		this._directionVelPower = 0.0f;
		this._stabTargetAngle = 0;
		
		_runTime = 0;
		ww_FR.brakeTorque = 0;
		ww_FL.brakeTorque = 0;
		ww_BL.brakeTorque = 0;
		ww_BR.brakeTorque = 0;
		_lose = false;
		_finalLose = false;
		_endPanelDelayTimer = endPanelDelay;
		// Lets other components on this GameObject react to the reset.
		SendMessage("OnReset", SendMessageOptions.DontRequireReceiver);

		accDir = 0;
		_finalSpeed = desiredSpeed;
	}

	float _loseSpeed = 0;
	float _endPanelDelayTimer = 0;
	
	public static bool useTouchInput {
		get {

			// A missing key is written as 0, so touch input defaults to off and the key exists
			// afterwards.
			if (PlayerPrefs.HasKey("useTouchInput")){
				int val = PlayerPrefs.GetInt("useTouchInput");
				_useTouchControls = (val == 1);
			}else{
				_useTouchControls = false;
				PlayerPrefs.SetInt("useTouchInput", 0);
			}

			return _useTouchControls;
		
		}set{
			Debug.Log("setting to: "+value);
			int v = (value == true)? 1 : 0;
			PlayerPrefs.SetInt("useTouchInput", v);
			_useTouchControls = value;
		}
	}

	float _snapTimer = 0;
	void stablizeCar(){
		float lift = 0;
		// DeltaAngle gives the signed shortest difference in -180..180; a roll of 350 toward a
		// target of 37 gives 47.
		lift = Mathf.DeltaAngle(transform.localEulerAngles.z, _stabTargetAngle);
		
		stabValue = lift; //for debug
		
		// Torque scales with forward velocity, so the correction vanishes at a standstill and
		// reverses direction when moving backward.
		float torque = lift * stablizeFactor * rigidbody.velocity.z;
		
		this.rigidbody.AddRelativeTorque(0,0,torque);
	}

	void snapCarToGround(){
		float lift = 0;
		lift = Mathf.DeltaAngle(transform.localEulerAngles.z, 0);

		stabValue = lift; //for debug

		float torque = lift * stablizeFactor * rigidbody.velocity.z;

		// Ground snapping applies twice the stabilizer torque, aimed at zero roll.
		this.rigidbody.AddRelativeTorque(0,0,torque * 2.0f);

		
	}

	public bool losing {
		get{
			return _lose;
		}
	}

	protected void OnTriggerEnter(Collider other){
		// Each coin trigger adds 100 through the score handler.
		if (other.gameObject.tag == "coins"){
		_scoreHandler.addScore(100);
		}
	}

	/// <summary>
	/// Sets the loss flag and restarts the panel delay; Update shows the panel only once its speed
	/// condition also holds.
	/// </summary>
	public void lose(){
		_endPanelDelayTimer = endPanelDelay;
		_lose = true;
	}
	
}
