using UnityEngine;
using Davinci.Unity;

namespace Zalriro {
	/// <summary>
	/// 画面共通のUI
	/// </summary>
	public class CommonUI : UniqueComponent<CommonUI> {
		[SerializeField] GameObject ClickGuard;

		/// <summary>
		/// 画面の操作を止める
		/// </summary>
		public void enableClickGuard() {
			ClickGuard.SetActive(true);
		}
	}
}
