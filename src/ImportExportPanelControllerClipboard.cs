/*
 * Copies the current game's export string to the system clipboard and imports a game from the
 * clipboard's text. Import follows the same path as the text-field panel: a failed or null parse
 * shows an error notification, and a successfully parsed state replaces the running game.
 */
using System;

public class ImportExportPanelControllerClipboard : CloseablePanel {

	public void ExportButtonPressed() {
		// Save data is refreshed before exporting so the string matches the current session.
		Singleton<DataController>.Instance.UpdateGameStateForSave();
		var exportString = Singleton<DataController>.Instance.ExportGameString(GS);
		UniPasteBoard.SetClipBoardString(exportString);

		Singleton<NotificationsController>.Instance.SpawnGenericNotification("Exported", "Game state saved to clipboard!", string.Empty, UI_ATLAS.ONE);
	}
	
	public void ImportButtonPressed() {
		LoadGameFromImportedString(UniPasteBoard.GetClipBoardString());
	}
	
	void LoadGameFromImportedString(string importStr) {
		GameState importedGameState = null;
		try {
			importedGameState = Singleton<DataController>.Instance.GameStateFromExportString(importStr);
		} catch (Exception e) {
			UnityEngine.Debug.LogWarning("exception in importing game state: " + e.Message);
		}

		if (importedGameState == null) {
			Singleton<NotificationsController>.Instance.SpawnGenericNotification("Import Error",
				"Unable to parse input as a valid game state.", string.Empty, UI_ATLAS.ONE);
			return;
		}
		
		if (importedGameState != null) {
			Singleton<DataController>.Instance.ResetGameWithNewGameState(importedGameState);
			Singleton<NotificationsController>.Instance.SpawnGenericNotification(
				"Save Game Imported!", string.Empty, string.Empty, UI_ATLAS.ONE);
		}
	}
}
