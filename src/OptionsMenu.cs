/*
 * Wires each options button to a MenuController screen change, to a credits dialog showing the
 * inspector-edited Credit text, or to popping the active menu.
 */
using UnityEngine;
using UnityEngine.UI;
using Stores;
using UniRx;
using Davinci.Unity;
using Davinci.Unity.Utils;

namespace Zalriro {
	public class OptionsMenu : MyMonoBehaviour {
		[SerializeField] Button SettingsButton;
		[SerializeField] Button HelpButton;
		[SerializeField] Button CreditButton;
		// クレジット表示用の編集テキスト
		[SerializeField] [Multiline] string Credit;
		[SerializeField] Button SCTButton;
		[SerializeField] Button InputCode;
		[SerializeField] Button BackButton;

		void Start() {
			// 設定ボタン
			SettingsButton.onClickAndSoundPlayAsObservable("Button")
				.Subscribe(_ => {
					MenuController.Instance.toSettings();
				})
				.AddTo(this);
			// ヘルプボタン
			HelpButton.onClickAndSoundPlayAsObservable("Button")
				.Subscribe(_ => {
					MenuController.Instance.toHelp();
				})
				.AddTo(this);
			// クレジットボタン
			CreditButton.onClickAndSoundPlayAsObservable("Button")
				.Subscribe(_ => {
					// Shows the multiline Credit string as set in the inspector.
					MessageBox.Instance.confirm("クレジット", Credit);
				})
				.AddTo(this);
			// 特定商取引法に基づく表記
			SCTButton.onClickAndSoundPlayAsObservable("Button")
				.Subscribe(_ => {
					MenuController.Instance.toSCT();
				})
				.AddTo(this);
			// シリアルコード入力
			InputCode.onClickAndSoundPlayAsObservable("Button")
				.Subscribe(_ => {
					MenuController.Instance.toInputSerialCode();
				})
				.AddTo(this);
			// 戻るボタン
			BackButton.onClickAndSoundPlayAsObservable("Cancel")
				.Subscribe(_ => {
					// Back passes "Cancel" where every other button here passes "Button".
					MenuController.Instance.popActiveMenu();
				})
				.AddTo(this);
		}
	}
}
