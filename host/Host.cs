// The start: builds the game's scenes from its scripts, wired as the Unity scenes would be, and plays them with the
// player's commands, one a line on standard input. Usage: Host [--device] SCORE_SERVER_URL
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Holds the scene name that report prints and the score server URL that each built ScoreSystem
/// copies. Command drives every player action after the first scene is loaded.
/// </summary>
public static class Host {
	public static string url = "";
	public static string scene;

	static void Main(string[] args){
		// Without the "--device" flag, scripts see Application.isEditor as true.
		Application.isEditor = !args.Contains("--device");
		url = args.LastOrDefault(a => a != "--device") ?? "";
		start("LanguageMenu");
		report();
		string line;
		// Reads one command per line until input ends. A failing command prints "? " and its
		// message, then the loop goes on. The inner exception is shown because reflection calls,
		// as in "call", wrap the script's exception.
		while ((line = Console.ReadLine()) != null){
			try {
				command(line);
			} catch (Exception e){
				Console.WriteLine("? " + (e.InnerException ?? e).Message);
			}
		}
	}

	public static void start(string level){
		// This must be set before Load, which calls sceneBuilder at once. Later level changes made
		// through Engine's nextLevel reuse it.
		Engine.sceneBuilder = build;
		Engine.Load(level);
	}

	static void build(string level){
		// Any name other than the two menus builds the game scene.
		scene = level;
		if (level == "LanguageMenu") languageMenu();
		else if (level == "MainMenu") mainMenu();
		else gameScene();
	}

	static void languageMenu(){
		GameObject menu = obj("LanguageMenu");
		menu.AddComponent<UIWidget>();
		// Report reads the language menu's fade from this UIWidget, which sits on the same object.
		menu.AddComponent<LanguageMenu>().selectSound = sound(obj("SelectSound", menu), "select");
	}

	static void mainMenu(){
		GameObject menu = obj("MainMenu");
		MainMenu main = menu.AddComponent<MainMenu>();
		main.fadedWidget = menu.AddComponent<UIWidget>();
		// The menu music is the only menu sound that plays on awake.
		main.bgm = sound(obj("Music", menu), "menu music", true);
		main.clickSound = sound(obj("ClickSound", menu), "click");
	}

	static void gameScene(){
		GameObject carObject = obj("Car");
		carObject.tag = "player";
		carObject.AddComponent<Rigidbody>();
		carObject.AddComponent<Collider>();
		// This becomes the car object's only AudioSource, because the accident sound sits on a
		// child object.
		sound(carObject, "engine");
		CarController car = carObject.AddComponent<CarController>();
		ScoreHandler score = carObject.AddComponent<ScoreHandler>();
		CarSound carSound = carObject.AddComponent<CarSound>();
		carSound.sndMainEngine = new AudioClip { name = "engine" };
		carSound.sndStopping = new AudioClip { name = "stopping" };
		carSound.stopFactor = 5;
		car.accidentSound = sound(obj("AccidentSound", carObject), "accident");
		car.ww_FR = wheel("Wheel_FR", carObject);
		car.ww_FL = wheel("Wheel_FL", carObject);
		car.ww_BR = wheel("Wheel_BR", carObject);
		car.ww_BL = wheel("Wheel_BL", carObject);
		// Each wheel field points at the same object's transform as its collider, so a turned
		// collider and its wheel transform are one object.
		car.Wheel_FR = car.ww_FR.transform;
		car.Wheel_FL = car.ww_FL.transform;
		car.Wheel_BR = car.ww_BR.transform;
		car.Wheel_BL = car.ww_BL.transform;

		EnviromentController env = obj("Enviroment").AddComponent<EnviromentController>();
		sound(env.gameObject, "music", true);
		env.gameObject.AddComponent<BGMPauseVolume>();
		env.envObject = obj("Road");
		env.gap = 50;
		env.swapDistance = 10;
		env.playerCar = car;
		env.coinSpawner = obj("CoinSpawner").AddComponent<CoinSpawner>();
		// The spawner stands 30 units ahead of the origin along z.
		env.coinSpawner.transform.position = new Vector3(0, 0, 30);
		env.coinSpawner.playerCar = car;
		GameObject coin = obj("Coin");
		// As a prefab the coin is never in play. Frames skip it, and FindGameObjectsWithTag leaves
		// it out, so only spawned copies count in report and in the coin command.
		coin.isPrefab = true;
		coin.tag = "coins";
		coin.AddComponent<Collider>();
		coin.AddComponent<Coin>().sfx = new AudioClip { name = "coin" };
		env.coinSpawner.cointPrefab = coin;

		Camera chase = obj("ChaseCamera").AddComponent<Camera>();
		chase.gameObject.AddComponent<CameraZRotation>().target = car.transform;
		// The chase camera starts switched off. The cameras array lists the main camera first and
		// the chase camera second.
		chase.gameObject.SetActive(false);
		obj("Cameras").AddComponent<CameraManager>().cameras = new[] { obj("MainCamera").AddComponent<Camera>(), chase };
		GameObject speed = obj("SpeedLabel");
		speed.AddComponent<UILabel>();
		speed.AddComponent<CarSpeedOnLabel>().targetCar = car;
		obj("TouchButton").AddComponent<ButtonTouchInpDisabler>().playerCar = car;
		obj("iAd").AddComponent<iAdManager>();
		ScoreSystem scoreSystem = obj("ScoreSystem").AddComponent<ScoreSystem>();
		scoreSystem.url = url;

		GameObject panel = obj("EndPanel");
		car.endPanel = panel.AddComponent<UIWidget>();
		// The end panel starts fully transparent. TweenAlpha's PlayForward later sets alpha to its
		// "to" value of 1.
		car.endPanel.alpha = 0;
		panel.AddComponent<TweenAlpha>();
		EndPanel end = panel.AddComponent<EndPanel>();
		end.scoreHandler = score;
		end.scoreLabel = widget<UILabel>("Score", panel);
		end.maxScoreLabel = widget<UILabel>("BestScore", panel);
		UIInput input = obj("NameField", panel).AddComponent<UIInput>();
		input.label = widget<UILabel>("Label", input.gameObject);
		NameEdit nameEdit = input.gameObject.AddComponent<NameEdit>();
		nameEdit.nameLabel = input.label;
		nameEdit.scoreHandler = score;
		// The panel stays inactive until shown. Report prints its line only while the panel's own
		// activeSelf is true.
		panel.SetActive(false);

		GameObject view = obj("ScoreView");
		GUI_ScoreView scores = view.AddComponent<GUI_ScoreView>(); // finds ScoreSystem.INSTANCE itself
		scores.loadingAnim = widget<UIWidget>("Loading", view);
		LoadingAnim spinner = scores.loadingAnim.gameObject.AddComponent<LoadingAnim>();
		spinner.loading_in = widget<UISprite>("In", spinner.gameObject);
		spinner.loading_out = widget<UISprite>("Out", spinner.gameObject);
		scores.scrollView = obj("ScrollView", view).AddComponent<UIScrollView>();
		scores.networkErrorLabel = widget<UILabel>("NetworkError", view);
		// Report reads each child of the scroll view as a row carrying a GUI_ScoreEntry, like this
		// prefab.
		GameObject row = obj("ScoreRow");
		row.isPrefab = true;
		GUI_ScoreEntry entry = row.AddComponent<GUI_ScoreEntry>();
		entry.uiSprite = row.AddComponent<UISprite>();
		entry.uiSprite.localSize = new Vector2(300, 40);
		row.AddComponent<UIDragScrollView>();
		entry.lblPosition = widget<UILabel>("Position", row);
		entry.lblName = widget<UILabel>("Name", row);
		entry.lblScore = widget<UILabel>("Score", row);
		entry.sprFlag = widget<UISprite>("Flag", row);
		entry.sprFlag.atlas = new UIAtlas();
		// The flag's atlas offers only these sprite names.
		entry.sprFlag.atlas.spriteNames.AddRange(new[] { "unknown", "us", "de", "fr", "gb" });
		scores.pfScoreItem = row;
		GUI_SpanSel spans = view.AddComponent<GUI_SpanSel>();
		spans.scoreView = scores;
		GameObject toggles = obj("Spans", view);
		// All four toggles share group 1 and one parent, so switching one on switches the other
		// three off. Each change calls spans.onValueChange.
		spans.span_day = toggle("day", toggles, spans);
		spans.span_week = toggle("week", toggles, spans);
		spans.span_month = toggle("month", toggles, spans);
		spans.span_all = toggle("all", toggles, spans);
		view.SetActive(false);
	}

	/// <summary>
	/// The GameObject constructor registers every object in Engine.objects, so all built objects
	/// are found by find, named and the frame loop.
	/// </summary>
	static GameObject obj(string name, GameObject parent = null){
		GameObject g = new GameObject(name);
		if (parent != null) g.transform.parent = parent.transform;
		return g;
	}

	static T widget<T>(string name, GameObject parent) where T : UIWidget, new() {
		return obj(name, parent).AddComponent<T>();
	}

	/// <summary>
	/// The clip carries only a name; playOnAwake is false unless asked for.
	/// </summary>
	static AudioSource sound(GameObject on, string clip, bool playOnAwake = false){
		AudioSource source = on.AddComponent<AudioSource>();
		source.clip = new AudioClip { name = clip };
		source.playOnAwake = playOnAwake;
		return source;
	}

	static WheelCollider wheel(string name, GameObject car){
		return obj(name, car).AddComponent<WheelCollider>();
	}

	static UIToggle toggle(string name, GameObject parent, GUI_SpanSel spans){
		UIToggle t = obj(name, parent).AddComponent<UIToggle>();
		// A nonzero group is needed, because UIToggle skips switching the others off when the
		// group is 0.
		t.group = 1;
		t.onChange = spans.onValueChange;
		return t;
	}

	/// <summary>
	/// Searches Engine.objects in creation order, including inactive and prefab objects. That is
	/// how report finds the EndPanel while it is hidden. It returns null when no object has the
	/// component, as in the menus.
	/// </summary>
	public static T find<T>() where T : class {
		return Engine.objects.Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);
	}

	/// <summary>
	/// The first match in creation order wins. "Score" names both the end panel's label and a label
	/// in the row prefab, and the end panel's label is made first, so it is the one found. An
	/// unknown name throws.
	/// </summary>
	public static GameObject named(string name){
		return Engine.objects.First(g => g.name == name);
	}

	public static void wait(float seconds){
		// Runs 60 frames per second of game time, with the count rounded. For example, 0.5 runs 30
		// frames and 0.005 runs none.
		for (int i = (int)Math.Round(seconds * 60); i > 0; i--) Engine.Frame();
	}

	public static void command(string line){
		// Splits only at the first space, so "type John Smith" gives the argument "John Smith".
		string[] words = line.Trim().Split(' ', 2);
		string arg = words.Length > 1 ? words[1] : "";
		switch (words[0]){
		// Wait is the only command that prints a report afterwards.
		case "wait": wait(number(arg)); report(); break;
		// An unknown key name throws inside Enum.Parse. The key counts as down for this one frame
		// only, because Frame clears keysDown at its end.
		case "key": Input.keysDown.Add(Enum.Parse<KeyCode>(arg)); Engine.Frame(); break;
		// The first frame holds the button down; the next frame reports its release through
		// mouseButtonUp.
		case "click":
			Input.mouseButton = true;
			Engine.Frame();
			Input.mouseButton = false;
			Input.mouseButtonUp = true;
			Engine.Frame();
			break;
		case "touch":
			Input.mouseButton = true;
			// Only x is taken from the argument. No frame runs, so the press reaches
			// ButtonTouchInpDisabler directly.
			Input.mousePosition = new Vector3(number(arg), 0, 0);
			find<ButtonTouchInpDisabler>().SendMessage("OnPress", true);
			break;
		case "release":
			Input.mouseButton = false;
			find<ButtonTouchInpDisabler>().SendMessage("OnRelease");
			break;
		// Axis and tilt values persist until the next axis or tilt command.
		case "axis": Input.horizontal = number(arg); break;
		case "tilt": Input.acceleration = new Vector3(number(arg), 0, 0); break;
		// Takes "Type.Method", for example "call ScoreSystem.requestScores". The type is looked up
		// in the game scripts' assembly, and the method must take no parameters. It is invoked on
		// the first matching component in creation order.
		case "call":
			string[] names = arg.Split('.');
			Type type = typeof(CarController).Assembly.GetType(names[0]);
			Component target = Engine.objects.Select(g => g.GetComponent(type)).First(c => c != null);
			type.GetMethod(names[1], Type.EmptyTypes).Invoke(target, null);
			break;
		case "show": case "hide": named(arg).SetActive(words[0] == "show"); break;
		// This only switches a toggle on. A toggle that is already on does not change, so onChange
		// does not fire.
		case "toggle": named(arg).GetComponent<UIToggle>().value = true; break;
		// The text goes to the first input whose isSelected is true, which OnSelect sets. Setting
		// the value also updates the label and sends OnChange. With no selected input, First
		// throws.
		case "type": Engine.objects.Select(g => g.GetComponent<UIInput>()).First(i => i != null && i.isSelected).value = arg; break;
		case "coin": coin(); break;
		case "crash": crash(LayerMask.NameToLayer("cars")); break;
		default: Console.WriteLine("? unknown command"); break;
		}
	}

	/// <summary>The car passes through the nearest coin: each of the two gets the other's trigger.</summary>
	public static void coin(){
		CarController car = find<CarController>();
		// Picks the nearest coin in play by straight-line distance. With no coin in play, First
		// throws. Both messages are sent at once, without running a frame.
		GameObject coin = GameObject.FindGameObjectsWithTag("coins").OrderBy(c => (c.transform.position - car.transform.position).magnitude).First();
		car.SendMessage("OnTriggerEnter", coin.GetComponent<Collider>());
		coin.SendMessage("OnTriggerEnter", car.GetComponent<Collider>());
	}

	/// <summary>A car of that layer hits the player's with its body and a wheel; the two, of equal mass, share the speed.</summary>
	public static void crash(int layer){
		CarController car = find<CarController>();
		// The two contacts are the car's body collider and its front-right wheel collider.
		Collision hit = new Collision { gameObject = new GameObject("Traffic"), contacts = new[] {
			new ContactPoint { thisCollider = car.GetComponent<Collider>() }, new ContactPoint { thisCollider = car.ww_FR } } };
		hit.gameObject.layer = layer;
		car.SendMessage("OnCollisionEnter", hit);
		// The halving happens after OnCollisionEnter returns, so the handler still sees the old
		// speed. For example, 20 becomes 10.
		car.rigidbody.velocity = car.rigidbody.velocity * 0.5f;
		// Destroy takes effect only at the end of the next frame.
		GameObject.Destroy(hit.gameObject);
	}

	static float number(string text){
		// Invariant culture means "0.5" parses the same in any locale, while "0,5" fails.
		return float.Parse(text, CultureInfo.InvariantCulture);
	}

	static string show(float value){
		// Prints at most two decimals and drops trailing zeros. For example, 1 prints "1" and
		// 0.333 prints "0.33".
		return value.ToString("0.##", CultureInfo.InvariantCulture);
	}

	static string yes(bool value){
		return value ? "yes" : "no";
	}

	/// <summary>What the player sees and hears now.</summary>
	public static void report(){
		Console.WriteLine("scene: " + scene);
		LanguageMenu language = find<LanguageMenu>();
		// The language menu's fade is the alpha of the UIWidget on its own object.
		if (language != null) Console.WriteLine("fade: " + show(language.GetComponent<UIWidget>().alpha));
		MainMenu menu = find<MainMenu>();
		if (menu != null) Console.WriteLine("fade: " + show(menu.fadedWidget.alpha) + " | music: " + show(menu.bgm.volume) + (menu.bgm.isPlaying ? " playing" : " stopped"));
		CarController car = find<CarController>();
		// In the menus no car exists, so only the scene and fade lines are printed.
		if (car == null) return;
		// DeltaAngle maps the roll into -180..180, so a z angle of 350 prints as -10.
		Console.WriteLine("speed: " + find<CarSpeedOnLabel>().targetLabel.text + " | score: " + car.GetComponent<ScoreHandler>().score
			+ " | steer: " + show(car.ww_FR.steerAngle) + " | roll: " + show(Mathf.DeltaAngle(0, car.transform.eulerAngles.z))
			+ " | stabiliser: " + (car.stablizerOn ? "on" : "off") + " | camera: " + find<CameraManager>().currentCamera
			+ " | paused: " + yes(EnviromentController.paused) + " | coins: " + GameObject.FindGameObjectsWithTag("coins").Length
			+ " | music: " + show(find<BGMPauseVolume>().GetComponent<AudioSource>().volume));
		EndPanel end = find<EndPanel>();
		if (end.gameObject.activeSelf){
			// The name field is the scene's only UIInput, so find returns it.
			UIInput name = find<UIInput>();
			Console.WriteLine("end panel: score " + end.scoreLabel.text + " | best " + end.maxScoreLabel.text + " | name: " + name.value + (name.isSelected ? " (editing)" : ""));
		}
		GUI_ScoreView view = find<GUI_ScoreView>();
		if (view.gameObject.activeSelf){
			for (int i = 0; i < view.scrollView.transform.childCount; i++){
				GUI_ScoreEntry row = view.scrollView.transform.GetChild(i).GetComponent<GUI_ScoreEntry>();
				// A name in exact Color.green prints "green"; any other color prints "white".
				Console.WriteLine(row.lblPosition.text + " " + row.lblName.text + " " + row.lblScore.text + " [" + row.sprFlag.spriteName + "] "
					+ (row.lblName.color.Equals(Color.green) ? "green" : "white"));
			}
			Console.WriteLine("loading: " + yes(view.loadingAnim.gameObject.activeSelf) + " | network error: " + yes(view.networkErrorLabel.gameObject.activeSelf));
		}
	}
}
