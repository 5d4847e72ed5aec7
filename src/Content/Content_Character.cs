/*
 * Drives the character customization menu: a scrolling list of entries whose meaning comes from
 * each item's cat and clothId. DoAction builds the list for a view, and OnClothItemSelected either
 * opens a sub-view or previews the entry on the object named PresentationCharacter. The color
 * picker recolors that preview, and paying gold through DoAction("put_on") or finishing a rewarded
 * ad saves it via ProcessClothChange. Saved choices live in System_SimplyData keys such as
 * cloth_shirt or addon_{i}, and show_default reloads the character from them, discarding any
 * unpaid preview. UpdateClothViewColors runs after each change so row highlights match saved and
 * selected state.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Advertisements;

public class Content_Character : IContent {
	public GameObject prefab_clothItem;
	public Scrollbar scrollbar_clothView;
	public Transform clothViewContentTransf;
	public GameObject btn_back;
	public GameObject btn_wear;
	public GameObject btn_buyGold;
	public RectTransform middleBox;
	public Text txt_clothViewTitle;
	/// <summary>
	/// Rows currently shown; AddClothViewItem appends to it and CleanClothView empties it, so it
	/// mirrors the rows spawned under clothViewContentTransf.
	/// </summary>
	List<ClothViewItem> clothItems = new List<ClothViewItem>();
	/// <summary>
	/// Entry being previewed; this is what put_on and the rewarded ad commit, and show_default
	/// resets it to null, so committing from the default view does nothing.
	/// </summary>
	ClothViewItem selectedClothItem = null;
	public Transform clothColorPicker;
	/// <summary>
	/// Color index of the current preview: the saved value when the previewed entry is already
	/// worn, otherwise a random one, or the last picker choice; ProcessClothChange saves it
	/// together with the entry.
	/// </summary>
	int selectedClothColorId = 0;

	/// <summary>
	/// Row background states: selectedColor marks the unsaved preview, activeColor the entry saved
	/// in System_SimplyData, and defColor every other row.
	/// </summary>
	Color selectedColor = new Color(249.0f/255.0f, 188.0f/255.0f, 112.0f/255.0f);
	Color activeColor = new Color(139.0f/255.0f, 199.0f/255.0f, 60.0f/255.0f);
	Color defColor = new Color(168.0f/255.0f, 126.0f/ 255.0f, 75.0f / 255.0f);

	public override void OnShow()
	{
		
	}
	
	public override void OnHide()
	{
		
	}
	
	/// <summary>
	/// Empties the list from the end, so removing by reference never shifts an index still to be
	/// visited; Unity's Destroy removes the row objects at the end of the frame.
	/// </summary>
	public void CleanClothView()
	{
		for(int i=clothItems.Count-1; i>=0; i--)
		{
			ClothViewItem item = clothItems[i];
			clothItems.Remove(item);
			Destroy(item.gameObject);
		}
	}
	
	/// <summary>
	/// Spawns one row from the prefab under the list content and registers it. clothId and cat
	/// together decide what selecting it does: ids below -1 open sub-views, while other ids are
	/// variants within cat.
	/// </summary>
	public ClothViewItem AddClothViewItem(string name, int clothId, string cat)
	{
		GameObject obj = Instantiate(prefab_clothItem);
		// Passing false keeps the prefab's local layout values instead of preserving its world
		// position under the new parent.
		obj.transform.SetParent(clothViewContentTransf.transform, false);
		obj.transform.localScale = Vector3.one;
		obj.active = true;
		ClothViewItem item = obj.GetComponent<ClothViewItem>();
		item.txt_title.text = name;
		// Titles are shown upper-cased, so a generated name like addon_1_4 appears as ADDON_1_4.
		item.txt_title.text = item.txt_title.text.ToUpper();
		item.clothId = clothId;
		item.cat = cat;
		clothItems.Add(item);
		return item;
	}
	
    /// <summary>
    /// Builds the default menu as soon as the component loads.
    /// </summary>
    void Awake () {
		DoAction("show_default");
    }

	/// <summary>
	/// Handles a row tap. Category rows (-6 to -11, or any id below -1) only switch views; other
	/// rows preview their item on PresentationCharacter and record it in selectedClothItem,
	/// choosing a color for it without saving anything. The picker is hidden first and shown again
	/// only for items that support colors.
	/// </summary>
	public void OnClothItemSelected(ClothViewItem item)
	{
		clothColorPicker.gameObject.SetActive(false);
		if(item.clothId == -6) {
			DoAction("show_skins");
			return;
		}
		if(item.clothId == -7) {
			DoAction("show_shirts");
			return;
		}
		if(item.clothId == -8) {
			DoAction("show_shoes");
			return;
		}
		if(item.clothId == -9) {
			DoAction("show_legs");
			return;
		}
		if(item.clothId == -10) {
			DoAction("show_pants");
			return;
		}
		if(item.clothId == -11) {
			DoAction("show_skin_colors");
			return;
		}

		// Generic routing for the default view's addon category rows: an id of -13 with cat
		// addon_1 opens show_addon_1. Ids -6 to -11 are caught above, and -1 (the None rows) falls
		// through to the preview code.
		if(item.clothId < -1) {
			DoAction("show_"+item.cat);
			return;
		}
		
		GameObject chrObj = GameObject.Find("PresentationCharacter");
		// Skins preview and return before the addon and clothes branches; if the character is
		// missing, the row falls through and nothing is previewed.
		if(item.cat == "skins" && chrObj != null) {
			selectedClothItem = item;
			CharacterFullBodySkins cloth = chrObj.GetComponent<CharacterFullBodySkins>();
			cloth.SetSkin(item.clothId);
			UpdateClothViewColors();
			return ;
		}
		
		if(chrObj != null) {
			CharacterAddons addonManager = chrObj.GetComponent<CharacterAddons>();
			if(addonManager != null) {
				// Finds the addon category whose index matches the cat suffix, then checks that
				// clothId is a valid index into its list. For example, cat addon_cat_2 with
				// clothId 3 and a 5-entry list matches at i=2, j=3, while clothId 7 matches
				// nothing and control falls through to the clothes branch.
				for(int i=0; i<addonManager.cats.Length; i++) {
					if(item.cat == "addon_cat_"+i) {
						CharacterAddonCategory cat = addonManager.cats[i];
						for(int j=0; j<cat.list.Length; j++) {
							if(j == item.clothId) {
								selectedClothItem = item;
								if(addonManager.isAddonSupportingColors(i, j)) {
									clothColorPicker.gameObject.SetActive(true);
								}
								
								// If this addon is the one already saved for the category, its
								// saved color is reused so the preview matches what is worn;
								// otherwise a random index in [0, clothColors.Length) is rolled,
								// since integer Random.Range excludes the upper bound.
								if(System_SimplyData.GetInt("addon_"+i) == selectedClothItem.clothId) {
									int clothColorId = System_SimplyData.GetInt("addon_color_"+i);
									selectedClothColorId = clothColorId;
									addonManager.setAddon(i, j, System_Main.ClothColorIdToColor(clothColorId));	
								} else {
									selectedClothColorId = Random.Range(0, System_Main.clothColors.Length);
									addonManager.setAddon(i, j, System_Main.ClothColorIdToColor(selectedClothColorId));	
								}

								UpdateClothViewColors();
								return ;
							}
						}
					}
				}
			}
		}
		
		// Clothes branch: the cat checks below compare against distinct strings, so at most one
		// category changes the preview before highlights refresh.
		if(chrObj != null) {
			CharacterClothes cloth = chrObj.GetComponent<CharacterClothes>();
			if(cloth != null) {
				
				if(item.cat == "skin_colors") {
					selectedClothItem = item;
					cloth.SetSkinColor(System_Main.SkinColorIdToColor(item.clothId));
				}
				
				// Color support comes from the variation attached when the list was built; the
				// None row has no variation, so the picker stays hidden for it.
				if(item.variat != null && item.variat.supportColors) {
					clothColorPicker.gameObject.SetActive(true);
				}
				
				
				// Same pattern for shirts, shoes and legs: preview the variant, then restore the
				// saved color if this variant is the saved one, else pick a random color that
				// put_on would save.
				if(item.cat == "shirts") {
					cloth.setShirt(item.clothId);
					selectedClothItem = item;
					if(System_SimplyData.GetInt("cloth_shirt") == selectedClothItem.clothId) {
						int clothColorId = System_SimplyData.GetInt("cloth_shirt_colorId");
						selectedClothColorId = clothColorId;
						cloth.setShirtColor(System_Main.ClothColorIdToColor(clothColorId));
					} else {
						selectedClothColorId = Random.Range(0, System_Main.clothColors.Length);
						cloth.setShirtColor(System_Main.ClothColorIdToColor(selectedClothColorId));
					}
				}
				if(item.cat == "shoes")
				{
					cloth.setShoes(item.clothId);
					selectedClothItem = item;
					if(System_SimplyData.GetInt("cloth_shoes") == selectedClothItem.clothId) {
						int clothColorId = System_SimplyData.GetInt("cloth_shoes_colorId");
						selectedClothColorId = clothColorId;
						cloth.setShoesColor(System_Main.ClothColorIdToColor(clothColorId));
					} else {
						selectedClothColorId = Random.Range(0, System_Main.clothColors.Length);
						cloth.setShoesColor(System_Main.ClothColorIdToColor(selectedClothColorId));
					}
				}
				if(item.cat == "legs") {
					cloth.setLegs(item.clothId);
					selectedClothItem = item;
					if(System_SimplyData.GetInt("cloth_legs") == selectedClothItem.clothId) {
						int clothColorId = System_SimplyData.GetInt("cloth_legs_colorId");
						selectedClothColorId = clothColorId;
						cloth.setLegsColor(System_Main.ClothColorIdToColor(clothColorId));
					} else {
						selectedClothColorId = Random.Range(0, System_Main.clothColors.Length);
						cloth.setLegsColor(System_Main.ClothColorIdToColor(selectedClothColorId));
					}
				}
				if(item.cat == "pants") {
					
				}
					
				UpdateClothViewColors();
			}
		}
	}
	
	
	/// <summary>
	/// Called with a picker index. Recolors the current preview and, only when the previewed item
	/// is the one already saved, writes the color straight to storage; for an unsaved preview the
	/// index waits in selectedClothColorId until put_on commits it.
	/// </summary>
	public void OnCharacterColorPickerChangedColor(int clothColorId) {       
		selectedClothColorId = clothColorId;
		
		GameObject chrObj = GameObject.Find("PresentationCharacter");
		if(chrObj != null) {
			CharacterAddons addonManager = chrObj.GetComponent<CharacterAddons>();
			if(addonManager != null) {
				for(int i=0; i<addonManager.cats.Length; i++) {
					// Same index matching as in OnClothItemSelected; the first matching addon
					// returns, so the clothes branch below is skipped.
					if(selectedClothItem.cat == "addon_cat_"+i) {
						CharacterAddonCategory cat = addonManager.cats[i];
						for(int j=0; j<cat.list.Length; j++) {
							if(j == selectedClothItem.clothId) {
								addonManager.setAddon(i, j, System_Main.ClothColorIdToColor(clothColorId));	
								if(System_SimplyData.GetInt("addon_"+i) == selectedClothItem.clothId) {
									System_SimplyData.SetInt("addon_color_"+i, clothColorId);
								}
								return ;
							}
						}
					}
				}
			}
		}
		
		if(chrObj != null) {
			CharacterClothes cloth = chrObj.GetComponent<CharacterClothes>();
			// Only shirts, shoes and legs are recolored here; skin rows ignore picker changes.
			if(cloth != null && selectedClothItem != null) {
				if(selectedClothItem.cat == "shirts") {
					cloth.setShirtColor(System_Main.ClothColorIdToColor(clothColorId));
					if(System_SimplyData.GetInt("cloth_shirt") == selectedClothItem.clothId) {
						System_SimplyData.SetInt("cloth_shirt_colorId", clothColorId);
					}
				}
				if(selectedClothItem.cat == "shoes")
				{
					cloth.setShoesColor(System_Main.ClothColorIdToColor(clothColorId));
					if(System_SimplyData.GetInt("cloth_shoes") == selectedClothItem.clothId) {
						System_SimplyData.SetInt("cloth_shoes_colorId", clothColorId);
					}
				}
				if(selectedClothItem.cat == "legs") {
					cloth.setLegsColor(System_Main.ClothColorIdToColor(clothColorId));
					if(System_SimplyData.GetInt("cloth_legs") == selectedClothItem.clothId) {
						System_SimplyData.SetInt("cloth_legs_colorId", clothColorId);
					}
				}	
			}
		}
	}
	
	/// <summary>
	/// Recomputes every row's look from scratch: reset to white text and defColor, then for rows in
	/// a known category choose activeColor if clothId equals the saved id, selectedColor if the row
	/// is the current preview, and defColor otherwise. Saved wins over selected, so previewing the
	/// worn item shows it as active.
	/// </summary>
	public void UpdateClothViewColors()
	{
		for(int i=0; i<clothItems.Count; i++)
		{
			ClothViewItem clothItem = clothItems[i];
				
			clothItem.splitter.gameObject.SetActive(true);
			clothItem.txt_title.color = Color.white;
			clothItem.bg.GetComponent<Image>().color = defColor;
			
			GameObject chrObj = GameObject.Find("PresentationCharacter");
			if(chrObj != null) {
				CharacterAddons addonManager = chrObj.GetComponent<CharacterAddons>();
				if(addonManager != null) {
					// Addon rows match on addon_cat_{j}; default-view rows use addon_{j}, which
					// never matches, so category entries keep defColor.
					for(int j=0; j<addonManager.cats.Length; j++) {
						if(clothItem.cat == "addon_cat_"+j) {
							if(System_SimplyData.GetInt("addon_"+j) == clothItem.clothId) {
								clothItem.bg.gameObject.SetActive(true);
								clothItem.bg.GetComponent<Image>().color = activeColor;
							} else if(selectedClothItem == clothItem) {
								clothItem.bg.gameObject.SetActive(true);
								clothItem.bg.GetComponent<Image>().color = selectedColor;
							} else {
								clothItem.bg.GetComponent<Image>().color = defColor;
							}
							// Stops at the matching category, since a row's cat equals only one
							// addon_cat_{j}.
							break;
						}
					}
				}
			}
			
			if(clothItem.cat == "skin_colors") {
				if(System_SimplyData.GetInt("skin_color_id") == clothItem.clothId) {
					clothItem.bg.gameObject.SetActive(true);
					clothItem.bg.GetComponent<Image>().color = activeColor;
				} else if(selectedClothItem == clothItem) {
					clothItem.bg.gameObject.SetActive(true);
					clothItem.bg.GetComponent<Image>().color = selectedColor;
				} else {
					clothItem.bg.GetComponent<Image>().color = defColor;
				}
			}
			if(clothItem.cat == "skins") {
				if(System_SimplyData.GetInt("skin_id") == clothItem.clothId) {
					clothItem.bg.gameObject.SetActive(true);
					clothItem.bg.GetComponent<Image>().color = activeColor;
				} else if(selectedClothItem == clothItem) {
					clothItem.bg.gameObject.SetActive(true);
					clothItem.bg.GetComponent<Image>().color = selectedColor;
				} else {
					clothItem.bg.GetComponent<Image>().color = defColor;
				}
			}
			if(clothItem.cat == "shirts") {
				if(System_SimplyData.GetInt("cloth_shirt") == clothItem.clothId) {
					clothItem.bg.gameObject.SetActive(true);
					clothItem.bg.GetComponent<Image>().color = activeColor;
				} else if(selectedClothItem == clothItem) {
					clothItem.bg.gameObject.SetActive(true);
					clothItem.bg.GetComponent<Image>().color = selectedColor;
				} else {
					clothItem.bg.GetComponent<Image>().color = defColor;
				}
			}
			if(clothItem.cat == "shoes") {
				if(System_SimplyData.GetInt("cloth_shoes") == clothItem.clothId) {
					clothItem.bg.gameObject.SetActive(true);
					clothItem.bg.GetComponent<Image>().color = activeColor;
				} else if(selectedClothItem == clothItem) {
					clothItem.bg.gameObject.SetActive(true);
					clothItem.bg.GetComponent<Image>().color = selectedColor;
				} else {
					clothItem.bg.GetComponent<Image>().color = defColor;
				}
			}
			if(clothItem.cat == "legs") {
				if(System_SimplyData.GetInt("cloth_legs") == clothItem.clothId) {
					clothItem.bg.gameObject.SetActive(true);
					clothItem.bg.GetComponent<Image>().color = activeColor;
				} else if(selectedClothItem == clothItem) {
					clothItem.bg.gameObject.SetActive(true);
					clothItem.bg.GetComponent<Image>().color = selectedColor;
				} else {
					clothItem.bg.GetComponent<Image>().color = defColor;
				}
			}
			
		}
	}

	/// <summary>
	/// Result handler for a rewarded video: a finished view commits the preview without charging
	/// gold, a skip leaves it unsaved, and a failure tells the player to retry later.
	/// </summary>
	public void RewardAd_Callback_PutOn(ShowResult result)
	{
		if(result == ShowResult.Finished) {
			ProcessClothChange();
		} 
		
		else if(result == ShowResult.Skipped) {
			
		} 
		
		else if(result == ShowResult.Failed) {
			System_UINotification.SafeShow("VIDEO NOT AVAILABLE RIGHT NOW, TRY AGAIN LATER!");
		}
	}
	
	/// <summary>
	/// Commits selectedClothItem: writes its id, plus selectedClothColorId for colorable clothes
	/// and addons, to the storage keys that show_default later reads, and shows a confirmation.
	/// Does nothing when no entry is selected.
	/// </summary>
	private void ProcessClothChange()
	{
		if(selectedClothItem != null)
		{
			if(selectedClothItem.cat == "shirts") {
				System_SimplyData.SetInt("cloth_shirt", selectedClothItem.clothId);
				System_SimplyData.SetInt("cloth_shirt_colorId", selectedClothColorId);
				System_UINotification.SafeShow("YOUR SHIRT HAS BEEN CHANGED");
			}
			
			if(selectedClothItem.cat == "shoes") {
				System_SimplyData.SetInt("cloth_shoes", selectedClothItem.clothId);
				System_SimplyData.SetInt("cloth_shoes_colorId", selectedClothColorId);
				System_UINotification.SafeShow("YOUR SHOES HAVE BEEN CHANGED");
			}
			
			if(selectedClothItem.cat == "legs") {
				System_SimplyData.SetInt("cloth_legs", selectedClothItem.clothId);
				System_SimplyData.SetInt("cloth_legs_colorId", selectedClothColorId);
				System_UINotification.SafeShow("YOUR PANTS HAVE BEEN CHANGED");
			}
			
			if(selectedClothItem.cat == "skin_colors") {
				System_SimplyData.SetInt("skin_color_id", selectedClothItem.clothId);
				System_UINotification.SafeShow("YOUR SKIN COLOR HAS BEEN CHANGED");
			}
			if(selectedClothItem.cat == "skins") {
				System_SimplyData.SetInt("skin_id", selectedClothItem.clothId);
				System_UINotification.SafeShow("YOUR SKIN HAS BEEN CHANGED");
			}
			
			
			// Addon rows are saved under addon_{i} and addon_color_{i}, where i is the category
			// whose addon_cat_{i} equals cat.
			GameObject chrObj = GameObject.Find("PresentationCharacter");
			if(chrObj != null) {
				CharacterAddons addonManager = chrObj.GetComponent<CharacterAddons>();
				if(addonManager != null) {
					for(int i=0; i<addonManager.cats.Length; i++) {
						if(selectedClothItem.cat == "addon_cat_"+i) {
							System_SimplyData.SetInt("addon_"+i, selectedClothItem.clothId);
							System_SimplyData.SetInt("addon_color_"+i, selectedClothColorId);
							System_UINotification.SafeShow("YOUR APPAREL HAS BEEN CHANGED");
						}
					}
				}
			}
			
			// Returning to the default view clears the selection and reloads the character from
			// the values just saved.
			UpdateClothViewColors();
			DoAction("show_default");
		}
	}
	
	/// <summary>
	/// Single entry point for UI buttons and internal navigation, dispatched by action name.
	/// put_on, take_off_cloth and show_default return early; every other name first shrinks the
	/// middle box and shows the buy-gold button, then is checked against each sub-view in turn.
	/// </summary>
	public void DoAction(string name)
	{	
		if(name == "put_on")
		{
			// Wearing costs 15 gold; TryTakeGold is only reached when something is selected, so no
			// gold is taken without a preview.
			int price = 15;
			if(selectedClothItem != null && System_Gold.TryTakeGold(price)) {
				ProcessClothChange();
			}
			return ;
		}
		
		// Strips shirt, legs and shoes from the preview using -1, the same id the None rows use;
		// nothing is saved, so show_default restores the worn clothes.
		if(name == "take_off_cloth")
		{
			GameObject chrObj = GameObject.Find("PresentationCharacter");
			if(chrObj != null) {
				CharacterClothes cloth = chrObj.GetComponent<CharacterClothes>();
				if(cloth != null) {
					cloth.setLegs(-1);
					cloth.setShirt(-1);
					cloth.setShoes(-1);
					UpdateClothViewColors();
				}
			}
			return ;
		}
		
		
		if(name == "show_default")
		{
			// The default view gets a taller middle box, 354.42 against 228 for sub-views, and
			// resets the scrollbar to 0.
			middleBox.sizeDelta = new Vector2(middleBox.sizeDelta.x, 354.42f);
			scrollbar_clothView.value = 0;
			selectedClothItem = null;
			
			CleanClothView();
			clothColorPicker.gameObject.SetActive(false);
			btn_wear.SetActive(false);
			btn_buyGold.SetActive(false);
			btn_back.SetActive(false);
			
			txt_clothViewTitle.text = "APPAREL";
			txt_clothViewTitle.text = txt_clothViewTitle.text.ToUpper();
			
			// Reapplies every saved choice to the character, undoing any unsaved preview from a
			// sub-view.
			GameObject chrObj = GameObject.Find("PresentationCharacter");
			if(chrObj != null) {
				CharacterClothes cloth = chrObj.GetComponent<CharacterClothes>();
				if(cloth != null) {
					cloth.setLegs(System_SimplyData.GetInt("cloth_legs"));
					cloth.setShirt(System_SimplyData.GetInt("cloth_shirt"));
					cloth.setShoes(System_SimplyData.GetInt("cloth_shoes"));
					
					cloth.setLegsColor(System_Main.ClothColorIdToColor(System_SimplyData.GetInt("cloth_legs_colorId")));
					cloth.setShirtColor(System_Main.ClothColorIdToColor(System_SimplyData.GetInt("cloth_shirt_colorId")));
					cloth.setShoesColor(System_Main.ClothColorIdToColor(System_SimplyData.GetInt("cloth_shoes_colorId")));
					cloth.SetSkinColor(System_Main.SkinColorIdToColor(System_SimplyData.GetInt("skin_color_id")));
				}
				CharacterFullBodySkins fullBodySkins = chrObj.GetComponent<CharacterFullBodySkins>();
				fullBodySkins.SetSkin(System_SimplyData.GetInt("skin_id"));
				
				CharacterAddons addons = chrObj.GetComponent<CharacterAddons>();
				if(addons != null) {
					addons.setupPlayerAddons();
				}
			}
			
			// The Skins row uses id -6, which OnClothItemSelected routes to show_skins.
			AddClothViewItem("Skins", -6, "def");
			
			// Addon category rows get ids -12, -13 and so on with cat addon_{i}; with three
			// categories that gives -12/addon_0, -13/addon_1 and -14/addon_2, each reaching
			// show_addon_{i} through the clothId < -1 rule.
			int id = -12;			
			CharacterAddons addonManager = chrObj != null ? chrObj.GetComponent<CharacterAddons>() : null;
			if(addonManager != null) {
				for(int i=0; i<addonManager.cats.Length; i++) {
					string catname = addonManager.cats[i].name;
					AddClothViewItem(catname, id, "addon_"+i);
					id--;
				}
			}
			
			UpdateClothViewColors();
			
			return ;
		}
		
		// Shared setup for every sub-view; a name that matches no view below still applies it.
		middleBox.sizeDelta = new Vector2(middleBox.sizeDelta.x, 228f);
		btn_buyGold.SetActive(true);

		
		/*
		 * Fullbody addons
		 */ 
		GameObject chrObj2 = GameObject.Find("PresentationCharacter");
		if(chrObj2 != null) {
			CharacterAddons addonManager = chrObj2.GetComponent<CharacterAddons>();
			if(addonManager != null) {
				// show_addon_{i} lists category i: index 0 is labelled None, unnamed entries get a
				// generated label, and clothId is the list index j.
				for(int i=0; i<addonManager.cats.Length; i++) {
					if(name == "show_addon_"+i) {
						CleanClothView();
						
						txt_clothViewTitle.text = addonManager.cats[i].name;
						txt_clothViewTitle.text = txt_clothViewTitle.text.ToUpper();
						
						CharacterAddonCategory cat = addonManager.cats[i];
						for(int j=0; j<cat.list.Length; j++) {
							Addon addon = cat.list[j];
							if(j == 0) {
								AddClothViewItem("None", j, "addon_cat_"+i);
							} else if(addon.name.Length == 0) {
								AddClothViewItem("addon_"+i+"_"+j, j, "addon_cat_"+i);
							} else {
								AddClothViewItem(addon.name, j, "addon_cat_"+i);
							}
						}
						
						UpdateClothViewColors();
						
						btn_wear.SetActive(true);
						btn_back.SetActive(true);
						return ;
					}
				}
			}
		}

		// This branch has no return, so after the skin colors list is built the remaining name
		// checks still run; none of them match this name.
		if(name == "show_skin_colors")
		{
			CleanClothView();
			txt_clothViewTitle.text = "Skin Colors";
			txt_clothViewTitle.text = txt_clothViewTitle.text.ToUpper();
			
			AddClothViewItem("Default", 0, "skin_colors");
			AddClothViewItem("Color 1", 1, "skin_colors");
			AddClothViewItem("Color 2", 2, "skin_colors");
			AddClothViewItem("Color 3", 3, "skin_colors");
			AddClothViewItem("Color 4", 4, "skin_colors");
			AddClothViewItem("Color 5", 5, "skin_colors");
			AddClothViewItem("Color 6", 6, "skin_colors");
			AddClothViewItem("Color 7", 7, "skin_colors");
			
			UpdateClothViewColors();
			
			btn_wear.SetActive(true);
			btn_back.SetActive(true);
		}

		if(name == "show_skins")
		{
			CleanClothView();
			txt_clothViewTitle.text = "Skins";
			txt_clothViewTitle.text = txt_clothViewTitle.text.ToUpper();
			
			// Display order differs from id order: Zombie is id 2 but listed last, and the id is
			// what gets saved as skin_id.
			AddClothViewItem("Red", 0, "skins");
			AddClothViewItem("Blue", 1, "skins");
			AddClothViewItem("Yellow", 3, "skins");
			AddClothViewItem("Black", 4, "skins");
			AddClothViewItem("Zombie", 2, "skins");
			
			UpdateClothViewColors();
			
			btn_wear.SetActive(true);
			btn_back.SetActive(true);
			return ;
		}
		
		if(name == "show_shirts")
		{
			CleanClothView();
			txt_clothViewTitle.text = "Shirts";
			txt_clothViewTitle.text = txt_clothViewTitle.text.ToUpper();
			// None uses id -1, which is not below -1, so selecting it previews no shirt instead of
			// opening a view.
			AddClothViewItem("None", -1, "shirts");
			
			GameObject chrObj = GameObject.Find("PresentationCharacter");
			if(chrObj != null) {
				CharacterClothes cloth = chrObj.GetComponent<CharacterClothes>();
				if(cloth != null) {
					for(int i=0; i<cloth.shirts.Count; i++) {
						CharacterClothVariation shirt = cloth.shirts[i];
						ClothViewItem item = AddClothViewItem(shirt.name, shirt.varID, "shirts");
						item.variat = shirt;
						// Highlights are refreshed after each added row, so they are current
						// whatever number of variants exists.
						UpdateClothViewColors();
					}
				}
			}
			
			btn_wear.SetActive(true);
			btn_back.SetActive(true);
			return ;
		}
		
		if(name == "show_shoes") 
		{
			CleanClothView();
			txt_clothViewTitle.text = "Shoes";

			AddClothViewItem("None", -1, "shoes");
			
			GameObject chrObj = GameObject.Find("PresentationCharacter");
			if(chrObj != null) {
				CharacterClothes cloth = chrObj.GetComponent<CharacterClothes>();
				if(cloth != null) {
					for(int i=0; i<cloth.shoes.Count; i++) {
						CharacterClothVariation shoe = cloth.shoes[i];
						ClothViewItem item = AddClothViewItem(shoe.name, shoe.varID, "shoes");
						item.variat = shoe;
						UpdateClothViewColors();
					}
				}
			}
			
			btn_wear.SetActive(true);
			btn_back.SetActive(true);
			return ;
		}
		
		
		if(name == "show_legs")
		{
			CleanClothView();
			txt_clothViewTitle.text = "Pants";
			txt_clothViewTitle.text = txt_clothViewTitle.text.ToUpper();
			AddClothViewItem("None", -1, "legs");
			
			GameObject chrObj = GameObject.Find("PresentationCharacter");
			if(chrObj != null) {
				CharacterClothes cloth = chrObj.GetComponent<CharacterClothes>();
				if(cloth != null) {
					for(int i=0; i<cloth.legs.Count; i++) {
						CharacterClothVariation leg = cloth.legs[i];
						ClothViewItem item = AddClothViewItem(leg.name, leg.varID, "legs");
						item.variat = leg;
						UpdateClothViewColors();
					}
				}
			}

			btn_wear.SetActive(true);
			btn_back.SetActive(true);
			return ;
		}

		if(name == "show_pants")
		{
			CleanClothView();
			txt_clothViewTitle.text = "Pants";
			txt_clothViewTitle.text = txt_clothViewTitle.text.ToUpper();
			AddClothViewItem("None", -1, "pants");
			
			GameObject chrObj = GameObject.Find("PresentationCharacter");
			if(chrObj != null) {
				CharacterClothes cloth = chrObj.GetComponent<CharacterClothes>();
				if(cloth != null) {
					for(int i=0; i<cloth.pants.Count; i++) {
						CharacterClothVariation pant = cloth.pants[i];
						ClothViewItem item = AddClothViewItem(pant.name, pant.varID, "pants");
						item.variat = pant;
						UpdateClothViewColors();
					}
				}
			}

			btn_wear.SetActive(true);
			btn_back.SetActive(true);
			return ;
		}

	}
}
