/*
 * Sends the typed name to the server, applies the response and moves to the main menu; empty input
 * is refused locally.
 */
using UnityEngine;
using UnityEngine.UI;
using Cmd;
using UniRx;
using Davinci.Unity;
using Davinci.Unity.Utils;

namespace Zalriro {
	public class NameEntry : MyMonoBehaviour {
		[SerializeField] Button NameInputOk;
		[SerializeField] InputField NameInputField;
		
		void Start() {			
			NameInputOk.OnClickAsObservable()
				.Subscribe(_ => {
					changeName();
				})
				.AddTo(this);
		}
		
		/// <summary>
		/// 名前変更要求
		/// </summary>
		void changeName() {
			// Only an exactly empty string is refused here; whitespace is sent on to the server.
			if (NameInputField.text == string.Empty) {
				MessageBox.Instance.show("エラー", "使用できないなまえだよ");
				return;
			}
			NowLoading.Instance.show();
			// Disabling the button blocks repeat sends while the request is pending; the error
			// path turns it back on.
			NameInputOk.enabled = false;
			WebAPI.editUserName(NameInputField.text)
				.Subscribe(response => {
					gv.Instance.editUserName(response);
					NowLoading.Instance.hide();
					SceneCoordinator.Instance.toMainMenu();
				}, e => {
					NameInputOk.enabled = true;
					ErrorHelper.defaultError(e);
				})
				.AddTo(this);
		}
	}
}
