/*
 * Shows the current game as an export string in an editable text field and can load a game from
 * whatever text the field holds. If the parse throws or returns null, an error notification
 * appears and the current game is left unchanged. A successful parse replaces the game state and
 * shows a confirmation notification.
 */
using System;
using UnityEngine;

public class ImportExportPanelController : CloseablePanel {
	public UIInput TextInput;
	public UILabel InfoLabel;
	public UIButton ImportButton;

	public UIScrollView UIScrollView;

	protected override void ResetState() {
		base.ResetState();
		ShowCurrentGameState();
	}

	void ShowCurrentGameState() {
		// Brings the saved game state up to date so the export reflects the current session.
		Singleton<DataController>.Instance.UpdateGameStateForSave();
		var exportString = Singleton<DataController>.Instance.ExportGameString(GS);
		// The scroll view is reset both before and after the text changes so it fits the new
		// contents from the top.
		UIScrollView.ResetPosition();
		TextInput.value = exportString;
		UIScrollView.ResetPosition();
		
		ImportButton.isEnabled = true;
	}
    
	public void ImportButtonPressed() {
		LoadGameFromImportedString(TextInput.value);
	}

	void LoadGameFromImportedString(string importStr) {
		GameState importedGameState = null;
		try {
			importedGameState = Singleton<DataController>.Instance.GameStateFromExportString(importStr);
		} catch (Exception e) {
			Debug.LogWarning("exception in importing game state: " + e.Message);
		}

		if (importedGameState == null) {
			Singleton<NotificationsController>.Instance.SpawnGenericNotification("Import Error",
				"Unable to parse input as a valid game state.", string.Empty, UI_ATLAS.ONE);
			return;
		}

		Singleton<DataController>.Instance.ResetGameWithNewGameState(importedGameState);
		Singleton<NotificationsController>.Instance.SpawnGenericNotification(
			"Save Game Imported!", string.Empty, string.Empty, UI_ATLAS.ONE);
	}
}
