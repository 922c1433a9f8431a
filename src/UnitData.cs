/*
 * Abstract base for unit definitions whose display strings come from I2 Localization. Each text
 * property builds a term from the subclass's translationClass, the raw _name and a fixed suffix.
 * For example, translationClass "A/" with _name "B" gives the Name term "A/B Name".
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using I2.Loc;

public abstract class UnitData
{
	protected string _name;
	public string AssetName;
	public UI_ATLAS UIAtlas;
	public RESOURCE_TYPE ResourceType;


	protected abstract string translationClass { get; }

	public string Name
	{
		get
		{
			return LocalizationManager.GetTranslation (translationClass + _name + " Name");
		}
		// The setter stores the raw key part, not display text; reading Name returns its
		// translation.
		set
		{
			_name = value;
		}
	}

	public string Plural
	{
		get
		{
			return LocalizationManager.GetTranslation (translationClass + _name + " Plural");
		}
	}

	public string Description
	{
		get
		{
			return LocalizationManager.GetTranslation (translationClass + _name + " Description");
		}
	}

	public string Lol
	{
		get
		{
			return LocalizationManager.GetTranslation (translationClass + _name + " LOL");
		}
	}

	public string BuyVerb
	{
		get
		{
			return LocalizationManager.GetTranslation (translationClass + _name + " BuyVerb");
		}
	}

	public string ProgressiveBuyVerb
	{
		get
		{
			return LocalizationManager.GetTranslation (translationClass + _name + " BuyVerbProgressive");
		}
	}
}
