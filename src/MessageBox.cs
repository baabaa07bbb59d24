/*
 * Shows one message with either an OK button or Yes and No buttons, and hands the chosen answer to
 * a callback. Start subscribes each button to close, which hides the box and then calls the
 * callback stored by the latest open. Each open replaces the pending callback, so an earlier
 * unanswered one is dropped.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Davinci.Unity;

namespace Zalriro {
	/// <summary>
	/// メッセージウィンドウ。ボタンが押されると閉じて、選択結果を渡す
	/// </summary>
	public class MessageBox : UniqueComponent<MessageBox> {
		public enum Selected { Yes, No }
		[SerializeField] Text Title;
		[SerializeField] Text Message;
		[SerializeField] Button OkButton;
		[SerializeField] Button YesButton;
		[SerializeField] Button NoButton;

		Action<Selected> onSelected;

		void Start() {
			// OK reports Yes, so a callback given to show receives Selected.Yes.
			OkButton.OnClickAsObservable().Subscribe(_ => close(Selected.Yes)).AddTo(this);
			YesButton.OnClickAsObservable().Subscribe(_ => close(Selected.Yes)).AddTo(this);
			NoButton.OnClickAsObservable().Subscribe(_ => close(Selected.No)).AddTo(this);
		}

		/// <summary>
		/// OKボタンのメッセージを表示する
		/// </summary>
		public void show(string title, string message, Action<Selected> selected = null) {
			open(title, message, false, selected);
		}

		/// <summary>
		/// OKボタンの確認メッセージを表示する
		/// </summary>
		public void confirm(string title, string message) {
			open(title, message, false, null);
		}

		/// <summary>
		/// はい・いいえのメッセージを表示する
		/// </summary>
		public void yesNo(string title, string message, Action<Selected> selected) {
			open(title, message, true, selected);
		}

		void open(string title, string message, bool yesNo, Action<Selected> selected) {
			Title.text = title;
			Message.text = message;
			onSelected = selected;
			OkButton.gameObject.SetActive(!yesNo);
			YesButton.gameObject.SetActive(yesNo);
			NoButton.gameObject.SetActive(yesNo);
			gameObject.SetActive(true);
		}

		void close(Selected selected) {
			// Hiding before the callback lets that callback reopen the box, for example with
			// another yesNo, without the new box being hidden again.
			gameObject.SetActive(false);
			onSelected?.Invoke(selected);
		}
	}
}
