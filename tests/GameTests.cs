/*
 * Tests drive the game through Host. Each one starts a scene, feeds it player commands separated
 * by semicolons, and checks state through Host.find and Host.named plus the console lines it
 * captures. The constructor resets the static engine state a previous test may have left behind.
 * It points Host.url at a free port where nothing listens, so score requests fail unless serve()
 * starts ScoreServer on another port and repoints the url. Dispose stops that server.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test plays the host's scenes with the player's commands and reads what the player sees and hears.</summary>
public class GameTests : IDisposable {
	/// <summary>
	/// All console output lands here: AudioSource writes a "sound: name" line for each clip and
	/// Debug.Log writes its message, so tests read sounds and logs from this text.
	/// </summary>
	readonly StringWriter heard = new StringWriter();
	HttpListener server;

	/// <summary>
	/// xUnit builds a fresh instance for each test. A new temp file resets PlayerPrefs because
	/// setting path drops the cached dictionary, and the file starts empty.
	/// </summary>
	public GameTests(){
		Console.SetOut(heard);
		PlayerPrefs.path = Path.GetTempFileName();
		EnviromentController.paused = false;
		Input.horizontal = 0;
		Input.mouseButton = false;
		Input.acceleration = Vector3.zero;
		Application.isEditor = true;
		// Nothing listens on this port, so without serve() every request errors; the
		// unreachable-server test relies on that.
		Host.url = "http://127.0.0.1:" + freePort() + "/";
	}

	public void Dispose(){
		if (server != null) server.Stop();
	}

	/// <summary>
	/// Port 0 lets the system pick an unused port. The listener is stopped again so the caller can
	/// bind that port.
	/// </summary>
	static int freePort(){
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	// The score server stand-in, seeded with Zed 900 US and Player 300 xx today, Yan 800 DE this week, Old 950 FR this year.
	void serve(){
		int port = freePort();
		server = ScoreServer.Start(port, "seed.tsv");
		Host.url = "http://127.0.0.1:" + port + "/";
	}

	/// <summary>
	/// "wait 1; coin" becomes two commands run in order, each trimmed of the spaces around the
	/// semicolon.
	/// </summary>
	static void run(string commands){
		foreach (string c in commands.Split(';')) Host.command(c.Trim());
	}

	/// <summary>
	/// Counts whole lines only, so times("coin") matches "sound: coin" and nothing longer.
	/// </summary>
	int times(string sound){
		return heard.ToString().Split('\n').Count(l => l.Trim() == "sound: " + sound);
	}

	static CarController car { get { return Host.find<CarController>(); } }
	static int score { get { return Host.find<ScoreHandler>().score; } }
	/// <summary>
	/// DeltaAngle maps the 0..360 euler angle into -180..180, so a roll of 330 reads as -30.
	/// </summary>
	static float roll { get { return Mathf.DeltaAngle(0, car.transform.eulerAngles.z); } }
	static int coins { get { return GameObject.FindGameObjectsWithTag("coins").Length; } }

	/// <summary>
	/// Sorted by z, so the result does not depend on the order of Engine.objects.
	/// </summary>
	static float[] roads(){
		return Engine.objects.Where(g => g.name.StartsWith("Road")).Select(g => g.transform.position.z).OrderBy(z => z).ToArray();
	}

	/// <summary>
	/// One string per leaderboard row: position, name, score and flag sprite, plus " green" when
	/// the name is drawn green, as the player's own row is.
	/// </summary>
	static string[] rows(){
		Transform list = Host.named("ScrollView").transform;
		return Enumerable.Range(0, list.childCount).Select(i => list.GetChild(i).GetComponent<GUI_ScoreEntry>()).Select(r => r.lblPosition.text + " "
			+ r.lblName.text + " " + r.lblScore.text + " " + r.sprFlag.spriteName + (r.lblName.color.Equals(Color.green) ? " green" : "")).ToArray();
	}

	[Fact]
	public void languageMenuSelectsOnceFadesAndLoadsTheMainMenu(){
		Host.start("LanguageMenu");
		// The second call is ignored: one select sound. The scene is still LanguageMenu at 0.4 s
		// and becomes MainMenu by 0.6 s.
		run("call LanguageMenu.onDoneSelecting; call LanguageMenu.onDoneSelecting; wait 0.4");
		Assert.Equal("LanguageMenu", Host.scene);
		run("wait 0.2");
		Assert.Equal(1, times("select"));
		Assert.Equal("MainMenu", Host.scene);
	}

	[Fact]
	public void mainMenuIgnoresEarlyTapsThenFadesOutToTheGame(){
		Host.start("MainMenu");
		MainMenu menu = Host.find<MainMenu>();
		// A click at 0.5 s is too early and gives no click sound. By 3 s the fade-in is complete.
		run("wait 0.5; click; wait 2.5");
		Assert.Equal(0, times("click"));
		Assert.Equal(1, menu.fadedWidget.alpha);
		Assert.Equal(1, menu.bgm.volume);
		Assert.True(menu.bgm.isPlaying);
		run("click; wait 3");
		Assert.Equal(1, times("click"));
		Assert.False(menu.bgm.isPlaying);
		Assert.Equal("GameScene", Host.scene);
	}

	[Fact]
	public void carKeepsItsClimbingTargetSpeedUpToTheMaximum(){
		Host.start("GameScene");
		// With these settings the test expects about 12 at 1 s and the 14 cap by 4 s.
		car.speedIncreaseTime = 2;
		car.totalMaxSpeed = 14;
		run("wait 1");
		Assert.InRange(car.speed, 11.9, 12.1);
		Assert.Equal(car.speed.ToString(), Host.find<CarSpeedOnLabel>().targetLabel.text);
		run("wait 3");
		Assert.InRange(car.speed, 13.9, 14.1);
		Assert.Equal(1, times("engine"));
		run("call CarController.lose; wait 0.5");
		Assert.Equal(0, car.speed);
		Assert.Equal(1, times("stopping"));
	}

	[Fact]
	public void steeringFollowsKeysTiltOrTouchHalves(){
		Host.start("GameScene");
		run("axis -0.5; wait 0.1");
		Assert.Equal(-1, car.ww_FR.steerAngle);
		Assert.Equal(-1, car.ww_FL.steerAngle);
		Application.isEditor = false;
		run("tilt 0.5; wait 1");
		Assert.Equal(3, car.ww_FR.steerAngle, 2);
		PlayerPrefs.SetInt("useTouchInput", 1);
		Host.start("GameScene");
		run("touch 700; wait 1");
		Assert.Equal(2, car.ww_FR.steerAngle, 2);
		run("touch 100; wait 1");
		Assert.Equal(-2, car.ww_FR.steerAngle, 2);
		run("call CarController.stopTouchControls; wait 1");
		Assert.Equal(0, car.ww_FR.steerAngle, 2);
	}

	[Fact]
	public void touchButtonLogsPressAndRelease(){
		Host.start("GameScene");
		run("wait 0.1; touch 100; release");
		Assert.Contains("on press!", heard.ToString());
		Assert.Contains("on release", heard.ToString());
	}

	[Fact]
	public void steeringFlipLiftsTheCarOntoTwoWheelsUntilItSnapsBack(){
		Host.start("GameScene");
		// Steering hard one way, then hard the other, tips the car onto two wheels.
		run("axis 1; wait 0.5; axis -1; wait 0.3");
		Assert.True(car.stablizerOn);
		Assert.Equal(-car.optimalAngle, car._stabTargetAngle);
		Assert.InRange(roll, -60, -15);
		run("wait 1");
		Assert.True(car.stablizerOn);
		// Back on four wheels, as the ground would set it: the stabiliser snaps off.
		car.transform.eulerAngles = Vector3.zero;
		run("wait 0.02");
		Assert.False(car.stablizerOn);
		Assert.Contains("snap", heard.ToString());
		run("call CarController.toggleStablizer");
		Assert.True(car.stablizerOn);
	}

	[Fact]
	public void coinWavesComeEveryFrequencyAndGoWhenTakenOrLeftBehind(){
		Host.start("GameScene");
		// Waves come about 5 s and 15 s into play, ten apart. The first wave is gone by 14.9 s and
		// the next is there by 15.1 s.
		Host.find<CoinSpawner>().frequency = 10;
		car.endPanelDelay = 100;
		run("wait 4.9");
		Assert.Equal(0, coins);
		run("wait 0.2");
		Assert.Equal(20, coins);
		run("coin; wait 0.1");
		Assert.Equal(19, coins);
		Assert.Equal(100, score);
		Assert.Equal(1, times("coin"));
		run("wait 9.7");
		Assert.Equal(0, coins);
		run("wait 0.2");
		Assert.Equal(20, coins);
		// Once the run is lost, no wave comes or goes: the count stays 20 through 10 s.
		run("call CarController.lose; wait 10");
		Assert.Equal(20, coins);
	}

	[Fact]
	public void trafficBodyHitsCostAndWheelOrOtherLayersDoNot(){
		Host.start("GameScene");
		// One traffic hit makes the later coin worth 90 instead of 100. A hit on the Default layer
		// plays no accident sound.
		run("wait 5.1; crash");
		Assert.Equal(1, times("accident"));
		Host.crash(LayerMask.NameToLayer("Default"));
		Assert.Equal(1, times("accident"));
		run("coin");
		Assert.Equal(90, score);
	}

	[Fact]
	public void roadSegmentLeftBehindMovesAheadOfTheFrontOne(){
		Host.start("GameScene");
		run("wait 5");
		// Segments sit 50 apart. By 7 s the rear one has moved from 0 to 150.
		Assert.Equal(new float[] { 0, 50, 100 }, roads());
		run("wait 2");
		Assert.Equal(new float[] { 50, 100, 150 }, roads());
	}

	[Fact]
	public void slowingBelowFortyPercentEndsTheRunWithScoreBestAndSubmission(){
		serve();
		Host.start("GameScene");
		// Two crashes end the run. Speed drops to 0 at once, but the end panel waits about 2 s.
		run("wait 5.1; coin; crash; crash; wait 0.2");
		Assert.True(car.losing);
		Assert.Equal(0, car.speed);
		Assert.False(Host.named("EndPanel").activeSelf);
		run("wait 2");
		EndPanel end = Host.find<EndPanel>();
		Assert.True(end.gameObject.activeSelf);
		Assert.Equal(1, car.endPanel.alpha);
		Assert.Equal("100", end.scoreLabel.text);
		Assert.Equal("100", end.maxScoreLabel.text);
		Assert.True(EnviromentController.paused);
		run("wait 1");
		// Within another second the run's score has been submitted and fetched back as the
		// player's own entry.
		Assert.Contains(ScoreSystem.INSTANCE.scores, s => s.name == "Player" && s.score == 100 && s.isYou);
	}

	[Fact]
	public void resetGamePutsBackRoadCarCoinsAndScore(){
		Host.start("GameScene");
		// The reset is checked 3 s after losing, when the end panel is up and the game paused.
		run("wait 7; coin; call CarController.lose; wait 3; call EnviromentController.resetGame; wait 0.1");
		Assert.Equal(new float[] { 0, 50, 100 }, roads());
		Assert.Equal(0, car.transform.position.z);
		Assert.False(car.losing);
		Assert.Equal(0, coins);
		Assert.Equal(0, score);
	}

	[Fact]
	public void pauseFreezesTheGameDucksTheMusicAndKeepsTheSpinnerTurning(){
		Host.start("GameScene");
		run("wait 1; call EnviromentController.pauseGame; wait 0.1");
		float z = car.transform.position.z;
		AudioSource music = Host.find<BGMPauseVolume>().GetComponent<AudioSource>();
		// Pausing halves the music volume, and unpausing restores 1.
		Assert.Equal(0.5f, music.volume);
		run("show ScoreView; wait 0.1");
		// What getScores does while a request runs.
		Host.named("Loading").SetActive(true);
		Transform spinner = Host.named("In").transform;
		float turned = spinner.eulerAngles.z;
		run("wait 0.1");
		// While paused the spinner still turns about 24 degrees in 0.1 s, though the car does not
		// move.
		Assert.Equal(24, Mathf.DeltaAngle(turned, spinner.eulerAngles.z), 1);
		Assert.Equal(z, car.transform.position.z);
		run("hide ScoreView; call EnviromentController.unpauseGame; wait 0.5");
		Assert.Equal(1, music.volume);
		Assert.True(car.transform.position.z > z);
	}

	[Fact]
	public void cameraKeysSwitchAndWrapAndTheChaseCameraRolls(){
		Host.start("GameScene");
		run("wait 0.1; key C");
		// Key C moves to the next camera; Menu brings back camera 0.
		Assert.Equal(1, Host.find<CameraManager>().currentCamera);
		Assert.False(Host.named("MainCamera").activeSelf);
		run("axis 1; wait 0.5; axis -1; wait 0.3");
		Assert.Equal(car.transform.eulerAngles.z, Host.named("ChaseCamera").transform.eulerAngles.z, 2);
		Assert.NotEqual(0, roll);
		run("key Menu");
		Assert.Equal(0, Host.find<CameraManager>().currentCamera);
		Assert.True(Host.named("MainCamera").activeSelf);
	}

	[Fact]
	public void leaderboardPausesAndShowsTheSpansRowsWithFlags(){
		serve();
		Host.start("GameScene");
		// The scene leaves the view's scoreSystem unassigned; the first open still fetches.
		run("wait 0.1; show ScoreView; wait 1");
		Assert.True(EnviromentController.paused);
		// Seeded today span: Zed 900 US and the player's 300 row. The "xx" country shows the
		// "unknown" sprite, and flags appear in lower case.
		Assert.Equal(new[] { "1. Zed 900 us", "2. Player 300 unknown green" }, rows());
		Assert.False(Host.named("NetworkError").activeSelf);
	}

	[Fact]
	public void unreachableServerShowsTheNetworkError(){
		Host.start("GameScene");
		run("wait 0.1; show ScoreView; wait 1");
		// With nothing listening, the fetch fails and the view shows the error with no rows.
		Assert.True(ScoreSystem.INSTANCE.error);
		Assert.True(Host.named("NetworkError").activeSelf);
		Assert.Empty(rows());
	}

	[Fact]
	public void spansFetchAgainOnlyWhenTheSpanChanges(){
		serve();
		Host.start("GameScene");
		run("wait 0.1; show ScoreView; wait 1; toggle week");
		// Choosing a new span starts a fetch at once.
		Assert.True(ScoreSystem.INSTANCE.isWorking);
		run("wait 1");
		// The week span adds Yan to today's two rows.
		Assert.Equal(3, rows().Length);
		run("toggle all; wait 1");
		Assert.Equal("1. Old 950 fr", rows()[0]);
		// The toggle of the span in force reports again.
		UIToggle.current = Host.named("all").GetComponent<UIToggle>();
		Host.find<GUI_SpanSel>().onValueChange();
		// Reporting the current span again starts no fetch.
		Assert.False(ScoreSystem.INSTANCE.isWorking);
	}

	[Fact]
	public void renamingSavesTheNameAndSubmitsTheScoreAgain(){
		serve();
		Host.start("GameScene");
		Assert.Equal("Player", NameEdit.playerName);
		// Rename after losing: the typed name goes to prefs and the score is submitted again under
		// it.
		run("wait 5.1; coin; call CarController.lose; wait 2.5; call NameEdit.StartEditting; type Alice; key Return; wait 1");
		Assert.Equal("Alice", NameEdit.playerName);
		Assert.Contains("player_name=Alice", File.ReadAllText(PlayerPrefs.path));
		Assert.Contains(ScoreSystem.INSTANCE.scores, s => s.name == "Alice" && s.score == 100 && s.isYou);
	}

	[Fact]
	public void scoreHandlerMultipliesPointsFloorsTheMultiplierAndResets(){
		Host.start("GameScene");
		run("wait 0.1");
		ScoreHandler handler = Host.find<ScoreHandler>();
		// Expected trace: the multiplier goes 1 to 0.5, giving 50; then 0.5 - 1 is floored to 0,
		// giving 0; then 0.2, giving 20. Total 70.
		handler.addAction(-0.5f);
		handler.addScore(100);
		handler.addAction(-1);
		handler.addScore(100);
		handler.addAction(0.2f);
		handler.addScore(100);
		Assert.Equal(70, handler.score);
		// car.reset clears the score and multiplier, so 100 points count in full.
		car.reset();
		handler.addScore(100);
		Assert.Equal(100, handler.score);
	}

	[Fact]
	public void scoreSystemRanksTheSpansScoresAndKeepsTheBestScore(){
		serve();
		Host.start("GameScene");
		run("wait 0.1");
		ScoreSystem system = ScoreSystem.INSTANCE;
		system.submitScore("Player", 850);
		run("wait 1");
		// Today's span now holds 900, 850 and 300. Both Player rows are marked isYou.
		Assert.Equal(new[] { "1 Zed False", "2 Player True", "3 Player True" }, system.scores.Select(s => s.position + " " + s.name + " " + s.isYou));
		system.span = "month";
		system.requestScores();
		run("wait 1");
		// The month span adds Yan's 800. Old's 950 is a year score and stays out.
		Assert.Equal(new[] { 900, 850, 800, 300 }, system.scores.Select(s => s.score));
		system.localMaxScore = 500;
		system.localMaxScore = 300;
		// The local best only rises: setting 300 after 500 keeps 500.
		Assert.Equal(500, system.localMaxScore);
	}
}
