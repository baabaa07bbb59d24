/*
 * Shows or hides the loading overlay by switching its own object active or inactive.
 */
using Davinci.Unity;

namespace Zalriro {
	/// <summary>
	/// 通信中のオーバーレイ
	/// </summary>
	public class NowLoading : UniqueComponent<NowLoading> {
		public void show() {
			gameObject.SetActive(true);
		}

		public void hide() {
			gameObject.SetActive(false);
		}
	}
}
