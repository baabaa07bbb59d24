/*
 * Keeps the player's data and current choices in one scene object shared by the screens, filled
 * from the user JSON when the scene is built. requestStartMusic chooses, from stamina and food
 * held, whether to start, offer feeding or offer the shop; after the server answers a feed,
 * recoverStamina stores the new stamina and spends one food. The selectors hold the choices as
 * reactive properties so screens can watch them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using Davinci.Unity;

namespace Zalriro {
	/// <summary>
	/// 画面間で共有するプレイヤーの情報と選択内容
	/// </summary>
	public class gv : UniqueComponent<gv> {
		public enum ItemType { FreeCatFood, PaidCatFood }
		/// <summary>
		/// またたびとねこじゃらしのID
		/// </summary>
		public enum BaitType { None, Free, Event, Purchase, Normal_Feather_Toy, Great_Feather_Toy, Premium_Feather_Toy }

		public class UserInfo {
			public string Name;
			public int Stamina;
			public int FreeCatFood;
		}

		public class PlayableMission {
			public string MissionId;
			public int Difficulty;
			public int NeedStamina;
		}

		public UserInfo My = new UserInfo();
		public List<PlayableMission> UserPlayableMission = new List<PlayableMission>();
		public List<EventInfo> EventInfoList = new List<EventInfo>();
		// 期間限定の有料ごはん
		public List<Stores.ItemInfo> LimitedCatFoodInfo = new List<Stores.ItemInfo>();
		public StageSelector StageSelector = new StageSelector();
		public ItemSelector ItemSelector = new ItemSelector();
		public string CurrentMusicId;

		/// <summary>
		/// プレイ開始要求。スタミナが足りれば開始し、足りなければごはんで回復するか、ショップへ行くかを確認する
		/// </summary>
		public void requestStartMusic(string musicId, MusicScore.Difficulity difficulty, Action<MessageBox.Selected> recover, Action<MessageBox.Selected> toShop, Action start) {
			// First throws when no mission has both the song and the difficulty; the difficulty is
			// compared by its enum number, Easy 0, Normal 1, Hard 2.
			var mission = UserPlayableMission.First(x => x.MissionId == musicId && x.Difficulty == (int)difficulty);
			// Equal stamina is enough: 30 stamina against a NeedStamina of 30 starts at once, with
			// no box.
			if (My.Stamina >= mission.NeedStamina) {
				start();
			} else if (My.FreeCatFood > 0 || LimitedCatFoodInfo.Count > 0) {
				MessageBox.Instance.yesNo("スタミナ不足", "ねこにごはんをあげて\nスタミナを回復する？", recover);
			} else {
				MessageBox.Instance.yesNo("スタミナ不足", "ごはんがないよ\nショップへいく？", toShop);
			}
		}

		/// <summary>
		/// スタミナ回復の結果を反映し、使ったごはんを減らす
		/// </summary>
		public void recoverStamina(Cmd.RecoverStaminaResponse response) {
			My.Stamina = response.Stamina;
			// Limited food is spent before free food, first entry first: with one limited entry
			// and 2 free, a feed empties the list and leaves 2 free.
			if (LimitedCatFoodInfo.Count > 0) {
				LimitedCatFoodInfo.RemoveAt(0);
			} else {
				My.FreeCatFood--;
			}
		}

		/// <summary>
		/// ユーザー名変更の結果を反映する
		/// </summary>
		public void editUserName(Cmd.EditUserNameResponse response) {
			My.Name = response.Name;
		}
	}

	/// <summary>
	/// 選択中のステージ
	/// </summary>
	public class StageSelector {
		public class Stage {
			public UserStageInfo Selection;
		}
		public ReactiveProperty<Stage> SelectStage = new ReactiveProperty<Stage>();
	}

	/// <summary>
	/// 選択中のまたたびとねこじゃらし
	/// </summary>
	public class ItemSelector {
		public ReactiveProperty<Stores.ItemInfo> SelectCatmint = new ReactiveProperty<Stores.ItemInfo>();
		public ReactiveProperty<Stores.ItemInfo> SelectFeatherToy = new ReactiveProperty<Stores.ItemInfo>();
	}
}

namespace Stores {
	/// <summary>
	/// 所持しているアイテム
	/// </summary>
	public class ItemInfo {
		public int Id;
	}
}
