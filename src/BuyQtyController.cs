/*
 * Drives a screen button's buy/trade quantity: a radial menu of preset percentages, the last
 * custom value and a custom-entry option, plus a touch keyboard whose text is parsed into a
 * quantity. The quantity lives in a ScreenButtonBuyQtyInfo taken from game state, keyed by the
 * current screen tab and the button's position. That object holds both the selected and the custom
 * preference and amount. Init must run before the label or radial menu is used. Every accepted
 * change ends in UpdateBuyQtyLabel and usually the onQuantityChanged delegate. Update polls the
 * open keyboard each frame, reparsing only when its text changes and closing the custom panel once
 * the keyboard is no longer active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BuyQtyController : MonoBehaviour, IActionMenu
{
    public delegate void OnQuantityChanged();

    /// <summary>
    /// Raised whenever the selected quantity or preference changes, so listeners can recompute
    /// costs.
    /// </summary>
    public OnQuantityChanged onQuantityChanged;

    public UILabel BuyQtyLabel;
    public BuyQtyRadialMenuController RadialMenuPrefab;
    public CustomQtyPanelController CustomQtyPanelControllerPrefab;

    public ScreenButtonBuyQtyInfo BuyQtyInfo;
    
    /// <summary>
    /// Non-null only while the custom-entry keyboard is open; Update polls it, and
    /// CustomQtyPanelControllerClosed deactivates and clears it.
    /// </summary>
    private TouchScreenKeyboard tsk;
    private BuyQtyRadialMenuController radialMenuController;
    private string keyboardText;
    /// <summary>
    /// Last keyboard text already parsed, so Update reparses only on frames where the text actually
    /// changed.
    /// </summary>
    private string cachedKeyboardText;
    private string parseText;
    
    // custom qty panel
    private CustomQtyPanelController customQtyPanelController;
    
    /// <summary>
    /// Only ALL and PERCENTAGES_ONLY are handled by SetTooltip; any other value throws there.
    /// </summary>
    private QTYS_ALLOWED_MODE qtysAllowedMode;

    private void Awake()
    {
        Singleton<GlobalUIController>.Instance.onNumberFormatChanged += this.NumberFormatChanged;
    }

    private void NumberFormatChanged()
    {
        UpdateBuyQtyLabel();
    }

    public void Init(SCREEN_BUTTON_POSITION screenButtonPosition)
    {
        // The shared preference object is held by reference, so changes made here are written
        // straight into game state.
        this.BuyQtyInfo = Singleton<DataController>.Instance.GS.ScreenButtonsBuyQtyInfo[IndexForBuyQtyPreferences(screenButtonPosition)];
        this.UpdateBuyQtyLabel();
        SetTooltip();
    }

    /// <summary>
    /// Builds a two-digit style key: row is the screen's resource type plus one, column is 1, 2 or
    /// 3 for left, centre (default) or right. For example row 2 and the RIGHT button give "2"+"3" =
    /// 23.
    /// </summary>
    private int IndexForBuyQtyPreferences(SCREEN_BUTTON_POSITION screenButtonPosition)
    {
        int currentTabRow = (int)Singleton<GlobalUIController>.Instance.CurrentScreenController.ScreenResourceType + 1;
        if (currentTabRow == (int)RESOURCE_TYPE.ENERGY + 1)
        {
            ENERGY_UNIT_TYPE unitType = (ENERGY_UNIT_TYPE)Singleton<GlobalUIController>.Instance.CurrentScreenController.SelectedItemIndex;
            List<ENERGY_UNIT_TYPE> tradableUnits = new List<ENERGY_UNIT_TYPE>
            {
                ENERGY_UNIT_TYPE.BAT, ENERGY_UNIT_TYPE.LEPIDOPTERA, ENERGY_UNIT_TYPE.NIGHTBUG
            };
                
            if (tradableUnits.Contains(unitType))
            {
                // Tradable energy units share one preference regardless of button position, using
                // column 0, e.g. row 3 gives 30.
                return int.Parse(currentTabRow + "0");
            }
        }
        
        int col;
        switch (screenButtonPosition)
        {
            case SCREEN_BUTTON_POSITION.LEFT:
                col = 1;
                break;
            case SCREEN_BUTTON_POSITION.RIGHT:
                col = 3;
                break;
            default:
                col = 2;
                break;
        }

        return int.Parse(currentTabRow + "" + col);
    }
    
    public void SetQtysAllowedMode(QTYS_ALLOWED_MODE qMode)
    {
        this.qtysAllowedMode = qMode;
        this.SetTooltip();
    }

    private void SetTooltip()
    {
        // Assumes a TooltipTool component sits on the same GameObject.
        TooltipTool tooltipTool = gameObject.GetComponent<TooltipTool>();

        switch (qtysAllowedMode)
        {
            case QTYS_ALLOWED_MODE.ALL:
                tooltipTool.TooltipText =
                    "Open the buy / trade quantity selector. Use the 'custom' setting to select a custom % OR custom number.";
                break;
            case QTYS_ALLOWED_MODE.PERCENTAGES_ONLY:
                tooltipTool.TooltipText =
                    "Open the buy / trade quantity selector. Use the 'custom' setting to select a custom %.";
                break;
            default:
                throw new ArgumentOutOfRangeException("qtysAllowedMode", qtysAllowedMode, null);
        }
    }

    private void Update()
    {
        // logic for the non custom UI open keyboard
        if (this.tsk != null)
        {
            if (this.tsk.active)
            {
                if (this.cachedKeyboardText != this.tsk.text)
                {
                    this.keyboardText = this.tsk.text;
                    this.cachedKeyboardText = this.keyboardText;
                    
                    // Parsing runs before the label update, and the label before the panel text,
                    // because CustomEntryLabelContents reads the freshly formatted label.
                    this.ParseKeyboardInput();
                    this.UpdateBuyQtyLabel();
                    
                    // update the panel if open
                    if (this.customQtyPanelController != null)
                    {
                        this.customQtyPanelController.SetCustomQtyLabel(this.CustomEntryLabelContents());
                    }
                }
            }
            else
            {
                // keyboard closed, close panel if open
                if (this.customQtyPanelController != null)
                {
                    this.customQtyPanelController.CloseButtonPressed();
                }
            }
        }
    }

    private string CustomEntryLabelContents()
    {
        // Shows the raw typed text next to the interpreted quantity, e.g. "1.5k = " followed by
        // the green label text.
        return this.keyboardText + " = " + Constants.GREEN_TEXT + this.BuyQtyLabel.text;
    }

    
    /// <summary>
    /// Turns free keyboard text into a preference and amount; every failure, from an empty string
    /// to a parse exception or an unknown suffix, falls back to 100%. Commas, spaces and minus
    /// signs are stripped first, so "1,000" becomes 1000 and "-5" becomes 5.
    /// </summary>
    private void ParseKeyboardInput()
    {
        try
        {
            print("keyboardText: " + this.keyboardText);

            parseText = keyboardText.Replace(",", string.Empty);
            parseText = parseText.Replace(" ", string.Empty);
            parseText = parseText.Replace("-", string.Empty);

            if (parseText.Length == 0)
            {
                SetDefaultBuyQtyPreference();
                return;
            }
            
            // In percentage-only mode any '%' is dropped and the value is floored, and only 0 to
            // 100 is accepted: "42.9%" gives 42, while "150" falls back to 100%.
            if (qtysAllowedMode == QTYS_ALLOWED_MODE.PERCENTAGES_ONLY)
            {
                // try to make a % from the text
                parseText = parseText.Replace("%", string.Empty);
                Quadruple.Quad validPercentage = Quadruple.Quad.Floor(Quadruple.Quad.Parse(parseText));

                if (validPercentage >= 0 && validPercentage <= 100)
                {
                    BuyQtyInfo.CustomBuyQtyPreference = BuyQtyInfo.SelectedBuyQtyPreference = BUY_QTY_PREFERENCE.CUSTOM_PERCENTAGE;
                    BuyQtyInfo.CustomQty = BuyQtyInfo.SelectedQty = validPercentage;
                    if (this.onQuantityChanged != null)
                    {
                        this.onQuantityChanged();
                    }
                    return;
                }
                
                SetDefaultBuyQtyPreference();
                return;
            }
            
            // check for percentage
            if (parseText.Length > 1 && parseText[parseText.Length - 1] == '%')
            {
                float percentage = float.Parse(parseText.Substring(0, parseText.Length - 1));
                print("percentage: " + percentage);
                
                // percentage logic
                percentage = Mathf.Clamp(percentage, 1f, 100f);
                BuyQtyInfo.CustomBuyQtyPreference = BuyQtyInfo.SelectedBuyQtyPreference = BUY_QTY_PREFERENCE.CUSTOM_PERCENTAGE;
                BuyQtyInfo.CustomQty = BuyQtyInfo.SelectedQty = percentage;
                if (this.onQuantityChanged != null)
                {
                    this.onQuantityChanged();
                }
                return;
            }
            
            // check for max preceding symbol '@'
            bool isMaxPoss = parseText.Length > 1 && parseText[0] == '@';
            if (isMaxPoss)
            {
                parseText = parseText.Substring(1);
            }
            
            // check for CLM suffix
            string suffix = null;
            
            // Splits a trailing letter suffix from the leading digits and dots, e.g. "2.5m" gives
            // numericPart "2.5" and suffix "m". Anything after the first other character becomes
            // part of the suffix.
            if (parseText.Length > 1 && Char.IsLetter(parseText[parseText.Length - 1]))
            {
                var numericPart = new string(parseText.TakeWhile(c => c == '.' || Char.IsDigit(c)).ToArray());
                suffix = parseText.Substring(numericPart.Length, parseText.Length - numericPart.Length);
                
                UnityEngine.Debug.Log(String.Format("{0} {1} {2}", parseText, numericPart, suffix));
                parseText = numericPart;
            }
            
            // The number is floored after the suffix scales it, so "1.5k" gives 1500.
            Quadruple.Quad parsedNum = Quadruple.Quad.Parse(parseText);
            
            if (suffix != null)
            {
                // get the suffix index - (k = 0, m = 1, b = 2 etc.)
                string[] suffixes = NumberFormatting.NumberFormatNotation == NUMBER_FORMAT_NOTATION.TWO_LETTER
                    ? NumberFormatting.twoLetterSuffixes
                    : NumberFormatting.shortScaleAbreviatedSuffixes;
                
                List<string> suffixList = suffixes.ToList<string>();
                int suffixIndex = suffixList.FindIndex(x => x.Equals(suffix, StringComparison.OrdinalIgnoreCase));
                
                if (suffixIndex == -1)
                {
                    SetDefaultBuyQtyPreference();
                    return;
                }
                
                // (suffix index + 1 (k)) * 3 will give us an exponential value
                parsedNum *= Quadruple.Quad.Pow(10, (suffixIndex + 1) * 3);
            }
            parsedNum = Quadruple.Quad.Floor(parsedNum);
            
            // A whole-number amount under 1, e.g. "0.4", floors to 0 and is raised to 1.
            if (parsedNum == 0 && qtysAllowedMode != QTYS_ALLOWED_MODE.PERCENTAGES_ONLY)
            {
                parsedNum = 1;
            }
            
            print(string.Format("parsed num: {0}", NumberFormatting.MegaFormat(parsedNum)));

            BuyQtyInfo.CustomBuyQtyPreference = BuyQtyInfo.SelectedBuyQtyPreference = isMaxPoss ? BUY_QTY_PREFERENCE.CUSTOM_MAX_INTEGER : BUY_QTY_PREFERENCE.CUSTOM_INTEGER;
            BuyQtyInfo.CustomQty = BuyQtyInfo.SelectedQty = parsedNum;
        }
        catch (Exception ex)
        {
            print("ex: " + ex.Message);
            
            // defaults to 100%
            SetDefaultBuyQtyPreference();
        }
        
        // invoke delegate
        if (this.onQuantityChanged != null)
        {
            this.onQuantityChanged();
        }
    }

    /// <summary>
    /// Also the fallback after a failed parse, invoking onQuantityChanged itself.
    /// </summary>
    private void SetDefaultBuyQtyPreference()
    {
        print("defaulting to 100%");
        
        BuyQtyInfo.CustomBuyQtyPreference = BuyQtyInfo.SelectedBuyQtyPreference = BUY_QTY_PREFERENCE.CUSTOM_PERCENTAGE;
        BuyQtyInfo.CustomQty = BuyQtyInfo.SelectedQty = 100;
        
        // invoke delegate
        if (this.onQuantityChanged != null)
        {
            this.onQuantityChanged();
        }
    }

    public void UpdateBuyQtyLabel()
    {
        // Any preference without a case, such as SET_CUSTOM_QTY, throws. RadialButtonPressed maps
        // that choice to the stored custom preference so it is never selected.
        switch (this.BuyQtyInfo.SelectedBuyQtyPreference)
        {
            case BUY_QTY_PREFERENCE.PERCENTAGE:
            case BUY_QTY_PREFERENCE.CUSTOM_PERCENTAGE:
                this.BuyQtyLabel.text = NumberFormatting.MegaFormat(this.BuyQtyInfo.SelectedQty) + "%";
                break;
            case BUY_QTY_PREFERENCE.CUSTOM_INTEGER:
                this.BuyQtyLabel.text = NumberFormatting.MegaFormat(this.BuyQtyInfo.SelectedQty);
                break;
            case BUY_QTY_PREFERENCE.CUSTOM_MAX_INTEGER:
                this.BuyQtyLabel.text = "@" + NumberFormatting.MegaFormat(this.BuyQtyInfo.SelectedQty);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    public void RadialMenuClosed()
    {
        this.radialMenuController = null;
    }

    /// <summary>
    /// Toggles the radial menu: a second press while it is open closes it instead. The anchor comes
    /// from UIButton.current, so this must be called from an NGUI button event.
    /// </summary>
    public void OpenRadialMenu()
    {
        // Quantity changes are refused while any tutorial dialog sequence is running.
        if (Singleton<TutorialController>.Instance.CurrentDialogSequence != DIALOG_SEQUENCE.NONE)
        {
            Singleton<NotificationsController>.Instance.SpawnGenericNotification("Trade Quantity Disabled"
                , "Please try again later!", "trade", UI_ATLAS.ONE);
            return;
        }
        
        if (radialMenuController != null)
        {
            // close and exit
            radialMenuController.CloseMenu(false);
            return;
        }
        
        // close custom qty panel, if open
        if (this.customQtyPanelController != null)
        {
            // Closing the custom panel first keeps the panel and the menu from being open
            // together.
            this.customQtyPanelController.CloseButtonPressed();
        }
        
        // init the menu
        radialMenuController = RadialMenuPrefab.GetPooledInstance<BuyQtyRadialMenuController>(Singleton<GlobalUIController>.Instance.GlobalOverlayUI);

        List<BuyQtyRadialMenuActionItem> radialMenuActionItems = new List<BuyQtyRadialMenuActionItem>
        {
            new BuyQtyRadialMenuActionItem(RadialButtonPressed,
                new BuyQtyDetails(BUY_QTY_PREFERENCE.PERCENTAGE, 1)),
            
            new BuyQtyRadialMenuActionItem(RadialButtonPressed,
                new BuyQtyDetails(BUY_QTY_PREFERENCE.PERCENTAGE, 25)),

            new BuyQtyRadialMenuActionItem(RadialButtonPressed,
                new BuyQtyDetails(BUY_QTY_PREFERENCE.PERCENTAGE, 100)),

            new BuyQtyRadialMenuActionItem(RadialButtonPressed,
                new BuyQtyDetails(BuyQtyInfo.CustomBuyQtyPreference, BuyQtyInfo.CustomQty)),

            new BuyQtyRadialMenuActionItem(RadialButtonPressed,
                new BuyQtyDetails(BUY_QTY_PREFERENCE.SET_CUSTOM_QTY, 0)),
        };

        radialMenuController.Init(UIButton.current.GetComponent<UIWidget>(), radialMenuActionItems);
        radialMenuController.OpenMenu(RadialMenuClosed);
    }

    public void RadialButtonPressed()
    {
        // Reads the pressed slot from the radial button that raised UIButton.current, so it too
        // must run from a button event.
        var buttonController = UIButton.current.GetComponentInParent<BuyQtyRadialMenuButtonController>();

        var buyContent = buttonController.BuyQtyRadialMenuActionItem.BuyQtyDetails;
        

        // Choosing the set-custom slot first reselects the stored custom value, so the label is
        // valid while the keyboard is open.
        this.BuyQtyInfo.SelectedBuyQtyPreference = buyContent.Preference == BUY_QTY_PREFERENCE.SET_CUSTOM_QTY
            ? this.BuyQtyInfo.CustomBuyQtyPreference
            : buyContent.Preference;
        this.BuyQtyInfo.SelectedQty = buyContent.Preference == BUY_QTY_PREFERENCE.SET_CUSTOM_QTY
            ? this.BuyQtyInfo.CustomQty
            : buyContent.Qty;
        
        // custom buy qty
        if (buyContent.Preference == BUY_QTY_PREFERENCE.SET_CUSTOM_QTY)
        {
            // open panel
            this.keyboardText = string.Empty;
            this.customQtyPanelController = this.CustomQtyPanelControllerPrefab.GetPooledInstance<CustomQtyPanelController>(Singleton<GlobalUIController>.Instance.GlobalOverlayUI);
            this.customQtyPanelController.Init(this, CustomEntryLabelContents(), qtysAllowedMode);

            tsk = TouchScreenKeyboard.Open(this.keyboardText, TouchScreenKeyboardType.ASCIICapable, false, false, false, false,
                    "123, 123e10, 10%, etc.");
        }
        else
        {
            // invoke delegate
            if (this.onQuantityChanged != null)
            {
                this.onQuantityChanged();
            }
        }

        // Runs for both branches, so the radial menu always closes after a choice.
        this.radialMenuController.CloseMenu(false);
        this.UpdateBuyQtyLabel();
    }

    public void CustomQtyPanelControllerClosed()
    {
        // The keyboard is closed and released, so Update stops asking the closed panel to close.
        if (this.tsk != null)
        {
            this.tsk.active = false;
            this.tsk = null;
        }
    }
}
