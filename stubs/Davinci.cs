// Small replacement for the Davinci.Unity library, which no registry here serves: only the members
// that the scripts call.
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Davinci.Unity {
	public class MyMonoBehaviour : MonoBehaviour { }

	/// A script whose one instance is T.Instance, set in its Awake.
	public class UniqueComponent<T> : MyMonoBehaviour where T : UniqueComponent<T> {
		public static T Instance { get; private set; }
		protected void Awake() { Instance = (T)this; }
	}
}

namespace Davinci.Unity.Utils {
	public static class ButtonExtensions {
		/// The button's clicks, each after the named sound effect plays (no audio device here: the sound's name is logged).
		public static IObservable<Unit> onClickAndSoundPlayAsObservable(this Button button, string soundName) {
			return button.OnClickAsObservable().Do(_ => System.Console.WriteLine("♪ " + soundName));
		}
	}
}
