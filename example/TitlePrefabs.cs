// The prefabs only the title's scripts instantiate: the difficulty and daily spell card cards
// (TitleSelectionUI), the talent tree's tiers (TalentTreeTierUI) and talents (TalentItemUI).
using UnityEngine;

public static class TitlePrefabs
{
	/// <summary>
	/// While Parts.Prefab is true, the shared Scenes builders make prefab parts. The order matters:
	/// TalentItem must be registered before TalentTier, which fetches it at 464.
	/// </summary>
	public static void Build()
	{
		Parts.Prefab = true;
		Selection("DifficultySelection");
		Selection("DailyAbilitySelection");
		TalentItem();
		TalentTier();
		Parts.Prefab = false;
	}

	/// <summary>
	/// Inside this class the name Build means its own method, so the Build type is reached through
	/// global::.
	/// </summary>
	static void Set(object target, string field, object value)
	{
		global::Build.Set(target, field, value);
	}

	static void Selection(string name)
	{
		TitleSelectionUI card = Scenes.Ui<TitleSelectionUI>(name, null);
		Transform t = card.transform;
		Set(card, "_deselectedBG", Scenes.Img("DeselectedBG", t, "CardDeselected").gameObject);
		Set(card, "_hoverBG", Scenes.Img("HoverBG", t, "CardHover").gameObject);
		Set(card, "_selectedBG", Scenes.Img("SelectedBG", t, "CardSelected").gameObject);
		Set(card, "_icon", Scenes.Img("Icon", t, "CardIcon"));
		Set(card, "_heading", Parts.Text("Heading", t));
		Set(card, "_desc", Parts.Text("Desc", t));
		// Unlocked is an empty UI object, while Locked is a card image.
		Set(card, "_unlockedGO", Scenes.Ui("Unlocked", t));
		GameObject locked = Scenes.Img("Locked", t, "CardLocked").gameObject;
		Set(card, "_lockedGO", locked);
		// The _unlockedText field gets the text named LockedText, which sits inside the Locked
		// image.
		Set(card, "_unlockedText", Parts.Text("LockedText", locked.transform));
		Set(card, "_clip", Parts.Blank<AudioClip>("SfxCardSelect"));
		Prefabs.Add(card.gameObject);
	}

	static void TalentItem()
	{
		// A null parent and a null id give a root button with no label. TalentItemUI and
		// TalentTooltipUI are then added to the button's own GameObject.
		GenericButtonUI button = Scenes.NewButton("TalentItem", null, null);
		Transform t = button.transform;
		TalentItemUI item = global::Build.Add<TalentItemUI>(button.gameObject);
		Set(item, "_bgNotLevelled", Scenes.Img("BgNotLevelled", t, "TalentNotLevelled").gameObject);
		Set(item, "_bgLevelled", Scenes.Img("BgLevelled", t, "TalentLevelled").gameObject);
		Set(item, "_bgMaxLevel", Scenes.Img("BgMaxLevel", t, "TalentMaxLevel").gameObject);
		Set(item, "_icon", Scenes.Img("Icon", t, "TalentIcon"));
		Set(item, "_levelText", Parts.Text("Level", t));
		GameObject costOn = Scenes.Ui("CostOn", t);
		Set(item, "_costOn", costOn);
		Set(item, "_costText", Parts.Text("Cost", costOn.transform));
		Set(item, "_costMax", Parts.Text("CostMax", t, "MAX").gameObject);
		Set(item, "_button", button);
		Set(item, "_purchaseSFX", Parts.Blank<AudioClip>("SfxPurchase"));
		Set(item, "_tooltip", global::Build.Add<TalentTooltipUI>(button.gameObject));
		Prefabs.Add(button.gameObject);
	}

	static void TalentTier()
	{
		TalentTreeTierUI tier = Scenes.Ui<TalentTreeTierUI>("TalentTreeTier", null);
		Transform t = tier.transform;
		Set(tier, "_talentContainer", Scenes.Ui<RectTransform>("Talents", t));
		Set(tier, "_talentItemPrefab", Prefabs.Get<TalentItemUI>("TalentItem"));
		Set(tier, "_lockedGameObject", Scenes.Img("Locked", t, "TierLocked").gameObject);
		// The tier keeps both the unlock button's GameObject (_unlockButton) and its
		// GenericButtonUI (_button). The cost text sits inside that button.
		GenericButtonUI unlock = Scenes.NewButton("UnlockButton", t, "talentsUnlockTier");
		Set(tier, "_unlockButton", unlock.gameObject);
		Set(tier, "_button", unlock);
		Set(tier, "_unlockCost", Parts.Text("UnlockCost", unlock.transform));
		Set(tier, "_purchaseSFX", Parts.Blank<AudioClip>("SfxPurchase"));
		Prefabs.Add(tier.gameObject);
	}
}
