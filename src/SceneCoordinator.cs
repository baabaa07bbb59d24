/*
 * Loads the Game, MainMenu or Title scene by name; the class keeps no state of its own.
 */
using UnityEngine.SceneManagement;
using Davinci.Unity;

namespace Zalriro {
	/// <summary>
	/// シーン遷移
	/// </summary>
	public class SceneCoordinator : UniqueComponent<SceneCoordinator> {
		public void toGame() {
			SceneManager.LoadScene("Game");
		}

		public void toMainMenu() {
			SceneManager.LoadScene("MainMenu");
		}

		public void toTitle() {
			SceneManager.LoadScene("Title");
		}
	}
}
