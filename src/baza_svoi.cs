/*
 * Tracks how many money bags each side holds, turns the own side's or enemy side's count into
 * money over time, and draws the HUD and a market window with Unity's immediate-mode GUI.
 * Give_Money adds income from the bag counts into the shared money field, and Moneybag_Enter,
 * callable as an RPC, raises or lowers those counts. OnGUI shows the counts and money and spends
 * money on guns, bombs and mines through the shooting component in player_gun. Main zeroes the
 * counts and stores the screen sizes that OnGUI's layout uses.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class baza_svoi : MonoBehaviour
{
	public int kol_box_svoi;
	public int kol_box_vragi;
	public int money;
	public FPSWalker player;
	public shooting player_gun;
	public bool showmenu;
	/// <summary>
	/// Screen width and height stored in Main; the market window is centred on half of each.
	/// </summary>
	public ushort sw;
	public ushort sh;
	public Texture2D closeBottom;
	public Texture2D bomb;
	public Texture2D mine;
	public int toolbarInt;
	public int toolbarInt2;
	public Texture2D[] toolbarStrings;
	public Texture2D[] HudAmmoIcon;
	public Texture2D cursor;
	public Texture2D HudMoneyBags;
	public Texture2D LifeAndMoney;
	public Texture2D logoImage;
	/// <summary>
	/// Screen height minus 90, set in Main; HUD rows at +60 and +65 sit 30 and 25 pixels above the
	/// bottom edge.
	/// </summary>
	private ushort scrheight;
	public virtual void OnGUI()
	{
		GUI.Label(new Rect(330, 560, 150, 60), logoImage);
		GUI.Label(new Rect(0, 300, 80, 60), HudMoneyBags);
		// Enemy bag count on top and own count below, separated by a blank line.
		GUI.Label(new Rect(50, 305, 90, 60), kol_box_vragi + "\n\n" + kol_box_svoi);
		GUI.Label(new Rect(650, scrheight + 60, 30, 30), HudAmmoIcon[toolbarInt2]);
		GUI.Label(new Rect(0, scrheight + 60, 160, 30), LifeAndMoney);
		if (player != null)
		{
			GUI.Label(new Rect(30, scrheight + 65, 100, 20), player.life + "          " + money);
		}
		if (showmenu)
		{
			GUI.Box(new Rect(sw / 2 - 200, sh / 2 - 150, 400, 320), "________MARKET________");
			toolbarInt = GUI.Toolbar(new Rect(sw / 2 - 150, sh / 2 - 100, 300, 60), toolbarInt, toolbarStrings);
			GUI.Label(new Rect(sw / 2 - 145, sh / 2 - 39, 90, 22), "Damage : 12");
			GUI.Label(new Rect(sw / 2 - 145, sh / 2 - 21, 90, 22), "Shots  : 20");
			GUI.Label(new Rect(sw / 2 - 145, sh / 2 - 3, 90, 22), "Cost   : 0$");
			GUI.Label(new Rect(sw / 2 - 45, sh / 2 - 39, 90, 22), "Damage : 20");
			GUI.Label(new Rect(sw / 2 - 45, sh / 2 - 21, 90, 22), "Shots  : 120");
			GUI.Label(new Rect(sw / 2 - 45, sh / 2 - 3, 90, 22), "Cost   : 500$");
			GUI.Label(new Rect(sw / 2 + 55, sh / 2 - 39, 90, 22), "Damage : 48");
			GUI.Label(new Rect(sw / 2 + 55, sh / 2 - 21, 90, 22), "Shots  : 15");
			GUI.Label(new Rect(sw / 2 + 55, sh / 2 - 3, 90, 22), "Cost   : 1000$");
			// GUI.changed is set after a toolbar click, and the gun id check skips reselecting the
			// gun already held. If money is short, toolbarInt keeps the clicked tab while
			// toolbarInt2, which picks the ammo icon, and the gun stay unchanged.
			if (GUI.changed && player_gun._gun_id != toolbarInt)
			{
				if (toolbarInt == 0)
				{
					player_gun.Buy_gun(toolbarInt);
					toolbarInt2 = toolbarInt;
				}
				if (toolbarInt == 1 && money >= 500)
				{
					money -= 500;
					player_gun.Buy_gun(toolbarInt);
					toolbarInt2 = toolbarInt;
				}
				else
				{
					if (toolbarInt == 2 && money >= 1000)
					{
						money -= 1000;
						player_gun.Buy_gun(toolbarInt);
						toolbarInt2 = toolbarInt;
					}
				}
			}
			// The button is drawn and clicked regardless of funds; money only moves when at least
			// 50 remain.
			if (GUI.Button(new Rect(sw / 2 - 90, sh / 2 + 30, 80, 80), bomb) && money >= 50)
			{
				money -= 50;
				player_gun.count_bomb += 1;
			}
			GUI.Label(new Rect(sw / 2 - 85, sh / 2 + 108, 90, 22), "Count : " + player_gun.count_bomb);
			GUI.Label(new Rect(sw / 2 - 85, sh / 2 + 126, 90, 22), "Cost : 50$");
			if (GUI.Button(new Rect(sw / 2, sh / 2 + 30, 80, 80), mine) && money >= 50)
			{
				money -= 50;
				player_gun.count_min += 1;
			}
			GUI.Label(new Rect(sw / 2 + 5, sh / 2 + 108, 90, 22), "Count : " + player_gun.count_min);
			GUI.Label(new Rect(sw / 2 + 5, sh / 2 + 126, 90, 22), "Cost : 50$");
			if (GUI.Button(new Rect(sw / 2 + 140, sh / 2 - 140, 45, 18), closeBottom))
			{
				showmenu = false;
			}
		}
		// Input.mousePosition counts y from the bottom, so Screen.height minus y converts it to
		// GUI space, and -20 centres the 40x40 texture.
		GUI.Label(new Rect(Input.mousePosition.x - 20, Screen.height - Input.mousePosition.y - 20, 40, 40), cursor);
	}
	/// <summary>
	/// Loops forever, paying before the first wait and rereading the count on each pass, so bag
	/// changes apply at the next tick. Example: 3 own bags add 27 every 3 seconds.
	/// </summary>
	public virtual IEnumerator Give_Money(bool svoi)
	{
		if (svoi)
		{
			while(true)
			{
				money += 9 * kol_box_svoi;
				yield return new WaitForSeconds(3);
			}
		}
		else
		{
			while(true)
			{
				money += 9 * kol_box_vragi;
				yield return new WaitForSeconds(3);
			}
		}
	}
	
	/// <summary>
	/// enter true adds one bag to the given side and false removes one. The unlock fires on any
	/// own-side entry that brings the count to exactly 4.
	/// </summary>
	[RPC]
	public virtual void Moneybag_Enter(bool svoi, bool enter)
	{
		if (enter)
		{
			if (svoi)
			{
				kol_box_svoi += 1;
				PlayerPrefs.SetInt("Collect_moneybag", PlayerPrefs.GetInt("Collect_moneybag", 0) + 1);
				if (kol_box_svoi == 4)
				{
					PlayerPrefs.SetInt("Greed", 1);
					((shooting)player.gun.GetComponent(typeof(shooting))).achiv += "GREED is unlock! ";
				}
			}
			else
			{
				kol_box_vragi += 1;
			}
		}
		else if (svoi)
		{
			kol_box_svoi -= 1;
		}
		else
		{
			kol_box_vragi -= 1;
		}
	}
	public virtual void Main()
	{
		kol_box_svoi = 0;
		kol_box_vragi = 0;
		showmenu = false;
		sw = (ushort)Screen.width;
		sh = (ushort)Screen.height;
		scrheight = (ushort)(Screen.height - 90);
	}
	
}
