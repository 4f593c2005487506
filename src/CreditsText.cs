/*
 * On Awake, joins localized headings and fixed credit lines, passes the last localized block
 * through SplitInLines with width 48, and writes the result into the TextMesh.
 */
using UnityEngine;
using MiteRa.CommonTools;

using MiteRa.CommonTools.Localization;

public class CreditsText : MonoBehaviour
{
	void Awake()
	{
		string text = L10n.GetText ("credits_title") + "\n\n";
		text += L10n.GetText ("credits1") + "\n\n";
		text += L10n.GetText ("credits_music") + "\n";
		text += "Alex MOREAU - Tidewave Studio\n\n";
		text += L10n.GetText ("credits_soundfx") + "\n";
		text += "Sam RIVIERE - Deepnote Audio\n\n";
			text += StringTools.SplitInLines (L10n.GetText ("credits2"), 48);
		this.GetComponent<TextMesh>().text = text;
	}
}
