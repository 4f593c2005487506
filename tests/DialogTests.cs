/*
 * The tests write a resources folder of their own and point EngineHost.ResourcesPath at it. One
 * test opens the "intro" dialog with DialogController.Create and taps its next-sentence button
 * until the dialog is gone. The other sets up a RandomDialogController by hand, with its databases
 * loaded through Resources, and checks which numbered dialog it shows.
 */
using System;
using System.IO;
using MiteRa.CommonTools.Dialogs;
using UnityEngine;
using Xunit;

public class DialogTests : GameTest {
	// A resources folder of the test's own: the dialog and character databases and the art the dialog loads.
	private static void DialogResources() {
		string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DialogResources");
		Directory.CreateDirectory(Path.Combine(folder, "Dialogs"));
		// "sonar2" is the only key that the random-dialog test's index range can reach from its
		// base key "sonar".
		File.WriteAllText(Path.Combine(folder, "Dialogs", "test-dialogs.asset"), "{\"type\": \"MiteRa.CommonTools.Dialogs.DialogDatabase\", \"dialogs\": [{\"key\": \"intro\", \"defaultCharacter\": \"captain\", \"sentences\": ["
			+ "{\"character\": \"\", \"textKey\": \"\", \"text\": \"Dive!\"}, {\"character\": \"pilot\", \"textKey\": \"\", \"text\": \"Aye, captain.\"}]}, "
			+ "{\"key\": \"sonar2\", \"defaultCharacter\": \"pilot\", \"sentences\": [{\"character\": \"\", \"textKey\": \"\", \"text\": \"Ping.\"}]}]}");
		File.WriteAllText(Path.Combine(folder, "Dialogs", "test-characters.asset"), "{\"type\": \"MiteRa.CommonTools.Dialogs.CharacterDatabase\", \"characters\": ["
			+ "{\"name\": \"captain\", \"images\": [{\"format\": \"big\", \"path\": \"captain-big\"}]}, {\"name\": \"pilot\", \"images\": [{\"format\": \"big\", \"path\": \"pilot-big\"}]}]}");
		File.WriteAllText(Path.Combine(folder, "Arial.ttf"), "");
		foreach (string image in new string[] { "bandeau-final", "interf-btn-continuer", "captain-big", "pilot-big" }) {
			// The head of a PNG of 200x100: the stand-in reads only the size.
			byte[] head = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 0, 200, 0, 0, 0, 100 };
			File.WriteAllBytes(Path.Combine(folder, image + ".png"), head);
		}
		// The path is set only after every file has been written, so every later Resources load in
		// these tests reads this folder.
		EngineHost.ResourcesPath = folder;
	}

	[Fact]
	public void CreateGivesADialogThatShowsItsSentencesAndEndsOnTheNextButton() {
		DialogResources();
		MainCamera();
		DialogController dialog = DialogController.Create("Dialogs/test-dialogs", "intro", "Dialogs/test-characters");
		// The 60 frames let the dialog build its children before the text is read.
		Frames(60);
		TextMesh text = dialog.GetComponentInChildren<TextMesh>();
		Assert.Equal("Dive!", text.text);

		// The next button's screen rect is read once and used for both taps, because the button
		// itself does not move.
		Rect next = dialog.GetComponentInChildren<DialogNextSentenceButton>().GetComponent<GUITexture>().GetScreenRect();
		Tap(next.center);
		Frames(60);
		Assert.Equal("Aye, captain.", text.text);
		Tap(next.center);
		Frames(60);
		// UnityEngine.Object's equality makes a destroyed object compare equal to null, so this is
		// true once the dialog has been destroyed.
		Assert.True(dialog == null);
	}

	[Fact]
	public void RandomDialogShowsANumberedDialogOfItsBaseKey() {
		DialogResources();
		MainCamera();
		GameObject go = Place("Dialog", typeof(RandomDialogController));
		RandomDialogController dialog = go.GetComponent<RandomDialogController>();
		dialog.dialogDatabase = Resources.Load<DialogDatabase>("Dialogs/test-dialogs");
		dialog.characterDatabase = Resources.Load<CharacterDatabase>("Dialogs/test-characters");
		dialog.baseKey = "sonar";
		// With start 2 inclusive and end 3 exclusive, the only index is 2, so "sonar" plus 2 gives
		// "sonar2" and the choice is fixed.
		dialog.startInclusiveIndex = 2;
		dialog.endExclusiveIndex = 3;
		// The fields are all set before the object is activated, so they are in place when the
		// component wakes.
		go.SetActive(true);
		Frames(60);
		Assert.Equal("Ping.", dialog.GetComponentInChildren<TextMesh>().text);
	}
}
