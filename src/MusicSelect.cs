/*
 * Drives a song-select screen: it builds a normal and an event song list, loads the selected
 * song's three difficulty scores and shows its name, artist, level gauges and stamina cost per
 * difficulty. Start must run first, since it creates the lists and the score dictionary that the
 * other methods read, starts the asynchronous info loads and wires up every button. Prev/Next only
 * change SelectedMusicIndex, and a per-frame watcher turns each change into a changeSelectMusic
 * call. OnEnable rebuilds the list whenever the screen is shown again, because the selected stage
 * category may have changed in the meantime.
 */
using System.Linq;
using UnityEngine.UI;
using UniRx;
using UnityEngine;
using Davinci.Unity;
using Davinci.Unity.Utils;

namespace Zalriro {
	public class MusicSelect : UniqueComponent<MusicSelect> {
		[SerializeField] Text MusicName;
		[SerializeField] Text ArtistName;
		[SerializeField] GameObject EventRepertoire;
		[SerializeField] Text Stamina;
		[SerializeField] Button EasyButton;
		[SerializeField] Button NormalButton;
		[SerializeField] Button HardButton;
		[SerializeField] Button RankingButton;
		[SerializeField] GameObject EasyLevelGauge;
		[SerializeField] GameObject NormalLevelGauge;
		[SerializeField] GameObject HardLevelGauge;
		[SerializeField] Sprite LevelOn;
		[SerializeField] Sprite LevelOff;
		[SerializeField] Button PrevButton;
		[SerializeField] Button NextButton;
		[SerializeField] Button FoodSelectButton;
		[SerializeField] Button FeatherToySelectButton;
		[SerializeField] Button BackButton;
		[SerializeField] Text UserName;
		[SerializeField] GameObject[] Baits;
		[SerializeField] GameObject[] FeatherToys;
		[SerializeField] Text EasyNeedStamina;
		[SerializeField] Text NormalNeedStamina;
		[SerializeField] Text HardNeedStamina;
		
		MusicInfo SelectedMusic { get; set; }
		System.Collections.Generic.Dictionary<int, MusicScore> SelectedMusicScores { get; set; }
		System.Collections.Generic.List<MusicInfo> MusicList { get; set; }
		System.Collections.Generic.List<MusicInfo> NormalMusicList { get; set; }
		System.Collections.Generic.List<MusicInfo> EventMusicList { get; set; }
		int SelectedMusicIndex { get; set;}

		/// <summary>
		/// 指定したゲージを難易度に合わせて表示する
		/// </summary>
		void changeMusicLevel(GameObject levelGauge, int difficultyKey) {
			// GetComponentsInChildren also returns an Image on the gauge object itself, and images
			// come back in hierarchy order. For example, a Level of 3 over five images turns the
			// first three LevelOn and the last two LevelOff.
			var images = levelGauge.GetComponentsInChildren<Image>();
			for (int i = 0; i < images.Length; i++) {
				// Keys 0, 1 and 2 hold the Easy, Normal and Hard scores. A key must hold a loaded
				// score before this line reads it.
				images[i].sprite = i < SelectedMusicScores[difficultyKey].Level ? LevelOn : LevelOff;
			}
		}

		/// <summary>
		/// 選択された曲の情報を表示する
		/// </summary>
		void updateMusicInfo() {
			MusicName.text = SelectedMusic.Name;
			ArtistName.text = SelectedMusic.ArtistName;
			// The event badge is shown only while the selected stage belongs to the Event
			// category.
			EventRepertoire.SetActive(gv.Instance.StageSelector.SelectStage.Value.Selection.Category == UserStageInfo.StageCategory.Event);
			changeMusicLevel(EasyLevelGauge, 0);
			changeMusicLevel(NormalLevelGauge, 1);
			changeMusicLevel(HardLevelGauge, 2);
		}
		
		/// <summary>
		/// 必要なスタミナを更新
		/// </summary>
		void updatePlayableMission(string missionId, int difficulty, ref Text needStaminaText, ref Button MissionButton) {
			// Takes the first playable mission that matches both this song id and this difficulty.
			var playableMission = gv.Instance.UserPlayableMission.Where(x => x.MissionId == missionId && x.Difficulty == difficulty).FirstOrDefault();
			if (playableMission != null) {
				MissionButton.gameObject.SetActive(true);
				needStaminaText.text = "x " + playableMission.NeedStamina;
			} else {
				// With no matching mission, that difficulty's button is hidden, so it cannot be
				// started.
				MissionButton.gameObject.SetActive(false);
			}
		}
		
		/// <summary>
		/// 選択された曲を設定する
		/// </summary>
		public void changeSelectMusic(MusicInfo info) {
			// 選択した曲情報を保管
			SelectedMusic = info;
			// 選択した曲の難易度別の情報を取得する
			MusicInfoLoader.loadScore(SelectedMusic.Id, MusicScore.Difficulity.Easy)
				.Do(a => {SelectedMusicScores[0] = a;})
				.SelectMany(_ => MusicInfoLoader.loadScore(SelectedMusic.Id, MusicScore.Difficulity.Normal))
					.Do(a => {SelectedMusicScores[1] = a;})
					.SelectMany(_ => MusicInfoLoader.loadScore(SelectedMusic.Id, MusicScore.Difficulity.Hard))
						.Do(a => {SelectedMusicScores[2] = a;})
						.Subscribe (_ => {
							// Runs once the Hard score has been stored, so by then all three slots
							// hold this song's scores. The loads run one after another through
							// SelectMany, and each Do stores its score before the next load
							// starts.
							updateMusicInfo();
							// A cost is shown as "x " plus NeedStamina, so a cost of 15 reads "x
							// 15".
							updatePlayableMission(info.Id, 0, ref EasyNeedStamina, ref EasyButton);
							updatePlayableMission(info.Id, 1, ref NormalNeedStamina, ref NormalButton);
							updatePlayableMission(info.Id, 2, ref HardNeedStamina, ref HardButton);
						})
						.AddTo(this);
		}
		
		/// <summary>
		/// プレイ開始リクエスト
		/// </summary>
		void requestStartMusic(MusicScore.Difficulity difficulity) {
			// Passes three callbacks to gv.Instance.requestStartMusic. The first recovers stamina
			// with cat food and then starts the game. The second opens the food shop. The third
			// builds and asks a play confirmation.
			gv.Instance.requestStartMusic(SelectedMusic.Id, difficulity, selected => {
				if (selected == MessageBox.Selected.Yes) {
					// プレイ開始通信
					NowLoading.Instance.show();
					// Uses paid cat food when any limited cat-food entry exists and free cat food
					// otherwise. The enum's integer value is what gets sent to the server.
					gv.ItemType type = gv.Instance.LimitedCatFoodInfo.Count > 0 ? gv.ItemType.PaidCatFood : gv.ItemType.FreeCatFood;
					WebAPI.recoverStamina((int)type)
						.Subscribe(response => {
							// Applies the server's stamina result and records the song id before
							// the scene switches to the game.
							gv.Instance.recoverStamina(response);
							gv.Instance.CurrentMusicId = SelectedMusic.Id;
							NowLoading.Instance.hide();
							SceneCoordinator.Instance.toGame();
						}, e => {
							ErrorHelper.defaultTitleBackError(e);
						})
						.AddTo(this);
				}
			}, selected => {
				if (selected == MessageBox.Selected.Yes) {
					// SHOPページへ
					MenuController.Instance.toFoodShop();
				}
			}, () => {
				// メッセージ
				string[] difficultyName = {"い〜じ〜","の〜まる","は〜ど"};
				// The item ids are cast into gv.BaitType. getItemName returns empty for None, so
				// the message falls back to its "not selected" wording.
				string baitName = getItemName((gv.BaitType)gv.Instance.ItemSelector.SelectCatmint.Value.Id);
				string toyName = getItemName((gv.BaitType)gv.Instance.ItemSelector.SelectFeatherToy.Value.Id);
				// イベント曲以外かつまたたびがイベントのものであった場合
				string eventItemCheck = gv.Instance.ItemSelector.SelectCatmint.Value.Id == (int)gv.BaitType.Event && gv.Instance.StageSelector.SelectStage.Value.Selection.Category != UserStageInfo.StageCategory.Event ? "<color=red>\n\n※無効なあいてむを選択しています\nあいてむは使用されずに\nゲームが開始されます</color>" : string.Empty;
				// difficultyName is indexed by the difficulty's integer value, which relies on
				// Easy, Normal and Hard being 0, 1 and 2. eventItemCheck adds a red warning only
				// when an event catmint is chosen for a stage outside the Event category.
				string message = string.Format("\n<color=yellow>{0} ({1})</color>\nを\n{2}\n{3}\nでプレイする？{4}", SelectedMusic.Name, difficultyName[(int)difficulity], !string.IsNullOrEmpty(baitName) ? baitName : "またたび選択なし", !string.IsNullOrEmpty(toyName) ? toyName : "ねこじゃらし選択なし", eventItemCheck);
				// On Yes, the click guard goes up before the scene change so that no further taps
				// are handled during the switch.
				MessageBox.Instance.yesNo("かくにん", message, selected => {
					if (selected == MessageBox.Selected.Yes) {
						// 音楽再生開始
						CommonUI.Instance.enableClickGuard();
						gv.Instance.CurrentMusicId = SelectedMusic.Id;
						SceneCoordinator.Instance.toGame();
					}
				});
			});
		}
		
		/// <summary>
		/// またたび、ねこじゃらしの名前を取得する
		/// </summary>
		string getItemName(gv.BaitType type) {
			// Catmint and feather-toy values share one enum, so a single switch builds the colored
			// label for both.
			switch (type) {
				case gv.BaitType.None:
					return string.Empty;
				case gv.BaitType.Free:
					return "<color=yellow>ふつうのまたたび (10個)</color>";
				case gv.BaitType.Event:
					return "<color=cyan>イベントまたたび (10個)</color>";
				case gv.BaitType.Purchase:
					return "<color=red>プレミアムまたたび (10個)</color>";
				case gv.BaitType.Normal_Feather_Toy:
					return "<color=yellow>ふつうのねこじゃらし</color>";
				case gv.BaitType.Great_Feather_Toy:
					return "<color=cyan>すごいねこじゃらし</color>";
				case gv.BaitType.Premium_Feather_Toy:
					return "<color=red>プレミアムねこじゃらし</color>";
			}
			// Any value not listed above yields an empty string, the same as None.
			return string.Empty;
		}
		

		/// <summary>
		/// 楽曲共通単体情報の非同期ロード
		/// </summary>
		UniRx.IObservable<UniRx.Unit> loadMusicInfoAsObservable(System.Collections.Generic.List<MusicInfo> list, string id) {
			// Appends the loaded info when it arrives, so the list order follows arrival order
			// rather than the order of the ids.
			return MusicInfoLoader.load(id).Do(a => list.Add(a)).AsUnitObservable();
		}

		/// <summary>
		/// 選択したステージ情報に合わせて選択曲情報を変更
		/// </summary>
		void changeShowMusic() {
			// Cases other than Normal and Event leave MusicList empty and the selection unchanged.
			MusicList.Clear();
			switch(gv.Instance.StageSelector.SelectStage.Value.Selection.Category) {
				case UserStageInfo.StageCategory.Normal:
				// Takes a copy, so later navigation never changes the source list. The Normal case
				// keeps the current index.
				MusicList = NormalMusicList.ToList();
					changeSelectMusic(MusicList[SelectedMusicIndex]);				
				break;
				case UserStageInfo.StageCategory.Event:
					// The event list can be a different length, so the index restarts at 0.
					SelectedMusicIndex = 0;
					MusicList = EventMusicList.ToList();
					changeSelectMusic(MusicList[SelectedMusicIndex]);
				break;
			}
		}

		void OnEnable() {
			// MusicList is null until Start runs, and OnEnable fires before Start on first
			// activation, so the first call is skipped here.
			if (MusicList != null) { changeShowMusic(); }
		}

		void Start() {
			// The three pre-seeded score keys match the 0, 1 and 2 indexes used by
			// changeSelectMusic and changeMusicLevel.
			SelectedMusicIndex = 0;
			MusicList = new System.Collections.Generic.List<MusicInfo>();
			NormalMusicList = new System.Collections.Generic.List<MusicInfo>();
			EventMusicList = new System.Collections.Generic.List<MusicInfo>();
			SelectedMusicScores = new System.Collections.Generic.Dictionary<int, MusicScore>();
			SelectedMusicScores.Add(0, null);
			SelectedMusicScores.Add(1, null);
			SelectedMusicScores.Add(2, null);
			
			UserName.text = gv.Instance.My.Name;
			
			// アイテム選択内容からアイテム情報反映
			gv.Instance.ItemSelector.SelectCatmint
				.Subscribe(x => {
					foreach (var it in Baits) {
						// A bait object is active only when its name equals the enum name of the
						// selected id; an id of Free shows only the object named "Free".
						it.SetActive(it.name == ((gv.BaitType)x.Id).ToString());
					}
				})
				.AddTo(this);
			
			gv.Instance.ItemSelector.SelectFeatherToy
				.Subscribe(x => {
					foreach (var it in FeatherToys) {
						// The same name matching applies to the feather-toy objects.
						it.SetActive(it.name == ((gv.BaitType)x.Id).ToString());
					}
				})
				.AddTo(this);
			
			// 選択したステージ内容によって表示する楽曲情報リストを作成
			var eventInfo = gv.Instance.EventInfoList.FirstOrDefault(info  => info.isNowEvent());
			// Stays an empty array when no event is running, so Except removes nothing below.
			string[] eventMusicIds = new string[] {};
			if(eventInfo != null) {
				eventMusicIds = eventInfo.EventMissionIds;
				// イベント曲の情報を取得
				UniRx.Observable.WhenAll(eventMusicIds.Select(id => loadMusicInfoAsObservable(EventMusicList, id)))
					.Subscribe(_ => { })
					.AddTo(this);
			}
			
			// Normal songs are the distinct mission ids of the playable missions, minus the event
			// song ids, sorted with the default string comparer.
			var normalMusicIds = gv.Instance.UserPlayableMission
				.Select(x => x.MissionId)
				.Distinct()
				// イベント曲以外を抽出
				.Except(eventMusicIds)
				.OrderBy(x => x);
			
			// 通常楽曲の情報を取得
			UniRx.Observable.WhenAll(normalMusicIds.Select(id => loadMusicInfoAsObservable(NormalMusicList, id)))
					.Subscribe(_ => { })
					.AddTo(this);

			// Builds the list for the current stage, then selects the first entry of the list that
			// matches the category.
			changeShowMusic();
			if(gv.Instance.StageSelector.SelectStage.Value.Selection.Category == UserStageInfo.StageCategory.Event) {
				changeSelectMusic(EventMusicList.FirstOrDefault());
			} else {
				changeSelectMusic(MusicList.FirstOrDefault());
			}

			// 選択出来る曲番号が更新される毎に表示する曲情報を変更
			this.ObserveEveryValueChanged(x => x.SelectedMusicIndex)
				.Subscribe(a => {
					// ObserveEveryValueChanged checks the index every frame, so a Prev or Next
					// press reloads the song here on the next frame.
					changeSelectMusic(MusicList[a]);
				})
				.AddTo(this);
			
			// 表示できるスタミナを更新
			this.ObserveEveryValueChanged(x => gv.Instance.My.Stamina)
				.Subscribe(a => {
					// Stamina is polled every frame; 42 displays as "x42".
					Stamina.text = "x" + a;
				})
				.AddTo(this);
			// 簡単ボタン
			EasyButton.onClickAndSoundPlayAsObservable("Button")
				.Subscribe(_ => {
					requestStartMusic(MusicScore.Difficulity.Easy);
				})
				.AddTo(this);
			// 普通ボタン
			NormalButton.onClickAndSoundPlayAsObservable("Button")
				.Subscribe(_ => {
					requestStartMusic(MusicScore.Difficulity.Normal);
				})
				.AddTo(this);
			// 難しいボタン
			HardButton.onClickAndSoundPlayAsObservable("Button")
				.Subscribe(_ => {
					requestStartMusic(MusicScore.Difficulity.Hard);
				})
				.AddTo(this);
			// ランキングボタン
			RankingButton.onClickAndSoundPlayAsObservable("Button")
				.Subscribe(_ => {
					// The ranking screen gets the selected song through CurrentMusicId.
					gv.Instance.CurrentMusicId = SelectedMusic.Id;
					MenuController.Instance.toRanking();
				})
				.AddTo(this);
			// 前に戻るボタン
			PrevButton.onClickAndSoundPlayAsObservable("Cursor")
				.Subscribe(_ => {
					// Wraps to the last song: with five songs, index 0 minus 1 gives -1, which
					// becomes 4.
					if (--SelectedMusicIndex < 0) {
						SelectedMusicIndex = MusicList.Count - 1;
					}
				})
				.AddTo(this);
			// 次に進むボタン
			NextButton.onClickAndSoundPlayAsObservable("Cursor")
				.Subscribe(_ => {
					// Wraps to the first song: with five songs, 4 plus 1 gives 5, which exceeds 4
					// and becomes 0.
					if (++SelectedMusicIndex > MusicList.Count - 1) {
						SelectedMusicIndex = 0;
					}
				})
				.AddTo(this);
			// またたび選択
			FoodSelectButton.onClickAndSoundPlayAsObservable("Button")
				.Subscribe(_ => {
					MenuController.Instance.openBaitSelectPopup();
				})
				.AddTo(this);
			// ねこじゃらし選択
			FeatherToySelectButton.onClickAndSoundPlayAsObservable("Button")
				.Subscribe(_ => {
					MenuController.Instance.openFeatherSelectPopup();
				})
				.AddTo(this);
			// 戻るボタン
			BackButton.onClickAndSoundPlayAsObservable("Cancel")
				.Subscribe(_ => {
					MenuController.Instance.popActiveMenu();
				})
				.AddTo(this);
		}

	}
}
