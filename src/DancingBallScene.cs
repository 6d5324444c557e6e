/*
 * Runs one level of a rhythm game. A parsed score becomes a list of direction codes, the codes
 * become a chain of Brick tiles, and a ball moves along the tiles in time with MIDI playback while
 * taps steer, jump and score. Init must run after InitEnvironmentType, because the environment
 * picks the pooled prefabs and colours that brick creation uses. Update drives a small state
 * machine held in moveType: 0 waits for a tap, 1 plays, and 2 has ended and hands over to the
 * revive, pause and result panels. Only a sliding window of tiles exists at any time, and the road
 * grows by one lap at a time while speed rises. The nested Brick and DownBrick classes keep static
 * bookkeeping shared by all instances, which ClearAllBrick and DownBrick.Clear reset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZenriRen;
using DG.Tweening;
using SimpleJSON;
using BestHTTP;
using System;
using System.Linq;

public class DancingBallScene : MonoBehaviour
{
	private int[] dirArr = new int[]{
		0,1,2,1,3,0,
		4,5,4,1,2,1,
		2,1,3,0,4,5,
		4,1,2,1,2,1,
		3,0,4,5,4,1,
		2
	};
	private int[] arr = new int[]{
		5,1,1,3,1,5,
		1,2,2,2,2,1,
		1,3,1,5,1,2,
		2,2,2,5,1,1,
		3,1,5,1,2,2,
		2
	};
	/// <summary>
	/// Bricks grouped into straight segments. A new segment begins at every brick whose direction
	/// code is non-zero, and Brick.roadIndex is that segment's position in this list.
	/// </summary>
	public List<List<Brick>> roadArr;
	/// <summary>
	/// Every brick built so far, in path order. A brick's index equals its position here, and the
	/// list grows by one lap each time CycleRoad runs.
	/// </summary>
	public List<Brick> allBrick;
	public DancingBallCamaraCtr ballCamera;
	public GameObject startBrick;
	/// <summary>
	/// State of the start tile: 0 means it sits at the start position, 1 means it is hidden once
	/// the ball is past the fifth brick, and 2 means it has moved past the last brick with the
	/// spinning box shown.
	/// </summary>
	public int showBox = 0;
	private int totalBrickNum = 0;
	/// <summary>
	/// Direction codes, one per brick: 0 straight, 1 turn left, 2 turn right, 3 gap to jump over, 4
	/// step up, 5 step down.
	/// </summary>
	public List<int> ruleArr;
	public List<int> ruleBaseArr;
	public Transform ball;

	public Color[] roadColors;
	public Color[] e1Colors;
	public Color[] e2Colors;
	public Color[] e3Colors;

	/// <summary>
	/// Index of the brick the ball is over. Update derives it from currentTime, and it is -1 before
	/// the first brick is reached.
	/// </summary>
	private int roadIndex = 0;
	private Vector3 currentDir = new Vector3 (0f, 0f, 1f);
	public GameObject[] specialEffects;
	public Brick currentBrick;
	private Brick lastBrick = null;
	private Brick nextBrick = null;
	public Brick nextPointBrick = null;
	private Brick hasCorrectBrick = null;
	private Vector3 startPos;
	private float jumpHigh = 1f;
	private float acceleration = 10f;
	public GameObject ballPlan;
	public GameObject waterObj;

	/// <summary>
	/// Bricks per second at speed scale 1. realSpeed departs from it only while a turn is being
	/// corrected.
	/// </summary>
	private float moveSpeed;
	private float realSpeed;
	/// <summary>
	/// Seconds of lead during which taps are held back just before the turn marker.
	/// OnClickScreenBegin turns it into a distance by multiplying by the scaled speed.
	/// </summary>
	private float responseTime = 0.1f;
	private bool canJump = false;
	private float startJumpSpeed;
	private int jumpType;
	private float currentJumpTime;
	private float jumpTime;

	private float currentTime;
	/// <summary>
	/// Seconds of unscaled game time per brick; the reciprocal of moveSpeed.
	/// </summary>
	private float pertime;
	/// <summary>
	/// 0 waits for the first tap, 1 is playing, 2 has ended. Update moves the ball only in state 1.
	/// </summary>
	public int moveType = 0;
	/// <summary>
	/// How many bricks ahead of the ball are created. It is lowered to the brick count when the
	/// road is shorter.
	/// </summary>
	private int createNum = 25;
	private bool needCorrect;
	private float correctTime;
	/// <summary>
	/// Base speed scale chosen in Init to slow down fast songs. currentTimeScaleN starts from it
	/// and grows each lap.
	/// </summary>
	private float timeScaleN = 1;

	/// <summary>
	/// Static because Brick and DownBrick, which hold no scene reference, read it to pick materials
	/// and to skip side blocks.
	/// </summary>
	private static int environmentType = 0;

	MusicScoreRender musicScoreRender;

	public IntPtr musicScoreRenderPtr;
	public GameObject gameClickObj;
	private bool isScreenClick = false;
	public Text percentText;
	public RectTransform backBtnTrans;
	public RectTransform pauseBtnTrans;
	public RectTransform tipHandTrans;

	public GameObject countTimePanel;
	public GameObject overPanel;
	public GameObject selectLevelPanel;
	public Text countTimeText;
	public Text overTitleText;
	public Text overPercentText;
	public Text overScoreText;
	public Text overDescTescText;
	public RectTransform overRestartBtnTrans;
	public RectTransform overReviveBtnTrans;
	public RectTransform overGoOnBtnTrans;
	public RectTransform overStarParentTrans;
	public UIWarpContent overWarp;
	private float complete;

	private int perfectClick = 0;
	private int goodClick = 0;
	private int poorClick = 0;
	private int restartTimes = 0;
	private int needClickTimes = 0;
	private float completeLimit;
	private int perfectLimit = 0;
	private int restartLimit = 0;
	private int totalScore = 0;


	/// <summary>
	/// Number of direction codes in one lap of the score.
	/// </summary>
	private int totalBeatNum;
	/// <summary>
	/// Brick count at which the next lap's speed-up fires. It grows by totalBeatNum each time, so
	/// currentTrainBeatNum / totalBeatNum is the number of the lap in progress.
	/// </summary>
	private int currentTrainBeatNum;
	public string scoreId = string.Empty;
	public string gameId = "5c0145869a5f77d49e7de538";
	public string gameName = string.Empty;
	/// <summary>
	/// Index of the brick that took the last accepted tap. A second tap on the same brick ends the
	/// run.
	/// </summary>
	public int lastClickIndex = -1;
	float currentTimeScaleN;

	public List<BeatStruct> beatList;

	public static DancingBallScene instance = null;
	public int gameLevel;
	public int trackNum = 0;
	public int nextGameLevelLock;
	public string ralvebexUrl;
	private int indexsss;

	public struct BeatStruct
	{
		public int beatIndex;
		public int durition;
		public int isEmpty;
	}
	/// <summary>
	/// One road tile. Its data lives for the whole run, while its GameObject is borrowed from the
	/// pool only while the tile is inside the visible window.
	/// </summary>
	[System.Serializable]
	public class Brick
	{
		/// <summary>
		/// Bricks whose GameObject is currently taken from the pool.
		/// </summary>
		public static List<Brick> ShowBricks;
		public GameObject myTree;
		/// <summary>
		/// "x-z" keys of every road brick and tree placed so far. They are checked so that side
		/// blocks and trees are not placed on the road.
		/// </summary>
		public static List<string> allPos = new List<string>();
		public static Vector2 maxO = Vector2.zero;
		public static Vector2 minO = Vector2.zero;
		public static int minY = 0;
		public Vector3 pos;
		public GameObject obj;
		public GameObject anchorObj;
		public int index;
		public int roadIndex;
		public int localIndex;
		public Vector3 dir;
		public int state;
		public int roadType;
		/// <summary>
		/// Constructing a Brick has side effects: its x-z key is added to allPos and the static
		/// bounds are widened. This happens even for the throwaway brick Update makes before the
		/// first tile.
		/// </summary>
		public Brick(Vector3 _pos,int _index,int _localIndex,int _roadIndex,Vector3 _dir,int _roadType){
			this.index = _index;
			this.roadIndex = _roadIndex;
			this.localIndex = _localIndex;
			this.dir = _dir;
			this.pos = _pos;
			this.roadType = _roadType;
			DancingBallScene.Brick.allPos.Add (this.pos.x + "-" + this.pos.z);
			if (this.pos.x > DancingBallScene.Brick.maxO.x) {
				DancingBallScene.Brick.maxO.x = this.pos.x;
			}
			if (this.pos.z > DancingBallScene.Brick.maxO.y) {
				DancingBallScene.Brick.maxO.y = this.pos.z;
			}
			if (this.pos.x < DancingBallScene.Brick.minO.x) {
				DancingBallScene.Brick.minO.x = this.pos.x;
			}
			if (this.pos.z < DancingBallScene.Brick.minO.y) {
				DancingBallScene.Brick.minO.y = this.pos.z;
			}
			if (this.pos.y < DancingBallScene.Brick.minY) {
				DancingBallScene.Brick.minY = (int)this.pos.y;
			}
		}
		/// <summary>
		/// Takes a pooled tile, colours it and records it in ShowBricks. A gap brick (type 3) gets
		/// its object but keeps it hidden, so a hole shows in the road. If obj is already set, the
		/// method only logs and returns, so a tile must be removed before it can be created again.
		/// </summary>
		public void Create(int aniType,Color _color){
			if (this.obj != null) {
				Debug.LogError ("重复了"+this.index);
				return;
			}
			this.obj = DancingballObjectPool.GetInstance ().GetObj ("brick");
			if(DancingBallScene.environmentType == 1 || DancingBallScene.environmentType == 2 || DancingBallScene.environmentType == 3){
				// Environments 1 to 3 use a tile with two materials and colour the second one;
				// environment 0 colours its single material. The same split appears wherever tile
				// colours change.
				this.obj.transform.Find("ff1/pCube1").GetComponent<Renderer>().materials[1].color = _color;
			}else{
				this.obj.transform.Find("ff1/pCube1").GetComponent<Renderer>().material.color = _color;
			}
			this.anchorObj = this.obj.transform.Find ("anc").gameObject;
			if (DancingBallScene.Brick.ShowBricks == null) {
				DancingBallScene.Brick.ShowBricks = new List<Brick> ();
			}
			DancingBallScene.Brick.ShowBricks.Add (this);
			if (this.roadType == 3) {
				this.obj.SetActive (false);
			} else {
				this.obj.SetActive (true); 
			}

			switch (aniType) {
			case 0:// 游戏初始化,地板直接创建在面板中
				OnCreate ();
				break;
			case 1:
				this.obj.transform.DOComplete ();
				// Subtracting (0,-5,0) places the tile five units above its spot. The tween then
				// drops it onto pos.y over one second.
				this.obj.transform.position = this.pos - new Vector3 (0, -5, 0);
				this.obj.transform.DOLocalMoveY (this.pos.y, 1f).SetAutoKill ();
				break;
			}
		}
		/// <summary>
		/// Type 0 returns the object to the pool at once. Type 1 shakes it after one second, sinks
		/// it five units after 1.8 seconds, and then recycles it along with its tree. The Brick is
		/// detached from obj straight away, so Create can reuse the Brick while the old object is
		/// still falling.
		/// </summary>
		public void Remove(int aniType){
			if (this.obj == null) {
				OnRemove ();
				return;
			}
			this.anchorObj = null;
			// Kept in a local because OnRemove clears obj, and the tween callback still needs the
			// object.
			var tweenObj = this.obj;
			OnRemove ();
			switch (aniType) {
			case 0:// 游戏初始化,地板直接创建在面板中
				DancingballObjectPool.GetInstance ().RecycleObj (tweenObj);
				break;
			case 1:
				tweenObj.transform.DOComplete ();
				tweenObj.transform.DOShakePosition (0.5f, 0.1f, 5, 180, false, true).SetDelay (1).SetAutoKill ();
				tweenObj.transform.DOLocalMoveY (tweenObj.transform.position.y - 5, 1f).SetAutoKill ().SetDelay(1.8f).OnComplete(()=>{										
					DancingballObjectPool.GetInstance ().RecycleObj (tweenObj);
					if (this.myTree != null) {
						DancingballObjectPool.GetInstance ().RecycleObj (this.myTree);
						this.myTree = null;
					}
				});
				break;
			}
		}
		private void OnCreate(){
			this.obj.transform.position = this.pos;
		}
		private void OnRemove(){
			if (DancingBallScene.Brick.ShowBricks.Contains (this)) {
				DancingBallScene.Brick.ShowBricks.Remove (this);
			}
			this.obj = null;
		}
		/// <summary>
		/// 清除所有的砖块
		/// </summary>
		public static void ClearAllBrick(){
			// Each pass removes element 0, and Remove takes that brick out of ShowBricks through
			// OnRemove, so the list shrinks until it is empty. Running tweens are completed first.
			// Then the tree, the side blocks and the tile all go back to the pool at once.
			if (DancingBallScene.Brick.ShowBricks != null) {
				while (DancingBallScene.Brick.ShowBricks.Count > 0) {
					if (DancingBallScene.Brick.ShowBricks [0].obj != null) {
						DancingBallScene.Brick.ShowBricks [0].obj.transform.DOComplete ();
					}
					if (DancingBallScene.Brick.ShowBricks [0].myTree != null) {
						DancingballObjectPool.GetInstance ().RecycleObj (DancingBallScene.Brick.ShowBricks [0].myTree);
						DancingBallScene.Brick.ShowBricks [0].myTree = null;
					}
					DancingBallScene.DownBrick.RemoveBrick (DancingBallScene.Brick.ShowBricks [0].pos, true);
					DancingBallScene.Brick.ShowBricks [0].Remove (0);
				}
			}
			// The static bookkeeping starts over, so allPos no longer holds the positions of
			// bricks made before this call.
			allPos = new List<string> ();
			ShowBricks = new List<Brick> ();
			minO = Vector2.zero;
			maxO = Vector2.zero;
			minY = 0;
		}
	}

	/// <summary>
	/// Decorative blocks laid under and beside the road, grouped by the x-z key of the brick they
	/// belong to. Environments 1 and 3 have none, and every method except Clear returns at once
	/// there.
	/// </summary>
	public class DownBrick {
		/// <summary>
		/// Lists of blocks, keyed by the x-z key of the brick that owns them.
		/// </summary>
		private static Dictionary<string,List<GameObject>> downBrickList ;
		/// <summary>
		/// "x-z" keys of every placed block, so bricks next to each other never stack a second
		/// block on one spot.
		/// </summary>
		private static List<string> poslist;
		public static void Init(){
			if (DancingBallScene.environmentType == 1 || DancingBallScene.environmentType == 3) {
				return;
			}
			// Must run before createBrick or RemoveBrick, which use these collections without a
			// null check.
			downBrickList = new Dictionary<string, List<GameObject>> ();
			poslist = new List<string> ();
		}
		public static void createBrick(Brick brick){
			if (DancingBallScene.environmentType == 1 || DancingBallScene.environmentType == 3) {
				return;
			}
			// Vector3.down changes only y, so the key built from this point matches the key
			// RemoveBrick builds from brick.pos.
			Vector3 _pos = brick.pos + Vector3.down;
			List<GameObject> list = new List<GameObject> ();
			if (!downBrickList.ContainsKey (_pos.x + "-" + _pos.z)) {
				// Lays a row of up to 17 blocks across the path, from 8 units on one side to 8 on
				// the other, each 1.2 or 2.2 units below the tile. Spots on the road are skipped,
				// except the five nearest the centre, which sit underneath the tiles.
				for (int i = -8; i <= 8; i++) {
					var p = _pos + Vector3.Cross(brick.dir,Vector3.up) * i + Vector3.down * UnityEngine.Random.Range(0,2) + Vector3.down * 0.2f;
					if (!poslist.Contains (p.x + "-" + p.z)) {
						if (!DancingBallScene.Brick.allPos.Contains (p.x + "-" + p.z) || Mathf.Abs (i) <= 2) {
							var obj = DancingballObjectPool.GetInstance ().GetObj ("downBrick");
							obj.transform.DOComplete ();
							// Subtracting (0,-3,0) starts the block three units above its spot,
							// and the 0.2 second tween drops it into place.
							obj.transform.position = p - new Vector3 (0,-3,0);
							obj.transform.DOLocalMoveY (p.y, 0.2f).SetAutoKill ();
							list.Add (obj);
							poslist.Add (p.x + "-" + p.z);
						}
					}
				}
				// For a turn brick, more blocks are tried in a grid behind it, on one side: the
				// negated cross product for type 1 and the plain one for type 2. Since i runs from
				// 1 to 3, only the row i = 3 passes the i > 2 test.
				if (brick.roadType == 1) {
					for (int i = 1; i <= 3; i++) {
						for (int j = 0; j < 8; j++) {
							var p = _pos - i * brick.dir + Vector3.Cross(brick.dir,Vector3.up) * -j + Vector3.down * UnityEngine.Random.Range(0,2);
							if (!poslist.Contains (p.x + "-" + p.z) && !DancingBallScene.Brick.allPos.Contains (p.x + "-" + p.z) && Mathf.Abs (i) > 2) {
								var obj = DancingballObjectPool.GetInstance ().GetObj ("downBrick");
								obj.transform.position = p;
								list.Add (obj);
								poslist.Add (p.x + "-" + p.z);
							}
						}
					}
				} else if (brick.roadType == 2) {
					for (int i = 1; i <= 3; i++) {
						for (int j = 0; j < 8; j++) {
							var p = _pos - i * brick.dir + Vector3.Cross(brick.dir,Vector3.up) * j+ Vector3.down * UnityEngine.Random.Range(0,2);
							if (!poslist.Contains (p.x + "-" + p.z) && !DancingBallScene.Brick.allPos.Contains (p.x + "-" + p.z) && Mathf.Abs (i) > 2) {
								var obj = DancingballObjectPool.GetInstance ().GetObj ("downBrick");
								obj.transform.position = p;
								list.Add (obj);
								poslist.Add (p.x + "-" + p.z);
							}
						}
					}
				}
				// Added only once per key, so a second call for the same brick does nothing.
				downBrickList.Add (_pos.x + "-" + _pos.z, list);
			}
		}
		/// <summary>
		/// Destroys the blocks instead of pooling them, then replaces both collections. If Init
		/// never ran, it does nothing.
		/// </summary>
		public static void Clear(){
			if (downBrickList != null) {
				foreach (var listParamS in downBrickList) {
					var key = listParamS.Key;
					if (!downBrickList.ContainsKey (key)) {
						continue;
					}
					var list = downBrickList [key];
					for (int i = 0; i < list.Count; i++) {
						if (list [i] == null) {
							continue;
						}
						if (poslist.Contains (list [i].transform.position.x + "-" + list [i].transform.position.z)) {
							poslist.Remove (list [i].transform.position.x + "-" + list [i].transform.position.z);
						}
						UnityEngine.Object.Destroy (list [i]);
					}
				}
				poslist = new List<string> ();
				downBrickList = new Dictionary<string, List<GameObject>> ();
			}
		}
		/// <summary>
		/// With r true, blocks go back to the pool at once, as ClearAllBrick needs. Otherwise they
		/// shake and sink like removed tiles. _key, when given, replaces the key built from pos.
		/// </summary>
		public static void RemoveBrick(Vector3 pos,bool r = false,string _key = null){
			if (DancingBallScene.environmentType == 1 || DancingBallScene.environmentType == 3) {
				return;
			}
			var key = pos.x + "-" + pos.z;
			if (_key != null) {
				key = _key;
			}
			if (downBrickList.ContainsKey (key)) {
				var list = downBrickList [key];
				for (int i = 0; i < list.Count; i++) {
					if (list [i] == null) {
						continue;
					}
					if (poslist.Contains (list [i].transform.position.x + "-" + list [i].transform.position.z)) {
						poslist.Remove (list [i].transform.position.x + "-" + list [i].transform.position.z);
					}
					if (r) {
						DancingballObjectPool.GetInstance ().RecycleObj (list [i]);
					} else {
						var tweenObj = list [i].gameObject;
						tweenObj.transform.DOComplete ();
						tweenObj.transform.DOShakePosition (0.5f, 0.1f, 5, 180, false, true).SetDelay (1).SetAutoKill ();
						tweenObj.transform.DOLocalMoveY (tweenObj.transform.position.y - 5, 1f).SetAutoKill ().SetDelay(1.8f).OnComplete(()=>{										
							DancingballObjectPool.GetInstance ().RecycleObj (tweenObj);
						});
					}
				}
				downBrickList.Remove (key);
			}
		}
	}
	/// <summary>
	/// Sets the shared instance, the frame rate, the pool prefabs and the button handlers. It
	/// remembers the ball's scene position as the start of every run and opens level selection.
	/// </summary>
	void Awake(){
		instance = this;
		Application.targetFrameRate = 60;
		InitResource ();
		InitAction ();
		startPos = this.ball.position;
		selectLevelPanel.SetActive (true);
		overPanel.SetActive (false);
	}
	/// <summary>
	/// Multiplies the slider value by the base scale, so a value of 1 restores the level's starting
	/// tempo. It changes the music speed and, through currentTimeScaleN, the ball's speed.
	/// </summary>
	public void Speed(Slider s){
		currentTimeScaleN = s.value*timeScaleN;
		_setMidiSpeed (currentTimeScaleN);
	}
	/// <summary>
	/// 初始化使用到的资源
	/// </summary>
	void InitResource(){
		//buff
		DancingballObjectPool.GetInstance ().AddPrefab ("effects0", "Prefabs/Dancingball/SpecialEffects/0");
		DancingballObjectPool.GetInstance ().AddPrefab ("effects1", "Prefabs/Dancingball/SpecialEffects/1");
		DancingballObjectPool.GetInstance ().AddPrefab ("effects2", "Prefabs/Dancingball/SpecialEffects/2");

		DancingballObjectPool.GetInstance ().AddPrefab ("effects1", "Prefabs/Dancingball/SpecialEffects/1");
		DancingballObjectPool.GetInstance ().AddPrefab ("effects2", "Prefabs/Dancingball/SpecialEffects/2");
		// Tree keys "1" to "9" match the Random.Range(1, 10) pick in CreateTree.
		DancingballObjectPool.GetInstance ().AddPrefab ("1", "Prefabs/Dancingball/tree/tree1");
		DancingballObjectPool.GetInstance ().AddPrefab ("2", "Prefabs/Dancingball/tree/tree2");
		DancingballObjectPool.GetInstance ().AddPrefab ("3", "Prefabs/Dancingball/tree/tree3");
		DancingballObjectPool.GetInstance ().AddPrefab ("4", "Prefabs/Dancingball/tree/tree4");
		DancingballObjectPool.GetInstance ().AddPrefab ("5", "Prefabs/Dancingball/tree/tree5");
		DancingballObjectPool.GetInstance ().AddPrefab ("6", "Prefabs/Dancingball/tree/tree6");
		DancingballObjectPool.GetInstance ().AddPrefab ("7", "Prefabs/Dancingball/tree/tree7");
		DancingballObjectPool.GetInstance ().AddPrefab ("8", "Prefabs/Dancingball/tree/tree8");
		DancingballObjectPool.GetInstance ().AddPrefab ("9", "Prefabs/Dancingball/tree/stone1");
	}
	/// <summary>
	/// Resets the scene for environment type 0 to 3. It clears all tiles and side blocks, puts the
	/// ball, start tile and camera back, sets fog or water, and swaps the pooled brick and
	/// downBrick prefabs and the colour set.
	/// </summary>
	public void InitEnvironmentType(int eType){
		DancingBallScene.Brick.ClearAllBrick ();
		DancingBallScene.DownBrick.Clear ();
		this.ball.position = this.startPos;
		this.roadArr = new List<List<Brick>>();
		this.allBrick = new List<Brick>();
		this.ball.position = this.startPos;
		environmentType = eType;
		startBrick.transform.position = this.startPos;
		startBrick.transform.Find ("box").gameObject.SetActive (false);
		startBrick.gameObject.SetActive (true);
		showBox = 0;
		ballCamera.transform.position = this.ball.position + Vector3.up * 15f;
		this.ballCamera.transform.rotation = Quaternion.Euler(currentDir);
		this.ballCamera.SetLookTarget (Vector3.forward*3);
		if (environmentType == 1) {
			ballPlan.SetActive (true);
			waterObj.SetActive (false);
			RenderSettings.fog = true;
			RenderSettings.fogColor = UtilTools.hexToColor ("101010FF");
			RenderSettings.fogMode = FogMode.ExponentialSquared;
			RenderSettings.fogDensity = 0.05f;
		} else if(environmentType == 0){
			RenderSettings.fog = true;
			waterObj.SetActive (false);
			RenderSettings.fogColor = UtilTools.hexToColor ("909090FF");
			RenderSettings.fogMode = FogMode.ExponentialSquared;
			RenderSettings.fogDensity = 0.06f;
			ballPlan.SetActive(true);
		}else if(environmentType == 2){
			RenderSettings.fog = true;
			waterObj.SetActive (false);
			RenderSettings.fogColor = UtilTools.hexToColor ("909090FF");
			RenderSettings.fogMode = FogMode.ExponentialSquared;
			RenderSettings.fogDensity = 0.06f;
			ballPlan.SetActive(true);
		}else if(environmentType == 3){
			RenderSettings.fog = false;
			ballPlan.SetActive(false);
			waterObj.SetActive(true);
		}
		// Old prefabs are removed before new ones are added, so the pool keys brick and downBrick
		// always refer to this environment. Environments 1 and 3 register no downBrick, which
		// matches DownBrick's early returns.
		DancingballObjectPool.GetInstance ().RemovePrefab ("brick");
		DancingballObjectPool.GetInstance ().RemovePrefab ("downBrick");
		if(environmentType == 0){
			roadColors = e1Colors;
			DancingballObjectPool.GetInstance ().AddPrefab ("downBrick", "Prefabs/Dancingball/ssss");
			DancingballObjectPool.GetInstance ().AddPrefab ("brick", "Prefabs/Dancingball/road2");
		}else if(environmentType == 1){
			roadColors = e2Colors;
			DancingballObjectPool.GetInstance ().AddPrefab ("brick", "Prefabs/Dancingball/road");
		}else if(environmentType == 2){
			roadColors = e3Colors;
			DancingballObjectPool.GetInstance ().AddPrefab ("downBrick", "Prefabs/Dancingball/ssss2");
			DancingballObjectPool.GetInstance ().AddPrefab ("brick", "Prefabs/Dancingball/road3");
		}else if(environmentType == 3){
			roadColors = e2Colors;
			DancingballObjectPool.GetInstance ().AddPrefab ("brick", "Prefabs/Dancingball/road");
		}
		// roadColors needs at least four entries: 0 for a fresh tile, 1 for the current tile, 2
		// for the previous one, and 3 for the one two back.
		this.startBrick.transform.Find("ff1/pCube1").GetComponent<Renderer> ().material.color = roadColors[0];
	}
	/// <summary>
	/// The order matters. Free releases the previous score and player. ParseRalvebex builds the codes
	/// and the render the MIDI player is made from. InitArrRoad turns the codes into bricks, and
	/// only then can speed be derived from their count.
	/// </summary>
	public void Init(string ralvebexPath){
		selectLevelPanel.SetActive (false);
		this.ralvebexUrl = ralvebexPath;
		Free ();
		ParseRalvebex ();
		initMIDIPlayer ();
		InitArrRoad();
		this.hasCorrectBrick = null;
		roadIndex = 1;
		// Speed is set so that one lap of bricks lasts as long as the score: 200 bricks over 50
		// seconds gives 4 per second and a pertime of 0.25. At 4 or more, the base scale becomes
		// (4 / moveSpeed) * 0.8, so 8 bricks per second plays at scale 0.4, an effective 3.2.
		this.moveSpeed = (float)totalBrickNum / musicScoreRender.totalTime;
		if (moveSpeed >= 4) {
			timeScaleN = (4 / moveSpeed)*0.8f;
		} else {
			timeScaleN = 1;
		}
		this.realSpeed = this.moveSpeed;
		pertime = 1f / this.moveSpeed;
		this.ball.position = this.startPos;
		
		this.currentTime = 0;
		roadIndex = 0;
		this.moveType = 0;
		this.nextPointBrick = null;
		this.currentBrick = null;
		this.nextBrick = null;
		this.lastBrick = null;
		currentDir = Vector3.forward;
		if (roadArr.Count > 1) {
			ballCamera.transform.position = ball.position + Vector3.up * 15;
			this.ballCamera.transform.rotation = Quaternion.Euler(currentDir);
			ballCamera.SetLookTarget (roadArr [1] [0].dir*2 + roadArr [1] [0].pos);
		}
		GetStarRule ();
		InitUI ();
		// Creates the side-block collections before the createBrick calls below.
		DancingBallScene.DownBrick.Init ();
		if (roadArr.Count > 1) {
			ballCamera.SetLookTarget (roadArr [1] [0].dir*2 + roadArr [1] [0].pos);
		}
		if (allBrick.Count < createNum) {
			createNum = allBrick.Count;
		}
		// Initial tiles appear in place without animation; later ones drop in from OnBrickChange.
		for(int i = 0 ; i < createNum ; i++){
			allBrick [i].Create (0,roadColors[0]);
			CreateTree (allBrick [i]);
			DancingBallScene.DownBrick.createBrick (allBrick[i]);
		}

	}
	void OnDestroy(){
		Free ();
		DancingballObjectPool.GetInstance ().Clear ();
	}
	/// <summary>
	/// Sets the star thresholds: half of needClickTimes for perfect taps, and a revive limit of
	/// three for VIP users and one otherwise.
	/// </summary>
	void GetStarRule(){
		//完美完成度(点击所有位置次数的一半)
		this.perfectLimit = (int)(this.needClickTimes*0.5f);
		//重玩次数(非会员重玩一次)
		if (Singleton<UserHelper>.Instance.myUserData.isVIP == 1) {
			this.restartLimit = 3;
		} else {
			this.restartLimit = 1;
		}
	}
	/// <summary>
	/// In state 0, a tap starts the run. In state 1, the brick under the ball comes from elapsed
	/// time rather than from position, so the road advances with the music even if the ball strays.
	/// </summary>
	void Update () {
		if (this.moveType == 0) {
			if (OnClickScreenBegin ()) {
				OnPlayClick ();
			}
		} else if (this.moveType == 1) {
			// Rounds to the nearest brick and shifts by one. With a pertime of 0.25 and a
			// currentTime of 0.2, (0.2 + 0.125) / 0.25 = 1.3, which floors to 1, minus 1 gives 0.
			// Times below 0.125 give -1.
			int t = (int)((this.currentTime + 0.5 * pertime) / pertime)-1;
			if(roadIndex != t){
				roadIndex = t;
				if (roadIndex >= 0) {					
					this.lastBrick = this.currentBrick;
					this.currentBrick = this.allBrick [roadIndex];
				} else {
					// Before the first brick, a throwaway brick at the origin stands in. Its index
					// of -1 keeps the index checks that follow from acting on it.
					this.currentBrick = new Brick (Vector3.zero, -1, -1, -1, Vector3.forward, 0);
					this.nextBrick = this.allBrick [0];
				}
				if (this.allBrick.Count > roadIndex + 1) {
					// nextBrick still holds the brick just reached. If that brick steps down, a
					// fall lasting half a brick starts toward its lower level.
					if (this.nextBrick != null && this.nextBrick.roadType == 5) {
						this.BeginJump (pertime*0.5f, 5);

					}
					this.nextBrick = this.allBrick [roadIndex + 1];
				} else {
					this.nextBrick = null;
				}

				OnBrickChange ();
			}
			BallMove ();
			CheckNextPointBrickAnim ();
		}
	}
	/// <summary>
	/// Turns the chosen track's measures into one direction code per brick. Each note value yields
	/// half its gameValueArr1 count in bricks, and only the first of those may turn. Each measure
	/// seeds its own Random with its index, so a given score always produces the same road.
	/// </summary>
	void ParseRalvebex()
	{
		ruleArr = new List<int> ();
		ruleBaseArr = new List<int> ();
		ZenriRen.RenderInfor _rInfor = new ZenriRen.RenderInfor();
		_rInfor.baseNoteWidth = 60.0f;
		_rInfor.spaceHeight = 40.0f;
		_rInfor.alterSplitSize.width = 4.0f;
		this.musicScoreRender = new ZenriRen.MusicScoreRender ();
		int beatMode = 0;
		int beatSign = 4;
		int alter = 0;
		ZenriRen.ZenriRen.newRalvebexRender ();
		this.musicScoreRender = ZenriRen.ZenriRen.parse (ralvebexUrl, beatMode, beatSign, alter, _rInfor, 0, 1);
		int currType = 0;
		int lastTurn = 0;
		int straightCount = 0;
		for (int i = 0; i < musicScoreRender.trackRenderArr [trackNum].measureRenderArr.Length; i++) {
			int seed = i;
			System.Random rand = new System.Random (seed);
			for (int j = 0; j < musicScoreRender.trackRenderArr [trackNum].measureRenderArr [i].gameValueArr1.Length; j++) {
				int count = musicScoreRender.trackRenderArr [trackNum].measureRenderArr [i].gameValueArr1 [j];
				int isArc = musicScoreRender.trackRenderArr [trackNum].measureRenderArr [i].gameValueArr2 [j];
				count = count / 2;
				for (int k = 0; k < count; k++) {
					int dirType = 0;//0直线 1左 2右 
					if (j == 0 && ruleBaseArr.Count == 0) {
						dirType = 0;
					} else if (k == 0) {
						if (count == 1) {
							// Next excludes its upper bound. A one-brick note therefore turns with
							// code 1, a two-brick note gets 1 or 2, and longer notes get 1 to 4.
							dirType = rand.Next (1, 2);
						} else if (count == 2) {
							dirType = rand.Next (1, 3);
							if (dirType == 3) {
								dirType = 4;
							}
						} else {
							dirType = rand.Next (1, 5);
						}
					} else {
						dirType = 0;
					}
					// The water environment has no steps, so step codes become turns.
					if (environmentType == 3 && (dirType == 4 || dirType == 5)) {
						dirType = rand.Next (1, 2);
					}
					// After four straight bricks in a row, the side memory is cleared, so the next
					// turn may go either way.
					if (straightCount >= 4) {
						lastTurn = 0;
						straightCount = 0;
					}
					// A turn to the same side as the previous one is flipped (3 - 1 = 2, 3 - 2 =
					// 1). Consecutive turns therefore alternate, and the path zigzags instead of
					// curling back on itself.
					if (dirType == 1 || dirType == 2) {//左右要和前一个音符的左右接上
						if (lastTurn == dirType) {
							dirType = 3 - lastTurn;
							lastTurn = dirType;
						} else {
							lastTurn = dirType;
						}
					} else if (dirType == 3 || dirType == 4) {
						lastTurn = 0;
					}
					// A turn directly after a gap or a step becomes straight.
					if (currType == 3 || currType == 4) {
						if (dirType == 2 || dirType == 1) {
							dirType = 0;
						}
					}
					currType = dirType;
					if (dirType == 0) {
						straightCount++;
					} else {
						straightCount = 0;
					}
					this.ruleBaseArr.Add (dirType);
				}
			}
		} 
		// After this, both fields refer to one list, so anything appended to ruleArr also lands in
		// ruleBaseArr.
		this.ruleArr = this.ruleBaseArr;
		totalBeatNum = ruleBaseArr.Count;
		currentTrainBeatNum = totalBeatNum;
	}
	/// <summary>
	/// 释放资源
	/// </summary>
	void Free(){
		// Releases the MIDI player and the parsed score. Init and OnDestroy both call it.
		MidiPlayer.free ();
		ZenriRen.ZenriRen.ralvebex_free ();
	}
	/// <summary>
	/// Builds the player from the render pointer the last parse produced, so it must run after
	/// ParseRalvebex. On Android the sound font is read from the persistent data folder instead of
	/// streaming assets.
	/// </summary>
	private void initMIDIPlayer(){
		var pathMidi = Application.streamingAssetsPath + "/MIDI/default.sf2";
		if (PlatformUtil.isAndroid ()) {
			pathMidi = Application.persistentDataPath + "/default.sf2";
		}
		this.musicScoreRenderPtr = ZenriRen.ZenriRen.currentMSRenderPtr ();
		MidiPlayer.createWithMSRender (
			this.musicScoreRenderPtr,
			pathMidi
		);
		// The net effect is that every score track is on and the metronome is off. The metronome
		// is the track at index trackNum, one past the last score track.
		this._turnOffAllTrack ();
		this._turnOnTrack (0);
		this._turnOnAllTrack ();
		this._turnMetronomeOn (false);
	}
	private void _playMIDI(){
		MidiPlayer.startAtTime (0.0f);
		MidiPlayer.startAtTime (0.01f);
	}
	/// <summary>
	/// Playback restarts 0.01 seconds before the given position.
	/// </summary>
	private void _skipMIDITime(float currentTime){
		MidiPlayer.startAtTime (currentTime - 0.01f);
	}
	private void _stopMIDI(){
		MidiPlayer.stop ();
	}

	// 返回从 MIDI开始打印到现在的时间，单位为秒
	private float _currentMidiTime() {
		return MidiPlayer.curTime ();
	}

	private void _setMidiSpeed(float speed) {
		MidiPlayer.setSpeed (speed);
	}

	private void _turnOnTrack(int trackIndex){
		MidiPlayer.turnOnTrack (trackIndex);
	}
	private void _turnOffTrack(int trackIndex){
		MidiPlayer.turnOffTrack (trackIndex);
	}
	private void _turnOnAllTrack(){
		int _trackNum = this.musicScoreRender.trackNum;
		for (int i = 0; i < _trackNum; i++) {
			_turnOnTrack (i);
		}
	}
	private void _turnOffAllTrack(){
		int _trackNum = this.musicScoreRender.trackNum;
		for (int i = 0; i < _trackNum; i++) {
			_turnOffTrack (i);
		}
	}
	private void _turnMetronomeOn(bool flag){
		if(flag){
			this.turnOnMetronome();
		}else{
			this.turnOffMetronome();
		}
	}

	public void turnOnMetronome(){
		int _trackNum = this.musicScoreRender.trackNum;
		this._turnOnTrack(_trackNum);
	}
	public void turnOffMetronome(){
		int _trackNum = this.musicScoreRender.trackNum;
		this._turnOffTrack(_trackNum);
	}
	/// <summary>
	/// Appends a brick for every code in ruleArr past the last existing brick, continuing from that
	/// brick's position and heading. Codes 4 and 5 move the path one unit up or down, codes 1 and 2
	/// turn the heading, and each brick sits one unit along the heading from the one before.
	/// </summary>
	private void InitArrRoad()
	{
		Vector3 currPos = Vector3.zero;
		Vector3 currRot = new Vector3 (0, 0, 1);
		int brickIndex = 0;
		if (this.allBrick.Count > 0) {
			currPos = this.allBrick [this.allBrick.Count - 1].pos;
			currRot = this.allBrick [this.allBrick.Count - 1].dir;
			brickIndex = this.allBrick.Count;
		}
		Vector3 up = Vector3.up;
		needClickTimes = 0;
		int t = 0;
		List<Brick> segment = new List<Brick> ();
		for (int i = this.allBrick.Count; i < this.ruleArr.Count; i++) {
			t = ruleArr [i];
			if (t == 4) {
				currPos = currPos + Vector3.up;
			}
			if (t == 5) {
				currPos = currPos - Vector3.up;
			}
			currRot = this.GetCurrRot (currRot,up, t);
			// A non-zero code closes the current segment and starts a new one, whose first brick
			// gets localIndex 0.
			if (t != 0) {
				this.roadArr.Add (segment);
				segment = new List<Brick> ();
			}
			currPos = currPos + currRot;
			// roadArr.Count is the index the open segment will have once it is closed, and it is
			// stored as roadIndex.
			Brick b = new Brick (currPos, brickIndex, segment.Count, this.roadArr.Count, currRot,t);
			t = 0;
			this.allBrick.Add (b);
			segment.Add (b);
			brickIndex++;
		}
		totalBrickNum = this.allBrick.Count;
	}
	/// <summary>
	/// 循环砖块
	/// </summary>
	void CycleRoad(){
		// Appends one more lap of codes and builds their bricks, which also raises totalBrickNum.
		ruleArr.AddRange (ruleBaseArr);
		InitArrRoad ();
	}
	/// <summary>
	/// Integer division gives the lap just finished. Lap 1 adds 0.15 to the scale, lap 2 adds 0.10,
	/// and lap n from 3 on adds (n - 2) * 0.05. The music then takes the new speed and restarts
	/// from the top of the score.
	/// </summary>
	void AddSpeed(){
		if (currentTrainBeatNum/totalBeatNum == 1) {
			currentTimeScaleN += ((currentTrainBeatNum/totalBeatNum)) * 0.15f;
		} else if (currentTrainBeatNum/totalBeatNum == 2) {
			currentTimeScaleN += ((currentTrainBeatNum/totalBeatNum)-1) * 0.10f;
		} else {
			currentTimeScaleN += ((currentTrainBeatNum/totalBeatNum)-2) * 0.05f;
		}
		this.currentTrainBeatNum += totalBeatNum;
		_setMidiSpeed (currentTimeScaleN);
		_playMIDI ();
	}
	/// <summary>
	/// Places one of nine pooled trees or stones beside straight bricks only. rPos runs from -3 to
	/// 2 and becomes -5 to -2 or 3 to 4, mirrored to a random side, 1.2 units below the tile. A
	/// spot already in allPos is skipped and otherwise recorded.
	/// </summary>
	void CreateTree(Brick brick){
		if (environmentType == 1 || environmentType == 3) {
			return ;
		}
		var rIndex = UnityEngine.Random.Range (1, 10);
		int rPos = UnityEngine.Random.Range (-3, 3);
		if (rPos > 0) {
			rPos = rPos + 2;
		} else {
			rPos = rPos - 2;
		}
		var dirD = Vector3.Cross (brick.dir, Vector3.up)*Mathf.Pow(-1,UnityEngine.Random.Range(1,3));
		var pp = brick.pos + dirD*rPos - Vector3.up*1.2f;
		if (brick.roadType == 0 && !DancingBallScene.Brick.allPos.Contains (pp.x + "-" + pp.z)) {
			var go = DancingballObjectPool.GetInstance ().GetObj (rIndex.ToString ());
			go.transform.localScale = Vector3.one * UnityEngine.Random.Range (0.7f, 1.2f);
			go.transform.rotation = Quaternion.Euler (0, UnityEngine.Random.Range (0, 360), 0);
			go.transform.position = pp;
			go.gameObject.SetActive (true);
			brick.myTree = go;
			DancingBallScene.Brick.allPos.Add (pp.x + "-" + pp.z);
		}
	}
	/// <summary>
	/// 初始化交互事件
	/// </summary>
	public void InitAction(){
		ClickListener.Get (overRestartBtnTrans.gameObject, 2f).onClick = (GameObject go) => {
			this.OnRestartClick ();
		};
		// A screen tap only raises isScreenClick. OnClickScreenBegin consumes the flag during
		// Update.
		PointEnterClickListener.Get (this.gameClickObj, 0f).onClick = this.OnGameScreenClick;
		ClickListener.Get (this.backBtnTrans.gameObject, 0f).onClick = this.OnBackBtnClick;
	}

	void OnGameScreenClick(GameObject obj){
		isScreenClick = true;
	}
	/// <summary>
	/// For a heading of (0,0,1) and up of (0,1,0), the cross product is (-1,0,0). Code 1 returns
	/// that, code 2 returns its negation (1,0,0), and any other code keeps the heading.
	/// </summary>
	Vector3 GetCurrRot(Vector3 rot,Vector3 up,int dir){
		var t = Vector3.Cross (rot, up);
		if (dir == 1) {
			return t;
		} else if (dir == 2) {
			return t*-1;
		}
		return rot;
	}
	/// <summary>
	/// nextPointBrick is the brick just before the next turn, gap or step up. Its anchor marker
	/// grows as the ball approaches: scale 1.9 at 3 units away, 0.4 at the brick. Once roadIndex
	/// passes it, the marker is hidden and the search runs again the next frame.
	/// </summary>
	void CheckNextPointBrickAnim(){
		if (nextPointBrick != null) {			
			var dis = GetDistanceIgnoreY (this.ball.position, this.nextPointBrick.pos);
			if (dis <= 3f && nextPointBrick.index >= roadIndex) {
				if (nextPointBrick.anchorObj != null) {
					if(!nextPointBrick.anchorObj.activeSelf){
						nextPointBrick.anchorObj.SetActive (true);
					}
					nextPointBrick.anchorObj.transform.localScale = Vector3.one * (dis / 3f * 1.5f + 0.4f);
				}
			} else if(nextPointBrick.index < roadIndex){
				if (nextPointBrick.anchorObj != null && nextPointBrick.anchorObj.activeSelf) {
					nextPointBrick.anchorObj.SetActive (false);
				}
				nextPointBrick = null;
			}
		} else if (nextPointBrick == null && this.currentBrick != null && this.currentBrick.index >= 0) {
			for (int j = this.currentBrick.index; j < this.allBrick.Count; j++) {
				if (this.allBrick [j].roadType != 0 && this.allBrick[j].roadType != 5 && j-1 > 0 && j-1 >= roadIndex) {
					nextPointBrick = this.allBrick [j - 1];
					break;
				}
			}
		}
	}
	/// <summary>
	/// 砖块变化
	/// </summary>
	void OnBrickChange(){
		
		// Runs once each time the ball enters a new brick. The camera aims at the first brick two
		// segments ahead. When a step is near, it aims 4 or 6 units past that brick along the next
		// turn's heading. Near the end of roadArr, it looks ten units beyond the last brick.
		if (currentBrick != null && currentBrick.roadIndex + 2 < roadArr.Count) {
			if (roadArr [this.currentBrick.roadIndex + 2] [0].roadType >= 4) {
				this.ballCamera.SetLookTarget (roadArr [this.currentBrick.roadIndex + 2] [0].pos + 4 * CheckCameraRot ());
			} else {
				if (this.currentBrick.roadIndex >= 0) {
					if (roadArr [this.currentBrick.roadIndex + 1] [0].roadType >= 4 || roadArr [this.currentBrick.roadIndex] [0].roadType >= 4) {
						this.ballCamera.SetLookTarget (roadArr [this.currentBrick.roadIndex + 1] [0].pos + 6 * CheckCameraRot ());
					} else {
						this.ballCamera.SetLookTarget (roadArr [this.currentBrick.roadIndex + 2] [0].pos);
					}
				} else {
					this.ballCamera.SetLookTarget (roadArr [this.currentBrick.roadIndex + 2] [0].pos);
				}
			}
		} else {
			
			this.ballCamera.SetLookTarget (this.allBrick [this.allBrick.Count - 1].pos + this.allBrick [this.allBrick.Count - 1].dir * 10);
		}
		// The tile three behind the current one falls away.
		if (lastBrick != null && (this.lastBrick.index - 2) >= 0) {
			this.allBrick [this.lastBrick.index - 2].Remove (1);
		}
		// Reaching the last brick of a lap raises the speed.
		if (currentBrick != null && currentBrick.index + 1 >= this.currentTrainBeatNum) {
			AddSpeed ();
		}

		// Adds a lap before the creation window would run past the end of the road.
		if (currentBrick != null && (currentBrick.index + createNum + 1) >= allBrick.Count) {//准备增加砖块
			CycleRoad ();
		}
		// The brick createNum + 1 ahead drops into place, which keeps the window a fixed length.
		if (currentBrick != null && (currentBrick.index + createNum + 1) < allBrick.Count) {
			allBrick [currentBrick.index + createNum + 1].Create (1,roadColors[0]);
			CreateTree (allBrick [currentBrick.index + createNum + 1]);
			DancingBallScene.DownBrick.createBrick (allBrick[currentBrick.index + createNum + 1]);
		}
		if(currentBrick != null && currentBrick.index >= 0){
			percentText.text = this.currentBrick.index.ToString ();
		}
		// totalBrickNum counts every lap built, so the box appears ten bricks before the end of
		// the road built so far.
		if (roadIndex > totalBrickNum - 10 && showBox != 2) {
			var p = this.allBrick [totalBrickNum - 1].pos + this.allBrick [totalBrickNum - 1].dir;
			this.startBrick.transform.position = p;
			this.startBrick.transform.Find ("box").gameObject.SetActive (true);
			this.startBrick.transform.Find ("box").rotation = Quaternion.Euler (this.allBrick [totalBrickNum - 1].dir * -1);
			this.startBrick.transform.Find ("box").DOComplete ();
			this.startBrick.transform.Find ("box").DORotate (new Vector3 (0, 360, 0), 2f, RotateMode.LocalAxisAdd).SetLoops (-1,LoopType.Incremental).SetAutoKill();
			this.startBrick.SetActive (true);
			this.showBox = 2;
		} else if (roadIndex > 5 && showBox != 1 && showBox != 2) {
			startBrick.SetActive (false);
			this.showBox = 1;
		}
		// Recolours the trail: colour 1 for the current tile, colour 2 for the previous one, and
		// colour 3 for the one two back.
		if (currentBrick != null && currentBrick.obj != null) {
			if (environmentType == 1 || environmentType == 2 || environmentType == 3) {
				this.currentBrick.obj.transform.Find ("ff1/pCube1").GetComponent<Renderer> ().materials [1].color = roadColors[1];
			} else {
				this.currentBrick.obj.transform.Find ("ff1/pCube1").GetComponent<Renderer> ().material.color = roadColors[1];
			}
		}
		if (lastBrick != null && lastBrick.obj != null) {
			if (environmentType == 1 || environmentType == 2 || environmentType == 3) {
				this.lastBrick.obj.transform.Find ("ff1/pCube1").GetComponent<Renderer> ().materials [1].color = roadColors[2];
			} else {
				this.lastBrick.obj.transform.Find ("ff1/pCube1").GetComponent<Renderer> ().material.color = roadColors[2];
			}
		}
		if (environmentType == 1 || environmentType == 2 || environmentType == 3) {
			if (roadIndex - 2 > 0 && this.allBrick [roadIndex - 2] != null && this.allBrick [roadIndex - 2].obj != null) {					
				this.allBrick [roadIndex - 2].obj.transform.Find ("ff1/pCube1").GetComponent<Renderer> ().materials [1].color = roadColors[3];
			}
		} else {
			if (roadIndex - 2 > 0 && this.allBrick [roadIndex - 2] != null && this.allBrick [roadIndex - 2].obj != null) {					
				this.allBrick [roadIndex - 2].obj.transform.Find ("ff1/pCube1").GetComponent<Renderer> ().material.color = roadColors[3];
			}	
		}
		// Side blocks ten bricks behind the ball sink away.
		if (roadIndex - 10 >= 0) {
			DancingBallScene.DownBrick.RemoveBrick (this.allBrick [roadIndex - 10].pos);
		}
	}
	/// <summary>
	/// Returns the heading of the first turn at or after the ball's brick. With no turn ahead, it
	/// falls back to the left of currentDir.
	/// </summary>
	Vector3 CheckCameraRot(){
		for(int i = roadIndex ; i < totalBrickNum && i >= 0 ; i++){
			if (allBrick [i].roadType == 2 || allBrick [i].roadType == 1) {//是转弯
				return allBrick [i].dir;
			}
		}
		return GetCurrRot (currentDir, Vector3.up, 1);
	}
	//起飞
	private void BeginJump(float _jumpTime,int type){
		jumpType = type;
		currentJumpTime = _jumpTime;
		jumpTime = _jumpTime;
		jumpHigh = this.ball.position.y;
		canJump = true;
	}
	/// <summary>
	/// Pulls the ball onto the current brick in 20 steps of 0.05 seconds. Lerp with t falling from
	/// 0.95 to 0 ends exactly at the brick. The result panel opens afterwards.
	/// </summary>
	private IEnumerator GameOverAnim()
	{
		HideAllUI ();
		float t = 1;
		while (t > 0) {
			yield return new WaitForSeconds (1f / 20);
			t -= 1f / 20;
			ball.position = Vector3.Lerp(currentBrick.pos,ball.position,t);
		}
		this.OnPauseClick ();
	}
	/// <summary>
	/// 游戏主体移动方法
	/// </summary>
	void BallMove(){
		// Game time advances by the speed scale, the same factor the music speed is given.
		currentTime += Time.deltaTime * currentTimeScaleN;
		this.ball.Translate (this.currentDir * this.realSpeed * Time.deltaTime*currentTimeScaleN);
		// A tap acts on the brick ahead. A gap or a step starts a jump. The first brick of a
		// segment with a different heading starts a turn. Any other tap swerves the ball left or
		// right at random, which usually carries it off the road.
		if (OnClickScreenBegin () && !canJump) {
			if (this.allBrick.Count > this.roadIndex && this.nextBrick != null ) {
				if (this.nextBrick.roadType == 3) {//跳过空缺
					this.BeginJump (this.pertime * 2,3);
				} else if (this.nextBrick.roadType == 4) {//跳上台阶
					this.BeginJump (this.pertime,4);
				} else if (this.nextBrick.localIndex == 0 && this.currentDir != this.nextBrick.dir) {//对没有交叉路口进行修正方向
					// The turn is timed to reach the next brick's centre when currentTime reaches
					// (roadIndex + 2) * pertime. Speed becomes distance over that time, so 0.6
					// units in 0.15 s gives 4 per second. Heading and speed snap back once
					// correctTime runs out.
					this.correctTime = (1f / this.moveSpeed) * (this.roadIndex + 2) - currentTime;
					var dis = GetDistanceIgnoreY (this.nextBrick.pos, this.ball.position);
					this.currentDir = GetDirIgnoreY (this.ball.position, this.nextBrick.pos);
					this.realSpeed = dis / correctTime;
					needCorrect = true;
				} else {
					this.currentDir = GetCurrRot (this.currentDir, Vector3.up, UnityEngine.Random.Range(1,3));
				}
			}
			if (currentBrick != null) {
				CheckResult (currentBrick,this.ball.position);
			}
		}
		if (this.needCorrect) {
			this.correctTime -= Time.deltaTime * currentTimeScaleN;
			if (correctTime <= 0 ) {
				this.currentDir = this.currentBrick.dir;
				this.realSpeed = this.moveSpeed;
				needCorrect = false;
			}
		}
		if (canJump) {
			if (this.jumpType == 3 || this.jumpType == 4) {
				// Gap and step-up jumps use a = 2 / pertime² and a start speed of 2 / pertime. The
				// arc peaks one unit high after one pertime and returns to the start height after
				// two. A gap jump lasts 2 * pertime; a step-up jump lasts pertime and so ends at
				// the top, one unit up.
				acceleration = 1f / (Mathf.Pow (this.pertime, 2) * 0.5f);
				this.startJumpSpeed = this.pertime * acceleration;
			} else if (this.jumpType == 5) {//脚底接触的跳跃
				// A step-down jump starts with no upward speed and a = 8 / pertime². In its
				// pertime / 2 it falls exactly one unit, and it never goes below the current
				// brick.
				acceleration = 1f / (Mathf.Pow (this.pertime/2f, 2) * 0.5f);
				this.startJumpSpeed = 0;
			}
			currentJumpTime -= Time.deltaTime*currentTimeScaleN;
			float jumpT = (this.jumpTime - this.currentJumpTime);
			float h = 0;
			h = jumpHigh + startJumpSpeed * jumpT - 0.5f * acceleration * Mathf.Pow (jumpT, 2);
			if (this.jumpType == 5 && h < this.currentBrick.pos.y) {
				h = this.currentBrick.pos.y ;
			}
			this.ball.position = new Vector3 (ball.position.x, h, ball.position.z);
			if (currentJumpTime <= 0) {
				// When the jump ends, the height snaps to the current brick's level.
				this.ball.position = new Vector3 (ball.position.x, this.currentBrick.pos.y, ball.position.z);
				canJump = false;
			}
		}
		//判断游戏结束
		if (this.currentBrick != null && this.moveType == 1) {
			// A tap still pending on a brick that already took one ends the run.
			// OnClickScreenBegin returned early without clearing the flag.
			if (this.currentBrick != null && this.lastClickIndex == this.currentBrick.index && isScreenClick) {
				this.isScreenClick = false;
				this.needCorrect = false;
				this.moveType = 2;
			}
			// Being more than 1.05 units from the brick's centre horizontally counts as a fall.
			// Reaching a gap brick without an active jump also ends the run, and so does reaching
			// a step-up brick while the ball is still below it.
			if (GetDistanceIgnoreY (ball.position, this.currentBrick.pos) > 1.05f) {//普通掉下去了
				this.moveType = 2;
			} else if (this.currentBrick.roadType == 3 && !canJump) {//跳跃失败了
				this.moveType = 2;
			} else if (this.currentBrick.roadType == 4 && !canJump) {//跳跃失败了
				if (ball.position.y < this.currentBrick.pos.y) {
					this.moveType = 2;
				}
			}
			// Reaching the last brick built ends the run normally through GameOverAnim. Any other
			// end stops the music and opens the revive panel.
			if (currentBrick.index >= totalBrickNum-1) {//正常结束
				this.moveType = 2;
				StartCoroutine (GameOverAnim ());
			} else if(this.moveType == 2) {
				this.gameClickObj.SetActive (false);
				this._stopMIDI ();
				this.OnPauseClick ();
			}
		}
	}
	/// <summary>
	/// Horizontal distance only, so jumps and steps do not affect grading or the fall checks.
	/// </summary>
	float GetDistanceIgnoreY(Vector3 p1,Vector3 p2){
		p1.y = 0;
		p2.y = 0;
		return Vector3.Distance (p1,p2);
	}
	/// <summary>
	/// Unit vector from p1 to p2 in the horizontal plane.
	/// </summary>
	Vector3 GetDirIgnoreY(Vector3 p1,Vector3 p2){
		p1.y = 0;
		p2.y = 0;
		return (p2 - p1).normalized;
	}
	/// <summary>
	/// 检查游戏结果
	/// </summary>
	void CheckResult(Brick brick,Vector3 ballPos)
	{
		// Grades a tap by the ball's horizontal distance from the brick's centre: up to 0.2 is
		// perfect, up to 0.35 is good. Beyond that, only the miss effect plays and no counter
		// changes.
		var dis = GetDistanceIgnoreY(brick.pos,ballPos);

		// On a straight brick, or when a step down is next, a tap that leaves the ball facing
		// sideways or backwards counts as poor.
		if (brick.roadType == 0 || (this.nextBrick != null && this.nextBrick.roadType == 5)) {
			if (Vector3.Dot (brick.dir, this.currentDir) <= 0 && !this.needCorrect) {
				poorClick++;
				StartCoroutine(this.CreateEffect(brick.pos,"effects2",1f));
				return;
			}
		}
		if (dis <= 0.2f) {
			perfectClick++;
			StartCoroutine(this.CreateEffect(brick.pos,"effects0",1f));
		} else if (dis <= 0.35f) {
			goodClick++;
			StartCoroutine(this.CreateEffect(brick.pos,"effects1",1f));
		} else {
			StartCoroutine(this.CreateEffect(brick.pos,"effects2",1f));
		}
	}
	/// <summary>
	/// Shows a pooled particle effect at pos for duration seconds, then hides it and returns it to
	/// the pool.
	/// </summary>
	IEnumerator CreateEffect(Vector3 pos,string prefabName,float duration){
		GameObject go = DancingballObjectPool.GetInstance ().GetObj (prefabName);
		go.GetComponent<ParticleSystem>().Play();
		go.transform.position = pos;
		go.SetActive (true);
		yield return new WaitForSeconds (duration);
		go.SetActive (false);
		DancingballObjectPool.GetInstance ().RecycleObj (go);
	}
	/// <summary>
	/// 自定义输出错误日志
	/// </summary>
	/// <param name="objs">参数</param>
	void LogError(params object[] objs){
		// Joins the values with tabs into one error log line.
		string str = string.Empty;
		for (int i = 0; i < objs.Length; i++) {
			str += objs[i].ToString ();
			str += "\t";
		}
		Debug.LogError (str);
	}
	/// <summary>
	/// Draws the ball's heading in the editor as a red line two units long.
	/// </summary>
	void OnDrawGizmos(){//游戏板方向线
		Gizmos.color = Color.red;
		Gizmos.DrawLine (ball.position,ball.position + currentDir*2);
	}
	/// <summary>
	/// 判断游戏开始
	/// </summary>
	/// <returns><c>true</c>, if on click screen begin was oned, <c>false</c> otherwise.</returns>
	bool OnClickScreenBegin(){//当点击时间开始
		// Reports whether a tap should act now. While playing, a tap is held back if the ball is
		// within responseTime of travel from the turn marker (0.1 s at 3.2 units per second is
		// 0.32 units), or if the current brick already took a tap. In both cases isScreenClick
		// stays set.
		var realSpeed = this.moveSpeed * currentTimeScaleN;
		if (moveType == 1) {//已经在游戏中了
			if (nextPointBrick != null && responseTime * realSpeed > GetDistanceIgnoreY(this.ball.position,nextPointBrick.pos) && currentBrick != null && currentBrick.index != nextPointBrick.index && hasCorrectBrick == null) {
				return false;
			}
			if (this.currentBrick != null && this.lastClickIndex == this.currentBrick.index) {
				return false;
			}
		}
		if (isScreenClick) {
			isScreenClick = false;
			//按住当前砖块只点击一次
			if (this.currentBrick != null && this.lastClickIndex != this.currentBrick.index) {
				// Remembers the brick so that later taps on it are refused.
				this.lastClickIndex = this.currentBrick.index;
			}
			return true;
		}
		return false;
	}
	/// <summary>
	/// 初始化UI
	/// </summary>
	void InitUI(){
		// Resets the counters and the tap hint, whose hand fades and bobs between y -280 and -250
		// until it is hidden.
		percentText.text = "0";
		pauseBtnTrans.gameObject.SetActive (false);
		backBtnTrans.gameObject.SetActive (true);
		tipHandTrans.gameObject.gameObject.SetActive (true);
		var tempC = Color.white;
		tempC.a = 0.3f;
		tipHandTrans.GetComponent<Image>().color = tempC;
		tipHandTrans.GetComponent<Image>().DOComplete ();
		tipHandTrans.GetComponent<Image>().DOFade (0.6f, 1f).SetLoops(-1,LoopType.Yoyo).SetEase (Ease.InCirc).SetAutoKill ();
		tipHandTrans.DOComplete ();
		tipHandTrans.anchoredPosition = new Vector2 (tipHandTrans.anchoredPosition.x, -280);
		tipHandTrans.DOAnchorPos (new Vector2 (tipHandTrans.anchoredPosition.x, -250), 1f).SetLoops (-1, LoopType.Yoyo).SetEase (Ease.InCirc).SetAutoKill ();
		complete = 0;
		perfectClick = 0;
		goodClick = 0;
		poorClick = 0;
		restartTimes = 0;
		totalScore = 0;
		isScreenClick = false;
		gameClickObj.SetActive (true);

	}
	/// <summary>
	/// 开始游戏
	/// </summary>
	void OnPlayClick()
	{
		// Starts a run from time zero at the base speed scale and plays the music from the top.
		overPanel.gameObject.SetActive (false);
		backBtnTrans.gameObject.SetActive (false);
		pauseBtnTrans.gameObject.SetActive (true);
		tipHandTrans.gameObject.gameObject.SetActive (false);
		currentTimeScaleN = timeScaleN;
		_setMidiSpeed (currentTimeScaleN);
		restartTimes = 0;
		currentTime = 0;
		GetStarRule ();
		_playMIDI ();
		moveType = 1;
		lastClickIndex = -1;
	}
	/// <summary>
	/// 复活
	/// </summary>
	public void OnReviveClick(){
		// Stops the revive countdown so it cannot open the results. The call is refused once
		// revives are used up.
		this.overReviveBtnTrans.Find("revive").GetComponent<Image>().DOKill();
		if(restartTimes >= restartLimit){
			PanelManager.Instance.ShowPanle(UIName.ToastPanel,this.GetComponentInChildren<Canvas>().gameObject,new object[]{0,"无可用次数,会员可复活3次"});
			return ;
		}
		// A revive needs the ball to have left at least one brick. On a gap brick, or with a step
		// up next, the restart point moves forward so the ball is not set over a hole or below a
		// step.
		if (lastBrick != null) {
			if (nextPointBrick != null && nextPointBrick.anchorObj != null && nextPointBrick.anchorObj.activeSelf) {
				nextPointBrick.anchorObj.SetActive (false);
			}
			nextPointBrick = null;
			if (this.currentBrick.roadType == 3) {
				this.currentBrick = this.nextBrick;
			}
			if (this.nextBrick.roadType == 4) {
				this.currentBrick = this.nextBrick;
			}
			if ((this.currentBrick.index + 1) < this.allBrick.Count) {
				this.nextBrick = this.allBrick [this.currentBrick.index + 1];
			} else {
				this.nextBrick = null;
			}
			percentText.text = this.currentBrick.index.ToString ();
			// Time is set so that Update recomputes the same brick: (index + 1) * pertime plus
			// half a brick, divided by pertime and floored, minus one, gives index.
			this.currentTime = (this.currentBrick.index+1) * pertime;
			if (this.currentBrick.index + 1 < totalBrickNum) {
				this.currentDir = this.allBrick [this.currentBrick.index+1].dir;
			}
			this.ball.position = this.currentBrick.pos;
			//去掉所有砖块
			DancingBallScene.Brick.ClearAllBrick ();
			//重新创建砖块
			int _createNum = this.currentBrick.index + createNum + 2;
			if (_createNum > totalBrickNum) {
				_createNum = totalBrickNum;
			}
			for (int i = this.currentBrick.index; i < _createNum; i++) {
				this.allBrick [i].Create (0,roadColors[0]);
				CreateTree (this.allBrick [i]);
				DancingBallScene.DownBrick.createBrick (allBrick[i]);
			}
			roadIndex = this.currentBrick.index;
			lastBrick = null;
			restartTimes++;
			StartCoroutine (CountTimeCoroutine ());
		}
	}
	/// <summary>
	/// Counts down 3, 2, 1, 0 one second apart, waits one more second, then resumes play. The music
	/// jumps to the position within the current lap, with one score length subtracted for each
	/// finished lap.
	/// </summary>
	private IEnumerator CountTimeCoroutine(){
		float totalTime = 3;
		overPanel.gameObject.SetActive (false);
		countTimePanel.gameObject.SetActive (true);
		countTimeText.text = 3.ToString ();
		while (totalTime > 0) {
			yield return new WaitForSeconds (1f);
			totalTime--;
			countTimeText.text = totalTime.ToString ();
		}
		yield return new WaitForSeconds (1f );
		countTimePanel.gameObject.SetActive (false);
		backBtnTrans.gameObject.SetActive (false);
		pauseBtnTrans.gameObject.SetActive (true);
		isScreenClick = false;
		gameClickObj.SetActive (true);
		this._setMidiSpeed (currentTimeScaleN);
		this._skipMIDITime (this.currentTime-((currentTrainBeatNum/totalBeatNum-1)*musicScoreRender.totalTime));
		moveType = 1;
		lastClickIndex = -1;
	}
	void GetGoOnMidiTime(){
		
	}
	/// <summary>
	/// 暂停游戏
	/// </summary>
	public void OnPaurseBtnClick(){
		// Stops the run and the music and shows the pause version of the panel.
		moveType = 0;
		ShowPausePanel (1);
		_stopMIDI ();
	}

	/// <summary>
	/// Resumes through the same countdown a revive uses.
	/// </summary>
	public void OnGoOnBtnClick(){
		overPanel.gameObject.SetActive (false);
		StartCoroutine (CountTimeCoroutine ());
	}
	/// <summary>
	/// 再次开始游戏
	/// </summary>
	public void OnRestartClick(){
		// Rebuilds the first window of tiles and resets the ball, camera and start tile. After 2
		// seconds it returns to the waiting state, where the next tap starts the music from the
		// top.
		overPanel.gameObject.SetActive (false);
		if (nextPointBrick != null && nextPointBrick.anchorObj != null && nextPointBrick.anchorObj.activeSelf) {
			nextPointBrick.anchorObj.SetActive (false);
		}
		nextPointBrick = null;
		DancingBallScene.Brick.ClearAllBrick ();
		DancingBallScene.DownBrick.Clear ();
		DancingBallScene.DownBrick.Init();

		this.ball.position = this.startPos;
		this.currentBrick = null;
		currentDir = Vector3.forward;
		roadIndex = 0;
		this.lastBrick = null;
		this.realSpeed = this.moveSpeed;
		needCorrect = false;
		this.hasCorrectBrick = null;

		if (roadArr.Count > 1) {
			ballCamera.transform.position = ball.position + Vector3.up * 15;
			this.ballCamera.transform.rotation = Quaternion.Euler(currentDir);
			ballCamera.SetLookTarget (roadArr [1] [0].dir*2 + roadArr [1] [0].pos);
		}
		if (showBox > 0) {
			startBrick.transform.position = this.startPos;
			startBrick.transform.Find ("box").gameObject.SetActive (false);
			startBrick.gameObject.SetActive (true);
			showBox = 0;
		}

		if (allBrick.Count < createNum) {
			createNum = allBrick.Count;
		}
		for (int i = 0; i < createNum; i++) {
			allBrick [i].Create (0,roadColors[0]);
			CreateTree(allBrick [i]);
			DancingBallScene.DownBrick.createBrick (allBrick[i]);
		}
		StartCoroutine (DelayBegin (2f, () => {
			InitUI ();
			moveType = 0;
			currentTrainBeatNum = totalBeatNum;
		}));
	}
	/// <summary>
	/// Runs del after delayTime seconds.
	/// </summary>
	IEnumerator DelayBegin(float delayTime,System.Action del){
		yield return new WaitForSeconds (delayTime);
		del.Invoke ();
	}
	/// <summary>
	/// 返回游戏选关界面
	/// </summary>
	/// <param name="obj">Object.</param>
	void OnBackBtnClick(GameObject obj){
		// Pressing back during a run returns to level selection; pressing it on level selection
		// leaves the scene.
		PanelManager.Instance.ClosePanel(UIName.GameSharePanel);
		overReviveBtnTrans.Find("revive").GetComponent<Image>().DOKill();
		if(overPanel.activeSelf){
			overPanel.SetActive(false);
		}
		if (selectLevelPanel.activeSelf == false) {
			moveType = 0;
			gameClickObj.SetActive (false);
			selectLevelPanel.SetActive (true);
		} else {
			UnitySingleton<AISceneManager>.Instance.BackScene();
			if (PlatformUtil.isAndroid ()) {
				ScreenResolution.resetUIRealRatio ();
			}
		}
	}
	/// <summary>
	/// 游戏暂停
	/// </summary>
	void OnPauseClick(){
		// Opens the end-of-run version of the panel (type 0).
		backBtnTrans.gameObject.SetActive (true);
		pauseBtnTrans.gameObject.SetActive (false);
		ShowPausePanel ();
	}
	/// <summary>
	/// 隐藏所有UI
	/// </summary>
	void HideAllUI(){
		backBtnTrans.gameObject.SetActive (false);
		pauseBtnTrans.gameObject.SetActive (false);
	}
	/// <summary>
	/// 显示单次结果
	/// </summary>
	/// <param name="_type">Type.</param>
	void ShowPausePanel(int _type=0){
		// Type 0 offers a revive with a 5 second countdown while any revives remain, and otherwise
		// goes straight to the results. Type 1 shows the pause menu with continue and restart.
		overTitleText.text = gameName;
		overPanel.GetComponent<CanvasGroup> ().alpha = 0;
		overPanel.gameObject.SetActive (true);
		overPanel.GetComponent<CanvasGroup>().DOFade(1, 0.3f);
		pauseBtnTrans.gameObject.SetActive (false);
		backBtnTrans.gameObject.SetActive (true);
		overDescTescText.gameObject.SetActive (false);
		if (_type == 0 && restartLimit > restartTimes) {
			overTitleText.text = "立即复活？";
			overScoreText.gameObject.SetActive (true);
				overGoOnBtnTrans.gameObject.SetActive (false);
				overReviveBtnTrans.gameObject.SetActive (true);
			// Perfect taps score 10, good 6, poor 4. For example, 5 perfect, 3 good and 2 poor
			// give 50 + 18 + 8 = 76.
			totalScore = perfectClick * 10 + goodClick * 6 + poorClick * 4;
			overScoreText.text = "当前分数: " + totalScore;
			if (Singleton<ApplicationData> .Instance.appleInReview) {
				overReviveBtnTrans.transform.Find ("viptip").gameObject.SetActive (false);
			}
				overReviveBtnTrans.Find ("Text").GetComponent<Text> ().text = "复活(" + (restartLimit - restartTimes) + ")";
				overRestartBtnTrans.gameObject.SetActive (false);
			overReviveBtnTrans.Find ("revive").GetComponent<Image> ().DOKill();
			overReviveBtnTrans.Find ("revive").GetComponent<Image> ().fillAmount = 1;
			// The digit shows the whole seconds left, so a fill of 0.5 reads 2. If the timer runs
			// out untouched, the results are shown.
			overReviveBtnTrans.Find("revive").GetComponent<Image>().DOFillAmount(0,5).SetAutoKill().OnUpdate(()=>{
				overReviveBtnTrans.Find ("revive/Text").GetComponent<Text> ().text = ((int)(overReviveBtnTrans.Find ("revive").GetComponent<Image> ().fillAmount*5)).ToString ();
			}).OnComplete(()=>{
				ShowShareResultPanel();
			});
		} else if (_type == 0 && restartLimit <= restartTimes) {//被淘汰了
			totalScore = perfectClick * 10 + goodClick * 6 + poorClick * 4;
			ShowShareResultPanel ();

		} else if (_type == 1) {
			overTitleText.text = "游戏暂停";
			overGoOnBtnTrans.gameObject.SetActive (true);
			overScoreText.gameObject.SetActive (false);
			overStarParentTrans.gameObject.SetActive (false);
			overReviveBtnTrans.gameObject.SetActive (false);
			overRestartBtnTrans.gameObject.SetActive (true);
		}
	}
	/// <summary>
	/// Posts the score to the ranking endpoint, then opens the share panel. The panel shows the
	/// server's rank data when the reply reports error 0, and zeros otherwise. Closing it restarts
	/// the level.
	/// </summary>
	private void ShowShareResultPanel(){
		overPanel.SetActive (false);
		overReviveBtnTrans.gameObject.SetActive (false);
		Dictionary<string, string> urlParams = new Dictionary<string, string> ();
		urlParams.Add ("pid", gameId);
		urlParams.Add ("god", Singleton<UserHelper>.Instance.UID);
		urlParams.Add ("score", totalScore.ToString());
		urlParams.Add ("id", gameLevel.ToString ());
		// An unlock is requested only when nextGameLevelLock is 1 and the speed has risen above
		// the base, which happens once a lap is finished.
		if (currentTimeScaleN > timeScaleN && nextGameLevelLock == 1) {
			urlParams.Add ("is_unlock", "1");
		}
		PanelManager.Instance.ShowPanle(UIName.ToastPanel, transform.Find ("Canvas").gameObject, 1);
		APIRequest.Create(string.Empty).Send(HTTPMethods.Post, "ranking/set_info/", urlParams, (apiRequest, isSuccess, responseText) => {
			PanelManager.Instance.ClosePanel(UIName.ToastPanel);
			//解锁新关卡
			if (urlParams.ContainsKey ("is_unlock")) {
				PanelManager.Instance.ShowPanle (UIName.ToastPanel, this.transform.Find ("Canvas").gameObject, 0, "您解锁了新关卡");
			}
			if (isSuccess) {
				JSONNode data = JSON.Parse (responseText);
				if (data ["error"].AsInt == 0) {
					PanelManager.Instance.ShowPanleWithAnim (
						UIName.GameSharePanel,
						this.transform.Find ("Canvas/sharePanelParent").gameObject,
						gameName,
						totalScore,
						data ["score_location"].AsInt,
						data ["score"].AsInt,
						data ["score_max"].AsInt,
						data ["qr_code"].ToStr (),
						new System.Action(() => {
							PanelManager.Instance.ClosePanel (UIName.GameSharePanel);
							this.OnRestartClick ();
						})
					);
				} else {
					PanelManager.Instance.ShowPanle (UIName.GameSharePanel,
						this.transform.Find ("Canvas/sharePanelParent").gameObject,
						gameName,
						totalScore,
						0,
						0,
						0,
						string.Empty,
						new System.Action(this.OnRestartClick)
					);
				}

			} else {
				PanelManager.Instance.ShowPanle (UIName.GameSharePanel,
					this.transform.Find ("Canvas/sharePanelParent").gameObject,
					gameName,
					totalScore,
					0,
					0,
					0,
					string.Empty,
					new System.Action(this.OnRestartClick)
				);
			}
		}, null);
	}
	/// <summary>
	/// 重置星级
	/// </summary>
	/// <returns>The star.</returns>
	float ResetStar()
	{
		// Counts up to three stars and reveals them in turn. Each shrinks from five times its size
		// and fades in 0.5 s after the one before. The return value is the total delay, for
		// example 1.0 for two stars.
		float delayTime = 0f;
		int starNum = 0;
		if (perfectClick >= perfectLimit) {
			starNum++;
		}
		if (complete >= 1) {
			starNum++;
		}
		if (restartTimes <= restartLimit) {
			starNum++;
		}
		for(var i = 0;i < 3;i ++){
			var starTrans =  overStarParentTrans.GetChild (i).GetChild(0);
			var tempColor = starTrans.GetComponent<Image>().color;
			var starIconTrans = starTrans.GetComponent<RectTransform>();
			starIconTrans.DOComplete();
			starIconTrans.gameObject.SetActive (true);
			if(i < starNum){
				starTrans.GetComponent<Image>().color = new Color (tempColor.r,tempColor.g,tempColor.b,0);
				starIconTrans.localScale = Vector3.one * 5;
				starIconTrans.DOScale (Vector3.one, 0.5f).SetAutoKill ();
				starTrans.GetComponent<Image> ().DOFade (1, 0.5f).SetDelay (delayTime).SetAutoKill();
				delayTime += 0.5f;
			}else{
				
				starIconTrans.gameObject.SetActive (false);
			}
		}
		return delayTime;
	}
	bool IsTouchedUI()
	{
		// On mobile, checks whether the first touch is over a UI element; elsewhere, checks the
		// mouse pointer.
		bool isTouchUI = false;
		if(Application.isMobilePlatform){
			if(Input.touchCount > 0 ){
				if(UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId)){
					isTouchUI = true;
				}
			}
		}else{
			if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject ()) {
				isTouchUI = true;
			}
		}
		return isTouchUI;
	}

}
