/*
 * Keeps stacks of additively loaded scenes and their parameters, so sub-scenes can open on top of
 * a parent and later be popped. Open with a query string parses it into a dictionary and calls
 * Open with a dictionary. That overload checks the scene is in the build, disables the parent's
 * AudioListener and EventSystem, pushes the parameters and starts an async load coroutine. When
 * Unity raises sceneLoaded, the handler hides the parent's root objects, pushes the new scene and
 * makes it active. BackScene reverses this, re-enabling the parent and unloading the child. Init
 * must run first so the sceneLoaded handler is attached.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class AISceneManager : UnitySingleton<AISceneManager>
{
    /// <summary>
    /// One dictionary is pushed per successful Open and popped per BackScene; the top is what
    /// GetParams reads.
    /// </summary>
    private Stack<Dictionary<string, string>> _sceneParamsStack;
    /// <summary>
    /// Filled only by the sceneLoaded handler, so every scene loaded after Init is pushed,
    /// whichever method loaded it, while parameters are pushed only by Open.
    /// </summary>
    private Stack<Scene> _loadedSceneStack;

    public AISceneManager()
    {
        _loadedSceneStack = new Stack<Scene>();
        _sceneParamsStack = new Stack<Dictionary<string, string>>();
        _currentParamsDict = new Dictionary<string, string>();
    }

    /// <summary>
    /// With an empty stack this falls back to _currentParamsDict. That is the constructor's empty
    /// dictionary until the first Open, and afterwards the dictionary of the latest Open, even
    /// after BackScene popped it.
    /// </summary>
    public Dictionary<string, string> currentParamsDict
    {
        get
        {
            if (_sceneParamsStack.Count > 0)
            {
                return _sceneParamsStack.Peek();
            }
            return _currentParamsDict;
        }
    }

    private GameObject loadingPanel = null;

    private Dictionary<string, string> _currentParamsDict;
    private Scene _initScene;
	private Scene _lastScene;
    private Scene _currentScene;
    
	
	public void Init(){
		_initScene = SceneManager.GetActiveScene ();
        SceneManager.sceneLoaded += SceneManager_sceneLoaded;
	}


   /** 
    * 打开一个场景
    * @param sceneName 场景名字
    * @param 参数url 
    */
	public void Open(string sceneName,string paramsUrl = null){
        Dictionary<string, string> paramDict = new Dictionary<string, string>();
        if (!string.IsNullOrEmpty(paramsUrl))
        {
			// Each match captures a word-character key and a value running up to the next '&'; for
			// example "id=7&mode=x" yields id→"7" and mode→"x". Pairs without '=' produce no
			// match, and a repeated key makes Add throw ArgumentException.
			Regex re = new Regex(@"(^|&)?(\w+)=([^&]+)(&|$)?", RegexOptions.IgnoreCase);
            MatchCollection mc = re.Matches(paramsUrl);
            foreach (Match m in mc)
            {
                paramDict.Add(m.Result("$2"), m.Result("$3"));
            }
        }
        Open(sceneName, paramDict);
    }

    public void Open(string sceneName, Dictionary<string, string> paramsDict)
    {
		Debug.Log ("Open Scene : "+sceneName);
        // A result of -1 means the name is not in the build settings; that case is only logged.
        int index = SceneUtility.GetBuildIndexByScenePath(sceneName);
        if (index != -1)
        {
			// If the newest scene is not fully loaded yet, the request is dropped before anything
			// is pushed or disabled.
			if (!getLastScene().isLoaded){
				return;
			}
			// 不能重复加载根场景
			if ("BITPlayer" == getLastScene().name && sceneName ==  "BITPlayer")
            {
                return;
            }

            // Remembered so the sceneLoaded handler knows which parent to hide once the child has
            // finished loading.
            _lastScene = getLastScene();
            _currentParamsDict = paramsDict;
			
			/// 禁用父场景
			DisableSceneSystem(_lastScene);
            // Pushed before loading starts, so objects in the new scene can read their parameters
            // through GetParams as soon as they wake.
            _sceneParamsStack.Push(_currentParamsDict);

            /// 异步加载
            StartCoroutine(LoadSceneAsyncCoroutine(sceneName, _lastScene));
  
        }
        else
        {
			Debug.LogError ("Don't build this scene : " + sceneName);
        }
    }
	
	public void OpenScene(string sceneName){
		// A single-mode load replaces all open scenes without touching either stack, though the
		// sceneLoaded handler still pushes the new scene.
		SceneManager.LoadScene (sceneName);
	}
	
	public void BackScene(){
		// The bottom scene is never popped; at least two loaded scenes are needed to go back.
		if (_loadedSceneStack.Count > 1 ) {

			Scene currentScene = _loadedSceneStack.Pop();
			Scene lastScene = _loadedSceneStack.Peek();
			// Guarded because scenes loaded outside Open push a scene but no parameters, so the
			// two stacks can differ in size.
			if (_sceneParamsStack.Count > 0) _sceneParamsStack.Pop();
            if (lastScene.name.Equals("MainUIScene"))
            {
                ScreenResolution.resetRealRatio();
            }

            // The parent becomes the active scene before the child is unloaded, so the child is no
            // longer active when it is removed.
            SceneManager.SetActiveScene (lastScene);
            SceneManager.UnloadScene (currentScene);

            if (lastScene.IsValid()){
				EnableScene(lastScene);
			}else{
				Debug.Log(lastScene.name + " is not valid Scene !!!!!!!!");
			}

			
			// LoadResourceScene is passed through: landing on it switches to landscape and
			// immediately pops once more. The recursion stops when fewer than two scenes remain.
			if (lastScene.name.Equals("LoadResourceScene")){
                ScreenResolution.setOrientation(ScreenOrientation.LandscapeLeft, true);
                BackScene();
            }
            // Runs after every pop, so a pass through LoadResourceScene runs it twice.
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }
    }

    /** 
     * 获取当前参数列表
     */
    public string GetParams(string key)
    {
        string value;
        // Returns null when the key is absent from the top parameter dictionary.
        if (currentParamsDict.TryGetValue(key, out value))
        {
            return value;
        }
        return null;
    }

	
	/// <summary>
    /// ////////////////////
	///     工具方法
    /// </summary>
    /// <returns>The scene async coroutine.</returns>
    /// <param name="sceneName">Scene name.</param>
    /// <param name="lastScene">Last scene.</param>
    private IEnumerator LoadSceneAsyncCoroutine(string sceneName, Scene lastScene)
    {
		AsyncOperation asyncOp = SceneManager.LoadSceneAsync( sceneName, LoadSceneMode.Additive);
		// With activation held off, Unity stops progress at 0.9 until allowSceneActivation becomes
		// true.
		asyncOp.allowSceneActivation = false;
		

		// With "loading" the image stays for at least 0.5 s. Without it minTime starts at 0, which
		// still satisfies minTime >= 0, so the loop waits at least one frame.
		float minTime = 0f;
        if (_currentParamsDict.ContainsKey("loading"))
        {
            LoadIngImg.instance.Show();
            minTime = 0.5f;
        }
		// The loop exits only when loading has reached 0.9 and the minimum time has run out.
		while(asyncOp.progress < 0.9f || minTime >= 0f ){
			yield return new WaitForEndOfFrame();
			minTime -= Time.deltaTime;
            if (_currentParamsDict.ContainsKey("loading")){
                // Loading fills 70% of the bar and elapsed time 30%. For example, progress 0.45
                // with minTime 0.25 gives 0.5·0.7 + 0.5·0.3 = 0.5.
                LoadIngImg.instance.SetProgress(asyncOp.progress / 0.9f  * 0.7f + (0.5f - minTime) / 0.5f * 0.3f);
            }
		}

        if (_currentParamsDict.ContainsKey("loading"))
        {
            LoadIngImg.instance.Hide();
        }
        // Letting activation proceed finishes the load, which is what raises sceneLoaded.
        asyncOp.allowSceneActivation = true;
        yield return new WaitForEndOfFrame();
		Debug.Log ("LoadSceneAsyncCoroutine " + sceneName + " isDone");
    }
    
    
    
    private void SceneManager_sceneLoaded(Scene scene, LoadSceneMode mode){
		// The parent is hidden only now, so it stays visible behind the loading image until the
		// child is ready; invalid scenes are skipped inside DisableScene.
		DisableScene(_lastScene);
        _currentScene = scene; 
        _loadedSceneStack.Push(scene);
		// Making the new scene active sends objects created at runtime into it rather than into
		// the parent.
		SceneManager.SetActiveScene (scene);
		Debug.Log ("SceneManager_sceneLoaded [" + scene.name + "] Loaded. ");
    }

    /// <summary>
    /// Disables the scene system.  禁用子场景的AudioListener和 EventSystem ,防止出现子场景的 GameObject 不可用，父场景关闭之后系统不能运行。 这是 在子场景 的 生命周期之中的。
    /// </summary>
    /// <param name="scene">Scene.</param>
    void DisableSceneSystem(Scene scene)
    {
		// Only components on root objects are switched off; the same components on child objects
		// stay enabled.
		GameObject[] parentObjects = scene.GetRootGameObjects();
        foreach (var item in parentObjects)
        {
            var audioListener = item.GetComponent<AudioListener>();
            if (audioListener != null){
				audioListener.enabled = false;
			}

            var eventSystem = item.GetComponent<EventSystem>();
            if (eventSystem != null)
            {
                eventSystem.enabled = false;
            }
        }
    }
    
    private void DisableScene(Scene scene)
    {
        //父场景没有加载完 systems 没有初始化成功 此时父场景无效
        if (!scene.IsValid()) {
            return; 
        }

        GameObject[] parentObjects = scene.GetRootGameObjects();
		foreach(var item in parentObjects){
            item.SetActive(false);
		}
        Debug.Log("=================DisableScene " + scene.name);
    }


    /// <summary>
    /// Reverses both DisableSceneSystem and DisableScene: it reactivates each root object and
    /// re-enables root-level AudioListener and EventSystem components.
    /// </summary>
    private void EnableScene(Scene scene)
    {
		GameObject[] rootObjects = scene.GetRootGameObjects();
        
		foreach(var item in rootObjects){
            item.SetActive(true);
			
			var audioListener = item.GetComponent<AudioListener>();
			if (audioListener != null){
				audioListener.enabled = true;
			}
			
            var eventSystem = item.GetComponent<EventSystem>();
            if (eventSystem != null)
            {
                eventSystem.enabled = true;
            }
		}

        Debug.Log("=================EnableScene " + scene.name);
    }

	private Scene getLastScene(){
		// Unity appends loaded scenes, so the highest index is the most recently added scene.
		return SceneManager.GetSceneAt(SceneManager.sceneCount - 1);
    }
}
