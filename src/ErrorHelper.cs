/*
 * Reports a failed request by hiding the loading overlay and showing the exception's message in an
 * OK box; the title-back variant also loads the Title scene once that box is closed.
 */
using System;

namespace Zalriro {
	/// <summary>
	/// 通信エラーの表示
	/// </summary>
	public static class ErrorHelper {
		/// <summary>
		/// ローディングを隠してエラーを表示する
		/// </summary>
		public static void defaultError(Exception e, Action<MessageBox.Selected> closed = null) {
			NowLoading.Instance.hide();
			MessageBox.Instance.show("エラー", e.Message, closed);
		}

		/// <summary>
		/// エラーを表示し、閉じたらタイトルへ戻る
		/// </summary>
		public static void defaultTitleBackError(Exception e) {
			defaultError(e, _ => SceneCoordinator.Instance.toTitle());
		}
	}
}
