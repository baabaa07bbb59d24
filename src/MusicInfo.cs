/*
 * Holds song, chart, stage and event data, and reads song rows from the MusicList text resource.
 * Each lookup reloads and splits the whole resource, trims each line, and takes the first row
 * whose first column equals the id; both loads return observables that give one value and complete
 * at once.
 */
using System.Linq;
using UniRx;
using UnityEngine;

namespace Zalriro {
	/// <summary>
	/// 楽曲共通の情報
	/// </summary>
	public class MusicInfo {
		public string Id;
		public string Name;
		public string ArtistName;
	}

	/// <summary>
	/// 難易度別の譜面情報
	/// </summary>
	public class MusicScore {
		public enum Difficulity { Easy, Normal, Hard }
		public int Level;
	}

	/// <summary>
	/// Resources/MusicList の楽曲データ (1行1曲: ID,曲名,アーティスト,各難易度のレベル) を読み込む
	/// </summary>
	public static class MusicInfoLoader {
		static string[] find(string id) {
			// First throws InvalidOperationException when no row has the id.
			return Resources.Load<TextAsset>("MusicList").text.Split('\n').Select(line => line.Trim().Split(',')).First(columns => columns[0] == id);
		}

		public static UniRx.IObservable<MusicInfo> load(string id) {
			var columns = find(id);
			return Observable.Return(new MusicInfo { Id = id, Name = columns[1], ArtistName = columns[2] });
		}

		public static UniRx.IObservable<MusicScore> loadScore(string id, MusicScore.Difficulity difficulty) {
			// Level columns follow the three text columns in enum order: Normal is 3 + 1 = column
			// 4, Hard column 5, so a row with fewer columns throws IndexOutOfRangeException.
			return Observable.Return(new MusicScore { Level = int.Parse(find(id)[3 + (int)difficulty]) });
		}
	}

	/// <summary>
	/// ステージの情報
	/// </summary>
	public class UserStageInfo {
		public enum StageCategory { Normal, Event }
		public StageCategory Category;
	}

	/// <summary>
	/// イベントの情報
	/// </summary>
	public class EventInfo {
		public string[] EventMissionIds;
		public System.DateTime StartAt;
		public System.DateTime EndAt;

		/// <summary>
		/// 開催中か
		/// </summary>
		public bool isNowEvent() {
			var now = System.DateTime.Now;
			// Both ends count as running, and the times compare as local time.
			return StartAt <= now && now <= EndAt;
		}
	}
}
