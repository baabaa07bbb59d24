/*
 * Posts requests to the game server as JSON and returns each answer as an observable that has
 * already finished. post serializes the request object, sends it to ServerUrl plus the API name,
 * and turns a success body into the response type, or a failure status into an error whose message
 * is the body.
 */
using System;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using UniRx;

namespace Zalriro {
	/// <summary>
	/// ゲームサーバーとの通信。リクエストをJSONで送り、応答を呼び出し元のスレッドでObservableとして返す
	/// </summary>
	public static class WebAPI {
		/// <summary>
		/// ゲームサーバーのアドレス
		/// </summary>
		public static string ServerUrl = "http://localhost:8080/";
		static readonly HttpClient client = new HttpClient();

		/// <summary>
		/// ユーザー名変更
		/// </summary>
		public static UniRx.IObservable<Cmd.EditUserNameResponse> editUserName(string name) {
			return post<Cmd.EditUserNameResponse>("editUserName", new { name });
		}

		/// <summary>
		/// ごはんでスタミナ回復
		/// </summary>
		public static UniRx.IObservable<Cmd.RecoverStaminaResponse> recoverStamina(int itemType) {
			return post<Cmd.RecoverStaminaResponse>("recoverStamina", new { itemType });
		}

		static UniRx.IObservable<T> post<T>(string api, object request) {
			try {
				var content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
				// Send and .Result block the calling thread for the whole round trip, so the
				// observable is built only after the answer is read.
				var response = client.Send(new HttpRequestMessage(HttpMethod.Post, ServerUrl + api) { Content = content });
				var body = response.Content.ReadAsStringAsync().Result;
				// サーバーに断られた場合、応答の本文がエラーメッセージ
				if (!response.IsSuccessStatusCode) {
					return Observable.Throw<T>(new Exception(body));
				}
				return Observable.Return(JsonConvert.DeserializeObject<T>(body));
			} catch (HttpRequestException) {
				return Observable.Throw<T>(new Exception("サーバーにつながりませんでした"));
			}
		}
	}
}

namespace Cmd {
	public class EditUserNameResponse {
		public string Name;
	}

	public class RecoverStaminaResponse {
		public int Stamina;
	}
}
