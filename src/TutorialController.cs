/*
 * Runs the tutorial dialogs: requested sequences go into a queue, and one at a time is shown
 * through a pooled DialogPanelController, while UI objects named by the current line are moved
 * onto the dialog panel so they stand out. Two polls drive it: every 0.25 s CheckAdvanceConditions
 * tests the current line's advance condition, and every second CheckTriggerConditions tests armed
 * triggers and spawns their dialogs. CheckDialogSpawnsAndTriggers arms a trigger for each relevant
 * sequence not yet finished. DialogCompleted records the sequence as finished in GS, puts the
 * moved objects back, shows the next queued dialog and re-arms the triggers. A game state change
 * clears all of this state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TutorialController : Singleton<TutorialController>
{
  public DialogPanelController DialogControllerPrefab;
  /// <summary>
  /// The sequence on screen, or NONE; SpawnDialog and DialogCompleted show a new dialog only while
  /// it is NONE.
  /// </summary>
  public DIALOG_SEQUENCE CurrentDialogSequence;

  /// <summary>
  /// Only cleared by ResetTutorialState; the per-line condition is read from
  /// DialogController.CurrentDialogLine instead.
  /// </summary>
  public DIALOG_ADVANCE_CONDITION DialogAdvanceCondition;
  /// <summary>
  /// The pooled panel now showing a dialog; null when no dialog is shown, which makes
  /// CheckAdvanceConditions return early.
  /// </summary>
  public DialogPanelController DialogController;

  /// <summary>
  /// First in, first out: the next dialog shown is always the one at index 0, and ShowDialog
  /// removes it.
  /// </summary>
  public List<GameDialog> QueuedDialogs = new List<GameDialog>();

  private Transform originalDialogItemParent;
  private Vector3 originalDialogItemPosition;
  /// <summary>
  /// Conditions still being polled by CheckTriggerConditions; an entry is removed once its
  /// condition is met.
  /// </summary>
  private List<DIALOG_TRIGGER_CONDITION> DialogTriggers = new List<DIALOG_TRIGGER_CONDITION>();
  
  /// <summary>
  /// The object highlighted by the previous line, so consecutive lines naming the same object keep
  /// the highlight instead of rebuilding it.
  /// </summary>
  private DIALOG_GAME_OBJECT previousLineDialogGameObject;
  /// <summary>
  /// Objects currently moved onto the dialog panel, each recording where it came from so it can be
  /// put back.
  /// </summary>
  private List<TutorialGameObject> tutorialGameObjects = new List<TutorialGameObject>();

  private void Start()
  {
    // The polled methods are named by string, so renaming either method silently stops its
    // polling.
    InvokeRepeating("CheckAdvanceConditions", 0.25f, 0.25f);
    InvokeRepeating("CheckTriggerConditions", 1f, 1f);
  }

  protected override void GameStateChanged(GameState gs)
  {
    base.GameStateChanged(gs);
    // Highlighted objects go back to their original parents before ResetTutorialState returns the
    // panel to the pool, so none stay attached to a pooled panel.
    previousLineDialogGameObject = DIALOG_GAME_OBJECT.NONE;
    ReparentTutorialGameObjectsToOriginal();
    ResetTutorialState();
  }

  /// <summary>
  /// Clears the queue, triggers and current sequence, and returns any open panel to the pool.
  /// </summary>
  private void ResetTutorialState()
  {
    CurrentDialogSequence = DIALOG_SEQUENCE.NONE;
    DialogTriggers.Clear();
    DialogAdvanceCondition = DIALOG_ADVANCE_CONDITION.NONE;
    QueuedDialogs.Clear();
    if (DialogController != null)
    {
      DialogController.ReturnToPool();
      DialogController = null;
    }
  }

  public void AddDialogSequenceAsComplete(DIALOG_SEQUENCE s)
  {
    AddDialogSequencesAsComplete(new[] {s});
  }

  /// <summary>
  /// Marks each sequence as both started and finished in GS; the Contains checks keep the lists
  /// free of duplicates, so calling this twice changes nothing.
  /// </summary>
  public void AddDialogSequencesAsComplete(DIALOG_SEQUENCE[] s)
  {
    foreach (var item in s)
    {
      if (!GS.DialogsStarted.Contains((int) item)) GS.DialogsStarted.Add((int) item);
      if (!GS.DialogsFinished.Contains((int) item)) GS.DialogsFinished.Add((int) item);
    }
  }

  /// <summary>
  /// Queues a dialog and shows it at once when nothing else is on screen; sequences that are
  /// finished, already queued or currently showing are ignored, so pollers may call this
  /// repeatedly.
  /// </summary>
  public void SpawnDialog(DIALOG_SEQUENCE seq)
  {
    // 1. Check to see if the dialog is finished. If so, just return.
    if (GS.DialogsFinished.Contains((int) seq))
    {
      return;
    }
    
    // 2. Check to see if the dialog already has been queued. If so, just return.
    if (QueuedDialogs.Any(i => i.DialogSequence == seq))
    {
      return;
    }
    
    // 3. Check to see if this dialog is currently being shown. If so, just return.
    if (CurrentDialogSequence == seq)
    {
      return;
    }

    // The dialog is queued before the offline-earnings check, so it stays queued even when it
    // can't be shown yet.
    var dialog = GameData.GameDialog.Find(i => i.DialogSequence == seq);
    QueuedDialogs.Add(dialog);

    // 4. Check to see if Offline Earnings are being displayed. If so, just return.
    var offlineEarningsPanel = FindObjectOfType<OfflineEarningsPanel>();
    // While the offline earnings panel exists the dialog waits in the queue;
    // SpawnDialogIfAnyQueued can show it later.
    if (offlineEarningsPanel != null)
    {
      return;
    }

    // If another dialog is on screen, this one waits until DialogCompleted shows the head of the
    // queue.
    if (CurrentDialogSequence == DIALOG_SEQUENCE.NONE)
    {
      ShowDialog(dialog);
    }
  }

  /// <summary>
  /// Shows the head of the queue when no dialog is on screen, e.g. after something that blocked
  /// SpawnDialog has gone away.
  /// </summary>
  public void SpawnDialogIfAnyQueued()
  {
    if (CurrentDialogSequence == DIALOG_SEQUENCE.NONE && QueuedDialogs.Count > 0)
    {
      ShowDialog(QueuedDialogs[0]);
    }
  }

  private void ShowDialog(GameDialog dialog)
  {
    // Open panels and action menus are closed first so the dialog overlay is the only thing on
    // top.
    GlobalUIController.Instance.CloseAllOpenGamePanels();
    GlobalUIController.Instance.CloseAllActionMenus(true);
    // The panel is taken from a pool and parented under the global overlay UI.
    DialogController = DialogControllerPrefab.GetPooledInstance<DialogPanelController>(GlobalUIController.Instance.GlobalOverlayUI);
    CurrentDialogSequence = dialog.DialogSequence;
    DialogController.InitWithDialog(dialog);
    // Must follow the assignment of DialogController, because highlighting reparents objects onto
    // that controller's panel.
    ResetTutorialGameObjects(DialogController.GameDialog.DialogLines[0]);
    // Removes by reference, using the controller's GameDialog rather than the argument, and then
    // records the sequence as started.
    QueuedDialogs.Remove(DialogController.GameDialog);
    if (!GS.DialogsStarted.Contains((int) CurrentDialogSequence)) GS.DialogsStarted.Add((int) CurrentDialogSequence);
  }

  /// <summary>
  /// Called as each line of the current dialog starts, so the highlight follows the line.
  /// </summary>
  public void DialogLineStarted(DialogLine line)
  {
    // is this a NEW line - is this a line with a tutorial object to highlight?
    ResetTutorialGameObjects(line);
  }
  
  /// <summary>
  /// Moves the UI objects named by a line onto the dialog panel. When the line names the same
  /// object as the previous line nothing changes; when it names a different object, or NONE, the
  /// earlier objects are first put back. Example: lines naming HATCH_BUTTON, HATCH_BUTTON, NONE
  /// highlight the button on the first line, keep it on the second and restore it on the third.
  /// </summary>
  private void ResetTutorialGameObjects(DialogLine line)
  {
    if (tutorialGameObjects.Count > 0 && line.DialogGameObject != previousLineDialogGameObject)
    {
      ReparentTutorialGameObjectsToOriginal();
    }

    // The NONE case inside the switch is unreachable because this condition already excludes NONE.
    if (line.DialogGameObject != DIALOG_GAME_OBJECT.NONE && line.DialogGameObject != previousLineDialogGameObject)
    {
      switch (line.DialogGameObject)
      {
        case DIALOG_GAME_OBJECT.NONE:
          break;
        case DIALOG_GAME_OBJECT.LARVAE_SCREEN_BUTTON:
          AddTutorialGameObject(GlobalUIController.Instance.LowerMenuController.Buttons[RESOURCE_TYPE.LARVAE].gameObject);
          break;
        case DIALOG_GAME_OBJECT.MEAT_SCREEN_BUTTON:
          AddTutorialGameObject(GlobalUIController.Instance.LowerMenuController.Buttons[RESOURCE_TYPE.MEAT].gameObject);
          break;
        case DIALOG_GAME_OBJECT.TERRITORY_SCREEN_BUTTON:
          AddTutorialGameObject(GlobalUIController.Instance.LowerMenuController.Buttons[RESOURCE_TYPE.TERRITORY].gameObject);
          break;
        case DIALOG_GAME_OBJECT.ENERGY_SCREEN_BUTTON:
          AddTutorialGameObject(GlobalUIController.Instance.LowerMenuController.Buttons[RESOURCE_TYPE.ENERGY].gameObject);
          break;
        case DIALOG_GAME_OBJECT.MUTATION_SCREEN_BUTTON:
          AddTutorialGameObject(GlobalUIController.Instance.LowerMenuController.Buttons[RESOURCE_TYPE.MUTAGEN].gameObject);
          break;
        case DIALOG_GAME_OBJECT.INVASIONS_SCREEN_BUTTON:
          AddTutorialGameObject(GlobalUIController.Instance.LowerMenuController.Buttons[RESOURCE_TYPE.INVASION].gameObject);
          break;
        case DIALOG_GAME_OBJECT.HATCH_BUTTON:
          // Several cases switch screens, and some also select a unit, before reading the button,
          // because CurrentScreenController and its action buttons refer to whichever screen and
          // item are active.
          GlobalUIController.Instance.SwitchScreenIfNeeded(RESOURCE_TYPE.MEAT);
          AddTutorialGameObject(GlobalUIController.Instance.CurrentScreenController.MidActionButtonController.gameObject);
          break;
        case DIALOG_GAME_OBJECT.TWINS_BUTTON:
          GlobalUIController.Instance.SwitchScreenIfNeeded(RESOURCE_TYPE.MEAT);
          GlobalUIController.Instance.CurrentScreenController.SelectScreenItemController((int) MEAT_UNIT_TYPE.DRONE, true);
          AddTutorialGameObject(GlobalUIController.Instance.CurrentScreenController.LeftActionButtonController.gameObject);
          break;
        case DIALOG_GAME_OBJECT.FASTER_BUTTON:
          GlobalUIController.Instance.SwitchScreenIfNeeded(RESOURCE_TYPE.MEAT);
          GlobalUIController.Instance.CurrentScreenController.SelectScreenItemController((int) MEAT_UNIT_TYPE.DRONE, true);
          AddTutorialGameObject(GlobalUIController.Instance.CurrentScreenController.RightActionButtonController.gameObject);
          break;
        case DIALOG_GAME_OBJECT.DRONE_BUTTON:
          GlobalUIController.Instance.SwitchScreenIfNeeded(RESOURCE_TYPE.MEAT);
          AddTutorialGameObject(GlobalUIController.Instance.CurrentScreenController.ScreenItemControllers[(int) MEAT_UNIT_TYPE.DRONE].gameObject);
          break;
        case DIALOG_GAME_OBJECT.SCREEN_INFO:
          AddTutorialGameObject(GlobalUIController.Instance.ScreenInfoLabel.gameObject);
          AddTutorialGameObject(GlobalUIController.Instance.ScreenUnitCountLabel.gameObject);
          break;
        case DIALOG_GAME_OBJECT.HATCHERY_BUTTON:
          GlobalUIController.Instance.SwitchScreenIfNeeded(RESOURCE_TYPE.LARVAE);
          AddTutorialGameObject(GlobalUIController.Instance.CurrentScreenController.LeftActionButtonController.gameObject);
          break;
        case DIALOG_GAME_OBJECT.QUEEN_BUTTON:
          GlobalUIController.Instance.SwitchScreenIfNeeded(RESOURCE_TYPE.MEAT);
          AddTutorialGameObject(GlobalUIController.Instance.CurrentScreenController.ScreenItemControllers[(int) MEAT_UNIT_TYPE.QUEEN].gameObject);
          break;
        case DIALOG_GAME_OBJECT.QUEEN_UI:
          GlobalUIController.Instance.SwitchScreenIfNeeded(RESOURCE_TYPE.MEAT);
          AddTutorialGameObject(GlobalUIController.Instance.CurrentScreenController.MidActionButtonController.gameObject);
          AddTutorialGameObject(GlobalUIController.Instance.ScreenInfoLabel.gameObject);
          AddTutorialGameObject(GlobalUIController.Instance.ScreenUnitCountLabel.gameObject);
          break;
        case DIALOG_GAME_OBJECT.SWARMLING_BUTTON:
          GlobalUIController.Instance.SwitchScreenIfNeeded(RESOURCE_TYPE.TERRITORY);
          AddTutorialGameObject(GlobalUIController.Instance.CurrentScreenController.ScreenItemControllers[(int) TERRITORY_UNIT_TYPE.SWARMLING].gameObject);
          break;
        case DIALOG_GAME_OBJECT.EXPANSION_BUTTON:
          GlobalUIController.Instance.SwitchScreenIfNeeded(RESOURCE_TYPE.LARVAE);
          AddTutorialGameObject(GlobalUIController.Instance.CurrentScreenController.RightActionButtonController.gameObject);
          break;
        case DIALOG_GAME_OBJECT.EMPOWER_BUTTON:
          GlobalUIController.Instance.SwitchScreenIfNeeded(RESOURCE_TYPE.TERRITORY);
          GlobalUIController.Instance.CurrentScreenController.SelectScreenItemController((int) TERRITORY_UNIT_TYPE.SWARMLING, true);
          AddTutorialGameObject(GlobalUIController.Instance.CurrentScreenController.RightActionButtonController.gameObject);
          break;
        case DIALOG_GAME_OBJECT.CRYSTAL_BUTTON:
          GlobalUIController.Instance.SwitchScreenIfNeeded(RESOURCE_TYPE.ENERGY);
          AddTutorialGameObject(GlobalUIController.Instance.CurrentScreenController.ScreenItemControllers[(int) ENERGY_UNIT_TYPE.CRYSTAL].gameObject);
          break;
        case DIALOG_GAME_OBJECT.ELIXIRS_MENU_BUTTON:
          ElixirMenuController.Instance.SetElixirsMenuButtonState();
          AddTutorialGameObject(ElixirMenuController.Instance.ElixirsMenuButton);
          break;
        default:
          // Any DIALOG_GAME_OBJECT value without a case here throws, so adding a new value needs a
          // case.
          throw new ArgumentOutOfRangeException();
      }

      // Only objects added in this call are in the list, because the earlier ones were restored
      // and cleared above.
      ReparentTutorialGameObjectsToDialog();
    }

    // Recorded even for NONE, so a later line naming an object is treated as new.
    previousLineDialogGameObject = line.DialogGameObject;
  }

  /// <summary>
  /// Forces the stored buy quantity and preference for one screen button to the given values, so
  /// the tutorial's buy step can be done. It runs on every advance poll, but the labels are updated
  /// and the notification is shown only when a value actually differs.
  /// </summary>
  private void DefaultBuyQtyPreference(RESOURCE_TYPE resourceType, SCREEN_BUTTON_POSITION position, Quadruple.Quad qty, BUY_QTY_PREFERENCE preference)
  {
    // ensure the purchase qty for this button is at a minimum for the tutorial
    var screenResourceType = (int)resourceType + 1;
    var actionButtonPosition = (int) position + 1;
    // The key is the decimal digits of both one-based numbers joined together; for example, if the
    // resource type is 1 and the position is 0, that gives "2" and "1", so the key is 21.
    var key = int.Parse(screenResourceType + string.Empty + actionButtonPosition);
    var info = GS.ScreenButtonsBuyQtyInfo[key];
    
    if (info.SelectedQty != qty || info.SelectedBuyQtyPreference != preference)
    {
      info.SelectedQty = qty;
      info.SelectedBuyQtyPreference = preference;
      // Only the BuyQtyController objects holding this same info object refresh their labels.
      foreach (var buyQty in FindObjectsOfType<BuyQtyController>())
      {
        if (buyQty.BuyQtyInfo == info) buyQty.UpdateBuyQtyLabel();
      }
      GlobalUIController.Instance.UpdateUI();
      NotificationsController.Instance.SpawnGenericNotification("Trade Qty Reset", "Qty reset to allow the tutorial to continue!", string.Empty, UI_ATLAS.ONE);
    }
  }

  /// <summary>
  /// Null objects are skipped, so a missing UI element is simply not highlighted and never needs
  /// restoring.
  /// </summary>
  private void AddTutorialGameObject(GameObject go)
  {
    if (go == null)
    {
      return;
    }
    tutorialGameObjects.Add(new TutorialGameObject(go));    
  }

  private void ReparentTutorialGameObjectsToDialog()
  {
    foreach (var tutorialGameObject in tutorialGameObjects)
    {
      tutorialGameObject.ReparentOntoPanel(DialogController.PanelForHighlightedGameObjects);
    }
  }

  /// <summary>
  /// Puts every highlighted object back under its original parent and then empties the list.
  /// </summary>
  private void ReparentTutorialGameObjectsToOriginal()
  {
    foreach (var item in tutorialGameObjects)
    {
      item.RestoreGameObjectToOriginalParent();
      // After moving back, a UIWidget's anchors are reset and updated so its layout is
      // recalculated under the original parent.
      var widget = item.GameObject.GetComponent<UIWidget>();
      if (widget != null)
      {
        widget.ResetAndUpdateAnchors();
      }
    }
    tutorialGameObjects.Clear();
  }

  /// <summary>
  /// Called when the shown dialog ends, and both started and finished are recorded in GS.
  /// </summary>
  public void DialogCompleted()
  {
    AddDialogSequenceAsComplete(CurrentDialogSequence);

    if (tutorialGameObjects.Count > 0)
    {
      ReparentTutorialGameObjectsToOriginal();
    }
    
    previousLineDialogGameObject = DIALOG_GAME_OBJECT.NONE;
    // The reference is dropped so CheckAdvanceConditions stops polling the finished panel.
    DialogController = null;
    // The sequence is copied before it is cleared, because the notification switch below needs it
    // while the next dialog needs NONE.
    var dialogSequence = CurrentDialogSequence;
    CurrentDialogSequence = DIALOG_SEQUENCE.NONE;

    switch (dialogSequence)
    {
        case DIALOG_SEQUENCE.FIRST_NEXUS_BOUGHT:
          NotificationsController.Instance.SpawnGenericNotification("SHOP UNLOCKED!", "Trade crytals for elixirs, or buy more crystals in the shop.", "shop", UI_ATLAS.ONE);
          break;
        case DIALOG_SEQUENCE.SWARM_LORDS_UNLOCKED:
          NotificationsController.Instance.SpawnGenericNotification("CHALLENGE PACK AVAILABLE!", "Check it out in the shop - 2x the invaders and +1000 Crystals!", "shop", UI_ATLAS.ONE);
          break;
    }

    // show the next dialog, if there is one
    if (CurrentDialogSequence == DIALOG_SEQUENCE.NONE && QueuedDialogs.Count > 0)
    {
      // The finished dialog has already been removed from the queue, so index 0 is the next one
      // waiting.
      ShowDialog(QueuedDialogs[0]);
    }

    // Re-arms the triggers against the updated finished list and may spawn WELCOME or
    // FIRST_ELIXIR.
    CheckDialogSpawnsAndTriggers();
  }

  /// <summary>
  /// Runs every second. It does nothing when no triggers are armed or progress is paused. Each
  /// armed condition that is met spawns its dialog and is disarmed.
  /// </summary>
  private void CheckTriggerConditions()
  {
    if (DialogTriggers.Count == 0)
    {
      return;
    }

    if (GameController.Instance.PauseProgress)
    {
      return;
    }
    
    // Walks backwards so that removing the current entry does not shift entries that have not been
    // checked yet.
    for (var i = DialogTriggers.Count - 1; i >= 0; i--)
    {
      var trigger = DialogTriggers[i];
      var spawnDialog = false;
      switch (trigger)
      {
        case DIALOG_TRIGGER_CONDITION.HATCHERY_UPGRADE_AVAILABLE:
          spawnDialog = GS.Larvae.CanAffordHatcheriesUpgradeLevels(1);
          if (spawnDialog)
          {
            SpawnDialog(DIALOG_SEQUENCE.HATCHERY_UPGRADE_AVAILABLE);
          }

          break;
        case DIALOG_TRIGGER_CONDITION.DRONE_FASTER_UPGRADE_AVAILABLE:
          spawnDialog = GS.MeatUnits[(int) MEAT_UNIT_TYPE.DRONE].CanAffordFasterUpgradeLevels(1);
          if (spawnDialog)
          {
            SpawnDialog(DIALOG_SEQUENCE.DRONE_FASTER_UPGRADE_AVAILABLE);
          }

          break;
        case DIALOG_TRIGGER_CONDITION.TWINS_UPGRADE_AVAILABLE:
          spawnDialog = GS.MeatUnits[(int) MEAT_UNIT_TYPE.DRONE].CanAffordTwinUpgradeLevels(1);
          if (spawnDialog)
          {
            SpawnDialog(DIALOG_SEQUENCE.TWINS_UPGRADE_AVAILABLE);
          }

          break;
        case DIALOG_TRIGGER_CONDITION.EXPANSION_AVAILABLE:
          spawnDialog = GS.Larvae.CanAffordExpansionsUpgradeLevels(1);
          if (spawnDialog)
          {
            SpawnDialog(DIALOG_SEQUENCE.EXPANSION_AVAILABLE);
          }
          break;
        case DIALOG_TRIGGER_CONDITION.TERRITORY_SCREEN_UNLOCKED:
          spawnDialog = GS.TerritoryScreenUnlocked;
          if (spawnDialog)
          {
            SpawnDialog(DIALOG_SEQUENCE.TERRITORY_SCREEN_UNLOCKED);
          }

          break;
        case DIALOG_TRIGGER_CONDITION.ENERGY_SCREEN_UNLOCKED:
          spawnDialog = GS.EnergyScreenUnlocked;
          if (spawnDialog)
          {
            SpawnDialog(DIALOG_SEQUENCE.ENERGY_SCREEN_UNLOCKED);
          }

          break;
        case DIALOG_TRIGGER_CONDITION.MUTATION_SCREEN_UNLOCKED:
          spawnDialog = GS.MutationScreenUnlocked;
          if (spawnDialog)
          {
            SpawnDialog(DIALOG_SEQUENCE.MUTATION_SCREEN_UNLOCKED);
          }

          break;
        case DIALOG_TRIGGER_CONDITION.FIRST_NEXUS_BOUGHT:
          spawnDialog = GS.EnergyUnits[(int) ENERGY_UNIT_TYPE.NEXUS].Count >= 1;
          if (spawnDialog)
          {
            SpawnDialog(DIALOG_SEQUENCE.FIRST_NEXUS_BOUGHT);
          }
          break;
        case DIALOG_TRIGGER_CONDITION.THIRD_NEXUS_BOUGHT:
          spawnDialog = GS.EnergyUnits[(int) ENERGY_UNIT_TYPE.NEXUS].Count >= 3;
          if (spawnDialog)
          {
            SpawnDialog(DIALOG_SEQUENCE.THIRD_NEXUS_BOUGHT);
          }

          break;
        case DIALOG_TRIGGER_CONDITION.FOURTH_NEXUS_BOUGHT:
          spawnDialog = GS.EnergyUnits[(int) ENERGY_UNIT_TYPE.NEXUS].Count >= 4;
          if (spawnDialog)
          {
            SpawnDialog(DIALOG_SEQUENCE.FOURTH_NEXUS_BOUGHT);
          }

          break;
        case DIALOG_TRIGGER_CONDITION.FIFTH_NEXUS_BOUGHT:
          spawnDialog = GS.EnergyUnits[(int) ENERGY_UNIT_TYPE.NEXUS].Count >= 5;
          if (spawnDialog)
          {
            SpawnDialog(DIALOG_SEQUENCE.FIFTH_NEXUS_BOUGHT);
          }

          break;
        case DIALOG_TRIGGER_CONDITION.EMPOWER_AVAILABLE:
          spawnDialog = GS.TerritoryUnits[(int) TERRITORY_UNIT_TYPE.SWARMLING].MaxPossibleEmpowerUpgrades() > 0;
          if (spawnDialog)
          {
            SpawnDialog(DIALOG_SEQUENCE.EMPOWER_AVAILABLE);
          }

          break;
        case DIALOG_TRIGGER_CONDITION.ASCENSION_AVAILABLE:
          spawnDialog = GS.RocketFuel >= GS.AscensionCost && GS.MutationScreenUnlocked;
          if (spawnDialog)
          {
            SpawnDialog(DIALOG_SEQUENCE.ASCENSION_AVAILABLE);
          }

          break;
        case DIALOG_TRIGGER_CONDITION.ASCENDED:
          spawnDialog = GS.Mutagen.AscensionUpgrade.Count > 0;
          if (spawnDialog)
          {
            SpawnDialog(DIALOG_SEQUENCE.ASCENDED);
          }
          break;
        case DIALOG_TRIGGER_CONDITION.ASCENDED_TWICE:
          spawnDialog = GS.Mutagen.AscensionUpgrade.Count >= 2;
          if (spawnDialog)
          {
            // The ASCENDED_TWICE trigger spawns the SWARM_LORDS_UNLOCKED sequence, not a sequence
            // with its own name.
            SpawnDialog(DIALOG_SEQUENCE.SWARM_LORDS_UNLOCKED);
          }
          break;
      }

      // A trigger that is not met stays armed and is tested again next second.
      if (spawnDialog)
      {
        DialogTriggers.Remove(trigger);
      }
    }
  }

  /// <summary>
  /// Runs every 0.25 s and asks the panel to advance once the current line's condition holds; lines
  /// with no condition are left to the panel.
  /// </summary>
  private void CheckAdvanceConditions()
  {
    if (DialogController == null || DialogController.CurrentDialogLine.AdvanceCondition == DIALOG_ADVANCE_CONDITION.NONE)
    {
      return;
    }

    var advanceDialog = false;
    switch (DialogController.CurrentDialogLine.AdvanceCondition)
    {
      case DIALOG_ADVANCE_CONDITION.NONE:
        break;
      case DIALOG_ADVANCE_CONDITION.OPENED_LARVAE_SCREEN:
        advanceDialog = GlobalUIController.Instance.CurrentScreenController.ScreenResourceType == RESOURCE_TYPE.LARVAE;
        break;
      case DIALOG_ADVANCE_CONDITION.OPENED_MEAT_SCREEN:
        advanceDialog = GlobalUIController.Instance.CurrentScreenController.ScreenResourceType == RESOURCE_TYPE.MEAT;
        break;
      case DIALOG_ADVANCE_CONDITION.OPENED_TERRITORY_SCREEN:
        advanceDialog = GlobalUIController.Instance.CurrentScreenController.ScreenResourceType == RESOURCE_TYPE.TERRITORY;
        break;
      case DIALOG_ADVANCE_CONDITION.OPENED_ENERGY_SCREEN:
        advanceDialog = GlobalUIController.Instance.CurrentScreenController.ScreenResourceType == RESOURCE_TYPE.ENERGY;
        break;
      case DIALOG_ADVANCE_CONDITION.OPENED_MUTATION_SCREEN:
        advanceDialog = GlobalUIController.Instance.CurrentScreenController.ScreenResourceType == RESOURCE_TYPE.MUTAGEN;
        break;
      case DIALOG_ADVANCE_CONDITION.OPENED_INVASION_SCREEN:
        advanceDialog = GlobalUIController.Instance.CurrentScreenController.ScreenResourceType == RESOURCE_TYPE.INVASION;
        break;
      case DIALOG_ADVANCE_CONDITION.BOUGHT_DRONES:
        // Purchase steps first force the button's buy quantity, so the purchase the line waits for
        // is possible, and then check whether it happened.
        DefaultBuyQtyPreference(RESOURCE_TYPE.MEAT, SCREEN_BUTTON_POSITION.MID, 100, BUY_QTY_PREFERENCE.PERCENTAGE);
        advanceDialog = GS.PlayerStats[(int) PLAYER_STAT_TYPE.NUMBER_OF_DRONES_BOUGHT - 1] > 0;
        break;
      case DIALOG_ADVANCE_CONDITION.SELECTED_DRONE:
        advanceDialog = GlobalUIController.Instance.CurrentScreenController.SelectedItemIndex == (int) MEAT_UNIT_TYPE.DRONE;
        break;
      case DIALOG_ADVANCE_CONDITION.HATCHERY_BOUGHT:
        DefaultBuyQtyPreference(RESOURCE_TYPE.LARVAE, SCREEN_BUTTON_POSITION.LEFT, 1, BUY_QTY_PREFERENCE.CUSTOM_INTEGER);
        advanceDialog = GS.Larvae.HatcheryUpgrade.Count > 0;
        break;
      case DIALOG_ADVANCE_CONDITION.SELECTED_QUEEN:
        advanceDialog = GlobalUIController.Instance.CurrentScreenController.SelectedItemIndex == (int) MEAT_UNIT_TYPE.QUEEN;
        break;
      case DIALOG_ADVANCE_CONDITION.FASTER_BOUGHT:
        DefaultBuyQtyPreference(RESOURCE_TYPE.MEAT, SCREEN_BUTTON_POSITION.RIGHT, 1, BUY_QTY_PREFERENCE.CUSTOM_INTEGER);
        advanceDialog = GS.MeatUnits[(int) MEAT_UNIT_TYPE.DRONE].FasterUpgrade.Count > 0;
        break;
      case DIALOG_ADVANCE_CONDITION.TWINS_BOUGHT:
        DefaultBuyQtyPreference(RESOURCE_TYPE.MEAT, SCREEN_BUTTON_POSITION.LEFT, 1, BUY_QTY_PREFERENCE.CUSTOM_INTEGER);
        advanceDialog = GS.MeatUnits[(int) MEAT_UNIT_TYPE.DRONE].TwinsUpgrade.Count > 0;
        break;
      case DIALOG_ADVANCE_CONDITION.SELECTED_SWARMLING:
        advanceDialog = GlobalUIController.Instance.CurrentScreenController.SelectedItemIndex == (int) TERRITORY_UNIT_TYPE.SWARMLING;
        break;
      case DIALOG_ADVANCE_CONDITION.EXPANSION_BOUGHT:
        DefaultBuyQtyPreference(RESOURCE_TYPE.LARVAE, SCREEN_BUTTON_POSITION.RIGHT, 1, BUY_QTY_PREFERENCE.CUSTOM_INTEGER);
        advanceDialog = GS.Larvae.ExpansionUpgrade.Count > 0;
        break;
      case DIALOG_ADVANCE_CONDITION.SELECTED_CRYSTAL:
        advanceDialog = GlobalUIController.Instance.CurrentScreenController.SelectedItemIndex == (int) ENERGY_UNIT_TYPE.CRYSTAL;
        if (advanceDialog)
        {
          // Crystals are awarded in the same poll in which the crystal selection is detected.
          GS.AwardAchievementPointsAsCrystals();
        }
        break;
      default:
        throw new ArgumentOutOfRangeException();
    }

    if (advanceDialog)
    {
      // Only the panel decides what advancing means; this method never changes the line itself.
      DialogController.AdvanceConditionMet();
    }
  }

  /// <summary>
  /// Spawns the always-due dialogs and adds a trigger for each sequence not yet finished; it runs
  /// from DialogCompleted and may also be called from elsewhere.
  /// </summary>
  public void CheckDialogSpawnsAndTriggers()
  {
    if (!GS.DialogsFinished.Contains((int) DIALOG_SEQUENCE.WELCOME))
    {
      SpawnDialog(DIALOG_SEQUENCE.WELCOME);
    }
    
    // since the user may not actually use the elixir in their inventory, check to see if they have them instead
    if (GS.ElixirItems.Count >= 1 && GS.ElixirItems[0].Count > 0)
    {
      // SpawnDialog ignores this once FIRST_ELIXIR is finished, so holding elixirs later has no
      // effect.
      SpawnDialog(DIALOG_SEQUENCE.FIRST_ELIXIR);
    }

    if (!GS.DialogsFinished.Contains((int) DIALOG_SEQUENCE.HATCHERY_UPGRADE_AVAILABLE))
    {
      DialogTriggers.Add(DIALOG_TRIGGER_CONDITION.HATCHERY_UPGRADE_AVAILABLE);
    }

    if (!GS.DialogsFinished.Contains((int) DIALOG_SEQUENCE.DRONE_FASTER_UPGRADE_AVAILABLE))
    {
      DialogTriggers.Add(DIALOG_TRIGGER_CONDITION.DRONE_FASTER_UPGRADE_AVAILABLE);
    }

    if (!GS.DialogsFinished.Contains((int) DIALOG_SEQUENCE.TWINS_UPGRADE_AVAILABLE))
    {
      DialogTriggers.Add(DIALOG_TRIGGER_CONDITION.TWINS_UPGRADE_AVAILABLE);
    }

    if (!GS.DialogsFinished.Contains((int) DIALOG_SEQUENCE.TERRITORY_SCREEN_UNLOCKED))
    {
      DialogTriggers.Add(DIALOG_TRIGGER_CONDITION.TERRITORY_SCREEN_UNLOCKED);
    }

    if (!GS.DialogsFinished.Contains((int) DIALOG_SEQUENCE.EXPANSION_AVAILABLE))
    {
      DialogTriggers.Add(DIALOG_TRIGGER_CONDITION.EXPANSION_AVAILABLE);
    }

    if (!GS.DialogsFinished.Contains((int) DIALOG_SEQUENCE.ENERGY_SCREEN_UNLOCKED))
    {
      DialogTriggers.Add(DIALOG_TRIGGER_CONDITION.ENERGY_SCREEN_UNLOCKED);
    }

    if (!GS.DialogsFinished.Contains((int) DIALOG_SEQUENCE.FIRST_NEXUS_BOUGHT))
    {
      DialogTriggers.Add(DIALOG_TRIGGER_CONDITION.FIRST_NEXUS_BOUGHT);
      // The shop button stays hidden until the FIRST_NEXUS_BOUGHT dialog has finished.
      GlobalUIController.Instance.ShopButton.gameObject.SetActive(false);
    }
    else
    {
      GlobalUIController.Instance.ShopButton.gameObject.SetActive(true);
    }

    if (!GS.DialogsFinished.Contains((int) DIALOG_SEQUENCE.THIRD_NEXUS_BOUGHT))
    {
      DialogTriggers.Add(DIALOG_TRIGGER_CONDITION.THIRD_NEXUS_BOUGHT);
    }

    if (!GS.DialogsFinished.Contains((int) DIALOG_SEQUENCE.FOURTH_NEXUS_BOUGHT))
    {
      DialogTriggers.Add(DIALOG_TRIGGER_CONDITION.FOURTH_NEXUS_BOUGHT);
    }
    
    if (!GS.DialogsFinished.Contains((int) DIALOG_SEQUENCE.FIFTH_NEXUS_BOUGHT))
    {
      DialogTriggers.Add(DIALOG_TRIGGER_CONDITION.FIFTH_NEXUS_BOUGHT);
    }

    if (!GS.DialogsFinished.Contains((int) DIALOG_SEQUENCE.MUTATION_SCREEN_UNLOCKED))
    {
      DialogTriggers.Add(DIALOG_TRIGGER_CONDITION.MUTATION_SCREEN_UNLOCKED);
    }

    // EMPOWER_AVAILABLE is armed only once the territory screen is unlocked; otherwise it waits
    // for a later call.
    if (!GS.DialogsFinished.Contains((int) DIALOG_SEQUENCE.EMPOWER_AVAILABLE) && GS.TerritoryScreenUnlocked)
    {
      DialogTriggers.Add(DIALOG_TRIGGER_CONDITION.EMPOWER_AVAILABLE);
    }

    if (!GS.DialogsFinished.Contains((int) DIALOG_SEQUENCE.ASCENSION_AVAILABLE))
    {
      DialogTriggers.Add(DIALOG_TRIGGER_CONDITION.ASCENSION_AVAILABLE);
    }

    if (!GS.DialogsFinished.Contains((int) DIALOG_SEQUENCE.ASCENDED))
    {
      DialogTriggers.Add(DIALOG_TRIGGER_CONDITION.ASCENDED);
    }

    // Armed while ASCENDED_TWICE is unfinished, but when met it spawns SWARM_LORDS_UNLOCKED, so
    // finishing that sequence does not disarm this trigger.
    if (!GS.DialogsFinished.Contains((int) DIALOG_SEQUENCE.ASCENDED_TWICE))
    {
      DialogTriggers.Add(DIALOG_TRIGGER_CONDITION.ASCENDED_TWICE);
    }
  }
}
