/*
 * Switches menus as a stack: opening a menu hides the one on top and pushes the new one, and going
 * back pops and hides the top, then shows the one beneath. The two selection popups are only set
 * active, so they never enter the stack, and a back then pops whatever menu lies under them.
 */
using System.Collections.Generic;
using UnityEngine;
using Davinci.Unity;

namespace Zalriro {
	/// <summary>
	/// メニューの切り替え。開いたメニューはスタックに積み、戻ると一つ前のメニューを表示する
	/// </summary>
	public class MenuController : UniqueComponent<MenuController> {
		[SerializeField] GameObject Ranking;
		[SerializeField] GameObject FoodShop;
		[SerializeField] GameObject Settings;
		[SerializeField] GameObject Help;
		[SerializeField] GameObject SCT;
		[SerializeField] GameObject InputSerialCode;
		[SerializeField] GameObject BaitSelectPopup;
		[SerializeField] GameObject FeatherSelectPopup;

		readonly Stack<GameObject> menus = new Stack<GameObject>();

		/// <summary>
		/// メニューを開き、現在のメニューを隠す
		/// </summary>
		public void open(GameObject menu) {
			if (menus.Count > 0) { menus.Peek().SetActive(false); }
			menus.Push(menu);
			menu.SetActive(true);
		}

		/// <summary>
		/// 現在のメニューを閉じ、一つ前のメニューを表示する
		/// </summary>
		public void popActiveMenu() {
			// Stack.Pop throws InvalidOperationException on an empty stack, so each back needs an
			// earlier open.
			menus.Pop().SetActive(false);
			if (menus.Count > 0) { menus.Peek().SetActive(true); }
		}

		public void toRanking() { open(Ranking); }
		public void toFoodShop() { open(FoodShop); }
		public void toSettings() { open(Settings); }
		public void toHelp() { open(Help); }
		public void toSCT() { open(SCT); }
		public void toInputSerialCode() { open(InputSerialCode); }
		public void openBaitSelectPopup() { BaitSelectPopup.SetActive(true); }
		public void openFeatherSelectPopup() { FeatherSelectPopup.SetActive(true); }
	}
}
