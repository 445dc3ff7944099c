/*
 * Builds the level-select menu from game config and a CSV table, then keeps it in step with player
 * progress through MessageKit events. When the config arrives, LoadLevelDatum turns the configured
 * logo order into one LevelData per stage, with palettes parsed from the CSV and decoy colours
 * added from section 1 on. GenerateLevelSectionGameObjects then creates one section per group of
 * STAGES_PER_LEVEL stages whose star gate is met, and RefreshLevelMenuUI sets each button's
 * availability, stars and path and each section's lock. The section, separator and level-data
 * lists are indexed by section or stage number, and boundary recalculation is put off to the next
 * Update through a flag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System;
using System.Linq;

public class LevelManager : MonoBehaviour {

	/// <summary>
	/// A stage index maps to section index / STAGES_PER_LEVEL and button index % STAGES_PER_LEVEL;
	/// for example, stage 40 is button 4 of section 2.
	/// </summary>
	public const int STAGES_PER_LEVEL = 18;
	public GameObject slideMenuRoot;
	public GameObject levelSectionPrefab;
	public GameObject levelLockPrefab;
	/// <summary>
	/// One entry per created section, in row order; its Count is where
	/// GenerateLevelSectionGameObjects resumes, so existing rows are kept and later ones are
	/// appended.
	/// </summary>
	List<GameObject> mLevelSectionGameObjects = new List<GameObject>();
	/// <summary>
	/// Indexed by stage index and appended to by LoadLevelDatum.
	/// </summary>
	List<LevelData> mLevelDatum = new List<LevelData>();
	List<LevelSection> mLevelSections = new List<LevelSection>();
	/// <summary>
	/// Separator i is paired with section i, and RefreshLevelMenuUI reads both lists with the same
	/// counter.
	/// </summary>
	List<LevelSeperator> mLevelSeperators = new List<LevelSeperator>();
	/// <summary>
	/// Set whenever sections are generated or refreshed; Update clears it and posts the boundary
	/// events once.
	/// </summary>
	private bool mUpdateBoundariesNextFrame = false;
	/// <summary>
	/// Limits the immediate boundary and pan-to-last-unlocked posts to the first
	/// GenerateLevelSelect.
	/// </summary>
	bool mFirstLaunch = true;
	/// <summary>
	/// Number of stages left after the logo order is filtered against the CSV; it sets the section
	/// count and bounds every per-stage loop.
	/// </summary>
	private int mStageCount;
	private int mLevelSectionCount;



	/// <summary>
	/// Each observer added here has a matching removal in OnDestroy, so a new handler needs an
	/// entry in both places.
	/// </summary>
	void Awake()
	{
		GameUtils.Assert ( slideMenuRoot, "assert failed");
		MessageKit.addObserver(Events.UIEvents.RefreshLevelSelect,OnUpdateLevelSelect);
		MessageKit.addObserver(Events.GameEvents.ReceivedGameConfig, OnReceivedGameConfig);
		MessageKit.addObserver(Events.GameEvents.UpdatedGameConfig, OnUpdatedGameConfig);
		MessageKit.addObserver(Events.GameEvents.LoadNextLevel, OnLoadNextLevel);
		MessageKit.addObserver(Events.CheatEvents.UnlockLevels, OnCheatUnlockLevels);
		MessageKit<int>.addObserver(Events.GameEvents.NewStarsEarned, OnNewStarsEarned);
		MessageKit.addObserver(Events.CheatEvents.FakeUnlockLevel, OnFakeUnlockLevel);
		MessageKit.addObserver(Events.CheatEvents.FakeColorUnlock, OnFakeColorUnlock);
		MessageKit.addObserver(Events.GameEvents.LoadFirstLevel,OnLoadFirstLevel);
		MessageKit.addObserver(Events.GameEvents.PlayNextAvailableLevel,OnPlayNextAvailableLevel);
	}
	
	void Start () {
	}
	
	void Update () 
	{
		// Any number of refreshes within one frame collapse into a single pair of boundary posts
		// on the next Update.
		if(mUpdateBoundariesNextFrame)
		{
			mUpdateBoundariesNextFrame = false;
			MessageKit.post(Events.UIEvents.RecalculateLevelSelectBoundary);
			MessageKit.post(Events.UIEvents.RecalculateAvailableLevelSelectBoundary);
		}
	}

	void OnDestroy()
	{
		MessageKit.removeObserver(Events.UIEvents.RefreshLevelSelect,OnUpdateLevelSelect);
		MessageKit.removeObserver(Events.GameEvents.ReceivedGameConfig, OnReceivedGameConfig);
		MessageKit.removeObserver(Events.GameEvents.UpdatedGameConfig, OnUpdatedGameConfig);
		MessageKit.removeObserver(Events.GameEvents.LoadNextLevel, OnLoadNextLevel);
		MessageKit.removeObserver(Events.CheatEvents.UnlockLevels, OnCheatUnlockLevels);
		MessageKit<int>.removeObserver(Events.GameEvents.NewStarsEarned, OnNewStarsEarned);
		MessageKit.removeObserver(Events.CheatEvents.FakeUnlockLevel, OnFakeUnlockLevel);
		MessageKit.removeObserver(Events.CheatEvents.FakeColorUnlock, OnFakeColorUnlock);
		MessageKit.removeObserver(Events.GameEvents.LoadFirstLevel,OnLoadFirstLevel);
		MessageKit.removeObserver(Events.GameEvents.PlayNextAvailableLevel,OnPlayNextAvailableLevel);

	}

	/// <summary>
	/// The order matters: level data must exist before buttons receive it, and sections must exist
	/// before the refresh can find their buttons.
	/// </summary>
	void GenerateLevelSelect()
	{
		LoadLevelDatum ();
		GenerateLevelSectionGameObjects ();
		RefreshLevelMenuUI (true);
		if (mFirstLaunch)
		{
			mFirstLaunch = false;
			MessageKit.post(Events.UIEvents.RecalculateLevelSelectBoundary);
			MessageKit.post(Events.UIEvents.RecalculateAvailableLevelSelectBoundary);
			MessageKit.post(Events.UIEvents.PanToLastUnlockedLevel);
		}
	}

	/// <summary>
	/// Creates the missing rows up to ceil(mStageCount / STAGES_PER_LEVEL); with 40 stages that is
	/// 3 rows. A row is created only when total stars reach its gate.
	/// </summary>
	void GenerateLevelSectionGameObjects()
	{
		for(int levelSectionRows = mLevelSectionGameObjects.Count; levelSectionRows < Mathf.CeilToInt(mStageCount/(float)STAGES_PER_LEVEL); levelSectionRows++)
		{
			int totalStarsEarned = Player.instance.GetTotalStarsEarned();
			// Row n uses gate n-1, the same gate that unlocks section n-1 in RefreshLevelMenuUI,
			// so a section appears once its predecessor is unlocked and stays locked until its own
			// gate is met. Row 0 needs no stars.
			int starGateRequired = levelSectionRows == 0 ? 0 : GameConfig.instance.GetLevelGate(levelSectionRows-1);
			if(totalStarsEarned >= starGateRequired)
			{
				GameObject sectionGameObject = Instantiate(levelSectionPrefab);
				sectionGameObject.transform.parent = slideMenuRoot.transform;
				
				// Rows are stacked 26 units apart on local y under the slide menu root.
				sectionGameObject.transform.localPosition = Vector3.zero + new Vector3(0,levelSectionRows*26,0);
				
				LevelSection section = sectionGameObject.GetComponent<LevelSection>();
				if(section != null)
				{
					mLevelSections.Add(section);
					
					//Add lock
					GameObject levelBoundary = Instantiate(levelLockPrefab);
					levelBoundary.transform.parent = sectionGameObject.transform;
					levelBoundary.transform.localPosition = new Vector3(0,-8.25f,0);
					LevelSeperator seperator = levelBoundary.GetComponent<LevelSeperator>();
					if(seperator != null)
					{
						mLevelSeperators.Add(seperator);
						// The pairing happens only when both lists already hold an entry at this
						// row index.
						if(mLevelSections.Count > levelSectionRows && mLevelSeperators.Count > levelSectionRows)
						{	
							mLevelSections[levelSectionRows].SetSeperator(mLevelSeperators[levelSectionRows]);
							//Lock it untill upated.
							mLevelSections[levelSectionRows].SetLocked(true,true);
						}
					}
				}else
				{
					Debug.LogError("error , can't find level section script");
				}
				
				mLevelSectionGameObjects.Add(sectionGameObject);
				
				// Covers this row's stage range [row * 18, row * 18 + 18), skips stages at or past
				// mStageCount, and converts each stage to a button slot inside the section.
				for(int levelButtonCount = (levelSectionRows*STAGES_PER_LEVEL); levelButtonCount < (levelSectionRows*STAGES_PER_LEVEL) + STAGES_PER_LEVEL; levelButtonCount++)
				{
					if(levelButtonCount < mStageCount)
					{
						int tLevelSection = levelSectionRows;
						
						//Find the section.
						int tLevelButton = levelButtonCount - (levelSectionRows * STAGES_PER_LEVEL);
						if(mLevelSections.Count > tLevelSection)
						{
							LevelButton button = mLevelSections[(tLevelSection)].GetLevelButton(tLevelButton);
							if(button != null)
							{
								button.SetLevelData(mLevelDatum[levelButtonCount]);
							}
							
							// At the final stage, the remaining slots in its section and the paths
							// leading into them are disabled. With 40 stages, the last stage is
							// button 3 of row 2, so slots 4 to 17 and paths 3 to 16 are switched
							// off.
							if(levelButtonCount == mStageCount-1)
							{
								
								for(int i = tLevelButton+1; i < STAGES_PER_LEVEL; i++)
								{
									LevelButton unavailableButton = mLevelSections[tLevelSection].GetLevelButton(i);
									unavailableButton.DisableButton();
									LevelPath path = mLevelSections[tLevelSection].GetLevelPath(i-1);
									if(path != null)
									{
										path.DisablePath();
									}
								}
							}
							
							
						}
						
					}
				}
			}
		}
		mUpdateBoundariesNextFrame = true;
	}

	/// <summary>
	/// Stage order comes from the config's logo order, not from the CSV row order. Names with no
	/// CSV row whose LevelFileNameRoot matches are dropped first, so stage indices stay contiguous.
	/// </summary>
	void LoadLevelDatum()
	{
		List<string> logoOrder = GameConfig.instance.GetLogoOrder();
		List<string> levelOrderToRemove = new List<string>();
		
		
		
		List<Dictionary<string,object>> data = CSVReader.Read("leveldata");
		for(int logoOrderCounter = 0; logoOrderCounter < logoOrder.Count; logoOrderCounter++)
		{
			bool bFound = false;
			for(int dataCounter = 0; dataCounter < data.Count; dataCounter++)
			{
				if(logoOrder[logoOrderCounter].CompareTo(data[dataCounter]["LevelFileNameRoot"] as string) == 0)
				{
					bFound = true;
					break;
				}
			}
			
			if(!bFound)
			{
				levelOrderToRemove.Add(logoOrder[logoOrderCounter]);
			}
		}
		
		// Removal waits until the scan is finished so the list is not changed while it is being
		// indexed.
		for(int i = 0; i < levelOrderToRemove.Count; i++)
		{
			logoOrder.Remove(levelOrderToRemove[i]);
		}
		
		mStageCount = logoOrder.Count;

		// Listeners receive the filtered count, not the raw length of the logo order.
		MessageKit<int>.post(Events.GameEvents.UpdateMaxLevels, mStageCount);

		for(int datumCounter = 0; datumCounter < mStageCount; datumCounter++)
		{
			LevelData newLevelData = new LevelData();
			newLevelData.stageIndex = datumCounter;
			newLevelData.filenameRoot = logoOrder[datumCounter];
			newLevelData.palette = new List<Color>();
			
			for(int dataCounter = 0; dataCounter < data.Count; dataCounter++)
			{
				// The first matching CSV row supplies both the colours and the name.
				if(logoOrder[datumCounter].CompareTo(data[dataCounter]["LevelFileNameRoot"] as string) == 0)
				{
					string colors = data[dataCounter]["Colors"] as string;
					// A '#' is added before each comma-separated entry is parsed, and entries that
					// TryParseHtmlString rejects are skipped, so the palette can hold fewer
					// colours than the CSV lists.
					string[] colorsIndividual = colors.Split(',');
					for(int colourCounter = 0; colourCounter < colorsIndividual.Length; colourCounter++)
					{
						Color outColour;
						if(ColorUtility.TryParseHtmlString("#"+colorsIndividual[colourCounter], out outColour))
						{
							newLevelData.palette.Add(outColour);
						}
					}
					
					
					newLevelData.levelname = data[dataCounter]["LevelName"] as string;
					
					break;
				}
			}
			
			
			
			
			// numColors is taken before decoys are added, so it counts only the real colours while
			// the palette itself may grow.
			newLevelData.numColors = newLevelData.palette.Count;
			newLevelData.colouringMode = false;
			// Stages in section 0 (indices 0 to 17) get no decoys; stage 20 falls in section 1 and
			// does.
			int levelSectionToUse = datumCounter / STAGES_PER_LEVEL;
			if(levelSectionToUse > 0)
			{
				AddDecoyColors(ref newLevelData.palette, levelSectionToUse,newLevelData.levelname);
			}

			mLevelDatum.Add(newLevelData);
		}
	}

	void AddDecoyToListIfDistinct(ref List<Color> palleteList, ref List<Color> decoyList, Color32 color)
	{
		if(!SimilarToAnyPaletteColor(ref palleteList, color))
		{
			decoyList.Add(color);
		}
	}

	/// <summary>
	/// With an empty palette nothing counts as similar. Otherwise a candidate is rejected if it is
	/// close to any palette colour in RGB sum or hue, or whenever its own saturation is below 0.1.
	/// </summary>
	bool SimilarToAnyPaletteColor(ref List<Color> palette, Color32 c)
	{
		for(int i = 0; i < palette.Count; i++)
		{
			HSBColor newColor = new HSBColor(c);
			HSBColor oldPaletteColor = new HSBColor(palette[i]);
			// Both colours are compared as 0-255 byte values; for example, (255,0,0) against
			// (200,40,0) gives 55 + 40 = 95, which is under 200, so the two are similar.
			if(IsSimilarColorTotalRGB(c, palette[i], 200) || Mathf.Abs(newColor.h - oldPaletteColor.h) < 0.05f || newColor.s < 0.1f)
			{
				return true;
			}
		}
		return false;
	}

	bool IsSimilarColorTotalRGB(Color32 a, Color32 b, int difference)
	{
		// The sum of the channel differences ranges from 0 to 765.
		int acc = Mathf.Abs(a.r - b.r) + Mathf.Abs(a.g - b.g) + Mathf.Abs (a.b - b.b);
		return acc < difference;
	}

	/// <summary>
	/// Returns 0 with the hue turned half a circle, keeping saturation and brightness, when both of
	/// those exceed 0.5; otherwise it returns -1 and black. For example, hue 0.7 becomes 0.2.
	/// </summary>
	int FindComplement(Color c, out Color outColor)
	{
			
		HSBColor asHSB = new HSBColor(c);
		if(asHSB.s > 0.5f && asHSB.b > 0.5f)
		{
			float newH = asHSB.h;
			if(asHSB.h > 0.5f)
			{
				newH -= 0.5f;
			}
			else
			{
				newH += 0.5f;
			}
			
			outColor = new HSBColor(newH, asHSB.s, asHSB.b).ToColor();
			return 0;
		}
		outColor = Color.black;
		return -1;
	}

	/// <summary>
	/// The order of the candidates sets decoy priority: the complement of each real colour, then
	/// the average, the inverse of the average, three seeded random colours and finally fixed named
	/// colours. Each candidate is checked only against the palette, not against the other
	/// candidates.
	/// </summary>
	void AddDecoyColors(ref List<Color> palette, int levelSectionToUse, string levelname)
	{
		// The real palette size is captured before any decoy is added, so the fill loop starts at
		// the first free slot.
		int actualSize = palette.Count;
		List<Color> differentOptions = new List<Color>();

		for(int colorcounter = 0; colorcounter < palette.Count; colorcounter++)
		{
			Color outColor;
			if(FindComplement(palette[colorcounter], out outColor) == 0)
			{
				AddDecoyToListIfDistinct(ref palette, ref differentOptions, outColor);	
			}	
			
		}


		float r = 0;
		float g = 0;
		float b = 0;
		for(int colorcounter = 0; colorcounter < palette.Count; colorcounter++)
		{
			r += palette[colorcounter].r;
			g += palette[colorcounter].g;
			b += palette[colorcounter].b;	
		}
		
		Color averageColor = new Color(r/palette.Count, g/palette.Count, b/palette.Count);
		// Each channel is inverted; an average of (0.2, 0.6, 1) gives (0.8, 0.4, 0).
		Color complementOfAverage = new Color(1-averageColor.r, 1-averageColor.g, 1-averageColor.b);
		
		// Seeding the global Random with the level name's hash makes the three random candidates
		// depend on the name. As a side effect, later Random calls elsewhere follow this seed.
		UnityEngine.Random.seed = levelname.GetHashCode();
		AddDecoyToListIfDistinct(ref palette, ref differentOptions, averageColor);
		AddDecoyToListIfDistinct(ref palette, ref differentOptions, complementOfAverage);

		AddDecoyToListIfDistinct(ref palette, ref differentOptions, GetRandomColor());
		AddDecoyToListIfDistinct(ref palette, ref differentOptions, GetRandomColor());		
		AddDecoyToListIfDistinct(ref palette, ref differentOptions, GetRandomColor());

		AddDecoyToListIfDistinct(ref palette, ref differentOptions, Color.blue);
		AddDecoyToListIfDistinct(ref palette, ref differentOptions, Color.red);
		AddDecoyToListIfDistinct(ref palette, ref differentOptions, Color.green);
		AddDecoyToListIfDistinct(ref palette, ref differentOptions, Color.yellow);
		AddDecoyToListIfDistinct(ref palette, ref differentOptions, Color.cyan);
		AddDecoyToListIfDistinct(ref palette, ref differentOptions, Color.gray);
		AddDecoyToListIfDistinct(ref palette, ref differentOptions, Color.black);
		AddDecoyToListIfDistinct(ref palette, ref differentOptions, Color.white);




		int totalAdded = 0;
		// Palettes with five or more colours get no decoys. Section 1 stops after one decoy, later
		// sections after two.
		for(int i = actualSize; i < GameConfig.NUM_PALETTE_COLORS; i++)
		{
			// A slot's offset past the real colours picks the candidate, so candidates are used in
			// order. When fewer candidates survive than there are free slots, the remaining slots
			// stay empty.
			int diffOptionIndex = i - actualSize;
			if(differentOptions.Count > diffOptionIndex)
			{
				palette.Add(differentOptions[diffOptionIndex]);
				totalAdded++;
				if(levelSectionToUse == 1)
				{
					if(totalAdded > 0)
					{
						break;
					}
				}
				if(levelSectionToUse >= 2)
				{
					if(totalAdded > 1)
					{
						break;
					}
				}
			}
			
		}
	}

	Color GetRandomColor()
	{
		// Draws three values from the global Random, so the result depends on the seed and on how
		// many calls came before.
		return new Color(UnityEngine.Random.Range(0f,1f), UnityEngine.Random.Range(0f,1f), UnityEngine.Random.Range(0f,1f), 1f);
	}

	/// <summary>
	/// Stage 17 leads to stage 18, which is button 0 of section 1. If that section has not been
	/// created, or no button comes back, the method falls back to the current stage's button.
	/// </summary>
	LevelButton GetNextLevelButton()
	{
		LevelData currentLevel = CurrentLevelDataHolder.instance.GetCurrentLevelData();
		int currentLevelNumber = currentLevel.stageIndex;
		int nextLevelNumber = currentLevelNumber + 1;
		int nextLevelSectionIndex = nextLevelNumber / STAGES_PER_LEVEL;
		int nextLevelIndexForSection = nextLevelNumber % STAGES_PER_LEVEL;
		if(mLevelSections.Count > nextLevelSectionIndex)
		{
			LevelButton nextLevelButton = mLevelSections[nextLevelSectionIndex].GetLevelButton(nextLevelIndexForSection);
			if(nextLevelButton != null)
			{
				return nextLevelButton;
			}			
		}
		
		int levelSectionIndex = currentLevelNumber / STAGES_PER_LEVEL;
		int levelIndexForSection = currentLevelNumber % STAGES_PER_LEVEL;
		return mLevelSections[levelSectionIndex].GetLevelButton(levelIndexForSection);
		
		
	}

	void OnNewStarsEarned(int newStars)
	{

	}

	void OnLoadNextLevel()
	{
		// Goes through the button's own click handler, the same one a tap uses.
		GetNextLevelButton().OnClick();
	}

	void OnReceivedGameConfig()
	{
		GenerateLevelSelect();
	}

	void OnUpdatedGameConfig()
	{
		// Reapplies locks and separator text in initialization mode, without loading data again or
		// adding sections.
		RefreshLevelMenuUI(true);
	}

	void OnUpdateLevelSelect()
	{
		// Adds any sections the player's stars now reach, then refreshes without initialization so
		// that newly unlocked sections post their unlock events.
		GenerateLevelSectionGameObjects();
		RefreshLevelMenuUI ();
	}

	/// <summary>
	/// Works in two passes: per stage it sets availability, stars, image and the incoming path; per
	/// section it sets colliders, the lock and the separator text. In initialization mode, locks
	/// are set directly; otherwise they are compared with each section's recorded state to detect
	/// new unlocks.
	/// </summary>
	void RefreshLevelMenuUI(bool initialization = false)
	{
		for(int stageCounter = 0; stageCounter < mStageCount; stageCounter++)
		{
			int levelSection = stageCounter / STAGES_PER_LEVEL;
			int levelButton = stageCounter % STAGES_PER_LEVEL;
			int previousLevelButton = levelButton - 1;
			
			if(mLevelSections.Count > levelSection)
			{
				LevelButton tempButton = mLevelSections[levelSection].GetLevelButton(levelButton);
				if(tempButton != null)
				{
					// A stage is available when its index is at most the player's current level
					// index; an index of 5 makes stages 0 to 5 available.
					tempButton.SetAvailable(Player.instance.GetCurrentLevelIndex()+1 > stageCounter);

					// colouringMode is only ever switched on here, once the player has completed
					// the stage's section.
					if(!mLevelDatum[stageCounter].colouringMode && Player.instance.GetSectionCompleted(levelSection))
					{
						mLevelDatum[stageCounter].colouringMode = true;
					}
					if(mLevelDatum[stageCounter].colouringMode && GameConfig.instance.ColouringModeEnabled() && initialization)
					{
						if(GameConfig.instance.ShowColouringModeIconInMenu())
						{
							tempButton.SetPadlock(true);
						}
						else
						{
							tempButton.RemoveStars();
						}
					}
				}

				tempButton.SetStarsAndImage(Player.instance.GetStarsEarned(stageCounter), mLevelDatum[stageCounter].filenameRoot, mLevelDatum[stageCounter].colouringMode);
				
				
				// Path b-1 joins button b-1 to button b, so button 0 of each section has no
				// incoming path. With a current index of 5, the paths into stages 1 to 5 are
				// marked complete.
				if(previousLevelButton >= 0)
				{
					LevelPath path = mLevelSections[levelSection].GetLevelPath(previousLevelButton);	
					if(path != null)
					{
						if(stageCounter <= Player.instance.GetCurrentLevelIndex())
						{
							path.SetPath(LevelPath.PathType.Complete);
						}
						else
						{
							path.SetPath(LevelPath.PathType.NotComplete);
						}
					}
				}	
			}
		}
		
		
		mLevelSectionCount = Mathf.CeilToInt(mStageCount/(float)STAGES_PER_LEVEL);
		for(int levelSectionCounter = 0; levelSectionCounter < mLevelSectionCount; levelSectionCounter++)
		{
			if(mLevelSections.Count > levelSectionCounter)
			{
				LevelSection tempSection = mLevelSections[levelSectionCounter];
				if(tempSection != null)
				{
					int gameStars = Player.instance.GetTotalStarsEarned();
					// Section n is locked while total stars are below gate n, the same value that
					// lets row n+1 be created.
					int totalStarsForGate = GameConfig.instance.GetLevelGate(levelSectionCounter);
					bool bLocked = gameStars < totalStarsForGate;
					if(bLocked)
					{
						tempSection.EnableColliders(false);
						tempSection.DisableLevels();					
					}
					else
					{
						tempSection.EnableColliders(true);
					}

					bool colouringModeLocked = !Player.instance.GetSectionCompleted(levelSectionCounter);
					if(initialization)
					{

						LevelSeperator seperator = mLevelSeperators[levelSectionCounter];
						if(seperator != null)
						{
							seperator.SetText(levelSectionCounter+1,gameStars, totalStarsForGate);
						}
						tempSection.SetLocked(bLocked, colouringModeLocked);
					}
					else
					{
						//If it was locked but is no longer locked.
						if(!bLocked && tempSection.IsLocked())
						{
							Debug.Log("JustUnlockedLevelSection");
							tempSection.SetJustUnlocked(levelSectionCounter);
							MessageKit.post(Events.UIEvents.JustUnlockedLevelSection);
						}
						if(GameConfig.instance.ColouringModeEnabled() && !colouringModeLocked && tempSection.IsColouringModeLocked())
						{
							tempSection.SetJustUnlockedColouring();
							MessageKit.post(Events.UIEvents.JustUnlockedColoringSection);
						}

						LevelSeperator seperator = mLevelSeperators[levelSectionCounter];
						if(seperator != null)
						{
							seperator.SetText(levelSectionCounter+1,gameStars, totalStarsForGate);
						}
					}	
				}
				else
				{
					Debug.LogError("error , can't find level section script");
				}
			}
		}	
		
		mUpdateBoundariesNextFrame = true;
	}


	/// <summary>
	/// Builds a one-colour LevelData by hand instead of from the CSV or mLevelDatum, leaving
	/// stageIndex unset, and posts the cache event before the load event.
	/// </summary>
	void OnLoadFirstLevel()
	{
		LevelData nextLevel = new LevelData();
		nextLevel.filenameRoot = "4_leaf_clover_clean";
		
		nextLevel.colouringMode = false;
		nextLevel.numColors = 1;

		nextLevel.levelname = "4 Leaf Clover";

		nextLevel.palette = new List<Color>();

		Color clover;

		if(ColorUtility.TryParseHtmlString("#36ff00", out clover))
		{
			nextLevel.palette.Add(clover);
		}
		
		MessageKit<LevelData>.post(Events.GameEvents.CacheCurrentLevelData,nextLevel);
		MessageKit<LevelData>.post(Events.GameEvents.LoadLevel,nextLevel);
		MessageKit<bool>.post(Events.UIEvents.ShowShareLink,false);
	}

	void OnPlayNextAvailableLevel()
	{
		// Does nothing when there is no current level data or when the current stage is the last
		// one.
		LevelData currentLevel = CurrentLevelDataHolder.instance.GetCurrentLevelData();

		if(currentLevel != null)
		{
			int currentLevelNumber = currentLevel.stageIndex;
			int nextLevelNumber = currentLevelNumber + 1;
			if(nextLevelNumber < mStageCount)
			{
				int levelSectionToCheck = nextLevelNumber / STAGES_PER_LEVEL;
				int levelButtonIndex = nextLevelNumber % STAGES_PER_LEVEL;
				LevelButton nextLevelButton = mLevelSections[levelSectionToCheck].GetLevelButton(levelButtonIndex);
				if(nextLevelButton != null)
				{
					// Negating the section's y plus the button's local y gives the pan target for
					// that button; a section at y 52 with a button at y 3 gives (0, -55, 0).
					Vector3 levelButtonPos = new Vector3(0,-1*((mLevelSections[levelSectionToCheck].transform.localPosition.y + nextLevelButton.gameObject.transform.localPosition.y)),0);
					MessageKit<Vector3>.post(Events.UIEvents.ForcePanLevelSelectToLocalPosition, levelButtonPos);
					// The pan happens even for a stage that is not yet available, but the click
					// happens only for an available one.
					if (nextLevelButton.IsAvailable())
					{
						nextLevelButton.OnClick();
					}
				}
			}
		}
		
	}

	void OnCheatUnlockLevels()
	{
		// Marks a fixed range of stages as completed with stars and moves the current level index,
		// then refreshes without initialization so the unlock events fire.
		for(int allLevelCounter = 0; allLevelCounter < 48; allLevelCounter++)
		{
			Player.instance.SetLevelCompleted(allLevelCounter);
			if(allLevelCounter < 15)
			{
				Player.instance.SetStarsEarned(allLevelCounter,3);
			}
			else
			{
				Player.instance.SetStarsEarned(allLevelCounter,1);
			}
			Player.instance.SetCurrentLevelIndex(48);
		}
		RefreshLevelMenuUI ();
	}

	void OnFakeUnlockLevel()
	{
		// Starts at index 1, so section 0 is never picked, and acts only on the first section that
		// is still colour-locked.
		for(int i = 1; i < mLevelSections.Count; i++)
		{
			if(mLevelSections[i].IsColouringModeLocked())
			{
				mLevelSections[i].EnableColliders(true);
				mUpdateBoundariesNextFrame = true;
				mLevelSections[i].FakeUnlock();
				break;
			}
		}
	}


	void OnFakeColorUnlock()
	{
		// Uses the same search as OnFakeUnlockLevel but calls FakeColorUnlock instead.
		for(int i = 1; i < mLevelSections.Count; i++)
		{
			if(mLevelSections[i].IsColouringModeLocked())
			{
				mLevelSections[i].EnableColliders(true);
				mUpdateBoundariesNextFrame = true;
				mLevelSections[i].FakeColorUnlock();
				break;
			}
		}
	}
}
