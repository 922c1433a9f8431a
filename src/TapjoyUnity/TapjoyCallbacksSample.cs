/*
 * Supplies a Tapjoy callback subclass that overrides the Fyber user ID hook, and an internal
 * MonoBehaviour that connects Unity's scene system to UnityDependency. On its first wake,
 * TapjoyUnityInit installs the Android API binding and forwards scene change, load and unload
 * events. It also assigns delegates for the scene count, the active scene, scene lookup by index
 * and JSON serialization, with every scene passed on as a SceneCompat value built by Wrap.
 */
using UnityEngine;
using TapjoyUnity;

namespace TapjoyUnity
{
	public class TapjoyCallbacksSample : TapjoyRuntimeCallbacks
	{
		//Optionally implement this method to provide a publisher-specific user ID.
		public override string GetFyberUserId ()
		{
			return string.Empty;
		}
	}

	namespace Internal
	{
		public sealed class TapjoyUnityInit : MonoBehaviour
		{
			/// <summary>
			/// The flag is static, so this setup runs once per app domain even when several
			/// instances wake or scenes reload, and the event handlers are not subscribed twice.
			/// </summary>
			static bool initialized = false;
			void Awake ()
			{
				if (!initialized) {
					initialized = true;

					ApiBindingAndroid.Install ();

					UnityEngine.SceneManagement.SceneManager.activeSceneChanged += (oldScene, newScene) => {
						UnityDependency.OnActiveSceneChanged (Wrap (oldScene), Wrap (newScene));
					};
					UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) => {
						UnityDependency.OnSceneLoaded (Wrap (scene), (int)mode);
					};
					UnityEngine.SceneManagement.SceneManager.sceneUnloaded += (scene) => {
						UnityDependency.OnSceneUnloaded (Wrap (scene));
					};

					UnityDependency.sceneCount = () => {
						return UnityEngine.SceneManagement.SceneManager.sceneCount;
					};
					UnityDependency.GetActiveScene = () => {
						return Wrap (UnityEngine.SceneManagement.SceneManager.GetActiveScene ());
					};
					UnityDependency.GetSceneAt = (index) => {
						return Wrap (UnityEngine.SceneManagement.SceneManager.GetSceneAt (index));
					};
					UnityDependency.ToJson = UnityEngine.JsonUtility.ToJson;
				}
			}

			static TapjoyUnity.Internal.UnityCompat.SceneCompat Wrap (UnityEngine.SceneManagement.Scene scene)
			{
				return new TapjoyUnity.Internal.UnityCompat.SceneCompat (scene, scene.IsValid (), scene.buildIndex, scene.name, scene.path);
			}
		}
	}
}
